/*
 * Before its camera renders, discards view surface one depth and the depth surface; afterwards
 * marks both restore-expected and discards only the depth surface's colour, keeping its depth
 * buffer.
 */
using UnityEngine;

namespace Ixrelin.Renderer
{
	[RequireComponent(typeof(Camera))]
	public class CameraBehaviourDepth : MonoBehaviour
	{
		private void OnPreRender()
		{
			CameraManager.GetInstance().GetViewSurfaceOneDepth().DiscardContents();
			CameraManager.GetInstance().GetDepthSurface().DiscardContents();
		}
		private void OnPostRender()
		{
			CameraManager.GetInstance().GetViewSurfaceOneDepth().MarkRestoreExpected();
			CameraManager.GetInstance().GetDepthSurface().MarkRestoreExpected();
			CameraManager.GetInstance().GetDepthSurface().DiscardContents(true, false);
		}
	}
}
