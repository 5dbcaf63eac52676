using UnityEngine;
using Ixrelin.Common;

namespace Ixrelin.Renderer
{
	/// <summary>
	/// Renderer-wide values shared by the cameras and materials (the surfaces of the frame, the
	/// clocks that animate shaders, depth of field), plus colour and field-of-view conversions and
	/// the default textures and meshes.
	/// </summary>
	public class RenderUtility
	{
		private static RenderUtility s_renderUtility = new RenderUtility();

		public static RenderUtility GetInstance()
		{
			return s_renderUtility;
		}

		///////////////////////////////
		private int logicalResolution = 0;				// 論理解像度(長辺)
		private bool logicalResolutionEnabled = false;	// 無効:表示サイズのまま
		private bool captureEnabled = false;
		private bool viewCloneEnabled = false;
		private bool elapsedTimeEnabled = false;
		private PreciseTime elapsedTime = new PreciseTime(0L);
		private float fNumber = 1.0f;
		private float planeInFocus = 4.0f;

		private RenderTexture shadowTexture = null;
		private RenderTexture behindTexture = null;
		private RenderTexture viewTexture = null;
		private RenderTexture depthTexture = null;
		private RenderTexture intermediateTexture = null;
		private Matrix4x4 shadowMatrix = Matrix4x4.identity;
		private float oscillationProgress = 0.0f;
		private float fogProgress = 0.0f;
		private float emissionProgress = 0.0f;
		private Vector3 eyePosition = Vector3.zero;

		private Texture2D colorCorrectionTexture = null;
		private Texture2D defaultEffectTexture = null;
		private Texture2D defaultRadiationTexture = null;

		///////////////////////////////
		// 生成

		public static Mesh CreateFrameMesh()
		{
			return new Mesh();
		}

		public static Mesh CreateSurfaceMesh()
		{
			return new Mesh();
		}

		/// <summary>
		/// A 16-level colour lookup strip (16 slices of 16×16).
		/// </summary>
		public static Texture2D CreateColorCorrectionTexture()
		{
			return new Texture2D(256, 16);
		}

		/// <summary>
		/// Radiance as two paraboloids side by side.
		/// </summary>
		public static Texture2D CreateEnvironmentLightTexture()
		{
			return new Texture2D(2, 1);
		}

		public Texture2D GetColorCorrectionTexture()
		{
			if (colorCorrectionTexture == null)
			{
				colorCorrectionTexture = CreateColorCorrectionTexture();
			}
			return colorCorrectionTexture;
		}

		public Texture2D GetDefaultEffectTexture()
		{
			if (defaultEffectTexture == null)
			{
				defaultEffectTexture = new Texture2D(1, 1);
			}
			return defaultEffectTexture;
		}

		public Texture2D GetDefaultRadiationTexture()
		{
			if (defaultRadiationTexture == null)
			{
				defaultRadiationTexture = new Texture2D(1, 1);
			}
			return defaultRadiationTexture;
		}

		/// <summary>
		/// Mid gray over the whole range, with zero alpha: a grade that changes nothing.
		/// </summary>
		public GradientColorKey[] GetGrayGradientColorKeyArray()
		{
			Color gray = new Color(0.5f, 0.5f, 0.5f);
			return new GradientColorKey[] { new GradientColorKey(gray, 0.0f), new GradientColorKey(gray, 1.0f) };
		}

		public GradientAlphaKey[] GetGrayGradientAlphaKeyArray()
		{
			return new GradientAlphaKey[] { new GradientAlphaKey(0.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) };
		}

		///////////////////////////////
		// 変換

		/// <summary>
		/// sRGB to linear for rgb; alpha is kept.
		/// </summary>
		public static Vector4 GetDecodedSRGB(Vector4 color)
		{
			return new Vector4(DecodeSRGB(color.x), DecodeSRGB(color.y), DecodeSRGB(color.z), color.w);
		}

		/// <summary>
		/// Linear to sRGB for rgb; alpha is kept.
		/// </summary>
		public static Vector4 GetEncodedSRGB(Vector4 color)
		{
			return new Vector4(EncodeSRGB(color.x), EncodeSRGB(color.y), EncodeSRGB(color.z), color.w);
		}

		private static float DecodeSRGB(float value)
		{
			return (value <= 0.04045f) ? (value / 12.92f) : Mathf.Pow((value + 0.055f) / 1.055f, 2.4f);
		}

		private static float EncodeSRGB(float value)
		{
			return (value <= 0.0031308f) ? (value * 12.92f) : (1.055f * Mathf.Pow(value, 1.0f / 2.4f) - 0.055f);
		}

