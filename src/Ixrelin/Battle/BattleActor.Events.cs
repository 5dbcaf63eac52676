/*
 * Battle event handlers and stat accessors for one battle actor, player or enemy. OnRestore
 * rebuilds motion and state from a save step, and replays the saved player action through the same
 * UseJobAbility, UseCardAbility, UseRecast and related calls that live input uses, with saving
 * turned off. The break cycle shares m_bp, m_breakCount, m_breakState and m_breakJust across
 * calls. OnBreak empties BP and sets a turn count, OnPlayerActionStart counts it down, and
 * OnPlayerActionEnd calls UpdateBreakState, which restores BP once the count reaches zero. HP and
 * job gauge setters clamp their values and fire sounds and GUI updates only when a threshold is
 * first crossed.
 */
using UnityEngine;
using Ixrelin.App;
using Ixrelin.DataSheet;
using Ixrelin.Field;
using Ixrelin.Db;
using Ixrelin.Motion;
using Ixrelin.Sound;
using Ixrelin.Effect;
using Ixrelin.Party;
using Ixrelin.Zone;
using Ixrelin.Gui;

namespace Ixrelin.Battle
{
	//----------------------------------------------------------
	// BattleActor
	//----------------------------------------------------------
	public partial class BattleActor : System.IDisposable, Ixrelin.App.IBaseActor
	{
		//------------------------------------------------
		// セーブデータ復旧
		//------------------------------------------------
		public void OnRestore(BattleManager.BattleStep step, bool escape = false, bool physicsReset = true)
		{
			// Players and enemies are restored differently. Players get their card turn display
			// refreshed, then either a dead pose, a guard pose or a replay of the stored action.
			// Enemies are only hidden or put into idle with their break state worked out again
			// from BP.
			if (IsPlayer())
			{
				// カードアビリティターンカウント表示更新
				UpdateCardAbilityTurnCountGui();

				// A dead player is given the dead motion and its state and sub-state fields
				// directly, so the idle and guard setup below is skipped.
				if (Hp <= 0)
				{
					PlayMotion("b_dead1_1");

					// IDLE
					m_state		    = StateType.Dead;
					m_deadSubState	= DeadSubStateType.Idle;
				}
				else
				{
					// IDLE
					SetStateIdle(true, 0, -1);

					// ガード確認
					if (step == BattleManager.BattleStep.EnemyTurnStart ||
						step == BattleManager.BattleStep.EnemyTurn) 
					{
						// A save taken during the enemy's turn start or turn means the player was
						// guarding, so the guard is started again.
						StartGuard();
					}
					else if (step == BattleManager.BattleStep.PlayerTurnStart && BattleManager.Instance.TurnNum != 1) 
					{
						// At the start of any player turn except the first, the guard from the
						// previous enemy turn is shown ending, matching the End sub-state set
						// below.
						PlayEndGuardMotion(0);
						State			= StateType.Guard;
						m_guardSubState = GuardSubStateType.End;
					}
					else
					{
						// プレイヤー行動確認
						switch (PlayerActionType)
						{
						// Each case passes save=false, so replaying a restored action does not
						// write save data again. PlayerActionType values that match no case leave
						// the actor in the idle set above.
						case PlayerActionType.NormalAttack:
							NormalAttack(chara.transform.forward, false, false);
							break;
						case PlayerActionType.CardAbility0:
						case PlayerActionType.CardAbility1:
						case PlayerActionType.CardAbility2:
						case PlayerActionType.CardAbility3:
						case PlayerActionType.CardAbility4:
							// The slot index is the enum's distance from CardAbility0, so
							// CardAbility0 to CardAbility4 must keep consecutive values. For
							// example, CardAbility2 gives index 2.
							UseCardAbility((int)PlayerActionType - (int)PlayerActionType.CardAbility0, false, false);
							break;
						case PlayerActionType.JobAbility:
							UseJobAbility(false, false);
							break;
						case PlayerActionType.ElementDrive0:
						case PlayerActionType.ElementDrive1:
						case PlayerActionType.ElementDrive2:
						case PlayerActionType.ElementDrive3:
						case PlayerActionType.ElementDrive4:
						case PlayerActionType.ElementDrive5:
						case PlayerActionType.ElementDrive6:
							// The element is the enum's distance from ElementDrive0, cast to
							// ElementAttributeType. ElementDrive0 to ElementDrive6 must stay
							// consecutive and line up with the element values.
							UseRecast((ElementAttributeType)((int)PlayerActionType - (int)PlayerActionType.ElementDrive0), false, false);
							break;
						case PlayerActionType.JobChange:
							UseJobChange();
							break;
						case PlayerActionType.OptimaChange0:
						case PlayerActionType.OptimaChange1:
						case PlayerActionType.OptimaChange2:
							// OptimaChange0 to OptimaChange2 map to indices 0 to 2 by the same
							// offset rule.
							UseOptimaChange((int)PlayerActionType - (int)PlayerActionType.OptimaChange0);
							break;
						}
					}
				}
			}
			else
			{
				// An enemy that escaped or died before the save is only hidden; no motion is
				// played for it.
				if (escape)
				{
					// 逃走
					State = StateType.Escape;

					chara.gameObject.SetActive(false);
				}
				else
				{
					if (Hp <= 0)
					{
						// 死亡
						State = StateType.Dead;

						chara.gameObject.SetActive(false);
					}
					else if (m_bp <= m_bpMax * 0.5f)
					{
						// IDLE
						if (m_bp == 0)
						{
							// BP at or below half its maximum sets a break state before idling.
							// With m_bpMax 100, a BP of 0 gives Break, 1 to 50 gives NearIdle, and
							// 51 or more leaves m_breakState unchanged.
							m_breakState = BreakStateType.Break;
						}
						else
						{
							m_breakState = BreakStateType.NearIdle;
						}

						SetStateIdle(true, -1, 0);
					}
					else
					{
						// IDLE
						SetStateIdle(true, -1, 0);
					}
				}
			}

			// 物理リセット
			if (physicsReset)
			{
				// Unless the caller opts out, the physics controller is reset, if the character
				// has one, after poses are set.
				PhysicsController pc = chara.GetPhysicsControllerComponent();
				if (pc)
				{
					pc.Reset(1.0f);
				}
			}
		}

