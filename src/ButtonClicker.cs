/*
 * Turns left-mouse input into press, hover, release and repeat events on ClickableButton
 * components hit by a raycast from the main camera. A press stores the hit button in a static
 * field shared by all instances. While the mouse is held, that button grows or returns to normal
 * size depending on whether the pointer is still over it. A release over that same button counts
 * as a click. With repeat enabled, holding sends repeat clicks at a fixed interval after an
 * initial pause. The static ignore flag suspends all of this.
 */
using UnityEngine;

public class ButtonClicker : MonoBehaviour 
{
	public float _pauseBeforeRepeat = 1.5f;
	public float _repeatInterval = 0.4f;
	public bool _useRepeat;
	
	private float _timer;
	
	private static ClickableButton _clickedDownOnThisButton;
	private static bool _ignore;
	public static bool ignore
	{
		set{_ignore = value;}
	}
	
	public void Update()
	{
		if(_ignore){
			return;
		}
		
		if(Input.GetMouseButtonDown(0))
		{
			ClickDown();
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			ClickUp();
		}
		
		if(Input.GetMouseButton(0))
		{
			CheckCurrentButton();
		}
		
		if(!_useRepeat){return;}
		if(!Input.GetMouseButton(0))
		{
			_timer = 0;
		}
		else
		{
			_timer += Time.deltaTime;
			// With the defaults 1.5 and 0.4, the first repeat fires after 1.9 s of holding.
			// Subtracting the interval sets the timer back to 1.5, so later repeats come every 0.4
			// s.
			if(_timer > _pauseBeforeRepeat + _repeatInterval)
			{
				_timer -= _repeatInterval;
				RepeatClick();
			}
		}
	}
	
	
	
	private void RepeatClick()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit))
		{
			ClickableButton clickable = hit.collider.GetComponent<ClickableButton>();
			if(clickable != null)
			{
				clickable.RepeatClicked();
			}
		}
	}
	
	private void CheckCurrentButton()
	{
		//can happen if you click while the menu is not active
		if(_clickedDownOnThisButton == null)
		{
			ClearCurrentButton();
			return;
		}
		
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit))
		{
			ClickableButton clickable = hit.collider.GetComponent<ClickableButton>();
			if(clickable == null || clickable != _clickedDownOnThisButton)
			{
				_clickedDownOnThisButton.NormalScale();
			}
			else
			{
				_clickedDownOnThisButton.Hover();
			}
		}
		else
		{
			_clickedDownOnThisButton.NormalScale();
		}
	}
	
	private void ClickUp()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit))
		{
			ClickableButton clickable = hit.collider.GetComponent<ClickableButton>();
			// The stored button is not cleared on release, so it stays set until the next press.
			if(clickable != null && clickable.Equals(_clickedDownOnThisButton))
			{
				clickable.Clicked();
			}
		}
	}
	
	private void ClickDown()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit))
		{
			ClickableButton clickable = hit.collider.GetComponent<ClickableButton>();
			if(clickable != null)
			{
				_clickedDownOnThisButton = clickable;
				clickable.ClickedDown();
			}
			else
			{
				ClearCurrentButton();
			}
		}
		else
		{
			ClearCurrentButton();
		}
	}
	
	private static void ClearCurrentButton()
	{
		if(_clickedDownOnThisButton != null)
		{
			_clickedDownOnThisButton.NormalScale();
			_clickedDownOnThisButton = null;
		}
	}
	
	public static void ClearClickDown()
	{
		ClearCurrentButton();
	}
}
