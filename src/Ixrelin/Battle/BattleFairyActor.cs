/*
 * Drives the fairy companion's motions and position in battle. Callers switch it between idle,
 * action, encourage and guard states through Action, HideGuard, ShowGuard, OnPlayerDamage and
 * SetIdle. Each Update watches the current motion to return to idle and raise TurnEnd. It then
 * steers the fairy toward a point on the player character chosen by m_targetElementIdIndex, or
 * toward a position saved when a guard began. Movement runs only while FollowPlayer is set or a
 * guard is active, never during the encourage performance, and turning is capped per second.
 */
using UnityEngine;
using System;

using Ixrelin.DataSheet;
using Ixrelin.Effect;
using Ixrelin.Sound;
using Ixrelin.Gui;
using Ixrelin.Field;

namespace Ixrelin.Battle
{
    /// <summary>
    /// バトル：妖精
    /// </summary>
    public class BattleFairyActor : IDisposable, App.IBaseActor
    {
        public enum State
        {
            None = 0,
            Idle,
            Guard,
            Action,
            Encourage,
        }

        public enum GuardSubState
        {
            None = 0,
            Hide,
            Idle,
            Show,
        }

        GameObject instance;
        Character chara;

        /// <summary>
        /// Starts as None, which the Update switch ignores, so motion checks begin after the first
        /// SetIdle or Action.
        /// </summary>
        private State m_state;
        /// <summary>
        /// Tracks guard progress: Hide while the hide motion plays, Idle once it ends, and Show
        /// from ShowGuard until the show motion ends and the fairy returns to idle.
        /// </summary>
        private GuardSubState m_guardSubState;
        /// <summary>
        /// Cleared by every PlayMotion and set only when an Idle, Action or Encourage motion
        /// finishes.
        /// </summary>
        private bool m_turnEnd;
        private bool m_cheerEffect;
        private bool m_followPlayer;
        /// <summary>
        /// Selects which element-id transform on the player character is the follow target. It
        /// starts at GDAN_BATTLE and is set to FAIRY_GUARD only by HideGuard.
        /// </summary>
        private ExtensionElementIdDefinition.Index m_targetElementIdIndex = ExtensionElementIdDefinition.Index.GDAN_BATTLE;
        /// <summary>
        /// Fixed guard destination captured by HideGuard or ShowGuard. It is used instead of the
        /// live transform when guarding without following.
        /// </summary>
        private Vector3 m_targetPos;
        /// <summary>
        /// The last loop count that triggered the random idle roll, so each new loop rolls only
        /// once; SetIdle resets it to 0.
        /// </summary>
        private int m_loopCount;

        public BattleFairyActor(string name_, GameObject instance_)
        {
            instance = instance_;
            chara = instance_.GetComponent<Character>();
        }

