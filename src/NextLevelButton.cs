/*
 * Advances to the next level when clicked. If another level exists, it fades out, restores normal
 * time, blocks input and loads that level after the fade. Otherwise it clears the level, hides the
 * success screen and dragger, and spawns the "FloorClear/Default" prefab.
 */
using UnityEngine;
using System.Collections; 


public class NextLevelButton : ClickableButton
{
	
	public LevelUpdater _levelUpdater;
	
	
	
	public override void Clicked()
	{
		base.Clicked();
		
		ButtonClicker.ignore = true;
		
		// Load next level
		string nextLevel = LevelSelectMenu.getNextLevel(LevelUpdater.currentLevel);
		if(nextLevel != null) // The level exist
		{
			Swipe.fadeOut();
			
			Time.timeScale = 1;
			
			ClickableItem.ignore = true;
			ButtonClicker.ignore = true;
			
			// Waits 0.1 s longer than the fade, so loading starts only after the screen is
			// covered.
			StartCoroutine(delayedResponse(Swipe.fadeTime + 0.1f, nextLevel));
		}
		else
		{
			
			
			LevelCollectionMenu._dontOpenFloor = true;
			
			LevelLoader.clearLevel();
			
			(FindObjectOfType(typeof(SuccessScreen)) as SuccessScreen).gameObject.active = false;
			(FindObjectOfType(typeof(VectorDragger)) as VectorDragger).gameObject.active = false;

			
			// Load the floor clear
			GameObject floorClear = Resources.Load("FloorClear/Default") as GameObject;
			Instantiate(floorClear);
		}
	}
	
	IEnumerator delayedResponse(float delay, string level)
	{
		yield return new WaitForSeconds(delay);
	
		_levelUpdater.init();
		LevelLoader.loadLevel(level, true);

		// The level number is incremented after the load call, so loading uses the name found
		// before the increment.
		LevelUpdater.currentLevel++;
	}
}
