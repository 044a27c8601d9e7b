/*
 * Shop entry in the floor menu: a click passes its GameObject to the menu's shopSelected, which
 * calls Selected to speed up the pulse.
 */
using UnityEngine;

public class LevelCollectionShop : ClickableButton 
{
	public PulsatingScale _scaler;
	
	public override void Clicked ()
	{
		base.Clicked();
		
		LevelCollectionMenu menu = FindObjectOfType(typeof(LevelCollectionMenu)) as LevelCollectionMenu;
		menu.shopSelected(this.gameObject);
	}

	public void Selected()
	{
		_scaler._secondsForFullCycle = 0.2f;
	}
}
