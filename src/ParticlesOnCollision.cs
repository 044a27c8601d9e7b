/*
 * Emits one particle at each contact point, through a cached emitter, when a collision's summed
 * impact force reaches _triggeringForce. When _onlyCollideWithSolids is set, contacts whose other
 * collider has a rigidbody are skipped. OnCollidedAndEmitted is then told whether anything was
 * emitted. Unless an emitter is assigned, it is looked up from ParticleSystemManager by
 * _particleSystemType.
 */
using UnityEngine;

public class ParticlesOnCollision : MonoBehaviour
{
    #region "Types"

    public delegate void CollidedAndEmitted(Collision collision, bool didEmit);

    #endregion "Types"

    public ParticleSystemType _particleSystemType;
	public CachedParticleEmitter _emitter;
	public float _triggeringForce;
	public bool _onlyCollideWithSolids = false;

	public CollidedAndEmitted OnCollidedAndEmitted;
	public void OnCollisionEnter(Collision collision)
	{		
		bool didEmit = false;
		if(collision.impactForceSum.magnitude >= _triggeringForce)
		{
			foreach(ContactPoint p in collision.contacts)
			{
				if (_onlyCollideWithSolids && p.otherCollider.rigidbody != null)
				{
					continue;
				}
				didEmit = true;
				// The rotation around z is the contact normal's x times 90 degrees.
				emitter.emit(p.point, Quaternion.Euler(0, 0, p.normal.x * 90));
			}
		}

        if (OnCollidedAndEmitted != null)
        {
            OnCollidedAndEmitted(collision, didEmit);
        }
	}
	
	private CachedParticleEmitter emitter
	{
		get
		{
			if(!_emitter)
			{
				_emitter = ParticleSystemManager.getEmitter(_particleSystemType);
			}
			return _emitter;
		}
	}
	
	void Awake()
	{
		_emitter = emitter;
	}
}
