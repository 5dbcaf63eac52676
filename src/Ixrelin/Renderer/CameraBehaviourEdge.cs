/*
 * Before and after its camera renders, marks the view and depth surfaces as expected to be
 * restored, and discards the depth surface's colour while keeping its depth buffer.
 */
using UnityEngine;

namespace Ixrelin.Renderer
{
	[RequireComponent(typeof(Camera))]
	public class CameraBehaviourEdge : MonoBehaviour
	{
		private void OnPreRender()
		{
			CameraManager.GetInstance().GetViewSurface().MarkRestoreExpected();
			CameraManager.GetInstance().GetDepthSurface().MarkRestoreExpected();
			CameraManager.GetInstance().GetDepthSurface().DiscardContents(true, false);
		}
		private void OnPostRender()
		{
			CameraManager.GetInstance().GetViewSurface().MarkRestoreExpected();
			CameraManager.GetInstance().GetDepthSurface().MarkRestoreExpected();
			CameraManager.GetInstance().GetDepthSurface().DiscardContents(true, false);
		}
	}
}
