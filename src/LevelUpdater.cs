using System.Threading;
using System.Collections;
using UnityEngine;

/**
 * The main game master.
 * 
 * <p>
 * The <code>LevelUpdater</code> updates, controls, and aids in performing all
 * actions needed to run a game level. It is the brain of the game.
 * 
 * @see GameObject
*/
public sealed class LevelUpdater : MonoBehaviour
{
	public const string DAMSEL_COLLECTED_EVENT 	= "DAMSEL_COLLECTED_EVENT";
	public const string DAMSEL_KILLED_EVENT		= "DAMSEL_KILLED_EVENT";
	public const string LEVEL_LOADED_EVENT 		= "LEVEL_LOADED_EVENT";
	public const string TREASURE_COLLECTED_EVENT = "TREASURE_COLLECTED_EVENT";
 	public const string LEVEL_START_EVENT		= "LEVEL_START_EVENT";
	public const string FIRE_EXTINGUISHED_EVENT = "FIRE_EXTINGUISHED_EVENT";
	public const string PLAYER_KILLED 			= "KILLED_BY_FIRE";
	public const string PANEL_SWITCH_TOGGLED_EVENT = "PANEL_SWITCH_TOGGLED_EVENT";
	public const string BUBBLE_HURT_EVENT = "BUBBLE_HURT_EVENT";
	public const string HELP_SCREEN_CLOSED_EVENT = "HELP_SCREEN_CLOSED_EVENT";

	public GravityTumbler      _gravityTumbler;
	public VectorDragger      _vectorDragger;
	public SuccessScreen      _successScreen;
	public GameObject         _pauseMenu;
	public GameObject         _scoreCounter;
	public FailureScreen      _failureScreen;
	public GameObject         _readyObject;
	public CachedParticleEmitter _savedDamselEffect;
	public AudioLowPassFilter _musicAudioFilter;
	public PlayerDiesByFire   _playerDiesByFire;
	public PlayerLevelClear   _playerLevelClear;
	public FreeDamsel	      []_freeDamselEffects;
	public GameObject		  []_crushedDamselEffects;
	public TextMesh		      _pauseHighScoreCounter;
	public TauntCaption       _taunt;
	public ParDisplay_Fixed   _parDisplay;
	public JumpsDisplay       _jumpsDisplay;
	public PlaysSoundsAdvanced _musicSource;
	public string[] 		  _levelMusics;

	public string 		  	  _bossLevelMusic;

	public static float _defaultFixedTimeScale;

	// The number of Damsels in the level
	private int _numberOfDamsels; 
	// The number of Fires in the level
	private int _numberOfFires;
	// The number of Motors in the level
	private int _numberOfMotors;
	// The number of Breakables in the level
	// NOT counting Treasure implements
	private int _numberOfBreakables;
	// The number of Lasers in the level
	private int _numberOfLasers;
	// The number of Treasures in the level
	private int _numberOfTreasures;
	// The number of Blocks in the level
	private int _numberOfBlocks;
	// The number of Bubbles in the level
	private int _numberOfBubbles;
	// The number of PanelSwitches in the level
	private int _numberOfSwitches;
	// A convenient reference to the player 
	private JumpPlayer _thePlayer;

	public static bool 		_useAutoCalibration;
	private AutoCalibration _autoCalibrator;
	private bool			_getReadyWasAborted;
	// An array containing all the Lasers in this level
	private Laser[] _lasers;
	// An array containing all the Bubbless in this level
	private Bubble[] _bubbles;
	// An array containing all the PanelSwitches in this level
	private PanelSwitch[] _panelSwitches;
	// An array containing all the Motors in this level
	private Motor[] _motors;

	PlaysSounds _playsSoundScript;

	// Signalizing whether or not the level is clearable
	// Could be set to false when the player dies or ends
	// up in a game-over-state
	private bool _isLevelClearable = false;

	// The current level counter
	public static int currentLevel
	{
		get { return _currentLevel; }
		set { _currentLevel = value; }
	}

	public static int currentPar
	{
		set { _currentPar = value; }
	}

	public static int WeightedBonusScore
	{
		get;
		private set;
	}

	private static int _currentLevel = 0;

	public static string _currentLevelCollectionKey = "world2";
	private static int _currentPar = 0;
	// The number of treasures collected 
	// in the current level
	private int _treasuresCollected = 0;
	// Whether or not the _onLevelLoaded has been fully handled
	private bool _onLevelLoaded = true;

	// Easily accessible reference to the <code>LevelGraphics</code> object
	private LevelGraphics _levelGraphics;

	private bool _slowingMusicDown = false;
	private float _slowMusicTimer = 0; // 0 -> from milliseconds ago. 1 -> took fully effect

	private Vector3 _savedCalibration;


	public void Start()
	{
		
	}

