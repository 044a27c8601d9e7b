/*
 * Runs the player character's tap-to-jump flight on a Rigidbody. A short tap outside the pause
 * object's bounds, or a swipe fired by VectorDragger, calls jump, which switches gravity off and
 * sets a velocity toward the target. Hits, stalls or reaching an EXACT target call stopFlight,
 * which restores gravity and enters KNOCKBACK. FixedUpdate then steps the states
 * KNOCKBACK→IDLE→FALLING→IDLE with timers and ground raycasts. Update handles input and sets the
 * sprite rotation for each state. The corner-sliding flags are shared between the collision
 * callbacks, FixedUpdate and Update, and the component stays disabled until LEVEL_START_EVENT.
 */
using UnityEngine;

[RequireComponent (typeof (PlaysSoundsAdvanced))]
public class JumpPlayer : MonoBehaviour
{
	
	public enum State
	{
		IDLE,
		FALLING,
		KNOCKBACK,
		FLYING,
		WIN
	}
	
	public enum FlightMode
	{
		DIRECTION,
		EXACT
	}
	
	/// <summary>
	/// Only EXACT flights use this: a jump covering 0.75 of it (about 10.6 units) runs at exactly
	/// _jumpForce.
	/// </summary>
	private const float _levelDiagonalDistance = 14.1f;
	
	/// <summary>
	/// Invoked at the end of every jump with the updated jump count.
	/// </summary>
	public System.Action<int> OnJump;
	public Transform _clickMarker;
	public float _jumpForce;
	public TrailRenderer _trailRenderer;
	public float _stillVelocity;
	public float _slowFlyingVelocity;
	public float _inboundAngleRange;
	public float _knockbackAnimationTime = 0.3f;
	public float _recoveryAfterKnockback = 0.1f;
	public EasySprite _easySprite;
	public float _tapScaleTime = 0.5f;
	public float _tapScaleIncrease = 0.3f;

	private VectorDragger _vectorDragger;
	private KnockbackEffect _knockBackEffect;
	
	private State _state;
	
	private bool _animChangesAllowed = true;
	private bool _canJump;
	/// <summary>
	/// Set by a flight-ending hit and cleared by the next Update that passes the pause checks, so
	/// isFlying still reports true until then.
	/// </summary>
	private bool _justCollided;
	private float _trailTime;
	/// <summary>
	/// Counts physics time since stopFlight; it measures both the recovery delay before _canJump
	/// and the knockback animation length.
	/// </summary>
	private float _sleepTimer;
	
	private Transform _transform;
	private Rigidbody _rigidbody;
	private PlaysSoundsAdvanced _playsSoundsScript;
	
	private float _touchLengthTimer;
	
	/// <summary>
	/// World-space bounds of the pause object's collider; taps inside them never trigger a jump.
	/// </summary>
	private Bounds _noClickZone;
	private int _numJumps;

	private FlightMode _flightMode;
	private Vector3 _targetFlightPosition;
	public float _exactFlight_SpeedFactorMin = 0.8f;
	public float _exactFlight_SpeedFactorMax = 1.2f;
	
	public float AntiFlickerDegDiff = 0.7f;
	private bool _isPaused_Input;
	private float _pauseTimer_Input;
	private float _pauseTime_Input = 1.0f;
	/// <summary>
	/// Sampled every physics step while gravity is off, so collision handling can use the velocity
	/// from before the impact.
	/// </summary>
	private Vector3 _lastVelocity;
	
	private float _tapScaleTimer;
	private bool _isTapped;

	private bool _noJumping;
	
	private GameObject _currentCollidingObject;
	
	#region Corner Sliding
	/// <summary>
	/// Set again in each physics step by OnCollisionEnter/OnCollisionStay and cleared at the end of
	/// FixedUpdate, so it is true only while contact with the sliding wall continues.
	/// </summary>
	private bool _stillCornerSliding;
	private Collider _cornerSlidingCollider;
	private Vector3 _cornerSlidingStartVelocity;
	private bool _notTouchingAnythingWhileCornerSliding;
	#endregion
	
	
	// Used for check in scripts like UIIngameController to check for how long the player
	// has it's feet on the ground during a level (e.g. not flying or before the first jump)
	private int _numGroundTouches = 0;
	public int NumGroundTouches {
		get {
			return _numGroundTouches;
		}
		private set {
			_numGroundTouches = Mathf.Min(value, 0);
		}
	}

