// Stand-in for the Unity engine: the player loop (one frame per PlayerLoop.RunFrame call), the scene's object
// lists, MonoBehaviour messages called by reflection, destruction at the end of the frame, and Time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	// The host's entry: SetDataFolder, ScriptOrder (type names that run first, in that order), then RunFrame
	// once a frame; Quit at the end. Tests may set touches with SetTouches.
	public static class PlayerLoop
	{
		public static readonly List<string> ScriptOrder = new List<string>();

		public static void SetDataFolder(string folder) { Application.SetDataFolder(folder); }

		// As in Unity, an exception escaping a script's own thread is logged and the player goes on.
		static PlayerLoop()
		{
			try { System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e => { Debug.LogException(e); return true; }); }
			catch (InvalidOperationException) { }
		}
		public static void SetTouches(params Touch[] touches) { Input.s_Touches = touches ?? new Touch[0]; }
		// True once a script has called Application.Quit.
		public static bool QuitRequested { get { return Application.s_QuitRequested; } }

		/// <summary>
		/// No FixedUpdate is ever sent here, unlike Unity, which calls it in steps of
		/// fixedDeltaTime.
		/// </summary>
		public static void RunFrame(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			Lifecycle.RunStarts();
			Lifecycle.RunPhase("Update");
			Coroutines.Resume();
			Lifecycle.RunStarts();
			Lifecycle.RunPhase("LateUpdate");
			Lifecycle.ProcessDestroys();
		}

		// Sends OnApplicationQuit to every live script, as Unity does when the player stops.
		public static void Quit()
		{
			// No OnDisable or OnDestroy follows here, unlike Unity, which sends them as the scene
			// is torn down on quit.
			foreach (MonoBehaviour mb in Lifecycle.Sorted()) { Messages.Send(mb, "OnApplicationQuit", null); }
		}
	}

	public static class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		public static int frameCount { get; private set; }
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
		/// <summary>
		/// Time advances only by the dt the host passes in, so deltaTime and time follow the host
		/// rather than a clock, unlike Unity, which measures real frame time.
		/// </summary>
		internal static void BeginFrame(float dt) { frameCount++; deltaTime = dt; time += dt; }
	}

	// The lists are locked: scripts run on the main thread, but objects may be made on others (and tests run side by side).
	internal static class Lifecycle
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_Pending = new List<Object>();
		static long s_Counter;

		internal static void Register(GameObject go) { lock (s_Objects) { s_Objects.Add(go); } }
		internal static void Register(MonoBehaviour mb) { lock (s_Behaviours) { mb.m_Order = ++s_Counter; s_Behaviours.Add(mb); } }

		internal static void Activate(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.Send(mb, "Awake", null);
				if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) { return; }
			}
			if (mb.m_Enabled && !mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = true;
				Messages.Send(mb, "OnEnable", null);
			}
		}
		internal static void Deactivate(MonoBehaviour mb)
		{
			if (!mb.m_OnEnableCalled) { return; }
			mb.m_OnEnableCalled = false;
			Messages.Send(mb, "OnDisable", null);
		}

		// The object's activeInHierarchy turned to nowActive: pass it down to the scripts of the subtree.
		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_Destroyed) { continue; }
				if (nowActive) { Activate(mb); }
				else { Deactivate(mb); Coroutines.StopAll(mb); }
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf && !child.m_Destroyed) { ActiveChanged(child.m_GameObject, nowActive); }
			}
		}

		internal static List<MonoBehaviour> Sorted()
		{
			List<MonoBehaviour> list;
			lock (s_Behaviours) { list = new List<MonoBehaviour>(s_Behaviours); }
			list.Sort((a, b) =>
			{
				// Types named in ScriptOrder run first, in list order, and all other types run
				// after them. Unity's execution order is numeric instead, with unlisted scripts at
				// zero, between the negative and positive ones. Scripts of the same rank run here
				// in the order they were registered.
				int c = OrderOf(a.GetType()).CompareTo(OrderOf(b.GetType()));
				return c != 0 ? c : a.m_Order.CompareTo(b.m_Order);
			});
			return list;
		}
		static int OrderOf(Type t)
		{
			int o = PlayerLoop.ScriptOrder.IndexOf(t.Name);
			if (o < 0) { o = PlayerLoop.ScriptOrder.IndexOf(t.FullName); }
			return o < 0 ? int.MaxValue : o;
		}
		static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_OnEnableCalled && mb.m_GameObject.activeInHierarchy; }

		internal static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour mb in Sorted())
				{
					if (mb.m_Started || !Live(mb)) { continue; }
					mb.m_Started = true;
					any = true;
					if (Messages.Invoke(mb, "Start", null, out bool found) is System.Collections.IEnumerator e) { mb.StartCoroutine(e); }
				}
			}
		}
		internal static void RunPhase(string message)
		{
			foreach (MonoBehaviour mb in Sorted())
			{
				if (mb.m_Started && Live(mb)) { Messages.Send(mb, message, null); }
			}
		}

		internal static GameObject Find(string name)
		{
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			GameObject[] all;
			lock (s_Objects) { all = s_Objects.ToArray(); }
			foreach (GameObject go in all)
			{
				if (go.m_Destroyed) { continue; }
				if (slash < 0)
				{
					if (go.name == path && go.activeInHierarchy) { return go; }
					continue;
				}
				if (go.name != path.Substring(0, slash) || (name.StartsWith("/") && go.transform.m_Parent != null)) { continue; }
				Transform t = go.transform.Find(path.Substring(slash + 1));
				if (t != null && t.m_GameObject.activeInHierarchy) { return t.m_GameObject; }
			}
			return null;
		}

		internal static void ScheduleDestroy(Object obj) { lock (s_Pending) { if (!s_Pending.Contains(obj)) { s_Pending.Add(obj); } } }
		internal static void ProcessDestroys()
		{
			while (true)
			{
				Object o;
				lock (s_Pending)
				{
					if (s_Pending.Count == 0) { return; }
					o = s_Pending[0];
					s_Pending.RemoveAt(0);
				}
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) { return; }
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) { ActiveChanged(go, false); }
				Transform p = go.transform.m_Parent;
				if (p != null) { p.m_Children.Remove(go.transform); }
				DestroyTree(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb) { Deactivate(mb); DestroyScript(mb); }
				if (c.m_GameObject != null) { c.m_GameObject.m_Components.Remove(c); }
				c.m_Destroyed = true;
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}
		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c is MonoBehaviour mb) { DestroyScript(mb); }
				c.m_Destroyed = true;
			}
			foreach (Transform child in go.transform.m_Children.ToArray()) { DestroyTree(child.m_GameObject); }
			go.m_Destroyed = true;
			lock (s_Objects) { s_Objects.Remove(go); }
		}
		static void DestroyScript(MonoBehaviour mb)
		{
			Coroutines.StopAll(mb);
			if (mb.m_Awoken) { Messages.Send(mb, "OnDestroy", null); }
			lock (s_Behaviours) { s_Behaviours.Remove(mb); }
		}
	}

	// Messages by name, found on the script's own class or any base class, private ones included.
	internal static class Messages
	{
		static readonly ConcurrentDictionary<KeyValuePair<Type, string>, MethodInfo[]> s_Cache = new ConcurrentDictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		static MethodInfo[] Lookup(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			if (s_Cache.TryGetValue(key, out MethodInfo[] found)) { return found; }
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && t.Assembly != typeof(Messages).Assembly; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) { continue; }
					int n = m.GetParameters().Length;
					if (n == 0 && none == null) { none = m; }
					if (n == 1 && one == null) { one = m; }
				}
				if (none != null || one != null) { break; }
			}
			found = new[] { none, one };
			s_Cache[key] = found;
			return found;
		}

		internal static object Invoke(object target, string name, object arg, out bool found)
		{
			MethodInfo[] ms = Lookup(target.GetType(), name);
			MethodInfo m = arg != null ? (ms[1] ?? ms[0]) : (ms[0] ?? ms[1]);
			found = m != null;
			if (m == null) { return null; }
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static bool Send(object target, string name, object arg)
		{
			Invoke(target, name, arg, out bool found);
			return found;
		}
	}
}
