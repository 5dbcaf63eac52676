using UnityEngine;

namespace Ixrelin.Renderer
{
	/// <summary>
	/// The render debug tools: DebugManager adds it while debugging is on. It brings the debug
	/// menu and the debug camera, shows the frame rate on request and holds the debug switches.
	/// </summary>
	public class RenderDebug : MonoBehaviour
	{
		private static RenderDebug s_renderDebug = null;

		public static RenderDebug GetInstance()
		{
			return s_renderDebug;
		}

		//--------------------------------------

		private bool applicationMenuEnabled = false;	// デバッグ中もアプリの入力を受ける
		private bool debugCameraEnabled = false;
		private bool debugCameraLockEnabled = false;
		private bool debugFrameRateEnabled = false;
		private bool debugMenuEnabled = false;			// 詳細項目の表示

		private RenderDebugCamera renderDebugCamera = null;
		private RenderDebugFrameRate renderDebugFrameRate = null;

		//--------------------------------------
		// UnityEngine

		void Awake()
		{
			s_renderDebug = this;
			gameObject.AddComponent<RenderDebugMenu>();
			renderDebugCamera = gameObject.AddComponent<RenderDebugCamera>();
		}

		void OnDestroy()
		{
			if (s_renderDebug == this)
			{
				s_renderDebug = null;
			}
		}

		//--------------------------------------

		public void UpdateCamera(GameObject cameraGameObject)
		{
			renderDebugCamera.UpdateCamera(cameraGameObject);
		}

		public void SetApplicationMenuEnabled(bool applicationMenuEnabled)
		{
			this.applicationMenuEnabled = applicationMenuEnabled;
		}

		public bool IsApplicationMenuEnabled()
		{
			return applicationMenuEnabled;
		}

		public void SetDebugCameraEnabled(bool debugCameraEnabled)
		{
			this.debugCameraEnabled = debugCameraEnabled;
		}

		public bool IsDebugCameraEnabled()
		{
			return debugCameraEnabled;
		}

		public void SetDebugCameraLockEnabled(bool debugCameraLockEnabled)
		{
			this.debugCameraLockEnabled = debugCameraLockEnabled;
		}

		public bool IsDebugCameraLockEnabled()
		{
			return debugCameraLockEnabled;
		}

		/// <summary>
		/// The frame rate display is a component of its own, added when turned on and removed
		/// when turned off.
		/// </summary>
		public void SetDebugFrameRateEnabled(bool debugFrameRateEnabled)
		{
			this.debugFrameRateEnabled = debugFrameRateEnabled;
			if (debugFrameRateEnabled && renderDebugFrameRate == null)
			{
				renderDebugFrameRate = gameObject.AddComponent<RenderDebugFrameRate>();
			}
			else if (!debugFrameRateEnabled && renderDebugFrameRate != null)
			{
				Destroy(renderDebugFrameRate);
				renderDebugFrameRate = null;
			}
		}

		public bool IsDebugFrameRateEnabled()
		{
			return debugFrameRateEnabled;
		}

		public bool IsDebugMenuEnabled()
		{
			return debugMenuEnabled;
		}
	}
}
