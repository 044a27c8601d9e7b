/*
 * Builds and runs a paged grid of level icons for one level collection. open creates one item per
 * level and lays it out across pages that are each one screen wide. It stores the items in a
 * static array and then calls setShowing(true), which applies saved progress and the unlock state.
 * Picking an item copies its index and file into static fields of other classes and fades to the
 * game scene. getNextLevel and numberOfLevelsInCurrentFloor read the static array after the menu
 * has been opened.
 */
using UnityEngine;

public class LevelSelectMenu : PageSliderMenu
{
    public Transform _itemPrefab;
    public Vector2 _firstItemPosition;
    public float _spacing;
    public int _itemsPerRow = 5;
    public int _itemsPerPage = 15;
    public GameObject _leftButton;
    public GameObject _rightButton;
    /// <summary>
    /// Static, so the static queries below can reach the items from the last open call without an
    /// instance; each call to open replaces the array.
    /// </summary>
    private static LevelSelectItem[] _levelSelectItems;
    public SortDrawingOrderAfterWait _sortDrawingOrderAfterWait;
    /// <summary>
    /// File name of the open collection; it is the key for every SaveSystem lookup and is handed to
    /// LevelUpdater when a level is picked.
    /// </summary>
    private string _currentLevelCollection;
    private Transform _selectedItemTransform;

