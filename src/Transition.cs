/*
 * Base class for scene-change fades, with one static current instance. fadeOutToLevel plays a
 * sound, drives setFade from 0 to 1, then loads the named level. The next scene's Transition fades
 * in on Awake by default, driving setFade from 1 to 0 after a delay and then calling onFadeEnd.
 * Subclasses supply init, setFade, onFadeStart and onFadeEnd.
 */
using UnityEngine;

public class Transition : MonoBehaviour
{
	protected static Transition _instance;
	
	private enum FadeType
	{
		NONE = 0,
		IN,
		OUT
	}
	private static FadeType _currentFadeType;
	private static string _fadeToLevel;
	
	public float _fadeTime;
	private float _timer;

	/// <summary>
	/// Static, so the choice made in fadeOutToLevel carries through the level load into the next
	/// scene's Awake.
	/// </summary>
	private static bool _fadeInOnNextAwake = true;

	private void Awake()
	{
		_instance = this;
		_instance.enabled = false;
		_instance.init();
		
		if(_fadeInOnNextAwake)
		{
			_fadeInOnNextAwake = false;
			fadeIn();
		}
	}
	
	public static void fadeIn()
	{
		_currentFadeType = FadeType.IN;
		_instance._timer = -0.4f;
		_instance.enabled = true;
		
		_instance.onFadeStart();
	}
	
	public static void fadeOutToLevel(string level, bool fadeInOnNextAwake = true)
	{
		// A second request during any fade is ignored, so the first target level wins.
		if(isFading)
			return;
		TransitionSound.Play();

		_currentFadeType = FadeType.OUT;
		_fadeToLevel = level;
		_instance._timer = 0;
		_instance.enabled = true;
		_fadeInOnNextAwake = fadeInOnNextAwake;
		
		_instance.onFadeStart();
	}
	
	public static bool isFading
	{
		get
		{
			return (_currentFadeType != FadeType.NONE);
		}
	}

	public void Update()
	{
		_timer += RealTime.deltaTime;

		float scale = 0;

		// The negative start timer of fadeIn keeps scale at 0, so setFade(1) holds the screen
		// fully faded for 0.4 s.
		if(_timer >= 0)
		{
			scale = _timer/_fadeTime;
		}
		
		if(_currentFadeType == FadeType.OUT)
		{
			setFade(scale);
			
			if(scale >= 1)
			{
				_currentFadeType = FadeType.NONE;
				Application.LoadLevel(_fadeToLevel); //This is where the app changes scenes
			}
		}
		else if(_currentFadeType == FadeType.IN)
		{
			setFade(1-scale);
			
			if(scale >= 1)
			{
				_instance.enabled = false;
				_currentFadeType = FadeType.NONE;
				onFadeEnd();
			}
		}
	}
	
	protected virtual void setFade(float fadeScale){}
	protected virtual void onFadeStart(){}
	protected virtual void onFadeEnd(){}
	protected virtual void init(){}
}
