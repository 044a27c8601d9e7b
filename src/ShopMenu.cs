/*
 * Builds a horizontally paged shop of floor items from _shopItemFiles, followed by one
 * restore-purchases item, and drives in-app purchases through the static IABAndroidManager events.
 * Awake lays out the pages, then asks the store whether billing works, and BillingSupported stores
 * the answer in _canShop. Each buy or restore request attaches its handlers, sets
 * _waitingForResponse and starts a polling coroutine. The matching callback clears the flag,
 * updates the wait dialog and detaches handlers. A successful purchase is mapped back to its
 * dictionary key through TrimStoreId and unlocks the floor. A static focus request set before the
 * scene loads makes the first Show open that item's popup one frame later.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using static Util;
using UnityEngine;
using PreviewLabs;

/// <summary>
/// Page sliding, _pages, _pageSize, pageCount, currentPageIndex and _canDrag come from
/// PageSliderMenu; this class fills the pages and wires the store.
/// </summary>
public class ShopMenu : PageSliderMenu {
	
	#region iab identifiers
	/// <summary>
	/// Base product ids for the coin packs; in the lite build the properties below append the
	/// suffix, so "coinsfew" becomes "coinsfew_lite".
	/// </summary>
	private const string Store_BaseID_SmallCoin = "coinsfew";
	private const string Store_BaseID_LargeCoin = "coinsmany";
	private const string Store_BaseID_LitePrefix = "_lite";
	/// <summary>
	/// Shown on the coin buttons in Start, e.g. "Buy 300 ".
	/// </summary>
	private const int _bigCoinCreditAmount = 300;
	private const int _smallCoinCreditAmount = 100;
	/// <summary>
	/// Passed to IABAndroid.init when the store is validated.
	/// </summary>
	private const string AndroidStorePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	private string Store_ID_SmallCoin { get { return (Version.lite) ? Store_BaseID_SmallCoin + Store_BaseID_LitePrefix : Store_BaseID_SmallCoin; } }
	private string Store_ID_LargeCoin { get { return (Version.lite) ? Store_BaseID_LargeCoin + Store_BaseID_LitePrefix : Store_BaseID_LargeCoin; } }
	#endregion

	#region Inspector Fields
	//========================================
	// Inspector Fields
	//===============

	//Reference to the Treasure Counter for Treasure Trove
	public TreasureCounter _treasureCounter;
	/// <summary>
	/// Each entry becomes a ShopMenuItem_Floor's _xmlFileName in setupPages; a repeated entry gets
	/// a renamed dictionary key.
	/// </summary>
	public string[] _shopItemFiles;
	public string[] _shopItemDescriptions;
	public Transform _shopItemPrefab;
	public TextMesh _txtCurrentCredits;
	public BuyCoinsMenu _buyCoinsMenu;
	public TextMesh _txtSmallCoin;
	public TextMesh _txtBigCoin;
	public TextMesh _txtSmallCoinPrice;
	public TextMesh _txtBigCoinPrice;
	/// <summary>
	/// Used as the divisor for page and column in setupPages, so it must be above zero or the
	/// integer division throws.
	/// </summary>
	public int _itemsPerPage;
	/// <summary>
	/// The base of item layout: x = _firstItemPosition.x + _spacing * column + page * _pageSize.
	/// </summary>
	public Vector2 _firstItemPosition;
	public float _spacing;
	/// <summary>
	/// The minimum digit count of the credit display; 7 credits with 3 shows "007".
	/// </summary>
	public int _creditsFillUpTo = 3;
	public ShopItemPopupMenu _popUp;
	public WaitForPurchaseDialog _waitDialog;
	#endregion

	#region Member Fields
	//========================================
	// Member Fields
	//===============
	private ClickableButton _leftButton;
	private ClickableButton _rightButton;
	/// <summary>
	/// Keyed by unique name: the xml file name, or a renamed one for duplicates; purchase callbacks
	/// look items up here.
	/// </summary>
	Dictionary<string, ShopMenuItem> _shopitemRefs;
	private ShopMenuItem_Restorer _restorerItem;
	/// <summary>
	/// True from sending a store request until its callback; it blocks new purchases and keeps
	/// WaitForShopResponse looping.
	/// </summary>
	private bool _waitingForResponse = false;
	private bool _lateShowingDone = false;
	/// <summary>
	/// Set only by BillingSupported from the store's answer and cleared in OnExit.
	/// </summary>
	private bool _canShop = false; //determines wether or not to allow user to select shopmenu items

	/// <summary>
	/// Static so FocusOnFirstShow can set it before this menu exists; Show consumes it once.
	/// </summary>
	static bool _willFocusOnItemOnFirstShow = false;
	static string _focusOnItemOnFirstShow = string.Empty;

	#endregion

	private string testPurchaseProduct = string.Empty;

	//========================================
	// Startup Methods
	//========================================
	public override void Start() {
		base.Start();
		// Both children must exist under this transform, or Find returns null and the chained call
		// throws.
		_leftButton = transform.Find("LeftButton").gameObject.GetComponent<ClickableButton>();
		_rightButton = transform.Find("RightButton").gameObject.GetComponent<ClickableButton>();

		_txtSmallCoin.text = string.Format("Buy {0} ", _smallCoinCreditAmount);
		_txtBigCoin.text = string.Format("Buy {0} ", _bigCoinCreditAmount);

		UpdateCurrentCredits(); // start with current credits
		System.Threading.Thread.Sleep(0); // give initial focus to worker before validating
		// Awake has normally started validation already and left _waitingForResponse set, so this
		// guard stops a second init and a second handler.
		if (!_canShop && !_waitingForResponse) {
			ValidateWithStore();
		}
		System.Threading.Thread.Sleep(0); // give chance for initial validation response
	}

	public string GetPriceText(string itemId) {
		return string.Empty;
	}

	void ValidateWithStore() {
		// The handler is attached before init; BillingSupported detaches itself after the first
		// answer.
		IABAndroidManager.billingSupportedEvent += BillingSupported;

		_waitingForResponse = true;

		IABAndroid.init(AndroidStorePublicKey);

		StartCoroutine(WaitForShopResponse());
	}

	// Use this for initialization
	public override void Awake() {
		base.Awake();
		if (_shopItemFiles.Length != _shopItemDescriptions.Length) {
		}
		// Must run before Show, which iterates _shopitemRefs and uses _restorerItem.
		setupPages();
        
		if (!_canShop && !_waitingForResponse) {
			ValidateWithStore();
		} 
		Show();
	}

	// the billing events are static: a destroyed menu must not stay bound to them
	void OnDestroy() {
		IABAndroidManager.billingSupportedEvent -= BillingSupported;
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelled;
		IABAndroidManager.purchaseFailedEvent -= purchaseFailed;
		IABAndroidManager.purchaseSucceededEvent -= purchaseSucessfull;
		IABAndroidManager.transactionsRestoredEvent -= RestoreFinishedEvent;
		IABAndroidManager.transactionRestoreFailedEvent -= RestoreFailedEvent;
	}

	public override void Update() {
		// Escape leaves the shop only when there is no popup or it is inactive.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (_popUp==null || _popUp.gameObject.active == false) {
				OnExit();
			}
		}
	}
	
	/// <summary>
	/// Reads the stored credits and saves them back only when amount is non-zero, then left-pads
	/// with zeros; stored 5 plus amount 20 writes 25 and shows "025".
	/// </summary>
	private void UpdateCurrentCredits(int amount = 0) {
		int current = PreviewLabs.PlayerPrefs.GetInt("currentCredits", 0);
		if (amount != 0) {
			current += amount;
			PreviewLabs.PlayerPrefs.SetInt("currentCredits", current);
		}
		string stringValue = current.ToString();
		while (stringValue.Length < _creditsFillUpTo) {
			stringValue = "0" + stringValue;
		}
		_txtCurrentCredits.text = stringValue;

    }

    private void setupPages(){
        _shopitemRefs = new Dictionary<string, ShopMenuItem>();

        // The page width in world units is the distance between the screen's left and right edges
        // as seen by the main camera.
        float leftOfPage = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).x;
		float rightOfPage = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;
        _pageSize = rightOfPage - leftOfPage;
		int loopCap = _shopItemFiles.Length;
		int placed = 0;
		// Layout uses the running count placed, not iter, so skipped entries leave no gaps; with 4
		// per page, the sixth placed item (placed 5) lands on page 1, column 1.
		for (int iter = 0; iter < loopCap; iter++) {
			string levelFile = _shopItemFiles[iter];
			string uniqueLevelFile = levelFile;
			if (!Version.lite && LevelCollectionManager.Instance.IsFloorStandard(uniqueLevelFile)) {
				// don't allow standard levels in the paid version !
				continue;
			}
			// A repeated file name is renamed with StringUtils.AddToString until the key is
			// unused; once the counter passes 99 the entry is logged and skipped.
			if (_shopitemRefs.ContainsKey(levelFile)) {
				int counter = 0;
				StringUtils.AddToString(ref uniqueLevelFile, "_duplicate_");
				bool overflow = false;
				while (_shopitemRefs.ContainsKey(uniqueLevelFile)) {
					StringUtils.AddToString(ref uniqueLevelFile, "_duplicate_");
					counter++;
					if (counter > 99) {
						overflow = true;
						break;
					}
				}
				if (overflow) {
					Debug.LogError("Renaming of duplicated XMLFileName failed after 99 tries. The " +
					"item will not be added to the shop! Order of items may be messed up !");
					continue;
				}
			}
			Transform item = Instantiate(_shopItemPrefab, Vector3.zero, Quaternion.identity) as Transform;
			// Parenting under _pages makes the item move when the pages slide.
			item.parent = _pages;
			int page = placed/_itemsPerPage;
			int itemInPage = placed%_itemsPerPage;
			item.position = GetPositionOfShopItem(itemInPage, page);
			placed++;

			ShopMenuItem_Floor info = item.gameObject.AddComponent<ShopMenuItem_Floor>();
			// The component keeps the original file name for loading and buying, while the game
			// object name and dictionary key use the unique name.
			info._xmlFileName = levelFile;
			info.init();
			item.gameObject.name = uniqueLevelFile;
            _shopitemRefs.Add(uniqueLevelFile, info);
		}

		// The restorer takes the slot after every floor item: 7 floors at 4 per page puts it on
		// page 1, column 3.
		loopCap = _shopitemRefs.Count;
		{
			Transform item = Instantiate(_shopItemPrefab, Vector3.zero, Quaternion.identity) as Transform;
			item.parent = _pages;
			int page = loopCap/_itemsPerPage;
			int itemInPage = loopCap%_itemsPerPage;
			item.position = GetPositionOfShopItem(itemInPage, page);

			_restorerItem = item.gameObject.AddComponent<ShopMenuItem_Restorer>();
			_restorerItem.IconSpriteName = "shopRestorePurchases";
			_restorerItem.IconSpriteManagerIndex = (int)SpriteLayer.GUI;
			_restorerItem.init();
		}
        // The restorer is counted in the page total: 7 floors give (7+1)/4 = 2 pages, 8 floors
        // give ceil(9/4) = 3.
        pageCount = Mathf.CeilToInt((loopCap + 1) / (float)_itemsPerPage);


		//- - start animation offset - - - -
		// animation offsets are used on the buttons (floating effect) and we setup the
		// different values here just because we got a variable amount of buttons
		{
			// Offsets step by 0.2 seconds starting at 0.2, and the restorer gets the next step, so
			// the items do not float in unison.
			int iter = 1;
			foreach (ShopMenuItem curr in _shopitemRefs.Values) {
				FloatingAnimation floating = curr.GetComponentInChildren<FloatingAnimation>();
				ScaleAnimation scaling = curr.GetComponentInChildren<ScaleAnimation>();

				if (floating != null) {
					floating._timeOffset = 0.2f * iter;
				}
				if (scaling != null) {
					scaling._timeOffset = 0.2f * iter;
				}
				iter++;
			}

			FloatingAnimation restorerFloating = _restorerItem.GetComponentInChildren<FloatingAnimation>();
			ScaleAnimation restorerScaling = _restorerItem.GetComponentInChildren<ScaleAnimation>();

			if (restorerFloating != null) {
				restorerFloating._timeOffset = 0.2f * iter;
			}
			if (restorerScaling != null) {
				restorerScaling._timeOffset = 0.2f * iter;
			}
		}
		//- - end animation offset - - - - 
    }

    private Vector3 GetPositionOfShopItem(int column, int page)
    {
		Vector3 pos;
		// column is the index within its page, and each page is shifted by one full screen width.
		pos.x = _firstItemPosition.x + _spacing*column + page*_pageSize;
		pos.y = _firstItemPosition.y;
		// Placed slightly in front of the pages container along z.
		pos.z = _pages.position.z-0.1f;
        return pos;
    }

	//========================================
	// Late Update for Display Fix
	//========================================
	public override void LateUpdate() {
		base.LateUpdate();
		// Arrows are only updated while dragging is allowed; a single page hides both and the
		// first and last pages hide the arrow pointing off the end.
		if (_canDrag) {
			if (pageCount == 1) {
				_leftButton.gameObject.SetActiveRecursively(false);
				_rightButton.gameObject.SetActiveRecursively(false);
			}
			else if (currentPageIndex == 0) { //first page, no left button
				_rightButton.gameObject.SetActiveRecursively(true);
				_leftButton.gameObject.SetActiveRecursively(false);
			}
			else if (currentPageIndex == pageCount - 1) { //last page, no right button
				_leftButton.gameObject.SetActiveRecursively(true);
				_rightButton.gameObject.SetActiveRecursively(false);
			}
			else { //everywhere else, all buttons
				_leftButton.gameObject.SetActiveRecursively(true);
				_rightButton.gameObject.SetActiveRecursively(true);
			}
		}

	}
	
	#region Click Methods
	//========================================
	// Event Callbacks
	//========================================
	/// <summary>
	/// Event Callback for when the More Coins button is clicked
	/// </summary>
	private void ClickedMoreCoins() {
		_buyCoinsMenu.Show();
	}

	/// <summary>
	/// Reached by SendMessageUpwards from ShopMenuItem_Restorer.Clicked; the success handler is
	/// detached before it is attached so it is bound exactly once.
	/// </summary>
	private void RestoreTransactions() {
		IABAndroidManager.purchaseSucceededEvent -= purchaseSucessfull; // bind only once
		IABAndroidManager.purchaseSucceededEvent += purchaseSucessfull;
		IABAndroidManager.transactionsRestoredEvent += RestoreFinishedEvent;
		IABAndroidManager.transactionRestoreFailedEvent += RestoreFailedEvent;
		IABAndroid.restoreTransactions();
		if (_waitDialog != null) {
			_waitDialog.Init(new Vector3(0, 3.0f, -2.0f), "Connecting. . .", string.Empty, true);
		} 
		_waitingForResponse = true;
		StartCoroutine(WaitForShopResponse());
	}

	private void RestoreFinishedEvent() {
		// Both restore handlers detach both events, so whichever fires first ends the restore.
		IABAndroidManager.transactionsRestoredEvent -= RestoreFinishedEvent;
		IABAndroidManager.transactionRestoreFailedEvent -= RestoreFailedEvent;
		if (_waitDialog != null) {
			_waitDialog.BeginAutoDestruct("Restore\ncomplete!", string.Empty, 3.0f);
		}
		
		_waitingForResponse = false;
		// Clearing _waitingForResponse is what ends the WaitForShopResponse loop.
		StopCoroutine("WaitForShopResponse");
	}

	private void RestoreFailedEvent(string message) {
		IABAndroidManager.transactionsRestoredEvent -= RestoreFinishedEvent;
		IABAndroidManager.transactionRestoreFailedEvent -= RestoreFailedEvent;
		if (_waitDialog != null) {
			_waitDialog.BeginAutoDestruct("The store is not\navailable right now.", string.Empty, 3.0f);
		}
		
		_waitingForResponse = false;
		StopCoroutine("WaitForShopResponse");
	}

	public void OnBuy(string item) {
		// Turns a dictionary key into a store id: "floor2" becomes "tumbler_floor2", or
		// "tumblerlite_floor2" in the lite build.
		item = GetStoreId(item);
		// Taps are ignored while a request is pending; the connecting dialog is then replaced by a
		// timed message if billing is unavailable.
		if (!_waitingForResponse) {
			if (_waitDialog != null) {
				_waitDialog.Init(new Vector3(0, 3.0f, -2.0f), "Connecting. . .", string.Empty, true);
			}

			if (!_canShop) {
				if (_waitDialog != null) {
					_waitDialog.BeginAutoDestruct("The store is not\navailable right now.", string.Empty, 3.0f);
				}
			} else {
				// these are bound multiple times, but it should just update once
				IABAndroidManager.purchaseCancelledEvent += purchaseCancelled;
				// Removing before adding keeps a single binding across repeated purchases.
				IABAndroidManager.purchaseFailedEvent -= purchaseFailed; // this should only bind once !
				IABAndroidManager.purchaseFailedEvent += purchaseFailed;
				IABAndroidManager.purchaseSucceededEvent -= purchaseSucessfull; // bind only once
				IABAndroidManager.purchaseSucceededEvent += purchaseSucessfull;
				IABAndroid.purchaseProduct(item);
				_waitingForResponse = true;
				StartCoroutine(WaitForShopResponse());
			}
		}
	}

	/// <summary>
	/// Same flow as OnBuy, but it buys the large coin product id.
	/// </summary>
	public void OnBuyCoinsBig() {
		if (!_waitingForResponse) {
			if (_waitDialog != null) {
				_waitDialog.Init(new Vector3(0, 3.0f, -2.0f), "Connecting. . .", string.Empty, true);
			}
			
			if (!_canShop) {
				if (_waitDialog != null) {
					_waitDialog.BeginAutoDestruct("The store is not\navailable right now.", string.Empty, 3.0f);
				}
			} else {
				IABAndroidManager.purchaseCancelledEvent += purchaseCancelled;
				IABAndroidManager.purchaseFailedEvent -= purchaseFailed; // this should only bind once !
				IABAndroidManager.purchaseFailedEvent += purchaseFailed;
				IABAndroidManager.purchaseSucceededEvent -= purchaseSucessfull; // bind only once
				IABAndroidManager.purchaseSucceededEvent += purchaseSucessfull;
				_waitingForResponse = true;
				StartCoroutine(WaitForShopResponse());
				IABAndroid.purchaseProduct(Store_ID_LargeCoin);
			}
		}
	}

	/// <summary>
	/// Same flow as OnBuyCoinsBig with the small coin product id.
	/// </summary>
	public void OnBuyCoinsSmall() {
		if (!_waitingForResponse) {
			if (_waitDialog != null) {
				_waitDialog.Init(new Vector3(0, 3.0f, -2.0f), "Connecting. . .", string.Empty, true);
			}
			
			if (!_canShop) {
				if (_waitDialog != null) {
					_waitDialog.BeginAutoDestruct("The store is not\navailable right now.", string.Empty, 3.0f);
				}
			}
			else
			{
				IABAndroidManager.purchaseCancelledEvent += purchaseCancelled;
				IABAndroidManager.purchaseFailedEvent -= purchaseFailed; // this should only bind once !
				IABAndroidManager.purchaseFailedEvent += purchaseFailed;
				IABAndroidManager.purchaseSucceededEvent -= purchaseSucessfull; // bind only once
				IABAndroidManager.purchaseSucceededEvent += purchaseSucessfull;
				_waitingForResponse = true;
				StartCoroutine(WaitForShopResponse());
				IABAndroid.purchaseProduct(Store_ID_SmallCoin);
			}
		}
	}

	private void ShowPopUpForLevel(ShopMenuItemMessage data) {
		// Reached by SendMessageUpwards from ShopMenuItem_Floor.Clicked; taps during a page slide
		// are dropped.
		if (isBetweenPages) {
			return;
		}

		ResetClickTimer();
		if (_popUp != null) {
			_popUp.Initialize(data);
			_popUp.Show();
		}
	}
	/// <summary>
	/// Same body as ShowPopUpForLevel under a different message name.
	/// </summary>
	private void ShowPopUpForTreasures (ShopMenuItemMessage data) {
		if (isBetweenPages) {
			return;
		}

		ResetClickTimer();
		if (_popUp != null) {
			_popUp.Initialize(data);
			_popUp.Show();
		}			
	}

	private void Bought (ShopMenuItem item) {
		// This is an exact type match, so only floor items are handled.
		if (item.GetType() == typeof(ShopMenuItem_Floor)) {
			FloorBought(item as ShopMenuItem_Floor);
		}
	}

	private void FloorBought (ShopMenuItem_Floor item) {
		// The collection is registered, saved and reloaded before the item's overlay is refreshed,
		// so IsAlreadyBought reads the new state.
		LevelCollectionManager.Instance.AddNonStandardCollection(item._xmlFileName);
		LevelCollectionManager.Instance.Save();
		LevelCollectionManager.Instance.ReloadCollections(true);

		if (_shopitemRefs.ContainsKey(item._xmlFileName)) {
			// Passing true re-sorts sprite drawing order once the overlay appears.
			_shopitemRefs[item._xmlFileName].UpdateGUI(true);
		} 

		SavePlayerPrefs();
	}

	/// <summary>
	/// Pops right one page
	/// </summary>
	private void OnRightClicked() {
		SlideToPage(1, true);
	}

	/// <summary>
	/// Pops left one page
	/// </summary>
	private void OnLeftClicked() {
		SlideToPage(-1, true);
	}
	
	/// <summary>
	/// Exits back to Main menu
	/// </summary>
	private void OnExit() {
		_canShop = false; // make sure profile clicks don't do anything while leaving this scene
		// Billing is stopped before the scene change starts.
		IABAndroid.stopBillingService();
        LevelCollectionMenu.SetArriveFromShop();
		System.Threading.Thread.Sleep(0); // give worker thread a chance to clean up
		Transition.fadeOutToLevel("menu", true);
	}
	#endregion

	#region Shop Callbacks
	/// <summary>
	/// Polls once per second and ends as soon as a store callback clears _waitingForResponse.
	/// </summary>
	System.Collections.IEnumerator WaitForShopResponse() {

		while (_waitingForResponse) {
			yield return new WaitForSeconds(1);
		}
	}
	
	/// <summary>
	/// Cancel and failure share the same cleanup but show different messages for different times: 1
	/// second for a cancel, 5 seconds for a failure.
	/// </summary>
	private void purchaseCancelled_Shared (string message) {
		// Nothing wrong, just nothing to buy
		if (_waitDialog != null) {
			_waitDialog.BeginAutoDestruct("Cancelled", string.Empty, 1.0f);
		}
		
		_waitingForResponse = false;
		StopCoroutine("WaitForShopResponse");
	}
	private void purchaseFailed_Shared (string message) {
		// Some err occured
		if (_waitDialog != null) {
			_waitDialog.BeginAutoDestruct("The store is not\navailable right now.", string.Empty, 5.0f);
		}
		
		_waitingForResponse = false;
		StopCoroutine("WaitForShopResponse");
	}

	private void BillingSupported(bool result) {
		// This answer decides whether every later purchase is allowed; the handler detaches so
		// only the first answer counts.
		_canShop = result;
		_waitingForResponse = false;
		StopCoroutine("WaitForShopResponse");

		IABAndroidManager.billingSupportedEvent -= BillingSupported;
	}

	private void purchaseCancelled (string message) {
		purchaseCancelled_Shared(message);

		// All three purchase handlers are detached so the next buy call binds them afresh.
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelled;
		IABAndroidManager.purchaseFailedEvent -= purchaseFailed;
		IABAndroidManager.purchaseSucceededEvent -= purchaseSucessfull;
	}
	
	private void purchaseFailed (string message) {
		purchaseFailed_Shared(message);
		
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelled;
		IABAndroidManager.purchaseFailedEvent -= purchaseFailed;
		IABAndroidManager.purchaseSucceededEvent -= purchaseSucessfull;
	}

	private void purchaseSucessfull (string message) {
		// Purchases reported under that fixed test id are replaced with testPurchaseProduct before
		// the lookup.
		if (string.Compare(message, "android.test.purchased") == 0) {
			// instruct app to use test item IAB identifier
			message = testPurchaseProduct;
		}
		// Maps the store id back to the key, "tumblerlite_floor2" to "floor2"; ids with no
		// matching item return before any state changes.
		string itemName = TrimStoreId(message);
		if (!_shopitemRefs.ContainsKey(itemName)) {
			return;
		}

		Bought(_shopitemRefs[itemName]);

		if (_waitDialog != null) {
			_waitDialog.BeginAutoDestruct("Thank you!", string.Empty, 2.0f);
		}
		
		_waitingForResponse = false;
		StopCoroutine("WaitForShopResponse");

		// remove callbacks since we don't expect any more
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelled;
		IABAndroidManager.transactionsRestoredEvent -= RestoreFinishedEvent;
		IABAndroidManager.transactionRestoreFailedEvent -= RestoreFailedEvent;
	}
	
	private void purchaseSignatureVerified (string signedData, string signature) {
		_waitingForResponse = false;
		StopCoroutine("WaitForShopResponse");

		// remove callbacks since we don't expect any more
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelled;
		IABAndroidManager.purchaseFailedEvent -= purchaseFailed;
		IABAndroidManager.purchaseSucceededEvent -= purchaseSucessfull;
		IABAndroidManager.purchaseSignatureVerifiedEvent -= purchaseSignatureVerified;
	}

	#endregion

	#region Internal logic
	/// <summary>
	/// Shows the ShopMenu
	/// </summary>
	public void Show() {

		//==============================
		//  Setup Sprites
		//==============================
		SetNonShopItems_ActiveRecursivly(true);
		//show shop items
		foreach (var curr in _shopitemRefs) {
			// Each item's Show also refreshes its bought overlay through UpdateGUI.
			curr.Value.Show();
		}
		_restorerItem.Show();

		// Drawing order is sorted once, after every sprite has been shown.
		SpriteLoader.sortDrawingOrder(false);
		if (_willFocusOnItemOnFirstShow) {
			// The request is used at most once; an unknown key just clears it.
			_willFocusOnItemOnFirstShow = false; // no matter what value the key might have

			if (!_shopitemRefs.ContainsKey(_focusOnItemOnFirstShow)) {
				_focusOnItemOnFirstShow = string.Empty;
				return;
			}
			ShopMenuItem target = _shopitemRefs[_focusOnItemOnFirstShow];

			// we don't want to fiddle with everything here, so for some awkward reason the sprite 
			// manager 'swap' in 'absolute()'(Sprite_Loader.cs:764) causes bad state when executed multiple 
			// times in one frame. We delay all showpopup related things by one frame to simply avoid
			// regressions of desired behaviour by breaking around legacy code. YMMV
			StartCoroutine_Auto(ShowPopupAfterOneFrame(target));
		}
	}

	public static void FocusOnFirstShow (string item) {
		// null or empty turns the request off; otherwise the next Show opens the popup of the item
		// with that dictionary key.
		_focusOnItemOnFirstShow = item;
		_willFocusOnItemOnFirstShow = !string.IsNullOrEmpty(_focusOnItemOnFirstShow);
	}

	private System.Collections.IEnumerator ShowPopupAfterOneFrame(ShopMenuItem target) {
		// Waits to the end of the frame, then simulates a tap, so a floor item sends
		// ShowPopUpForLevel itself.
		yield return new WaitForEndOfFrame();
		target.Clicked();
	}
	
	/// <summary>
	/// Hides the ShopMenu
	/// </summary>
	public void Hide() {
		// The reverse of Show: other children are deactivated and every item hides its icon and
		// overlay.
		SetNonShopItems_ActiveRecursivly(false);
		//hide shop items
		foreach (var curr in _shopitemRefs) {
			curr.Value.Hide();
		}
		_restorerItem.Hide();
	}

	/// <summary>
	/// Only direct children without a ShopMenuItem component are switched, such as arrows and
	/// labels; items are toggled through their own Show and Hide.
	/// </summary>
	private void SetNonShopItems_ActiveRecursivly(bool active) {
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			if (child == null){
				continue;
			}
			GameObject childObject = child.gameObject;
			if (childObject == null) 
				continue;
			if (childObject.GetComponent<ShopMenuItem>()==null) {
				childObject.SetActiveRecursively(active);
			}
		}
	}

	private static void SavePlayerPrefs()
	{
		// Writes pending PreviewLabs PlayerPrefs values to storage after a floor purchase.
		PreviewLabs.PlayerPrefs.Flush();
	}

	protected string GetStoreId(string uniqueName) {
		// TrimStoreId reverses this by cutting through the first underscore, which is always the
		// one added here.
		string id = "tumbler";
		if (Version.lite) {
			id += "lite";
		}
		id += "_" + uniqueName;
		return id;
	}

	private string TrimStoreId(string storeId) {
		// "tumbler_floor2" has its underscore at index 7, so Remove(0, 8) leaves "floor2"; an id
		// without an underscore yields "INVALID".
		int index = storeId.IndexOf('_');
		if (index == -1) {
			return "INVALID";
		}
		return storeId.Remove(0, index+1);
	}
	#endregion

	#region AD Hoc Testing
	/// <summary>
	/// Calls to LOG are removed at compile time unless SHOPMENU_DEBUG is defined.
	/// </summary>
	[System.Diagnostics.Conditional("SHOPMENU_DEBUG")]
	private static void LOG(string msg) {
		Debug.Log("ShopMenu => " + msg);
	}
	#endregion
}