	public void Awake()
	{
		WeightedBonusScore = 0;
		Rate._hasBeenInGame = true;
		_getReadyWasAborted = false;

		_defaultFixedTimeScale = Time.fixedDeltaTime;

		_savedCalibration.x = PreviewLabs.PlayerPrefs.GetFloat("calibratedGravityX", 0.0f);
		_savedCalibration.y = PreviewLabs.PlayerPrefs.GetFloat("calibratedGravityY", 0.0f);
		_savedCalibration.z = PreviewLabs.PlayerPrefs.GetFloat("calibratedGravityZ", 0.0f);
		_useAutoCalibration = PreviewLabs.PlayerPrefs.GetBool("autoCalibration", true);

		Messenger<Vector3, int>.AddListener(DAMSEL_COLLECTED_EVENT, onDamselCollected);
		Messenger<Treasure>.AddListener(TREASURE_COLLECTED_EVENT, onTreasureCollected);
		Messenger<Damsel>.AddListener(DAMSEL_KILLED_EVENT, onDamselKilled);
		Messenger.AddListener(LEVEL_LOADED_EVENT, onLevelLoaded);
		Messenger.AddListener(PLAYER_KILLED, onKilledByFire);
		Messenger<Fire>.AddListener(FIRE_EXTINGUISHED_EVENT, onFireExtinguished);
		Messenger.AddListener(PANEL_SWITCH_TOGGLED_EVENT, onPanelSwitchToggled);
		Messenger<Vector3, bool>.AddListener(BUBBLE_HURT_EVENT, onBubbleHurt);
		Messenger.AddListener(HELP_SCREEN_CLOSED_EVENT, onHelpScreenClosed);
		
		init();
	}

	/** MonoBehaviours OnDestroy() method */
	public void OnDestroy()
	{
		Messenger<Vector3, int>.RemoveListener(DAMSEL_COLLECTED_EVENT, onDamselCollected);
		Messenger<Treasure>.RemoveListener(TREASURE_COLLECTED_EVENT, onTreasureCollected);
		Messenger<Damsel>.RemoveListener(DAMSEL_KILLED_EVENT, onDamselKilled);
		Messenger.RemoveListener(LEVEL_LOADED_EVENT, onLevelLoaded);
		Messenger.RemoveListener(PLAYER_KILLED, onKilledByFire);
		Messenger<Fire>.RemoveListener(FIRE_EXTINGUISHED_EVENT, onFireExtinguished);
		Messenger.RemoveListener(PANEL_SWITCH_TOGGLED_EVENT, onPanelSwitchToggled);
		Messenger<Vector3, bool>.RemoveListener(BUBBLE_HURT_EVENT, onBubbleHurt);
		Messenger.RemoveListener(HELP_SCREEN_CLOSED_EVENT, onHelpScreenClosed);
		
		SoundManager.Instance.ClearAll(); // All registered sounds are cleared !
		PiecesSocial.Instance.ReportBufferedAchivements("LevelUpdater::OnDestroy()");
	}

	private void onHelpScreenClosed()
	{
		beginReadyPhase();
	}

	private void onPanelSwitchToggled()
	{
		bool allPanelsPushed = true;
		foreach (PanelSwitch panel in _panelSwitches)
		{
			if (panel.isPushed == false)
			{
				allPanelsPushed = false;
				break;
			}
		}
		
		foreach (Laser laser in _lasers)
		{
			if (laser == null)
				continue;
			laser.toggleOn(!allPanelsPushed);
		}
		
		foreach (Motor motor in _motors)
		{
			if (motor == null)
				continue;
			motor.setOn(allPanelsPushed);
		}
	}

	private void onKilledByFire()
	{
		_vectorDragger.Disable(false);
		_thePlayer.TurnOffJumpControls();
		PiecesSocial.Instance.ReportBufferedAchivements("LevelUpdater::OnKilledByFire()");
		if(_playsSoundScript != null)
		{
			_playsSoundScript.PlaySound("dieByFire","player");
		}
		_isLevelClearable = false;
		_playerDiesByFire.activate(_thePlayer.transform.position);
		Destroy(_thePlayer.gameObject);

		if (!_failureScreen.gameObject.active && !Swipe.isFading && !Transition.isFading)
			_failureScreen.activate(_treasuresCollected, _thePlayer.transform.position, false);
	}

	private void onFireExtinguished(Fire fire)
	{
		_numberOfFires--;
		ScoreSystem.GetInstance().ShowScore( 200, fire.transform.position );
	}
	
	/**
	 * <p>Determines whether or not all Damsels in the level
	 * has been collected
	 * if this is the case, the success screen is shown
	*/
	private void checkLevelClear()
	{
		if (_isLevelClearable && _numberOfDamsels <= 0 && !Swipe.isFading && !Transition.isFading)
		{
			_gravityTumbler.Sleep();
			levelClear(false);
		}
	}

