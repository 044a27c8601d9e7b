// The host's part: what the engine player does for the scripts. It registers the scenes, serves the
// resources, runs the frame loop and turns typed commands into a player's input and the physics contacts.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class Host
{
	public const string FirstScene = "intro";
	readonly TextWriter _out;

	public Host(TextWriter output, string dataFolder, string webFolder)
	{
		_out = output;
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Reset();
		Engine.log = line => _out.WriteLine(line);
		Engine.sceneLoaded = name => _out.WriteLine("scene " + name);
		Engine.soundPlayed = (source, clip) => _out.WriteLine("sound " + clip.name + " on " + Engine.PathOf(source.gameObject) + (source.mute ? " (muted)" : ""));
		Application.persistentDataPath = dataFolder;
		Directory.CreateDirectory(dataFolder);
		WWW.webFolder = webFolder;
		PreviewLabs.PlayerPrefs.Reload();
		Scenes.Register();
	}

	/// <summary>Starts the program at a scene (the first scene by default) and runs its first frame.</summary>
	public void Start(string scene = FirstScene)
	{
		Engine.LoadScene(scene);
		Engine.Step();
	}

	/// <summary>Starts at the menu and has it choose a level, "FLOOR:INDEX" (a floor key and a level index): once the
	/// menu's transition has ended, the level select opens that floor and picks the level's item; runs until the game
	/// scene has loaded.</summary>
	public void StartAtLevel(string spec)
	{
		string[] a = spec.Split(':');
		int index;
		LevelCollection floor = LevelCollectionManager.Instance.GetLoadedFloors().FirstOrDefault(f => f.fileName == a[0]);
		if (floor == null || a.Length != 2 || !int.TryParse(a[1], out index) || index < 0 || index >= floor.levelsCount)
			throw new ArgumentException("no level " + spec);
		Start("menu");
		for (int i = 0; i < 600 && Transition.isFading; i++)
			Engine.Step();
		var levelSelect = ((LevelCollectionMenu)UnityEngine.Object.FindObjectOfType(typeof(LevelCollectionMenu)))._levelSelectMenu;
		levelSelect.open(floor);
		levelSelect.itemSelected(UnityEngine.Object.FindObjectsOfType(typeof(LevelSelectItem)).Cast<LevelSelectItem>().First(item => item.index == index));
		for (int i = 0; i < 600 && Application.loadedLevelName != "game"; i++)
			Engine.Step();
	}

	/// <summary>Runs one typed command; false when the program should end.</summary>
	public bool Execute(string line)
	{
		// Words split at spaces; a name holding spaces is quoted ("Fire(Clone)/Hurt collider").
		string[] a = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
		if (a.Length == 0 || a[0].StartsWith("#"))
			return true;
		switch (a[0])
		{
			case "click":
				Click(Find(string.Join(" ", a, 1, a.Length - 1)));
				break;
			case "drag":
				Drag(new Vector3(F(a[1]), F(a[2]), 0f), new Vector3(F(a[3]), F(a[4]), 0f));
				break;
			case "tilt":
				Input.acceleration = new Vector3(F(a[1]), F(a[2]), F(a[3]));
				Engine.Step();
				break;
			case "key":
				var key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
				Input.SetKey(key, true);
				Engine.Run(a.Length > 2 ? F(a[2]) : Engine.frameStep);
				Input.SetKey(key, false);
				Engine.Step();
				break;
			case "touch":
				Engine.Touch(Find(a[1]), Find(a[2]));
				Engine.Step();
				break;
			case "wait":
				Engine.Run(F(a[1]));
				break;
			case "show":
				Show();
				break;
			case "loadfile":
				LevelLoader.loadLevelAtPath(a[1]);
				Engine.Step();
				break;
			case "export":
				_out.WriteLine(LevelLoader.getLevelXmlString());
				break;
			case "quit":
				return false;
			default:
				_out.WriteLine("unknown command: " + a[0]);
				break;
		}
		return !Engine.quitRequested;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>An object by name or path; NAME#k is the k-th (from 1) of several.</summary>
	public static GameObject Find(string spec)
	{
		int k = 1, hash = spec.LastIndexOf('#');
		if (hash > 0)
		{
			k = int.Parse(spec.Substring(hash + 1));
			spec = spec.Substring(0, hash);
		}
		var found = Engine.LiveObjects.Where(g => g.name == spec || Engine.PathOf(g) == spec || Engine.PathOf(g).EndsWith("/" + spec)).ToList();
		if (found.Count < k)
			throw new ArgumentException("no live object " + spec + (k > 1 ? "#" + k : ""));
		return found[k - 1];
	}

	static Vector3 ScreenOf(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

	/// <summary>A tap on the object's collider centre (its position where it has none).</summary>
	static void Click(GameObject go)
	{
		Collider c = go.GetComponent<Collider>();
		Input.mousePosition = ScreenOf(c != null ? c.bounds.center : go.transform.position);
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.SetMouseButton(0, false);
		Engine.Step();
	}

	static void Drag(Vector3 from, Vector3 to)
	{
		const int steps = 10;
		Input.mousePosition = ScreenOf(from);
		Input.SetMouseButton(0, true);
		Engine.Step();
		for (int i = 1; i <= steps; i++)
		{
			Input.mousePosition = ScreenOf(Vector3.Lerp(from, to, i / (float)steps));
			Engine.Step();
		}
		Input.SetMouseButton(0, false);
		Engine.Step();
	}

	void Show()
	{
		foreach (GameObject go in Engine.LiveObjects)
		{
			Vector3 p = go.transform.position;
			string line = string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.##}, {2:0.##})", Engine.PathOf(go), p.x, p.y);
			TextMesh text = go.GetComponent<TextMesh>();
			if (text != null && !string.IsNullOrEmpty(text.text))
				line += " text=\"" + text.text.Replace("\n", "\\n") + "\"";
			line += Scenes.SpriteInfo(go);
			_out.WriteLine(line);
		}
		_out.WriteLine(string.Format(CultureInfo.InvariantCulture, "gravity ({0:0.##}, {1:0.##})", Physics.gravity.x, Physics.gravity.y));
	}
}
