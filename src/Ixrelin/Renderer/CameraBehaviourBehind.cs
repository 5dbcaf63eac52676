/*
 * Around its camera's render, discards view surface one0 and the depth surface beforehand, then
 * marks one0 restore-expected and discards depth afterwards.
 */
using UnityEngine;

namespace Ixrelin.Renderer
{
	[RequireComponent(typeof(Camera))]
	public class CameraBehaviourBehind : MonoBehaviour
	{
		private void OnPreRender()
		{
			CameraManager.GetInstance().GetViewSurfaceOne0().DiscardContents();
			CameraManager.GetInstance().GetDepthSurface().DiscardContents();
		}
		private void OnPostRender()
		{
			CameraManager.GetInstance().GetViewSurfaceOne0().MarkRestoreExpected();
			CameraManager.GetInstance().GetDepthSurface().DiscardContents();
		}
	}
}
