using UnityEngine;

public class BubbleMine : LevelObject
{
	#region member variables
	private const float _destroyTime = 10f;
	private Transform _transform;
	public float _speed { get; set; }
	public float _distance { get; set; }
	public Vector3 _direction;
	public bool _movePhase;
	public Vector3 _startPosition;
	public float _timeActive { get; set; }
	private float _timeActiveTimer;
	public float _startSize { get; set; }
	public float _burstSize { get; set; }
	private EasySprite _gumSprite;
	private EasySprite _mineBubbleSprite;
	private EasySprite _burstSprite;
	private PlaysSounds _sound;
	private CachedParticleEmitter _smearEffect;
	private int _numSmearsMax;
	private float _destroyTimer = 0f;
	private float _directionTimer = 0f;
	private float _scaleModifier = 0.1f;
	private int _scaleStage = 1;
	public float _forcePower { get; set; }
	public float _forceRadius { get; set; }
	private bool _alive = true;
	#endregion member variables


	/////////////////////////////////////////
	#region from parent
	public override void Start()
	{
		base.Start();
		_transform = transform;

		//Keep mine sprite at same size at all times
		Vector3 scale = _transform.localScale;
		scale.y = scale.x;
		_transform.localScale = scale;

		//Utilities
		_sound = gameObject.GetComponent<PlaysSounds>();

		//Setup graphics
		_gumSprite = _transform.Find("GumSprite").GetComponent<EasySprite>();
		_mineBubbleSprite = _transform.Find("MineBubbleSprite").GetComponent<EasySprite>();
		_mineBubbleSprite.setShowing(false);
		_mineBubbleSprite.enabled = false;
		_burstSprite = _transform.Find("BurstSprite").GetComponent<EasySprite>();
		_burstSprite.sprite.SetAnimCompleteDelegate(burstAnimationOver);
		_burstSprite.setShowing(false);
		_burstSprite.enabled = false;
		_smearEffect = gameObject.transform.Find("SmearParticleSystem").GetComponent<CachedParticleEmitter>();
		_numSmearsMax = gameObject.transform.Find("SmearParticleSystem").GetComponent<ObjectCache>()._numberOfSlots;

		_sound._soundCategory = "mine_spawn";
	}
	public void OnTriggerStay(Collider other)
	{
		//Are we freakin exploding!
		if (!_alive)
			return;

		//Are we in move stage?
		if (_movePhase)
		{
			//Don't destroy on collision with these objects
			if (other.tag == "BubbleBoss" || other.tag == "BubbleProjectile")
				return;
			if (other.tag == "BubbleMine")
			{
				BubbleMine bubbleMine = (BubbleMine)other.gameObject.GetComponent(typeof(BubbleMine));
				//don't destroy on collision with another mine that isn't in a bubble yet, but bad if it is.
				if (bubbleMine != null && bubbleMine._movePhase == true)
					return;
			}

			Die();
		}
		else
		{
			Explode();
		}
	}
	public void Update()
	{
		//Are we editin fool?
		if (Pause.isPaused)
			return;

		float deltaTime = Time.deltaTime;

		//Are we exploded? - count down then destroy
		if (!_alive)
		{
			_destroyTimer += deltaTime;
			if (_destroyTimer >= _destroyTime)
			{
				Destroy(gameObject);
			}
			return;
		}

		//Are we moving out of our cage?
		if (_movePhase)
		{
			//move forwards;
			_transform.position = new Vector3(
				_transform.position.x + (_direction.x * (_speed * deltaTime)),
				_transform.position.y + (_direction.y * (_speed * deltaTime)),
				_transform.position.z);

			//have we finished (moving)?
			if (Vector3.Distance(_transform.position, _startPosition) >= _distance)
			{
				_movePhase = false;
				_gumSprite.setShowing(false);
				_gumSprite.enabled = false;
				_mineBubbleSprite.setShowing(true);
				_mineBubbleSprite.enabled = true;
				_sound._soundCategory = "mine_growth";
				_sound.PlaySound();
			}
		}
		else //Not in move stage, so we're about to explode
		{
			//2, 3 stages, final one explodes
			float timePerStage = (this._timeActive / 3f);
			//advance timers
			_timeActiveTimer += deltaTime;
			//advance scale stage?
			if (_timeActiveTimer >= timePerStage)
			{
				_scaleStage++;
				_timeActiveTimer = 0f;

				//Set new scale for this stage
				float newScale = this._startSize + ((this._burstSize - this._startSize) / 3f * (_scaleStage - 1));
				this.transform.localScale = new Vector3(newScale, newScale, newScale);

				//Have we finished?
				if (_scaleStage > 3)
				{
					Explode();
					return;
				}
				else
				{
					_sound._usePitch += 0.1f;
					_sound._soundCategory = "mine_growth";
					_sound.PlaySound();
				}
			}
			else
			{
				//Do little bubble pulse up & down during
				_directionTimer += deltaTime;
				if (_directionTimer >= 0.1f)
				{
					_scaleModifier *= -1f;
					_directionTimer = 0f;
				}
				//Scale from set oscilation size, pulse proportianatelt with time per step
				float oldScale = this._startSize + ((this._burstSize - this._startSize) / 3f * (_scaleStage - 1));
				float amplitude = (1f - (_timeActiveTimer / timePerStage)); //get weaker during growth phase
				float biAmount = _directionTimer / 0.1f; //get bi - direction amount based on directionTimer
				float newScale = oldScale * (1f + (_scaleModifier * biAmount * amplitude));
				this.transform.localScale = new Vector3(newScale, newScale, 1f);
			}

			//Fade out when ready to explode
			_mineBubbleSprite.sprite.SetColor(new Color(_mineBubbleSprite.sprite.color.r, _mineBubbleSprite.sprite.color.g, _mineBubbleSprite.sprite.color.b, 0.5f + ((_timeActive - (_timeActiveTimer + timePerStage * (_scaleStage - 1))) / _timeActive * 0.5f)));
		}
	}
	#endregion from parent


