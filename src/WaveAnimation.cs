/*
 * Rocks the object about z by up to _rotationMax degrees around _rotationOffset, with the phase
 * starting at _timeOffset.
 */
using UnityEngine;

public class WaveAnimation : MonoBehaviour 
{
	public float _rotationMax = 20;
	public float _speed = 1f;
	public float _timeOffset;
	public float _rotationOffset;
	
	private float _timer;
	private Transform _transform;
	
	void Start() 
	{
		_transform = transform;
		_timer = _timeOffset;
	}
	
	void Update() 
	{
		_timer = (_timer + Time.deltaTime * _speed) % 1.0f;
		// This sets the world rotation, replacing any rotation inherited from a parent.
		_transform.rotation = Quaternion.Euler(0,0,_rotationMax * SinusLookup.getSinus(_timer) + _rotationOffset);
	}
}
