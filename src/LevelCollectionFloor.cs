/*
 * One floor of the level-collection building. The menu gives it a LevelCollection, which fills the
 * captions and medal counter, then sets its lock state, then calls Initialize once. Initialize
 * builds the themed background and picks wall and decoration sprites from a random sequence seeded
 * by the floor number, so a floor looks the same on every visit. During the camera zoom,
 * updateZoomAdapt moves the name tags and hides the bird tweets, and a click on an unlocked floor
 * asks the LevelCollectionMenu to select it.
 */
using UnityEngine;
using System.Collections.Generic;


public class LevelCollectionFloor : ClickableButton 
{
	/// <summary>
	/// Member names are also the child names under ExtraSprites. The first four are the outer left
	/// and right slots, the rest are inside slots, and count bounds the inside loop.
	/// </summary>
	public enum ExtraSpriteIndex
	{
		left_1,
		left_2,
		right_1,
		right_2,
		inside_1,
		inside_2,
		inside_7,
		
		count
	}
	
	public TextMesh _floorCaption;
	public TextMesh _floorName;
	public TextMesh _medalCounterText;
	public GameObject _stats;
	public GameObject _lockedIndicator;
	public GameObject _floorCaptionSign;
	public GameObject _statsBackground;
	public GameObject _tweet;
	
	private List<GameObject> _tweets = new List<GameObject>();
	
	
	public Vector2[] _outsideExtraSpritesOffsets;
	public int maxEnabledExtraSprites = 3;
	
	private Vector2 _insideExtraSpritesScale = Vector2.one;
	
	private LevelCollection _collection;
	
	private bool _isUnlocked;
	/// <summary>
	/// Write-only: an unlocked floor hides its lock indicator and shows captions, medal counter and
	/// stats, and a locked floor does the reverse.
	/// </summary>
	public bool isUnlocked
	{
		set
		{
			_isUnlocked = value;
			_lockedIndicator.renderer.enabled = !_isUnlocked;
			_floorCaption.renderer.enabled = _isUnlocked;
			_floorName.renderer.enabled = _isUnlocked;
			_medalCounterText.renderer.enabled = _isUnlocked;
			_stats.active = _isUnlocked;
			_floorCaptionSign.active = _isUnlocked;
		}
	}
	
	// Position of upper nametag
	private float	_statsBackgroundStartY;
	// Position of lower name tag
	private float	_captionStartY;
	
	private TextMesh	_lockedText;
	
	public LevelCollection collection
	{
		get
		{
			return _collection;
		}
		set
		{
			_collection = value;
			
			_floorCaption.text = "Floor " + _collection.floorAsString;
			_floorName.text    = _collection.name;
		
			// The collection's save file is loaded before its medal percentage is read for the
			// counter.
			SaveSystem.loadFromDisk(_collection.fileName);
			
			_medalCounterText.text = string.Format("{0}%", _collection.getMedalCollectionPercentage());
		}
	}
	
	private bool _hasInitialized = false;
	
	private Transform _extraSpritesAnchor;

	void Awake()
	{
		// Starting heights are the baselines for updateZoomAdapt, so repeated calls place the tags
		// at absolute heights and do not add up.
		_statsBackgroundStartY	= _statsBackground.transform.localPosition.y;
		_captionStartY			= _floorCaptionSign.transform.localPosition.y;
		_lockedText = _lockedIndicator.GetComponent<TextMesh>();
	}
	
	public void SetLockedText(string val)
	{
		_lockedText.text = val.Trim();	
	}
	
	
	private EasySprite _wallLeft;
	private EasySprite _wallRight;
	
	private EasySprite _background;
	
	public static List<string> WallSpriteNames = new List<string> { "wallSide1", "wallSide2" };
	
	public static List<string> LeftRightSpriteNames = new List<string> { "balcony", "windowSill", "sittingBird", "flower"};
	
	public static List<string> InsideSpriteNames = new List<string> { "bricks1" };
	
