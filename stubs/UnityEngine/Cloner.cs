// Stand-in for the Unity engine: Instantiate. A GameObject is copied with its whole tree; each script gets the
// values of its serialized fields (public, or [SerializeField]), and references into the copied tree are
// pointed at the copies, as Unity does. Other objects (materials, textures, assets) are copied field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.ShallowCopy();
				if (copy is ScriptableObject) { CopySerialized(original, copy, new Dictionary<Object, Object>(), typeof(ScriptableObject)); }
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(source, null, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> kv in map)
			{
				if (kv.Key is Component from && !(from is Transform)) { CopyFields(from, (Component)kv.Value, map); }
			}
			root.m_ActiveSelf = source.m_ActiveSelf;
			if (root.activeInHierarchy) { Lifecycle.ActiveChanged(root, true); }
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, true);
			go.m_ActiveSelf = parent == null ? false : source.m_ActiveSelf;
			go.layer = source.layer;
			Transform st = source.transform, t = go.transform;
			t.m_Parent = parent;
			if (parent != null) { parent.m_Children.Add(t); }
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			map[source] = go;
			map[st] = t;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed) { continue; }
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in st.m_Children)
			{
				if (!child.m_Destroyed) { CopyTree(child.m_GameObject, t, map); }
			}
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) { ((Behaviour)to).m_Enabled = b.m_Enabled; }
			CopySerialized(from, to, map, typeof(Component));
		}

		// The fields declared below the given engine base: all of an engine class's, the serialized ones of a script's.
		static void CopySerialized(Object from, Object to, Dictionary<Object, Object> map, Type stop)
		{
			for (Type t = from.GetType(); t != null && t != stop && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Cloner).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engine && !Serialized(f)) { continue; }
					f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, 0));
				}
			}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) { return false; }
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) { return false; }
			return Serializable(f.FieldType);
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) { return t.GetArrayRank() == 1 && Serializable(t.GetElementType()); }
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { return Serializable(t.GetGenericArguments()[0]); }
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) { return true; }
			if (t.Assembly == typeof(Cloner).Assembly && t.IsValueType) { return true; }
			return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType && !(t.Namespace ?? "").StartsWith("System");
		}

		static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) { return null; }
			if (value is Object o) { return map.TryGetValue(o, out Object m) ? m : o; }
			if (value is string || type.IsPrimitive || type.IsEnum) { return value; }
			if (value is Array a)
			{
				Type et = a.GetType().GetElementType();
				Array n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) { n.SetValue(Copy(a.GetValue(i), et, map, depth), i); }
				return n;
			}
			if (value is IList list && type.IsGenericType)
			{
				Type et = type.GetGenericArguments()[0];
				IList n = (IList)Activator.CreateInstance(value.GetType());
				foreach (object e in list) { n.Add(Copy(e, et, map, depth)); }
				return n;
			}
			Type vt = value.GetType();
			// Serializable objects nested seven or more levels deep are shared with the original
			// here rather than copied; Unity's own limit on such nesting is ten levels.
			if (vt.Assembly == typeof(Cloner).Assembly || depth >= 7 || !Serializable(vt)) { return value; }
			object copy = vt.IsValueType ? value : Activator.CreateInstance(vt, true);
			for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (Serialized(f)) { f.SetValue(copy, Copy(f.GetValue(value), f.FieldType, map, depth + 1)); }
				}
			}
			return copy;
		}
	}
}
