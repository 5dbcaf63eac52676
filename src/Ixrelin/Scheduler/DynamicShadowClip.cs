/*
 * On entry, activates the light manager's dynamic shadow object and gives it this clip's near,
 * far, light distance, depth exponent and bias values, then sets the sub-status to Auto.
 */
using Ixrelin.Renderer;

namespace Ixrelin.Scheduler
{
	public class DynamicShadowClip : ClipBase
	{
	    public float NearDistance = 0.0f;
        public float FarDistance = 50.0f;
        public float LightDistance = 50.0f;
        public float DepthExponent = 4.0f;
		public float DepthBias = 0.07f;
		
	    public DynamicShadowClip()
	    {
	    }

	    protected override void OnEnter(ClipParameter clipParameter)
	    {
			DynamicShadow dynamicShadow = CutScenePlayer.Instance.LightManager.DynamicShadow;
			dynamicShadow.gameObject.SetActive(true);
            dynamicShadow.SetNearDistance(NearDistance);
            dynamicShadow.SetFarDistance(FarDistance);
            dynamicShadow.SetLightDistance(LightDistance);
            dynamicShadow.SetDepthExponent(DepthExponent);
            dynamicShadow.SetDepthBias(DepthBias);
	        SubStatus = ClipSubStatus.Auto;
	    }
	}
}
