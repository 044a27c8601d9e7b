/*
 * Shows the level's par and the player's jump count, moving between an on-screen and an off-screen
 * position. Start finds the player and subscribes to its OnJump event, so each jump updates the
 * count and its colour. Show places the display on screen, sets the par and then sets the jump
 * count. Enabling and disabling the component move it back on screen or off screen.
 */
using UnityEngine;

public sealed class ParDisplay_Fixed : MonoBehaviour {
	public TextMesh _text;
	public TextMesh _caption;
	
	public Color _goodColor = Color.green;
	public Color _badColor = Color.red;
	public Color _parFailColor = Color.red;
	
	private int _numJumps = 0;
	private bool _hidden = true;
	private float _thisLevelPar = 0;
	private Vector3 _shownPos;
	private Vector3 _hiddenPos;
	
	private JumpPlayer _player; //Reference to the player
	
	
	public void Start()
	{
		TryFindPlayer();
		
		const float _posZ = -5f;
		
		PositionPixelsFromEdge posSetter = GetComponent<PositionPixelsFromEdge>();
		posSetter.SetToScreenPosition();
		
		// The position after SetToScreenPosition becomes the shown position, with z fixed at -5.
		_shownPos = new Vector3(transform.position.x, transform.position.y, _posZ);
		//Move it out of screen
		Vector3 raisedPos = _shownPos + Vector3.up * 5f; 
		// The hidden position is 5 units above the shown one.
		transform.position = _hiddenPos = new Vector3(raisedPos.x, raisedPos.y, _posZ);
		_hidden = true;
	}
	
	public void SetNumJumps(int numJumps)
	{
		_numJumps = numJumps;
		
		// Counts above 99 leave the previous caption text, but the colour still updates.
		if(_numJumps <= 99)
			_caption.text = _numJumps.ToString();
		
		// A count equal to the par counts as good, so 4 jumps on par 4 is green and 5 is the fail
		// colour.
		if(numJumps <= _thisLevelPar)
			SetCaptionColor(_goodColor);
		else
			SetCaptionColor(_parFailColor);
	}
	
	public void SetThisLevelPar(int par)	{
		_thisLevelPar = par;
		
		_text.text = par.ToString();
		TryFindPlayer();
	}
	
	public void OnDisable() {
		// The _hidden checks make repeated enable or disable calls leave the position unchanged.
		if(_hidden == true)
			return;
		
		Hide();
	}
	
	public void OnEnable() {
		if(_hidden == false)
			return;
		
		SetToShownPos();
	}
	
	public void SetToShownPos() {
		transform.position = _shownPos;
		_hidden = false;
	}
	public void Show(int thisLevelPar) {
		Show(0, thisLevelPar);
	}
	
	public void Show(int numJumps, int thisLevelPar) {
		SetToShownPos();
		
		// Par is set before the jump count so the colour comparison uses the new par.
		SetThisLevelPar(thisLevelPar);
		SetNumJumps(numJumps);
	}
	public void Hide() {
		transform.position = _hiddenPos;
		_hidden = true;
	}
	
	public void Update()
	{
	}
	
	
	private void TryFindPlayer()
	{
		// The null check means OnPlayerJump is subscribed only once, after the first call that
		// finds a player.
		if(_player == null) {
			
			//Try find the player

			JumpPlayer[] players = FindSceneObjectsOfType(typeof(JumpPlayer)) as JumpPlayer[];
			
			if(players != null && players.Length > 0) {
				if(players.Length > 1)
					Debug.LogWarning("Somehow more than one player found in the Scene by ParDisplay_Fixed !");
				
				_player = players[0];
			}
			
			if(_player == null)
				Debug.LogWarning("ParDisplay_Fixed could not find any player in the scene !");
			else
				_player.OnJump += OnPlayerJump;
			
		}
	}
	
	
	private void OnPlayerJump(int newTotal) {
		SetNumJumps(newTotal);
	}
	
	
	private void SetCaptionColor(Color col)	{
		_caption.renderer.material.color = col;
	}
}
