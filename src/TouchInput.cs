/*
 * Tracks mouse button 0 each frame and exposes two values through static properties. While the
 * button is held, dragDelta is the movement since the last frame; on the release frame,
 * swipeVelocity is that movement divided by deltaTime. Both values are reset to zero at the start
 * of every Update.
 */
using UnityEngine;

public class TouchInput : MonoBehaviour
{
	private Vector2 _lastMousePosition;
	private static Vector2 _dragDelta;
	private static Vector2 _swipeVelocity;
	
	public void Update()
	{
		_dragDelta.x = 0f;
		_dragDelta.y = 0f;
		_swipeVelocity.x = 0f;
		_swipeVelocity.y = 0f;
		
		if(Input.GetMouseButtonDown(0) ) {

		}
        else if (Input.GetMouseButton(0))
        {
            Vector2 newPos = Input.mousePosition;
            _dragDelta = newPos - _lastMousePosition;
        }
		
		
		if(Input.GetMouseButtonUp(0) ) {
			Vector2 newPos = Input.mousePosition;
			_swipeVelocity = (newPos - _lastMousePosition)/Time.deltaTime;
		}
		
		_lastMousePosition.x = Input.mousePosition.x;
		_lastMousePosition.y = Input.mousePosition.y;
	}
	
	public static Vector2 dragDelta {
		get { return _dragDelta; }
	}
	
	public static Vector2 swipeVelocity {
		get { return _swipeVelocity; }
	}
	
}
