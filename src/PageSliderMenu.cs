using UnityEngine;

//This class provides functionality for a menu that can move
public class PageSliderMenu : MonoBehaviour
{
  public Transform _pages;
  public bool _horizontalSliding = false; // vertical is the default mode
  public bool _canDrag = true;
  public float _scrollDeadZoneSize = 0.33f; // The deadzone close to pages where no scrolling will occur; relative to page size
  public float _autoScrollMinSpeed = 2.5f; // When auto scroll speed is below this it is assumed that scroll is done and will snap to the nearest page

  public float _scrollEdgeBuffer = 1.5f; //how far off the edge the menu can go
  public float _snapSlideSpeed = 10f; //how quickly the pages slide to snap over

  protected const float _timeBetweenClicks = 0.5f; //how long the user must wait before clicking page again (to avoid accidental taps)
  public float _bottomPagePosition = 0f;

  int _targetPage = 0;
  protected bool _forcedScroll = false;
  protected bool _isLocked = false;
  protected bool _mouseHold = false;

  Vector2 _orientation = Vector2.zero;
  int _pageCount = 1;
  protected float _topPagePosition = 1f;
  protected float _clickTimer = 0f;
  protected bool _okToClick = true;
  protected bool _mouseClicked = true;
  protected float _pageSize;
  protected float _currentAutoScrollSpeed = 0f; //the speed at which the pages are scrolling
  public float SwipeScrollBrakePower = 8.887766f; //the speed at which the pages stop scrolling
  float _lastDrag = 0f; //distance the Pages moved this frame
  private const int _cacheDrags = 4; //the number of earlier drags cached, for edge swiping
  private int _currentDragCache = 0; //index of the most recently cached drag
  private float[] _lastDrags = new float[_cacheDrags]; //this is where the drags are cached
  private bool _lastDragIsNegative = false; //true if the last nonzero drag was negative
  private bool _dragIsStarted = false; //used to indicate that the player is dragging the Pages

  public int pageCount
  {
    get { return _pageCount; }
    set
    {
      _pageCount = value;
      _topPagePosition = (_pageCount - 1) * _pageSize;
    }
  }

  public int currentPageIndex
  {
    get {
      return (int)((Mathf.Abs(pagesPosition - _bottomPagePosition) + _pageSize * 0.5f) / _pageSize);
    }
  }

  protected float pagesPosition
  {
    get {
        return (_horizontalSliding ? _pages.position.x : _pages.position.y);
    }
    set {
      Vector3 pos = _pages.position;

      if (_horizontalSliding)
        pos.x = value;
      else
        pos.y = value;

      _pages.position = pos;
    }
  }

  protected bool isBetweenPages {get; private set;}

  public virtual void Start() {}
  //initilize component
  public virtual void Awake()
  {
    ResetClickTimer();
    StopSwipeScrollAndClamp();

    if(_horizontalSliding)
    {
      _bottomPagePosition = transform.position.x;
      _orientation = Vector2.right;
    }
    else
    {
      _bottomPagePosition = transform.position.y;
      _orientation = Vector2.up;
    }
  }

  public virtual void Update()
  {
    bool held = Input.GetMouseButton(0);
    bool clicked = Input.GetMouseButtonDown(0);

    if(!_okToClick) //freeze the page from scrolling
    {
      _clickTimer -= Time.deltaTime;
      if(_clickTimer < 0)
      {
        _clickTimer = 0;
        _okToClick = !held; //Only allow to click again if the player isn't holding at the screen
      }

      if(!held)
      {
        _mouseHold = false;
        return;
      }
    }

    if(_okToClick)
    {
      //Special case where the pages are animating, but _okToClick = true if the user finished swiping in the right direction
      if(DistanceToNearestPage() > 0.1f || _currentAutoScrollSpeed > 0.05f || _forcedScroll)
          _okToClick = false;

      else if(clicked)
      {
        if(_mouseClicked || _mouseHold)
        {
            _mouseHold = true;
            _mouseClicked = false;
        }
        else
            _mouseClicked = !_mouseHold;

        ResetClickTimer();
      }
      else if(held)
      {
          _mouseHold = true;
          _mouseClicked = false;

        ResetClickTimer();
      }
    }
  }

  //move the page to a certain index
  public void SlideToPage(int page, bool offsetted = false)
  {
    if(offsetted == true)
      page += _targetPage;

    page = Mathf.Clamp(page, 0, pageCount-1);

    _targetPage = page;
    _forcedScroll = true;
    ResetClickTimer();
  }

  public void SlideToPageNearPosition(float position)
  {
    int pageId = (int)((Mathf.Abs(position - pagesPosition) + _pageSize * 0.5f) / _pageSize);
    SlideToPage(pageId, false);
  }

  protected void ResetClickTimer()
  {
    _okToClick = false;
    _clickTimer = _timeBetweenClicks;
    ButtonClicker.ClearClickDown();
  }

