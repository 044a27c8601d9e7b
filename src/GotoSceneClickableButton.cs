using UnityEngine;
using System.Threading;


public class GotoSceneClickableButton : ClickableButton 
{
	public string _gotoScene = "menu";
	public bool _useFading;
	
	public override void Clicked()
	{
		if(_useFading)
		{
			Transition.fadeOutToLevel(_gotoScene, true);
		}
		else
		{
			// yield once - so the particle system won't crash into the player on pause
			Thread.Sleep(0);
			Application.LoadLevel(_gotoScene);
		}
	}
}
