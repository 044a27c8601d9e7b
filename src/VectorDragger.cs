/*
 * Turns mouse or touch input into drag and swipe signals for JumpPlayer. A press near the player
 * in tilt mode or during flight starts a swipe that fires jump on release, once the finger is
 * farther away. Otherwise, dragging beyond the dead zone shows a direction arrow and records
 * LastDrag on release. A release that did not end a visible drag sets JustAbortedDrag for one
 * frame, which JumpPlayer reads as a tap. The component stays disabled until Reset.
 */
using UnityEngine;

public class VectorDragger : MonoBehaviour {

	/// <summary>
	/// True from a press near the player until the release that fires the swipe jump; JumpPlayer
	/// ignores taps meanwhile.
	/// </summary>
	public bool IsWaitingForPlayerSwipeJump {
		get;
		private set;
	}
	
	bool _justCompletedDrag = false;
	public bool JustAbortedDrag {
		get {
			return _justAbortedDrag;
		}
		private set {
			_justAbortedDrag = value;
		}
	}
	public bool JustCompletedDrag {
		get {
			return _justCompletedDrag;
		}
		private set {
			_justCompletedDrag = value;
		}
	}
	
	public float _deadZoneSize = 1;
	public float _distFromPlayerToInitSwipeJump = 1;

	Vector3 _lastDrag = Vector3.zero;
	public Vector3 LastDrag {
		get {
			return _lastDrag;
		}
		private set {
			_lastDrag = value;
		}
	}
	
	public GameObject _visualObject;
	
	public JumpPlayer _player;

	/// <summary>
	/// Set while paused, so the press in progress neither draws nor completes a drag; it is cleared
	/// on the next release.
	/// </summary>
	bool _ignoreNextDragCommand = false;
	
	bool _justAbortedDrag = false;
	
	/// <summary>
	/// Remembers the arrow's visibility at Disable, so Reset can restore it.
	/// </summary>
	bool _visualObjectVisibleOnDisable = false;
	
	Transform _transform;
	
	bool _isDisabled = false;
	/// <summary>
	/// Lets Disable(true) remain in force through the following Reset.
	/// </summary>
	bool _disableNextReset = false;
	
	float _cameraDistance = 10;
	
	// Use this for initialization
	public void Start () {
		TryFindPlayer();
		IsWaitingForPlayerSwipeJump = false;
		
		_transform.position = Input.mousePosition;
		_visualObject.SetActiveRecursively(false);
	}
	
	public void Awake() {
		TryFindPlayer();

		_transform = transform;
		_visualObject.active = false;
		enabled = false;
	}
	
	public void Reset() {
		_isDragging = false;
		_justCompletedDrag = false;
		_justAbortedDrag = false;
		_ignoreNextDragCommand = false;

		IsWaitingForPlayerSwipeJump = false;
		
		_lastDrag = Vector3.zero;
		
		TryFindPlayer();
		
		_transform = transform;
		_visualObject.active = _visualObjectVisibleOnDisable;
		
		_transform.position = Input.mousePosition;
		if(_disableNextReset) {
			_isDisabled = true;
			_disableNextReset = false;
		} else {
			_isDisabled = false;
		}
		
		enabled = true;
	}
	
	bool _isDragging = false;
	
