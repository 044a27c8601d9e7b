using UnityEngine;
using System;
using System.Collections.Generic; 

[RequireComponent(typeof(PlaysSoundsAdvanced))]
public class SuccessScreen : MonoBehaviour
{
	public PlaysSounds _clearSound;
	public Vector3 _showingPosition;
	public LevelGrade _levelGrade;
	public GameObject _successDialog;
	public TextMesh _scoreCounter;
	public GameObject _newHighScoreIndicator;
	public TextMesh _highScoreCounter;
	public float _showDelay;
	public float _specialsShowDelay;
	public float _fadeTimeSeconds;
	public List<GameObject> _forceDeactivateOnShow;
	public TreasureCounter _treasureCounter;
	
	float _timer;
	Color _transColor = new Color(0.66f, 0.66f, 0.66f, 0);
	Color _solidColor = new Color(1, 1, 1, 1);
	
	EasySprite _oneJumpSpecialSprite;
	EasySprite _newHighScoreSprite;
	bool _showSpecial;
	bool _isNewHighScore;
	string _scoreAfterSpecial = string.Empty;
	string _newHighScore = string.Empty;
	
	PlaysSoundsAdvanced _playsSoundsScript;
	
	float _fadeTimer_oneJump;
	float _fadeTimer_highScore;
	
	float _treasureShowTimer;
	public float _showTreasureDelay = 10;
	
	int _grade;
	float _showSpecialTime;
	float _showNewTime;
	float _showGradeTime;
	
	int _treasuresCollected;
	
	float _scoreFlashingTimer = 0;
	float _highScoreFlashingTimer = 0;
	
	public void show(int grade, int score, int highScore, int playerNumJumps, int par, bool longShowDelay, string currentFloor, int treasuresCollected)
	{
		
		if(_forceDeactivateOnShow != null && _forceDeactivateOnShow.Count > 0)
		{
			for (int i = 0; i < _forceDeactivateOnShow.Count; i++)
			{
				GameObject go = _forceDeactivateOnShow[i];
				if(go != null)
				{
					go.SetActiveRecursively(false);
				}
			}
		}
		
		
		_timer = 0;
		_fadeTimer_highScore = 0;
		_fadeTimer_oneJump = 0;
		_scoreFlashingTimer = 0;
		_highScoreFlashingTimer = 0;
		
		_treasureShowTimer = 0;
		_hasShownTreasureCounter = false;
		_treasuresCollected = treasuresCollected;
		_treasureCounter.UpdateDisplay();
		
		transform.localPosition = _showingPosition;
		_scoreCounter.text = score.ToString();
		
		
		_showSpecial = playerNumJumps <= par;
		if(_showSpecial)
		{
			_showSpecialTime = _showDelay + _specialsShowDelay;
			score += LevelUpdater.WeightedBonusScore;
			_scoreAfterSpecial = score.ToString();
		}
		else
		{
			_showSpecialTime = _showDelay;
		}
		if(longShowDelay)
		_timer -= 2;
		Pause.isPausable = false;
		gameObject.active = true;
		
		if(score > highScore)
		{
			Debug.LogWarning("Highscore set to true. Score =" + score + ", highScore=" + highScore);
			_isNewHighScore = true;
			_newHighScore = score.ToString();
			
			_showNewTime = _showSpecialTime + _specialsShowDelay;
			
		}
		else
		{
			Debug.LogWarning("Highscore set to false. Score =" + score + ", highScore=" + highScore);
			_isNewHighScore = false;
			
			_showNewTime = _showSpecialTime;
		}
		_highScoreCounter.text = highScore.ToString();
			
		_showGradeTime = _showNewTime + _specialsShowDelay * 0.5f;
		
		
		_grade = grade;
		
		_successDialog.SetActiveRecursively(false);
		
		if(_playsSoundsScript== null)
			_playsSoundsScript = gameObject.GetComponent<PlaysSoundsAdvanced>();
		
		if(_playsSoundsScript != null)
			_playsSoundsScript.StopSound();
		
		if(_oneJumpSpecialSprite == null)
			_oneJumpSpecialSprite = _successDialog.transform.Find("Special/OneJumpSpecial").gameObject.GetComponent<EasySprite>();
		
		if(_oneJumpSpecialSprite != null)
		{
			if(_showSpecial)
			_oneJumpSpecialSprite.initSprite(_oneJumpSpecialSprite.getSpriteName());
			
			_oneJumpSpecialSprite.setColor(_transColor);
			_oneJumpSpecialSprite.gameObject.SetActiveRecursively(_showSpecial);
			
			_oneJumpSpecialSprite.setShowing(_showSpecial);
		}
		
		if(_newHighScoreSprite == null)
			_newHighScoreSprite = _successDialog.transform.Find("New high score").gameObject.GetComponent<EasySprite>();
			
		if(_newHighScoreSprite != null)
		{
			Debug.LogWarning("Highscore != null");
			if(_isNewHighScore)
			_newHighScoreSprite.initSprite(_newHighScoreSprite.getSpriteName());
			
			_newHighScoreSprite.setShowing(_isNewHighScore);
			_newHighScoreSprite.gameObject.SetActiveRecursively(_isNewHighScore);
			_newHighScoreSprite.setColor(_transColor);
			
			Debug.LogWarning("setShowing, SetACtiveRecursively =" + _isNewHighScore + ", setcolor=" + _transColor);
		}
		
		// ACHIEVEMENT STUFF
#if UNITY_IPHONE
		
		
		JumpPlayer jp = FindObjectOfType(typeof(JumpPlayer)) as JumpPlayer;
		if(jp != null)
		{
			if(jp.NumGroundTouches <= 1)
			{
				PiecesSocial.Instance.UpdateAndReport( "grp.levelComplete_OneTouch", 100, true );
			}
		}
		
		if(playerNumJumps == 0)
		{
			PiecesSocial.Instance.UpdateAndReport( "grp.levelComplete_NoJumps", 100, true );
		}
		
		if(_showSpecial)
		{
			UpdateGravityMaster();
		}
		
#endif
		
		SpriteLoader.sortDrawingOrder();
	}
	
