/*
 * Every _interval seconds, alternates the object between its starting rotation and scale and a
 * fixed alternate pose.
 */
using UnityEngine;

public class FlipAnimation : MonoBehaviour 
{
	public Vector3 _nextRotation;
	public Vector3 _nextScale;
	public float _interval;

	private float _timer;
	private bool _isFlipped;
	private Quaternion _defaultRotation;
	public Vector3 _defaultScale;
	
	void Start() 
	{
		// The default pose is captured at Start, so any _defaultScale set in the inspector is
		// overwritten.
		_defaultRotation = transform.rotation;
		_defaultScale = transform.localScale;
	}
	
	void Update() 
	{
		_timer += Time.deltaTime;
		if( _timer >= _interval )
		{
			if( _isFlipped == true )
			{
				transform.rotation = _defaultRotation;
				transform.localScale = _defaultScale;
			}
			else
			{
				transform.rotation = Quaternion.Euler(_nextRotation);
				transform.localScale = _nextScale;
			}
			_isFlipped = !_isFlipped;
            // Subtracting instead of resetting keeps leftover time, so the flip rhythm does not
            // drift with frame length.
            _timer -= _interval;
		}
	}
}
