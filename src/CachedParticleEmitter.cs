/*
 * Takes objects from an ObjectCache and fires them as particles at this emitter's position and
 * rotation, either on a timer in Update or on demand through the emit overloads. Re-enabling each
 * object runs its OnEnable, which for a CachedParticle draws fresh random values.
 */
using UnityEngine;

public class CachedParticleEmitter : MonoBehaviour 
{
	public ObjectCache _objectCache;
	public int _numberOfParticlesPerEmission;
	public Vector2 _emissionAreaSize;
	public float _emissionInterval;

	private float _timer;
	private Transform _transform;
	public bool _activeOnStart;
	public float _rotationWithEachEmit;

	public virtual void emit() 
	{
		for( int i=0; i < _numberOfParticlesPerEmission; i++ )
		{
			GameObject particle = _objectCache.getAnObject();
			particle.transform.position = _transform.position;
			particle.transform.rotation = _transform.rotation;
			// Switching the object off and then on forces OnEnable to run, even if the object was
			// still active from an earlier use.
			particle.active = false;
			particle.active = true;
			
			if(_rotationWithEachEmit != 0.0f)
			{
				// Rotating the emitter between particles spreads them out. For example, 4
				// particles at 90 degrees each fire in four directions and leave the emitter
				// turned a full circle; the rotation carries over to later emissions.
				_transform.Rotate(0,0,_rotationWithEachEmit);
			}
		}
	}
	
	public virtual void emitWithScale() 
	{
		for( int i=0; i < _numberOfParticlesPerEmission; i++ )
		{
			GameObject particle = _objectCache.getAnObject();
			particle.transform.position = _transform.position;
			particle.transform.rotation = _transform.rotation;
			particle.active = false;
			particle.active = true;
			
			if(_rotationWithEachEmit != 0.0f)
			{
				_transform.Rotate(0,0,_rotationWithEachEmit);
			}
			
			EasySprite easySprite = (EasySprite)particle.GetComponent(typeof(EasySprite));
			// Sizes each sprite from the emitter scale set by the three-argument emit; this needs
			// an EasySprite on the particle.
			easySprite.sprite.SetSizeXY(_transform.localScale.x, _transform.localScale.y);
		}
	}

	public void emit(Vector3 position) 
	{
		// Moves the emitter itself, so later timed emissions also fire from this point.
		_transform.position = position;
		
		emit();
	}
	
	public void emit(Vector3 position, Quaternion rotation) 
	{
		_transform.rotation = rotation;

		emit(position);
	}
	
	public void emit(Vector3 position, Quaternion rotation, float scale) 
	{
		// The scale is stored on the emitter transform so emitWithScale can read it back.
		_transform.localScale = new Vector3(scale,scale,scale);
		_transform.rotation = rotation;
		
		_transform.position = position;
		
		emitWithScale();
	}
	
	public void Start() 
	{
		_transform = transform;
		
		// Unless _activeOnStart is set, the object is switched off, so its timer does not emit.
		if(!_activeOnStart)
		{
			gameObject.active = false;
		}
	}

	public void Update() 
	{
		_timer += deltaTime;
		if( _timer >= _emissionInterval )
		{
			// Subtracting keeps leftover time. At most one emission fires per frame, so a long
			// frame delays emissions without losing the remainder.
			_timer -= _emissionInterval;
			emit();
		}
	}
	
	protected virtual float deltaTime
	{
		get
		{
			return Time.deltaTime;
		}
	}
}
