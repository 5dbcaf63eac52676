/*
 * For a proxy actor only, makes it visible and plays the named motion on enter, then hides it on
 * exit. Other actor kinds are ignored.
 */
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public class MotionClip : ResizableClip
	{
		public string motionName;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			ProxyActor proxyActor = clipParameter.GetActor(this.actorIndex) as ProxyActor;
			if (proxyActor != null)
			{
				proxyActor.SetVisible(true);
				AnimationClip motion = CutScenePackManager.Instance.FindMotionResource(this.motionName);
				proxyActor.SetEventMotion(motion);
			}
		}

		protected override void OnExit(ClipParameter clipParameter)
		{
			ProxyActor proxyActor = clipParameter.GetActor(this.actorIndex) as ProxyActor;
			if (proxyActor != null)
			{
				proxyActor.SetVisible(false);
			}
		}
	}
}
