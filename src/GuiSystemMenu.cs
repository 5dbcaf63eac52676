/*
 * Runs the startup system menu as a state machine that advances one step per frame. Outside code
 * calls SetSystemStatus to ask for a screen: the resource download, the new-version, maintenance
 * and unsupported notices, the connection, other-device and save-data prompts, or the user-policy
 * and new-account flow. OnUpdateProduct then creates the needed message box or layout window and
 * polls it until the user answers. For prompts whose answer the caller waits on, SetSystemStatus
 * creates a task id and the answer removes it, so GetResult returns -1 until then. The nested
 * CommonDataFlow is a second state machine for carrying save data over; the outer machine builds
 * it, ticks it each frame and maps its result states onto its own finish states.
 */
using System;
using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.Gui;
using Ixrelin.Network;
using UnityEngine;

/// <summary>
/// Only one dialog handle, m_MsgHandle, is tracked at a time. Each Show step creates a dialog into
/// it, and the matching Wait step polls that same handle. Polling returns -1 while unanswered and
/// the button index once answered.
/// </summary>
public class GuiSystemMenu : GuiProduct
{
    /// <summary>
    /// These names must match the child objects inside the download layout. DownLoading_Show looks
    /// them up right after creating that layout.
    /// </summary>
    private const string HeadlineLabelName = "g_HeadlineLabel";
    private const string QuantityLabelName = "g_QuantityLabel";
    private const string ProgressBarName = "Control - Simple Progress Bar";

    /// <summary>
    /// Init, Idle, End and ApplicationQuit have no per-frame work in OnUpdateProduct, so the
    /// machine rests in them until SetSystemStatus moves it on. m_BackStatus holds the previous
    /// frame's status and is used only to log transitions.
    /// </summary>
    private Status m_Status = Status.Init;
    private Status m_BackStatus = Status.Init;
    /// <summary>
    /// Records the last request passed to SetSystemStatus, whether or not it changed m_Status. The
    /// new-game flow also sets it to UserPolicy_End when the menu-side choice has been saved.
    /// </summary>
    private SystemStatus m_SystemStatus = SystemStatus.None;

    /// <summary>
    /// The same string is passed as both the layout resource name and the instance name. That lets
    /// DownLoading_Hide destroy the instance by this name.
    /// </summary>
    private readonly string m_DownLoadingName = GuiManager.SystemMenuResource.g_LayoutSystemDownload.ToString();
    /// <summary>
    /// Built in SetSystemStatus as the body text followed by pipe-separated answer texts.
    /// DownLoading_Ask shows it and maps the answer indexes back.
    /// </summary>
    private string m_strDownLoadMsg = string.Empty;
    /// <summary>
    /// Byte total and file count of the primary update list; m_TotalFileSize is the denominator of
    /// the progress bar. The "2" pair holds the alternate list's totals and is copied over the
    /// primary pair when the user picks answer 0 in the three-answer download question.
    /// </summary>
    private long m_TotalFileSize = 0;
    private int m_iTotalFile = 0;
    private long m_TotalFileSize2 = 0;
    private int m_iTotalFile2 = 0;
    /// <summary>
    /// Stays -1 while the download-error box is open or unanswered, then holds the pressed button
    /// index for GetResult.
    /// </summary>
    private int m_iDownLoadingResult = -1;
    /// <summary>
    /// Shared by the connecting-error, other-device and save-data prompts. GetResult returns it for
    /// any of those kinds, so only one of these prompts can be pending at a time.
    /// </summary>
    private int m_iConnectingResult = -1;
    private string[] m_CommonDataCodeArray = null;

    /// <summary>
    /// Cached widgets from the download layout. Three of them are cleared and fetched again each
    /// time the layout is shown; m_HeadlineLabel2 is fetched only while still null and is what
    /// SetBottomText writes to.
    /// </summary>
    private UILabel m_HeadlineLabel = null;
    private UILabel m_HeadlineLabel2 = null;
    private UILabel m_QuantityLabel = null;
    private UISlider m_UpdateSlider = null;
    /// <summary>
    /// Created by SetSystemStatus for prompts with a result. While this id still exists, GetResult
    /// returns -1; the Wait step that records the answer removes it.
    /// </summary>
    private uint m_SetStatusTaskId = 0;

    private GameObject m_UserPolicyConfirm = null;

    private CommonDataFlow m_CommonDataFlow = null;
    /// <summary>
    /// Time, taken from Time.realtimeSinceStartup, when the user last answered a connecting error.
    /// It is 0 until the first answer, so the first error always shows its dialog.
    /// </summary>
    private float m_retry_timer = 0;
    /// <summary>
    /// Set to 0 or 1 by the login-retry steps so the next pass through
    /// UserPolicy_WaitSelectNewGameOrCommonData rebuilds the login window for the same branch.
    /// Without it, the retry box's OK answer, index 0, would be read as "new game". Reset to -1
    /// whenever the new-game/carry-over choice is shown again.
    /// </summary>
    private int m_override_select = -1;
    /// <summary>
    /// Created once in NewVersionFound_Show; the non-null check keeps a second dialog from being
    /// made.
    /// </summary>
    private AlertDialog alertDialog = null;
    // HOMEボタンを左右に飛ばす演出用の
    private int m_iHomeButtonWidth = 40;
    /// <summary>
    /// Index 0 is the button on the left edge and index 1 the one on the right. Each button has its
    /// own container object plus slide-in and slide-out local positions.
    /// </summary>
    private readonly GameObject[] m_HomeButtonObjs = new GameObject[2];
    private readonly Vector3[] m_HomeButtonIns = new Vector3[2];
    private readonly Vector3[] m_HomeButtonOuts = new Vector3[2];
    /// <summary>
    /// Vertical local position given to both buttons; only the x coordinate differs between in and
    /// out.
    /// </summary>
    private int m_iHomeButtonY = 0;

    /// <summary>
    /// Selects which stored answer GetResult returns. The three user-policy kinds instead report 0
    /// only while m_Status sits on the matching finish step.
    /// </summary>
    public enum ResultKind
    {
        DownLoading_Error = 0,
        Other_Device,
        Connecting_Error,
        UserPolicy_CreateNewAccount,        // 新規ゲーム（データ引き継ぎしない）
        CommonDataSameOS,                   // データ引き継ぎして、OSが同じ
        CommonDataOtherOS,                  // データ引き継ぎして、OSが異なる
        Has_SaveData,

        // Names the boot sequence uses for the answers to the reconnect, other-device and
        // save-data prompts.
        ReconnectInput_Reconnect = Connecting_Error,
        /// <summary>
        /// Because these aliases share values with the members they equal, GetResult handles them
        /// through the same cases. For example, DataTransFer_Retry reads m_iConnectingResult
        /// exactly as Other_Device does.
        /// </summary>
        DataTransFer_Retry = Other_Device,
        DataRestore_Continue = Has_SaveData,
    }
    /// <summary>
    /// Tweens button idx to its in position when bIsShowHide is true and to its out position
    /// otherwise. The move lasts 0.25 seconds with ease-in-out, and a new Begin call on the same
    /// object retargets the slide.
    /// </summary>
    private void _SetMenuButtonLeftRight(int idx, bool bIsShowHide) {
        TweenPosition tp = TweenPosition.Begin(this.m_HomeButtonObjs[idx], 0.25f, bIsShowHide ? this.m_HomeButtonIns[idx] : this.m_HomeButtonOuts[idx]);
        tp.method = UITweener.Method.EaseInOut;
    }
    #region GuiProduct override function
    // 開始された場合呼ばれる
    protected override void OnStartProduct()
    {
        base.OnStartProduct();
    }

    // 停止された場合呼ばれる
    protected override void OnHide()
    {
        base.OnHide();
        // End has no case in OnUpdateProduct, so once hidden the menu stops advancing any flow
        // that was in progress.
        m_Status = Status.End;
    }

