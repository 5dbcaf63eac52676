/*
 * On enter, turns the named physics group of a proxy actor on or off. Nothing is reverted on exit,
 * so the setting remains after the clip ends.
 */
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public class PhysicsOnOffClip : ClipBase
	{
		[SerializeField]
		private string groupName;

		[SerializeField]
		private bool enable;

		public string GroupName
		{
			get
			{
				return this.groupName;
			}
			set
			{
				this.groupName = value;
			}
		}

		public bool Enable
		{
			get
			{
				return this.enable;
			}
			set
			{
				this.enable = value;
			}
		}

		protected override void OnEnter(ClipParameter clipParameter)
		{
			ProxyActor proxyActor = clipParameter.GetActor(this.actorIndex) as ProxyActor;
			if (proxyActor != null)
			{
				proxyActor.SetPhysicsGroupEnable(this.groupName, this.enable);
			}
		}
	}
}
