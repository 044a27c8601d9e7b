/*
 * Runs the options dialog: control method, auto calibration, sound and music mute, and credits.
 * Every setting is read from and written to PreviewLabs.PlayerPrefs keys. Enabling the object
 * calls Show, which runs Start first if needed, moves the dialog to _outsidePosition and
 * deactivates the listed objects; Update then slides the dialog toward y 0. Credits mode replaces
 * the dialog until a click or the timer ends, then calls Show again. ClickedBack flushes the
 * prefs, reactivates the hidden objects and deactivates the whole menu.
 */
using UnityEngine;


public class OptionsMenu : MonoBehaviour {

    public Transform _dialog;
	public GameObject[] _gameObjectsToDeActivateOnShow;
    public float _scrollScale = 10.0f;
    public float _outsidePosition = 15.0f;
    public bool _isInGame;
	public CalibrateScreen _calibrateScreen;
    public GameObject _credits;    
    public float SecondsForCredits= 5f;
    public EasySprite _autoCalibrationCheckboxOn;
    public EasySprite _autoCalibrationCheckboxOff;

    public GameObject _backButton;
    public GameObject _creditsButton;
    public float _yOffsetOfButtonsInTitleScreen;
    public float _zOffsetOfObjectsInTitleScreen;
    public GameObject[] _objectsToZOffsetInTitleScreen;
    public EasySprite _sfxDisabler;
    public EasySprite _musicDisabler;
    
    private EasySprite _btnTilt;
    private EasySprite _btnDraw;
    private SendMessageButton _btnCalibrate;
    private TextMesh _btnCalibrateText;
    /// <summary>
    /// Static, so the checkbox textures are loaded once and shared by all instances.
    /// </summary>
    private static Texture2D _tex_checkBoxUnchecked = null;
    private static Texture2D _tex_checkBoxChecked;
    private Vector3 _positionOnStart;
    
    private bool isShowingCredits;
    private float creditsTimer;
    
    /// <summary>
    /// Guards Start, because Show can call it from OnEnable before Unity does. The title-screen
    /// offsets below are then applied only once.
    /// </summary>
    private bool started = false;

    public void Start () {
        if (started) {
            return;
        }

        // The position ClickedBack puts the dialog back to.
        _positionOnStart = _dialog.transform.position;

        // Load checkbox textures.
        if (_tex_checkBoxUnchecked == null) {
            _tex_checkBoxUnchecked = Resources.Load("GUI/Textures/CheckBox_UnChecked") as Texture2D;
        }
        if (_tex_checkBoxChecked == null) {
            _tex_checkBoxChecked = Resources.Load("GUI/Textures/CheckBox_Checked") as Texture2D;
        }  

        // Sprites that are not set to initialize at start are initialized here, so the setShowing
        // call after them works.
        if (!_sfxDisabler._initSpriteAtStart) {
            _sfxDisabler.initSprite(_sfxDisabler.getSpriteName());
        }
        _sfxDisabler.setShowing(false);
        
        if (!_musicDisabler._initSpriteAtStart) {
            _musicDisabler.initSprite(_musicDisabler.getSpriteName());
        }
        _musicDisabler.setShowing(false);

        isShowingCredits = false;
        creditsTimer = SecondsForCredits;
        _credits.SetActiveRecursively(false);
		
		_btnCalibrate = _dialog.transform.Find("Calibrate button").gameObject.GetComponent<SendMessageButton>();
		_btnCalibrateText = _btnCalibrate.transform.FindChild("calibrate text").GetComponent<TextMesh>();
		_btnCalibrate.gameObject.SetActiveRecursively(_calibrateScreen != null); // Only show if _calibrateScreen is not null.
		
		_btnTilt = _dialog.transform.Find("Tilt button").gameObject.GetComponent<EasySprite>();
        _btnDraw = _dialog.transform.Find("Draw button").gameObject.GetComponent<EasySprite>();
        UpdateTiltControlButtons();

		// Remove reporting service buttons .. we just use openfaint at all times.
		GameObject obj = null;
		Transform subObject = _dialog.transform.Find("Reporting GC");
		if (subObject != null) {
            obj = subObject.gameObject;
            if (obj != null) {
                // DestroyImmediate removes the object at once, so later lookups in this frame
                // don't find it.
                DestroyImmediate(obj);
            }
        }
        subObject = _dialog.transform.Find("Reporting OF");
        if (subObject != null) {
		    obj = subObject.gameObject;
		    if (obj != null) {
		    	DestroyImmediate( _dialog.transform.Find("Reporting OF").gameObject);
		    }
		}
		subObject = _dialog.transform.Find("Reporting text");
		if (subObject != null) {
            obj = subObject.gameObject;
            if (obj != null) {
                DestroyImmediate(_dialog.transform.Find("Reporting text").gameObject);
            }
        }
		PreviewLabs.PlayerPrefs.SetString("reportingService", "OpenFaint");
        started = true;
        
        if (Application.loadedLevelName == "titleScreen") {
            _backButton.transform.position += Vector3.up * _yOffsetOfButtonsInTitleScreen;
            _creditsButton.transform.position += Vector3.up * _yOffsetOfButtonsInTitleScreen;
            foreach(GameObject go in _objectsToZOffsetInTitleScreen) {
                go.transform.position += Vector3.forward * _zOffsetOfObjectsInTitleScreen;
            }
        }
    }
    
