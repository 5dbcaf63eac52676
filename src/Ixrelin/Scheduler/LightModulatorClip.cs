/*
 * On enter, activates the cut-scene LightModulator and sets its individual, auxiliary, environment
 * and emissive factors, each defaulting to 1. Nothing is reset on exit, so the values persist
 * after the clip.
 */
using Ixrelin.Renderer;

namespace Ixrelin.Scheduler
{
	public class LightModulatorClip : ClipBase
	{
		public float IndividualLight = 1f;

		public float AuxiliaryLight = 1f;

		public float EnvironmentLight = 1f;

		public float EmissiveLight = 1f;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			LightModulator lightModulator = CutScenePlayer.Instance.LightManager.LightModulator;
			lightModulator.gameObject.SetActive(true);
			lightModulator.SetIndividualLight(this.IndividualLight);
			lightModulator.SetAuxiliaryLight(this.AuxiliaryLight);
			lightModulator.SetEnvironmentLight(this.EnvironmentLight);
			lightModulator.SetEmissiveLight(this.EmissiveLight);
		}
	}
}