    // 更新時にコールバック
    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();
        // Each case does one step and then returns control to the frame loop. Dialog answers are
        // therefore picked up one frame at a time, and a step that only creates a dialog switches
        // to its Wait step at once.
        switch (m_Status)
        {
            case Status.Init:
                break;

            case Status.Idle:
                break;

            case Status.ApplicationQuit:
                break;

            case Status.DownLoading_Ask:
                // The question text is m_strDownLoadMsg. Answer meanings depend on the branch
                // below: two answers when IsMatchHttpUrl is true, three otherwise, so the answer
                // texts built in SetSystemStatus must keep that count and order.
                int iDownLoadingAsl = Util.CheckMessageBox(ref m_MsgHandle, "$sys_mes_17", m_strDownLoadMsg, GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.SystemMenu, false, null, Constants.SoundEffectKind.system_se_window_in);
                // In this branch, answer 0 starts the download of the already chosen list and
                // moves the zone state forward one step. Answer 1 opens the Wi-Fi help list.
                if (Ixrelin.App.Api.IsMatchHttpUrl())
                {
                    switch (iDownLoadingAsl)
                    {
                        case 0:
                            m_Status = Status.DownLoading_Show;
                            Ixrelin.Zone.Api.StateInfoStepNext();
                            break;
                        case 1:
                            m_Status = Status.DownLoading_Wifi;
                            break;
                    }
                }
                else
                {
                    switch (iDownLoadingAsl)
                    {
                        case 0:
                            // Answer 0 switches to the alternate list. Its totals and every
                            // update2, update_count2, update_name2 and server2 field are copied
                            // over the primary ones, so the progress display and later download
                            // read the alternate data.
                            m_TotalFileSize = m_TotalFileSize2;
                            m_iTotalFile = m_iTotalFile2;
                            FileListInfo updateFileListInfo0 = GuiManager.Instance.UpdateFileListInfo;
                            updateFileListInfo0.update = updateFileListInfo0.update2;
                            updateFileListInfo0.update_count = updateFileListInfo0.update_count2;
                            updateFileListInfo0.update_name = updateFileListInfo0.update_name2;
                            updateFileListInfo0.server = updateFileListInfo0.server2;
                            Ixrelin.App.Api.ChangeHttpUrl();
                            // The resource quality and confirmation flags are written, then client
                            // save data is stored asynchronously, before the download view is
                            // shown. Answer 1 does the same with quality true and the second HTTP
                            // URL, keeping the primary list.
                            Ixrelin.Db.Api.SetResourceQuality(false);
                            Ixrelin.Db.Api.SetResourceConfirm(false);
                            Ixrelin.App.Api.AddAsyncCommand(Ixrelin.Db.DbManager.execClientSaveData2, (object)false);
                            m_Status = Status.DownLoading_Show;
                            Ixrelin.Zone.Api.StateInfoStepNext();
                            break;
                        case 1:
                            Ixrelin.Db.Api.SetResourceQuality(true);
                            Ixrelin.Db.Api.SetResourceConfirm(false);
                            Ixrelin.App.Api.ChangeHttpUrl2();
                            Ixrelin.App.Api.AddAsyncCommand(Ixrelin.Db.DbManager.execClientSaveData2, (object)false);
                            m_Status = Status.DownLoading_Show;
                            Ixrelin.Zone.Api.StateInfoStepNext();
                            break;
                        case 2:
                            m_Status = Status.DownLoading_Wifi;
                            break;
                    }
                }
                break;

            case Status.DownLoading_Wifi:
                // Builds one pipe-separated answer string. It starts with the text of
                // $sys_mes_18_3, then one entry per configured Wi-Fi name, then a closing entry.
                // The sound array has iWifiCount + 1 slots: a decision sound for each Wi-Fi entry
                // and a cancel sound for the last one.
                int iWifiCount = Ixrelin.Db.Api.GetWifiCount();
                string strMsg;
                GuiText gt0 = new GuiText("$sys_mes_18_3");
                Constants.SoundEffectKind[] wifiSE = new Constants.SoundEffectKind[iWifiCount + 1];
                strMsg = gt0.GetDisplayText();
                for (int ii = 0; ii < iWifiCount; ii++)
                {
                    // The format pads the one-based index to two digits, so ii = 0 reads the
                    // resident key WifiName01 and ii = 11 reads WifiName12. The same numbering is
                    // used for WifiURL keys below.
                    string key = string.Format("WifiName{0:00}", ii + 1);
                    gt0 = new GuiText(Ixrelin.DataSheet.Api.GetResidentString(key, string.Empty));
                    strMsg += "|" + gt0.GetDisplayText();
                    wifiSE[ii] = Constants.SoundEffectKind.system_se_decision_01;
                }
                gt0 = new GuiText("$sys_mes_18_4");
                strMsg += "|" + gt0.GetDisplayText();
                wifiSE[iWifiCount] = Constants.SoundEffectKind.system_se_cancel_01;
                int iDownLoadingWifi = Util.CheckMessageBox(ref m_MsgHandle, "$sys_mes_18_2", strMsg, GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.SystemMenu, false, wifiSE, Constants.SoundEffectKind.system_se_window_in);
                // An answer equal to iWifiCount is the closing entry and returns to the download
                // question. Answers 0 to iWifiCount - 1 open the URL for that entry and also
                // return to the question, so the user still has to choose a download option.
                if (iDownLoadingWifi == iWifiCount)
                {
                    m_Status = Status.DownLoading_Ask;
                }
                else if (iDownLoadingWifi >= 0 && iDownLoadingWifi < iWifiCount)
                {
                    string key = string.Format("WifiURL{0:00}", iDownLoadingWifi + 1);
                    Application.OpenURL(Ixrelin.DataSheet.Api.GetResidentString(key, string.Empty));
                    m_Status = Status.DownLoading_Ask;
                }
                break;


            case Status.DownLoading_Show:
                // Clearing these fields makes the null checks below fetch them from the layout
                // instance created on this pass instead of keeping references into an earlier one.
                m_HeadlineLabel = null;
                m_QuantityLabel = null;
                m_UpdateSlider = null;

                // The download layout is created as a child of this object. The lookups below
                // search this.gameObject, so they must run after this call.
                CreateControl(GuiManager.ResourcePack.SystemMenuPack, GuiManager.SystemMenuResource.g_LayoutSystemDownload.ToString(), m_DownLoadingName, new CreateControlInstanceArg(this.gameObject, 20));
                if (m_HeadlineLabel == null)
                {
                    m_HeadlineLabel = Util.GetComponent<UILabel>(this.gameObject, HeadlineLabelName);
                    Util.SetText(m_HeadlineLabel, Util.GetGuiText("$sys_mes_02"));
                }
                if (m_HeadlineLabel2 == null)
                {
                    m_HeadlineLabel2 = Util.GetComponent<UILabel>(this.gameObject, "g_HeadlineLabel2");
                    Util.SetText(m_HeadlineLabel2);
                }
                if (m_QuantityLabel == null)
                {
                    m_QuantityLabel = Util.GetComponent<UILabel>(this.gameObject, QuantityLabelName);
                }
                if (m_UpdateSlider == null)
                {
                    m_UpdateSlider = Util.GetComponent<UISlider>(this.gameObject, ProgressBarName);
                }
                Util.SetText(m_QuantityLabel);

                // On a first download with download events not ignored, a loading message and a
                // fade are started, and the menu waits for the fade to finish. Otherwise the
                // system web view is created and progress display begins at once.
                if (!Ixrelin.App.Api.IsIgnoreDownloadEvent() && Ixrelin.Db.Api.IsInitialSaveData())
                {
                    Ixrelin.Gui.Api.BeginLoadingMsg("$sys_mes_40");
                    Ixrelin.Gui.Api.AddFadeInstance("FirstDownLoad", FadeManager.FadeLayer.FadeLayer_Default, 0.0f, 0.0f, 0.0f, 0.0f, 1.0f, 1.0f, false, 41);
                    m_Status = Status.DownLoading_Show_Wait;    // 少し待って表示するように
                }
                else
                {
                    Ixrelin.Gui.Api.CreateSystemWebView(100);

                    m_Status = Status.DownLoading_Idle;
                }

                break;
            case Status.DownLoading_Show_Wait:
                // Once the FirstDownLoad fade has finished, the SystemBg child is hidden and
                // progress display begins. FindChild is assumed to succeed; if SystemBg is
                // renamed, this line fails.
                if (!Ixrelin.Gui.Api.IsFadeing("FirstDownLoad"))
                {
                    Transform tf = this.transform.FindChild("SystemBg");
                    tf.gameObject.SetActive(false);

                    m_Status = Status.DownLoading_Idle;
                }
                break;

            case Status.DownLoading_Idle:
                // Runs every frame while downloading and recomputes the count label and progress
                // bar from the current file-list state.
                FileListInfo fl = GuiManager.Instance.UpdateFileListInfo;

                // Shows files done over total files. For example, update_count 10 with 3 entries
                // still in fl.update displays "7/10".
                Util.SetText(m_QuantityLabel, Util.GetGuiText(string.Format("{0}/{1}", fl.update_count - fl.update.Count, fl.update_count)));

                double downloadedSize = 0;

                // Despite its name, downloadedSize ends up as the bytes still outstanding. The
                // first entry of fl.update counts only its unfinished fraction, (1 -
                // download_progress) times its size, and each later entry counts in full. For
                // example, a 20,000,000-byte first file at progress 0.25 plus one 10,000,000-byte
                // file gives 25,000,000.
                for (int i = 0; i < fl.update.Count; ++i)
                {
                    FileListNode n = fl.update[i];

                    if (i == 0)
                    {
                        downloadedSize = (1.0f - fl.download_progress) * n.GetDataSize();
                    }
                    else
                    {
                        downloadedSize += n.GetDataSize();
                    }
                }

                if (m_UpdateSlider != null)
                {
                    // Progress is the finished share of m_TotalFileSize. With a total of
                    // 100,000,000 and 25,000,000 outstanding, the slider reads 0.75.
                    m_UpdateSlider.value = (float)(m_TotalFileSize - downloadedSize) / (float)m_TotalFileSize;

                    // 最終ファイルの時にプログレスバーが99％につくように制限
                    if (fl.update_count - fl.update.Count != fl.update_count && m_UpdateSlider.value >= 0.99f)
                    {
                        // The condition is true whenever fl.update is not yet empty. The bar
                        // therefore stays at 0.99 at most until the last file leaves the list;
                        // then the loop adds nothing and the value becomes 1.0.
                        m_UpdateSlider.value = 0.99f;
                    }
                }
                break;
            case Status.DownLoading_Hide:
                // Destroys the web view and the download layout by the name it was created with,
                // then rests in Idle.
                Ixrelin.Gui.Api.DestroySystemWebView();

                SetHideDestroyControl(m_DownLoadingName);
                m_Status = Status.Idle;
                break;
            case Status.DownLoading_Error:
                // Runs only once no other dialog is open; until then the step repeats each frame.
                // The web view is hidden so the error box is visible, and the stored answer resets
                // to -1 so GetResult cannot return a stale choice.
                if (m_MsgHandle == null)
                {
                    Ixrelin.Gui.Api.ShowHideSystemWebView(false);
                    m_iDownLoadingResult = -1;
                    GuiMessageBox.Param param;
                    // A restricted message from the session gets an OK-only box showing that
                    // server text. Otherwise a Retry box is shown, with the storage-error text
                    // when the file list reports a storage error and the generic error text in
                    // other cases. Every variant shows the session error code as its title.
                    if (Ixrelin.Network.Api.GetSessionRestrictedMessage() != null)
                    {
                        param = new GuiMessageBox.Param(
                          GuiMessageBox.Buttons.OK,
                          "error_code:" + Ixrelin.Network.Api.GetSessionErrorCode(),
                          Ixrelin.Network.Api.GetSessionRestrictedMessage(),
                          GuiMessageBox.Skin.SystemMenu,
                          Constants.SortId.MessageBox,
                          false
                        );
                    }
                    else
                    {
                        FileListInfo d8 = GuiManager.Instance.UpdateFileListInfo;
                        if (!d8.storage_error)
                        {
                            param = new GuiMessageBox.Param(
                                GuiMessageBox.Buttons.Retry,
                                "error_code:" + Ixrelin.Network.Api.GetSessionErrorCode(),
                                "$sys_err_01",
                                GuiMessageBox.Skin.SystemMenu,
                                Constants.SortId.MessageBox,
                                false
                            );
                        }
                        else
                        {
                            param = new GuiMessageBox.Param(
                                GuiMessageBox.Buttons.Retry,
                                "error_code:" + Ixrelin.Network.Api.GetSessionErrorCode(),
                                "$sys_mes_46",
                                GuiMessageBox.Skin.SystemMenu,
                                Constants.SortId.MessageBox,
                                false
                            );
                        }
                    }
                    m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(param);
                    m_Status = Status.DownLoading_ErrorWaitSelect;
                }
                break;
            case Status.DownLoading_ErrorWaitSelect:
                // After any answer, the web view comes back, the task id is removed so GetResult
                // reports m_iDownLoadingResult, and progress display resumes.
                int iDownLoadingError = Util.CheckMessageBox(ref m_MsgHandle);
                if (iDownLoadingError != -1)
                {
                    Ixrelin.Gui.Api.ShowHideSystemWebView(true);
                    Ixrelin.App.Api.RemoveTaskId(m_SetStatusTaskId);
                    m_iDownLoadingResult = iDownLoadingError;
                    m_Status = Status.DownLoading_Idle;
                }
                break;

            case Status.NewVersionFound_Show:
                // Only a Decide result is acted on. The store URL is read from resident data, with
                // a fallback in code, and the menu then parks in ApplicationQuit.
                if (alertDialog == null)
                {
                    alertDialog = new AlertDialog();
                    alertDialog.Show(string.Empty, "$sys_err_02");
                    m_Status = Status.NewVersionFound_WaitSelect;
                }
                break;

            case Status.NewVersionFound_WaitSelect:
                if (alertDialog != null && alertDialog.DialogResult == AlertDialogResult.Decide)
                {
                    string strURL = Ixrelin.DataSheet.Api.GetResidentString("URL-Google", "https://play.google.com/store/apps/details?id=com.example.app");
                    Application.OpenURL(strURL);
                    // 強制終了（ストア開いた時点で終了してよい）
                    m_Status = Status.ApplicationQuit;
                }
                break;

            case Status.Maintenance_Show:
                // m_bSelectAutoClose is false, so the box stays open after a press. The Wait step
                // reads the answer straight from the GuiMessageBox and clears it itself.
                if (m_MsgHandle == null)
                {
                    GuiMessageBox.Param param = new GuiMessageBox.Param(GuiMessageBox.Buttons.FromText, "$app_quit_ts", "$sys_err_03", GuiMessageBox.Skin.SystemMenu, Constants.SortId.MessageBox, false);
                    param.m_bSelectAutoClose = false;
                    m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(param);
                    m_Status = Status.Maintenance_WaitSelect;
                }
                break;
            case Status.Maintenance_WaitSelect:
                GuiMessageBox msg0 = GuiManager.Instance.GetProduct(m_MsgHandle) as GuiMessageBox;
                if (msg0)
                {
                    int iMaintenance = msg0.GetResult();
                    if (iMaintenance != -1)
                    {
                        // Answer 1 opens the URL under one resident key, and any other answer
                        // opens the one under the other key. Both then park in ApplicationQuit.
                        if (iMaintenance == 1)
                        {
                            msg0.ClearAnswer();
                            Application.OpenURL(Ixrelin.DataSheet.Api.GetResidentString("URL-Twitter", "https://twitter.com/example_app"));
                            m_Status = Status.ApplicationQuit;
                        }
                        else
                        {
                            msg0.ClearAnswer();
                            Application.OpenURL(Ixrelin.DataSheet.Api.GetResidentString("URL-Mainte", "https://support.app.example/main.php?la=0&id=11421"));
                            m_Status = Status.ApplicationQuit;
                        }
                    }
                }
                break;

            case Status.Unsupport_Show:
                // Like maintenance, this box does not close on a press, and every answer is
                // treated the same way.
                if (m_MsgHandle == null)
                {
                    GuiMessageBox.Param param = new GuiMessageBox.Param(GuiMessageBox.Buttons.FromText, "$app_quit_ts", "$sys_err_05", GuiMessageBox.Skin.SystemMenu, Constants.SortId.MessageBox, false);
                    param.m_bSelectAutoClose = false;
                    m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(param);
                    m_Status = Status.Unsupport_WaitSelect;
                }
                break;
            case Status.Unsupport_WaitSelect:
                GuiMessageBox msg1 = GuiManager.Instance.GetProduct(m_MsgHandle) as GuiMessageBox;
                if (msg1)
                {
                    int iUnsupport = msg1.GetResult();
                    if (iUnsupport != -1)
                    {
                        string strURL = Ixrelin.DataSheet.Api.GetResidentString("URL-Unsupprt", "http://www.app.example/MEVIUSFF/");
                        msg1.ClearAnswer();
                        // In testing mode the answer is cleared but no URL opens and the status
                        // stays on Unsupport_WaitSelect. The box remains up and the next press is
                        // polled again.
                        if (!Ixrelin.Db.Api.IsTestingMode())
                        {
                            Application.OpenURL(strURL);
                            m_Status = Status.ApplicationQuit;
                        }
                    }
                }
                break;

            case Status.Connecting_Error:
                if (m_MsgHandle == null)
                {
                    // A new connecting error within retryTime seconds of the last answer is
                    // answered automatically with 0. No dialog is shown, and the task id is
                    // removed so GetResult returns 0 right away. The default for retryTime is 8.
                    if (m_retry_timer > 0)
                    {
                        int time = Ixrelin.Field.Api.GetResidentInteger("retryTime", 8);
                        // For example, with the last answer at 100.0 and a new error at 105.4,
                        // (int)5.4 = 5 < 8, so the error is auto-answered. At 109.0, 9 is not
                        // below 8, and the dialog is shown.
                        if ((int)(Time.realtimeSinceStartup - m_retry_timer) < time)
                        {
                            m_iConnectingResult = 0;
                            m_Status = Status.Idle;
                            Ixrelin.App.Api.RemoveTaskId(m_SetStatusTaskId);
                            break;
                        }
                    }

                    m_iConnectingResult = -1;

                    GuiMessageBox.Param param;
                    // Uses the same choice as the download error: the server's restricted text
                    // with an OK button when there is one, otherwise the generic text with Retry.
                    if (Ixrelin.Network.Api.GetSessionRestrictedMessage() != null)
                    {
                        string strText = Ixrelin.Network.Api.GetSessionRestrictedMessage();

                        param = new GuiMessageBox.Param(
                          GuiMessageBox.Buttons.OK,
                          "error_code:" + Ixrelin.Network.Api.GetSessionErrorCode(),
                          strText,
                          GuiMessageBox.Skin.SystemMenu,
                          Constants.SortId.MessageBox,
                          false
                        );
                    }
                    else
                    {
                        param = new GuiMessageBox.Param(
                          GuiMessageBox.Buttons.Retry,
                          "error_code:" + Ixrelin.Network.Api.GetSessionErrorCode(),
                          "$sys_err_01",
                          GuiMessageBox.Skin.SystemMenu,
                          Constants.SortId.MessageBox,
                          false
                        );
                    }
                    // Unlike the download-error box, this one opens with the error sound.
                    param.m_WindowInSE = Constants.SoundEffectKind.system_se_error_01;
                    m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(param);
                    m_Status = Status.Connecting_ErrorWaitSelect;
                }
                break;
            case Status.Connecting_ErrorWaitSelect:
                // When answered, the time is saved for the auto-retry window above, the answer is
                // stored for GetResult and the task id is removed. The menu then rests in Idle.
                int iConnectingError = Util.CheckMessageBox(ref m_MsgHandle);
                if (iConnectingError != -1)
                {
                    // 別端末ログイン or 不正にログイン中エラーだったらログインを無効にしておく（タイトル画面で表示させるため）
                    if ( iConnectingError == 1 )
                    {
                        // Answer 1 with session error code 29, 30, 31 or 32 marks the account
                        // login as invalid through Ixrelin.Db.Api before the answer is handed
                        // back.
                        if( Ixrelin.Network.Api.GetSessionErrorCode() == 29 ||
                            Ixrelin.Network.Api.GetSessionErrorCode() == 30 ||
                            Ixrelin.Network.Api.GetSessionErrorCode() == 31 ||
                            Ixrelin.Network.Api.GetSessionErrorCode() == 32 )
                        {
                            Ixrelin.Db.Api.SetInvalidAccountLogin(true);
                        }
                    }

                    m_retry_timer = Time.realtimeSinceStartup;
                    m_iConnectingResult = iConnectingError;
                    m_Status = Status.Idle;
                    Ixrelin.App.Api.RemoveTaskId(m_SetStatusTaskId);
                }
                break;
            case Status.Other_Device:
                // The result resets to -1 before the box opens so that a value left from an
                // earlier prompt cannot be read. m_iConnectingResult is shared with the connecting
                // and save-data prompts.
                if (m_MsgHandle == null)
                {
                    m_iConnectingResult = -1;
                    m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(new GuiMessageBox.Param(GuiMessageBox.Buttons.FromText, "$app_quit_ts", "$sys_err_10", GuiMessageBox.Skin.SystemMenu, Constants.SortId.MessageBox, false));
                    m_Status = Status.Other_Device_WaitSelect;
                }
                break;
            case Status.Other_Device_WaitSelect:
                int iOtherDevice = Util.CheckMessageBox(ref m_MsgHandle);
                if (iOtherDevice != -1)
                {
                    // Answer 1 parks in ApplicationQuit without removing the task id, so GetResult
                    // keeps returning -1 for this prompt. Any other answer is handed back through
                    // m_iConnectingResult.
                    if (iOtherDevice == 1)
                    {
                        m_Status = Status.ApplicationQuit;
                    }
                    else
                    {
                        Ixrelin.App.Api.RemoveTaskId(m_SetStatusTaskId);
                        m_iConnectingResult = iOtherDevice;
                        m_Status = Status.Idle;
                    }
                }
                break;

            case Status.Has_SaveData:
                // Same pattern as the other-device prompt with different text, but every answer, 1
                // included, is handed back to the caller.
                if (m_MsgHandle == null)
                {
                    m_iConnectingResult = -1;
                    m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(new GuiMessageBox.Param(GuiMessageBox.Buttons.FromText, "$app_quit_ts", "$sys_err_10_1", GuiMessageBox.Skin.SystemMenu, Constants.SortId.MessageBox, false));
                    m_Status = Status.Has_SaveData_WaitSelect;
                }
                break;
            case Status.Has_SaveData_WaitSelect:
                int iHasSaveData = Util.CheckMessageBox(ref m_MsgHandle);
                if (iHasSaveData != -1)
                {
                    Ixrelin.App.Api.RemoveTaskId(m_SetStatusTaskId);
                    m_iConnectingResult = iHasSaveData;
                    m_Status = Status.Idle;
                }
                break;

            case Status.UserPolicy_ShowConfirm:
                // The confirm window offers three answers. Answer 0 shows the policy text and
                // answer 2 shows an information box; both go to UserPolicy_WaitMessageRead, which
                // reopens this window once read. Answer 1 accepts and continues to the
                // new-game/carry-over choice.
                m_MsgHandle = Ixrelin.Gui.Api.CreateLayoutWindow(
                    new GuiLayoutWindow.Param(
                    GuiManager.ResourcePack.SystemMenuPack,
                    GuiManager.SystemMenuResource.g_LayoutUserPolicyConfirm.ToString(),
                    "$sys_mes_05",
                    new string[] { "$sys_mes_06" },
                    new string[] { "$sys_mes_06_0", "$sys_mes_06_1", "$sys_mes_06_2" },
                    null,
                    Constants.SortId.MessageBox
                    )
                 );
                m_Status = Status.UserPolicy_WaitConfirm;
                break;
            case Status.UserPolicy_WaitConfirm:
                int iUserPolicyConfirm = Util.CheckMessageBox(ref m_MsgHandle);
                // Any other value, including -1 while unanswered, leaves the status unchanged, so
                // the window is polled again next frame.
                switch (iUserPolicyConfirm)
                {
                    case 0:
                        GuiLayoutWindow.Param param0 = new GuiLayoutWindow.Param(
                            GuiManager.ResourcePack.SystemMenuPack,
                            GuiManager.SystemMenuResource.g_LayoutUserPolicyDisplay.ToString(),
                            "$sys_mes_05",
                            new string[] { "$user_policy_" + Ixrelin.App.Api.GetArea() },
                            new string[] { "$sys_answer_01" },
                            null,
                            Constants.SortId.MessageBox
                        );
                        TextInfo.Setting textInfo0 = new TextInfo.Setting();
                        // The policy text id is built from the area, so "$user_policy_" plus the
                        // value of GetArea must exist as a text id for each area. The body font is
                        // set to 28 for this window.
                        textInfo0.m_FontSize = 28;
                        param0.m_TextSettingList.Add(textInfo0);
                        m_MsgHandle = Ixrelin.Gui.Api.CreateLayoutWindow(param0);
                        m_Status = Status.UserPolicy_WaitMessageRead;
                        break;
                    // Accepting signs out of the social account first. In safe mode, one extra OK
                    // notice comes before the choice.
                    case 1:
                        Ixrelin.Common.Api.SocialSignOut();
                        m_Status = Status.UserPolicy_SelectNewGameOrCommonData;
                        if(Ixrelin.App.Api.IsSafeMode()){
                            m_Status = Status.UserPolicy_SafeMode;
                        }
                        break;
                    case 2:
                        m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(
                            new GuiMessageBox.Param(
                                GuiMessageBox.Buttons.OK,
                                "$sys_title_04",
                                "$sys_mes_09",
                                GuiMessageBox.Skin.SystemMenu,
                                Constants.SortId.MessageBox,
                                false
                            )
                        );
                        m_Status = Status.UserPolicy_WaitMessageRead;
                        break;
                }
                break;
            case Status.UserPolicy_SafeMode:
                // Util.CheckMessageBox with text arguments is polled each frame. Only answer 0
                // moves on, and the OK-only box yields 0.
                int iSafeMode = Util.CheckMessageBox(ref m_MsgHandle, "$sys_title_04"
                    , "$sys_mes_45", GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.SystemMenu, false
                    , null, Constants.SoundEffectKind.system_se_window_in);
                if (iSafeMode == 0)
                {
                    m_Status = Status.UserPolicy_SelectNewGameOrCommonData;
                }
                break;
            case Status.UserPolicy_ShowInputUserName:
                Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_ShowInputUserName" : string.Empty);
                // A name-entry window with OK (0) and Cancel (1) and one standard text input. It
                // is built fresh each time this step runs, including after a rejected name.
                GuiManager.SystemMenuResource resAの = GuiManager.SystemMenuResource.g_LayoutNewGame3;
                GuiLayoutWindow.Param inputUserNamePa = new GuiLayoutWindow.Param(
                  GuiManager.ResourcePack.SystemMenuPack,
                  resAの.ToString(),
                  string.Empty,
                  null,
                  null,
                  null,
                  Constants.SortId.MessageBox
                );
                inputUserNamePa.SetTitle("$sys_mes_12_0");
                inputUserNamePa.SetTextIds(new string[] { "$sys_mes_12_1" });
                inputUserNamePa.SetButtonIds(new string[] { "$sys_answer_01", "$sys_cancel" });
                InputInfo.Setting settingop = new InputInfo.Setting(UIInput.InputType.Standard, UIInput.Validation.None, UIInput.KeyboardType.Default);
                settingop.m_Title = "$sys_mes_12_2";
                // The input length comes from Util.GetMaxCharCount with 8 as its argument; the
                // count that call produces is the limit the input field enforces.
                settingop.m_MaxChar = Util.GetMaxCharCount(8);
                settingop.m_Comment = true;
                inputUserNamePa.m_InputSettingList.Add(settingop);
                inputUserNamePa.m_ButtonClickSEs = GuiMessageBox.DefaultFromTextButtonSE;
                m_MsgHandle = Ixrelin.Gui.Api.CreateLayoutWindow(inputUserNamePa);
                m_Status = Status.UserPolicy_WaitInputUserName;
                break;
            case Status.UserPolicy_WaitInputUserName:
                // If the window is not found, the method returns early and the status-change log
                // below is skipped for this frame.
                GuiLayoutWindow layout = GuiManager.Instance.GetProduct(m_MsgHandle) as GuiLayoutWindow;
                if(layout == null){
                    return;
                }
                InputInfo[] inputs = layout.InputArray;
                // The typed text is read before the answer is polled, so the name is taken in the
                // same frame as the OK press. Without an input field the name is empty.
                string strInputName = inputs != null && 0 < inputs.Length ? inputs[0].text : string.Empty;
                int iWaitInputUserName = Util.CheckMessageBox(ref m_MsgHandle);
                switch (iWaitInputUserName)
                {
                    case 0:        // OK
                        Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_WaitInputUserName" : string.Empty);
                        // A name that fails Util.IsValidUserName is rejected locally and never
                        // sent. A valid one is stored and account creation starts as a main async
                        // command whose id goes into m_TaskId.
                        if (Util.IsValidUserName(strInputName))
                        {
                            Ixrelin.Db.Api.SetConnectPlayerName(strInputName);
                            m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execCreateAccount);
                            m_Status = Status.UserPolicy_WaitCreateAccount;
                        }
                        else
                        {
                            m_Status = Status.UserPolicy_InputUserNameError;
                        }
                        break;
                    case 1:            // Cancel
                        m_Status = Status.UserPolicy_SelectNewGameOrCommonData;
                        break;
                }
                break;
            case Status.UserPolicy_WaitCreateAccount:
                // Waits until the account-creation task has finished. Results are looked at only
                // when _CheckNetworkConnection returns true.
                if (Util.IsExistTaskId(ref m_TaskId))
                {
                    return;
                }
                if (_CheckNetworkConnection())
                {
                    // An input error from the server, or a user name still not set afterwards,
                    // sends the user back through the name error and a new entry window. Success
                    // leads to the main-menu side choice.
                    if (Ixrelin.Network.Api.GetSessionResult() == NetworkManager.SessionResultType.SessionResultType_INPUT_ERROR || !Ixrelin.Db.Api.IsInitialUserName())
                    {
                        m_Status = Status.UserPolicy_InputUserNameError;
                    }
                    else
                    {
                        m_Status = Status.UserPolicy_NewGame_CreateMenuLeftRight;
                    }
                }
                break;

