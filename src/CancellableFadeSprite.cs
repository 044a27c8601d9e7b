/*
 * On a tap, moves a fading sprite straight to its fade-out phase if that phase has not begun yet.
 */
using UnityEngine;

public class CancellableFadeSprite : FadeInOutSprite
{
	void Update()
	{
		if( Input.GetMouseButtonDown(0) == true )
		{
			if( _timer < _fadeOutStartTime )
			{
				_timer = _fadeOutStartTime;
			}
		}
	}
	
}
