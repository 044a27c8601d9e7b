/*
 * Keeps the saved treasure total and animates a counter panel that slides in from beyond the right
 * screen edge. Add writes the new total to PreviewLabs.PlayerPrefs straight away and sets the
 * counting direction. Update does nothing until StartAnimate or Add sets _okToAnimate. It then
 * slides the panel in, waits out the count delay, and moves the displayed value one step per
 * interval with a sound and a text-scale pulse. When _hideAfterTicks is set it holds the panel,
 * slides it out and calls Close, which resets all state for the next run.
 */
using UnityEngine;

public class TreasureCounter : PositionPixelsFromEdge
{
	
	/// <summary>
	/// The saved total is read and written under this key by Start and Add.
	/// </summary>
	[HideInInspector] public const string TREASURE_COUNT_SAVE_KEY = "treasures";
	
	// Duration before sliding out
	public float _timeBeforeClosing;
	
	// Time for sliding in and sliding off
	public float _slideTime;
	
	// Time between start and beginning of the counting
	public float _countDelay;
	
	// Time between each numberchanges while counting
	public float _countInterval;
	
	// Amount the textScale should scale-up by time
	public float _upScaleAlpha;
	
	// The sounds the counter plays while counting
	public PlaysSounds _soundPlayer;
	
	// The text mesh
	public TextMesh _text;
	
	public bool _hideAfterTicks;
	
	int _value;
	int _displayedValue;
	float _timer;
	float _countingTimer;
	public float _countDelayWorkValue;
	float _initialTextScale;
	
	float _xPosition_Shown;
	float _xPosition_Hidden;
	
	bool _hasAdded = false;
	int _latestAdd;
	
	public float _charWidth = 0.57f;
	public float _textOffset = -0.9f;
	
	/// <summary>
	/// Its sign sets the counting direction, and its size is the step added to the displayed value
	/// on each tick.
	/// </summary>
	int _currentCountingAmount = 1; // Is used to store if we are adding or subtracting
	
	bool _willHideAfterTicks;
	
	bool _okToAnimate = false; // Bool for checking if the countdelay is over and if the slide-out counting should be initiated
	bool _okToCount = true; // If true, count towards the value, if not, just stand still and count down wait-time
	
	
	public override void Start ()
	{
		_initialTextScale = _text.transform.localScale.x;
		
		SetToScreenPosition();

		_xPosition_Shown = transform.position.x;
		
		
		// The hidden x is 350 pixels past the right edge of the screen, converted to world space
		// at screen y 0.
		float spaceOutsideEdge = UnityEngine.Screen.width + 350;
		
		Vector3 hiddenEdgePoint = Camera.main.ScreenToWorldPoint(new Vector3(spaceOutsideEdge, 0, 0));
		_xPosition_Hidden = hiddenEdgePoint.x;
		
		SetPosition(_xPosition_Hidden);
		

		_currentCountingAmount = 1; // Initiate to positive counting.
		
		_value = PreviewLabs.PlayerPrefs.GetInt(TREASURE_COUNT_SAVE_KEY, 0);
		_displayedValue = _value;

		InitCount();
		
		_okToAnimate = false;
		_hasAdded = false;
		
		// With no count delay, counting may begin on the first animated frame.
		_okToCount = (_countDelay <= 0);
		_countDelayWorkValue = _countDelay;
	}
	
	public void StartAnimate()
	{
		_timer = 0;
		_countingTimer = 0;
		
		_okToAnimate = true;
	}
	
	void Update()
	{
		if(!_okToAnimate) return;
		
		float deltaTime = Time.smoothDeltaTime;
		
		_timer += deltaTime;
		_countingTimer += deltaTime;
		
		
		// The hide phase begins with _timer at -_timeBeforeClosing, so Clamp01 keeps the panel
		// shown until the timer reaches 0. E.g. with 1 s hold and 0.5 s slide, the panel is
		// halfway out at 0.25 s and Close runs at 0.5 s.
		if(_willHideAfterTicks)
		{	
			float lerpValue = Mathf.Clamp01( _timer / _slideTime);
			SetPosition( Mathf.Lerp( _xPosition_Shown, _xPosition_Hidden, lerpValue ));
			
			if(lerpValue >= 1)
			{
				_willHideAfterTicks = false;
				
				_hasAdded = false;
				
				Close();
				return;
			}
		}
		else
		{
			_countDelayWorkValue -= deltaTime;
			// On the frame the delay ends, the counting timer is reset, so the first tick waits a
			// full interval.
			if(_countDelayWorkValue <= 0)
			{
				
				if(!_okToCount)
				_countingTimer = 0;
			
				_okToCount = true;
			
			}
			float lerpValue = Mathf.Clamp01(_timer / _slideTime);
			SetPosition( Mathf.Lerp( _xPosition_Hidden, _xPosition_Shown, lerpValue ));
			
			if(_okToCount)
			{
				bool plusCounting = _currentCountingAmount > 0 && _displayedValue < _value;
				bool minCounting = _currentCountingAmount < 0 && _displayedValue > _value;
				
				if(plusCounting || minCounting)
				{
					// Subtracting the interval instead of zeroing keeps the leftover time. E.g.
					// with interval 0.1 and timer 0.13, one step is taken and 0.03 carries over,
					// so the ticks keep a steady rhythm.
					if(_countingTimer >= _countInterval)
					{
						_displayedValue += _currentCountingAmount;
						_soundPlayer.PlaySound();
						UpdateDisplay();
						_countingTimer -= _countInterval;
						
						_hasAdded = true;
					}
				}
				else
				{
					// If the displayed value has passed the target in the counting direction, it
					// snaps back to the stored total.
					bool valueBelow = _currentCountingAmount > 0 && _displayedValue > _value;
					bool valueAbove = _currentCountingAmount < 0 && _displayedValue < _value;
							
					if(valueBelow)
					{
						_displayedValue = _value;
					}
					else if(valueAbove)
					{
						_displayedValue = _value;
					}
					
				}
				
				float textScaleLerp = 0;
				if(_countingTimer > 0 && _hasAdded) // negative in the very beginning
				{
					// Right after a tick the scale is the initial scale plus _upScaleAlpha. It
					// shrinks linearly back to the initial scale over one interval, e.g. alpha 0.2
					// halfway through gives +0.1.
					textScaleLerp = Mathf.Clamp01( _countingTimer / _countInterval );
				
					float val = (1 - textScaleLerp) * _upScaleAlpha;
					_text.transform.localScale = Vector3.one * (val + _initialTextScale);
				}
				
				if(_displayedValue == _value && _hideAfterTicks)
				{
					// Hiding starts only after the last pulse has finished, or when nothing was
					// counted.
					if(textScaleLerp == 1 || !_hasAdded)
					{
						_timer = -_timeBeforeClosing;
						_currentCountingAmount = 1; // Prepare for next time
						
						_willHideAfterTicks = true;
						
						_hasAdded = false;
						return;
					}
				}
			}
		}
	}
	
