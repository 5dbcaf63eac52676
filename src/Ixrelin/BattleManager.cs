/*
 * Runs the per-turn side of a battle: choosing and switching the player's target, steering the
 * target-select camera, relaying turn and hit events to actors, and rolling and applying fairy
 * support effects. Most methods scan m_actorList and keep only active enemies, so the list order
 * decides which actor wins when there is a tie. Fairy support runs in two steps:
 * ProcFairyEffectType or ProcFairyEncourage rolls and stores m_fairyEffectType, and OnFairyEffect
 * later applies that stored effect and resets it to None. Turn progress lives in m_turnNum,
 * m_breakNum and m_deadNum, which feed the fairy thresholds and the score turn count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.App;
using Ixrelin.Field;
using Ixrelin.Gui;
using Ixrelin.Zone;
using Ixrelin.Renderer;
using Ixrelin.Sound;
using Ixrelin.Db;
using Ixrelin.Effect;
using Ixrelin.DataSheet;
using TutorialTriggerType = Ixrelin.Battle.BattleTutorialManager.TriggerType;

namespace Ixrelin{
namespace Battle{
public partial class BattleManager : BackgroundLoader, System.IDisposable, IManager
{
    /// <summary>
    /// Does nothing if the actor is already the target. Otherwise it stores the new target and
    /// rebuilds the target-select camera around it. If the camera was already in two-shot or
    /// target-select view, it blends over 1.0 second along a curve. From any other camera type, the
    /// interpolation set earlier is kept.
    /// </summary>
    public void SetTargetActor(BattleActor actor)
    {
        if (m_playerActor.TargetActor != actor)
        {
            m_playerActor.TargetActor = actor;

            if ( m_cameraManager.CurrentCameraType == BattleCameraManager.CameraType.TwoShot
              || m_cameraManager.CurrentCameraType == BattleCameraManager.CameraType.TargetSelect)
            {
                m_cameraManager.SetInterpolation(1.0f, CameraSequence.BlendType.Curve, true);
            }
            m_cameraManager.InitTargetSelect(m_boss, m_playerActor, m_playerActor.TargetActor);
            m_cameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
        }
    }

    /// <summary>
    /// In boss battles this returns at once. Otherwise each active enemy gets OnTurnTarget; null
    /// and inactive entries are skipped.
    /// </summary>
    public void EnemyTurnTarget(){
        if (m_boss) {
            return;
        }
        for (int i = 0; i < m_actorList.Count; i++) {
            BattleActor actor = m_actorList[i];
            if (actor != null && actor.IsEnemy() && actor.IsActive())
            {
                actor.OnTurnTarget();
            }
        }
    }

    /// <summary>
    /// GetSelfActor is called twice, so both calls must return the same actor for the null check to
    /// cover the second call.
    /// </summary>
    public void UpdateManaGui(){
        if (GetSelfActor() != null) {
            GetSelfActor().UpdateManaGui();
        }
    }

    /// <summary>
    /// The action GUI is switched off during a party member's turn. Otherwise it is on only while
    /// the player accepts input and the battle step fits the mode: MultiBattleInput in party mode,
    /// or PlayerTurnStart / PlayerTurn in solo play.
    /// </summary>
    public void UpdateActionGuiActive(){
        if (m_playerActor != null)
        {
            if (PartyMemberTurn) {
                m_playerActor.UpdateActionGuiActive(false);
            }else{
                bool flag = m_playerActor.IsPlayerInputAccept();
                if (Ixrelin.App.Api.IsPartyMode()) {
                    flag = flag && _step == BattleStep.MultiBattleInput;
                }else{
                    flag = flag && (_step == BattleStep.PlayerTurnStart || _step == BattleStep.PlayerTurn);
                }
                m_playerActor.UpdateActionGuiActive(flag);
            }
        }
    }

    public void UpdateJobAbilityGauge()
    {
        if (m_playerActor != null) {
            m_playerActor.UpdateJobAbilityGauge();
        }
    }

    //デバッグ用
    public BattleDebugParameter DebugParameter { get { return m_debugParameter; } }

    /// <summary>
    /// Returns the centroid of all active enemies and the largest distance from it to any of them.
    /// For example, enemies at (0,0,0) and (4,0,0) give pos (2,0,0) and farDistance 2. With no
    /// active enemy, both outputs stay at zero.
    /// </summary>
    public void GetEnemyCenterPosDist(out Vector3 pos, out float farDistance)
    {
        pos = Vector3.zero;
        int cnt = 0;
        farDistance = 0.0f;
        List<BattleActor> actorList = Instance.GetActorList();
        for (int i = 0; i < actorList.Count; ++i)
        {
            BattleActor actor = m_actorList[i];
            if (actor.IsEnemy() && actor.IsActive())
            {
                pos += actor.chara.transform.position;
                ++cnt;
            }
        }
        // The count check avoids dividing by zero; the spread pass runs only once the centroid is
        // known.
        if (0 < cnt)
        {
            pos /= (float)cnt;
            for (int i = 0; i < actorList.Count; ++i)
            {
                BattleActor actor = m_actorList[i];
                if (actor.IsEnemy() && actor.IsActive())
                {
                    float dist = Vector3.Distance(pos, actor.chara.transform.position);
                    if (farDistance < dist)
                    {
                        farDistance = dist;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Auto-picks a target while the target-select camera is aimed. It splits active enemies into
    /// two sides of the camera's flat facing direction and keeps, on each side, the enemy at the
    /// smallest angle from that direction. It does nothing if there is no camera manager or the
    /// view object has no Camera.
    /// </summary>
    public void UpdateTargetSelectCameraFocus()
    {
        Ixrelin.Renderer.CameraManager cameraManager = Ixrelin.Renderer.CameraManager.GetInstance();
        if (cameraManager != null)
        {
            GameObject viewCameraGameObject = cameraManager.GetViewCameraGameObject();
            if (viewCameraGameObject && viewCameraGameObject.GetComponent<Camera>())
            {
                // Builds the flat facing direction: world forward turned about Y by the
                // target-select horizontal angle.
                Vector3 cameraFacingDirection = Vector3.forward;
                cameraFacingDirection.y = 0.0f;
                cameraFacingDirection.Normalize();
                cameraFacingDirection = Quaternion.Euler(0.0f, m_cameraManager.GetTargetSelectHrzAngle(), 0.0f) * cameraFacingDirection;
                int inCameraNum = 0;
                // Slot 0 gathers enemies on the side where Cross(facing, dir).y is negative; slot
                // 1 gathers the rest, including any enemy straight ahead.
                AutoFocusInfo[] autoSlectInfos = new AutoFocusInfo[2];
                for (int i = 0; i < 2; ++i)
                {
                    autoSlectInfos[i] = new AutoFocusInfo();
                }
                string bodyCenterName = ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_CENTER);
                for (int i = 0; i < m_actorList.Count; ++i)
                {
                    BattleActor actor = m_actorList[i];
                    if (actor.IsEnemy() && actor.IsActive())
                    {
                        // Enemies without a body-center element are left out of both the on-screen
                        // count and the side slots.
                        Transform elementTransform = actor.chara.GetElementIdTransform(bodyCenterName);
                        if (elementTransform)
                        {
                            Vector3 viewportPoint = viewCameraGameObject.GetComponent<Camera>().WorldToViewportPoint(elementTransform.position);
                            // An enemy counts as on screen only if its viewport x and y lie in
                            // [0,1] and z is positive, meaning it is in front of the camera.
                            if (0.0f <= viewportPoint.x && viewportPoint.x <= 1.0f && 0.0f <= viewportPoint.y && viewportPoint.y <= 1.0f && 0.0f < viewportPoint.z)
                            {
                                ++inCameraNum;
                            }
                            // The direction is taken from the player's position and flattened, so
                            // height differences do not change the angle.
                            Vector3 dir = elementTransform.position - m_playerActor.chara.transform.position;
                            dir.y = 0.0f;
                            dir.Normalize();
                            float dot = Vector3.Dot(cameraFacingDirection, dir);
                            // The clamp keeps float error from pushing the dot product outside
                            // [-1,1], where Acos would return NaN.
                            dot = Mathf.Clamp(dot, -1.0f, 1.0f);
                            float radian = Mathf.Acos(dot);
                            // A slot is replaced only when the new angle is smaller than the one
                            // stored there.
                            if (Vector3.Cross(cameraFacingDirection, dir).y < 0.0f)
                            {
                                if (radian < autoSlectInfos[0].radian)
                                {
                                    autoSlectInfos[0].actor = actor;
                                    autoSlectInfos[0].radian = radian;
                                    autoSlectInfos[0].dir = dir;
                                }
                            }
                            else
                            {
                                if (radian < autoSlectInfos[1].radian)
                                {
                                    autoSlectInfos[1].actor = actor;
                                    autoSlectInfos[1].radian = radian;
                                    autoSlectInfos[1].dir = dir;
                                }
                            }
                        }
                    }
                }
                // When only one side has a candidate, that candidate wins. When both do, the
                // smaller angle wins, but only if at most one enemy is on screen. With two or more
                // visible, or no candidates at all, targetIndex stays -1 and the target is left
                // alone.
                int targetIndex = -1;
                if (autoSlectInfos[0].actor != null && autoSlectInfos[1].actor == null)
                {
                    targetIndex = 0;
                }
                else if (autoSlectInfos[0].actor == null && autoSlectInfos[1].actor != null)
                {
                    targetIndex = 1;
                }
                else if (autoSlectInfos[0].actor != null && autoSlectInfos[1].actor != null && inCameraNum <= 1)
                {
                    if (autoSlectInfos[0].radian < autoSlectInfos[1].radian)
                    {
                        targetIndex = 0;
                    }
                    else
                    {
                        targetIndex = 1;
                    }
                }
                if (targetIndex != -1)
                {
                    m_playerActor.TargetActor = autoSlectInfos[targetIndex].actor;
                    float angle = autoSlectInfos[targetIndex].radian;
                    if (Vector3.Cross(cameraFacingDirection, autoSlectInfos[targetIndex].dir).y < 0.0f)
                    {
                        angle *= -1.0f;
                    }
                    // Assigns TargetActor directly, without calling OnTargetChange, and moves the
                    // camera's target point to the chosen enemy.
                    m_cameraManager.SetTargetSelectTargetPos(m_playerActor.TargetActor.chara.transform.position, true);
                }
            }
        }
    }

    /// <summary>
    /// Picks the default target: the active enemy with the lowest HP, skipping enemies flagged
    /// IsNeedNotKill. On an HP tie, it compares distances between body centers (or root positions
    /// when there is no body center) to the player.
    /// </summary>
    public void UpdateSelectedTarget()
    {
        // A step at or beyond _Max is past the valid battle steps, so no target is picked.
        if (_step >= BattleStep._Max) {
            return;
        }
        Ixrelin.Renderer.CameraManager cameraManager = Ixrelin.Renderer.CameraManager.GetInstance();
        if (cameraManager != null)
        {
            GameObject viewCameraGameObject = cameraManager.GetViewCameraGameObject();
            if (viewCameraGameObject && viewCameraGameObject.GetComponent<Camera>())
            {
                int hmin = System.Int32.MaxValue;
                float dmin = System.Single.MaxValue;
                BattleActor targetActor1 = null;
                BattleActor targetActor2 = null;
                string bodyCenterName = ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_CENTER);
                // Requires the player to have a body-center element; its position is the reference
                // point for all distances.
                Vector3 playerPos = m_playerActor.chara.GetElementIdTransform(bodyCenterName).position;
                Vector3 vpPlayerPos = viewCameraGameObject.GetComponent<Camera>().WorldToViewportPoint(playerPos);
                Vector3 forward = m_playerActor.chara.transform.rotation * Vector3.forward;
                for (int i = 0; i < m_actorList.Count; ++i)
                {
                    BattleActor actor = m_actorList[i];
                    if (actor.IsEnemy() && actor.IsActive() && !actor.IsNeedNotKill())
                    {
                        // A strictly lower HP always sets targetActor1 and restarts the distance
                        // record from this enemy.
                        if (actor.Hp < hmin)
                        {
                            hmin = actor.Hp;
                            targetActor1 = actor;
                            Transform elementTransform = actor.chara.GetElementIdTransform(bodyCenterName);
                            dmin = Vector3.Distance(elementTransform ? elementTransform.position : actor.chara.transform.position, playerPos);
                        }
                        else if (actor.Hp == hmin)
                        {
                            Transform elementTransform = actor.chara.GetElementIdTransform(bodyCenterName);
                            Vector3 actorPos = elementTransform ? elementTransform.position : actor.chara.transform.position;
                            Vector3 dir = (actorPos - playerPos).normalized;
                            dir.y = 0.0f;
                            float d = Vector3.Distance(actorPos, playerPos);
                            if (d < dmin)
                            {
                                dmin = d;
                                if (Vector3.Dot(forward, dir) >= 0.0f)
                                {
                                    targetActor1 = actor;
                                }
                                else
                                {
                                    targetActor2 = actor;
                                }
                            }
                        }
                    }
                }
                BattleActor selectActor = null;
                if (targetActor1 != null)
                {
                    selectActor = targetActor1;
                }
                else if (targetActor2 != null)
                {
                    selectActor = targetActor2;
                }
                // Stores the choice in m_targetActor; CheckPlayerTargetChange then passes it to
                // the player actor only if it differs.
                if (selectActor != null)
                {
                    m_targetActor = selectActor;
                    CheckPlayerTargetChange();
                }
            }
        }
    }
    public BattleActor GetTargetActor(){ return m_targetActor; }

    /// <summary>
    /// Reacts to a player hit. A critical spawns the resident critical effect. The first hit of an
    /// action charges the elemental gauge of every party actor (party mode) or of the player alone
    /// (solo). A critical or a just-timed break plays the fairy's break motion once, even when both
    /// are true.
    /// </summary>
    public void OnPlayerHit(bool critical, bool actionFirstHit, bool isBreakJust)
    {
        if (critical)
        {
            Ixrelin.Effect.Api.CreateInstance(new Ixrelin.Effect.Api.CreateInstanceArg()
            {
                m_strResourceName   = Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty),
                m_strSubResource    = "critical_001",
            });
        }
        if (actionFirstHit)
        {
            if (Ixrelin.App.Api.IsPartyMode())
            {
                for (int i = 0; i < m_multiBattleActorList.Count; ++i)
                {
                    m_multiBattleActorList[i].ElementalGauge.OnPlayerAction();
                }
            }
            else
            {
                m_playerActor.ElementalGauge.OnPlayerAction();
            }
        }
        if (critical || isBreakJust)
        {
            if (m_fairyActor != null)
            {
                m_fairyActor.PlayMotion("b_break1", false);
            }
        }
    }

    public void OnPlayerDamage()
    {
        if (m_fairyActor != null)
        {
            m_fairyActor.OnPlayerDamage();
        }
    }

    /// <summary>
    /// These three read the battle-slow state that marks the player's input window: elapsed time,
    /// total time, and whether it is active.
    /// </summary>
    public float GetInputWaitingTime() { return m_battleSlow.CurrentSlowTime; }
    public float GetTotalInputWaitTime() { return m_battleSlow.TotalSlowTime; }
    public bool IsInputWaiting() { return m_battleSlow.IsInBattleSlow(); }

    public string GetSlowDebugInfo() { return m_battleSlow.GetDebugInfo(); }

    /// <summary>
    /// Linear interpolation between the placement start and end distances. For example, start 2,
    /// end 5 and a random value of 0.5 give 3.5.
    /// </summary>
    public float GetPlayerAreaRandomDistance()
    {
        return m_placementPlayerDistanceStart + Api.GetPlayerMovementRandomSingleFloat() * (m_placementPlayerDistanceEnd - m_placementPlayerDistanceStart);
    }
    public float GetPlayerAreaDistanceStart()
    {
        return m_placementPlayerDistanceStart;
    }
    public float GetPlayerAreaDistanceEnd()
    {
        return m_placementPlayerDistanceEnd;
    }
    public int GetPlayerActionNumBase() { return m_playerActor != null ? m_playerActor.GetActionNumBase() : 0; }

    /// <summary>
    /// Forwards to every entry in m_actorList with no null or activity check, so the list must not
    /// contain null entries here.
    /// </summary>
    public void OnPlayerActionStart(bool freeAction)
    {
        for (int i = 0; i < m_actorList.Count; ++i)
        {
            BattleActor actor = m_actorList[i];
            actor.OnPlayerActionStart(freeAction);
        }
    }

    public void OnPlayerActionEnd()
    {
        for (int i = 0; i < m_actorList.Count; ++i)
        {
            BattleActor actor = m_actorList[i];
            actor.OnPlayerActionEnd();
        }
    }

    /// <summary>
    /// Closes a full round. It hides the enemy action name, ends the turn for active enemies and
    /// then for the player side. The turn counter advances before SaveData, so the save sees the
    /// new turn count.
    /// </summary>
    public void OnEnemyTurnEnd()
    {
        Ixrelin.Gui.Api.HideBattleEnemyActionName();
        for (int i = 0; i < m_actorList.Count; ++i)
        {
            BattleActor actor = m_actorList[i];
			if (actor != null && actor.IsEnemy() && actor.IsActive()) {
				actor.OnTurnEnd();
			}
        }
        // In party mode every multi-battle actor is notified. In solo play, the main player actor
        // and the optional sub actor are notified.
        if (Ixrelin.App.Api.IsPartyMode())
        {
            for (int i = 0; i < m_multiBattleActorList.Count; ++i)
            {
                m_multiBattleActorList[i].OnEnemyTurnEnd();
            }
        }
        else
        {
            m_playerActor.OnEnemyTurnEnd();
            if (m_playerActorSub != null)
            {
                m_playerActorSub.OnEnemyTurnEnd();
            }
        }
        ++m_turnNum;
        SaveData();
    }

    /// <summary>
    /// Switches to the target-select camera unless it is already active, or force is set; a
    /// multi-battle finish camera blocks the switch.
    /// </summary>
    public void ChangeTargetSelectCamera(bool force = false)
    {
        if (m_cameraManager.CurrentCameraType != BattleCameraManager.CameraType.TargetSelect || force)
        {
            if (!IsMultiFinishCamera())
            {
                float arrivalTime;
                CameraSequence.BlendType blendType;
                // Uses the timing queued for the next action camera when there is one; otherwise
                // it blends over 0.5 seconds along a curve.
                if (!m_cameraManager.GetActionNextInterpInfo(out arrivalTime, out blendType))
                {
                    arrivalTime = 0.5f;
                    blendType = CameraSequence.BlendType.Curve;
                }
                // At the start of the player turn, a target that uses player motion gets an
                // instant camera cut.
                if (m_playerActor.TargetActor.IsUsePlayerMotion() && _step == BattleStep.PlayerTurnStart)
                {
                    arrivalTime = 0.0f;
                }
                m_cameraManager.SetInterpolation(arrivalTime, blendType, true);
                m_cameraManager.InitTargetSelect(m_boss, m_playerActor, m_playerActor.TargetActor);
                m_cameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
            }
        }
    }

    /// <summary>
    /// OnTargetChange runs before the assignment, so the player actor still holds the old target
    /// while it handles the change.
    /// </summary>
    public void CheckPlayerTargetChange()
    {
        if (m_targetActor != m_playerActor.TargetActor)
        {
            m_playerActor.OnTargetChange();
            m_playerActor.TargetActor = m_targetActor;
        }
    }

    /// <summary>
    /// Counts active enemies. By default it skips enemies flagged IsNeedNotKill, so the result is
    /// the number that still has to be defeated. Passing false counts every active enemy.
    /// </summary>
    public int GetEnemyNum(bool ignoreEnemyNeedNotToKill = true)
    {
        int num = 0;
        for (int i = 0; i < m_actorList.Count; ++i)
        {
            BattleActor actor = m_actorList[i];
            if (actor != null && actor.IsEnemy() && actor.IsActive())
            {
                if (ignoreEnemyNeedNotToKill)
                {
                    if (!actor.IsNeedNotKill())
                    {
                        ++num;
                    }
                }
                else
                {
                    ++num;
                }
            }
        }
        return num;
    }

    public bool IsDamageSourceExist()
    {
        return m_damageSourceManager.IsExist();
    }

    public string ReplaceDamageSourceId(string id, BattleActor owner) { return m_damageSourceManager.ReplaceDamageSourceId(id, owner); }

    /// <summary>
    /// In solo play, during PlayerTurn, this checks whether any active non-player actor will act
    /// next turn. If none will, the enemy turn is skipped: the current player turn is closed and a
    /// new one starts at once, unless a fairy effect is pending.
    /// </summary>
    public void OnEnemyNoActionPlayerActionContinue()
    {
        if (Ixrelin.App.Api.IsPartyMode()){
            return;
        }
        if (_step == BattleStep.PlayerTurn)
        {
            // The flag ends true only when at least one active non-player actor exists and none of
            // them has a next-turn action. The first actor with an action breaks out with the flag
            // false.
            bool noEnemyAction = false;
            for (int i = 0; i < m_actorList.Count; ++i)
            {
                BattleActor actor = m_actorList[i];
                if (actor != null && !actor.IsPlayer() && actor.IsActive())
                {
                    if (!actor.IsNextTurnAction())
                    {
                        noEnemyAction = true;
                    }
                    else
                    {
                        noEnemyAction = false;
                        break;
                    }
                }
            }
            if (noEnemyAction)
            {
                if (m_fairyActor != null)
                {
                    // Pre-rolls the fairy effect for the coming turn. A result other than None
                    // stops the immediate turn skip below.
                    ProcFairyEffectType(true);
                }
                if (m_fairyEffectType == FairyEffectType.None)
                {
                    // The skip also needs the battle data's padComboTurn to be above 1.
                    if (Ixrelin.Db.Api.GetBattleData().padComboTurn > 1)
                    {
                        m_playerActor.UpdatePadComboTurn();
                        if (m_playerActor != null)
                        {
                            m_playerActor.OnTurnEnd();
                        }
                        // Runs the full enemy-turn-end path, so turn-end hooks fire, the turn
                        // count advances and data is saved, even though no enemy acted.
                        OnEnemyTurnEnd();
                        if (m_playerActor != null)
                        {
                            m_playerActor.OnTurnBegin();
                            m_playerActor.ReadyAction();
                            if (!m_playerActor.IsDead())
                            {
                                // The target is only re-picked if the current one is missing or
                                // inactive.
                                if (m_targetActor == null || !m_targetActor.IsActive())
                                {
                                    UpdateSelectedTarget();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public BattleFairyActor FairyActor { get{ return m_fairyActor; } }

    public void OnTutorialTrigger(TutorialTriggerType trigger)
    { 
        if (m_tutorialManager != null)
        {
            m_tutorialManager.OnTrigger(trigger);
        }
    }

    /// <summary>
    /// The battle fairy is found by the player's fairy name plus "_battle". It is used only when
    /// its game object is active in the hierarchy; otherwise m_fairyActor stays null and every
    /// fairy feature is skipped.
    /// </summary>
    private void InitFairyActor()
    {
        m_fairyActor = null;
        //妖精が登録済みであれば、バトル用の妖精はactors[1]に保持している
        AppActor appActor = Ixrelin.App.Api.FindAppActor(Ixrelin.Db.Api.GetPlayerFairyName() + "_battle");
        if(appActor != null && appActor.getGameObject().activeInHierarchy)
        {
            m_fairyActor = appActor.actors[1] as BattleFairyActor;
            m_fairyActor.SetIdle();
            m_fairyActor.InitIdlePos();
        }
    }

    /// <summary>
    /// Applies the effect stored in m_fairyEffectType and then resets it to None, so each roll is
    /// applied at most once. The None and default cases only reset.
    /// </summary>
    public void OnFairyEffect()
    {
        switch (m_fairyEffectType)
        {
            case FairyEffectType.Revive:
                m_playerActor.OnRevive();
                break;
            case FairyEffectType.Heal:
                {
                    // Heals a percentage of max HP, rounded to the nearest integer by adding 0.5
                    // before truncation. For example, HpMax 333 at 20% gives 66.6 + 0.5 = 67.1,
                    // which becomes 67.
                    int hpRecover = (int)(m_playerActor.HpMax * Ixrelin.Field.Api.GetResidentInteger("fairyEffect0val1", 20) * 0.01f + 0.5f);
                    m_playerActor.AddHp(hpRecover);
                    Ixrelin.Effect.Api.CreateInstance(new Ixrelin.Effect.Api.CreateInstanceArg()
                    {
                        m_strResourceName   = Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty),
                        m_strSubResource    = "keal_002",
                        m_BindActor         = m_playerActor.chara.gameObject,
                    });
                    Ixrelin.Gui.Constants.PopupStatusKind popupStatusKind = Ixrelin.Gui.Constants.PopupStatusKind.Full;
                    Ixrelin.Gui.Constants.PopupStatusEffect popupStatusEffect = Ixrelin.Gui.Constants.PopupStatusEffect.None;
                    string statusEffectName = string.Empty;
                    {
                        // Also tries to add status record "6" for a resident number of turns. The
                        // status popup shows the record's category only if the effect was actually
                        // added; otherwise the name stays empty.
                        UnitSheet.UnitRecord statusEffectElem = UnitSheet.Find("6");
                        if (statusEffectElem != null)
                        {
                            int addTurn = Ixrelin.Field.Api.GetResidentInteger("fairyEffect0val2", 3);
                            if (m_playerActor.AddStatusEffect(statusEffectElem, addTurn, BattleStatusEffect.StateType.Normal, 0, true, true))
                            {
                                statusEffectName = statusEffectElem.GetCategory();
                            }
                        }
                    }
                    Transform transform = m_playerActor.chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.MAGIC_HIT));
                    Ixrelin.Gui.Api.AddDamagePopup(transform, Ixrelin.Gui.Constants.PopUpValueKind.Heal, hpRecover, (Vector2)Vector3.zero);
                    Ixrelin.Gui.Api.AddStatusPopup(popupStatusKind, popupStatusEffect, statusEffectName, transform, Vector2.zero, false);
                    Ixrelin.Gui.Api.ShowPopup();
                    string soundResourceName = Ixrelin.Sound.Api.GetSoundResourceName("Resident");
                    Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Field_3D, soundResourceName, "system_se_ed_hp_recovery", 1.0f, 0, 0, m_playerActor.chara.transform.position, null);
                }
                break;
            case FairyEffectType.Rescue:
                // Drops a resident number of mana items around the fairy's body center, or its
                // root when there is no body center. A count of zero or less drops nothing, but
                // the sound still plays.
                int residentManaResCount = Ixrelin.Field.Api.GetResidentInteger("fairyEffect1val1", 2);
                if (residentManaResCount > 0)
                {
                    Vector3 mapObjPos;
                    Transform bodyCenterTransform = m_fairyActor.Chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_CENTER));
                    if (bodyCenterTransform)
                    {
                        mapObjPos = bodyCenterTransform.position;
                    }
                    else
                    {
                        mapObjPos = m_fairyActor.Chara.transform.position;
                    }
                    float fairyManaRadius = 0.75f;
                    float fairyItemJumpDist = fairyManaRadius + 0.5f;
                    float fairyItemDirRadian = 180.0f;
                    float fairyItemAddDirRadian = 90.0f;
                    // The first item goes directly behind the fairy (180 degrees from its
                    // forward), and each further item is turned 90 degrees more about the up axis.
                    // Each item sits 0.75 out from the center. A second point, 1.25 farther out
                    // along the same direction and 2.5 higher, is passed along with it.
                    for (int index = 0; index < residentManaResCount; ++index)
                    {
                        Vector3 itemDir = Quaternion.AngleAxis(fairyItemDirRadian, Vector3.up) * m_fairyActor.Chara.transform.forward;
                        Vector3 itemPos = mapObjPos + itemDir * fairyManaRadius;
                        Vector3 itemVec = itemPos + itemDir * fairyItemJumpDist;
                        itemVec.y += 2.5f;
                        CreateMana((BattleActor)null, itemVec, itemPos, false);
                        fairyItemDirRadian += fairyItemAddDirRadian;
                    }
                }
                {
                    string soundResourceName = Ixrelin.Sound.Api.GetSoundResourceName("Resident");
                    Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Field_3D, soundResourceName, "system_se_ce_battle_in", 1.0f, 0, 0, m_fairyActor.Chara.transform.position, null);
                }
                break;
            case FairyEffectType.Cheer:
                // Only sets the fairy's cheer flag and plays visuals; the fairy actor itself reads
                // that flag.
                m_fairyActor.CheerEffect = true;
                Ixrelin.Effect.Api.CreateInstance(new Ixrelin.Effect.Api.CreateInstanceArg()
                {
                    m_strResourceName   = Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty),
                    m_strSubResource    = "fairy_eff_001",
                    m_BindActor         = m_playerActor.chara.gameObject,
                });
                {
                    string soundResourceName = Ixrelin.Sound.Api.GetSoundResourceName("Resident");
                    Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Field_3D, soundResourceName, "fairy_eff_001", 1.0f, 0, 0, m_playerActor.chara.transform.position, null);
                }
                break;
            case FairyEffectType.Encourage:
                // Adds one break count to the player's current target, so a target must exist when
                // this effect is applied.
                m_playerActor.TargetActor.BreakCount++;
                Ixrelin.Gui.Api.ShowBreakBonusEffect();
                Ixrelin.Effect.Api.CreateInstance(new Ixrelin.Effect.Api.CreateInstanceArg()
                {
                    m_strResourceName   = Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty),
                    m_strSubResource    = "fairy_eff_002",
                    m_BindActor         = m_playerActor.chara.gameObject,
                });
                {
                    string soundResourceName = Ixrelin.Sound.Api.GetSoundResourceName("Resident");
                    Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Field_3D, soundResourceName, "fairy_eff_002", 1.0f, 0, 0, m_playerActor.chara.transform.position, null);
                }
                break;
            default:
                break;
        }
        m_fairyEffectType = FairyEffectType.None;
    }

    /// <summary>
    /// Rolls which fairy effect applies, using a single draw from 0 to 99 against a running total
    /// of probabilities. When preset is true and a preset result already exists, the earlier result
    /// is kept and no new roll is made.
    /// </summary>
    private void ProcFairyEffectType(bool preset)
    {
        if (preset && m_presetFairyEffect)
        {
            return;
        }

        uint randSeed = Api.GetRandomUnsignedInteger() % 100;
        m_presetFairyEffect = preset;
        m_fairyEffectType = FairyEffectType.None;

        // A debug probability of -1 means the resident value is used. Fairy hour doubles each
        // probability through a left shift.
        int totalProb = 0;
        int prob = m_debugParameter.fairyEffect0Prob == -1 ? Ixrelin.Field.Api.GetResidentInteger("fairyEffect0prob", 10) : m_debugParameter.fairyEffect0Prob;
        if (m_fairyHour) { prob <<= 1; }
        totalProb += prob;
        // Example with default values of 10, 3 and 2: a draw of 0 to 9 gives Heal, but only if the
        // HP rate is below the threshold (30%). A draw of 10 to 12 gives Rescue. A draw of 13 or
        // 14 gives Cheer. A draw in a band whose extra condition fails gives None; it does not
        // fall through to the next band.
        if (randSeed < totalProb)
        {
            if (m_playerActor.GetHpRate() < Ixrelin.Field.Api.GetResidentInteger("fairyEffect0val0", 30) * 0.01f)
            {
                m_fairyEffectType = FairyEffectType.Heal;
            }
        }
        else
        {
            prob = m_debugParameter.fairyEffect1Prob == -1 ? Ixrelin.Field.Api.GetResidentInteger("fairyEffect1prob", 3) : m_debugParameter.fairyEffect1Prob;
            if (m_fairyHour) { prob <<= 1; }
            totalProb += prob;
            if (randSeed < totalProb)
            {
                // Rescue needs the player's mana element count to be at or below the resident
                // limit.
                if (m_playerActor.ManaElements.Length <= Ixrelin.Field.Api.GetResidentInteger("fairyEffect1val0", 4))
                {
                    m_fairyEffectType = FairyEffectType.Rescue;
                }
            }
            else
            {
                // Cheer is not considered when PlayerJobChangeThroughTurn equals 1.
                if (PlayerJobChangeThroughTurn != 1)
                {
                    int turmNum = m_turnNum;
                    if (preset)
                    {
                        // A preset roll is made for the coming turn, so it counts one turn ahead
                        // when checking the Cheer turn threshold.
                        ++turmNum;
                    }
                    if (turmNum >= Ixrelin.Field.Api.GetResidentInteger("fairyEffect2prob1", 5))
                    {
                        prob = m_debugParameter.fairyEffect2Prob == -1 ? Ixrelin.Field.Api.GetResidentInteger("fairyEffect2prob", 2) : m_debugParameter.fairyEffect2Prob;
                        if (m_fairyHour) { prob <<= 1; }
                        totalProb += prob;
                        if (randSeed < totalProb)
                        {
                            m_fairyEffectType = FairyEffectType.Cheer;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rolls the Encourage effect once enough breaks have happened (resident default 2). On success
    /// it stores the effect, starts the fairy's action and cuts straight to the fairy action
    /// camera, then returns true so the caller can wait for it.
    /// </summary>
    public bool ProcFairyEncourage()
    {
        bool fairyEffect = false;
        if (m_fairyActor != null && m_breakNum >= Ixrelin.Field.Api.GetResidentInteger("fairyEffect3prob1", 2))
        {
            uint randSeed = Api.GetRandomUnsignedInteger() % 100;

            int prob = m_debugParameter.fairyEffect3Prob == -1 ? Ixrelin.Field.Api.GetResidentInteger("fairyEffect3prob", 10) : m_debugParameter.fairyEffect3Prob;
            if (m_fairyHour) { prob <<= 1; }
            // Unlike ProcFairyEffectType, this roll stands alone and is not added to other
            // probabilities; for example, 10 becomes 20 during fairy hour.
            if (randSeed < prob)
            {
                m_fairyEffectType = FairyEffectType.Encourage;
                m_fairyActor.Action(m_fairyEffectType);
                Instance.CameraManager.SetInterpolation(0.0f, CameraSequence.BlendType.Curve, true);
                Instance.CameraManager.InitAction("fairyB1", m_playerActor, false, false);
                Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.Action);
                fairyEffect = true;
            }
        }
        return fairyEffect;
    }

    public void SetFairyFollowPlayer(bool flag) 
    {
        if (m_fairyActor != null) {
            m_fairyActor.FollowPlayer = flag;
        }
    }

    public void HideGuardFairy() { if (m_fairyActor != null) m_fairyActor.HideGuard(); }
    public void ShowGuardFairy() { if (m_fairyActor != null) m_fairyActor.ShowGuard(); }

    /// <summary>
    /// True if any debug toggle is on, or if the critical probability is overridden, meaning it is
    /// any value other than -1.
    /// </summary>
    public bool IsUseDebugParameter()
    {
        return m_debugParameter.skip || m_debugParameter.invinciblePc || m_debugParameter.invincibleEnemy
            || m_debugParameter.alwaysPlayerTurn || m_debugParameter.alwaysEnemyTurn || m_debugParameter.deathAttackPc || m_debugParameter.deathAttackEnemy
            || m_debugParameter.noBreakDamage || m_debugParameter.maxBreakDamage || m_debugParameter.manaNoCreate || m_debugParameter.criticalProb != -1
            || m_debugParameter.freeAbility || m_debugParameter.freeJobChange;
    }

    public void IncrementBreakNum(){ ++m_breakNum; }
    public int DeadNum { get {return m_deadNum;} set { m_deadNum = value; } }
    /// <summary>
    /// Adds a turn penalty for each death. For example, 8 turns and 2 deaths with a penalty of 10
    /// give 28.
    /// </summary>
    public int GetScoreTurnNum() { return m_turnNum + m_deadNum * Ixrelin.Field.Api.GetResidentInteger("scoreDeadTurn", 10); }

    public bool LastEnemyEscape { get { return m_lastEnemyEscape; } set { m_lastEnemyEscape = value; } }

    public bool ChaosBattle { get { return m_chaosBattle; } }
    public bool ShadowBlankBattle { get { return m_shadowBlankBattle; } }
    public bool ForceAllCamera { get { return m_forceAllCameraBattle; } }

    /// <summary>
    /// Allows a lower frame rate in two cases: while the player turn sits idle waiting for input
    /// with no touch pressed or released, or while battle slow is in its Slow state.
    /// </summary>
    public bool IsLowerFpsEnable()
    {
        if (_step == BattleStep.PlayerTurn && !IsPlayerActionEnd() && m_playerActor.State == BattleActor.StateType.Idle &&
            !Ixrelin.App.Api.IsButtionStay(InputType.InputType_TouchEmulate) && !m_guiTouchComponent.IsPress() && !m_guiTouchComponent.IsUp())
        {
            return true;
        }
        if (GetSlowState() == BattleSlow.StateType.Slow)
        {
            return true;
        }
        return false;
    }
}

}// namespace Battle
}// namespace Ixrelin
