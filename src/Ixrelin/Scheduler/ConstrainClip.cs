/*
 * On entry, looks up the actor named by ActorName in the scheduler, constrains it to this clip's
 * actor at ElementName, and makes it visible.
 */
using UnityEngine;

namespace Ixrelin.Scheduler
{
    public class ConstrainClip : ClipBase
    {
		public string ActorName;
		public string ElementName;
		
        public ConstrainClip()
        {
        }

        protected override void OnEnter(ClipParameter clipParameter)
        {
			ProxyActor actor = (ProxyActor)clipParameter.GetActor(actorIndex);
			ProxyActor other = clipParameter.Scheduler.GetActor<ProxyActor>(ActorName);

			other.Constrain(actor, ElementName);
			other.SetVisible(true);
		}
	}
}
