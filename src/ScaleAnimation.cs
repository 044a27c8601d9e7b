/*
 * Oscillates local scale around its starting value on the axes in _scaleDirections, by up to
 * _maxOffset, using SinusLookup sampled at a 0-1 phase.
 */
using UnityEngine;

public class ScaleAnimation : MonoBehaviour 
{
	public float _maxOffset = 1f;//how far it goes in each direction
	public float _speed = 1f;
	public Vector3 _scaleDirections = Vector3.one;//which axes to scale along
	public float _timeOffset;//to offset which part of the cycle it starts at. 0-1 range
	
	private float _timer;
	private Transform _transform;
	private Vector3 _defaultScale;
	
	void Start() 
	{
		_transform = transform;
		_defaultScale = _transform.localScale;
	}
	
	void Update() 
	{
		_timer += Time.deltaTime * _speed;
		// The phase repeats every 1/_speed seconds, and _timeOffset shifts the starting point
		// within the cycle.
		float animationTimer = (_timer + _timeOffset) % 1f;
		_transform.localScale = _defaultScale + _scaleDirections * SinusLookup.getSinus(animationTimer) * _maxOffset;
	}
}
