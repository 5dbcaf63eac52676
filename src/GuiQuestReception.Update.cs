/*
 * Drives the whole quest reception menu as a per-frame state machine on m_Status. It moves from
 * init and the top panel through quest level, quest and deck selection, then the stamina check.
 * From there it takes either the host path (create, recruit, ready, battle) or the guest path
 * (search, pick a role, join, ready, battle), and finally hides and unloads. Network work is
 * queued with App.Api.AddMainAsyncCommand and polled through m_TaskId. Party commands share
 * m_ExecPartyCommandArg, whose phsd or phsds result is read only after its task is gone, and
 * m_PartyHeaderSaveData holds the current party snapshot. After the main switch, a second switch
 * plays stamps for whichever party panel is active, and _UpdateInputStatus runs last.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Party;
using Ixrelin.Network;
using Ixrelin.Db;
using Ixrelin.App;

using g = Ixrelin.Party.Api;
using App = Ixrelin.App;
using Gui = Ixrelin.Gui;
using Db = Ixrelin.Db;
using Effect = Ixrelin.Effect;

public partial class GuiQuestReception : GuiBaseMenu {

    /// <summary>
    /// Each call runs exactly one case of the main switch. A state assigned in a case is therefore
    /// handled on the next call, while the stamp switch at the end of this same call already sees
    /// the new state.
    /// </summary>
    protected override void OnUpdateProduct(){

        base.OnUpdateProduct();

        // The bonus container keeps running only while the deck-selection panel is being shown or
        // is waiting for a choice. Every other state sets End, and WaitUnLoadResource later waits
        // for IsEnd() before the menu can finish.
        if(m_Status == Status.WaitShowSelectDeck || m_Status == Status.WaitSelectDeck){
            _bonusContainerQuestDetail.End = false;
        }
        else{
            _bonusContainerQuestDetail.End = true;
        }
        // The container is updated every frame whether or not End is set, so it keeps getting the
        // detail panel's product and campaign id while it finishes.
        if(m_QuestDetail != null){
            _bonusContainerQuestDetail.Update(m_QuestDetail.m_Product, m_QuestDetail.bonusCampaignId, false);
        }
        
        switch(m_Status){
            case Status.Init:
            {
                // _InitFunc is an iterator. It is stored here so that InitWait can step it once
                // per frame instead of running it all at once.
                m_InitEnumerator = _InitFunc();
                m_Status = Status.InitWait;
                break;
            }
            case Status.InitWait:
            {
                // While the iterator still has steps, the whole method returns, so the stamp
                // switch and _UpdateInputStatus are skipped for that frame. When MoveNext returns
                // false, menu setup starts on the next frame.
                if(m_InitEnumerator.MoveNext()){
                    return;
                }
                m_Status = Status.BeginMenu;
                break;
            }
            case Status.BeginMenu:{

                // Party item sync is queued only when the db asks for it. WaitShow holds on
                // m_TaskId until that task is gone.
                if(Db.Api.IsNeedSyncPartyItem()){
                    m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate
                        , new NetworkManager.OriginalCommandArg(NetworkManager.execPartyItem, null)
                        );
                }

                // The banner load is only requested here. Its atlas is read in WaitShow, after the
                // top panel has finished appearing.
                GuiManager.Instance.QuestBannerManager.LoadRequest(TopBannerImageId);
                m_QuestLevelList.ReBuild(true);
                // Both scroll lists get the same scroll-bar collision and follow the main menu's
                // current side, so they slide in from the matching edge.
                m_QuestLevelList.AddVerticalScrollBarCollision(50.0f);
                m_QuestLevelList.OnChangeSlideSide(GuiManager.Instance.IsMainMenuLeft);

                m_QuestList.AddVerticalScrollBarCollision(50.0f);
                m_QuestList.ScrollViewOffsetX = 10.0f;
                m_QuestList.OnChangeSlideSide(GuiManager.Instance.IsMainMenuLeft);

                // The main menu tab set stays hidden while this menu is open. WaitUnLoadResource
                // turns it back on once everything has been unloaded.
                Ixrelin.Gui.GuiManager.Instance.mainMenu.SetActiveTabSet(false);

                // Only the top panel is shown, and every sub-panel is hidden, so each session
                // starts from the top whichever panel was left open before.
                m_TopProduct.ShowHideLayoutControl(true, false);

                m_QuestLevelProduct.ShowHideLayoutControl(false, false);
                m_QuestProduct.ShowHideLayoutControl(false, false);
                m_QuestDetail.m_Product.ShowHideLayoutControl(false, false);
                m_EditParty.m_Product.ShowHideLayoutControl(false, false);
                m_RecruitParty.m_Product.ShowHideLayoutControl(false, false);
                m_SearchQuest.m_Product.ShowHideLayoutControl(false, false);
                m_SearchQuestResult.m_Product.ShowHideLayoutControl(false, false);
                m_JoinParty.m_Product.ShowHideLayoutControl(false, false);

                // The ready-battle display, the battle flag and the party id input are reset, so a
                // new session never opens in a battle-ready state or with an old id typed in.
                m_RecruitParty.SetUpReadyBattle(false);
                m_bIsStartBattle = false;

                m_SearchQuest.m_PartyIdInputInfo.ClearCodeString();

                m_Status = Status.WaitShow;
                break;
            }
            case Status.WaitShow:{
                // タスクチェック
                if(_IsExistTaskId(ref m_TaskId)){
                    break;
                }

                if(m_TopProduct.IsShowHideLoopLayoutControl(true) == false){
                    break;
                }
                // Both banner slots read the same atlas. If SetAtlas fails, the method returns and
                // this whole step, including the task and panel checks, runs again next frame.
                for(int i = 0; i < 2; ++i){
                    var banners = GuiManager.Instance.QuestBannerManager.GetAtlas(TopBannerImageId);
                    if(Gui.Util.SetAtlas(m_TopBanners[i], banners) == false){
                        return;
                    }
                    // Slot i uses sprite i when the atlas has that many sprites, otherwise sprite
                    // 0. With one sprite both slots show sprite 0; with three sprites they show 0
                    // and 1.
                    var bannerIndex = i < banners.spriteList.Count ? i : 0;
                    Gui.Util.SetSprite(m_TopBanners[i], banners.spriteList[bannerIndex].name);
                }
                // The next-menu transition is marked finished only after both banners are set.
                Ixrelin.Gui.GuiManager.Instance.SetNextMenuFinish();
                
                // 「次はちゃんと戻ってくる」用
                if(s_bIsStartHide){
                    Hide();
                }
                else{
                    // 休眠中のパーティが存在した場合
                    int suspendPartyId = g.GetSuspendPartyId();
                    if(suspendPartyId != 0){
                        // Each party command gets a fresh argument object, so the phsd read after
                        // the task belongs to this command and not an earlier one.
                        m_ExecPartyCommandArg = new NetworkManager.ExecPartyCommandArg();
                        var cmdArg = m_ExecPartyCommandArg;
                        cmdArg.command = "UpdateHost";
                        g.SetHostId(suspendPartyId);
                        m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execPartyCommand, cmdArg);

                        m_TopProduct.ShowHideLayoutControl(false, false);
                        g.ClearSuspendPartyId();
                        m_bSuspendPartyId = true;
                        m_Status = Status.WaitCreatePartyCommand;
                        break;
                    }

                    m_Status = Status.WaitSelect;
                }
                break;
            }
            case Status.WaitHide:{
                // Nothing is torn down until the hide transition reports done.
                if(IsHideLoop == false){
                    break;
                }

                // On battle start, menu-test mode only hides the stamp button, while normal play
                // starts the party battle and flags the main menu. The party id input is cleared
                // in both cases.
                if(m_bIsStartBattle){
                    if(GuiManager.Instance.IsMenuTest){
                        Gui.Api.ShowHideStampButton(false);

                    }
                    else{
                        g.StartPartyBattle();
                        GuiManager.Instance.mainMenu.IsStartBattle = true;
                    }
                    m_SearchQuest.m_PartyIdInputInfo.ClearCodeString();
                }

                // The banner slots are pointed back at the resident atlas before the quest banner
                // atlases are unloaded just below, so they no longer reference those atlases.
                for(int i = 0; i < 2; ++i){
                    Gui.Util.SetAtlas(m_TopBanners[i], Ixrelin.Gui.GuiManager.Instance.GetAtlas(Ixrelin.Gui.GuiManager.AtlasResource.ResidentAtlas));
                }


                m_QuestList.ClearBanner();
                GuiManager.Instance.QuestBannerManager.UnLoadAll();


                // A deck sync or resource refresh queues the CardDeck coordinate command followed
                // by the player rebuild. WaitUnLoadResource waits on m_TaskId before finishing.
                if(Db.Api.IsNeedSyncCardDeck(false)
                || Db.Api.IsRefreshResource()
                ){
                    m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execCommandCoordinate, "CardDeck");
                    m_TaskId = App.Api.AddMainAsyncCommand(Db.DbPartyManager.rebulidPlayer);
                }

                // 自分の役割情報を書き込む
                _SetWriteRoleInfo();

                m_Status = Status.WaitUnLoadResource;
                break;
            }
            case Status.WaitUnLoadResource:{

                // Three conditions must all hold before the menu ends: the bonus container has
                // finished (End is already true because the state is no longer deck selection),
                // the banners are unloaded, and no task is pending.
                if(_bonusContainerQuestDetail.IsEnd() == false){
                    break;
                }

                if(GuiManager.Instance.QuestBannerManager.IsUnLoaded() == false){
                    break;
                }

                // タスクチェック
                if(_IsExistTaskId(ref m_TaskId)){
                    break;
                }

                // Restores the tab set that BeginMenu hid.
                GuiManager.Instance.mainMenu.SetActiveTabSet(true);

                // A battle start sleeps through the cache-checking variant. The static
                // force-destroy flag is consumed once and sets m_bHideDestroy instead of sleeping.
                // Any other exit sleeps normally. m_bIsStartBattle is cleared afterwards in every
                // case.
                if(m_bIsStartBattle){
                    _SleepProductCheckCache();
                }
                else if(s_bForceDestroy){
                    s_bForceDestroy = false;
                    m_bHideDestroy = true;
                }
                else{
                    _SleepProduct();
                }
                m_bIsStartBattle = false;
                
                m_Status = Status.End;
                break;
            }
            #region MessageBox
            case Status.WaitMsg:{
                // The code treats -1 as no answer yet and polls the box again next frame. Any
                // answer returns to WaitSelect.
                int ret = Gui.Util.CheckMessageBox(ref m_MsgHandle);
                if(ret == -1){
                    break;
                }
                m_Status = Status.WaitSelect;
                break;
            }
            #endregion MessageBox
            #region TopProduct
            // WaitSelect has no case in this switch, so once here nothing more happens in it until
            // the state is changed from outside.
            case Status.WaitShowTop:{
                if(m_TopProduct.IsShowHideLoopLayoutControl(true) == false){
                    break;
                }
                m_Status = Status.WaitSelect;
                break;
            }
            #endregion TopProduct
            #region 1) クエストレベル選択
            // Show states only wait for their panel's show transition, then move to the matching
            // idle state.
            case Status.WaitShowSelectQuestLv:{
                if(m_QuestLevelProduct.IsShowHideLoopLayoutControl(true) == false){
                    break;
                }
                m_Status = Status.WaitSelectQuestLv;
                break;
            }
            // Idle selection states only keep the main menu's back button shown each frame; this
            // switch never leaves them.
            case Status.WaitSelectQuestLv:{
                Ixrelin.Gui.GuiManager.Instance.MainMenuShowIdleBackButton();
                break;
            }
            #endregion 1) クエストレベル選択
            #region 2) クエスト選択
            case Status.WaitShowSelectQuest:{
                if(m_QuestProduct.IsShowHideLoopLayoutControl(true) == false){
                    break;
                }
                // The quest list refreshes its info only after its panel has fully appeared.
                m_QuestList.UpdateInfo();
                m_Status = Status.WaitSelectQuest;
                break;
            }
            case Status.WaitSelectQuest:{
                Ixrelin.Gui.GuiManager.Instance.MainMenuShowIdleBackButton();
                break;
            }
            #endregion 2) クエスト選択
            #region 3) 出撃バーティ選択
            case Status.WaitShowSelectDeck:{
                if(m_QuestDetail.m_Product.IsShowHideLoopLayoutControl(true) == false){
                    break;
                }
                m_Status = Status.WaitSelectDeck;
                break;
            }
            case Status.WaitSelectDeck:{
                Ixrelin.Gui.GuiManager.Instance.MainMenuShowIdleBackButton();
                break;
            }
            #endregion 3) 出撃バーティ選択
            #region 4) パーティ編集
            case Status.WaitShowEditParty:{
                if(m_EditParty.m_Product.IsShowHideLoopLayoutControl(true) == false){
                    break;
                }
                // OnShowLoop runs once, right after the edit panel finishes appearing.
                m_EditParty.OnShowLoop();
                m_Status = Status.WaitEditParty;
                break;
            }
            case Status.WaitEditParty:{

                Ixrelin.Gui.GuiManager.Instance.MainMenuShowIdleBackButton();
                break;
            }
            // Re-shows the edit panel. CreateHostError comes back to edit the party through this
            // state.
            case Status.BackToEditParty:{
                m_EditParty.m_Product.ShowHideLayoutControl(true, false);
                m_Status = Status.WaitShowEditParty;
                break;
            }
            #endregion 4) パーティ編集
            #region 5) スタミナチェック -> パーティ生成
            // Both host and guest pass through here; CheckStaminaJoin sets m_bIsHost to false for
            // guests. The checks run in order: quest term, max stamina, current stamina, then
            // proceed. For a 30-stamina quest, a max of 25 gives the over-max message even when
            // current is 25, max 40 with current 20 gives the recovery prompt, and current 35
            // proceeds.
            case Status.CheckStamina:{
                // A pending task, such as stamina recovery or a deck sync, must be gone before
                // stamina is read again.
                if(_IsExistTaskId(ref m_TaskId)){
                    break;
                }

                int selectQuestStamina = m_SelectQuest.battle_stamina;

                int nowStamina = Db.Api.GetParameter(DbManager.ParameterType.MultiStaminaNow);
                int currentMaxStamina = Db.Api.GetParameter(DbManager.ParameterType.MultiStaminaMax);
                // クエスト開催期間外
                if(m_SelectQuest.IsEnableTerm() == false){
                    m_Status = Status.QuestTermError;
                }
                // スタミナ消費量 > スタミナ最大値なら
                else if(currentMaxStamina < selectQuestStamina){
                    int rettError = Gui.Util.CheckMessageBox(ref m_MsgHandle
                        , "$msg_title_018"              // 通知
                        , "$area_msg_017"               // 現在のスタミナ最大値を超過しています。\nスタミナ最大値を増やしてください。
                        , GuiMessageBox.Buttons.OK
                        );
                    // After OK, the host returns to deck selection. A guest goes to
                    // WaitHideSearchQuest, which queues a fresh FindHost search.
                    if(rettError != -1){
                        m_Status = m_bIsHost ? Status.WaitShowSelectDeck : Status.WaitHideSearchQuest;
                    }
                }

                // スタミナが足りない
                else if(nowStamina < selectQuestStamina){
                    int ret = Gui.Util.CheckMessageBox(ref m_MsgHandle
                        , "$msg_title_006"              // スタミナ不足
                        , Gui.Util.GetRecoverStaminaStr(false)      // 全回復しますか？
                        , GuiMessageBox.Buttons.FromText
                        , GuiMessageBox.Skin.Default
                        , false
                        , GuiMessageBox.DefaultFromTextButtonSE
                        , Gui.Constants.SoundEffectKind.system_se_attention_01
                        );

                    // 0 is the first button (recover) and 1 is the second (back). The code treats
                    // -1 as no answer yet and matches neither case, so the prompt is polled again
                    // next frame.
                    switch(ret){
                        case 0:{
                            // チケットが無ければ マジックストーン確認へ
                            int needCost = Db.Api.GetRecoverStaminaCost();
                            if((Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_STAMINA) <= 0)
                            && Gui.Api.CreateFairyStoneCheckFlow(needCost)
                            ){
                                m_Status = Status.WaitBuyMagicStone;
                                break;
                            }
                            // 全回復

                            if(Db.Api.IsNeedSyncCardDeck(false)){
                                m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execCommandCoordinateWithIdentifier, new string[]{"CardDeck", "RecoverMultiStamina"});
                                m_TaskId = App.Api.AddMainAsyncCommand(Db.DbPartyManager.rebulidPlayer);
                            }
                            else{
                                m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execCommandCoordinateWithIdentifier, new string[]{"RecoverMultiStamina"});
                            }
                            // The recovery result is not read here. WaitRecoverStaminaCommand
                            // plays the heal effect and then re-runs CheckStamina against the
                            // updated parameters.
                            m_Status = Status.WaitRecoverStaminaCommand;
                            break;
                        }
                        case 1:{
                            m_Status = m_bIsHost ? Status.WaitShowSelectDeck : Status.WaitHideSearchQuest;
                            break;
                        }
                    }
                }
                else{
                    // With enough stamina, the host creates the party. A guest skips command work
                    // here and goes straight to WaitHideSearchQuestResult, which opens the join
                    // panel.
                    if(m_bIsHost){
                        // パーティを作成する
                        {
                            m_ExecPartyCommandArg = new NetworkManager.ExecPartyCommandArg();
                            var cmdArg = m_ExecPartyCommandArg;
                            cmdArg.command = "CreateHost";
                            // The quest id and party settings go through CreateHostSetup before
                            // the command is queued. The argument object itself only carries the
                            // command name.
                            g.CreateHostSetup(m_SelectQuest.quest_id
                                , PartyLevel
                                , PartySlotTypes
                                , PartySlotDecks
                                , PartyComment);
                            // When the deck needs syncing, CardDeck is listed before CreateHost in
                            // the same coordinate call, and the player rebuild follows.
                            if(Db.Api.IsNeedSyncCardDeck(false)){
                                m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate
                                    , new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "CardDeck")
                                    , new NetworkManager.OriginalCommandArg(NetworkManager.execPartyCommand, cmdArg)
                                    );
                                m_TaskId = App.Api.AddMainAsyncCommand(Db.DbPartyManager.rebulidPlayer);
                            }
                            else{
                                m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate
                                    , new NetworkManager.OriginalCommandArg(NetworkManager.execPartyCommand, cmdArg)
                                    );
                            }
                            
                            m_Status = Status.WaitCreatePartyCommand;
                        }
                    }
                    else{

                        m_Status = Status.WaitHideSearchQuestResult;
                    }
                }
                break;
            }
            case Status.WaitBuyMagicStone:{
                // Once the stone flow finishes, stamina is checked again from the top. If nothing
                // was bought, the shortage shows the recovery prompt again.
                if(Gui.Api.IsFinishFairyStoneCheckFlow() == false){
                    break;
                }
                m_Status = Status.CheckStamina;
                break;
            }
            case Status.WaitRecoverStaminaCommand:{
                // タスクチェック
                if(_IsExistTaskId(ref m_TaskId)){
                    break;
                }

                // The heal effect is anchored on the main menu's stamina object once the recovery
                // task is gone.
                Effect.Api.CreateMenuEffect(Effect.Constants.MenuEffectResident.m_heal_001
                    , GuiManager.Instance.mainMenu.StaminaEffObj
                    );

                m_Status = Status.CheckStamina;
                break;
            }
            case Status.QuestTermError:{
                int rettError = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_049"             // クエスト開催期間外エラー
                    , "$quest_rece_094"             // この時間では出撃できません
                    , GuiMessageBox.Buttons.OK
                    );
                if(rettError != -1){
                    // After the term error, host and guest go back the same way as after the
                    // over-max error.
                    m_Status = m_bIsHost ? Status.WaitShowSelectDeck : Status.WaitHideSearchQuest;
                }
                break;
            }
            case Status.WaitCreatePartyCommand:{
                // タスクチェック
                if(_IsExistTaskId(ref m_TaskId)){
                    break;
                }

                // phsd is read from the same argument object passed to the command. It is valid
                // only because the task is gone at this point.
                m_PartyHeaderSaveData = m_ExecPartyCommandArg.phsd;

                // バーティ編集に戻る時用の情報を作る
                var partyQuest = g.GetPartyQuest(m_PartyHeaderSaveData.battle_id);
                m_SelectQuestLevel = partyQuest.level;
                m_SelectQuest = partyQuest;
                if(m_bSuspendPartyId){
                    // The resume path fills the level, quest list, detail and edit screens as if
                    // the user had navigated there. The edit product is switched active around its
                    // Set and then off again, so it is filled while staying hidden.
                    var item = (GuiQuestLvList.ItemInfo)m_QuestLevelList.GetItemInfo(m_QuestLevelList.GetIndexFromQuestLevel(m_SelectQuestLevel));

                    Gui.Util.SetText(m_QuestListTitleLabel, Gui.Util.GetQuestLevelStr(item.m_iLevel, false));
                    m_QuestList.Set(m_SelectQuestLevel, item.m_QuestList);
                    m_QuestList.ReBuild(true);

                    m_QuestDetail.Set(m_SelectQuestLevel, m_SelectQuest);
                    Gui.Util.SetActive(m_EditParty.m_Product, true);
                    m_EditParty.Set(m_SelectQuestLevel, m_SelectQuest);
                    Gui.Util.SetActive(m_EditParty.m_Product, false);

                    m_bSuspendPartyId = false;
                }

                // IsJoinHost on the result decides success. On success, the stamp layer and the
                // recruit panel are shown. On failure, CreateHostError leads back to the edit
                // panel.
                if(m_PartyHeaderSaveData.IsJoinHost()){
                    Gui.Api.ShowHideStampButtonLayer(Gui.Api.StampLayer.Menu, true);

                    m_RecruitParty.m_Product.ShowHideLayoutControl(true, false);
                    m_RecruitParty.Set(m_SelectQuestLevel, m_SelectQuest, m_PartyHeaderSaveData);

                    m_Status = Status.WaitShowRecruitParty;
                }
                else{
                    m_Status = Status.CreateHostError;
                }

                break;
            }
            case Status.CreateHostError:{
                int rettError = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_003"             // バーティ作る人エラー
                    , "$quest_rece_074"             // バーティの作成に失敗しました
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(rettError != -1){
                    m_Status = Status.BackToEditParty;
                }
                break;
            }
            #endregion 5) パーティ生成
            #region 6) パーティ募集（パーティー作成時）
            case Status.WaitShowRecruitParty:{
                if(m_RecruitParty.m_Product.IsShowHideLoopLayoutControl(true) == false){
                    break;
                }
                // Set is called again once the recruit panel is fully shown, so the displayed
                // party matches the latest header.
                m_RecruitParty.Set(m_SelectQuestLevel, m_SelectQuest, m_PartyHeaderSaveData);
                m_Status = Status.WaitRecruitParty;
                break;
            }
            case Status.WaitRecruitParty:{
                // パーティ情報の更新
                if(_ProcUpdateHost()){
                    m_RecruitParty.Set(m_SelectQuestLevel, m_SelectQuest, m_PartyHeaderSaveData, true);
                }

                // パーティ募集時間オーバー
                if(IsPartyTimeOver(m_PartyHeaderSaveData)){
                    m_Status = Status.RecruitPartyTimeOver;
                }
                else if(m_PartyHeaderSaveData.IsExistMySlot() == false){
                    m_Status = Status.HostIsExistMySlotError;
                }
                break;
            }
            case Status.RecruitPartyTimeOver:{
                int rettError = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_003"         // バーティ作る人エラー
                    , "$quest_rece_060"         // パーティ募集時間内に募集人員に達しませんでした
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(rettError != -1){
                    m_Status = Status.RecruitPartyToEditParty;
                }
                break;
            }
            case Status.CopyPartyIdMsg:{
                int rett = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_030"         // パーティーIDコピー完了
                    , "$user_id_010"               // パーティーIDをコピーしました
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(rett != -1){
                    // Copying the party id only shows a notice and then returns to recruiting.
                    m_Status = Status.WaitRecruitParty;
                }
                break;
            }
            case Status.AskNotRecruitPartyBattleStart:{
                int ret = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_017"         // バトル開始確認
                    , "$quest_rece_055"         // 決められた募集人数に達していませんが、出撃しますか？
                    , GuiMessageBox.Buttons.FromText
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    , GuiMessageBox.DefaultFromTextButtonSE
                    );
                // 0 starts anyway through ReadyHost, and 1 keeps recruiting. -1 keeps this state.
                switch(ret){
                    case 0:{
                        m_Status = Status.CreateReadyHostCommand;
                        break;
                    }
                    case 1:{
                        m_Status = Status.WaitRecruitParty;
                        break;
                    }
                }
                break;
            }
            case Status.WaitSelectRecruitPartyCancel:{
                int ret = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_017"         // バトル開始確認
                    , "$quest_rece_038"         // 編成中のバーティーから抜けます
                    , GuiMessageBox.Buttons.FromText
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    , GuiMessageBox.DefaultFromTextButtonSE
                    );
                // 0 leaves the party through RecruitPartyToEditParty, which deletes the host. 1
                // keeps recruiting.
                switch(ret){
                    case 0:{
                        m_Status = Status.RecruitPartyToEditParty;
                        break;
                    }
                    case 1:{
                        m_Status = Status.WaitRecruitParty;
                        break;
                    }
                }
                break;
            }
            case Status.WaitHideRecruitParty:{
                // Runs once the recruit panel is hidden. DeleteHost uses the header's magic, cast
                // to int, as the host id. The recruit error states and the cancel prompt above all
                // reach here through RecruitPartyToEditParty.
                if(m_RecruitParty.m_Product.IsShowHideLoopLayoutControl(false) == false){
                    break;
                }

                m_ExecPartyCommandArg = new NetworkManager.ExecPartyCommandArg();
                var cmdArg = m_ExecPartyCommandArg;
                cmdArg.command = "DeleteHost";
                g.SetHostId((int)m_PartyHeaderSaveData.magic);
                m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate
                    , new NetworkManager.OriginalCommandArg(NetworkManager.execPartyCommand, cmdArg)
                    );
                m_Status = Status.WaitDeleteRecruitPartyCommand;
                break;
            }
            case Status.WaitDeleteRecruitPartyCommand:{
                // タスクチェック
                if(_IsExistTaskId(ref m_TaskId)){
                    break;
                }
                // The edit panel is shown only after the delete task is gone.
                m_EditParty.m_Product.ShowHideLayoutControl(true, false);
                m_Status = Status.WaitShowEditParty;
                break;
            }
            case Status.CreateReadyHostCommand:{
                // パーティの準備完了コマンド発行
                m_ExecPartyCommandArg = new NetworkManager.ExecPartyCommandArg();
                var cmdArg = m_ExecPartyCommandArg;
                cmdArg.command = "ReadyHost";
                g.SetHostId((int)m_PartyHeaderSaveData.magic);
                m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate
                    , new NetworkManager.OriginalCommandArg(NetworkManager.execPartyCommand, cmdArg)
                    );
                m_Status = Status.WaitReadyHostCommand;
                break;
            }
            case Status.WaitReadyHostCommand:{
                // タスクチェック
                if(_IsExistTaskId(ref m_TaskId)){
                    break;
                }
                // The header is replaced with the ReadyHost result. The ready display is switched
                // on and the current party is stored with the true flag before waiting on
                // readiness.
                m_PartyHeaderSaveData = m_ExecPartyCommandArg.phsd;

                // 表示更新
                m_RecruitParty.SetUpReadyBattle(true);
                m_RecruitParty.Set(m_SelectQuestLevel, m_SelectQuest, m_PartyHeaderSaveData);

                // 現在のバーティーを更新
                g.SetCurrentPary(m_PartyHeaderSaveData, true);
                m_Status = Status.WaitReadyBattle;
                break;
            }
            case Status.WaitReadyBattle:{
                // パーティ情報の更新
                if(_ProcUpdateHost()){
                    m_RecruitParty.Set(m_SelectQuestLevel, m_SelectQuest, m_PartyHeaderSaveData, true);
                }

                // If the host-ready flag drops, the state goes to ReadyBattleError. If this
                // player's slot is gone, it goes to the slot error. When everyone is ready, the
                // loading panel switches to battle waiting. Otherwise the state stays and polls
                // again.
                if(m_PartyHeaderSaveData.IsHostReadyBattle()){
                    if(m_PartyHeaderSaveData.IsExistMySlot() == false){
                        m_Status = Status.ReadyBattleIsExistMySlotError;
                    }
                    else if(m_PartyHeaderSaveData.IsReadyBattle()){
                        m_RecruitParty.m_RaidBattleQuestPartyLoading.LoadingKind = g_RaidBattleQuestPartyLoading.Kind.WaitBattle;
                        m_Status = Status.WaitFinishReadyBattle;
                    }
                }
                else{
                    m_Status = Status.ReadyBattleError;
                }
                break;
            }
            case Status.ReadyBattleError:{
                int rettError = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_003"             // バーティ作る人エラー
                    , "$quest_rece_063"             // バトル準備に失敗しました
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(rettError != -1){
                    // The ready display is switched off before going back to recruiting, matching
                    // the state ReadyHost had set up.
                    m_RecruitParty.SetUpReadyBattle(false);
                    m_Status = Status.WaitRecruitParty;
                }
                break;
            }
            case Status.ReadyBattleIsExistMySlotError:{
                int rettError = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_003"         // バーティ作る人エラー
                    , "$quest_rece_092"         // パーティから離脱しました
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(rettError != -1){
                    m_Status = Status.RecruitPartyToEditParty;
                }
                break;
            }
            case Status.WaitFinishReadyBattle:{
                // パーティ情報の更新
                if(_ProcUpdateHost()){
                    m_RecruitParty.Set(m_SelectQuestLevel, m_SelectQuest, m_PartyHeaderSaveData, true);
                }

                // 準備完了確認
                if(m_PartyHeaderSaveData.IsFinishReadyBattle()){
                    // The host and the guest both leave through StartBattle once the party reports
                    // ready battle finished.
                    m_Status = Status.StartBattle;
                }
                break;
            }
            case Status.StartBattle:{
                // バトル開始条件
                m_bIsStartBattle = true;
                Ixrelin.Gui.GuiManager.Instance.mainMenu.BackToHomeTab();
                break;
            }
            case Status.ReadyBattleTimeOver:{
                int rettError = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_003"         // バーティ作る人エラー
                    , "$quest_rece_060"         // パーティ募集時間内に募集人員に達しませんでした
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(rettError != -1){
                    m_Status = Status.RecruitPartyToEditParty;
                }
                break;
            }
            case Status.HostIsExistMySlotError:{
                int rettError = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_003"         // バーティ作る人エラー
                    , "$quest_rece_092"         // パーティから離脱しました
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(rettError != -1){
                    m_Status = Status.RecruitPartyToEditParty;
                }
                break;
            }
            case Status.RecruitPartyToEditParty:{
                // The stamp layer is hidden, the ready display reset and the recruit panel hidden.
                // WaitHideRecruitParty then deletes the host and reopens the edit panel.
                Gui.Api.ShowHideStampButtonLayer(Gui.Api.StampLayer.Menu, false);

                m_RecruitParty.SetUpReadyBattle(false);
                m_RecruitParty.m_Product.ShowHideLayoutControl(false, false);
                m_Status = Status.WaitHideRecruitParty;
                break;
            }
            #endregion パーティ募集（パーティー作成時）
            #region 7) パーティ検索
            case Status.WaitShowSelectSearchQuest:{
                if(m_SearchQuest.m_Product.IsShowHideLoopLayoutControl(true) == false){
                    break;
                }
                // The party-id change handler runs once the search panel is fully shown, so the
                // panel reflects the current input.
                m_SearchQuest.__OnChangePartyID();
                m_Status = Status.WaitSelectSearchQuest;
                break;
            }
            case Status.WaitSelectSearchQuest:{
                Ixrelin.Gui.GuiManager.Instance.MainMenuShowIdleBackButton();
                break;
            }
            case Status.WaitHideSearchQuest:{
                // Runs once the search panel is hidden. Input that is non-empty and parses as an
                // int searches by that id and sets m_bIsUsePartyId. For example "12345" searches
                // by id, while "", "12a" or a number too large for int falls back to the level
                // mask, summon attribute mask and range filter.
                if(m_SearchQuest.m_Product.IsShowHideLoopLayoutControl(false) == false){
                    break;
                }

                // ホストを検索する
                {
                    m_ExecPartyCommandArg = new NetworkManager.ExecPartyCommandArg();
                    var cmdArg = m_ExecPartyCommandArg;

                    var inputPartyIdStr = m_SearchQuest.m_PartyIdInputInfo.GetString();
                    cmdArg.command = "FindHost";
                    m_bIsUsePartyId = false;
                    int inputPartyId;
                    if((string.IsNullOrEmpty(inputPartyIdStr) == false)
                    && int.TryParse(inputPartyIdStr, out inputPartyId)
                    ){

                        m_bIsUsePartyId = true;
                        g.SetHostId(inputPartyId);
                    }
                    else{
                        g.SetFindHostInfo(m_SearchQuest.QuestLevelMask
                            , m_SearchQuest.SummonAttributeMask
                            , (int)g.GetFindRangeFilter()
                            );

                    }
                    m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate
                        , new NetworkManager.OriginalCommandArg(NetworkManager.execPartyCommand, cmdArg)
                        );
                }

                m_Status = Status.WaitSearchQuestCommand;
                break;
            }
            case Status.WaitSearchQuestCommand:{
                // タスクチェック
                if(_IsExistTaskId(ref m_TaskId)){
                    break;
                }

                int questCount = 0;
                // The result array can hold null entries, so only non-null headers are counted.
                // For example [null, h1, null] gives 1 and shows the results; all nulls give the
                // empty message.
                for(int i = 0; i < m_ExecPartyCommandArg.phsds.Length; ++i){
                    if(m_ExecPartyCommandArg.phsds[i] == null){
                        continue;
                    }
                    ++questCount;
                }

                if(questCount == 0){
                    m_Status = Status.SearchQuestResultEmpty;
                }
                else{
                    m_SearchQuestResult.m_Product.ShowHideLayoutControl(true, false);
                    m_SearchQuestResult.Set(m_ExecPartyCommandArg.phsds);
                    // -1 means no role slot or deck is chosen. WaitHideSearchQuestResult only
                    // re-applies a role when the slot is not -1.
                    m_SelectRoleSlot = -1;
                    m_SelectRoleDeck = -1;

                    m_Status = Status.WaitShowSearchQuestResult;
                }
                break;
            }
            case Status.SearchQuestResultEmpty:{
                int retmError = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_004"         // バーティ参加者選択画面
                    , "$quest_rece_056"         // 該当するパーティはありません。
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(retmError != -1){
                    m_Status = Status.BackToSearchQuest;
                }
                break;
            }
            case Status.WaitShowSearchQuestResult:{
                if(m_SearchQuestResult.m_Product.IsShowHideLoopLayoutControl(true) == false){
                    break;
                }
                m_Status = Status.WaitSelectSearchQuestResult;
                break;
            }
            case Status.WaitSelectSearchQuestResult:{
                Ixrelin.Gui.GuiManager.Instance.MainMenuShowIdleBackButton();
                break;
            }
            case Status.BackToSearchQuest:{
                // Returning from an empty search re-shows the search panel and refreshes its deck
                // before waiting for input again.
                m_SearchQuest.m_Product.ShowHideLayoutControl(true, false);
                m_SearchQuest.UpdateDeck();
                m_Status = Status.WaitShowSelectSearchQuest;
                break;
            }
            #endregion 7) パーティ検索
            #region 8) パーティ参加
            case Status.CheckStaminaJoin:{
                // パーティ参加画面を隠す
                if(m_SearchQuestResult.m_Product.IsShowHideLoopLayoutControl(false) == false){
                    break;
                }
                if(Db.Api.IsPayStamina()){
                    m_bIsHost = false;
                    m_Status = Status.CheckStamina;
                }
                else{
                    m_Status = Status.WaitHideSearchQuestResult;
                }
                break;
            }
            case Status.WaitHideSearchQuestResult:{

                // This state shows the join panel for the chosen result. It enables role
                // selection, fills the panel from that result's header, runs the deck-change
                // handler, and re-clicks the earlier role slot when one was selected.
                m_JoinParty.m_Product.ShowHideLayoutControl(true, false);

                m_JoinParty.SetUpSelectRole(true);
                m_JoinParty.Set(m_SelectSearchQuestResult.m_PartyHeaderSaveData, false);
                m_Status = Status.WaitShowSelectPartyRole;

                m_JoinParty.__OnChangeCurrentDeck();

                if(m_SelectRoleSlot != -1){
                    _OnClickRole(m_SelectRoleSlot, false);
                }
                break;
            }
            case Status.WaitShowSelectPartyRole:{
                if(m_JoinParty.m_Product.IsShowHideLoopLayoutControl(true) == false){
                    break;
                }
                m_Status = Status.WaitSelectPartyRole;
                break;
            }
            case Status.WaitSelectPartyRole:{
                // When _ProcUpdateHost reports new party data, the join panel is refreshed and
                // role selection is set up again.
                if(_ProcUpdateHost()){
                    m_JoinParty.Set(m_PartyHeaderSaveData, true);
                    m_JoinParty.SetUpSelectRole(false);
                }

                // パーティ満員
                if((m_PartyHeaderSaveData.IsEmptyYourSlot(g.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_MAX, m_bIsUsePartyId) == false)
                || m_PartyHeaderSaveData.IsLoseHost()
                ){
                    m_Status = Status.JoinPartyFullError;
                }
                else if(m_PartyHeaderSaveData.IsStartHost()){
                    m_Status = Status.JoinPartyStartHostError;
                }
                break;
            }

            case Status.JoinPartyFullError: {
                int ret = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_004"                 // バーティ参加者選択画面
                    , "$quest_rece_044"                 // すでにパーティーが満員でした。
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(ret != -1){
                    // Both join errors go back through JoinPartyToSearchResult, which hides the
                    // join panel and searches again.
                    m_Status = Status.JoinPartyToSearchResult;
                }
                break;
            }
            case Status.JoinPartyStartHostError: {
                int ret = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_017"                 // バトル開始確認
                    , "$quest_rece_080"                 // ホストがパーティを開始しました。下記の内容でクエストを開始します
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(ret != -1){
                    m_Status = Status.JoinPartyToSearchResult;
                }
                break;
            }
            case Status.CreateJoinHostCommand:{
                // タスクチェック
                if(_IsExistTaskId(ref m_TaskId)){
                    break;
                }

                m_ExecPartyCommandArg = new NetworkManager.ExecPartyCommandArg();
                var cmdArg = m_ExecPartyCommandArg;
                cmdArg.command = "JoinHost";
                // The host id comes from the chosen result's magic. SetFindHostInfo is given the
                // selected role slot and the pay-stamina flag before the command is queued.
                g.SetHostId((int)m_SelectSearchQuestResult.m_PartyHeaderSaveData.magic);
                g.SetFindHostInfo(m_SelectRoleSlot, Db.Api.IsPayStamina());

                // When the deck needs syncing, CardDeck is listed before JoinHost in the same
                // coordinate call, and the player rebuild follows.
                if(Db.Api.IsNeedSyncCardDeck(false)){
                    m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate
                        , new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "CardDeck")
                        , new NetworkManager.OriginalCommandArg(NetworkManager.execPartyCommand, cmdArg)
                        );
                    m_TaskId = App.Api.AddMainAsyncCommand(Db.DbPartyManager.rebulidPlayer);
                }
                else{
                    m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate
                        , new NetworkManager.OriginalCommandArg(NetworkManager.execPartyCommand, cmdArg)
                        );
                }

                m_Status = Status.WaitJoinHostCommand;
                break;
            }
            case Status.WaitJoinHostCommand:{
                // タスクチェック
                if(_IsExistTaskId(ref m_TaskId)){
                    break;
                }

                // The join panel is refreshed from the JoinHost result in both outcomes. Only
                // IsJoinHost decides whether the current party is stored and waiting begins.
                m_PartyHeaderSaveData = m_ExecPartyCommandArg.phsd;
                m_JoinParty.Set(m_PartyHeaderSaveData, true);

                if(m_PartyHeaderSaveData.IsJoinHost()){
                    g.SetCurrentPary(m_PartyHeaderSaveData, false);
                    Gui.Api.ShowHideStampButtonLayer(Gui.Api.StampLayer.Menu, true);

                    m_Status = Status.WaitJoinParty;
                }
                else{
                    m_Status = Status.SelectRoleError;
                }
                break;
            }
            case Status.SelectRoleError: {
                int ret = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_004"             // バーティ参加者選択画面
                    , "$quest_rece_070"             // バーティーへの参加に失敗しました
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(ret != -1){
                    // A failed join clears the chosen slot and deck and reopens role selection in
                    // the same party.
                    m_SelectRoleSlot = -1;
                    m_SelectRoleDeck = -1;
                    m_JoinParty.SetUpSelectRole(false);
                    m_Status = Status.WaitSelectPartyRole;
                }
                break;
            }
            // Both guest waiting states share one check order. Host ready goes to
            // WaitHostReadyBattle. A host that is missing, lost or started goes to
            // HostDestroyError. A lost slot goes to the slot error. Only otherwise is this
            // player's slot status inspected.
            case Status.WaitJoinParty:
            case Status.WaitJoinPartyReady:{
                // パーティ情報の更新
                if(_ProcUpdateHost()){
                    m_JoinParty.Set(m_PartyHeaderSaveData, true);
                }

                // バトル開始お知らせ
                if(m_PartyHeaderSaveData.IsHostReadyBattle()){
                    g.SetCurrentPary(m_PartyHeaderSaveData, true);
                    m_Status = Status.WaitHostReadyBattle;
                }
                // ホストが居なくなったか解散した
                else if((m_PartyHeaderSaveData.IsJoinHost() == false)
                || m_PartyHeaderSaveData.IsLoseHost()
                || m_PartyHeaderSaveData.IsStartHost()
                ){
                    m_Status = Status.HostDestroyError;
                }
                else if(m_PartyHeaderSaveData.IsExistMySlot() == false){
                    m_Status = Status.JoinIsExistMySlotError;
                }
                else{
                    var selectSlotIndex = m_SelectRoleSlot;
                    if(selectSlotIndex != -1){
                        var readyPlayerStatus = m_PartyHeaderSaveData.GetReadyPlayerStatus(selectSlotIndex);
                        // 準備完了お知らせ
                        if(m_Status == Status.WaitJoinParty){
                            // In WaitJoinParty, a READY slot with a non-zero ready time has its
                            // deadline computed as that time in app UTC plus g.GetReadyPartyTime()
                            // seconds. With a ready time T and 60 seconds, _ToJoinReadyFlow runs
                            // from T+60s onward.
                            if((readyPlayerStatus == PartyHeaderSaveData.ReadyPlayerStatus.ReadyPlayerStatus_READY)
                            && ((ulong)0 < m_PartyHeaderSaveData.readyPartyTime[m_SelectRoleSlot])
                            ){
                                long remainTime;
                                long remainHour;
                                long remainMin;
                                bool bIsTimeUp = g_RaidBattleQuestPartyLoading.GetTimeLimit(Db.Api.GetAppUTCTimeFromTime(m_PartyHeaderSaveData.readyPartyTime[m_SelectRoleSlot]).AddSeconds(g.GetReadyPartyTime())
                                    , out remainTime
                                    , out remainHour
                                    , out remainMin
                                    );
                                if(bIsTimeUp){
                                    Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "Status.WaitJoinParty: Time Over!" : "");
                                    _ToJoinReadyFlow();
                                }
                            }
                        }
                        // パーティ準備中お知らせ
                        else if(m_Status == Status.WaitJoinPartyReady){
                            // In WaitJoinPartyReady, SetUpJoinPartyReadyCancel runs on every frame
                            // that the slot stays in OK_CANCEL.
                            if(readyPlayerStatus == PartyHeaderSaveData.ReadyPlayerStatus.ReadyPlayerStatus_OK_CANCEL){
                                m_JoinParty.SetUpJoinPartyReadyCancel();
                            }
                        }
                    }
                }
                break;
            }
            case Status.WaitHostReadyBattle:{
                // パーティ情報の更新
                if(_ProcUpdateHost()){
                    m_JoinParty.Set(m_PartyHeaderSaveData, true);
                }
                // Mirrors the host's WaitReadyBattle. If the host-ready flag drops,
                // HostReadyBattleError returns to WaitJoinParty. A lost slot gives the slot error.
                // When all are ready, the panel switches to battle waiting.
                if(m_PartyHeaderSaveData.IsHostReadyBattle()){
                    if(m_PartyHeaderSaveData.IsExistMySlot() == false){
                        m_Status = Status.JoinIsExistMySlotError;
                    }
                    else if(m_PartyHeaderSaveData.IsReadyBattle()){
                        m_JoinParty.SetUpWaitBattle();
                        m_Status = Status.WaitFinishHostReadyBattle;
                    }
                }
                else{
                    m_Status = Status.HostReadyBattleError;
                }
                break;
            }
            case Status.HostReadyBattleError: {
                int ret = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_003"         // バーティ作る人エラー
                    , "$quest_rece_063"         // バトル準備に失敗しました
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(ret != -1){
                    // After the failed-ready message, the guest stays in the party and waits
                    // again.
                    m_Status = Status.WaitJoinParty;
                }
                break;
            }
            case Status.HostDestroyError: {
                int ret = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_017"                 // バトル開始確認
                    , "$quest_rece_071"                 // ホストがパーティを解散しました
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(ret != -1){
                    m_Status = Status.JoinPartyToSearchResult;
                }
                break;
            }
            case Status.JoinIsExistMySlotError:{
                int rettError = Gui.Util.CheckMessageBox(ref m_MsgHandle
                    , "$quest_rece_017"         // バーティ作る人エラー
                    , "$quest_rece_092"         // パーティから離脱しました
                    , GuiMessageBox.Buttons.OK
                    , GuiMessageBox.Skin.RaidBattle
                    , true
                    );
                if(rettError != -1){
                    m_Status = Status.JoinPartyToSearchResult;
                }
                break;
            }
            case Status.WaitFinishHostReadyBattle:{
                // パーティ情報の更新
                if(_ProcUpdateHost()){
                    m_JoinParty.Set(m_PartyHeaderSaveData, true);
                }

                // 準備完了確認
                if(m_PartyHeaderSaveData.IsFinishReadyBattle()){
                    m_Status = Status.StartBattle;
                }
                break;
            }

            case Status.AskLeaveParty:
            case Status.AskLeaveParty2:{
                // AskLeaveParty returns straight to searching. AskLeaveParty2 sends LeaveHost for
                // the current party's magic and afterwards reopens role selection in that same
                // party.
                bool bIsAskLeaveParty = m_Status == Status.AskLeaveParty;
                if(bIsAskLeaveParty){
                    m_Status = Status.JoinPartyToSearchResult;
                }
                else{
                    m_ExecPartyCommandArg = new NetworkManager.ExecPartyCommandArg();
                    var cmdArg = m_ExecPartyCommandArg;
                    cmdArg.command = "LeaveHost";
                    g.SetHostId((int)m_PartyHeaderSaveData.magic);
                    m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate
                        , new NetworkManager.OriginalCommandArg(NetworkManager.execPartyCommand, cmdArg)
                        );
                    
                    m_Status = Status.WaitLeaveHostCommand;
                }
                break;
            }
            case Status.WaitLeaveHostCommand:{
                // タスクチェック
                if(_IsExistTaskId(ref m_TaskId)){
                    break;
                }

                // Runs after the leave task is gone. The stamp layer is hidden, the header is
                // replaced with the LeaveHost result, and role selection is re-enabled before the
                // deck handler runs.
                Gui.Api.ShowHideStampButtonLayer(Gui.Api.StampLayer.Menu, false);

                m_PartyHeaderSaveData = m_ExecPartyCommandArg.phsd;
                m_JoinParty.Set(m_PartyHeaderSaveData, true);
                m_JoinParty.SetUpSelectRole(false);
                m_Status = Status.WaitSelectPartyRole;

                m_JoinParty.__OnChangeCurrentDeck();
                break;
            }
            case Status.JoinPartyToSearchResult:{
                Gui.Api.ShowHideStampButtonLayer(Gui.Api.StampLayer.Menu, false);
                m_JoinParty.m_Product.ShowHideLayoutControl(false, false);
                // WaitHideSearchQuest queues a new FindHost with the current input, so leaving the
                // join panel shows fresh results rather than the earlier list.
                m_Status = Status.WaitHideSearchQuest;
                break;
            }
            #endregion 8) パーティ参加
        }

        // This switch runs after the transitions above. Host recruit and ready states play stamps
        // on the recruit panel's deck transforms, and guest join and ready states play them on the
        // join panel's.
        switch(m_Status){
            case Status.WaitReadyBattle:
            case Status.WaitFinishReadyBattle:
            case Status.WaitRecruitParty:{
                Gui.Api.ProcPlayStamp(m_RecruitParty.m_RaidBattleQuestCardDeckBase.m_StampTransformArray);
                break;
            }
            case Status.WaitJoinParty:
            case Status.WaitJoinPartyReady:
            case Status.WaitHostReadyBattle:
            case Status.WaitFinishHostReadyBattle:{
                Gui.Api.ProcPlayStamp(m_JoinParty.m_RaidBattleQuestCardDeckBase.m_StampTransformArray);
                break;
            }
        }
        // Runs every frame except when InitWait or the banner step in WaitShow returned early.
        _UpdateInputStatus();
    }
}
