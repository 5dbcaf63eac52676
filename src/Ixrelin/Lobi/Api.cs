/*
 * Wraps the Lobi SDK recording bridge: it starts and stops gameplay capture with an optional
 * camera wipe, opens the video post screen with score and boss metadata, and opens the Lobi play
 * view filtered by region, area, job and score. The capture, upload, web-view and support-query
 * methods first check Db.Api.IsLobiMode, either directly or through IsLobiSupported, and do
 * nothing or return false outside that mode. Upload results pass through static state.
 * LobiCaptureUpload clears two flags, the SDK later calls DismissingPostVideoViewCallback, and
 * callers poll IsLobiCaptureUploadFinish and IsLobiCaptureUploadSuccess. The camera wipe lives on
 * one cached GameObject, whose LobiRecWipe component lays out the wipe every frame while enabled.
 */
using UnityEngine;

// lobi
using Beltelio.Lobi.SDK;

///////////////////////////////////////////////////////////////////////
namespace Ixrelin.Lobi
{
    public class Api
    {
        /// <summary>
        /// Holder for the LobiRecWipe component, created on the first capture that uses the camera
        /// and reused afterwards; Unity's overloaded null check also treats a destroyed object as
        /// null, so a new one is made in that case.
        /// </summary>
        private static GameObject lobiGameObject = null;

        /// <summary>
        /// Score-range labels sent as the score metadata value; label k starts at score_value[k],
        /// and the last range has no upper bound.
        /// </summary>
        private static string[] score_list = new string[5] { "0～49999", "50000～199999", "200000～999999", "1000000～9999999", "10000000～" };
        /// <summary>
        /// Ascending lower bounds that choose a score_list label; LobiCaptureUpload takes the
        /// highest bound not above the score.
        /// </summary>
        private static int[] score_value = new int[5] { 0, 50000, 200000, 1000000, 10000000 };

        /// <summary>
        /// Both flags are reset at the start of LobiCaptureUpload and set by
        /// DismissingPostVideoViewCallback when the post view closes.
        /// </summary>
        private static bool LobiCaptureUpload_Success = false;
        private static bool LobiCaptureUpload_Finish = false;

        /// <summary>
        /// Prepares the SDK's external id from values stored in DbManager plus the user name, then
        /// registers the callback method name so the SDK can report when the post-video view is
        /// dismissed; unlike the capture methods it does not check Lobi mode.
        /// </summary>
        public static void InitLobi(string name)
        {
            Beltelio.Lobi.SDK.LobiCoreBridge.PrepareExternalId(Ixrelin.Db.DbManager.Instance.lobi_EncryptedExternalID_base64, Ixrelin.Db.DbManager.Instance.lobi_IV_base64, Ixrelin.Db.Api.GetUserName());
            Beltelio.Lobi.SDK.LobiRecBridge.RegisterDismissingPostVideoViewNotification(name, "DismissingPostVideoViewCallback");
        }
        private static void DissmissedDelegate()
        {
            Ixrelin.Sound.SoundManager.Instance.OnLobiPause( false );
        }