	[HideInInspector]
	public bool AnimChangesAllowed {
		// When false, changeState skips the knockback, falling and flying animations; the idle and
		// win animations still play.
		private get {
			return _animChangesAllowed;
		}
		set {
			_animChangesAllowed = value;
		}
	}	
	
	[HideInInspector]
	public bool isFlying {
		get {
			if(_justCollided)
				return true;
			return _state == State.FLYING;
		}
	}	
	
	public void Start(){
		_numJumps = 0;
		_touchLengthTimer = 0;
		
		_transform = transform;
		_rigidbody = rigidbody;

		_trailTime = _trailRenderer.time;
		_trailRenderer.time = 0;
		_trailRenderer.enabled = true;
		
		int ownLayer = LayerMask.NameToLayer("Player");
		int collectableLayer = LayerMask.NameToLayer("Collectable");
		
		// The Player and Collectable layers never collide physically.
		Physics.IgnoreLayerCollision(ownLayer, collectableLayer);
		_noClickZone = Pause.getGameObject().collider.bounds;
		
		_knockBackEffect = KnockbackEffect.instance;
		
		_playsSoundsScript = GetComponent<PlaysSoundsAdvanced>();
		
		changeState(State.IDLE);
		
		Messenger.AddListener("LEVEL_START_EVENT", onLevelStart);
		
		// Update and FixedUpdate stay off until onLevelStart re-enables the component.
		enabled = false;
	}
	
	public void OnDestroy(){
		_numJumps = 0;

		try {
			// Removal can throw when the listener is already gone; that specific exception is
			// swallowed and any other is logged.
			Messenger.RemoveListener("LEVEL_START_EVENT", onLevelStart);
		}
		catch(MessengerInternal.ListenerException)
		{
			// Erg, GC-Allocating Exceptions. I don't want to put #IFDEFs everywhere.
		}
		catch(System.Exception e) {
			Debug.LogError(string.Format("Error in JumpPlayer::OnDestroy() when trying to remove LevelUpdater.LEVEL_START_EVENT-listner ! \nMessage: {0}\nStacktrace: {1}", e.Message, StackTraceUtility.ExtractStackTrace()));
		}

		if(_knockBackEffect != null)
			_knockBackEffect.hide();
	}
	
	public void onLevelStart(){
		_numJumps = 0;
		
		_numGroundTouches = 0;
		
		enabled = true;
		
		changeState(State.IDLE);
		
		_vectorDragger = FindObjectOfType(typeof(VectorDragger)) as VectorDragger;
		
		// For the two named intro level files, the dragger is detached from the player and
		// disabled, and tilt is turned off; otherwise it is bound to this player and reset.
		if (_vectorDragger != null) {
			if (!string.IsNullOrEmpty(LevelLoader.CurrentlyLoadedLevelFileName) && LevelLoader.CurrentlyLoadedLevelFileName.Equals("A001introduction.xml") 
					|| !string.IsNullOrEmpty(LevelLoader.CurrentlyLoadedLevelFileName) && LevelLoader.CurrentlyLoadedLevelFileName.Equals("Lite001.xml")) {
				// Make the intro level special. 
				_vectorDragger._player = null;
				_vectorDragger.Reset();
				_vectorDragger.Disable();
				GravityTumbler.DisableTilt();
			} else {
				_vectorDragger._player = this;
				_vectorDragger.Reset();
			}
		}
	}
	
	public void TappedPlayer(){
		if(!_noJumping){
			// Restarts the scale pulse in updateVisuals; it is ignored after TurnOffJumpControls.
			_isTapped = true;
			_tapScaleTimer = _tapScaleTime;
		}
	}
	
	public void winPose(){
		changeState(State.WIN);
	}
	
