/*
 * Blends out a surface over the clip. OnEnter adds a SurfaceBlend to the main loop object and
 * turns on view cloning, OnIdle lowers the blend's alpha as the clip progresses, and OnExit
 * destroys the component.
 */
using UnityEngine;
using Ixrelin.Scheduler;
using Ixrelin.Renderer;

namespace Ixrelin.Scheduler
{
    public class CrossFadeClip : ResizableClip
    {
		SurfaceBlend _surfaceBlend;
		
        public CrossFadeClip()
        {
        }

        //----------------------------------------------------------------
        protected override void OnEnter(ClipParameter clipParameter)
        {

			_surfaceBlend = MainLoop.Instance.gameObject.AddComponent<SurfaceBlend>();
			_surfaceBlend.SetControlSectionType(RenderContext.ControlSectionType.Cut);
            RenderUtility.GetInstance().SetViewCloneEnabled(true);
        }

        //----------------------------------------------------------------
        protected override void OnIdle(ClipParameter clipParameter)
        {
			// Multiplying by 1.0f makes the division floating point; count 0 gives 1.0 and count
			// 15 of a 30-frame span gives 0.5.
			float alpha = 1.0f - (Count * 1.0f / (EndFrame - BeginFrame));
			_surfaceBlend.SetAlpha(alpha); 
        }
		
		//----------------------------------------------------------------
		
		protected override void OnExit(ClipParameter clipParameter)
        {
			GameObject.Destroy(_surfaceBlend);
		}
    }
}