    public void Update() {
        // Escape acts as Back only while the credits are hidden.
        if (Input.GetKeyDown(KeyCode.Escape) && isShowingCredits == false) {
	        ClickedBack();
        } else  if (isShowingCredits) {
            // In game the timer counts down with RealTime.deltaTime; elsewhere it uses
            // Time.deltaTime.
            if (_isInGame) {
                creditsTimer -= RealTime.deltaTime;
            } else {
                creditsTimer -= Time.deltaTime;
            }
            if (Input.GetMouseButtonDown(0) || creditsTimer <= 0) {
                creditsTimer = 0;
                isShowingCredits = false;
                _credits.SetActiveRecursively(false);
                Show();
            }
            // Due to unset behaviour in unitys sprite anim on textmesh we clear anti-click management here.
		    ButtonClicker.ClearClickDown();
        } else {
            // Scroll towards inside position.
            Vector3 dialogPosition = _dialog.position;
            // Each frame covers the fraction deltaTime * _scrollScale of the gap to y 0. From y 15
            // with dt 0.016 and scale 10, the dialog moves 2.4 to 12.6, easing in.
            dialogPosition.y += (0 - dialogPosition.y) * RealTime.deltaTime * _scrollScale;
            _dialog.position = dialogPosition;
        }
    }
    
    public void OnEnable() {
        Show();
    }

	public void Show(){
        _dialog.gameObject.SetActiveRecursively(true);
        _backButton.SetActiveRecursively(true);
        _creditsButton.SetActiveRecursively(true);
        enabled = true;
        if (!started) {
            Start();
        }
        
        // Reset position if we are already open.
        Vector3 position = _dialog.position;
        // Starting at _outsidePosition makes Update slide the dialog in again, even if it was
        // already open.
        position.y = _outsidePosition;
        _dialog.position = position;
        
        foreach (GameObject go in _gameObjectsToDeActivateOnShow) {
        	if (go != null) {
				go.SetActiveRecursively(false);
			}
		}
        UpdateTiltControlButtons();
        UpdateMusicButton();
        UpdateSfxButton();
	}
	
