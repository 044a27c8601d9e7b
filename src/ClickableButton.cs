/*
 * Base class for buttons driven by ButtonClicker: it scales the button up while held, returns it
 * to its stored rest scale otherwise, and plays a GUI click sound on press. After a press or
 * click, a 0.25 s lockout ignores further presses until Update has counted that time down. The
 * count uses either scaled time or RealTime's unscaled delta.
 */
using UnityEngine;

public abstract class ClickableButton : MonoBehaviour 
{
	public bool _playSoundOnClicked = true;
	public string _clickSoundName = "Button_Default";
	protected const string SoundCat = "GUI";
	protected static PlaysSoundsAdvanced _soundScript = null; //what sound script enables GUI audio

	public static void SetGUIAudio(PlaysSoundsAdvanced target)
	{
		_soundScript = target;
	}

	private const float _clickedTime = .25f;	
	public float _growScale = 1.25f;
	public bool _growWhenHeld;
	
	public enum TimeMode {Standard = 0, Realtime = 1, };
	public TimeMode _timeMode;

	private float _timer;
	private bool _waitingForTimer;
	private Vector3 _defaultScale;

	private Vector3 defaultScale
	{
		get
		{
			// The rest scale is captured lazily on first read, and a stored x of zero counts as
			// not yet captured.
			if (_defaultScale.x == 0)
			{
				_defaultScale = transform.localScale;
			}
			return _defaultScale;
		}
	}
	
	public virtual void Clicked()
	{
		NormalScale();
		if(_waitingForTimer)
		{
			return;
		}
		
		_waitingForTimer = true;
	}
	
	public virtual void NormalScale()
	{
		transform.localScale = defaultScale;
	}
	
	public virtual void Hover()
	{
		if(_growWhenHeld)
			transform.localScale = defaultScale * _growScale;
	}

	public virtual void RepeatClicked()
	{
	}
	
	public virtual void ClickedDown()
	{
		if(_waitingForTimer)
		{
			return;
		}

		PlayClickSound();

		_waitingForTimer = true;
		Hover();
	}
	protected virtual void PlayClickSound()
	{
		if(_playSoundOnClicked)
			if(_soundScript != null)
			{
				_soundScript.PlaySound(_clickSoundName, SoundCat, true, false);
			}
	}
	
	public virtual void Update()
	{
		if(_waitingForTimer)
		{
			if(_timeMode == TimeMode.Standard)
			{
				_timer += Time.deltaTime;
			}
			else
			{
				// Realtime mode keeps counting while the game is paused, provided a RealTime
				// component is updating.
				_timer += RealTime.deltaTime;
			}
			if(_timer >= _clickedTime)
			{
				_timer = 0f;
				_waitingForTimer = false;
			}
		}
	}
	
    //great for fading GUI objects
	private void OnEnable()
	{
		NormalScale();
	}
	
}
