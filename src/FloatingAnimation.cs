/*
 * Bobs the object along _floatDirection around its starting local position, scaled by _maxOffset
 * and by SinusLookup sampled at a phase in the 0-1 range.
 */
using UnityEngine;

public class FloatingAnimation : MonoBehaviour 
{
	public float _maxOffset = 1f;//how far it goes in each direction
	public float _speed = 1f;
	public Vector3 _floatDirection = Vector3.up;
	public float _timeOffset;//to offset which part of the cycle it starts at. 0-1 range

	private float _timer;
	private Transform _transform;
	private Vector3 _defaultPosition;
	
	void Start() 
	{
		_transform = transform;
		_defaultPosition = _transform.localPosition;
	}
	
	void Update() 
	{
		_timer += Time.deltaTime * _speed;
		// The phase repeats every 1/_speed seconds; a _timeOffset of 0.25 starts the motion a
		// quarter of the way into the cycle.
		float floatTimer = (_timer + _timeOffset) % 1f;
		_transform.localPosition = _defaultPosition + _floatDirection * SinusLookup.getSinus(floatTimer) * _maxOffset;
	}
}
