// Stand-in for the native plug-ins' event dispatcher (not the plug-ins themselves).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	public class CEvent
	{
		public CEvent(string name, object data) { this.name = name; this.data = data; }

		public string name { get; private set; }
		public object data { get; private set; }
	}

	public class EventDispatcher
	{
		readonly Dictionary<string, List<Action<CEvent>>> listeners = new Dictionary<string, List<Action<CEvent>>>();

		public void addEventListener(string eventName, Action listener) { addEventListener(eventName, e => listener()); }

		public void addEventListener(string eventName, Action<CEvent> listener)
		{
			if (!listeners.ContainsKey(eventName)) listeners[eventName] = new List<Action<CEvent>>();
			listeners[eventName].Add(listener);
		}

		public void dispatch(string eventName, object data = null)
		{
			List<Action<CEvent>> list;
			if (!listeners.TryGetValue(eventName, out list)) return;
			foreach (Action<CEvent> listener in list.ToArray()) listener(new CEvent(eventName, data));
		}
	}

	/// <summary>Runs the plug-ins' later answers on the next frame, across scene loads.</summary>
	internal class PluginRunner : MonoBehaviour
	{
		static PluginRunner instance;
		readonly List<Action> queued = new List<Action>();

		internal static void NextFrame(Action action)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("Native Plug-ins");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<PluginRunner>();
			}
			instance.queued.Add(action);
		}

		void Update()
		{
			Action[] due = queued.ToArray();
			queued.Clear();
			foreach (Action action in due) action();
		}
	}
}
