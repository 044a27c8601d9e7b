/*
 * Same animation, but each frame's time step comes from RealTime.deltaTime instead of the base
 * deltaTime.
 */
using UnityEngine;

public class RealTimeAnimateOnceSpriteParticle : AnimateOnceSpriteParticle
{
    protected override float deltaTime
    {
        get { return RealTime.deltaTime; }
    }
}