	public void UpdateDisplay()
	{
		string treasOut = _displayedValue.ToString();
		
		// From five digits on, the last three digits are replaced by "k", e.g. 12345 becomes
		// "12k".
		if(_displayedValue >= 10000)
		{
			treasOut = treasOut.Substring(0, treasOut.Length - 3) + "k";
		}
		
		_text.text = treasOut;
	}
	
	/// <summary>
	/// The stored total is re-read before adding, so the sum builds on what is saved and not on the
	/// cached value. A negative amount counts down.
	/// </summary>
	public void Add(int treasures, bool instant = false)
	{
		_latestAdd = treasures;
		
		_value = PreviewLabs.PlayerPrefs.GetInt(TREASURE_COUNT_SAVE_KEY, 0);
		_value += _latestAdd;
		PreviewLabs.PlayerPrefs.SetInt(TREASURE_COUNT_SAVE_KEY, _value);
		PreviewLabs.PlayerPrefs.Flush();
		
		// Mathf.Sign returns 1 for zero, so adding 0 still counts upward.
		_currentCountingAmount = instant ? _value : (int)Mathf.Sign(treasures);
		
		if(instant) // Used mainly when skipping from inside a level, dont want a delay
		{
			 _displayedValue = _value;
			 UpdateDisplay();
			
			_okToCount = false;
			
			SetPosition(_xPosition_Shown);
			
			if(_hideAfterTicks)
			{
				_willHideAfterTicks = true;
				_okToAnimate = true;
				_timer = - _timeBeforeClosing;
				_currentCountingAmount = 1;
			}
			else
			{
				_willHideAfterTicks = false;
				_okToAnimate = false;
				_timer = 0;
			}
		}
		else
		{
			// When the panel is idle it restarts hidden, with the full delay, so the slide-in
			// plays before counting.
			if(!_okToAnimate) // Do a slide-in of the counter
			{
				_okToCount = false;
				
								
				_countingTimer = 0;
				_countDelayWorkValue = _countDelay;
				
				SetPosition(_xPosition_Hidden);
				
				_okToAnimate = true;
			}
			else if(_okToCount)
			{
				_okToCount = false;
				
				_countingTimer = 0;
				_countDelayWorkValue = _countDelay;
			}
		}
	}
	
	public void ShowLatestAdd()
	{
		// Winds the display back by the latest amount, so the ticks count up to the new total
		// visibly, e.g. total 40 after adding 5 shows 35 first.
		_displayedValue = _value - _latestAdd;}
	
	public void ShowAndAdd(int treasures, bool instant = false)
	{
		Add(treasures, instant);
		
		ShowLatestAdd();
	}
	
	/// <summary>
	/// Returns the panel to its hidden, unscaled resting state and re-arms the count delay, so a
	/// later Add or StartAnimate starts fresh.
	/// </summary>
	public void Close()
	{
		_okToAnimate = false;
		
		SetPosition(_xPosition_Hidden);
		
		_timer = 0;
		_countingTimer = 0;
		_willHideAfterTicks = false;
		
		_hasAdded = false;
		
		if(_text != null)
			_text.transform.localScale = Vector3.one * _initialTextScale;
		
		
		_okToCount = (_countDelay <= 0);
		_countDelayWorkValue = _countDelay;	
	}
	
	private void InitCount()
	{
		UpdateDisplay();
		
		Vector3 newLocPos = _text.transform.localPosition;
		// The offset is added to the current local position, so each call moves the text again.
		newLocPos.x += _textOffset;
		_text.transform.localPosition = newLocPos;
		
		_text.transform.localScale = Vector3.one * _initialTextScale;
		
		_hasAdded = false;
		
		_countingTimer = -(_countDelay + _slideTime);
		
		SpriteLoader.sortDrawingOrder();
	}
	
	/// <summary>
	/// Only x changes; y and z stay as they are.
	/// </summary>
	private void SetPosition(float x)
	{
		Vector3 post = transform.position;
		post.x = x;
		transform.position = post;
	}
}