	bool _hasShownTreasures = false;
	bool _hasShownTreasureCounter = false;
	
	GameObject btnNext;
	
	public void Update()
	{
		float td = Time.deltaTime;
		float prevTimer = _timer;
		_timer += td;
		
		
		if(_timer >= _showDelay && !_successDialog.active)
		{
			
			_successDialog.SetActiveRecursively(true);
			
			
			bool soundMuted = PreviewLabs.PlayerPrefs.GetBool("soundMuteOption", false);
			if(!soundMuted)
			{
				_playsSoundsScript.SetEnabled(true);
				_clearSound.SetEnabled(true);
				_clearSound.PlaySound();
			}
			else
			{
				_playsSoundsScript.SetEnabled(false);
				_clearSound.SetEnabled(false);
			}
		}
		else if(_successDialog.active)
		{
			_treasureShowTimer += td;
			if(_treasureShowTimer >= _showTreasureDelay && !_hasShownTreasureCounter)
			{
				_treasureCounter.Add(_treasuresCollected);
				_treasureCounter.StartAnimate();
				
				_hasShownTreasureCounter = true;
			}

			
			float scoreFlashTime = 1, highScoreFlashTime = 1;
			
			if(_oneJumpSpecialSprite != null && _showSpecial && _timer >= _showSpecialTime)
			{
				_fadeTimer_oneJump = _timer - _showSpecialTime;
				if(prevTimer - _showSpecialTime <= _fadeTimeSeconds)
				{
					float lerpValue = Mathf.Clamp01(_fadeTimer_oneJump / _fadeTimeSeconds);
					_oneJumpSpecialSprite.setColor(Color.Lerp(_transColor, _solidColor, lerpValue));
					float scaleVal = 1 + (1 - lerpValue);
					_oneJumpSpecialSprite.gameObject.transform.localScale
					= new Vector3(scaleVal, scaleVal, 1);
				}
				
				if(prevTimer < _showSpecialTime)
				{
					_oneJumpSpecialSprite.playAnim("beatThePar");
					_playsSoundsScript.PlaySound("gui_sucess_highscore", "gui_sucess_highscore", true, false);
					
					_scoreCounter.text = _scoreAfterSpecial;
					_scoreFlashingTimer = scoreFlashTime;
				}
			}
			
			if(_newHighScoreSprite != null && _isNewHighScore && _timer >= _showNewTime)
			{
				_fadeTimer_highScore = _timer - _showNewTime;
				
				Debug.LogWarning("Show highscore function");
				if(prevTimer - _showNewTime <= _fadeTimeSeconds)
				{
					float lerpValue = Mathf.Clamp01(_fadeTimer_highScore / _fadeTimeSeconds);
					_newHighScoreSprite.setColor(Color.Lerp(_transColor, _solidColor, lerpValue));
					float scaleVal = 1 + (1 - lerpValue);
					_newHighScoreSprite.gameObject.transform.localScale
					= new Vector3(scaleVal, scaleVal, 1);
				}
				
				if(prevTimer < _showNewTime)
				{
					_newHighScoreSprite.playAnim("newHighScoreGlimmer");
					_playsSoundsScript.PlaySound("gui_sucess_highscore", "gui_sucess_highscore", true, false);
					
					_highScoreCounter.text = _newHighScore;
					_highScoreFlashingTimer = highScoreFlashTime;
				}
			}
			if(_timer >= _showGradeTime)
			{
				if(prevTimer < _showGradeTime)
				{
					ActivateGrade();
					_hasShownTreasures = false;
				}
				
				else if(_levelGrade.dramaticAppearanceOver && !_hasShownTreasures)
				{
					_hasShownTreasures = true;
					_treasureCounter.ShowLatestAdd();
				}
			}
		}
		
		
		// FLICKERING STATE IF SPECiAL OR HIGHSCORE IS AWARDED
		float flickerTimeIntervals = 0.18f;
		if(_scoreFlashingTimer > 0)
		{
			_scoreFlashingTimer -= _timer - prevTimer;
			
			if(_scoreFlashingTimer > 0)
			{
				_scoreCounter.gameObject.active = (_scoreFlashingTimer % flickerTimeIntervals)
							> (flickerTimeIntervals * 0.6f);
			}
			else
			{
				_scoreCounter.gameObject.active = true;
			}
		}
		if(_highScoreFlashingTimer > 0)
		{
			_highScoreFlashingTimer -= _timer - prevTimer;
			
			if(_highScoreFlashingTimer > 0)
			{
				_highScoreCounter.gameObject.active = (_highScoreFlashingTimer % flickerTimeIntervals)
					> (flickerTimeIntervals * 0.6f);
			}
			else
			{
				_highScoreCounter.gameObject.active = true;
			}
		}
	}
	
