/*
 * On entry, turns looping off for each target clip that is an EffectClip; OfType skips all other
 * targets.
 */
using System.Linq;

namespace Ixrelin.Scheduler
{
	public class EffectTurnOffClip : HasTargetClipBase
	{
		public EffectTurnOffClip()
		{
		}

		protected override void OnEnter(ClipParameter clipParameter)
		{
			foreach (var clip in TargetClips.OfType<EffectClip>())
			{
				clip.TurnOff();
			}
		}
	}
}
