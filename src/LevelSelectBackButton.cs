/*
 * Leaves the opened floor through the menu's floorExit, on a click or on Escape.
 */
using UnityEngine;

public class LevelSelectBackButton : ClickableButton 
{
	public LevelCollectionMenu _menu;
	
	public override void Clicked ()
	{
		_menu.floorExit();
	}
	
	public override void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Clicked();
		}
	}
}