	public static int CalcAndSetScore(int baseScore, int numJumps, int thisLevelsPar)
	{
		float weightedScore = 0;
		if(numJumps > thisLevelsPar)
		{
			weightedScore = baseScore;
		}
		else if(numJumps == thisLevelsPar)
		{
			weightedScore = baseScore * 1.2f;
		}
		else if(numJumps == thisLevelsPar - 1)
		{
			weightedScore = baseScore * 1.3f;
		}
		else if(numJumps == thisLevelsPar - 2)
		{
			weightedScore = baseScore * 1.4f;
		}
		else if(numJumps == thisLevelsPar - 3)
		{
			weightedScore = baseScore * 1.5f;
		}
		else if(numJumps == thisLevelsPar - 4)
		{
			weightedScore = baseScore * 1.6f;
		}
		else if(numJumps <= thisLevelsPar - 5)
		{
			weightedScore = baseScore * 1.7f;
		}

		baseScore = Mathf.RoundToInt(baseScore);
		weightedScore = Mathf.RoundToInt(weightedScore);
		WeightedBonusScore = (int)weightedScore - baseScore;
		return baseScore;
	}

	private const int gradeLevel2 = 5600;
	private const int gradeLevel3 = 5600;

	private void levelClear(bool longEffectDelay = false)
	{
		TryStopMusic();
		_vectorDragger.Disable(false);
		PiecesSocial.Instance.ReportBufferedAchivements("LevelUpdater::levelClear()");
		_scoreCounter.SetActiveRecursively(false);
		_parDisplay.Hide();
		bool parMet = false;
		int numJumps = 0;

		JumpPlayer player = _thePlayer;
		if (player == null)
		{
			Debug.LogWarning("LevelUpdater could not find any player in the scene !");
		}
		else
		{
			numJumps = player.GetNumJumps();
			parMet = numJumps <= _currentPar;
		}
		
		_jumpsDisplay.Show(numJumps, _currentPar);
		
		int starsScored = 1;
		int baseScore = ScoreSystem.GetInstance().Score;
		if (baseScore >= gradeLevel3 && numJumps <= _currentPar)
			starsScored = 3;
		else if (baseScore >= gradeLevel2 || numJumps <= _currentPar)
			starsScored = 2;

		baseScore = CalcAndSetScore(baseScore, numJumps, _currentPar);
		ScoreSystem.GetInstance().SetShowing(false);

		int oldHighScore = SaveSystem.getHighScore(_currentLevelCollectionKey, _currentLevel);
		SaveSystem.saveLevel(_currentLevelCollectionKey, _currentLevel, baseScore + WeightedBonusScore, starsScored, parMet, true);

		Thread.Sleep(0);
		_successScreen.show(starsScored, baseScore, oldHighScore, numJumps, _currentPar, longEffectDelay, _currentLevelCollectionKey, _treasuresCollected);
		
		if (player != null)
		{
			_playerLevelClear.activate(_thePlayer.transform.position, longEffectDelay);
			Destroy(_thePlayer.gameObject);
		}
		
		foreach (PanelSwitch panel in _panelSwitches)
		{
			panel.enabled = false;
		}
		
		foreach (Laser laser in _lasers)
		{
			if (laser != null)
				laser.enabled = false;
		}
		
		// Stop all looping sounds
		LevelObject[] objects = FindObjectsOfType(typeof( LevelObject )) as LevelObject[];
		foreach(LevelObject o in objects)
		{
			// Both PlaysSounds and PlaysSoundsAdvanced
			PlaysSounds[] sounds = o.gameObject.GetComponents<PlaysSounds>();
			if(sounds != null && sounds.Length > 0)
			{
				foreach(PlaysSounds playSounds in sounds)
				{
					if(playSounds._soundType == PlaysSounds.SoundType.LOOPING)
					{
						playSounds.EndLooping();
					}

				}
			}

			PlaysSoundsAdvanced[] soundsAdvanced = o.gameObject.GetComponents<PlaysSoundsAdvanced>();
			if(soundsAdvanced != null && soundsAdvanced.Length > 0)
			{
				foreach(PlaysSoundsAdvanced playsSoundsAdvanced in soundsAdvanced)
				{
					if(playsSoundsAdvanced._soundType == PlaysSounds.SoundType.LOOPING)
					{
						playsSoundsAdvanced.EndLooping();
					}
				}
			}

			// Below are some physics based components that may still do some side-effects
			Rigidbody rigidBody = o.rigidbody;
			if(rigidBody)
			{
				HingeJoint[] HJs = rigidBody.GetComponents<HingeJoint>();
				if(HJs != null)
				{
					foreach(HingeJoint HJ in HJs)
					{
						Destroy(HJ);
					}
				}

				Destroy(rigidBody);
			}
		}
		
		// Rate screen
		int clearedLevels = PreviewLabs.PlayerPrefs.GetInt("ClearedLevelsSinceLastRateQuestion", 0);
		PreviewLabs.PlayerPrefs.SetInt("ClearedLevelsSinceLastRateQuestion", clearedLevels + 1);
	}

