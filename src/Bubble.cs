/*
 * Runs a floating bubble that carries a DoctorInBubble, applies scaled gravity and once-per-second
 * wall nudges to it, and turns the doctor toward the gravity direction. It can also run three
 * timed abilities: a push that shakes the bubble and then knocks back nearby rigidbodies,
 * projectile spawning and mine spawning. Abilities start only after LEVEL_START_EVENT and skip
 * paused frames, and while a push is pending both spawn timers stand still. Laser hits cost
 * health, and the third one bursts the bubble and scatters smears. Level data round-trips through
 * getOtherAttributes and setOtherAttributes as invariant-culture strings under matching keys.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class Bubble : LevelObject
{
	/// <summary>
	/// Sets what _pushInterval counts: elapsed seconds, or projectiles plus mines spawned since the
	/// last push. In the second case the interval is truncated to an int.
	/// </summary>
	public enum BaseIntervalOn
	{
		TimeInSeconds,
		ProjectileAndMinesSpawned
	}
	
	/// <summary>
	/// Random gives each projectile its own random normalized direction, while Circling turns the
	/// angle by _projectileCircleSpawnDegree for each projectile.
	/// </summary>
	public enum SpawnDirection 
	{
		Random,
		Circling
	}

	/// <summary>
	/// Seconds at the end of push anticipation during which the rumble volume falls instead of
	/// rising.
	/// </summary>
	private const float pushAnticipationFadeOutTime = .2f;
	/// <summary>
	/// Jitter speed at full anticipation progress; it is scaled by progress and dt before it moves
	/// the bubble.
	/// </summary>
	private const float pushAnticipationShakeAmount = 2.5f;
	/// <summary>
	/// Update sets _okToCreateSticky back to true once _stickyCreationTimer reaches this many
	/// seconds.
	/// </summary>
	private const float _timeBetweenSticky = .5f;
	private const string StickyUrl = "BubbleSticky";
		
	
	/// <summary>
	/// Velocity change per axis applied by updateWallCorrection when a short raycast hits something
	/// that is not a projectile or a mine.
	/// </summary>
	public float _wallCorrectionForce;
	public DoctorInBubble _doctor;
	public bool _isAffectedByGravity;
	/// <summary>
	/// Start clamps this to 0..1, so any larger inspector value acts as 1.
	/// </summary>
	public float _gravityPower = 1.0f;

	//Projectile ability
	public bool _useProjectiles;
	public GameObject _projectilePrefab;
	public float _projectileSpawnInterval;
	public SpawnDirection _projectileSpawnDirection;
	/// <summary>
	/// Degrees between successive circling projectiles; for example, 45 cycles through eight
	/// directions.
	/// </summary>
	public float _projectileCircleSpawnDegree;
	public float _projectileSpeed;
	public float _projectileSize;
	public float _projectileAnticipationTime;
	public float _projectileVibrateTime;
	public float _projectileVibrateAmount;
	
	//Push ability
	public bool _usePush;
	public BaseIntervalOn _pushBaseIntervalOn;
	/// <summary>
	/// Read as seconds or as a spawn count, depending on _pushBaseIntervalOn; with spawn counting,
	/// 3.9 behaves as 3.
	/// </summary>
	public float _pushInterval;
	/// <summary>
	/// The push impulse falls linearly from full power at the bubble's centre to zero at this
	/// distance.
	/// </summary>
	public float _pushForceRadius;
	public float _pushForcePower;
	public float _pushAnticipationTime;

	//Mine ability
	public bool _useMines;
	public GameObject _minePrefab;
	public float _mineSpawnInterval;
	public float _mineSpeed;
	public float _mineMinDistance;
	public float _mineMaxDistance;
	public float _mineTimeActive;
	public float _mineStartSize;
	public float _mineBurstSize;
	public float _mineForcePower;
	public float _mineForceRadius;
	
	
	/// <summary>
	/// Accumulates frame time so updateWallCorrection raycasts only once per second; the remainder
	/// past each second is kept.
	/// </summary>
	private float _timer;
	private Transform _transform;
	private EasySprite _bubbleSprite;
	private EasySprite _bubbleBurstSprite;
	/// <summary>
	/// Each laser hit removes one point, and Update does nothing once this reaches zero.
	/// </summary>
	private int _health = 3;
	/// <summary>
	/// Kept between frames so rotateTowards can accelerate; it is never negative, and the sign
	/// comes from the angle difference.
	/// </summary>
	private float _currentRotationSpeed;
	
	private bool _rotationAllowed = true;
	private PlaysSounds _playsSoundsScript;
	private PlaysSounds _pushSounds;
	/// <summary>
	/// The red channel is read once in Start and kept while anticipation lowers green and blue.
	/// </summary>
	private float bubbleSpriteColor_Red;


	/// <summary>
	/// Only the setter is public; rotateTowards reads the getter and passes its negation to
	/// _doctor.Rotate.
	/// </summary>
	[HideInInspector]
	public bool RotationAllowed { 
		private get { 
			return _rotationAllowed;
		} 
		set { 
			_rotationAllowed = value; 
		} 
	}

	#region Projectile ability stuff
	/// <summary>
	/// Starts at 1, so the first circling projectile leaves one step away from angle zero.
	/// </summary>
	private int _projectileCounter = 1;
	private float _spawnProjectileTimer;
	#endregion

	#region Push ability stuff
	private float _pushTimer;
	private float _pushAnticipationTimer;
	private bool _pushing;
	#endregion

	#region Mine ability stuff
	private float _spawnMineTimer;
	/// <summary>
	/// Counts projectiles and mines since the last push started; used when the push is based on
	/// spawn count.
	/// </summary>
	private int _spawnedObjectsCount;
	private bool _okToCreateSticky = true;
	private float _stickyCreationTimer;

	private CachedParticleEmitter _smearEffect;
	/// <summary>
	/// Taken from the ObjectCache slot count, so CreateSmears emits exactly as many smears as the
	/// cache holds.
	/// </summary>
	private int _numSmearsMax;
	#endregion


	/// <summary>
	/// The children WholeBubble, BurstBubble, SmearParticleSystem and PushSounds must exist,
	/// because the lookups below are dereferenced with no null checks.
	/// </summary>
	public override void Start ()
	{
		base.Start();

		_transform = transform;
		_bubbleSprite = _transform.Find("WholeBubble").GetComponent<EasySprite>();
		bubbleSpriteColor_Red = _bubbleSprite.sprite.color.r;
		_bubbleBurstSprite = _transform.Find ("BurstBubble").GetComponent<EasySprite>();
		// The completion callback is registered before the burst sprite is hidden, so each later
		// burst animation (push or death) hides itself when it ends.
		_bubbleBurstSprite.sprite.SetAnimCompleteDelegate(burstAnimationOver);
		_bubbleBurstSprite.setShowing(false);
		_bubbleBurstSprite.enabled = false;

		_smearEffect = gameObject.transform.Find("SmearParticleSystem").GetComponent<CachedParticleEmitter>();
		_numSmearsMax = gameObject.transform.Find("SmearParticleSystem").GetComponent<ObjectCache>()._numberOfSlots;

		// Copies x into y so the raycasts, which use y vertically and x horizontally, reach
		// equally far.
		var scale = _transform.localScale;
		scale.y = scale.x;
		_transform.localScale = scale;
		
		_gravityPower = Mathf.Clamp01(_gravityPower);

		_pushSounds = _transform.Find("PushSounds").GetComponent<PlaysSounds>();
		_playsSoundsScript = GetComponent<PlaysSounds>();
		
		// Only a warning is logged, but Update later calls PlaySound on this reference whenever a
		// wall correction fires.
		if (_playsSoundsScript == null)
		{
			Debug.LogWarning("Bubble failed to find it's PlaysSounds-script !");
		}

		// Until this event arrives, passedGetReadyScene stays false and no ability runs; gravity,
		// rotation and wall correction still run.
		Messenger.AddListener ("LEVEL_START_EVENT", OnLevelStart);

	}
	
	private bool passedGetReadyScene = false;
	
	public void OnLevelStart ()
	{
		passedGetReadyScene = true;
	}

	public void Update ()
	{
		// A dead bubble stops all updates, including the sticky cooldown and gravity.
		if (_health > 0)
		{
			var dt = Time.deltaTime;
			
			// If this object is using either projectile, mine or push abilities then check how to use those.
			if(!Pause.isPaused && passedGetReadyScene)
			{
				// Push updates first, so a push that starts this frame makes both spawners return
				// at once in the same frame.
				if (_usePush)
				{
					PushAbilityUpdate(dt);
				}

				if (_useProjectiles)
				{
					SpawnProjectileUpdate(dt);
				}

				if (_useMines)
				{
					SpawnMineUpdate(dt);
				}
			}

			// This cooldown keeps ticking while paused or before level start, because it sits
			// outside the ability block.
			if (!_okToCreateSticky) 
			{
				_stickyCreationTimer += dt;
				if (_stickyCreationTimer >= _timeBetweenSticky)
				{
					_okToCreateSticky = true;
				}
			}

			// If bubble is hit close to a wall  - do not update it's gravity and wall corrections, let stuff happen in a "natural way", also avoids problems with gravity vs walls
			if (!updateWallCorrection())
			{
				updateGravity(dt);
			}
			else
			{
				_playsSoundsScript.PlaySound();
			}
		}
	}

	private void PushAbilityUpdate(float dt)
	{
		#region Increment pushtime
		// If it's not going to push right now, then increment the pushtimer and check if it should push. 
		// Has to be separated from other code because it needs to continue incrementing even if it starts the push during an update.
		if(!_pushing)
		{
			_pushTimer += dt;
			
			// Example: with spawn counting and _pushInterval 4, the push starts on the frame after
			// the fourth spawn. _pushTimer still counts but is ignored in this mode.
			if((_pushBaseIntervalOn == BaseIntervalOn.ProjectileAndMinesSpawned && _spawnedObjectsCount >= (int)_pushInterval) 
			   || (_pushBaseIntervalOn == BaseIntervalOn.TimeInSeconds && _pushTimer >= _pushInterval))
			{
				_pushTimer = 0.0f;
				_pushing = true;
				_pushAnticipationTimer = 0.0f;
				_spawnedObjectsCount = 0;
				
				// The shake lasts the whole anticipation. The rumble loop starts at volume 0
				// because its volume is driven directly below.
				CameraShake.StartShake(Camera.main, _pushAnticipationTime, .004f, .008f);
				_pushSounds._soundCategory = "push_rumble_loop";
				_pushSounds._soundIsLooping = true;
				_pushSounds._useVolume = 0.0f;
				_pushSounds.PlaySound ();
			}
		}
		#endregion
		
		#region Push anticipation or push complete
		if(_pushing)
		{
			// Anticipation:
			if(_pushAnticipationTimer < _pushAnticipationTime)
			{
				_pushAnticipationTimer += dt;
				
				var randomX = Random.Range(-1.0f, 1.0f);
				var randomY = Random.Range(-1.0f, 1.0f);
				Vector3 randomDirection = new Vector3(randomX, randomY, 0);
				randomDirection = randomDirection.normalized;

				float progress = Mathf.Clamp(_pushAnticipationTimer / _pushAnticipationTime, 0.0f, 1.0f);
				_transform.position += randomDirection * (pushAnticipationShakeAmount * progress) * dt;

				//fade out pushrumble in last 0.2secs instead of fade in
				if (_pushAnticipationTime - _pushAnticipationTimer < pushAnticipationFadeOutTime)
				{
					_pushSounds.audio.volume = 1.0f - (_pushAnticipationTimer - (_pushAnticipationTime - pushAnticipationFadeOutTime)) / pushAnticipationFadeOutTime;
				}
				else
				{
					_pushSounds.audio.volume = _pushAnticipationTimer / (_pushAnticipationTime- pushAnticipationFadeOutTime);
				}
				
				// t falls from 1 to 0, so green and blue drop from 1.0 to 0.65 and the bubble
				// reddens as the push nears.
				float t = (_pushAnticipationTime - _pushAnticipationTimer) / _pushAnticipationTime;
				_bubbleSprite.sprite.SetColor(new Color(bubbleSpriteColor_Red, 0.65f + t * 0.35f, 0.65f + t * 0.35f));
			}

			// Push nearby objects:
			else
			{
				// Release: the loop stops, the one-shot push sound plays at full volume, and the
				// tint is reset.
				_pushSounds.StopLooping();
				_pushSounds._useVolume = 1.0f;
				_pushSounds._soundCategory = "push";
				_pushSounds.PlaySound ();
				CameraShake.StartShake(Camera.main, .33f, .1f	, .04f);
				_pushing = false;
				
				_bubbleBurstSprite.setShowing(true);
				_bubbleBurstSprite.enabled = true;
				_bubbleBurstSprite.playAnim("burst");
				_bubbleSprite.setColor(_bubbleSprite._defaultTint);
				

				// Get all the rigidbodies in the scene, this list will includ all rigidbodies not activated and then filter that list.
				// Hide other controllers etc inorder to avoid unexpectedly big lists of rigidbodies fetched by FindSobjectsOfType.
				var rigidbodies = (FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[]);

				foreach ( Rigidbody rb in rigidbodies)
				{
					// Don't process if the rigidbody belongs to a "BubbleMine" or if the rigidbody is the bubble doing the pushing.
					if (rb.tag == "BubbleMine" || rb == rigidbody)
					{
						continue;
					}
					
					var dist = Vector3.Distance(rb.transform.position, _transform.position);

					// The object is to far away to be affected, don't add any forces.
					if(dist > _pushForceRadius)
					{
						continue;
					}
					
					// z is zeroed after normalizing, so an object offset in depth gets a planar
					// direction shorter than 1 and a weaker push.
					var dir = Vector3.Normalize(rb.transform.position - _transform.position);
					dir.z = 0;
					
					// The object is affected, calculate the force and add it to the rigidbody.
					var force = dir * ((_pushForceRadius - dist) / (_pushForceRadius ) * _pushForcePower);
					rb.AddForce(force, ForceMode.Impulse);
				}

				// Reset this, otherwise the bubble will push almost instantly after finishing the first push.
				_spawnMineTimer = 0.0f;
				_spawnProjectileTimer = 0.0f;
			}
		}
		#endregion
	}

	/// <summary>
	/// The mine timer does not advance while a push is pending.
	/// </summary>
	private void SpawnMineUpdate(float dt)
	{
		// Do nothing if push is active.
		if(_pushing)
		{
			return;
		}

		// Increment timer for when to fire another mine, spawn one if it's time.
		_spawnMineTimer += dt;
		if (_spawnMineTimer >= _mineSpawnInterval)
		{
			// The timer is reset to zero rather than reduced, so one long frame spawns at most one
			// mine and the overshoot is dropped.
			_spawnMineTimer = 0.0f;

			var mineObj = (GameObject)Instantiate(_minePrefab, _transform.position, _transform.rotation);

			var mineObjScript = (BubbleMine)mineObj.GetComponent(typeof(BubbleMine));
			mineObjScript._startPosition = mineObj.transform.position;
			mineObjScript._speed = _mineSpeed;
			
			mineObjScript._distance = Random.Range(_mineMinDistance, _mineMaxDistance);
			mineObjScript._direction = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0.0f);
			mineObjScript._direction.Normalize();
			
			// Atan2(x, y) gives the clockwise angle from +y, and negating it for Euler z points
			// the mine's up axis along its direction. For example, direction (1,0) gives 90, so z
			// is 270 and up turns to the right.
			float mineAngle = Mathf.Atan2(mineObjScript._direction.x, mineObjScript._direction.y) * Mathf.Rad2Deg;
			mineObj.transform.rotation = Quaternion.Euler(0, 0, -mineAngle + 360);

			mineObjScript._timeActive = _mineTimeActive;
			mineObjScript._startSize = _mineStartSize;
			mineObjScript.transform.localScale = new Vector3(_mineStartSize, _mineStartSize, _mineStartSize);
			mineObjScript._burstSize = _mineBurstSize;
			mineObjScript._forcePower = _mineForcePower;
			mineObjScript._forceRadius = _mineForceRadius;

			mineObjScript._movePhase = true;

			// This spawn counts toward a spawn-based push.
			_spawnedObjectsCount++;
		}
	}

	/// <summary>
	/// Takes radians: 0 gives (0,-1), π/2 gives (1,0) and π gives (0,1), turning counter-clockwise
	/// from straight down.
	/// </summary>
	Vector2 AngleToVector(float angle)  
	{
		return new Vector2(Mathf.Sin(angle), -Mathf.Cos(angle));
	}

	private void SpawnProjectileUpdate(float dt)
	{
		// Do nothing if push is active.
		if(_pushing)
		{
			return;
		}
		
		// Increment timer for when to fire another projectile, spawn one if it's time.
		_spawnProjectileTimer += dt;
		// As with mines, the timer resets to zero, so at most one projectile spawns per frame.
		if (_spawnProjectileTimer >= _projectileSpawnInterval)
		{
			_spawnProjectileTimer = 0.0f;

			var projObj = (GameObject)Instantiate(_projectilePrefab, _transform.position, _transform.rotation);

			var projObjScript = (BubbleProjectile)projObj.GetComponent(typeof(BubbleProjectile));
			// The projectile gets a reference back to this bubble.
			projObjScript._bubble = this;
			if (_projectileSpawnDirection == SpawnDirection.Circling)
			{
				// Example: 30 degrees with counter 3 gives 90°, which is direction (1,0). The
				// counter grows without limit, but sin and cos wrap the angle.
				projObjScript._direction = AngleToVector(_projectileCounter * _projectileCircleSpawnDegree * Mathf.Deg2Rad );
				projObjScript._direction.Normalize();
			}
			else if (_projectileSpawnDirection == SpawnDirection.Random)
			{
				projObjScript._direction = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0.0f);
				projObjScript._direction.Normalize();
			}

			float projectileAngle = Mathf.Atan2(projObjScript._direction.x, projObjScript._direction.y) * Mathf.Rad2Deg;
			projObj.transform.rotation = Quaternion.Euler(0, 0, -projectileAngle + 360);

			projObjScript._maxScale = _projectileSize;
			projObjScript._speed = _projectileSpeed;
			projObjScript._anticipationTime = _projectileAnticipationTime;
			projObjScript._vibrateTime = _projectileVibrateTime;
			projObjScript._vibrateAmount = _projectileVibrateAmount;
			// Places the projectile on the bubble's rim, half the x scale out along its direction.
			projObjScript.transform.position = transform.position + projObjScript._direction * (transform.localScale.x / 2);

			_spawnedObjectsCount++;
			// The counter advances in both direction modes, so switching to Circling continues
			// from wherever it stands.
			_projectileCounter++;
		}
	}

	/// <summary>
	/// Physics.gravity is multiplied by 9.82, dt and _gravityPower and applied as a velocity
	/// change. The doctor turns toward gravity even when the bubble ignores it.
	/// </summary>
	private void updateGravity(float dt)
	{
		if( _isAffectedByGravity )
		{
			Vector3 force = 9.82f * dt * _gravityPower * Physics.gravity;
			rigidbody.AddForce( force.x, force.y, 0.0f, ForceMode.VelocityChange);
		}
		
		// Downward gravity (0,-g) gives atan2(0,-g) = 180, so the target is 0. Gravity to the
		// right (g,0) gives -90 + 180 = 90.
		float targetAngle = -Mathf.Atan2( Physics.gravity.x, Physics.gravity.y) * Mathf.Rad2Deg + 180;
		rotateTowards( targetAngle );
	}

	private void rotateTowards(float angle)
	{
		var dt = Time.deltaTime;
		
		var rotationAmount = 0.0f;
		var currentAngle = _doctor.transform.rotation.eulerAngles.z;
		// The target is reduced mod 360 while eulerAngles.z lies in 0..360. The wrap below brings
		// the difference into -180..180 so the doctor turns the short way.
		var angleDifference = ( angle % 360 -  currentAngle );


		//go in the right direction!
		if (angleDifference > 180)
			angleDifference -= 360;
		else if (angleDifference < - 180)
			angleDifference += 360;
		
		//this gives it some "softness" in its rotation
		var degreeChanging = Mathf.Abs(angleDifference) * 5;
		var maximumSpeed = 70.0f;
		var accelerationSpeed = 50.0f;
		
		// Speed rises by 50 deg/s each second up to 70 deg/s. It is also capped at five times the
		// remaining angle, so a 4° gap allows at most 20 deg/s and the turn eases in.
		_currentRotationSpeed +=  accelerationSpeed  * dt;
		_currentRotationSpeed = Mathf.Min(Mathf.Min(maximumSpeed, degreeChanging), _currentRotationSpeed);
		rotationAmount = _currentRotationSpeed * Mathf.Sign(angleDifference);
	
		rotationAmount *= dt;
		
		//close the goal!
		if((rotationAmount < 0 && rotationAmount < angleDifference) ||
		   (rotationAmount > 0 && rotationAmount > angleDifference))
		{
			rotationAmount = angleDifference;
		}
		_doctor.Rotate(rotationAmount, !RotationAllowed);
	}

	//Called regularly to check for Bubbles walls. Returns true if correction needs to be added to velocity.
	private bool updateWallCorrection()
	{
		_timer += Time.deltaTime;
		if (_timer >= 1.0f)
		{
			// The extra time past one second is kept, so the checks stay on a one-second rhythm.
			_timer -= 1.0f;
			float hcorrection = 0.0f;
			float vcorrection = 0.0f;
			
			RaycastHit hit;
			
			if (Physics.Raycast(_transform.position, Vector3.up, out hit,  _transform.localScale.y * 0.75f))
			{
				if(hit.collider.tag != "BubbleProjectile" && hit.collider.tag != "BubbleMine")
				{
		 			vcorrection -= _wallCorrectionForce;
				}
			}
			if (Physics.Raycast(_transform.position, -Vector3.up, out hit,  _transform.localScale.y * 0.75f ))
			{
				if(hit.collider.tag != "BubbleProjectile" && hit.collider.tag != "BubbleMine")
				{
					vcorrection += _wallCorrectionForce;
				}
			}
			
			if (Physics.Raycast(_transform.position, Vector3.right, out hit,  _transform.localScale.x * 0.75f ))
			{
				if(hit.collider.tag != "BubbleProjectile" && hit.collider.tag != "BubbleMine")
				{
		 			hcorrection -= _wallCorrectionForce; 
				}
			}
			
			if (Physics.Raycast(_transform.position, -Vector3.right, out hit,  _transform.localScale.x * 0.75f))
			{
				if(hit.collider.tag != "BubbleProjectile" && hit.collider.tag != "BubbleMine")
				{
		 			hcorrection += _wallCorrectionForce; 
				}
			}
			if(rigidbody != null)
			{
				rigidbody.AddForce( hcorrection, vcorrection, 0.0f, ForceMode.VelocityChange );
			}
			// The summed size must reach 0.1 for the caller to skip gravity and play the bump
			// sound that frame.
			var totCorr = Mathf.Abs(hcorrection) + Mathf.Abs(vcorrection);
			if(totCorr >= 0.1f)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A Treasure with its component is destroyed and handling stops. A LaserBeam is always told
	/// about the collision, even when the bubble is already dead, and causes damage only while
	/// health remains.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Treasure"))
		{
			var treasureObject = other.GetComponent<Treasure>();
			if(treasureObject != null)
			{
				treasureObject.destroy();
				return;
			}
		}
		
		if(other.CompareTag("LaserBeam"))
		{
			other.gameObject.SendMessageUpwards("bubbleCollision");
			if (_health > 0)
			{
				hurt(other.transform.position);
			}
		}
	}
	
	/// <summary>
	/// Every hit, fatal or not, shakes the camera and broadcasts the hit position together with
	/// whether the bubble died.
	/// </summary>
	private void hurt(Vector3 hurterPosition)
	{
		_health--;
		bool died = false;
		
		if(_health <= 0)
		{
			died = true;
			CameraShake.StartShake(Camera.main, .33f, .2f, .08f);
			die();
		}else
		{
			// Pushes against the current velocity with an impulse of 2, and the Vector2 cast drops
			// z. A bubble at rest gets a zero vector and no knockback.
			var hitDir = (Vector2)(-rigidbody.velocity.normalized);
			rigidbody.AddForce( hitDir * 2.0f, ForceMode.Impulse);
			_doctor.hurt();
			CameraShake.StartShake(Camera.main, .33f, .2f, .08f);
		}
		Messenger<Vector3, bool>.Broadcast("BUBBLE_HURT_EVENT", hurterPosition, died);
	}
	
	/// <summary>
	/// Swaps the whole sprite for the burst animation, which burstAnimationOver hides once it ends;
	/// the health that reached zero also halts Update.
	/// </summary>
	private void die()
	{
		_bubbleSprite.setShowing(false);
		_bubbleSprite.enabled = false;
		
		_bubbleBurstSprite.setShowing(true);
		_bubbleBurstSprite.playAnim("burst");
		_doctor.die();
		CreateSmears();

		// Reports an increment of 1.0 under this key to PiecesSocial.
		PiecesSocial.Instance.UpdateAndReport("grp.beatDrBubbleOnce", 1.0, false);
	}
	
	private void CreateSmears()
	{
		// Half the sprite width sets the base distance at which smears appear.
		var radius = _bubbleSprite.sprite.width/2;

		for(int smear = 0; smear < _numSmearsMax; smear++)
		{
			// The components are not normalized, so offsets range up to about √2 times smearForce
			// along the diagonals.
			var dirX 		= Random.Range(-1f, 1f);
			var dirY 		= Random.Range(-1f, 1f);
			var smearForce 	= radius * Random.Range(0.7f, 1.7f);
			
			CreateSmear(new Vector2(dirX, dirY), smearForce);
		}
	}
	
	private void CreateSmear(Vector2 hitDirection, float force)
	{
		var hitDirection3d = new Vector3(hitDirection.x, hitDirection.y, 0.0f);
		
		// Atan2(y, x) gives the standard angle from +x, so each smear is rotated to face away from
		// the bubble's centre.
		var smearAngle = Mathf.Atan2(hitDirection.y, hitDirection.x) * Mathf.Rad2Deg;
		var rotation = Quaternion.Euler(0, 0, smearAngle);
		
		_smearEffect.emit (transform.position + hitDirection3d * force, rotation);
	}
	
	private void burstAnimationOver()
	{
		_bubbleBurstSprite.setShowing(false);
		_bubbleBurstSprite.enabled = false;
	}

	/// <summary>
	/// Keys and values are parallel arrays and must stay in the same order pair by pair. Floats use
	/// the invariant culture so the decimal point survives locale changes, and bools and enums are
	/// written as their names for setOtherAttributes to parse back.
	/// </summary>
	public override string getOtherAttributes ()
	{
		return getParsedOtherAttributes(new string[]{
			"scale",
			"USE_PROJECTILES",
			"PROJECTILE_SPAWN_INTERVAL",
			"PROJECTILE_SPEED",
			"PROJECTILE_SIZE",
			"PROJECTILE_ANTICIPATION_TIME",
			"PROJECTILE_VIBRATE_TIME",
			"PROJECTILE_VIBRATE_AMOUNT",

			"USE_PUSH",
			"PUSH_INTERVAL",
			"PUSH_FORCE_POWER",
			"PUSH_ANTICIPATION_TIME",
			"PUSH_FORCE_RADIUS",
			"PUSH_BASE_INTERVAL_ON",

			"MINE_SPAWN_INTERVAL",
			"MINE_SPEED",
			"MINE_START_SIZE",
			"MINE_BURST_SIZE",
			"MINE_TIME_ACTIVE",
			"MINE_FORCE_POWER",
			"MINE_FORCE_RADIUS",
			"USE_MINES",
			"MINE_MIN_DISTANCE",
			"MINE_MAX_DISTANCE",
			"PROJECTILE_SPAWN_DIRECTION",
			"PROJECTILE_CIRCLE_SPAWN_DEGREE"
		}, new string[]{
			transform.localScale.x.ToString(CultureInfo.InvariantCulture),
			_useProjectiles.ToString(),
			_projectileSpawnInterval.ToString(CultureInfo.InvariantCulture),
			_projectileSpeed.ToString(CultureInfo.InvariantCulture),
			_projectileSize.ToString(CultureInfo.InvariantCulture),
			_projectileAnticipationTime.ToString(CultureInfo.InvariantCulture),
			_projectileVibrateTime.ToString(CultureInfo.InvariantCulture),
			_projectileVibrateAmount.ToString(CultureInfo.InvariantCulture),
			_usePush.ToString(),
			_pushInterval.ToString(CultureInfo.InvariantCulture),
			_pushForcePower.ToString(CultureInfo.InvariantCulture),
			_pushAnticipationTime.ToString(CultureInfo.InvariantCulture),
			_pushForceRadius.ToString(CultureInfo.InvariantCulture),
			_pushBaseIntervalOn.ToString(),
			_mineSpawnInterval.ToString(CultureInfo.InvariantCulture),
			_mineSpeed.ToString(CultureInfo.InvariantCulture),
			_mineStartSize.ToString(CultureInfo.InvariantCulture),
			_mineBurstSize.ToString(CultureInfo.InvariantCulture),
			_mineTimeActive.ToString(CultureInfo.InvariantCulture),
			_mineForcePower.ToString(CultureInfo.InvariantCulture),
			_mineForceRadius.ToString(CultureInfo.InvariantCulture),
			_useMines.ToString(),
			_mineMinDistance.ToString(CultureInfo.InvariantCulture),
			_mineMaxDistance.ToString(CultureInfo.InvariantCulture),
			_projectileSpawnDirection.ToString(),
			_projectileCircleSpawnDegree.ToString(CultureInfo.InvariantCulture)
		});
	}

	/// <summary>
	/// Reads each key by name, so the order differs harmlessly from getOtherAttributes. A missing
	/// key passes null to Parse, which throws. Gravity and wall-correction settings are not part of
	/// the saved attributes.
	/// </summary>
	protected override void setOtherAttributes (Hashtable attributes)
	{
		float scale = float.Parse(attributes["scale"] as string, CultureInfo.InvariantCulture);
		// x and y share the saved scale, while z is fixed at 1.
		transform.localScale = new Vector3(scale, scale, 1);

		_useProjectiles = bool.Parse(attributes["USE_PROJECTILES"] as string);
		_projectileSpawnDirection = (SpawnDirection)System.Enum.Parse(typeof(SpawnDirection),attributes["PROJECTILE_SPAWN_DIRECTION"] as string);
		_projectileCircleSpawnDegree = float.Parse(attributes["PROJECTILE_CIRCLE_SPAWN_DEGREE"] as string, CultureInfo.InvariantCulture);
		_projectileSpawnInterval = float.Parse(attributes["PROJECTILE_SPAWN_INTERVAL"] as string, CultureInfo.InvariantCulture);
		_projectileSpeed = float.Parse(attributes["PROJECTILE_SPEED"] as string, CultureInfo.InvariantCulture);
		_projectileSize = float.Parse(attributes["PROJECTILE_SIZE"] as string, CultureInfo.InvariantCulture);
		_projectileAnticipationTime = float.Parse(attributes["PROJECTILE_ANTICIPATION_TIME"] as string, CultureInfo.InvariantCulture);
		_projectileVibrateTime = float.Parse(attributes["PROJECTILE_VIBRATE_TIME"] as string, CultureInfo.InvariantCulture);
		_projectileVibrateAmount = float.Parse(attributes["PROJECTILE_VIBRATE_AMOUNT"] as string, CultureInfo.InvariantCulture);

		_usePush = bool.Parse(attributes["USE_PUSH"] as string);
		_pushBaseIntervalOn = (BaseIntervalOn)System.Enum.Parse(typeof(BaseIntervalOn),attributes["PUSH_BASE_INTERVAL_ON"] as string);
		_pushInterval = float.Parse(attributes["PUSH_INTERVAL"] as string, CultureInfo.InvariantCulture);
		_pushForcePower = float.Parse(attributes["PUSH_FORCE_POWER"] as string, CultureInfo.InvariantCulture);
		_pushAnticipationTime = float.Parse(attributes["PUSH_ANTICIPATION_TIME"] as string, CultureInfo.InvariantCulture);
		_pushForceRadius = float.Parse(attributes["PUSH_FORCE_RADIUS"] as string, CultureInfo.InvariantCulture);

		_useMines = bool.Parse(attributes["USE_MINES"] as string);
		_mineSpawnInterval = float.Parse(attributes["MINE_SPAWN_INTERVAL"] as string, CultureInfo.InvariantCulture);
		_mineSpeed = float.Parse(attributes["MINE_SPEED"] as string, CultureInfo.InvariantCulture);
		_mineMinDistance = float.Parse(attributes["MINE_MIN_DISTANCE"] as string, CultureInfo.InvariantCulture);
		_mineMaxDistance = float.Parse(attributes["MINE_MAX_DISTANCE"] as string, CultureInfo.InvariantCulture);
		_mineStartSize = float.Parse(attributes["MINE_START_SIZE"] as string, CultureInfo.InvariantCulture);
		_mineBurstSize = float.Parse(attributes["MINE_BURST_SIZE"] as string, CultureInfo.InvariantCulture);
		_mineTimeActive = float.Parse(attributes["MINE_TIME_ACTIVE"] as string, CultureInfo.InvariantCulture);
		_mineForcePower = float.Parse(attributes["MINE_FORCE_POWER"] as string, CultureInfo.InvariantCulture);
		_mineForceRadius = float.Parse(attributes["MINE_FORCE_RADIUS"] as string, CultureInfo.InvariantCulture);
	}
}
