using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TABLE = Ixrelin.DataSheet;
using DB = Ixrelin.Db;
using SND = Ixrelin.Sound;
using FLD = Ixrelin.Field;
using GUI = Ixrelin.Gui;
using ZONE = Ixrelin.Zone;
using COM = Ixrelin.Common;
using EFF = Ixrelin.Effect;
using SCRIPT = Ixrelin.ScriptApi;
using NETWORK = Ixrelin.Network;
using APP = Ixrelin.App;
using LOADER = Ixrelin.Loader;
using DEBUG = Ixrelin.Debug;
using CINEMA = Ixrelin.Cinema;
using LOBI = Ixrelin.Lobi;
using BATTLE = Ixrelin.Battle;
using PARTY = Ixrelin.Party;
using RENDERER = Ixrelin.Renderer;
using SCENE = Ixrelin.Scheduler;

namespace Ixrelin.Script
{
    /// <summary>
    /// Instance coroutines take (string arg1, string arg2) and the static helpers take no script
    /// arguments. CreateCinema is passed "Resident.EndCinema" and "Resident.EndMenuCinema", which
    /// are this class's name followed by a method name defined below.
    /// </summary>
    public class Resident
    {
        /// <summary>
        /// When arg2 equals this value, LoadCutScene skips creating the cinema party resource and
        /// UnLoadCutScene skips removing it, so the same arg2 should be passed to both calls.
        /// </summary>
        public const string NO_CINEMA_PLAYER = "noCinemaPlayer";

        /// <summary>
        /// SequenceStart sets this from the current gadget name when not in account mode.
        /// ReloadResource reads it as the "from" gadget of a route lookup. While it is null no
        /// route is looked up, the mapset fade stays black and no dungeon in/out sound plays.
        /// </summary>
        private TABLE.RecordSheet10.DataRecord _currentGadgetCache = null;

        /// <summary>
        /// A mutable result holder passed into ShowSessionErrorMessageBox, which writes its type
        /// field back. The caller keeps one instance across every retry of its loop, so timer
        /// survives from attempt to attempt.
        /// </summary>
        internal class SessionErrorMessageBoxResult
        {
            internal enum SessionErrorMessageBoxResultType
            {
                SessionErrorMessageBoxResultType_SUCCESS = 0,
                SessionErrorMessageBoxResultType_RETRY,
                SessionErrorMessageBoxResultType_GIVE_UP,
                /// <summary>
                /// Set after the second choice (button 1) of the differing-account dialog is
                /// confirmed. The callers then queue the restore commands on their next attempt
                /// instead of a bind.
                /// </summary>
                SessionErrorMessageBoxResultType_NONE_OVERRIDE, // アカウント紐付き変更
                /// <summary>
                /// Set after the first choice (button 0) of the differing-account dialog is
                /// confirmed. The callers then queue ForceBindSocialAccount on their next attempt.
                /// </summary>
                SessionErrorMessageBoxResultType_FORCE_OVERRIDE, // アカウント紐付き変更
            }
            public SessionErrorMessageBoxResultType type;
            /// <summary>
            /// Uses real time since startup, so Time.timeScale does not affect it. It marks the
            /// start of the silent-retry window in ShowSessionErrorMessageBox and is moved forward
            /// only when that method hands back a RETRY that came from the error dialog.
            /// </summary>
            public float timer = Time.realtimeSinceStartup;
        }
        
        /// フィールド
        public IEnumerator DebugReloadResource(string arg1, string arg2) {
            // Tears down and rebuilds the field around a data-sheet reload: destroy the field
            // menu, release the region, reload the data sheet binary, build the region again, then
            // put the menu back into MapAdvantage mode. The rebuild starts only after the reload
            // task id has left the task list.
            GUI.Api.DestroyFieldMenu();
            // マップ破棄
            IEnumerator destoryMapObject = SCRIPT.FieldInterface.asyncRelaseRegion();
            // Pumped by hand, so each step of the release enumerator costs this coroutine one
            // frame.
            while(destoryMapObject.MoveNext()) { yield return null; }
            // リソース再ロード
            uint taskId = APP.Api.AddAsyncCommand(new APP.AsyncCommandManager.AsyncCommandCallBack(APP.FileListInfo.execLoadDataSheetBinary), null);
            // AddAsyncCommand returns a task id, and IsExistTaskId stays true while that command
            // is queued or running. This loop therefore blocks until the reload command is gone.
            while(APP.Api.IsExistTaskId(taskId)) { yield return null; }
            // マップ作成
            IEnumerator createMapObject = SCRIPT.FieldInterface.asyncBuildRegion();
            while(createMapObject.MoveNext()) { yield return null; }
            
            // タッチ復活
            GUI.Api.SetFieldMenuMode(GuiFieldMenu.Mode.MapAdvantage, true);
            
            yield return null;
        }
        
        /// エンドシーン変更
        public IEnumerator StartCinema_End(string arg1, string arg2) {
            // Starts the "EndCinema" cinema and passes "Resident.EndCinema" and
            // "suc_EventOnField_Flda". SequenceEndReward and ZoneInitExit_End make the same call
            // on their branch where no action sequence follows.
            SCRIPT.CinemaInterface.CreateCinema("EndCinema", null, "Resident.EndCinema", null, "suc_EventOnField_Flda");
            yield return null;
        }
        /// エンドシーン変更
        public IEnumerator EndCinema(string arg1, string arg2) {
            // Does nothing but yield one frame. Its class and method name is the string that the
            // CreateCinema calls in this class pass as "Resident.EndCinema".
            yield return null;
        }
        
        /// <summary>
        /// Runs two independent phases. First, if the GUI region-map texture number differs from
        /// the field's, it fades the default layer to black, loads the new texture, waits until it
        /// is stable and fades back. Second, if the gadget's mapset differs from the active one, it
        /// does the same on the 3D layer around a mapset change, optionally with a loading icon.
        /// SetActiveField(mapset) runs at the end in either case. FootHoldEnd, SequenceEndReward
        /// and EndCinemaWithChangeMapset all call it.
        /// </summary>
        public IEnumerator ReloadResource(bool showLoading, TABLE.RecordSheet10.DataRecord elemGadget, string arg2) {
            // リージョンテクスチャ差し替え
            if(GUI.GuiManager.Instance.RegionMapTextureNumber != FLD.Api.GetRegionTextureNumber()) {
                // Black fade on the default layer. The bare yield before the IsFadeing loop makes
                // polling start one frame after the fade is added.
                GUI.Api.AddFadeInstance("ChangeRegionTextureFade", GUI.FadeManager.FadeLayer.FadeLayer_Default, 0F, 0F, 0F, 0.0F, 1.0F, 1.0F);
                yield return null;
                while(GUI.Api.IsFadeing("ChangeRegionTextureFade")){
                    yield return null;
                }
                GUI.GuiManager.Instance.LoadRegionTexture(FLD.Api.GetRegionTextureNumber());
                yield return null;	// 一回遅らせないと1フレームだけ前のテクスチャが張られてしまう
                while(!GUI.GuiManager.Instance.IsStableRegionTexture ()){
                    yield return null;
                }
                // Fades the same named instance back to alpha 0 and keeps its current colour, so
                // the black cover lifts only once the new texture reports stable.
                GUI.Api.ChangeFadeColorAlpha("ChangeRegionTextureFade", GUI.Api.GetFadeColor("ChangeRegionTextureFade"), 0, 1.0f, true);
            }
            // Computed before the comparison because the same name also feeds SetActiveField after
            // the if, whether or not a change happened.
            string mapset = FLD.Api.GetGadgetMapset(elemGadget, null);
            if(FLD.Api.GetActiveMapsetField() != mapset){
                if (showLoading){
                    GUI.Api.AddLoadingIcon(GUI.NowLoadingManager.Layer.Resource, "ChangeMapset");
                }
                // The fade colour defaults to black. Only a route whose GetIntValue07() is 1 turns
                // it white. Value 0, and any value other than 1, falls through the switch and
                // keeps black.
                float r = 0.0F;
                float g = 0.0F;
                float b = 0.0F;
                string routeName = string.Empty;
                // A route needs both ends: the gadget cached by the last SequenceStart and the new
                // gadget. For example, on the first reload after start-up the cache is null,
                // routeName stays empty, no sound plays and the fade is black.
                if (this._currentGadgetCache != null && elemGadget != null)	{
                    routeName = Ixrelin.Field.Api.FindRoute(this._currentGadgetCache.GetId(), elemGadget.GetId());
                }
                if (!string.IsNullOrEmpty(routeName)) {
                    // The route record is used twice. It first plays its dungeon in/out sound
                    // through UpdateSeDungeonInOut, before the fade starts, and then supplies the
                    // fade colour from value 07.
                    TABLE.FullRecordSheet.FullRecord elemRoute = TABLE.FullRecordSheet.Find(routeName);
                    Ixrelin.Script.Resident.UpdateSeDungeonInOut(elemRoute);
                    switch (elemRoute.GetIntValue07()) {
                    case 0: break;
                    case 1:
                        r = 1.0F;
                        g = 1.0F;
                        b = 1.0F;
                        break;
                    }
                    
                    
                }
                // Unlike the texture fade above, this one uses the 3D fade layer with the r, g, b
                // chosen from the route.
                GUI.Api.AddFadeInstance("ReloadChangeMapsetFade", GUI.FadeManager.FadeLayer.FadeLayer_3D, r, g, b, 0.0F, 1.0F, 1.0F);
                yield return null;
                while(GUI.Api.IsFadeing("ReloadChangeMapsetFade")){
                    yield return null;
                }
                // The currently active mapset is read as the second argument before SetActiveField
                // switches it, so the call receives both the new name and the outgoing one.
                // Swapping these two lines would pass the new name twice.
                FLD.Api.ChangeMapsetField(mapset, FLD.Api.GetActiveMapsetField());
                FLD.Api.SetActiveField(mapset);
                
                // Waits until the background manager reports stable, so the loading icon stays up
                // and the scene is not uncovered until the new mapset is ready.
                while(!FLD.Api.IsStableBgManager()){
                    yield return null;
                }
                
                if(showLoading) {
                    GUI.Api.RemoveLoadingIcon(GUI.NowLoadingManager.Layer.Resource, "ChangeMapset");
                }
                GUI.Api.ChangeFadeColorAlpha("ReloadChangeMapsetFade", GUI.Api.GetFadeColor("ReloadChangeMapsetFade"), 0, 1.0f, true);
            }
            // Runs even when the mapset was already active, so the named field is set active on
            // every call.
            FLD.Api.SetActiveField(mapset);
            
            yield return null;
        }
        /// アクションシーケンス終了に伴うマップ状態変更
        public IEnumerator EndCinemaWithChangeMapset(string arg1, string arg2) {
            // Reloads resources for the gadget the field currently reports, with the loading icon
            // shown. The region save data fetched here is not passed on.
            DB.DbManager.RegionSaveData regionSaveData = Ixrelin.Db.Api.GetRegionSaveData();
            string gadgetName = FLD.Api.GetCurrentGadgetName();
            TABLE.RecordSheet10.DataRecord elemGadget = TABLE.RecordSheet10.Find(gadgetName);
            
            {
                IEnumerator reloadResourceEnumerator = ReloadResource(true, elemGadget, arg2);
                while(reloadResourceEnumerator.MoveNext()) { yield return null; }
            }
            
            
            yield return null;
        }
        
        
        
