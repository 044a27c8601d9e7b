/*
 * Same fading particle, but each frame's time step comes from RealTime.deltaTime instead of the
 * base deltaTime.
 */
using UnityEngine;

public class RealTimeSpriteAlphaFadeCachedParticle : SpriteAlphaFadeCachedParticle
{
    protected override float deltaTime
    {
        get { return RealTime.deltaTime; }
    }
}
