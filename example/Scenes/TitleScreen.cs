// The title screen: the music, the skyline, the control method dialog (tilt or draw) and the outro
// that leads to the menu.
using UnityEngine;

public static partial class Scenes
{
	static void TitleScreen()
	{
		Common();
		Add<GUISound>(Obj("GUISound"));
		Add<ExitOnBack>(Obj("ExitOnBack"));
		Add<AudioMuter>(Obj("AudioMuter"), m => m._muteThesePrefabs = new AudioSource[0]);
		AddSocialHookup();

		// Depths run from z 5 for the background, through the scraper at 4 and the background
		// figure at 3, to 1 for the title and figure and -1 for the control menu.
		GameObject background = Obj("Background", null, 0f, 0f, 5f);
		Add<TitleScreenBackgroundBuilder>(background, b =>
		{
			// The front skyline sits lower and scrolls twice as fast as the back one: 0.4 against
			// 0.2.
			b._frontSkylinePrefab = Skyline("Front skyline", -3f, 0.4f);
			b._backSkylinePrefab = Skyline("Back skyline", -1.5f, 0.2f);
			b._frontSkylineLoop = 4f;
			b._backSkylineLoop = 6f;
			b._bgParent = background.transform;
		});
		GameObject scraper = Obj("Scraper", null, 4f, -1f, 4f);
		Sprite(scraper, "scraper", SpriteLayer.MENU);
		GameObject backgroundFigure = Obj("Background figure", null, -4f, 2f, 3f);
		Sprite(backgroundFigure, "player", SpriteLayer.MAIN);
		Sprite(Obj("Title", null, 0f, 3.5f, 1f), "titleText", SpriteLayer.MENU);

		TitleScreen title = Music<TitleScreen>("TitleScreen", "Audio/Music/Title");
		title._activateOnAwake = new GameObject[0];

		GameObject figure = Obj("Title figure", null, -1f, 0.5f, 1f);
		Sprite(figure, "player", SpriteLayer.MAIN, "idle");
		FloatingAnimation floating = Add<FloatingAnimation>(figure, f =>
		{
			f._maxOffset = 0.2f;
			f._speed = 0.5f;
		});
		// The outro moves on from the floating animation it is given. Both it and SelectTiltMenu
		// are added disabled, and nothing in this method enables them.
		Add<RobyTitleScreenOutro>(figure, o =>
		{
			o._defaultMovement = floating;
			o._startSpeed = 2f;
			o._acceleration = 20f;
			o._outOfScreenDistance = 2f;
			o._backgroundRoby = backgroundFigure.transform;
			o._scraper = scraper.transform;
			o._backgroundRobySpeed = 1f;
			o._backgroundRobyEndOffset = new Vector3(0f, 1f, 0f);
			o._zoomInSpeed = 1f;
			o._panSpeed = 1f;
			o.enabled = false;
		});

		GameObject select = Obj("SelectTiltMenu", null, 0f, 0f, -1f);
		PlaysSoundsAdvanced sounds = Add<PlaysSoundsAdvanced>(select);
		// The dialog starts at y -2.5, the same value given to the menu as _insidePosition.
		GameObject dialog = Obj("Dialog", select.transform, 0f, -2.5f);
		Text(dialog.transform, "Caption", "Choose your controls", 0f, 1.2f);
		// The two buttons sit symmetrically at x -1.5 and 1.5. They are passed to the menu as
		// _btnTilt and _btnDraw.
		EasySprite tilt = ControlButton(dialog.transform, "Tilt button", "buttonTilt", "ClickedTilt", "Tilt", -1.5f);
		EasySprite draw = ControlButton(dialog.transform, "Draw button", "buttonDraw", "ClickedDraw", "Draw", 1.5f);
		Add<SelectTiltMenu>(select, m =>
		{
			m._soundPlayer = sounds;
			m._titleScreen = title;
			m._dialog = dialog.transform;
			m._gameObjectsToActivate = new GameObject[0];
			m._insidePosition = -2.5f;
			m._btnTilt = tilt;
			m._btnDraw = draw;
			m.enabled = false;
		});
	}

	/// <summary>A skyline piece for the title background: it scrolls left and wraps.</summary>
	static Transform Skyline(string name, float y, float speed)
	{
		GameObject piece = Asset(name);
		piece.transform.localPosition = new Vector3(0f, y, 0f);
		Sprite(piece, "scraper", SpriteLayer.MENU);
		Add<WrapScrollMovement>(piece, w =>
		{
			// The speed is negated so that a positive argument scrolls left: 0.4 becomes (-0.4, 0,
			// 0).
			w._speed = new Vector3(-speed, 0f, 0f);
			w._minBounds = new Vector2(0f, -6f);
		});
		return piece.transform;
	}

	/// <summary>A control method button: a sprite that sends its message up, with its caption as first child.</summary>
	static EasySprite ControlButton(Transform parent, string name, string sprite, string message, string caption, float x)
	{
		GameObject go = Obj(name, parent, x, 0f);
		// The caption is created before the sprite, sits 0.9 below the center, and gets its own
		// MeshRenderer.
		Add<MeshRenderer>(Text(go.transform, "Caption", caption, 0f, -0.9f).gameObject);
		EasySprite easySprite = Sprite(go, sprite);
		// The button gets a small scale animation with a maximum offset of 0.05, and a 1.5 × 1.5
		// box like the shop buttons.
		Add<ScaleAnimation>(go, a => a._maxOffset = 0.05f);
		Box(go, 1.5f, 1.5f);
		Add<SendMessageButton>(go, b => b._message = message);
		return easySprite;
	}
}
