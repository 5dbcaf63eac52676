/*
 * Hints Unity about render-texture lifetimes around each camera draw: before and after rendering,
 * these components discard surfaces or mark them for restore. The shadow, view and depth surfaces
 * belong to the CameraManager singleton. The view component also copies the finished view surface
 * into the RenderUtility intermediate texture. Each requires a Camera because Unity sends
 * OnPreRender and OnPostRender only to camera objects.
 */
using UnityEngine;

namespace Ixrelin.Renderer
{
  [
    RequireComponent(typeof(Camera))
  ]
  public class CameraBehaviourMenu : MonoBehaviour
  {
  }

  [
    RequireComponent(typeof(Camera))
  ]
  public class CameraBehaviourNull : MonoBehaviour
  {
    void OnPostRender()
    {
      CameraManager.GetInstance().DiscardContents();
    }
  }

  [
    RequireComponent(typeof(Camera))
  ]
  public class CameraBehaviourShadow : MonoBehaviour
  {
    void OnPreRender()
    {
      CameraManager.GetInstance().GetShadowSurface().DiscardContents();
    }

    void OnPostRender()
    {
      CameraManager.GetInstance().GetShadowSurface().MarkRestoreExpected();
      // DiscardContents takes discard-color then discard-depth, so here color is kept and only
      // depth is dropped.
      CameraManager.GetInstance().GetShadowSurface().DiscardContents(false, true);
    }
  }

  [
    RequireComponent(typeof(Camera))
  ]
  public class CameraBehaviourView : MonoBehaviour
  {
    void OnPreRender()
    {
      CameraManager.GetInstance().GetViewSurface().DiscardContents();
      CameraManager.GetInstance().GetDepthSurface().MarkRestoreExpected();
      // This is the reverse of the shadow case: color is discarded and depth kept. The restore
      // mark first tells Unity that reading the kept depth back is intended.
      CameraManager.GetInstance().GetDepthSurface().DiscardContents(true, false);
    }

    void OnPostRender()
    {
      CameraManager.GetInstance().GetViewSurface().MarkRestoreExpected();
      CameraManager.GetInstance().GetDepthSurface().MarkRestoreExpected();
      CameraManager.GetInstance().GetDepthSurface().DiscardContents(true, false);

      RenderContext context = RenderContext.GetInstance();
      CameraManager m = CameraManager.GetInstance();

      // The copy runs only when the manager, the render context and MicrofacetBRDF all allow the
      // intermediate surface.
      bool isViewEnabled = m.IsViewRenderEnabled() && context.IsIntermediateSurfaceEnabled() && MicrofacetBRDF.IsIntermediateSurfaceExisted();

      if (isViewEnabled)
      {
        RenderUtility ru = RenderUtility.GetInstance();
        RenderTexture viewSurface = m.GetViewSurface();
        RenderTexture intermediateTexture = ru.GetIntermediateTexture();

        intermediateTexture.DiscardContents();
        Graphics.Blit(viewSurface, intermediateTexture);
      }
    }
  }
}
