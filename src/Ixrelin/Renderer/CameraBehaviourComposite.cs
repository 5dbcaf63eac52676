/*
 * After its camera renders, draws a full-screen composite with one shared ScaleCoverage material
 * into the menu surface, or onto the screen when that surface is null. It reads sizes, viewport
 * centre, luminance and surface blends from the camera and light managers, and packs the active
 * optional features into a pass index. Before the blit, it sets only the properties those features
 * need.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Renderer
{
	[RequireComponent(typeof(Camera))]
	public class CameraBehaviourComposite : MonoBehaviour
	{
		/// <summary>
		/// Loaded once when the class is initialised and shared by every instance, so all composite
		/// cameras write into the same material.
		/// </summary>
		private static Shader s_shaderRendererScaleCoverage = Shader.Find("Renderer/ScaleCoverage");
		private static Material s_materialRendererScaleCoverage = new Material(s_shaderRendererScaleCoverage);
		private static bool s_propertyIdentifierInitialized = false;
		private static int s_Offset;
		private static int s_SourceContext;
		private static int s_DistanceContext;
		private static int s_BlendContext;
		private static int s_BorderContext;
		private static int s_LuminanceContext;
		private static int s_Source0;
		private static int s_Source1;
		private static int s_keywordHashValueScaleCoverage;
		/// <summary>
		/// Caches the shader property IDs on the first call only; s_keywordHashValueScaleCoverage
		/// starts at -1 until the first frame sets it.
		/// </summary>
		private static void InitializePropertyIdentifier()
		{
			if (!s_propertyIdentifierInitialized)
			{
				s_Offset = Shader.PropertyToID("_Offset");
				s_SourceContext = Shader.PropertyToID("_SourceContext");
				s_DistanceContext = Shader.PropertyToID("_DistanceContext");
				s_BlendContext = Shader.PropertyToID("_BlendContext");
				s_BorderContext = Shader.PropertyToID("_BorderContext");
				s_LuminanceContext = Shader.PropertyToID("_LuminanceContext");
				s_Source0 = Shader.PropertyToID("_Source0");
				s_Source1 = Shader.PropertyToID("_Source1");
				s_keywordHashValueScaleCoverage = -1;
				s_propertyIdentifierInitialized = true;
			}
		}
		private void OnPreRender()
		{}
		private void OnPostRender()
		{
			InitializePropertyIdentifier();
			CameraManager cameraManager = CameraManager.GetInstance();
			RenderUtility renderSystem = RenderUtility.GetInstance();
			float viewResolutionScale = cameraManager.GetViewResolutionScale();
			int viewScreenWidth = cameraManager.GetViewScreenWidth();
			int viewScreenHeight = cameraManager.GetViewScreenHeight();
			// With logical resolution enabled, the logical screen size stands in for both the
			// display and presentation sizes, so no border is detected.
			int displayScreenWidth = !renderSystem.IsLogicalResolutionEnabled() ? cameraManager.GetDisplayScreenWidth() : cameraManager.GetLogicalScreenWidth();
			int displayScreenHeight = !renderSystem.IsLogicalResolutionEnabled() ? cameraManager.GetDisplayScreenHeight() : cameraManager.GetLogicalScreenHeight();
			int presentationWidth = !renderSystem.IsLogicalResolutionEnabled() ? cameraManager.GetPresentationWidth() : cameraManager.GetLogicalScreenWidth();
			int presentationHeight = !renderSystem.IsLogicalResolutionEnabled() ? cameraManager.GetPresentationHeight() : cameraManager.GetLogicalScreenHeight();

			float viewPortCenterX = -cameraManager.GetViewPortCenter().x;
			float viewPortCenterY = -cameraManager.GetViewPortCenter().y;
			// Integer downscale factor: scale 0.5 gives 2 and scale 1 gives 1, while scale 0.4
			// turns 2.5 into 2 because RoundToInt rounds halves to even.
			int solutionDistance = Mathf.RoundToInt(1.0f / viewResolutionScale);
			List<SurfaceBlend> surfaceBlends = LightManager.GetInstance().GetSurfaceBlendContainer();
			float viewRenderLuminance = Mathf.Clamp01(cameraManager.GetViewRenderLuminance());
			bool existSurfaceBlends = (surfaceBlends.Count > 0);
			bool existPresentationBorder = presentationWidth < displayScreenWidth || presentationHeight < displayScreenHeight;
			bool existViewRenderLuminance = viewRenderLuminance < 1.0f;
			// Pass index from 0 to 7: bit 1 for surface blends, bit 2 for a border, bit 4 for
			// dimmed luminance; blends plus dimming gives 5.
			int keywordHashValueScaleCoverage =
				(existSurfaceBlends ? 1 : 0) |
				(existPresentationBorder ? 2 : 0) |
				(existViewRenderLuminance ? 4 : 0);
			if (s_keywordHashValueScaleCoverage != keywordHashValueScaleCoverage)
			{
				s_keywordHashValueScaleCoverage = keywordHashValueScaleCoverage;
			}
			// Texel size of the view surface in xy and half a texel in zw, e.g. width 1280 gives
			// 1/1280 and 0.5/1280.
			s_materialRendererScaleCoverage.SetVector(s_SourceContext, new Vector4(1.0f / viewScreenWidth, 1.0f / viewScreenHeight, 0.5f / viewScreenWidth, 0.5f / viewScreenHeight));
			s_materialRendererScaleCoverage.SetVector(s_DistanceContext, new Vector4(0.5f * displayScreenWidth / solutionDistance, 0.5f * displayScreenHeight / solutionDistance, 0.0f, 0.0f));
			// Half the view size plus the negated viewport centre scaled by half the downscaled
			// display size; with a centred viewport only the half view size remains.
			s_materialRendererScaleCoverage.SetVector(s_Offset, new Vector4(0.5f * viewPortCenterX * displayScreenWidth / solutionDistance + 0.5f * viewScreenWidth, 0.5f * viewPortCenterY * displayScreenHeight / solutionDistance + 0.5f * viewScreenHeight, 0.0f, 0.0f));
			s_materialRendererScaleCoverage.SetTexture(s_Source0, cameraManager.GetViewSurface());
			// Only the first surface blend's alpha is used, with the cloned view surface one as
			// the second source.
			if (existSurfaceBlends)
			{
				s_materialRendererScaleCoverage.SetVector(s_BlendContext, new Vector4(surfaceBlends[0].GetAlpha(), 0.0f, 0.0f, 0.0f));
				s_materialRendererScaleCoverage.SetTexture(s_Source1, cameraManager.GetViewSurfaceOneClone());
			}
			// Each optional property is set only when its flag is on; otherwise the shared
			// material keeps its last value.
			if (existPresentationBorder)
			{
				// Display size over presentation size, halved: display 1920 with presentation 1600
				// gives 0.6.
				s_materialRendererScaleCoverage.SetVector(s_BorderContext, new Vector4(0.5f * displayScreenWidth / presentationWidth, 0.5f * displayScreenHeight / presentationHeight, 0.0f, 0.0f));
			}
			if (existViewRenderLuminance)
			{
				s_materialRendererScaleCoverage.SetVector(s_LuminanceContext, new Vector4(viewRenderLuminance, 0.0f, 0.0f, 0.0f));
			}
			// Contents are discarded only for a non-null surface; with null, Blit renders to the
			// screen.
			RenderTexture surface = cameraManager.GetMenuSurface();
			if (surface != null) surface.DiscardContents();
			Graphics.Blit(null, surface, s_materialRendererScaleCoverage, s_keywordHashValueScaleCoverage);
		}
	}
}