		/// <summary>
		/// Camera data holds the horizontal field of view; this gives the vertical one for a screen
		/// of width × height, so the width always sees the same. With no screen size the value is
		/// returned as it is.
		/// </summary>
		public static float GetVerticalFieldOfView(float fieldOfView, int width, int height)
		{
			if (width <= 0 || height <= 0)
			{
				return fieldOfView;
			}
			float tangent = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * height / width;
			return 2.0f * Mathf.Atan(tangent) * Mathf.Rad2Deg;
		}

		/// <summary>
		/// Carries a vertical field of view made for the current screen over to the next one. The
		/// inverse of GetVerticalFieldOfView is the same conversion with width and height swapped.
		/// </summary>
		public static float GetCurrentVerticalFieldOfView(float fieldOfView, int currentWidth, int currentHeight, int nextWidth, int nextHeight)
		{
			if (currentWidth <= 0 || currentHeight <= 0)
			{
				return fieldOfView;
			}
			return GetVerticalFieldOfView(GetVerticalFieldOfView(fieldOfView, currentHeight, currentWidth), nextWidth, nextHeight);
		}

		/// <summary>
		/// The platform's adjustment of a projection for rendering into a texture. The build targets
		/// OpenGL ES, whose clip space needs none.
		/// </summary>
		public Matrix4x4 GetGPUProjectionMatrix()
		{
			return Matrix4x4.identity;
		}

		/// <summary>
		/// The point the debug camera turns around.
		/// </summary>
		public Vector3 GetScenePivot()
		{
			return Vector3.zero;
		}

		///////////////////////////////
		// 解像度

		public int GetLogicalResolution()
		{
			return logicalResolution;
		}

		public bool IsLogicalResolutionEnabled()
		{
			return logicalResolutionEnabled;
		}

		public bool IsCaptureEnabled()
		{
			return captureEnabled;
		}

		///////////////////////////////
		// サーフェス

		public void SetShadowTexture(RenderTexture shadowTexture)
		{
			this.shadowTexture = shadowTexture;
		}

		public void SetBehindTexture(RenderTexture behindTexture)
		{
			this.behindTexture = behindTexture;
		}

		public void SetViewTexture(RenderTexture viewTexture)
		{
			this.viewTexture = viewTexture;
		}

		public RenderTexture GetViewTexture()
		{
			return viewTexture;
		}

		public void SetDepthTexture(RenderTexture depthTexture)
		{
			this.depthTexture = depthTexture;
		}

		public void SetIntermediateTexture(RenderTexture intermediateTexture)
		{
			this.intermediateTexture = intermediateTexture;
		}

		public RenderTexture GetIntermediateTexture()
		{
			return intermediateTexture;
		}

		public void SetShadowMatrix(Matrix4x4 shadowMatrix)
		{
			this.shadowMatrix = shadowMatrix;
		}

		/// <summary>
		/// A one-shot request: the effect camera copies the finished view into the clone surface
		/// and turns it off again.
		/// </summary>
		public void SetViewCloneEnabled(bool viewCloneEnabled)
		{
			this.viewCloneEnabled = viewCloneEnabled;
		}

		public bool IsViewCloneEnabled()
		{
			return viewCloneEnabled;
		}

		///////////////////////////////
		// 時間

		public void SetElapsedTime(PreciseTime elapsedTime)
		{
			this.elapsedTime = elapsedTime;
		}

		public PreciseTime GetElapsedTime()
		{
			return elapsedTime;
		}

		public void SetElapsedTimeEnabled(bool elapsedTimeEnabled)
		{
			this.elapsedTimeEnabled = elapsedTimeEnabled;
		}

		public bool IsElapsedTimeEnabled()
		{
			return elapsedTimeEnabled;
		}

		public void SetOscillationProgress(float oscillationProgress)
		{
			this.oscillationProgress = oscillationProgress;
		}

		public void SetFogProgress(float fogProgress)
		{
			this.fogProgress = fogProgress;
		}

		public void SetEmissionProgress(float emissionProgress)
		{
			this.emissionProgress = emissionProgress;
		}

		public void SetEyePosition(Vector3 eyePosition)
		{
			this.eyePosition = eyePosition;
		}

		///////////////////////////////
		// 被写界深度

		public void SetFNumber(float fNumber)
		{
			this.fNumber = fNumber;
		}

		public float GetFNumber()
		{
			return fNumber;
		}

		public void SetPlaneInFocus(float planeInFocus)
		{
			this.planeInFocus = planeInFocus;
		}

		public float GetPlaneInFocus()
		{
			return planeInFocus;
		}
	}
}
