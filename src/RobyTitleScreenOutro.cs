/*
 * Plays the closing title-screen animation and then fades to the menu scene. Activate stops the
 * floating idle motion, sets the starting speed and measures an exit point, then enables the
 * component. Update first accelerates this object to the right until it passes that exit point. It
 * then switches to a second phase that eases the background figure toward an offset from the
 * scraper while shrinking and tilting it, and zooms and pans the camera at the same time. A tap at
 * any moment, or the end of the second phase, calls Finished.
 */
using UnityEngine;

public class RobyTitleScreenOutro : MonoBehaviour
{
	public FloatingAnimation _defaultMovement;
	public float _startSpeed;
	public float _acceleration;
	public float _outOfScreenDistance;

	public Transform _backgroundRoby;
	public Transform _scraper;
	public float _backgroundRobySpeed;
	public Vector3 _backgroundRobyEndOffset;

	public float _zoomInSpeed;
	public float _panSpeed;

	private float _speed;
	private float _outOfScreenX;

	private bool _isAnimatingBackgroundRoby;
	private Vector3 _backgroundRobyStartPosition;
	private float _backgroundRobyAnimationFactor;
	private Vector3 _backgroundRobyEndPosition;
	
	public void Activate()
	{
		_defaultMovement.enabled = false;
		_speed = _startSpeed;
		// The exit point is the world x of the screen's right edge plus _outOfScreenDistance. It
		// is measured once here, so the camera pan in the second phase does not move it.
		_outOfScreenX = Camera.main.ScreenToWorldPoint( new Vector3(Screen.width,0,0) ).x + _outOfScreenDistance;

		_isAnimatingBackgroundRoby = false;
		_backgroundRobyStartPosition = _backgroundRoby.position;
		_backgroundRobyEndPosition = _scraper.position + _backgroundRobyEndOffset;
		_backgroundRobyAnimationFactor = 0f;

		enabled = true;
	}

	void Update() 
	{
		// A tap skips straight to the menu transition.
		if( Input.GetMouseButtonDown(0) == true )
		{
			Finished();
		}

		if( !_isAnimatingBackgroundRoby )
		{
			_speed += _acceleration * Time.deltaTime;
			transform.position += Vector3.right * _speed * Time.deltaTime;
			if( transform.position.x > _outOfScreenX )
			{
				_isAnimatingBackgroundRoby = true;
			}
		}
		else
		{
			_backgroundRobyAnimationFactor += Time.deltaTime * _backgroundRobySpeed;

			Vector3 movementDistance = _backgroundRobyEndPosition - _backgroundRobyStartPosition;
			// Ease-out curve: factor = 1 - (1 - t)^2, so t = 0.5 already gives 0.75 of the way;
			// the figure moves fast at first and slows near the end.
			float factor = 1f - (1f-_backgroundRobyAnimationFactor) * (1f-_backgroundRobyAnimationFactor);
			_backgroundRoby.position = _backgroundRobyStartPosition + movementDistance * factor;
			// Scale falls from 1 at factor 0 to 0.1 at factor 1, while rotation about z grows from
			// 0 to 10 degrees.
			_backgroundRoby.localScale = Vector3.one * ((1f-factor) * 0.9f + 0.1f);
			_backgroundRoby.localRotation = Quaternion.Euler(Vector3.forward * factor * 10f);

			// When t reaches 1 the figure is hidden and the menu transition starts.
			if( _backgroundRobyAnimationFactor >= 1f )
			{
				_backgroundRoby.gameObject.active = false;
				Finished();
			}

			Camera.main.orthographicSize -= Time.deltaTime * _zoomInSpeed;
			Camera.main.transform.position += Vector3.right * Time.deltaTime * _panSpeed;
		}
	}

	private void Finished()
	{
		Transition.fadeOutToLevel("menu", true);
	}
}