        public Character Chara
        {
            get { return chara; }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// 更新スレッド。
        /// </summary>
        public void Update(int threadIndex)
        {
            switch (m_state)
            {
                case State.Idle:
                case State.Action:
                case State.Encourage:
                    // SetIdle runs before TurnEnd is set because its PlayMotion clears the flag;
                    // in the reverse order, TurnEnd would stay false. Because OnPlayerDamage
                    // leaves the state alone, a damage motion played in Idle also ends here.
                    if (chara != null &&
                        chara.IsMotionPlayEnd(0))
                    {
                        SetIdle();
                        m_turnEnd = true;
                    }
                    else if (chara != null &&
                             chara.IsMotionLoop(0))
                    {
                        int loopCount = chara.GetLoopCount();
                        // From the second loop on, each new loop count has a one-in-two chance,
                        // taken from the random value's low bit, of switching to the second idle
                        // motion.
                        if (loopCount >= 2 &&
                            m_loopCount != loopCount)
                        {
                            m_loopCount = loopCount;
                            if ((Common.Random.GetInstance().GetUnsignedInteger() & 0x01) != 0)
                            {
                                PlayMotion("b_idle2");
                            }
                        }
                    }
                    break;
                // ガードモーションの終了判定
                case State.Guard:
                    // A finished hide motion moves on to the guard's idle loop. A finished show
                    // motion ends the guard through SetIdle, which leaves TurnEnd false.
                    if (chara.IsMotionPlayEnd(0))
                    {
                        if (m_guardSubState == GuardSubState.Show)
                        {
                            SetIdle();
                        }
                        else
                        {
                            m_guardSubState = GuardSubState.Idle;
                            PlayMotion("b_idle1");
                        }
                    }
                    break;
                default:
                    break;
            }
            // 応援演出中は追従しない
            if (m_state == State.Encourage)
            {
                return;
            }
            // プレイヤーの足下に接近する
            if (FollowPlayer == false &&
                m_state != State.Guard)
            {
                return;
            }
            // Without a player actor, or if the target transform is missing, the target falls back
            // to the world origin.
            Vector3 targetPos = Vector3.zero;
            Vector3 targetVec = Vector3.forward;
            if (BattleManager.Instance.GetPlayerActor() != null)
            {
                targetVec = BattleManager.Instance.GetPlayerActor().chara.transform.forward;
                Transform t = BattleManager.Instance.GetPlayerActor().chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(m_targetElementIdIndex));
                if (t)
                {
                    targetPos = t.position;
                }
            }
            // Guarding without following heads to the saved point instead of the live transform.
            if (FollowPlayer == false &&
                m_state == State.Guard)
            {
                targetPos = m_targetPos;
            }
            // Speed is in units per second, with 3 used during the hide approach; at a delta of
            // 1/60 a step is about 0.083 normally and 0.05 while hiding.
            float moveScalar = 5;
            if (m_state == State.Guard &&
                m_guardSubState == GuardSubState.Hide)
            {
                moveScalar = 3;
            }
            float deltaTime = App.Api.GetDeltaTimeForBattle();
            float moveValue = moveScalar * deltaTime;
            Vector3 moveVec = targetPos - chara.transform.position;
            float distance = moveVec.magnitude;

            // ターゲットの近くなら足下に張り付く
            if (distance < moveValue)
            {
                // Within one step, the fairy snaps onto the target instead of overshooting and
                // then faces the same way as the player.
                chara.transform.position = targetPos;
                moveVec = targetVec;
            }
            else
            {
                // ターゲット方向へ向く
                Vector3 forceVec = moveVec.normalized * moveValue;
                chara.transform.position += forceVec;
                if (m_state == State.Guard)
                {
                    // While guarding, the fairy faces the player's forward even during the
                    // approach, rather than its travel direction.
                    moveVec = targetVec;
                }
            }
            // Flattened to the horizontal plane so that the yaw turn ignores height differences.
            Vector3 dirVec = new Vector3(moveVec.x, 0, moveVec.z).normalized;

            // 向きに補正をかける
            Vector3 forwardVec = chara.transform.forward;
            forwardVec.y = 0;
            float rotateY = Vector3.Angle(forwardVec.normalized, dirVec);
            if (rotateY != 0.0f)
            {
                // 回転処理は過剰にかからないように、1秒あたり720度制限をかける
                float rotateLimit = 720 * deltaTime;
                // The cap is 720 degrees a second, e.g. 12 degrees per frame at a delta of 1/60; a
                // larger gap is closed over several frames.
                if (rotateLimit < rotateY)
                {
                    rotateY = rotateLimit;
                }
                // Vector3.Angle is unsigned, so the sign of the cross product's y component
                // decides between turning left and right.
                if (Vector3.Cross(forwardVec.normalized, dirVec)[1] < 0)
                {
                    rotateY = -rotateY;
                }
                chara.transform.rotation *= Quaternion.AngleAxis(rotateY, Vector3.up);
            }
        }
        /// <summary>
        /// 更新後処理
        /// </summary>
        public void UpdateEnd(int threadIndex)
        {
        }
        /// <summary>
        /// 更新スレッド。
        /// </summary>
        public void LateUpdate(int threadIndex)
        {
        }
        /// <summary>
        /// 更新後処理
        /// </summary>
        public void LateUpdateEnd(int threadIndex)
        {
        }
        /// <summary>サスペンド
        /// </summary>
        public void Suspend()
        {
        }

