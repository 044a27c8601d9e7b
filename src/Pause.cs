using UnityEngine;
using System.Collections.Generic;

public class Pause : MonoBehaviour
{
	public Vector3 _defaultPosition;
	
	static bool _isPaused;
	static float _lastTimeScale = 1f;
	
	public static bool _isPausable = false;
	
	public GameObject _pauseDialog;
	public GameObject _pauseButton;
	

    #region singleton
    private static Pause _instance = null;
    #endregion
	private static List<EasySprite> _hiddenSprites = null;
	
	

    public void OnApplicationPause(bool p)
    {
        if (p)
        {
            pause();
        }
    }

    public static void pause()
	{
		if(!_isPaused && _isPausable)
		{
			_isPaused = true;
			
			_lastTimeScale = Time.timeScale;
			Time.timeScale = 0f;
			
			//prepare to hide score popups
			_hiddenSprites = new List<EasySprite>() ;
			Score[] spriteObjects = FindObjectsOfType(typeof(Score)) as Score[];
			if (spriteObjects != null && spriteObjects.Length > 0)
			{
				for (int i = 0; i < spriteObjects.Length; i++)
				{
					EasySprite sprite = spriteObjects[i].gameObject.GetComponent<EasySprite>();
					if (sprite != null)
					{
						_hiddenSprites.Add(sprite);
						if (!sprite.IsHidden())
						{
							sprite.setShowing(false);
						}
					}	
				}
			}
			
			//turn on dialog
			_instance._pauseDialog.active = true;
			_instance._pauseButton.active = false;
			CameraShake.TryPauseShake();
		}
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
	
	
	public static void unpause()
	{
		if(_isPaused)
		{
			_isPaused = false;
			
			Time.timeScale = _lastTimeScale;
			
			//turn off dialog
            //  check for instance null because for some reason the dialog manager was being
            //  destroyed twice but I dont know where else it gets destroyed.
			if (_instance != null)
			{
				_instance._pauseDialog.active = false;
				_instance._pauseButton.active = true;
				
				//show sprites that we hid
				if (_hiddenSprites != null && _hiddenSprites.Count > 0)
				{
					for (int i = 0; i < _hiddenSprites.Count; i++)
					{
						if (_hiddenSprites[i] != null)
						{
							_hiddenSprites[i].setShowing(true);
						}
					}	
				}
				_hiddenSprites.Clear();
			}
			
            CameraShake.TryResumePausedShake();
		}
        Screen.sleepTimeout = GravityTumbler.IsUsingTilt ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
	}
	
	
	public void Awake()
	{
		_pauseDialog.transform.localPosition = _defaultPosition;
		_instance = this;
	}
	
	
	public void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			BackPressed();
		}
	}
	
	
	void BackPressed()
	{
		if (isPaused)
		{
			return;
		}
		pause();
	}
	
	/// <summary>
    /// Gets or sets a value indicating whether this <see cref="Pause"/> is pausable.
    /// </summary>
    /// <value>
    /// <c>true</c> if pausable; otherwise, <c>false</c>.
    /// </value>
    public static bool isPausable
    {
        get { return _isPausable; }
        set
        {
            _isPausable = value;
    	    if (_instance != null)
            {
        	    if (_isPausable)
        	    {
        		    _instance._pauseButton.active = true;
        	    }
                else
                {
                    _instance._pauseButton.active = false;
                }
            }
        }
    }

	public static bool isPaused
	{
		get { return _isPaused; }
	}
    /// <summary>
    /// Gets the game object which is the actual object related to the pause button
     /// </summary>
    /// <returns>Game object</returns>
	public static GameObject getGameObject()
	{
		return _instance._pauseButton;
	}
	
	public static void SetButtonEnabled(bool enable)
	{
		getGameObject().SetActiveRecursively(enable);
	}
}