	/// <summary>
	/// Applies the stored mute flags to every sound component in the scene, but only in game. SFX
	/// and LOOPING follow the sound flag and MUSIC follows the music flag; other types are left
	/// alone.
	/// </summary>
	private void TryUpdateAllSoundInGame()
	{
		if (!_isInGame) {
			return;
		}
		
		bool isSFXMuted = PreviewLabs.PlayerPrefs.GetBool("soundMuteOption", false);
        bool isMusicMuted = PreviewLabs.PlayerPrefs.GetBool("musicMuteOption", false);
        
		PlaysSounds[] objectsToMute = FindObjectsOfType(typeof(PlaysSounds)) as PlaysSounds[];
        if (objectsToMute != null && objectsToMute.Length > 0) {
            foreach(PlaysSounds ps in objectsToMute) {
                switch(ps._soundType) {
                    case PlaysSounds.SoundType.SFX:
                    case PlaysSounds.SoundType.LOOPING:
                        ps._audioSource.mute = isSFXMuted;
                    break;
                    
                    case PlaysSounds.SoundType.MUSIC:
                        ps._audioSource.mute = isMusicMuted;
                    break;
                }
            }
        }
        
        PlaysSoundsAdvanced[] objectsToMuteAdv = FindObjectsOfType(typeof(PlaysSoundsAdvanced)) as PlaysSoundsAdvanced[];
        if (objectsToMuteAdv != null && objectsToMuteAdv.Length > 0) {
            foreach(PlaysSoundsAdvanced ps in objectsToMuteAdv) {
                switch(ps._soundType) {
                    case PlaysSounds.SoundType.SFX:
                    case PlaysSounds.SoundType.LOOPING:
                        ps._audioSource.mute = isSFXMuted;
                    break;
                    
                    case PlaysSounds.SoundType.MUSIC:
                        ps._audioSource.mute = isMusicMuted;
                    break;
                }
            }
        }
	}
	
    private void UpdateSfxButton() {
        bool isSFXMuted = PreviewLabs.PlayerPrefs.GetBool("soundMuteOption", false);
        // The disabler overlay is visible while that channel is muted.
        _sfxDisabler.setShowing( isSFXMuted );
    }
    
    private void UpdateMusicButton() {
        bool isMusicMuted = PreviewLabs.PlayerPrefs.GetBool("musicMuteOption", false);
        _musicDisabler.setShowing( isMusicMuted );
    }
    
    /// <summary>
    /// Cached so ClickedCalibrate can toggle it without reading the prefs again.
    /// </summary>
    private bool _isAutoCalibrationOn;
    private void UpdateTiltControlButtons()
    {
        // Both keys default to true when unset: tilt control and auto calibration on.
        bool controlTypeUsesGravityTumbler = PreviewLabs.PlayerPrefs.GetBool("controlMethod", true);
        _isAutoCalibrationOn = PreviewLabs.PlayerPrefs.GetBool("autoCalibration", true);
        
        if (!controlTypeUsesGravityTumbler) {
            PreviewLabs.PlayerPrefs.SetBool( "controlMethod", controlTypeUsesGravityTumbler);
        }
        
        _autoCalibrationCheckboxOn.setShowing(true);
        _autoCalibrationCheckboxOff.setShowing(true);
        
        // The active method is drawn white and the other gray. In draw mode the calibration
        // checkboxes and the calibrate text are grayed as well.
        if (controlTypeUsesGravityTumbler) {
            _btnDraw.setColor(Color.gray);
            _btnTilt.setColor(Color.white);
            
            _autoCalibrationCheckboxOn.setColor(Color.white);
            _autoCalibrationCheckboxOff.setColor(Color.white);
            if (_calibrateScreen != null) {
	            _btnCalibrateText.renderer.material.color = new Vector4(255/255f, 253/255f, 0.8828125f, 1f);
	        }
        } else { // using draw lines method
            _btnDraw.setColor(Color.white);
            _btnTilt.setColor(Color.gray);
            
            _autoCalibrationCheckboxOn.setColor(Color.gray);
            _autoCalibrationCheckboxOff.setColor(Color.gray);
            if (_calibrateScreen != null) {
	            _btnCalibrateText.renderer.material.color = new Vector4(128/255f, 127/255f, 0.44140625f, 1f);
	        }
        }
        
        // Both checkboxes were shown above; the one that doesn't match the flag is hidden here.
        if (_isAutoCalibrationOn) {
            _autoCalibrationCheckboxOff.setShowing(false);
        } else {
            _autoCalibrationCheckboxOn.setShowing(false);
        }
    }
    
