// Stand-in for the Messenger event system plugin: named events with 0, 1 or 2 arguments.
// Broadcast calls the listeners added under that name (none: nothing happens). A name holds listeners
// of one signature; adding or broadcasting another signature, or removing a listener that is not
// there, throws MessengerInternal.ListenerException.
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the listeners of all three Messenger classes in one shared table keyed by event name, each
/// name holding a single combined delegate: Add appends with Delegate.Combine, so listeners run in
/// the order added and a listener added twice runs twice. Get casts that delegate to the
/// broadcast's callback type, and Remove drops the name once its last listener is gone.
/// </summary>
public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);

public static class MessengerInternal
{
	public class ListenerException : Exception
	{
		public ListenerException(string message) : base(message)
		{
		}
	}

	private static readonly Dictionary<string, Delegate> _eventTable = new Dictionary<string, Delegate>();

	internal static void Add(string eventType, Delegate listener)
	{
		Delegate d;
		if (_eventTable.TryGetValue(eventType, out d) && d.GetType() != listener.GetType())
		{
			throw new ListenerException(string.Format("Adding a listener with signature {0} for event \"{1}\", whose listeners have signature {2}", listener.GetType(), eventType, d.GetType()));
		}
		_eventTable[eventType] = Delegate.Combine(d, listener);
	}

	internal static void Remove(string eventType, Delegate listener)
	{
		Delegate d;
		if (!_eventTable.TryGetValue(eventType, out d))
		{
			throw new ListenerException(string.Format("Removing a listener for event \"{0}\", which has no listeners", eventType));
		}
		if (d.GetType() != listener.GetType())
		{
			throw new ListenerException(string.Format("Removing a listener with signature {0} for event \"{1}\", whose listeners have signature {2}", listener.GetType(), eventType, d.GetType()));
		}
		if (Array.IndexOf(d.GetInvocationList(), listener) < 0)
		{
			throw new ListenerException(string.Format("Removing a listener for event \"{0}\" that was not added", eventType));
		}
		d = Delegate.Remove(d, listener);
		if (d == null)
		{
			_eventTable.Remove(eventType);
		}
		else
		{
			_eventTable[eventType] = d;
		}
	}

	internal static T Get<T>(string eventType) where T : class
	{
		Delegate d;
		if (!_eventTable.TryGetValue(eventType, out d))
		{
			return null;
		}
		T listeners = d as T;
		if (listeners == null)
		{
			throw new ListenerException(string.Format("Broadcasting event \"{0}\" with signature {1}, but its listeners have signature {2}", eventType, typeof(T), d.GetType()));
		}
		return listeners;
	}
}

public static class Messenger
{
	public static void AddListener(string eventType, Callback handler)
	{
		MessengerInternal.Add(eventType, handler);
	}

	public static void RemoveListener(string eventType, Callback handler)
	{
		MessengerInternal.Remove(eventType, handler);
	}

	public static void Broadcast(string eventType)
	{
		Callback listeners = MessengerInternal.Get<Callback>(eventType);
		if (listeners != null)
		{
			listeners();
		}
	}
}

public static class Messenger<T>
{
	public static void AddListener(string eventType, Callback<T> handler)
	{
		MessengerInternal.Add(eventType, handler);
	}

	public static void RemoveListener(string eventType, Callback<T> handler)
	{
		MessengerInternal.Remove(eventType, handler);
	}

	public static void Broadcast(string eventType, T arg1)
	{
		Callback<T> listeners = MessengerInternal.Get<Callback<T>>(eventType);
		if (listeners != null)
		{
			listeners(arg1);
		}
	}
}

public static class Messenger<T, U>
{
	public static void AddListener(string eventType, Callback<T, U> handler)
	{
		MessengerInternal.Add(eventType, handler);
	}

	public static void RemoveListener(string eventType, Callback<T, U> handler)
	{
		MessengerInternal.Remove(eventType, handler);
	}

	public static void Broadcast(string eventType, T arg1, U arg2)
	{
		Callback<T, U> listeners = MessengerInternal.Get<Callback<T, U>>(eventType);
		if (listeners != null)
		{
			listeners(arg1, arg2);
		}
	}
}
