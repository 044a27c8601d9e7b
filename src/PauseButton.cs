/*
 * Clickable item that pauses the game when it is selected.
 */
using UnityEngine;

public class PauseButton : ClickableItem {
	
	
	protected override void select()
	{		
		Pause.pause();
	}
}