	/**
	 * <p>Actions performed on Damsel collected are to show
	 * the freeing effect, show the score at the Damsel's position
	 * and decrement the number of Damsels existing in the level.
	 *
	 * <p>
	 * The LevelUpdater then checks if all Damsels are
	 * collected to determine if the level has been cleared.
	*/
	private void onDamselCollected(Vector3 damselPosition, int damselSpriteIndex)
	{
		Vector3 effectPosition = damselPosition;
		
		// Show effect
		_freeDamselEffects[damselSpriteIndex].activate(effectPosition);
		
		// Sound effect
		_savedDamselEffect.emit(effectPosition);

		_numberOfDamsels--;
		ScoreSystem.GetInstance().ShowScore( 1000, effectPosition );
		
		// Has the level been cleared ?
		checkLevelClear();
	}

	/** Bubble hurt event, 
	  * 
	  * triggered everytime a bubble is hurt ! (and not defeated.) Can also be triggered
	  * when defeated.
	  * 
	  * Supply a position (in world-space), and a bool indicating whether the bubble was
	  * defeated (true) or not (false).
	  * 
	  */
	private void onBubbleHurt(Vector3 positionOfHurtIndicator, bool bubbleDefeated)
	{
		ScoreSystem.GetInstance().ShowScore(2000, positionOfHurtIndicator);

		if(bubbleDefeated && _isLevelClearable)
		{
			levelClear(true);
		}
	}

	/**
	 * When a treasure is collected we want to update the
	 * text up in the corner to indicate that the score
	 * is increased.
	*/
	private void onTreasureCollected(Treasure treasure)
	{
		ScoreSystem.GetInstance().ShowScore( 500, treasure.transform.position );
		
		_treasuresCollected++;
	}

	/**
	 * If a Damsel is killed we want to disable the player's
	 * jump controls.
	*/
	private void onDamselKilled( Damsel damsel )
	{
		if (_isLevelClearable)
		{
			_isLevelClearable = false;

			_vectorDragger.Disable(false);
			
			_thePlayer.TurnOffJumpControls();
			
			if (!_failureScreen.gameObject.active && !Swipe.isFading && !Transition.isFading)
				_failureScreen.activate(damsel.transform.position, _treasuresCollected);
		}
	}

	private void UpdateSlowMusic()
	{

		float deltaTime = RealTime.deltaTime * 2;

		if(_slowingMusicDown)
		{
			_slowMusicTimer = _slowMusicTimer + deltaTime;
		}
		else
		{
			_slowMusicTimer = _slowMusicTimer - deltaTime;
		}

		_slowMusicTimer = Mathf.Clamp(_slowMusicTimer, 0, 1);
		
		float shifted_pitch = 0.8f;
		float slowedCutoff = 861; //perfect lowpass for heavy bass
		float normalCutoff = 12000; // barely affects the music
		_musicSource._audioSource.pitch = Mathf.Lerp(1, shifted_pitch, _slowMusicTimer);
		_musicAudioFilter.cutoffFrequency = Mathf.Lerp(normalCutoff, slowedCutoff, _slowMusicTimer);
		
		_musicAudioFilter.enabled = _slowMusicTimer > 0;
	}
		
	/** Unity's LateUpdate() method */
	public void LateUpdate()
	{
		if(_slowingMusicDown && _slowMusicTimer < 1 || !_slowingMusicDown && _slowMusicTimer > 0) // If music is actually changing..
			UpdateSlowMusic();

		if (!_onLevelLoaded)
		{
			onLevelLoaded_Late();
			
			if (Swipe.isFading)
				Swipe.fadeIn();
			
			_onLevelLoaded = true;
			// Level is finally set up - so mark that the level is ready to be cleared !
			_isLevelClearable = true;
			
			Pause._isPausable = false;
			
			_levelGraphics = null; 
			Object[] lGraphics = FindSceneObjectsOfType(typeof(LevelGraphics));
			if (lGraphics != null && lGraphics.Length > 0)
			{
				_levelGraphics = lGraphics[0] as LevelGraphics;
			}
			
			if (_levelGraphics != null)
			{
				if (_levelGraphics.showHelp() == false)
				{
					beginReadyPhaseManaged();
				}
				else
				{
					_levelGraphics.OnHelpScreenClosed = beginReadyPhaseManaged;
				}
			}
			else // (Probably) an old level that still uses the old HelpScreen
			{
				// Start up the game once the help screen closes
				Object[] helpScreen = FindObjectsOfType (typeof( HelpScreen ));
				if (helpScreen == null || helpScreen.Length == 0)
				{
					beginReadyPhaseManaged();
				}
				else
				{
					(helpScreen[0] as HelpScreen).OnDestroy = beginReadyPhaseManaged;
				}
			}
			
			// We need to delay this one frame
			StartCoroutine(sortNextUpdate());
		}
	}