	/// <summary>
	/// Reads _isUnlocked and _collection to pick the theme, so both must be set first; once
	/// _hasInitialized is set, later calls do nothing.
	/// </summary>
	public void Initialize(int floor)
	{
		if(!_hasInitialized)
		{
			string spriteName = string.Empty;
			
			// generate extra sprites
			maxEnabledExtraSprites = Mathf.Clamp(maxEnabledExtraSprites, 0, 10);
			{
				int enabledSprites = 0;
				
				// The global random state is replaced by the seed floor + 33 and restored at the
				// end, e.g. floor 2 always uses seed 35 and gets the same sprites.
				int previousSeed = Random.seed;
				Random.seed = floor + 33;
				
				Transform wall;
				
				
				string floortheme = "Default";
				if(_isUnlocked)
				{
					floortheme = _collection.menuTheme;
				}
				
				GameObject backgroundFab = Resources.Load("CollectionFloors/"+floortheme) as GameObject;
				backgroundFab = Instantiate(backgroundFab) as GameObject;
				backgroundFab.transform.parent = transform;
				backgroundFab.transform.localPosition = Vector3.forward * 3.7f;
				
				// left wall
				{
					wall = gameObject.transform.Find("Wall_Left");
				
					
					_wallLeft = wall.gameObject.GetComponent<EasySprite>();
					
					spriteName = WallSpriteNames[Mathf.Min((int)(Random.Range(0.0f, 1.0f) * (WallSpriteNames.Count)), WallSpriteNames.Count - 1)];
					
					_wallLeft._spriteManagerLayer = SpriteLayer.MENU;
					_wallLeft.initSprite(spriteName);
					_wallLeft.enabled = true;
				}
				
				// right wall
				{
					wall = gameObject.transform.Find("Wall_Right");
					
					_wallRight = wall.gameObject.GetComponent<EasySprite>();
					
					spriteName = WallSpriteNames[Random.Range(0, WallSpriteNames.Count)];
					
					_wallRight._spriteManagerLayer = SpriteLayer.MENU;
					_wallRight.initSprite(spriteName);
					_wallRight.enabled = true;
					
					// The right wall reuses a wall sprite, turned half a turn around the up axis
					// so it faces the other way.
					_wallRight.transform.RotateAroundLocal(Vector3.up, Mathf.PI);
				}
				
				_extraSpritesAnchor = gameObject.transform.Find("ExtraSprites");
				
				for(int i = 0; i <= (int)ExtraSpriteIndex.right_2; ++i)
				{
					int  leftSpriteIndex = Random.Range(0, LeftRightSpriteNames.Count);
					spriteName = LeftRightSpriteNames[leftSpriteIndex];
					
					// Each outer slot has a 34% chance (0..33 out of 0..99), and at most
					// maxEnabledExtraSprites outer slots are enabled.
					bool enabled = enabledSprites < maxEnabledExtraSprites && (Random.Range(0, 100) <= 33);
					enabledSprites += enabled ? 1 : 0;
					
					Vector2 offset = Vector2.zero;
					// Offsets are looked up by sprite index; a sprite with no entry in
					// _outsideExtraSpritesOffsets gets a zero offset.
					if(leftSpriteIndex < _outsideExtraSpritesOffsets.Length)
					{
						offset = _outsideExtraSpritesOffsets[leftSpriteIndex];
					}
					Transform client = SetExtraSprite((ExtraSpriteIndex)i,
						                        spriteName,
						Vector3.one,
						enabled,
						offset );
					
						// Index 2 is sittingBird; when it is enabled it gets a tweet object
						// parented to the slot and turned to match the slot's rotation.
						if(enabled && leftSpriteIndex == 2)
					{
						GameObject tw = Instantiate(_tweet) as GameObject;
						_tweets.Add(tw);
						tw.transform.parent = client;
						tw.transform.localPosition = new Vector3(-1.5f, 1.6f, 0);
						tw.transform.localRotation = Quaternion.Euler (0, client.localRotation.eulerAngles.z + 180, 0);
					}
					// Sprites at list index 2 or higher then re-initialise the same slot with the
					// name two places earlier and that name's offset, without the right-side
					// rotation; e.g. flower (3) becomes windowSill (1).
					if(enabled && leftSpriteIndex >= 2)
					{
						const int bushIndex = 2;
						leftSpriteIndex -= bushIndex;
						offset = Vector2.zero;
						
						if(leftSpriteIndex < _outsideExtraSpritesOffsets.Length)
						{
							offset = _outsideExtraSpritesOffsets[leftSpriteIndex];
						}
						
						SetExtraSprite( client,
							           (ExtraSpriteIndex)i,
							            LeftRightSpriteNames[leftSpriteIndex],
							Vector3.one,
							           enabled,
							            offset,
						               false
						              );
					}
				}
				
				enabledSprites = 0;
				
				// Inside slots keep their own count, have a 51% chance and use the fixed inside
				// scale.
				for(int i = (int)ExtraSpriteIndex.inside_1; i < (int)ExtraSpriteIndex.count; ++i)
				{
					spriteName = InsideSpriteNames[Random.Range(0, InsideSpriteNames.Count - 1)];
					
					bool enabled = enabledSprites < maxEnabledExtraSprites && (Random.Range(0, 100) <= 50);
					enabledSprites += enabled ? 1 : 0;
					
					SetExtraSprite((ExtraSpriteIndex)i,
						                        spriteName,
						_insideExtraSpritesScale,
						enabled,
						Vector2.zero);
				}
				
				Random.seed = previousSeed;
			}
			
			_hasInitialized = true;
		}
	}
	
