/*
 * Shows the player's jump count against the level's par on two TextMeshes. Start reads child
 * anchors named "oneNumber", "twoNumbers" and "threeNumbers" for where the counter sits at each
 * digit count, and prepares a smaller scale for three digits. Show(jumps, par) picks the position
 * and scale, sets both texts and records whether par was beaten. Update then pulses the counter's
 * scale for as long as par stays beaten.
 */
using UnityEngine;

public class JumpsDisplay : ParDisplay_Animating {
	
	// References to objects in hierarchy.
	public TextMesh _parText;
	
	public float  _growHalfTime;
	public float _scaleOffset;
	
	bool _parBeat;
	Vector3 _defaultCounterScale;
	
	float _growTimer;
	Vector3 textPos_OneNumber;
	Vector3 textPos_TwoNumbers;
	Vector3 textPos_ThreeNumbers;
	Vector3 scale_ThreeNumbers;
	
	protected override void Start () {
		base.Start();
		
		_defaultCounterScale = _text.transform.localScale;
		
		// Falls back to the text's own position when the "oneNumber" child is absent; the two- and
		// three-digit positions stay at the zero vector if their child is missing.
		textPos_OneNumber = _text.transform.position;
		
		Transform anchor = transform.Find("oneNumber");
		if(anchor != null)
			textPos_OneNumber = anchor.position;
		
		anchor = transform.Find("twoNumbers");
		if(anchor != null)
			textPos_TwoNumbers = anchor.position;
		
		anchor = transform.Find("threeNumbers");
		if(anchor != null)
			textPos_ThreeNumbers = anchor.position;
		
		// Shrinks x and y to 70% but forces z to 1.
		Vector3 threeNumbersScale = _text.transform.localScale * 0.7f; threeNumbersScale.z = 1;
		scale_ThreeNumbers = threeNumbersScale;
	}
	
	public void Show(int jumps, int par)
	{
		// Any count above 99 is shown as "99+", so the text never has more than three characters.
		string jumpString = (jumps > 99 ? (99).ToString() + "+"  : jumps.ToString());
		
		if(jumps < 10)
			_text.transform.position = textPos_OneNumber;
		else
			_text.transform.position = textPos_TwoNumbers;
		
		if(jumps > 99)
			_text.transform.position = textPos_ThreeNumbers;
			
			
		// This also overwrites the default scale, so the smaller three-digit scale stays the base
		// for every later call and for the pulse.
		if(jumps > 99)
			_text.transform.localScale = _defaultCounterScale = scale_ThreeNumbers;
			
		_text.text = jumpString;
		_parText.text = par.ToString();
		_parBeat = jumps <= par ? true : false;
		
		if(!_parBeat)
			_text.transform.localScale = _defaultCounterScale;
		
		
		Show();
	}
	
	protected override void Update()
	{
		base.Update();	
		if(_parBeat)
		{
			// Wraps the timer into one full pulse of two half-times, so growScale rises from 0 to
			// 1 and falls back, e.g. half-time 0.5 and timer 0.75 gives 1 - 0.25 / 0.5 = 0.5.
			_growTimer = (_growTimer + RealTime.deltaTime) % (_growHalfTime * 2.0f);
			
			float _growScale = 0;
			if(_growTimer < _growHalfTime)
			{
				_growScale = _growTimer / _growHalfTime;
			}
			else
			{
				_growScale = 1 - (_growTimer - _growHalfTime) / _growHalfTime;
			}
			
			_text.transform.localScale = _defaultCounterScale + (Vector3.one * _growScale * _scaleOffset);
		}
	}
}
