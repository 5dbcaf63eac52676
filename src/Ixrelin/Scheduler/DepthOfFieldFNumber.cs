/*
 * Runs in the editor as well, and after each frame's updates copies the f-number slider value (1
 * to 16) to the active camera, if one exists.
 */
using System;
using Ixrelin.App;
using Ixrelin.Renderer;
using UnityEngine;

namespace Ixrelin.Scheduler
{
	[ExecuteInEditMode]
	public class DepthOfFieldFNumber : DepthOfField
	{
		[Range(1f, 16f)]
		public float fNumber = 1f;
		private void LateUpdate()
		{
			CameraObject actCamera = App.Api.GetActiveCamera();
			if(null != actCamera)
			{
				actCamera.fNumber = fNumber;
			}
		}
	}
}
