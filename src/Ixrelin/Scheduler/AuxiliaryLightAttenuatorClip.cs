/*
 * On entry, activates the cut scene light manager's shared light attenuator and copies the clip's
 * four light multipliers into it. Nothing is undone on exit, so the values stay until something
 * else changes them.
 */
using Ixrelin.Renderer;

namespace Ixrelin.Scheduler{
    #region Light Attenuator Clip

    public class AuxiliaryLightAttenuatorClip : ClipBase
    {
        public float IndividualLight = 1.0f;

        public float AuxiliaryLight = 1.0f;

        public float EnvironmentLight = 1.0f;

        public float EmissiveLight = 1.0f;

        protected override void OnEnter(ClipParameter clipParameter)
        {
            var ambientMgr = CutScenePlayer.Instance.LightManager;
            var ambient = ambientMgr.LightAttenuator;

            // The manager creates this object inactive, so it has to be activated before use.
            ambient.gameObject.SetActive( true );
            ambient.SetIndividualLight(this.IndividualLight);
            ambient.SetAuxiliaryLight(this.AuxiliaryLight);
            ambient.SetEnvironmentLight(this.EnvironmentLight);
            ambient.SetEmissiveLight(this.EmissiveLight);
        }
    }

    #endregion
}
