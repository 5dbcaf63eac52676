/*
 * Runs one battle actor's per-frame behaviour and its player commands. UpdateEnemy drives enemy
 * ability chains, damage recovery, break-state cycling and the fade-out on death or escape. Normal
 * attack, recast, job change and optima change each take one of three paths: record a multi-battle
 * command, reserve the action when input isn't accepted, or start it at once. A recast is a
 * sub-state machine: UseRecast draws mana and enters Begin, UpdateRecast advances Begin, Recast
 * and End as motions finish and mana drawing stops, and ProcessRecast applies resist or healing
 * once during the end motion. Fields such as m_recastManaNum, m_recastAttribute, m_normalAttackNum
 * and m_actionNum carry state between these calls.
 */
using Ixrelin.Db;
using Ixrelin.DataSheet;
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Field;
using Ixrelin.Common;
using Ixrelin.Party;
using Ixrelin.Effect;
using AudioType = Ixrelin.Sound.StateSound.StateSoundType;
using Ixrelin.Sound;
using Ixrelin.Renderer;
using Ixrelin.Network;
using Ixrelin.Gui;

namespace Ixrelin.Battle
{
    /// <summary>
    /// バトルのキャラクター処理
    /// </summary>
    public partial class BattleActor : IDisposable, Ixrelin.App.IBaseActor
    {
        #region バトル用メソッド