        /// <summary>レジューム
        /// </summary>
        public void Resume()
        {
            Animator animation = instance.GetComponent<Animator>();
            animation.enabled = true;

            chara.EnableMoveControl(true);
            
            chara.gravity = 0.0f;

        }

        /// <summary>制御するインスタンスが有効であるか？
        /// </summary>
        /// <returns>return true - 有効</returns>
        public bool IsValidActor()
        {
            return true;
        }

        /// <summary>
        /// Also the return path from guard and action. Clearing m_loopCount lets the random idle
        /// roll start over.
        /// </summary>
        public void SetIdle()
        {
            PlayMotion("b_idle1");
            m_state = State.Idle;
            m_loopCount = 0;
        }

        /// <summary>
        /// Every motion change clears TurnEnd, so a caller waiting on TurnEnd waits for the new
        /// motion to finish.
        /// </summary>
        public void PlayMotion(string name, bool noBlend = false)
        {
            m_turnEnd = false;
            if (noBlend)
            {
                chara.PlayMotionNoBlend(name);
            }
            else
            {
                chara.PlayMotion(name);
            }
        }
        /// <summary>
        /// ターンが終了したか
        /// </summary>
        public bool TurnEnd
        {
            get { return m_turnEnd; }
        }

		// 気合を注入するエフェクトの有効化状態
		public bool CheerEffect
		{
			get { return m_cheerEffect; }
			set { m_cheerEffect = value; }
		}
		
		// プレイヤーの足下に接近しているか
		public bool FollowPlayer
		{
			get { return m_followPlayer; }
			set { m_followPlayer = value; }
		}

        /// <summary>
        /// 待機するY軸方向の壱を初期化する
        /// 右足に戻す
        /// </summary>
        public void InitIdlePos()
        {
            // Snaps position and rotation to the current target transform before resetting the
            // index. During a guard it therefore lands on the guard point, and later movement aims
            // at the battle point again.
            BattleActor playeractor = BattleManager.Instance.GetPlayerActor();
            if (playeractor != null)
            {
                Transform t = playeractor.chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(m_targetElementIdIndex));
                if (t)
                {
                    instance.transform.position = t.position;
                    instance.transform.rotation = t.rotation;
                }
            }
            m_targetElementIdIndex = ExtensionElementIdDefinition.Index.GDAN_BATTLE;
        }

        /// <summary>
        /// プレイヤーがダメージを受けた
        /// </summary>
        public void OnPlayerDamage()
        {
            // ダメージ受取モーションを行う
            if ((Common.Random.GetInstance().GetUnsignedInteger() & 0x01) != 0)
            {
                PlayMotion("b_dmg1");
            }
            else
            {
                PlayMotion("b_dmg2");
            }
        }

