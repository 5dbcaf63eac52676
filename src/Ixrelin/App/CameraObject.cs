/*
 * Describes one named camera on a CameraLayer as public fields, with defaults set in the
 * constructor. The SetCamera overloads derive position, rotation, roll and planeInFocus from an
 * eye point, an aim point and a roll angle, and the longer overload also sets the clip planes,
 * field of view and fNumber.
 */
using UnityEngine;
using Ixrelin.Renderer;

namespace Ixrelin.App
{
	public class CameraObject
	{
		public const float					DefaultFieldOfView = 53.0f;
		private string						name;
		private CameraLayer					layer;
		public Vector3						position;
		public Quaternion					rotation;
		public float						nearClipPlane;
		public float						farClipPlane;
		public float						fieldOfView;
		public float						fNumber;
		public float						planeInFocus;
		public float						roll;
		public bool							interporation;
		public float						interporationTime;
		public float						interporationLimitTime;
		
		public CameraObject( string name, CameraLayer layer )
		{
			this.name = name;
			this.layer = layer;
			position = Vector3.zero;
			rotation = Quaternion.identity;
			nearClipPlane = 0.1f;
			farClipPlane = 2000.0f;	// 根本的な解決とは言えないけど
			fieldOfView = DefaultFieldOfView;
			fNumber = 1.0f;
			planeInFocus = 4.0f;
			interporation = false;
		}

		public string GetName()
		{
			return name;
		}

		public CameraLayer GetLayer()
		{
			return layer;
		}

		public void SetCamera( Vector3 eyePosition, Vector3 aimPosition, float rotation, Vector3 upVector )
		{
			Vector3 look = aimPosition - eyePosition;
			this.position = eyePosition;
			// The roll angle, in degrees, is applied about the camera's own forward axis after
			// aiming; for eye (0,0,0), aim (0,0,10), roll 0 and up Vector3.up, the result is the
			// identity rotation.
			this.rotation = Quaternion.LookRotation( look.normalized, upVector ) * Quaternion.Euler( 0.0f, 0.0f, rotation );
			// The focus distance is the eye-to-aim distance, 10 in that example; if eye equals
			// aim, it becomes 0.
			this.planeInFocus = look.magnitude;
			this.roll = rotation;
		}

		public void SetCamera( Vector3 eyePosition, Vector3 aimPosition, float rotation, Vector3 upVector, float nearClipPlane, float farClipPlane, float fieldOfView, float fNumber )
		{
			SetCamera( eyePosition, aimPosition, rotation, upVector );
			this.nearClipPlane = nearClipPlane;
			this.farClipPlane = farClipPlane;
			this.fieldOfView = fieldOfView;
			this.fNumber = fNumber;
		}

		public void SetCamera( Vector3 eyePosition, Vector3 aimPosition, float rotation )
		{
			// This short form aims using world up, Vector3.up.
			SetCamera( eyePosition, aimPosition, rotation, Vector3.up );
		}
	}
}
