/*
 * Builds a grid of other-title entries from locally stored data. The data is refreshed from an XML
 * feed when it was last saved before today, has no spotlight data, has no titles, or lacks a title
 * texture. There are two entry paths. PrepareInBackground downloads with the menu hidden and
 * reports through _backgroundLoadingDone. Show, called from OnEnable or directly, fills the grid,
 * downloads if needed and slides the menu down from above. DownloadItems leads to SyncWithServer
 * and then ServerSyncingDone, which picks a spotlight title and stores the blueprints that
 * FillTheMenu lays out; filteredTitles keeps IDs out of both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenviDor.OtherTitles;
using System;

public class OtherTitlesMenu : MonoBehaviour
{	
	/// <summary>
	/// The feed read by SyncWithServer; it is expected to hold Spotlight and Item elements under a
	/// root Items element.
	/// </summary>
	private const string _xmlPath_server = "http://appdata.example/titles.xml";

	public Transform _dialog;						// Not in use, we are to slide in the entire menu...
	
	public GameObject[] _gameObjectsToDeActivateOnShow;
	private GameObject _contentAnchor;
	
	[SerializeField] 
	private string[] _filteredTitles;
	/// <summary>
	/// Virtual so that a subclass can swap in another list of excluded title IDs. The list is read
	/// both when choosing the spotlight and when filling the grid.
	/// </summary>
	public virtual string[] filteredTitles
	{
		get
		{                                         
			return _filteredTitles;
		}
	}
	
	private Vector3 _positionOnStart;
	private WWW _siteContent;
	/// <summary>
	/// Static, so every instance shares it; only DownloadItems writes it.
	/// </summary>
	private static DateTime localDataLastUpdated;
	private TextMesh _statusText;
	public bool _alwaysSyncWithServer = false;
	/// <summary>
	/// Invoked once per background preparation with true only when the download failed and the
	/// local data was unusable.
	/// </summary>
	public System.Action<bool> _backgroundLoadingDone = null;
	/// <summary>
	/// True while PrepareInBackground runs; OnEnable skips Show until _hasBackgroundLoaded is also
	/// set.
	/// </summary>
	private bool _backgroundLoading = false;
	private bool _hasBackgroundLoaded = false;
	private bool _someErrorWhileDownloading = false;
	private Vector3 _backgroundLoadingRememberPos;
	
	private bool _hasValidated = false;
	
	private Vector3 _outsidePosition;
	public float _scrollSeconds = 10.0f;
	public float _outsidePositionY = 15.0f;
	private float _scrollTimer = 0.0f;
	private bool _okToAnimate = false;
	
	private bool _hasFilledTheMenu = false;
	
	/// <summary>
	/// Cleared when spotlight data or a title texture is missing. It decides whether a failed sync
	/// still counts as success.
	/// </summary>
	private bool _isLocalDataUsable = false;
	
	private OtherTitlesTitle _spotlightTitle;

	public int _itemsPerRow = 5;
	public float _xSpacing = 2.3f;
	public float _ySpacing = 2.5f;
	private List<OtherTitleBlueprint> _loadedBlueprints;

	/// <summary>
	/// Stores the resting position, then moves the menu up by _outsidePositionY so that Show's
	/// slide starts from there.
	/// </summary>
	void Start()
	{
		Validate();
		
		_positionOnStart = this.gameObject.transform.position;
		_outsidePosition = _positionOnStart;
		_outsidePosition.y += _outsidePositionY;
		this.gameObject.transform.position = _outsidePosition;
		
		_statusText.text = string.Empty;
		
		// Keeps at least one item per row; with 0, the wrap check in FillTheMenu would put every
		// item on its own row.
		if(_itemsPerRow < 1)
			_itemsPerRow = 1;
	}
    
    private void Validate()
    {
        // Start, Show and PrepareInBackground all call this, so the child lookups run only once.
        // If a child is missing, reading .gameObject on the null result throws.
        if(_hasValidated) return;
        _contentAnchor= this.transform.Find("ContentAnchor").gameObject;
		_statusText = this.transform.Find("StatusText").gameObject.GetComponent<TextMesh>();
        
        _hasValidated = true;
    }

	public void Update()
	{
		if(_okToAnimate)
		{
			_scrollTimer += Time.deltaTime;
			// For example, with _scrollSeconds 10, val is 0.5 after 5 seconds, halfway from the
			// outside position to the resting one.
			float val = Mathf.Clamp01(_scrollTimer / _scrollSeconds);
		
			this.gameObject.transform.position = Vector3.Lerp(_outsidePosition, _positionOnStart, val);
		
			if(val >= 1)
			{
				// Snaps to the exact resting position and resets the timer for the next Show.
				this.gameObject.transform.position = _positionOnStart;
				_okToAnimate = false;
				_scrollTimer = 0;
			}
		}
	}

    public void OnEnable()
    {
        // This reduces to "not loading in the background, or background loading already finished".
        if(!_backgroundLoading || (_backgroundLoading && _hasBackgroundLoaded))
        {
            Show();
        }
    }

	public void Show()
    {
        Validate();
		// Activates every child, including the content anchor; the lines below then decide whether
		// the content stays visible.
		gameObject.SetActiveRecursively(true);             
		if(!_hasFilledTheMenu)
		{			
			// FillTheMenu returns early while _loadedBlueprints is null, and _hasFilledTheMenu
			// stays false, so the grid can be filled later.
			FillTheMenu();			
		}
        
        // Without finished background data, the content stays hidden until ServerSyncingDone shows
        // it. That method shows it only because _backgroundLoading is cleared here.
        if(!_hasBackgroundLoaded)
        {
            _contentAnchor.SetActiveRecursively(false);            
            _backgroundLoading = false;           
            StartCoroutine(DownloadItems());
        }
        else _contentAnchor.SetActiveRecursively(true);
        
		HideOtherObjects();        
		// Starts the slide handled in Update.
		_okToAnimate = true;
	}
    
    public IEnumerator PrepareInBackground()
    {
        // A second call ends here without invoking _backgroundLoadingDone.
        if(_hasBackgroundLoaded)
        {
            yield break;
        }
        
        Validate();
        
        // Start by hiding everything-
        _backgroundLoading = true;
        // The list includes this object's own transform, so the whole menu is deactivated.
        Transform[] objsInChilds = gameObject.GetComponentsInChildren<Transform>();
        foreach(Transform t in objsInChilds)
        {
            if(t.gameObject != null)
            {
                t.gameObject.SetActiveRecursively(false);
            }
        }
        
        // The menu's own object and component are switched back on because DownloadItems is
        // started on this component, which Unity allows only while its object is active.
        gameObject.active = true;
        enabled = true;

        _contentAnchor.SetActiveRecursively(true);
        _someErrorWhileDownloading = false;  
        yield return StartCoroutine(DownloadItems());				
        _hasBackgroundLoaded = true;
        
        if(_backgroundLoadingDone != null)
		{
			// For example, with no connection but complete local data, the callback gets false and
			// the loader still shows its object.
			bool loadingError = _someErrorWhileDownloading && !_isLocalDataUsable;             
			_backgroundLoadingDone(loadingError);
		}
        
        // The menu is hidden again; a later Show skips the download because _hasBackgroundLoaded
        // is set.
        gameObject.active = false;
        _contentAnchor.SetActiveRecursively(false);
    }

	public void Hide()
	{		
		_scrollTimer = 0;
		_okToAnimate = false;

		this.gameObject.transform.position = _outsidePosition;			
		gameObject.SetActiveRecursively(false);
		ShowOtherObjects();
	
	}

	private IEnumerator DownloadItems()
	{
        yield return new WaitForFixedUpdate();
        yield return StartCoroutine(OtherTitlesIO.Instance.LoadFromDisk());
        // Loads saved data from disk first, so the checks below judge what is already stored.
        localDataLastUpdated = OtherTitlesIO.localDataLastUpdated;

		bool shouldSyncWithServer = true;
		_isLocalDataUsable = true;
		
		// Only calendar dates are compared: data saved earlier today skips the sync, while data
		// saved yesterday triggers it.
		if(localDataLastUpdated.Date >= DateTime.Now.Date)
		{
			shouldSyncWithServer = false;
		}
        
        OtherTitles_Spotlight SLData = OtherTitlesIO.Instance.GetSpotlightData();
        // Without spotlight data, the local data is treated as unusable, so a failed sync is
        // reported as an error.
        if(SLData == null)
        {
			shouldSyncWithServer = true;
			_isLocalDataUsable = false;
        }
        
        List<OtherTitleBlueprint> loadedTitles = OtherTitlesIO.Instance.GetTitles();        
		// An empty title list forces a sync but leaves the local data marked usable.
		if(loadedTitles == null || loadedTitles.Count == 0)
		{            
			shouldSyncWithServer = true;
		}		
		else
		{					
			bool allExist = true;			
			// Stops at the first title whose texture file is missing; one missing texture makes
			// the whole local set unusable.
			foreach(OtherTitleBlueprint OTB in loadedTitles)
			{				
				bool exists = OTB.DoesTextureExist();				                
				allExist &= exists;				
				if(!allExist)
				{
					break;
				}
			}
			
			if(!allExist)
			{								
				shouldSyncWithServer = true;
				_isLocalDataUsable = false;
			}
		}
		
		if(shouldSyncWithServer || !_isLocalDataUsable)
		{
			yield return StartCoroutine(SyncWithServer());
		}
		else
		{
			ServerSyncingDone();
		}

        yield return new WaitForEndOfFrame();
    }
	
	private IEnumerator SyncWithServer()
	{
		// The request object is created before the reachability check, so _siteContent.error can
		// be read below in both branches.
		_siteContent = new WWW(_xmlPath_server);
		bool communicationError = false;
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			communicationError = true;
		}			
		else
		{
			// Waits frame by frame until the request is done or 30 seconds of summed frame time
			// have passed, at which point it counts as a communication error.
			float timeOut = 30.0f;
			float syncDuration = 0.0f;
			while((_siteContent == null || !_siteContent.isDone) && syncDuration < timeOut)
			{
				syncDuration += Time.deltaTime;
				yield return null;
			}
			
			if(syncDuration >= timeOut)
			{
				communicationError = true;
			}
		}
		
		if(!string.IsNullOrEmpty(_siteContent.error) || communicationError)
		{            
			// The request's own error text is preferred over the generic message, and either one
			// is shown in the status text.
			string possibleError = "Internet communication failed";
			if(!string.IsNullOrEmpty(_siteContent.error))
			{
				possibleError = _siteContent.error;
			}
			string error = string.Format("OtherTitlesMenu => There was an error communicating with the server, will try to use local data instead.\nMessage: {0}", possibleError);
			_statusText.text = error;
			_someErrorWhileDownloading = true;
		}
		else
		{                        
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// With no resolver, XmlDocument does not fetch external DTDs or entities named in the
			// feed.
			doc.XmlResolver = null;
			bool error = false;
			try
			{
				doc.LoadXml(_siteContent.text);
			}
			catch (Exception e)
			{
				error = true;
				_someErrorWhileDownloading = true;
			}
			
			if(!error)
			{
				// Get info on the to-spotlight pick-
				System.Xml.XmlNode spotlightNode = null;
				error = false;
				try
				{
					// SelectSingleNode returns null when the feed has no Spotlight element, and
					// that null is passed on as is.
					spotlightNode = doc.SelectSingleNode("Items/Spotlight");				
				}
				catch (Exception e)
				{
					error = true;
				}
				
				if(!error)
				{
					OtherTitlesIO.Instance.SetSpotlightData(spotlightNode);					
				}
				
				// Get data on the normal additional titles-		
				error = false;
				System.Xml.XmlNodeList itemNodes = null;
				try
				{
					itemNodes = doc.SelectNodes("Items/Item");
				}
				catch (Exception e)
				{
					error = true;
				}
				
				if(!error)
				{					
					OtherTitlesIO.Instance.SyncWithThese(itemNodes);					                   
				}
				
				_someErrorWhileDownloading = _someErrorWhileDownloading || error;
			}
		}
		
		// On success, missing icons are downloaded before finishing. On failure with usable local
		// data, the menu is finished from that data. Otherwise ServerSyncingDone is not called, so
		// the content stays hidden and _loadedBlueprints stays unset.
		if(!_someErrorWhileDownloading)
		{
			yield return StartCoroutine(OtherTitlesIO.Instance.DownloadMissingIcons()); 
			ServerSyncingDone();
		}
		else
		{
			if(_isLocalDataUsable)
			{
				ServerSyncingDone();
			}
			else
			{
				yield return null;
			}
		}
	}
	
	public Texture2D GetSpotlightIconTexture()
	{
		return _spotlightTitle == null ? null : _spotlightTitle.Texture;
	}
	
	/// <summary>
	/// Collects spotlight candidates in order: FirstOption first, then each non-empty alternative.
	/// It picks the first candidate not in filteredTitles. For example, if the first option is
	/// filtered and the alternatives are B and C, B is chosen. If the chosen ID has no matching
	/// blueprint, _spotlightTitle keeps its earlier value.
	/// </summary>
	private void ServerSyncingDone()
	{
		if(!_backgroundLoading)
		{
			_contentAnchor.SetActiveRecursively(true);
		}
		
		List<OtherTitleBlueprint> loadedBlueprints = OtherTitlesIO.Instance.GetTitles();             
		
		List<string> possibleSpotlightTitles = new List<string>();
		bool hasAnySpotlightTitles = false;
		OtherTitles_Spotlight spotlight = OtherTitlesIO.Instance.GetSpotlightData();
		if(spotlight != null && !spotlight.IsEmpty())
		{
			string title = spotlight.FirstOption;
			if(!string.IsNullOrEmpty(title))
			{
				possibleSpotlightTitles.Add(title);
			}
            
            string[] alternatives = spotlight.Alternatives;
            if(alternatives != null && alternatives.Length > 0)
            {
                for(int i = 0; i < alternatives.Length; i++)
                {
                    string Alt = alternatives[i];
				    if(!string.IsNullOrEmpty(Alt))
				    {
					    possibleSpotlightTitles.Add(Alt);
				    }
                }
            }
            
			hasAnySpotlightTitles = possibleSpotlightTitles.Count > 0;			
		}		
		
		string spotlightTitleID = string.Empty;
		if(hasAnySpotlightTitles)
		{
			for(int i = 0; i < possibleSpotlightTitles.Count; i++)
			{
				bool excluded = false;
				foreach(string filteredTitle in filteredTitles)
				{
					if(filteredTitle == possibleSpotlightTitles[i])
					{
						excluded = true;
						break;
					}
				}
				
				if(!excluded)
				{
					spotlightTitleID = possibleSpotlightTitles[i];
					foreach(OtherTitleBlueprint otb in loadedBlueprints)
					{
						if(otb.ID == spotlightTitleID)
						{
							// Created inactive, so it stays hidden until FillTheMenu places it in
							// the grid.
							_spotlightTitle = new OtherTitlesTitle(otb, true);
							break;
						}
					}
                    
					// The search ends at the first unfiltered candidate, even when no blueprint
					// matched it.
					break;
				}
			}
		}
        
        _loadedBlueprints = loadedBlueprints;
        // During background loading, the grid is filled later by Show instead.
        if(!_backgroundLoading && !_hasFilledTheMenu)
        {
            FillTheMenu();
        }
        
		// Unsubscribe for updates-		
		OtherTitlesIO.CompletedDownloadingMissingIcons -= this.ServerSyncingDone;
	}

	public void FillTheMenu()
	{
        // Returns while no sync has finished; Show retries because _hasFilledTheMenu is still
        // false.
        if(_loadedBlueprints == null)
        {
            return;            
        }
        
		if(_loadedBlueprints.Count > 0)
		{
			bool spotlightUnused = true;
			List<OtherTitlesTitle> titlesToLoadUp = new List<OtherTitlesTitle>();
			foreach(OtherTitleBlueprint OTB in _loadedBlueprints)
			{
                // Titles with no shop link for the current platform are skipped, as are IDs listed
                // in filteredTitles.
                if(!OTB.HasShopUrl_CurrentPlattform())
                {
                    continue;
                }                
                                
				if(filteredTitles != null && filteredTitles.Length > 0)
				{
					bool exclude = false;
					for(int i = 0; i < filteredTitles.Length; i++)
					{
						if(string.Compare(OTB.ID, filteredTitles[i]) == 0)
						{
							exclude = true;
							break;
						}
					}
					
					if(exclude)
					{
						continue;
					}
				}
				
				OtherTitlesTitle OTT = null;
				// The spotlight entry is reused only once, and only if its texture loaded.
				// Otherwise the title gets an ordinary new entry.
				if(spotlightUnused && _spotlightTitle != null && (_spotlightTitle.ID == OTB.ID)
                    && _spotlightTitle.Texture != null)
				{
					OTT = _spotlightTitle;
					spotlightUnused = false;
					// Inserting at index 0 puts the spotlight in the first grid cell, at the
					// anchor's origin.
					titlesToLoadUp.Insert(0, OTT);
				}
				else
				{
					OTT = new OtherTitlesTitle(OTB);                    
					titlesToLoadUp.Add(OTT);
				}
							
			}
			
			
			
			// Cells fill left to right and then move up a row. For example, with 5 per row and
			// spacing 2.3 by 2.5, the sixth entry goes to local (0, 2.5, -1) and the seventh to
			// (2.3, 2.5, -1).
			float createXPos = 0;
			float createYPos = 0;
			foreach(OtherTitlesTitle OTT in titlesToLoadUp)
			{              
				OTT.SetParentAndPosition(_contentAnchor.transform, new Vector3(createXPos * _xSpacing, createYPos * _ySpacing, -1));
				createXPos++;
				if((int)createXPos >= _itemsPerRow)
				{
					createXPos = 0;
					createYPos++;
				}
			}
            // Set only when at least one blueprint was loaded, so an empty list lets a later call
            // try again.
            _hasFilledTheMenu = true;
		} 
	}
	
	public void ClickedBack()
	{
		Hide();
	}
	
	private void HideOtherObjects()
	{
		// Called from Show; ShowOtherObjects undoes it from Hide. Null entries are skipped.
		if(_gameObjectsToDeActivateOnShow != null && _gameObjectsToDeActivateOnShow.Length > 0)
		{
			foreach(GameObject go in _gameObjectsToDeActivateOnShow)
			{
				if(go != null)
				{
					go.SetActiveRecursively(false);
				}
			}
		}
	}
	
	private void ShowOtherObjects()
	{
		if(_gameObjectsToDeActivateOnShow != null && _gameObjectsToDeActivateOnShow.Length > 0)
		{
			foreach(GameObject go in _gameObjectsToDeActivateOnShow)
			{
				if(go != null)
				{
					go.SetActiveRecursively(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Calls to LOG are omitted unless the OTHER_TITLES_MENU_DEBUG symbol is defined where they are
	/// made.
	/// </summary>
	[System.Diagnostics.Conditional("OTHER_TITLES_MENU_DEBUG")]
	private static void LOG(string msg)
	{
		Debug.Log("OtherTitlesMenu => " + msg);
	}
}
