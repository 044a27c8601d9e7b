// Engine stand-in: time, input, screen, camera, application, resources, log, device, attributes.
// The clock is simulated and stepped by the host; input is set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float time { get; private set; }
		static float frameDelta;
		internal static bool inFixedStep;
		/// <summary>The frame's scaled step (in a physics step, the physics step).</summary>
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		/// <summary>
		/// Returns the unsmoothed frame step, unlike Unity, which smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return frameDelta; } }
		public static float fixedDeltaTime = 0.02f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		internal static float levelLoadTime;
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

		internal static void Advance(float step)
		{
			frameCount++;
			frameDelta = step * timeScale;
			time += frameDelta;
			// The real-time clock advances by the host's unscaled step, not by the wall clock as
			// in Unity.
			realtimeSinceStartup += step;
		}
		internal static void MovieShown(float seconds) { realtimeSinceStartup += seconds; }
		internal static void Reset()
		{
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			time = frameDelta = realtimeSinceStartup = levelLoadTime = 0f;
			frameCount = 0;
		}
	}

	public struct AccelerationEvent
	{
		public Vector3 acceleration;
		public float deltaTime;
	}

	public static class Input
	{
		static readonly bool[] buttons = new bool[3], down = new bool[3], up = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static Vector3 acceleration = new Vector3(0f, 0f, -1f);

		// ---- the host's side ----
		/// <summary>Presses or releases a mouse button (the down/up edges show in the next frame).</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !buttons[button])
				down[button] = true;
			if (!pressed && buttons[button])
				up[button] = true;
			buttons[button] = pressed;
		}
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && keys.Add(key))
				keysDown.Add(key);
			if (!pressed)
				keys.Remove(key);
		}
		internal static void EndFrame()
		{
			Array.Clear(down, 0, 3);
			Array.Clear(up, 0, 3);
			keysDown.Clear();
		}
		internal static void Reset()
		{
			EndFrame();
			Array.Clear(buttons, 0, 3);
			keys.Clear();
			mousePosition = Vector3.zero;
			acceleration = new Vector3(0f, 0f, -1f);
		}

		// ---- the scripts' side ----
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return down[button]; }
		public static bool GetMouseButtonUp(int button) { return up[button]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>
		/// The index is ignored and the current reading is returned, unlike Unity, which returns
		/// the event at that index from the frame's buffered readings.
		/// </summary>
		public static AccelerationEvent GetAccelerationEvent(int index) { return new AccelerationEvent { acceleration = acceleration, deltaTime = Time.deltaTime }; }
	}

	public enum KeyCode { None, Backspace = 8, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 960;
		public static int height = 640;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Color backgroundColor = Color.black;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
					if (go.activeInHierarchy && go.tag == "MainCamera")
					{
						var c = go.GetComponent<Camera>();
						if (c != null && c.enabled)
							return c;
					}
				return null;
			}
		}
		/// <summary>
		/// Every conversion treats the camera as orthographic, unlike Unity, which also projects
		/// perspective cameras.
		/// </summary>
		float UnitsPerPixel { get { return orthographicSize * 2f / (Screen.height * rect.height); } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float u = UnitsPerPixel;
			Vector3 local = new Vector3((p.x - Screen.width * (rect.x + rect.width / 2f)) * u, (p.y - Screen.height * (rect.y + rect.height / 2f)) * u, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float u = UnitsPerPixel;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(local.x / u + Screen.width * (rect.x + rect.width / 2f), local.y / u + Screen.height * (rect.y + rect.height / 2f), local.z);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, 0f));
			return new Ray(origin, transform.forward);
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return Application.loadedLevelName == scene; } }
		internal string scene;
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static bool isPlaying { get { return true; } }
		/// <summary>The data folder: set by the host (a setting); the current folder's "data" by default.</summary>
		public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static void LoadLevel(string name) { Engine.RequestScene(name); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			Engine.RequestScene(name);
			return new AsyncOperation { scene = name };
		}
		public static void OpenURL(string url)
		{
			// Only logs the address; Unity opens it in the system's browser.
			Engine.log("OpenURL " + url);
		}
		public static void Quit()
		{
			// Only flags the request and logs it; Unity closes the running player.
			Engine.quitRequested = true;
			Engine.log("Quit");
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>The host registers what Load and LoadAssetAtPath serve.</summary>
		public static void Register(string path, Object asset) { assets[path] = asset; }

		/// <summary>The host may make an asset on demand for a path it has not registered (null: missing).</summary>
		public static Func<string, Object> resolver;

		public static Object Load(string path)
		{
			Object o;
			if (assets.TryGetValue(path, out o) || made.TryGetValue(path, out o))
				return o;
			if (resolver != null && (o = resolver(path)) != null)
				made[path] = o;
			return o;
		}
		static readonly Dictionary<string, Object> made = new Dictionary<string, Object>();
		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			if (o is GameObject go && !type.IsInstanceOfType(o) && typeof(Component).IsAssignableFrom(type))
				return go.GetComponent(type);
			return type.IsInstanceOfType(o) ? o : null;
		}
		public static Object LoadAssetAtPath(string path, Type type) { return Load(path, type); }
		/// <summary>Forgets the assets made on demand (they are made again when loaded).</summary>
		public static void UnloadUnusedAssets() { made.Clear(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.log(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Warnings and errors become plain log lines with a text prefix rather than entries of
		/// their own log type as in Unity.
		/// </summary>
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogError(object message) { Log("Error: " + message); }
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() { return Environment.StackTrace; }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	/// <summary>The device: a movie "plays" (it is reported) and returns once played.</summary>
	public static class Handheld
	{
		/// <summary>How long a movie plays: the real clock runs on while the engine's frames wait.</summary>
		public static float movieLength = 3f;
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			// Nothing is shown and the call returns at once, having advanced only the real-time
			// clock by the set length.
			Engine.log("Movie " + path);
			Time.MovieShown(movieLength);
			return true;
		}
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForFixedUpdate : YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }

	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "" };
		static readonly Dictionary<int, string> layers = names.Select((n, i) => new { n, i }).ToDictionary(x => x.i, x => x.n);

		/// <summary>The host names a layer.</summary>
		public static void SetLayerName(int layer, string name) { layers[layer] = name; }
		public static int NameToLayer(string name)
		{
			foreach (var pair in layers)
				if (pair.Value == name)
					return pair.Key;
			return -1;
		}
		public static string LayerToName(int layer)
		{
			string n;
			return layers.TryGetValue(layer, out n) ? n : "";
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
}
