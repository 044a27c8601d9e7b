using System;
using UnityEngine;
using PreviewLabs;
using static Util;

/// <summary>
/// A component you add to your visual ShopMenuItem representation that is clicked upon
/// passing a whole bunch of informative data to <c>ShopMenu</c>
/// </summary>
public abstract class ShopMenuItem : ClickableButton {
	/// <summary>
	/// The sprite that is overlaid over the transform purchased items with <c>_isOneTimeItem</c>
	/// only - a flag to tell you the user already bought the item
	/// </summary>
	/// <value>
	/// The sprite that is overlayed over the visual object
	/// </value>
	protected EasySprite _boughtOverlaySprite;

	protected TextMesh _boughtOverlayCaption;

	/// <summary>
	/// The sprite to use to display the item - check the <c>SpriteMapOffsets</c>
	/// in <c>GameManager</c> for fitting values if you load from <c>SpriteLoader
	/// </summary>
	public EasySprite _iconSprite;

	protected string _iconSpriteName;
	[HideInInspector]
	public string IconSpriteName { get { return _iconSpriteName; } set { _iconSpriteName = value; } }
	protected int _iconSpriteManagerIndex;
	[HideInInspector]
	public int IconSpriteManagerIndex { get { return _iconSpriteManagerIndex; } set { _iconSpriteManagerIndex = value; } }
	protected ShopMenuItemMessage _message = new ShopMenuItemMessage();
	public abstract bool IsAlreadyBought();

	public bool _isOneTimeItem = true;

	/// <summary>
	/// Just your regular <c>Start</c> method, inherited from <c>ClickableButton</c>,
	/// your object requirements are listed here. dependend on wether you want to
	/// use a static <c>_iconSprite</c> or require the <c>SpriteLoader</c>. Set
	/// up all your private values here and initiate any other values you might need
	/// </summary>
	public virtual void init() {
		_playSoundOnClicked = false;

		_growWhenHeld = true;
		_growScale = 1.1f;

		// check if game object has the needed elements
		Transform overlay = gameObject.transform.FindChild("boughtOverlay");
		Transform overlayCaption = gameObject.transform.FindChild("boughtOverlay/Caption");
		_boughtOverlaySprite = (overlay != null) ? overlay.GetComponent<EasySprite>() : null;
		_boughtOverlayCaption = (overlayCaption != null) ? overlayCaption.GetComponent<TextMesh>() : null;
		if (_isOneTimeItem) {
			if ((_boughtOverlaySprite == null) || (_boughtOverlayCaption == null)) {
				Debug.LogError("ShopMenuItem is set to be a onetime item yet the boughtOverlay "  +
				               "could not be found on object !");
			}
		}
		if (_iconSprite == null) {
			Transform icon = transform.FindChild("icon");
			if (icon != null) {
				EasySprite iconSprite = icon.gameObject.GetComponent<EasySprite>();
				if (iconSprite == null) {
					Debug.LogError("ShopMenuItem property _iconSprite was not set and noone could " +
					               "be found as child of prefab !");
				} else {
					_iconSprite = iconSprite;
				}
			} else {
				Debug.LogError("ShopMenuItem property _iconSprite was not set and noone could " +
				               "be found as child of prefab !");
			}
		}
        
		// setup _iconSprite
		if (_iconSprite != null) {
			_iconSprite._spriteManagerLayer = (SpriteLayer)IconSpriteManagerIndex;
			_iconSprite._spriteName = _iconSpriteName;
			if (!_iconSprite._initSpriteAtStart) {
				_iconSprite.initSprite(_iconSprite._spriteName);
			}
		}
		if (string.IsNullOrEmpty(_clickSoundName)) {
			_clickSoundName = "Button_Default";
		}
		_timeMode = TimeMode.Standard;
	}

	/// <summary>
	/// Shows or hides the bought overlay according to the item's state
	/// </summary>
	public virtual void UpdateGUI(bool forceSort=false) {
		if (_isOneTimeItem) {
			bool value = IsAlreadyBought();
			if (_boughtOverlaySprite != null) {
				_boughtOverlaySprite.gameObject.SetActiveRecursively(value);
			}
		} else {
			if (_boughtOverlaySprite != null) {
				_boughtOverlaySprite.gameObject.SetActiveRecursively(false);
			}
		}
		if (forceSort && _boughtOverlaySprite!=null && _boughtOverlaySprite.sprite!=null) {
			SpriteLoader.sortDrawingOrder(false);
		}
	}

	/// <summary>
	/// Convenience method so you can control the show process of your item from an
	/// explicit ShopMenu. Not really needed by default
	/// </summary>
	public virtual void Show() {
		if (_iconSprite != null) {
			_iconSprite.setShowing(true);
		}
		UpdateGUI();
	}