	public void Update () {
		Vector3 mousePos = Input.mousePosition;
		mousePos.z = _cameraDistance;
		// Converts the pointer to world space at a fixed depth of 10 in front of the camera.
		Vector3 mouseClickedAt = Camera.main.ScreenToWorldPoint(mousePos);
		
		if(Pause.isPaused){
			_visualObject.active = false;
			_ignoreNextDragCommand = true;
			return;
		}
		// These flags last only one frame; each release sets them again.
		_justCompletedDrag = false;
		_justAbortedDrag = false;

		if(Input.GetMouseButtonDown(0)){
			_transform.position = mouseClickedAt;
			
			if(_player == null) {
				IsWaitingForPlayerSwipeJump = false;
			} else if(GravityTumbler.IsUsingTilt || _player.isFlying) {
				// Check if the player touched somewhere close to the player (self) to init the swipe direction jump feature
				//  this is also active when the player is not flying, as long as he is in GravityTumblin
				IsWaitingForPlayerSwipeJump = SwipeJumpDistToPlayer() <= _distFromPlayerToInitSwipeJump;
				if(IsWaitingForPlayerSwipeJump) {
					_player.TappedPlayer();
					_visualObject.active = false;
				}
			}
		}
		if(!_isDisabled && Input.GetMouseButtonDown(0)){
			_isDragging = true;
		}
		
		if(Input.GetMouseButton(0)){
			// The arrow shows only once the pointer is more than _deadZoneSize from the press
			// point, and never during a swipe, while disabled or in tilt mode.
			if(!_ignoreNextDragCommand && !IsWaitingForPlayerSwipeJump && !_isDisabled && !GravityTumbler.IsUsingTilt) {
				float _diff = (mouseClickedAt - _transform.position).magnitude;
				if(_diff > _deadZoneSize && gameObject.active){
					_visualObject.SetActiveRecursively(true);
					setLengthAndDirection(mouseClickedAt);
				}else{
					_visualObject.SetActiveRecursively(false);
				}
			}
		}else if(Input.GetMouseButtonUp(0)){
			_justCompletedDrag = false;
			
			if (_player == null) {
				IsWaitingForPlayerSwipeJump = false;
			} else {
				// The swipe jump fires toward the release point only if the release lies outside
				// the init radius around the player.
				if (IsWaitingForPlayerSwipeJump && (SwipeJumpDistToPlayer() > _distFromPlayerToInitSwipeJump)) {
					// Fire the jump (was delayed because it may be still flying)
					IsWaitingForPlayerSwipeJump = false;
					if(GravityTumbler.IsUsingTilt) {
						_justAbortedDrag = true;
					}
					_player.jump(mouseClickedAt);
				}
			}
			
			if(_ignoreNextDragCommand) {
				_ignoreNextDragCommand = false;
				_visualObject.active = false;
			} else if(_visualObject.active && _isDragging){
				Vector3 mousePosThisFrame = Input.mousePosition;
				mousePosThisFrame.z = _cameraDistance;
				Vector3 mouseClickedAtThisFrame = Camera.main.ScreenToWorldPoint(mousePosThisFrame);
				
				_visualObject.active = false;
				_justCompletedDrag = true;
				_lastDrag = mouseClickedAtThisFrame - _transform.position;
			} else {
				// Any other release counts as aborted, which is JumpPlayer's tap signal.
				_justAbortedDrag = true;
				if(GravityTumbler.IsUsingTilt) {
					_justCompletedDrag = false;
				}
			}
			_isDragging = false;
		}
	}
	
	private float SwipeJumpDistToPlayer() {
		// Measures in XY only, from the pointer converted to world space to the player.
		float _distToTouch = Mathf.Abs(Vector2.Distance(Camera.main.ScreenToWorldPoint(Input.mousePosition.XY()), _player.transform.position.XY()));
		
		return _distToTouch;
	}
	
	public void Disable(bool disableNextReset = false){
		_visualObjectVisibleOnDisable = _visualObject.active;
		_visualObject.SetActiveRecursively(false);
		_isDisabled = true;
		_disableNextReset = disableNextReset;
	}
	
	void setLengthAndDirection(Vector3 toPosition){
		Vector3 _euler = _transform.rotation.eulerAngles;
		
		// The arrow angle runs from the press point to the pointer: 0° to the right, 90° up.
		_euler.z = Mathf.Atan2(toPosition.y-_transform.position.y, toPosition.x-_transform.position.x)*Mathf.Rad2Deg;
		
		_transform.rotation = Quaternion.Euler(_euler);
	}
	
	private void TryFindPlayer() {
		if(_player == null) {
			// Takes the first JumpPlayer found and warns if there are several or none.
			object[] allPlayers = FindSceneObjectsOfType(typeof(JumpPlayer));
			if(allPlayers != null && allPlayers.Length > 0) {
				if(allPlayers.Length > 1) {
					Debug.LogWarning("Somehow more than one player found in the Scene by VectorDragger !");
				}
				_player = allPlayers[0] as JumpPlayer;
			}
			
			if(_player == null) {
				Debug.LogWarning("VectorDragger could not find any player in the scene !");
			}
		}
	}
}
