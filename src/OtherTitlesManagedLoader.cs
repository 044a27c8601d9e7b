/*
 * Starts the other-titles menu's background preparation at startup. When the menu reports success,
 * it slides one object from a hidden offset into a spot aligned with the left or right edge of the
 * screen. Start works out both positions from the main camera's visible width, parks the object at
 * the hidden one and hooks WhenDone to the menu's completion callback. WhenDone sets the flag that
 * Update polls to run a timed lerp, and Update switches the component off when the slide ends.
 */
using UnityEngine;

public class OtherTitlesManagedLoader : MonoBehaviour 
{
	public GameObject _objToShowWhenLoaded = null;
	public float _objHorizAlign_Offset;
	public bool _objHorizAlign_IsLeftEdge;
	public Vector3 _objHiddenPosOffset;
	public OtherTitlesMenu _otherTitlesMenu;
	public float _animateSecs;
	public GameObject _spotLightIcon;
	
	private Vector3 _objShownHorizAlignedPos;
	private Vector3 _objHiddenPos;
	private bool _okToAnimate = false;
	private float _animateTimer = 0.0f;
		
	private void Start() 
	{
		if(_objToShowWhenLoaded == null)
		{
			Debug.LogError("OtherTitlesManagedLoader - Property _objToShowWhenLoaded is null !");
			return;
		}
		if(_otherTitlesMenu == null)
		{
			Debug.LogError("OtherTitlesManagedLoader - Property _otherTitlesMenu is null !");
			return;
		}
		
		// Animation inits: -
		_okToAnimate = false;
		_animateTimer = 0.0f;
		
		// Calculate the horizontal positions for the object. (obs MainCamera must be located as center of gameplay !)-
		float dir = 1.0f;	// 1.0 --> right alignment, -1.0 --> left alignment.-
		if(_objHorizAlign_IsLeftEdge) dir = -1.0f;
		
		// The two edges are found in world units from screen pixel 0 and Screen.width. Half their
		// distance from the camera's x gives the edge, for example camera x 0 with edges -8 and 8
		// gives x 8 (right) or -8 (left), and then _objHorizAlign_Offset is added in either
		// direction.
		float cameraLeftEdgeX = Camera.main.ScreenToWorldPoint(new Vector3( 0, 0, 0 )).x;
		float cameraRightEdgeX = Camera.main.ScreenToWorldPoint(new Vector3( Screen.width, 0, 0 )).x;
		float screensHorizSize = cameraRightEdgeX - cameraLeftEdgeX;
		
		_objShownHorizAlignedPos = _objToShowWhenLoaded.transform.position;
		_objShownHorizAlignedPos.x = Camera.main.transform.position.x + screensHorizSize * 0.5f * dir + _objHorizAlign_Offset;
		
		// The hidden position is the shown one plus _objHiddenPosOffset, so the slide in Update
		// always covers exactly minus that offset.
		_objHiddenPos = _objShownHorizAlignedPos + _objHiddenPosOffset;
		
		_objToShowWhenLoaded.transform.position = _objHiddenPos;
		
		// Start loading menu
		_otherTitlesMenu.enabled = true;
		// WhenDone is reached only through this callback, and it removes itself on its first call.
		_otherTitlesMenu._backgroundLoadingDone += this.WhenDone;
        StartCoroutine(_otherTitlesMenu.PrepareInBackground());
	}
	
	private void Update() 
	{
		if(_okToAnimate)
		{
			_animateTimer += Time.smoothDeltaTime;
			// t runs from 0 to 1 and is clamped. For example, with _animateSecs 0.5, t is 0.5
			// after about 0.25 seconds, so the object is halfway from hidden to shown.
			float t = _animateTimer / _animateSecs;
			t = Mathf.Clamp01(t);
			
			_objToShowWhenLoaded.transform.position = Vector3.Lerp(_objHiddenPos, _objShownHorizAlignedPos, t);
			
			if(t >= 1.0f)
			{
				_okToAnimate = false;
				// Turning the component off stops Update, so the finished slide is not recomputed
				// every frame.
				this.enabled = false;
			}
		}
	}
	
	private void WhenDone(bool error)
	{
		_otherTitlesMenu._backgroundLoadingDone -= this.WhenDone;
		
		if (error)
		{
			// On error _okToAnimate stays false, so the object stays at its hidden position.
			Debug.LogWarning("OtherTitlesManagedLoader received WhenDone-delegate with an error!");
		}
		else
		{			
			// Start animating the showing of the title toggler !
			_okToAnimate = true;

			// Set the hat texture on the spotlight-object-
			if(_spotLightIcon != null)
			{
				Texture2D spotlightIconTexture = _otherTitlesMenu.GetSpotlightIconTexture();			
				// The texture goes onto the shared material, so any other renderer using that
				// material changes as well. A null texture is assigned too, before the icon object
				// is turned off.
				_spotLightIcon.renderer.sharedMaterials[0].SetTexture("_MainTex", spotlightIconTexture);				
				if(spotlightIconTexture == null)
				{
					_spotLightIcon.gameObject.SetActiveRecursively(false);					
				}
			}
		}
	}
}