        /// <summary>
        /// Per-frame enemy update. An inactive actor only counts down and fades out. An active one
        /// first takes hits, then advances the Ability or Damage state, and finally cycles the
        /// break state whenever the layer-0 motion finishes. Several branches return early after
        /// starting a queued ability, so the break-state step is skipped on those frames.
        /// </summary>
        private void UpdateEnemy()
        {
            // The early return below keeps dead actors out of hit checks and all state handling.
            if (IsActive() == false)
            {
                // 死亡時の処理
                if (0.0f < m_deadWaitSec)
                {
                    // The countdown runs only while the value is positive, so it can end slightly
                    // below zero on the last frame.
                    m_deadWaitSec = m_deadWaitSec - Ixrelin.App.Api.GetDeltaTimeForBattle();
                }
                // 透明化（非表示）
                if (chara.gameObject.activeSelf == true && chara.IsMotionPlayEnd(0))
                {
                    // On the first fading frame the component is only added; GetComponent finds it
                    // on the next frame, and the alpha starts dropping then.
                    var meshManager = chara.gameObject.GetComponent<MaterialContext>();
                    if (meshManager == null)
                    {
                        chara.gameObject.AddComponent<MaterialContext>();
                    }
                    else
                    {
                        float alpha = meshManager.GetAlpha();

                        // Dividing by 0.5 doubles the fade speed, so a full alpha of 1.0 reaches
                        // zero in about half a second (a 0.016 s frame removes 0.032).
                        alpha -= Ixrelin.App.Api.GetDeltaTimeForBattle() / 0.5f;

                        if (alpha < 0.0f)
                        {
                            // Deactivating the object makes activeSelf false, so this fade block
                            // stops running on later frames.
                            UnityEngine.Object.Destroy(meshManager);
                            chara.gameObject.SetActive(false);
                        }
                        else
                        {
                            meshManager.SetAlpha(alpha);
                        }
                    }
                }

                return;
            }

            // プレイヤーも敵も被ダメ判定は有効
            UpdateHit();

            // 共通処理
            {
                // Ability state covers three cases: escaping, waiting between chained abilities,
                // and running an ability motion.
                if (State == StateType.Ability)
                {
                    // The escape fade subtracts delta time without scaling, so a full alpha takes
                    // about one second, twice as long as the death fade.
                    if (m_abilitySubState == AbilitySubStateType.Escape)
                    {
                        var meshManager = chara.gameObject.GetComponent<MaterialContext>();
                        if (meshManager == null)
                        {
                            chara.gameObject.AddComponent<MaterialContext>();
                            // Resident effects are turned off only on the frame the fade component
                            // is added.
                            chara.SetResidentEffectTurnOff();
                        }
                        else
                        {
                            float alpha = meshManager.GetAlpha();

                            alpha -= Ixrelin.App.Api.GetDeltaTimeForBattle();

                            if (alpha < 0.0f)
                            {
                                // Once fully transparent the action is closed before the component
                                // is destroyed and EscapeEnemy runs.
                                OnActionEnd();
                                UnityEngine.Object.Destroy(meshManager);
                                EscapeEnemy();
                            }
                            else
                            {
                                meshManager.SetAlpha(alpha);
                            }
                        }
                        // Keeps the actor in idle while it fades, so the escape motion doesn't
                        // freeze on its last frame.
                        if (chara.IsMotionPlayEnd(0))
                        {
                            PlayIdleMotion(0, -1);
                        }

                    }
                    else
                    {
                        // A nonzero m_abilityWaitTime means a pause before the next queued ability
                        // is counting down.
                        if (m_abilityWaitTime.GetSecond() != 0.0f)
                        {
                            m_abilityWaitTime -= Ixrelin.App.Api.GetPreciseTimeForBattle();
                            if (m_abilityWaitTime.GetSecond() <= 0.0f)
                            {
                                // Resetting to exactly zero makes the nonzero test fail next
                                // frame, so the else branch handles the queue from then on even if
                                // the motion wasn't looping at expiry.
                                m_abilityWaitTime = new PreciseTime(0.0f);
                                if (chara.IsMotionLoop(0) == true)
                                {
                                    // Queued abilities are used first-in first-out: index 0 is
                                    // used and then removed.
                                    int numAbility = m_requestAbilitys.Count;
                                    if (numAbility != 0)
                                    {
                                        var tableElem = GetBattleAbilityElem();
                                        if (tableElem != null)
                                        {
                                            // Either of the two row values matching TransferOnward
                                            // is enough to snap the actor back to m_placementPos.
                                            if (tableElem.GetVerifiedSbyteValue73() == (int)EventCommonAttributeDefinition.AbilityActionTransfer.TransferOnward ||
                                                 tableElem.GetVerifiedSbyteValue75() == (int)EventCommonAttributeDefinition.AbilityActionTransfer.TransferOnward )
                                            {
                                                // アビリティで移動しない場合は行動開始位置に戻す
                                                chara.transform.position = m_placementPos;
                                            }
                                        }
                                        UseAbility(m_requestAbilitys[0].abilityId);
                                        m_requestAbilitys.RemoveAt(0);
                                        // Returning lets the new ability start without the
                                        // follow-up and break-state checks below running in the
                                        // same frame.
                                        return;
                                    }
                                    else
                                    {
                                        // With nothing queued, the pause ends the action and puts
                                        // the enemy back in Idle.
                                        OnActionEnd();
                                        State = StateType.Idle;
                                    }
                                }
                            }

                            // ループ中断
                            if (chara.IsMotionPlayEnd(0))
                            {
                                PlayIdleMotion(0, -1);
                            }
                        }
                        else
                        {
                            int numAbility = m_requestAbilitys.Count;
                            // The next queued ability starts early when m_shortCutOutNumbers has
                            // entries; otherwise it waits until the layer-0 motion finishes.
                            if (numAbility != 0 && (m_shortCutOutNumbers.Count > 0 || (chara.IsMotionPlayEnd(0))))
                            {
                                var tableElem = GetBattleAbilityElem();
                                if (tableElem != null)
                                {
                                    if (tableElem.GetVerifiedSbyteValue73() == (int)EventCommonAttributeDefinition.AbilityActionTransfer.TransferOnward ||
                                         tableElem.GetVerifiedSbyteValue75() == (int)EventCommonAttributeDefinition.AbilityActionTransfer.TransferOnward)
                                    {
                                        // アビリティで移動しない場合は行動開始位置に戻す
                                        chara.transform.position = m_placementPos;
                                    }
                                }

                                //転移
                                SetWeaponActive();
                                UseAbility(m_requestAbilitys[0].abilityId);
                                m_requestAbilitys.RemoveAt(0);
                                return;
                            }
                            else if (numAbility == 0 && IsActionEnd() == true)
                            {
                                // An empty queue together with IsActionEnd closes the action but
                                // keeps the current state.
                                OnActionEnd();// アクションエンド
                            }

                            // A looping layer-0 motion is another point where the next queued
                            // ability starts, or where the enemy returns to Idle if none is left.
                            if (chara.IsMotionLoop(0) == true)
                            {
                                if (m_requestAbilitys.Count != 0)
                                {
                                    var tableElem = GetBattleAbilityElem();
                                    if (tableElem != null)
                                    {
                                        if (tableElem.GetVerifiedSbyteValue73() == (int)EventCommonAttributeDefinition.AbilityActionTransfer.TransferOnward ||
                                             tableElem.GetVerifiedSbyteValue75() == (int)EventCommonAttributeDefinition.AbilityActionTransfer.TransferOnward)
                                        {
                                            // アビリティで移動しない場合は行動開始位置に戻す
                                            chara.transform.position = m_placementPos;
                                        }
                                    }

                                    //転移
                                    SetWeaponActive();
                                    UseAbility(m_requestAbilitys[0].abilityId);
                                    m_requestAbilitys.RemoveAt(0);
                                    return;
                                }
                                else
                                {
                                    OnActionEnd();
                                    State = StateType.Idle;
                                }
                            }
                        }

                        {
                            // A row with a non-empty text value 62 starts a follow-up ability
                            // through UseAbility once the play frame reaches short value 63 or the
                            // motion ends.
                            var tableElem = GetBattleAbilityElem();
                            if (tableElem != null && string.IsNullOrEmpty(tableElem.GetVerifiedTextValue62()) == false &&
                                ( tableElem.GetVerifiedShortValue63() <= chara.GetMotionPlayFrame() ||
                                chara.IsMotionPlayEnd(0) == true))
                            {
                                if (tableElem != null)
                                {
                                    if (tableElem.GetVerifiedSbyteValue73() == (int)EventCommonAttributeDefinition.AbilityActionTransfer.TransferOnward ||
                                         tableElem.GetVerifiedSbyteValue75() == (int)EventCommonAttributeDefinition.AbilityActionTransfer.TransferOnward)
                                    {
                                        // アビリティで移動しない場合は行動開始位置に戻す
                                        chara.transform.position = m_placementPos;
                                    }
                                }

                                SetWeaponActive();
                                // The row's short value 64 is passed, widened to int, as the third
                                // argument.
                                UseAbility(tableElem.GetVerifiedTextValue62(), 0, (int)tableElem.GetVerifiedShortValue64(), false, true);

                            }
                            else
                            {
                                // With no follow-up, a finished motion on a row whose sbyte value
                                // 11 equals CalcType.SELF ends the action and makes the enemy
                                // escape.
                                if (chara.IsMotionPlayEnd(0) && tableElem != null && (tableElem.GetVerifiedSbyteValue11() == (int)BattleCriteria.CalcType.SELF))
                                {
                                    OnActionEnd();// アクションエンド
                                    EscapeEnemy();
                                }
                            }
                        }
                    }
                }
                else if (State == StateType.Damage)
                {
                    // Recovery from damage is checked only once the layer-0 motion has reached its
                    // loop.
                    if (chara.IsMotionLoop(0) == true)
                    {
                        if (chara.IsMotionPlayEnd(2) == true //残り時間が終わったら通常の待機に戻す
                            || chara.GetMotionPlayName(2) == "None")//これはダメージをうけていないとき猶予をもって次の再生を始めるため。。。
                        {
                            OnActionEnd();
                            State = StateType.Idle;
                        }
                    }
                }

                // Runs in every state: each finished layer-0 motion advances the break state.
                // NearBegin and NearIdle swap with each other, Recover and NearEnd drop to None,
                // and any other value stays unchanged.
                if (chara.IsMotionPlayEnd(0) == true)
                {
                    bool isCmd = false;
                    // 臨戦行動中のサブ状態管理
                    if (m_breakState == BattleActor.BreakStateType.NearBegin)
                    {
                        m_breakState = BattleActor.BreakStateType.NearIdle;
                        isCmd = true;
                    }
                    else if (m_breakState == BattleActor.BreakStateType.NearIdle)
                    {
                        m_breakState = BattleActor.BreakStateType.NearBegin;
                        isCmd = true;
                    }
                    else if (m_breakState == BattleActor.BreakStateType.Recover || m_breakState == BattleActor.BreakStateType.NearEnd)
                    {
                        m_breakState = BattleActor.BreakStateType.None;
                        isCmd = true;
                    }

                    OnActionEnd();
                    // isCmd is true only when the break state changed this frame, and SetStateIdle
                    // receives it.
                    SetStateIdle(isCmd);
                }
            }
        }

