/*
 * Plays the player's death-by-fire animation. activate places and resets it, with its direction
 * set toward x = 0. Update waits for a start delay measured in real time, then drifts the sprite
 * sideways, lifts it with a jump that drag slows and reverses, and spins it. It switches to the
 * falling animation once.
 */
using UnityEngine;

[RequireComponent(typeof(EasySprite))]
public class PlayerDiesByFire : MonoBehaviour
{
    public float _startDelay;
    public float _jumpForce;
	public float _jumpDrag;

    private float _timer;
    private float _startTime;
    /// <summary>
    /// -1 when started right of x = 0, +1 otherwise.
    /// </summary>
    private float _directionModifier;
    private float _yVelocity;

	private Transform _transform;
	private EasySprite _sprite;
	
	public void Awake()
	{
		_transform = transform;
		_sprite = GetComponent< EasySprite > ();
	}
	
	public void activate(Vector3 position)
	{
		_transform.rotation = Quaternion.identity;
		gameObject.active = true;
		_timer = 0;
		_startTime = Time.realtimeSinceStartup;
		_transform.position = position;
		_yVelocity = _jumpForce;
		_sprite.playAnim ("idle");
		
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
		// Elapsed real time since activation, which Time.timeScale does not affect.
		_timer = Time.realtimeSinceStartup - _startTime;
		float deltaTime = _timer - lastTimer;
		
		if (_timer > _startDelay)
		{
			float distance = deltaTime * _directionModifier * 2f;
			
			_yVelocity -= deltaTime * _jumpDrag;
			_transform.Translate (distance, _yVelocity * deltaTime, 0, Space.World);			
            _transform.Rotate (0, 0, _directionModifier * deltaTime * -30f, Space.Self);
			
			// True only on the first frame past the delay.
			if (lastTimer <= _startDelay)
			{
				_sprite.playAnim ("falling");
			}
        }
	}
	
}