	/// <summary>
	/// Hide the item.
	/// </summary>
	public virtual void Hide() {
		if (_iconSprite != null) {
			_iconSprite.setShowing(false);
		}
        
		if (_boughtOverlayCaption != null) {
			_boughtOverlayCaption.gameObject.SetActiveRecursively(false);
		}
		if (_boughtOverlaySprite != null) {
			_boughtOverlaySprite.gameObject.SetActiveRecursively(false);
		}
	}

}

/// <summary>
/// <para>A structure that is sent along with the SendMessageUpwards function from a ShopMenuItem</para>
/// <para>gets sent to the event function called 'ShowPopUpForLevel(arg0)'</para>
/// </summary>
[Serializable]
public struct ShopMenuItemMessage {
	public bool IsBought;
	public bool IsOneTimeItem;

	public int CoinsCost;
	public int Icon_SpriteMngrLayer;

	public string Name;
	public string Description;
	public string Icon_SpriteName;
	public string Thumbnail;
	public string PostBoughtInformation;
	public string Id;

	public static ShopMenuItemMessage Invalid() {
		var msg = new ShopMenuItemMessage();
		msg.IsBought = true;
		msg.CoinsCost = -1;
		msg.IsOneTimeItem = false;
		msg.Name = "INVALID";
		msg.Description = "INVALID";
		msg.Icon_SpriteMngrLayer = 0;
		msg.Icon_SpriteName = string.Empty;
		msg.PostBoughtInformation = "INVALID";
		msg.Thumbnail = "INVALID";
		msg.Id = "INVALID";
		return msg;
	}
}

/// <summary>
/// Item specialized to show a purchasable floor
/// </summary>
public sealed class ShopMenuItem_Floor : ShopMenuItem {
	public string _xmlFileName;

	private LevelCollection.ShopInfo_Floor _levelsShopBlueprint = LevelCollection.ShopInfo_Floor.Invalid();

	public override bool IsAlreadyBought () {
		return LevelCollectionManager.Instance.IsBought(_xmlFileName);
	}

	public override void Clicked() {
		base.Clicked();
		ShopMenuItemMessage msg;
		msg.Name = _levelsShopBlueprint._displayName;
		msg.Description = _levelsShopBlueprint._description;
		msg.IsBought = IsAlreadyBought();
		msg.IsOneTimeItem = _isOneTimeItem;
		msg.CoinsCost = _levelsShopBlueprint._price;
		msg.PostBoughtInformation = _xmlFileName;
		msg.Icon_SpriteMngrLayer = _levelsShopBlueprint._spriteMapFile;
		msg.Icon_SpriteName = _levelsShopBlueprint._nameInSpriteMap;
		msg.Thumbnail = _levelsShopBlueprint._thumbnail;
		msg.Id = _xmlFileName;
        // try to call a function we anticipate must be implemented by calry
        // class which allows only this sole object to determine behaviour
        // while it receives itself as a whole as arguments
		gameObject.SendMessageUpwards("ShowPopUpForLevel", msg);
	}

	public override void init () {
		_levelsShopBlueprint = GeneratedLevelCollectionHelper.GenerateFrom(_xmlFileName).GetShopData();
		IconSpriteName = _levelsShopBlueprint._nameInSpriteMap;
		if (string.IsNullOrEmpty(IconSpriteName)) {
			// we 'safe' typed int assignment by using our	assignment in front of 
			// it but since string assignment doesn't return	anything we assign 
			// in vice versa order	:)
			IconSpriteName = _levelsShopBlueprint._nameInSpriteMap = "shopBox";
			IconSpriteManagerIndex = _levelsShopBlueprint._spriteMapFile = (int)SpriteLayer.GUI;
		}
		base.init();
		_iconSprite._spriteManagerLayer = (SpriteLayer)((_levelsShopBlueprint._spriteMapFile != (int)SpriteLayer.INVALID) ? _levelsShopBlueprint._spriteMapFile : (int)SpriteLayer.GUI);
		if (string.IsNullOrEmpty(_levelsShopBlueprint._displayName)) {
			Debug.LogWarning(_xmlFileName + ".xml is not a valid ShopMenuItem since it has no " +
			                 "DisplayName defined, and as such can't be indexed properly.");
		} else {
			UpdateGUI();
		}
	}
}

public sealed class ShopMenuItem_Restorer : ShopMenuItem {
	public override void init() {
		base.init();
	}

	public override bool IsAlreadyBought() {
		return false;
	}

	public override void Clicked() {
		base.Clicked();
		gameObject.SendMessageUpwards("RestoreTransactions");
	}
}