	/** Actions performed everytime a new level is loaded */
	private void onLevelLoaded()
	{
		// Initializes all variables counting the number of every objct in the current
		// level
		Damsel[] damsels = FindObjectsOfType( typeof( Damsel ) ) as Damsel[];		
		_numberOfDamsels = damsels.Length;
		
		Breakable[] breakables = FindObjectsOfType(typeof( Breakable )) as Breakable[];
		_numberOfBreakables = breakables.Length;
		
		Cage[] cages = FindObjectsOfType( typeof( Cage ) ) as Cage[];
		_numberOfDamsels += (cages == null ? 0: cages.Length);
		
		Fire[] fires = FindObjectsOfType(typeof( Fire )) as Fire[];
		_numberOfFires = (fires == null? 0:fires.Length);
		
		TreasureCollider[] treasures = FindObjectsOfType(typeof( TreasureCollider )) as TreasureCollider[];
		_numberOfTreasures = (treasures == null? 0:treasures.Length);
		
		BlockFace[] blocks = FindObjectsOfType(typeof( BlockFace )) as BlockFace[];
		_numberOfBlocks = (blocks == null? 0: blocks.Length);
		
		_motors = FindObjectsOfType(typeof( Motor )) as Motor[];
		_numberOfMotors = (_motors == null? 0 : _motors.Length);
		
		_lasers = FindObjectsOfType(typeof( Laser )) as Laser[];
		_numberOfLasers = (_lasers == null? 0 : _lasers.Length);
		
		_bubbles = FindObjectsOfType(typeof( Bubble )) as Bubble[];
		_numberOfBubbles = (_bubbles == null? 0 : _bubbles.Length);
		
		if(_numberOfBubbles > 0) // Check that they don't try to rotate when map is created
		{
			for(int i = 0; i < _numberOfBubbles; i++)
			{
				if(_bubbles[i] != null)
					_bubbles[i].RotationAllowed = false;
			}
		}
		
		_panelSwitches = FindObjectsOfType(typeof( PanelSwitch )) as PanelSwitch[];
		_numberOfSwitches = (_panelSwitches == null? 0 : _panelSwitches.Length);
		
		// Finds the player in the scene
		// 
		// NOTE: this script supports just one player in the level - so if multiple
		// players are designed in the same level you just gotta write a new version
		// of LevelUpdater :)
		JumpPlayer[] players = FindSceneObjectsOfType(typeof( JumpPlayer )) as JumpPlayer[];
		if (players != null && players.Length > 0)
		{
			if (players.Length > 1)
				Debug.LogWarning("Somehow more than one player found in the Scene by LevelUpdater::onLevelLoaded() !");
			
			_thePlayer = players[0];
		}
		
		if (_thePlayer == null)
		{
			Debug.LogWarning("LevelUpdater could not find any player in the scene at onLevelLoaded() !");
		}
		else
		{
			_thePlayer.AnimChangesAllowed = false;
		}
		
		// Some hardwork is done here, but that's not possible to do at one instant in the current version of Unity:
		onLevelLoaded_Instant();
		_onLevelLoaded = false; // The rest of the hardwork is done in LateUpdate
	}
	
	private void onLevelLoaded_Instant()
	{
		SoundManager soundManager = SoundManager.Instance;
		soundManager.ClearAll();
		PlaysSoundsShared.Instance.Clear();

		soundManager.RegisterSound("treasure_collect", "01", Resources.Load("Audio/Treasure/Collected01") as AudioClip);
		soundManager.RegisterSound("GUI", "Button_Default", Resources.Load("Audio/GUI/Button_Default") as AudioClip);
		soundManager.RegisterSound("drBubble_laugh", "laugh01", Resources.Load("Audio/Bubble/DoctorLaugh01") as AudioClip);
		soundManager.RegisterSound("gui_getready", "01", Resources.Load("Audio/getready") as AudioClip);
		soundManager.RegisterSound("block_hit", "normal_collision", Resources.Load("Audio/Block/Lands01") as AudioClip);

		if(_numberOfBlocks > 0)
		{
			soundManager.RegisterSound("block_scream", "01", Resources.Load("Audio/Block/Scream01") as AudioClip);
			soundManager.RegisterSound("block_scream", "02", Resources.Load("Audio/Block/Scream02") as AudioClip);
			soundManager.RegisterSound("block_scream", "03", Resources.Load("Audio/Block/Scream03") as AudioClip);
		}
		if(_numberOfLasers > 0)
		{
			soundManager.RegisterSound("laser", "On", Resources.Load("Audio/Laser/LaserOn") as AudioClip);
		}
		if(_numberOfMotors > 0)
		{
			soundManager.RegisterSound("motor", "idle", Resources.Load("Audio/MotorLoop") as AudioClip);
		}
		if(_numberOfBubbles > 0)
		{
			soundManager.RegisterSound("drBubble", "helicopterLoop", Resources.Load("Audio/Bubble/HelicopterLoop") as AudioClip);
		}
	}

