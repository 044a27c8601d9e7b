// The host's scene registry: one builder per scene the scripts load, creating just the objects,
// children and inspector fields that the scripts look up (the engine player's part), and the
// resources the scripts load. Each scene's builder lives in its own file beside this one.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using UnityEngine;

public static partial class Scenes
{
	public const int PlayerLayer = 8, SolidLayer = 9, CollectableLayer = 10, GuiLayer = 11;

	public static void Register()
	{
		LayerMask.SetLayerName(PlayerLayer, "Player");
		LayerMask.SetLayerName(SolidLayer, "Solid");
		LayerMask.SetLayerName(CollectableLayer, "Collectable");
		LayerMask.SetLayerName(GuiLayer, "GUI");
		Resources.resolver = path => path.StartsWith("Audio/") ? AudioClip.Blank(path, 1f) : null;
		Engine.RegisterScene(Host.FirstScene, Intro);
		Engine.RegisterScene("titleScreen", TitleScreen);
		Engine.RegisterScene("menu", Menu);
		Engine.RegisterScene("levelSelect", Menu);
		Engine.RegisterScene("game", Game);
		Engine.RegisterScene("shop", Shop);
	}

	// ---- building blocks ----

	/// <summary>A scene object, optionally under a parent, at a local position.</summary>
	public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>Adds a component and sets its inspector fields.</summary>
	public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		T c = go.AddComponent<T>();
		if (set != null)
			set(c);
		return c;
	}

	/// <summary>An asset (a prefab): never live itself, only its copies.</summary>
	public static GameObject Asset(string name)
	{
		var go = new GameObject(name);
		Engine.MakeAsset(go);
		return go;
	}

	/// <summary>A box collider of the given size (what taps and rays hit).</summary>
	public static BoxCollider Box(GameObject go, float w = 1f, float h = 1f, bool trigger = false)
	{
		return Add<BoxCollider>(go, b =>
		{
			b.size = new Vector3(w, h, 1f);
			b.isTrigger = trigger;
		});
	}

	/// <summary>A sprite drawn by EasySprite on a layer.</summary>
	public static EasySprite Sprite(GameObject go, string spriteName, SpriteLayer layer = SpriteLayer.GUI, string startAnimation = null)
	{
		return Add<EasySprite>(go, s =>
		{
			s._spriteName = spriteName;
			s._spriteManagerLayer = layer;
			s._startAnimation = startAnimation;
		});
	}

	/// <summary>A scene's music player, handed its looping clip's source.</summary>
	public static T Music<T>(string name, string clip) where T : PlaysSoundsAdvanced
	{
		GameObject go = Obj(name);
		AudioSource source = Add<AudioSource>(go, s =>
		{
			s.clip = Resources.Load(clip) as AudioClip;
			s.loop = true;
		});
		return Add<T>(go, p =>
		{
			p._soundType = PlaysSounds.SoundType.MUSIC;
			p._createAudioSource = false;
			p._audioSource = source;
		});
	}

	/// <summary>A TextMesh child named as the scripts look it up.</summary>
	public static TextMesh Text(Transform parent, string name, string text = "", float x = 0f, float y = 0f)
	{
		return Add<TextMesh>(Obj(name, parent, x, y), t => t.text = text);
	}

	/// <summary>A TextMesh with the renderer the scripts show, hide or tint.</summary>
	public static TextMesh Label(Transform parent, string name, string text = "", float x = 0f, float y = 0f)
	{
		TextMesh t = Text(parent, name, text, x, y);
		Add<MeshRenderer>(t.gameObject);
		return t;
	}

	/// <summary>A particle emitter under a parent: its cache holds copies of the particle prefab.</summary>
	static CachedParticleEmitter Emitter(Transform parent, string name, GameObject particle, int slots, int perEmission, float interval, bool activeOnStart)
	{
		GameObject go = Obj(name, parent);
		ObjectCache cache = Add<ObjectCache>(go, c =>
		{
			c._prefabToCache = particle;
			c._numberOfSlots = slots;
		});
		return Add<CachedParticleEmitter>(go, e =>
		{
			e._objectCache = cache;
			e._numberOfParticlesPerEmission = perEmission;
			e._emissionInterval = interval;
			e._activeOnStart = activeOnStart;
		});
	}

	/// <summary>The main camera: orthographic, 5 units up from the centre.</summary>
	public static Camera MainCamera()
	{
		GameObject go = Obj("Main Camera", null, 0f, 0f, -10f);
		go.tag = "MainCamera";
		return Add<Camera>(go, c => c.orthographicSize = 5f);
	}

	/// <summary>What every scene holds: the camera, RealTime, the SpriteLoader with a SpriteManager per layer,
	/// the fade transition with its sound and the button clicker. A scene with page sliders adds the clicker itself after them
	/// (a slider's press clears the button pressed before it in the frame).</summary>
	public static void Common(bool clicker = true)
	{
		MainCamera();
		Add<RealTime>(Obj("RealTime"));
		GameObject loader = Obj("SpriteLoader");
		string[] layers = Enum.GetNames(typeof(SpriteLayer)).Where(n => n != "INVALID").ToArray();
		var managers = layers.Select(n => Add<SpriteManager>(Obj("SpriteManager_" + n, loader.transform))).ToArray();
		Add<SpriteLoader>(loader, l => l._spriteManagers = managers);
		GameObject fade = Obj("Transition", null, 0f, 0f, -5f);
		EasySprite fadeSprite = Sprite(fade, "transition");
		fadeSprite._drawLayer = 100;
		Add<SpriteFadeTransition>(fade, t =>
		{
			t._sprite = fadeSprite;
			t._fadeTime = 0.3f;
		});
		Add<TransitionSound>(Obj("TransitionSound"));
		if (clicker)
			Add<ButtonClicker>(Obj("ButtonClicker"));
	}

	// ---- what `show` prints of an object's sprites ----

	public static string SpriteInfo(GameObject go)
	{
		string info = "";
		foreach (SpriteManager manager in UnityEngine.Object.FindObjectsOfType(typeof(SpriteManager)))
		{
			int layer = Array.IndexOf(Enum.GetNames(typeof(SpriteLayer)), manager.name.Replace("SpriteManager_", ""));
			foreach (Sprite s in manager.sprites)
				if (s.client == go && !s.hidden)
				{
					info += " sprite=" + SpriteName(layer, manager, s);
					if (s.currentAnimation != null)
						info += " anim=" + s.currentAnimation + ":" + s.currentFrame;
				}
		}
		return info;
	}

	static string SpriteName(int layer, SpriteManager manager, Sprite s)
	{
		if (layer < 0 || layer >= GeneratedSpriteXml.xmlDocuments.Length)
			return "?";
		foreach (XmlNode n in GeneratedSpriteXml.xmlDocuments[layer].SelectNodes("Sprites/Sprite"))
		{
			Vector2 uv = manager.PixelCoordToUVCoord(new Vector2(
				int.Parse(n.Attributes["left"].Value, CultureInfo.InvariantCulture),
				int.Parse(n.Attributes["bottom"].Value, CultureInfo.InvariantCulture)));
			if ((uv - s.lowerLeftUV).sqrMagnitude < 1e-10f)
				return n.Attributes["name"].Value;
		}
		return "?";
	}
}