        /// <summary>
        /// Applies the audio and wipe settings and starts capture, then shows the record icon;
        /// outside Lobi mode nothing happens and the icon stays hidden.
        /// </summary>
        public static void LobiCaptureOn(bool mic = false, bool camera = false)
        {
            if (!Ixrelin.Db.Api.IsLobiMode())
            {
                return;
            }

            // The mic is enabled only when requested, and it is recorded at full level against
            // game audio at 0.2.
            LobiRecBridge.SetMicEnable(mic);
            LobiRecBridge.SetMicVolume(1.0f);
            LobiRecBridge.SetGameSoundVolume(0.2f);

            if (camera)
            {
                LobiRecBridge.SetLiveWipeStatus(LobiRecBridge.LiveWipeStatus.InCamera);
                
                // gameobject is singleton instance more than this
                if (lobiGameObject == null)
                {
                    lobiGameObject = new GameObject();
                    lobiGameObject.name = "Lobi";
                }

                // always initialize
                LobiRecWipe cameraWipe = lobiGameObject.GetComponent<LobiRecWipe>();
                // The component is added only once; setting enabled again restarts its per-frame
                // wipe layout after an earlier LobiCaptureOff or camera-less start disabled it.
                if (cameraWipe == null)
                {
                    cameraWipe = lobiGameObject.AddComponent<LobiRecWipe>();
                }
                cameraWipe.enabled = true;
            }
            else
            {
                // Without the camera, the SDK wipe is turned off and the layout component is
                // disabled, but the GameObject is kept for later captures.
                LobiRecBridge.SetLiveWipeStatus(LobiRecBridge.LiveWipeStatus.None);

                if (lobiGameObject != null)
                {
                    LobiRecWipe cameraWipe = lobiGameObject.GetComponent<LobiRecWipe>();
                    if (cameraWipe != null)
                    {
                        cameraWipe.enabled = false;
                    }
                }
            }
            // These recording options are reapplied on every call before StartCapturing, so each
            // capture begins with the same settings.
            LobiRecBridge.SetStickyRecording(true);
            LobiRecBridge.SetCapturePerFrame(1);
            LobiRecBridge.StartCapturing();

            Ixrelin.Gui.Api.ShowBattleRecordIcon();
        }

        public static void LobiCaptureOff()
        {
            if (!Ixrelin.Db.Api.IsLobiMode())
            {
                return;
            }

            // Stops capture first, then disables the wipe layout and hides the icon; the cached
            // GameObject and its component remain for the next LobiCaptureOn.
            LobiRecBridge.StopCapturing();

            if (lobiGameObject != null)
            {
                LobiRecWipe cameraWipe = lobiGameObject.GetComponent<LobiRecWipe>();
                if (cameraWipe != null)
                {
                    cameraWipe.enabled = false;
                }
            }
            Ixrelin.Gui.Api.HideBattleRecordIcon();
        }


        public static bool IsLobiCaptureUploadSuccess()
        {
            return LobiCaptureUpload_Success;
        }
        public static bool IsLobiCaptureUploadFinish()
        {
            return LobiCaptureUpload_Finish;
        }

        /// <summary>
        /// Passes straight through to the SDK post screen with no Lobi-mode check, so callers must
        /// make that check themselves, as LobiCaptureUpload does.
        /// </summary>
        public static void PresentLobiPostWrapper(string title, string postDescription, long postScore, string postCategory, string postMetadata)
        {
            Beltelio.Lobi.SDK.LobiRecBridge.PresentLobiPost(title, postDescription, postScore, postCategory, postMetadata);            
        }

