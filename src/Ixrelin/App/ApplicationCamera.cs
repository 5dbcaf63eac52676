/*
 * Holds one shared set of camera parameters and copies them onto a Unity camera on request.
 * Callers set values on the object returned by GetInstance, then call UpdateCamera to push
 * position, rotation, clip planes and a converted field of view onto a GameObject. fNumber and
 * planeInFocus are only stored and read back. Static Interpolate overloads blend two values by a
 * ratio.
 */
using UnityEngine;
using Ixrelin.Renderer;

namespace Ixrelin.App
{
	public class ApplicationCamera
	{
		private Vector3					position;
		private Quaternion				rotation;
		private float					nearClipPlane;
		private float					farClipPlane;
		private float					fieldOfView;
		private float					fNumber;
		private float					planeInFocus;
		
		/// <summary>
		/// Created once when the class is first used; every GetInstance call returns this same
		/// object, so all callers share one set of values.
		/// </summary>
		private static ApplicationCamera s_instance = new ApplicationCamera();

		public static ApplicationCamera GetInstance()
		{
			return s_instance;
		}

		public void SetPosition( Vector3 position )
		{
			this.position = position;
		}

		public Vector3 GetPosition()
		{
			return position;
		}

		public void SetRotation( Quaternion rotation )
		{
			this.rotation = rotation;
		}

		public Quaternion GetRotation()
		{
			return rotation;
		}

		public void SetNearClipPlane( float nearClipPlane )
		{
			this.nearClipPlane = nearClipPlane;
		}

		public float GetNearClipPlane()
		{
			return nearClipPlane;
		}

		public void SetFarClipPlane( float farClipPlane )
		{
			this.farClipPlane = farClipPlane;
		}

		public float GetFarClipPlane()
		{
			return farClipPlane;
		}

		public void SetFieldOfView( float fieldOfView )
		{
			this.fieldOfView = fieldOfView;
		}

		public float GetFieldOfView()
		{
			return fieldOfView;
		}

		public void SetFNumber( float fNumber )
		{
			this.fNumber = fNumber;
		}

		public float GetFNumber()
		{
			return fNumber;
		}

		public void SetPlaneInFocus( float planeInFocus )
		{
			this.planeInFocus = planeInFocus;
		}

		public float GetPlaneInFocus()
		{
			return planeInFocus;
		}

		public void UpdateCamera( GameObject cameraGameObject )
		{
			// transform
			cameraGameObject.transform.position = position;
			cameraGameObject.transform.rotation = rotation;

			// camera component
			Camera camera = (Camera)cameraGameObject.GetComponent<Camera>();
			camera.nearClipPlane = nearClipPlane;
			camera.farClipPlane = farClipPlane;
			// The stored fieldOfView is converted by RenderUtility.GetVerticalFieldOfView, using
			// the logical screen width and height from CameraManager, before it reaches
			// Camera.fieldOfView.
			camera.fieldOfView = RenderUtility.GetVerticalFieldOfView( fieldOfView, Ixrelin.Renderer.CameraManager.GetInstance().GetLogicalScreenWidth(), Ixrelin.Renderer.CameraManager.GetInstance().GetLogicalScreenHeight() );
		}

		/// <summary>
		/// Linear blend: ratio 0 gives source and 1 gives destination; for source 2, destination 6
		/// and ratio 0.25 the result is 2*0.75 + 6*0.25 = 3. Ratios outside 0..1 extrapolate.
		/// </summary>
		public static float Interpolate( float source, float destination, float ratio )
		{
			return source * ( 1.0f - ratio ) + destination * ratio;
		}

		public static Vector3 Interpolate( Vector3 source, Vector3 destination, float ratio )
		{
			return source * ( 1.0f - ratio ) + destination * ratio;
		}

		public static Quaternion Interpolate( Quaternion source, Quaternion destination, float ratio )
		{
			// Unlike the other overloads, Quaternion.Slerp clamps ratio to 0..1 and follows the
			// arc between the two rotations.
			return Quaternion.Slerp( source, destination, ratio );
		}

		public static Color Interpolate( Color source, Color destination, float ratio )
		{
			return source * ( 1.0f - ratio ) + destination * ratio;
		}
	}
}
