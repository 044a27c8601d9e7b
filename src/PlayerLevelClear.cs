/*
 * Plays the player's level-clear flight in real time. activate resets position, rotation and scale
 * and sets the timer to 0, or to -2.5 for a long delay. Update shakes the sprite with growing
 * strength until the start delay, then starts the flying animation and smoke. It then curves
 * toward x = ±5 until the approach start, and after that accelerates sideways while growing. It
 * hides itself beyond 30 units from the centre.
 */
using UnityEngine;

[RequireComponent(typeof(EasySprite))]
public class PlayerLevelClear : MonoBehaviour
{
    public float _shakeAmount;

    public GameObject _smoke;

    public float _startYVelocity;
	public float _startDelay;
	public float _diveLength;
	public float _growAmount;
	public float _approachLength;	
	public float _zRotationScale;
	public float _scaleTarget;
	
	private float _approachStart;
	private float _timer;
	private float _directionModifier;
	private float _yVelocity;
	private Vector3 _scale;
	private float _zRotation;
	private float _targetRotation;
	private Transform _transform;
	private Vector2 _startPosition;
	private EasySprite _sprite;
	
	public void Awake()
	{
		_transform = transform;
		_sprite = GetComponent< EasySprite > ();
		_scale = Vector3.one;
		_approachStart = _startDelay + _diveLength;
	}
	
	public void hide()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	public void activate(Vector3 position, bool longEffectDelay)
	{
		_transform.rotation = Quaternion.identity;
		_zRotation = 0; 
		_targetRotation = 0;
		gameObject.active = true;
		
		if (longEffectDelay)
		{
			// Shake strength uses max(0, timer), so the extra 2.5 s are spent still, with no
			// shake.
			_timer = -2.5f;
        }
        else
        {
			_timer = 0;
		}
		
		_startPosition = position;
		_transform.position = _startPosition;
		
		_sprite.playAnim ("charge");
		_yVelocity = _startYVelocity;
		
		_scale = Vector3.one;
		_transform.localScale = _scale;
		
		if (position.x > 0)
		{
			_directionModifier = -1f;
		}
		else
		{
			_directionModifier = 1f;
		}
	}
	
	public void Update()
	{
		float lastTimer = _timer;
		var dt =  RealTime.deltaTime;
		_timer += dt;
		
		if (_timer < _startDelay)
		{
			Vector3 newPosition = _startPosition;
			
			float shakeAmount = Mathf.Max (0f, _timer) * _shakeAmount;
			newPosition.x += Random.Range (-shakeAmount, shakeAmount);
			
			_transform.position = newPosition;
		}
		else
		{
			if (lastTimer < _startDelay)
			{
                _sprite.playAnim("flying");
                _smoke.active = true;
			}
			
			float xVelocity = 0;
			float scaleRate = 1f;
			
			if (_timer < _approachStart)
			{
				// Upward speed falls linearly to zero at the approach start: 0.5 s before it, the
				// speed is 0.5 times the start velocity.
				_yVelocity = -(_timer - _approachStart) * _startYVelocity;
				
				float horizontalEnd = _directionModifier * 5f;
				// Speed toward x = ±5 is proportional to both the remaining distance and the
				// remaining approach time.
				float horizontalRate = (horizontalEnd - _transform.position.x) * 4f;
				
				float approachTimer = _approachStart - _timer;
				
				xVelocity = (approachTimer * horizontalRate);
				
				_zRotation -= Mathf.Sign (xVelocity) * dt * _zRotationScale;
			}
			else
			{
				if (Mathf.Abs (_transform.position.x) > 30f)
				{
					hide ();
					return;
				}
				
				float verticalEnd = 2f;
				float verticalDistance = verticalEnd - _transform.position.y;
				_yVelocity = (verticalDistance / _approachLength) * 1.8f;
				
				scaleRate = 1f + (_timer - _approachStart);
				// Raises the rate to the sixth power: 1 s past the approach start gives 2^6 = 64
				// times the base growth.
				scaleRate *= scaleRate * scaleRate * scaleRate * scaleRate * scaleRate;
				
				float fallTimer = _timer - _approachStart;
				// Reverses the horizontal direction with quadratic acceleration: 0.5 s in gives
				// (0.5 * 20)^2 = 100 units per second.
				xVelocity = -_directionModifier * Mathf.Pow (fallTimer * 20f, 2f);
				_targetRotation = -Mathf.Sign (xVelocity) * 18f;
				// Eases the rotation toward ±18 degrees at three times the approach rotation rate,
				// clamped so it never overshoots.
				if (_zRotation < _targetRotation)
				{
					_zRotation = Mathf.Min (_zRotation + (_zRotationScale * dt * 3f), _targetRotation);
				}
				else if (_zRotation > _targetRotation)
				{
					_zRotation = Mathf.Max (_zRotation - (_zRotationScale * dt * 3f), _targetRotation);
				}
			}
			
			float scaleAmount = _growAmount * dt * scaleRate;
			_scale.x += scaleAmount;
			if (_scale.x >= _scaleTarget)
			{
				_scale.x = _scaleTarget;
			}
			_scale.y = _scale.x;
			_transform.localScale = _scale;

			_transform.Translate (xVelocity * dt, _yVelocity * dt, 0, Space.World);
			_transform.rotation = Quaternion.Euler (0, 0, _zRotation);
			
			_smoke.transform.Rotate (0, 0, 150f * dt);
		}
    }
}
