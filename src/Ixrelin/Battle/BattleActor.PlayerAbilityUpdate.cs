/*
 * Runs the player's battle ability sequence one frame at a time as a sub-state machine. The player
 * absorbs mana, may run toward a close target or back into the area range, uses the ability, waits
 * on hits, break cameras, fairy turns or kills, and finally returns to guard or idle.
 * UpdatePlayerAbility switches on m_abilitySubState and moves it forward. UpdatePlayerGuard does
 * the same for m_guardSubState through the jump, land and guard motions. ToIdleBackStep and
 * ToGuardBackStep share one test, built from the horizontal distance from the world origin and a
 * facing dot product, that decides whether to play a back-step motion scaled to the needed
 * distance. State is shared through fields such as m_areaState, m_actionNum, m_normalAttackNum,
 * m_safetyProcSec and m_breakWaitSec, and through the BattleManager singleton and its camera
 * manager.
 */
using System;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Sound;
using UnityEngine;
using Ixrelin.App;
using Ixrelin.Field;
using Ixrelin.Gui;

namespace Ixrelin.Battle
{
    /// <summary>
    /// バトルで登場するモーションを持ったキャラクター(プレイヤー・エネミー）
    /// </summary>
	public partial class BattleActor : IDisposable, IBaseActor
    {
        /// <summary>
        /// Called once per frame with the frame's elapsed seconds, which are used only to count
        /// down m_safetyProcSec and m_breakWaitSec. Most wait states end the same way: notify the
        /// manager when m_actionNum is exactly zero, go to InputWait while actions remain,
        /// otherwise run the pad-combo turn and either use a pad ability or end the action and go
        /// to ToGuard.
        /// </summary>
        private void UpdatePlayerAbility(float deltaTime)
        {
            switch (m_abilitySubState)
            {
                // The first absorb motion on layer 0 must finish before anything is decided. The
                // sequence then skips the loop when absorbing is already complete.
                case AbilitySubStateType.AbsorbBegin:
                    if (chara.IsMotionPlayEnd(0))
                    {
                        bool nextPhase = false;
                        // "Absorb complete" means different things by source. For a pad ability it
                        // waits for the GUI's pad attack power display. Otherwise it waits until
                        // the manager stops drawing mana.
                        if (m_padAbility)
                        {
                            nextPhase = Ixrelin.Gui.Api.IsPadAttackPowerShown();
                        }
                        else
                        {
                            nextPhase = !BattleManager.Instance.IsDrawingMana();
                        }

                        if (nextPhase)
                        {
                            // ProcPadCombo runs before the closing motion and effect, so combo
                            // processing happens on the same frame absorbing completes.
                            ProcPadCombo();
                            //  吸収完了の処理
                            PlayMotion("b_absorb1_2");
                            m_abilitySubState = AbilitySubStateType.AbsorbEnd;
                            CreateAbsorbEffect();

                            // The camera is told that absorbing ended, on the same frame as the
                            // end motion and effect.
                            BattleManager.Instance.CameraManager.TriggerAction(
                                BattleCameraAction.TriggerType.ManaAbsorbEnd, this);
                        }
                        else
                        {
                            //  吸収ループの処理
                            PlayMotion("b_absorb1_1");
                            // Not complete yet: the loop motion plays and AbsorbLoop polls the
                            // same condition every frame.
                            m_abilitySubState = AbilitySubStateType.AbsorbLoop;
                        }
                    }
                    break;

                // Unlike AbsorbBegin, this state does not wait for a motion to end. It moves to
                // AbsorbEnd on the first frame the completion condition holds.
                case AbilitySubStateType.AbsorbLoop:

                    bool conditionB = false;

                    if (m_padAbility)
                    {
                        conditionB = Ixrelin.Gui.Api.IsPadAttackPowerShown();
                    }
                    else
                    {
                        conditionB = !BattleManager.Instance.IsDrawingMana();
                    }

                    if (conditionB)
                    {
                        ProcPadCombo();

                        //  吸収完了の処理
                        PlayMotion("b_absorb1_2");
                        m_abilitySubState = AbilitySubStateType.AbsorbEnd;
                        CreateAbsorbEffect();
                        BattleManager.Instance.CameraManager.TriggerAction(
                                BattleCameraAction.TriggerType.ManaAbsorbEnd, this);
                    }
                    break;

                case AbilitySubStateType.AbsorbEnd:

                    // Needs the end motion finished and at least one queued request. Only the
                    // first entry of m_requestAbilitys is read. With an empty or null list the
                    // state stays here.
                    if (chara.IsMotionPlayEnd(0) && m_requestAbilitys != null && m_requestAbilitys.Count > 0)
                    {
                        RecordSheet18.Record info = RecordSheet18.Find(m_requestAbilitys[0].abilityId);

                        // With no RecordSheet18 record the sub-state is left unchanged, so this
                        // test repeats next frame. The fairy-follow call below still runs.
                        if (info != null)
                        {
                            // A zero GetVerifiedSbyteValue11 takes the branch that approaches a
                            // close-attack position. Any other value takes the branch that keeps
                            // the player within the area end distance.
                            if (info.GetVerifiedSbyteValue11() == 0)
                            {
                                // -1 is a sentinel meaning no close-attack position was found. The
                                // run test below then fails and UseAbility is tried in place.
                                float targetLen = -1;
                                Vector3 targetPos;
                                if (GetCloseAttackPos(out targetPos))
                                {
                                    // The destination's y is zeroed before it is stored. The start
                                    // position keeps the character's real height.
                                    targetPos.y = 0;
                                    m_moveAttackPos = targetPos;
                                    m_moveAttackStartPos = chara.transform.position;
                                    targetLen = Vector3.Distance(m_moveAttackStartPos, m_moveAttackPos);
                                }

                                float requiredDist = info.GetVerifiedFloatValue12();

                                // The player runs only when a position was found and it lies
                                // farther than the record's float value 12. Example: requiredDist
                                // 2.0 and targetLen 5.0 runs; targetLen 1.5 uses the ability in
                                // place.
                                if ((0 <= targetLen) && (requiredDist < targetLen))
                                {
                                    PlayMotion("b_run1");

                                    // Run speed and turn speed come from resident float settings,
                                    // defaulting to 12 and 360 when not set.
                                    chara.moveSpeed = Ixrelin.Field.Api.GetResidentFloat("closeAttackSpeedStart", 12.0f);
                                    chara.OnSetMoveDirection((m_moveAttackPos - m_moveAttackStartPos).normalized);
                                    chara.rotAngle = Ixrelin.Field.Api.GetResidentFloat("closeAttackRotAngleSpeed", 360.0f);

                                    PlayStateSound(StateSound.StateSoundType.Run);

                                    // Arms the safety timer. Run forces the ability once it
                                    // reaches zero, even if the destination was never reached.
                                    m_safetyProcSec = SafetyProcSec;

                                    m_abilitySubState = AbilitySubStateType.Run;
                                    // Marks the player as in the close area; ToGuard and InputWait
                                    // later use this to choose a back-step.
                                    m_areaState = AreaStateType.Close;
                                }
                                else if (UseAbility())
                                {
                                    // UseAbility returned true, so the ability starts. If it
                                    // returns false the state stays AbsorbEnd and the whole check
                                    // repeats next frame.
                                    m_abilitySubState = AbilitySubStateType.Ability;

                                    // The area state comes from the horizontal distance to the
                                    // world origin. Example: position (3, 1, 4) gives 5, which is
                                    // Close if the area start distance is larger than 5, otherwise
                                    // Neutral.
                                    Vector3 v = chara.transform.position;
                                    v.y = 0;
                                    float targetNrm = v.magnitude;
                                    if (targetNrm < BattleManager.Instance.GetPlayerAreaDistanceStart())
                                    {
                                        m_areaState = AreaStateType.Close;
                                    }
                                    else
                                    {
                                        m_areaState = AreaStateType.Neutral;
                                    }
                                }
                                // In this branch the absorb effect loop is turned off whichever
                                // way the run test went, including when UseAbility failed.
                                SetAbsorbEffectLoopOff();
                            }
                            else
                            {
                                Vector3 v = chara.transform.position;
                                v.y = 0;
                                float targetNrm = v.magnitude;
                                // The player runs only when outside the area end distance scaled
                                // by FarRunAreaDistanceEndAdjustScale. Example: end 10 and scale
                                // 1.2 give a threshold of 12, so a player at 15 runs and one at 11
                                // uses the ability in place.
                                if (BattleManager.Instance.GetPlayerAreaDistanceEnd() * FarRunAreaDistanceEndAdjustScale < targetNrm)
                                {
                                    // The run direction points from the player to the target, both
                                    // flattened to the ground plane, so the player moves
                                    // horizontally.
                                    Vector3 tv = m_targetActor.chara.transform.position;
                                    tv.y = 0;

                                    PlayMotion("b_run1");
                                    chara.moveSpeed = Ixrelin.Field.Api.GetResidentFloat("closeAttackSpeedStart", 12.0f);
                                    chara.OnSetMoveDirection((tv - v).normalized);
                                    chara.rotAngle = Ixrelin.Field.Api.GetResidentFloat("closeAttackRotAngleSpeed", 360.0f);

                                    PlayStateSound(StateSound.StateSoundType.Run);

                                    // RunNeutral uses the same safety timer as Run, so a run that
                                    // never gets back within range still ends.
                                    m_safetyProcSec = SafetyProcSec;

                                    m_abilitySubState = AbilitySubStateType.RunNeutral;
                                }
                                else if (UseAbility())
                                {
                                    m_abilitySubState = AbilitySubStateType.Ability;
                                }
                            }
                        }
                        // Fairy following is switched off once the end motion has finished and a
                        // request exists, whatever branch ran above.
                        BattleManager.Instance.SetFairyFollowPlayer(false);
                    }
                    break;

                case AbilitySubStateType.Run:

                    // The timer drops even on frames where the ability cannot start yet, so the
                    // forced start below fires after SafetyProcSec seconds.
                    m_safetyProcSec -= deltaTime;

                    //  移動先が動くターゲットの場合に妖精のナビゲートに会わせて更新
                    Vector3 run_pos;
                    // A moving target can change the close-attack position, so the destination is
                    // refreshed each frame. It keeps the start y so the distance check is not
                    // affected by height.
                    if (GetCloseAttackPos(out run_pos))
                    {
                        m_moveAttackPos = run_pos;
                        m_moveAttackPos.y = m_moveAttackStartPos.y;
                    }

                    // 移動先地点に近づいたらアビリティ始動
                    RecordSheet18.Record info2 = RecordSheet18.Find(m_requestAbilitys[0].abilityId);

                    if (info2 != null)
                    {
                        // The ability starts when within the record's float value 12 of the
                        // destination, or when the safety timer has run out. If UseAbility fails
                        // the player keeps running and retries next frame.
                        if (info2.GetVerifiedFloatValue12() >= Vector3.Distance(chara.transform.position, m_moveAttackPos)
                            || (m_safetyProcSec <= 0))
                        {
                            if (UseAbility())
                            {
                                //  移動開始時のターゲットの位置に顔を向ける
                                chara.OnSetStopDirection((m_moveAttackPos - m_moveAttackStartPos).normalized);
                                // Before switching, the player is turned to face along the
                                // original start-to-destination direction, not the refreshed one.
                                m_abilitySubState = AbilitySubStateType.Ability;
                            }
                        }
                    }
                    break;

                // Ends the outward run once the player's horizontal distance from the origin is
                // back within the area end distance, or the safety timer expires.
                case AbilitySubStateType.RunNeutral:

                    m_safetyProcSec -= deltaTime;

                    Vector3 v4 = chara.transform.position;
                    v4.y = 0;
                    float targetNrm2 = v4.magnitude;

                    if ((BattleManager.Instance.GetPlayerAreaDistanceEnd() >= targetNrm2) || (m_safetyProcSec <= 0))
                    {
                        if (UseAbility())
                        {
                            Vector3 tv = m_targetActor.chara.transform.position;
                            tv.y = 0;

                            // The player is stopped facing the target on the ground plane, using
                            // the same flattened vectors as when the run started.
                            chara.OnSetStopDirection((tv - v4).normalized);
                            m_abilitySubState = AbilitySubStateType.Ability;
                        }
                    }
                    break;

                // Checked every frame while the ability motion plays. The ability element's record
                // drives both the FX trigger and the per-type handling below.
                case AbilitySubStateType.Ability:

                    var info3 = GetBattleAbilityElem();

                    //  アビリティファイルにFXファイルが指定されていたらアビリティ始動
                    if (!string.IsNullOrEmpty(info3.GetVerifiedTextValue62()))
                    {
                        // The FX starts at frame GetVerifiedShortValue63 of the motion, or at
                        // motion end if that frame is never reached. The break leaves the whole
                        // sub-state switch, so the per-type handling is skipped on that frame.
                        if ((info3.GetVerifiedShortValue63() <= chara.GetMotionPlayFrame()) ||
                            chara.IsMotionPlayEnd(0))
                        {
                            UseAbility(info3.GetVerifiedTextValue62(), m_abilityLevel, (int)info3.GetVerifiedShortValue64(),
                                AbilityJobMatch, true);
                            break;
                        }
                    }

                    //  アビリティ種別ごとのアニメーション
                    switch ((AbilityType)info3.GetVerifiedSbyteValue11())
                    {
                        // Close abilities: while a damage source still exists the player returns
                        // to idle and waits in HitWait. Otherwise progress waits for a
                        // shortcut-out number or the action's end.
                        case AbilityType.Close:
                            if (BattleManager.Instance.IsDamageSourceExist())
                            {
                                if (chara.IsMotionPlayEnd(0))
                                {
                                    if (PlayMotion("b_idle1"))
                                    {
                                        m_abilitySubState = AbilitySubStateType.HitWait;
                                    }
                                }
                            }
                            else
                            {
                                if ((m_shortCutOutNumbers.Count > 0) ||
                                    IsActionEnd())
                                {
                                    // Exactly zero remaining actions notifies the manager. Zero or
                                    // fewer goes on to the pad combo. A positive count moves to
                                    // HitAfter once a shortcut-out number exists or the motion
                                    // ends.
                                    if (m_actionNum == 0)
                                    {
                                        BattleManager.Instance.OnEnemyNoActionPlayerActionContinue();
                                    }

                                    if (m_actionNum <= 0)
                                    {
                                        //  エネミーのパッシブ発動を待ってからパッドコン発動
                                        UpdatePadComboTurn();

                                        if (IsUsePadAbility())
                                        {
                                            UsePadAbility();
                                        }
                                        else
                                        {
                                            OnActionEnd();

                                            // The back-step goes to neutral when the target is
                                            // dead, otherwise to the interval position.
                                            ToGuardBackStep(TargetActor.IsDead());

                                            // The normal attack counter is reset before guarding,
                                            // so the every-third-attack camera rules restart from
                                            // zero.
                                            m_normalAttackNum = 0;
                                            m_abilitySubState = AbilitySubStateType.ToGuard;
                                        }
                                    }
                                    else if ((m_shortCutOutNumbers.Count > 0) ||
                                        chara.IsMotionPlayEnd(0))
                                    {
                                        m_abilitySubState = AbilitySubStateType.HitAfter;
                                    }
                                }
                            }
                            break;

                        case AbilityType.Far:
                            // m_cutChange makes the close-attack camera setup run once per
                            // ability.
                            if (m_cutChange)
                            {
                                BattleManager.Instance.CameraManager.SetInterpolation(
                                    Ixrelin.Field.Api.GetResidentFloat("closeAttackCameraInterpolationTime", 4.0f),
                                    CameraSequence.BlendType.Curve, true);
                                // Escape is enabled for a boss on its last break turn, or when
                                // m_normalAttackNum is a multiple of 3, zero included. Example: 0,
                                // 3 or 6 enable it; 4 does not.
                                bool escEnable = (BattleManager.Instance.m_boss && m_targetActor.IsLastBreakTurn()) ||
                                                  m_normalAttackNum % 3 == 0;
                                BattleManager.Instance.CameraManager.InitCloseAttack(BattleManager.Instance.m_boss, this,
                                    TargetActor, true, escEnable, Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT);
                                m_cutChange = false;
                            }

                            // A hit with no damage source left ends the shot. A motion name ending
                            // in "_" moves to its "2" part (for example "x_" becomes "x_2") before
                            // HitAfter.
                            if (((m_actionFlagBit & ActionFlagBitType.Hit) != 0) && !(BattleManager.Instance.IsDamageSourceExist()))
                            {
                                if((m_playMotionName.Length >= 1) && (m_playMotionName[m_playMotionName.Length-1] == '_'))
                                {
                                    PlayMotion(m_playMotionName + "2");
                                }
                                
                                m_abilitySubState = AbilitySubStateType.HitAfter;
                            }
                            else
                            {
                                // With no hit yet, a finished "_" motion continues with its "1"
                                // part and any other motion falls back to b_idle1. HitWait is
                                // entered only if PlayMotion succeeds, so a failed play retries
                                // next frame.
                                if (chara.IsMotionPlayEnd(0))
                                {
                                    string nextMotionName = m_playMotionName;

                                    if ((m_playMotionName.Length >= 1) && (m_playMotionName[m_playMotionName.Length - 1] == '_'))
                                    {
                                        nextMotionName += "1";
                                    }
                                    else
                                    {
                                        nextMotionName = "b_idle1";
                                    }

                                    if (PlayMotion(nextMotionName))
                                    {
                                        m_abilitySubState = AbilitySubStateType.HitWait;
                                    }
                                }
                            }
                            break;

                        // Support abilities end the action at motion end before looking at
                        // m_actionNum, unlike the Close path, which checks the count first.
                        case AbilityType.Support:
                            if (chara.IsMotionPlayEnd(0))
                            {
                                OnActionEnd();
                                if (m_actionNum == 0)
                                {
                                    BattleManager.Instance.OnEnemyNoActionPlayerActionContinue();
                                }

                                if (m_actionNum > 0)
                                {
                                    // Actions remain, so the player goes straight to idle instead
                                    // of guarding.
                                    SetStateIdle(false, 0, -1);
                                }
                                else
                                {
                                    UpdatePadComboTurn();
                                    if (IsUsePadAbility())
                                    {
                                        UsePadAbility();
                                    }
                                    else
                                    {
                                        //  フェアリーアクションに戻る
                                        StartGuard();
                                    }
                                }
                            }
                            break;
                    }
                    break;

                case AbilitySubStateType.HitWait:
                    // Same hit test as the Far case. The record lookup only gates the switch to
                    // the "2" motion, and HitAfter is entered either way.
                    if (((m_actionFlagBit & ActionFlagBitType.Hit) != 0) && !(BattleManager.Instance.IsDamageSourceExist()))
                    {
                        var info4 = GetBattleAbilityElem();

                        if (info4 != null)
                        {
                            if ((m_playMotionName.Length >= 1) && (m_playMotionName[m_playMotionName.Length - 1] == '_'))
                            {
                                PlayMotion(m_playMotionName + "2");
                            }
                        }

                        m_abilitySubState = AbilitySubStateType.HitAfter;
                    }
                    else
                    {
                        // With no hit, the player gives up once the current motion has looped more
                        // than 8 times. It returns to idle with the target-select camera.
                        if (chara.GetLoopCount() > 8)
                        {
                            SetStateIdle(false, 0, -1);
                            BattleManager.Instance.ChangeTargetSelectCamera(false);
                        }
                    }
                    break;

                // HitAfter first handles a just-broken target, which can redirect to a fairy,
                // camera or timer state. The common exit below runs only if the state is still
                // HitAfter.
                case AbilitySubStateType.HitAfter:

                    //  ブレイクタイミングで撤退アニメーションへ進行
                    if (m_targetActor.IsJustBreak())
                    {
                        // breakTimeCameraInit stays true on the fairy-encourage path too, so the
                        // back-step check below runs for that path as well.
                        bool breakTimeCameraInit = true;
                        if (!m_targetActor.IsDead() &&
                            BattleManager.Instance.ProcFairyEncourage())
                        {
                            // A fairy encourage happens only for a living target and only when
                            // ProcFairyEncourage returns true.
                            m_abilitySubState = AbilitySubStateType.FairyActionWait;
                        }
                        else
                        {
                            // バックダッシュメイン行動(「弱者狩り」)の場合、ブレイクタイムカメラを設定しない
                            if (m_abilityId == m_jobAbilityId)
                            {
                                // When the ability is the job ability, no break camera is set and
                                // the back-step block below is skipped. The common HitAfter exit
                                // then runs on this same frame.
                                breakTimeCameraInit = false;
                            }
                            else
                            {
                                // The target's UnitSheet2 record can name a break action in
                                // GetText31. That action plays with zero interpolation, and
                                // BreakCameraWait then waits for the camera to come back.
                                var info5 = UnitSheet2.Find(m_targetActor.chara.spec);
                                //  ブレイク時演出指定がある場合は演出合わせ
                                if (info5 != null && !string.IsNullOrEmpty(info5.GetText31()))
                                {
                                    BattleManager.Instance.CameraManager.SetInterpolation(0.0f, CameraSequence.BlendType.Curve, true);
                                    BattleManager.Instance.CameraManager.InitAction(info5.GetText31(), m_targetActor, false, true);
                                    BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.Action);

                                    m_abilitySubState = AbilitySubStateType.BreakCameraWait;
                                }
                                else
                                {
                                    // With no break action, a fixed 1 second wait runs under the
                                    // target-select camera, aimed at the target's position.
                                    m_breakWaitSec = 1.0f;
                                    m_abilitySubState = AbilitySubStateType.BreakTimeWait;

                                    float interpolationSec = 0.7f;
                                    // Every third attack against a non-boss scales the 0.7 second
                                    // blend by scaleTime. Example: m_normalAttackNum 3 gives 0.7 ×
                                    // scaleTime; 0 and 4 keep 0.7.
                                    if ((m_normalAttackNum > 0) && (m_normalAttackNum % 3 == 0) &&
                                        !(BattleManager.Instance.m_boss))
                                    {
                                        interpolationSec *= scaleTime;
                                    }
                                    BattleManager.Instance.CameraManager.SetInterpolation(interpolationSec, CameraSequence.BlendType.Curve, true);
                                    BattleManager.Instance.CameraManager.InitTargetSelect(
                                               BattleManager.Instance.m_boss,
                                               this, m_targetActor);
                                    BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
                                    BattleManager.Instance.CameraManager.SetTargetSelectTargetPos(
                                        m_targetActor.chara.transform.position, true);
                                }
                            }
                        }

                        if (breakTimeCameraInit)
                        {
                            Vector3 myVec = this.chara.transform.position;
                            myVec.y = 0;

                            Vector3 backVec = GetBackStepBaseDir();
                            float baseDot = Vector3.Dot(backVec, myVec.normalized);

                            //  エリアの外側に待機中の自分が出ていて、
                            //  バックステップ演出で戻ることが可能であるタイミングの場合
                            float myNrm = myVec.magnitude;

                            // A back-step plays when the player is inside the area start distance
                            // or not facing along the back-step base direction (dot below 0.5). A
                            // player exactly at the origin meets both conditions.
                            if ((myNrm < BattleManager.Instance.GetPlayerAreaDistanceStart()) || (baseDot < 0.5f))
                            {
                                Vector3 v3 = GetBackStepVector();

                                float backVecNrm = v3.magnitude;

                                string backMotionName;
                                float settingStepNrm;
                                GetToIdleBackStepMotionInfo(out backMotionName, out settingStepNrm, backVecNrm);

                                if (PlayMotion(backMotionName))
                                {
                                    if (0 < backVecNrm)
                                    {
                                        // The motion's travel is scaled to the needed distance.
                                        // Example: 4.5 needed against a motion distance of 3 gives
                                        // 1.5. Zero distance keeps the previous scale.
                                        chara.AnimTransScale = backVecNrm / settingStepNrm;
                                    }
                                    chara.rotAngle = BackStepRotAngle;
                                    chara.OnSetRotDirection(-v3.normalized);

                                    BattleManager.Instance.SetFairyFollowPlayer(true);

                                    // m_actionEndRequest is set only when the back-step motion
                                    // actually played.
                                    m_actionEndRequest = true;
                                }

                                // The area becomes Neutral even if the back-step motion failed to
                                // play.
                                m_areaState = AreaStateType.Neutral;
                            }
                        }
                    }

                    // This runs only if no break branch above changed the state. That covers
                    // frames with no just-break and the job-ability case.
                    if (m_abilitySubState == AbilitySubStateType.HitAfter)
                    {
                        //  エネミーのパッシブ発動を待ってからパッドコン発動
                        if (m_actionNum == 0)
                        {
                            BattleManager.Instance.OnEnemyNoActionPlayerActionContinue();
                        }

                        if (m_actionNum > 0)
                        {
                            m_abilitySubState = AbilitySubStateType.InputWait;
                        }
                        else if (IsActionEnd() || chara.IsMotionPlayEnd(0))
                        {
                            UpdatePadComboTurn();

                            if (IsUsePadAbility())
                            {
                                UsePadAbility();
                            }
                            else
                            {
                                OnActionEnd();

                                // A dead target always gets the neutral back-step. A living target
                                // gets the interval back-step only when at least one normal attack
                                // was counted.
                                if (TargetActor.IsDead())
                                {
                                    ToGuardBackStep(true);
                                }
                                else
                                {
                                    if (m_normalAttackNum != 0)
                                    {
                                        ToGuardBackStep();
                                    }
                                }

                                m_normalAttackNum = 0;
                                m_abilitySubState = AbilitySubStateType.ToGuard;
                            }
                        }
                    }
                    break;
                // The idle motion is restored each time the break action's motion ends.
                case AbilitySubStateType.BreakCameraWait:
                    //  カメラが元に戻ったら終了
                    if (chara.IsMotionPlayEnd(0))
                    {
                        // Exiting waits for the camera to be back on target-select, or on the
                        // party attack camera in party mode. A looping motion is also accepted as
                        // finished here.
                        PlayIdleMotion(0, -1);
                    }
                    // 強制終了まわり
                    if ((BattleManager.Instance.CameraManager.CurrentCameraType == BattleCameraManager.CameraType.TargetSelect)
                        || (Ixrelin.App.Api.IsPartyMode() && (BattleManager.Instance.CameraManager.CurrentCameraType == BattleCameraManager.CameraType.PartyAttack)))
                    {
                        //  エネミーのパッシブ発動を待ってからパッドコン発動
                        if (m_actionNum == 0)
                        {
                            BattleManager.Instance.OnEnemyNoActionPlayerActionContinue();
                        }

                        if (m_actionNum > 0)
                        {
                            m_abilitySubState = AbilitySubStateType.InputWait;
                        }
                        else if (IsActionEnd() || chara.IsMotionPlayEnd(0) || chara.IsMotionLoop(0))
                        {
                            UpdatePadComboTurn();
                            if (IsUsePadAbility())
                            {
                                UsePadAbility();
                            }
                            else
                            {
                                OnActionEnd();
                                m_abilitySubState = AbilitySubStateType.ToGuard;
                            }
                        }
                    }
                    break;

                // Counts down the 1 second set in HitAfter. Once it runs out, the target-select
                // camera is unfocused and the common exit runs.
                case AbilitySubStateType.BreakTimeWait:
                    //  カメラが元に戻ったら終了
                    if (chara.IsMotionPlayEnd(0))
                    {
                        PlayIdleMotion(0, -1);
                    }

                    //  強制終了まわり
                    if (m_breakWaitSec > 0)
                    {
                        // The countdown is guarded so it stops at or below zero and does not keep
                        // going more negative.
                        m_breakWaitSec -= deltaTime;
                    }

                    if ((m_breakWaitSec <= 0))
                    {
                        BattleManager.Instance.CameraManager.SetTargetSelectUnfocus();

                        //  エネミーのパッシブ発動を待ってからパッドコン発動
                        if (m_actionNum == 0)
                        {
                            BattleManager.Instance.OnEnemyNoActionPlayerActionContinue();
                        }

                        if (m_actionNum > 0)
                        {
                            m_abilitySubState = AbilitySubStateType.InputWait;
                        }
                        else if (IsActionEnd() || chara.IsMotionPlayEnd(0) || chara.IsMotionLoop(0))
                        {
                            UpdatePadComboTurn();
                            if (IsUsePadAbility())
                            {
                                UsePadAbility();
                            }
                            else
                            {
                                OnActionEnd();
                                m_abilitySubState = AbilitySubStateType.ToGuard;
                            }
                        }
                    }
                    break;

                // Waits in idle until there is no fairy actor or the fairy has finished its turn.
                // The enemy action name is then hidden.
                case AbilitySubStateType.FairyActionWait:
                    //  妖精行動中は待機アニメに戻す
                    if (chara.IsMotionPlayEnd(0))
                    {
                        PlayIdleMotion(0, -1);
                    }

                    if ((BattleManager.Instance.FairyActor == null) || BattleManager.Instance.FairyActor.TurnEnd)
                    {
                        Ixrelin.Gui.Api.HideBattleEnemyActionName();

                        //  エネミーのパッシブ発動を待ってからパッドコン発動
                        if (m_actionNum == 0)
                        {
                            BattleManager.Instance.OnEnemyNoActionPlayerActionContinue();
                        }
                        if (m_actionNum > 0)
                        {
                            BattleManager.Instance.ChangeTargetSelectCamera(false);
                            m_abilitySubState = AbilitySubStateType.InputWait;
                        }
                        else if (IsActionEnd() || chara.IsMotionPlayEnd(0))
                        {
                            BattleManager.Instance.ChangeTargetSelectCamera(false);
                            Ixrelin.Gui.Api.HideBattleEnemyActionName();

                            UpdatePadComboTurn();
                            if (IsUsePadAbility())
                            {
                                UsePadAbility();
                            }
                            else
                            {
                                OnActionEnd();
                                m_abilitySubState = AbilitySubStateType.ToGuard;
                            }
                        }
                    }
                    break;

                // Runs after a kill with enemies remaining. m_breakWaitSec was loaded from
                // m_backInputTime by InputWait.
                case AbilitySubStateType.KillWait:

                    //  倒した瞬間
                    if (m_breakWaitSec > 0)
                    {
                        m_breakWaitSec -= deltaTime;
                    }
                    if (m_breakWaitSec <= 0)
                    {
                        //  エネミーのパッシブ発動を待ってからパッドコン発動
                        if (m_actionNum == 0)
                        {
                            BattleManager.Instance.OnEnemyNoActionPlayerActionContinue();
                        }

                        if (m_actionNum > 0)
                        {
                            // Actions remain: slow motion is started and status effects are
                            // settled before returning to InputWait.
                            BattleManager.Instance.StartSlow(false);
                            UpdateStatusEffectActionEnd();
                            m_abilitySubState = AbilitySubStateType.InputWait;
                        }
                        else if (IsActionEnd() || chara.IsMotionPlayEnd(0))
                        {
                            UpdatePadComboTurn();
                            if (IsUsePadAbility())
                            {
                                UsePadAbility();
                            }
                            else
                            {
                                OnActionEnd();
                                m_abilitySubState = AbilitySubStateType.ToGuard;
                            }
                        }
                    }
                    break;

                // Two paths: a dead target leads to the next target or the end of battle, and a
                // living or missing target runs the slow-motion input window.
                case AbilitySubStateType.InputWait:

                    //  次のターゲット選択が可能であり
                    //  エネミーがいなくなったらフェードアウト
                    if ((m_targetActor != null) && (m_targetActor.IsDead()))
                    {
                        if (chara.IsMotionPlayEnd(0) || IsActionEnd())
                        {
                            // The next target is chosen and the target-select camera is switched
                            // before the remaining enemy count is checked.
                            BattleManager.Instance.UpdateSelectedTarget();
                            BattleManager.Instance.ChangeTargetSelectCamera(true);

                            if (BattleManager.Instance.GetEnemyNum(true) <= 0)
                            {
                                BattleManager.Instance.ChangeTargetSelectCamera(true);
                                OnActionEnd();
                                // ToIdleBackStep returns true when it took over, by starting a
                                // back-step or going idle. ToIdle is used only when the player
                                // needs no back-step.
                                if (!ToIdleBackStep())
                                {
                                    m_abilitySubState = AbilitySubStateType.ToIdle;
                                }
                            }
                            else
                            {
                                // Enemies remain: a player not in the Neutral area steps back
                                // toward it, then waits m_backInputTime seconds in KillWait.
                                if (m_areaState != AreaStateType.Neutral)
                                {
                                    Vector3 v3 = GetBackStepVector();

                                    float backVecNrm = v3.magnitude;

                                    string backMotionName;
                                    float settingStepNrm;
                                    GetToIdleBackStepMotionInfo(out backMotionName, out settingStepNrm, backVecNrm);

                                    if (PlayMotion(backMotionName) && (0 < backVecNrm))
                                    {
                                        chara.AnimTransScale = backVecNrm / settingStepNrm;
                                    }

                                    chara.rotAngle = BackStepRotAngle;
                                    chara.OnSetRotDirection(-v3.normalized);
                                    m_areaState = AreaStateType.Neutral;
                                }

                                m_breakWaitSec = m_backInputTime;
                                m_abilitySubState = AbilitySubStateType.KillWait;
                            }

                            BattleManager.Instance.SetFairyFollowPlayer(true);
                        }
                    }
                    else
                    {
                        //  エネミーのパッシブ発動を待ってからパッドコン発動
                        if (m_actionNum == 0)
                        {
                            BattleManager.Instance.OnEnemyNoActionPlayerActionContinue();
                        }

                        // m_actionPass or having no actions left skips the slow window and goes to
                        // the pad combo below.
                        if ((m_actionNum > 0) && (m_targetActor != null) && !m_actionPass)
                        {
                            // The slow window starts when slowing is None. It adds the
                            // attack-timing effect and settles status effects.
                            if (BattleManager.Instance.GetSlowState() == BattleSlow.StateType.None)
                            {
                                BattleManager.Instance.StartSlow(false);
                                CreateAttackTimingEffect();
                                UpdateStatusEffectActionEnd();
                            }
                            else if (BattleManager.Instance.GetSlowState() == BattleSlow.StateType.SlowEnd)
                            {
                                // When the slow window ends without input, the chain and attack
                                // counts reset and the action ends. The player then backs off to
                                // idle.
                                BattleManager.Instance.ChainNum = 0;

                                m_normalAttackNum = 0;

                                OnActionEnd();

                                if (!ToIdleBackStep())
                                {
                                    // With no back-step needed, the player goes idle right away if
                                    // the motion has finished, ended or loops. Otherwise ToIdle
                                    // waits for it.
                                    if (chara.IsMotionPlayEnd(0) || IsActionEnd() || chara.IsMotionLoop(0))
                                    {
                                        SetStateIdle(false, 0, -1);
                                    }
                                    else
                                    {
                                        m_abilitySubState = AbilitySubStateType.ToIdle;
                                    }
                                }

                                BattleManager.Instance.SetFairyFollowPlayer(true);

                                if (!BattleManager.Instance.IsTargetChangeMode())
                                {
                                    BattleManager.Instance.ChangeTargetSelectCamera(false);
                                }
                            }
                            else
                            {
                                // While slowing is in progress, the player idles and
                                // ProcReserveAction runs each frame.
                                if (chara.IsMotionPlayEnd(0))
                                {
                                    PlayIdleMotion(0, -1);
                                }

                                ProcReserveAction();
                            }
                        }
                        else
                        {
                            //  エネミーのピュア待機の場合パッドコン処理へ
                            UpdatePadComboTurn();
                            // No actions left, no target, or m_actionPass set: the flow is the
                            // same as the Close ability end, a pad ability or guard after an
                            // interval back-step.
                            if (IsUsePadAbility())
                            {
                                UsePadAbility();
                            }
                            else
                            {
                                OnActionEnd();

                                ToGuardBackStep();

                                m_normalAttackNum = 0;
                                m_abilitySubState = AbilitySubStateType.ToGuard;
                            }
                        }
                    }
                    break;

                case AbilitySubStateType.ToIdle:
                    // Waits for the current motion to end or loop before going idle, so a running
                    // back-step is not cut off.
                    if (chara.IsMotionPlayEnd(0) || chara.IsMotionLoop(0))
                    {
                        SetStateIdle(false, 0, -1);
                    }
                    break;

                case AbilitySubStateType.ToGuard:
                    // A player in the Close area first plays b_back2, scaled to the connect
                    // distance over the resident motion distance (default 3). Example: 6 over 3
                    // gives scale 2. The area becomes Interval, so later frames take the else
                    // branch.
                    if (m_areaState == AreaStateType.Close)
                    {
                        // If b_back2 fails to play, the area stays Close and the back-step is
                        // retried next frame.
                        if (PlayMotion("b_back2"))
                        {
                            float backVecNrm = GetConnectBackStepMoveDistance();
                            chara.AnimTransScale = backVecNrm / Ixrelin.Field.Api.GetResidentFloat("cBackstepMotionMoveDistance", 3.0f);
                            m_areaState = AreaStateType.Interval;
                        }
                    }
                    else
                    {
                        if (chara.IsMotionPlayEnd(0) || chara.IsMotionLoop(0))
                        {
                            // After the motion, the player guards only while enemies remain and
                            // the manager is not waiting for input. Otherwise the player goes
                            // idle.
                            if (BattleManager.Instance.GetEnemyNum(true) > 0)
                            {
                                if (!BattleManager.Instance.IsInputWaiting())
                                {
                                    StartGuard();
                                }
                                else
                                {
                                    SetStateIdle(false, 0, -1);
                                }
                            }
                            else
                            {
                                SetStateIdle(false, 0, -1);
                            }
                        }
                    }

                    // The camera is pushed to target-select on every ToGuard frame during the
                    // player turn.
                    if (BattleManager.Instance.GetStep() == BattleManager.BattleStep.PlayerTurn)
                    {
                        BattleManager.Instance.ChangeTargetSelectCamera(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Airborne and landing flags take priority over the guard sub-state. While floating, the
        /// fall motion b_jump1_3 restarts each time it ends. A landing plays b_jump1_4 and sets
        /// Land, which then leads to guarding or idle.
        /// </summary>
        private void UpdatePlayerGuard()
        {
            if (chara.CheckFlag(Character.Flag.Float))
            {
                if (chara.IsMotionPlayEnd(0))
                {
                    PlayMotion("b_jump1_3");
                }
            }
            else if (chara.CheckFlag(Character.Flag.Land))
            {
                PlayMotion("b_jump1_4");
                m_guardSubState = GuardSubStateType.Land;
            }
            else if (chara.IsMotionPlayEnd(0))
            {
                // Moves on only when the current motion ends. Loop has no case here, so the guard
                // loop keeps playing until something else changes the sub-state.
                switch (m_guardSubState)
                {
                    case GuardSubStateType.Start:
                        PlayMotion("b_guard1_1");
                        m_guardSubState = GuardSubStateType.Loop;
                        break;
                    case GuardSubStateType.End:
                        SetStateIdle(false, 0, -1);
                        BattleManager.Instance.ShowGuardFairy();
                        break;
                    case GuardSubStateType.Land:
                        // After landing, the player guards only with no actions left. Otherwise
                        // the player goes idle to take them.
                        if (m_actionNum <= 0)
                        {
                            PlayMotion("b_guard1_0");
                            m_guardSubState = GuardSubStateType.Start;
                        }
                        else
                        {
                            SetStateIdle(false, 0, -1);
                        }
                        break;
                }
            }
            else
            {
                // While the End motion is still playing, the end of slow motion can finish
                // guarding early. It resets the chain, backs off to idle and restores the fairy
                // and camera.
                if (m_guardSubState == GuardSubStateType.End)
                {
                    if (BattleManager.Instance.GetSlowState() == BattleSlow.StateType.SlowEnd)
                    {
                        BattleManager.Instance.ChainNum = 0;

                        if (!ToIdleBackStep())
                        {
                            SetStateIdle(false, 0, -1);
                        }
                        BattleManager.Instance.SetFairyFollowPlayer(true);
                        BattleManager.Instance.ShowGuardFairy();

                        if (!BattleManager.Instance.IsTargetChangeMode())
                        {
                            BattleManager.Instance.ChangeTargetSelectCamera(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the position test calls for a back-step. In that case this method has
        /// already set m_state, to BackStep or to idle if the motion failed. On false nothing
        /// changes and the caller must handle the transition.
        /// </summary>
        public bool ToIdleBackStep()
        {
            bool ret = false;

            Vector3 myVec = this.chara.transform.position;
            myVec.y = 0;

            Vector3 backVec = GetBackStepBaseDir();
            float baseDot = Vector3.Dot(backVec, myVec.normalized);

            //  エリアの外側に待機中の自分が出ていて、
            //  バックステップ演出で戻ることが可能であるタイミングの場合
            float myNrm = myVec.magnitude;

            // Same test as in HitAfter: inside the area start distance, or facing dot with the
            // back-step base direction below 0.5.
            if ((myNrm < BattleManager.Instance.GetPlayerAreaDistanceStart()) || (baseDot < 0.5f))
            {
                Vector3 v3 = GetBackStepVector();

                float backVecNrm = v3.magnitude;

                string backMotionName;
                float settingStepNrm;
                GetToIdleBackStepMotionInfo(out backMotionName, out settingStepNrm, backVecNrm);

                if (PlayMotion(backMotionName))
                {
                    // Here both scale and turn are applied only for a positive distance. With zero
                    // distance the player keeps its facing.
                    if (0 < backVecNrm)
                    {
                        chara.AnimTransScale = backVecNrm / settingStepNrm;
                        chara.rotAngle = BackStepRotAngle;
                        chara.OnSetRotDirection(-v3.normalized);
                    }

                    // This sets the actor's main state, so the ability sub-state machine stops
                    // running for this actor.
                    m_state = StateType.BackStep;
                }
                else
                {
                    SetStateIdle(false, 0, -1);
                }

                // The area becomes Neutral whether the motion played or the player went straight
                // to idle.
                m_areaState = AreaStateType.Neutral;

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// neutral true uses the idle back-step motion and distance and ends in Neutral. false uses
        /// b_back2 over the connect distance and ends in Interval. Fairy following is switched on
        /// in every case.
        /// </summary>
        public void ToGuardBackStep(bool neutral = false)
        {
            Vector3 myVec = this.chara.transform.position;
            myVec.y = 0;

            Vector3 backVec = GetBackStepBaseDir();
            float baseDot = Vector3.Dot(backVec, myVec.normalized);

            //  エリアの外側に待機中の自分が出ていて、
            //  バックステップ演出で戻ることが可能であるタイミングの場合
            float myNrm = myVec.magnitude;

            if ((myNrm < BattleManager.Instance.GetPlayerAreaDistanceStart()) || (baseDot < 0.5f))
            {
                Vector3 v3 = GetBackStepVector();

                string backMotionName;
                float backVecNrm;
                float settingStepNrm;

                if (neutral)
                {
                    // Same motion choice and scaling as ToIdleBackStep, but m_state is not
                    // changed, so the caller keeps control of the sub-state.
                    backVecNrm = v3.magnitude;
                    GetToIdleBackStepMotionInfo(out backMotionName, out settingStepNrm, backVecNrm);
                    m_areaState = AreaStateType.Neutral;
                }
                else
                {
                    backMotionName = "b_back2";

                    backVecNrm = GetConnectBackStepMoveDistance();
                    // The scale divides the connect distance by the resident b_back2 travel
                    // distance, default 3. Example: 1.5 over 3 gives 0.5.
                    settingStepNrm = Ixrelin.Field.Api.GetResidentFloat("cBackstepMotionMoveDistance", 3.0f);

                    m_areaState = AreaStateType.Interval;
                }

                if (PlayMotion(backMotionName))
                {
                    chara.AnimTransScale = backVecNrm / settingStepNrm;
                }


                // Turning is applied even when the motion failed to play, so the player still
                // faces away from the back-step vector.
                chara.rotAngle = BackStepRotAngle;
                chara.OnSetRotDirection(-v3.normalized);
            }
            else
            {
                // A player already outside the start distance and facing the base direction needs
                // no back-step and is marked Neutral.
                m_areaState = AreaStateType.Neutral;
            }

            BattleManager.Instance.SetFairyFollowPlayer(true);
        }
    }
}
