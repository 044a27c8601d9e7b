using UnityEngine;


/// <summary>
/// Defines the possible particle system types.
/// </summary>
public enum ParticleSystemType
{
        DUST,
        SMOKE,
        TREASURE_DESTROYED,
        TREASURE_COLLECTED,
        BREAKABLE_DESTROYED,
        CAGE_OPEN,
        DAMSEL_CRUSHED,
        LASER_DESTROYED,
        DAMSEL_SPLASH,
        LEVEL_GRADE_APPEARS,
        BUBBLE_BURST
}
