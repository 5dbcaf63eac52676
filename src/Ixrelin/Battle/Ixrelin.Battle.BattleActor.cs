/*
 * Carries out a battle actor's turn actions: switching optima, turning to face the current target,
 * running AI or debug behaviour for each pending action, and starting abilities from their sheet
 * records. The main entry point is the UseAbility overload that takes a record. The other
 * overloads resolve a queued request, an ability index or an id into that record first. For the
 * chosen ability, UseAbility may adjust or move the target, turns the actor, picks and plays a
 * motion, and sets up the action or close-attack camera. It then works out which state sound to
 * play, and for players it simulates the damage to do so. It also adds hit-point, BP and mana
 * based bonuses to m_actionDamageGroupParam. These methods share per-actor state: m_targetActor,
 * the current ability fields, the motion order counter, m_actionNum and the turn flags. They also
 * act on BattleManager.Instance, its camera manager and the player and fairy actors.
 */
namespace Ixrelin.Battle
{
using UnityEngine;
using Ixrelin.DataSheet;
using Ixrelin.Common;
using Ixrelin.Field;
using Ixrelin.Sound;
using Ixrelin.Effect;
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrelin.App;
using Ixrelin.Gui;
using Ixrelin.Db;
using Ixrelin.Motion;
using Ixrelin.Scheduler;


    public partial class BattleActor : IDisposable, IBaseActor
    {
        /// <summary>
        /// Switches the battle data to the optima chosen by the current player action and plays the
        /// change sound, motion and camera. The slot index is the action type minus 17, so an
        /// action type of 19 selects slot 2. The use count is checked and lowered only for that
        /// slot. The sound, motion and camera below run even when the slot has no uses left.
        /// </summary>
        private void OptimaChange()
        {
            // Only action types of 17 or more give a non-negative index into optimaUseCount.
            int changeIndex = (int)m_playerActionType - 17;

            DbManager.BattleData bd = Db.Api.GetBattleData();

            // With a count of zero, optimaType, optimaEffectCount and the use count keep their
            // values.
            if (bd.optimaUseCount[changeIndex] > 0)
            {
                bd.optimaType = (sbyte)changeIndex;
                // A new optima always starts with an effect count of 5, and the slot's remaining
                // uses drop by one.
                bd.optimaEffectCount = 5;
                bd.optimaUseCount[changeIndex]--;
            }

            // The record is looked up by the current region name. When none is found, the blast
            // sound is skipped and the motion and camera still start.
            SheetData2.DataRecord csvBattlePlayer = SheetData2.Find(Db.Api.GetRegionName());

            if (csvBattlePlayer != null)
            {
                string soundResourceName = Sound.Api.GetSoundResourceName(csvBattlePlayer.GetTextB());
                Sound.Api.CreateSound(SoundManager.SoundCategory.Gui, soundResourceName, "system_se_optima_blast", 1.0f, 0, 0);
            }

            
            chara.PlayMotion("b_change1");
            // An interpolation of 0.0 makes the switch to the "a_jobchange1" action camera a cut
            // rather than a blend. InitAction has to come before ChangeCamera so that the Action
            // camera already holds this sequence and actor.
            BattleManager.Instance.CameraManager.SetInterpolation(0.0f, Field.CameraSequence.BlendType.Curve);
            BattleManager.Instance.CameraManager.InitAction("a_jobchange1", this, false, false);
            BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.Action);

            // Set last, once the motion and camera have been started.
            m_optimaChangeSubState = OptimaChangeSubStateType.OptimaChange;

        }

