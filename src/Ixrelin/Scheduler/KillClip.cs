/*
 * On enter, sets IsKilled on each target clip; an empty TargetClips does nothing.
 */
namespace Ixrelin.Scheduler
{
	public class KillClip : HasTargetClipBase
	{
		protected override void OnEnter(ClipParameter clipParameter)
		{
			ClipBase[] array = this.TargetClips;
			for (int i = 0; i < array.Length; i++)
			{
				ClipBase clipBase = array[i];
				clipBase.IsKilled = true;
			}
		}
	}
}