	private void onLevelLoaded_Late()
	{
		SoundManager soundManager = SoundManager.Instance;
		soundManager.RegisterSound("gui_fail", "01", Resources.Load("Audio/Fail/01") as AudioClip);
		soundManager.RegisterSound("gui_sucess", "01", Resources.Load("Audio/Sucess/clear") as AudioClip);
		soundManager.RegisterSound("gui_sucess_highscore", "gui_sucess_highscore", Resources.Load("Audio/Sucess/highScore") as AudioClip);
		soundManager.RegisterSound("gui_success_grade", "gui_success_grade", Resources.Load("Audio/Sucess/grade") as AudioClip);
		
		soundManager.RegisterSound("damsel_freed", "freed01", Resources.Load("Audio/Damsel/Free01") as AudioClip);
		soundManager.RegisterSound("damsel_freed", "freed02", Resources.Load("Audio/Damsel/Free02") as AudioClip);
		soundManager.RegisterSound("damsel_crushed", "crushed01", Resources.Load("Audio/Damsel/Crushed01") as AudioClip);
		soundManager.RegisterSound("damsel_help", "help01", Resources.Load("Audio/Damsel/Help01") as AudioClip);
		
		if(_numberOfBreakables > 0)
		{
			soundManager.RegisterSound("breakable", "break01", Resources.Load("Audio/Breakable_Break_01") as AudioClip);
		}
		if(_numberOfTreasures > 0)
		{
			soundManager.RegisterSound("treasure_break", "01", Resources.Load("Audio/Treasure/Breaks01") as AudioClip);
		}
		
		if (_numberOfBubbles > 0)
		{
			soundManager.RegisterSound("bubbleBounce", "01", Resources.Load("Audio/Bubble/Bounce01") as AudioClip);
			soundManager.RegisterSound("drBubble_hurt", "hurt01", Resources.Load("Audio/Bubble/DoctorHurt01") as AudioClip);
			soundManager.RegisterSound("drBubble_death", "death01", Resources.Load("Audio/Bubble/DoctorDeath01") as AudioClip);
			soundManager.RegisterSound("mine_spawn", "mine_spawn01", Resources.Load("Audio/BubbleMine/BubbleMineSpawn") as AudioClip);
			soundManager.RegisterSound("mine_growth", "mine_growth01", Resources.Load("Audio/BubbleMine/BubbleMineGrowth") as AudioClip);
			soundManager.RegisterSound("mine_growth", "mine_growth02", Resources.Load("Audio/BubbleMine/BubbleMineGrowth02") as AudioClip);
			soundManager.RegisterSound("mine_growth", "mine_growth03", Resources.Load("Audio/BubbleMine/BubbleMineGrowth03") as AudioClip);
			soundManager.RegisterSound("mine_death", "mine_death01", Resources.Load("Audio/BubbleMine/BubbleMineDeath") as AudioClip);
			soundManager.RegisterSound("projectile_spawn", "projectile_spawn01", Resources.Load("Audio/BubbleProjectile/BubbleProjectileSpawn") as AudioClip);
			soundManager.RegisterSound("projectile_spawn", "projectile_spawn02", Resources.Load("Audio/BubbleProjectile/BubbleProjectileSpawn02") as AudioClip);
			soundManager.RegisterSound("projectile_spawn", "projectile_spawn03", Resources.Load("Audio/BubbleProjectile/BubbleProjectileSpawn03") as AudioClip);
			soundManager.RegisterSound("projectile_death", "projectile_death01", Resources.Load("Audio/BubbleProjectile/BubbleProjectileDeath") as AudioClip);
			soundManager.RegisterSound("projectile_death", "projectile_death02", Resources.Load("Audio/BubbleProjectile/BubbleProjectileDeath02") as AudioClip);
			soundManager.RegisterSound("projectile_death", "projectile_death03", Resources.Load("Audio/BubbleProjectile/BubbleProjectileDeath03") as AudioClip);
		
			soundManager.RegisterSound("push", "push", Resources.Load("Audio/Bubble/Push") as AudioClip);
			soundManager.RegisterSound("push_rumble_loop", "push_rumble_loop", Resources.Load("Audio/Bubble/PushRumbleLoop") as AudioClip);

			
		}
		if(_numberOfSwitches > 0)
		{
			soundManager.RegisterSound("switches", "toggle", Resources.Load("Audio/PanelSwitchToggle") as AudioClip);
		}
		
		if(_numberOfFires > 0 || (_numberOfLasers > 0 && _thePlayer != null))
		{
			soundManager.RegisterSound("player", "dieByFire", Resources.Load("Audio/PlayerDiesByFire") as AudioClip);
		}
		
		if(_thePlayer != null)
		{
			soundManager.RegisterSound("player_jump", "Jump01", Resources.Load("Audio/Player/Jump01") as AudioClip);
			soundManager.RegisterSound("player_jump", "Jump02", Resources.Load("Audio/Player/Jump02") as AudioClip);
			soundManager.RegisterSound("player_jump", "Jump03", Resources.Load("Audio/Player/Jump03") as AudioClip);
			soundManager.RegisterSound("player_hitWall", "HitWall01", Resources.Load("Audio/Player/HitWall01") as AudioClip);
		}

		if(_numberOfFires > 0)
		{
			soundManager.RegisterSound("fire_extinguished", "extinguished01", Resources.Load("Audio/Fire/Extinguished01") as AudioClip);
		}

		if (_musicSource != null)
		{
			_musicSource._useVolume = 1.0f;
			_musicSource._usePitch = 1.0f;
			string backgroundMusic = LevelLoader._currentLevelMusic;
			if (backgroundMusic == "default")
			{
				if (_currentLevel % 15 == 14)
				{
					backgroundMusic = _bossLevelMusic;
				}
				else if (_levelMusics.Length > 0)
				{
					int numMusic = _levelMusics.Length;
					int levelChangeMusic = 5;
					int gotoIndex = (_currentLevel % (levelChangeMusic * numMusic)) / levelChangeMusic;
					backgroundMusic = _levelMusics[gotoIndex];
				}
			}
			
			backgroundMusic = string.Format("Audio/Music/{0}", backgroundMusic);
			AudioClip backgroundMusicClip = Resources.Load(backgroundMusic) as AudioClip;
			if (backgroundMusicClip == null)
				backgroundMusicClip = Resources.Load("Audio/Music/ooh-ah") as AudioClip;
			
			if (_musicSource._audioSource.clip == null || _musicSource._audioSource.clip != backgroundMusicClip)
			{
				_musicSource._audioSource.clip = backgroundMusicClip;
				bool alsoMute = PreviewLabs.PlayerPrefs.GetBool("musicMuteOption", false);

				if (backgroundMusicClip == null)
				{
					_musicSource.SetEnabled(false);
				}
				else
				{
					_musicSource.SetEnabled(true);
					_musicSource.SetLoop(true);
					TryStopMusic();

					if (alsoMute)
						return;
				}
			}
		}
	}

