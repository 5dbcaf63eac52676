/*
 * Disables the named physics group on the actor on entry and enables it again on exit, unless
 * enablePhysicsOnExit is false.
 */
namespace Ixrelin.Scheduler
{
	public class DisablePhysicsClip : ResizableClip
	{
	    public string GroupName;
	    public string reserve;
		public bool enablePhysicsOnExit = true; 
		
	    public DisablePhysicsClip()
	    {
	    }
	
	    protected override void OnEnter(ClipParameter clipParameter)
	    {
			ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
			if(null != actor)
			{
				actor.SetPhysicsGroupEnable(
					GroupName,
					false);
				
				var mccScheduler = clipParameter.Scheduler as Motion.MccScheduler;
				// When the MccScheduler is no longer than the clip, e.g. length 90 with frame 0
				// and endFrame 120, the clip is marked run-once and its sub-status is set to Auto.
				if (mccScheduler != null && mccScheduler.GetLength() <= endFrame - frame)
				{
					IsRunOnce = true;
					SubStatus = ClipSubStatus.Auto;
				}
			}
	    }
	
	    protected override void OnExit(ClipParameter clipParameter)
	    {
			if(enablePhysicsOnExit)
			{
				ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
				if(null != actor)
				{
					actor.SetPhysicsGroupEnable(
						GroupName,
						true);
				}
			}
	    }
	}
}