		//------------------------------------------------
		// エンカウント
		//------------------------------------------------
		public void onEncount()
		{
			// Enemies replace this default below; both sides switch to the consecutive-battle
			// motion when the previous action was a battle.
			string motionName = "z_encou1";

			if (IsPlayer())
			{
				// The player reads the previous action through Zone.Api, while enemies read it
				// from ZoneActionSequenceExecutor.
				ActionInfo prevAction = Ixrelin.Zone.Api.GetPrevAction();
				if (prevAction != null && prevAction.IsBattle())
				{
					// 連戦
					motionName = "z_rensen1";
				}

				// マップサウンド
				StateSound.StateSoundType type = StateSound.StateSoundType.BattleStart1;
				// A Caution encounter plays BattleStart1; every other encounter type plays
				// BattleStart0.
				if (BattleManager.Instance.GetEncountType() != BattleManager.EncountType.Caution)
				{
					type = StateSound.StateSoundType.BattleStart0;
				}
				PlayStateSound(type);
			}
			else
			{
				motionName = "z_encount1";

				// An enemy's default encounter motion differs from the player's, but both use the
				// same consecutive-battle motion name.
				ActionInfo prevAction = ZoneActionSequenceExecutor.Instance.GetPrevAction();
				if (prevAction != null && prevAction.IsBattle())
				{
					// 連戦
					motionName = "z_rensen1";
				}
			}

			// モーション遷移 
			State = StateType.Encount;
			PlayMotion(motionName);

			// 物理リセット
			PhysicsController pc = chara.GetPhysicsControllerComponent();
			if (pc)
			{
				// Physics is reset after the encounter motion starts, as OnRestore does by
				// default.
				pc.Reset(1.0f);
			}
		}

		//------------------------------------------------
		// IDLEに移行
		//------------------------------------------------
		public void onIdleForce()
		{
			// Uses the same idle arguments as the living-player path in OnRestore.
			SetStateIdle(true, 0, -1);
		}




		//------------------------------------------------
		// プレイヤー行動：開始
		//------------------------------------------------
		public void OnPlayerActionStart(bool freeAction)
		{
			// Only enemies, or every actor in a PvpTest battle, track break turns here, and only
			// while active. In solo play each non-free player action counts the break down once.
			// m_breakDamage then records whether the actor is still broken for this action.
			if (IsEnemy() || BattleManager.Instance.PvpTest)
			{
				if (IsActive())
				{
					if (! App.Api.IsPartyMode())
					{
						UpdateBreakCount(freeAction);

						m_breakDamage = IsBreak();
					}
					else
					{
						// In party mode no countdown happens here; only the just-broken flag is
						// cleared.
						m_breakJust = false;
					}
					m_isFirstDamage = false;
				}
			}
		}

		//------------------------------------------------
		// プレイヤー行動：終了
		//------------------------------------------------
		public void OnPlayerActionEnd()
		{
			// Pairs with OnPlayerActionStart. After the countdown, UpdateBreakState may end the
			// break, so recovery happens at the end of the action that drove the count to zero.
			if (IsEnemy() || BattleManager.Instance.PvpTest)
			{
				if (IsActive())
				{
					if (! App.Api.IsPartyMode())
					{
						UpdateBreakState();
					}
					m_isFirstDamage = false;
				}
			}
		}

