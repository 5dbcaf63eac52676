/*
 * Static entry points used by the game for social login, achievements, account recovery and
 * Android-only device helpers. The social calls forward to SocialManager.Instance, and
 * SocialAutoConnect is gated by a process-wide flag and the stored login setting. The secret-code
 * coroutines run a blocking NetworkManager call on a thread-pool task and yield one frame at a
 * time until it finishes. They report failure through the Network.Api session state rather than by
 * throwing. The Android helpers reach Java classes through AndroidJavaObject and AndroidJavaClass
 * and dispose of them when done.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Debug = Ixrelin.Debug.Api;

namespace Ixrelin.Common
{
    internal static class Api
    {
        /// <summary>
        /// Set on the first SocialAutoConnect call whether or not authentication follows, so later
        /// calls in the same run never prompt again.
        /// </summary>
        private static bool InitSocialAutoConnect = false;

        public static void SocialAutoConnect()
        {
            if (InitSocialAutoConnect)
            {
                // 二度以上はSocial認証しない.
                return;
            }

            InitSocialAutoConnect = true;

            // Authenticates only when the stored account setting records an earlier login.
            if (Ixrelin.Db.Api.GetAccountLogin())
            {
                SocialAuthenticate(null);
            }
        }

        public static bool IsSocialAuthenticated
        {
            get
            {
                // Both the stored login setting and the live SocialManager state must hold; a live
                // session whose setting has been cleared counts as not authenticated.
                return Ixrelin.Db.Api.GetAccountLogin() && SocialManager.Instance.IsAuthenticated;
            }
        }

        public static string SocialId{
            get { return SocialManager.Instance.GetUserId();  }
        }

        public static string SocialUserName
        {
            get { return SocialManager.Instance.GetUserDisplayName(); }
        }

        public static string SocialAccountName
        {
            get { return SocialManager.Instance.GetCurrentAccountName(); }
        }

        public static void SocialAuthenticate(Action callback)
        {
            SocialManager.Instance.Authenticate(callback);
        }

        public static void ShowAchievementsUI()
        {
            SocialManager.Instance.ShowAchievementsUI();
        }

        public static void ReportAchievementProgress(string id, double progress, Action<bool> callback)
        {
            SocialManager.Instance.ReportProgress(id, progress, callback);
        }

        public static double GetAchievementProgress(string id)
        {
            return SocialManager.Instance.GetProgress(id);
        }

        public static IAchievementDescription[] GetAchievementDescriptions()
        {
            return SocialManager.Instance.GetAchievementDescriptions();
        }

        public static void UpdateAchievements()
        {
            SocialManager.Instance.UpdateAchievements();
        }

        public static void SocialSignOut()
        {
            SocialManager.Instance.SignOut();
        }

        public static long GetStorageFreeBytes(string path)
        {
            using (AndroidJavaObject statFs = new AndroidJavaObject("android.os.StatFs", path))
            {
                // Each int is widened to long before multiplying: 1,000,000 blocks of 4096 bytes
                // give 4,096,000,000, which an int product could not hold.
                long blockSize = (long)statFs.Call<int>("getAvailableBlocks") * 
                                 (long)statFs.Call<int>("getBlockSize");
                return blockSize;
            }
        }

        public static long GetWorkingSet()
        {
            Process process = Process.GetCurrentProcess();
            // Process caches its figures, and Refresh discards them so WorkingSet64 is current
            // rather than left over from an earlier read.
            process.Refresh();
            return process.WorkingSet64;
        }

        public static bool SetReadable(string path)
        {
            using (AndroidJavaObject file = new AndroidJavaObject("java.io.File",path))
            {
                // The arguments are readable = true and ownerOnly = false, which grants read
                // access to everyone; the Java call's success flag is returned.
                return file.Call<bool>("setReadable", true, false);
            }

        }

        public static IEnumerator CreateSecretCode(object tag = null)
        {
            // An earlier step has already failed, so the error is raised again and no request is
            // sent.
            if (Network.Api.IsSessionError())
            {
                Network.Api.SetSessionError();
                yield break;
            }

            Exception otherException = null;
            string secretCode = null;
            // ------ ここから ------
            Action createSecretCodeAction = () => 
            { 
                secretCode = Network.NetworkManager.CreateSecretCode(); 
            };
            // The network call blocks, so it runs on a pool thread while the coroutine keeps the
            // main loop running.
            var result = System.Threading.Tasks.Task.Run(() => createSecretCodeAction());
            // Polled once per frame with no timeout, so the coroutine waits as long as the call
            // takes.
            while (!result.IsCompleted)
            {
                // 受信するまで待つ
                yield return null;
            }
            // スレッド使用終了.
            try
            {
                // GetResult is what rethrows any exception from the worker, so it must run even
                // after completion.
                result.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                // Any exception counts as unexpected and below becomes session error code 5;
                // RestoreSecret uses 6 for the same case.
                otherException = e;
            }
            // ------ ここまで ------

            if (otherException != null)
            {
                // 想定外のエラー.
                Network.Api.SetSessionErrorCode(5);
                Network.Api.SetSessionError();
                yield break;
            }

            // Requires a code of at least 16 characters, and only the first 16 are used, split
            // into groups of four: 'ABCDEFGHIJKLMNOP' is stored as 'ABCD-EFGH-IJKL-MNOP', 19 chars
            // within the capacity of 20.
            StringBuilder builder = new StringBuilder(20);
            builder.Append(secretCode.Substring(0,4));
            builder.Append('-');
            builder.Append(secretCode.Substring(4,4));
            builder.Append('-');
            builder.Append(secretCode.Substring(8,4));
            builder.Append('-');
            builder.Append(secretCode.Substring(12,4));
            Ixrelin.Db.Api.SetConnectSecretCode(builder.ToString());
        }

        public static IEnumerator RestoreSecret(object tag = null)
        {
            if (Network.Api.IsSessionError())
            {
                Network.Api.SetSessionError();
                yield break;
            }

            Network.IxrelinServerException serverException = null;
            Exception otherException = null;
            // Read on the main thread before the task starts, so the worker sees a fixed value.
            string secretCode = Ixrelin.Db.Api.GetConnectSecretCode();
            // ------ ここから ------
            Action restoreSecretAction = () => 
            { 
                Network.NetworkManager.RestoreSecret(secretCode); 
            };
            var result = System.Threading.Tasks.Task.Run(() => restoreSecretAction());
            while (!result.IsCompleted)
            {
                // 受信するまで待つ
                yield return null;
            }
            // スレッド使用終了.
            try
            {
                // GetResult rethrows the worker's exception unwrapped rather than as an
                // AggregateException, which lets the typed catches below sort it.
                result.GetAwaiter().GetResult();
            }
            catch (Network.IxrelinServerException e)
            {
                // The more specific server exception has to be caught before the general Exception
                // clause so the two can be told apart.
                serverException = e;
            }
            catch (Exception e)
            {
                otherException = e;
            }
            // ------ ここまで ------

            if (serverException != null)
            {
                // A server rejection is treated as bad user input: the result is set, but the
                // coroutine ends without a session error.
                Network.Api.SetSessionResult(Network.NetworkManager.SessionResultType.SessionResultType_INPUT_ERROR);
            }

            if (otherException != null)
            {
                // 想定外のエラー.
                Network.Api.SetSessionErrorCode(6);
                Network.Api.SetSessionError();
                yield break;
            }
        }

        public static IEnumerator BindSocialAccount(object tag = null)
        {
            // Not an iterator: the NetworkManager call runs as soon as this is invoked and its
            // enumerator is returned as is; the same holds for the two methods below.
            return Network.NetworkManager.Instance.BindSocialAccount();
        }

        public static IEnumerator ForceBindSocialAccount(object tag = null)
        {
            return Network.NetworkManager.Instance.ForceBindSocialAccount();
        }

        public static IEnumerator RestoreSocialAccount(object tag = null)
        {
            return Network.NetworkManager.Instance.RestoreSocialAccount();
        }

        public static IEnumerator RestoreSocialAccountConfirm(object tag = null)
        {
            // ソーシャル認証に失敗している場合.
            if (Network.Api.IsSessionError())
            {
                // Session.Error()を使用して、エラーメッセージ処理を行う.
                Network.Api.SetSessionError();
                yield break;
            }

            // ソーシャル認証が取れていない場合もエラー.
            if (!IsSocialAuthenticated)
            {
                // Even without an earlier error, the confirmation needs a live social login;
                // without one, the session error is raised.
                Network.Api.SetSessionError();
                yield break;
            }

            // The loading message is closed before the confirmation box opens.
            Gui.Api.EndLoadingMsg();

            GuiMessageBox.Param param = null;
            // The box text is the localised '$sys_mes_32' string with the current account name
            // substituted into its first placeholder.
            param = new GuiMessageBox.Param(
                GuiMessageBox.Buttons.FromText,
                "$sys_title_01",
                string.Format(new Gui.GuiText("$sys_mes_32").GetText(), SocialAccountName),
                GuiMessageBox.Skin.Default,
                Gui.Constants.SortId.MessageBox
            );
            Gui.Api.GuiHandle handle = Gui.Api.CreateMessageBox(param);

            // Never ends by itself: once the box is open, the coroutine yields every frame for as
            // long as it is run.
            while (true)
            {
                yield return null;
            }
        }

        public static void TrackStart()
        { 
            // Each tracking call creates its own handle to the Java tracker class and disposes of
            // it afterwards.
            using (AndroidJavaClass tracker = new AndroidJavaClass("com.lanritix.ixrelin.PartyTrack"))
            {
                tracker.CallStatic("start");
            }
        }
        public static void TrackPayment(string itemName,float itemPrice,string itemPriceCurrency,int itemNum)
        {
            using (AndroidJavaClass tracker = new AndroidJavaClass("com.lanritix.ixrelin.PartyTrack"))
            {
                // The arguments reach the Java side in this order: name, price, currency code,
                // count.
                tracker.CallStatic("payment",
                    itemName,
                    itemPrice,
                    itemPriceCurrency,
                    itemNum); 
            }
        }

        public static void SetTextToClipboard(string text)
        {
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            try
            {
                // Clipboard work goes through the activity on Android's UI thread, so it is posted
                // as a runnable rather than done here.
                AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                // UI スレッドから呼び出す.
                activity.Call("runOnUiThread", new AndroidJavaRunnable(() => 
                    {
                        using (AndroidJavaObject objClipboardManager = activity.Call<AndroidJavaObject>("getSystemService", "clipboard"))
                        {
                            using (AndroidJavaClass clsClipData = new AndroidJavaClass("android.content.ClipData"))
                            {
                                using (AndroidJavaObject objClipData = clsClipData.CallStatic<AndroidJavaObject>("newPlainText", "simple text", text))
                                {
                                    objClipboardManager.Call("setPrimaryClip", objClipData);
                                    // The activity handle is disposed inside the runnable, after
                                    // its last use, because the runnable may run after this method
                                    // has returned.
                                    activity.Dispose();
                                }
                            }
                        }
                    }));
            }
            finally
            {
                // Only the class handle is released here, since the posted runnable still needs
                // the activity.
                if (unity != null)
                {
                    unity.Dispose();
                }
            }
        }
    }
}
