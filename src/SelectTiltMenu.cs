/*
 * Title-screen chooser between tilt and draw control. Choosing either stores controlMethod,
 * applies it to GravityTumbler, flushes the prefs, fades the music and starts the outro. The
 * chosen icon then grows and fades out in Update. OnEnable calls QuickExit, which plays the start
 * sound, fades the music and activates the outro without storing a choice. Show places the dialog
 * at _outsidePosition, and Update slides it down to _insidePosition.
 */
using UnityEngine;


public class SelectTiltMenu : MonoBehaviour {

    public PlaysSoundsAdvanced _soundPlayer;
    public TitleScreen _titleScreen;
    public Transform _dialog;
	public GameObject[] _gameObjectsToActivate;
    public float _scrollScale = 10.0f;
    public float _outsidePosition = 15.0f;
    public float _insidePosition = 1.0f;
    public bool _useGreyOut = true;
    public EasySprite _btnTilt;
	public EasySprite _btnDraw;
    private float _lightUpTimer;
    private Transform _selectedTransform;
    private TextMesh _selectedCaption;
    private EasySprite _selectedIcon;


    public void Start() {
		
	}
	
	private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
			AndroidBackPressed();
		} else {
            Vector3 dialogPosition = _dialog.position;
            // Moves toward _insidePosition by the fraction deltaTime * _scrollScale of the gap.
            // The clamp keeps it from going below that position.
            dialogPosition.y += (_insidePosition- dialogPosition.y) * RealTime.deltaTime * _scrollScale;
            dialogPosition.y = Mathf.Max(dialogPosition.y, _insidePosition);
            _dialog.position = dialogPosition;
        }

        if (_selectedTransform != null) {
            float delta = RealTime.deltaTime;
            _lightUpTimer += delta;
            // Vector2.one becomes (1, 1, 0), so only x and y grow, by 2 per second.
            Vector3 scaleFactor = Vector2.one;
            _selectedTransform.localScale += scaleFactor * delta * 2;
            Color normalColor = new Vector4( 1f, 1f, 1f, 0f);
            // t stays 0 for the first third of a second and reaches 1 at one second; at 0.6 s it
            // is 0.4. The tint then moves to transparent white.
            float t = Mathf.Clamp01( _lightUpTimer*1.5f - 0.5f);
            Color currentColor = Color.Lerp(_selectedIcon._defaultTint, normalColor, t);
            
            _selectedIcon.setColor(currentColor);
            
            _selectedCaption.renderer.material.color = currentColor;
            if (t >= 1 ) {
                // Clearing the transform ends the animation once the fade is done.
                _selectedTransform = null;
            }
        }
	}
    
    private void OnEnable() {
        QuickExit();
    }

	public void Show(){
		// Reset position if we are already open.
		Vector3 position = _dialog.position;
		position.y = _outsidePosition;
        _dialog.position = position;
        enabled = true;
        _soundPlayer.PlaySound("gui_success_grade", "gui_success_grade");
        
        UpdateTiltControlButtons();
	}
	
	private void QuickExit()
	{
        _titleScreen.FadeOutMusic();
		_soundPlayer.PlaySound("Start", "Start");
		(FindObjectOfType( typeof( RobyTitleScreenOutro ) ) as RobyTitleScreenOutro).Activate();
	}
	
    private void UpdateTiltControlButtons()
    {
        // Does nothing when either button is unassigned; the greying also needs _useGreyOut.
        if (_btnDraw == null || _btnTilt == null) {
            return;
        }

        bool controlTypeUsesGravityTumbler = PreviewLabs.PlayerPrefs.GetBool("controlMethod", true);
        
        if (_useGreyOut) {
            if (controlTypeUsesGravityTumbler) {
                _btnDraw.setColor(Color.gray);
                _btnTilt.setColor(Color.white);
            } else { // using draw lines method
                _btnDraw.setColor(Color.white);
                _btnTilt.setColor(Color.gray);
            }
        }
    }

	public void ClickedTilt()
	{
        PreviewLabs.PlayerPrefs.SetBool("controlMethod", true);
        UpdateTiltControlButtons();
        GravityTumbler.SetUseTiltControls(true);
        
        // SaveAndProceed deactivates the dialog, so the icon must be lit up after it, to
        // reactivate just that icon.
        SaveAndProceed();
        LightUpSelectedControlMethod(_btnTilt);
    }
    
    public void ClickedDraw()
    {
        PreviewLabs.PlayerPrefs.SetBool("controlMethod", false);
        UpdateTiltControlButtons();
        GravityTumbler.SetUseTiltControls(false);
        
        SaveAndProceed();
        LightUpSelectedControlMethod(_btnDraw);
    }
    
    private void SaveAndProceed()
    {
        PreviewLabs.PlayerPrefs.Flush();
        // Flushes the prefs first, then sets ButtonClicker.ignore, plays the start sound, fades
        // the music, hides the dialog and activates the outro.
        ButtonClicker.ignore = true;
		_soundPlayer.PlaySound("Start", "Start");
        _titleScreen.FadeOutMusic();
        _dialog.gameObject.SetActiveRecursively(false);
		(FindObjectOfType( typeof( RobyTitleScreenOutro ) ) as RobyTitleScreenOutro).Activate();
    }
    
    private void LightUpSelectedControlMethod(EasySprite selectedIcon) {
        _selectedIcon = selectedIcon;
        _selectedTransform = _selectedIcon.transform;
        _selectedTransform.gameObject.SetActiveRecursively(true);
        // Turns off the icon's ScaleAnimation, so only Update changes its scale; the caption is
        // the icon's first child.
        _selectedTransform.GetComponent<ScaleAnimation>().enabled = false;
        _selectedCaption = _selectedTransform.GetChild(0).GetComponent<TextMesh>();
    }
    
    private void AndroidBackPressed()
	{
	}
}
