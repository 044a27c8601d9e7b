/*
 * Scene-exit button that also fires on Escape: it deactivates any extra objects, then goes to
 * _gotoScene with a fade when _useFading is set and loads it directly otherwise.
 */
using UnityEngine;
using System.Threading;


public class LevelMenuExitButton : ClickableButton 
{
	public GameObject[] _extraObjToHide;

	public string _gotoScene = "menu";
	public bool _useFading;
	
	public override void Clicked()
	{
		// A null or empty array skips the loop.
		if(_extraObjToHide != null && _extraObjToHide.Length > 0)
		{
			foreach(GameObject obj in _extraObjToHide)
			{
				obj.SetActiveRecursively(false);
			}
		}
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
	
	public override void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Clicked();
		}
	}
}
