/*
 * Drives a fireball fired from a bubble through four timed stages: it grows at the bubble's rim
 * over _anticipationTime, jitters there for _vibrateTime, switches to its move stage with a spawn
 * sound, and then flies straight along _direction at _speed. OnTriggerStay reacts only once the
 * jitter stage is over, and Explode strips the projectile's physics and sprites and turns on the
 * hit emitters. After that, Update runs a death timer that shuts the hit emitters off and later
 * destroys the object. _bubble must be assigned before the first Update, because the first two
 * stages read its transform.
 */
using UnityEngine;

public class BubbleProjectile : LevelObject
{
	#region member variables
	private const float _destroyTime = 10f;
	private Transform _transform;
	public float _maxScale { get; set; }
	public float _speed { get; set; }
	public Vector3 _direction;
	public float _anticipationTime { get; set; }
	private float _vibrateTimer = 0f;
	public float _vibrateTime { get; set; }
	public float _vibrateAmount { get; set; }
	private float _anticipationTimer = 0f;
	private EasySprite _gumSprite;
	private EasySprite _smokeSprite;
	private CachedParticleEmitter _fireEmitter;
	private CachedParticleEmitter _hitFireEmitter;
	private CachedParticleEmitter _hitSmokeEmitter;
	private PlaysSounds _sound;
	private CachedParticleEmitter _smearEffect;
	private int _numSmearsMax;
	private bool _inMoveStage;
	private float _destroyTimer;
	/// <summary>
	/// Backing field for _bubble; Update anchors the projectile to this bubble's position and
	/// width.
	/// </summary>
	private Bubble bubble;
	public Bubble _bubble
	{
		get { return bubble; }
		set { bubble = value; }
	}
	private bool _alive = true;
	#endregion member variables


