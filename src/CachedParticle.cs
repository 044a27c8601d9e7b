/*
 * A reusable particle that, each time its object is enabled, draws a random lifetime, speed, start
 * rotation and scale. It moves along the direction it was emitted in while spinning, shrinks away
 * over _fadeOutTime once its lifetime ends, and then deactivates itself. Subclasses hook in
 * through init, setFade, fadeOver and an overridable deltaTime.
 */
using UnityEngine;

public class CachedParticle : MonoBehaviour 
{
	public float _minLifeTime;
	public float _maxLifeTime;
	public Vector2 _minSpeed;
	public Vector2 _maxSpeed;
	public float _rotationSpeed;//ONLY AVAILABLE FOR PARTICLES WITH Z-AXIS FACING CAMERA
	public float _minStartRotation;
	public float _maxStartRotation;
	public float _minScale;
	public float _maxScale;
	public float _fadeOutTime;
	
	private Vector2 _direction;
	private Vector2 _currentSpeed;
	private float _scale;
	private float _lifeTime;
	private Quaternion _currentWorldRotation;

	protected Vector3 _tempVector;
	
	private float _timer;
	private Transform _transform;
	
	// Use this for initialization
	public void Awake ()
	{
		_currentSpeed = new Vector2();
		_tempVector = new Vector3();
		_transform = transform;
	}

	public void OnEnable () 
	{
		_timer = 0f;
		
		_lifeTime = Random.Range( _minLifeTime, _maxLifeTime );
		_currentSpeed.x = Random.Range( _minSpeed.x, _maxSpeed.x );
		_currentSpeed.y = Random.Range( _minSpeed.y, _maxSpeed.y );
		
		// The emitted rotation is saved so movement follows the emission direction even while the
		// visible sprite spins.
		_currentWorldRotation = _transform.rotation;
		
		// The start angle is the emitter's z angle plus a random offset; any x and y rotation is
		// dropped.
		float startRotation = _currentWorldRotation.eulerAngles.z + Random.Range( _minStartRotation, _maxStartRotation );
		_transform.rotation = Quaternion.Euler(0,0,startRotation);
		
		_scale = Random.Range( _minScale, _maxScale );
		_tempVector.x = _scale;
		_tempVector.y = _scale;
		_tempVector.z = 1f;
		_transform.localScale = _tempVector;

		init();
	}
	
	protected virtual void init()
	{
	}
	
	protected virtual float deltaTime
	{
		get
		{
			return Time.deltaTime;
		}
	}
	
	public void Update() 
	{
		Quaternion oldRotation = _transform.rotation;
		// Translates in the saved emission frame and then restores the spinning rotation. A speed
		// of (0, 2) therefore always moves 2 units per second along the emitter's up direction,
		// whatever the spin.
		_transform.rotation = _currentWorldRotation;
		_transform.Translate( _currentSpeed.x * deltaTime, _currentSpeed.y * deltaTime, 0, Space.Self );
		_transform.rotation = oldRotation;
		_transform.Rotate( 0,0, _rotationSpeed * deltaTime );
		
		_timer += deltaTime;
		// Example: with a lifetime of 1 and a fade of 0.5, the fade scale is 0.5 at 1.25 seconds;
		// at 1.5 seconds fadeOver runs and the object deactivates. A fade time of zero ends the
		// particle at once with no division.
		if( _timer >= _lifeTime )
		{
			if( _timer >= _lifeTime + _fadeOutTime )
			{
				fadeOver();
				gameObject.active = false;
			}
			else
			{
				setFade( 1f - (_timer-_lifeTime) / _fadeOutTime );
			}
		}
	}
	
	protected virtual void setFade( float fadeScale )
	{
		// The default fade shrinks x and y in proportion, down toward zero.
		_tempVector.x = _scale * fadeScale ;
		_tempVector.y = _scale * fadeScale ;
		_tempVector.z = 1f;
		_transform.localScale = _tempVector;
	}
	
	protected virtual void fadeOver()
	{
	}
}