	private void beginReadyPhaseManaged()
	{
		if (_levelGraphics != null)
		{
			if (_levelGraphics.showNextHelp())
				_levelGraphics.OnHelpScreenClosed = beginReadyPhaseManaged;
			else
				StartCoroutine(beginReadyPhase());
		}
		else
		{
			StartCoroutine(beginReadyPhase());
		}
	}

	private IEnumerator beginReadyPhase()
	{
		foreach (FreeDamsel fd in _freeDamselEffects)
			fd.deactivate();

		ScoreSystem.GetInstance().TryDisableAll();


		_getReadyWasAborted = false;
		// Calibration runs alongside showing the ready object
		StartCoroutine(autoCalibrate());

		yield return StartCoroutine(showReadyObject());
		yield return StartCoroutine(delayedShowTaunt(1.0f));
	}

	private IEnumerator autoCalibrate()
	{
		if(GravityTumbler.IsUsingTilt)
		{
			_autoCalibrator = new AutoCalibration();
			_autoCalibrator._updatesPerSecond = 2;
			_autoCalibrator._timeToCalibrate = 4;
			yield return StartCoroutine( _autoCalibrator.Start() );

			if(!_getReadyWasAborted)
			{
				HandleAutoCalibData();
			}
		}
		else
		{
			yield return null;
		}
	}

	private void HandleAutoCalibData()
	{
		if	( _useAutoCalibration)
		{
			if 	(_autoCalibrator.HasBeenStabilLongEnough || _autoCalibrator.PercentageOfAliveTimeStabil > 0.8999f)
			{
				_savedCalibration = _autoCalibrator.LongestStableCalib;
				PreviewLabs.PlayerPrefs.SetFloat("calibratedGravityX", _savedCalibration.x);
				PreviewLabs.PlayerPrefs.SetFloat("calibratedGravityY", _savedCalibration.y);
				PreviewLabs.PlayerPrefs.SetFloat("calibratedGravityZ", _savedCalibration.z);
			}
		}
		
		GravityTumbler.CalibratedDown = _savedCalibration;
	}

	private IEnumerator delayedShowTaunt(float secs)
	{
		yield return new WaitForSeconds(secs); // to wait for the getready obj. first
		if(_getReadyWasAborted)
		{
			_getReadyWasAborted = false;
		}
		else
		{
			_taunt.Show();
		}
	}
	
	private IEnumerator showReadyObject()
	{
		// Disable pause-button temporarily !
		Pause.SetButtonEnabled(false);
		
		_scoreCounter.SetActiveRecursively(false);
		
		_parDisplay.Hide();
		
		_gravityTumbler.SleepAll();
		yield return new WaitForSeconds(0.6f);
		
		// Show ready object !
		
		CancellableFadeSprite cfs = _readyObject.GetComponent< CancellableFadeSprite >();
		if(cfs == null)
		{
			_readyObject.SetActiveRecursively(true);
		}
		else
		{
			Vector3 screenCenter = Vector3.zero;
			
			Camera[] Cameras = FindSceneObjectsOfType(typeof( Camera )) as Camera[];
			if(Cameras != null && Cameras.Length > 0)
			{
				Camera active = null;
				for(int i = 0; i < Cameras.Length; i++)
				{
					Camera thisCam = Cameras[i];
					
					if(thisCam != null && string.Compare(thisCam.name.Trim().ToLower(), "main camera") == 0 && thisCam.enabled)
					{
						active = thisCam;
						break;
					}
				}
				
				if(active != null)
				{
					screenCenter = new Vector3(
						Screen.width * 0.5f,
					   Screen.height * 0.5f,
					   0.0f);
					screenCenter = active.ScreenToWorldPoint(screenCenter);
					screenCenter.z -= 1.0f;
				}
				else
				{
					Debug.LogWarning("LevelUpdater failed to find the camera to perform center-query for GetReady-object !");
				}
			}
			cfs.WhenDone = onLevelStart;
			cfs.show(screenCenter);
			
			if(_bubbles == null || _bubbles.Length == 0) 
			// if there's no helicopter AI then it should be safe to play this gui - in this case, the bubble will walk in with the voiceover.
			{
				PlaysSounds ps = _readyObject.GetComponent<PlaysSounds>();
				ps.PlaySound();
			}
		}
	}