    /// <summary>
    /// Hides the dialog and both buttons and shows the credits; Update takes over until the credits
    /// end.
    /// </summary>
    public void ClickedCredits() {
        _dialog.gameObject.SetActiveRecursively(false);
        _credits.SetActiveRecursively(true);
        isShowingCredits = true;
        creditsTimer = 5;
        _backButton.SetActiveRecursively(false);
        _creditsButton.SetActiveRecursively(false);
    }

	public void ClickedTilt()
	{
        PreviewLabs.PlayerPrefs.SetBool("controlMethod", true);
        UpdateTiltControlButtons();
        
        // Besides storing the choice, this applies it straight away through GravityTumbler.
        GravityTumbler.SetUseTiltControls(true);
    }
    
    public void ClickedDraw()
    {
        PreviewLabs.PlayerPrefs.SetBool("controlMethod", false);
        UpdateTiltControlButtons();
        
        GravityTumbler.SetUseTiltControls(false);
    }
    
    public void ClickedSfx()
    {
        bool isSFXMuted = PreviewLabs.PlayerPrefs.GetBool("soundMuteOption", false);
        // Toggles the stored flag, refreshes the overlay, then mutes or unmutes live sources when
        // in game.
        PreviewLabs.PlayerPrefs.SetBool("soundMuteOption", !isSFXMuted);
        UpdateSfxButton();
        TryUpdateAllSoundInGame();
    }
    
    public void ClickedMusic()
    {
        bool isMusicMuted = PreviewLabs.PlayerPrefs.GetBool("musicMuteOption", false);
        PreviewLabs.PlayerPrefs.SetBool("musicMuteOption", !isMusicMuted);
        UpdateMusicButton();
        TryUpdateAllSoundInGame();
    }
    
    public void ClickedBack()
    {
        // Writes the prefs changed while the menu was open.
        PreviewLabs.PlayerPrefs.Flush();
        
        if (_gameObjectsToDeActivateOnShow != null && _gameObjectsToDeActivateOnShow.Length > 0) {
            foreach(GameObject go in _gameObjectsToDeActivateOnShow) {
                if (go != null) {
                    go.SetActiveRecursively(true);
                }
            }
        }
        // Puts the dialog back at the position recorded in Start, before the whole menu is
        // deactivated.
        _dialog.transform.position = _positionOnStart;
        gameObject.SetActiveRecursively(false);
    }
    
    public void ClickedCalibrate()
    {
        bool controlTypeUsesGravityTumbler = PreviewLabs.PlayerPrefs.GetBool("controlMethod", true);
        // Toggling only works in tilt mode; in draw mode the click does nothing.
        if (controlTypeUsesGravityTumbler) {
            _isAutoCalibrationOn = !_isAutoCalibrationOn;
            PreviewLabs.PlayerPrefs.SetBool("autoCalibration", _isAutoCalibrationOn);
            LevelUpdater._useAutoCalibration = _isAutoCalibrationOn;
            
            UpdateTiltControlButtons();
        }
    }
    
    private void ActivateCalibration()
    {
        if (_calibrateScreen != null) {
	        // Registers the callback before showing the screen, so the result reaches
	        // OnCalibrateDone.
	        _calibrateScreen.OnCalibrateComplete = new CalibrateScreen.OnCalibrateDone(OnCalibrateDone);
	        _calibrateScreen.gameObject.SetActiveRecursively(true);
	        _calibrateScreen.Show();
		}
    }
    
    private void OnCalibrateDone(Vector3 calibrationResults)
    {
        // Each axis is stored under its own float key, and the vector becomes GravityTumbler's
        // calibrated down direction.
        PreviewLabs.PlayerPrefs.SetFloat("calibratedGravityX", calibrationResults.x);
        PreviewLabs.PlayerPrefs.SetFloat("calibratedGravityY", calibrationResults.y);
        PreviewLabs.PlayerPrefs.SetFloat("calibratedGravityZ", calibrationResults.z);
        GravityTumbler.CalibratedDown = calibrationResults;
    }
}