        /// <summary>
        /// Checks blocking conditions in fixed priority: app version, maintenance, forced patch,
        /// data from another device, differing linked account, a generic session error, and
        /// otherwise success. The first four show a dialog and then loop forever, so the caller's
        /// coroutine never continues past them. The differing-account branch yields FORCE_OVERRIDE
        /// or NONE_OVERRIDE. The session-error branch yields RETRY, or leaves SUCCESS when the
        /// player gives up. Only the final else refreshes the main menu badges.
        /// </summary>
        internal static IEnumerator ShowSessionErrorMessageBox(SessionErrorMessageBoxResult result, bool retry_only = false) {
            // Reset on every call, so a RETRY left from the previous attempt cannot repeat once
            // the error is gone.
            result.type = SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_SUCCESS;
            ///バージョンチェック
            if (APP.Api.IsCheckApp() && APP.Api.GetVersionValue(APP.Api.GetVersion()) < APP.Api.GetVersionValue(Network.Api.GetAppVersion())) {
                GuiMessageBox.Param param = new GuiMessageBox.Param(
                    GuiMessageBox.Buttons.FromText, "$app_quit_ts", "$sys_err_02", GuiMessageBox.Skin.Default, GUI.Constants.SortId.MessageBox
                  , false, null
                );
                GUI.Api.GuiHandle handle = GUI.Api.CreateMessageBox(param);
                // -1 means no button has been pressed yet. The dialog result is polled once per
                // frame until a button index comes back.
                int idx = -1;
                while (idx == -1) {
                    idx = GUI.Api.GetMessageBoxResult(handle);
                    yield return null;
                }
                string url = TABLE.Api.GetResidentString("URL-Google", "https://play.google.com/store/apps/details?id=com.example.game");
                // Opens the address stored under the resident string key, or the literal fallback
                // when the key is absent. The endless yield loop that follows keeps this coroutine
                // alive without ever finishing.
                UnityEngine.Application.OpenURL(url);
                while (true) { yield return null; };				// ここで待機
            }
            ///メンテナンスチェック
            if (Network.Api.IsMaintenance() || InitedGuiInstance() && App.Api.GetTermString("maintenace_term", null) == "on") {
                // The condition groups as IsMaintenance() || (InitedGuiInstance() && term ==
                // "on"), because && binds tighter than ||. The term string is only consulted after
                // ZoneInitEnter has created the GUI and set gui_init.
                GuiMessageBox.Param param = new GuiMessageBox.Param(
                    GuiMessageBox.Buttons.FromText, "$app_quit_ts", "$sys_err_03", GuiMessageBox.Skin.Default, GUI.Constants.SortId.MessageBox
                  , false, null
                );
                GUI.Api.GuiHandle handle = GUI.Api.CreateMessageBox(param);
                int idx = -1;
                while (idx == -1) {
                    idx = GUI.Api.GetMessageBoxResult(handle);
                    yield return null;
                }
                // Button 1 opens the address under one resident key, and any other index opens the
                // maintenance address. Both paths then wait forever.
                if (idx == 1) {
                    UnityEngine.Application.OpenURL(TABLE.Api.GetResidentString("URL-Twitter", "https://twitter.com/examplegame"));
                }
                else {
                    UnityEngine.Application.OpenURL(TABLE.Api.GetResidentString("URL-Mainte", "https://support.example/maintenance"));
                }
                while (true) { yield return null; };                // ここで待機
            }
            ///強制パッチチェック
            if(NETWORK.Api.IsForcePatch()) {
                // A forced patch shows its dialog and then waits forever after any button, without
                // opening any address.
                GuiMessageBox.Param param = new GuiMessageBox.Param(
                    GuiMessageBox.Buttons.FromText, "$app_quit_ts", "$sys_err_04", GuiMessageBox.Skin.Default, GUI.Constants.SortId.MessageBox
                  , false, null
                );
                GUI.Api.GuiHandle handle = GUI.Api.CreateMessageBox(param);
                int idx = -1;
                while(idx == -1) {
                    idx = GUI.Api.GetMessageBoxResult(handle);
                    yield return null;
                }
                while (true) { yield return null; };				// ここで待機
            }
            ///データの種類違い
            if(DB.Api.IsOtherDeviceData()) {
                // Data belonging to another device is handled the same way as a forced patch:
                // dialog, then a permanent wait.
                GuiMessageBox.Param param = new GuiMessageBox.Param(
                    GuiMessageBox.Buttons.FromText, "$app_quit_ts", "$sys_err_11", GuiMessageBox.Skin.Default, GUI.Constants.SortId.MessageBox
                  , false, null
                );
                GUI.Api.GuiHandle handle = GUI.Api.CreateMessageBox(param);
                int idx = -1;
                while(idx == -1) {
                    idx = GUI.Api.GetMessageBoxResult(handle);
                    yield return null;
                }
                while (true) { yield return null; };				// ここで待機
            }
            //　アカウント紐付き変更
            if(NETWORK.Api.GetSessionResult() == NETWORK.NetworkManager.SessionResultType.SessionResultType_EXIT_DIFFER_ACCOUNT) {
                // Repeats a two-step dialog until the player confirms. The first box offers the
                // two accounts. The second asks for confirmation of the chosen one, and any answer
                // other than 0 loops back to the first box after a one-second pause.
                bool enter = false;
                int select = 0;
                while (!enter)
                {
                    GuiMessageBox.Param param = null;
                    // The "$sys_err_12" text takes seven format values: the social account name,
                    // then the local level, name and magic stone, then the other account's level,
                    // name and stone.
                    param = new GuiMessageBox.Param(
                        GuiMessageBox.Buttons.FromText
                      , "$app_quit_ts"
                      , string.Format(new GUI.GuiText("$sys_err_12").GetText()
                    , COM.Api.SocialAccountName
                    , Db.Api.GetParameter(DB.DbManager.ParameterType.Level).ToString()
                    , Db.Api.GetUserName()
                    , Db.Api.GetParameter(DB.DbManager.ParameterType.MagicStone).ToString()
                    , Network.Api.GetDifferAccountLevel().ToString()
                    , Network.Api.GetDifferAccountName()
                    , Network.Api.GetDifferAccountStone())
                      , GuiMessageBox.Skin.Default
                      , GUI.Constants.SortId.MessageBox
                      , false, null
                    );
                    GUI.Api.GuiHandle handle = GUI.Api.CreateMessageBox(param);
                    int idx = -1;
                    while (idx == -1)
                    {
                        idx = GUI.Api.GetMessageBoxResult(handle);
                        yield return null;
                    }
                    // The first box is destroyed before its follow-up is created, so only one
                    // message box is open at a time.
                    GUI.Api.DestroyProduct(handle);

                    // 連打対策
                    float now = Time.realtimeSinceStartup;
                    // The pause uses real time, so it lasts one second regardless of
                    // Time.timeScale and swallows repeated taps before the next box appears.
                    while (Time.realtimeSinceStartup - now < 1.0f) {
                        yield return null;
                    }

                    // Button 0 sets select to 0 and builds the confirmation with the local
                    // account's values first. Button 1 sets select to 1 and puts the other
                    // account's values first, in the "$sys_err_12_2" text.
                    if(idx == 0) {
                        select = 0;
                        param = new GuiMessageBox.Param(
                            GuiMessageBox.Buttons.FromText
                          , "$app_quit_ts"
                          , string.Format(new GUI.GuiText("$sys_err_12_1").GetText()
                        , Db.Api.GetParameter(DB.DbManager.ParameterType.Level).ToString()
                        , Db.Api.GetUserName()
                        , Db.Api.GetParameter(DB.DbManager.ParameterType.MagicStone).ToString()
                        , Network.Api.GetDifferAccountLevel().ToString()
                        , Network.Api.GetDifferAccountName()
                        , Network.Api.GetDifferAccountStone())
                          , GuiMessageBox.Skin.Default, GUI.Constants.SortId.MessageBox
                          , false, null
                        );
                        handle = GUI.Api.CreateMessageBox(param);
                    }
                    else if(idx == 1) {
                        select = 1;
                        param = new GuiMessageBox.Param(
                            GuiMessageBox.Buttons.FromText
                          , "$app_quit_ts"
                          , string.Format(new GUI.GuiText("$sys_err_12_2").GetText()
                        , Network.Api.GetDifferAccountLevel().ToString()
                        , Network.Api.GetDifferAccountName()
                        , Network.Api.GetDifferAccountStone()
                        , Db.Api.GetParameter(DB.DbManager.ParameterType.Level).ToString()
                        , Db.Api.GetUserName()
                        , Db.Api.GetParameter(DB.DbManager.ParameterType.MagicStone).ToString())
                          , GuiMessageBox.Skin.Default, GUI.Constants.SortId.MessageBox
                          , false, null
                        );
                        handle = GUI.Api.CreateMessageBox(param);
                    }
                    // idx must go back to -1, or the loop below would end at once with the first
                    // box's answer.
                    idx = -1;
                    while (idx == -1)
                    {
                        idx = GUI.Api.GetMessageBoxResult(handle);
                        yield return null;
                    }
                    GUI.Api.DestroyProduct(handle);

                    // Only button 0 on the confirmation box ends the outer loop. Any other button
                    // waits one second and shows the account choice again.
                    if(idx == 0) {
                        enter = true;
                    } else {

                        // 連打対策
                        now = Time.realtimeSinceStartup;
                        while (Time.realtimeSinceStartup - now < 1.0f) {
                            yield return null;
                        }
                    }
                }
                // select holds the last account choice made before confirmation. For example,
                // choosing button 1, cancelling, then choosing button 0 and confirming gives
                // FORCE_OVERRIDE.
                if (select == 0) {
                    result.type = SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_FORCE_OVERRIDE;
                } else if (select == 1) {
                    result.type = SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_NONE_OVERRIDE;
                }
            }
            else if(NETWORK.Api.IsSessionError()) {
                // Called before the time check, so it runs for silent retries as well as for the
                // dialog path.
                NETWORK.Api.SetSessionError();
                // retryTime comes from the resident table and defaults to 8 seconds. Failures
                // within that window of result.timer retry silently after a one-second loading
                // message. For example, with timer at 100.0 a failure at 105 retries, and one at
                // 109 shows the dialog.
                int retry_time = FLD.Api.GetResidentInteger("retryTime", 8);
                if (Time.realtimeSinceStartup - result.timer < retry_time) {
                    GUI.Api.BeginLoadingMsg("$sys_mes_01");
                    float now = Time.realtimeSinceStartup;
                    while (Time.realtimeSinceStartup - now < 1.0f) { yield return null; }
                    GUI.Api.EndLoadingMsg();
                    result.type = SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY;
                    yield break;
                }

                GuiMessageBox.Param param = null;
                // A restricted-access message turns the dialog into a single OK button that shows
                // that text. Otherwise a Retry-style box shows "$sys_err_01". Both titles are
                // "error_code:" followed by the code.
                if (NETWORK.Api.GetSessionRestrictedMessage() != null) {
                    param = new GuiMessageBox.Param(
                        GuiMessageBox.Buttons.OK
                    , "error_code:" + NETWORK.Api.GetSessionErrorCode()
                    , NETWORK.Api.GetSessionRestrictedMessage()
                    , GuiMessageBox.Skin.Default
                    , GUI.Constants.SortId.MessageBox
                    , false, null
                    );
                } else {
                    param = new GuiMessageBox.Param(
                        GuiMessageBox.Buttons.Retry
                    , "error_code:" + NETWORK.Api.GetSessionErrorCode()
                    , "$sys_err_01"
                    , GuiMessageBox.Skin.Default
                    , GUI.Constants.SortId.MessageBox
                    , false, null
                    );
                }
                param.m_WindowInSE = GUI.Constants.SoundEffectKind.system_se_attention_01;
                // The error-message flag is raised only while the GUI manager reports a tutorial.
                param.m_bErrorMessage = GUI.GuiManager.Instance.IsTutorial?true:false;
                GUI.Api.GuiHandle handle = GUI.Api.CreateMessageBox(param);
                int idx = -1;
                while (idx == -1)
                {
                    idx = GUI.Api.GetMessageBoxResult(handle);
                    yield return null;
                }
                GUI.Api.DestroyProduct(handle);

                // Button 0 restarts the silent-retry window and asks for RETRY. With button 1,
                // only codes 29 to 32 mark an invalid account login and retry. Any other code
                // leaves SUCCESS, so the caller's loop ends.
                if (idx == 0) {
                    result.timer = Time.realtimeSinceStartup;
                    result.type = SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY;
                } else if (idx == 1) {
                    if (NETWORK.Api.GetSessionErrorCode() == 29 || NETWORK.Api.GetSessionErrorCode() == 30 || NETWORK.Api.GetSessionErrorCode() == 31 || NETWORK.Api.GetSessionErrorCode() == 32) {
                        // Once set, SequenceStart and ZoneInitEnter stop queuing the social bind,
                        // force-bind and restore commands on later attempts, because they test
                        // GetInvalidAccountLogin.
                        DB.Api.SetInvalidAccountLogin(true);
                        result.timer = Time.realtimeSinceStartup;
                        result.type = SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY;
                    }
                }
            }
            else {
                // バッジを更新する
                GUI.GuiManager.Instance.MainMenuUpdateTabBadge();
                // Runs only when none of the conditions above matched, after the badge refresh.
                GUI.GuiManager.Instance.MainMenuUpdateTabDeck(true);
            }
        }
        
        /// <summary>
        /// Plays the route's TextValue05 as a field-category sound through the "Resident" sound
        /// resource name. An empty or null value plays nothing. ReloadResource calls it before
        /// starting the mapset fade.
        /// </summary>
        public static void UpdateSeDungeonInOut(TABLE.FullRecordSheet.FullRecord elemRoute) {
            if (!string.IsNullOrEmpty(elemRoute.GetTextValue05())) {
                string effecterName = SND.Api.GetSoundResourceName("Resident");
                SND.Api.CreateSound(SND.SoundManager.SoundCategory.Field, effecterName, elemRoute.GetTextValue05(), 1.0f, 0, 0);
            }
        }
        
        /// BGM
        public static void UpdateBgm(TABLE.SheetData2.DataRecord elemRegion, TABLE.RecordSheet10.DataRecord elemGadget, DB.DbManager.RegionSaveData regionSaveData) {
            // The gadget's eight link values, Link0 to Link7. The local, top and bottom save
            // indices below select from this array.
            string[] localBgmList = new string[] {
                elemGadget.GetLink0(),
                elemGadget.GetLink1(),
                elemGadget.GetLink2(),
                elemGadget.GetLink3(),
                elemGadget.GetLink4(),
                elemGadget.GetLink5(),
                elemGadget.GetLink6(),
                elemGadget.GetLink7()
            };
            
            // リージョンONESHOT
            if (regionSaveData.regionOneShotBgmIndex == 0) {			// 再生しない
                    SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_RegionOneShot, 0);
            } else {
                // The one-shot index is 1-based, with 0 meaning stop. For example,
                // regionOneShotBgmIndex 3 plays elemRegion.GetLongStringAt(2).
                SND.Api.PlayBgm(SND.BgmManager.BgmLayer.Bgm_RegionOneShot, elemRegion.GetLongStringAt(regionSaveData.regionOneShotBgmIndex - 1), 0, 1.0f);
            }
            
            // リージョンBGM
            if (regionSaveData.regionBgmIndex == 65535) {				// 再生しない
                SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_FieldRegion, 0);
            } else {
                // The region index is 0-based and uses 65535 as its stop value. For example, index
                // 0 plays GetShortStringAt(0). This differs from the one-shot layer, where 0 means
                // stop.
                SND.Api.PlayBgm(SND.BgmManager.BgmLayer.Bgm_FieldRegion, elemRegion.GetShortStringAt(regionSaveData.regionBgmIndex), 0, 1.0f);
            }
            
