/*
 * Same emitter, but each frame's time step comes from RealTime.deltaTime instead of the base
 * deltaTime.
 */
using UnityEngine;

public class RealTimeCachedParticleEmitter : CachedParticleEmitter
{
    protected override float deltaTime
    {
        get { return RealTime.deltaTime; }
    }
}
