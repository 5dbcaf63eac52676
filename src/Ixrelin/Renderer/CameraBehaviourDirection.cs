/*
 * Discards the direction surface before its camera renders; afterwards marks it restore-expected
 * and discards only its depth, keeping colour.
 */
using UnityEngine;

namespace Ixrelin.Renderer
{
	[RequireComponent(typeof(Camera))]
	public class CameraBehaviourDirection : MonoBehaviour
	{
		private void OnPreRender()
		{
			CameraManager.GetInstance().GetDirectionSurface().DiscardContents();
		}
		private void OnPostRender()
		{
			CameraManager.GetInstance().GetDirectionSurface().MarkRestoreExpected();
			CameraManager.GetInstance().GetDirectionSurface().DiscardContents(false, true);
		}
	}
}