        /// <summary>
        /// ドロップアイテム開放演出の更新処理
        /// </summary>
        void UpdateDelayRewardItem()
        {
            // A null list means no delayed reward is pending.
            if (m_delayRewardItemIds == null)
            {
                return;
            }

            // The timer keeps running after the lists empty; the else branch below clamps it back
            // to zero each time.
            m_delayRewardWaitSec = m_delayRewardWaitSec - Ixrelin.App.Api.GetDeltaTimeForBattle();
            if (m_delayRewardWaitSec <= 0.0f)
            {
                if (0 < m_delayRewardItemIds.Count)
                {
                    // m_delayRewardItemIds and m_delayRewardRarityRanks are parallel lists read at
                    // index 0 and shrunk together, so they must stay the same length. Three items
                    // with a starting wait of 0 appear at about 0, 0.5 and 1.0 seconds.
                    CreateRewardEffect(m_delayRewardItemIds[0], (ushort)m_delayRewardRarityRanks[0]);
                    m_delayRewardWaitSec = 0.5f;
                    m_delayRewardItemIds.RemoveAt(0);
                    m_delayRewardRarityRanks.RemoveAt(0);
                }
                else
                {
                    m_delayRewardWaitSec = 0.0f;
                }
            }
        }

        /// <summary>
        /// Hit判定部分
        /// </summary>
        public void UpdateHit()
        {
            // Each overlap recorded on the character is passed to the BattleDamageSource on the
            // collider that caused it, which applies the hit to this character.
            for (int index = 0; index < chara.OverlapHitInfoList.Count; index++)
            {
                Character.OverlapHitInfo h = chara.OverlapHitInfoList[index];
                // 自身が発行した判定にはあたり判定しない.ただし対象行動のターゲットに対しては自身の攻撃判定でも判定する
                if (h.srcCharacter == this.chara && m_targetActor != this)
                {
                    continue;
                }

                // 攻撃判定ソース取得
                var source = h.srcCollider.gameObject.GetComponent<BattleDamageSource>();
                // Colliders without a damage source don't deal damage and are skipped.
                if (source == null)
                {
                    continue;
                }

                source.OnHit(chara);
            }
        }

        /// <summary>
        /// 【プレイヤーのみ】通常攻撃処理
        /// </summary>
        public void NormalAttack(Vector3 dir, bool save = true, bool multiBattleAi = false)
        {
            // Multi-battle input or an AI turn only records a command, lowers m_commandNum and
            // shows the upcoming action name; no motion plays here.
            if (BattleManager.Instance.GetStep() == BattleManager.BattleStep.MultiBattleInput || multiBattleAi == true)
            {
                if (IsReachedInputLimit == true)
                {
                    return; //制限を超えます
                }

                SetMultiBattleCommand(PartyCommonSaveData.PartyCommandType.NORMAL_ATTACK, 0, 0);
                m_commandNum -= 1;

                // The index cycles through three combo steps: a count of 0 looks up 1, 1 looks up
                // 2, and 2 wraps to 0.
                var tableElem = getNormalAttackInfo((m_normalAttackNum + 1) % 3);
                if (tableElem != null && multiBattleAi == false)
                {
                    // マルチモードテキストが表示されるようにアクションを見据えてここで発火
                    Gui.Api.SetBattlePlayerActionName(tableElem.GetTextValue08());
                }

                return;
            }
            // While player input isn't accepted the attack is only reserved, and only when a table
            // row exists for the next combo step.
            if (IsPlayerInput() == false)
            {
                var tableElem = getNormalAttackInfo((m_normalAttackNum + 1) % 3);
                if (tableElem != null)
                {
                    m_reserveAction = ReserveActionType.NormalAttack;
                    if(Ixrelin.App.Api.IsPartyMode() == false)
                    {
                        Gui.Api.SetBattlePlayerActionName(tableElem.GetTextValue08());
                    }
                }
                return;
            }

            // Any running action is closed before the attack and the save, so the saved state
            // reflects the new action.
            OnActionEnd();

            m_playerActionType = PlayerActionType.NormalAttack;
            if (save == true)
            {
                BattleManager.Instance.SaveData();
            }

            // 攻撃ボタン連打時にカウントが加算されるようにここで加算（後で減らされる）
            m_normalAttackNum++;

            // Intellect jobs attack through MagicAttack and the ability path; every other job uses
            // a melee attack that starts an action and spends one action count here.
            switch (m_jobType)
            {
                default:
                    OnActionStart(false);
                    CloseAttack(dir);
                    DecrementActionNum();
                    break;

                case Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT:
                    MagicAttack(dir);
                    break;
            }

            if (IsEnemy() == false)
            {
                // The attack counter GUI belongs to the player side only.
                Gui.Api.SetBattlePlayerAttackCount(m_actionNum, GuiBattlePlayerTurnEffect.None);
            }
        }

