/*
 * Slides a number label out from its resting position for a fixed time, then deactivates it. After
 * Show's delay the label eases out over _transitionTime, holds, and eases back. With the defaults,
 * the offset ramps from 0 to 1 over 0 to 0.8 s, holds until 2.2 s, ramps back to 0 by 3 s, and
 * then the label turns off.
 */
using UnityEngine;

public class ParDisplay_Animating : MonoBehaviour {
	
	public TextMesh _text;
	public float _totalDisplayTime = 3f;
	public float _delay = 1f;
	public float _transitionTime = 0.8f;
	public float _offsetWhenShowing = -1f;
	public Vector3 _transitionDir = Vector3.up;
	
	/// <summary>
	/// Starting above _totalDisplayTime means the first Update deactivates the label until Show is
	/// called.
	/// </summary>
	private float _timer = 100f;
	private Vector3 _defaultPosition;
	
	// Use this for initialization
	protected virtual void Start () {
		_defaultPosition = transform.position;
	}
	
	public void Show(int value)	{
		_text.text = value.ToString();
		Show();
	}
	
	protected void Show()	{
		// A negative timer gives the delay, during which shownAmount stays 0.
		_timer = -_delay;
		gameObject.SetActiveRecursively(true);
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		_timer += RealTime.deltaTime;
		
		float shownAmount = 0f;
		
		if(_timer >= _totalDisplayTime)	{
			gameObject.SetActiveRecursively(false);
		}
		else if(_timer >= (_totalDisplayTime - _transitionTime))	{
			shownAmount = (_totalDisplayTime - _timer) / _transitionTime;
		}
		else if(_timer >= _transitionTime)	{
			shownAmount = 1f;
		}
		else if(_timer >= 0f) {
			shownAmount = _timer / _transitionTime;
		}
		
		// With _offsetWhenShowing at -1 and direction up, the label sits one unit below its rest
		// position when fully shown.
		transform.position = _defaultPosition + (_transitionDir * shownAmount * _offsetWhenShowing);
	}
}
