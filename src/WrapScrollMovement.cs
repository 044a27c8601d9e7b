/*
 * Moves the object at a constant velocity and wraps it around a rectangular region, so it
 * re-enters from the opposite side.
 */
using UnityEngine;

public class WrapScrollMovement : MonoBehaviour 
{
	public Vector3 _speed;
    public Vector2 _minBounds;
	public Vector2 _wrapSize;
	public bool _useHorizontalSize;
	
	private Transform _transform;
	
	void Start() 
	{
		_transform = transform;
		if( _useHorizontalSize == true )
		{
			float screenLeft = Camera.main.ScreenToWorldPoint( new Vector3( 0,0,0 ) ).x;
			float screenRight = Camera.main.ScreenToWorldPoint( new Vector3(Screen.width,0,0) ).x;
			float screenWidth = screenRight - screenLeft;
			// With _useHorizontalSize, _minBounds.x acts as a margin. For example, a screen from
			// -10 to 10 with a margin of -2 gives a wrap width of 24 and a left bound of -12.
			_wrapSize.x = screenWidth + (Mathf.Abs(_minBounds.x)*2);
			_minBounds.x += screenLeft;
		}
	}
	
	void Update() 
	{
		Vector3 pos = _transform.position;
		pos += _speed * Time.deltaTime;
		
		// Each axis wraps at most once per frame, so a step larger than the wrap size in one frame
		// leaves the object outside the region.
		if( pos.x < _minBounds.x )
			pos.x += _wrapSize.x;
		if( pos.x > _minBounds.x + _wrapSize.x )
			pos.x -= _wrapSize.x;
		if( pos.y < _minBounds.y )
			pos.y += _wrapSize.y;
		if( pos.y > _minBounds.y + _wrapSize.y )
			pos.y -= _wrapSize.y;
		
		_transform.position = pos;
	}
}