        /// <summary>
        /// アクションを行う
        /// </summary>
        public void Action(BattleManager.FairyEffectType effectType)
        {
            // Action is set first and replaced with Encourage further down, which stops movement
            // in Update for the whole performance.
            m_state = State.Action;
            m_targetElementIdIndex = ExtensionElementIdDefinition.Index.GDAN_BATTLE;

            // 技使用モーションを行う
            PlayMotion("b_magic1", true);

            // 行動名を表示する
            string actionNameMessageId = string.Empty;
            StateSound.StateSoundType soundType = StateSound.StateSoundType.None;

            // An effect type with no case keeps an empty message id and the None sound type.
            switch (effectType)
            {
                case BattleManager.FairyEffectType.Revive:
                    // Revive picks its message and sound by whether the battle-continue ticket
                    // check in Db holds.
                    if (Db.Api.IsBattleContinueTicket())
                    {
                        actionNameMessageId = "$fd0101_sp000";
                        soundType = StateSound.StateSoundType.Ability5;
                    }
                    else
                    {
                        actionNameMessageId = "$fd0101_sp001";
                        soundType = StateSound.StateSoundType.Ability0;
                    }
                    break;
                case BattleManager.FairyEffectType.Heal:
                    actionNameMessageId = "$fd0101_sp010";
                    soundType = StateSound.StateSoundType.Ability1;
                    break;
                case BattleManager.FairyEffectType.Rescue:
                    actionNameMessageId = "$fd0101_sp020";
                    soundType = StateSound.StateSoundType.Ability2;
                    break;
                case BattleManager.FairyEffectType.Cheer:
                    actionNameMessageId = "$fd0101_sp030";
                    soundType = StateSound.StateSoundType.Ability3;
                    break;
                case BattleManager.FairyEffectType.Encourage:
                    actionNameMessageId = "$fd0101_sp040";
                    soundType = StateSound.StateSoundType.Ability4;
                    break;
            }


            // 応援演出の場合は、妖精の位置を固定し、また、応援演出中は、移動を停止する。
            if (effectType == BattleManager.FairyEffectType.Encourage)
            {
                // Encourage skips InitIdlePos, so the fairy stays where it stood.
                m_state = State.Encourage;
            }
            else
            {
                // 演出中も追従するように変更する。
                InitIdlePos();
            }

            Gui.Api.ShowBattleFairyActionName(actionNameMessageId);

            // エフェクト対応
            Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
            arg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident);
            arg.m_strSubResource = "eisyou_001";
            arg.m_BindActor = chara.gameObject;
            Effect.Api.CreateInstance(arg);

            // 発話切り替え
            DataSheet.UnitSheet2.UnitRecord data =
                DataSheet.UnitSheet2.Find(chara.spec);
            // The voice only plays when the unit sheet has a record for this character's spec; the
            // effect and SE play regardless.
            if (data != null)
            {
                Sound.Api.PlayStateSound(soundType, chara.spec, data, chara.transform, false);
            }

            // SE
            string sResourceName = Sound.Api.GetSoundResourceName("Resident");
            Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field_3D, sResourceName, "eisyou_001",
                                  1.0f, 0, 0, instance.transform.position, null, false);
        }

        /// <summary>
        /// 次の攻撃を妖精が防いでくれる
        /// </summary>
        public void HideGuard()
        {
            // Only an idle fairy can start a guard. The destination is sampled once here, so it
            // does not track the player during the hide.
            if (m_state == State.Idle)
            {
                PlayMotion("b_hide1");
                m_state = State.Guard;
                m_guardSubState = GuardSubState.Hide;
                m_targetElementIdIndex = ExtensionElementIdDefinition.Index.FAIRY_GUARD;
                BattleActor playeractor = BattleManager.Instance.GetPlayerActor();
                if (playeractor != null)
                {
                    Transform t = playeractor.chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(m_targetElementIdIndex));
                    if (t)
                    {
                        m_targetPos = t.position;
                    }
                }
            }
        }

        /// <summary>
        /// 次の攻撃を妖精が防いでくれる
        /// </summary>
        public void ShowGuard()
        {
            // Ends an active guard once; a second call while Show plays is ignored. The target
            // returns to the battle point.
            if (m_state == State.Guard &&
                m_guardSubState != GuardSubState.Show)
            {
                PlayMotion("b_show1");
                m_guardSubState = GuardSubState.Show;
                m_targetElementIdIndex = ExtensionElementIdDefinition.Index.GDAN_BATTLE;
                BattleActor playeractor = BattleManager.Instance.GetPlayerActor();
                if (playeractor != null)
                {
                    Transform t = playeractor.chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(m_targetElementIdIndex));
                    if (t)
                    {
                        m_targetPos = t.position;
                    }
                }
            }
        }
    }
}
