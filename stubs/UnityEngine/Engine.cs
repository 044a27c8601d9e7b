// Engine stand-in: the player loop. What the engine player does for the scripts (scenes, messages,
// coroutines, the frame loop, destruction, Instantiate), plus the small API the host and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly List<Contact> contacts = new List<Contact>();
		static string pendingScene;
		static float fixedTime;
		static bool loadingScene;

		/// <summary>The simulated length of one frame (and of one physics step), in seconds.</summary>
		public static float frameStep = 0.02f;
		public static bool quitRequested;
		/// <summary>Called for each scene that loads, with its name.</summary>
		public static Action<string> sceneLoaded;
		/// <summary>Called for each line the engine logs (Debug, exceptions); the console by default.</summary>
		public static Action<string> log = Console.WriteLine;
		/// <summary>Called for each clip an AudioSource starts (the source, the clip).</summary>
		public static Action<AudioSource, AudioClip> soundPlayed;

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public string name;
			public Coroutine handle = new Coroutine();
			public object wait;
			public int readyFrame;
			public float resumeTime;
		}

		class Contact
		{
			public GameObject a, b;
		}

		// ---- the host's API ----

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Loads a scene at once (the host's first scene); the scripts' loads happen at the end of a frame.</summary>
		public static void LoadScene(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parentInternal == null && !go.isAsset)
					DestroyNow(go);
			objects.RemoveAll(g => g.destroyed);
			contacts.Clear();
			Application.loadedLevelName = name;
			Time.levelLoadTime = Time.time;
			loadingScene = true;
			try
			{
				scenes[name]();
			}
			finally
			{
				loadingScene = false;
			}
			if (sceneLoaded != null)
				sceneLoaded(name);
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
						Wake(b);
		}
		internal static void RequestScene(string name) { pendingScene = name; }

		/// <summary>Marks an object built by the host as an asset (a prefab): never live, found only through Resources or fields.</summary>
		public static T MakeAsset<T>(T obj) where T : Object
		{
			GameObject go = obj as GameObject ?? (obj as Component).gameObject;
			go.isAsset = true;
			return obj;
		}

		/// <summary>Reports that two objects came into contact: the contact messages go to both, then Stay each physics step while both live.</summary>
		public static void Touch(GameObject a, GameObject b)
		{
			SendContact(a, b, true);
			SendContact(b, a, true);
			contacts.Add(new Contact { a = a, b = b });
		}
		static void SendContact(GameObject self, GameObject other, bool enter)
		{
			if (!self || !other || !self.activeInHierarchy || !other.activeInHierarchy)
				return;
			Collider mine = self.GetComponent<Collider>(), theirs = other.GetComponent<Collider>();
			if (theirs == null)
				theirs = other.GetComponentInChildren<Collider>();
			bool trigger = (mine != null && mine.isTrigger) || (theirs != null && theirs.isTrigger);
			if (trigger)
			{
				Send(self, enter ? "OnTriggerEnter" : "OnTriggerStay", new object[] { theirs });
				return;
			}
			Rigidbody body = other.GetComponent<Rigidbody>();
			// The contact point is the midpoint of the two transforms' positions, and the normal
			// points from the other object toward this one, unlike Unity, which takes both from
			// the colliders' shapes.
			Vector3 point = (self.transform.position + other.transform.position) * 0.5f;
			Vector3 normal = (self.transform.position - other.transform.position).normalized;
			Vector3 relative = (body != null ? body.velocity : Vector3.zero) - (self.rigidbody != null ? self.rigidbody.velocity : Vector3.zero);
			var collision = new Collision(other, theirs, body, new[] { new ContactPoint(point, normal, theirs) }, relative);
			Send(self, enter ? "OnCollisionEnter" : "OnCollisionStay", new object[] { collision });
		}

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			Time.Advance(frameStep);
			ForLive(StartOnce);
			for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f; fixedTime -= Time.fixedDeltaTime)
			{
				Time.inFixedStep = true;
				ForLive(b => { if (b.started) Call(b, "FixedUpdate", null); });
				Time.inFixedStep = false;
				foreach (Contact c in contacts.ToArray())
				{
					// A contact ends only when either object is destroyed, and no OnCollisionExit
					// or OnTriggerExit is ever sent, unlike Unity, which ends a contact when the
					// colliders separate and sends the Exit message then.
					if (!c.a || !c.b)
					{
						contacts.Remove(c);
						continue;
					}
					SendContact(c.a, c.b, false);
					SendContact(c.b, c.a, false);
				}
				Resume(r => r.wait is WaitForFixedUpdate);
			}
			ForLive(StartOnce);
			ForLive(b => { if (b.started) Call(b, "Update", null); });
			Resume(r => !(r.wait is WaitForFixedUpdate) && !(r.wait is WaitForEndOfFrame));
			ForLive(b => { if (b.started) Call(b, "LateUpdate", null); });
			Resume(r => r.wait is WaitForEndOfFrame);
			foreach (Object o in destroyQueue.ToArray())
				DestroyNow(o);
			destroyQueue.Clear();
			objects.RemoveAll(g => g.destroyed);
			Input.EndFrame();
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
		}

		/// <summary>Start runs once, before the behaviour's first FixedUpdate or Update.</summary>
		static void StartOnce(MonoBehaviour b)
		{
			if (!b.started)
			{
				b.started = true;
				Call(b, "Start", null);
			}
		}

		/// <summary>Runs frames for the given simulated seconds (real time, whatever the time scale); none after a quit.</summary>
		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / frameStep));
			for (int i = 0; i < frames && !quitRequested; i++)
				Step();
		}

		/// <summary>Clears the whole engine state (a fresh start of the program).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			destroyQueue.Clear();
			routines.Clear();
			contacts.Clear();
			scenes.Clear();
			pendingScene = null;
			fixedTime = 0f;
			quitRequested = false;
			Time.Reset();
			Input.Reset();
			// The random seed is set to 1 on every reset, unlike Unity, which seeds randomly at
			// startup.
			Random.seed = 1;
			Resources.assets.Clear();
			Physics.gravity = new Vector3(0f, -9.81f, 0f);
			Physics.ignored.Clear();
		}

		/// <summary>The live objects in creation order.</summary>
		public static IEnumerable<GameObject> LiveObjects { get { return objects.Where(g => g.activeInHierarchy).ToArray(); } }

		public static string PathOf(GameObject go)
		{
			return go.transform.parentInternal == null ? go.name : PathOf(go.transform.parentInternal.gameObject) + "/" + go.name;
		}

		// ---- the scripts' side ----

		internal static void Played(AudioSource source)
		{
			if (soundPlayed != null)
				soundPlayed(source, source.clip);
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static Component[] TypedArray(Type type, IEnumerable<Component> items)
		{
			Component[] list = items.ToArray();
			Array arr = Array.CreateInstance(type, list.Length);
			Array.Copy(list, arr, list.Length);
			return (Component[])arr;
		}

		internal static IEnumerable<GameObject> Hierarchy(GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform.children.ToArray())
				foreach (GameObject go in Hierarchy(child.gameObject))
					yield return go;
		}

		internal static bool IsLive(Behaviour b) { return b.enabledFlag && b.gameObject != null && b.gameObject.activeInHierarchy && !b.destroyed; }

		internal static HashSet<MonoBehaviour> LiveBehaviours(GameObject root)
		{
			var set = new HashSet<MonoBehaviour>();
			foreach (GameObject go in Hierarchy(root))
				if (go.activeInHierarchy)
					foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>())
						set.Add(b);
			return set;
		}

		internal static void ActivationChanged(HashSet<MonoBehaviour> before, HashSet<MonoBehaviour> after)
		{
			if (loadingScene)
				return;
			foreach (MonoBehaviour b in before)
				if (!after.Contains(b))
				{
					if (b.enabledFlag)
						Call(b, "OnDisable", null);
					StopRoutines(b, null);
				}
			foreach (MonoBehaviour b in after)
				if (!before.Contains(b))
					Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.gameObject.activeInHierarchy || b.destroyed)
				return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", null);
			}
			if (b.enabledFlag && b.gameObject.activeInHierarchy)
				Call(b, "OnEnable", null);
		}

		internal static void EnabledChanged(Behaviour b, bool wasLive)
		{
			var mb = b as MonoBehaviour;
			if (mb == null || loadingScene || !mb.awoken)
				return;
			bool live = IsLive(b);
			if (live && !wasLive)
				Call(mb, "OnEnable", null);
			else if (!live && wasLive)
				Call(mb, "OnDisable", null);
		}

		internal static void ComponentAdded(Component c)
		{
			var b = c as MonoBehaviour;
			if (b != null && !loadingScene && !instantiating)
				Wake(b);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				methods[key] = m;
			}
			return m;
		}

		/// <summary>Calls a message on a behaviour if it has it; a coroutine message is started. Exceptions are logged, as the engine does.</summary>
		internal static bool Call(MonoBehaviour b, string name, object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m == null)
				return false;
			int n = m.GetParameters().Length;
			object[] pass = n == 0 ? null : (args != null && args.Length >= n ? args.Take(n).ToArray() : new object[n]);
			try
			{
				object result = m.Invoke(b, pass);
				if (result is IEnumerator e)
					StartRoutine(b, e, null);
			}
			catch (TargetInvocationException ex)
			{
				log("Exception: " + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message + " in " + b.GetType().Name + "." + name + "\n" + ex.InnerException.StackTrace);
			}
			return true;
		}

		internal static void Send(GameObject go, string name, object[] args)
		{
			if (!go || !go.activeInHierarchy)
				return;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
				if (!b.destroyed)
					Call(b, name, args);
		}

		static void ForLive(Action<MonoBehaviour> act)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
					if (IsLive(b))
						act(b);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body, string name)
		{
			var r = new Routine { owner = owner, body = body, name = name };
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		static void Advance(Routine r)
		{
			bool more;
			try
			{
				more = r.body.MoveNext();
			}
			catch (Exception ex)
			{
				log("Exception: " + ex.GetType().Name + ": " + ex.Message + " in a coroutine of " + r.owner.GetType().Name + "\n" + ex.StackTrace);
				more = false;
			}
			if (!more)
			{
				r.handle.done = true;
				routines.Remove(r);
				return;
			}
			r.wait = r.body.Current;
			r.readyFrame = Time.frameCount + 1;
			if (r.wait is WaitForSeconds w)
				r.resumeTime = Time.time + w.seconds;
			else if (r.wait is IEnumerator nested)
				r.wait = StartRoutine(r.owner, nested, null);
		}

		static bool Ready(Routine r)
		{
			if (r.wait is WaitForSeconds)
				return Time.time >= r.resumeTime - 1e-5f;
			if (r.wait is Coroutine c)
				return c.done;
			if (r.wait is AsyncOperation op)
				return op.isDone;
			if (r.wait is WWW www)
				return www.isDone;
			if (r.wait is WaitForEndOfFrame || r.wait is WaitForFixedUpdate)
				return true;
			return Time.frameCount >= r.readyFrame;
		}

		static void Resume(Func<Routine, bool> phase)
		{
			foreach (Routine r in routines.ToArray())
			{
				if (!routines.Contains(r))
					continue;
				if (!r.owner || !r.owner.gameObject.activeInHierarchy)
				{
					routines.Remove(r);
					continue;
				}
				if (phase(r) && Ready(r))
					Advance(r);
			}
		}

		internal static void StopRoutines(MonoBehaviour owner, string name)
		{
			routines.RemoveAll(r => r.owner == (object)owner && (name == null || r.name == name));
		}

		// ---- destruction ----


		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				if (go.transform.parentInternal != null)
					go.transform.parentInternal.children.Remove(go.transform);
				foreach (GameObject g in Hierarchy(go).ToArray())
				{
					bool live = g.activeInHierarchy;
					foreach (Component c in g.components.ToArray())
						DestroyComponent(c, live);
				}
				foreach (GameObject g in Hierarchy(go).ToArray())
				{
					g.destroyed = true;
					g.transform.destroyed = true;
				}
				contacts.RemoveAll(c => c.a == (object)go || c.b == (object)go);
			}
			else if (obj is Component comp)
			{
				// Destroying a Transform does nothing here and logs nothing, unlike Unity, which
				// logs an error.
				if (comp is Transform)
					return;
				DestroyComponent(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject.components.Remove(comp);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool live)
		{
			if (c.destroyed || c is Transform)
				return;
			if (c is MonoBehaviour b)
			{
				if (live && b.enabledFlag && b.awoken)
					Call(b, "OnDisable", null);
				if (b.awoken)
					Call(b, "OnDestroy", null);
				StopRoutines(b, null);
			}
			c.destroyed = true;
		}

		// ---- Instantiate ----

		static bool instantiating;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			// Anything other than a GameObject or a Component, such as a Material, comes back as
			// the very same object, unlike Unity, which returns a copy.
			if (!(original is GameObject) && !(original is Component))
				return original;
			GameObject root = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool was = instantiating;
			instantiating = true;
			GameObject copy;
			try
			{
				copy = CloneTree(root, null, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component src && !(src is Transform))
						CopyFields(src, (Component)pair.Value, map);
			}
			finally
			{
				instantiating = was;
			}
			copy.name = root.name + "(Clone)";
			copy.transform.position = position ?? root.transform.position;
			copy.transform.rotation = rotation ?? root.transform.rotation;
			if (!loadingScene)
				foreach (GameObject go in Hierarchy(copy).ToArray())
					if (go.activeInHierarchy)
						foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
							Wake(b);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (parent != null)
			{
				t.parentInternal = parent;
				parent.children.Add(t);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				var n = (Component)Activator.CreateInstance(c.GetType());
				n.gameObject = go;
				if (c is Behaviour bs)
					((Behaviour)n).enabledFlag = bs.enabledFlag;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
				CloneTree(child.gameObject, t, map);
			return go;
		}

		static readonly Assembly engineAssembly = typeof(Engine).Assembly;

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || !Serialized(f, t.Assembly == engineAssembly))
						continue;
					object value;
					if (TryClone(f.GetValue(src), f.FieldType, map, out value))
						f.SetValue(dst, value);
				}
		}

		static bool Serialized(FieldInfo f, bool engineType)
		{
			if (engineType)
				return true;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
				return false;
			Type t = f.FieldType;
			return !typeof(Delegate).IsAssignableFrom(t) && t != typeof(object) && !t.IsInterface && !t.IsPointer;
		}

		static bool TryClone(object value, Type type, Dictionary<object, object> map, out object result)
		{
			result = value;
			if (value == null || value is string || type.IsPrimitive || type.IsEnum)
				return true;
			if (value is Object)
			{
				object mapped;
				if (map.TryGetValue(value, out mapped))
					result = mapped;
				return true;
			}
			if (value is Array arr)
			{
				Type et = type.GetElementType() ?? arr.GetType().GetElementType();
				Array n = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					object v;
					TryClone(arr.GetValue(i), et, map, out v);
					n.SetValue(v, i);
				}
				result = n;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				Type et = type.GetGenericArguments()[0];
				foreach (object item in (IList)value)
				{
					object v;
					TryClone(item, et, map, out v);
					list.Add(v);
				}
				result = list;
				return true;
			}
			if (type.IsValueType)
				return true;
			if (type.IsSerializable || type.Assembly == engineAssembly)
			{
				if (type.Assembly == engineAssembly && !type.IsSerializable)
					return true;
				object n = Activator.CreateInstance(type, true);
				CopyFields(value, n, map);
				result = n;
				return true;
			}
			return false;
		}
	}
}
