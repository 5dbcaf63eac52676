/*
 * Drives a named cutscene camera for the length of the clip. OnEnter caches the resource found
 * under CameraName and creates a cinema-layer camera only when it exists. OnIdle samples that
 * resource and applies eye, aim, roll, up, near, far and fov, and OnExit removes the camera and
 * drops the cache.
 */
using UnityEngine;

using Ixrelin.App;
	
namespace Ixrelin.Scheduler
{
    public class CameraClip : ResizableClip
    {
		public string CameraName;
		private CutSceneCameraParameter _camera;
		
        public CameraClip()
        {
        }

        protected override void OnEnter(ClipParameter clipParameter)
        {
			_camera = CutScenePackManager.Instance.FindCameraResource(CameraName);

			if(null != _camera)
			{	
				Ixrelin.App.Api.CreateCamera(CameraName,	CameraLayer.CameraLayer_CINEMA);
			}
		}

        protected override void OnIdle(ClipParameter clipParameter)
        {
			if(null != _camera)
			{
				CameraObject camera = Ixrelin.App.Api.GetCamera(CameraName);
				if(null != camera)
				{
					CameraParameter cameraParameter;
					cameraParameter = new CameraParameter();
					// Count is divided by CDevFramePerFrame to get the sample frame, e.g. a count
					// of 30 with a value of 2 samples frame 15.0.
					_camera.GetCameraParamByFrame(
						((float)Count) / ((float)ScheduleTimer.CDevFramePerFrame),
						out cameraParameter);

		            camera.SetCamera(	cameraParameter.eye,
						            	cameraParameter.aim,
										cameraParameter.Roll,
										cameraParameter.up,
						            	cameraParameter.Near,
						            	cameraParameter.Far,
						            	cameraParameter.Fov,
						            	1.0f);
				}
			}		
        }
		
		protected override void OnExit(ClipParameter clipParameter)
		{
			Ixrelin.App.Api.RemoveCamera(CameraName);
			_camera = null;
		}

        public static int GetCameraLength(CutSceneCameraParameter cameraParameter)
        {
            // The cast truncates the time span before scaling: start 0.0 and end 2.5 with a factor
            // of 2 give (int)2.5 * 2 = 4.
            return (int)(cameraParameter.EndTime - cameraParameter.StartTime) 
                        * ScheduleTimer.CDevFramePerFrame;
        }
    }
}