	void changeState(State newState){
		
		// goodState keeps a repeated state from restarting its looping animation; IDLE and WIN
		// replay theirs every time.
		bool goodState = newState != _state && AnimChangesAllowed;
		
		switch(newState){
		case State.IDLE:
			_easySprite.playAnim("idle");
			
			RaycastHit hit;
			// Aligns the player to ground within 1.5 units along gravity. The normal's angle from
			// up, Atan2(x, y), is mirrored to 360 minus it; for example, a normal of (1,1) gives
			// 45, then 315 degrees.
			if(Physics.Raycast(_transform.position, Physics.gravity, out hit, _lookForGroundSearchLength)){
				float _angle = Mathf.Atan2(hit.normal.x, hit.normal.y) * Mathf.Rad2Deg;
				_angle = 360f - _angle;
				_transform.rotation = Quaternion.Euler(0f, 0f, _angle);
				_lookForGroundPollingTimer = 0f;
			}
			break;
		case State.KNOCKBACK:
			if(goodState)
				_easySprite.playAnim("knockBack");

			break;
		case State.FALLING:
			if(goodState)
				_easySprite.playAnim("falling");

			break;
		case State.FLYING:
			if(goodState)
				_easySprite.playAnim("flying");
			// Setting the timer to its full period lets the first tilt-mode ground poll after the
			// flight run at once, if gravity has changed.
			_lookForGroundPollingTimer = _lookForGroundPollingTime;
			break;
		case State.WIN:
			_easySprite.playAnim("winPose");
			break;
		}
		
		_state = newState;
	}
	
	public void OnCollisionEnter(Collision collisionInfo){
		// only count a hit if we are currently flying
		if(!_rigidbody.useGravity){
			// The ray starts half a unit out from the first contact and points back at the
			// surface. vecAngle is 0 when the pre-impact velocity runs parallel to the surface and
			// 90 when it hits head-on, so glancing hits within ±_inboundAngleRange are ignored and
			// flight continues.
			ContactPoint cp = collisionInfo.contacts[0];
			Vector3 checkPos = cp.point+cp.normal*0.5f;
			
			// early abort if the collision is to shallow
			Vector3 rayDir = -cp.normal;
			// Builds a mask of every layer except Player.
			int nonPlayerMask = LayerMask.NameToLayer("Player");
			nonPlayerMask = 1 << nonPlayerMask;
			nonPlayerMask = ~nonPlayerMask;
			
			RaycastHit surfaceHit;
			if(Physics.Raycast(checkPos, rayDir, out surfaceHit, 1f, nonPlayerMask)){
				float vecAngle = Vector3.Angle(surfaceHit.normal, _lastVelocity.normalized) - 90f;
				if(vecAngle>-_inboundAngleRange && vecAngle<_inboundAngleRange){
					return;
				}
			}

			// A Solid-layer hit with nothing within 2 units ahead along the flight direction is
			// treated as clipping a corner: flight continues, and the wall and velocity are kept
			// for sliding.
			if (collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("Solid")
					&& !Physics.Raycast(transform.position, _lastVelocity.normalized, out surfaceHit, 2f, nonPlayerMask)) {
				// Corner Sliding!
				_cornerSlidingCollider = collisionInfo.collider;
				
				_cornerSlidingStartVelocity = _lastVelocity;
				
				_stillCornerSliding = true;
				return;
			}
			
			_knockBackEffect.transform.position = cp.point;
			// A normal pointing straight up (90°) gives 360, so the effect stands upright on the
			// surface it hit.
			float _angle = Mathf.Atan2(cp.normal.y, cp.normal.x) * Mathf.Rad2Deg + 270f;
			
			_knockBackEffect.transform.rotation = Quaternion.Euler(0f, 0f, _angle);
			CameraShake.StartShake(Camera.main, 0.05f, 0.07f, 0.07f);
			_knockBackEffect.show();
			
			stopFlight();
			_justCollided = true;
			
			// The tag is checked here, not the layer as above, when counting ground touches.
			if(collisionInfo.collider.gameObject.tag == "Solid")
			{
				_numGroundTouches++;
			}
			
			if(_playsSoundsScript != null){
				_playsSoundsScript.PlayRandomSound("player_hitWall", true, false);
			}
		}
	}
	
