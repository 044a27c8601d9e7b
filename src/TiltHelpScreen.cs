/*
 * Lets the player choose tilt or draw controls once. The choice is saved and applied to
 * GravityTumbler, the chosen button pulses faster and the other is hidden. After _blinkTime,
 * Update calls destroy.
 */
using UnityEngine;

public class TiltHelpScreen : HelpScreen 
{

	public ScaleAnimation _tiltButton;
	public ScaleAnimation _drawButton;
	public PlaysSounds _soundPlayer;
	public float _blinkTime = 1.5f;

	private bool _chosen = false;
	private float _timer = 0;

	void ClickedTilt()
	{
		Selected(true);
	}

	void ClickedDraw()
	{	
		Selected(false);
	}

	void Selected(bool tilt)
	{
		// Only the first click counts; later clicks are ignored while the screen waits to close.
		if(_chosen)
		{
			return;
		}

		_chosen = true;

		_soundPlayer.PlaySound();

		PreviewLabs.PlayerPrefs.SetBool("controlMethod", tilt);
		GravityTumbler.SetUseTiltControls(tilt);

		// Flushing writes the saved control method out at once rather than waiting for a later
		// save.
		PreviewLabs.PlayerPrefs.Flush();

		if(tilt)
		{
			_tiltButton._speed = 7;
			_tiltButton._maxOffset = 0.05f;
			_drawButton.gameObject.SetActiveRecursively(false);
		}
		else
		{			
			_drawButton._speed = 7;
			_drawButton._maxOffset = 0.05f;
			_tiltButton.gameObject.SetActiveRecursively(false);
		}

	}

	protected override void Update()
	{
		// The timer starts only after a choice, so the screen stays open until the player picks.
		if(_chosen)
		{
			_timer += RealTime.deltaTime;
			if(_timer >= _blinkTime)
			{
				destroy();
			}
		}
	}
}
