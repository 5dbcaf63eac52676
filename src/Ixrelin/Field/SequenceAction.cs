/*
 * Plays the presentation for each kind of zone sequence action as a Unity coroutine, and looks up
 * the character spec and model key shown for a gadget's battle. execSequenceAction reads the
 * current and next action from ZoneActionSequenceExecutor and branches on the current action's
 * type. Each branch then runs a small state machine whose position is the integer step held in
 * Ixrelin.Zone.Api's state info, not a local variable. Every loop iteration reads that step, does
 * that step's work, moves the step on with StateInfoStepNext or SetStateInfoStep, and yields one
 * frame, until a final step ends the coroutine with yield break. GetViewModelCharaSpec builds on
 * GetViewBattleCharaSpec and turns its result into a ConfigSheet2 key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Effect;
using Ixrelin.Gui;
using Ixrelin.Zone;
using Ixrelin.Party;
using Ixrelin.Script;
using Ixrelin.Network;
using Ixrelin.Sound;

namespace Ixrelin.Field
{
    /// <summary>
    /// Every member that does work is static; the constructor is empty, and callers use the lookups
    /// and the coroutine without keeping an instance.
    /// </summary>
    public class SequenceAction
    {
        /// <summary>
        /// Lookup from the three GuiFieldMenu mode names accepted in a DisplayText action's sound
        /// field to the integers 0, 1 and 2, which are switched on below. It stays null until the
        /// first DisplayText action runs, is built then, and is reused for later actions.
        /// </summary>
        static private Dictionary<string, int> roKey2ValueRegionMapType;

        public SequenceAction ()
        {

        }

        /// <summary>
        /// Finds a gadget's battle character spec in two stages. First it picks an action sequence
        /// name: for a boss gadget it takes the boss record's title or its description, depending
        /// on one bit of the boss save flags; for any other gadget it takes the area battle
        /// sequence. Then it takes that sequence's last battle action and, only when that action is
        /// a battle, returns Tag0 of the LevelSheet record keyed by the action's icon field. It
        /// returns string.Empty when the action is not a battle.
        /// </summary>
        public static string GetViewBattleCharaSpec( string gadgetName )
        {
            string charaSpec = string.Empty;
            string actionSequenceName = string.Empty;

            bool isRecordTime;
            // A non-empty id selects the boss branch. The out value isRecordTime is not read
            // anywhere in this method.
            string bossColosseumId = Api.GetBossName( gadgetName, out isRecordTime );
            if ( ! string.IsNullOrEmpty( bossColosseumId ) )
            {
                RecordSheet7.SheetRecord elemBossColosseumBg = RecordSheet7.Find( bossColosseumId );
                Ixrelin.Db.DbManager.BossSaveData saveData = Api.GetBossSaveData( bossColosseumId );
                // Bit 0x20000 clear picks the record's title as the sequence name, and bit set
                // picks its description. With flags 0x00001 the title is used; with 0x20001 the
                // description is used.
                if ( ( saveData.bossFlag & 0x20000u ) == 0 )
                {
                    actionSequenceName = elemBossColosseumBg.GetTitle();
                }
                else
                {
                    actionSequenceName = elemBossColosseumBg.GetDescription();
                }
            }
            else
            {
                // Gadgets without a boss id use the area battle sequence registered for that
                // gadget.
                actionSequenceName = Api.GetActionSequenceAreaBattle( gadgetName );
            }
            
            // The chosen sequence name resolves to its last battle action. That action is wrapped
            // together with the gadget name so that IsBattle and GetElementAction can be queried
            // on it.
            string actionName = Api.GetLastBattleAction( actionSequenceName );
            ActionInfo actionInfo = new ActionInfo( gadgetName, actionName );

            if ( actionInfo.IsBattle() )
            {
                // The element action's icon field is used here as the LevelSheet lookup key, and
                // the record's Tag0 becomes the returned spec.
                LevelSheet.LevelRecord elemBattleAction = LevelSheet.Find( actionInfo.GetElementAction().GetIcon() );
                charaSpec = elemBattleAction.GetTag0();
            }

            return charaSpec;
        }
        /// <summary>
        /// Maps a gadget to a model key by passing GetViewBattleCharaSpec's result to ConfigSheet2
        /// and returning that record's key. An empty battle spec short-circuits to string.Empty,
        /// and then no sheet lookup is made.
        /// </summary>
        public static string GetViewModelCharaSpec( string gadgetName )
        {
            string viewBattleCharaSpec = SequenceAction.GetViewBattleCharaSpec( gadgetName );
            string viewModelCharaSpec = string.Empty;
            if ( ! string.IsNullOrEmpty( viewBattleCharaSpec ) ) 
            {         
                ConfigSheet2.Record elemViewBattleChara = ConfigSheet2.Find( viewBattleCharaSpec );
                viewModelCharaSpec = elemViewBattleChara.GetKey();
            }

            return viewModelCharaSpec;
        }

        /// <summary>
        /// States of the field reward presentation, cast to and from the int step in the zone state
        /// info. Transitions use SetStateInfoStep with explicit targets, so steps are not always
        /// visited in order. The chest states, LoadSpec to PlayMotionWait and FadeIn to
        /// UnloadSpecWait, are skipped for reward types that show no chest, and Switch is entered
        /// again after each reward is shown.
        /// </summary>
        private enum StepFieldReward
        {
            CheckPlayMotion = 0,
            LoadSpec,
            LoadSpecWait,
            PlayMotion,
            PlayMotionOpenWait,
            PlayMotionWait,
            Init,           
            Switch,
            BonusKey,
            BonusKeyWait,
            CardLoad,
            CardLoadWait,
            Card,
            CardWait,
            EquipmentLoad,
            EquipmentLoadWait,
            Equipment,
            EquipmentWait,
            ItemLoad,
            ItemLoadWait,
            Item,
            ItemWait,
            CheckLoop,
            CheckUnloadSpec,
            FadeIn,
            FadeInWait,
            RemoveActor,
            RemoveActorWait,
            UnloadSpec,
            UnloadSpecWait,
            Finish,
        }

        /// <summary>
        /// States of the HitBoss branch, cast from the zone step: move the region map to the boss
        /// gadget, release the boss icon's hold, wait half a second, then end.
        /// </summary>
        private enum StepHitBoss
        {
            MoveRegionMap = 0,
            ShowBossIcon,
            ShowBossIconWait,
            HideWait,
            End,
        }

        #region execSequenceAction
        /// <summary>
        /// Coroutine that plays the presentation for the current sequence action and finishes once
        /// that action's last step is reached. Most branches loop forever, yield one frame per pass
        /// and leave only through yield break; because the loop has no reachable end, C# sees no
        /// fall-through into the next case label. The two string arguments are not read. Types that
        /// merely break, and types with no case here, reach the final yield and end after one
        /// frame.
        /// </summary>
        public static IEnumerator execSequenceAction( string arg1, string arg2 )
        {
            // These two calls run before any branch, whatever the action type: billboards are
            // hidden and the top-level delayed loading icon is removed.
            Ixrelin.Gui.Api.ShowHideBillboard( false );

            Ixrelin.Gui.Api.RemoveDelayLoadingIcon(NowLoadingManager.Layer.TopLevel, "TopLevel");

            // Both actions are read once, at start. nextAction is used only by the field reward
            // FadeIn step, where null means that no action follows.
            ActionInfo currentAction = ZoneActionSequenceExecutor.Instance.GetCurrentAction();
            ActionInfo nextAction    = ZoneActionSequenceExecutor.Instance.GetNextAction();

            // Locals declared inside a case survive across frames because they belong to the
            // coroutine. The progress marker, however, is the shared zone step, so any change to
            // that step from elsewhere also moves these state machines.
            switch ( currentAction.ActionType )
            {
                case ActionInfo.Type.Sequence_Move:
                {
                    while ( true )
                    {
                        int process = Ixrelin.Zone.Api.GetStateInfo().step;
                        switch ( process )
                        {
                            case 0 :
                            {
                                // Step 0 only advances. Step 1 then waits for the NPC manager to
                                // report step 0, and that ends the move.
                                Ixrelin.Zone.Api.StateInfoStepNext();
                                break;
                            }

                            case 1 :
                            {
                                if ( FieldManager.Instance.npcManager.GetStep() == 0 )
                                {
                                    yield break;
                                }
                                break;
                            }
                        }

                        // Yielding null resumes on the next frame, so each step's condition is
                        // checked once per frame.
                        yield return null;
                    }
                }
                
                case ActionInfo.Type.Sequence_Reward:
                {
                    while ( true )
                    {
                        // Read every frame because step 1 waits for the camera sequence to reach a
                        // Reward action before it starts the result screen.
                        ActionInfo currentActionCamera = ZoneActionSequenceExecutor.Instance.GetCurrentActionCamera();
                        int process = Ixrelin.Zone.Api.GetStateInfo().step;
                        switch ( process )
                        {
                            case 0 :
                            {
                                // Step 0 switches the field menu to ViewAdvantage and calls
                                // OnReward on the local player's first actor. That actor is
                                // expected to be a FieldPlayerActor; with the as-cast, any other
                                // type gives null.
                                Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.ViewAdvantage, true );
                                AppActor actor = Ixrelin.App.Api.FindAppActor( Db.Api.GetPlayerName() );
                                FieldPlayerActor fieldPlayer = actor.actors[0] as FieldPlayerActor;
                                fieldPlayer.OnReward();
                                Ixrelin.Zone.Api.StateInfoStepNext();
                                break;
                            }

                            case 1 :
                            {
                                // Until the camera's current action is also a Reward, the step
                                // stays at 1 and no music starts.
                                if ( currentActionCamera.ActionType == ActionInfo.Type.Sequence_Reward ) 
                                {
                                    DbManager.BackupReward backup = Db.Api.GetBackupReward();
                                    // Compares only the first ranking record, where both lists hold one. A
                                    // higher score than the backup plays the rank-up jingle on its own BGM layer.
                                    if ( backup.weeklyRanking.myRecords.Count > 0 && DbManager.Instance.WeeklyRanking.myRecords.Count > 0 && backup.weeklyRanking.myRecords[0].score < DbManager.Instance.WeeklyRanking.myRecords[0].score )
                                    {
                                        // The rank-up jingle plays on the step-result layer,
                                        // separate from the result music, so the two can sound at
                                        // once.
                                        Sound.Api.PlayBgm(Sound.BgmManager.BgmLayer.Bgm_StepResult, Api.GetResidentString("StepResultBgmRankUp", "jingle_ranking" ), 500, 1.0f);
                                    }
                                    // The default result track comes from a resident string. A
                                    // non-empty deck-specific result BGM, found below, replaces
                                    // it.
                                    string bgmName = Api.GetResidentString("StepResultBgm", "music_prepro_result" );
                                    int deckIndex = Db.Api.GetCurrentCardDeck();
                                    // A non-zero current job adds 12 to the deck index before the
                                    // BGM lookup. Deck 3 with a job set becomes 15; with job 0,
                                    // deck 3 stays 3.
                                    if(Db.Api.GetParameter(DbManager.ParameterType.Current_Job) != 0)
                                    {
                                        deckIndex += 12;
                                    }
                                    string battleBgmResourceId = Battle.BattleUtility.GetResultBgmNamePure(deckIndex);
                                    if ( ! string.IsNullOrEmpty( battleBgmResourceId ) )
                                    {
                                        bgmName = battleBgmResourceId;
                                    }
                                    // The result music uses the battle layer while any jingle uses
                                    // the step-result layer, which is why step 3 stops both.
                                    Sound.Api.PlayBgm(Sound.BgmManager.BgmLayer.Bgm_Battle, bgmName, 500, 1.0f);
                                    Ixrelin.Gui.Api.StartStepResult();
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                }
                                break;
                            }

                            // Step 2 does nothing here. The loop stays on it until the step value
                            // is set to 3 from outside this coroutine.
                            case 2 :
                            {
                                break;
                            }

                            case 3 :
                            {
                                // Both layers fade out with the same 500 value that was passed to
                                // PlayBgm when they started.
                                Sound.Api.StopBgm(Sound.BgmManager.BgmLayer.Bgm_Battle, 500);
                                Sound.Api.StopBgm(Sound.BgmManager.BgmLayer.Bgm_StepResult, 500);
                                yield break;
                            }
                        }

                        yield return null;
                    }
                }

                case ActionInfo.Type.Sequence_AutoClip :
                {
                    while ( true )
                    {
                        int process = Ixrelin.Zone.Api.GetStateInfo().step;
                        switch ( process )
                        {
                            case 0 :
                            {
                                // The clip id comes from the action's icon field, but a non-empty
                                // name field is treated as a term id, and its term string replaces
                                // the icon value. When both fields are set, the term string wins.
                                string termDefineId = currentAction.GetElementAction().GetName();
                                string autoClipId = currentAction.GetElementAction().GetIcon();
                                if ( ! string.IsNullOrEmpty( termDefineId ) )
                                {
                                    autoClipId = Ixrelin.App.Api.GetTermString( termDefineId, null );
                                }
                                // An empty clip id ends the coroutine at once, before the menu
                                // mode or the camera is touched.
                                if ( string.IsNullOrEmpty( autoClipId ) ) 
                                {
                                    yield break;
                                }

                                // Step 0 waits, without advancing, until the action index is no
                                // greater than the action camera index. With action index 4 and
                                // camera index 3, the step stays at 0 for that frame.
                                if ( Ixrelin.Zone.Api.GetActionIndex() <= Ixrelin.Zone.Api.GetActionCameraIndex() )
                                {
                                    Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.ViewAdvantage, true );
                                    FieldManager.Instance.fieldCameraController.SetupIdleCamera();
                                    // The clip record's two text fields are handed to the auto
                                    // clip GUI; the idle camera is set up in the same frame.
                                    StringValueSheet.StringValueRecord elemAutoClip = StringValueSheet.Find( autoClipId );
                                    Ixrelin.Gui.Api.CreateAutoClip( elemAutoClip.GetText1(), elemAutoClip.GetText2() );
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                }
                                break;
                            }

                            case 1 :
                            {
                                // Step 1 waits for the auto clip GUI to report that it has
                                // finished; step 2 then ends the coroutine.
                                if ( Ixrelin.Gui.Api.IsAutoClipFinish() )
                                {
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                }
                                break;
                            }  

                            case 2 :
                            {
                                yield break;
                            }
                        }

                        yield return null;
                    }
                }

                case ActionInfo.Type.Sequence_GlobalCounterBillbord :
                {
                    while ( true )
                    {
                        int process = Ixrelin.Zone.Api.GetStateInfo().step;
                        switch ( process )
                        {
                            case 0 :
                            {
                                // Creates the billboard from the action's icon value. Step 1 ends
                                // the coroutine as soon as the billboard GUI reports that it has
                                // finished.
                                Ixrelin.Gui.Api.CreateGlobalCounterBillboard( currentAction.GetElementAction().GetIcon() );
                                Ixrelin.Zone.Api.StateInfoStepNext();
                                break;
                            }

                            case 1 :
                            {
                                if ( Ixrelin.Gui.Api.IsGlobalCounterBillboardFinish() )
                                {
                                    yield break;
                                }
                                break;
                            }  
                        }

                        yield return null;
                    }
                }

                // Moves the region map to a locked route's icon, waits, plays the unlock effect
                // and sound, clears a bit in the route's save flags, waits again, and then shows
                // the unlock route GUI until it finishes. Both timed pauses read their lengths
                // from resident floats with 0.5 second defaults.
                case ActionInfo.Type.Sequence_RouteUnlock :
                case ActionInfo.Type.Sequence_SelfRouteUnlock :
                {
                    // Declared outside the loop so they persist between frames. move is built on
                    // the first frame of step 0; pool and routeInfo are set there as well and
                    // reused in step 2.
                    int routeIndex = 0;
                    MoveRegionMap move = null;   
                    DbManager.StatePoolSaveData pool = null;
                    Ixrelin.Common.PreciseTime timer = new Ixrelin.Common.PreciseTime();
                    GuiFieldMenu.RouteInfo routeInfo = null;
                    Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.MapAdvantage, true );

                    while ( true )
                    {
                        int process = Ixrelin.Zone.Api.GetStateInfo().step;
                        switch ( process )
                        {
                            case 0 :
                            {
                                // A null move means step 0 has not set up the map movement yet, so
                                // it acts as the first-frame flag.
                                if ( move == null )
                                {
                                    string routeName = string.Empty;	
                                    if ( currentAction.ActionType == ActionInfo.Type.Sequence_RouteUnlock )
                                    {
                                        // RouteUnlock derives the server target id from the action
                                        // cost. Cost 8203 gives routeIndex 3, and target id 3 + 96
                                        // + 1 = 100, which is then mapped to a route name.
                                        // SelfRouteUnlock instead names the route directly in its
                                        // icon field.
                                        int serverUniqueIndex = currentAction.GetElementAction().GetCost();
                                        routeIndex = serverUniqueIndex - 8200;
                                        routeName = Api.GetGadgetRouteNameFromServerTargetId( (uint)( routeIndex + 96 + 1 ) );
                                    }
                                    else
                                    {
                                        routeName = currentAction.GetElementAction().GetIcon();
                                    }
                                    pool = Api.GetStatePoolSaveData(routeName);

                                    routeInfo = Ixrelin.Gui.Api.GetFieldMenu().FindRouteInfo(routeName);
                                    // The lock icon's local position is divided component by
                                    // component by the field menu's base scale. With position
                                    // (200, 100, 0) and base scale (2, 2, 1), the move target is
                                    // (100, 50, 0).
                                    Vector3 pos = routeInfo.lockIcon.transform.localPosition;
                                    Vector3 baseScale = Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale();
                                    Vector3 invBaseScale = new Vector3(1.0f / baseScale.x, 1.0f / baseScale.y, 1.0f / baseScale.z);
                                    pos.Scale( invBaseScale );
                                    // The maximum move time comes from a resident float that
                                    // defaults to 1.0 and is passed together with the menu's
                                    // current MapScale.
                                    move = new MoveRegionMap( pos, Api.GetResidentFloat("UnlockMoveRegionMapMaxTime", 1.0f), Gui.Api.GetFieldMenu().MapScale );
                                }
                                else if ( move.IsEnd() ) 
                                {
                                    // When the move ends, the timer restarts so that step 1
                                    // measures its pause from this frame.
                                    timer = new Ixrelin.Common.PreciseTime();
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                }

                                // Update runs on every step 0 frame, including the frame that
                                // creates the move and the frame that sees it end.
                                move.Update( App.Api.GetPreciseTime() );

                                break;
                            }

                            case 1 :
                            {
                                // Adds each frame's precise time to the timer. Once the total
                                // exceeds the resident delay, 0.5 by default, the effect step
                                // runs.
                                timer += App.Api.GetPreciseTime();
                                if ( timer.GetSecond() > Api.GetResidentFloat("UnlockMoveRegionMap2CreateEffectTime", 0.5f) ) 
                                {
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                }
                                break;
                            }

                            case 2 :
                            {
                                // The lock icon's world position is projected through the GUI
                                // camera into viewport coordinates, where 0 to 1 spans the screen,
                                // because CreateMenuEffect takes a screen-relative point.
                                Vector3 wPos = routeInfo.lockIcon.gameObject.transform.position;
                                Vector3 vRet = GuiManager.Instance.GetCamera().WorldToViewportPoint( wPos );

                                Effect.Api.CreateMenuEffect( Effect.Constants.MenuEffectResident.m_lootrock_001, new Vector2( vRet.x, vRet.y ) );
                                Sound.Api.CreateSound( Sound.SoundManager.SoundCategory.Gui, Sound.Api.GetSoundResourceName("Resident"), "system_se_lock_release", 1.0f, 0, 0, false, -1, 1.0f );
                                // Clears only bit 0x40000 of the route's local flags and keeps
                                // every other bit, so flags 0x40001 become 0x00001.
                                // RefreshStatePool is called after that change.
                                pool.localFlag &= ~0x40000u;
                                Ixrelin.Gui.Api.RefreshStatePool();

                                timer = new Ixrelin.Common.PreciseTime();
                                Ixrelin.Zone.Api.StateInfoStepNext();
                                break;
                            }

                            case 3 :
                            {
                                timer += App.Api.GetPreciseTime();
                                // Second pause, from a resident float that defaults to 0.5, before
                                // the unlock route GUI is created. Step 4 then waits for that GUI
                                // to finish.
                                if ( timer.GetSecond() > Api.GetResidentFloat("UnlockCreateEffect2CreateGuiTime", 0.5f) ) 
                                {
                                    Gui.Api.CreateUnlockRoute();
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                }
                                break;
                            }

                            case 4 :
                            {
                                // The coroutine ends as soon as the unlock route GUI reports that
                                // it has finished.
                                if ( Gui.Api.IsUnlockRouteFinish() )
                                {
                                    yield break;
                                }
                                break;
                            }
                        }

                        yield return null;
                    }
                }

                // Shows the rewards stored for the current server sequence index. FieldReward and
                // ArrivalReward first load a treasure chest model and play its open motion, then
                // remove and unload the chest at the end. The self and daily mission variants show
                // only the reward GUIs.
                case ActionInfo.Type.Sequence_FieldReward :
                case ActionInfo.Type.Sequence_SelfFieldReward :
                case ActionInfo.Type.Sequence_DailyMissionReward :
                case ActionInfo.Type.Sequence_ArrivalReward :
                {
                    // For a daily mission reward in co-op, a co-op battle end fade is added unless
                    // a fade with that name already exists, so only one such fade instance is
                    // created.
                    if ( currentAction.ActionType == ActionInfo.Type.Sequence_DailyMissionReward && Api.IsCoop() && !Ixrelin.Gui.Api.IsExistFade(Resident.sc_CoopBattleEndFade) )
                    {
                        Ixrelin.Gui.Api.AddFadeInstance( Resident.sc_CoopBattleEndFade, FadeManager.FadeLayer.FadeLayer_3D, 0f, 0f, 0f, 1.0f, 1.0f, 0f, false, 0 );
                    }
                    // These lists are filled once in the Init step and then drained by the display
                    // steps; as coroutine locals they keep their contents between frames.
                    GuiAtlasData imageManager = null;
                    
                    // id is shared by several steps. CardLoad and EquipmentLoad set it from an
                    // image id, ItemLoad sets it to the region index, and EquipmentWait reads it
                    // back to fetch the atlas.
                    int    id             = 0;
                    List<string> cardImageIdList  = new List<string>();
                    List<string> cardDisplayNameList  = new List<string>();
                    List<GuiFieldRewardItem.ItemInfo> bonusKeyList    = new List<GuiFieldRewardItem.ItemInfo>();             
                    List<GuiFieldRewardItem.ItemInfo> itemList    = new List<GuiFieldRewardItem.ItemInfo>();                   
                    List<string> equipmentList    = new List<string>();                   
                    // Chest model spec. It is chosen below, before the state machine starts, and
                    // LoadSpec, the chest instance and UnloadSpec all use this same value.
                    string tresureSpec = "fa1101";
                
                    int rarity = 0;
                    // The server sequence index selects which temporary reward record is shown.
                    uint step = Db.Api.GetServerSequenceIndex();

                    DbManager.TemporarySaveData temporarySaveData = Db.Api.GetTemporarySaveData();
                    DbManager.TemporaryRewardSaveData rewardSaveData = temporarySaveData.rewardSaveData[step];
                
                    {
                        // Finds the highest rarity rank among all reward items. Ranks 0, 2 and 1
                        // give 2; with no items it stays 0.
                        for ( int i = 0; i < rewardSaveData.items.Length; i++ )
                        {
                            DbManager.TemporaryRewardItem item = rewardSaveData.items[i];
                            if ( item.core.rarityRank > rarity )
                            {
                                rarity = (int)item.core.rarityRank;
                            }
                        }
                    }

                    bool findSpecialModel = false;
                    {
                        // A special model overrides rarity. The first item with a positive id
                        // whose datasheet id starts with 'e' picks fa1104 and stops the scan. An
                        // iCrystal item picks fa1103 but lets the scan continue, so a later 'e'
                        // item still wins. Items whose id is not above 0 change nothing.
                        for ( int i = 0; i < rewardSaveData.items.Length; i++ )
                        {
                            DbManager.TemporaryRewardItem item = rewardSaveData.items[i];
                            string datasheetId = Api.GetItemId2DahasheetStringId( item.core.itemId );
                            if ( item.core.itemId > 0 )
                            {
                                if ( datasheetId[0] == 'e' )
                                {
                                    tresureSpec = "fa1104";
                                    findSpecialModel = true;
                                    break;
                                }
                                else if ( datasheetId == "iCrystal" ) //クリスタル
                                {
                                    tresureSpec = "fa1103";
                                    findSpecialModel = true;
                                }
                            }
                        }
                    }

                    // Without a special model, rarity 0 or 1 keeps fa1101 and any higher rarity
                    // uses fa1102. Rarity 2 from the scan above gives fa1102.
                    if ( ! findSpecialModel )
                    {
                        switch (rarity)
                        {
                        case 0:
                            tresureSpec = "fa1101";
                            break;
                        case 1:
                            tresureSpec = "fa1101";
                            break;
                        default:
                            tresureSpec = "fa1102";
                            break;
                        }
                    }

                    // Loader task id, used for both the spec load and the later unload. Once the
                    // task id no longer exists, the load or unload has finished.
                    uint task    = 0;
                    while ( true )
                    {
                        // The zone step is read as a StepFieldReward, so every transition in this
                        // branch uses SetStateInfoStep with an explicit target instead of
                        // StateInfoStepNext.
                        switch ( ( (StepFieldReward)Ixrelin.Zone.Api.GetStateInfo().step ) )
                        {
                            case StepFieldReward.CheckPlayMotion :
                            {
                                // Only FieldReward and ArrivalReward show the treasure chest. The
                                // self and daily mission variants go straight to Init and, later,
                                // skip the chest fade, removal and unload.
                                if ( currentAction.ActionType == ActionInfo.Type.Sequence_FieldReward || currentAction.ActionType == ActionInfo.Type.Sequence_ArrivalReward )
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.LoadSpec );
                                }
                                else
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Init );
                                }
                                break;
                            }

                            case StepFieldReward.LoadSpec :
                            {
                                // Starts loading the chest spec and keeps the task id for the wait
                                // step.
                                task = Loader.Api.LoadCharaSpec( tresureSpec );
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.LoadSpecWait );
                                break;
                            }
                            case StepFieldReward.LoadSpecWait :
                            {
                                // Once the load task is gone, the chest instance is requested
                                // under the name tresure, which later steps use to find and remove
                                // it.
                                if ( ! App.Api.IsExistTaskId( task ) )
                                {
                                    GameInstanceManager.CreateInstanceArg argChara = new GameInstanceManager.CreateInstanceArg();
                                    argChara.resource = tresureSpec;
                                    argChara.callback = App.AppManager._i.appActorManager.delegateCreateActor;		

                                    delegateCreateActorArg option = new delegateCreateActorArg();
                                    option.spec = tresureSpec;
                                    option.mode = ActorMode.ActorMode_FIELD;
                                    option.fieldType = FieldControllerType.FieldControllerType_TRESURE;
                                    option.cinemaType = CinemaControllerType.CinemaControllerType_NONE;
                                    option.battleType = BattleControllerType.BattleControllerType_NONE;
                                    option.talkType = TalkControllerType.TalkControllerType_NONE;

                                    PositionMarkerManager.SRT start = Api.FindPositionMarker("MoveStart");
                                    PositionMarkerManager.SRT end   = Api.FindPositionMarker("MoveEnd");
                                    // The chest stands at the MoveStart marker and turns around
                                    // the vertical axis only, to face MoveEnd. Start (0,0,0) and
                                    // end (5,0,0) give direction (1,0,0) and a yaw of 90 degrees;
                                    // pitch and roll are forced to 0.
                                    Vector3 start2end_dir = end.position - start.position;
                                    start2end_dir.Normalize();

                                    option.pos = start.position;
                                    option.rot = new Vector3( 0.0f, Quaternion.LookRotation( start2end_dir ).eulerAngles.y, 0.0f );

                                    argChara.callbacktag = option;
                                    App.Api.CreateCharaInstanceCommand( "tresure", argChara );

                                    AppActor playerActor = App.Api.FindAppActor( Db.Api.GetPlayerName() );
                                    FieldPlayerActor fieldPlayerActor = playerActor.actors[0] as FieldPlayerActor;
                                    // The player's position is reset in the same frame that the
                                    // chest is requested.
                                    fieldPlayerActor.ResetPosition();
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.PlayMotion );
                                }
                                break;
                            }

                            case StepFieldReward.PlayMotion :
                            {
                                // Switches to ViewAdvantage, starts the player's open motion and
                                // sets up the chest-open camera, all in one frame.
                                Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.ViewAdvantage, true );
                                
                                {
                                    AppActor playerActor = App.Api.FindAppActor( Db.Api.GetPlayerName() );
                                    FieldPlayerActor fieldPlayerActor = playerActor.actors[0] as FieldPlayerActor;
                                    fieldPlayerActor.OnTresureOpen();
                                }
                                
                                FieldManager.Instance.fieldCameraController.SetupTresureOpen();
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.PlayMotionOpenWait );
                                break;
                            }
                            case StepFieldReward.PlayMotionOpenWait :
                            {
                                AppActor playerActor = App.Api.FindAppActor( Db.Api.GetPlayerName() );
                                FieldPlayerActor fieldPlayerActor = playerActor.actors[0] as FieldPlayerActor;
                                // The chest starts opening only when the player's state machine
                                // reaches TresureOpenSit2Open, which keeps the two animations in
                                // step.
                                if ( fieldPlayerActor.GetFsmState() == FieldActorFsm.State.TresureOpenSit2Open )
                                {
                                    AppActor tresureActor = App.Api.FindAppActor( "tresure" );
                                    TresureActor fieldTresureActor = tresureActor.actors[0] as TresureActor;
                                    fieldTresureActor.OnOpen0();
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.PlayMotionWait );
                                }
                                break;
                            }
                            case StepFieldReward.PlayMotionWait :
                            {
                                AppActor playerActor = App.Api.FindAppActor( Db.Api.GetPlayerName() );
                                FieldPlayerActor fieldPlayerActor = playerActor.actors[0] as FieldPlayerActor;
                                // Rewards are collected only after the player has settled into
                                // TresureOpenIdle.
                                if ( fieldPlayerActor.GetFsmState() == FieldActorFsm.State.TresureOpenIdle )
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Init );
                                }
                                break;
                            }
    
                            case StepFieldReward.Init :
                            {
                                // Sorts each reward into a display list. Items with id 0 or 1 are
                                // ignored. The id is looked up in four sheets, and the first hit,
                                // in the order item, card, job, equipment, decides the list. Cards
                                // and jobs both go to the card lists as an image id paired with a
                                // display name; equipment goes in by key.
                                ushort dailyMissionClearStep = ushort.MaxValue;
                                
                                foreach ( var item in rewardSaveData.items ) 
                                {
                                    if ( item.core.itemId > 1u )
                                    {
                                        string itemStringId       = string.Empty;
                                        itemStringId = Api.GetItemId2DahasheetStringId( item.core.itemId );
                                        StringRecordSheet.StringRecord  elemItem = StringRecordSheet.Find( itemStringId );
                                        ItemSheet12.ItemRecord          elemCard = ItemSheet12.Find( itemStringId );
                                        RecordSheet9.Record             elemJob  = RecordSheet9.Find( itemStringId );
                                        HashedSheet.HashedRecord        elemEquipment = HashedSheet.Find( itemStringId );
                                        // In a daily mission reward, the first bonus key records
                                        // its step, and any later item with that step is skipped.
                                        // With items key(step 3), other(step 3), other(step 5),
                                        // only the step 5 item joins itemList. Since the check
                                        // starts from ushort.MaxValue, items whose step is 65535
                                        // are skipped even before a key is seen.
                                        if ( item.core.step == dailyMissionClearStep )
                                        {
                                            continue;
                                        }

                                        if ( elemItem != null )
                                        {
                                            GuiFieldRewardItem.ItemInfo itemInfo = new GuiFieldRewardItem.ItemInfo();
                                            itemInfo.itemName = elemItem.GetRecordId(); 
                                            itemInfo.itemCount = (int)item.core.itemCount;

                                            // Only a daily mission reward treats iBonusKey this
                                            // way; in every other reward type a bonus key is shown
                                            // as an ordinary item.
                                            if ( itemInfo.itemName == "iBonusKey" && currentAction.ActionType == ActionInfo.Type.Sequence_DailyMissionReward )
                                            {
                                                dailyMissionClearStep = item.core.step;
                                                bonusKeyList.Add( itemInfo );
                                            }
                                            else
                                            {
                                                itemList.Add( itemInfo );
                                            }
                                        }
                                        else if ( elemCard != null )
                                        {
                                            cardImageIdList.Add( elemCard.GetValueString3() );
                                            // A card's display name is its GUI text followed by
                                            // the class string from MailItem.getCardClassString.
                                            cardDisplayNameList.Add( Gui.Util.GetGuiText( elemCard.GetValueString2() ).GetText() + DbManager.MailItem.getCardClassString( elemCard ) );
                                        }
                                        else if ( elemJob != null ) 
                                        {
                                            cardImageIdList.Add( elemJob.GetName() );
                                            cardDisplayNameList.Add( Gui.Util.GetGuiText( elemJob.GetSoundName() ).GetText() );
                                        }
                                        else if ( elemEquipment != null )
                                        {
                                            equipmentList.Add( elemEquipment.GetKey() );
                                        }
                                    }
                                }

                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Switch );
                                break;
                            }

                            // Picks the next kind of reward to show, in a fixed priority: bonus
                            // keys, equipment, cards, then items. Each display state removes what
                            // it showed and returns here, so this repeats until every list is
                            // empty and then goes to CheckUnloadSpec. One key, two cards and one
                            // item are shown as key, card, card, item.
                            case StepFieldReward.Switch :
                            {
                                if ( bonusKeyList.Count > 0 )
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.BonusKey );
                                }
                                else if ( equipmentList.Count > 0 )
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.EquipmentLoad );
                                }
                                else if ( cardImageIdList.Count > 0 )
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.CardLoad );
                                }
                                else if ( itemList.Count > 0 )
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.ItemLoad );
                                }
                                else
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.CheckUnloadSpec );
                                }
                                break;
                            }

                            case StepFieldReward.BonusKey :
                            {
                                // All bonus keys are shown in one display with their counts
                                // summed, so keys of 2 and 3 give a single display of 5.
                                int keyCount = 0;
                                foreach ( GuiFieldRewardItem.ItemInfo itemInfo in bonusKeyList )
                                {
                                    keyCount += itemInfo.itemCount;
                                }
                                Ixrelin.Gui.Api.CreateDailyMissionClear( keyCount );
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.BonusKeyWait );
                                break;
                            }
                            case  StepFieldReward.BonusKeyWait :
                            {
                                if ( Ixrelin.Gui.Api.IsDailyMissionClearFinish() )
                                {
                                    // Empties the whole list once the display finishes, so that
                                    // Switch moves on to the other kinds.
                                    for ( int i = bonusKeyList.Count - 1; i >= 0; i-- )
                                    {
                                        bonusKeyList.RemoveAt( i );
                                    }
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Switch );
                                }
                               
                                break;
                            }

                            case StepFieldReward.CardLoad :
                            {
                                // Makes a new atlas loader for each card. The card image id loses
                                // its first three characters and the remainder must parse as an
                                // int, so abc0042 gives id 42. int.Parse throws FormatException
                                // when the remainder is not numeric.
                                imageManager = new GuiAtlasData( "___Image", GuiAtlasData.Kind.CardImage );
                                string imageId = cardImageIdList[0];
                                imageId = imageId.Remove( 0, 3 );
                                id = int.Parse( imageId );

                                imageManager.LoadResource( id );
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.CardLoadWait );
                                break;
                            }
                            case StepFieldReward.CardLoadWait :
                            {
                                // CreateInstance is called only after IsLoaded is true, because &&
                                // stops at the first false. The step moves on only when the atlas
                                // is also non-null.
                                if ( imageManager.IsLoaded() && imageManager.CreateInstance() )
                                {
                                    UIAtlas atlas = imageManager.GetAtlas();
                                    if ( atlas != null )
                                    {
                                        Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Card );
                                    }
                                }
                                break;
                            }
                            case StepFieldReward.Card :
                            {
                                // The card GUI is created before any atlas is assigned; CardWait
                                // fills it in once GetProduct finds it.
                                Ixrelin.Gui.Api.CreateFieldRewardCard();
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.CardWait );
                                break;
                            }
                            case StepFieldReward.CardWait :
                            {
                                // While the card GUI exists, its atlas and text are set every
                                // frame from the front of the two card lists.
                                GuiFieldRewardCard cmp = GuiManager.Instance.GetProduct<GuiFieldRewardCard>();                        
                                if ( cmp != null ) 
                                {
                                    UIAtlas atlas = imageManager.GetAtlas();
                                    cmp.atlas = atlas;
                                    cmp.cardTextId = cardDisplayNameList[0];
                                }
                                if ( Ixrelin.Gui.Api.IsFieldRewardCardFinish() )
                                {
                                    // When the card GUI finishes, the atlas is unloaded and the
                                    // front entries of both card lists are removed together, which
                                    // keeps image ids and names paired.
                                    imageManager.UnLoadResource();
                                    cardImageIdList.RemoveAt( 0 );
                                    cardDisplayNameList.RemoveAt( 0 );
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Switch );
                                }
                                break;
                            }

                            case StepFieldReward.EquipmentLoad :
                            {
                                // Equipment icons are loaded through the GUI card manager, keyed
                                // by the icon id with its first three characters removed, parsed
                                // the same way as a card id.
                                HashedSheet.HashedRecord elemEquipment = HashedSheet.Find( equipmentList[0] );
                                string imageId = elemEquipment.GetIcon();
                                imageId = imageId.Remove( 0, 3 );
                                id = int.Parse( imageId );

                                Ixrelin.Gui.GuiManager.Instance.cardManager.LoadRequest( id );
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.EquipmentLoadWait );
                                break;
                            }
                            case StepFieldReward.EquipmentLoadWait :
                            {
                                // Waits until the card manager reports that the requested icon has
                                // been created.
                                if ( Ixrelin.Gui.GuiManager.Instance.cardManager.IsCreated() )
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Equipment );
                                }
                                break;
                            }
                            case StepFieldReward.Equipment :
                            {
                                // Equipment and items share the field reward item GUI.
                                Ixrelin.Gui.Api.CreateFieldRewardItem();
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.EquipmentWait );
                                break;
                            }
                            case StepFieldReward.EquipmentWait :
                            {
                                // For equipment the item GUI gets item null and equipmentId set to
                                // the front equipment key. The atlas is fetched by the id set in
                                // EquipmentLoad.
                                GuiFieldRewardItem cmp = GuiManager.Instance.GetProduct<GuiFieldRewardItem>();
                                if ( cmp != null ) 
                                {
                                    cmp.atlas = Ixrelin.Gui.GuiManager.Instance.cardManager.GetAtlas( id );
                                    cmp.item = null;
                                    cmp.equipmentId = equipmentList[0];
                                }
                                if ( Ixrelin.Gui.Api.IsFieldRewardItemFinish() )
                                {
                                    // Removes the equipment just shown; nothing is unloaded from
                                    // the card manager in this step.
                                    equipmentList.RemoveAt( 0 );
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Switch );
                                }
                                break;
                            }

                            case StepFieldReward.ItemLoad :
                            {
                                // Only items whose first int value is 4 or 11 load a management
                                // icon atlas, keyed by the current region index. Other items use
                                // no atlas, and the wait step passes at once for them.
                                imageManager = null;
                                
                                StringRecordSheet.StringRecord elemItem = StringRecordSheet.Find( itemList[0].itemName );
                                if ( elemItem.GetIntValue1() == 4 || elemItem.GetIntValue1() == 11 )
                                {
                                    imageManager = new GuiAtlasData( "___Image", GuiAtlasData.Kind.ManagementIcon );
                                }
                                id = Ixrelin.Db.Api.GetRegion();

                                if ( imageManager != null ) 
                                {
                                    imageManager.LoadResource( id );
                                }
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.ItemLoadWait );
                                break;
                            }
                            case StepFieldReward.ItemLoadWait :
                            {
                                bool isLoaded = false;
                                // With no atlas to load, isLoaded is true at once. Otherwise the
                                // same IsLoaded, CreateInstance and non-null atlas checks as for
                                // cards apply.
                                if( imageManager != null )
                                {
                                    if ( imageManager.IsLoaded() && imageManager.CreateInstance() )
                                    {
                                        UIAtlas atlas = imageManager.GetAtlas();
                                        if ( atlas != null )
                                        {
                                            isLoaded = true;
                                        }
                                    }
                                }else
                                {
                                    isLoaded = true;
                                }
                                if(isLoaded)
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Item );
                                }
                                break;
                            }
                            case StepFieldReward.Item :
                            {
                                Ixrelin.Gui.Api.CreateFieldRewardItem();
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.ItemWait );
                                break;
                            }
                            case StepFieldReward.ItemWait :
                            {
                                // The atlas is null for items that loaded none. The front item is
                                // assigned to the GUI every frame while the GUI exists.
                                GuiFieldRewardItem cmp = GuiManager.Instance.GetProduct<GuiFieldRewardItem>();
                                if ( cmp != null ) 
                                {  
                                    UIAtlas atlas = null;
                                    if ( imageManager != null )
                                    {
                                        atlas = imageManager.GetAtlas();
                                    }
                                    cmp.atlas = atlas;
                                    cmp.item = itemList[0];
                                }
                                if ( Ixrelin.Gui.Api.IsFieldRewardItemFinish() )
                                {
                                    // Unloads only when an atlas was made, then drops the front
                                    // item and returns to Switch.
                                    if ( imageManager != null )
                                    {
                                        imageManager.UnLoadResource();
                                    }
                                    itemList.RemoveAt( 0 );
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Switch );
                                }
                                break;
                            }

                            case StepFieldReward.CheckUnloadSpec :
                            {
                                // Only the chest-showing types fade, remove the chest and unload
                                // it; the other types finish here, with all lists already empty.
                                if ( currentAction.ActionType == ActionInfo.Type.Sequence_FieldReward || currentAction.ActionType == ActionInfo.Type.Sequence_ArrivalReward )
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.FadeIn );
                                }
                                else
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Finish );
                                }
                                break;
                            }

                            case StepFieldReward.FadeIn :
                            {
                                // A fade is forced when a next action exists and is not an
                                // idle-start type. The fade runs when it is forced or when the
                                // action's stars value is not 0. With no next action and stars 0,
                                // the chest is removed with no fade.
                                bool forceFadeIn = false;
                                if ( nextAction != null ) 
                                {
                                    forceFadeIn = ! ActionInfo.IsIdleStart( nextAction.ActionType );
                                }
                                if ( forceFadeIn || currentAction.GetElementAction().GetStars() != 0 )
                                {
                                    // The forced flag is passed on to StartActionEndFadeIn, and
                                    // FadeInWait then waits for the fade to end.
                                    Ixrelin.Zone.Api.StartActionEndFadeIn( forceFadeIn );
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.FadeInWait );
                                }
                                else
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.RemoveActor );
                                }
                                break;
                            }

                            case StepFieldReward.FadeInWait :
                            {
                                // Waits until the action end fade no longer reports that it is
                                // fading.
                                if ( ! Ixrelin.Zone.Api.IsFadingActionEndFade() )
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.RemoveActor );
                                }
                                break; 
                            }

                            case StepFieldReward.RemoveActor :
                            {
                                // Removes the chest instance by the name it was created under; no
                                // callback tag is passed.
                                GameInstanceManager.RemoveInstanceArg argChara = new GameInstanceManager.RemoveInstanceArg();
                                argChara.callback = App.AppManager._i.appActorManager.delegateRemoveActor;		
                                argChara.callbacktag = null;
                                App.Api.RemoveCharaInstanceCommand( "tresure", argChara );

                                if ( currentAction.ActionType == ActionInfo.Type.Sequence_FieldReward || currentAction.ActionType == ActionInfo.Type.Sequence_ArrivalReward )
                                { 
                                    AppActor playerActor = App.Api.FindAppActor( Db.Api.GetPlayerName() );
                                    FieldPlayerActor fieldPlayerActor = playerActor.actors[0] as FieldPlayerActor;
                                    // The player leaves the chest-open state and the camera goes
                                    // back to the idle setup.
                                    fieldPlayerActor.OnTresureOpenEnd();
                                    FieldManager.Instance.fieldCameraController.SetupIdleCamera();
                                }
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.RemoveActorWait );
                                break;
                            }

                            case StepFieldReward.RemoveActorWait :
                            {
                                // Passes straight through, so the unload starts one frame after
                                // the removal command.
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.UnloadSpec );
                                break;
                            }

                            case StepFieldReward.UnloadSpec :
                            {
                                // Unloads the same spec that LoadSpec loaded, reusing task for the
                                // wait.
                                task = Loader.Api.UnLoadCharaSpec( tresureSpec );
                                Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.UnloadSpecWait );
                                break;
                            }
                            case StepFieldReward.UnloadSpecWait :
                            {
                                if ( ! App.Api.IsExistTaskId( task ) )
                                {
                                    Ixrelin.Zone.Api.SetStateInfoStep( (int)StepFieldReward.Finish );
                                }
                                break;
                            }

                            case StepFieldReward.Finish :
                            {
                                yield break;
                            }
                        }
                        
                        yield return null;
                    }
                }

                case ActionInfo.Type.Sequence_ReplaceBattle :
                {
                    // This type has no presentation and ends at once.
                    yield break;
                }

                // Moves the map to a hidden boss gadget and puts the player on caution with the
                // hidden boss camera. After a further delay it releases the boss icon's hold on
                // that gadget and on every gadget listed with it in a boss's hidden hit or miss
                // lists.
                case ActionInfo.Type.Sequence_HiddenBoss :
                {
                    MoveRegionMap move = null;
                    DbManager.StatePoolSaveData pool = null;
                    {
                        Ixrelin.Common.PreciseTime timer = new Ixrelin.Common.PreciseTime();
                        Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.ViewFull, true );

                        {
                            GuiFieldMenu.GadgetInfo info = null; 
                            AppActor playerActor = App.Api.FindAppActor( Db.Api.GetPlayerName() );
                            FieldPlayerActor fieldPlayerActor = playerActor.actors[0] as FieldPlayerActor;
                                
                            while ( true )
                            {
                                int process = Ixrelin.Zone.Api.GetStateInfo().step;
                                switch ( process )
                                {
                                    case 0 :
                                    {
                                        if ( move == null )
                                        {
                                            ActionInfo currentActionCamera = Ixrelin.Zone.Api.GetCurrentActionCamera();
                                            // Unlike most branches, the cost is read from the
                                            // current camera action, not from currentAction. Cost
                                            // 370005 gives index 5 and target id 6.
                                            int serverUniqueIndex = currentActionCamera.GetElementAction().GetCost();
                                            int index = serverUniqueIndex - 370000;
                                            string gadgetName = Api.GetGadgetRouteNameFromServerTargetId( (uint)( index + 1 ) );
                                            pool = Api.GetStatePoolSaveData( gadgetName );
                                            info = Gui.Api.GetFieldMenu().FindGadgetInfo( gadgetName );
                                            Vector3 pos = info.m_Obj.transform.localPosition;
                                            Vector3 baseScale = Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale();
                                            Vector3 invBaseScale = new Vector3(1.0f / baseScale.x, 1.0f / baseScale.y, 1.0f / baseScale.z);
                                            pos.Scale( invBaseScale );
                                            move = new MoveRegionMap( pos, 1.0f, Gui.Api.GetFieldMenu().MapScale );
                                        }
                                        else if ( move.IsEnd() ) 
                                        {
                                            timer = new Ixrelin.Common.PreciseTime();  
                                            // When the move ends the timer restarts, the player
                                            // goes into caution and the hidden boss camera is set
                                            // up.
                                            fieldPlayerActor.OnCaution();         
                                            FieldManager.Instance.fieldCameraController.SetupHiddenBoss();      
                                            Ixrelin.Zone.Api.StateInfoStepNext();
                                        }

                                        move.Update( App.Api.GetPreciseTime() );

                                        break;
                                    }

                                    case 1 :
                                    {
                                        timer += App.Api.GetPreciseTime();
                                        // Step 1 waits 0.5 seconds.
                                        if ( timer.GetSecond() > 0.5f ) 
                                        {
                                            Ixrelin.Zone.Api.StateInfoStepNext();
                                        }
                                        break;
                                    }

                                    case 2 :
                                    {
                                        // Restarts the timer so that step 3's wait does not
                                        // include step 1's half second.
                                        timer = new Ixrelin.Common.PreciseTime();
                                        Ixrelin.Zone.Api.StateInfoStepNext();
                                        break;
                                    }

                                    case 3 :
                                    {
                                        timer += App.Api.GetPreciseTime();
                                        // HiddenBossTime comes from a resident float, 3.0 by
                                        // default; the icon holds are cleared only after it
                                        // passes.
                                        if ( timer.GetSecond() > Api.GetResidentFloat("HiddenBossTime", 3.0f ) ) 
                                        {
                                            Ixrelin.Gui.Api.RefreshStatePool();
                                            info.GetAroundIcon( GuiFieldMenu.GadgetInfo.IconLayer.Boss ).Hold = false;

                                            // The gadget's name is turned back into a server
                                            // target id so the region's boss save data can be
                                            // searched. The ushort cast keeps only the low 16
                                            // bits.
                                            ushort targetId                       = (ushort)Api.GetServerTargetIdFromGadgetRouteName( info.m_strName );
                                            DbManager.RegionSaveData regionSaveData = Ixrelin.Db.Api.GetRegionSaveData();
                                            // For each boss whose step is 4, the hidden hit and
                                            // miss gadget ids are merged into a set, which drops
                                            // duplicates. When this gadget's id is in the set,
                                            // every non-zero id in it has its boss icon Hold
                                            // cleared too. Hit {5, 7} and miss {7, 0} give {5, 7,
                                            // 0}, so gadgets 5 and 7 are released.
                                            for ( int i = 0; i < regionSaveData.boss.Length; i++ )
                                            {
                                                HashSet<ushort> targetIdList = new HashSet<ushort>();
                                                DbManager.BossSaveData bossSaveData = regionSaveData.boss[i];
                                                if ( bossSaveData.step == 4 )
                                                {
                                                    foreach ( ushort id in bossSaveData.hiddenHitGadget )
                                                    {
                                                        targetIdList.Add( id );
                                                    }
                                                    foreach ( ushort id in bossSaveData.hiddenMissGadget )
                                                    {
                                                        targetIdList.Add( id );
                                                    }

                                                    if ( targetIdList.Contains( targetId ) )
                                                    {
                                                        foreach ( ushort tempId in targetIdList )
                                                        {
                                                            if ( tempId > 0 )
                                                            {
                                                                string gadgetName = Api.GetGadgetRouteNameFromServerTargetId( tempId );
                                                                GuiFieldMenu.GadgetInfo tempInfo = Ixrelin.Gui.Api.GetFieldMenu().FindGadgetInfo( gadgetName );
                                                                tempInfo.GetAroundIcon( GuiFieldMenu.GadgetInfo.IconLayer.Boss ).Hold = false;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            Ixrelin.Zone.Api.StateInfoStepNext();
                                        }

                                        break;
                                    }

                                    case 4 :
                                    {
                                        yield break;
                                    }
                                }

                                yield return null;
                            }
                        }
                    }
                }

                // Puts the player into idle at once and moves the map to the missed gadget. It
                // then ends the player's caution, restores the idle camera and shows the miss boss
                // display until that display finishes.
                case ActionInfo.Type.Sequence_MissBoss :
                {
                    MoveRegionMap move = null;
                    DbManager.StatePoolSaveData pool = null;
                    {
                        Ixrelin.Common.PreciseTime timer = new Ixrelin.Common.PreciseTime();
                        Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.ViewFull, true );

                        {
                            GuiFieldMenu.GadgetInfo info = null;                            
                            AppActor playerActor = App.Api.FindAppActor( Db.Api.GetPlayerName() );
                            FieldPlayerActor fieldPlayerActor = playerActor.actors[0] as FieldPlayerActor;
                            fieldPlayerActor.OnIdle();

                            while ( true )
                            {
                                int process = Ixrelin.Zone.Api.GetStateInfo().step;
                                switch ( process )
                                {
                                    case 0 :
                                    {
                                        if ( move == null )
                                        {
                                            ActionInfo currentActionCamera = Ixrelin.Zone.Api.GetCurrentActionCamera();
                                            // Same derivation from the camera action's cost as
                                            // HiddenBoss, with base 370192: cost 370200 gives
                                            // index 8 and target id 9.
                                            int serverUniqueIndex = currentActionCamera.GetElementAction().GetCost();
                                            int index = serverUniqueIndex - 370192;
                                            string gadgetName = Api.GetGadgetRouteNameFromServerTargetId( (uint)( index + 1 ) );
                                            pool = Api.GetStatePoolSaveData( gadgetName );
                                            info = Gui.Api.GetFieldMenu().FindGadgetInfo( gadgetName );
                                            Vector3 pos = info.m_Obj.transform.localPosition;
                                            Vector3 baseScale = Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale();
                                            Vector3 invBaseScale = new Vector3(1.0f / baseScale.x, 1.0f / baseScale.y, 1.0f / baseScale.z);
                                            pos.Scale( invBaseScale );
                                            move = new MoveRegionMap( pos, 1.0f, Gui.Api.GetFieldMenu().MapScale );
                                        }
                                        else if ( move.IsEnd() ) 
                                        {
                                            fieldPlayerActor.OnCautionEnd();         
                                            FieldManager.Instance.fieldCameraController.SetupIdleCamera();      
                                            // The miss display is created in the same frame the
                                            // move ends; step 1 waits for it to finish.
                                            Ixrelin.Gui.Api.CreateMissBossDisply();
                                            Ixrelin.Zone.Api.StateInfoStepNext();
                                        }

                                        move.Update( App.Api.GetPreciseTime() );

                                        break;
                                    }

                                    case 1 :
                                    {
                                        if ( Ixrelin.Gui.Api.IsMissBossDisplyFinish() )
                                        {
                                            Ixrelin.Zone.Api.StateInfoStepNext();
                                        }
                                        break;
                                    }

                                    case 2 :
                                    {
                                        yield break;
                                    }
                                }

                                yield return null;
                            }
                        }
                    }
                }

                case ActionInfo.Type.Sequence_HitBoss :
                    {
                        MoveRegionMap move = null;
                        DbManager.StatePoolSaveData pool = null;
                        {
                            Ixrelin.Common.PreciseTime timer = new Ixrelin.Common.PreciseTime();
                            Ixrelin.Gui.Api.SetFieldMenuMode(GuiFieldMenu.Mode.MapAdvantage, true);

                            {
                                GuiFieldMenu.GadgetInfo info = null;
                                {
                                    AppActor playerActor = App.Api.FindAppActor(Db.Api.GetPlayerName());
                                    FieldPlayerActor fieldPlayerActor = playerActor.actors[0] as FieldPlayerActor;
                                }

                                // The target gadget comes from currentAction's cost with base
                                // 370096, so cost 370100 gives index 4 and target id 5. The name
                                // is resolved once, before the loop.
                                int startServerUniqueIndex = 370096;
                                if (currentAction.ActionType == ActionInfo.Type.Sequence_HitBossVisibleModel)
                                {
                                    startServerUniqueIndex = 370288;
                                }

                                int serverUniqueIndex = currentAction.GetElementAction().GetCost();
                                int index = serverUniqueIndex - startServerUniqueIndex;

                                string gadgetName = Api.GetGadgetRouteNameFromServerTargetId((uint)(index + 1));
                                while (true)
                                {
                                    switch ((StepHitBoss)Ixrelin.Zone.Api.GetStateInfo().step)
                                    {
                                        case StepHitBoss.MoveRegionMap:
                                            {
                                                if (move == null)
                                                {
                                                    pool = Api.GetStatePoolSaveData(gadgetName);
                                                    info = Gui.Api.GetFieldMenu().FindGadgetInfo(gadgetName);
                                                    Vector3 pos = info.m_Obj.transform.localPosition;
                                                    Vector3 baseScale = Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale();
                                                    Vector3 invBaseScale = new Vector3(1.0f / baseScale.x, 1.0f / baseScale.y, 1.0f / baseScale.z);
                                                    pos.Scale(invBaseScale);
                                                    move = new MoveRegionMap(pos, 1.0f, Gui.Api.GetFieldMenu().MapScale);
                                                }
                                                else if (move.IsEnd())
                                                {
                                                    // Once the move has ended, the timer, which started
                                                    // when this case was entered, collects frame time
                                                    // here; more than 0.5 seconds moves on. Update keeps
                                                    // running on these frames.
                                                    timer += App.Api.GetPreciseTime();
                                                    if (timer.GetSecond() > 0.5f)
                                                    {
                                                        Ixrelin.Zone.Api.SetStateInfoStep((int)StepHitBoss.ShowBossIcon);
                                                    }
                                                }

                                                move.Update(App.Api.GetPreciseTime());
                                                break;
                                            }

                                        case StepHitBoss.ShowBossIcon:
                                            {
                                                // Refreshes the state pool, clears Hold on the
                                                // gadget's boss icon, then restarts the timer for
                                                // the half-second wait before End.
                                                Gui.Api.RefreshStatePool();
                                                info.GetAroundIcon(GuiFieldMenu.GadgetInfo.IconLayer.Boss).Hold = false;
                                                timer = new Ixrelin.Common.PreciseTime();

                                                Ixrelin.Zone.Api.SetStateInfoStep((int)StepHitBoss.ShowBossIconWait);
                                                break;
                                            }
                                        case StepHitBoss.ShowBossIconWait:
                                            {
                                                timer += App.Api.GetPreciseTime();
                                                if (timer.GetSecond() > 0.5f)
                                                {
                                                    Ixrelin.Zone.Api.SetStateInfoStep((int)StepHitBoss.End);
                                                }

                                                break;
                                            }
                                        case StepHitBoss.End:
                                            {
                                                yield break;
                                            }
                                    }

                                    yield return null;
                                }
                            }
                        }
                    }

                // These two types do nothing in this method.
                case ActionInfo.Type.Sequence_HitBossVisibleModel :
                case ActionInfo.Type.Sequence_AppearBoss :
                    break;

                // Waits at least three seconds and until the background manager is stable. It then
                // clears the teleport camera layer, zeroes the teleport target and activates the
                // target gadget's mapset.
                case ActionInfo.Type.Sequence_Telepo :
                {
                    DbManager.TemporarySaveData telepoSaveData = Ixrelin.Db.Api.GetTemporarySaveData();
                    string targetName = Api.GetTargetGadgetName();
                    // The target gadget's record is looked up once, before the wait, and used in
                    // step 2.
                    RecordSheet10.DataRecord telepoGadget = RecordSheet10.Find( targetName );

                    {
                        // Unlike the other timers here, this one starts at 3.0 and counts down.
                        PreciseTime timer = new PreciseTime(3.0f);
                        // The fade is added only when FieldManager holds no teleport fade effect
                        // handle.
                        if (FieldManager.Instance.telepoFadeEffectHandle == null)
                        {
                            string actionChangeFadeName = ZoneActionSequenceExecutor.sc_telepoRestartChangeFadeName;
                            Ixrelin.Gui.Api.AddFadeInstance(actionChangeFadeName,
                                                                FadeManager.FadeLayer.FadeLayer_3D,
                                                                1.0f, 1.0f, 1.0f, 1.0f,
                                                                1.0f, 0f, false, 0);
                        }
                        while (true)
                        {
                            int process = Ixrelin.Zone.Api.GetStateInfo().step;
                            switch (process)
                            {
                                case 0:
                                    {
                                        Ixrelin.Zone.Api.StateInfoStepNext();
                                        break;
                                    }

                                case 1:
                                    {
                                        timer -= App.Api.GetPreciseTime();
                                        // Both conditions must hold in the same frame. If the
                                        // timer has run out but the background is not yet stable,
                                        // the step keeps waiting while the timer goes further
                                        // below zero.
                                        if (timer.Get() < 0 && Api.IsStableBgManager())
                                        {
                                            Ixrelin.Zone.Api.StateInfoStepNext();
                                        }
                                        break;
                                    }
                                case 2:
                                    {
                                        FieldManager.Instance.fieldCameraController.ClearCameraSequenceLayer(FieldCameraController.CameraSequenceLayer.Telepo);

                                        // The teleport target id is cleared before the new field
                                        // is activated, and the coroutine ends in that same frame.
                                        FieldManager.Instance.TelepoTargetId = 0;
                                        Api.SetActiveField(Api.GetGadgetMapset(telepoGadget, null));
                                        yield break;
                                    }
                            }

                            yield return null;
                        }
                    }
                }

                case ActionInfo.Type.Sequence_IgnoreBattle :
                {
                    {
                        // The effect and the sound start once, as soon as this case is entered,
                        // before step 0 sets up the camera and the player's ignore-battle
                        // behaviour.
                        AppActor playerActor = App.Api.FindAppActor( Db.Api.GetPlayerName() );
                        FieldPlayerActor fieldPlayerActor = playerActor.actors[0] as FieldPlayerActor;
                        Ixrelin.Effect.Api.EffectHandle effectHandle = Ixrelin.Effect.Api.CreateInstance(
                            new Ixrelin.Effect.Api.CreateInstanceArg
                        {
                            m_strResourceName = Ixrelin.Effect.Api.GetResourceName( Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty ),
                            m_strSubResource = "dision_001"
                        });
                        Sound.Api.CreateSound( Sound.SoundManager.SoundCategory.Gui, 
                            Sound.Api.GetSoundResourceName("Resident"),
                            "system_se_dision", 1.0f, 0, 0, false, -1, 1.0f );

                        while ( true )
                        {
                            int process = Ixrelin.Zone.Api.GetStateInfo().step;
                            switch ( process )
                            {
                                case 0 :
                                {
                                    FieldManager.Instance.fieldCameraController.SetupIgnoreBattle();	

                                    fieldPlayerActor.OnIgnoreBattle();
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                    break;
                                }

                                case 1 :
                                {
                                    // Step 1 waits for the player's state machine to return to
                                    // Idle.
                                    if ( fieldPlayerActor.GetFsmState() == FieldActorFsm.State.Idle )
                                    {
                                        Ixrelin.Zone.Api.StateInfoStepNext();
                                    }
                                    break;
                                }

                                case 2 :
                                {
                                    yield break;
                                }
                            }

                            yield return null;
                        }
                    }
                }

                // The co-op quest reception and item exchange only create their GUI and end at
                // once, without waiting for it.
                case ActionInfo.Type.Sequence_CoopBattleQuest :
                    Ixrelin.Party.Api.CreateQuestReception();
                    yield break;

                case ActionInfo.Type.Sequence_CoopBattleItem :
                    Ixrelin.Party.Api.CreateItemExchange();
                    yield break;

                case ActionInfo.Type.Sequence_CoopActionSequence :
                {
                    uint task = 0;
                    while (true)
                    {
                        var step = Ixrelin.Zone.Api.GetStateInfo().step;
                        switch (step)
                        {
                            case 0:
                                // Step 0 waits for a stable background and no change-mapset fade
                                // before it queues the coordinate network command.
                                if (Api.IsStableBgManager() && !Ixrelin.Gui.Api.IsExistFade(Ixrelin.Zone.ZoneActionSequenceExecutor.c_ChangeMapsetFadeInstanceName))
                                {
                                    task = Ixrelin.App.Api.AddMainAsyncCommand(NetworkManager.execCommandCoordinate, "CoopActionSequence");
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                }
                                break;

                            case 1:
                                // Step 1 waits until the queued task id no longer exists, then
                                // step 2 ends the coroutine.
                                if (!Ixrelin.App.Api.IsExistTaskId(task))
                                {
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                }
                                break;

                            case 2:
                                yield break;
                        }
                        yield return null;
                    }
                }
                // Waits for the same stable background and no-fade condition, then ends; it starts
                // nothing itself.
                case ActionInfo.Type.Sequence_CoopChangeMapsetWrapper:
                {
                    while (true)
                    {
                        var step = Ixrelin.Zone.Api.GetStateInfo().step;
                        switch (step)
                        {
                            case 0:
                                if (Api.IsStableBgManager() && !Ixrelin.Gui.Api.IsExistFade(Ixrelin.Zone.ZoneActionSequenceExecutor.c_ChangeMapsetFadeInstanceName))
                                {
                                    yield break;
                                }
                                break;
                        }
                        yield return null;
                    }
                }

                // Moves the map to the gadget named in the icon field, or to the current gadget
                // when that field is empty, and ends 0.5 seconds after the move finishes.
                case ActionInfo.Type.Sequence_RegionMapForcus :
                {
                    MoveRegionMap move = null;
                    DbManager.StatePoolSaveData pool = null;
                    {
                        // The timer starts at 0 and grows only after the move has ended.
                        Ixrelin.Common.PreciseTime timer = new Ixrelin.Common.PreciseTime(0);
                        Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.MapAdvantage, true );
                        {
                            GuiFieldMenu.GadgetInfo info = null;
                            {
                                string gadgetName = currentAction.GetElementAction().GetIcon();
                                if ( string.IsNullOrEmpty( gadgetName ) )
                                {
                                    gadgetName = Api.GetCurrentGadgetName();
                                }
                                while ( true )
                                {
                                    int process = Ixrelin.Zone.Api.GetStateInfo().step;
                                    switch ( process )
                                    {
                                        case 0 :
                                        {
                                            if ( move == null )
                                            {
                                                pool = Api.GetStatePoolSaveData( gadgetName );
                                                info = Gui.Api.GetFieldMenu().FindGadgetInfo( gadgetName );
                                                Vector3 pos = info.m_Obj.transform.localPosition;
                                                Vector3 baseScale = Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale();
                                                Vector3 invBaseScale = new Vector3(1.0f / baseScale.x, 1.0f / baseScale.y, 1.0f / baseScale.z);
                                                pos.Scale( invBaseScale );
                                                move = new MoveRegionMap( pos, 1.0f, Gui.Api.GetFieldMenu().MapScale );
                                            }
                                            else if ( move.IsEnd() ) 
                                            {
                                                timer += App.Api.GetPreciseTime();
                                                if ( timer.GetSecond() > 0.5f )
                                                {
                                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                                }
                                            }

                                            move.Update( App.Api.GetPreciseTime() );

                                            break;
                                        }

                                        case 1 :
                                        {
                                            yield break;
                                        }
                                    }

                                    yield return null;
                                }
                            }
                        }
                    }
                }

                // Moves the map to the goal gadget given by the cost with base 370384; cost 370390
                // gives target id 7. After a further 0.5 seconds it clears Hold on the gadget's
                // Goal icon layer and ends.
                case ActionInfo.Type.Sequence_VisibleGoal :
                {
                    MoveRegionMap move = null;
                    DbManager.StatePoolSaveData pool = null;
                    {
                        Ixrelin.Common.PreciseTime timer = new Ixrelin.Common.PreciseTime();
                        Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.MapAdvantage, true );
                        {
                            GuiFieldMenu.GadgetInfo info = null;
                            int startServerUniqueIndex = 370384;
                            int serverUniqueIndex = currentAction.GetElementAction().GetCost();
                            int index = serverUniqueIndex - startServerUniqueIndex;
                            {
                                string gadgetName = Api.GetGadgetRouteNameFromServerTargetId( (uint)( index + 1 ) );
                                while ( true )
                                {
                                    int process = Ixrelin.Zone.Api.GetStateInfo().step;
                                    switch ( process )
                                    {
                                        case 0 :
                                        {
                                            if ( move == null )
                                            {
                                                pool = Api.GetStatePoolSaveData( gadgetName );
                                                info = Gui.Api.GetFieldMenu().FindGadgetInfo( gadgetName );
                                                Vector3 pos = info.m_Obj.transform.localPosition;
                                                Vector3 baseScale = Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale();
                                                Vector3 invBaseScale = new Vector3(1.0f / baseScale.x, 1.0f / baseScale.y, 1.0f / baseScale.z);
                                                pos.Scale( invBaseScale );
                                                move = new MoveRegionMap( pos, 1.0f, Gui.Api.GetFieldMenu().MapScale );
                                            }
                                            else if ( move.IsEnd() ) 
                                            {
                                                // The timer counts only after the move is done, and
                                                // Update still runs on every frame.
                                                timer += App.Api.GetPreciseTime();
                                                if ( timer.GetSecond() > 0.5f ) 
                                                {
                                                    Gui.Api.RefreshStatePool();
                                                    info.GetAroundIcon( GuiFieldMenu.GadgetInfo.IconLayer.Goal ).Hold = false;
                                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                                }
                                            }

                                            move.Update( App.Api.GetPreciseTime() );

                                            break;
                                        }

                                        case 1 :
                                        {
                                            yield break;
                                        }
                                    }

                                    yield return null;
                                }
                            }
                        }
                    }
                }

                // Same flow as VisibleGoal, with base 370672 and the ElementInfluence icon layer.
                // Cost 370672 gives index 0 and target id 1.
                case ActionInfo.Type.Sequence_VisibleElementInfluence :
                {
                    MoveRegionMap move = null;
                    DbManager.StatePoolSaveData pool = null;
                    {
                        Ixrelin.Common.PreciseTime timer = new Ixrelin.Common.PreciseTime();
                        Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.MapAdvantage, true );
                        {
                            GuiFieldMenu.GadgetInfo info = null;
                            int startServerUniqueIndex = 370672;
                            int serverUniqueIndex = currentAction.GetElementAction().GetCost();
                            int index = serverUniqueIndex - startServerUniqueIndex;
                            {
                                string gadgetName = Api.GetGadgetRouteNameFromServerTargetId( (uint)( index + 1 ) );
                                while ( true )
                                {
                                    int process = Ixrelin.Zone.Api.GetStateInfo().step;
                                    switch ( process )
                                    {
                                        case 0 :
                                        {
                                            if ( move == null )
                                            {
                                                pool = Api.GetStatePoolSaveData( gadgetName );
                                                info = Gui.Api.GetFieldMenu().FindGadgetInfo( gadgetName );
                                                Vector3 pos = info.m_Obj.transform.localPosition;
                                                Vector3 baseScale = Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale();
                                                Vector3 invBaseScale = new Vector3(1.0f / baseScale.x, 1.0f / baseScale.y, 1.0f / baseScale.z);
                                                pos.Scale( invBaseScale );
                                                move = new MoveRegionMap( pos, 1.0f, Gui.Api.GetFieldMenu().MapScale );
                                            }
                                            else if ( move.IsEnd() ) 
                                            {
                                                timer += App.Api.GetPreciseTime();
                                                if ( timer.GetSecond() > 0.5f ) 
                                                {
                                                    Gui.Api.RefreshStatePool();
                                                    info.GetAroundIcon( GuiFieldMenu.GadgetInfo.IconLayer.ElementInfluence ).Hold = false;
                                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                                }
                                            }

                                            move.Update( App.Api.GetPreciseTime() );

                                            break;
                                        }

                                        case 1 :
                                        {
                                            yield break;
                                        }
                                    }

                                    yield return null;
                                }
                            }
                        }
                    }
                }
                // Optionally moves the map to one look-at gadget and waits 0.5 seconds. It then
                // shows the RegionMapIcon around icon on each listed gadget.
                case ActionInfo.Type.Sequence_VisibleRegionMapIcon :
                case ActionInfo.Type.Sequence_SelfVisibleRegionMapIcon :
                {
                    MoveRegionMap move = null;
                    {
                        Ixrelin.Common.PreciseTime timer = new Ixrelin.Common.PreciseTime();
                        Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.MapAdvantage, true );
                        {
                            GuiFieldMenu.GadgetInfo infoLookat = null; 
                            List<string> gadgetNames = new List<string>();
                            {
                                string lookatGadgetName = string.Empty;

                                if ( currentAction.ActionType == ActionInfo.Type.Sequence_VisibleRegionMapIcon )
                                {
                                    // The plain variant names one gadget from the cost with base
                                    // 370480, used both as the only list entry and as the move
                                    // target. Cost 370481 gives target id 2.
                                    int startServerUniqueIndex = 370480;
                                    int serverUniqueIndex = currentAction.GetElementAction().GetCost();
                                    int index = serverUniqueIndex - startServerUniqueIndex;
                                    string tempName = Api.GetGadgetRouteNameFromServerTargetId( (uint)( index + 1 ) );
                                    gadgetNames.Add( tempName );
                                    lookatGadgetName = tempName;
                                }
                                else if ( currentAction.ActionType == ActionInfo.Type.Sequence_SelfVisibleRegionMapIcon )
                                {
                                    // The self variant takes up to six gadget names from six
                                    // fields of the action record, skipping empty ones, and takes
                                    // the move target from its description field.
                                    string[] names = 
                                    {
                                        currentAction.GetElementAction().GetName(),
                                        currentAction.GetElementAction().GetTooltip(),
                                        currentAction.GetElementAction().GetCategory(),
                                        currentAction.GetElementAction().GetGroup(),
                                        currentAction.GetElementAction().GetSound(),
                                        currentAction.GetElementAction().GetEffect()
                                    };
                                    for ( int i = 0; i < names.Length; i++ )
                                    {
                                        if ( ! string.IsNullOrEmpty( names[i] ) )
                                        {
                                            gadgetNames.Add( names[i] );
                                        }
                                    }

                                    lookatGadgetName = currentAction.GetElementAction().GetDescription();
                                }


                                // Without a look-at name no gadget info is fetched, and step 0
                                // advances at once.
                                if ( ! string.IsNullOrEmpty( lookatGadgetName ) )
                                {
                                    infoLookat = Gui.Api.GetFieldMenu().FindGadgetInfo( lookatGadgetName );
                                }

                                while ( true )
                                {
                                    int process = Ixrelin.Zone.Api.GetStateInfo().step;
                                    switch ( process )
                                    {
                                        case 0 :
                                        {
                                            // This inner break leaves the switch, so no move is
                                            // created or updated on this path.
                                            if ( string.IsNullOrEmpty( lookatGadgetName ) )
                                            {
                                                Ixrelin.Zone.Api.StateInfoStepNext();
                                                break;
                                            }
                                            
                                            if ( move == null )
                                            {
                                                Vector3 pos = infoLookat.m_Obj.transform.localPosition;
                                                Vector3 baseScale = Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale();
                                                Vector3 invBaseScale = new Vector3(1.0f / baseScale.x, 1.0f / baseScale.y, 1.0f / baseScale.z);
                                                pos.Scale( invBaseScale );
                                                move = new MoveRegionMap( pos, 1.0f, Gui.Api.GetFieldMenu().MapScale );
                                            }
                                            else if ( move.IsEnd() ) 
                                            {
                                                timer += App.Api.GetPreciseTime();
                                                if ( timer.GetSecond() > 0.5f ) 
                                                {
                                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                                }
                                            }

                                            move.Update( App.Api.GetPreciseTime() );

                                            break;
                                        }

                                        case 1 :
                                        {
                                            Gui.Api.RefreshStatePool();
                                            for ( int i = 0; i < gadgetNames.Count; i++ )
                                            {
                                                GuiFieldMenu.GadgetInfo infoGadget = Gui.Api.GetFieldMenu().FindGadgetInfo( gadgetNames[i] );
                                                GuiFieldMenu.GadgetAroundIcon aroundIcon = infoGadget.GetAroundIcon( GuiFieldMenu.GadgetInfo.IconLayer.RegionMapIcon );
                                                // An icon is created only when its Hold flag is
                                                // false, and in either case Hold ends up false. A
                                                // held gadget therefore gets no new icon here.
                                                if ( ! aroundIcon.Hold ) 
                                                {
                                                    Gui.Api.GetFieldMenu().CreateAroundIcon( gadgetNames[i], GuiFieldMenu.GadgetInfo.IconLayer.RegionMapIcon );
                                                }
                                                aroundIcon.Hold = false;
                                            }
                                            Ixrelin.Zone.Api.StateInfoStepNext();
                                            break;
                                        }

                                        case 2 :
                                        {
                                            yield break;
                                        }
                                    }

                                    yield return null;
                                }
                            }
                        }
                    }
                }

                // Mirror of the visible-icon branch. It uses the same name sources and base 370576
                // for the plain variant, and calls DestoryAroundIcon where that branch calls
                // CreateAroundIcon.
                case ActionInfo.Type.Sequence_HideRegionMapIcon :
                case ActionInfo.Type.Sequence_SelfHideRegionMapIcon :
                {
                    MoveRegionMap move = null;
                    {
                        Ixrelin.Common.PreciseTime timer = new Ixrelin.Common.PreciseTime();
                        Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.MapAdvantage, true );
                        {
                            GuiFieldMenu.GadgetInfo infoLookat = null; 
                            List<string> gadgetNames = new List<string>();
                            {
                                string lookatGadgetName = string.Empty;
                                if ( currentAction.ActionType == ActionInfo.Type.Sequence_HideRegionMapIcon )
                                {
                                    int startServerUniqueIndex = 370576;
                                    int serverUniqueIndex = currentAction.GetElementAction().GetCost();
                                    int index = serverUniqueIndex - startServerUniqueIndex;
                                    string tempName = Api.GetGadgetRouteNameFromServerTargetId( (uint)( index + 1 ) );
                                    gadgetNames.Add( tempName );
                                    lookatGadgetName = tempName;
                                }
                                else if ( currentAction.ActionType == ActionInfo.Type.Sequence_SelfHideRegionMapIcon )
                                {
                                    string[] names = 
                                    {
                                        currentAction.GetElementAction().GetName(),
                                        currentAction.GetElementAction().GetTooltip(),
                                        currentAction.GetElementAction().GetCategory(),
                                        currentAction.GetElementAction().GetGroup(),
                                        currentAction.GetElementAction().GetSound(),
                                        currentAction.GetElementAction().GetEffect()
                                    };
                                    for ( int i = 0; i < names.Length; i++ )
                                    {
                                        if ( ! string.IsNullOrEmpty( names[i] ) )
                                        {
                                            gadgetNames.Add( names[i] );
                                        }
                                    }

                                    lookatGadgetName = currentAction.GetElementAction().GetDescription();
                                }


                                if ( ! string.IsNullOrEmpty( lookatGadgetName ) )
                                {
                                    infoLookat = Gui.Api.GetFieldMenu().FindGadgetInfo( lookatGadgetName );
                                }

                                while ( true )
                                {
                                    int process = Ixrelin.Zone.Api.GetStateInfo().step;
                                    switch ( process )
                                    {
                                        case 0 :
                                        {
                                            if ( string.IsNullOrEmpty( lookatGadgetName ) )
                                            {
                                                Ixrelin.Zone.Api.StateInfoStepNext();
                                                break;
                                            }


                                            if ( move == null )
                                            {
                                                Vector3 pos = infoLookat.m_Obj.transform.localPosition;
                                                Vector3 baseScale = Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale();
                                                Vector3 invBaseScale = new Vector3(1.0f / baseScale.x, 1.0f / baseScale.y, 1.0f / baseScale.z);
                                                pos.Scale( invBaseScale );
                                                move = new MoveRegionMap( pos, 1.0f, Gui.Api.GetFieldMenu().MapScale );
                                            }
                                            else if ( move.IsEnd() ) 
                                            {
                                                timer += App.Api.GetPreciseTime();
                                                if ( timer.GetSecond() > 0.5f ) 
                                                {
                                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                                }
                                            }

                                            move.Update( App.Api.GetPreciseTime() );

                                            break;
                                        }

                                        case 1 :
                                        {
                                            Gui.Api.RefreshStatePool();
                                            for ( int i = 0; i < gadgetNames.Count; i++ )
                                            {
                                                GuiFieldMenu.GadgetInfo infoGadget = Gui.Api.GetFieldMenu().FindGadgetInfo( gadgetNames[i] );
                                                GuiFieldMenu.GadgetAroundIcon aroundIcon = infoGadget.GetAroundIcon( GuiFieldMenu.GadgetInfo.IconLayer.RegionMapIcon );
                                                // Destroys only icons whose Hold is false, then sets
                                                // Hold to false for every listed gadget.
                                                if ( ! aroundIcon.Hold ) 
                                                {
                                                    Gui.Api.GetFieldMenu().DestoryAroundIcon( gadgetNames[i], GuiFieldMenu.GadgetInfo.IconLayer.RegionMapIcon );
                                                }
                                                aroundIcon.Hold = false;
                                            }
                                            Ixrelin.Zone.Api.StateInfoStepNext();
                                            break;
                                        }

                                        case 2 :
                                        {
                                            yield break;
                                        }
                                    }

                                    yield return null;
                                }
                            }
                        }
                    }
                }

                // Switches to MapAdvantage, shows the clear region GUI and ends once it reports
                // that it has finished.
                case ActionInfo.Type.Sequence_ClearRegion:
                {
                    Ixrelin.Gui.Api.SetFieldMenuMode(GuiFieldMenu.Mode.MapAdvantage, true);
                    while (true)
                    {
                        int process = Ixrelin.Zone.Api.GetStateInfo().step;
                        switch (process)
                        {
                            case 0:
                                {
                                    Ixrelin.Gui.Api.CreateClearRegion();
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                    break;
                                }

                            case 1:
                                {
                                    if (Ixrelin.Gui.Api.IsClearRegionFinish())
                                    {
                                        Ixrelin.Zone.Api.StateInfoStepNext();
                                    }
                                    break;
                                }

                            case 2:
                                {
                                    yield break;
                                }
                        }
                        yield return null;
                    }
                }

                // Switches to MapAdvantage, shows the daily mission GUI and ends once it reports
                // that it has finished.
                case ActionInfo.Type.Sequence_DailyMission:
                {
                    Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.MapAdvantage, true );
                    while ( true )
                    {
                        int process = Ixrelin.Zone.Api.GetStateInfo().step;
                        switch ( process )
                        {
                            case 0 :
                            {
                                Ixrelin.Gui.Api.CreateDailyMission();
                                Ixrelin.Zone.Api.StateInfoStepNext();
                                break;
                            }
                            
                            case 1 :
                            {
                                if ( Ixrelin.Gui.Api.IsDailyMissionFinish() )
                                {
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                }
                                break;
                            }
                            
                            case 2 :
                            {
                                yield break;
                            }
                        }
                        
                        yield return null;
                    }
                }

                // The menu mode is chosen by name from the action's sound field: MapAdvantage,
                // ViewAdvantage or ViewFull. Null or any other text keeps MapAdvantage. For
                // example, ViewFull maps to 2 and then to GuiFieldMenu.Mode.ViewFull.
                case ActionInfo.Type.Sequence_DisplayText :
                {
                    GuiFieldMenu.Mode regionMapType = GuiFieldMenu.Mode.MapAdvantage;
                    string regionMapTypeString = currentAction.GetElementAction().GetSound();
                    if ( regionMapTypeString != null )
                    {
                        // Built on first use and kept in the static field for later DisplayText
                        // actions.
                        if ( roKey2ValueRegionMapType == null )
                        {
                            roKey2ValueRegionMapType = new Dictionary<string, int>()
                                                       {
                                                           { "MapAdvantage", 0 },
                                                           { "ViewAdvantage", 1 },
                                                           { "ViewFull", 2 },
                                                       };
                        }

                        int valueRegionMapType;
                        // TryGetValue leaves an unknown name on the default mode without throwing.
                        if ( roKey2ValueRegionMapType.TryGetValue( regionMapTypeString, out valueRegionMapType ) )
                        {
                            switch ( valueRegionMapType )
                            {
                                case 0 :
                                {
                                    regionMapType = GuiFieldMenu.Mode.MapAdvantage;
                                    break;
                                }
                                case 1 :
                                {
                                    regionMapType = GuiFieldMenu.Mode.ViewAdvantage;
                                    break;
                                }
                                case 2 :
                                {
                                    regionMapType = GuiFieldMenu.Mode.ViewFull;
                                    break;
                                }
                            }
                        }
                    }
                    Ixrelin.Gui.Api.SetFieldMenuMode( regionMapType, true );
                    while ( true )
                    {
                        int process = Ixrelin.Zone.Api.GetStateInfo().step;
                        switch ( process )
                        {
                            case 0 :
                            {
                                // Once the mode is set, the display text GUI runs until it reports
                                // that it has finished.
                                Ixrelin.Gui.Api.CreateDisplayTextAction();

                                Ixrelin.Zone.Api.StateInfoStepNext();
                                break;
                            }
                            
                            case 1 :
                            {
                                if ( Ixrelin.Gui.Api.IsDisplayTextActionFinish() )
                                {
                                    Ixrelin.Zone.Api.StateInfoStepNext();
                                }
                                break;
                            }
                            
                            case 2 :
                            {
                                yield break;
                            }
                        }
                        
                        yield return null;
                    }
                }

                // Makes a route or an area appear on the region map. The target id is the cost
                // minus 8000, plus 1, so cost 8010 gives 11. Names starting with 'r' are treated
                // as routes and drawn along their spline; any other name is a gadget area, shown
                // with an effect. With no SheetData2 record for the region, nothing happens.
                case ActionInfo.Type.Sequence_RequestVisible :
                {
                    RecordSheet15.Record elemAction = currentAction.GetElementAction();
                    int targetId = elemAction.GetCost() - 8000;
                    targetId++;
                    GuiFieldMenu fieldMenu = Ixrelin.Gui.Api.GetFieldMenu();
                    // Spline growth per second, from a resident float that defaults to 1.0.
                    float speed = Api.GetResidentFloat( "RouteVisibleSpeed", 1.0f );
                    DbManager.RegionSaveData regionSaveData = Ixrelin.Db.Api.GetRegionSaveData();
                    string currentGadgetName = Api.GetCurrentGadgetName();
                    Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.MapAdvantage, true );

                    MoveRegionMap move = null;
                    Ixrelin.Common.PreciseTime timer = new Ixrelin.Common.PreciseTime();
                    SheetData2.DataRecord elemRegion = SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
                    if ( elemRegion != null )
                    {
                        string targetName = Api.GetGadgetRouteNameFromServerTargetId( (uint)targetId );
                        if ( targetName[0] == 'r' )
                        {
                            GuiFieldMenu.RouteInfo info = fieldMenu.FindRouteInfo( targetName );
                            FullRecordSheet.FullRecord elemRoute = FullRecordSheet.Find( info.m_strName );
                            // fromEnd is true when the route's TextValue04 names the gadget the
                            // player is on. The spline is then drawn in reverse from ratio 1;
                            // otherwise it is drawn forward from 0. Both ratios start equal, so no
                            // length is drawn yet.
                            bool fromEnd = elemRoute.GetTextValue04() == currentGadgetName;
                            if ( fromEnd )
                            {
                                info.m_Spline.m_bIsReverseU = true;
                                info.m_Spline.startRatio = 1.0f;
                                info.m_Spline.endRatio = 1.0f;
                            }
                            else
                            {
                                info.m_Spline.m_bIsReverseU = false;
                                info.m_Spline.startRatio = 0.0f;
                                info.m_Spline.endRatio = 0.0f;
                            }
                            // The sound id is kept so that step 2 can stop the sound.
                            int seId = Sound.Api.CreateSound( Sound.SoundManager.SoundCategory.Gui, Sound.Api.GetSoundResourceName("Resident"), "system_se_root_appear", 1.0f, 0, 0, false, -1, 1.0f );

                            while ( true )
                            {
                                int process = Ixrelin.Zone.Api.GetStateInfo().step;
                                switch ( process )
                                {
                                    case 0 :
                                    {
                                        if ( move == null )
                                        {
                                            // The move goes to an end of the route the player is
                                            // not on: TextValue03 when fromEnd, otherwise
                                            // TextValue04. Unlike the other branches, it uses the
                                            // gadget's position marker as it is, without dividing
                                            // by the base scale.
                                            string targetGadget = fromEnd ? elemRoute.GetTextValue03() : elemRoute.GetTextValue04();
                                            RecordSheet10.DataRecord elemGadget = Api.GetElementGadget( targetGadget );
                                            Vector3 pos = Api.FindPositionMarker( elemGadget.GetDescription() ).position;
                                            move = new MoveRegionMap( pos, 1.0f, Gui.Api.GetFieldMenu().MapScale );
                                        }
                                        else if ( move.IsEnd() )
                                        {
                                            // When the move ends, the route's lock icon widget is
                                            // enabled.
                                            Ixrelin.Gui.Util.SetWidgetEnable( info.lockIcon, true, true );
                                            Ixrelin.Zone.Api.StateInfoStepNext();
                                        }

                                        move.Update( App.Api.GetPreciseTime() );
                                        break;
                                    }

                                    case 1 :
                                    {
                                        // Each frame extends the drawn span by the frame's delta
                                        // time times speed until the span covers the whole route;
                                        // with speed 1.0 and a 0.02 second delta, that takes about
                                        // 50 frames. Forward drawing grows endRatio from 0, and
                                        // reverse drawing shrinks startRatio from 1. MarkAsChanged
                                        // follows every change.
                                        if ( Mathf.Abs( info.m_Spline.endRatio - info.m_Spline.startRatio ) < 1.0f )
                                        {
                                            if ( fromEnd )
                                            {
                                                info.m_Spline.m_bIsReverseU = true;
                                                info.m_Spline.startRatio -= App.Api.GetDeltaTime() * speed;
                                                info.m_Spline.endRatio = 1.0f;
                                            }
                                            else
                                            {
                                                info.m_Spline.m_bIsReverseU = false;
                                                info.m_Spline.startRatio = 0.0f;
                                                info.m_Spline.endRatio += App.Api.GetDeltaTime() * speed;
                                            }
                                            info.m_Spline.MarkAsChanged();
                                        }
                                        else
                                        {
                                            // Once the span reaches length 1, the ratios are
                                            // snapped to exactly 0 and 1, which removes any
                                            // overshoot. Step 2 then stops the sound with a value
                                            // of 100 and ends.
                                            info.m_Spline.startRatio = 0.0f;
                                            info.m_Spline.endRatio = 1.0f;
                                            info.m_Spline.MarkAsChanged();
                                            Ixrelin.Zone.Api.StateInfoStepNext();
                                        }
                                        break;
                                    }

                                    case 2 :
                                    {
                                        Sound.Api.StopSound( seId, 100 );
                                        yield break;
                                    }
                                }

                                yield return null;
                            }
                        }
                        else
                        {
                            while ( true )
                            {
                                int process = Ixrelin.Zone.Api.GetStateInfo().step;
                                switch ( process )
                                {
                                    case 0 :
                                    {
                                        if ( move == null )
                                        {
                                            RecordSheet10.DataRecord elemGadget = Api.GetElementGadget( targetName );
                                            Vector3 pos = Api.FindPositionMarker( elemGadget.GetDescription() ).position;
                                            move = new MoveRegionMap( pos, 1.0f, Gui.Api.GetFieldMenu().MapScale );
                                        }
                                        else if ( move.IsEnd() )
                                        {
                                            // For an area, the effect chosen depends on the
                                            // gadget's telepo flag. The widget is then enabled,
                                            // the state pool refreshed and the appear sound
                                            // played; step 1 waits 0.5 seconds before ending.
                                            GuiFieldMenu.GadgetInfo info = fieldMenu.FindGadgetInfo( targetName );
                                            if ( info.telepo )
                                            {
                                                Effect.Api.CreateMenuEffect( Effect.Constants.MenuEffectResident.m_area_001, info.m_Obj.gameObject );
                                            }
                                            else
                                            {
                                                Effect.Api.CreateMenuEffect( Effect.Constants.MenuEffectResident.m_area_002, info.m_Obj.gameObject );
                                            }
                                            Ixrelin.Gui.Util.SetWidgetEnable( info.m_Obj, true, true );
                                            Ixrelin.Gui.Api.RefreshStatePool();
                                            Sound.Api.CreateSound( Sound.SoundManager.SoundCategory.Gui, Sound.Api.GetSoundResourceName("Resident"), "system_se_area_appear", 1.0f, 0, 0, false, -1, 1.0f );
                                            timer = new Ixrelin.Common.PreciseTime();
                                            Ixrelin.Zone.Api.StateInfoStepNext();
                                        }

                                        move.Update( App.Api.GetPreciseTime() );
                                        break;
                                    }

                                    case 1 :
                                    {
                                        timer += App.Api.GetPreciseTime();
                                        if ( timer.GetSecond() > 0.5f )
                                        {
                                            yield break;
                                        }
                                        break;
                                    }
                                }

                                yield return null;
                            }
                        }
                    }
                    // Reached only when the region record is missing; the route and area loops end
                    // with their own yield break.
                    yield break;
                }
            }

            // Reached by action types with no case in the switch and by the two types that only
            // break; the coroutine ends one frame later.
            yield return null;
        }
        #endregion
    }
    
}
