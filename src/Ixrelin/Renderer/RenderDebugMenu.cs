/*
 * Draws a debug settings panel with Unity's immediate-mode GUI and stores the results in the
 * RenderContext and RenderDebug singletons. Each OnGUI call reads every current value and lets
 * buttons and sliders change local copies. It then calls every setter, so the settings are
 * rewritten on each GUI event even when nothing was clicked. Turning DebugCameraLockEnabled on
 * here makes RenderDebugCamera.UpdateCamera return without moving the camera.
 */
using UnityEngine;

namespace Ixrelin.Renderer
{
	public class RenderDebugMenu : MonoBehaviour
	{
		void OnGUI ()
		{
			RenderDebug        renderDebug         = RenderDebug.GetInstance();
			RenderContext      renderContext       = RenderContext.GetInstance();
			CameraManager      cameraManager       = CameraManager.GetInstance();
            // Values are read fresh on each call, so changes made elsewhere show in the menu on
            // the next GUI event.
            bool               debugEnabled        = renderContext .IsDebugEnabled();
			float              debugValue          = renderContext .GetDebugValue();
            float              viewResolutionScale = renderContext .GetViewResolutionScale();
			float              presentationAspect  = renderContext .GetPresentationAspect();
			bool               dynamicShadowEnabled           = renderContext .IsDynamicShadowEnabled();
			bool               intermediateSurfaceEnabled     = renderContext .IsIntermediateSurfaceEnabled();
			bool               depthComparisonEnabled         = renderContext .IsDepthComparisonEnabled();
			bool               depthOfFieldEnabled            = renderContext .IsDepthOfFieldEnabled();
			bool               directionalBlurEnabled         = renderContext .IsDirectionalBlurEnabled();
			bool               veilingGlareEnabled            = renderContext .IsVeilingGlareEnabled();
			bool               colorCorrectionEnabled         = renderContext .IsColorCorrectionEnabled();
			bool               antiAliasEnabled               = renderContext .IsAntiAliasEnabled();
			bool               lowPrecisionProofEnabled       = renderContext .IsLowPrecisionProofEnabled();
			bool               debugOverlayEnabled            = renderContext .IsDebugOverlayEnabled();
			bool               applicationMenuEnabled         = renderDebug   .IsApplicationMenuEnabled();
			bool               debugCameraEnabled             = renderDebug   .IsDebugCameraEnabled();
			bool               debugCameraLockEnabled         = renderDebug   .IsDebugCameraLockEnabled();
			bool               debugFrameRateEnabled          = renderDebug   .IsDebugFrameRateEnabled();

			GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
				labelStyle.fontSize = 16;
				labelStyle.clipping = TextClipping.Clip;
				labelStyle.wordWrap = false;

			GUIStyle sliderStyle = new GUIStyle(GUI.skin.horizontalSlider);
				// Control heights use integer division by 32, e.g. 33 pixels on a 1080-pixel-high
				// screen.
				sliderStyle.fixedHeight = Screen.height/32;

			GUIStyle sliderThumbStyle = new GUIStyle(GUI.skin.horizontalSliderThumb);
				sliderThumbStyle.fixedHeight = Screen.height/32;

			GUIStyle toggleStyle = new GUIStyle(GUI.skin.toggle);
				toggleStyle.fixedHeight = Screen.height/32;

			GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
				buttonStyle.fixedHeight = Screen.height/32;

			// The panel starts 32 pixels down, and each label column takes a quarter of the screen
			// width.
			GUILayout.BeginArea( new Rect( 0 , 32 , Screen.width , Screen.height - 32 ));

				GUILayout.BeginHorizontal();
					GUILayout.Label("DebugEnabled" , labelStyle , GUILayout.Width(Screen.width/4));
					// Toggle pattern used by every boolean row: Button returns true only on the
					// event that completes a click, so the value flips once per click; "(X)" marks
					// on and "___" off.
					debugEnabled        = GUILayout.Button( debugEnabled ? "(X)" : "___" , buttonStyle) ? !debugEnabled : debugEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("DebugValue:" + debugValue.ToString() , labelStyle , GUILayout.Width(Screen.width/4));
					// Sliders keep DebugValue between 0 and 1 and ViewResolutionScale between
					// 0.125 and 1 as they are dragged.
					debugValue          = GUILayout.HorizontalSlider( debugValue          , 0f                 , 1f   , sliderStyle , sliderThumbStyle);
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("ViewResolutionScale:" + viewResolutionScale.ToString() , labelStyle , GUILayout.Width(Screen.width/4));
					viewResolutionScale = GUILayout.HorizontalSlider( viewResolutionScale , 0.125f             , 1f   , sliderStyle , sliderThumbStyle);
				GUILayout.EndHorizontal();

				if( renderDebug.IsDebugMenuEnabled() )
				{
					// The aspect row appears only when RenderDebug's menu flag is on and the
					// aspect is exactly 0 or 1; any other aspect gets no row and is written back
					// unchanged.
					if( presentationAspect == 0f || presentationAspect == 1f )
					{
						GUILayout.BeginHorizontal();
							GUILayout.Label("PresentationAspect" , labelStyle , GUILayout.Width(Screen.width/4));
							// A click switches 1 to 0 or 0 to 1; "(X)" shows while the aspect is
							// 1.
							presentationAspect  = GUILayout.Button( ( presentationAspect != 0f )  ? "(X)" : "___" , buttonStyle) ? ( presentationAspect != 0f ) ? 0f : 1f : presentationAspect;
						GUILayout.EndHorizontal();
					}
				}

				GUILayout.BeginHorizontal();
					GUILayout.Label("DynamicShadow" , labelStyle , GUILayout.Width(Screen.width/4));
					dynamicShadowEnabled           = GUILayout.Button( dynamicShadowEnabled           ? "(X)" : "___" , buttonStyle) ? !dynamicShadowEnabled           : dynamicShadowEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("IntermediateSurface" , labelStyle , GUILayout.Width(Screen.width/4));
					intermediateSurfaceEnabled     = GUILayout.Button( intermediateSurfaceEnabled     ? "(X)" : "___" , buttonStyle) ? !intermediateSurfaceEnabled     : intermediateSurfaceEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("DepthComparison" , labelStyle , GUILayout.Width(Screen.width/4));
					depthComparisonEnabled         = GUILayout.Button( depthComparisonEnabled         ? "(X)" : "___" , buttonStyle) ? !depthComparisonEnabled         : depthComparisonEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("DepthOfField" , labelStyle , GUILayout.Width(Screen.width/4));
					depthOfFieldEnabled            = GUILayout.Button( depthOfFieldEnabled            ? "(X)" : "___" , buttonStyle) ? !depthOfFieldEnabled            : depthOfFieldEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("DirectionalBlur" , labelStyle , GUILayout.Width(Screen.width/4));
					directionalBlurEnabled         = GUILayout.Button( directionalBlurEnabled         ? "(X)" : "___" , buttonStyle) ? !directionalBlurEnabled         : directionalBlurEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("VeilingGlare" , labelStyle , GUILayout.Width(Screen.width/4));
					veilingGlareEnabled            = GUILayout.Button( veilingGlareEnabled            ? "(X)" : "___" , buttonStyle) ? !veilingGlareEnabled            : veilingGlareEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("ColorCorrection" , labelStyle , GUILayout.Width(Screen.width/4));
					colorCorrectionEnabled         = GUILayout.Button( colorCorrectionEnabled         ? "(X)" : "___" , buttonStyle) ? !colorCorrectionEnabled         : colorCorrectionEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("AntiAlias" , labelStyle , GUILayout.Width(Screen.width/4));
					antiAliasEnabled               = GUILayout.Button( antiAliasEnabled               ? "(X)" : "___" , buttonStyle) ? !antiAliasEnabled               : antiAliasEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("LowPrecisionProofEnabled" , labelStyle , GUILayout.Width(Screen.width/4));
					lowPrecisionProofEnabled       = GUILayout.Button( lowPrecisionProofEnabled       ? "(X)" : "___" , buttonStyle) ? !lowPrecisionProofEnabled       : lowPrecisionProofEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("DebugOverlayEnabled" , labelStyle , GUILayout.Width(Screen.width/4));
					debugOverlayEnabled            = GUILayout.Button( debugOverlayEnabled            ? "(X)" : "___" , buttonStyle) ? !debugOverlayEnabled            : debugOverlayEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("DebugFrameRate" , labelStyle , GUILayout.Width(Screen.width/4));
					debugFrameRateEnabled          = GUILayout.Button( debugFrameRateEnabled          ? "(X)" : "___" , buttonStyle) ? !debugFrameRateEnabled          : debugFrameRateEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("DebugCameraLockEnabled" , labelStyle , GUILayout.Width(Screen.width/4));
					debugCameraLockEnabled         = GUILayout.Button( debugCameraLockEnabled         ? "(X)" : "___" , buttonStyle) ? !debugCameraLockEnabled         : debugCameraLockEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("DebugCameraEnabled" , labelStyle , GUILayout.Width(Screen.width/4));
					debugCameraEnabled             = GUILayout.Button( debugCameraEnabled             ? "(X)" : "___" , buttonStyle) ? !debugCameraEnabled             : debugCameraEnabled;
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
					GUILayout.Label("ApplicationMenuEnabled" , labelStyle , GUILayout.Width(Screen.width/4));
					applicationMenuEnabled         = GUILayout.Button( applicationMenuEnabled         ? "(X)" : "___" , buttonStyle) ? !applicationMenuEnabled         : applicationMenuEnabled;
				GUILayout.EndHorizontal();

			GUILayout.EndArea();

			// RenderContext setters run first, then the RenderDebug flags. IsDebugMenuEnabled is
			// read above but has no setter here, so this menu cannot change it.
			renderContext.SetDebugEnabled(debugEnabled);
			renderContext.SetDebugValue(debugValue);
			renderContext.SetViewResolutionScale(viewResolutionScale);
			renderContext.SetPresentationAspect(presentationAspect);
			renderContext.SetDynamicShadowEnabled(dynamicShadowEnabled);
			renderContext.SetIntermediateSurfaceEnabled(intermediateSurfaceEnabled);
			renderContext.SetDepthComparisonEnabled(depthComparisonEnabled);
			renderContext.SetDepthOfFieldEnabled(depthOfFieldEnabled);
			renderContext.SetDirectionalBlurEnabled(directionalBlurEnabled);
			renderContext.SetVeilingGlareEnabled(veilingGlareEnabled);
			renderContext.SetColorCorrectionEnabled(colorCorrectionEnabled);
			renderContext.SetAntiAliasEnabled(antiAliasEnabled);
			renderContext.SetLowPrecisionProofEnabled(lowPrecisionProofEnabled);
			renderContext.SetDebugOverlayEnabled(debugOverlayEnabled);

			renderDebug.SetApplicationMenuEnabled(applicationMenuEnabled);
			renderDebug.SetDebugCameraLockEnabled(debugCameraLockEnabled);
			renderDebug.SetDebugCameraEnabled(debugCameraEnabled);
			renderDebug.SetDebugFrameRateEnabled(debugFrameRateEnabled);
		}
	}
}