	/////////////////////////////////////////
	#region custom methods
	private void CreateSmears()
	{
		//Create smears based on our size
		float forceToUse = (this._transform.localScale.x * 0.4f);
		int numToMake = Random.Range(1, _numSmearsMax);
		Vector2 smearDirection = new Vector2();
		Vector2 lastSmearDir = smearDirection;
		float smearForce;
		for (int i = 0; i < numToMake; i++)
		{
			//Create our unique smear direction
			smearDirection.x = Random.Range(-1f, 1f);
			smearDirection.y = Random.Range(-1f, 1f);
			//Make it far enough away from last direction
			if (i > 0)
				while (Vector2.Distance(smearDirection, lastSmearDir) < 0.25f)
				{
					smearDirection.x = Random.Range(-1f, 1f);
					smearDirection.y = Random.Range(-1f, 1f);
				}

			smearForce = forceToUse * Random.Range(0.7f, 1f);

			CreateSmear(smearDirection, smearForce);
			lastSmearDir = smearDirection;
		}
	}
	private void CreateSmear(Vector2 hitDirection, float force)
	{
		Vector3 hitDirection3d = new Vector3(hitDirection.x, hitDirection.y, 0);
		Quaternion rotation = Quaternion.Euler(0, 0, Mathf.Atan2(hitDirection.y, hitDirection.x) * Mathf.Rad2Deg);

		_smearEffect.emit(base.transform.position + hitDirection3d * force * 2f, rotation, this._transform.localScale.x * 0.3f);
	}
	void Die()
	{
		_gumSprite.setShowing(false);
		_gumSprite.enabled = false;
		Destroy(collider);
		Destroy(rigidbody);
		_alive = false;

		_mineBubbleSprite.setShowing(false);
		_mineBubbleSprite.enabled = false;
		_burstSprite.setShowing(true);
		_burstSprite.enabled = true;
		_burstSprite.playAnim("burst");

		CreateSmears();

		_sound._usePitch = 1f;
		_sound._soundCategory = "mine_death";
		_sound.PlaySound();
	}
	void Explode()
	{
		Die();

		//Explode is when things are hit
		Rigidbody[] bombAble = Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
		foreach (Rigidbody b in bombAble)
		{
			//no force for bubbles:
			if (b.tag == "BubbleMine" ||
				b.tag == "BubbleProjectile" ||
				b.tag == "BubbleBoss" ||
				b == this.rigidbody)
				continue;

			//Is object close enough to be pushed?
			float distance = Vector3.Distance(b.transform.position, _transform.position);
			if (distance > _forceRadius)
				continue;

			//Ok, so we have a force hit, add less and less force the further away the explosion is
			Vector3 direction = Vector3.Normalize(b.transform.position - _transform.position);
			direction.z = 0;
			Vector3 force = direction * (((_forceRadius - distance) / _forceRadius) * _forcePower);
			b.AddForce(force, ForceMode.Impulse);
		}
	}
	private void burstAnimationOver()
	{
		_burstSprite.setShowing(false);
		_burstSprite.enabled = false;
	}
	#endregion custom methods
}
