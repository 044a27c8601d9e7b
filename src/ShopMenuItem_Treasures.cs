/*
 * A shop entry for a pack of treasures. Clicking it sends a "ShowPopUpForTreasures" message up the
 * hierarchy, with the pack's name, coin cost, icon and description.
 */
using UnityEngine;

public sealed class ShopMenuItem_Treasures : ShopMenuItem
{
	public int _numTreasures;
	public int _coinCost;
	public string _displayName;
	
	
	
	public override void init()
	{
		base.init();
		
		// Moves the icon 0.2 world units right of where the base init put it.
		_iconSprite.transform.position += Vector3.right * 0.2f;
	}
	
	/// <summary>
	/// Always false, so the pack can be bought again.
	/// </summary>
	public override bool IsAlreadyBought()
	{
		return false;
	}
	
	public override void Clicked()
	{
		base.Clicked();
		
		// Send message to the shop to open the information-popup
		gameObject.SendMessageUpwards("ShowPopUpForTreasures", new ShopMenuItemMessage()
			{
				Name = _displayName,
				Description = "This pack contains \n" + _numTreasures + " treasures.\nTreasures can be used\nto skip levels!",
				
				IsBought = IsAlreadyBought(),
				IsOneTimeItem = _isOneTimeItem,
				CoinsCost = _coinCost,
				
				PostBoughtInformation = _numTreasures.ToString(),
				
				Icon_SpriteMngrLayer = IconSpriteManagerIndex,
				Icon_SpriteName = IconSpriteName,
				
			
				Thumbnail = "Treasures",
				
				Id = "treasurepack"
			} );
	}
}