        public static void LobiCaptureUpload()
        {
            // Both flags are cleared before the mode check, so outside Lobi mode they both stay
            // false and IsLobiCaptureUploadFinish does not turn true for this call.
            LobiCaptureUpload_Finish = false;
            LobiCaptureUpload_Success = false;

            if (!Ixrelin.Db.Api.IsLobiMode())
            {
                return;
            }

            Ixrelin.Db.Api.ReadyNeedNucoFairy();

            // The total score is an int that widens to the long postScore argument; the same value
            // also selects the score range label.
            int score = Ixrelin.Battle.Api.GetMissionCount(Ixrelin.Battle.MissionCountType.ScoreTotal);

            string region;
            string area;
            string job_type;
            string job;
            // Region, area, job type and job come back as out values and fill the metadata JSON
            // below; the returned text becomes the post description.
            string description = Ixrelin.Db.Api.GetLobiDiscription(out region, out area, out job_type, out job, true);


            // Index into score_list; it stays 0 when the score is below every bound, for example a
            // negative total.
            int i = 0;

            // Scans from the highest bound down and stops at the first one not above the score.
            // For 250000, the bounds 10000000 and 1000000 are too high and 200000 fits, so i = 2.
            for( int k = score_value.Length - 1; k >= 0; k-- ){
                if( score_value[ k ] <= score ){
                    i = k;
                    break;
                }
            }

            // The localized title is used as a format string, with area in slot {0} and the score
            // text in slot {1}.
            string title = Ixrelin.Gui.Util.GetGuiText("$msg_m_title").GetText();
            title = string.Format(title, area, score.ToString());

            Ixrelin.Db.DbManager.BackupReward backupReward = Ixrelin.Db.Api.GetBackupReward();
            
            // The boss metadata takes a shape set by how many boss names the reward backup holds:
            // with none the boss key is left out, with one it is a string, and with several it is
            // a JSON array.
            if (backupReward.bossAreaBattleDisplayNames == null || backupReward.bossAreaBattleDisplayNames.Length <= 0 )
            {
                PresentLobiPostWrapper(title, description, score, string.Empty, "{\"region\":\"" + region + "\",\"area\":\"" + area + "\",\"jobtype\":\"" + job_type + "\",\"job\":\"" + job + "\",\"score\":\"" + score_list[i] + "\"}");
            }
            else if (backupReward.bossAreaBattleDisplayNames.Length == 1)
            {
                string bossname_s = backupReward.bossAreaBattleDisplayNames[0];
                PresentLobiPostWrapper(title, description, score, string.Empty, "{\"region\":\"" + region + "\",\"area\":\"" + area + "\",\"boss\":\"" + bossname_s + "\",\"jobtype\":\"" + job_type + "\",\"job\":\"" + job + "\",\"score\":\"" + score_list[i] + "\"}");
	        }
            else
            {
                // Builds the quoted array by hand, so the names A and B give ["A","B"].
                string bossname_s = "[\"";
                bossname_s += backupReward.bossAreaBattleDisplayNames[0];
                for (int j = 1; j < backupReward.bossAreaBattleDisplayNames.Length; ++j)
                {
                    bossname_s += "\",\"";
                    bossname_s += backupReward.bossAreaBattleDisplayNames[j];
                }
                bossname_s += "\"]";

                PresentLobiPostWrapper(title, description, score, string.Empty, "{\"region\":\"" + region + "\",\"area\":\"" + area + "\",\"boss\":" + bossname_s + ",\"jobtype\":\"" + job_type + "\",\"job\":\"" + job + "\",\"score\":\"" + score_list[i] + "\"}");
            }
        }