            case Status.UserPolicy_InputUserNameError:
                // Any answer to the Retry box reopens the name-entry window.
                int iInputUserNameError = Util.CheckMessageBox(ref m_MsgHandle, "$sys_title_03",
                    "$sys_mes_30", GuiMessageBox.Buttons.Retry
                    , GuiMessageBox.Skin.SystemMenu, false
                    , null, Constants.SoundEffectKind.system_se_attention_01);
                if (iInputUserNameError != -1)
                {
                    m_Status = Status.UserPolicy_ShowInputUserName;
                }
                break;
            case Status.UserPolicy_WaitMessageRead:
                int iWaitMessageRead = Util.CheckMessageBox(ref m_MsgHandle);
                if (iWaitMessageRead != -1)
                {
                    m_Status = Status.UserPolicy_ShowConfirm;
                }
                break;
            case Status.UserPolicy_StartCommonDataFlow:
                Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_StartCommonDataFlow" : string.Empty);
                // Each entry into this step builds a new carry-over flow in system-menu mode,
                // starting at its own first step.
                m_CommonDataFlow = new CommonDataFlow(true);
                m_Status = Status.UserPolicy_WaitCommonDataFlowFinish;
                break;

            case Status.UserPolicy_WaitCommonDataFlowFinish:
                // The flow is ticked before its status is read, so a result reached during this
                // tick is seen in the same frame. Other flow states keep this step waiting.
                m_CommonDataFlow.OnUpdate();
                switch (m_CommonDataFlow.GetStatus())
                {
                    case CommonDataFlow.Status.Result_SameOSFinish:
                        m_Status = Status.UserPolicy_CommonDataSameOSFinish;
                        break;
                    case CommonDataFlow.Status.Result_OtherOSFinish:
                        m_Status = Status.UserPolicy_CommonDataOtherOSFinish;
                        break;
                    case CommonDataFlow.Status.Result_Cancel:
                        m_Status = Status.UserPolicy_SelectNewGameOrCommonData;
                        break;
                    case CommonDataFlow.Status.Result_NetWorkError:
                        // A network error inside the flow is handed to _OnNetworkConnectionError,
                        // and the outer status is left as it is.
                        _OnNetworkConnectionError();
                        break;
                }
                break;
            case Status.UserPolicy_SelectNewGameOrCommonData:
                Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_SelectNewGameOrCommonData" : string.Empty);
                // Signing out on every return here means the login window's state is based on a
                // fresh sign-in. Answer 0 of the window built below is new game and answer 1 is
                // data carry-over.
                Ixrelin.Common.Api.SocialSignOut();
                GuiManager.SystemMenuResource res0 = GuiManager.SystemMenuResource.g_LayoutNewGame1;
                GuiLayoutWindow.Param param2 = new GuiLayoutWindow.Param(
                    GuiManager.ResourcePack.SystemMenuPack,
                    res0.ToString(),
                    string.Empty,
                    null,
                    null,
                    null,
                    Constants.SortId.MessageBox
                );
                param2.SetTitle("$sys_mes_10");
                param2.SetTextIds(new string[] { "$sys_mes_11_0" });
                param2.SetButtonIds(new string[] { "$sys_mes_21", "$sys_mes_22" });
                // Clears any forced branch before the new choice window opens, so only the retry
                // steps can set it.
                m_override_select = -1;
                m_MsgHandle = Ixrelin.Gui.Api.CreateLayoutWindow(param2);

