/*
 * On enter, shows or hides a proxy actor's resident effect according to IsVisible.
 */
namespace Ixrelin.Scheduler
{
	public class ResidentShowHideClip : ClipBase
	{
		public bool IsVisible;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			ProxyActor proxyActor = clipParameter.GetActor(this.actorIndex) as ProxyActor;
			if (proxyActor != null)
			{
				proxyActor.SetResidentEffectVisible(this.IsVisible);
			}
		}
	}
}
