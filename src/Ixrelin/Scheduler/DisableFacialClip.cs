/*
 * Keeps facial expressions off on the clip's actor by disabling them on every idle call, and turns
 * them back on in OnExit if the actor is still found.
 */
using Ixrelin.Motion;

namespace Ixrelin.Scheduler
{
	public class DisableFacialClip : ResizableClip
	{
	    public DisableFacialClip()
	    {
	    }
		
		protected override void OnIdle(ClipParameter clipParameter)
		{
			ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
			if(null != actor)
			{
				actor.EnableFacialExpression(false);
			}
		}
		
		protected override void OnExit(ClipParameter clipParameter)
		{
			ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
			if(null != actor)
			{
				actor.EnableFacialExpression(true);
			}
		}
	}
}