                m_Status = Status.UserPolicy_WaitSelectNewGameOrCommonData;
                break;
            case Status.UserPolicy_WaitSelectNewGameOrCommonData:
                int iSelectNewGameOrCommonData = Util.CheckMessageBox(ref m_MsgHandle);
                // Returning while unanswered skips the status-change log for this frame; nothing
                // else runs.
                if (iSelectNewGameOrCommonData == -1)
                {
                    return;
                }
                // After a login-retry notice, the OK answer is replaced with the branch that
                // failed. Retry sets 0 for new game and Retry2 sets 1 for carry-over.
                if (m_override_select != -1)
                {
                    iSelectNewGameOrCommonData = m_override_select;
                }
                Util.ConsoleLog(MainLoop.IsTTY() ? "Status.UserPolicy_WaitSelectNewGameOrCommonData" : string.Empty);
                // The window parameters below are for the login prompt of the chosen branch.
                // Title, text and login-button ids are picked by whether the device is iOS.
                bool si0 = iSelectNewGameOrCommonData == 0;
                string sii = si0 ? GuiManager.SystemMenuResource.g_LayoutNewGame2.ToString() : GuiManager.SystemMenuResource.g_LayoutNewGame4.ToString();
                GuiLayoutWindow.Param param1 = new GuiLayoutWindow.Param(
                    GuiManager.ResourcePack.SystemMenuPack,
                    sii,
                    string.Empty,
                    null,
                    null,
                    null,
                    Constants.SortId.MessageBox
                );
                param1.SetTitle(Util.IsIOS() ? "$sys_mes_41_2" : "$sys_mes_41_1");
                switch (iSelectNewGameOrCommonData)
                {
                    case 0:
                        param1.SetTextIds(new string[] { Util.IsIOS() ? "$login_001_02" : "$login_001_01" });
                        param1.SetButtonIds(new string[] { Util.IsIOS() ? "$sys_mes_20" : "$sys_mes_19", "$sys_mes_44" });
                        break;
                    case 1:
                        param1.SetTextIds(new string[] { Util.IsIOS() ? "$sys_mes_11_2" : "$sys_mes_11_1" });
                        param1.SetButtonIds(new string[] { Util.IsIOS() ? "$sys_mes_20" : "$sys_mes_19", "$sys_cancel" });
                        param1.m_ButtonClickSEs = GuiMessageBox.DefaultFromTextButtonSE;
                        break;
                }
                // An already authenticated social account skips the login prompt. New game goes to
                // name entry and carry-over goes straight to the carry-over login step.
                if (Ixrelin.Common.Api.IsSocialAuthenticated)
                {
                    if (si0)
                    {
                        m_Status = Status.UserPolicy_ShowInputUserName;
                    }
                    else
                    {
                        m_Status = Status.UserPolicy_CommonData_Login;
                    }
                    Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_WaitSelectNewGameOrCommonData status1: " + m_Status.ToString() : string.Empty);
                    return;
                }
                else
                {
                    Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_WaitSelectNewGameOrCommonData status2: " + m_Status.ToString() : string.Empty);
                    m_MsgHandle = Ixrelin.Gui.Api.CreateLayoutWindow(param1);
                    // Enum arithmetic picks the wait step. For new game it adds 0 and gives
                    // UserPolicy_NewGame_WaitSelectLogin; for carry-over it adds the distance
                    // between the two members and gives exactly
                    // UserPolicy_CommonData_WaitSelectLogin.
                    m_Status = Status.UserPolicy_NewGame_WaitSelectLogin
                        + (si0 ? 0 : Status.UserPolicy_CommonData_WaitSelectLogin - Status.UserPolicy_NewGame_WaitSelectLogin);

                }
                break;
            case Status.UserPolicy_NewGame_WaitSelectLoginRetry:
                // Shows an OK notice after a failed login and returns to the choice step. There,
                // the override replays the new-game branch, so the login window is shown again.
                GuiMessageBox.Param mp0 = new GuiMessageBox.Param(GuiMessageBox.Buttons.OK, Util.IsIOS() ? "$sys_mes_41_2" : "$sys_mes_41_1",
                    Util.IsIOS() ? "$login_001_13" : "$login_001_11",
                    GuiMessageBox.Skin.SystemMenu, Constants.SortId.MessageBox, false
                    );
                m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(mp0);
                m_override_select = 0;
                m_Status = Status.UserPolicy_WaitSelectNewGameOrCommonData;
                break;
            case Status.UserPolicy_NewGame_WaitSelectLoginRetry2:
                GuiMessageBox.Param mp1 = new GuiMessageBox.Param(GuiMessageBox.Buttons.OK, Util.IsIOS() ? "$sys_mes_41_2" : "$sys_mes_41_1",
                    Util.IsIOS() ? "$login_001_13" : "$login_001_11",
                    GuiMessageBox.Skin.SystemMenu, Constants.SortId.MessageBox, false
                    );
                m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(mp1);
                m_override_select = 1;
                m_Status = Status.UserPolicy_WaitSelectNewGameOrCommonData;
                break;
            case Status.UserPolicy_NewGame_WaitSelectLogin:
                // Until the window exists and has a login button, nothing is polled. The login
                // icon is set on the first button on each frame this succeeds.
                if (!_SetLogInButton())
                {
                    return;
                }
                int iNewGameSelectLogin = Util.CheckMessageBox(ref m_MsgHandle);
                switch (iNewGameSelectLogin)
                {
                    case 0:        // ログインする
                        bool b = Ixrelin.Common.Api.IsSocialAuthenticated;
                        if (b)
                        {
                            m_Status = Status.UserPolicy_ShowInputUserName;
                        }
                        else
                        {
                            // The status changes to the waiting step before authentication starts.
                            // A callback that comes back at once still finds the expected status.
                            m_Status = Status.UserPolicy_NewGame_WaitLogin;
                            Ixrelin.Common.Api.SocialSignOut();
                            Ixrelin.Common.Api.SocialAuthenticate(() =>
                            {
                                // A callback that arrives after the flow has moved on is ignored.
                                // Success goes to name entry and failure to the retry notice.
                                if (m_Status != Status.UserPolicy_NewGame_WaitLogin) { return; }
                                if (Ixrelin.Common.Api.IsSocialAuthenticated)
                                {
                                    m_Status = Status.UserPolicy_ShowInputUserName;
                                }
                                else
                                {
                                    m_Status = Status.UserPolicy_NewGame_WaitSelectLoginRetry;
                                }
                            });
                        }
                        break;
                    // Playing without logging in goes straight to name entry.
                    case 1:        // ログインしない
                        m_Status = Status.UserPolicy_ShowInputUserName;
                        break;
                }
                break;
            case Status.UserPolicy_Trial_Confirm:
                int iTrial_Confirm = Util.CheckMessageBox(ref m_MsgHandle, "$sys_title_04",
                    "$msg_trial_01", GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.SystemMenu, false
                    , null, Constants.SoundEffectKind.system_se_window_in);
                // Any answer to the trial notice continues to the main-menu side choice.
                if (iTrial_Confirm != -1)
                {
                    m_Status = Status.UserPolicy_NewGame_CreateMenuLeftRight;
                }
                break;
            case Status.UserPolicy_NewGame_CreateMenuLeftRight:
                GuiManager.SystemMenuResource res3 = GuiManager.SystemMenuResource.g_LayoutNewGame6;
                GuiLayoutWindow.Param param3 = new GuiLayoutWindow.Param(
                  GuiManager.ResourcePack.SystemMenuPack,
                  res3.ToString(),
                  string.Empty,
                  null,
                  null,
                  null,
                  Constants.SortId.MessageBox
                );
                param3.SetTitle("$sys_mes_42");
                // The body text differs in trial mode. The toggle starts from the current side
                // setting, and each change runs __OnChangeToggle_MenuLeftRight, which updates the
                // setting and slides the buttons.
                param3.SetTextIds(new string[] { Ixrelin.App.Api.IsTrialMode() ? "$sys_mes_43t" : "$sys_mes_43" });
                param3.SetButtonIds(new string[] { "$sys_answer_01" });
                ToggleButtonInfo.Setting settingpp = new ToggleButtonInfo.Setting();
                settingpp.m_Title = "$sys_mes_42";
                settingpp.m_Default = GuiManager.Instance.IsMainMenuLeft;
                settingpp.m_Texts[0] = "$config_001_01";
                settingpp.m_Texts[1] = "$config_001_02";
                settingpp.m_OnChange = new EventDelegate(__OnChangeToggle_MenuLeftRight);
                param3.m_ToggleButtonSettingList.Add(settingpp);
                m_MsgHandle = Ixrelin.Gui.Api.CreateLayoutWindow(param3);
                // HOMEボタンの生成
                Vector2 screenSize = Util.GetScreenSize() * 0.5f;
                // Creates the two buttons that preview where the main-menu button will sit.
                // Positions are local to this object and scaled from half the screen size.
                for (int ii = 0; ii < 2; ii++)
                {
                    this.m_HomeButtonObjs[ii] = GuiManager.Instance.CreateGameObject("__HomeButton" + ii.ToString());
                    Ixrelin.Effect.Util.SetParent(this.m_HomeButtonObjs[ii], gameObject, true);
                    GameObject buttonObj = Ixrelin.Gui.Api.Instantiate(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.SystemMenuPack, GuiManager.SystemMenuResource.g_ConfigMenuButton.ToString()));
                    // If the button resource cannot be instantiated, that side keeps its empty
                    // container and this pass does not set its in and out positions.
                    if (buttonObj == null) { continue; }
                    Ixrelin.Effect.Util.SetParent(buttonObj, this.m_HomeButtonObjs[ii], true);
                    Ixrelin.Gui.Api.SetupSort(buttonObj, m_SortId);
                    UISprite sp = buttonObj.GetComponentInChildren<UISprite>();
                    UILabel la = buttonObj.GetComponentInChildren<UILabel>();
                    bool b010 = ii == 0;
                    Util.SetText(la, Util.GetGuiText("$btl_info_02"));
                    // The width is rounded up to whole units and stored in a field. The last
                    // button built decides the value, and the right side's positions use that
                    // width.
                    this.m_iHomeButtonWidth = Mathf.CeilToInt(sp.width);
                    // Out puts the button's centre half a width past the screen edge; in moves it
                    // one width inward, so it sits flush with the edge. For example, a half-screen
                    // of 480 and width 41 give 41 / 2 = 20 by integer division, so the left side
                    // uses out -500 and in -459, and the right side uses out 500 and in 459.
                    this.m_HomeButtonOuts[ii] = new Vector3(b010 ? -screenSize.x - m_iHomeButtonWidth / 2 : screenSize.x + m_iHomeButtonWidth / 2, m_iHomeButtonY, 0.0f);
                    this.m_HomeButtonIns[ii] = this.m_HomeButtonOuts[ii] + new Vector3(b010 ? m_iHomeButtonWidth : -m_iHomeButtonWidth, 0, 0);
                    this.m_HomeButtonObjs[ii].transform.localPosition = this.m_HomeButtonOuts[ii];
                    // The left button is mirrored with a negative x scale. Its label is mirrored
                    // again so its text reads normally.
                    this.m_HomeButtonObjs[ii].transform.localScale = new Vector3(b010 ? -1f : 1f, 1f, 1);
                    if (b010)
                    {
                        la.transform.localScale = new Vector3(-1f, 1f, 1f);
                    }
                }
                // Only the button on the side currently selected slides in. The toggle handler
                // then moves both buttons on each change.
                _SetMenuButtonLeftRight(GuiManager.Instance.IsMainMenuLeft ? 0 : 1, true);
                m_Status = Status.UserPolicy_NewGame_WaitSelectMenuLeftRight;
                break;
            case Status.UserPolicy_NewGame_WaitSelectMenuLeftRight:
                int iNewGameLeftRight = Util.CheckMessageBox(ref m_MsgHandle);
                if (iNewGameLeftRight == -1)
                {
                    return;
                }
                // After the answer, the shown button slides out, the chosen side is stored, and
                // client save data is written asynchronously. The next step waits on that task.
                _SetMenuButtonLeftRight(GuiManager.Instance.IsMainMenuLeft ? 0 : 1, false);
                Ixrelin.Db.Api.SetMainMenuSwitch(GuiManager.Instance.IsMainMenuLeft);
                m_TaskId = Ixrelin.App.Api.AddAsyncCommand(Ixrelin.Db.DbManager.execClientSaveData2, (object)false);
                m_Status = Status.UserPolicy_NewGame_WaitSaveSelectMenuLeftRight;
                break;
            case Status.UserPolicy_NewGame_WaitSaveSelectMenuLeftRight:
                if (Util.IsExistTaskId(ref m_TaskId))
                {
                    return;
                }
                if (_CheckNetworkConnection())
                {
                    // The result is reported only after the save task has finished and
                    // _CheckNetworkConnection passes. GetResult then returns 0 for
                    // UserPolicy_CreateNewAccount.
                    m_SystemStatus = SystemStatus.UserPolicy_End;
                    m_Status = Status.UserPolicy_CreateAccountFinish;
                }
                break;
            case Status.UserPolicy_CommonData_WaitSelectLogin:
                // Same gating as the new-game login wait. The carry-over branch needs the login,
                // so declining returns to the new-game/carry-over choice.
                if (!_SetLogInButton())
                {
                    return;
                }
                int iCommonDataSelectLogin = Util.CheckMessageBox(ref m_MsgHandle);
                switch (iCommonDataSelectLogin)
                {
                    case 0:        // ログインする
                        bool b = Ixrelin.Common.Api.IsSocialAuthenticated;
                        if (b)
                        {
                            Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_CommonData_WaitSelectLogin 1" : string.Empty);
                            m_Status = Status.UserPolicy_CommonData_Login;
                        }
                        else
                        {
                            Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_CommonData_WaitSelectLogin 2" : string.Empty);
                            m_Status = Status.UserPolicy_CommonData_WaitLogin;
                            Ixrelin.Common.Api.SocialAuthenticate(() =>
                            {
                                // A late callback is ignored once the status has moved on. Failure
                                // goes to Retry2, which forces the carry-over branch when the
                                // choice step runs again.
                                if (m_Status != Status.UserPolicy_CommonData_WaitLogin) { return; }
                                if (Ixrelin.Common.Api.IsSocialAuthenticated)
                                {
                                    Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_CommonData_WaitSelectLogin 3" : string.Empty);
                                    m_Status = Status.UserPolicy_CommonData_Login;
                                }
                                else
                                {
                                    Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_CommonData_WaitSelectLogin 4" : string.Empty);
                                    m_Status = Status.UserPolicy_NewGame_WaitSelectLoginRetry2;
                                }
                            });
                        }
                        break;
                    case 1:        // ログインしない
                        Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_CommonData_WaitSelectLogin 5" : string.Empty);
                        m_Status = Status.UserPolicy_SelectNewGameOrCommonData;
                        break;
                }
                break;
            case Status.UserPolicy_CommonData_Login:
                Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA Status.UserPolicy_CommonData_Login status: " + Ixrelin.Common.Api.IsSocialAuthenticated.ToString() : string.Empty);
                // A one-frame bridge from a successful login to the carry-over flow.
                m_Status = Status.UserPolicy_StartCommonDataFlow;
                break;
        }

        // Every status change, from any step, is written to the console log when MainLoop.IsTTY is
        // true. Steps that returned early are logged on the next frame.
        if (m_BackStatus != m_Status)
        {
            Util.ConsoleLog(MainLoop.IsTTY() ? "ZZZZ Status Change: " + m_BackStatus.ToString() + " => " + m_Status.ToString() : string.Empty);
            m_BackStatus = m_Status;
        }
    }
    /// <summary>
    /// Returns false while the window is missing or has no login button, which makes the calling
    /// step wait. Otherwise it sets the login icon sprite on the first login button.
    /// </summary>
    private bool _SetLogInButton()
    {
        GuiLayoutWindow gl = GuiManager.Instance.GetProduct(m_MsgHandle) as GuiLayoutWindow;
        if (gl == null) { return false; }
        if (gl.LogInButtonArray.Length == 0) { return false; }
        Util.SetSprite(Util.GetComponent<UISprite>(gl.LogInButtonArray[0], "Sprite_LoginIcon"), Util.GetLogInIcon());
        return true;
    }
    /// <summary>
    /// Takes the new value from the toggle that fired. Button 0 slides in when the main menu is on
    /// the left and button 1 when it is on the right, each sliding out otherwise, and a decision
    /// sound plays.
    /// </summary>
    private void __OnChangeToggle_MenuLeftRight()
    {
        if (UIToggle.current == null) { return; }
        GuiManager.Instance.IsMainMenuLeft = UIToggle.current.value;
        // HOMEボタン位置変更
        _SetMenuButtonLeftRight(0, GuiManager.Instance.IsMainMenuLeft);
        _SetMenuButtonLeftRight(1, !GuiManager.Instance.IsMainMenuLeft);
        Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_decision_01, true);
    }
    #endregion

    #region Module function
    // SystemStatus設定
    public void SetSystemStatus(SystemStatus status)
    {
        // Maps requests onto their first internal step. The next OnUpdateProduct runs that step.
        // For the download error and the three connection-type prompts, a fresh task id is created
        // first so GetResult reports -1 until the user answers.
        switch (status)
        {
            case SystemStatus.NewVersionFound_Begin:
                m_Status = Status.NewVersionFound_Show;
                break;
            case SystemStatus.NewVersionFound_End:
                m_Status = Status.NewVersionFound_Hide;
                break;
            case SystemStatus.Maintenance_Begin:
                m_Status = Status.Maintenance_Show;
                break;
            case SystemStatus.Maintenance_End:
                m_Status = Status.Maintenance_Hide;
                break;
            case SystemStatus.Unsupport_Begin:
                m_Status = Status.Unsupport_Show;
                break;
            case SystemStatus.DownLoading_Begin:
                {
                    FileListInfo fli = GuiManager.Instance.UpdateFileListInfo;
                    // Both branches total the primary list's byte sizes for the progress bar and
                    // fill the question text. The second branch also totals the alternate list,
                    // because the question offers a choice between the two.
                    if (Ixrelin.App.Api.IsMatchHttpUrl())
                    {
                        m_TotalFileSize = 0;
                        m_iTotalFile = fli.update.Count;
                        foreach (FileListNode n in fli.update)
                        {
                            m_TotalFileSize += n.GetDataSize();
                        }
                        // Sizes are shown in megabytes with one decimal place, as bytes / 1024 /
                        // 1024. For example, 52,428,800 bytes becomes "50.0". Free space is
                        // measured on the persistent data path the same way.
                        float ダウンロードデータサイズMB = (float)(m_TotalFileSize / 1024.0 / 1024.0);
                        float フリースペースMB = (float)(Ixrelin.Common.Api.GetStorageFreeBytes(Application.persistentDataPath) / 1024.0 / 1024.0);
                        GuiText gt0 = new GuiText("$sys_mes_18");
                        // The answer set with the Wi-Fi option is used only in Wi-Fi mode, outside
                        // testing mode, with at least one configured entry. Its answers are
                        // appended after the body, separated by pipes.
                        GuiText gt = Ixrelin.Db.Api.IsWifiMode() && !Ixrelin.Db.Api.IsTestingMode() && Ixrelin.Db.Api.GetWifiCount() != 0 ? new GuiText("$sys_mes_18q1") : new GuiText("$sys_mes_18q2");

                        string[] strMsg = gt.AnswerArray;
                        // The body format receives the download size first and the free space
                        // second.
                        m_strDownLoadMsg = string.Format(gt0.GetDisplayText(), ダウンロードデータサイズMB.ToString("0.0"), フリースペースMB.ToString("0.0"));
                        for (int i = 0; i < strMsg.Length; i++)
                        {
                            m_strDownLoadMsg += "|" + strMsg[i];
                        }
                        m_Status = Status.DownLoading_Ask;
                    }
                    else
                    {
                        m_TotalFileSize = 0;
                        m_iTotalFile = fli.update.Count;
                        foreach (FileListNode n in fli.update)
                        {
                            m_TotalFileSize += n.GetDataSize();
                        }

                        m_TotalFileSize2 = 0;
                        m_iTotalFile2 = fli.update2.Count;
                        foreach (FileListNode n in fli.update2)
                        {
                            m_TotalFileSize2 += n.GetDataSize();
                        }

                        float ダウンロードデータサイズMB = (float)(m_TotalFileSize / 1024.0 / 1024.0);
                        float ダウンロードデータサイズMBD = (float)(m_TotalFileSize2 / 1024.0 / 1024.0);
                        float フリースペースMB = (float)(Ixrelin.Common.Api.GetStorageFreeBytes(Application.persistentDataPath) / 1024.0 / 1024.0);
                        GuiText gt0 = new GuiText("$sys_mes_18_1");
                        GuiText gt = Ixrelin.Db.Api.IsWifiMode() && !Ixrelin.Db.Api.IsTestingMode() && Ixrelin.Db.Api.GetWifiCount() != 0 ? new GuiText("$sys_mes_18q3") : new GuiText("$sys_mes_18q4");
                        string[] strMsg = gt.AnswerArray;
                        // Here the alternate list's size comes first, then the primary size, then
                        // free space. That order lines up with answer 0 selecting the alternate
                        // list and answer 1 the primary one.
                        m_strDownLoadMsg = string.Format(gt0.GetDisplayText(), ダウンロードデータサイズMBD.ToString("0.0"), ダウンロードデータサイズMB.ToString("0.0"), フリースペースMB.ToString("0.0"));
                        for (int i = 0; i < strMsg.Length; i++)
                        {
                            m_strDownLoadMsg += "|" + strMsg[i];
                        }
                        m_Status = Status.DownLoading_Ask;
                    }

                }
                break;
            case SystemStatus.DownLoading_Error:
                // Download errors and the three prompts below each start a new task id. It
                // overwrites the previous one, so only the most recent prompt gates GetResult.
                m_SetStatusTaskId = Ixrelin.App.Api.CreateTaskId();
                m_Status = Status.DownLoading_Error;
                break;

            case SystemStatus.DownLoading_End:
                m_Status = Status.DownLoading_Hide;
                break;


            case SystemStatus.Connecting_Error:
                m_SetStatusTaskId = Ixrelin.App.Api.CreateTaskId();
                m_Status = Status.Connecting_Error;
                break;
            case SystemStatus.Other_Device:
                m_SetStatusTaskId = Ixrelin.App.Api.CreateTaskId();
                m_Status = Status.Other_Device;
                break;

            case SystemStatus.Has_SaveData:
                m_SetStatusTaskId = Ixrelin.App.Api.CreateTaskId();
                m_Status = Status.Has_SaveData;
                break;

            case SystemStatus.UserPolicy_Begin:
                m_Status = Status.UserPolicy_ShowConfirm;
                break;
            case SystemStatus.StartTrial:
                m_Status = Status.UserPolicy_NewGame_CreateMenuLeftRight;
                break;
        }
        // Logs the previous request next to the new one. Values with no case here leave m_Status
        // untouched but are still recorded.
        Util.ConsoleLog(MainLoop.IsTTY() ? string.Format("SetSystemStatus() {0} => {1}", m_SystemStatus.ToString(), status.ToString()) : string.Empty);
        m_SystemStatus = status;
    }

    /// <summary>
    /// Requests understood by SetSystemStatus.
    /// </summary>
    public enum SystemStatus
    {
        None,
        DownLoading_Begin,
        DownLoading_Error,
        DownLoading_End,

        NewVersionFound_Begin,
        NewVersionFound_End,
        Maintenance_Begin,
        Maintenance_End,
        Unsupport_Begin,
        Unsupport_End,

        Connecting_Error,
        Other_Device,

        Has_SaveData,

        UserPolicy_Begin,
        UserPolicy_End,
        StartTrial,

        // Names the boot sequence uses for the reconnect, other-device and save-data prompts.
        ReconnectInput_Begin = Connecting_Error,
        /// <summary>
        /// Aliases share values with the members they equal, so they take the same path through
        /// SetSystemStatus. The console log may print either of the two names for a shared value.
        /// </summary>
        DataTransFer_Begin = Other_Device,
        DataRestore_Error = Has_SaveData,
    }

    // SystemStatusごとの結果取得
    public int GetResult(ResultKind status)
    {
        // Callers poll this every frame. While the prompt's task id exists, every kind returns -1.
        if (Ixrelin.App.Api.IsExistTaskId(m_SetStatusTaskId))
        {
            return -1;
        }

        switch (status)
        {
            case ResultKind.DownLoading_Error:
                return m_iDownLoadingResult;
            case ResultKind.Connecting_Error:
                return m_iConnectingResult;
            case ResultKind.Other_Device:
                return m_iConnectingResult;
            case ResultKind.Has_SaveData:
                return m_iConnectingResult;
            case ResultKind.UserPolicy_CreateNewAccount:
                // The user-policy kinds return 0 only while m_Status is still on the matching
                // finish step. Any later SetSystemStatus call that moves the state makes them
                // return -1 again.
                if (m_Status == Status.UserPolicy_CreateAccountFinish) { return 0; }
                break;
            case ResultKind.CommonDataSameOS:
                if (m_Status == Status.UserPolicy_CommonDataSameOSFinish) { return 0; }
                break;
            case ResultKind.CommonDataOtherOS:
                if (m_Status == Status.UserPolicy_CommonDataOtherOSFinish) { return 0; }
                break;
        }

        return -1;
    }

    /// <summary>
    /// Writes into the second headline label of the download layout. Before DownLoading_Show has
    /// fetched that label, the field is null.
    /// </summary>
    public void SetBottomText(string strTextId)
    {
        Util.SetText(m_HeadlineLabel2, Util.GetGuiText(strTextId));
    }
    #endregion

    /// <summary>
    /// Internal steps of the machine. Most screens come in Show and Wait pairs: the Show step
    /// creates the dialog and the Wait step polls it.
    /// </summary>
    private enum Status
    {
        Init,

        Idle,
        End,

        // アプリケーション終了処理
        ApplicationQuit,

        // ダウンロード関連
        DownLoading_Ask,
        DownLoading_Wifi,
        DownLoading_Show,
        DownLoading_Show_Wait,
        DownLoading_Idle,
        DownLoading_Hide,
        DownLoading_Error,
        DownLoading_ErrorWaitSelect,

        // システムエラー関連
        NewVersionFound_Show,
        NewVersionFound_Hide,
        NewVersionFound_WaitSelect,
        Maintenance_Show,
        Maintenance_Hide,
        Maintenance_WaitSelect,
        Unsupport_Show,
        Unsupport_WaitSelect,
        Connecting_Error,
        Connecting_ErrorWaitSelect,
        Other_Device,
        Other_Device_WaitSelect,

        // セーブデータあり
        Has_SaveData,
        Has_SaveData_WaitSelect,
        // 固定画面
        UserPolicy_ShowConfirm,
        UserPolicy_WaitConfirm,
        UserPolicy_WaitMessageRead,
        UserPolicy_SafeMode,
        // データ引継ぎフロー
        UserPolicy_StartCommonDataFlow,
        UserPolicy_WaitCommonDataFlowFinish,
        UserPolicy_CommonDataSameOSFinish,
        UserPolicy_CommonDataOtherOSFinish,

        // 新規ゲーム
        UserPolicy_SelectNewGameOrCommonData,
        UserPolicy_WaitSelectNewGameOrCommonData,
        UserPolicy_CommonData_WaitSelectLogin,
        UserPolicy_CommonData_WaitLogin,
        UserPolicy_CommonData_Login,
        UserPolicy_CommonData_LoginRetry,

        UserPolicy_NewGame_WaitSelectLogin,
        UserPolicy_NewGame_WaitLogin,
        UserPolicy_NewGame_WaitSelectLoginRetry,
        UserPolicy_NewGame_WaitSelectLoginRetry2,
        UserPolicy_NewGame_WaitSelectLoginRetryWait,
        UserPolicy_NewGame_CreateMenuLeftRight,
        UserPolicy_NewGame_WaitSelectMenuLeftRight,
        UserPolicy_NewGame_WaitSaveSelectMenuLeftRight,

        UserPolicy_Trial_Confirm,
        UserPolicy_ShowInputUserName,
        UserPolicy_WaitInputUserName,
        UserPolicy_WaitCreateAccount,
        UserPolicy_InputUserNameError,
        UserPolicy_CreateAccountFinish,
    }
    #region Layout
    private enum LayoutInputUserName
    {
        Window,
        Label,
        Button,
        Separator1,
        Input,
        Separator2,
    }
    private enum LayoutUserPolicyConfirm
    {
        Window,
        Label,
        UserPolicy,
        Separator1,
        Separator2,
        OKButton,
        CancelButton,
    }
    private enum LayoutUserPolicyDisplay
    {
        Window,
        Label,
        Button,
    }
    private enum LayoutInputShare
    {
        Window,
        Label,
        Ok,
        Separator1,
        ID,
        Separator2,
        Pass,
        Cancel,
    }
    private enum LayoutOsShare
    {
        Window,
        Label,
        SameOS,
        Separator,
        OtherOS,
    }
    #endregion

    #region UserPolicy
    /// <summary>
    /// Runs the save-data carry-over screens as their own state machine. The owner must call
    /// OnUpdate each frame and read GetStatus. The flag passed in decides which resource pack,
    /// message skin, sort id and layouts are used, and what the third button of the first screen
    /// does.
    /// </summary>
    public class CommonDataFlow
    {
        public CommonDataFlow(bool bIsSystemMenu)
        {
            m_bIsSystemMenu = bIsSystemMenu;
        }
        public bool IsSystemMenu { get { return m_bIsSystemMenu; } }
        /// <summary>
        /// Checks whether the zone is returning to title. If so, the flow ends in
        /// Result_NetWorkError and the caller skips reading the session result.
        /// </summary>
        private bool _CheckNetworkConnection()
        {
            if (Ixrelin.Zone.Api.IsReturnToTitle())
            {
                m_Status = Status.Result_NetWorkError;
                return false;
            }
            return true;
        }
        private GuiManager.ResourcePack _GetResourcePack()
        {
            return m_bIsSystemMenu ? GuiManager.ResourcePack.SystemMenuPack : GuiManager.ResourcePack.ResidentPack;
        }
        private GuiMessageBox.Skin _GetMessageBoxSkin()
        {
            return m_bIsSystemMenu ? GuiMessageBox.Skin.SystemMenu : GuiMessageBox.Skin.Resident;
        }
        private Constants.SortId _GetSortId()
        {
            return m_bIsSystemMenu ? Constants.SortId.MessageBox : Constants.SortId.SceenMessageCommonDataShare;
        }
        /// <summary>
        /// Destroys whichever dialog the flow currently has open, so an owner can abandon the flow
        /// mid-screen.
        /// </summary>
        public void Destroy()
        {
            Ixrelin.Gui.Api.DestroyProduct(m_MsgHandle);
        }
        /// <summary>
        /// Shows the success message with the social account name filled in. It returns -1 until
        /// the message is answered, then the button index.
        /// </summary>
        private int _SaveDataSuccessMsg(ref Ixrelin.Gui.Api.GuiHandle handle)
        {
            string msg = string.Format(new GuiText("$sys_mes_32").GetText(), Ixrelin.Common.Api.SocialAccountName);
            int message = Util.CheckMessageBox(ref handle, "$sys_title_01", msg, GuiMessageBox.Buttons.FromText, m_bIsSystemMenu ? GuiMessageBox.Skin.SystemMenu : GuiMessageBox.Skin.Resident, false, null, Constants.SoundEffectKind.system_se_window_in);
            return message;
        }
        /// <summary>
        /// The Result states have no case here. Once one is reached, further calls only repeat the
        /// status check, and the owner has to act on it.
        /// </summary>
        public void OnUpdate()
        {
            switch (m_Status)
            {
                case Status.ShowCommonDataSelectOS:
                    // When a dialog from an earlier step, such as the one-time password or a
                    // failed restore, is still open, this waits for its answer before building the
                    // selection window.
                    if (m_MsgHandle != null)
                    {
                        int selected = Util.CheckMessageBox(ref m_MsgHandle);
                        if (selected == -1) { return; }
                    }
                    Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA CommonDataFlow.Status.ShowCommonDataSelectOS" : string.Empty);
                    // Three answers: 0 restores by the current social account on the same OS, 1
                    // goes to code entry for another device, and 2 is cancel in system-menu mode
                    // or shows a one-time code otherwise. The first text has the social account
                    // name filled in.
                    GuiLayoutWindow.Param param0 = new GuiLayoutWindow.Param(_GetResourcePack(),
                        m_bIsSystemMenu ? GuiManager.SystemMenuResource.g_LayoutOsShare.ToString() : GuiManager.ResidentResource.g_LayoutDataShare.ToString(),
                        "$sys_mes_11", new string[] { string.Format(new GuiText("$sys_mes_25").GetDisplayText(), Ixrelin.Common.Api.SocialAccountName), "$com_data_003", "$com_data_002" },
                        new string[] { Util.IsIOS() ? "$sys_mes_23_1" : "$sys_mes_23_0", "$sys_mes_24", m_bIsSystemMenu ? "$sys_cancel" : "$com_data_001" },
                        null, Constants.SortId.MessageBox
                    );
                    // The sort id passed to the constructor is overridden by the one for this
                    // mode. Window in/out sounds play only in system-menu mode.
                    param0.m_SortId = _GetSortId();
                    param0.m_bEnableWindowInOutSE = IsSystemMenu ? true : false;
                    m_MsgHandle = Ixrelin.Gui.Api.CreateLayoutWindow(param0);
                    m_Status = Status.WaitCommonDataSelectOS;
                    break;
                case Status.WaitCommonDataSelectOS:
                    int iCommonDataSelectOS = Util.CheckMessageBox(ref m_MsgHandle);
                    switch (iCommonDataSelectOS)
                    {
                        // The restore is run as a coordinated network task that calls
                        // RestoreSocialAccount. Its id is kept so WaitSameOS can wait for it.
                        case 0:
                            NetworkManager.execTaskCoordinateObject myO = new NetworkManager.execTaskCoordinateObject();
                            myO.callback = Ixrelin.Common.Api.RestoreSocialAccount;
                            m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execTaskCoordinate, myO);
                            m_Status = Status.WaitSameOS;
                            break;
                        case 1:        // 異なる端末で引き継ぎ
                            Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA CommonDataFlow.Status.WaitCommonDataSelectOS other" : string.Empty);
                            m_Status = Status.ShowInputCommonDataInfo;
                            break;
                        // Outside system-menu mode, this answer asks for a secret code through the
                        // same coordinated task and then displays it.
                        case 2:        // データ引継ぎをキャンセルする
                            if (m_bIsSystemMenu)
                            {
                                m_Status = Status.Result_Cancel;
                            }
                            else
                            {
                                NetworkManager.execTaskCoordinateObject myObj2 = new NetworkManager.execTaskCoordinateObject();
                                myObj2.callback = Ixrelin.Common.Api.CreateSecretCode;
                                m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execTaskCoordinate, myObj2);
                                m_Status = Status.WaitOneTimePassWord;
                            }
                            break;
                    }
                    break;
                case Status.WaitSameOS:
                    // Waits for the task; results are read only when the network check passes.
                    if (Util.IsExistTaskId(ref m_TaskId)) { return; }
                    if (_CheckNetworkConnection())
                    {
                        // A session result of NONE counts as success and shows the success
                        // message, then finishes. Any other result shows an error box and returns
                        // to the selection window once it is answered.
                        bool b = Ixrelin.Network.Api.GetSessionResult() == NetworkManager.SessionResultType.SessionResultType_NONE;
                        if (b)
                        {
                            int iSameOS = _SaveDataSuccessMsg(ref m_MsgHandle);
                            if (iSameOS != -1)
                            {
                                m_Status = Status.Result_SameOSFinish;
                            }
                        }
                        else
                        {
                            int item = Util.CheckMessageBox(ref m_MsgHandle, "$sys_title_03",
                                "$sys_mes_31", GuiMessageBox.Buttons.OK
                                , _GetMessageBoxSkin(), false
                                , null, Constants.SoundEffectKind.system_se_window_in);
                            if (item != -1)
                            {
                                m_Status = Status.ShowCommonDataSelectOS;
                            }
                        }
                    }
                    break;
                case Status.ShowInputCommonDataInfo:
                    Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA CommonDataFlow.Status.ShowInputCommonDataInfo" : string.Empty);
                    // m_bDisableAutoHide keeps the window open after a button press, so a rejected
                    // code can be corrected. Answer 0 is OK and answer 1 is Cancel.
                    GuiLayoutWindow.Param param5 = new GuiLayoutWindow.Param(
                        _GetResourcePack(),
                        m_bIsSystemMenu ? GuiManager.SystemMenuResource.g_LayoutInputShare.ToString() : GuiManager.ResidentResource.g_LayoutInputShare.ToString(),
                        "$sys_mes_13", new string[] { "$sys_mes_28" },
                        new string[] { "$sys_answer_01", "$sys_cancel" },
                        new string[] { "$sys_mes_15" },
                        Constants.SortId.MessageBox
                        )
                    {
                        m_bDisableAutoHide = true,
                        m_SortId = _GetSortId(),
                    };
                    // The input takes alphanumeric characters only. It is filled from
                    // m_CommonDataCodeArray, so reopening after an error keeps what was typed.
                    InputInfo.Setting s = new InputInfo.Setting(UIInput.InputType.Standard, UIInput.Validation.Alphanumeric, UIInput.KeyboardType.NamePhonePad);
                    s.m_Title = "$sys_mes_15";
                    s.m_CodeArray = m_CommonDataCodeArray;
                    param5.m_InputSettingList.Add(s);
                    param5.m_ButtonClickSEs = GuiMessageBox.DefaultFromTextButtonSE;
                    m_MsgHandle = Ixrelin.Gui.Api.CreateLayoutWindow(param5);
                    m_Status = Status.WaitInputCommonDataInfo;
                    break;
                case Status.WaitInputCommonDataInfo:
                    // If the window is not found, OnUpdate returns early, and the status-change
                    // log is skipped this frame.
                    GuiLayoutWindow layout = GuiManager.Instance.GetProduct(m_MsgHandle) as GuiLayoutWindow;
                    if(layout == null) {
                        return;
                    }
                    InputInfo[] inputs = layout.InputArray;
                    string strCommonDataIntput = string.Empty;
                    // The typed code is read and saved on every frame before the answer is polled,
                    // so the OK press uses the current text.
                    if (inputs != null && 0 < inputs.Length)
                    {
                        strCommonDataIntput = inputs[0].CodeString;
                        m_CommonDataCodeArray = inputs[0].GetCodeString();
                    }
                    int itemConfirmPassword = Util.CheckMessageBox(ref m_MsgHandle);
                    switch (itemConfirmPassword)
                    {
                        case 0:        // OK
                            // An empty code goes straight to the error box without a network call.
                            // A non-empty one is stored as the connect secret code for the restore
                            // step.
                            if (string.IsNullOrEmpty(strCommonDataIntput))
                            {
                                Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA CommonDataFlow.Status.WaitInputCommonDataInfo 1" : string.Empty);
                                m_Status = Status.ErrorInputCommonDataInfo;
                            }
                            else
                            {
                                Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA CommonDataFlow.Status.WaitInputCommonDataInfo 2" : string.Empty);
                                Ixrelin.Db.Api.SetConnectSecretCode(strCommonDataIntput);
                                m_Status = Status.ExecInputCommonDataInfo;
                            }
                            break;
                        case 1:        // Cancel
                            Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA CommonDataFlow.Status.WaitInputCommonDataInfo 3" : string.Empty);
                            m_Status = Status.ShowCommonDataSelectOS;
                            break;
                    }
                    break;
                // Starts the restore by secret code as a coordinated network task and moves on to
                // wait for it.
                case Status.ExecInputCommonDataInfo:
                    NetworkManager.execTaskCoordinateObject myObj = new NetworkManager.execTaskCoordinateObject();
                    myObj.callback = Ixrelin.Common.Api.RestoreSecret;
                    m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execTaskCoordinate, myObj);
                    m_Status = Status.CheckInputCommonDataInfo;
                    break;
                case Status.CheckInputCommonDataInfo:
                    if (Util.IsExistTaskId(ref m_TaskId)) { return; }
                    if (_CheckNetworkConnection())
                    {
                        // Same success test as WaitSameOS, done through int casts. On success the
                        // saved code is cleared, so a later entry window starts empty.
                        if ((int)Ixrelin.Network.Api.GetSessionResult() == (int)NetworkManager.SessionResultType.SessionResultType_NONE)
                        {
                            int iCommonDataConfirm = _SaveDataSuccessMsg(ref m_MsgHandle);
                            if (iCommonDataConfirm != -1)
                            {
                                Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA CommonDataFlow.Status.CheckInputCommonDataInfo 1" : string.Empty);
                                m_CommonDataCodeArray = null;
                                m_Status = Status.Result_OtherOSFinish;
                            }
                        }
                        else
                        {
                            Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA CommonDataFlow.Status.CheckInputCommonDataInfo 2" : string.Empty);
                            m_Status = Status.ErrorInputCommonDataInfo;
                        }
                    }
                    break;
                case Status.ErrorInputCommonDataInfo:
                    // Any answer returns to code entry with the saved code filled in.
                    int iCommonDataInput = Util.CheckMessageBox(ref m_MsgHandle, "$sys_title_03",
                        "$sys_mes_33", GuiMessageBox.Buttons.FromText
                        , _GetMessageBoxSkin(), true
                        , GuiMessageBox.DefaultFromTextButtonSE, Constants.SoundEffectKind.system_se_attention_01);
                    if (iCommonDataInput != -1)
                    {
                        Util.ConsoleLog(MainLoop.IsTTY() ? "AAAAAA CommonDataFlow.Status.ErrorInputCommonDataInfo" : string.Empty);
                        m_Status = Status.ShowInputCommonDataInfo;
                    }
                    break;
                case Status.WaitOneTimePassWord:
                    // Once the secret-code task has finished and the network check passes, the
                    // code is shown.
                    if (Util.IsExistTaskId(ref m_TaskId)) { return; }
                    if (_CheckNetworkConnection())
                    {
                        m_Status = Status.ShowOneTimePassWord;
                    }
                    break;

                case Status.ShowOneTimePassWord:
                    // The message shows the stored connect secret code together with the fixed
                    // text "5:00". OK returns to the selection window.
                    string confirmPassword = string.Format(new GuiText("$com_data_004").GetDisplayText(), Ixrelin.Db.Api.GetConnectSecretCode(), "5:00");
                    int itemCommonData = Util.CheckMessageBox(ref m_MsgHandle, "$sys_title_01",
                       confirmPassword, GuiMessageBox.Buttons.OK
                       , _GetMessageBoxSkin(), true
                       , null, Constants.SoundEffectKind.system_se_window_in);
                    if (itemCommonData != -1)
                    {
                        m_Status = Status.ShowCommonDataSelectOS;
                    }
                    break;
            }
            // Logs the flow's status changes with its own prefix, separate from the outer
            // machine's log.
            if (m_BackStatus != m_Status)
            {
                Util.ConsoleLog(MainLoop.IsTTY() ? "WWWW CommonDataFlow Status Change: " + m_BackStatus.ToString() + " => " + m_Status.ToString() : string.Empty);
                m_BackStatus = m_Status;
            }
        }
        /// <summary>
        /// Owners poll this after each OnUpdate. Result_SameOSFinish, Result_OtherOSFinish,
        /// Result_Cancel and Result_NetWorkError are the outcomes the outer menu maps.
        /// </summary>
        public Status GetStatus() { return m_Status; }

        public enum Status
        {
            ShowCommonDataSelectOS,
            WaitCommonDataSelectOS,
            WaitSameOS,

            ShowInputCommonDataInfo,
            ExecInputCommonDataInfo,
            CheckInputCommonDataInfo,
            WaitInputCommonDataInfo,
            ErrorInputCommonDataInfo,

            WaitOneTimePassWord,
            ShowOneTimePassWord,

            Result_NetWorkError,
            Result_SameOSFinish,
            Result_OtherOSFinish,
            Result_Cancel,
        }
        /// <summary>
        /// Each flow starts at the selection screen. m_BackStatus is used only for the change log.
        /// </summary>
        private Status m_Status = Status.ShowCommonDataSelectOS;
        private Status m_BackStatus = Status.ShowCommonDataSelectOS;

        /// <summary>
        /// The flow's own dialog handle and task id, kept apart from the outer menu's, so Destroy
        /// closes only the flow's dialog.
        /// </summary>
        private Ixrelin.Gui.Api.GuiHandle m_MsgHandle = null;
        private uint m_TaskId = 0;
        /// <summary>
        /// Holds the typed code between the entry window, the error box and a new entry window. It
        /// is cleared after a successful restore.
        /// </summary>
        private string[] m_CommonDataCodeArray = null;
        /// <summary>
        /// Set once in the constructor and exposed through IsSystemMenu.
        /// </summary>
        private bool m_bIsSystemMenu = true;
    }

    #endregion
}