	public void TurnOffJumpControls(){
		_noJumping = true;
	}
	
	public void Update(){
		if(Pause.isPaused){
			return;
		}
		// While a PauseInput window runs, the rest of Update is skipped, including updateVisuals.
		if(enabled && _isPaused_Input){
			_pauseTimer_Input += Time.deltaTime;
			if(_pauseTimer_Input >= _pauseTime_Input){
				_isPaused_Input = false;
				_pauseTimer_Input = 0f;
			}
			return;
		}
		_justCollided = false;
		if(!_noJumping && !_state.Equals(State.WIN)){
			// Reapplies the velocity from before the corner impact while the slide has lost
			// contact, so the course does not change.
			if(_notTouchingAnythingWhileCornerSliding && _state.Equals(State.FLYING)) {
				_rigidbody.velocity = _cornerSlidingStartVelocity;
			}
			bool _isWaitingForSwipeInput = _vectorDragger == null ? false : _vectorDragger.IsWaitingForPlayerSwipeJump;
			if (_isWaitingForSwipeInput) {
				// Don't interfere with the Swipe-DirectionJump (dont allow clicks)
			}
			else {
				if(Input.GetMouseButtonDown(0)){
					// The press length restarts on each press and grows while the button is held;
					// taps of 0.3 s or more never jump.
					_touchLengthTimer = 0.0f;
				}
				if(Input.GetMouseButton(0)){
					_touchLengthTimer += Time.deltaTime;
				}
				
				// With a VectorDragger, JustAbortedDrag is true only on the release frame of a
				// press that never became a visible drag.
				bool justAbortedDrag = _vectorDragger == null ? true : _vectorDragger.JustAbortedDrag;
				bool _isShortTap = _touchLengthTimer < 0.3f;
				
				if (justAbortedDrag && _canJump && _isShortTap) {
					_noClickZone = Pause.getGameObject().collider.bounds;
						
					Vector3 mouseClickedAt = Input.mousePosition;
					// The screen point gets the pause collider's z as depth, and the result is
					// forced onto that z, so Contains effectively tests only x and y.
					mouseClickedAt.z = _noClickZone.center.z;
					
					Vector3 _worldCoordsMousePos = Camera.main.ScreenToWorldPoint(mouseClickedAt);
					_worldCoordsMousePos.z = _noClickZone.center.z;
					
					if(!_noClickZone.Contains(_worldCoordsMousePos)){
						jump(_worldCoordsMousePos);
					}
				}
			}
		}
		
		updateVisuals();
	}
	