        /// <summary>
        /// 【プレイヤーのみ】魔法攻撃処理
        /// </summary>
        public void MagicAttack(Vector3 dir)
        {
            // The row fetched with no argument decides the ability; UsePlayerAbility runs only if
            // IsUseAbility accepts it, followed by the auto-ability handling for normal attacks.
            var tableElem = getNormalAttackInfo();
            if (IsUseAbility(tableElem))
            {
                UsePlayerAbility(tableElem.GetRecordId(), 1, -1, true);

                ProcNormalAttackAutoAbility();
            }
        }

        /// <summary>
        /// 【プレイヤーのみ】リキャスト処理
        /// </summary>
        public void UseRecast(ElementAttributeType elementAttr, bool save = true, bool multiBattleAi = false)
        {
            // Same three paths as NormalAttack; in the multi-battle path the command is recorded
            // only when there is mana to collect.
            if (BattleManager.Instance.GetStep() == BattleManager.BattleStep.MultiBattleInput || multiBattleAi == true)
            {
                if (IsReachedInputLimit == true)
                {
                    return; //制限を超えます
                }

                // 回収可能かチェック（どれかのエレメントが１つでもあるか）
                int[] elementNums = m_manaManager.ElementNums;
                // The amount collected is the chosen element's count plus the slot at index Max,
                // so ElementNums needs at least Max + 1 entries. Fire 3 plus a Max slot of 2 gives
                // 5.
                int recastNum = elementNums[(int)elementAttr] + elementNums[(int)ElementAttributeType.Max];
                if (0 != recastNum)
                {
                    SetMultiBattleCommand(PartyCommonSaveData.PartyCommandType.ELEMENT_RECAST, (int)elementAttr, 0);
                    m_commandNum -= 1;
                    // The simulated mana state is refreshed so later inputs in this turn see the
                    // collected mana as already spent.
                    m_manaManager.UpdateSimulate();
                    if (multiBattleAi == false)
                    {
                        // マルチモードテキストが表示されるようにアクションを見据えてここで発火
                        Gui.Api.SetBattlePlayerActionName("$element_dr");
                    }
                }

                return;
            }
            // When input isn't accepted the element is kept in m_reserveActionParam, so the
            // reserved recast can replay with the same element.
            if (IsPlayerInput() == false)
            {
                m_reserveAction = ReserveActionType.Recast;
                m_reserveActionParam = (int)elementAttr;
                if (Ixrelin.App.Api.IsPartyMode() == false)
                {
                    Gui.Api.SetBattlePlayerActionName("$element_dr");
                }
                return;
            }

            // パッド入力無しの場合は終了させる
            {
                // 回収可能かチェック（どれかのエレメントが１つでもあるか）
                int[] elementNums = m_manaManager.ElementNums;
                int recastNum = elementNums[(int)elementAttr] + elementNums[(int)ElementAttributeType.Max];
                // With nothing to collect the command does nothing: no motion, no state change and
                // no action spent.
                if (0 == recastNum)
                {
                    return;
                }

                bool isMotion = false;
                bool isAreaNeutral = false;

                // The height is dropped so distance and direction are measured on the ground plane
                // from the origin.
                Vector3 pos = chara.transform.position;
                pos.y = 0.0f;

                Vector3 backStepBaseDir = GetBackStepBaseDir();

                // The dot product of the backstep base direction and the unit position is below
                // 0.5 when they are more than 60 degrees apart. An actor at (0,0,-4) with a base
                // direction of (0,0,1) gives -1 and backsteps.
                float dotDir = Vector3.Dot(backStepBaseDir, pos.normalized);
                float distance = pos.magnitude;

                // プレイヤーデンジャー内ならバクステ
                if (distance < BattleManager.Instance.GetPlayerAreaDistanceStart() || dotDir < 0.5f)
                {
                    Vector3 v = GetBackStepVector();
                    float backStepMag = v.magnitude;
                    if (PlayMotion("b_back3") == true)
                    {
                        if (0.0f < backStepMag)
                        {
                            // The scale stretches the backstep motion to the needed distance: a
                            // 4.5-long vector with the default 3.0 distance gives 1.5. The zero
                            // check keeps the divisor path and the normalized direction away from
                            // a zero-length vector.
                            chara.AnimTransScale = backStepMag / Ixrelin.Field.Api.GetResidentFloat("cBackstepMotionMoveDistance", 3.0f);
                            chara.rotAngle = BackStepRotAngle;
                            chara.OnSetRotDirection(-v.normalized);
                        }

                        m_areaState = AreaStateType.Neutral;

                        isMotion = true;
                        isAreaNeutral = true;
                    }
                }
                // プレイヤーデンジャー外ならリキャスト
                else
                    if (PlayMotion("b_absorb1_0") == true)
                {
                    // Outside the danger area the actor collects in place with the absorb start
                    // motion.
                    isMotion = true;
                }

                // Everything below runs only if a motion started; when PlayMotion fails, no mana,
                // action count or state changes.
                if (isMotion == true)
				{
                    //リキャストしたエレメントを保存
                    m_playerActionType = (PlayerActionType)(PlayerActionType.Recast + (int)elementAttr);
					// The action type just stored encodes the element as an offset from Recast, so
					// the saved data keeps which element was collected.
					if(save == true){
                        BattleManager.Instance.SaveData();
                    }

	                // The action is closed and restarted before the Recast state and Begin
	                // sub-state are set; UpdateRecast drives the sequence from here.
	                OnActionEnd();
	                OnActionStart(false);
	                State = StateType.Recast;
	                m_recastSubState = RecastSubStateType.Begin;

                    Transform rsNode = chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_HAND_LEFT));
                    // The temporary array holds only the chosen element and the Max slot, so
                    // DrawMana draws just those two kinds of mana.
                    int[] tmpElementNums = new int[(int)ElementAttributeType.Max + 1];
                    tmpElementNums[(int)elementAttr] = elementNums[(int)elementAttr];
                    tmpElementNums[(int)ElementAttributeType.Max] = elementNums[(int)ElementAttributeType.Max];
                    DrawMana(rsNode, tmpElementNums, recastNum, BattleMana.DrawType.Recast);

                    // These two fields are read later by ProcessRecast, which runs from
                    // UpdateRecast after the absorb motions.
                    m_recastManaNum = recastNum;
                    m_recastAttribute = elementAttr;

                    // エレメントゲージの更新
                    m_elementalGauge.OnRecast(elementAttr, recastNum);

					// アクションを消費
                    AddManaUseNum(recastNum);
                    // The mana GUI is refreshed after AddManaUseNum so it shows the spent count.
                    UpdateManaGui();
                    //復帰エレメントはあえてカウントから除外する予定でしたがご指摘をうけてカウントします
                    DecrementActionNum();
                    if (IsEnemy() == false)
                    {
                        Gui.Api.SetBattlePlayerAttackCount(m_actionNum, GuiBattlePlayerTurnEffect.None);
                    }

                    // 通常攻撃カウントを初期化
					m_normalAttackNum = 0;
                    // Recast breaks the attack chain, so both the combo count and the manager's
                    // chain count restart at zero.
                    BattleManager.Instance.ChainNum = 0;

                    // スロー無効
                    BattleManager.Instance.EndSlow();

                    // ロックオンカメラから通常カメラに戻す
                    BattleManager.Instance.ChangeTargetSelectCamera(false);

                    // サウンド
                    AudioType sndType;
                    // Recovery uses its own absorb sound; every other element shares AbsorbBegin0.
                    if (elementAttr != ElementAttributeType.Recovery)
                    {
                        sndType = AudioType.AbsorbBegin0;
                    }
                    else
                    {
                        sndType = AudioType.AbsorbBegin1;
                    }
                    PlayStateSound(sndType);
                    // The name is shown only if no reserved action replaced it. In party mode the
                    // element goes as a one-bit flag: element index 2 gives bit value 4.
                    if (m_reserveAction == ReserveActionType.None)
                    {
                        if (Ixrelin.App.Api.IsPartyMode() == true)
                        {
                            ElementAttributeBitType elementAttributeBit = (ElementAttributeBitType)(1 << (int)elementAttr);
                            Gui.Api.ShowBattleEnemyActionName("$element_dr", elementAttributeBit); // プレイヤー
                        }
                        else
                        {
                            Gui.Api.SetBattlePlayerActionName("$element_dr");
                        }
                    }

                    // Only the backstep case sets the fairies to follow the player.
                    if (isAreaNeutral == true)
                    {
                        BattleManager.Instance.SetFairyFollowPlayer(true);    // プレイヤー妖精のみ追従
                    }
                }
            }
        }
        /// <summary>
        /// Plays the absorb end motion and moves to End. If PlayMotion fails the sub-state stays
        /// the same, so UpdateRecast calls this again on the next frame.
        /// </summary>
        void EndRecastAction()
        {
            if (PlayMotion("b_absorb1_3") == true)
            {
                m_recastSubState = RecastSubStateType.End;
                BattleManager.Instance.CameraManager.TriggerAction(BattleCameraAction.TriggerType.ManaAbsorbEnd, this);
            }
        }
        /// <summary>
        /// Applies the recast effect. Non-recovery elements add a resist status; Recovery heals HP.
        /// Both can also affect other party members, show a chain popup and may spread mana.
        /// </summary>
        void ProcessRecast()
        {
            // The flag is set first so the End case in UpdateRecast calls this only once per
            // recast; it is cleared when the end motion finishes.
            m_processRecast = true;          

            AudioType sndType;
            // The drive level starts at the mana collected and gains the status-effect drive
            // count, then the per-element auto ability and the party chain bonus.
            int drLvSum = m_recastManaNum;

            // 本来のドライブ効果量にパッシブ効果の加算値と不和による加算値
            drLvSum += m_statusEffect.GetValue(BattleStatusEffect.ProcType.ElementDriveCount);

            if(m_recastAttribute != ElementAttributeType.Recovery)
            {
                int attributeDriveUp;
                // The auto ability is chosen by adding the element index to CS1140, so those types
                // must follow element order.
                if (GetAutoAbilityParam(Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1140 + (int)m_recastAttribute, out attributeDriveUp) == true)
                {
                    drLvSum += attributeDriveUp;
                }

                // エレメントドライブ増加パッシブ
                // ソーシャルモードの場合は自動で増加していたリキャスト効果をラインCHが継続する場合は効果を適用する
                if (Ixrelin.App.Api.IsPartyMode() == true)
                {
                    //分かりにくいので変数化&if文分け
                    int chainCommand = Party.Api.GetChainCommand(ChainCondition.ELEMENT_RECAST, (int)m_recastAttribute);
                    // A chain of 1 adds nothing and a chain of 3 adds 2. Mana 4, status 1, auto
                    // ability 2 and chain 3 give a level of 9.
                    drLvSum += chainCommand - 1;
                }
                #region リジスト存有ゲージUP
                int resistRaise;
                // The return value is ignored; resistRaise becomes the recoverParam, and
                // ProcessRecastResist heals only when it is nonzero.
                GetAutoAbilityParam(Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1150 + (int)m_recastAttribute, out resistRaise);
                ProcessRecastResist(m_recastAttribute, drLvSum, resistRaise, true);

                // With CS1500 in party mode, every other active multi-battle actor gets the same
                // resist level, but no healing and no GUI update.
                if (Ixrelin.App.Api.IsPartyMode() == true)
                {
                    if (IsAutoAbility(Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1500) == true)
                    {
                        List<BattleActor> playerList = BattleManager.Instance.GetMultiBattleActorList();
                        for (int index = 0; index < playerList.Count; index++)
                        {
                            if (this == playerList[index] || playerList[index].IsActive() == false) continue;
                            playerList[index].ProcessRecastResist(m_recastAttribute, drLvSum, 0, false);
                        }
                    }
                }
                #endregion
                sndType = AudioType.AbsorbEnd0;
            }
            else
            {
                // The resident value is a percentage per drive level: the default 8 gives 0.08.
                float recoverRate = Field.Api.GetResidentInteger("elementalDriveRecover", 8) * 0.01f;
                // ゲザンシェン
                float rate = recoverRate;
                int extraParam;
                if (GetAutoAbilityParam(Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1318, out extraParam) == true)
                {
                    // The auto ability adds its percentage on top: 8 plus 4 gives 0.12.
                    rate += extraParam * 0.01f;
                }

                if(Ixrelin.App.Api.IsPartyMode() == true)
                {
                    int chainCommand = Party.Api.GetChainCommand(ChainCondition.ELEMENT_RECAST, (int)m_recastAttribute);
                    // The bonus table is indexed by chain count minus 1, so the chain count must
                    // be at least 1; a chain of 2 reads index 1.
                    float elementChainBonus = Party.Api.GetChainBonus()[chainCommand - 1];
                    ProcessRecastRecover(drLvSum, rate * elementChainBonus);

                    if (IsAutoAbility(Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1500) == true)
                    {
                        List<BattleActor> playerList = BattleManager.Instance.GetMultiBattleActorList();
                        for (int index = 0; index < playerList.Count; index++)
                        {
                            if (this == playerList[index] || playerList[index].IsActive() == false) continue;
                            // Other players heal with the base rate times the chain bonus; the
                            // CS1318 bonus applies only to this actor.
                            playerList[index].ProcessRecastRecover(drLvSum, recoverRate * elementChainBonus);
                        }
                    }
                }
                else
                {
                    ProcessRecastRecover(drLvSum, rate);
                }
                sndType = AudioType.AbsorbEnd1;
            }

            // ラインチェイン効果ポップアップ表示
            // ソーシャルモードの場合は自動で増加していたリキャスト効果をラインCHが継続する場合は効果を適用する
            int chainLine = Party.Api.GetChainCommand(ChainCondition.ELEMENT_RECAST, (int)m_recastAttribute);
            // The chain popup also runs outside party mode, and only for chains longer than 1.
            if (1 < chainLine) { Gui.Api.AddChainBonusPopup(chainLine); Gui.Api.ShowPopup(); }


            // リキャスト時にマナをばらまくパッシブ
            int autoCreatemanaOne;
            // The roll gives 0 to 99, so a parameter of 30 passes on 30 of the 100 values, a 30
            // percent chance. The mana spawns at the body-center node, or at the actor root if
            // that node is missing.
            if (GetAutoAbilityParam(Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1330, out autoCreatemanaOne) &&
                (Api.GetRandomUnsignedInteger() % 100) < autoCreatemanaOne)
            {
                Vector3 pos;
                Transform node = chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_CENTER));
                if (node != null)
                {
                    pos = node.position;
                }
                else
                {
                    pos = chara.transform.position;
                }
                BattleManager.Instance.CreateMana(this, pos, ElementAttributeType.OriginalMax, m_recastManaNum);
            }
            // リキャスト時にマナをばらまくパッシブ
            int autoCreatemanaTwo;
            // This second passive rolls on its own, so both passives can spawn mana from the same
            // recast.
            if (GetAutoAbilityParam(Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1340, out autoCreatemanaTwo) &&
                (int)(Api.GetRandomUnsignedInteger() % 100) < autoCreatemanaTwo)
            {
                Vector3 pos;
                Transform node = chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_CENTER));
                if (node != null)
                {
                    pos = node.position;
                }
                else
                {
                    pos = chara.transform.position;
                }
                BattleManager.Instance.CreateMana(this, pos, ElementAttributeType.OriginalMax, m_recastManaNum);
            }

            // プレイヤーGUI表示を更新
            Gui.Api.ShowBattleElementDrive(m_recastAttribute);

            // The end sound chosen in the branch above plays last, after every effect has been
            // applied.
            PlayStateSound(sndType);
        }

        // リジスト処理考査
        void ProcessRecastResist(ElementAttributeType attribute, int manaNum, int recoverParam, bool updateGui)
        {
            // The effect id is RESIST_FIRE plus the element index, so the resist ids must follow
            // element order.
            int effectId = BattleStatusEffect.SpecialEffectId.RESIST_FIRE + (int)attribute;
            // The gimmick updates below run only when the resist status was added; the visual
            // effect, optional heal and sound run regardless.
            if (AddStatusEffect(effectId, 1, BattleStatusEffect.StateType.Normal, manaNum) == true)
            {
                if (effectId == BattleStatusEffect.SpecialEffectId.RESIST_FIRE)
                {
                    var mr901StatusArr = GetStatusEffectEntry(BattleStatusEffect.GroupType.GimmickMr0901);
                    if (mr901StatusArr != null)
                    {
                        // If the gimmick's stored fire value is greater than the drive level, it
                        // is reduced by that level; otherwise the gimmick is removed.
                        if (mr901StatusArr[(int)BattleStatusEffect.GimmickMr0901ParamIndex.RESIST_FIRE] > manaNum)
                        {
                            AddStatusEffect(82, -manaNum, BattleStatusEffect.StateType.Normal);
                        }
                        else
                        {
                            RemoveStatusEffect(BattleStatusEffect.GroupType.GimmickMr0901, BattleStatusEffect.StateType.Strong);
                        }
                    }
                }
                else if (effectId == BattleStatusEffect.SpecialEffectId.RESIST_WATER &&
                        IsStatusEffectEntry(BattleStatusEffect.GroupType.GimmickMr0301) == true)
                {
                    RemoveStatusEffect(BattleStatusEffect.GroupType.GimmickMr0301, BattleStatusEffect.StateType.Strong);
                }

                if (updateGui == true)
                {
                    UpdateStatusEffectGui(false);
                }
            }

            // 属性別リジスト演出
            Ixrelin.Effect.Api.CreateInstanceArg arg = new Ixrelin.Effect.Api.CreateInstanceArg();
            // Each element has its own resist effect; no case sets a sub-resource for attributes
            // outside the six listed.
            arg.m_strResourceName = Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident);
            arg.m_BindActor = chara.gameObject;
            switch (attribute)
            {
                case ElementAttributeType.Fire:
                    arg.m_strSubResource = "resist_001"; break;
                case ElementAttributeType.Water:
                    arg.m_strSubResource = "resist_002"; break;
                case ElementAttributeType.Wind:
                    arg.m_strSubResource = "resist_004"; break;
                case ElementAttributeType.Earth:
                    arg.m_strSubResource = "resist_003"; break;
                case ElementAttributeType.Light:
                    arg.m_strSubResource = "resist_005"; break;
                case ElementAttributeType.Dark:
                    arg.m_strSubResource = "resist_006"; break;
            }
            Ixrelin.Effect.Api.CreateInstance(arg);

            // 特殊ドライブ発動で瀕死の自分を回復
            if (0 != recoverParam)
            {
                // The heal is a percentage of max HP per drive level, rounded half up: HpMax 1000,
                // param 5 and level 4 give 200.
                int value = (int)((HpMax * recoverParam * manaNum * 0.01f) + 0.5f);
                AddHp(value);
                Gui.Api.ShowDamagePopup(chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.MAGIC_HIT)), Ixrelin.Gui.Constants.PopUpValueKind.Heal, value);
            }

            // サウンド
            string soundResourceName = Sound.Api.GetSoundResourceName("Resident");
            Sound.Api.CreateSound(SoundManager.SoundCategory.Field_3D, soundResourceName, "system_se_ed_resist", 1.0f, 0, 0, instance.transform.position, null);

        }

        // リキャスト特殊効果考査
        void ProcessRecastRecover(int manaNum, float recoverRate)
        {
            // The heal is max HP times level times rate, rounded half up: HpMax 1000, level 5 and
            // rate 0.08 give 400.
            int value = (int)((HpMax * manaNum * recoverRate) + 0.5f);
            // A zero result skips the heal, popup, effect and gimmick removal, but the recovery
            // sound below still plays.
            if (value != 0)
            {
                AddHp(value);

                Gui.Api.ShowDamagePopup(chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.MAGIC_HIT)), Ixrelin.Gui.Constants.PopUpValueKind.Heal, value);

                Ixrelin.Effect.Api.CreateInstanceArg arg = new Ixrelin.Effect.Api.CreateInstanceArg();
                arg.m_strResourceName = Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident);
                arg.m_strSubResource = "keal_002";
                arg.m_BindActor = chara.gameObject;
                Ixrelin.Effect.Api.CreateInstance(arg);
                // A heal that lands also clears the GimmickMr0301 status.
                if (IsStatusEffectEntry(BattleStatusEffect.GroupType.GimmickMr0301) == true)
                {
                    RemoveStatusEffect(BattleStatusEffect.GroupType.GimmickMr0301, BattleStatusEffect.StateType.Strong);
                }
            }

            // サウンド
            string soundResourceName = Sound.Api.GetSoundResourceName("Resident");
            Sound.Api.CreateSound(SoundManager.SoundCategory.Field_3D, soundResourceName, "system_se_ed_hp_recovery", 1.0f, 0, 0, instance.transform.position, null);
        }

        /// <summary>
        /// リキャスト処理更新
        /// </summary>
        public void UpdateRecast(float deltaTime)
        {
            // Advances the recast sequence one frame at a time: Begin waits for the start motion,
            // Recast waits for mana drawing to stop, and End applies the effect and decides what
            // the player does next.
            switch (m_recastSubState)
            {
                case RecastSubStateType.Begin:
                    if (chara.IsMotionPlayEnd(0) == true)
                    {
                        // If mana is still being drawn, the looping absorb motion plays; otherwise
                        // the sequence goes straight to the end motion.
                        if (BattleManager.Instance.IsDrawingMana() == true)
                        {
                            // リキャスト実行
                            if (PlayMotion("b_absorb1_1") == true)
                            {
                                m_recastSubState = RecastSubStateType.Recast;
                            }
                        }
                        else
                        {
                            EndRecastAction();
                        }
                    }
                    break;

                case RecastSubStateType.Recast:
                    if (BattleManager.Instance.IsDrawingMana() == false)
                    {
                        EndRecastAction();
                    }
                    break;

                case RecastSubStateType.End:
                    // The effect applies once the end motion passes the resident recastProcessSec
                    // (default 0.5); the end motion must run past that time for the effect to
                    // apply.
                    if(m_processRecast == false && chara.GetMotionPlaySecond() > Ixrelin.Field.Api.GetResidentFloat("recastProcessSec",0.5f))
                    {
                        ProcessRecast();
                    }

                    if (chara.IsMotionPlayEnd(0) == true)
                    {
                        m_processRecast = false;
                        OnActionEnd(); // アクションエンド

                        // With no actions left, the manager is told so it can continue the turn.
                        if (m_actionNum == 0)
                        {
                            BattleManager.Instance.OnEnemyNoActionPlayerActionContinue();
                        }

                        // 最後の行動（=RequestIdle）でない場合は、行動序盤と同じく通常攻撃のparamを0に初期化
                        if (0 < m_actionNum)
                        {
                            // With actions remaining, the player goes back to idle for the next
                            // input and the combo and guard steps below are skipped.
                            SetStateIdle(false);
                            return;
                        }

                        UpdatePadComboTurn();

                        // On the last action, a pending pad ability takes over; otherwise the
                        // player moves into guard.
                        if (IsUsePadAbility() == true)
                        {
                            UsePadAbility();
                            return;
                        }
                        else
                        {   //アクション終了
                            //プレイヤーのみガードに移行する
                            StartGuard();

                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 【プレイヤーのみ】ジョブチェンジ処理
        /// </summary>
        public bool UseJobChange()
        {
            // Starts a job change only when player input is accepted and the charge turn is 0, or
            // the debug flag allows it. Returns true when the change started.
            bool isAction = false;
            if (IsPlayerInput())
            {
                // The debug flag freeJobChange skips the charge wait.
                if(BattleManager.Instance.PlayerJobChangeChargeTurn == 0 || BattleManager.Instance.DebugParameter.freeJobChange)
                {
                    OnActionEnd();

                    m_playerActionType = PlayerActionType.JobChange;
                    BattleManager.Instance.SaveData();

                    OnActionStart(false);

                    DecrementActionNum();
                    if(IsEnemy() == false)
                    {
                        Gui.Api.SetBattlePlayerAttackCount(m_actionNum, GuiBattlePlayerTurnEffect.None);
                    }

                    // 通常攻撃カウントを初期化
                    m_normalAttackNum = 0;
                    BattleManager.Instance.ChainNum = 0;

                    // スロー無効
                    BattleManager.Instance.EndSlow();

                    // ロックオンカメラから通常カメラに戻す
                    BattleManager.Instance.ChangeTargetSelectCamera(false);

                    // The same danger-area test as a recast decides between a backstep first and
                    // an immediate job change.
                    Vector3 pos = chara.transform.position;
                    pos.y = 0.0f;

                    Vector3 backStepBaseDir = GetBackStepBaseDir();

                    float dotDir = Vector3.Dot(backStepBaseDir, pos.normalized);
                    float distance = pos.magnitude;

                    // プレイヤーデンジャー内ならバクステ
                    if (distance < BattleManager.Instance.GetPlayerAreaDistanceStart() || dotDir < 0.5f)
                    {
                        Vector3 v = GetBackStepVector();
                        float backStepMag = v.magnitude;

                        string motionName;
                        float animationLength;

                        // The motion name and the second out value depend on the backstep
                        // distance; that value is the divisor for the motion scale.
                        GetToIdleBackStepMotionInfo(out motionName, out animationLength, backStepMag);

                        if (PlayMotion(motionName) == true)
                        {
                            if (0.0f < backStepMag)
                            {
                                // A 3.0-long backstep with a value of 2.0 gives a scale of 1.5.
                                chara.AnimTransScale = backStepMag / animationLength;
                            }

                            chara.rotAngle = BackStepRotAngle;
                            chara.OnSetRotDirection(-v.normalized);

                            BattleManager.Instance.SetFairyFollowPlayer(true);    // プレイヤー妖精のみ追従
                        }

                        // The Back sub-state marks that the job change motion still has to follow
                        // the backstep. The JobChange state below is set even if the backstep
                        // motion didn't start.
                        m_areaState = AreaStateType.Neutral;
                        m_jobChangeSubState = JobChangeSubStateType.Back;
                    }
                    else
                    {
                        // ジョブチェンジ
                        JobChange();
                    }

                    State = StateType.JobChange;
                    isAction = true;
                }
            }

            return isAction;
        }

        /// <summary>
        /// ジョブチェンジ
        /// </summary>
        private void JobChange()
        {
            // Plays the change motion and switches to the action camera with no blend time, then
            // marks the JobChange sub-state.
            chara.PlayMotion("b_change1");

            // カメラアクション
            BattleManager.Instance.CameraManager.SetInterpolation(0.0f, CameraSequence.BlendType.Curve, true);
            BattleManager.Instance.CameraManager.InitAction("a_jobchange1", this);
            BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.Action);
            m_jobChangeSubState = JobChangeSubStateType.JobChange;
        }

        /// <summary>
        /// 【プレイヤーのみ】オプティマチェンジ処理
        /// </summary>
        public bool UseOptimaChange(int optimaType)
        {
            // Works like UseJobChange but has no charge check and doesn't spend an action count or
            // update the attack counter GUI. The optima type is stored as an offset from
            // OptimaChange in the action type. Returns false when player input isn't accepted.
            bool isAction = false;
            if (IsPlayerInput())
            {
                OnActionEnd();

                m_playerActionType = (PlayerActionType)(PlayerActionType.OptimaChange + optimaType);
                BattleManager.Instance.SaveData();

                OnActionStart(false);

                // 通常攻撃カウントを初期化
                m_normalAttackNum = 0;
                BattleManager.Instance.ChainNum = 0;

                // スロー無効
                BattleManager.Instance.EndSlow();

                // ロックオンカメラから通常カメラに戻す
                BattleManager.Instance.ChangeTargetSelectCamera(false);

                Vector3 pos = chara.transform.position;
                pos.y = 0.0f;

                Vector3 backStepBaseDir = GetBackStepBaseDir();

                float dotDir = Vector3.Dot(backStepBaseDir, pos.normalized);
                float distance = pos.magnitude;

                // プレイヤーデンジャー内ならバクステ
                if (distance < BattleManager.Instance.GetPlayerAreaDistanceStart() || dotDir < 0.5f)
                {
                    Vector3 v = GetBackStepVector();
                    float backStepMag = v.magnitude;

                    string motionName;
                    float animationLength;

                    GetToIdleBackStepMotionInfo(out motionName, out animationLength, backStepMag);

                    if (PlayMotion(motionName) == true)
                    {
                        if (0.0f < backStepMag)
                        {
                            chara.AnimTransScale = backStepMag / animationLength;
                        }

                        chara.rotAngle = BackStepRotAngle;
                        chara.OnSetRotDirection(-v.normalized);

                        BattleManager.Instance.SetFairyFollowPlayer(true);    // プレイヤー妖精のみ追従
                    }

                    m_areaState = AreaStateType.Neutral;
                    // The Back sub-state marks that OptimaChange still has to run after the
                    // backstep.
                    m_optimaChangeSubState = OptimaChangeSubStateType.Back;
                }
                else
                {
                    // オプティマチェンジ
                    OptimaChange();
                }

                // The state is set in both branches, including when the backstep motion failed to
                // start.
                State = StateType.OptimaChange;
                isAction = true;
            }

            return isAction;
        }
        #endregion
    }
}
