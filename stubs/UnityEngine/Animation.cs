// Stand-in for the Unity engine: animation. AnimationCurve evaluates for real (Hermite between keys); the
// Animation, Animator and particle components are holders that remember what was played and answer from
// the clips' lengths (a clip without data has length 0 and ends at once).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode { AlwaysAnimate = 0 }

	public struct Keyframe
	{
		internal float time, value, inTangent, outTangent;
		internal bool auto;
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys)
		{
			m_Keys = new List<Keyframe>(keys ?? new Keyframe[0]);
			m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
		}
		public int length { get { return m_Keys.Count; } }
		// The key's tangents are smoothed from its neighbours, and those of the keys added this way beside it.
		public int AddKey(float time, float value)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < time) { i++; }
			if (i < m_Keys.Count && m_Keys[i].time == time) { return -1; }
			m_Keys.Insert(i, new Keyframe(time, value, 0f, 0f) { auto = true });
			for (int k = Math.Max(0, i - 1); k <= Math.Min(m_Keys.Count - 1, i + 1); k++)
			{
				Keyframe key = m_Keys[k];
				if (!key.auto) { continue; }
				Keyframe a = m_Keys[Math.Max(0, k - 1)], b = m_Keys[Math.Min(m_Keys.Count - 1, k + 1)];
				key.inTangent = key.outTangent = b.time > a.time ? (b.value - a.value) / (b.time - a.time) : 0f;
				m_Keys[k] = key;
			}
			return i;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}
		// Clamped outside the keys; cubic Hermite between two keys with the out/in tangents.
		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) { return 0f; }
			if (time <= m_Keys[0].time || n == 1) { return m_Keys[0].value; }
			if (time >= m_Keys[n - 1].time) { return m_Keys[n - 1].value; }
			int i = 1;
			while (m_Keys[i].time < time) { i++; }
			Keyframe a = m_Keys[i - 1], b = m_Keys[i];
			float dt = b.time - a.time;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) { return a.value; }
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AnimationState
	{
		internal AnimationClip m_Clip;
		internal bool m_Playing;
		internal float m_Start;
		public float speed { get; set; } = 1f;
		internal bool Playing { get { return m_Playing && (Time.time - m_Start) * speed < (m_Clip != null ? m_Clip.length : 0f); } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
		public AnimationState this[string name] { get { return m_States.TryGetValue(name, out AnimationState s) ? s : null; } }
		public void AddClip(AnimationClip clip, string newName) { m_States[newName] = new AnimationState { m_Clip = clip }; }
		public void RemoveClip(string clipName) { m_States.Remove(clipName); }
		public int GetClipCount() { return m_States.Count; }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Playing; }
		// Starts the clip once the ones playing have ended; with nothing simulated, the queue is not kept.
		public AnimationState PlayQueued(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) { return null; }
			s.m_Playing = true;
			s.m_Start = Time.time;
			return s;
		}
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.m_Playing = false; } }
		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_States.Values).GetEnumerator(); }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_Length, m_NormalizedTime;
		public bool IsName(string name) { return m_Name != null && (m_Name == name || m_Name.EndsWith("." + name)); }
		public float length { get { return m_Length; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		/// <summary>
		/// Always false in this stub, whereas Unity reports whether the current state's motion
		/// loops.
		/// </summary>
		public bool loop { get { return false; } }
	}

	public sealed class Animator : Behaviour
	{
		sealed class Layer { internal string m_State; internal float m_Start; }
		readonly Dictionary<int, Layer> m_Layers = new Dictionary<int, Layer>();
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		/// <summary>
		/// This stub counts the layers played so far, at least 1 when a controller is set, whereas
		/// Unity returns the number of layers the controller defines.
		/// </summary>
		public int layerCount { get { return runtimeAnimatorController != null ? Math.Max(1, m_Layers.Count) : 0; } }

		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			float len = ClipLength(stateName);
			m_Layers[Math.Max(0, layer)] = new Layer { m_State = stateName, m_Start = Time.time - normalizedTime * len };
		}
		/// <summary>
		/// The transitionDuration is ignored in this stub: the state starts at once with no blend,
		/// whereas Unity fades into it over that time.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (!m_Layers.TryGetValue(layerIndex, out Layer l)) { return new AnimatorStateInfo(); }
			float len = ClipLength(l.m_State);
			return new AnimatorStateInfo { m_Name = l.m_State, m_Length = len, m_NormalizedTime = len > 0f ? (Time.time - l.m_Start) / len : 1f };
		}
		/// <summary>
		/// No transition is ever in progress in this stub, so this always gives an empty state
		/// info; Unity gives the state being blended to during a transition.
		/// </summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		float ClipLength(string stateName)
		{
			if (runtimeAnimatorController == null || stateName == null) { return 0f; }
			foreach (AnimationClip c in runtimeAnimatorController.animationClips)
			{
				if (c != null && (c.name == stateName || stateName.EndsWith("." + c.name))) { return c.length; }
			}
			return 0f;
		}
	}

	public enum ParticleSystemShapeType { Mesh = 6 }

	// Alive while playing (a system loops by default); there are no particles.
	public sealed class ParticleSystem : Component
	{
		// A view on the system's shape settings, as in Unity: writes go to the system.
		public struct ShapeModule
		{
			readonly ParticleSystem m_System;
			internal ShapeModule(ParticleSystem system) { m_System = system; }
			public ParticleSystemShapeType shapeType { get { return m_System.m_ShapeType; } set { m_System.m_ShapeType = value; } }
			public Mesh mesh { get { return m_System.m_ShapeMesh; } set { m_System.m_ShapeMesh = value; } }
		}
		ParticleSystemShapeType m_ShapeType;
		Mesh m_ShapeMesh;
		public ShapeModule shape { get { return new ShapeModule(this); } }
		bool m_Playing;
		public bool enableEmission { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		/// <summary>
		/// Always 0 in this stub, unlike Unity, which counts the particles currently alive.
		/// </summary>
		public int particleCount { get { return 0; } }
		public bool IsAlive() { return m_Playing; }
		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
	}

	public sealed class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public int particleCount { get { return 0; } }
	}
}