	public void FixedUpdate(){
		
		
		if(!_rigidbody.useGravity)
		{
			// Sampled before the pause check, so the value stays current even while paused.
			_lastVelocity = _rigidbody.velocity;
		}
		
		
		if(Pause.isPaused){
			return;
		}
		
		if(_rigidbody == null)
			return;
		
		if(_state.Equals(State.FLYING) && _flightMode == FlightMode.EXACT) {
			// EXACT flights end within 0.5 units of the target in the XY plane; x and y are then
			// snapped onto it and z is kept.
			float distToTargetPos = Mathf.Abs(Vector2.Distance(_targetFlightPosition.XY(), _transform.position.XY()));
			if(distToTargetPos < 0.5f) {
				stopFlight();
				
				// snap to target...
				Vector3 fixFlightPosition = transform.position;
				fixFlightPosition.x = _targetFlightPosition.x;
				fixFlightPosition.y = _targetFlightPosition.y;
				transform.position = fixFlightPosition;
			}
		} else {
			// Corner Sliding (when Player gets stuck in corners
			// and has no velocity, automatically don't touch anything, so 
			// start corner sliding effect)
			if(_cornerSlidingCollider != null && !_stillCornerSliding) {
				_notTouchingAnythingWhileCornerSliding = true;
			}
			// Once Update's reapplied velocity holds unchanged, the slide state is dropped and
			// updateVisuals resumes turning the sprite with the velocity.
			if(_notTouchingAnythingWhileCornerSliding && _rigidbody.velocity == _cornerSlidingStartVelocity) {
				// This is the signal that he is corner sliding around walls without physical contact
				_cornerSlidingCollider = null;
				_notTouchingAnythingWhileCornerSliding = false;
			}
			
			// With gravity on, jumping is re-enabled after _recoveryAfterKnockback. With gravity
			// off, a flight slower than _slowFlyingVelocity that is not corner sliding is stopped,
			// and any Block touched this step is broken. Because these branches are exclusive, the
			// KNOCKBACK timer continues only after _canJump returns; with the defaults, IDLE comes
			// 0.3 s after stopFlight.
			if(!_canJump && !_state.Equals(State.WIN)){
				if(_rigidbody.useGravity){
					_sleepTimer += Time.fixedDeltaTime;
					if(_sleepTimer >= _recoveryAfterKnockback){
						_canJump = true;
					}
				}else{
					if(_rigidbody.velocity.magnitude < _slowFlyingVelocity && _cornerSlidingCollider == null
							&& _notTouchingAnythingWhileCornerSliding == false) {
						stopFlight();
						if(_currentCollidingObject != null){
							Breakable _breakable = _currentCollidingObject.GetComponent<Breakable>();
							if(_breakable != null){
								_breakable.destroy();
							}
						}
					}
				}
			}else if(_state.Equals(State.KNOCKBACK)){
				_sleepTimer += Time.fixedDeltaTime;
				if(_sleepTimer >= _knockbackAnimationTime){
					changeState(State.IDLE);
				}
			}else if(_state.Equals(State.IDLE)){
				if(_rigidbody.velocity.magnitude > _stillVelocity){
					changeState(State.FALLING);
				}
			}else if(_state.Equals(State.FALLING)){
				Vector3 groundNormal;
				
				// Falling ends only when the player is nearly still and ground lies within 1.5
				// units along gravity.
				if(_rigidbody.velocity.magnitude <= _stillVelocity && findGround(out groundNormal)){
					_numGroundTouches++;
					changeState(State.IDLE);
				}
			}
		}
		// Unity runs collision callbacks after FixedUpdate, so these values are filled again by
		// this step's contacts before the next step reads them.
		_currentCollidingObject = null;
		_stillCornerSliding = false;
	}
	
	/// <summary>
	/// Turns per frame by the shortest signed difference times 7 × deltaTime, never past the
	/// target; for example, a 90-degree gap at 60 fps turns 10.5 degrees. With tilt on, the
	/// AntiFlickerDegDiff branch nudges z by only 0.025 degrees and returns.
	/// </summary>
	void rotateTowards(float angle){
		float _rot = _transform.rotation.eulerAngles.z;
		// Wraps the gap into ±180; for example, a target of 10 from 350 gives -340, which becomes
		// +20.
		float _diff = angle % 360f - _rot;
		if(_diff > 180)
			_diff -= 360;
		else if(_diff < -180)
			_diff += 360;
		
		float _rotation = _diff * Time.deltaTime * 7f;
		if (GravityTumbler.IsUsingTilt) {
			float _finalDiff = Mathf.Abs(_rotation - _rot);
			if(_finalDiff < AntiFlickerDegDiff) {
				Vector3 _newRotation = _transform.rotation.eulerAngles;
				_newRotation.z = _rot + (_rotation > _rot ? 0.025f : -0.025f);
				_transform.rotation = Quaternion.Euler(_newRotation);
				return;
			}
		}
		
		if(_rotation < 0f && _rotation < _diff || _rotation > 0f && _rotation > _diff){
			_rotation = _diff;
		}
		_transform.Rotate(Vector3.forward, _rotation);
	}
	
