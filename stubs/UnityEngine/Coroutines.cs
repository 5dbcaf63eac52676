// Stand-in for the Unity engine: coroutines. A coroutine runs to its first yield at once, then resumes after
// Update each frame once its wait is over (null: next frame; WaitForSeconds; a nested IEnumerator or
// Coroutine: when that ends; WWW: when done). Deactivating or destroying the owner stops it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_StepFrame;
		internal bool m_Done;
		internal Coroutine() { }
	}

	// Something a coroutine can wait on until it is done (WWW).
	internal interface IAsyncWait { bool IsDone { get; } }

	internal static class Coroutines
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_Owner = owner };
			co.m_Stack.Push(routine);
			Step(co);
			if (!co.m_Done) { lock (s_Running) { s_Running.Add(co); } }
			return co;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			lock (s_Running)
			{
				foreach (Coroutine co in s_Running)
				{
					if (co.m_Owner == (object)owner) { co.m_Done = true; }
				}
				s_Running.RemoveAll(c => c.m_Done);
			}
		}

		internal static void Resume()
		{
			foreach (Coroutine co in Snapshot())
			{
				if (co.m_Done || co.m_StepFrame == Time.frameCount) { continue; }
				if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
				if (Ready(co)) { Step(co); }
			}
			lock (s_Running) { s_Running.RemoveAll(c => c.m_Done); }
		}
		static Coroutine[] Snapshot() { lock (s_Running) { return s_Running.ToArray(); } }

		static bool Ready(Coroutine co)
		{
			object w = co.m_Wait;
			if (w is WaitForSeconds) { return Time.time >= co.m_WaitUntil; }
			if (w is Coroutine other) { return other.m_Done; }
			if (w is IAsyncWait a) { return a.IsDone; }
			return true;
		}

		static void Step(Coroutine co)
		{
			co.m_StepFrame = Time.frameCount;
			while (co.m_Stack.Count > 0)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (!moved) { co.m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = y;
				if (y is WaitForSeconds ws) { co.m_WaitUntil = Time.time + ws.m_Seconds; }
				return;
			}
			Finish(co);
		}

		// A coroutine waiting on this one goes on at once, in the same frame.
		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			foreach (Coroutine w in Snapshot())
			{
				if (!w.m_Done && w.m_Wait == co) { Step(w); }
			}
		}
	}
}
