/*
 * On enter, shows or hides a proxy actor. When a shown actor's real name contains the player
 * fairy's name, its app actor's third actor is reset to idle if that actor is a CinemaIdleActor.
 */
using Ixrelin.App;
using Ixrelin.Cinema;
using Ixrelin.Db;
using System;

namespace Ixrelin.Scheduler
{
	public class ShowHideClip : ClipBase
	{
		public bool IsVisible;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			ProxyActor proxyActor = clipParameter.GetActor(this.actorIndex) as ProxyActor;
			if (proxyActor != null)
			{
				proxyActor.SetVisible(this.IsVisible);
				if (proxyActor.RealActorName.Contains(Ixrelin.Db.Api.GetPlayerFairyName()) && this.IsVisible)
				{
					AppActor appActor = AppManager._i.appActorManager.FindActor(proxyActor.RealActorName);
					if (appActor != null)
					{
						// Assumes actors has at least three entries; a shorter array throws here.
						CinemaIdleActor cinemaIdleActor = appActor.actors[2] as CinemaIdleActor;
						if (cinemaIdleActor != null)
						{
							cinemaIdleActor.SetIdle();
						}
					}
				}
			}
		}
	}
}