	void updateVisuals(){
		if(_tapScaleTime > 0){
			_tapScaleTimer -= Time.deltaTime;
			if(_tapScaleTimer <= 0 && _isTapped){
				_isTapped = false;
				_tapScaleTimer += _tapScaleTime;
			}
			
			// The sprite scale is 1 + _tapScaleIncrease × the remaining fraction of the timer; for
			// example, 1.3 right after a tap with 0.3, falling linearly to 1.
			float _factor = Mathf.Clamp01(_tapScaleTimer / _tapScaleTime);
			
			_easySprite.transform.localScale = Vector3.one + Vector3.one * _factor * _tapScaleIncrease;
		}
		
		switch(_state){
		case State.WIN:
			_transform.rotation = Quaternion.identity;
			break;
		case State.FALLING:
			// Points the sprite's feet along gravity; for example, gravity (0,-9.81) gives -180 +
			// 180 = 0.
			float _grav_angle = -Mathf.Atan2(Physics.gravity.x, Physics.gravity.y) * Mathf.Rad2Deg + 180f;
			rotateTowards(_grav_angle);
			break;
		case State.IDLE:
			// everything else has to be in FixedUpdate because of the collision detection.
			// If we change the quaternion because of raytracing here there is a mismatch
			// and we get the floor eating problem. To circumvent this, we will only update
			// the rotation in IDLE mode, because we don't move and don't need collision detection here
			if(base.rigidbody.velocity.magnitude > _stillVelocity){
				changeState(State.FALLING);
			}else{
				Vector3 groundNormal;
				if(findGround(out groundNormal)){
					float _angle = Mathf.Atan2(groundNormal.x, groundNormal.y) * Mathf.Rad2Deg;
					_angle = 360f - _angle;
					_transform.rotation = Quaternion.Euler(0f, 0f, _angle);
				}else{
					changeState(State.FALLING);
				}
			}
			break;
		case State.FLYING:
			// If we still are corner sliding we should force him not to turn anymore
			if(_cornerSlidingCollider == null) {
				// Points the sprite's up along the velocity; for example, a velocity of (1,0)
				// gives 90, so the rotation is 270.
				float _vel_angle = Mathf.Atan2(_rigidbody.velocity.x, _rigidbody.velocity.y) * Mathf.Rad2Deg;
				_transform.rotation = Quaternion.Euler(0f, 0f, 360f - _vel_angle);
			}
			break;
		case State.KNOCKBACK:
			break;
		}
	}

	const float _lookForGroundSearchLength = 1.5f;
	const float _lookForGroundPollingTime = 0.6f;
	/// <summary>
	/// Gravity must move by more than a third of a unit (vector distance) before a tilt-mode ground
	/// poll counts.
	/// </summary>
	const float _lookForGroundDiffThreshold = 0.333f;
	float _lookForGroundPollingTimer = 0f;
	Vector3 _lastGroundLookupHitNormal = Vector3.up;
	Vector2 _lastFindGroundGravity = Vector3.down;
	
	/// <summary>
	/// Throttles ground raycasts in tilt mode: returns true no sooner than 0.6 s after the last
	/// true result, and only when gravity has changed since then.
	/// </summary>
	private bool ShouldLookForGround () {
		_lookForGroundPollingTimer += Time.fixedDeltaTime;
		if (_lookForGroundPollingTimer >= _lookForGroundPollingTime) {
			// check gravity
			float _gravityDifference = Mathf.Abs(Vector3.Distance(Physics.gravity, _lastFindGroundGravity));
			if (_gravityDifference > _lookForGroundDiffThreshold) {
				// okay, gravity was changed. Now we care
				_lookForGroundPollingTimer = 0;
				_lastFindGroundGravity = Physics.gravity;
				return true;
			}
		}
		return false;
	}

	private bool findGround (out Vector3 hitNormal) {
		return findGround(out hitNormal, _lookForGroundSearchLength);
	}

	private bool findGround(out Vector3 hitNormal, float searchLength){
		// A skipped raycast reports ground found with the previous normal; a miss returns false. z
		// is zeroed to keep the normal in the play plane.
		hitNormal = _lastGroundLookupHitNormal;
		
		bool _raycastGround = !GravityTumbler.IsUsingTilt;
		if (! _raycastGround) {
			// potentially, only check every X frames
			if(_state == State.FALLING) {
				// Special cases: When Player is falling, update every frame!
				_raycastGround = true;
			} else {
				_raycastGround = ShouldLookForGround();
			}
		}

		if (_raycastGround) {
			RaycastHit hitInfo;
			if (Physics.Raycast(_transform.position, Physics.gravity, out hitInfo, searchLength)) {
				hitNormal = hitInfo.normal;
				hitNormal.z = 0;
				_lastGroundLookupHitNormal = hitNormal;
				return true;
			}
			return false;
		} else {
			hitNormal = _lastGroundLookupHitNormal;
			return true;
		}
	}
	