        /// <summary>
        /// Plays a turn motion when the target lies 15 degrees or more off the actor's facing. Both
        /// directions are flattened onto the horizontal plane before the angle is measured. Smaller
        /// offsets do nothing. A null target, or an actor that is neither player nor enemy, also
        /// does nothing.
        /// </summary>
        public void OnTurnTarget()
        {

            if (m_targetActor == null)
            {
                return;
            }

            Vector3 baseDir = chara.transform.forward;
            baseDir.y = 0;

            Vector3 targetDir = (m_targetActor.chara.transform.position - chara.transform.position);
            targetDir.y = 0;
            targetDir = targetDir.normalized;

            // Becomes the angle divided by 90 or 180, depending on the motion chosen, and is
            // written to AnimRotScale. For example, a 45 degree turn with b_turn1_r gives 0.5, and
            // a 120 degree turn with b_turn2_r gives about 0.67.
            float rotAngleSpeed = 1.0f;
            float angle = Vector3.Angle(baseDir, targetDir);

            if (angle >= 15.0f)
            {

                if (IsPlayer())
                {

                    string motionName = null;
                    // In Unity's left-handed coordinates, a non-negative Y of forward × target
                    // means the target is to the right, so the "_r" motions are used. A negative Y
                    // selects the "_l" motions.
                    if (Vector3.Cross(baseDir, targetDir).y >= 0.0f)
                    {
                        // A floating player always uses the jump turn motion, scaled against 180
                        // degrees, whatever the angle.
                        if (chara.CheckFlag(Character.Flag.Float))
                        {
                            motionName = "b_jump2_2";
                            rotAngleSpeed = angle / 180.0f;
                        }
                        else
                        {
                            // On the ground, players use the large turn from 60 degrees and the
                            // small turn below that.
                            if (angle >= 60.0f)
                            {
                                motionName = "b_turn2_r";
                                rotAngleSpeed = angle / 180.0f;
                            }
                            else
                            {
                                motionName = "b_turn1_r";
                                rotAngleSpeed = angle / 90.0f;
                            }
                        }
                    }
                    else 
                    {
                        if (chara.CheckFlag(Character.Flag.Float))
                        {
                            motionName = "b_jump1_2";
                            rotAngleSpeed = angle / 180.0f;
                        }
                        else
                        {
                            if (angle >= 60.0f)
                            {
                                motionName = "b_turn2_l";
                                rotAngleSpeed = angle / 180.0f;
                            }
                            else
                            {
                                motionName = "b_turn1_l";
                                rotAngleSpeed = angle / 90.0f;
                            }
                        }

                    }

                    if (!string.IsNullOrEmpty(motionName))
                    {
                        PlayMotion(motionName);
                        chara.OnSetRotDirection(Vector3.zero);
                        // The turn sub state is recorded only while idle. In any other state the
                        // sub state is left as it is, and the motion still plays.
                        if (State == StateType.Idle)
                        {
                            m_idleSubState = IdleSubStateType.Turn;
                        }
                        chara.AnimRotScale = rotAngleSpeed;
                    }

                }
                else if (IsEnemy())
                {

                    string motionName = null;
                    // Enemies use the large turn from 90 degrees. Below that they use the small
                    // turn only if the character has that motion, and otherwise fall back to the
                    // large turn scaled against 180 degrees.
                    if (Vector3.Cross(baseDir, targetDir).y >= 0.0f)
                    {
                        if (angle >= 90.0f)
                        {
                            motionName = "b_turn2_r";
                            rotAngleSpeed = angle / 180.0f;
                        }
                        else if (chara.IsMotionContains("b_turn1_r"))
                        {
                            motionName = "b_turn1_r";
                            rotAngleSpeed = angle / 90.0f;
                        }
                        else
                        {
                            motionName = "b_turn2_r";
                            rotAngleSpeed = angle / 180.0f;
                        }
                    }
                    else
                    {
                        if (angle >= 90.0f)
                        {
                            motionName = "b_turn2_l";
                            rotAngleSpeed = angle / 180.0f;
                        }
                        else if (chara.IsMotionContains("b_turn1_l"))
                        {
                            motionName = "b_turn1_l";
                            rotAngleSpeed = angle / 90.0f;
                        }
                        else
                        {
                            motionName = "b_turn2_l";
                            rotAngleSpeed = angle / 180.0f;
                        }
                    }

                    if (!string.IsNullOrEmpty(motionName))
                    {
                        PlayMotion(motionName);
                        chara.OnSetRotDirection(Vector3.zero);
                        if (State == StateType.Idle)
                        {
                            m_idleSubState = IdleSubStateType.Turn;
                        }
                        chara.AnimRotScale = rotAngleSpeed;
                    }
                }
            }
        }

        /// <summary>
        /// Runs one pending action for this actor and reports whether an ability or AI behaviour
        /// started. An inactive actor returns false and keeps its action count. When the count is
        /// zero, nothing runs and false is returned.
        /// </summary>
        public bool OnAiBehavior()
        {
            if (!IsActive())
            {
                return false;
            }

            bool ret = false;

            if (m_actionNum > 0)
            {
                // Any DebugAbilityIndex other than -1 replaces the AI. The actor picks a target
                // through BattleManager, ends and restarts its action, and uses the ability at
                // that index.
                if (DebugAbilityIndex != -1)
                {
                    TargetActor = BattleManager.Instance.GetEnemyTargetActor(this);
                    OnActionEnd();
                    OnActionStart(false);
                    if (UseAbility(DebugAbilityIndex))
                    {
                        SetAiAbilityState();
                        ret = true;
                    }
                }
                else
                {
                    if (m_ai != null)
                    {
                        ret = m_ai.OnBehavior(BattleAiData.Pattern.TimingType.Action);
                    }
                }
                // The action count drops once per call that reaches this block, whether the
                // ability or AI behaviour succeeded or not.
                DecrementActionNum();
            }
            return ret;
        }

        public bool IsUseAbility(string abilityId)
        {
            return IsUseAbility(RecordSheet18.Find(abilityId));
        }
        
        /// <summary>
        /// A null record is never usable. While IsAbilityAction holds, the record's short value 13
        /// must pass IsShortCutOut. Otherwise any non-null record is usable.
        /// </summary>
        public bool IsUseAbility(RecordSheet18.Record element)
        {
            bool ret = false;
            if (element != null)
            {
                if (IsAbilityAction())
                {
                    int Flags = element.GetVerifiedShortValue13();
                    ret = IsShortCutOut(Flags);
                }
                else
                {
                    ret = true;
                }
            }
            return ret;
        }

        public bool IsNormalAttackUsable()
        {
            return IsUseAbility(getNormalAttackInfo());
        }

