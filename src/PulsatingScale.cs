/*
 * Grows and shrinks the object between two fractions of its starting scale, each half-cycle taking
 * half of _secondsForFullCycle. It can also move the object along a direction in proportion to how
 * far its scale is from the start.
 */
using UnityEngine;

public class PulsatingScale : MonoBehaviour 
{
	public float _minScalePercent = 0.75f;
	public float _maxScalePercent = 1.25f;
	public float _secondsForFullCycle = 5f;

	public bool _useRandomSpeed = true;
	public float _randomSpeedMax = 1.1f;
	public float _randomSpeedMin = 0.9f;

	public bool _moveWithScale = true;
	public Vector3 _moveWithScaleDir = Vector3.up;
	public float _motionPower = 1.0f;	// the motion distance is multiplied by this number

	private Vector3 _startPos;
	private Vector3 _startScale;
	
	private Vector3 _minScale;
	private Vector3 _maxScale;
	
	private float _timer = 0f;
	
	private int _scaleDir = 1;
	
	private float _randomSpeed = 1.0f;

	private float _avgScale;

	void Start() 
	{
	    _startPos = gameObject.transform.localPosition;
		_startScale = gameObject.transform.localScale;
		
		// Only x and y feed the average that the movement offset is measured from.
		_avgScale = (_startScale.x + _startScale.y) / 2.0f;
		
		_minScale = _startScale * _minScalePercent;
		_maxScale = _startScale * _maxScalePercent;
		
		_timer = 0f;
	}
	
	void LateUpdate() 
	{
		_timer += Time.deltaTime * _randomSpeed;
		// Linear progress through the current half-cycle: with a 5-second cycle, 1.25 seconds in
		// gives 0.5. The random speed multiplier stretches or shortens this.
		float animationFactor = _timer / (_secondsForFullCycle / 2f);
		Vector3 currentScale;
		
		if( _scaleDir == 1 )
		{
			currentScale = Vector3.Lerp( _minScale, _maxScale, animationFactor);
		}
		else
		{
			currentScale = Vector3.Lerp( _maxScale, _minScale, animationFactor);
		}
		
		gameObject.transform.localScale = currentScale;
		
		if(_moveWithScale)
		{
			Vector3 pos = gameObject.transform.localPosition;
			
			float currentScaleAverage = (currentScale.x + currentScale.y) / 2.0f;
			// Example: start scale 1 and current scale 1.2 give a diff of 0.2, so the object sits
			// 0.2 times _motionPower along _moveWithScaleDir; at the 0.75 minimum it sits at
			// -0.25.
			float scaleDiff = currentScaleAverage - _avgScale;

			pos = _startPos + _moveWithScaleDir * (scaleDiff * _motionPower);
			gameObject.transform.localPosition = pos;
		}
		
		// At the end of each half-cycle the direction flips and the timer resets. If random speed
		// is enabled, a new multiplier between _randomSpeedMin and _randomSpeedMax is drawn for
		// the next half.
		if( _timer > _secondsForFullCycle / 2 )
		{
			_timer = 0f;
			_scaleDir *= -1;
			
			if( _useRandomSpeed )
			{
				_randomSpeed = Random.Range( _randomSpeedMin, _randomSpeedMax );
			}
		}
	}
}
