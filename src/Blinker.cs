/*
 * Switches another component on and off in a repeating cycle after a start delay.
 */
using UnityEngine;

public class Blinker : MonoBehaviour 
{
	public MonoBehaviour _blinkThis;
	public float _startDelay;
	public float _invisibleTime;
	public float _visibleTime;
	
	private float _timer;

	void Start() 
	{
		// A negative timer counts down the delay; the target stays disabled until the timer
		// reaches zero.
		_timer = -_startDelay;
	}
	
	void Update() 
	{
		_timer += Time.deltaTime;
		if( _timer < 0f )
		{
			_blinkThis.enabled = false;
		}
		else
		{
			// Wraps the timer into one cycle. The target is enabled for the first _invisibleTime
			// seconds of each cycle and disabled for the remaining _visibleTime.
			_timer %= _visibleTime + _invisibleTime;
			if( _timer > _invisibleTime )
				_blinkThis.enabled = false;
			else
				_blinkThis.enabled = true;
		}
	}
}
