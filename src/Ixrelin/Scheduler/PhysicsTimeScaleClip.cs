/*
 * Sets a proxy actor's physics time scale for the clip's span and resets it to 1 on exit.
 */
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public class PhysicsTimeScaleClip : ResizableClip
	{
		public const float MIN = 0f;

		public const float MAX = 1f;

		[SerializeField]
		private float _timeScale;

		public float TimeScale
		{
			get
			{
				return this._timeScale;
			}
			set
			{
				// Clamps to the MIN..MAX range, so 1.5 becomes 1 and -0.2 becomes 0. Unity writes
				// serialized values straight into the field, and those values bypass this clamp.
				this._timeScale = Mathf.Clamp(value, 0f, 1f);
			}
		}

		protected override void OnEnter(ClipParameter clipParameter)
		{
			ProxyActor proxyActor = clipParameter.GetActor(this.actorIndex) as ProxyActor;
			if (proxyActor != null)
			{
				proxyActor.SetPhysicsTimeScale(this._timeScale);
			}
		}

		protected override void OnExit(ClipParameter clipParameter)
		{
			ProxyActor proxyActor = clipParameter.GetActor(this.actorIndex) as ProxyActor;
			if (proxyActor != null)
			{
				// Always resets to 1, not to the scale in effect before the clip.
				proxyActor.SetPhysicsTimeScale(1f);
			}
		}
	}
}
