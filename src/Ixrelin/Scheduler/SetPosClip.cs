/*
 * On enter, sets a proxy actor's translation, rotation and scale. Rotation has no initializer, so
 * unless it is set it is the all-zero quaternion.
 */
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public class SetPosClip : ClipBase
	{
		public Vector3 Translation;

		public Quaternion Rotation;

		public Vector3 Scale = Vector3.one;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			ProxyActor proxyActor = clipParameter.GetActor(this.actorIndex) as ProxyActor;
			if (proxyActor != null)
			{
				proxyActor.SetTransform(this.Translation, this.Rotation, this.Scale);
			}
		}
	}
}