	public int GetNumJumps(){
		return _numJumps;
	}
	
	public void ResetNumJumps(){
		_numJumps = 0;
	}
	
	/// <summary>
	/// The velocity points from the player toward the target in XY at _jumpForce. EXACT scales it
	/// by the distance over about 10.6 units, clamped to [0.8, 1.2]: for example, 5 units gives
	/// 0.47, clamped to 0.8, and 15 units gives 1.42, clamped to 1.2.
	/// </summary>
	public void jump(Vector3 towardsPosition, FlightMode mode = FlightMode.DIRECTION){
		_flightMode = mode;
		
		_numJumps++;
		
		Vector3 _diff = (_transform.position - towardsPosition);
		Vector3 _normalized = _diff;
		_normalized.z = 0f;
		_normalized.Normalize();

		Vector3 _vel;
		if(mode == FlightMode.EXACT) {
			_targetFlightPosition = towardsPosition;
			float _factor = Mathf.Clamp(Mathf.Abs(_diff.XY().magnitude / (_levelDiagonalDistance * 0.75f)), _exactFlight_SpeedFactorMin, _exactFlight_SpeedFactorMax);
			_vel = _normalized * (-_jumpForce * _factor);
		} else {
			_vel = _normalized * -_jumpForce;
		}
		
		// Gravity being off is what the rest of the class reads as being in flight.
		_rigidbody.useGravity = false;
		_rigidbody.velocity = _vel;
		
		_rigidbody.angularVelocity = Vector3.zero;
		
		_trailRenderer.time = _trailTime;
		
		_canJump = false;
		
		changeState(State.FLYING);
		
		if(_vel.x > 0){
			_easySprite.face(false);
		}else{
			_easySprite.face(true);
		}
		
		if(_playsSoundsScript != null){
			_playsSoundsScript.PlayRandomSound("player_jump", true, false);
		}
		
		if(OnJump != null)
			OnJump(_numJumps);
	}
	
	public void jumpExact(Vector3 toPosition){
		jump(toPosition, FlightMode.EXACT);
	}
	
	/// <summary>
	/// Does nothing in WIN. Otherwise it returns to gravity with zero velocity, hides the trail,
	/// restarts the recovery timer and drops any corner slide.
	/// </summary>
	public void stopFlight(){
		if(_state.Equals(State.WIN)){
			return;
		}
		
		changeState(State.KNOCKBACK);
		
		_rigidbody.useGravity = true;
		
		_rigidbody.velocity = Vector3.zero;
		
		_trailRenderer.time = 0;
		_sleepTimer = 0;
		
		_notTouchingAnythingWhileCornerSliding = false;
		_cornerSlidingCollider = null;
	}

	public void PauseInput (float seconds){
		// Ignored while disabled or while a window is already running, so a new request cannot
		// extend a running one.
		if(enabled && !_isPaused_Input) {
			_isPaused_Input = true;
			_pauseTime_Input = seconds;
			_pauseTimer_Input = 0f;
		}
	}
	
	void OnCollisionStay(Collision collisionInfo)
	{
		// Remembers a Block touched during flight, so FixedUpdate can break it if the flight
		// stalls against it.
		if(!_rigidbody.useGravity && collisionInfo.collider.gameObject.CompareTag("Block")){
			_currentCollidingObject = collisionInfo.collider.gameObject;
		}

		// Corner Sliding
		if(_cornerSlidingCollider != null) {
			// Touching any other collider while sliding ends the slide with a normal stop.
			if(collisionInfo.collider != _cornerSlidingCollider) {
				// Player left corner with his sliding collider
				
				_cornerSlidingCollider = null;
				
				stopFlight();
			} else {
				// Player still in corner with _cornerSlidingCollider (sliding along)
				_stillCornerSliding = true;
			}
		}
	}
}
