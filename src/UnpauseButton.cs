/*
 * On click, blocks every JumpPlayer's input for 0.33 seconds and then unpauses the game.
 */
using UnityEngine;

public class UnpauseButton : ClickableButton
{
	public override void Clicked()
	{
		base.Clicked();
		
		PauseAllPlayers();
		
		Pause.unpause();
	}
	
	private static void PauseAllPlayers()
	{
		// Searches the whole scene on each click; the null and length check makes a scene without
		// players a no-op.
		JumpPlayer[] players = FindSceneObjectsOfType(typeof(JumpPlayer)) as JumpPlayer[];
		if( players != null && players.Length > 0 )
		{
			foreach( JumpPlayer player in players )
			{
				player.PauseInput(0.33f);
			}
		}
	}

}
