// The Shop scene: the floors for sale with their popup, the buy-coins menu, the wait-for-purchase
// dialog and the treasure counter; the thumbnails the popup loads.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Each name must have a matching "thumb" + name sprite in GeneratedSpriteXml's shop thumbnail
	/// list, because RegisterShopThumbnails builds both the sprite name and the "ShopThumbnails/" +
	/// name resource path from it.
	/// </summary>
	static readonly string[] ShopThumbs = { "Everdear", "EverdearHard", "Retro", "Sewer", "SewerHard", "Treasures" };

	static void Shop()
	{
		Common();
		Add<TouchInput>(Obj("TouchInput"));
		RegisterShopThumbnails();

		GameObject shop = Obj("Shop");
		// Pages is a child of the shop. The treasure pack goes under it, and ShopMenu receives it
		// as _pages.
		GameObject pages = Obj("Pages", shop.transform);
		ShopButton("LeftButton", shop.transform, "OnLeftClicked", "buttonLeft", -6.5f, 0f);
		ShopButton("RightButton", shop.transform, "OnRightClicked", "buttonRight", 6.5f, 0f);
		ShopButton("BackButton", shop.transform, "OnExit", "buttonBack", -6.5f, 4f);
		ShopButton("MoreCoinsButton", shop.transform, "ClickedMoreCoins", "coinsFew", 6.5f, 4f);
		// The credits text starts empty and is handed to ShopMenu as _txtCurrentCredits.
		TextMesh credits = Text(shop.transform, "Credits", "", 4.5f, 4f);
		GameObject treasures = Obj("TreasurePack", pages.transform, 0f, -3.5f, -0.1f);
		Box(treasures, 3f, 1.5f);
		Sprite(Obj("icon", treasures.transform), "treasurePack");
		Add<ShopMenuItem_Treasures>(treasures, t =>
		{
			t._numTreasures = 50;
			t._coinCost = 100;
			t._displayName = "Treasure\npack";
		});

		GameObject counter = Obj("TreasureCounter", null, 6f, 3f, -1f);
		Sprite(counter, "treasureIcon");
		// The counter's text is its own "Count" child, and the TreasureCounter component is handed
		// to ShopMenu as _treasureCounter.
		TreasureCounter treasureCounter = Add<TreasureCounter>(counter, c => c._text = Text(counter.transform, "Count"));

		GameObject coins = Obj("BuyCoins", null, 0f, 0f, -3f);
		Sprite(coins, "dialogCoins");
		ShopButton("BuySmall", coins.transform, "OnBuyCoinsSmall", "coinsFew", -2.5f, 0f);
		ShopButton("BuyBig", coins.transform, "OnBuyCoinsBig", "coinsMany", 2.5f, 0f);
		ShopButton("Back", coins.transform, "ClickedBack", "buttonClose", 5f, 3f);
		TextMesh smallCoin = Text(coins.transform, "txtSmallCoin", "", -2.5f, -1.5f);
		TextMesh bigCoin = Text(coins.transform, "txtBigCoin", "", 2.5f, -1.5f);
		TextMesh smallCoinPrice = Text(coins.transform, "txtSmallCoinPrice", "", -2.5f, -2f);
		TextMesh bigCoinPrice = Text(coins.transform, "txtBigCoinPrice", "", 2.5f, -2f);
		// Both this menu and the item popup are given the same treasure counter object in
		// _gameObjectsToDeActivateOnShow.
		BuyCoinsMenu coinsMenu = Add<BuyCoinsMenu>(coins, m => m._gameObjectsToDeActivateOnShow = new[] { counter });

		GameObject popup = Obj("ItemPopup", null, 0f, 0f, -3f);
		GameObject dialog = Obj("Dialog", popup.transform);
		Sprite(dialog, "dialogShopPopup");
		// ShopButton returns the button object, so the buy button can get a "Caption" text child
		// of its own.
		Text(ShopButton("btnBuy", dialog.transform, "ClickedBuy", "buttonBuy", 3f, -2.5f).transform, "Caption");
		ShopButton("btnBack", dialog.transform, "ClickedBack", "buttonClose", 5f, 3f);
		Text(dialog.transform, "txtName", "", 2.5f, 2f);
		Text(dialog.transform, "txtDesc", "", 2.5f, 0.5f);
		// The thumbnail slot, the bought overlay and the thumbnail camera all sit at x -3, y 0.5.
		// The overlay's z of -0.2 is nearer the camera side than the slot's -0.1.
		Obj("thumbNail", dialog.transform, -3f, 0.5f, -0.1f);
		GameObject bought = Obj("boughtOverlay", dialog.transform, -3f, 0.5f, -0.2f);
		// Draw layers rise with each dialog: buttons use 1, this overlay 2 and the wait dialog
		// background 3.
		Sprite(bought, "boughtOverlay")._drawLayer = 2;
		Text(bought.transform, "Caption", "Bought");
		Camera thumbnailCamera = Add<Camera>(Obj("ThumbnailCamera", popup.transform, -3f, 0.5f, -10f));

		GameObject wait = Obj("WaitDialog", null, 0f, 3f, -4f);
		Sprite(Obj("Background", wait.transform), "dialogWait")._drawLayer = 3;
		Text(wait.transform, "Caption");
		Text(wait.transform, "Message", "", 0f, -1f);
		WaitForPurchaseDialog waitDialog = Add<WaitForPurchaseDialog>(wait);
		// The wait dialog is switched off only after its component is added. It is reached later
		// through ShopMenu's _waitDialog.
		wait.active = false;

		// The popup and ShopMenu are built last because they take the coins menu and the wait
		// dialog. ShopMenu is created after the popup, so the two back references are set at the
		// end.
		ShopItemPopupMenu itemPopup = Add<ShopItemPopupMenu>(popup, p =>
		{
			p._dialog = dialog.transform;
			p._gameObjectsToDeActivateOnShow = new[] { counter };
			p._buyCoinsMenu = coinsMenu;
			p._thumbnailCamera = thumbnailCamera;
			// As a normalized camera viewport, this covers 0.3 to 0.7 of the screen on each axis:
			// a centered square with 40% of the width and height.
			p._thumbnailCameraViewport = new Rect(0.3f, 0.3f, 0.4f, 0.4f);
		});
		ShopMenu shopMenu = Add<ShopMenu>(shop, s =>
		{
			s._pages = pages.transform;
			s._horizontalSliding = true;
			s._treasureCounter = treasureCounter;
			s._shopItemFiles = new[] { "floor1", "floor2", "floor3", "altfloor1", "dangerzonefloor" };
			// This is sized from the file list, so its five entries are all null, and adding a
			// floor file grows it to match.
			s._shopItemDescriptions = new string[s._shopItemFiles.Length];
			s._shopItemPrefab = ShopItemPrefab();
			s._txtCurrentCredits = credits;
			s._buyCoinsMenu = coinsMenu;
			s._txtSmallCoin = smallCoin;
			s._txtBigCoin = bigCoin;
			s._txtSmallCoinPrice = smallCoinPrice;
			s._txtBigCoinPrice = bigCoinPrice;
			s._itemsPerPage = 3;
			// With three items per page, a row starting at -4.5 and stepped by 4.5 comes out at
			// -4.5, 0 and 4.5. That is symmetric about the center and inside the arrow buttons at
			// ±6.5.
			s._firstItemPosition = new Vector2(-4.5f, 0f);
			s._spacing = 4.5f;
			s._popUp = itemPopup;
			s._waitDialog = waitDialog;
		});
		// These are assigned here because ShopMenu did not yet exist when the coins menu and the
		// popup were created.
		coinsMenu._shopMenu = shopMenu;
		itemPopup._shopMenu = shopMenu;
	}

	/// <summary>
	/// A shop button is a 1.5 × 1.5 box at z -0.1 with its sprite on draw layer 1. A click sends
	/// the given message name.
	/// </summary>
	static GameObject ShopButton(string name, Transform parent, string message, string sprite, float x, float y)
	{
		GameObject button = Obj(name, parent, x, y, -0.1f);
		Box(button, 1.5f, 1.5f);
		Sprite(button, sprite)._drawLayer = 1;
		Add<SendMessageButton>(button, b => b._message = message);
		return button;
	}

	/// <summary>A shop item: ShopMenu adds its ShopMenuItem and sets the icon; the bought overlay and its caption.</summary>
	static Transform ShopItemPrefab()
	{
		GameObject item = Asset("ShopItem");
		// The item box is 3 × 3, twice a button's size. The overlay's z of -0.05 puts it just in
		// front of the icon child.
		Box(item, 3f, 3f);
		Add<EasySprite>(Obj("icon", item.transform));
		GameObject bought = Obj("boughtOverlay", item.transform, 0f, 0f, -0.05f);
		Sprite(bought, "boughtOverlay")._drawLayer = 1;
		Text(bought.transform, "Caption", "Bought", 0f, -1f);
		return item.transform;
	}

	static void RegisterShopThumbnails()
	{
		// Resources.Load is checked first, so a thumbnail that is already loadable is not
		// registered again when the scene is built a second time.
		foreach (string thumb in ShopThumbs)
			if (Resources.Load("ShopThumbnails/" + thumb) == null)
			{
				GameObject t = Asset(thumb);
				// All thumbnails go on SHOP_VANILLA, which in GeneratedSpriteXml shares its sprite
				// list with SHOP_DLC1.
				Sprite(t, "thumb" + thumb, SpriteLayer.SHOP_VANILLA);
				Resources.Register("ShopThumbnails/" + thumb, t);
			}
	}
}
