/*
 * Plays the freed damsel's exit. activate places the object, shows it and starts a decelerating
 * upward jump. Update holds a pose and then turns the object while it flies off with growing
 * speed. deactivate zeroes the motion and hides it.
 */
using UnityEngine;

public class FreeDamsel : MonoBehaviour {

	public PlaysSoundsAdvanced _soundPlayer;
	
	public TrailRenderer _trailRenderer;
	float _trailTime;
	
	public float _posePause;
	
	public float _startVelocity;
	public float _acceleration;
	public float _rotationSpeed;
	
	public float _jumpUpGravity;
	
	bool _isJumpingUp = false;
	float _velocity;
	
	float _timer;
	
	Transform _transform;
	EasySprite _sprite;
	
	// Use this for initialization
	public void Start () {
		_transform = transform;
		
		// The inspector trail length is kept here, so activate can zero the trail during the jump
		// and the fly phase can restore it.
		_trailTime = _trailRenderer.time;
		
		gameObject.active = false;
		


		_sprite = GetComponent<EasySprite>(); 
	}
	
	public void activate(Vector3 position){
		_trailRenderer.time = 0;
		
		_transform.position = position;
		
		_velocity = _startVelocity;
		
		_transform.rotation = Quaternion.identity;
		
		_isJumpingUp = true;
		
	    gameObject.active = true;		             

		_soundPlayer.PlayRandomSound("damsel_freed", true, false);
		
		_sprite.playAnim("jumpUp");
	}
	
	public void deactivate(){
		_soundPlayer.Init();
		
		_velocity = 0f;
		_isJumpingUp = false;
		
		gameObject.active = false;
	}

	// Update is called once per frame
	public void Update () {
		
		float _deltaTime = Time.deltaTime;
		
		
		
		if(_isJumpingUp){

			_velocity -= _jumpUpGravity*_deltaTime;
			
			// Velocity keeps falling below zero with no movement, so the pose lasts _posePause /
			// _jumpUpGravity seconds; for example, 2 / 4 gives 0.5 s.
			if(_velocity <= 0){
				if(_velocity <= -_posePause){
					_isJumpingUp = false;
					_velocity = 0f;
							
					_sprite.playAnim("fly");
				}
			}else{
				_transform.Translate(0, _velocity * _deltaTime, 0);
			}
		}else{
			_trailRenderer.time = _trailTime;
			
			// The object turns until its z angle reaches 280 degrees, and speed is capped at 25
			// units per second along the rotated local up axis.
			if(_transform.rotation.eulerAngles.z < 280){
				_transform.Rotate(0, 0, _rotationSpeed * _deltaTime);
			}
			
			_velocity = Mathf.Min(_velocity+_deltaTime*_acceleration, 25f);
			
			_transform.Translate(0, _velocity * _deltaTime, 0, Space.Self);
		}
	}
}
