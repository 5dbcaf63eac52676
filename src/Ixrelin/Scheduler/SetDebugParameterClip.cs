/*
 * Holds HideBlockName; its OnEnter override has an empty body.
 */
namespace Ixrelin.Scheduler
{
	public class SetDebugParameterClip : ClipBase
	{
		public string HideBlockName;

		protected override void OnEnter(ClipParameter clipParameter)
		{
		}
	}
}