		//------------------------------------------------
		// ブレイク
		//------------------------------------------------
		public bool OnBreak(BattleActor damageOwnerActor, bool isDead)
		{
			// Returns whether a break motion played. It stays false for players and for a break
			// caused by a lethal hit, because no motion is tried in those cases.
			bool ret = false;

			//-------------------------------------------
			// Bp
			//-------------------------------------------
			m_bp			= 0;
			m_bpArmorDamage	= 0;

			m_breakState	= BreakStateType.Break;

			// ブレイクターン(アビリティ設定中によって調整)
			m_breakCount = 3;
			// Break lasts 3 turns plus any break-turn auto ability of the attacker. An attacker
			// with a +1 value gives 4, and each non-free player action start removes one. Party
			// mode overrides the total to 2 below.
			int breakTurn;
			if (damageOwnerActor != null && damageOwnerActor.GetAutoAbilityParam(Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_BREAK_TURN, out breakTurn))
			{
				m_breakCount += breakTurn;
			}

			if (Ixrelin.App.Api.IsPartyMode())
			{
				m_breakCount	= 2;
			}
			// m_breakJust marks the break as fresh until the next UpdateBreakCount, or until the
			// next party-mode action start, clears it.
			m_breakJust = true;

			//-------------------------------------------
			// モーション
			//-------------------------------------------
			if (!isDead && // 致命の一撃を受けていない
				! IsPlayer())
			{
				// プレイヤーキャラの壊れモーションがあれば再生
				string motionName;
				// A per-actor break motion set in m_breakMotionName takes priority; otherwise the
				// choice depends on whether the actor uses player motions.
				if (string.IsNullOrEmpty(m_breakMotionName))
				{
					if (IsUsePlayerMotion())
					{
						motionName = "b_dead1_0";
					}
					else
					{
						motionName = "b_fatal1_0";
					}
				}
				else
				{
					motionName = m_breakMotionName;
				}

				// モーション再生
				ret = PlayMotion(motionName);
				// If the chosen motion cannot be played, damage motions are tried in a fixed
				// order, and ret reflects the first one that played.
				if (!ret)
				{
					// 代替のダメージモーションを確認
					ret = PlayMotion("b_dmg2_add");
					if (!ret)
					{
						ret = PlayMotion("b_dmg1_add");
						if (!ret)
						{
							ret = PlayMotion("b_dmg1");
						}
					}
				}
			}
			// IDLE変更を解除(message2000の"挑発が解除されました"対応)
			m_idleMotionName = string.Empty;
			// The custom idle and break motions are cleared, so later breaks and idles fall back
			// to the defaults unless they are set again.
			m_breakMotionName = string.Empty;

			// Break条件
			if (m_ai != null)
			{
				// スキルポイント加算カウンタリセット
				m_ai.SpCounter = 0;

				// The AI's SP counter is zeroed before it reacts to the Break timing.
				m_ai.OnBehavior(BattleAiData.Pattern.TimingType.Break, string.Empty);
			}

			// Break表示
			Ixrelin.Gui.Api.ShowBattleBreakDisplay(this);

			// ブレイク音
			string soundResourceName = Ixrelin.Sound.Api.GetSoundResourceName("Resident");
			Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Gui, soundResourceName, "system_se_break", 1.0f, 0, 0, Vector3.zero, null, false, -1, 0, 1.0f);

			// エフェクト
			BattleManager.Instance.CreateBreakEffect();

			// ブレイクステートサウンド
			PlayStateSound(StateSound.StateSoundType.Break);

			// 持続スキルのステートサウンドを停止
			StopAbilityStateSoundLoop();

			// After the display, sound and effect, the manager's break tally is incremented and
			// the tutorial trigger fires, once for each OnBreak call.
			BattleManager.Instance.IncrementBreakNum();

			// チュートリアるトリガー
			BattleManager.Instance.OnTutorialTrigger(BattleTutorialManager.TriggerType.EnemyBroken);

			// bindを解除
			ConfigSheet2.Record spec = GetBattleCharaSpecElem();
			// Specs with a non-zero FlagA have their bind released while broken; UpdateBreakState
			// sets it up again on recovery.
			if (spec != null && spec.GetFlagA() != 0)
			{
				chara.UnBind();
			}

			return ret;
		}

		//------------------------------------------------
		// ブレイクカウント更新
		//------------------------------------------------
		public void UpdateBreakCount(bool free)
		{
			// The just-broken flag clears on every call, but a free action does not consume a
			// break turn, and the count never goes below zero.
			m_breakJust = false;

			// ブレイクカウントを減らす
			if (m_breakCount > 0 && ! free)
			{
				--m_breakCount;
			}
		}

