// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject). Destroyed objects compare equal to null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public enum HideFlags { DontSaveInEditor = 4, DontUnloadUnusedAsset = 32, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum Space { World = 0, Self = 1 }

	public class Object
	{
		static int s_NextId;
		internal int m_InstanceID = Interlocked.Increment(ref s_NextId);
		internal bool m_Destroyed;
		string m_Name = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }
		public HideFlags hideFlags { get; set; }

		public static void Destroy(Object obj) { if (obj != null) { Lifecycle.ScheduleDestroy(obj); } }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyImmediate(Object obj) { if (obj != null) { Lifecycle.DestroyNow(obj); } }
		/// <summary>
		/// The flag is ignored, so assets are destroyed like scene objects in this stub, whereas
		/// Unity refuses to destroy an asset, with an error, unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		static Object Instantiate(Object original)
		{
			if (original == null) { throw new ArgumentException("The Object you want to instantiate is null."); }
			return Cloner.Clone(original);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate(original);
			Transform t = clone is GameObject g ? g.transform : (clone as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return clone;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.m_InstanceID = Interlocked.Increment(ref s_NextId); o.m_Destroyed = false; return o; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) { return xn && yn; }
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
		public override int GetHashCode() { return m_InstanceID; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_InScene = true;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_InScene = inScene;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (inScene) { Lifecycle.Register(this); }
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here, whereas Unity rejects a layer outside 0 to 31 with an error and
		/// keeps the old value.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		// The chain of activeSelf up to the root; scripts of assets (not in the scene) get no messages.
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) { return false; }
				for (Transform t = m_Transform; t != null; t = t.m_Parent) { if (!t.m_GameObject.m_ActiveSelf) { return false; } }
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) { return; }
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			if (activeInHierarchy != before && m_InScene) { Lifecycle.ActiveChanged(this, !before); }
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) { return null; }
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type need = ((RequireComponent)a).m_Type0;
				if (need != null && GetComponent(need) == null) { AddComponent(need); }
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb && m_InScene && activeInHierarchy) { Lifecycle.Activate(mb); }
			return c;
		}
		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour mb && m_InScene) { Lifecycle.Register(mb); }
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) { if (!c.m_Destroyed && type.IsInstanceOfType(c)) { return c; } }
			return null;
		}
		public T[] GetComponents<T>() { List<T> l = new List<T>(); Collect(l, false, true); return l.ToArray(); }
		public T GetComponentInChildren<T>() { List<T> l = new List<T>(); Collect(l, false, false, true); return l.Count > 0 ? l[0] : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> l = new List<T>(); Collect(l, includeInactive, false); return l.ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) { continue; }
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) { return c; }
			}
			return default(T);
		}
		// Depth first, this object first; inactive objects only when asked.
		internal void Collect<T>(List<T> into, bool includeInactive, bool selfOnly, bool firstOnly = false)
		{
			if (!includeInactive && !selfOnly && !activeInHierarchy) { return; }
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T t) { into.Add(t); if (firstOnly) { return; } }
			}
			if (selfOnly) { return; }
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				child.m_GameObject.Collect(into, includeInactive, false, firstOnly);
				if (firstOnly && into.Count > 0) { return; }
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in m_Components.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.m_Destroyed) { received |= Messages.Send(mb, methodName, value); }
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) { Debug.LogError("SendMessage " + methodName + " has no receiver!"); }
		}

		public static GameObject Find(string name) { return Lifecycle.Find(name); }
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }
		internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }
		internal override void SetName(string value) { if (m_GameObject != null) { m_GameObject.name = value; } else { base.SetName(value); } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); m_GameObject.Collect(results, false, true); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); m_GameObject.Collect(result, includeInactive, false); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) { return; }
				m_Enabled = value;
				if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.m_InScene && m_GameObject.activeInHierarchy)
				{
					if (value) { Lifecycle.Activate(mb); } else { Lifecycle.Deactivate(mb); }
				}
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_OnEnableCalled, m_Started;
		internal long m_Order;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) { throw new NullReferenceException("routine is null"); }
			return Coroutines.Start(this, routine);
		}
		public Coroutine StartCoroutine(string methodName)
		{
			object r = Messages.Invoke(this, methodName, null, out bool found);
			if (!found) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return r is IEnumerator e ? Coroutines.Start(this, e) : null;
		}
		public void StopAllCoroutines() { Coroutines.StopAll(this); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Send(o, "Awake", null);
			Messages.Send(o, "OnEnable", null);
			return o;
		}
	}
}