	private void ActivateGrade()
	{
		_levelGrade.setGrade(_grade);
		_levelGrade.appearDramatically();
	}
	
	public void OnDisable()
	{
		if(_treasureCounter != null)
			_treasureCounter.Close();
		
		if(_successDialog != null)
			_successDialog.SetActiveRecursively(false);
	}

#if UNITY_IPHONE
	private static void UpdateGravityMaster()
	{
		int allLevels = LevelCollectionManager.Instance.GetTotalNumberOfSpecialConditionsMet();
		
		if( allLevels >= 5 )
		{
			ACHIVEMENT_DEBUG_EDITOR("Par in 5 from all levels");
			PiecesSocial.Instance.UpdateAndReport( "grp.par5Levels", System.Convert.ToInt32(allLevels >= 5), false);
		}
		
		if(allLevels >= 30)
		{
			string floor = LevelUpdater._currentLevelCollectionKey;
			switch(floor)
			{
				case "floor1":
				case "floor2":
				case "floor3":
				
					int percentage = LevelCollectionManager.Instance.GetSpecialConditionPercentageOnFloor( floor );
				
					if(percentage >= 100)
					{
						string id = "grp.parF" + floor.TrimStart('f');
						ACHIVEMENT_DEBUG_EDITOR("in 100% of floor: " + floor);
						PiecesSocial.Instance.UpdateAndReport( id, 100, false);
					}
				break;
			}
		}
	}
#endif

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private static void ACHIVEMENT_DEBUG_EDITOR(string msg)
	{
	}
	
	[System.Diagnostics.Conditional("SUCESS_DEBUG_ACHIVEMENTS")]
	private static void ACHIVEMENT_DEBUG(string msg)
	{
		Debug.Log(msg);
	}
}