            // GadgetLocal
            int stateIndex = FLD.Api.GetServerTargetIdFromGadgetRouteName(elemGadget.GetId());
            ushort idx = regionSaveData.statePools[stateIndex - 1].gadgetLocalBgmIndex;
            if (idx == 0) {	// 再生しない
                SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_FieldGadgetLocal, 0);
            } else {
                // The local index is 1-based, with 0 meaning stop. For example, idx 1 plays Link0
                // and idx 8 plays Link7. This call passes no fade or volume arguments, unlike the
                // region layers.
                SND.Api.PlayBgm(SND.BgmManager.BgmLayer.Bgm_FieldGadgetLocal, localBgmList[idx - 1]);
            }
            
            // GadgetTop
            if(regionSaveData.gadgetTopBgmIndex == 65535) {			// 再生しない
                SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_FieldGadgetTop, 0);
            } else {
                // The top and bottom indices are 0-based with 65535 meaning stop. For example,
                // gadgetTopBgmIndex 2 plays Link2. Valid values are 0 to 7.
                SND.Api.PlayBgm(SND.BgmManager.BgmLayer.Bgm_FieldGadgetTop, localBgmList[regionSaveData.gadgetTopBgmIndex]);
            }
            
            // GadgetBottom
             if(regionSaveData.gadgetBottomBgmIndex == 65535) {			 // 再生しない
                SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_FieldGadgetBottom, 0);
            } else {
                // Same rule as the top layer: a 0-based index into localBgmList, with 65535
                // stopping the bottom layer.
                SND.Api.PlayBgm(SND.BgmManager.BgmLayer.Bgm_FieldGadgetBottom, localBgmList[regionSaveData.gadgetBottomBgmIndex]);
            }
        }
        
        /// <summary>
        /// For each state pool whose bit 0x08000000 is set, clears that bit and 0x00020000. For
        /// example, 0x08020001 becomes 0x00000001. A pool without the first bit keeps 0x00020000.
        /// Member assignment through a foreach variable compiles only for a reference type, so the
        /// changes land in the save data's own objects.
        /// </summary>
        public static void SetVisibleStatePools() {
            DB.DbManager.RegionSaveData statePool = DB.Api.GetRegionSaveData();
            foreach(DB.DbManager.StatePoolSaveData elem in statePool.statePools) {
                if ((elem.localFlag & 0x08000000u) != 0) {
                    /// アクションシーケンス終了処理
                    elem.localFlag &= ~0x08000000u;
                    elem.localFlag &= ~0x00020000u;
                }
            }
        }
        
        /// <summary>
        /// Stops the three action-sequence BGM layers, clears the sequence flags, refreshes the
        /// state pool GUI and forgets the last supporting outer player. It then stops cut-scene BGM
        /// unless the foothold action sequence's row has a non-zero third number. In that case it
        /// clears the sequence id and leaves cut-scene BGM playing. Battle BGM is stopped with a
        /// 1000 fade in both cases.
        /// </summary>
        public static void FinishActionSequence() {
            StopActionSequeceBgm();
            SetVisibleStatePools();
            GUI.Api.RefreshStatePool();
            FLD.FieldManager.Instance.lastSupportOuterPlayer = null;
            
            bool enable = true;
            // No row for the id, or a row whose third number is 0, leaves enable true. The
            // cut-scene layer is then stopped and the foothold sequence id is kept.
            TABLE.TypedColumnSheet.TypedRow elemInfo = TABLE.TypedColumnSheet.Find(ZONE.ZoneFootHoldSequenceExecutor._i.playFootHoldActionSequenceId);
            if(elemInfo != null && elemInfo.GetThirdNumber() != 0) {
                enable = false;
                ZONE.ZoneFootHoldSequenceExecutor._i.playFootHoldActionSequenceId = string.Empty;
            }
            if (enable) {
                SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_CutScene, 1000);
            }
            SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_Battle, 1000);
        }
        
        /// <summary>
        /// The bottom, top and region action-sequence layers are each stopped with a 500 fade.
        /// </summary>
        public static void StopActionSequeceBgm() {
            SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_ActionSequenceBottom, 500);
            SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_ActionSequenceTop, 500);
            SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_ActionSequenceRegion, 500);
        }
        
        /// シーケンスアクション終了 通信
        public IEnumerator SequenceEndNetwork(string arg1, string arg2) {
            // Holds the party mutex for the whole retry loop and releases it after the loop. The
            // session result, outer-player reload count and social time are reset once, before the
            // first attempt.
            PARTY.PartyMutex mutex = new PARTY.PartyMutex();
            IEnumerator enumerator_mutex = mutex.Lock();
            while(enumerator_mutex.MoveNext()) { yield return null; }
            
            NETWORK.Api.ResetSessionResult();
            Ixrelin.Db.DbManager.Instance._outerPlayerReloadCount = 0;
            NETWORK.NetworkManager.clearSocialTime();
            
            bool load_resource = false;
            bool retry = false;
            int UpdateActiveFollowMinute = FLD.Api.GetResidentInteger("UpdateActiveFollowMinute", 30);
            SessionErrorMessageBoxResult result = new SessionErrorMessageBoxResult();
            do {
                // リトライが有る場合に通信のやり直し
                retry = false;
                // timer adds up the frame deltas. The wait below ends only when the last queued
                // task id is gone and at least 1.0 has accumulated, so the loading message stays
                // up for a minimum of about one second.
                float timer = 0.0f;
                NETWORK.Api.ClearSessionError();
                GUI.Api.BeginLoadingMsg("$sys_mes_01");
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execPrepare), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(App.FileListInfo.execLoadDataSheetBinary), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(ZONE.ZoneStateMachine.execDownloadManagementList), null);
                uint task = 0;
                // Chooses the closing server command. A cancelled zone action sends "ClearAction"
                // and arg1 "FootHold" sends "EndFootHold". Anything else sends "EndAction", plus
                // the party item command in party mode.
                if (Zone.Api.IsCancelZoneActionSequence()) {
                    App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execCommand), "ClearAction");
                } else if(arg1 == "FootHold") {
                    App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execCommand), "EndFootHold");
                } else {
                    App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execCommand), "EndAction");
                    /* 対人処理 */
                    if (App.Api.IsPartyMode()) {
                        App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execPartyItem), null);
                    }
                }
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execWeeklyRanking), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execEventRanking), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execGetCounterValues), null);

                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execFindPlayer), string.Empty);
                // 余分なサーバアクセスを減らすため
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execListPlayers), new NETWORK.NetworkManager.ListPlayersParams("Following_time_check", 0, 30u));
                // task is overwritten by each following call. Only the id of the final
                // execLoadNextActionSpec command is watched by the wait loop.
                task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execListPlayers), null);
                task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execPurchases), null);
                task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execInitRemoteNotification), null);
                load_resource = true;
                task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(ZONE.ZoneStateMachine.execLoadNextActionSpec), null);
                
                while(App.Api.IsExistTaskId(task) || timer < 1.0f) {
                    timer += App.Api.GetDeltaTime();
                    yield return null;
                }
                GUI.Api.EndLoadingMsg();
                // Only RETRY repeats the batch, including prepare and the data-sheet reload.
                // FORCE_OVERRIDE and NONE_OVERRIDE are not acted on here and end the loop just as
                // SUCCESS does.
                IEnumerator showSessionErrorMessage = ShowSessionErrorMessageBox(result);
                while(showSessionErrorMessage.MoveNext()) { yield return null; }
                if (result.type == SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY) {
                    // リトライが有る場合に通信のやり直し
                    retry = true;
                }
            } while(retry);
            mutex.UnLock();
            yield return null;
        }
        /// <summary>
        /// Freezes the field menu's player status display and refreshes both stamina bars. It
        /// zeroes advantageLevel when the temporary save has a non-zero hash, recalculates status
        /// and backs up the reward, then runs SequenceEndNetwork. HoldPlayerStatus is not released
        /// here. SequenceEndReward sets it back to false.
        /// </summary>
        public IEnumerator SequencePreEndReward(string arg1, string arg2) {
            GUI.Api.GetFieldMenu().HoldPlayerStatus = true;
            GUI.Api.GetFieldMenu().RefreshStamina(1.0f);
            GUI.Api.GetFieldMenu().RefreshPartyStamina(1.0f);
            {
                DB.DbManager.TemporarySaveData tempData = DB.Api.GetTemporarySaveData();
                // A hash of 0 leaves the temporary data untouched.
                if (tempData != null && tempData.hash != 0) {
                    tempData.advantageLevel = 0;
                }
            }
            DB.Api.CalcPlayerStatus();
            DB.Api.BackupReward();
            IEnumerator preEndEnumerator = SequenceEndNetwork(arg1, arg2);
            while(preEndEnumerator.MoveNext()) { yield return null; }
            {
                // Repeated after the network step so that the second CalcPlayerStatus also sees
                // advantageLevel at 0.
                DB.DbManager.TemporarySaveData tempData = DB.Api.GetTemporarySaveData();
                if (tempData != null && tempData.hash != 0) {
                    tempData.advantageLevel = 0;
                }
            }
            DB.Api.CalcPlayerStatus();
        }
        /// シーケンスアクション終了
        public IEnumerator SequenceEndReward(string arg1, string arg2) {
            // Finishes an action sequence on the client. It adds a black page fade when a saved
            // action sequence exists and the temporary data has a foothold, updates BGM, reloads
            // the gadget's mapset without a loading icon and exits the foothold sequence for arg1
            // "FootHold". It then either plays the next action sequence or calls
            // FinishActionSequence.
            DB.DbManager.TemporarySaveData tempData = Ixrelin.Db.Api.GetTemporarySaveData();
            if (Ixrelin.Field.Api.IsExistActionSequenceFromSaveData(false)) {
                // 足場だけページフェードあり
                if(tempData.hasFootHold != 0) {
                    GUI.Api.AddFadeInstance(sc_SequenceEndFootHold, GUI.FadeManager.FadeLayer.FadeLayer_Default, 0F, 0F, 0F, 0.0F, 1.0f, 1.0f);
                }
            }
            
            // BGM
            TABLE.SheetData2.DataRecord elemRegion = TABLE.SheetData2.Find(DB.Api.GetRegionName());
            DB.DbManager.RegionSaveData regionSaveData = Ixrelin.Db.Api.GetRegionSaveData();
            string currentGadgetName = Ixrelin.Field.Api.GetCurrentGadgetName();
            TABLE.RecordSheet10.DataRecord elemCurrentGadget = TABLE.RecordSheet10.Find(currentGadgetName);
            // BGM is chosen from the current gadget and region save data before any mapset reload,
            // and the same gadget name is read again below for ReloadResource.
            UpdateBgm(elemRegion, elemCurrentGadget, regionSaveData);
            string gadgetName = FLD.Api.GetCurrentGadgetName();
            TABLE.RecordSheet10.DataRecord elemGadget = TABLE.RecordSheet10.Find(gadgetName);

            {
                // showLoading is false here, so the mapset swap happens behind the fade with no
                // loading icon.
                IEnumerator reloadResourceEnumerator = ReloadResource(false, elemGadget, arg2);
                while(reloadResourceEnumerator.MoveNext()) { yield return null; }
            }

            // footHold終了処理
            if(arg1 == "FootHold") {
                // For a foothold end, the previous camera-sequence parameters are reset before the
                // foothold executor exits its sequence.
                Ixrelin.Field.FieldManager.Instance.cameraSequencePrevParameter.Initialize();
                Ixrelin.Zone.ZoneFootHoldSequenceExecutor._i.ExitSequence();
            }
            
            
            // アクションシーケンス有り
            if (FLD.Api.IsExistActionSequenceFromSaveData(true) && !ZONE.Api.IsReturnToTitle()) {
                // isReturnToTitleがtrueの場合、SequenceActionステートでアクションシーケンスをキャンセルしているため
                // ここで処理する文字色が変わるマップを処理した場合、黒い画面で固まってしまう。
                // そのため、タイトルに戻る場合は再生しない
                SCRIPT.CinemaInterface.CreateCinema("EndCinema", null, "Resident.EndCinema", null, "suc_EventOnField_Fldd");
                FLD.FieldManager.Instance.PlayActionSequence();
            } else {
                
                // This branch also covers returning to title while a sequence is saved. In that
                // case the sequence is finished with the "Flda" cinema rather than played.
                SCRIPT.CinemaInterface.CreateCinema("EndCinema", null, "Resident.EndCinema", null, "suc_EventOnField_Flda");
                FinishActionSequence();
            };
            // Releases the status hold that SequencePreEndReward set, after the next sequence or
            // the finish has been started.
            GUI.Api.GetFieldMenu().HoldPlayerStatus = false;
            yield return null;
        }
        
        /// シーケンスアクション終了
        public IEnumerator SequenceEnd(string arg1, string arg2) {
            {
                // Runs the server end step and then the client reward step. Unlike
                // SequencePreEndReward, it sets no status hold, makes no advantageLevel reset and
                // takes no reward backup.
                IEnumerator preEndEnumerator = SequenceEndNetwork(arg1, arg2);
                while(preEndEnumerator.MoveNext()) { yield return null; }
            }
            {
                IEnumerator endEnumerator = SequenceEndReward(arg1, arg2);
                while(endEnumerator.MoveNext()) { yield return null; }
            }
            yield return null;
        }
        
        /// シーケンスアクション開始 通信
        public IEnumerator SequenceStart(string arg1, string arg2) {
            // arg1 "account" puts the method in account mode. That mode skips the mutex lock, the
            // action command and next-action-spec load, and the status and gadget work after the
            // loop, leaving only the account and bind traffic.
            bool account_mode = (arg1 == "account") ? true : false;
            PARTY.PartyMutex mutex = new PARTY.PartyMutex();
            if(!account_mode) {
                IEnumerator enumerator_mutex = mutex.Lock();
                while(enumerator_mutex.MoveNext()) { yield return null; }
            }
            
            NETWORK.Api.ResetSessionResult();
            // The connect identifier is refreshed once, before the first attempt, and not again on
            // retries.
            Db.Api.RefreshConnectIdentifier();
            
            bool retry = false;
            bool forceOverride = false;
            bool noneOverride = false;
            SessionErrorMessageBoxResult result = new SessionErrorMessageBoxResult();
            do {
                // リトライが有る場合に通信のやり直し
                retry = false;
                float timer = 0.0f;
                
                GUI.Api.BeginLoadingMsg("$sys_mes_01");
                NETWORK.Api.ClearSessionError();
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execPrepare), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(App.FileListInfo.execLoadDataSheetBinary), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(ZONE.ZoneStateMachine.execDownloadManagementList), null);

                // 強制引き継ぎ
                if (COM.Api.IsSocialAuthenticated && !Db.Api.GetInvalidAccountLogin()){
                    // The bind command is chosen from flags carried over from earlier attempts.
                    // After NONE_OVERRIDE it queues restore plus confirm. After FORCE_OVERRIDE it
                    // queues the force-bind. Otherwise it queues a bind only while
                    // bindSocialAccount is false. Nothing is queued without social authentication
                    // or once the account login is marked invalid.
                    if (!noneOverride) {
                        if (forceOverride) {
                            App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(COM.Api.ForceBindSocialAccount), null);
                        } else if (!NETWORK.NetworkManager.bindSocialAccount) {
                            App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(COM.Api.BindSocialAccount), null);
                        }
                    } else {
                        App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(COM.Api.RestoreSocialAccount), null);
                        App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(COM.Api.RestoreSocialAccountConfirm), null);
                    }
                }

                uint task = 0;
                // Queued on every attempt. Its id is kept only until a later command overwrites
                // task.
                task = NETWORK.NetworkManager.AddBindAccountAsyncCommand();
                if (!account_mode) {
                    // Each known arg1 maps to one server command name. An unmatched arg1 queues no
                    // action command but still loads the next action spec.
                    switch(arg1) {
                        case "Sequence_Start":						task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execCommand), "StartAction"); break;
                        // ルート開放
                        case "Sequence_RouteUnlock_Start":			task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execCommand), "RouteUnlock"); break;
                        // アドバンテージアクション スタンプ
                        case "Sequence_Telepo_Start":				task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execCommand), "Telepo"); break;
                        // アドバンテージアクション 闘技場：闘技場入場
                        case "Sequence_ColosseumEntryStart":		task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execCommand), "ColosseumEntry"); break;
                        // アドバンテージアクション 闘技場：挑戦
                        case "Sequence_ColosseumBattleStart":		task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execCommand), "ColosseumBattle"); break;
                    };
                    task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(ZONE.ZoneStateMachine.execLoadNextActionSpec), null);
                }
                // Purchases and remote notification are queued last in both modes, so the id being
                // waited on is always the notification command's.
                task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execPurchases), null);
                task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execInitRemoteNotification), null);

                while(App.Api.IsExistTaskId(task) || timer < 1.0f) {
                    timer += App.Api.GetDeltaTime();
                    yield return null;
                }
                GUI.Api.EndLoadingMsg();
                
                IEnumerator showSessionErrorMessage = ShowSessionErrorMessageBox(result);
                while(showSessionErrorMessage.MoveNext()) { yield return null; }
                // The override flags stay set for all later attempts. For example, after
                // FORCE_OVERRIDE every remaining attempt queues ForceBindSocialAccount, and the
                // session result is reset before the retry.
                if (result.type == SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY) {
                    // リトライが有る場合に通信のやり直し
                    retry = true;
                } else if (result.type == SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_FORCE_OVERRIDE) {
                    // 強制引き継ぎ
                    retry = true;
                    forceOverride = true;
                    NETWORK.Api.ResetSessionResult();
                } else if (result.type == SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_NONE_OVERRIDE) {
                    // 紐付き解除
                    retry = true;
                    noneOverride = true;
                    NETWORK.Api.ResetSessionResult();
                }
            } while(retry);
            mutex.UnLock();
            
            // The mutex is already released, so returning to title here skips the confirmation box
            // and all field setup.
            if(Zone.Api.IsReturnToTitle()) {
                yield break;
            }
            // 強制引き継ぎ
            if(COM.Api.IsSocialAuthenticated && forceOverride) {
                // Confirms a forced account takeover with "$sys_msg_35" formatted with the social
                // account name, and waits for OK.
                GuiMessageBox.Param param = null;
                param = new GuiMessageBox.Param(
                    GuiMessageBox.Buttons.OK
                  , string.Empty
                  , string.Format(new GUI.GuiText("$sys_msg_35").GetDisplayText(), COM.Api.SocialAccountName)
                  , GuiMessageBox.Skin.Default
                  , GUI.Constants.SortId.MessageBox
                  , false, null
                );
                GUI.Api.GuiHandle handle = GUI.Api.CreateMessageBox(param);
                int idx = -1;
                while (idx == -1) {
                    idx = GUI.Api.GetMessageBoxResult(handle);
                    yield return null;
                }
                GUI.Api.DestroyProduct(handle);
            }
            
            if (!account_mode) {
                // Recalculates status. If main or sub resources need refreshing, it fades the 3D
                // layer to black, rebuilds the player and fades back. The loading icon is not
                // added in party mode while a battle is running, but the remove call still runs.
                DB.Api.CalcPlayerStatus();
                if (DB.Api.IsRefreshResource() || DB.Api.IsRefreshSubResource()) {
                    if(!(App.Api.IsPartyMode() && Ixrelin.Party.PartyManager.Instance.exec_battle)) {
                        GUI.Api.AddLoadingIcon(GUI.NowLoadingManager.Layer.ChangeDeckBattleStart, "SequenceStart");
                    }
                    
                    GUI.Api.AddFadeInstance("InitFadeOut", GUI.FadeManager.FadeLayer.FadeLayer_3D, 0F, 0F, 0F, 0.0F, 1.0f, 1.0f);
                    yield return null;
                    while (GUI.Api.IsFadeing("InitFadeOut")) {
                        yield return null;
                    }
                    
                    // リソース差し替え 行動装備
                    {
                        IEnumerator enumerator = DB.DbPartyManager.rebulidPlayer(null);
                        while (enumerator.MoveNext()) {
                            yield return null;
                        }
                    }
                    
                    GUI.Api.RemoveLoadingIcon(GUI.NowLoadingManager.Layer.ChangeDeckBattleStart, "SequenceStart");
                    GUI.Api.ChangeFadeColorAlpha("InitFadeOut", GUI.Api.GetFadeColor("InitFadeOut"), 0, 1.0f, true);
                }
                
                DB.DbManager.RegionSaveData regionSaveData = DB.Api.GetRegionSaveData();
                string gadgetName = FLD.Api.GetCurrentGadgetName();
                // Records the gadget in use at sequence start. ReloadResource pairs it with the
                // next gadget to look up the route.
                _currentGadgetCache = TABLE.RecordSheet10.Find(gadgetName);
            }
            if(FLD.FieldManager.Instance.captureLobi) {
                // Turns capture on with the microphone and camera settings stored on DbManager,
                // only when the field manager's capture flag is set.
                LOBI.Api.LobiCaptureOn(DB.DbManager.Instance._lobi_selfMic, DB.DbManager.Instance._lobi_selfCamera);
            }
            yield return null;
        }

        /// <summary>
        /// Fade instance name that SequenceEndReward adds when a foothold sequence ends.
        /// </summary>
        public static readonly string sc_SequenceEndFootHold    = "SequenceEndFootHold";

        /// <summary>
        /// FootHoldStart removes the end and escape fades of these three, if present, when the
        /// field is coop.
        /// </summary>
        public static readonly string sc_CoopBattleStartFade    = "CoopBattleStartFootHoldFade";
        public static readonly string sc_CoopBattleEndFade      = "CoopBattleEndFootHoldFade";
        public static readonly string sc_CoopBattleEscapeFade   = "CoopBattleEscapeFootHoldFade";
        /// <summary>
        /// Appends "_camera". For example, "abc" gives "abc_camera". FootHoldStart loads the rail
        /// camera under this name and FootHoldEnd derives it again from the root object's name,
        /// which is the same foothold name.
        /// </summary>
        public static string GetFootHoldCameraName(string footHoldName) { return footHoldName + "_camera"; }
        
        /// <summary>
        /// FootHoldStart expects FootHoldStart_Exec, moves to FootHoldStart_Wait and ends at
        /// PreEntry. FootHoldEnd moves to FootHoldEnd_Wait and then Exit. None shares value 0 with
        /// Exit, and CheckTelepoTutorial requires Exit.
        /// </summary>
        public enum FootHoldStep {
            Exit = 0,
            FootHoldStart_Exec,     // 足場に転送させる
            FootHoldStart_Wait,     // 足場への転送を待つ
            PreEntry,
            Entry,
            FootHoldEnd_Wait,
            None = Exit,            // 足場の外 (Exit と同じ)
        };
        /// <summary>
        /// Static foothold root and component, set by FootHoldStart and read by
        /// ResetPositionFootHold and FootHoldEnd. FootHoldEnd nulls them only for a runtime-created
        /// foothold.
        /// </summary>
        public static GameObject footHoldRootObject     = null;
        public static Ixrelin.Zone.FootHoldComponent footHoldComponet    = null;
        /// <summary>
        /// Shared static step. FootHoldEnd leaves it at Exit, and CheckTelepoTutorial reads it.
        /// </summary>
        public static FootHoldStep footHoldStep = FootHoldStep.Exit;

        /// <summary>
        /// A coop state record's id and rank. Each Type value is compared against a record's
        /// GetLevel(). FootHoldStart matches the trigger-box level with the literal 5, which equals
        /// Type.TriggerBox.
        /// </summary>
        public class CoopStateOrder {
            public enum Type {
                MapsetWrapperID = 0,
                BGM,
                RailCamera,
                PopActor,
                EnterActionSequence,
                TriggerBox,
            };
            public string id;
            public int priority;
        };

        // アクションシーケンスの決められたパターンから実行IDを配列に入れていく
        private int _AddActionSequenceList(ref List<string> list, string actionSequenceId) {
            // 存在チェック
            for(int i = 0; i < list.Count; i++) {
                // Linear search, so an id already present returns its old index and the list keeps
                // one copy of each id. For example, with [A, B], adding B returns 1 and adding C
                // returns 2.
                if(list[i] == actionSequenceId) {
                    return i;
                }
            }
            // New ids are only ever appended, so every index handed out earlier keeps pointing at
            // the same id. FootHoldStart later copies the list, in this order, into
            // component.Sequence.
            int pos = list.Count;
            list.Add(actionSequenceId);
            return pos;
        }
        ///足場開始
        public IEnumerator FootHoldStart(string arg1, string arg2) {
            // The step is expected to be FootHoldStart_Exec on entry. A mismatch only logs an
            // error (the text is empty unless MainLoop.IsTTY()) and the method carries on.
            if(footHoldStep != FootHoldStep.FootHoldStart_Exec) {
                DEBUG.Api.ConsoleLogError(MainLoop.IsTTY() ? "Error footHoldStep 1" : string.Empty);
            }
            footHoldStep = FootHoldStep.FootHoldStart_Wait;

            // Clears the current party before the foothold is built.
            Ixrelin.Party.Api.SetCurrentPary(null);

            GUI.Api.AddLoadingIcon(GUI.NowLoadingManager.Layer.Resource, "FootHoldStart");
            GUI.Api.AddFadeInstance("FootHoldFade", GUI.FadeManager.FadeLayer.FadeLayer_Default, 0F, 0F, 0F, 0.0F, 1.0f, 1.0f);
            GUI.Api.SetEnableTalkIcon(false);
            
            // A fixed one-second wait task runs while the black fade covers the screen.
            uint task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(MainLoop.waitTimeTask), 1.0f);
            while(Ixrelin.App.Api.IsExistTaskId(task)) { yield return null; }

            // The foothold flag is raised before the resource rebuild. FootHoldEnd lowers it
            // before reloading the gadget mapset.
            Field.Api.SetFieldFootHold(true);
            // リソース差し替え 行動装備とサブパーティー
            if (App.Api.IsPartyMode()) {
                // In party mode, a main or sub refresh rebuilds the whole player, and the quest
                // reception runs to completion. In solo mode only the sub party is rebuilt, and
                // only when a sub refresh is flagged.
                if (DB.Api.IsRefreshResource() || DB.Api.IsRefreshSubResource()) {
                    IEnumerator enumerator = DB.DbPartyManager.rebulidPlayer(null);
                    while (enumerator.MoveNext()) {
                        yield return null;
                    }
                }
                GUI.Api.CreateQuestReception(true);
                while(!GUI.Api.IsFinishQuestReception()){ yield return null; }
            } else {
                if (Ixrelin.Db.Api.IsRefreshSubResource()) {
                    // リソース差し替え サブパーティー
                    {
                        IEnumerator enumerator = DB.DbPartyManager.rebulidSubPlayer(null);
                        while (enumerator.MoveNext()) {
                            yield return null;
                        }
                    }
                }
            }
            // The foothold name comes from the current action's first parameter. FootHoldEnd reads
            // it the same way to remove the loaded instance.
            string footHoldName = Ixrelin.Zone.ZoneFootHoldSequenceExecutor._i.GetAction().GetElementAction().GetParameter1();
            string playerName = "player";
            string playerPositionMarkerName = string.Empty;
            Ixrelin.Zone.FootHoldComponent component = null;
            // Coop builds the foothold at runtime from RecordSheet records. Otherwise a prefab
            // from "FootHold/" plus the name is loaded and instanced.
            if(Field.Api.IsCoop()) {
                {
                    // This local shadows the static footHoldRootObject. The static is assigned
                    // later from component.gameObject.
                    GameObject footHoldRootObject = new GameObject(footHoldName);
                    component = footHoldRootObject.AddComponent<Ixrelin.Zone.FootHoldComponent>();
                    // Marks the object as runtime-created, so FootHoldEnd destroys it directly
                    // instead of removing a system instance.
                    component.SetCreateRuntime(true);
                    List<CoopStateOrder> coopStateOrderList = new List<CoopStateOrder>();
                    List<string> actionSequenceList = new List<string>();
                    // ステートのパターン優先度を決定
                    foreach(TABLE.RecordSheet.Record elemCoopStateLoop in TABLE.RecordSheet.GetRecords()) {
                        bool add = true;
                        for(int no = 0; no < elemCoopStateLoop.CountTags(); no++) {
                            string termDefineWrapperId = elemCoopStateLoop.GetTag(no);
                            if(!string.IsNullOrEmpty(termDefineWrapperId)) {
                                string termId = App.Api.GetTermWrapperString(termDefineWrapperId, App.Api.JobType.None);
                                if(termId != "on"){
                                    add = false;
                                    break;
                                }
                            }
                        }
                        if(add) {
                            CoopStateOrder order = new CoopStateOrder();
                            order.id = elemCoopStateLoop.GetId();
                            order.priority = elemCoopStateLoop.GetRank();
                            coopStateOrderList.Add(order);
                        }
                    }
                    // 優先度順に並び替え
                    for(int a = 0; a < coopStateOrderList.Count - 1; a++) {
                        for(int b = a + 1; b < coopStateOrderList.Count; b++) {
                            if(coopStateOrderList[a].priority < coopStateOrderList[b].priority) {
                                CoopStateOrder temp = coopStateOrderList[a];
                                coopStateOrderList[a] = coopStateOrderList[b];
                                coopStateOrderList[b] = temp;
                            }
                        }
                    }
                    // 適用するマップを決定し全てのパターンを１つのシリアライズデータとして保存する
                    for(int c = 0; c < coopStateOrderList.Count; c++) {
                        TABLE.RecordSheet.Record elemCoopState = TABLE.RecordSheet.Find(coopStateOrderList[c].id);
                        // The first level-0 record in priority order supplies mapset_name. If
                        // there is none, the fallback built from component.mapset applies later.
                        if(elemCoopState.GetLevel() == (int)CoopStateOrder.Type.MapsetWrapperID) {
                            component.mapset_name = elemCoopState.GetName0();
                            break;
                        }
                    }
                    // アクションシーケンスの決められたパターンを実行時に配列にする
                    List<int> enterActionSequence = new List<int>();
                    // Every enter-action-sequence record contributes, in priority order, its index
                    // in the shared sequence list.
                    for(int a = 0; a < coopStateOrderList.Count; a++) {
                        TABLE.RecordSheet.Record elemCoopState = TABLE.RecordSheet.Find(coopStateOrderList[a].id);
                        if(elemCoopState.GetLevel() == (int)CoopStateOrder.Type.EnterActionSequence) {
                            enterActionSequence.Add(_AddActionSequenceList(ref actionSequenceList, elemCoopState.GetName0()));
                        }
                    }
                    // Indices into component.Sequence, which is filled from actionSequenceList at
                    // the end.
                    component.EnterActoinSequence = enterActionSequence.ToArray();

                    // 適用するBGMを決定し全てのパターンを１つのシリアライズデータとして保存する
                    for(int c = 0; c < coopStateOrderList.Count; c++) {
                        TABLE.RecordSheet.Record elemCoopState = TABLE.RecordSheet.Find(coopStateOrderList[c].id);
                        // The first BGM-level record in priority order sets the foothold BGM,
                        // which is played after setup.
                        if(elemCoopState.GetLevel() == (int)CoopStateOrder.Type.BGM) {
                            component.bgm = elemCoopState.GetName0();
                            break;
                        }
                    }
                    // 適用するカメラパスを決定し全てのパターンを１つのシリアライズデータとして保存する
                    string railCameraPath = string.Empty;
                    for(int d = 0; d < coopStateOrderList.Count; d++) {
                        TABLE.RecordSheet.Record elemCoopState = TABLE.RecordSheet.Find(coopStateOrderList[d].id);
                        // The first rail-camera record gives a resource path. It is loaded under
                        // the name from GetFootHoldCameraName and instanced, and the
                        // RailCameraDataSet is taken from the loaded main asset rather than from
                        // the instance.
                        if(elemCoopState.GetLevel() == (int)CoopStateOrder.Type.RailCamera) {
                            railCameraPath = elemCoopState.GetName0();
                            break;
                        }
                    }
                    if(!string.IsNullOrEmpty(railCameraPath)) {
                        string railCameraName = Ixrelin.Script.Resident.GetFootHoldCameraName(footHoldName);
                        task = Loader.Api.LoadSystemResource(0, railCameraName, railCameraPath);
                        while(Ixrelin.App.Api.IsExistTaskId(task)) { yield return null; }
                        App.GameInstanceManager.CreateInstanceArg argConsole = new App.GameInstanceManager.CreateInstanceArg();
                        argConsole.resource = railCameraName;
                        App.Api.CreateSystemInstanceCommand(railCameraName, argConsole);
                        LOADER.AssetBundleManager.assetBundleInfo info = Loader.Api.GetSystemResource(railCameraName);
                        component.railCamera = (info.mainAsset as GameObject).GetComponent<Field.RailCameraDataSet>();
                    }
                    // 適用するPopActorを決定し全てのパターンを１つのシリアライズデータとして保存する
                    List<string> popActorTalkCharaIdList = new List<string>();
                    for(int d = 0; d < coopStateOrderList.Count; d++) {
                        TABLE.RecordSheet.Record elemCoopStateP = TABLE.RecordSheet.Find(coopStateOrderList[d].id);
                        if(elemCoopStateP.GetLevel() == (int)CoopStateOrder.Type.PopActor) {
                            // One child object per distinct talk character id. A later record with
                            // an id already seen is skipped, so the highest-priority record for
                            // each character wins.
                            string talkCharaId = elemCoopStateP.GetName0();
                            if(popActorTalkCharaIdList.Contains(talkCharaId) == false) {
                                GameObject popActor     = new GameObject(talkCharaId);
                                popActor.transform.parent = component.gameObject.transform;
                                // Column use: Name1 is the position marker, Name2 and Name5 to
                                // Name9 are the sequences in that order, Name3 is a trigger box id
                                // and Name4 is the sequence mode.
                                string positionMarkerName = elemCoopStateP.GetName1();
                                List<string> popActorActionSequenceList = new List<string>();
                                if(!string.IsNullOrEmpty(elemCoopStateP.GetName2())) {
                                    popActorActionSequenceList.Add(elemCoopStateP.GetName2());
                                }
                                if(!string.IsNullOrEmpty(elemCoopStateP.GetName5())) {
                                    popActorActionSequenceList.Add(elemCoopStateP.GetName5());
                                }
                                if(!string.IsNullOrEmpty(elemCoopStateP.GetName6())) {
                                    popActorActionSequenceList.Add(elemCoopStateP.GetName6());
                                }
                                if(!string.IsNullOrEmpty(elemCoopStateP.GetName7())) {
                                    popActorActionSequenceList.Add(elemCoopStateP.GetName7());
                                }
                                if(!string.IsNullOrEmpty(elemCoopStateP.GetName8())) {
                                    popActorActionSequenceList.Add(elemCoopStateP.GetName8());
                                }
                                if(!string.IsNullOrEmpty(elemCoopStateP.GetName9())) {
                                    popActorActionSequenceList.Add(elemCoopStateP.GetName9());
                                }
                                // An actor with no sequences gets no NPC component. It is then
                                // skipped by the NPC registration and the position reset, but a
                                // "player" entry still records its marker.
                                if(popActorActionSequenceList.Count > 0) {
                                    Ixrelin.Zone.FootHoldNpcComponent npcComponent = popActor.AddComponent<Ixrelin.Zone.FootHoldNpcComponent>();
                                    npcComponent.sequenceIndex = new int[popActorActionSequenceList.Count];
                                    for(int i = 0; i < popActorActionSequenceList.Count; i++) {
                                        npcComponent.sequenceIndex[i] = _AddActionSequenceList(ref actionSequenceList, popActorActionSequenceList[i]);
                                    }
                                    npcComponent.SetPositionMarkerName(positionMarkerName);
                                    // An empty value or "STEP" selects STEP, and "RANDOM" and
                                    // "LOOP" select their modes. Any other text leaves the
                                    // component's default sequenceType.
                                    if(string.IsNullOrEmpty(elemCoopStateP.GetName4()) || elemCoopStateP.GetName4() == "STEP") {
                                        npcComponent.sequenceType = Ixrelin.Zone.FootHoldNpcComponent.SequenceType.SequenceType_STEP;
                                    } else if(elemCoopStateP.GetName4() == "RANDOM") {
                                        npcComponent.sequenceType = Ixrelin.Zone.FootHoldNpcComponent.SequenceType.SequenceType_RANDOM;
                                    } else if(elemCoopStateP.GetName4() == "LOOP") {
                                        npcComponent.sequenceType = Ixrelin.Zone.FootHoldNpcComponent.SequenceType.SequenceType_LOOP;
                                    }
                                    if(!string.IsNullOrEmpty(elemCoopStateP.GetName3())) {
                                        popActor.transform.parent = component.gameObject.transform;
                                        Ixrelin.Zone.FootHoldTriggerComponent triggerComponent = popActor.AddComponent<Ixrelin.Zone.FootHoldTriggerComponent>();
                                        // Uses the actor's first sequence. Because it was added
                                        // just above, the call returns its existing index.
                                        triggerComponent.sequenceIndex = _AddActionSequenceList(ref actionSequenceList, popActorActionSequenceList[0]);
                                        triggerComponent.CoopStateId = elemCoopStateP.GetId();
                                        triggerComponent.TriggerBoxId = elemCoopStateP.GetName3();
                                    }
                                }
                                // The "player" record's marker is kept for placing the player
                                // child after the mapset change.
                                if(talkCharaId == playerName) {
                                    playerPositionMarkerName = positionMarkerName;
                                }
                                popActorTalkCharaIdList.Add(talkCharaId);
                            }
                        }
                    }
                    // トリガーボックス作成
                    for(int d = 0; d < coopStateOrderList.Count; d++) {
                        TABLE.RecordSheet.Record elemCoopStateT = TABLE.RecordSheet.Find(coopStateOrderList[d].id);
                        // Every trigger-box record, not only the first, creates a child named
                        // after its id. Name0 is the box id and Name1 the sequence.
                        int TriggerBox = 5;
                        if(elemCoopStateT.GetLevel() == TriggerBox) {
                            GameObject popActor     = new GameObject(elemCoopStateT.GetId());
                            popActor.transform.parent = component.gameObject.transform;
                            Ixrelin.Zone.FootHoldTriggerComponent triggerComponent = popActor.AddComponent<Ixrelin.Zone.FootHoldTriggerComponent>();
                            triggerComponent.sequenceIndex = _AddActionSequenceList(ref actionSequenceList, elemCoopStateT.GetName1());
                            triggerComponent.CoopStateId = elemCoopStateT.GetId();
                            triggerComponent.TriggerBoxId = elemCoopStateT.GetName0();
                        }
                    }
                    // The final sequence order is first-seen order. All indices stored above refer
                    // into this array.
                    component.Sequence = new string[actionSequenceList.Count];
                    for(int i = 0; i < actionSequenceList.Count; i++) {
                        component.Sequence[i] = actionSequenceList[i];
                    }
                }
            } else {
                // Non-coop path: the prefab is loaded, instanced under the foothold name and found
                // one frame later, and its FootHoldComponent is used.
                task = LOADER.Api.LoadSystemResource(0, footHoldName, "FootHold/" + footHoldName);
                while (Ixrelin.App.Api.IsExistTaskId(task)) { yield return null; }
                
                App.GameInstanceManager.CreateInstanceArg argConsole = new App.GameInstanceManager.CreateInstanceArg();
                argConsole.resource = footHoldName;
                App.Api.CreateSystemInstanceCommand(footHoldName, argConsole);
                yield return null;
                GameObject rootObject = Ixrelin.App.Api.FindSystemGameObject(footHoldName);
                component = rootObject.GetComponent<Ixrelin.Zone.FootHoldComponent>();
            }
            // The statics are set from the component, so both paths leave the same shared state.
            Resident.footHoldRootObject = component.gameObject;
            footHoldComponet = component;
            
            // With no explicit mapset name, the name is built from the number padded to three
            // digits. For example, mapset 7 gives "mapset007".
            string mapset = component.mapset_name;
            if(string.IsNullOrEmpty(mapset)) {
                mapset = "mapset" + component.mapset.ToString("D3");
            }
            FLD.Api.ChangeMapsetField(mapset, Field.Api.GetActiveMapsetField());
            FLD.Api.SetActiveField(mapset);
            while(!FLD.Api.IsStableBgManager()){
                yield return null;
            }
            // ACTION_CINEMA_FADE_TIMING_END_ACTION_SEQに入ってくる場合を想定して終了処理をもう一度行う
            FinishActionSequence();

            // シーケンスデータをメモリに読み込ませておく
            for(int i = 0; i < component.Sequence.Length; i++) {
                // Sequences are registered in array order, so the indices stored on NPC and
                // trigger components match the executor's list.
                ZONE.ZoneFootHoldSequenceExecutor._i.SetSequenceList(component.Sequence[i]);
            }
            
            // プレイヤーの初期位置設定
            if(!string.IsNullOrEmpty(playerPositionMarkerName)) {
                // Moves the "player" child to its marker. ResetPositionFootHold later copies this
                // child's transform onto the real player.
                Transform playerTransform = Resident.footHoldRootObject.transform.FindChild(playerName);
                if(playerTransform != null) {
                    Field.PositionMarkerManager.SRT marker = Ixrelin.Field.Api.FindPositionMarker(playerPositionMarkerName);
                    if(marker != null) {
                        playerTransform.position = marker.position;
                        playerTransform.localRotation = marker.rot;
                    }
                }
            }
            
            // sequence制御モデルのクラスを取得
            for(int i = 0; i < Resident.footHoldRootObject.transform.childCount; i++) {
                // Each child with an NPC component is registered by its object name. A spec is set
                // only when ItemSheet has a row for that name.
                GameObject npc = Resident.footHoldRootObject.transform.GetChild(i).gameObject;
                Ixrelin.Zone.FootHoldNpcComponent npc_component = npc.GetComponent<Ixrelin.Zone.FootHoldNpcComponent>();
                if(npc_component != null) {
                    string npc_name = npc.name;
                    ZONE.ZoneFootHoldSequenceExecutor._i.SetNpcActor(npc_name, npc);
                    TABLE.ItemSheet.ItemRecord actorInfo = TABLE.ItemSheet.Find(npc_name);
                    if(actorInfo == null) {
                        continue;
                    }
                    ZONE.ZoneFootHoldSequenceExecutor._i.SetNpcSpec(actorInfo.GetCategory());
                }
            }
            
            // Runs after every NPC actor is registered.
            IEnumerator enumerator_ = ZONE.ZoneFootHoldSequenceExecutor._i.SetUpField();
            while(enumerator_.MoveNext()) { yield return null; }
            
            // Cameraの読み込み
            Ixrelin.Field.RailCameraDataSet cameraData = null;
            // In asset-bundle mode the data set is used as is. Otherwise a copy is instantiated
            // and its name restored, because Instantiate appends "(Clone)". FootHoldEnd finds that
            // copy by the controller's DatasetName in this same mode.
            if (App.Api.IsAssetBundleMode()) {
                cameraData = component.railCamera;
            } else if(component.railCamera != null) {
                GameObject cameraObj = GameObject.Instantiate(component.railCamera.gameObject) as GameObject;
                cameraObj.name = component.railCamera.name;
                cameraData = cameraObj.GetComponent<Ixrelin.Field.RailCameraDataSet>();
            }
            if(cameraData != null) {
                Ixrelin.Field.FieldManager.Instance.railCameraController.CreateRailCamera(cameraData);
            }
            // BGM
            if(!string.IsNullOrEmpty(component.bgm)) {
                // Played on the foothold layer, which FootHoldEnd stops with a 1000 fade.
                Ixrelin.Sound.Api.PlayBgm(Ixrelin.Sound.BgmManager.BgmLayer.Bgm_FootHold, component.bgm);
            }
            
            // Player, NPCs and physics are always reset here. Trigger boxes get colliders only for
            // coop.
            ResetPositionFootHold(true, true, true, Field.Api.IsCoop());
            
            GUI.Api.SetFieldMenuMode(GuiFieldMenu.Mode.ViewFull, false);
            
            GUI.Api.RemoveLoadingIcon(GUI.NowLoadingManager.Layer.Resource, "FootHoldStart");
            GUI.Api.ChangeFadeColorAlpha("FootHoldFade", GUI.Api.GetFadeColor("FootHoldFade"), 0, 1.0f, true);
            
            // アクションシーケンス再生で表示を変えてくる場合があるため
            bool play = FLD.FieldManager.Instance.PlayFootHoldEnterActionSequence();
            if(play) {
                ZONE.ZoneActionSequenceExecutor.Instance.AddActionFade(GUI.FadeManager.FadeLayer.FadeLayer_Default, Color.black, 1.0f);
            }
            GUI.Api.SetEnableTalkIcon(true);
            // Set after the fade-in. The step does not reach Entry anywhere in this class.
            footHoldStep = FootHoldStep.PreEntry;
            // Fadeの初期化
            if(Ixrelin.Field.Api.IsCoop()) {
                // Leftover coop battle end and escape fades are removed only if they still exist.
                if(GUI.Api.IsExistFade(sc_CoopBattleEndFade)) {
                    GUI.Api.RemoveFadeInstance(sc_CoopBattleEndFade);
                }
                if(GUI.Api.IsExistFade(sc_CoopBattleEscapeFade)) {
                    GUI.Api.RemoveFadeInstance(sc_CoopBattleEscapeFade);
                }
            }
            yield return null;
        }
        
        /// <summary>
        /// Copies transforms from the foothold root: the player and fairy from the "player" child,
        /// the NPCs and their characters from position markers, and trigger colliders from
        /// trigger-box markers. When resetPlayer is set and client foothold save data is enabled,
        /// the saved player pose and sequence mask then override the result. The block under the
        /// root needs footHoldRootObject, and the final block needs footHoldComponet.
        /// </summary>
        public static void ResetPositionFootHold(bool resetPlayer, bool resetNpc, bool resetPhysics, bool resetTriggerBox) {
            string playerName = "player";
            GameObject player = Field.Api.GetPlayer();
            if(footHoldRootObject != null) {
                if(resetPlayer) {
                    // resetPlayer requires the root to have a child named "player", since its
                    // gameObject is read directly.
                    GameObject playerPosition = footHoldRootObject.transform.FindChild(playerName).gameObject;
                    player.transform.position = playerPosition.transform.position;
                    player.transform.localRotation = playerPosition.transform.localRotation;
                    Character character = player.GetComponent<Character>();
                    GameObject playerFairy = Ixrelin.App.Api.FindChrGameObject(Ixrelin.Db.Api.GetPlayerFairyName());
                    if(character != null) {
                        // The stop direction is cleared before the fairy is placed on the
                        // character's "gdan_level" transform.
                        character.OnSetStopDirection(Vector3.zero);
                        Transform fairyPos = character.GetElementIdTransform("gdan_level");
                        if(fairyPos != null && playerFairy != null) {
                            playerFairy.transform.position = fairyPos.position;
                            playerFairy.transform.rotation = fairyPos.rotation;
                        }
                    }
                    if(resetPhysics) {
                        Ixrelin.Field.Api.ResetPhysics(player);
                        Ixrelin.Field.Api.ResetPhysics(playerFairy);
                    }
                }
                if(resetNpc) {
                    for(int i = 0; i < footHoldRootObject.transform.childCount; i++) {
                        GameObject npc = footHoldRootObject.transform.GetChild(i).gameObject;
                        Ixrelin.Zone.FootHoldNpcComponent npc_component = npc.GetComponent<Ixrelin.Zone.FootHoldNpcComponent>();
                        if(npc_component != null) {
                            // Both the placeholder child and the character of the same name move
                            // to the marker. Only the character also takes the marker's scale and,
                            // optionally, a physics reset.
                            GameObject chr = App.Api.FindChrGameObject(npc.name);

                            string positionMarkerName = npc_component.GetPositionMarkerName();
                            if(!string.IsNullOrEmpty(positionMarkerName)) {
                                Field.PositionMarkerManager.SRT marker = Ixrelin.Field.Api.FindPositionMarker(positionMarkerName);
                                if(marker != null) {
                                    npc.transform.position = marker.position;
                                    npc.transform.rotation = marker.rot;
                                    if(chr != null) {
                                        chr.transform.position      = marker.position;
                                        chr.transform.rotation      = marker.rot;
                                        chr.transform.localScale    = marker.scale;
                                        if(resetPhysics) {
                                            Field.Api.ResetPhysics(chr);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if(resetTriggerBox) {
                    Ixrelin.Zone.FootHoldTriggerComponent[] cmps = footHoldRootObject.GetComponentsInChildren<Ixrelin.Zone.FootHoldTriggerComponent>();
                    for(int i = 0; i < cmps.Length; i++) {
                        Field.PositionMarkerManager.TriggerBoxSRT action = Ixrelin.Field.Api.FindTriggerBox(cmps[i].TriggerBoxId);
                        if(action != null) {
                            // Each trigger object gets a BoxCollider that copies the marker
                            // collider's trigger flag, centre and size, and is then moved to the
                            // marker's position and rotation.
                            BoxCollider col = cmps[i].gameObject.AddComponent<BoxCollider>();
                            col.isTrigger   = action.collider.isTrigger;
                            col.center      = action.collider.center;
                            col.size        = action.collider.size;
                            cmps[i].gameObject.transform.position       = action.position;
                            cmps[i].gameObject.transform.rotation       = action.rot;
                        }
                    }
                }
            }
            
            // The client save overrides the placed pose. Coop always restarts with mask 0 and
            // start index -1. Non-coop restores the server mask and sequence index.
            if(resetPlayer && DB.Api.IsEnableFootHoldClientSaveData()) {
                player.transform.position = DB.Api.GetFootHoldPlayerPos();
                player.transform.localRotation = DB.Api.GetFootHoldPlayerRot();
                Zone.ZoneFootHoldSequenceExecutor._i.SetSequenceMask(0);
                footHoldComponet.startSequenceIndex = -1;
                if(!Field.Api.IsCoop()) {
                    Zone.ZoneFootHoldSequenceExecutor._i.SetSequenceMask(DB.Api.GetFootHoldServerSequenceMask());
                    footHoldComponet.startSequenceIndex = DB.Api.GetFootHoldServerSequenceIndex();
                }
            }
        }
        /// 足場終了
        public IEnumerator FootHoldEnd(string arg1, string arg2) {
            // Moves to FootHoldEnd_Wait unless already Exit. It fades the 3D layer to black, tears
            // down the sequence, rail camera and foothold objects, reloads the gadget mapset and
            // resets the player. It then fades back in, frees the player and ends at Exit.
            if(footHoldStep != FootHoldStep.Exit) {
                footHoldStep = FootHoldStep.FootHoldEnd_Wait;
            }
            DB.DbManager.TemporarySaveData temporarySaveData = Ixrelin.Db.Api.GetTemporarySaveData();
            // A positive party quest index adds a "CoopBattleStart" loading icon. The end of this
            // method hands it to a delayed remove instead of removing it.
            if(temporarySaveData.partyQuestServerUniqueIndex > 0) {
                Ixrelin.Gui.Api.AddLoadingIcon(Ixrelin.Gui.NowLoadingManager.Layer.Resource, "CoopBattleStart");
            }
            GUI.Api.AddLoadingIcon(GUI.NowLoadingManager.Layer.Resource, "FootHoldEnd");
            GUI.Api.AddFadeInstance("FootHoldFade", GUI.FadeManager.FadeLayer.FadeLayer_3D, 0F, 0F, 0F, 0.0F, 1.0f, 1.0f);
            uint task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(MainLoop.waitTimeTask), 1.0f);
            while(Ixrelin.App.Api.IsExistTaskId(task)) { yield return null; }
            
            ZONE.ZoneFootHoldSequenceExecutor._i.ExitSequence();
            IEnumerator enumerator_ = ZONE.ZoneFootHoldSequenceExecutor._i.UnSetUpField();
            while(enumerator_.MoveNext()) { yield return null; }

            // Outside asset-bundle mode, FootHoldStart made a named copy of the rail camera. That
            // copy is found by name and destroyed before the controller releases the camera.
            if(!App.Api.IsAssetBundleMode()) {
                string cameraName = Field.FieldManager.Instance.railCameraController.DatasetName;
                GameObject cameraObj = GameObject.Find(cameraName);
                if(cameraObj != null) {
                    GameObject.Destroy(cameraObj);
                }
            }
            Field.FieldManager.Instance.railCameraController.ReleaseRailCamera();
            // リソース差し替え 行動装備とサブパーティー
            if (App.Api.IsPartyMode()) {
                // In party mode the player is rebuilt when main or sub resources need refreshing.
                // Solo mode does no rebuild here.
                if (DB.Api.IsRefreshResource() || DB.Api.IsRefreshSubResource()) {
                    {
                        IEnumerator enumerator = DB.DbPartyManager.rebulidPlayer(null);
                        while (enumerator.MoveNext()) {
                            yield return null;
                        }
                    }
                }
            }
            if(footHoldComponet != null) {
                // A runtime-created foothold removes its rail camera instance and waits until the
                // object is gone before unloading the resource. It then destroys the root and
                // clears both statics. The camera name is derived from the root object, which was
                // created with the foothold name.
                if(footHoldComponet.IsCreateRuntime()) {
                    if(footHoldComponet.railCamera != null) {
                        string instanceName = Ixrelin.Script.Resident.GetFootHoldCameraName(footHoldRootObject.name);
                        global::Ixrelin.App.GameInstanceManager.RemoveInstanceArg arg = new global::Ixrelin.App.GameInstanceManager.RemoveInstanceArg();
                        arg.callback = null;
                        App.Api.RemoveSystemInstanceCommand(instanceName, arg);
                        while (Ixrelin.App.Api.FindSystemGameObject(instanceName) != null) {
                            yield return null;
                        }
                        task = LOADER.Api.UnloadSystemResource(0, instanceName);
                        while(Ixrelin.App.Api.IsExistTaskId(task)) { yield return null; }
                    }
                    GameObject.Destroy(footHoldRootObject);
                    footHoldRootObject = null;
                    footHoldComponet = null;
                } else {
                    // A loaded foothold removes its system instance under the name from the
                    // current action, waits for it to disappear, then unloads the resource. The
                    // statics are left as they are.
                    string footHoldName = Ixrelin.Zone.ZoneFootHoldSequenceExecutor._i.GetAction().GetElementAction().GetParameter1();
                    global::Ixrelin.App.GameInstanceManager.RemoveInstanceArg arg = new global::Ixrelin.App.GameInstanceManager.RemoveInstanceArg();
                    arg.callback = null;
                    App.Api.RemoveSystemInstanceCommand(footHoldName, arg);
                    bool run = true;
                    // The loop always yields at least once, even when the instance is already
                    // gone.
                    while (run) {
                        run = false;
                        GameObject layout = Ixrelin.App.Api.FindSystemGameObject(footHoldName);
                        if (layout != null) {
                            run = true;
                        }
                        yield return null;
                    }
                    task = LOADER.Api.UnloadSystemResource(0, footHoldName);
                    while(Ixrelin.App.Api.IsExistTaskId(task)) { yield return null; }
                }
            }
            Field.Api.SetFieldFootHold(false);
            string gadgetName = FLD.Api.GetCurrentGadgetName();
            TABLE.RecordSheet10.DataRecord elemGadget = TABLE.RecordSheet10.Find(gadgetName);

            if(elemGadget != null) {
                bool loading_icon = true;
                // No loading icon is shown while a party battle is running.
                if(App.Api.IsPartyMode() && Ixrelin.Party.PartyManager.Instance.exec_battle) {
                    loading_icon = false;
                }
                IEnumerator reloadResourceEnumerator = ReloadResource(loading_icon, elemGadget, arg2);
                while(reloadResourceEnumerator.MoveNext()) { yield return null; }
            }
            Field.Api.ResetPositionPlayer();
            SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_FootHold, 1000);
            GUI.Api.RemoveLoadingIcon(GUI.NowLoadingManager.Layer.Resource, "FootHoldEnd");
            GUI.Api.ChangeFadeColorAlpha("FootHoldFade", GUI.Api.GetFadeColor("FootHoldFade"), 0, 1.0f, true);
            // Since the step is set to Exit only after this check, it can pass here only if the
            // step was already Exit on entry. A pass just adds one frame before the player is
            // freed.
            if(CheckTelepoTutorial () == true ) {
                yield return null;
            }
            FLD.FieldManager.Instance.callbackPlayerFree();
            if(footHoldStep != FootHoldStep.Exit) {
                footHoldStep = FootHoldStep.Exit;
            }
            if(temporarySaveData.partyQuestServerUniqueIndex > 0) {
                Ixrelin.Gui.Api.SetReserveDelayRemove(Ixrelin.Gui.NowLoadingManager.Layer.Resource, "CoopBattleStart");
            }
            yield return null;
        }

        //チュートリアル用処理Id
        public static bool CheckTelepoTutorial () {
            // All five must hold: the telepo tutorial, story flag "EnableTelepo", the fairy-friend
            // flag false, region 101 and foothold step Exit. The result only adds a frame in
            // FootHoldEnd and ZoneInitEnter.
            bool bTutorialCheck = false;
            if (Ixrelin.Db.Api.IsTutorialTelepo () && Ixrelin.Db.Api.IsStoryFlag ("EnableTelepo") &&
                (Ixrelin.Db.Api.IsStoryFlagFairyFriend () == false) &&
                (Ixrelin.Db.Api.GetRegion () == 101) &&
                ((Resident.footHoldStep == Resident.FootHoldStep.Exit)) ) {
                
                bTutorialCheck = true;
            }
            return bTutorialCheck;
        }

        /// スクリプト
        static bool gui_init = false;
        /// <summary>
        /// Read by ZoneInitEnter together with party mode to decide whether the raid battle GUI is
        /// loaded.
        /// </summary>
        static bool gui_party_init = false;
        /// <summary>
        /// Becomes true after ZoneInitEnter has created both GUI instance sets. The maintenance
        /// check in ShowSessionErrorMessageBox reads it.
        /// </summary>
        public static bool InitedGuiInstance() { return gui_init; }
        /// <summary>
        /// For each non-empty fixed user id, clears social time and looks the player up, one
        /// request at a time. A found player replaces the entry at the same index of _outerPlayers,
        /// and a null result leaves that slot unchanged. _outerPlayers needs at least as many slots
        /// as the id array.
        /// </summary>
        public IEnumerator UpdateFixOuterPlayer() {
            for(int i = 0; i < MainLoop.fixOuterPlayerUserId.Length; ++i) {
                if(string.IsNullOrEmpty(MainLoop.fixOuterPlayerUserId[i]) == false) {
                    NETWORK.NetworkManager.clearSocialTime();
                    uint taskId = APP.Api.AddAsyncCommand(new APP.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execFindPlayer), MainLoop.fixOuterPlayerUserId[i]);
                    while(APP.Api.IsExistTaskId(taskId)) { yield return null; }
                    if(Db.DbManager.Instance._foundOuterPlayer != null) {
                        Db.DbManager.Instance._outerPlayers[i] = Db.DbManager.Instance._foundOuterPlayer;
                    }
                }
            }
            yield return null;
        }
        /// ゾーン
        public IEnumerator ZoneInitEnter(string arg1, string arg2) {
            // Enters a zone. Under the party mutex it runs a retry loop of server and data
            // commands that also creates the GUI once. After the loop it shows the force-takeover
            // notice, then builds the billboard, region, BGM, main menu and player, and waits for
            // the sub-party resources when a sequence is saved.
            PARTY.PartyMutex mutex = new PARTY.PartyMutex();
            IEnumerator enumerator_mutex = mutex.Lock();
            while(enumerator_mutex.MoveNext()) { yield return null; }
            
            NETWORK.Api.ResetSessionResult();
            Db.DbManager.Instance._outerPlayerReloadCount = 0;
            NETWORK.NetworkManager.clearSocialTime();
            bool retry = false;

            bool forceOverride = false;
            bool noneOverride = false;
            SessionErrorMessageBoxResult result = new SessionErrorMessageBoxResult();
            do {
                // リトライが有る場合に通信のやり直し
                retry = false;
                float timer = 0.0f;

                GUI.Api.BeginLoadingMsg("$sys_mes_01");
                NETWORK.Api.ClearSessionError();
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execPurchases), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execInitRemoteNotification), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execPrepare), null);
                // Client save data is loaded with argument true. No other coroutine in this class
                // queues it.
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(DB.DbManager.execClientSaveData), true);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(App.FileListInfo.execLoadDataSheetBinary), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(ZONE.ZoneStateMachine.execDownloadManagementList), null);

                // 強制引き継ぎ
                if (COM.Api.IsSocialAuthenticated && !Db.Api.GetInvalidAccountLogin()) {
                    // Same bind, force-bind and restore selection as in SequenceStart, driven by
                    // override flags that persist across attempts.
                    if (!noneOverride) {
                        if (forceOverride) {
                            App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(COM.Api.ForceBindSocialAccount), null);
                        } else if (!NETWORK.NetworkManager.bindSocialAccount) {
                            App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(COM.Api.BindSocialAccount), null);
                        }
                    } else {
                        App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(COM.Api.RestoreSocialAccount), null);
                        App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(COM.Api.RestoreSocialAccountConfirm), null);
                    }
                }

                NETWORK.NetworkManager.AddBindAccountAsyncCommand();
                
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execCommand), "StayAction");
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.initPartyCommand), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execWeeklyRanking), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execEventRanking), null);
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execGetCounterValues), null);

                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execFindPlayer), string.Empty);
                // 余分なサーバアクセスを減らすため
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execListPlayers), new NETWORK.NetworkManager.ListPlayersParams("Following_time_check", 0, 30u));
                App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execListPlayers), null);

                // Only this last id, the next-action-spec load, is waited on.
                uint task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(ZONE.ZoneStateMachine.execLoadNextActionSpec), null);
                
                while(App.Api.IsExistTaskId(task) || timer < 1.0f) {
                    timer += App.Api.GetDeltaTime();
                    yield return null;
                }
                
                DB.DbManager.TemporarySaveData DS = DB.Api.GetTemporarySaveData();
                // With a saved action sequence and a followed last supporter, that player is
                // fetched on each attempt and kept as the field's last supporting outer player.
                if(DS.actionSequence.Length > 0 && Db.Api.IsFollowUserId (Db.DbManager.Instance.lastSupportUserId)) {
                    // シーケンスアクト再開で外部プレイヤー取得
                    task = App.Api.AddAsyncCommand(new App.AsyncCommandManager.AsyncCommandCallBack(NETWORK.NetworkManager.execFindPlayer), Db.DbManager.Instance.lastSupportUserId);
                    while(APP.Api.IsExistTaskId(task)) { yield return null; }
                    FLD.FieldManager.Instance.lastSupportOuterPlayer = Db.DbManager.Instance._foundOuterPlayer;
                }
                // The static flag makes GUI creation happen once per process. Two creation phases
                // are each awaited, then the battle method cache is built.
                if(gui_init == false) {
                    App.ResidentResource.CreateGuiInstance();
                    while(!App.ResidentResource.IsCreatedGuiInstance()) {
                        yield return null;
                    }
                    App.ResidentResource.CreateGuiInstance2();
                    while(!App.ResidentResource.IsCreatedGuiInstance2()) {
                        yield return null;
                    }
                    Battle.Api.CreateMethodCache();
                    gui_init = true;
                }
                
                // In party mode the raid battle resource pack is loaded, its atlas initialised and
                // the raid GUI created and awaited before PartyTest runs.
                if(gui_party_init == false && App.Api.IsPartyMode()) {
                    gui_party_init = false;
                    // 対人UI読み込み
                    uint taskid = GUI.Api.LoadResource(GUI.GuiManager.ResourcePack.RaidBattlePack);
                    while(APP.Api.IsExistTaskId(taskid)) { yield return null; }
                    
                    GUI.GuiManager.Instance.InitRaidBattleAtlas();
                    
                    App.ResidentResource.CreateRaidGuiInstance();
                    while(!App.ResidentResource.IsCreatedRaidGuiInstance()) {
                        yield return null;
                    }
                    Battle.BattleManager.Instance.PartyTest();
                }
                // The quest reception GUI is destroyed unless in party mode or large mode ex.
                if(!App.Api.IsPartyMode() && !App.Api.IsLargeModeEx()) {
                    GUI.Api.DestroyQuestReception();
                }
                
                GUI.Api.EndLoadingMsg();

                // By this point gui_init is true, so the maintenance term check inside the dialog
                // logic applies even on the first zone entry.
                IEnumerator showSessionErrorMessage = ShowSessionErrorMessageBox(result);
                while(showSessionErrorMessage.MoveNext()) { yield return null; }
                if (result.type == SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY) {
                    // リトライが有る場合に通信のやり直し
                    retry = true;
                } else if (result.type == SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_FORCE_OVERRIDE) {
                    // 強制引き継ぎ
                    retry = true;
                    forceOverride = true;
                    NETWORK.Api.ResetSessionResult();
                } else if (result.type == SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_NONE_OVERRIDE) {
                    // 紐付き解除
                    retry = true;
                    noneOverride = true;
                    NETWORK.Api.ResetSessionResult();
                }
            } while(retry);
            mutex.UnLock();
            // The raid region flag follows party mode. Badges are refreshed only outside party
            // mode.
            GUI.Api.SetRaidBattleRegion(App.Api.IsPartyMode());
            if(!App.Api.IsPartyMode()) {
                GUI.GuiManager.Instance.MainMenuUpdateTabBadge();
            }

            // 強制引き継ぎ
            if (COM.Api.IsSocialAuthenticated && forceOverride) {
                GuiMessageBox.Param param = null;
                param = new GuiMessageBox.Param(
                    GuiMessageBox.Buttons.OK
                  , string.Empty
                  , string.Format(new GUI.GuiText("$sys_msg_35").GetDisplayText(), COM.Api.SocialAccountName)
                  , GuiMessageBox.Skin.Default
                  , GUI.Constants.SortId.MessageBox
                  , false, null
                );
                GUI.Api.GuiHandle handle = GUI.Api.CreateMessageBox(param);
                int idx = -1;
                while (idx == -1) {
                    idx = GUI.Api.GetMessageBoxResult(handle);
                    yield return null;
                }
                GUI.Api.DestroyProduct(handle);
            }
            
            App.Api.SetActiveBgObjects(true);
            GUI.Api.ShowHideBillboard(true);
            DB.DbManager.InfomationItem itme = DB.Api.GetInfoInfomationItem();
            // The billboard text id is the info item's textId with "L" appended.
            GUI.Api.CreateBillBoard(itme.textId + "L", itme.sBillBoard, itme.spriteName);
            
            // The region is built before BGM is chosen and before the main menu exists. The player
            // is built last, after status is calculated.
            IEnumerator enumerator = SCRIPT.FieldInterface.asyncBuildRegion();
            while(enumerator.MoveNext()) { yield return null; }
            
            TABLE.SheetData2.DataRecord elemRegion = TABLE.SheetData2.Find(DB.Api.GetRegionName());
            DB.DbManager.RegionSaveData regionSaveData = DB.Api.GetRegionSaveData();
            string currentGadgetName = FLD.Api.GetCurrentGadgetName();
            TABLE.RecordSheet10.DataRecord elemCurrentGadget = TABLE.RecordSheet10.Find(currentGadgetName);
            UpdateBgm(elemRegion, elemCurrentGadget, regionSaveData);

            // World-map BGM fades out over 500 while the region's sound resources load.
            SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_WorldMap, 500);
            SND.Api.LoadRegionResource();
            DB.Api.CheckInfomationMd5();
            GUI.Api.CreateMainMenu();
            DB.DbManager.Instance.CalcPlayerStatus();
            enumerator = SCRIPT.FieldInterface.asyncBuildPlayer();
            while(enumerator.MoveNext()) { yield return null; }
            

            DB.DbManager.TemporarySaveData ds = Db.Api.GetTemporarySaveData();
            // With a saved action sequence, each sub-party step waits for the status to return to
            // none: a reload when a sub refresh is flagged, then an ability refresh.
            if(ds.actionSequence.Length > 0) {
                while(!Ixrelin.Db.Api.IsSubPartyStatusNone()) {
                    yield return null;
                }
                if (Ixrelin.Db.Api.IsRefreshSubResource()) {
                    Ixrelin.Db.Api.ReloadSubPartyResource();
                }
                while(!Ixrelin.Db.Api.IsSubPartyStatusNone()) {
                    yield return null;
                }
                Ixrelin.Db.Api.RefreshSubAbilityResource();
                while(!Ixrelin.Db.Api.IsSubPartyStatusNone()) {
                    yield return null;
                }
            }
            
            if(CheckTelepoTutorial () == true ) {
                yield return null;
            }
            FLD.FieldManager.Instance.callbackPlayerFree();

            yield return null;
        }
        /// ゾーン
        public IEnumerator ZoneInitExit(string arg1, string arg2) {
            // Only yields one frame.
            yield return null;
        }
        /// シーンの配置の後に呼ぶスクリプト
        public IEnumerator ZoneInitExit_End(string arg1, string arg2) {
            // Same choice as at the end of SequenceEndReward, but the existence check uses
            // argument false: play the saved sequence unless returning to title, otherwise finish.
            if(Ixrelin.Field.Api.IsExistActionSequenceFromSaveData(false) && !ZONE.Api.IsReturnToTitle()) {
                SCRIPT.CinemaInterface.CreateCinema("EndCinema", null, "Resident.EndCinema", null, "suc_EventOnField_Fldd");
                FLD.FieldManager.Instance.PlayActionSequence();
            } else {
                SCRIPT.CinemaInterface.CreateCinema("EndCinema", null, "Resident.EndCinema", null, "suc_EventOnField_Flda");
                FinishActionSequence();
            };
            yield return null;
        }
        
        // ゾーンアンイニットの前に呼ぶスクリプト(ゾーン移動用)
        public IEnumerator ZoneUnInitEnter(string arg1, string arg2) {
            // A region whose cost is 7 runs FootHoldEnd first. Then the player is released before
            // the region, and the region BGM layers and sound resources are dropped.
            SCRIPT.DebugInterface.ConsoleLog("call ZoneUnInitEnter");
            
            TABLE.SheetData2.DataRecord elemRegion = TABLE.SheetData2.Find(DB.Api.GetUninitRegionName());
            if (elemRegion.GetCost () == 7) {
                IEnumerator coopEndEnumerator = FootHoldEnd(arg1, arg2);
                while(coopEndEnumerator.MoveNext()) { yield return null; }
            }
            
            IEnumerator enumerator = SCRIPT.FieldInterface.asyncReleasePlayer();
            while(enumerator.MoveNext()) { yield return null; }
            enumerator = SCRIPT.FieldInterface.asyncRelaseRegion();
            while(enumerator.MoveNext()) { yield return null; }
            
            // Only the region and gadget-bottom layers are stopped here, with 500. The other BGM
            // layers are left as they are.
            SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_FieldRegion, 500);
            SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_FieldGadgetBottom, 500);
            SND.Api.UnLoadRegionResource();
            
            yield return null;
        }
        // ゾーンアンイニットの後に呼ぶスクリプト(ゾーン移動用)
        public IEnumerator ZoneUnInitExit(string arg1, string arg2) {
            yield return null;
        }
        // ゾーンアンイニットの後に呼ぶスクリプト(ゾーン移動用)
        // ゾーンの配置がなくなったあとに呼ぶスクリプト
        public IEnumerator ZoneUnInitExit_End(string arg1, string arg2) {
            // Starts the end cinema with "suc_Default" once the zone layout is gone.
            SCRIPT.CinemaInterface.CreateCinema("EndCinema", null, "Resident.EndCinema", null, "suc_Default");
            yield return null;
        }
        
        /// アクションシーケンス
        public IEnumerator SequenceAction(string arg1, string arg2) {
            // Forwards both arguments to the field interface's sequence action and pumps it to the
            // end.
            IEnumerator enumerator = SCRIPT.FieldInterface.asyncSequenceAction(arg1, arg2);
            while(enumerator.MoveNext()) { yield return null; }
            yield return null;
        }
        public IEnumerator TalkEvent(string arg1, string arg2) {
            // アクションシーケンスのロードが終わらないと実行できない
            while(!Ixrelin.Field.FieldManager.Instance.talkManager.IsLoaded (Ixrelin.Zone.Api.GetActionIndex ()) ) {
                // Waits first until the talk manager reports the current action index loaded, then
                // until every speech bubble has ended.
                yield return null;
            }
            
            // 複数の吹き出し表示が終わるまで待つ
            while(!Ixrelin.Field.Api.IsTalkEventEnd ()) {
                yield return null;
            }
            yield return null;
        }
        
        /// カットシーン
        public IEnumerator LoadCutScene(string arg1, string arg2) {
            // Shows a loading icon and fades to black, or to white when the action parameter is
            // "white", while field sound fades and cut-scene data loads. After the fade it starts
            // the action fade-out, prepares menu-event resources and creates the cinema party
            // unless arg2 is NO_CINEMA_PLAYER.
            GUI.Api.AddLoadingIcon(GUI.NowLoadingManager.Layer.Resource, "LoadCutScene");
            
            float rgb = 0;
            FLD.ActionInfo currentAction = ZONE.Api.GetCurrentAction();
            if(currentAction != null) {
                //----- 文字色が変わるマップ対応
                if(currentAction.GetElementAction().GetParameter() == "white") {
                    rgb = 1f;
                }
            }
            // The fade starts before the data load, so loading overlaps the fade-out and the
            // IsFadeing wait below often ends at once.
            GUI.Api.AddFadeInstance("LoadCinema", GUI.FadeManager.FadeLayer.FadeLayer_Default, rgb, rgb, rgb, 0.0F, 1.0f, 1.0f);
            
            // フェードアウトと同時にカットシーンの効果音もフェードしておく
            SND.Api.SetFieldSoundVolume(0.0f, SND.Api.FIELDSOUND_FADE_TIME, false);
            IEnumerator enumerator = SCRIPT.CinemaInterface.asyncLoadCutSceneData(arg1);
            while(enumerator.MoveNext()) { yield return null; }
            CINEMA.Api.SetEventNameOnGame(arg1);

            while(GUI.Api.IsFadeing("LoadCinema")){
                yield return null;
            }
            
            ZONE.Api.StartActionStartFadeOut();
            GUI.Api.SetFieldMenuMode(GuiFieldMenu.Mode.ViewFull, false);
            // For a menu event, the sub party is rebuilt if flagged and the resident management
            // icon is pushed off and unloaded. UnLoadCutScene reloads and pops it.
            if(CINEMA.Api.IsEventOnMenu()) {
                // リソース差し替え サブパーティー
                if (DB.Api.IsRefreshSubResource()) {
                    {
                        IEnumerator partyCoroutine = DB.DbPartyManager.rebulidSubPlayer(null);
                        while (partyCoroutine.MoveNext()) {
                            yield return null;
                        }
                    }
                }
                GuiFieldMenu fieldMenu = GUI.Api.GetFieldMenu();
                fieldMenu.PushRemoveResidentManagementIcon();
                if(fieldMenu.UnLoadResidentManagementIcon(DB.Api.GetRegionName())) {
                    while(!fieldMenu.IsUnLoadedResidentManagementIcon()) {
                        yield return null;
                    }
                }
            }
            if (arg2 != NO_CINEMA_PLAYER) {
                // Waits for the party status to be none both before and after creating the cinema
                // party, so no other party job overlaps it.
                while(!DB.Api.IsPartyStatusNone()) { yield return null; }
                DB.Api.CreatePartyResource(DB.DbPartyManager.DbPartyTypes.DbPartyTypes_CINEMA);
                while(!DB.Api.IsPartyStatusNone()) { yield return null; }
            }
            // The loading icon is handed to a delayed remove instead of being removed at once.
            GUI.Api.SetReserveDelayRemove(GUI.NowLoadingManager.Layer.Resource, "LoadCutScene");
            yield return null;
        }
        /// <summary>
        /// Unloads the cut-scene resource named by arg1, removes the cinema party unless arg2 is
        /// NO_CINEMA_PLAYER and clears the event name. For a menu event it stops view rendering,
        /// finishes the action sequence, reactivates the deactivated mapset, starts the menu end
        /// cinema and restores the management icon.
        /// </summary>
        public IEnumerator UnLoadCutScene(string arg1, string arg2) {
            uint task = LOADER.Api.UnloadSystemResource(0, arg1);
            while(Ixrelin.App.Api.IsExistTaskId(task)) { yield return null; }
            if (arg2 != NO_CINEMA_PLAYER) {
                while(!DB.Api.IsPartyStatusNone()) { yield return null; }
                DB.Api.RemovePartyResource(DB.DbPartyManager.DbPartyTypes.DbPartyTypes_CINEMA);
                while(!DB.Api.IsPartyStatusNone()) { yield return null; }
            }
            CINEMA.Api.SetEventNameOnGame(string.Empty);
            if(CINEMA.Api.IsEventOnMenu()) {
                RENDERER.CameraManager.GetInstance().SetViewRenderEnabled(false);
                FinishActionSequence();
                FLD.Api.SetActiveField(Field.Api.GetDeActiveMapsetField());
                // "Resident.EndMenuCinema" names the EndMenuCinema coroutine of this class.
                SCRIPT.CinemaInterface.CreateCinema("EndCinema", null, "Resident.EndMenuCinema", null, "suc_Default_Fldd");
                // カードメニュー閉じるとき用の演出
                GuiFieldMenu fieldMenu = GUI.Api.GetFieldMenu();
                if(fieldMenu.LoadResidentManagementIcon(DB.Api.GetRegionName())) {
                    while(!fieldMenu.IsLoadedResidentManagementIcon()) {
                        yield return null;
                    }
                }
                fieldMenu.PopRemoveResidentManagementIcon();
            }
            yield return null;
        }
        /// <summary>
        /// Menu variant: loads cut-scene data only, with no fade, loading icon or party resource.
        /// </summary>
        public IEnumerator LoadCutScene_ScratchMenu(string arg1, string arg2) {
            IEnumerator enumerator = SCRIPT.CinemaInterface.asyncLoadCutSceneData(arg1);
            while(enumerator.MoveNext()) { yield return null; }
            yield return null;
        }
        public IEnumerator UnLoadCutScene_ScratchMenu(string arg1, string arg2) {
            // Unloads arg1, deactivates the cut-scene player, field actors and field effects, and
            // activates the cinema actors.
            uint task = LOADER.Api.UnloadSystemResource(0, arg1);
            while(Ixrelin.App.Api.IsExistTaskId(task)) { yield return null; }
            SCENE.CutScenePlayer.Instance.Deactive(0);
            App.Api.SetActiveFieldActors(App.Api.ActiveFieldActorsLayer.Application, false);
            EFF.Api.SetEffectActive(EFF.Constants.EffectLayer.Field, false);
            App.Api.SetActiveCinemaActors(true);
            yield return null;
        }
        /// カットシーン(フィールドからメニュー)
        public IEnumerator EndMenuCinema(string arg1, string arg2) {
            // Fades the default layer to black. If the current gadget has a record, it swaps to
            // that gadget's mapset, using the background mapset or the mapset itself when the
            // background is empty, waiting for stability before and after. It then shuts down
            // field actors, effects, background and menu story BGM, clears the menu event and
            // hands control to the zone state machine.
            float rgb = 0.0f;
            GUI.Api.AddFadeInstance("InitFadeOut", GUI.FadeManager.FadeLayer.FadeLayer_Default, rgb, rgb, rgb, 0.0F, 1.0f, 1.0f);
            yield return null;
            while(GUI.Api.IsFadeing("InitFadeOut")){
                yield return null;
            }
            string currentGadgetName = FLD.Api.GetCurrentGadgetName();
            if (!string.IsNullOrEmpty (currentGadgetName)) {
                TABLE.RecordSheet10.DataRecord elemCurrentGadget = TABLE.RecordSheet10.Find(currentGadgetName);
                if (elemCurrentGadget != null) {
                    string currentMapsetWrapper = FLD.Api.GetGadgetMapset(elemCurrentGadget, null);
                    string backgroundCurrentMapsetWrapper = FLD.Api.GetGadgetBackgroundMapset(elemCurrentGadget);
                    if(string.IsNullOrEmpty (backgroundCurrentMapsetWrapper)) {
                        backgroundCurrentMapsetWrapper = currentMapsetWrapper;
                    }
                    if(!string.IsNullOrEmpty (currentMapsetWrapper)) {
                        while(!FLD.Api.IsStableBgManager()){
                            yield return null;
                        }
                        FLD.Api.ChangeMapsetField(currentMapsetWrapper, backgroundCurrentMapsetWrapper);
                        while(!Ixrelin.Field.Api.IsStableBgManager()){
                            yield return null;
                        }
                        // アクティブマップ
                        FLD.Api.SetActiveField(currentMapsetWrapper);
                    }
                }
            }
            App.Api.SetActiveFieldActors(App.Api.ActiveFieldActorsLayer.Application, false);
            EFF.Api.SetEffectActive(EFF.Constants.EffectLayer.Field, false);
            App.Api.SetActiveBgObjects(false);
            SND.Api.StopBgm(SND.BgmManager.BgmLayer.Bgm_MenuStory, 1000);
            CINEMA.Api.SetEventNameOnMenu(string.Empty);
            CINEMA.Api.SetEventOnMenu(false);
            SCENE.CutScenePlayer.Instance.Deactive(0);
            GUI.GuiManager.Instance.SetActiveMenuActive(true);
            GuiHelpMenu cmp = GUI.GuiManager.Instance.GetProduct<GuiHelpMenu>();
            if(cmp) {
                cmp.__SetFinishCinema();
            }
            
            // A fresh task id goes with the FIELD_OUT_TO_MENU_REQ trigger. The loop ends only when
            // whatever handles the trigger retires that id.
            uint task = App.Api.CreateTaskId();
            Zone.Api.SendZoneTrigger(ZONE.ZoneStateMachine.ZoneTrigger.ZoneTrigger_FIELD_OUT_TO_MENU_REQ, "suc_Default", task);
            while(APP.Api.IsExistTaskId(task)){
                yield return null;
            }
            
            // Called with an empty fade name and black, fading to alpha 0 over 1.0 after the zone
            // trigger completes.
            GUI.Api.ChangeFadeColorAlpha(string.Empty, Color.black, 0f, 1.0f, true);
            GUI.Api.EndEncountFilter();

            yield return null;
        }
    };
}