        /// <summary>
        /// Opens the Lobi play view, optionally filtered by a JSON object built from the arguments
        /// that are not OFF, with keys in the order region, area, job, score.
        /// </summary>
        public static void LobiWebView(LobiWebViewTypeRegion region_ = LobiWebViewTypeRegion.LobiWebViewTypeRegion_NOW, LobiWebViewTypeArea area_ = LobiWebViewTypeArea.LobiWebViewTypeArea_NOW, LobiWebViewTypeJob job_ = LobiWebViewTypeJob.LobiWebViewTypeJob_OFF, LobiWebViewTypeScore score_ = LobiWebViewTypeScore.LobiWebViewTypeScore_OFF)
        {
            if (!Ixrelin.Db.Api.IsLobiMode())
            {
                return;
            }

            // Without a region filter, area_ is forced to ALL, which is OFF: no area key either.
            if (region_ == LobiWebViewTypeRegion.LobiWebViewTypeRegion_OFF)
            {
                area_ = LobiWebViewTypeArea.LobiWebViewTypeArea_ALL;
            }

            Ixrelin.Db.Api.ReadyNeedNucoFairy();

            string webview_option = string.Empty;
            string region;
            string area;
            string job_type;
            string job;
            string description = Ixrelin.Db.Api.GetLobiDiscription(out region, out area, out job_type, out job, false);

            // A comma goes before a later key only when the string already holds something, so the
            // first key written has none.
            if (region_ != LobiWebViewTypeRegion.LobiWebViewTypeRegion_OFF)
            {
                webview_option +=  "\"region\":\"" + region + "\"";
            }

            if (area_ != LobiWebViewTypeArea.LobiWebViewTypeArea_OFF)
            {
                if (webview_option != string.Empty)
                {
                    webview_option += ",";
                }
                webview_option += "\"area\":\"" + area + "\"";
            }

            if (job_ != LobiWebViewTypeJob.LobiWebViewTypeJob_OFF)
            {
                if (webview_option != string.Empty)
                {
                    webview_option += ",";
                }

                // The fixed job types send their localized job-card name under jobtype, while NOW
                // sends the player's current job under job instead.
                if (job_ == LobiWebViewTypeJob.LobiWebViewTypeJob_FORCE)
                {
                    webview_option += "\"jobtype\":\"" + Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.Util.GetJobCardText(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_FORCE)).GetText() + "\"";
                }
                else if (job_ == LobiWebViewTypeJob.LobiWebViewTypeJob_INTELLECT)
                {
                    webview_option += "\"jobtype\":\"" + Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.Util.GetJobCardText(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT)).GetText() + "\"";
                }
                else if (job_ == LobiWebViewTypeJob.LobiWebViewTypeJob_TECHNIQUE)
                {
                    webview_option += "\"jobtype\":\"" + Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.Util.GetJobCardText(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE)).GetText() + "\"";
                }
                else if (job_ == LobiWebViewTypeJob.LobiWebViewTypeJob_MARTIAL)
                {
                    webview_option += "\"jobtype\":\"" + Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.Util.GetJobCardText(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL)).GetText() + "\"";
                }
                else if (job_ == LobiWebViewTypeJob.LobiWebViewTypeJob_NOW)
                {
                    webview_option += "\"job\":\"" + job + "\"";
                }
            }

            if (score_ != LobiWebViewTypeScore.LobiWebViewTypeScore_OFF)
            {
                if (webview_option != string.Empty)
                {
                    webview_option += ",";
                }

                // The score enum's integer value minus one indexes score_list, so every score
                // value used here must land in 0..4 after the subtraction.
                webview_option += "\"score\":\"" + score_list[(int)score_ - 1] + "\"";
            }

            // With no filter the view opens without arguments; otherwise the pieces are wrapped in
            // braces, so region plus area gives {"region":"R","area":"A"}.
            if (webview_option == string.Empty)
            {
                LobiRecBridge.PresentLobiPlay();
            }
            else
            {
                LobiRecBridge.PresentLobiPlay(string.Empty, string.Empty, false, "{" + webview_option + "}");
            }
        }

        /// <summary>
        /// Marks the upload as finished on any dismissal. Success is set only when the message
        /// reports try_post as 1, quoted or bare, with or without one space after the colon; other
        /// spacing does not match.
        /// </summary>
        public static void DismissingPostVideoViewCallback(string message)
        {
            LobiCaptureUpload_Finish = true;

            if (message.Contains("\"try_post\":\"1\"") ||
                message.Contains("\"try_post\": \"1\"") ||
                message.Contains("\"try_post\": 1") ||
                message.Contains("\"try_post\":1"))
            {
                LobiCaptureUpload_Success = true;
            }
        }

        private static void SignupWithBaseNameCallback(string message)
        {
        }


        //--------------------------------------------------------
        public static bool IsLobiSupported()
        {
            if (!Ixrelin.Db.Api.IsLobiMode())
            {
                return false;
            }

            return LobiRecBridge.IsSupported();
        }
        /// <summary>
        /// Mic support follows general support with no further check.
        /// </summary>
        public static bool IsLobiMicSupported()
        {
            if (!IsLobiSupported())
            {
                return false;
            }

            return true;
        }
        public static bool IsLobiCameraSupported()
        {
            if (!IsLobiSupported())
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Pause and resume require SDK support, not only the Lobi mode that LobiCaptureOn checks.
        /// </summary>
        public static void ResumeCapturing()
        {
            if (!IsLobiSupported())
            {
                return;
            }

            LobiRecBridge.ResumeCapturing();
        }
        public static void PauseCapturing()
        {
            if (!IsLobiSupported())
            {
                return;
            }

            LobiRecBridge.PauseCapturing();
        }

        /// <summary>
        /// Returns false outside Lobi mode without querying the SDK.
        /// </summary>
        public static bool IsLobiCapturing()
        {
            if (!Ixrelin.Db.Api.IsLobiMode())
            {
                return false;
            }

            return Beltelio.Lobi.SDK.LobiRecBridge.IsCapturing();
        }
        
        /// <summary>
        /// Asks the SDK to remove recorded video that has not been retained; does nothing outside
        /// Lobi mode.
        /// </summary>
        public static void LobiCaptureClearStorage()
        {
            if (!Ixrelin.Db.Api.IsLobiMode())
            {
                return;
            }

            Beltelio.Lobi.SDK.LobiRecBridge.RemoveUnretainedVideo();
        }

        //--------------------------------------------------------
        private static DebugLobiSupport _debugLobiSupport = DebugLobiSupport.through;
        private static DebugLobiSupport _debugLobiMicSupport = DebugLobiSupport.through;
        private static DebugLobiSupport _debugLobiCameraSupport = DebugLobiSupport.through;
        public static DebugLobiSupport _debugLobiCapturing = DebugLobiSupport.through;
        public static DebugLobiSupport GetDebugLobiSupport()
        {
            return DebugLobiSupport.through;
        }
        public static DebugLobiSupport GetDebugLobiMicSupport()
        {
            return DebugLobiSupport.through;
        }
        public static DebugLobiSupport GetDebugLobiCameraSupport()
        {
            return DebugLobiSupport.through;
        }
        public static void SetDebugLobiSupport(DebugLobiSupport s)
        {
            _debugLobiSupport = s;
        }
        public static void SetDebugLobiMicSupport(DebugLobiSupport s)
        {
            _debugLobiMicSupport = s;
        }
        public static void SetDebugLobiCameraSupport(DebugLobiSupport s)
        {
            _debugLobiCameraSupport = s;
        }
    }

    /// <summary>
    /// While enabled, lays out the camera wipe every frame by scaling a 1080x1920 reference layout
    /// to the current screen.
    /// </summary>
    public class LobiRecWipe : MonoBehaviour
    {
        GameObject colliderObject;

        Vector2 GetViewSize()
        {
            return new Vector2(Screen.width, Screen.height);
        }

        /// <summary>
        /// Only logs the screen size once, when the component first starts.
        /// </summary>
        void Start()
        {
            UnityEngine.Debug.Log("LobiRecWipe.Start()");
            Vector2 mini = GetViewSize();
            UnityEngine.Debug.Log("Size: " + mini.x.ToString() + "x" + mini.y.ToString());
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        void Update()
        {
            Vector2 size = GetViewSize();

            // On a 720x1280 screen both scales are 2/3, so the wipe is 200 square at y 133.3 and x
            // 0 or 520. Its size follows height alone, so it does not stretch on screens that are
            // not 9:16.
            float scaleW = size.x / 1080.0f;
            float scaleH = size.y / 1920.0f;

            float wipeSize = 300.0f * scaleH;
            LobiRecBridge.SetWipeSquareSize(wipeSize);

            // Is MainMenu On
            float positionX;
            // When GetMainMenuSwitch returns false the wipe sits at the left edge; otherwise it is
            // right-aligned, since 1080 * scaleW equals the screen width.
            bool mainMenu = !Ixrelin.Db.Api.GetMainMenuSwitch();
            if (mainMenu)
            {
                positionX = 0f * scaleW;
            }
            else
            {
                positionX = 1080f * scaleW - wipeSize;
            }

            float positionY = (200.0f) * scaleH;
            LobiRecBridge.SetWipePositionX(positionX);
            LobiRecBridge.SetWipePositionY(positionY);

            // Size, position and spoiler setting are all pushed to the SDK on every frame the
            // component runs.
            LobiRecBridge.SetPreventSpoiler(false);
        }
    }
}