  //Handle the scrolling
  public virtual void LateUpdate()
  {
      if (_isLocked)
          return;
    if(Input.GetMouseButtonUp(0) && !_isLocked)
    {

        float speed = _lastDrags[0];

        for (int i = 1; i < _cacheDrags; ++i)
        {
            if (!_lastDragIsNegative)
            {
                if (_lastDrags[i] > speed)
                    speed = _lastDrags[i];
            }
            else
            {
                if (_lastDrags[i] < speed)
                    speed = _lastDrags[i];
            }
        }

        StartAutoScrolling(speed);
    }
    else if(Input.GetMouseButton(0) && !_isLocked)
    {
      _forcedScroll = false;
      UpdateDragging(_lastDrag);
    }
    else
      UpdateAutoScrolling();

    if(ClampMenuPosition() == true)
    {
      _currentAutoScrollSpeed = 0f;
      _forcedScroll = false;
    }

    //Swiping code
    float dragDelta = 0f;

    if(_horizontalSliding)
      dragDelta = (TouchInput.dragDelta.x / (float)Screen.width) *_pageSize;
    else
      dragDelta = (TouchInput.dragDelta.y / (float)Screen.height) * 12f;

    _currentDragCache = (_currentDragCache + 1) % _cacheDrags;
    _lastDrags[_currentDragCache] = dragDelta;
    if (dragDelta > 0.0f)
    {
        _lastDragIsNegative = false;
    }
    else if (dragDelta < 0.0f)
    {
        _lastDragIsNegative = true;
    }

    //Save this to be used for drag scrolling too, if applicable
    _lastDrag = dragDelta;
  }

  protected void StopSwipeScrollAndClamp()
  {
    _forcedScroll = false;
    ClampMenuPosition();
  }

  void StartAutoScrolling(float dragSpeed) //swipe
  {
    float appliedSpeed = Mathf.Max(30f, 1f/Time.deltaTime);

    _currentAutoScrollSpeed = dragSpeed * appliedSpeed;


    UpdateAutoScrolling();
  }

  void UpdateAutoScrolling()
  {
    if(Mathf.Abs(_currentAutoScrollSpeed) < _autoScrollMinSpeed)//stop running
    {
		if(_forcedScroll == false)
			_targetPage = currentPageIndex;

      ScrollToTargetPage();
    }
    else if(_currentAutoScrollSpeed != 0)
    {
      float brakePower = Time.deltaTime * SwipeScrollBrakePower;    

      if(_currentAutoScrollSpeed < 0)        
        brakePower *= -1f;        
        
      float sign = Mathf.Sign(_currentAutoScrollSpeed);

      _currentAutoScrollSpeed -= brakePower; 

      //If the breaking power is too large
      if(sign != Mathf.Sign(_currentAutoScrollSpeed))
          _currentAutoScrollSpeed = 0f;

      Vector3 speed = _orientation * _currentAutoScrollSpeed * Time.smoothDeltaTime;
      _pages.Translate(speed);
    }
  }

  protected void UpdateDragging(float relDrag) //drag
  {
    if(_canDrag)
    {
      _pages.Translate(_orientation * relDrag);
      if(DistanceToNearestPage() > _scrollDeadZoneSize)
      {
        OnBetweenPages();
        isBetweenPages = true;

        if(_dragIsStarted == false)
        {
            DragStarted();
            _dragIsStarted = true;
        }
      }
      else
        {
            isBetweenPages = false;
            _dragIsStarted = false;
        }
    }

  }

  void ScrollToTargetPage()
  {
    
    
    float targetPositionAtAnyPage = _bottomPagePosition - _targetPage*_pageSize;
    float distanceToTarget =  targetPositionAtAnyPage - pagesPosition; 
    Vector3 scrollStep = distanceToTarget * (Time.smoothDeltaTime * _snapSlideSpeed) * _orientation;
    _pages.Translate(scrollStep);
  }

  //return true if clamping was necessary
  protected bool ClampMenuPosition()
  {
    if(pagesPosition < _bottomPagePosition - (_topPagePosition + _scrollEdgeBuffer))
      pagesPosition = _bottomPagePosition - (_topPagePosition + _scrollEdgeBuffer);
    else if(pagesPosition > _bottomPagePosition + _scrollEdgeBuffer)
      pagesPosition = _bottomPagePosition + _scrollEdgeBuffer;
    else
      return false;

    return true;
  }

  float DistanceToNearestPage()
    {
        float dist = Mathf.Abs((pagesPosition - _bottomPagePosition) % _pageSize);

        if(dist < 0)
            dist += _pageSize;

        if(dist >= _pageSize*0.51f)
            dist = _pageSize - dist;

        return dist;
    }

    //For overriding
    protected virtual void OnBetweenPages()
    {

    }

    protected virtual void DragStarted()
    {
        ButtonClicker.ClearClickDown();
    }
}