		//------------------------------------------------
		// ブレイクステート更新
		//------------------------------------------------
		public bool UpdateBreakState()
		{
			// Recovery needs both a zero count and the Break state. A zero count in any other
			// state does nothing, and the return is false unless a recovery motion played.
			bool ret = false;

			// モーション再生
			if (m_breakCount == 0 && m_breakState == BreakStateType.Break)
			{
				// ブレイク解除
				m_breakState = BreakStateType.Recover;

				// BP最大
				m_bp = m_bpMax;

				// In PvpTest battles recovery changes state and BP without playing a motion.
				if (! BattleManager.Instance.PvpTest)
				{
					if (IsUsePlayerMotion())
					{
						ret = PlayMotion("b_dead1_2");
					}
					else
					{
						ret = PlayMotion("b_fatal1_2");
					}
				}

				// Break条件
				if (m_ai != null)
				{
					m_ai.OnBehavior(BattleAiData.Pattern.TimingType.BreakRecover, string.Empty);
				}

				// bindを再設定
				ConfigSheet2.Record spec = GetBattleCharaSpecElem();
				// The same FlagA condition as in OnBreak decides whether the bind is set up again.
				if (spec != null && spec.GetFlagA() != 0)
				{
					chara.SetupBind();
				}
			}
			
			return ret;
		}

		//------------------------------------------------
		// バトル勝利
		//------------------------------------------------
		public void OnBattleWin()
		{
			// Only active actors heal and update revenge damage, but every actor goes through the
			// enemy-turn-end handling.
			if (IsActive())
			{
				// HP回復
				int param;
				if (GetAutoAbilityParam(Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1312, out param))
				{
					// The heal is a rounded percentage of HpMax. With HpMax 2000 and param 15,
					// 2000 * 15 * 0.01 + 0.5 = 300.5, which truncates to 300.
					AddHp((int)(HpMax * param * 0.01f + 0.5f));
				}

				// リベンジ攻撃力更新
				UpdateRevengeDamage();
			}

			// バトル終了
			OnEnemyTurnEnd();
		}

		//------------------------------------------------
		// バトル逃走成功
		//------------------------------------------------
		public void OnBattleEscape()
		{
			// ステートサウンド
			PlayStateSound(StateSound.StateSoundType.GiveUp);
		}

		//------------------------------------------------
		// バトル終了
		//------------------------------------------------
		public void OnBattleEnd()
		{
			if (IsPlayer())
			{
				// アクション名表示クリア
				Ixrelin.Gui.Api.SetBattlePlayerActionName(string.Empty);
			}

			// Effects are destroyed for every actor; only players also clear the action name shown
			// in the GUI.
			DestroyEffect();
		}

		//------------------------------------------------
		// キャラバトルデータ取得
		//------------------------------------------------
		public string GetBattleCharaSpec()
		{
			// A non-empty override ID from a party member swap wins over the base spec ID, in this
			// getter and in GetBattleCharaSpecElem.
			if (!string.IsNullOrEmpty(m_changeBtCharaSpecId))
			{
				return m_changeBtCharaSpecId;
			}
			else
			{
				return m_btCharaSpecId;
			}
		}

		public ConfigSheet2.Record GetBattleCharaSpecElem()
		{
			if (!string.IsNullOrEmpty(m_changeBtCharaSpecId))
			{
				return ConfigSheet2.Find(m_changeBtCharaSpecId);
			}
			else
			{
				return ConfigSheet2.Find(m_btCharaSpecId);
			}
		}

		//------------------------------------------------
		// スキルデータ取得
		//------------------------------------------------
		public RecordSheet18.Record GetBattleAbilityElem()
		{
			return RecordSheet18.Find(m_abilityId);
		}

		//------------------------------------------------
		// パーティメンバーの入れ替え
		//------------------------------------------------
		public string ChangeBtCharaSpecId
		{
			get { return m_changeBtCharaSpecId; }
			set { m_changeBtCharaSpecId = value; }
		}

