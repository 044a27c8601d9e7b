/*
 * On each emit, moves every additional emitter to this emitter's position and rotation and fires
 * it, then emits this emitter's own particles, so several effects burst from one spot.
 */
using UnityEngine;

public class CachedMultiParticleEmitter : CachedParticleEmitter
{
	public CachedParticleEmitter[] _additionalEmitters;
	
    public override void emit() 
    {
		foreach( CachedParticleEmitter emitter in _additionalEmitters )
		{
            emitter.transform.position = transform.position;
            emitter.transform.rotation = transform.rotation;
            emitter.emit();
		}

		base.emit();
	}
}