	/////////////////////////////////////////
	#region from parent
	public void OnTriggerStay(Collider other)
	{
		//Are we freakin dead?
		if (!_alive)
			return;

		//Are we ready to hit?
		if (_vibrateTimer < _vibrateTime)
			return;

		// Touching the boss, an untagged object or another projectile never ends the projectile.
		if (other.tag == "BubbleBoss" ||
			other.tag == "Untagged" ||
			other.tag == "BubbleProjectile")
			return;
		// A mine still in its move phase is passed through; a mine that has stopped and is growing
		// sets the projectile off.
		if (other.tag == "BubbleMine")
		{
			BubbleMine bubbleMine = (BubbleMine)other.gameObject.GetComponent(typeof(BubbleMine));
			//don't destroy on collision with another mine that isn't in a bubble yet, but bad if it is.
			if (bubbleMine._movePhase == true)
				return;
		}
		// Hitting the player also broadcasts KILLED_BY_FIRE before the projectile explodes.
		if (other.tag == "Player")
		{
			Messenger.Broadcast("KILLED_BY_FIRE");
		}

		Explode();
	}
	public override void Start()
	{
		base.Start();
		_transform = transform;

		//Keep mine sprite at same size at all times
		Vector3 scale = _transform.localScale;
		scale.y = scale.x;
		_transform.localScale = scale;

		//Let anticipation stage handle setting scale per frame
		_transform.localScale = new Vector3(0f, 0f, 0f);
		//Handle the cases where player wants quick ass spawn... for EV Testing :P
		if (_anticipationTime <= 0f)
		{
			// With no anticipation time the projectile starts at full size. The grow branch in
			// Update is then skipped, because 0 is not below 0, so its division by
			// _anticipationTime never runs with zero.
			_transform.localScale = new Vector3(_maxScale, _maxScale, _maxScale);
		}

		//Utilities
		_sound = gameObject.GetComponent<PlaysSounds>();

		//Setup graphics
		_gumSprite = _transform.Find("GumSprite").GetComponent<EasySprite>();
		_gumSprite.setShowing(false);
		_gumSprite.enabled = false;
		_smokeSprite = _transform.Find("SmokeSprite").GetComponent<EasySprite>();
		_fireEmitter = _transform.Find("FireEmitter").GetComponent<CachedParticleEmitter>();
		_hitFireEmitter = _transform.Find("HitFireEmitter").GetComponent<CachedParticleEmitter>();
		_hitSmokeEmitter = _transform.Find("HitSmokeEmitter").GetComponent<CachedParticleEmitter>();
		_smearEffect = gameObject.transform.Find("SmearParticleSystem").GetComponent<CachedParticleEmitter>();
		_numSmearsMax = gameObject.transform.Find("SmearParticleSystem").GetComponent<ObjectCache>()._numberOfSlots;
	}
	public void Update()
	{
		//Are we editin fool?
		if (Pause.isPaused)
			return;

		//Are we dead?
		if (!_alive)
		{
			// Every stage timer here uses smoothDeltaTime rather than the raw frame time.
			_destroyTimer += Time.smoothDeltaTime;
			if (_destroyTimer >= _destroyTime)
			{
				Destroy(gameObject);
			}
			else if (_destroyTimer >= 0.2f)
			{
				// The hit effects play for 0.2 seconds, while the object itself lingers until
				// _destroyTime.
				_hitFireEmitter.gameObject.active = false;
				_hitSmokeEmitter.gameObject.active = false;
			}
			return;
		}

		//Are we ready to shoot?
		if (_anticipationTimer < _anticipationTime)
		{
			_anticipationTimer += Time.smoothDeltaTime;
			// Scale grows linearly: with _maxScale 2 and _anticipationTime 0.5, the scale is 1
			// after 0.25 seconds.
			float scale = _maxScale * (_anticipationTimer / _anticipationTime);
			_transform.localScale = new Vector3(scale, scale, 1);
			// Places the projectile on the bubble's rim: a bubble with x scale 4 and _direction
			// (1,0,0) puts it 2 units right of the bubble's centre.
			_transform.position = bubble.transform.position + (_direction * bubble.transform.localScale.x / 2f);
		}
		else if (_vibrateTimer < _vibrateTime) //vibrate before shoot
		{
			_vibrateTimer += Time.smoothDeltaTime;
			// Uses the same rim anchor plus a random offset whose length is always _vibrateAmount
			// * 0.008.
			_transform.position = bubble.transform.position +
				(_direction * (bubble.transform.localScale.x / 2f)) +
				(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0).normalized * (_vibrateAmount * 0.008f));
		}
		else if (!_inMoveStage && _vibrateTimer >= _vibrateTime)
		{
			// This frame only flips the stage and plays the sound; movement begins on the next
			// frame.
			_inMoveStage = true;
			_sound._soundCategory = "projectile_spawn";
			_sound.PlaySound();
		}
		else if (_inMoveStage)
		{
			_gumSprite.setShowing(true);
			_gumSprite.enabled = true;
			_smokeSprite.setShowing(false);
			_smokeSprite.enabled = false;

			//move forwards;
			_transform.position = new Vector3(
				_transform.position.x + (_direction.x * (_speed * Time.smoothDeltaTime)),
				_transform.position.y + (_direction.y * (_speed * Time.smoothDeltaTime)),
				_transform.position.z);
		}
	}
	#endregion from parent


	/////////////////////////////////////////
	#region custom methods
	private void CreateSmears()
	{
		//Create smears based on our size
		float forceToUse = _transform.localScale.x;
		// Emits one smear per cache slot, each in a random direction inside the unit square, with
		// 70 to 100 percent of the current x scale as its force.
		for (int i = 0; i < _numSmearsMax; i++)
		{
			float smearDirX = Random.Range(-1f, 1f);
			float smearDirY = Random.Range(-1f, 1f);
			float smearForce = forceToUse * Random.Range(0.7f, 1f);
			CreateSmear(new Vector2(smearDirX, smearDirY), smearForce);
		}
	}
	private void CreateSmear(Vector2 hitDirection, float force)
	{
		Vector3 hitDirection3d = new Vector3(hitDirection.x, hitDirection.y, 0);
		Quaternion rotation = Quaternion.Euler(0, 0, Mathf.Atan2(hitDirection.y, hitDirection.x) * Mathf.Rad2Deg);

		// The smear sits at direction times force times 2 from the centre, so (1,0) with force 0.8
		// lands 1.6 units to the right. It is rotated by Atan2 to face outward and sized to 0.3 of
		// the x scale.
		_smearEffect.emit(base.transform.position + hitDirection3d * force * 2f, rotation, this._transform.localScale.x * 0.3f);
	}
	void Explode()
	{
		// Removing the collider and rigidbody stops further trigger calls, and setting _alive to
		// false sends Update into the death timer.
		Destroy(collider);
		Destroy(rigidbody);
		_alive = false;

		//Stop main particle system
		Destroy(_gumSprite);
		Destroy(_smokeSprite);
		Destroy(_fireEmitter);

		//Hit Particle System
		_hitSmokeEmitter.gameObject.active = true;
		_hitFireEmitter.gameObject.active = true;

		_sound._soundCategory = "projectile_death";
		_sound.PlaySound();
	}
	private void burstAnimationOver()
	{
		CreateSmears();
	}
	#endregion custom methods
}