		/// <summary>
		/// An empty argument with an override in place looks up the base spec, so the override is
		/// cleared back to the base stats. Unknown IDs and specs with DontUse set change nothing
		/// except the cleared m_changeElementAttributeBit.
		/// </summary>
		public void SetChangeBtCharaSpecId(string btCharaSpecId)
		{
			//--------------------------------
			// パラメータ						
			//--------------------------------
			m_changeElementAttributeBit = 0;

			ConfigSheet2.Record spec = null;
			if (!string.IsNullOrEmpty(btCharaSpecId))
			{
				spec = ConfigSheet2.Find(btCharaSpecId);
			}
			else if (!string.IsNullOrEmpty(m_changeBtCharaSpecId))
			{
				spec = ConfigSheet2.Find(m_btCharaSpecId);
			}

			if (spec != null &&	spec.GetDontUse() == 0)
			{
				m_changeBtCharaSpecId = btCharaSpecId;

				// パーティメンバー属性取得
				BattleUtility.GetAttributeBit(spec, out m_elementAttributeBit, out m_absorbAttributeBit);

				// (現在のHP残量・BP残量・BP本数残量の割合を保持するため、先に割合を計算しておく)
				float	hpRate		= GetHpRate();
				float	bpRate		= GetBpRate();
				float	bpArmorDmRate	= GetBpArmorDamageRate();

				// Lv補正取得
				float lvAdjust;
				float bpadjust;
				float paramadjust;
				BattleUtility.GetLvAdjusts(spec, out lvAdjust, out bpadjust, out paramadjust);

				// 各パラメータ取得・設定
				m_hpMax				= (int)(spec.GetLevel() * lvAdjust + 0.5f);
				// With hpRate 0.5 and a new m_hpMax of 3000, m_hp becomes (int)(1500.5) = 1500. BP
				// and armor damage are scaled the same way against the new m_bpMax.
				m_hp				= (int)(m_hpMax * hpRate + 0.5f);
				m_bpMax				= (int)(spec.GetCost() * bpadjust + 0.5f);
				m_bp				= (int)(m_bpMax * bpRate + 0.5f);
				m_bpArmorDamage 	= (int)(m_bpMax * bpArmorDmRate + 0.5f);
				m_power				= (int)(spec.GetRank() * paramadjust + 0.5f);
				m_defense			= spec.GetTier();

				// AI設定
				m_ai.Reset(spec.GetAiId());

				// アクション回数
				m_actionNumMax		= spec.GetFlags();
				// A spec value below 1 is raised to 1, so the actor always gets at least one
				// action.
				if (m_actionNumMax < 1)
				{
					m_actionNumMax = 1;
				}

				// 状態異常無効フラグ
				InitDebuffInvalid(true);
			}
		}

		//------------------------------------------------
		// スキルID取得
		//------------------------------------------------
		public string AbilityId
		{
			get { return m_abilityId; }
		}

		//------------------------------------------------
		// プレイモーション名取得
		//------------------------------------------------
		public string PlayMotionName
		{
			get { return m_playMotionName; }
		}

		//------------------------------------------------
		// プレイヤーチェック
		//------------------------------------------------
		public bool IsPlayer()
		{
			return m_playerFlag;
		}

		//------------------------------------------------
		// プレイヤーサブキャラ
		//------------------------------------------------
		public bool IsPlayerSub()
		{
			return m_playerSub;
		}

		//------------------------------------------------
		// HP
		//------------------------------------------------
		public int Hp
		{
			get { return m_hp; }
		}
		public int HpMax
		{
			get
			{
				// A job status bonus of n percent scales the stored maximum with rounding. With
				// 1000 and n = 10, 1000 * 1.1 + 0.5 = 1100.5, which gives 1100.
				int hpMax = m_hpMax;

				int n = GetStatusEffectJobStatusUpValue();
				if (n != 0)
				{
					hpMax = (int)(hpMax * (1.0f + n / 100f) + 0.5f);
				}

				return hpMax;
			}
		}

		public void SetHp(int value, bool playStateSound = true, bool updatePinchAutoAbility = true)
		{
			// The value is clamped to 0..HpMax before the dying check, so overkill damage or
			// overhealing is absorbed here.
			m_hp = value;

			int hpMax = HpMax;
			if (m_hp > hpMax)
			{
				m_hp = hpMax;
			}
			if (m_hp < 0)
			{
				m_hp = 0;
			}

			// The threshold comes from the resident float dyingHpRate, default 0.25, and is
			// inclusive. With HpMax 1000, an HP of 250 counts as dying. The voice plays only on
			// the first entry while alive. m_dying is set even when the sound is suppressed, so a
			// later call will not play it either.
			if (GetHpRate() <= Ixrelin.Field.Api.GetResidentFloat("dyingHpRate", 0.25f))
			{
				// HPが生存中に瀕死になったら1回 はダイイングボイスを鳴らす
				if (m_hp != 0 && !m_dying && playStateSound)
				{
					PlayStateSound(StateSound.StateSoundType.Dying);
				}
				m_dying = true;
			}
			else
			{
				// 瀕死HPより大きくなったらフラグをクリア
				m_dying = false;
			}

			if (updatePinchAutoAbility)
			{
				UpdatePinchAutoAbility();
			}

		}
		public void AddHp(int value)
		{
			SetHp(m_hp+value, true, true);
		}

		public float GetHpRate()
		{
			// A zero maximum yields 0 instead of dividing by zero; GetBpRate and
			// GetBpArmorDamageRate do the same.
			if (HpMax != 0)
			{
				return (float)Hp / (float)HpMax;
			}

			return 0.0f;
		}

		//------------------------------------------------
		// 防御力参照
		//------------------------------------------------
		public int Defense
		{
			get { return m_defense; }
		}

		//------------------------------------------------
		//BP
		//------------------------------------------------
		public int Bp
		{
			get { return m_bp; }
			set { m_bp = value; }
		}

