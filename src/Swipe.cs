/*
 * Runs a full-screen swipe through one static instance. fadeOut raises the fade value from 0 to 1,
 * shrinking the sprite toward near-zero scale. fadeIn then runs the value back from 1 to 0 after a
 * short hold, and at the end hides the sprite and borders. isFading, once set by fadeOut, is
 * cleared only by a completed fadeIn.
 */
using UnityEngine;

[RequireComponent (typeof (EasySprite))]
public class Swipe : MonoBehaviour {

	public float _fadeTime;
	public Color[] _colors;
	public EasySprite[] _blackBorders;

	private enum FadeType
	{
		NONE = 0,
		IN,
		OUT
	}

	private static Swipe _instance;
	private static FadeType _currentFadeType;
	private bool _isFading = false;
	private float _timer;
	private EasySprite _sprite;
	private Vector3 _scale;
	private Transform _transform;

	private void Awake()
	{
		_instance = this;
		enabled = false;
		init();
	}

	private void init()
	{
		_transform = transform;
		_sprite = gameObject.GetComponent<EasySprite>();

		//Initialize the scale
		Vector3 bl = Camera.main.ScreenToWorldPoint(Vector3.zero);
		Vector3 tr = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		
		float width = tr.x - bl.x;
		_scale = _sprite.transform.localScale;
		// The sprite is made square, twice the visible world width on each side.
		_scale.x = width*2;
		_scale.y = _scale.x;
		_transform.localScale = _scale;
		ToggleSprites(false);
	}

	public static void fadeOut()
	{
		_currentFadeType = FadeType.OUT;
		_instance.setFade(0);
		_instance._isFading = true;
		_instance._timer = 0;
		_instance.enabled = true;
		_instance.ToggleSprites(true);

		SpriteLoader.sortDrawingOrder();
	}
	
	public static void fadeIn()
	{
		_currentFadeType = FadeType.IN;
		// Starting at -0.3 holds the swipe at its smallest scale: with _fadeTime 1, scale stays
		// negative for 0.3 s, fade drops below zero and setFade clamps it to 0.0001.
		_instance._timer = -0.3f;
		_instance.enabled = true;
		_instance.ToggleSprites(true);
	}

	public static bool isFading
	{
		get
		{
			return _instance._isFading;
		}
	}


	public static float fadeTime
	{
		get
		{
			return _instance._fadeTime;
		}
	}
	public void Update()
	{
		//if unscaled is false it freezes
		_timer += RealTime.deltaTime;
		float scale = _timer/_fadeTime;
		
		if(_currentFadeType == FadeType.OUT)
		{
			setFade(scale);
			// After fade-out the component stays enabled with isFading true until fadeIn runs.
			if(scale >= 1)
			{
				_currentFadeType = FadeType.NONE;
			}
		}
		else if(_currentFadeType == FadeType.IN)
		{
			setFade(1-scale);
			if(scale >= 1)
			{
				_instance.enabled = false;
				_instance.ToggleSprites(false);
				_currentFadeType = FadeType.NONE;
				_isFading = false;
			}
		}
	}


	private void setFade(float fadeScale)
	{
		float fade = 1 - fadeScale;
		// Cubing the remaining fade makes the size drop fast at first: fadeScale 0.5 gives 0.125
		// of full scale.
		fade*= fade*fade; //more oldschool transition
		// The lower clamp keeps the scale nonzero, so the border inverse below never divides by
		// zero.
		Vector3 scale =  _scale * Mathf.Clamp(fade, 0.0001f, 1);
		_transform.localScale = scale;

		//The borders need to be the same size, no matter the size of the swipe sprite, so i added this
		scale.x = 1/scale.x*20;
		scale.y = scale.x;
		foreach(EasySprite _border in _blackBorders)
		{
			_border.transform.localScale = scale;
		}
	}

	private void ToggleSprites(bool isEnabled)
	{
		_sprite.enabled = isEnabled;
		foreach(EasySprite _border in _blackBorders)
		{
			_border.enabled = isEnabled;
		}
	}
}
