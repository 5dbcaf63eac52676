	
/*
 * Sets depth of field on entry: a positive FNumber turns it on with that value, while zero or a
 * negative value turns it off.
 */
namespace Ixrelin.Scheduler
{
	public class DepthOfFieldClip : ClipBase
    {
	    public float FNumber = 1.0f;
		
		public DepthOfFieldClip()
	    {
	    }

        protected override void OnEnter(ClipParameter clipParameter)
        {
			if(FNumber > 0)
			{
				CutScenePlayer.Instance.LightManager.SetEnableDepthOfField(true);
				CutScenePlayer.Instance.LightManager.FNumber = FNumber;
			}
			else
			{
				CutScenePlayer.Instance.LightManager.SetEnableDepthOfField(false);
			}
        }
	}
}
