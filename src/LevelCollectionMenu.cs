/*
 * Scrollable menu for a building of level-collection floors with a shop floor on top. Start builds
 * one floor per loaded collection, decides which story floors are unlocked, and then uses static
 * fields that outlive the scene to return to the floor or shop the player came back from.
 * Selecting a floor locks scrolling and zooms the orthographic camera in over several LateUpdates
 * before it opens the LevelSelectMenu. floorExit zooms back out and unlocks the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LevelCollectionMenu : PageSliderMenu
{
	private const int FLOOR_COMPLETION_PERCENTAGE_REQUIRED = 70;
	private const string SHOP_FLOOR_NAME = "SHOP";
	
	public GameObject _menuItems;
	
	// THIS OBJECT will be moved
	// we leave the rest in place because the cameRa zoom would not work on the whole menu 
	public Transform _building;
	public Transform _shopFloor;
	
	/// <summary>
	/// These statics keep the chosen level, the floor file name and the flags across scene loads,
	/// so Start can return to the same floor.
	/// </summary>
	public static int _selectedLevel = -1;
	private static string _selectedFloorName = string.Empty;
	
	public float _buildingZoom = 5;
	public float _floorZoom = 3;
	public float _zoomSpeed = 7;
	
	public LevelSelectMenu _levelSelectMenu;
	
	public GameObject _floorPrefab;
	
	public GameObject _upButton;
	public GameObject _downButton;
	
	public TextMesh _scoreCounter;
	
	public Transform _scoreBackground;
	
	public float _glitterOffsetX;
	
	private bool _zoomToFloor		=	false;
	private bool _zoomFromFloor		=	false;
	private LevelCollectionFloor _selectedFloor;
	
	private static float			_selectedFloorY;
	
	private int _totalScore;
	
	/// <summary>
	/// When set, the next showFloorAndPage moves to the remembered floor without opening it and
	/// then clears the flag.
	/// </summary>
	public static bool _dontOpenFloor = false;
	
	private static List<LevelCollection> _loadedCollections;
		
	public MenuBackgroundBuilder _bgBuilder;
	public CachedParticleEmitter _glitterEmitter;
	
	public PlaysSoundsAdvanced _soundPlayer;
	
	public override void Start ()
	{
		base.Start();
		
		ButtonClicker.ignore = false;
		
		_loadedCollections = LevelCollectionManager.Instance.GetLoadedFloors();
		
		// TITLE TIME!
		Time.timeScale = 1.0f;
		
		setupCollectionBuilding();
		
		_bgBuilder.build(pageCount, _pageSize);
		
		if(!string.IsNullOrEmpty(_selectedFloorName))
		{
			showFloorAndPage();
		}
		
		StartCoroutine( PlaySound() );
	}
	
	public override void Awake()
	{
		_pageSize = 8.2f;
		base.Awake();
	}
	
	private IEnumerator PlaySound()
	{
		yield return new WaitForSeconds(0.2f);
		_soundPlayer.Play();
	}
	
	public void shopSelected(GameObject caller)
	{
		// By operator precedence this reads as (!_isLocked && _forcedScroll) || _isBetweenPages.
		// Clicks are ignored during a forced scroll of an unlocked menu or while the between-pages
		// flag is set.
		if(!_isLocked && _forcedScroll || _isBetweenPages)
		{
			return;	
		}
		
		_canDrag = false;
		_zoomToFloor = false;
		_selectedFloor = null;
		
		_isLocked = true;
		_menuItems.SetActiveRecursively(false);
		SlideToPageNearPosition(caller.transform.position.y);
		
		LevelCollectionShop shop = caller.GetComponent<LevelCollectionShop>();
		
		if(shop!=null)
		{
			shop.Selected();
		}

		ResetClickTimer();

		System.Threading.Thread.Sleep(0);
		Transition.fadeOutToLevel("shop", true);
	}
	
	public void floorSelected(LevelCollectionFloor floor)
	{
		if(!_isLocked && _forcedScroll || _isBetweenPages)
		{
			return;	
		}
		
		// Only one floor can be selected at a time; later clicks are ignored until the zoom-out
		// clears _selectedFloor.
		if(_selectedFloor != null)
		{
			return;	
		}
		
		_selectedFloor = floor;
		_selectedFloorName = floor.collection.fileName;
		_selectedFloor.showStats(false);
	
		_canDrag = false;
		
		_zoomToFloor = true;
		
		ResetClickTimer();
		
		_menuItems.SetActiveRecursively(false);
	
		_isLocked = true;
		_currentAutoScrollSpeed = 0;
		
		// Scrolls to the chosen floor; updateFloorZoom then runs the zoom while _zoomToFloor is
		// set.
		pagesPosition = -floor.transform.localPosition.y;
	}
	
	public void floorExit()
	{
		_levelSelectMenu.setShowing(false);
		_selectedFloorName = string.Empty;
		
		_zoomFromFloor = true;
	}
	
	public override void LateUpdate()
	{
		if(Input.GetKeyDown(KeyCode.UpArrow))
		{
			SlideToPage(-1, true);
		}
		else if(Input.GetKeyDown(KeyCode.DownArrow))
		{
			SlideToPage(1, true);
		}
		
		// Cleared before the base update, so it stays true only from an OnBetweenPages call until
		// the next LateUpdate.
		_isBetweenPages = false;
		
		base.LateUpdate();
		
		_bgBuilder.updatePosition(_pages.position);
		
		updateFloorZoom();
		
		if(_canDrag)
		{
			// The buttons change only while dragging is allowed: the first page shows just the up
			// button, the last page just the down button, and a single page shows neither.
			if(pageCount == 1)
			{
				_upButton.active = false;
				_downButton.active = false;
			}
			else if(currentPageIndex == 0)
			{
				_upButton.active = true;
				_downButton.active = false;
			}
			else if(currentPageIndex == pageCount - 1)
			{
				_downButton.active = true;
				_upButton.active = false;
			}
			else
			{
				_downButton.active = true;
				_upButton.active = true;
			}
		}
		
		if(_loadedCollections != null)
		{
		
			// Finds the floor in view from the scroll offset. With _pageSize 8.2 and a position of
			// -10, (10 - 2) / 8.2 floors to 0, plus 1 gives floor 1, clamped to the loaded range.
			int currentFloor = Mathf.Clamp(Mathf.FloorToInt((-_pages.position.y - 2.0f) / _pageSize) + 1, 0, _loadedCollections.Count - 1);
		
			_glitterEmitter.transform.localPosition = new Vector3(_glitterOffsetX, currentFloor * _pageSize - 2.56f, -5.0f);
			
			_glitterEmitter.enabled = _loadedCollections[currentFloor].getMedalCollectionPercentage() >= 100 && _selectedFloor == null;
		}
	}
	
	public void OnUpClicked()
	{
		if(!_forcedScroll)
		{
			ResetClickTimer();
			SlideToPage(1, true);
		}
	}
	
	public void OnDownClicked()
	{	
		if(!_forcedScroll)
		{
			ResetClickTimer();
			SlideToPage(-1, true);
		}
	}
	
	void showFloorAndPage()
	{		
		_selectedFloor = null;
		
		// Coming back from the shop puts the building at the top page and uses up the marker.
		if(_selectedFloorName == SHOP_FLOOR_NAME)
		{	
			// sync the page position
			Vector3 pos = _building.position;
			pos.y = -_topPagePosition;
			_building.position = pos;

			_selectedFloorName = string.Empty;
			
			return;
		}
		
		LevelCollectionFloor[] floors = FindObjectsOfType(typeof(LevelCollectionFloor)) as LevelCollectionFloor[];
		foreach(LevelCollectionFloor floor in floors)
		{
			if(floor.collection.fileName.Equals(_selectedFloorName))
			{
				_selectedFloor = floor;
				break;
			}
		}
		
		if(_selectedFloor!=null)
		{
			// sync the page position
			Vector3 pos = _selectedFloor.transform.position;
			pos.y *= -1;
			_building.position = pos;
			
			
			if(_dontOpenFloor)
			{
				_dontOpenFloor = false;
				
				_selectedFloor = null;
				
				_isLocked = false;
			}
			else
			{
				// Opens straight into the floor view: the camera jumps to the floor zoom without
				// animating, and the remembered level page and a full zoom adaptation are applied.
				_menuItems.SetActiveRecursively(false);
				
				Camera.main.orthographicSize = _floorZoom;
				
				_levelSelectMenu.open(_selectedFloor.collection);
				
				_canDrag = false;
				_selectedFloor.showStats(false);
				// show level screen on which we left
				_levelSelectMenu.showPageOfItem(_selectedLevel);
				
				_selectedFloor.updateZoomAdapt(1.0f);
				
				_isLocked = true;
			}
		}
	}
	
	public static void SetArriveFromShop()
	{
		_selectedFloorName = SHOP_FLOOR_NAME;
	}
	
	void setupCollectionBuilding()
	{
		// init the floor game objects
		// set its properties
		int floorCount = _loadedCollections.Count;
		// One page per floor, plus one for the shop floor above them.
		pageCount = floorCount + 1;
		
		float locationY = 0f;
		
		
		
		bool lowerFloorsUnlocked = true;
		int missingStars = -1;
		string missingStarsFloor = string.Empty;
		
		
		for (int i = 0; i < floorCount; ++i)
		{
			Vector3 position;
			position = new Vector3();
			position.y = _bottomPagePosition + _pageSize * i;

			GameObject floor = Instantiate(_floorPrefab, position, Quaternion.identity) as GameObject;
			LevelCollectionFloor collectionFloor = floor.GetComponent<LevelCollectionFloor>();
			
			collectionFloor.collection = _loadedCollections[i];
			floor.transform.parent = _building;
			
			// only level collections with this standard name are real story floors
			if(!Version.lite && collectionFloor.collection.isStandardFloor)
			{
				collectionFloor.isUnlocked = lowerFloorsUnlocked;
				
				if(!lowerFloorsUnlocked && missingStars != -1)
				{
					// The text names the latest lower standard floor that is below the threshold.
					collectionFloor.SetLockedText("Get " + missingStars + " more\nstars on " + missingStarsFloor);
				}
				
				int medalCollectionPercentage = collectionFloor.collection.getMedalCollectionPercentage();
				if(medalCollectionPercentage < FLOOR_COMPLETION_PERCENTAGE_REQUIRED)
				{
					lowerFloorsUnlocked = false;
					
					// Stars count as three per level: 10 levels at 50% give a max of 30, a target
					// of 21, and (int)(21 - 15) = 6 missing stars.
					float max = collectionFloor.collection.levelsCount * 3;
					float missing = max * ((float)FLOOR_COMPLETION_PERCENTAGE_REQUIRED)/100.0f;
					
					missingStars = (int)(missing - ((float)medalCollectionPercentage)/100.0f * max);
					missingStarsFloor = collectionFloor._floorCaption.text;
				}
			}
			else
			{
				collectionFloor.isUnlocked = true;
			}
			
			collectionFloor.Initialize(i);
			
			_totalScore += _loadedCollections[i].getTotalScore();
			locationY = position.y;

		}
		
		// spawn-platform
		locationY += _pageSize;
		Vector3 shopFloorPos = _shopFloor.position;
		shopFloorPos.y = locationY;
		
		_shopFloor.position = shopFloorPos;

	
		string score = _totalScore.ToString();
		_scoreCounter.text = score;
		
		// Widens the score plate by 0.13 for each digit beyond six, e.g. by 0.26 for an 8-digit
		// total.
		_scoreBackground.localScale += Vector3.right * Mathf.Max(score.Length - 6, 0) * 0.13f;
		
		Leaderboards.RegisterRecord(Leaderboards.LeaderboardsId.TotalScore, _totalScore);
	}
	
	void updateFloorZoom()
	{
		if(_zoomToFloor)
		{
			// The arrival check runs before the step, so the level menu opens on the frame after
			// the camera reaches the floor zoom.
			if(Camera.main.orthographicSize.Equals(_floorZoom))
			{
				_isLocked = true;
				_zoomToFloor = false;
				
				_levelSelectMenu.open(_selectedFloor.collection);
			}
			float size = Mathf.MoveTowards(Camera.main.orthographicSize, _floorZoom, Time.deltaTime * _zoomSpeed);
			Camera.main.orthographicSize = size;
			
			// With zooms of 5 and 3, a size of 4 gives (4 - 5) / (3 - 5) = 0.5.
			float alpha = (size - _buildingZoom) / (_floorZoom - _buildingZoom);
			_selectedFloor.updateZoomAdapt(alpha);
		}
		else if(_zoomFromFloor)
		{
			float size = Mathf.MoveTowards(Camera.main.orthographicSize, _buildingZoom, Time.deltaTime * _zoomSpeed);
			Camera.main.orthographicSize = size;
			_selectedFloor.updateZoomAdapt((size - _buildingZoom) / (_floorZoom - _buildingZoom));
			
			if(size.Equals(_buildingZoom))
			{		
				_isLocked = false;
				_zoomFromFloor = false;
				_canDrag = true;
				_menuItems.SetActiveRecursively(true);
				_selectedFloor.showStats(true);
				_selectedFloor = null;
			}
		}
	}
	
	bool _isBetweenPages = false;
	protected override void OnBetweenPages()
	{
		_isBetweenPages = true;
	}
}
