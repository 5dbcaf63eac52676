/*
 * Runs while a download is in progress during a cutscene, then fast-forwards the cutscene to its
 * end. Downloading dims or restores the view and shows a hint while clipParameter.IsDownloading
 * holds. WaitFadaOut waits for this clip's own fade instance to finish, then jumps the scheduler
 * to the end at speed 1000. FastFoward keeps that speed until OnExit sets it back to 1.
 */
using Ixrelin.Gui;
using Ixrelin.Renderer;
using Ixrelin.Cinema;

namespace Ixrelin.Scheduler
{
	public class EndDownloadClip : ClipBase
	{
        /// <summary>
        /// Resolves to "EndDownloadClip" and names the fade instance that this clip adds, polls and
        /// changes again in OnExit.
        /// </summary>
        private readonly string FADE_OBJECT_NAME = typeof(EndDownloadClip).Name;

        private enum DownloadState
		{
            Downloading,
            WaitFadaOut,
            FastFoward,
		}

        private DownloadState _state;

		public EndDownloadClip()
	    {
	    }

		/// <summary>
		/// Static, so the toggle and the ratio carry over from one EndDownloadClip instance to the
		/// next.
		/// </summary>
		static private bool DownladRenderingFlag = true;
		static private float DownladRenderingRatio = 1.0f;

        protected override void OnEnter(ClipParameter clipParameter)
        {
            // If the download is already over, the clip skips the Downloading state and the fade
            // setup done there.
            _state = (clipParameter.IsDownloading) ? DownloadState.Downloading : DownloadState.WaitFadaOut;
			IsRunOnce = true;
            SubStatus = ClipSubStatus.Auto;
        }

        protected override void OnIdle(ClipParameter clipParameter)
        {
            switch (_state)
            {
            case DownloadState.Downloading:
                {
					if(false == DownladRenderingFlag)
					{
						// The ratio moves by twice the frame delta, so a full change between 0 and
						// 1 takes half a second; e.g. a delta of 0.1 takes 1.0 to 0.8.
						DownladRenderingRatio -= Ixrelin.App.Api.GetDeltaTime() * 2.0f;
						if( DownladRenderingRatio < 0.0f)
						{
							// Below zero the ratio is held at 0 and view rendering is switched
							// off, instead of drawing at zero luminance.
							DownladRenderingRatio = 0.0f;
                            CameraManager.GetInstance().SetViewRenderEnabled(false);
						}
						else
						{
							DownladRenderingRatio = UnityEngine.Mathf.Clamp01 (DownladRenderingRatio);
							CameraManager.GetInstance().SetViewRenderLuminance(DownladRenderingRatio);
                            CameraManager.GetInstance().SetViewRenderEnabled(true);
						}
					}
					else
					{
						DownladRenderingRatio += Ixrelin.App.Api.GetDeltaTime() * 2.0f;
						if( DownladRenderingRatio > 1.0f)
						{
							DownladRenderingRatio = 1.0f;
						}						
						DownladRenderingRatio = UnityEngine.Mathf.Clamp01 (DownladRenderingRatio);
						CameraManager.GetInstance().SetViewRenderLuminance(
							DownladRenderingRatio);
                        CameraManager.GetInstance().SetViewRenderEnabled(true);
					}
                    if (Cinema.Api.IsFirstDownloadEvntFPSDown())
                    {
						// The touch-emulate button only toggles dimming while
						// IsFirstDownloadEvntFPSDown holds; otherwise the bottom text is cleared.
						if( Ixrelin.App.Api.IsButtionDown(Ixrelin.App.InputType.InputType_TouchEmulate))
						{
							DownladRenderingFlag = ! DownladRenderingFlag;
						}
						
						if(DownladRenderingFlag)
						{
							GuiManager.Instance.GetProduct<GuiSystemMenu>().SetBottomText("$sys_mes_47");
						}
						else
						{
							GuiManager.Instance.GetProduct<GuiSystemMenu>().SetBottomText("$sys_mes_48");
						}
                    }
                    else
                    {
                        GuiManager.Instance.GetProduct<GuiSystemMenu>().SetBottomText(string.Empty);
                    }

                    if (false == clipParameter.IsDownloading)
                    {
                        // When the download ends, the general fade-out instance is adjusted and a
                        // fade instance under FADE_OBJECT_NAME is added, which WaitFadaOut then
                        // waits on.
                        Gui.Api.ChangeFadeColorAlpha(GeneralClip.FADEOUT_INSTANCE_NAME,
                            Gui.Api.GetFadeColor(GeneralClip.FADEOUT_INSTANCE_NAME), 1f, 1f, true);
                        Gui.Api.AddFadeInstance(FADE_OBJECT_NAME, Gui.FadeManager.FadeLayer.FadeLayer_Default,
                            0.0f, 0.0f, 0.0f, 0.0f, 1.0f, 1.0f, false, 0);

                        _state = DownloadState.WaitFadaOut;
                    }
                }
                break;
            case DownloadState.WaitFadaOut:
                {
                    if (false == Gui.Api.IsFadeing(FADE_OBJECT_NAME))
                    {
						// Once the fade is over, playback jumps to the schedule end, and view
						// rendering, full luminance and an empty bottom text are restored so the
						// dimming does not remain.
						CutScenePlayer.Instance.SetSpeed(1000);
                        clipParameter.Scheduler.FastForwardToScheduleEnd();
						
						CameraManager.GetInstance().SetViewRenderEnabled(true);
						CameraManager.GetInstance().SetViewRenderLuminance(1.0f);

						GuiManager.Instance.GetProduct<GuiSystemMenu>().SetBottomText(string.Empty);

                        _state = DownloadState.FastFoward;
                    }
                }
                break;
			case DownloadState.FastFoward:
				{
						CutScenePlayer.Instance.SetSpeed(1000);	
				}
				break;
            }
        }

		protected override void OnExit(ClipParameter clipParameter)
        {
        	// Playback speed goes back to 1 whatever state the clip ended in.
        	CutScenePlayer.Instance.SetSpeed(1);	
            Gui.Api.ChangeFadeColorAlpha(FADE_OBJECT_NAME, Gui.Api.GetFadeColor(FADE_OBJECT_NAME), 0f, 1f, true);
        }
	}
}
