/*
 * Shows a sprite at a point, then over its lifetime fades and shrinks it in, holds it opaque, and
 * fades and grows it out. At the end it deactivates its object and invokes WhenDone. The phases
 * follow _timer, which advances by RealTime.deltaTime in LateUpdate.
 */
using UnityEngine;

public class FadeInOutSprite : EasySprite 
{
	protected float _timer;
	
	public float _fadeInDuration;
	public float _fadeOutStartTime;
	public float _endTime;
	
	[HideInInspector]
	public System.Action WhenDone;

	private Color _clearColor = new Vector4(1,1,1,0);
	
	public void show(Vector3 position) 
	{
		gameObject.SetActiveRecursively(true);
		position.z = -4f;
		transform.position = position;
		_timer = 0f;
		// Each show starts fully transparent and restarts the start animation.
		setColor(_clearColor);
		sprite.PlayAnim(_startAnimation, false);
	}

	public void LateUpdate()
	{
		float prevTime = _timer;
		_timer += RealTime.deltaTime;
		// The end check comes first, so it wins even if the phase times overlap.
		if( _timer >= _endTime )
		{
			_timer = 0f;
			gameObject.SetActiveRecursively(false);
			if( WhenDone != null )
				WhenDone();
		}
		else if( _timer >= _fadeOutStartTime )//fade out phase
		{
			// Factor runs from 0 to 1 across the fade-out. Scale grows from 1 to 2 while alpha
			// drops to 0.
			float factor = Mathf.Clamp01( (_timer - _fadeOutStartTime) / (_endTime - _fadeOutStartTime) );
			transform.localScale = Vector3.one * (1f + factor);
			setColor( Color.Lerp(Color.white, _clearColor, factor) );
		}
		else if( _timer <= _fadeInDuration )//fade in phase
		{
			// As factor approaches 1, alpha rises to full and scale shrinks toward 1.
			float factor = Mathf.Clamp01(0.0741f + (_timer / _fadeInDuration));
			transform.localScale = Vector3.one * (1f + (1f-factor) * 0.2f);
			setColor( Color.Lerp(_clearColor, Color.white, factor) );
		}
		else if( prevTime <= _fadeInDuration )
		{
			// Runs only on the first frame after fade-in ends, snapping to full white in case the
			// last fade-in frame stopped short of it.
			setColor(Color.white);
		}
	}
}