    public void open(LevelCollection levelCollection)
    {
		// Puts the page strip back on its first page before the new items are placed relative to
		// it.
		_pages.localPosition = Vector3.zero;
        _currentLevelCollection = levelCollection.fileName;
        
        // Calc size of page.
        float leftPos = Camera.main.ScreenToWorldPoint(new Vector3(0,0,0)).x;
        float rightPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0,0)).x;
        // One page is the screen width in world units, so page p starts at p * _pageSize.
        _pageSize = rightPos-leftPos;
        
        int numLevels = levelCollection.levelsCount;
        _levelSelectItems = new LevelSelectItem[numLevels];
        
        for (int n = 0; n < numLevels; n++) {
            Transform item = Instantiate(_itemPrefab, Vector3.zero, Quaternion.identity) as Transform;
            item.parent = _pages;
            // With 15 per page and 5 per row, level 17 gives page 1, index 2 on the page, column 2
            // and row 0, so x = first.x + 2*spacing + pageSize and y = first.y.
            int itemPage = n / _itemsPerPage;
            
            int itemIndex = n%_itemsPerPage;
            // itemPosOnPage is index of item with the page its on. 0 = leftmost in row.
            int itemPosOnPage = itemIndex%_itemsPerRow;
            // item row .. is item on the first, second, third... row on the page.
            int itemRow = itemIndex / _itemsPerRow;
            Vector3 position = item.position;
            position.x = _firstItemPosition.x + _spacing * itemPosOnPage +  itemPage * _pageSize;
            position.y = _firstItemPosition.y - _spacing * itemRow;
            // Puts each icon slightly in front of the pages along z.
            position.z = _pages.position.z - 0.1f;
            item.position = position;
            LevelSelectItem levelSelectItem = item.gameObject.GetComponent(typeof(LevelSelectItem)) as LevelSelectItem;
            levelSelectItem.init(string.Format("{0}.xml", levelCollection.getLevelName(n)), n);
            
            // Add to static array for use by LevelSelectMenu.
            _levelSelectItems[n] = levelSelectItem;
        }
        // Rounds the page count up: 15 levels give 1 page and 16 give 2. With 0 levels, integer
        // division gives 0 + 1 = 1.
        pageCount = (numLevels - 1) / _itemsPerPage + 1;
        
        setShowing(true);
        // If a SortDrawingOrderAfterWait is assigned, sorting waits one tick on that component;
        // otherwise SpriteLoader sorts at once.
        if (_sortDrawingOrderAfterWait != null) {
            _sortDrawingOrderAfterWait._numberOfTicksToWait = 1;
            _sortDrawingOrderAfterWait.enabled = true;
        }
        else {
            SpriteLoader.sortDrawingOrder(false);
        }   
    }
	
    public void itemSelected(LevelSelectItem item)
    {
        LevelCollectionMenu._selectedLevel = item.index;
        LevelUpdater.currentLevel = item.index;
        LevelUpdater._currentLevelCollectionKey = _currentLevelCollection;
        LevelLoader._levelToLoad = item.levelFile;
        ButtonClicker.ignore = true;
        // Stored so LateUpdate spins this icon while the fade-out runs.
        _selectedItemTransform = item.transform;
        Transition.fadeOutToLevel("game", true);
    }
    
    public void setShowing(bool isShowing)
    {
        gameObject.SetActiveRecursively(isShowing);
        
        StopSwipeScrollAndClamp();
        
        if (isShowing) {
            updateLevelStatuses();
            _leftButton.active = false;
            _rightButton.active = false;
        } else {
            // Destroy levels.
            foreach (LevelSelectItem levelSelectItem in _levelSelectItems){
                if (levelSelectItem != null) {
                    Destroy(levelSelectItem.gameObject);
                }
            }
        }
    }
    
    public void showPageOfItem(int item)
    {
        // Item 20 with 15 per page is on page 1, so the strip moves to x = -_pageSize. This sets
        // world position, unlike the local reset in open.
        int page = item / _itemsPerPage;
        Vector3 pos = _pages.position;
        pos.x = page * -_pageSize;
        _pages.position = pos;
    }
    
    public override void Awake()
    {
        base.Awake();
    }
    
    private void updateLevelStatuses()
    {
        int numItems = _levelSelectItems.Length;
        
        // Items stay unlocked up to and including the first uncleared one. With 0 and 1 cleared
        // but 2 not, items 0–2 are unlocked, 2 pulses and every later item is locked.
        bool isUnlocked = true;
        for (int n = 0; n < numItems; n++) {
            LevelSelectItem item = _levelSelectItems[n];
            bool cleared = SaveSystem.getLevelIsCleared(_currentLevelCollection, item.index);
            item.setIsCleared(cleared);
            bool specialCondMet = SaveSystem.getSpecialCondMet(_currentLevelCollection, item.index);
            item.setGrade(SaveSystem.getGrade(_currentLevelCollection, item.index), specialCondMet );
            item.setIsUnlocked(isUnlocked);
            
            if (!cleared) {
                if (isUnlocked) {
                    // Set next level to pulsate
                    PulsatingScale pscale = item.gameObject.AddComponent<PulsatingScale>();
                    pscale._maxScalePercent = 1.1f;
                    pscale._minScalePercent = 1.0f;
                    pscale._moveWithScale = false;
                    pscale._useRandomSpeed = false;
                    pscale._secondsForFullCycle = 0.7f;
                    
                }
                isUnlocked = false;
            }
        }
    }
    
    private void clearLevelStatuses()
    {
        foreach (LevelSelectItem item in _levelSelectItems) {
            item.setIsCleared(false);
        }
    }
    
    public override void LateUpdate()
    {
        base.LateUpdate();
        
        if (_selectedItemTransform != null) {
            // Make lvl icon rotate
            _selectedItemTransform.Rotate(0,0,700 * RealTime.deltaTime);
        }
        
        // Arrows are only updated while dragging is allowed. The first page shows only the right
        // arrow, the last page only the left one, and a single page shows neither.
        if (_canDrag) {
            if (pageCount == 1) {
                _leftButton.active = false;
                _rightButton.active = false;
            }
            else if (currentPageIndex == 0) {
                _rightButton.active = true;
                _leftButton.active = false;
            } else if (currentPageIndex == pageCount-1) {
                _leftButton.active = true;
                _rightButton.active = false;
            } else {
                _leftButton.active = true;
                _rightButton.active = true;
            }
        }
        
    }
    
    protected override void OnBetweenPages()
    {
        ButtonClicker.ClearClickDown();
    }
    
    public static string getNextLevel(int currentLevel)
    {
        // Returns null before any open call and past the end: with 10 levels, level 9 gives null.
        if (_levelSelectItems == null) {
            return null;
        }
        int nextLevel = currentLevel + 1;
        if (nextLevel >= _levelSelectItems.Length) {
            return null;
        } else {
            return _levelSelectItems[nextLevel].levelFile;
        }
    }
    
    public static int numberOfLevelsInCurrentFloor()
    {
        // Gives 0 when no collection has been opened yet.
        if( _levelSelectItems != null ) 
        {
            return _levelSelectItems.Length;
        }
        return 0;
    }

    public void OnRightClicked()
    {
        SlideToPage(1);
    }
    
    public void OnLeftClicked()
    {
        SlideToPage(-1);
    }
}
