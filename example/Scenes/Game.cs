// The game scene: the level loader with a prefab for each level object type, and the screens and
// players that a level uses.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	// The prefab files LevelLoader.setupPrefabsFromFile asks for under Assets/_LevelObjects/.
	static readonly Dictionary<LevelObjectType, string> PrefabFiles = new Dictionary<LevelObjectType, string>
	{
		{ LevelObjectType.BLOCK, "Block" }, { LevelObjectType.DAMSEL, "Damsel" }, { LevelObjectType.PLAYER, "Player" },
		{ LevelObjectType.SOLID, "Solid" }, { LevelObjectType.TREASURE, "Treasure" }, { LevelObjectType.BREAKABLE, "Breakable" },
		{ LevelObjectType.HINGE, "Hinge" }, { LevelObjectType.FIRE, "Fire" }, { LevelObjectType.KEY, "Key" },
		{ LevelObjectType.CAGE, "Cage" }, { LevelObjectType.LEVEL_COLLISION_GRAPHICS, "_Graphics/LevelGraphics" },
		{ LevelObjectType.WALLPAPER, "_Graphics/Wallpaper" }, { LevelObjectType.LASER, "Laser" },
		{ LevelObjectType.PANEL_SWITCH, "PanelSwitch" }, { LevelObjectType.MOTOR, "Motor" }, { LevelObjectType.BUBBLE, "Bubble" },
		{ LevelObjectType.BACKGROUND_OBJECT, "_Graphics/BackgroundObject" },
	};

	// The help screens the levels name (GeneratedLevels: "introduction" and the "firstXxx" topics).
	static readonly string[] HelpScreens = { "introduction", "firstTilting", "firstHinges", "firstBreakable", "firstLasers",
		"firstSwitch", "firstBoss", "firstCages", "firstMotors", "firstFire" };

	/// <summary>
	/// Keyed by resource path, or by "particle " plus a sprite name for emitter particles. Being
	/// static, it outlives each build of the game scene, so a rebuilt scene reuses the same assets.
	/// </summary>
	static readonly Dictionary<string, GameObject> assetCache = new Dictionary<string, GameObject>();

	/// <summary>An asset built once per program start (an engine reset destroys it).</summary>
	static GameObject Cached(string key, Func<GameObject> build)
	{
		GameObject go;
		// Rebuilds when the key is missing or the stored object tests false, as a destroyed or
		// null UnityEngine object does. A build that returns null is stored as null and is tried
		// again on the next call.
		if (!assetCache.TryGetValue(key, out go) || !go)
			assetCache[key] = go = build();
		return go;
	}

	/// <summary>An asset served at a resource path.</summary>
	static GameObject Resource(string path, Func<GameObject> build)
	{
		// The build runs only on the first call (or after the asset is gone), but the registration
		// below repeats on every call, so each game scene build registers the path again.
		GameObject go = Cached(path, build);
		// A null build, such as a level object type with no prefab, leaves the path unregistered.
		if (go)
			Resources.Register(path, go);
		return go;
	}

	static void Game()
	{
		Common();
		// Looks the camera up by name, so this must come after whatever creates "Main Camera";
		// GameObject.Find returns null when no active object has that name.
		Add<CameraShake>(GameObject.Find("Main Camera"));
		GameResources();

		// One emitter per ParticleSystemType value, in the order Enum.GetValues gives (by
		// underlying value). Each is named by ParticleSprite and parented under this manager's
		// transform.
		ParticleSystemManager particles = Add<ParticleSystemManager>(Obj("ParticleSystems"), m =>
			m._emitters = ((ParticleSystemType[])Enum.GetValues(typeof(ParticleSystemType))).Select(t => Emitter(ParticleSprite(t), m.transform)).ToArray());
		// A separate emitter under the same parent but not in _emitters; only LevelUpdater gets
		// it, through _savedDamselEffect.
		CachedParticleEmitter savedDamselEffect = Emitter("savedDamselParticle", particles.transform);

		GameObject music = Obj("Music");
		PlaysSoundsAdvanced musicSource = Add<PlaysSoundsAdvanced>(music, s => s._soundType = PlaysSounds.SoundType.MUSIC);
		// The filter shares the music object with its player and is handed to LevelUpdater as
		// _musicAudioFilter.
		AudioLowPassFilter musicFilter = Add<AudioLowPassFilter>(music);
		Add<GUISound>(Obj("GUISound"));

		// The pause dialog, built before Pause so that the back key that pauses does not reach its exit button.
		GameObject pauseDialog = Obj("PauseMenu", null, 0f, 0f, -7f);
		Sprite(pauseDialog, "dialogPause")._drawLayer = 60;
		TextMesh pauseHighScore = Text(pauseDialog.transform, "HighScore", "0", 0f, 1.5f);
		Button<UnpauseButton>(pauseDialog.transform, "Unpause", "buttonUnpause", -2f, -1f);
		RetryButton pauseRetry = Button<RetryButton>(pauseDialog.transform, "Retry", "buttonRetry", 0f, -1f);
		Button<LevelMenuExitButton>(pauseDialog.transform, "Exit", "buttonMenu", 2f, -1f)._useFading = true;
		// Hidden until Pause shows it. Pause's _defaultPosition below repeats this dialog's
		// position (0, 0, -7).
		pauseDialog.SetActive(false);
		GameObject pauseButton = Obj("PauseButton", null, 6.7f, 4.3f, -6f);
		// A 0.9 by 0.9 box; the Button helper's boxes are 1.2.
		Box(pauseButton, 0.9f, 0.9f);
		Sprite(pauseButton, "buttonPause")._drawLayer = 50;
		Add<PauseButton>(pauseButton);
		Add<Pause>(Obj("Pause"), p =>
		{
			p._pauseDialog = pauseDialog;
			p._pauseButton = pauseButton;
			p._defaultPosition = new Vector3(0f, 0f, -7f);
		});

		GameObject controls = Obj("Controls");
		// The arrow child is the dragger's visual object. The dragger and the tumbler below are
		// the two control objects LevelUpdater is given.
		GameObject dragger = Obj("VectorDragger", controls.transform);
		GameObject arrow = Obj("Arrow", dragger.transform);
		Sprite(arrow, "laserBeam", SpriteLayer.MAIN)._drawLayer = 40;
		VectorDragger vectorDragger = Add<VectorDragger>(dragger, d => d._visualObject = arrow);
		GravityTumbler tumbler = Add<GravityTumbler>(Obj("GravityTumbler", controls.transform), g =>
		{
			g._gravityScale = 1f;
			g._rotationDelta = 1f;
		});

		GameObject scoreCounter = Obj("ScoreCounter", null, -5.5f, 4.3f, -6f);
		TextMesh counter = Label(scoreCounter.transform, "Score", "0");
		Add<ScoreSystem>(scoreCounter, s => s.Counter = counter);

		GameObject par = Obj("ParDisplay", null, 0f, 4.3f, -6f);
		TextMesh parText = Label(par.transform, "Par", "0", 0.5f);
		TextMesh jumpsText = Label(par.transform, "Jumps", "0", -0.5f);
		// Pinned to the top edge, 40 pixels down. Positioning on start is switched off for this
		// object.
		Add<PositionPixelsFromEdge>(par, p =>
		{
			p.YAlign = PositionPixelsFromEdge.YAlignment.TOP;
			p.Offset = new Vector2(0f, -40f);
			p.ExecuteScreenPositioningOnStart = false;
		});
		ParDisplay_Fixed parDisplay = Add<ParDisplay_Fixed>(par, p =>
		{
			p._text = parText;
			p._caption = jumpsText;
		});

		// One counter is shared by the success screen, the failure screen and the skip button.
		TreasureCounter treasureCounter = TreasureCounterObject();
		Add<KnockbackEffect>(Obj("KnockbackEffect"));

		GameObject taunt = Obj("Taunt", null, 0f, 2.5f, -6f);
		TextMesh tauntText = Label(taunt.transform, "Text");
		Add<TauntCaption>(taunt, t =>
		{
			t._text = tauntText;
			t._fadeInTime = 0.3f;
			t._enlargedXScale = 2f;
			t._adjectives = new[] { "sticky", "bubbly", "nasty", "gooey" };
		});
		// Hidden from the start. LevelUpdater still gets its TauntCaption, since GetComponent also
		// finds components on inactive objects.
		taunt.SetActive(false);

		GameObject ready = Obj("GetReady", null, 0f, 0f, -6f);
		// Fades in over 0.3 s, starts fading out at 1.2 s and ends at 1.6 s; the failure marker
		// uses the same pattern with 0.3, 1.5 and 2.
		Add<CancellableFadeSprite>(ready, s =>
		{
			s._spriteName = "getReadyGo";
			s._spriteManagerLayer = SpriteLayer.GUI;
			s._startAnimation = "show";
			s._drawLayer = 70;
			s._fadeInDuration = 0.3f;
			s._fadeOutStartTime = 1.2f;
			s._endTime = 1.6f;
		});
		AudioSource readySource = Add<AudioSource>(ready);
		Add<PlaysSounds>(ready, s =>
		{
			s._soundCategory = "gui_getready";
			s._createAudioSource = false;
			// Plays through this object's own AudioSource instead of creating one.
			s._audioSource = readySource;
		});

		// Four effects, FreeDamsel1 to FreeDamsel4, each with the matching sprite freeDamsel1 to
		// freeDamsel4.
		FreeDamsel[] freeDamsels = Enumerable.Range(1, 4).Select(FreeDamselObject).ToArray();
		PlayerDiesByFire diesByFire = Add<PlayerDiesByFire>(WithSprite(Obj("PlayerDiesByFire", null, 0f, 0f, -2f), "player", SpriteLayer.MAIN), p =>
		{
			p._startDelay = 0.5f;
			p._jumpForce = 8f;
			p._jumpDrag = 20f;
		});
		GameObject clear = WithSprite(Obj("PlayerLevelClear", null, 0f, 0f, -2f), "player", SpriteLayer.MAIN);
		// The smoke is a child of the level clear player and is handed to it as _smoke.
		GameObject smoke = WithSprite(Obj("Smoke", clear.transform), "smoke", SpriteLayer.MAIN);
		PlayerLevelClear levelClear = Add<PlayerLevelClear>(clear, p =>
		{
			p._smoke = smoke;
			p._shakeAmount = 0.1f;
			p._startYVelocity = 2f;
			p._startDelay = 0.5f;
			p._diveLength = 0.5f;
			p._growAmount = 1f;
			p._approachLength = 1f;
			p._zRotationScale = 30f;
			p._scaleTarget = 3f;
		});

		var success = SuccessScreenObject(treasureCounter);
		var failure = FailureScreenObject(treasureCounter);
		JumpsDisplay jumps = JumpsDisplayObject();

		GameObject swipe = Obj("Swipe", null, 0f, 0f, -9f);
		// The swipe gets the highest draw layer (90) and the nearest z (-9) set in this scene.
		Sprite(swipe, "transition")._drawLayer = 90;
		EasySprite border = Sprite(Obj("Border", swipe.transform), "blackBorder");
		Add<Swipe>(swipe, s =>
		{
			s._fadeTime = 0.3f;
			s._colors = new[] { Color.black };
			s._blackBorders = new[] { border };
		});

		GameObject updaterObject = Obj("LevelUpdater");
		Add<PlaysSounds>(updaterObject, s =>
		{
			s._soundCategory = "player";
			s._fetchRandomSoundFromCat = false;
		});
		// The hub of the scene: every screen, effect and control built above is wired into it, so
		// it must be added after all of them.
		LevelUpdater updater = Add<LevelUpdater>(updaterObject, u =>
		{
			u._gravityTumbler = tumbler;
			u._vectorDragger = vectorDragger;
			u._successScreen = success.Item1;
			u._pauseMenu = pauseButton;
			u._scoreCounter = scoreCounter;
			u._failureScreen = failure.Item1;
			u._readyObject = ready;
			u._savedDamselEffect = savedDamselEffect;
			u._musicAudioFilter = musicFilter;
			u._playerDiesByFire = diesByFire;
			u._playerLevelClear = levelClear;
			u._freeDamselEffects = freeDamsels;
			// An empty array is given, not left null.
			u._crushedDamselEffects = new GameObject[0];
			u._pauseHighScoreCounter = pauseHighScore;
			u._taunt = taunt.GetComponent<TauntCaption>();
			u._parDisplay = parDisplay;
			u._jumpsDisplay = jumps;
			u._musicSource = musicSource;
			u._levelMusics = new[] { "level1", "level2" };
			u._bossLevelMusic = "boss";
		});
		// The buttons were built before the updater existed, so their back references are filled
		// in here, after the fact.
		pauseRetry._levelUpdater = updater;
		// Of each screen's Retry, Next/Skip and Menu buttons, only the Retry ones have a
		// RetryButton; the filter drops the rest.
		foreach (RetryButton b in success.Item2.Concat(failure.Item2).Select(o => o.GetComponent<RetryButton>()).Where(b => b != null))
			b._levelUpdater = updater;
		// Passing true also finds buttons on inactive children.
		success.Item1.GetComponentsInChildren<NextLevelButton>(true).ToList().ForEach(b => b._levelUpdater = updater);
		failure.Item1.GetComponentsInChildren<SkipButton>(true).ToList().ForEach(b => b._levelUpdater = updater);
		failure.Item1._levelUpdater = updater;

		GameObject loader = Obj("LevelLoader");
		var types = (LevelObjectType[])Enum.GetValues(typeof(LevelObjectType));
		// Builds one prefab per LevelObjectType, at a path under Assets/_LevelObjects. For
		// example, HINGE gives Assets/_LevelObjects/Hinge.prefab and WALLPAPER gives
		// Assets/_LevelObjects/_Graphics/Wallpaper.prefab. PrefabFiles must hold every enum value,
		// or the lookup throws KeyNotFoundException.
		var prefabs = types.Select(t =>
		{
			GameObject prefab = Resource("Assets/_LevelObjects/" + PrefabFiles[t] + ".prefab", () =>
			{
				// BasicPrefab handles seven types and returns null for the rest, which then go to
				// MorePrefab; a type neither knows yields null.
				Transform p = BasicPrefab(t) ?? MorePrefab(t);
				return p != null ? p.gameObject : null;
			});
			return prefab != null ? prefab.transform : null;
		}).ToArray();
		Add<LevelLoader>(loader, l =>
		{
			// The two arrays are parallel: a null entry in prefabs stands for a type with no
			// prefab.
			l._typeIndices = types;
			l._prefabsForTypesIndices = prefabs;
		});
	}

	/// <summary>The resources the game scene's scripts load: score pop-ups, help screens and the floor clear.</summary>
	static void GameResources()
	{
		// Pop-ups at the paths Scores/Score_200 through Scores/Score_2000, each using the sprite
		// of the same number (for example score500). Each lambda captures its own iteration's
		// score.
		foreach (int score in new[] { 200, 500, 1000, 2000 })
			Resource("Scores/Score_" + score, () =>
			{
				GameObject go = Asset("Score_" + score);
				Sprite(go, "score" + score, SpriteLayer.MAIN)._drawLayer = 30;
				Add<Score>(go, s =>
				{
					s.targetScale = 1.5f;
					s.scalingSpeed = 1f;
					s.maxSecondsPaused = 1f;
					s.movingSpeed = 1f;
				});
				return go;
			});
		// Served at HelpScreens/<topic>, with the topic as the text. firstTilting gets
		// TiltHelpScreen and its two buttons; every other topic gets a plain HelpScreen.
		foreach (string help in HelpScreens)
			Resource("HelpScreens/" + help, () =>
			{
				GameObject go = Asset("HelpScreen_" + help);
				go.transform.position = new Vector3(0f, 0f, -8f);
				Sprite(go, "helpScreen")._drawLayer = 80;
				Text(go.transform, "Topic", help);
				if (help == "firstTilting")
					TiltChoice(go);
				else
					Add<HelpScreen>(go);
				return go;
			});
		// The builder is passed as a method group, so FloorClear runs only when the cache has no
		// live copy.
		Resource("FloorClear/Default", FloorClear);
	}

	/// <summary>The tilting help: it asks for the control method (tilt or draw) and closes once one is chosen.</summary>
	static void TiltChoice(GameObject go)
	{
		SendMessageButton tilt = Button<SendMessageButton>(go.transform, "Tilt", "buttonTilt", -1.5f, -1.5f);
		SendMessageButton draw = Button<SendMessageButton>(go.transform, "Draw", "buttonDraw", 1.5f, -1.5f);
		// These message strings are what each button sends when clicked.
		tilt._message = "ClickedTilt";
		draw._message = "ClickedDraw";
		PlaysSounds sound = Add<PlaysSounds>(go, p => p._soundCategory = "GUI");
		Add<TiltHelpScreen>(go, h =>
		{
			// The ScaleAnimation components, not the buttons themselves, are what the help screen
			// keeps.
			h._tiltButton = Add<ScaleAnimation>(tilt.gameObject, a => a._maxOffset = 0f);
			h._drawButton = Add<ScaleAnimation>(draw.gameObject, a => a._maxOffset = 0f);
			h._soundPlayer = sound;
		});
	}

	static GameObject FloorClear()
	{
		GameObject go = Asset("FloorClear");
		go.transform.position = new Vector3(0f, 0f, -8f);
		Sprite(go, "floorClearBackground")._drawLayer = 80;
		GameObject star = WithSprite(Obj("Star", go.transform), "cutsceneObject");
		GameObject floorCaption = Label(go.transform, "FloorCaption", "FLOOR", 0f, 1f).gameObject;
		GameObject clearCaption = Label(go.transform, "ClearCaption", "CLEAR", 0f, -1f).gameObject;
		GameObject doctor = WithSprite(Obj("Doctor", go.transform), "cutsceneDoctor");
		doctor.GetComponent<EasySprite>()._initSpriteAtStart = false;
		// The doctor starts at (-8, 3), moves to the centre turning 90 per second, then leaves for
		// (8, -3) hidden. These keyframes are matched by index to the times 0, 2 and 4 below.
		Add<CutsceneMovingObject>(doctor, c => c._keyframes = new[]
		{
			new CutSceneObjectInfo { _targetPosition = new Vector2(-8f, 3f) },
			new CutSceneObjectInfo { _targetPosition = new Vector2(0f, 0f), _rotationSpeed = 90f },
			new CutSceneObjectInfo { _targetPosition = new Vector2(8f, -3f), _visibility = false },
		});
		PlaysSounds sound = Add<PlaysSounds>(go, s => s._soundCategory = "floorclear");
		Add<FloorClearScreen>(go, f =>
		{
			f._soundPlayer = sound;
			f._keyframeTimes = new[] { 0f, 2f, 4f };
			// Later than the last keyframe at 4.
			f._gotoMenuAtTime = 8f;
			f._bgStar = star;
			f._floorCaption = floorCaption;
			f._clearCaption = clearCaption;
		});
		return go;
	}

	/// <summary>A cached particle emitter of a sprite, under the particle systems.</summary>
	static CachedParticleEmitter Emitter(string sprite, Transform parent)
	{
		// The "particle " prefix keeps these keys apart from resource paths. Emitters with the
		// same sprite share one particle asset.
		GameObject particle = Cached("particle " + sprite, () =>
		{
			GameObject p = Asset(sprite);
			Sprite(p, sprite, SpriteLayer.MAIN, "once")._drawLayer = 25;
			Add<CachedParticle>(p, c =>
			{
				c._minLifeTime = 0.3f;
				c._maxLifeTime = 0.5f;
				c._minSpeed = new Vector2(-1f, 1f);
				c._maxSpeed = new Vector2(1f, 2f);
				c._rotationSpeed = 90f;
				c._minScale = 0.5f;
				c._maxScale = 1f;
				c._fadeOutTime = 0.2f;
			});
			return p;
		});
		CachedParticleEmitter emitter = Emitter(parent, sprite, particle, 4, 3, 1f, false);
		// Turns 120 each emit.
		emitter._rotationWithEachEmit = 120f;
		return emitter;
	}

	static string ParticleSprite(ParticleSystemType type)
	{
		// Two types have sprite names that do not follow the rule below.
		switch (type)
		{
			case ParticleSystemType.LEVEL_GRADE_APPEARS:
				return "starParticle";
			case ParticleSystemType.BUBBLE_BURST:
				return "bubbleBurstParticle";
		}
		// Other names are camel-cased and given a suffix: DUST becomes "dustParticle". Under this
		// rule BUBBLE_BURST would have given "bubbleBurstParticle" too, and LEVEL_GRADE_APPEARS
		// would have given "levelGradeAppearsParticle" instead of "starParticle".
		string[] words = type.ToString().ToLowerInvariant().Split('_');
		return words[0] + string.Concat(words.Skip(1).Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1))) + "Particle";
	}

	static GameObject WithSprite(GameObject go, string sprite, SpriteLayer layer = SpriteLayer.GUI)
	{
		// Fixes draw layer 60 and returns the object, so it can wrap an Obj call inline.
		Sprite(go, sprite, layer)._drawLayer = 60;
		return go;
	}

	/// <summary>A clickable button: a box that ButtonClicker's rays hit, a sprite, and the button script.</summary>
	static T Button<T>(Transform parent, string name, string sprite, float x, float y) where T : ClickableButton
	{
		GameObject go = Obj(name, parent, x, y, -0.5f);
		Box(go, 1.2f, 1.2f);
		// Draw layer 65 is above the dialogs' 60, which these buttons sit on.
		Sprite(go, sprite)._drawLayer = 65;
		// Every button made here runs in Realtime time mode.
		return Add<T>(go, b => b._timeMode = ClickableButton.TimeMode.Realtime);
	}

	static TreasureCounter TreasureCounterObject()
	{
		GameObject go = Obj("TreasureCounter", null, 0f, 3.5f, -6.5f);
		Sprite(go, "treasureIcon")._drawLayer = 66;
		TextMesh text = Label(go.transform, "Count", "0", 1f);
		PlaysSounds tick = Add<PlaysSounds>(go, s => s._soundCategory = "treasure_collect");
		return Add<TreasureCounter>(go, c =>
		{
			// Right-aligned, 150 pixels in from the edge.
			c.XAlign = PositionPixelsFromEdge.XAlignment.RIGHT;
			c.Offset = new Vector2(-150f, 0f);
			c._text = text;
			c._soundPlayer = tick;
			c._timeBeforeClosing = 2f;
			c._slideTime = 0.3f;
			c._countDelay = 0.5f;
			c._countInterval = 0.05f;
			c._upScaleAlpha = 0.3f;
			c._hideAfterTicks = true;
		});
	}

	/// <summary>
	/// k runs 1 to 4 from the Range above.
	/// </summary>
	static FreeDamsel FreeDamselObject(int k)
	{
		GameObject go = WithSprite(Obj("FreeDamsel" + k, null, 0f, 0f, -2f), "freeDamsel" + k, SpriteLayer.MAIN);
		PlaysSoundsAdvanced sound = Add<PlaysSoundsAdvanced>(go);
		TrailRenderer trail = Add<TrailRenderer>(go, t => t.time = 0.3f);
		return Add<FreeDamsel>(go, f =>
		{
			f._soundPlayer = sound;
			f._trailRenderer = trail;
			f._posePause = 0.5f;
			f._startVelocity = 4f;
			f._acceleration = 10f;
			f._rotationSpeed = 90f;
			f._jumpUpGravity = 10f;
		});
	}

	/// <summary>The success screen with its dialog (score, high score, specials, grade, buttons); also its buttons.</summary>
	static Tuple<SuccessScreen, GameObject[]> SuccessScreenObject(TreasureCounter treasureCounter)
	{
		GameObject go = Obj("SuccessScreen", null, 0f, 0f, -7f);
		GameObject dialog = Obj("Dialog", go.transform);
		Sprite(dialog, "dialogSuccess")._drawLayer = 60;
		TextMesh score = Label(dialog.transform, "Score", "0", 0f, 1f);
		TextMesh highScore = Label(dialog.transform, "HighScore", "0", 0f, 0.5f);
		WithSprite(Obj("OneJumpSpecial", Obj("Special", dialog.transform, -2f, 1f).transform), "oneJumpSpecial");
		WithSprite(Obj("New high score", dialog.transform, 2f, 1f), "newHighScore");
		GameObject grade = Obj("Grade", dialog.transform, 0f, 2f);
		// Three stars at x -1, 0 and 1 (i - 1), handed to LevelGrade in that order as grades 1 to
		// 3.
		EasySprite[] stars = Enumerable.Range(0, 3).Select(i => Sprite(Obj("Star" + (i + 1), grade.transform, i - 1f, 0f), "gradeStar")).ToArray();
		PlaysSoundsAdvanced gradeSound = Add<PlaysSoundsAdvanced>(grade);
		LevelGrade levelGrade = Add<LevelGrade>(grade, g =>
		{
			g._grade1 = stars[0];
			g._grade2 = stars[1];
			g._grade3 = stars[2];
			g._soundPlayer = gradeSound;
			g._dramaticGradeAppearInterval = 0.3f;
		});
		var buttons = new GameObject[]
		{
			Button<RetryButton>(dialog.transform, "Retry", "buttonRetry", -2f, -1.5f).gameObject,
			Button<NextLevelButton>(dialog.transform, "Next", "buttonNext", 0f, -1.5f).gameObject,
			Button<GotoSceneButton>(dialog.transform, "Menu", "buttonMenu", 2f, -1.5f).gameObject,
		};
		// buttons[2] is the Menu button, so that button goes to the "menu" scene.
		buttons[2].GetComponent<GotoSceneButton>()._sceneName = "menu";
		PlaysSounds clearSound = Add<PlaysSounds>(go, s => s._soundCategory = "gui_sucess");
		Add<PlaysSoundsAdvanced>(go);
		SuccessScreen screen = Add<SuccessScreen>(go, s =>
		{
			s._clearSound = clearSound;
			s._showingPosition = new Vector3(0f, 0f, -7f);
			s._levelGrade = levelGrade;
			s._successDialog = dialog;
			s._scoreCounter = score;
			s._newHighScoreIndicator = highScore.gameObject;
			s._highScoreCounter = highScore;
			s._showDelay = 0.5f;
			s._specialsShowDelay = 0.5f;
			s._fadeTimeSeconds = 0.3f;
			s._treasureCounter = treasureCounter;
			s._showTreasureDelay = 1f;
		});
		// The buttons come back in the order Retry, Next, Menu for the caller's wiring.
		return Tuple.Create(screen, buttons);
	}

	/// <summary>The failure screen with its marker, caption and dialog (retry, skip, buy treasures, menu); also its buttons.</summary>
	static Tuple<FailureScreen, GameObject[]> FailureScreenObject(TreasureCounter treasureCounter)
	{
		GameObject go = Obj("FailureScreen", null, 0f, 0f, -7f);
		FadeInOutSprite marker = Add<FadeInOutSprite>(Obj("FailMarker", go.transform), s =>
		{
			s._spriteName = "failMarker";
			s._spriteManagerLayer = SpriteLayer.GUI;
			s._startAnimation = "show";
			s._drawLayer = 70;
			s._fadeInDuration = 0.3f;
			s._fadeOutStartTime = 1.5f;
			s._endTime = 2f;
		});
		GameObject dialog = Obj("Dialog", go.transform);
		Sprite(dialog, "dialogFailure")._drawLayer = 60;
		Transform caption = Label(dialog.transform, "Caption", "FAILURE", 0f, 1.5f).transform;
		SendMessageButton buy = Button<SendMessageButton>(dialog.transform, "BuyTreasures", "treasurePack", 0f, 0.2f);
		buy._message = "BuyTreasuresClicked";
		// Made at the root and moved under the skip button once that exists. Setting
		// transform.parent keeps the tag's world position.
		GameObject priceTag = Obj("PriceTag", null, 0f, -0.8f);
		Label(priceTag.transform, "Price");
		SkipButton skip = Button<SkipButton>(dialog.transform, "Skip", "buttonSkip", 0f, -1.5f);
		priceTag.transform.parent = skip.transform;
		skip._buyTreasuresButton = buy;
		skip._priceTag = priceTag;
		skip._treasureCounter = treasureCounter;
		skip._errorShakeTime = 0.5f;
		skip._errorShakeFactor = 0.1f;
		// In the order Retry, Skip, Menu. The skip button is the one already built above, not a
		// new one.
		var buttons = new GameObject[]
		{
			Button<RetryButton>(dialog.transform, "Retry", "buttonRetry", -2f, -1.5f).gameObject,
			skip.gameObject,
			MenuButton(dialog.transform),
		};
		Add<PlaysSoundsAdvanced>(go);
		FailureScreen screen = Add<FailureScreen>(go, s =>
		{
			s._showingPosition = new Vector3(0f, 0f, -7f);
			s._failureMarker = marker;
			s._failureDialog = dialog;
			s._failureCaption = caption;
			s._treasureCounter = treasureCounter;
			s._slowMotionTimeScale = 0.3f;
		});
		return Tuple.Create(screen, buttons);
	}

	static GameObject MenuButton(Transform dialog)
	{
		// Placed in the same slot (2, -1.5) that the success screen's menu button uses.
		LevelMenuExitButton exit = Button<LevelMenuExitButton>(dialog, "Menu", "buttonMenu", 2f, -1.5f);
		exit._useFading = true;
		return exit.gameObject;
	}

	static JumpsDisplay JumpsDisplayObject()
	{
		GameObject go = Obj("JumpsDisplay", null, 0f, -3f, -7.5f);
		TextMesh jumps = Label(go.transform, "Jumps", "0", -0.5f);
		TextMesh par = Label(go.transform, "Par", "0", 0.5f);
		// Three empty markers at the positions given, under the display.
		Obj("oneNumber", go.transform, -0.5f);
		Obj("twoNumbers", go.transform, -0.6f);
		Obj("threeNumbers", go.transform, -0.7f);
		return Add<JumpsDisplay>(go, d =>
		{
			d._text = jumps;
			d._parText = par;
			d._growHalfTime = 0.3f;
			d._scaleOffset = 0.2f;
			d._offsetWhenShowing = 0f;
			d._totalDisplayTime = 8f;
		});
	}
}
