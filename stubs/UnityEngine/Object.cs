// Engine stand-in: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
// A plain replacement of the engine's scene objects, doing only what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;
		internal bool destroyQueued;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
		public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && destroyed); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj)
		{
			if (!obj || obj.destroyQueued)
				return;
			obj.destroyQueued = true;
			Engine.destroyQueue.Add(obj);
		}
		public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, null); }

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsAssignableFrom(typeof(GameObject)))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && c)
						found.Add(c);
			}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				arr.SetValue(found[i], i);
			return (Object[])arr;
		}
		public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool isAsset;
		Transform _transform;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			Engine.Register(this);
			_transform = new Transform();
			_transform.gameObject = this;
			components.Add(_transform);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		/// <summary>Its own active flag (the engine's old 'active').</summary>
		public bool active
		{
			get { return activeSelfFlag; }
			set { SetActive(value); }
		}
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed)
					return false;
				for (Transform t = _transform; t != null; t = t.parentInternal)
					if (!t.gameObject.activeSelfFlag || t.gameObject.isAsset)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			var before = Engine.LiveBehaviours(this);
			activeSelfFlag = value;
			Engine.ActivationChanged(before, Engine.LiveBehaviours(this));
		}

		/// <summary>One object at a time: this object is set and woken before its children are (what lies below an
		/// object that wakes is off until its turn).</summary>
		public void SetActiveRecursively(bool value)
		{
			if (value && !activeInHierarchy)
				foreach (GameObject go in Engine.Hierarchy(this).Skip(1))
					go.activeSelfFlag = false;
			SetActive(value);
			foreach (Transform child in _transform.children.ToArray())
				child.gameObject.SetActiveRecursively(value);
		}

		public bool CompareTag(string t) { return tag == t; }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }
		public Component[] GetComponents(Type type) { return Engine.TypedArray(type, components.Where(c => type.IsInstanceOfType(c) && !c.destroyed)); }
		public T[] GetComponents<T>() where T : Component { return (T[])GetComponents(typeof(T)); }

		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy)
				return null;
			Component c = GetComponent(type);
			if (c != null)
				return c;
			foreach (Transform child in _transform.children)
			{
				c = child.gameObject.GetComponentInChildren(type);
				if (c != null)
					return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return GetComponentInChildren(typeof(T)) as T; }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return Engine.TypedArray(type, list);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return (T[])GetComponentsInChildren(typeof(T), includeInactive); }
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			// Only each object's own active flag is checked, so an inactive parent above this
			// object does not hide its components, unlike Unity, which skips every object that is
			// not active in the hierarchy when includeInactive is false.
			if (!includeInactive && !activeSelfFlag)
				return;
			list.AddRange(components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
			foreach (Transform child in _transform.children)
				child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			// The options are ignored, and a message that no component receives gives no error,
			// unlike Unity, where RequireReceiver logs one.
			for (Transform t = _transform; t != null; t = t.parentInternal)
				Engine.Send(t.gameObject, methodName, value == null ? null : new[] { value });
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.objects)
			{
				if (!go.activeInHierarchy)
					continue;
				if (name.Contains("/"))
				{
					// The leading slash is trimmed, so "/A" also matches a child named A at any
					// depth, unlike Unity, where a leading slash matches only a root object.
					if (Engine.PathOf(go) == name.TrimStart('/') || Engine.PathOf(go).EndsWith("/" + name.TrimStart('/')))
						return go;
				}
				else if (go.name == name)
					return go;
			}
			return null;
		}
		/// <summary>
		/// An undefined tag gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public HingeJoint hingeJoint { get { return GetComponent<HingeJoint>(); } }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } }
		public bool CompareTag(string t) { return _gameObject.CompareTag(t); }

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

		public Rigidbody rigidbody { get { return _gameObject.rigidbody; } }
		public Collider collider { get { return _gameObject.collider; } }
		public Renderer renderer { get { return _gameObject.renderer; } }
		public AudioSource audio { get { return _gameObject.audio; } }
		public HingeJoint hingeJoint { get { return _gameObject.hingeJoint; } }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
					return;
				bool wasLive = Engine.IsLive(this);
				enabledFlag = value;
				Engine.EnabledChanged(this, wasLive);
			}
		}
	}

	public class Coroutine : YieldInstruction
	{
		internal bool done;
	}
	public class YieldInstruction { }

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			object result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Engine.StartRoutine(this, (IEnumerator)result, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopRoutines(this, methodName); }


	}
}
