/*
 * Leaves the current scene when clicked: it pauses input on every JumpPlayer in the scene, reports
 * buffered achievements, deactivates the listed objects and then starts a fading transition to
 * _sceneName.
 */
using UnityEngine;
using System.Threading;
using System.Collections.Generic;


public class GotoSceneButton : ClickableButton 
{
	public string _sceneName;
	public List<GameObject> _objectsToDisableBefore;
	
	public override void Clicked()
	{
		PauseAllPlayers();
		
		base.Clicked();
		
		PiecesSocial.Instance.ReportBufferedAchivements("");
		
		// The list is optional; a null list goes straight to the transition.
		if(_objectsToDisableBefore != null)
		{
			for(int i = 0; i < _objectsToDisableBefore.Count; ++i)
			{
				_objectsToDisableBefore[i].SetActiveRecursively(false);
			}
		}
		
		// yield once - so the particle system won't crash into the player on pause
		Thread.Sleep(0);
		Transition.fadeOutToLevel(_sceneName, true);
	}
	
	static void PauseAllPlayers()
	{
		JumpPlayer[] players = FindSceneObjectsOfType(typeof(JumpPlayer)) as JumpPlayer[];
		
		if(players != null && players.Length > 0)
		{
			foreach(JumpPlayer player in players)
			{
				player.PauseInput(1);
			}
		}
	}
	
}
