/*
 * A static lookup that returns the emitter at the enum value's index, so the order of _emitters
 * must follow ParticleSystemType.
 */
using UnityEngine;

public class ParticleSystemManager : MonoBehaviour
{	
	static ParticleSystemManager _instance;
	
	public CachedParticleEmitter[] _emitters;
	

	void Awake()
	{
		_instance = this;
	}
	
	
	public static CachedParticleEmitter getEmitter(ParticleSystemType type)
	{
		return _instance._emitters[(int)type];
	}
}