        /// <summary>
        /// Starts the oldest queued ability request, passing its level and job-match flag with
        /// start frame 0. The request is removed whether or not it started, so a failing entry
        /// cannot block the queue. An empty queue returns false.
        /// </summary>
        public bool UseAbility()
        {
            bool success = false;
            if (m_requestAbilitys.Count != 0)
            {
                success = UseAbility(m_requestAbilitys[0].abilityId, m_requestAbilitys[0].level, 0, m_requestAbilitys[0].jobMatch);
                // The "matching_001" effect from the resident resources is bound to the character
                // only when a job-matched request actually started.
                if (success && m_requestAbilitys[0].jobMatch)
                {
                    // ジョブマッチエフェクトを表示
                    Effect.Api.CreateInstanceArg createArg = new Effect.Api.CreateInstanceArg();
                    createArg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty);
                    createArg.m_strSubResource = "matching_001";
                    createArg.m_BindActor = chara.gameObject;

                    Effect.Api.CreateInstance(createArg);
                }
                m_requestAbilitys.RemoveAt(0);
            }

            return success;
        }

        /// <summary>
        /// Resolves an ability index into an id through the battle character spec and starts it at
        /// level 0. A missing spec, or an index that gives an empty id, returns false.
        /// </summary>
        public bool UseAbility(int abilityIndex)
        {
            bool ret = false;

            ConfigSheet2.Record spec = GetBattleCharaSpecElem();
            if (spec == null)
            {
                return ret;
            }

            string abilityId = BattleUtility.GetAbilityId(abilityIndex, spec);

            if (!string.IsNullOrEmpty(abilityId))
            {
                ret = UseAbility(abilityId);
            }

            return ret;
        }

        public bool UseAbility(string id, int level = 0, int startFrame = 0, bool jobMatch = false, bool isSequence = false)
        {
            return UseAbility(RecordSheet18.Find(id), level, startFrame, jobMatch, isSequence);
        }
        
        /// <summary>
        /// Sets up and starts the ability described by the record. In order, it stores the ability
        /// fields, fixes the target and facing, chooses and plays a motion, and shows the enemy
        /// action name. It then turns non-player actors toward the player and sets up the camera.
        /// Last come the state sound and the ability-skill damage bonuses. A null record returns
        /// false; any other record returns true, even when no motion plays.
        /// </summary>
        public bool UseAbility(RecordSheet18.Record element, int level = 0, int startFrame = 0, bool jobMatch = false, bool isSequence = false)
        {
            bool ret = false;

            if (element != null)
            {
                // The previous id is kept so that switching to a different ability can reset the
                // Continue and Order motion counters below.
                string prevAbilityId = m_abilityId;
                m_abilityId = element.GetRecordId();
                // A job ability plays its motion with zero interpolation frames, is not
                // damage-simulated for its sound, and gives the player a fixed action camera.
                bool isJobAbility = m_abilityId == m_jobAbilityId;
                
                m_abilityLevel = level;
                m_abilityDamageCoef = BattleUtility.GetDamageCoef(element, level);
                m_abilityJobMatch = jobMatch;

                string playMotionName = string.Empty;

                // For records with a non-zero sbyte value 15, changing ability sets
                // m_playMotionOrderReset. The Continue and Order branches consume that flag.
                if (element.GetVerifiedSbyteValue15() != 0)
                {
                    if (prevAbilityId != m_abilityId)
                    {
                        m_playMotionOrderReset = true;
                    }
                }

                bool isPassive = false;
                ConfigSheet2.Record spec = GetBattleCharaSpecElem();
                if (spec != null)
                {
                    // A non-zero flag B on the spec marks the actor as passive. Passive actors are
                    // not rotated toward their target, and the enemy facing and boss turn further
                    // down are skipped.
                    isPassive = (spec.GetFlagB() != 0);
                }

                bool isTargetChanged = false;
                Vector3 targetPosition = Vector3.zero;

                //ターゲットと自身が同じじゃない時だけ
                if (m_targetActor != this)
                {
                    // In party mode, an enemy whose record has value 3 in sbyte 73 or 75 retargets
                    // to GetEnemyTargetActorAttackAll. A null result keeps the current target.
                    if (App.Api.IsPartyMode() && IsEnemy() && m_targetActor.IsPlayer())
                    {
                        if (element.GetVerifiedSbyteValue73() == 3 || element.GetVerifiedSbyteValue75() == 3)
                        {
                            BattleActor actor = BattleManager.Instance.GetEnemyTargetActorAttackAll();

                            if (actor != null)
                            {
                                m_targetActor = actor;
                            }
                        }
                    }
                    targetPosition = m_targetActor.chara.transform.position;

                    // Value 1 in sbyte 73 or 75 moves the target itself. It is placed float-74
                    // units along world +Z from this actor, made to face world -Z, and its physics
                    // is reset. isTargetChanged then stops the player from being moved again
                    // before the camera starts.
                    if (element.GetVerifiedSbyteValue73() == 1 || element.GetVerifiedSbyteValue75() == 1)
                    {
                        isTargetChanged = true;
                        Vector3 oldPosition = targetPosition;
                        targetPosition = chara.transform.position + Vector3.forward * element.GetVerifiedFloatValue74();

                        Vector3 diffPosition = targetPosition - oldPosition;
                        diffPosition.y = 0.0f;

                        Quaternion rot = Quaternion.LookRotation((Vector3.back));

                        TargetActor.chara.transform.position = targetPosition;
                        TargetActor.chara.transform.rotation = rot;
                        TargetActor.chara.OnSetRotDirection(Vector3.back);

                        PhysicsController physics = TargetActor.chara.GetPhysicsControllerComponent();
                        if (physics)
                        {
                            physics.Reset(1.0f);
                        }

                        // Measured from the world origin, with height included. A target placed
                        // beyond the player area start distance is set back to the Neutral area
                        // state.
                        float distance = targetPosition.magnitude;

                        if (BattleManager.Instance.GetPlayerAreaDistanceStart() < distance)
                        {
                            TargetActor.AreaState = AreaStateType.Neutral;
                        }

                        // When the moved target is the player, the fairy is shifted by the same
                        // horizontal offset and turned the same way, so it stays beside the
                        // player.
                        if (TargetActor.IsPlayer() && BattleManager.Instance.FairyActor != null)
                        {
                            BattleManager.Instance.FairyActor.Chara.transform.position += diffPosition;
                            BattleManager.Instance.FairyActor.Chara.transform.rotation = rot;
                            BattleManager.Instance.FairyActor.Chara.OnSetRotDirection(Vector3.back);
                        }
                    }

                    if (!isPassive)
                    {
                        //ターゲットの方を向く
                        Vector3 rotateVector = targetPosition - chara.transform.position;
                        rotateVector.y = 0.0f;
                        rotateVector = rotateVector.normalized;

                        // Rotation speed comes from the resident integer "abilityRotAngleSpeed",
                        // which defaults to 270. The direction is flattened so that only yaw
                        // changes.
                        chara.rotAngle = Field.Api.GetResidentInteger("abilityRotAngleSpeed", 270);
                        chara.OnSetRotDirection(rotateVector);
                    }
                }

                // Value 0 aims the ability at the target and 1 at the actor itself. Any other
                // value leaves m_abilityTargetActor as it was set before.
                switch (element.GetVerifiedSbyteValue10())
                {
                    case 0:
                        m_abilityTargetActor = m_targetActor;
                        break;
                    case 1:
                        m_abilityTargetActor = this;
                        break;
                }

                switch ((MotionPlayType)element.GetVerifiedSbyteValue14())
                {
                case MotionPlayType.Single:
                    playMotionName = element.GetVerifiedTextValue16();
                    break;
                // Counts the leading non-empty names among text values 16 to 19 and stops at the
                // first empty one. For example, "a", "b", "", "d" gives a count of 2, so index 0
                // or 1 is drawn. With a count of 0 or 1, index 0 is used even if it is empty.
                case MotionPlayType.Random:
                    {
                            string[] motionName = new string[] { element.GetVerifiedTextValue16(), element.GetVerifiedTextValue17(), element.GetVerifiedTextValue18(), element.GetVerifiedTextValue19()};
                            uint motionCount = 0u;
                            for(; motionCount < motionName.Length; ++motionCount)
                            {
                              if(string.IsNullOrEmpty(motionName[motionCount]))
                              {
                                break;
                              }
                            }
                            uint motionNo = 0u;
                            if (1 < motionCount)
                            {
                              motionNo = Api.GetRandomUnsignedInteger() % motionCount;
                            }
                            playMotionName = motionName[motionNo];
                    }

                    break;
                // Continue does not advance m_playMotionOrder here. It resets the counter to 0 on
                // a reset or a negative value. If BattleUtility has no name for the current order,
                // the first motion is used.
                case MotionPlayType.Continue:
                    {
                        if (m_playMotionOrderReset)
                        {
                            m_playMotionOrder = 0;
                            m_playMotionOrderReset = false;
                        }
                        else if (m_playMotionOrder < 0)
                        {
                            m_playMotionOrder = 0;
                        }

                        playMotionName = BattleUtility.GetMotionName(m_playMotionOrder, element);

                        if (string.IsNullOrEmpty(playMotionName))
                        {
                            playMotionName = BattleUtility.GetMotionName(0, element);
                        }
                    }
                    break;
                // Order advances the counter on each use after the first, then wraps it by the
                // count of leading non-empty names. With three names and the counter at 2, the
                // next use gives 3 % 3 = 0. With one name or none, the counter stays at 0.
                case MotionPlayType.Order:
                    {
                        if (m_playMotionOrderReset)
                        {
                            m_playMotionOrder = 0;
                            m_playMotionOrderReset = false;
                        }
                        else
                        {
                            m_playMotionOrder++;
                        }
                        string[] motionName = new string[] { element.GetVerifiedTextValue16(), element.GetVerifiedTextValue17(), element.GetVerifiedTextValue18(), element.GetVerifiedTextValue19() };
                        
                        int motionCount = 0;
                        for (; motionCount < motionName.Length; motionCount++)
                        {
                            if(string.IsNullOrEmpty(motionName[motionCount]))
                            {
                                break;
                            }
                        }
                        if (1 < motionCount)
                        {
                            m_playMotionOrder = m_playMotionOrder % motionCount;
                        }
                        else
                        {
                            m_playMotionOrder = 0;
                        }

                        playMotionName = motionName[m_playMotionOrder];

                        if (string.IsNullOrEmpty(playMotionName))
                        {
                            playMotionName = motionName[0];
                        }
                    }
                    break;
                }
                
                // m_playMotionName keeps the name before the "0" suffix below is added.
                m_playMotionName = playMotionName;
                
                // A name ending in an underscore is completed with "0", so "b_atk_" plays
                // "b_atk_0". Empty names are skipped by the length check.
                if (1 <= playMotionName.Length && playMotionName[playMotionName.Length - 1] == '_')
                {
                    playMotionName += "0";
                }

                m_idleMotionName = element.GetTextValue20();
                m_breakMotionName = element.GetTextValue21();
                // Cleared here and set again in the no-motion branch, so every ability starts
                // without a pending end request.
                m_actionEndRequest = false;

                if (!string.IsNullOrEmpty(playMotionName))
                {
                    MotionController.PlayArg playArg = new MotionController.PlayArg();
                    playArg.name = playMotionName;
                    playArg.startFrame = startFrame;

                    if (isJobAbility)
                    {
                        playArg.interpFrame = 0;
                    }

                    // The shortcut-in number is passed to the motion only when IsShortCutOut
                    // accepts the record's short value 13.
                    int shortCutIn = element.GetVerifiedShortValue13();

                    if (IsShortCutOut(shortCutIn))
                    {
                        playArg.shortCutInNumber = shortCutIn;
                    }

                    PlayMotion(playArg);
                }
                else
                {
                    if (!string.IsNullOrEmpty(m_idleMotionName))
                    {
                        MotionController.PlayArg playArg = new MotionController.PlayArg();
                        playArg.name = m_idleMotionName;
                        playArg.startFrame = startFrame;

                        if (isJobAbility)
                        {
                            playArg.interpFrame = 0;
                        }

                        int shortCutIn = element.GetVerifiedShortValue13();

                        if (IsShortCutOut(shortCutIn))
                        {
                            playArg.shortCutInNumber = shortCutIn;
                        }

                        PlayMotion(playArg);
                    }
                    else if (!string.IsNullOrEmpty(element.GetVerifiedTextValue34()))
                    {
                        BattleManager.Instance.CreateDamageSource(element.GetVerifiedTextValue34(), this, AbilityTargetActor, Vector3.zero);
                    }

                    m_actionEndRequest = true;
                }

                //重力・移動処理をリセット
                chara.moveSpeed = 0.0f;
                chara.ResetMoveVer();
                chara.ClearFlag(Character.Flag.Gravity);

                // The action name is shown only for enemies or in party mode. Each non-zero sbyte
                // from 22 to 28 adds its element bit, so a record with fire and dark set is shown
                // with Fire | Dark.
                if (!string.IsNullOrEmpty(element.GetTextValue08()))
                {
                    if (IsEnemy() || App.Api.IsPartyMode())
                    {
                        ElementAttributeType elementAttributeType = ElementAttributeType.None;
                        ElementAttributeBitType elementAttributeBitType = ElementAttributeBitType.None;

                        if (element.GetVerifiedSbyteValue22() != 0)
                        {
                            elementAttributeType = ElementAttributeType.Fire;
                            elementAttributeBitType |= ElementAttributeBitType.Fire;
                        }

                        if (element.GetVerifiedSbyteValue23() != 0)
                        {
                            elementAttributeType = ElementAttributeType.Water;
                            elementAttributeBitType |= ElementAttributeBitType.Water;
                        }

                        if (element.GetVerifiedSbyteValue24() != 0)
                        {
                            elementAttributeType = ElementAttributeType.Wind;
                            elementAttributeBitType |= ElementAttributeBitType.Wind;
                        }

                        if (element.GetVerifiedSbyteValue25() != 0)
                        {
                            elementAttributeType = ElementAttributeType.Earth;
                            elementAttributeBitType |= ElementAttributeBitType.Earth;
                        }

                        if (element.GetVerifiedSbyteValue26() != 0)
                        {
                            elementAttributeType = ElementAttributeType.Light;
                            elementAttributeBitType |= ElementAttributeBitType.Light;
                        }

                        if (element.GetVerifiedSbyteValue27() != 0)
                        {
                            elementAttributeType = ElementAttributeType.Dark;
                            elementAttributeBitType |= ElementAttributeBitType.Dark;
                        }

                        if (element.GetVerifiedSbyteValue28() != 0)
                        {
                            elementAttributeType = ElementAttributeType.Recovery;
                            elementAttributeBitType |= ElementAttributeBitType.Recovery;
                        }

                        Gui.Api.ShowBattleEnemyActionName(element.GetTextValue08(), elementAttributeBitType);
                    }
                }

                // Float value 9 becomes the wait time for the ability.
                m_abilityWaitTime = new PreciseTime(element.GetFloatValue09());

                BattleActor playerActor = BattleManager.Instance.GetPlayerActor();
                // A non-player, non-passive actor with a target turns to face the player. When the
                // target is the player, it uses the target position computed above, which may be
                // the moved one. Otherwise it uses the player's current position.
                if (playerActor != null && !IsPlayer() && m_targetActor != null && !isPassive)
                {
                    Vector3 playerPositon;
                    if (m_targetActor.IsPlayer())
                    {
                        playerPositon = targetPosition;
                    }
                    else
                    {
                        playerPositon = playerActor.chara.transform.position;
                    }

                    bool isRotation = false;
                    // Reads a suffix from the first motion name: the letter just after the last
                    // underscore, followed by a digit. For example, "_l1" rotates the direction to
                    // the player by +90 degrees about Y, which leaves the player on the actor's
                    // left. "_r" does the same on the right, and "_b" turns the actor away from
                    // the player. Any other letter with a digit faces the player directly.
                    int charIndex = element.GetVerifiedTextValue16().LastIndexOf('_');
                    if (charIndex != -1 && charIndex + 2 < element.GetVerifiedTextValue16().Length)
                    {
                        int num = element.GetVerifiedTextValue16()[charIndex + 2] - '0';
                        if (0 <= num && num <= 9)
                        {
                            Vector3 temp = playerPositon - this.chara.transform.position;
                            temp.y = 0.0f;
                            switch (element.GetVerifiedTextValue16()[charIndex + 1])
                            {
                                case 'b':
                                    temp *= -1.0f;
                                    break;
                                case 'l':
                                    temp = Quaternion.Euler(0, 90, 0) * temp;
                                    break;
                                case 'r':
                                    temp = Quaternion.Euler(0, -90, 0) * temp;
                                    break;
                            }
                            this.chara.transform.rotation = Quaternion.LookRotation(temp);
                            chara.OnSetRotDirection(Vector3.zero);
                            isRotation = true;
                        }
                    }

                    // In boss battles, an actor whose motion name has no valid suffix still snaps
                    // to face the player. The rotation direction is cleared as in the suffix case.
                    if (BattleManager.Instance.m_boss)
                    {
                        if (!isRotation)
                        {
                            Vector3 temp = playerPositon - this.chara.transform.position;
                            temp.y = 0.0f;
                            this.chara.transform.rotation = Quaternion.LookRotation(temp);
                            chara.OnSetRotDirection(Vector3.zero);
                        }
                    }
                }

                // The camera is drawn at random from the leading non-empty names among text values
                // 58 to 61. With none, cameraName stays null. The name "none" is excluded here, so
                // it reaches the close-attack branch instead.
                string[] names = new string[] { element.GetTextValue58(), element.GetTextValue59(), element.GetTextValue60(), element.GetTextValue61() };
                string cameraName = null;
                int count = 0;
                for (; count < names.Length; count++)
                {
                  if(string.IsNullOrEmpty(names[count]))
                  {
                    break;
                  }
                }
                if (0 != count)
                {
                    cameraName = names[Api.GetRandomUnsignedInteger() % count];
                }

                if (!string.IsNullOrEmpty(cameraName) && cameraName != "none")
                {
                    // Before an enemy's action camera starts, a player standing outside the area
                    // band is moved back into it. The band runs from the start to the end
                    // distance, measured horizontally from the world origin. The player keeps the
                    // same direction from the origin and is placed at GetPlayerAreaRandomDistance.
                    // A player exactly at the origin has no direction, so it is placed at the
                    // origin.
                    if (!IsPlayer() && playerActor != null && !isTargetChanged)
                    {
                        Vector3 playerPosition = playerActor.chara.transform.position;
                        playerPosition.y = 0.0f;
                        float distance = playerPosition.magnitude;

                        float distanceStart = BattleManager.Instance.GetPlayerAreaDistanceStart();
                        float distanceEnd = BattleManager.Instance.GetPlayerAreaDistanceEnd();
                        if (distance < distanceStart || distanceEnd < distance)
                        {
                            Vector3 newPlayerPosition = playerPosition.normalized * BattleManager.Instance.GetPlayerAreaRandomDistance();
                            playerActor.chara.transform.position = newPlayerPosition;
                            playerActor.AreaState = BattleActor.AreaStateType.Neutral;

                            //妖精も移動させる
                            if (BattleManager.Instance.FairyActor != null)
                            {
                                // The fairy is moved by the same horizontal offset as the player.
                                Vector3 diffPosition = newPlayerPosition - playerPosition;
                                diffPosition.y = 0.0f;
                                BattleManager.Instance.FairyActor.Chara.transform.position += diffPosition;
                            }
                        }
                    }

                    // Enemies always get a fixed action camera. Players get one only for their job
                    // ability, and other actors never do.
                    bool isFixed = false;

                    if (IsEnemy())
                    {
                        isFixed = true;
                    }
                    else if (IsPlayer())
                    {
                        isFixed = (element.GetRecordId() == m_jobAbilityId);
                    }

                    BattleManager.Instance.CameraManager.SetInterpolation(0.0f, Field.CameraSequence.BlendType.Curve);
                    BattleManager.Instance.CameraManager.InitAction(cameraName, this, false, isFixed);
                    BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.Action);
                    BattleManager.Instance.CameraManager.ClearCloseAttackCam();
                }
                else if (IsPlayer() && m_state != StateType.CloseAttack && !isSequence)
                {

                    // A zero sbyte 11 starts the close-attack camera with a 0.5 blend and
                    // JOB_TYPE_FORCE. On the last break turn of a boss target, isLast is passed as
                    // true.
                    if (element.GetVerifiedSbyteValue11() == 0)
                    {
                        bool isLast = (BattleManager.Instance.m_boss && m_targetActor.IsLastBreakTurn());
                        BattleManager.Instance.CameraManager.SetInterpolation(0.5f, Field.CameraSequence.BlendType.Curve);
                        BattleManager.Instance.CameraManager.InitCloseAttack(BattleManager.Instance.m_boss, this, TargetActor, false, isLast, Db.Api.JOB_TYPE.JOB_TYPE_FORCE);
                        BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.CloseAttack);

                    }
                    else
                    {
                        // The "jm_atk000" attack cuts to a new close-attack camera only on the
                        // first normal attack, after a target change, or in target change mode. It
                        // consumes m_targetChanged and sets m_cutChange. In any other case it
                        // keeps the current camera.
                        if (element.GetRecordId() == "jm_atk000")
                        {
                            if ((NormalAttackNum == 1) || (m_targetChanged) || (BattleManager.Instance.IsTargetChangeMode()))
                            {
                                m_targetChanged = false;
                                m_cutChange = true;

                                bool isLast = (BattleManager.Instance.m_boss && m_targetActor.IsLastBreakTurn());
                                BattleManager.Instance.CameraManager.SetInterpolation(0.0f, Field.CameraSequence.BlendType.Curve);
                                BattleManager.Instance.CameraManager.InitCloseAttack(BattleManager.Instance.m_boss, this, TargetActor, false, isLast, Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT);
                                BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.CloseAttack);
                            }
                        }
                        else if (element.GetVerifiedSbyteValue11() == 1 && cameraName == "none")
                        {
                            m_cutChange = true;

                            bool isLast = (BattleManager.Instance.m_boss && m_targetActor.IsLastBreakTurn());
                            BattleManager.Instance.CameraManager.SetInterpolation(0.0f, Field.CameraSequence.BlendType.Curve);
                            BattleManager.Instance.CameraManager.InitCloseAttack(BattleManager.Instance.m_boss, this, TargetActor, false, isLast, Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT);
                            BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.CloseAttack);
                        }
                        else
                        {
                            // Any other case goes back to the target select camera and clears the
                            // close-attack camera.
                            BattleManager.Instance.ChangeTargetSelectCamera(false);
                            BattleManager.Instance.CameraManager.ClearCloseAttackCam();
                        }
                    }
                }

                StateSound.StateSoundType soundType;

                // 破壊・討伐サウンドの処理まとめ
                if (IsPlayer() && !isJobAbility)
                {
                    bool isDead = false;
                    bool isBreak = false;
                    bool isBreakSound = false;

                    // 味方キャラの場合はダメージ計算が再現可能なので、事前計算を行ってサウンド種別を決定する

                    IEnumerable<BattleDamageSourceClip> clips = chara.GetMotionClips<BattleDamageSourceClip>(MccController.MccLayer.MccLayer_MOTION);
                    // Each active enemy's HP, BP and BP armor damage are copied into the
                    // simulation parameters. The real actors are therefore not changed while each
                    // damage source clip on the motion layer is simulated in order. The loop stops
                    // at the first clip that kills.
                    if (clips != null && clips.Count() >= 0)
                    {
                        List<DamageSimulateParam> simulateParams = new List<DamageSimulateParam>();
                        foreach (BattleActor battleActor in BattleManager.Instance.GetActorList())
                        {
                            if (battleActor.IsActive() && battleActor.IsEnemy())
                            {
                                DamageSimulateParam param = new DamageSimulateParam();
                                param.actor = battleActor;
                                param.hp = battleActor.Hp;
                                param.bp = battleActor.Bp;
                                param.bpArmorDamage = battleActor.BpArmorDamage;
                                simulateParams.Add(param);
                            }
                        }
                        bool simulateFlagA = false;
                        bool simulateFlagB = false;
                        foreach (BattleDamageSourceClip clip in clips)
                        {
                            string damageSourceId = BattleManager.Instance.ReplaceDamageSourceId(clip.damageSourceId, this);
                            SimulateDamage(ref isDead, ref isBreak, ref isBreakSound, ref simulateParams, ref simulateFlagA, ref simulateFlagB, element, damageSourceId);
                            if (isDead)
                            {
                                break;
                            }
                        }
                    }
                    // A kill takes priority over a break. Without either, the sound comes from the
                    // record's sbyte 57, the same as for non-player or job ability use.
                    if (isDead)
                    {
                        soundType = StateSound.StateSoundType.TargetDead;
                    }
                    else if (isBreak)
                    {
                        soundType = StateSound.StateSoundType.TargetBreak;
                    }
                    else
                    {
                        soundType = BattleUtility.GetStateSoundType(element.GetSbyteValue57());
                    }

                    // Runs for every non-job player ability after the sound has been chosen,
                    // whether or not any clips were simulated.
                    BattleManager.Instance.ResetPlayerDamageRandomSeed();
                }
                else
                {
                    soundType = BattleUtility.GetStateSoundType(element.GetSbyteValue57());
                }


                //エネミーアビリティスキル
                if (IsUseEnemyAbilitySkill(EnemyAbilitySkillType.Id5402) && (m_turnFlagBit & TurnFlagBitType.EnemyAbilitySkill5402) == 0)
                {
                    ++m_actionNum;
                    m_turnFlagBit |= TurnFlagBitType.EnemyAbilitySkill5402;
                }


                // Each skill count adds the card and enemy skill uses together. Resident integers
                // are percentages, so 50 becomes a threshold t of 0.5. At or above t, the bonus is
                // value1 / (1 - t)² × (hpRate - t)² × 100 × count, rounded to the nearest integer.
                // With the defaults, full HP gives 100 per use, and 75% HP gives 4 × 0.0625 × 100
                // = 25.
                int abilityUse5005 = GetUseCardAbilitySkillNum(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5005) + GetUseEnemyAbilitySkillNum(EnemyAbilitySkillType.Id5005);

                if (abilityUse5005 > 0)
                {
                    float hpRate = GetHpRate();
                    float value0 = (float)Field.Api.GetResidentInteger("abilitySkill5005_0", 50) * 0.01f;
                    if (value0 <= hpRate)
                    {
                        float value1 = (float)Field.Api.GetResidentInteger("abilitySkill5005_1", 100) * 0.01f;
                        float a = 1.0f - value0;
                        float b = hpRate - value0;
                        m_actionDamageGroupParam += (int)(((value1 / (a * a)) * b * b * 100) * abilityUse5005 + 0.5f);
                    }
                }

                // This mirrors the skill above, but applies at or below the threshold and divides
                // by t². With the defaults, 0% HP gives 1 / 0.25 × 0.25 × 100 = 100 per use, and
                // 25% HP gives 25.
                int abilityUse5055 = GetUseCardAbilitySkillNum(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5055) + GetUseEnemyAbilitySkillNum(EnemyAbilitySkillType.Id5055);
                if (abilityUse5055 > 0)
                {

                    float hpRate = GetHpRate();
                    float value2 = (float)Field.Api.GetResidentInteger("abilitySkill5055_0", 50) * 0.01f;

                    if (value2 >= hpRate)
                    {
                        float value3 = (float)Field.Api.GetResidentInteger("abilitySkill5055_1", 100) * 0.01f;
                        float a = value2;
                        float b = hpRate - value2;
                        m_actionDamageGroupParam += (int)(((value3 / (a * a)) * b * b * 100) * abilityUse5055 + 0.5f);
                    }
                }

                // Uses the same curve as the HP skill above, driven by
                // GetJobAbilityUseManaUseNumRate and the "abilitySkill5504" resident integers.
                int abilityUse5504 = GetUseCardAbilitySkillNum(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5504) + GetUseEnemyAbilitySkillNum(EnemyAbilitySkillType.Id5055);
                if (abilityUse5504 > 0)
                {
                    float jobUseManaUseNumRate = GetJobAbilityUseManaUseNumRate();
                    float value4 = (float)Field.Api.GetResidentInteger("abilitySkill5504_0", 50) * 0.01f;
                    if (value4 <= jobUseManaUseNumRate)
                    { 
                        float value5 = (float)Field.Api.GetResidentInteger("abilitySkill5504_1", 100) * 0.01f;
                        float a = 1.0f - value4;
                        float b = jobUseManaUseNumRate - value4;
                        m_actionDamageGroupParam += (int)(((value5 / (a * a)) * b * b * 100) * abilityUse5504 + 0.5f);
                    }
                }

                // Uses the same rising curve driven by the BP rate. All four bonuses add into
                // m_actionDamageGroupParam, which this method never resets.
                int abilityUse5165 = GetUseCardAbilitySkillNum(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5165) + GetUseEnemyAbilitySkillNum(EnemyAbilitySkillType.Id5165);
                if (abilityUse5165 > 0)
                {
                    float bpRate = GetBpRate();
                    float value6 = (float)Field.Api.GetResidentInteger("abilitySkill5165_0", 50) * 0.01f;
                    if (value6 <= bpRate)
                    { 
                        float value7 = (float)Field.Api.GetResidentInteger("abilitySkill5165_1", 100) * 0.01f;
                        float a = 1.0f - value6;
                        float b = bpRate - value6;
                        m_actionDamageGroupParam += (int)(((value7 / (a * a)) * b * b * 100) * abilityUse5165 + 0.5f);
                    }
                }

                // Only a looping sound replaces m_abilityStateSoundLoopHandle. The previous handle
                // is stopped with a fade argument of 500 first, so that two state loops never
                // overlap.
                int soundRet = PlayStateSound(soundType);

                //状態変化サウンドのループ中だった場合はループを終了して新しい状態変化サウンドに置き換え
                if (SoundManager.Sd_SoundCtrl_IsLoop(soundRet) > 0)
                {
                    Sound.Api.StopSound(m_abilityStateSoundLoopHandle, 500);
                    m_abilityStateSoundLoopHandle = soundRet;
                }

                // The result reports only that a record was found and set up. It does not say
                // whether a motion, camera or sound actually started.
                ret = true;
            }

            return ret;
        }
    }
}
