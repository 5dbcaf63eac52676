/*
 * On enter, activates the cut-scene LightContext object and sets its exposure, which defaults to
 * 1.
 */
using Ixrelin.Renderer;

namespace Ixrelin.Scheduler
{
	public class LightContextClip : ClipBase
	{
		public float Exposure = 1f;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			LightContext lightContext = CutScenePlayer.Instance.LightManager.LightContext;
			// The object is activated before exposure is set; no OnExit deactivates it.
			lightContext.gameObject.SetActive(true);
			lightContext.SetExposure(this.Exposure);
		}
	}
}