	public Transform SetExtraSprite(ExtraSpriteIndex index, string spriteName, Vector2 localScale, bool enabled, Vector2 offset)
	{
		string sIndex = index.ToString();
		string failMessage = string.Format("Error loading extra-sprite named {0}! ", sIndex);
		
		Transform client = _extraSpritesAnchor.Find(sIndex);
		
		SetExtraSprite(client, index, spriteName, localScale, enabled, offset);
		
		return client;
	}
	
	/// <summary>
	/// A null or empty sprite name, or one that initSprite throws on, leaves the sprite disabled,
	/// and a throw is logged as a warning.
	/// </summary>
	public void SetExtraSprite(Transform client, ExtraSpriteIndex index, string spriteName, Vector2 localScale, bool enabled, Vector2 offset, bool adaptDirection = true)
	{
		
		string failMessage = string.Format("Error loading extra-sprite named {0}! ", client.name);
		
		GameObject obj = client.gameObject;
		
		EasySprite easySprite = obj.GetComponent<EasySprite>();
		easySprite._spriteManagerLayer = SpriteLayer.MENU;
		easySprite._initialOffset = offset;
		
		if(string.IsNullOrEmpty(spriteName))
		{
			enabled = false;
		}
		else
		{
			try
			{
				easySprite.initSprite(spriteName);
			}
			catch
			{
				enabled = false;
				Debug.LogWarning(string.Format("{0}Failed to init spriteName \"{1}\".", failMessage, spriteName));
			}
		}
		
		// The given scale multiplies the existing local scale, so two calls on one slot compound
		// it; Vector3.one and the default inside scale leave it unchanged.
		Vector3 scale = obj.transform.localScale;
		scale.x *= localScale.x;
		scale.y *= localScale.y;
		obj.transform.localScale = scale;
		
		easySprite.enabled = enabled;
			
		// Inside slots are flipped at random around the up and right axes, drawing from the seeded
		// sequence. Right slots are turned 180 degrees unless adaptDirection is false.
		if(index > ExtraSpriteIndex.right_2)
		{
			client.RotateAround(Vector3.up, Random.Range(0, 2) * 180 * Mathf.Deg2Rad);
			client.RotateAround(Vector3.right, Random.Range(0, 2) * 180 * Mathf.Deg2Rad);
		}
		
		// only the right has to be adapted
		else if(adaptDirection)
		{
			if(index > ExtraSpriteIndex.left_2 && index <= ExtraSpriteIndex.right_2)
			{
				client.RotateAround(Vector3.up, Mathf.PI);
			}
		}
	}
	
	const float MAX_ZOOM_ALPHA_FOR_TWEETS_VISIBLE = 0.1f;
	
	/// <summary>
	/// alpha runs from 0 at the building zoom to 1 at the floor zoom. At 0.5 the stats background
	/// sits 0.375 below its start and the caption sign 0.1 above its start, and tweets show only
	/// while alpha is 0.1 or less.
	/// </summary>
	public void updateZoomAdapt(float alpha)
	{
		float step = -0.75f;
		
		// move background down
		Vector3 newPos	= _statsBackground.transform.localPosition;
		newPos.y		= _statsBackgroundStartY + step * alpha;
		_statsBackground.transform.localPosition	= newPos;
				
		step = 0.20f;
		// move sign up
		newPos	= _floorCaptionSign.transform.localPosition;
		newPos.y		= _captionStartY + step * alpha;
		_floorCaptionSign.transform.localPosition	= newPos;
		
		foreach(GameObject tw in _tweets)
		{
			tw.active = (alpha <= MAX_ZOOM_ALPHA_FOR_TWEETS_VISIBLE);
		}
	}
	
	public override void Clicked()
	{
		if(_isUnlocked)
		{
			LevelCollectionMenu menu = FindObjectOfType(typeof(LevelCollectionMenu)) as LevelCollectionMenu;
			menu.floorSelected(this);
		}
	}
		
	public void showStats(bool isShowing)
	{
		_stats.SetActiveRecursively(isShowing);
		_medalCounterText.gameObject.active = isShowing;
	}
}
