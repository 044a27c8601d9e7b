// The menu scene: the floors building (with the shop floor on top), the level select of a floor, the
// options with the calibrate screen and the credits, the rate dialog and the link buttons.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Each theme gets a backdrop asset registered under "CollectionFloors/" plus its name, so
	/// "Sewer" is registered as "CollectionFloors/Sewer".
	/// </summary>
	static readonly string[] MenuThemes = { "Default", "Everdear", "EverdearHard", "EverdearLite", "Retro", "Sewer", "SewerHard" };

	static void Menu()
	{
		// The clicker is left out here and added near the end, after the level collection and
		// level select menus.
		Common(false);
		Add<TouchInput>(Obj("TouchInput"));
		Add<GUISound>(Obj("GUISound"));
		Add<ExitOnBack>(Obj("ExitOnBack"));
		// An empty array: no prefabs' sources are muted.
		Add<AudioMuter>(Obj("AudioMuter"), m => m._muteThesePrefabs = new AudioSource[0]);
		foreach (string theme in MenuThemes)
		{
			GameObject backdrop = Asset("CollectionFloor" + theme);
			Sprite(backdrop, "menuBackground", SpriteLayer.MENU);
			Resources.Register("CollectionFloors/" + theme, backdrop);
		}

		GameObject background = Obj("MenuBackground");
		// The skyline sits 8 back on Z, behind the menu, which lies at Z 0 and in front.
		GameObject skyline = Obj("Skyline", background.transform, 0f, 0f, 8f);
		GameObject scraper = Asset("Scraper");
		Sprite(scraper, "scraper", SpriteLayer.MENU);
		GameObject cloud = Asset("Cloud");
		EasySprite cloudSprite = Sprite(cloud, "cloud", SpriteLayer.MENU);
		// Clouds scroll at 0.3 along X. A minimum bound of -5 on Y is also set.
		Add<WrapScrollMovement>(cloud, w =>
		{
			w._speed = new Vector3(0.3f, 0f, 0f);
			w._minBounds = new Vector2(0f, -5f);
		});
		// The builder places the scraper piece at two spots mirrored at X ±5.5, Y -4, under the
		// skyline, and gets the cloud sprite.
		MenuBackgroundBuilder builder = Add<MenuBackgroundBuilder>(background, b =>
		{
			b._scraperPiece = scraper.transform;
			b._bgParent = skyline.transform;
			b._scraperPositions = new[] { new Vector2(-5.5f, -4f), new Vector2(5.5f, -4f) };
			b._cloudPrefab = cloudSprite;
		});

		GameObject menu = Obj("LevelCollectionMenu");
		GameObject building = Obj("Building", menu.transform);
		GameObject shopFloor = Obj("ShopFloor", building.transform);
		// A 12 by 6 box, the same size as the floor prefab's box.
		Box(shopFloor, 12f, 6f);
		Text(shopFloor.transform, "Caption", "Shop", 0f, 2f);
		// The sign sits 0.5 in front of the shop floor.
		GameObject shopSign = Obj("Sign", shopFloor.transform, 0f, 0f, -0.5f);
		Sprite(shopSign, "buttonShop");
		// The pulsating scale is handed to LevelCollectionShop.
		PulsatingScale scaler = Add<PulsatingScale>(shopSign, p => p._moveWithScale = false);
		Add<LevelCollectionShop>(shopFloor, s => s._scaler = scaler);
		GameObject star = Asset("GlitterStar");
		Sprite(star, "starParticle", SpriteLayer.MAIN);
		// Glitter stars live 0.4 to 0.8, drift -0.5 to 0.5 on X while rising 0.5 to 1.5, and fade
		// over 0.3.
		Add<CachedParticle>(star, p =>
		{
			p._minLifeTime = 0.4f;
			p._maxLifeTime = 0.8f;
			p._minSpeed = new Vector2(-0.5f, 0.5f);
			p._maxSpeed = new Vector2(0.5f, 1.5f);
			p._minScale = 0.5f;
			p._maxScale = 1f;
			p._fadeOutTime = 0.3f;
		});
		// Pool of 6 stars under the building, one per emission every 0.3, emitting from start.
		CachedParticleEmitter glitterEmitter = Emitter(building.transform, "Glitter", star, 6, 1, 0.3f, true);

		// Menu items sit 1 in front of the building on Z.
		GameObject items = Obj("MenuItems", menu.transform, 0f, 0f, -1f);
		GameObject up = MenuButton(items.transform, "UpButton", "buttonRight", 6.5f, 3.8f);
		// Both arrows reuse "buttonRight", turned +90° for up and -90° for down.
		up.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		Add<SendMessageButton>(up, b => b._message = "OnUpClicked");
		GameObject down = MenuButton(items.transform, "DownButton", "buttonRight", 6.5f, -3.8f);
		down.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
		Add<SendMessageButton>(down, b => b._message = "OnDownClicked");
		// The score panel sits top left. Its empty TotalScore text goes to LevelCollectionMenu as
		// the score counter.
		GameObject score = Obj("Score", items.transform, -5f, 4.3f);
		Sprite(score, "statsBackground", SpriteLayer.MENU);
		TextMesh scoreCounter = Text(score.transform, "TotalScore", "", 0f, 0f);
		// The browser button's URL is set through its URL property.
		Add<BrowserOpener>(MenuButton(items.transform, "BrowserButton", "buttonBrowser", -6.5f, -2.5f), b => b.URL = "http://fanpage.example/game");
		Add<TwitterOpener>(MenuButton(items.transform, "TwitterButton", "buttonTwitter", -5f, -4f));

		// Built before LevelCollectionMenu, which receives the returned LevelSelectMenu.
		LevelSelectMenu levelSelect = LevelSelect();

		// The music player loads its clip from "Audio/Music/Menu".
		PlaysSoundsAdvanced musicPlayer = Music<PlaysSoundsAdvanced>("MenuMusic", "Audio/Music/Menu");
		Add<AmbientSoundPlayer>(Obj("AmbientSound"), a =>
		{
			a._soundCategory = "Ambient";
			a._soundName = "City";
			a._volume = 0.5f;
		});

		// _pages and _building both point at the building transform.
		LevelCollectionMenu collectionMenu = Add<LevelCollectionMenu>(menu, m =>
		{
			m._pages = building.transform;
			m._building = building.transform;
			m._shopFloor = shopFloor.transform;
			m._menuItems = items;
			m._levelSelectMenu = levelSelect;
			// A new floor prefab is built here for the menu to copy.
			m._floorPrefab = FloorPrefab();
			m._upButton = up;
			m._downButton = down;
			m._scoreCounter = scoreCounter;
			m._scoreBackground = score.transform;
			// The glitter offset on X is 4.
			m._glitterOffsetX = 4f;
			m._bgBuilder = builder;
			m._glitterEmitter = glitterEmitter;
			m._soundPlayer = musicPlayer;
		});
		// The back button is parented under the level select root, which is already inactive, so
		// it shows only with that menu.
		Add<LevelSelectBackButton>(MenuButton(levelSelect.transform, "BackButton", "buttonBack", -3.8f, -2.4f), b => b._menu = collectionMenu);
		// Rate is given the collection menu.
		Add<Rate>(Obj("Rate"), r => r._menu = collectionMenu);
		AddOtherTitlesMenu();
		// The clicker is added only after the menus above, unlike scenes that get it from Common.
		Add<ButtonClicker>(Obj("ButtonClicker"));
		// Options are built last and handed the menu items object.
		Options(items);
	}

	/// <summary>A tappable menu object with a sprite and a box.</summary>
	static GameObject MenuButton(Transform parent, string name, string sprite, float x, float y, float z = 0f)
	{
		// When `sprite` is null the sprite is skipped but the default 1 by 1 box is still added,
		// as for the AutoCalibration button.
		GameObject go = Obj(name, parent, x, y, z);
		if (sprite != null)
			Sprite(go, sprite);
		Box(go);
		return go;
	}

	/// <summary>A floor of the building, the prefab LevelCollectionMenu copies for each loaded floor.</summary>
	static GameObject FloorPrefab()
	{
		// An asset, so only its copies take part in the scene.
		GameObject floor = Asset("LevelCollectionFloor");
		Transform t = floor.transform;
		// The caption sign sits 2.8 up and 0.5 in front. Its two labels are 0.2 above and 0.2
		// below its centre.
		GameObject sign = Obj("FloorCaptionSign", t, 0f, 2.8f, -0.5f);
		Sprite(sign, "floorSign", SpriteLayer.MENU);
		// Label adds a MeshRenderer along with the TextMesh.
		TextMesh caption = Label(sign.transform, "FloorCaption", "", 0f, 0.2f);
		TextMesh floorName = Label(sign.transform, "FloorName", "", 0f, -0.2f);
		GameObject statsBackground = Obj("StatsBackground", t, 0f, -2.6f, -0.5f);
		Sprite(statsBackground, "statsBackground", SpriteLayer.MENU);
		GameObject stats = Obj("Stats", t, -0.8f, -2.6f, -0.6f);
		Sprite(stats, "medal", SpriteLayer.MENU);
		TextMesh medals = Label(t, "Medal counter", "", 0.4f, -2.6f);
		// The locked indicator is handed over as its GameObject, not its TextMesh.
		TextMesh locked = Label(t, "LockedIndicator", "", 0f, 0f);
		Sprite(Obj("Wall_Left", t, -6.5f, 0f), "wallSide1", SpriteLayer.MENU);
		Sprite(Obj("Wall_Right", t, 6.5f, 0f), "wallSide1", SpriteLayer.MENU);
		GameObject extras = Obj("ExtraSprites", t);
		// Seven X, Y, Z triples. Index i is cast to LevelCollectionFloor.ExtraSpriteIndex to name
		// its child, so i = 4 gives the child named by enum value 4 at (-3, 0, 1).
		float[][] places = { new[] { -6f, 1.5f, -0.2f }, new[] { -6f, -1.5f, -0.2f }, new[] { 6f, 1.5f, -0.2f }, new[] { 6f, -1.5f, -0.2f }, new[] { -3f, 0f, 1f }, new[] { 0f, 0f, 1f }, new[] { 3f, 0f, 1f } };
		for (int i = 0; i < places.Length; i++)
			Add<EasySprite>(Obj(((LevelCollectionFloor.ExtraSpriteIndex)i).ToString(), extras.transform, places[i][0], places[i][1], places[i][2]), s =>
			{
				s._spriteManagerLayer = SpriteLayer.MENU;
				// The extra sprites have no sprite name and are not set up at start.
				s._initSpriteAtStart = false;
			});
		// The tweet is a separate asset with its own box, handed to the floor.
		GameObject tweet = Asset("Tweet");
		Sprite(tweet, "tweet", SpriteLayer.MENU);
		Box(tweet);
		Add<TwitterOpener>(tweet, o => o._didYouKnow = true);
		// The floor's box is 12 by 6, matching the shop floor.
		Box(floor, 12f, 6f);
		Add<LevelCollectionFloor>(floor, f =>
		{
			f._floorCaption = caption;
			f._floorName = floorName;
			f._medalCounterText = medals;
			f._stats = stats;
			f._lockedIndicator = locked.gameObject;
			f._floorCaptionSign = sign;
			f._statsBackground = statsBackground;
			f._tweet = tweet;
			// An empty array: no outside offsets.
			f._outsideExtraSpritesOffsets = new Vector2[0];
		});
		return floor;
	}

	/// <summary>The level select of a floor (hidden until a floor opens), with the item prefab it copies per level.</summary>
	static LevelSelectMenu LevelSelect()
	{
		// The root has no parent and sits 1 toward the camera.
		GameObject root = Obj("LevelSelectMenu", null, 0f, 0f, -1f);
		GameObject pages = Obj("Pages", root.transform);
		// Left and right buttons at X ±4, half a unit in front of the root.
		GameObject left = MenuButton(root.transform, "LeftButton", "buttonLeft", -4f, -0.3f, -0.5f);
		Add<SendMessageButton>(left, b => b._message = "OnLeftClicked");
		GameObject right = MenuButton(root.transform, "RightButton", "buttonRight", 4f, -0.3f, -0.5f);
		Add<SendMessageButton>(right, b => b._message = "OnRightClicked");

		// The item prefab that LevelSelectMenu copies per level.
		GameObject item = Asset("LevelSelectItem");
		Transform t = item.transform;
		// The Active and Locked backgrounds share one position, 0.1 back.
		GameObject active = Obj("Active", t, 0f, 0f, 0.1f);
		Sprite(active, "levelSelectItem");
		GameObject lockedBackground = Obj("Locked", t, 0f, 0f, 0.1f);
		Sprite(lockedBackground, "levelSelectItemLocked");
		GameObject special = Obj("SpecialCondition", t, 0.4f, 0.4f);
		Sprite(special, "specialCondition");
		GameObject grade = Obj("Grade", t, 0f, -0.4f);
		// Three stars named Star1 to Star3 at X (i − 1) × 0.3, so i = 0 gives -0.3, then 0 and
		// 0.3. They are on the GUI layer and not set up at start.
		EasySprite[] stars = Enumerable.Range(0, 3).Select(i => Add<EasySprite>(Obj("Star" + (i + 1), grade.transform, (i - 1) * 0.3f, 0f), s =>
		{
			s._spriteName = "gradeStar";
			s._spriteManagerLayer = SpriteLayer.GUI;
			s._initSpriteAtStart = false;
		})).ToArray();
		LevelGrade levelGrade = Add<LevelGrade>(grade, g =>
		{
			g._grade1 = stars[0];
			g._grade2 = stars[1];
			g._grade3 = stars[2];
		});
		TextMesh index = Text(t, "Index", "", 0f, 0.1f);
		// Tap box of 1.2 by 1.2.
		Box(item, 1.2f, 1.2f);
		Add<LevelSelectItem>(item, i =>
		{
			i._activeBackground = active;
			i._lockedBackground = lockedBackground;
			i._specialConditionIndicator = special;
			i._grade = levelGrade;
			i._indexText = index;
		});

		// Sliding is horizontal. The first item is at (-3, 1.5) and items are spaced 1.5 apart.
		LevelSelectMenu menu = Add<LevelSelectMenu>(root, m =>
		{
			m._pages = pages.transform;
			m._horizontalSliding = true;
			m._itemPrefab = t;
			m._firstItemPosition = new Vector2(-3f, 1.5f);
			m._spacing = 1.5f;
			m._leftButton = left;
			m._rightButton = right;
		});
		// Deactivated only after all of its components are added.
		root.active = false;
		return menu;
	}

	/// <summary>The options (opened by the options button among the menu items), the credits and the calibrate screen,
	/// after the clicker: a tap that closes the credits is not also a tap on what lies beneath.</summary>
	static void Options(GameObject items)
	{
		// The options root has no parent and sits at Z -3.
		GameObject options = Obj("Options", null, 0f, 0f, -3f);
		GameObject dialog = Obj("Dialog", options.transform);
		Sprite(dialog, "dialogOptions");
		Box(dialog, 8f, 5f);
		Text(dialog.transform, "Caption", "Options", 0f, 2f);
		GameObject sfx = MenuButton(dialog.transform, "SoundButton", "buttonSound", -2.7f, 0.8f, -0.5f);
		Add<SendMessageButton>(sfx, b => b._message = "ClickedSfx");
		// The disabled cross sits 0.1 in front of the sound button and is not set up at start; the
		// music button repeats this.
		EasySprite sfxDisabler = Sprite(Obj("Disabled", sfx.transform, 0f, 0f, -0.1f), "disabledCross");
		sfxDisabler._initSpriteAtStart = false;
		GameObject musicButton = MenuButton(dialog.transform, "MusicButton", "buttonMusic", -1.2f, 0.8f, -0.5f);
		Add<SendMessageButton>(musicButton, b => b._message = "ClickedMusic");
		EasySprite musicDisabler = Sprite(Obj("Disabled", musicButton.transform, 0f, 0f, -0.1f), "disabledCross");
		musicDisabler._initSpriteAtStart = false;
		Add<SendMessageButton>(MenuButton(dialog.transform, "Tilt button", "buttonTilt", 1.2f, 0.8f, -0.5f), b => b._message = "ClickedTilt");
		Add<SendMessageButton>(MenuButton(dialog.transform, "Draw button", "buttonDraw", 2.7f, 0.8f, -0.5f), b => b._message = "ClickedDraw");
		GameObject calibrate = MenuButton(dialog.transform, "Calibrate button", "buttonCalibrate", -1.5f, -1f, -0.5f);
		Add<SendMessageButton>(calibrate, b => b._message = "ActivateCalibration");
		Label(calibrate.transform, "calibrate text", "Calibrate", 0f, -0.7f);
		// No sprite: the button is the box alone, with on and off checkbox sprites as children.
		GameObject auto = MenuButton(dialog.transform, "AutoCalibration", null, 1.5f, -1f, -0.5f);
		Add<SendMessageButton>(auto, b => b._message = "ClickedCalibrate");
		EasySprite checkOn = Sprite(Obj("CheckboxOn", auto.transform), "checkboxOn");
		EasySprite checkOff = Sprite(Obj("CheckboxOff", auto.transform), "checkboxOff");
		Text(auto.transform, "Caption", "Auto calibration", 0f, -0.7f);
		// Back and Credits are parented to the options root, not the dialog.
		GameObject back = MenuButton(options.transform, "BackButton", "buttonBack", -3f, -3.6f, -0.5f);
		Add<SendMessageButton>(back, b => b._message = "ClickedBack");
		GameObject creditsButton = MenuButton(options.transform, "CreditsButton", "buttonCredits", 3f, -3.6f, -0.5f);
		Add<SendMessageButton>(creditsButton, b => b._message = "ClickedCredits");

		// The credits sit at Z -3, hidden until opened.
		GameObject credits = Obj("Credits", null, 0f, 0f, -3f);
		Sprite(credits, "dialogCredits");
		Box(credits, 15f, 10f);
		Text(credits.transform, "Text", "Made by the game's team. Tap to go back.");
		credits.active = false;

		// The calibrate screen sits at Z -4, in front of the options at -3.
		GameObject calibrateScreen = Obj("CalibrateScreen", null, 0f, 0f, -4f);
		Sprite(calibrateScreen, "dialogCalibrate");
		Box(calibrateScreen, 15f, 10f);
		Text(calibrateScreen.transform, "Caption", "Hold the device steady", 0f, 1f);
		GameObject progress = Obj("ProgressBar", calibrateScreen.transform, 0f, -0.5f, -0.1f);
		Sprite(progress, "transition");
		// The OK object and the progress bar share one spot.
		GameObject ok = Obj("OK", calibrateScreen.transform, 0f, -0.5f, -0.1f);
		Text(ok.transform, "Text", "OK");
		CalibrateScreen screen = Add<CalibrateScreen>(calibrateScreen, c =>
		{
			c._progressBar = progress.transform;
			c._okObject = ok;
			// Showing the calibrate screen hides the dialog, the back button and the credits
			// button.
			c._gameObjectsToDeActivateOnShow = new[] { dialog, back, creditsButton };
		});
		// Hidden until shown.
		calibrateScreen.active = false;

		Add<OptionsMenu>(options, o =>
		{
			o._dialog = dialog.transform;
			// Showing the options hides the menu items.
			o._gameObjectsToDeActivateOnShow = new[] { items };
			o._calibrateScreen = screen;
			o._credits = credits;
			o._autoCalibrationCheckboxOn = checkOn;
			o._autoCalibrationCheckboxOff = checkOff;
			o._backButton = back;
			o._creditsButton = creditsButton;
			o._objectsToZOffsetInTitleScreen = new GameObject[0];
			o._sfxDisabler = sfxDisabler;
			o._musicDisabler = musicDisabler;
		});
		// Options start hidden; the options button among the items turns them on.
		options.active = false;
		Add<ActivationButton>(MenuButton(items.transform, "OptionsButton", "buttonOptions", -6.5f, -4f), b =>
		{
			b._gameObjectsToActivate = new[] { options };
			// The activation button toggles each listed object on its own.
			b._toggleIndividually = true;
		});
	}
}