	/** Update all static elements to ordered */
	private IEnumerator sortNextUpdate()
	{
		yield return null;

		SpriteLoader.sortDrawingOrder(false);
		_playerDiesByFire.gameObject.active = false;
		_playerLevelClear.hide();
		_successScreen.gameObject.SetActiveRecursively(false);
		_failureScreen.gameObject.SetActiveRecursively(false);
		
		if (Pause.isPaused == false)
			_pauseMenu.SetActiveRecursively(false);
	}
	
	/** When the player presses back, on the Getready - aborts getready (so that it doesn't
	 *	trigger the panelswitches etc.)
	*/
	private void onLevelStart()
	{
		_getReadyWasAborted = true;

		StopCoroutine("delayedShowTaunt");
		
		if(_taunt != null)
			_taunt.Hide();
		
		if(GravityTumbler.IsUsingTilt && _autoCalibrator != null)
		{
			_autoCalibrator.Stop();
			StopCoroutine("autoCalibrate");
			HandleAutoCalibData();
		}
		
		// Update gui
		_readyObject.SetActiveRecursively(false);
		if (_levelGraphics != null && _levelGraphics._helpScreen == "Damsels")
		{
			_gravityTumbler.enabled = false;
			_vectorDragger.Disable(true);
		}
		else
		{
			_gravityTumbler.enabled = true;
		}
		// Allow pausing now
		Pause.isPausable = true;

		TryPlayResumeMusic();

		// Show score
		if (_scoreCounter != null)
			_scoreCounter.SetActiveRecursively(true);
		
		// Show par
		if(_parDisplay != null)
			_parDisplay.Show(0, _currentPar);
		
		_gravityTumbler.init();
		_gravityTumbler.defaultGravity();
		_gravityTumbler.Awake();
		
		_treasuresCollected = 0;
		
		Pause.SetButtonEnabled(true);
		_scoreCounter.SetActiveRecursively(true);
		
		if(_thePlayer != null)
		{
			_thePlayer.AnimChangesAllowed = true;
		}

		if(_numberOfBubbles > 0)
		{
			for(int i = 0; i < _numberOfBubbles; i++)
			{
				if(_bubbles[i] != null)
					_bubbles[i].RotationAllowed = true;
			}
		}

		if(_motors != null)
		{
			foreach(Motor m in _motors)
			{
				if (m == null)
					continue;
				m.setOn(false);
			}
		}

		SpriteLoader.sortDrawingOrder(false);
		
		Messenger.Broadcast(LEVEL_START_EVENT);
	}

	public void TryPlayResumeMusic()
	{
		if (_musicSource != null && _musicSource.enabled && !_musicSource.isPlaying)
		{
			_musicSource.SetEnabled(true);
			if (!_musicSource.isPlaying)
				_musicSource.Play(); // Play it !
		}
	}
	
	public void TryStopMusic()
	{
		if (_musicSource != null && _musicSource.enabled && _musicSource.isPlaying)
		{
			_musicSource.SetEnabled(false);
		}
	}
	
	public void TryPauseMusic()
	{
		if (_musicSource != null && _musicSource.enabled && _musicSource.isPlaying)
		{
			_musicSource.Pause();
		}
	}

	public void ToggleSlowMusic(bool isSlow)
	{
		_slowingMusicDown = isSlow;
	}
	
	public void init()
	{
		_treasuresCollected = 0;

		GravityTumbler.EmptyCorrecters();
		_gravityTumbler.defaultGravity();
		_gravityTumbler.enabled = false;
		_gravityTumbler.Sleep();
		
		_failureScreen.gameObject.SetActiveRecursively(false);
		_successScreen.gameObject.SetActiveRecursively(false);
		
		_isLevelClearable = false;
		
		ScoreSystem.GetInstance().SetShowing(true);
		ScoreSystem.GetInstance().Score = 0;
		
		Time.timeScale = 1.0f;
		Time.fixedDeltaTime = _defaultFixedTimeScale;
		
		_readyObject.SetActiveRecursively(false);
		
		Pause.isPausable = false;
		Pause.unpause();
		
		ClickableItem.ignore = false;
		ButtonClicker.ignore = false;
		
		// Prepare pause high score
		int highScore = SaveSystem.getHighScore(_currentLevelCollectionKey, _currentLevel);
		_pauseHighScoreCounter.text = highScore.ToString();
		
		_playsSoundScript = GetComponent<PlaysSounds>();
	}
}