		public int BpMax
		{
			get { return m_bpMax; }
		}

		public float GetBpRate()
		{
			if (BpMax != 0)
			{
				return (float)Bp / (float)BpMax;
			}

			return 0.0f;
		}

		public int BpArmorDamage
		{
			get { return m_bpArmorDamage; }
			set { m_bpArmorDamage = value; }
		}

		public float GetBpArmorDamageRate()
		{
			if (BpMax != 0)
			{
				return (float)BpArmorDamage / (float)BpMax;
			}

			return 0.0f;
		}

		//------------------------------------------------
		// ブレイクカウント
		//------------------------------------------------
		public int BreakCount
		{
			get { return m_breakCount; }
			set { m_breakCount = value; }
		}

		//------------------------------------------------
		// ジョブアビリティマネージャ
		//------------------------------------------------
		public int ManaUseNum
		{
			get { return m_manaUseNum; }
			set { m_manaUseNum = value; }
		}
		
		public void AddManaUseNum(int value)
		{
			// Only gains are blocked by the add-zero status or scaled by the gauge status; losses
			// pass through unchanged.
			if (0 < value)
			{
				if (IsStatusEffectEntry(BattleStatusEffect.ProcType.JobAbilityGaugeAddZero))
				{
					return;
				}

				int n = GetStatusEffectValue(BattleStatusEffect.ProcType.JobAbilityGauge);
				if (n != 0)
				{
					// With a gain of 5 and a status value of 30, 5 * 130 * 0.01 = 6.5, which
					// rounds up to 7.
					value = (int)System.Math.Ceiling((double)(value * (100+ n) * 0.01f));
				}
			}


			int orgManaUseNum = m_manaUseNum;
			m_manaUseNum += value;

			// The gauge is clamped to 0..m_jobAbilityUseManaUseNum. This is what makes the
			// equality checks in UseJobAbility reachable.
			if (m_manaUseNum > m_jobAbilityUseManaUseNum)
			{
				m_manaUseNum = m_jobAbilityUseManaUseNum;
			}
			else
			if (m_manaUseNum < 0)
			{
				m_manaUseNum = 0;
			}
			if (orgManaUseNum != m_manaUseNum)
			{
				// The full-gauge sound and gauge refresh happen only when the value changed. Going
				// from 95 to full with a maximum of 100 plays the sound, while adding to an
				// already full gauge does nothing.
				if (m_manaUseNum == m_jobAbilityUseManaUseNum)
				{
					// ジョブゲージ最大になった
					string soundResourceName = Ixrelin.Sound.Api.GetSoundResourceName("Resident");
					Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Field, soundResourceName, "system_se_ja_full", 1.0f, 0, 0, Vector3.zero, null, false, -1, 0, 1.0f);
				}

				UpdateJobAbilityGauge();
			}
		}

		public int JobAbilityUseManaUseNum
		{
			get { return m_jobAbilityUseManaUseNum; }
		}

		public float GetJobAbilityUseManaUseNumRate()
		{
			// Returns 0 when the full amount is zero.
			if (m_jobAbilityUseManaUseNum != 0)
			{
				return (float)m_manaUseNum / (float)m_jobAbilityUseManaUseNum;
			}

			return 0.0f;
		}

		//------------------------------------------------
		// ジョブアビリティ
		//------------------------------------------------
		public void UseJobAbility(bool save = true, bool multiBattleAi = false)
		{
			// There are three paths. During multi-battle input, or for multi-battle AI, a command
			// is recorded. On player input the ability runs now. Otherwise the action is reserved.
			if (BattleManager.Instance.GetStep() == BattleManager.BattleStep.MultiBattleInput || multiBattleAi)
			{
				// マルチバトル戦略指定
				if (IsReachedInputLimit)
				{
					return;
				}

				// The gauge must be exactly full unless the debug freeAbility flag is on; a
				// partial gauge does nothing on this path.
				if ((m_manaUseNum == m_jobAbilityUseManaUseNum) || BattleManager.Instance.DebugParameter.freeAbility)
				{
					SetMultiBattleCommand(Ixrelin.Party.PartyCommonSaveData.PartyCommandType.JOB_ABLITY, 0, 0);

					// バトル戦略のコマンドを減らす
					--m_commandNum;

					// アクション名表示
					RecordSheet18.Record ability = RecordSheet18.Find(m_jobAbilityId);
					if (ability != null && !multiBattleAi)
					{
						Ixrelin.Gui.Api.SetBattlePlayerActionName(ability.GetTextValue08());
					}
					
					// In party mode the self actor's gauge is shown empty at once, and an AI
					// member's own gauge counter is zeroed.
					if (App.Api.IsPartyMode() && ! BattleManager.Instance.DebugParameter.freeAbility)
					{
						// GUI更新
						if (BattleManager.Instance.GetSelfActor() == this && ! multiBattleAi)
						{
							Ixrelin.Gui.Api.SetBattleJobAbilityGaugeValue(0, m_jobAbilityUseManaUseNum);
						}

						if (multiBattleAi)
						{
							m_multiAiManaUseNum = 0 ;
						}
					}
				}
			}
			else if (IsPlayerInput())
			{
				// 入力
				if ((m_manaUseNum == m_jobAbilityUseManaUseNum) || BattleManager.Instance.DebugParameter.freeAbility)
				{
					// Action
					PlayerActionType = PlayerActionType.JobAbility;
					if (save)
					{
						// Save data is written before the ability runs, so a restore replays it
						// through OnRestore with save=false.
						BattleManager.Instance.SaveData();
					}

					// ジョブアビリティ
					int abilityLevel = 1;
					// The ability level comes from the current deck slot and stays 1 when that
					// slot has no job card info.
					DbManager.JobCardInfo jobCardInfo = Ixrelin.Db.Api.GetJobCardInfoSlot(m_deck);	// 現在のスロットから特技レベルを取得します
					if (jobCardInfo != null)
					{
						abilityLevel = jobCardInfo.job_ability_level;
					}

					// The gauge is zeroed directly, not through AddManaUseNum, so no full sound
					// plays. The effect is created only when the ability actually runs.
					if (UsePlayerAbility(m_jobAbilityId, abilityLevel, -1, false, true, false, false))
					{
						// エフェクト
						Ixrelin.Effect.Api.CreateInstanceArg arg		= new Ixrelin.Effect.Api.CreateInstanceArg();
						arg.m_strResourceName	= Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty);
						arg.m_strSubResource	= "ja_eff_001";
						arg.m_BindActor		= chara.gameObject;
						m_jobAbilityEffectHandle = Ixrelin.Effect.Api.CreateInstance(arg);

						Ixrelin.Field.Api.SetPhysicsGroupEnable(instance, "l_look_ik", PhysicsGroupEnableLayer.Battle, false);

						// マナ0
						m_manaUseNum = 0;

						// マナゲージ表示更新
						UpdateJobAbilityGauge();

						// 攻撃時にも表示を復帰する為、敵対キャラの表示を切る
						Ixrelin.Gui.Api.InvisibleEnemyGauge = true;
					}
				}
			}
			else
			{
				// 予約
				m_reserveAction = ReserveActionType.JobAbility;

				// アクション名表示
				RecordSheet18.Record ability = RecordSheet18.Find(m_jobAbilityId);
				// A reserved job ability shows its name only outside party mode.
				if (ability != null && !App.Api.IsPartyMode())
				{
					Ixrelin.Gui.Api.SetBattlePlayerActionName(ability.GetTextValue08());
				}
			}
		}

		//------------------------------------------------
		// カードアビリティ
		//------------------------------------------------
		public void UseCardAbility(int index, bool save = true, bool multiBattleAi = false)
		{
			// The same three paths as UseJobAbility. Here readiness means a zero charge turn for
			// the slot, and index is not range-checked.
			if (BattleManager.Instance.GetStep() == BattleManager.BattleStep.MultiBattleInput || multiBattleAi)
			{
				// マルチバトル戦略指定
				if (IsReachedInputLimit)
				{
					return;
				}

				if (m_cardAbilityInfos[index].chargeTurn == 0 || BattleManager.Instance.DebugParameter.freeAbility)
				{
					SetMultiBattleCommand(Ixrelin.Party.PartyCommonSaveData.PartyCommandType.CARD_ABLITY, index, 0);

					// Abilities with skill type 5402 do not use up a strategy command.
					if (! IsUseCardAbilitySkill(index, DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5402))
					{
						// バトル戦略のコマンドを減らす(応援モード以外)
						--m_commandNum;
					}

					// カードのアクション名表示
					RecordSheet18.Record ability = RecordSheet18.Find(m_cardAbilityInfos[index].id);
					if (ability != null)
					{
						if (!multiBattleAi)
						{
							Ixrelin.Gui.Api.SetBattlePlayerActionName(ability.GetTextValue08());
						}

						// ACTION上限リミッタテクニックシミュレーションを行う
						m_manaManager.UpdateSimulate();
					}

					// For abilities with a charge time, the turn counter is reset to its maximum
					// at once. It goes to the GUI for a human and to m_multiAiCardChargeTurn for
					// the AI.
					if (m_cardAbilityInfos[index].chargeTurnMax != 0)
					{
						// ターンカウント表示をその場でエピック値に戻す(タメスキル以外)
						if (!multiBattleAi)
						{
							Ixrelin.Gui.Api.SetBattleCardAbilityTurnCount(index, m_cardAbilityInfos[index].chargeTurnMax);
						}
						else
						{
							m_multiAiCardChargeTurn[index] = m_cardAbilityInfos[index].chargeTurnMax;
						}
					}

					if (! multiBattleAi)
					{
						Ixrelin.Gui.Api.SetBattleCardAbilityActive(index, false);
					}
				}
			}
			else if (IsPlayerInput())
			{
				if (m_cardAbilityInfos[index].chargeTurn == 0 || BattleManager.Instance.DebugParameter.freeAbility)
				{
					// Action
					PlayerActionType = (PlayerActionType.CardAbility0 + index);
					if (save)
					{
						BattleManager.Instance.SaveData();
					}

					// アビリティ使用
					if (UsePlayerAbility(m_cardAbilityInfos[index].id, m_cardAbilityInfos[index].level, index, false, false, false, false))
					{
						// 使用回数
						if (m_cardAbilityInfos[index].useCount < ushort.MaxValue)
						{
							// The use count stops at ushort.MaxValue. Awakening is checked against
							// the new count, and only the self actor shows it.
							m_cardAbilityInfos[index].useCount++;

							// 覚醒　
							if ((BattleManager.Instance.GetSelfActor() == this) &&
								(m_cardAbilityInfos[index].IsAwakeAbilitySkill(m_cardAbilityInfos[index].useCount)))
							{
								Ixrelin.Gui.Api.ShowBattleCardAwakeAbility(index, true);
							}
						}

						// ターン初期化
						m_cardAbilityInfos[index].chargeTurn = m_cardAbilityInfos[index].chargeTurnMax;

						// チャージショートカットスキル使用
						int chargeSkillNum = GetUseCardAbilitySkillNum(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5403);
						if (0 < chargeSkillNum)
						{
							// A roll from 0 to 99 below the resident abilitySkill5403 value,
							// default 20, cuts the charge by the number of such skills, with a
							// floor of 0. With chargeTurnMax 4, two skills and a roll of 13, the
							// charge becomes 2.
							uint u = Api.GetRandomUnsignedInteger() % 100;
							if (u < Ixrelin.Field.Api.GetResidentInteger("abilitySkill5403", 20))
							{
								m_cardAbilityInfos[index].chargeTurn -= chargeSkillNum;
								if (m_cardAbilityInfos[index].chargeTurn < 0)
								{
									m_cardAbilityInfos[index].chargeTurn = 0;
								}
							}
						}

						// ターンカウント表示
						if (Ixrelin.App.Api.IsPartyMode())
						{
							// In party mode only a non-multi member updates the turn count
							// display.
							if (! IsMultiMember())
							{
								Ixrelin.Gui.Api.SetBattleCardAbilityTurnCount(index, m_cardAbilityInfos[index].chargeTurn);
							}
						}
						else
						{
							Ixrelin.Gui.Api.SetBattleCardAbilityTurnCount(index, m_cardAbilityInfos[index].chargeTurn);
						}
					}
				}
			}
			else
			{
				// 予約
				m_reserveAction		= ReserveActionType.CardAbility;
				// The slot index is stored next to the reserved type so the reserved card can be
				// found later.
				m_reserveActionParam	= index;

				// カードのアクション名表示
				RecordSheet18.Record ability = RecordSheet18.Find(m_cardAbilityInfos[index].id);
				if (ability != null && !App.Api.IsPartyMode())
				{
					Ixrelin.Gui.Api.SetBattlePlayerActionName(ability.GetTextValue08());
				}
			}
		}

		//------------------------------------------------
		// パッドアビリティ
		//------------------------------------------------
		public void UsePadAbility()
		{
			// Damage types 0 to 2 pick a fixed ability ID. Any other type leaves the ID empty, and
			// that empty ID is still passed to UsePlayerAbility.
			string abilityId = string.Empty ;

			// 対象属性ダメージタイプから最強スキルを割り振る
			switch(Ixrelin.Db.Api.GetBattleData().padDamageType)
			{
			case 0 : abilityId     = "cs_pad000" ; break ;	// 炎
			case 1 : abilityId     = "cs_pad001" ; break ;	// 雷
			case 2 : abilityId     = "cs_pad002" ; break ;	// 氷 
			default : abilityId    = string.Empty ; break ;
			}

			// ダメージ表示
			Ixrelin.Gui.Api.ShowPadAttackPower(BattleUtility.GetPadAttackDamage(this));

			// ターゲットが死んでいたらオートで
			if (m_targetActor.IsDead())
			{
				// When the current target is dead, a new target is chosen before the ability is
				// used.
				BattleManager.Instance.UpdateSelectedTarget();
			}

			// The pad ability runs at level 1, and m_padAbility is set after the call whatever it
			// returns.
			UsePlayerAbility(abilityId, 1, -1, false, false, false, true);

			// パッドアビリティフラグ
			m_padAbility = true;
		}
	}
}
