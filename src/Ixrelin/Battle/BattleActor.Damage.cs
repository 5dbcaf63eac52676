/*
 * Predicts and applies damage to a battle actor, tracking hit points, break points (BP), BP armor
 * damage, break and death states, and the motions, effects, sounds and AI notifications that
 * follow. SimulateDamage follows a chain of damage-source records against per-target simulation
 * copies of HP and BP to predict kill, break and trial outcomes without touching the actor.
 * OnDamage applies a real hit on separate enemy and player paths, and both paths share
 * CalcBreakDamage with the simulation. OnDead, OnRevive and OnBpAndBpArmorRecover move the same
 * m_bp, m_bpArmorDamage, m_breakState, m_visibleGroupNodeBits and State fields, and OnDead returns
 * at once for an actor already in the Dead state.
 */
using Ixrelin.DataSheet;
using Ixrelin.Effect;
using Ixrelin.Field;
using Ixrelin.Motion;
using Ixrelin.Scheduler;
using Ixrelin.Sound;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Ixrelin.Battle
{
    /// <summary>
    /// アクター
    /// </summary>
    public partial class BattleActor : IDisposable, App.IBaseActor
    {
		/// <summary>
		/// ダメージシミュレート
		/// </summary>
		/// <param name="isKill"></param>
		/// <param name="isBreak"></param>
		/// <param name="isTrial"></param>
		/// <param name="damageSimulateParamList"></param>
		/// <param name="isCriticalCalc"></param>
		/// <param name="isCritical"></param>
		/// <param name="abilityElement"></param>
		/// <param name="damageSourceId"></param>
		private void SimulateDamage(ref bool isKill, ref bool isBreak, ref bool isTrial, ref List<DamageSimulateParam> damageSimulateParamList, ref bool isCriticalCalc, ref bool isCritical, DataSheet.RecordSheet18.Record abilityElement, string damageSourceId)
		{
			// Every result is passed back through the ref flags. A missing record ends this link
			// of the chain and leaves the flags as the caller set them.
			DataSheet.RecordSheet11.Record damageSourceElement = DataSheet.RecordSheet11.Find(damageSourceId);
			if (damageSourceElement == null)
			{
				return;
			}

			// isTrial is only ever set to true here, never cleared, so one qualifying source
			// anywhere in a chain marks the whole chain as trial.
			if (damageSourceElement.GetAttackAbilityType() != 1 && damageSourceElement.GetAttackAbilityType() != 2 && damageSourceElement.GetDivisionFlag() != 0)
			{
				isTrial = true;
			}
			else if (damageSourceElement.GetHitStopType() == 1 && !string.IsNullOrEmpty(damageSourceElement.GetNextDamageId()))
			{
				isTrial = true;
			}

			//ヒット回数の計算
			int jobEffectAttackCount = 1;
			// Only hit-stop type 1 repeats. For example, a duration of 1.0 with an interval of
			// 0.25 gives 4 hits, and a max count of 3 lowers that to 3. Any other type deals one
			// hit.
			if (damageSourceElement.GetHitStopType() == 1)
			{
				float action_attack_num_time = damageSourceElement.GetHitInterval();
				float minHitTime = 1f / 30;
				// An interval below 1/30 s, including 0, is raised to 1/30 s, which keeps the
				// division finite and limits the hit rate.
				if (action_attack_num_time < minHitTime)
				{
					action_attack_num_time = minHitTime;
				}
				jobEffectAttackCount = (int)(damageSourceElement.GetHitDuration() / action_attack_num_time);

				if (damageSourceElement.GetHitMaxCount() < jobEffectAttackCount)
				{
					jobEffectAttackCount = damageSourceElement.GetHitMaxCount();
				}
			}

			//1ヒットにより複数のダメージを与える攻撃
			if (damageSourceElement.GetAttackAbilityType() == 2 && damageSourceElement.GetDivisionFlag() != 0)
			{
				// Multi-target branch: each hit is tried against every simulated target in list
				// order, and the loop stops as soon as any target is predicted to die.
				for (int i = 0; i < jobEffectAttackCount && !isKill; i++)
				{
					for (int o = 0; o < damageSimulateParamList.Count; o++)
					{
						DamageSimulateParam damageSimulateParam = damageSimulateParamList[o];
						// Targets already at or below zero simulated HP are skipped.
						if (damageSimulateParam.hp <= 0)
						{
							continue;
						}

						BattleDamage.DamageInfo damageInfo = null;
						// The critical flags are passed in so that a critical result stored by an
						// earlier call in the chain reaches the later calls.
						BattleDamage.CalcDamage(ref damageInfo, this, damageSimulateParam.actor, damageSourceElement, isTrial, isCriticalCalc, isCritical);

						if (damageInfo != null)
						{
							// The first call that reports a critical calculation fixes isCritical
							// for the rest of the simulation.
							if (damageInfo.isCriticalCalc)
							{
								isCritical = damageInfo.isCritical;
								isCriticalCalc = true;
							}

							// On this path HP is compared but not reduced. A kill leaves the inner
							// loop, and the outer condition !isKill then ends the hit loop.
							if (damageSimulateParam.hp <= damageInfo.damage)
							{
								isKill = true;
								break;
							}

							// Break damage is simulated only until some target breaks, and never
							// for an actor that is already in the Break state.
							if (!isBreak && damageSimulateParam.actor.BreakState != BreakStateType.Break)
							{
								// CalcBreakDamage runs on TargetActor, so its own armor fields and
								// thresholds decide the split, while the simulated bp and armor
								// values are updated by reference.
								TargetActor.CalcBreakDamage(ref damageSimulateParam.bp, ref damageSimulateParam.bpArmorDamage, damageInfo.breakDamage, damageSourceElement, damageInfo.isWeakness);

								if (damageSimulateParam.bp <= 0)
								{
									isBreak = true;
								}
							}
						}
					}
				}
			}
			else
			{
				//TargetActorのシミュレート情報を探す
				DamageSimulateParam targetDamageSimulateParam = null;
				// Single-target branch: only the simulation entry whose actor is TargetActor is
				// used. If there is none, every hit is skipped.
				if (damageSimulateParamList != null)
				{
					for (int o = 0; o < damageSimulateParamList.Count; o++)
					{
						if (damageSimulateParamList[o].actor == TargetActor)
						{
							targetDamageSimulateParam = damageSimulateParamList[o];
							break;
						}
					}
				}

				for (int i = 0; i < jobEffectAttackCount && !isKill; i++)
				{
					if (targetDamageSimulateParam == null || targetDamageSimulateParam.hp <= 0)
					{
						continue;
					}

					BattleDamage.DamageInfo damageInfo = null;
					BattleDamage.CalcDamage(ref damageInfo, this, targetDamageSimulateParam.actor, damageSourceElement, isTrial, isCriticalCalc, isCritical);

					if (damageInfo != null)
					{
						if (damageInfo.isCriticalCalc)
						{
							isCritical = damageInfo.isCritical;
							isCriticalCalc = true;
						}
						
						// Unlike the multi-target branch, this path subtracts damage, so later
						// hits and chained sources see the reduced HP.
						targetDamageSimulateParam.hp -= damageInfo.damage;

						if (targetDamageSimulateParam.hp <= 0)
						{
							isKill = true;
						}
						else if (!isBreak && targetDamageSimulateParam.actor.BreakState != BreakStateType.Break)
						{
							TargetActor.CalcBreakDamage(ref targetDamageSimulateParam.bp, ref targetDamageSimulateParam.bpArmorDamage, damageInfo.breakDamage, damageSourceElement, damageInfo.isWeakness);

							if (targetDamageSimulateParam.bp <= 0)
							{
								isBreak = true;
							}
						}
					}
				}
			}

			// Chained sources recurse with the same ref state until a kill is predicted or a
			// record has no next id.
			if (!isKill && !string.IsNullOrEmpty(damageSourceElement.GetNextDamageId()))
			{
				SimulateDamage(ref isKill, ref isBreak, ref isTrial, ref damageSimulateParamList, ref isCriticalCalc, ref isCritical, abilityElement, damageSourceElement.GetNextDamageId());
			}
		}
		/// <summary>
		/// 死亡状態かどうかを確認します.
		/// </summary>
		/// <returns></returns>
		public bool IsDead()
		{
			// True only while State is Dead, whatever sub-state the death is in.
			if (State != StateType.Dead)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// 特殊ダメージ演出として死亡（戦闘不能）状態が続いているかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsDeadIdle()
		{
			// Dead alone is not enough; m_deadSubState must also have reached Idle.
			return (State == StateType.Dead && m_deadSubState == DeadSubStateType.Idle);
		}
		/// <summary>
		/// BreakState に応じて算出する。
		/// </summary>
		/// <returns></returns>
		public bool IsBreak()
		{
			if (m_breakState == BreakStateType.Break)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// ブレイク直後か
		/// </summary>
		/// <returns></returns>
		public bool IsJustBreak()
		{
			// Requires both the Break state and the m_breakJust flag.
			if (m_breakState == BreakStateType.Break && m_breakJust)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// ブレイク最後のターンかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsLastBreakTurn()
		{
			// m_breakCount reaching 0 while still in Break marks the final turn of the break.
			if (m_breakCount == 0 && m_breakState == BreakStateType.Break)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// ブレイク値削りダメージ発生フラグ
		/// </summary>
		/// <returns></returns>
		public bool IsBreakDamage()
		{
			// True after break-value damage has been flagged, and also at any time while the actor
			// is broken.
			return m_breakDamage || IsBreak();
		}

		/// <summary>
		/// ショートカットカット発動しているか（基本的には指定しないで使用する。OnBeginActionに入る前かどうかの判断材料となる）
		/// </summary>
		/// <returns></returns>
		public bool IsAfterShortCutIn(int shortCutInNumber = -1)
		{
			// With the default of -1, the question is whether any short cut-in has fired.
			// Otherwise it is whether that specific number has fired.
			if (shortCutInNumber == -1)
			{
				IEnumerable<BattleMotionShortCutInClip> shortCutInClip = this.chara.GetMotionClips<BattleMotionShortCutInClip>(MccController.MccLayer.MccLayer_MOTION);
				// A motion with no short cut-in clips is treated as already past its cut-in.
				if (shortCutInClip == null || shortCutInClip.Count() == 0)
				{
					//ショートカットカットイン設定なしは常にTrue
					return true;
				}

				return (m_shortCutInNumbers.Count > 0);
			}
			else
			{
				return m_shortCutInNumbers.Contains(shortCutInNumber);
			}
		}

		/// <summary>
		/// ブレイク値削りダメージを算出する（実施してよいかの確認を含む）
		/// </summary>
		/// <param name="bp"></param>
		/// <param name="bpArmorDamage"></param>
		/// <param name="breakDamage"></param>
		/// <param name="damageSourceElement"></param>
		/// <param name="isWeakness"></param>
		public void CalcBreakDamage(ref int bp, ref int bpArmorDamage, int breakDamage, DataSheet.RecordSheet11.Record damageSourceElement, bool isWeakness)
		{
			// With a null record, both ref values are returned unchanged.
			if (damageSourceElement == null)
			{
				return;
			}

			// ブレイク中ならブレイク値を削らない。
			if (m_breakState != BreakStateType.Break)
			{
				// baseDamage comes off bp and armorDamage is added to bpArmorDamage. Positive
				// breakDamage lowers BP, and negative breakDamage, used for recovery, raises it.
				int baseDamage = 0;
				int armorDamage = 0;
				if (damageSourceElement.GetBreakDamageFlag() == 1)
				{
					// The branch is chosen by this actor's m_bpArmorDamage and m_bpSpecialCalc,
					// not by the bpArmorDamage argument.
					if (m_bpArmorDamage > 0)
					{
						if (m_bpSpecialCalc)
						{
							// Special calc: all current armor damage is turned into BP damage,
							// then the scaled hit is added. For example, armor 30 and breakDamage
							// 100 at rate 0.25 give 30 + 25 = 55, with armor reduced by 30.
							baseDamage = m_bpArmorDamage;
							armorDamage = -m_bpArmorDamage;

							float attack_rate;
							if (isWeakness) attack_rate = Field.Api.GetResidentFloat("breakDefaultReverseAttackRate", 0.5f);
							else attack_rate = Field.Api.GetResidentFloat("breakDefaultAttackRate", 0.25f);
							baseDamage += (int)((float)breakDamage * attack_rate + 0.5f);
						}
						else if (breakDamage > m_bpArmorDamage)
						{
							// The hit exceeds the armor: the armor part counts in full and only
							// the excess is scaled. For example, armor 30 and breakDamage 100 at
							// rate 0.25 give 30 + (int)(70*0.25+0.5) = 30 + 18 = 48.
							baseDamage = m_bpArmorDamage;
							breakDamage = breakDamage - m_bpArmorDamage;

							float attack_rate;
							if (isWeakness) attack_rate = Field.Api.GetResidentFloat("breakDefaultReverseAttackRate", 0.5f);
							else attack_rate = Field.Api.GetResidentFloat("breakDefaultAttackRate", 0.25f);
							baseDamage += (int)((float)breakDamage * attack_rate + 0.5f);
							armorDamage = -m_bpArmorDamage;
						}
						else
						{
							// A hit within the armor counts unscaled and lowers the armor by the
							// same amount. For example, breakDamage 20 against armor 30 gives
							// baseDamage 20 and armorDamage -20.
							baseDamage = breakDamage;
							armorDamage -= breakDamage;
						}
					}
					else
					{
						float attack_rate;
						if (isWeakness) attack_rate = Field.Api.GetResidentFloat("breakDefaultReverseAttackRate", 0.5f);
						else attack_rate = Field.Api.GetResidentFloat("breakDefaultAttackRate", 0.25f);
						// No armor damage: only the scaled hit applies, rounded by adding 0.5 and
						// truncating. For example, 100 at 0.25 gives 25, or 50 at the weakness
						// rate of 0.5. A recovery of -40 at 0.25 gives (int)(-9.5) = -9, raising
						// BP by 9.
						baseDamage = (int)((float)breakDamage * attack_rate + 0.5f);
					}
				}
				else
				{
					// Sources without break-damage flag 1 never change BP; their whole value goes
					// to armor damage.
					armorDamage = breakDamage;
				}

				bp = bp - baseDamage;
				// bp is kept within 0 to m_bpMax.
				if (bp < 0)
				{
					bp = 0;
				}
				else if (bp > m_bpMax)
				{
					bp = m_bpMax;
				}

				bpArmorDamage = bpArmorDamage + armorDamage;
				// Armor damage is kept between 0 and this actor's current m_bp.
				if (bpArmorDamage > m_bp)
				{
					bpArmorDamage = m_bp;
				}
				else if (bpArmorDamage < 0)
				{
					bpArmorDamage = 0;
				}
			}
		}

		/// <summary>
		/// ダメージフラグ
		/// </summary>
		/// <param name="isDead">死亡したかどうか</param>
		/// <param name="isBreak">ブレイク発生したかどうか</param>
		/// <param name="isFirstDamage">最初のダメージかどうか</param>
		/// <param name="damageInfo">被ダメージ情報</param>
		/// <param name="damageSourceElement">ダメージ計算に使用したダメージソース</param>
		public void OnDamage(
			out bool isDead,
			out bool isBreak,
			out bool isFirstDamage,
			BattleDamage.DamageInfo damageInfo,
			DataSheet.RecordSheet11.Record damageSourceElement)
		{
			// All three outputs are false on every early return.
			isDead = false;
			isBreak = false;
			isFirstDamage = false;

			if (damageInfo == null || damageSourceElement == null)
			{
				return;
			}

			//弱点・耐性・同属性のいずれかの攻撃が当たったか
			bool isSameAttribute;
			// Any weakness, resist or same-attribute hit reveals an enemy's unknown attribute
			// below.
			if (damageInfo.isWeakness || damageInfo.isResist || damageInfo.isSameAttribute)
				isSameAttribute = true;
			else
				isSameAttribute = false;

			// 敵の場合
			if (!IsPlayer())
			{
				// The debug invincibility flag skips only the HP loss. Break damage, AI
				// notifications and motions still run.
				if (!BattleManager.Instance.DebugParameter.invincibleEnemy)
				{
					AddHp(-damageInfo.damage);
				}

				if (UnknownAttribute)
				{
					if (isSameAttribute)
					{
						UnknownAttribute = false;
					}
				}

				// AI notification also runs for negative values, unlike the reaction block below,
				// which needs a positive amount.
				if (damageInfo.damage != 0 || damageInfo.breakDamage != 0)
				{
					// AI が設定されている場合
					if (m_ai != null)
					{
						if (damageInfo.isWeakness)
						{
							m_ai.TakeDamageBit |= (byte)(1 << (int)BattleAiData.Pattern.TakeDamageType.Weakness);
						}
						if (damageInfo.isSameAttribute)
						{
							m_ai.TakeDamageBit |= (byte)(1 << (int)BattleAiData.Pattern.TakeDamageType.SameAttribute);
						}

						// Cleared first so the mask reflects only this hit. Bit i is set for each
						// nonzero attribute value i+1; for example, values 1 and 3 being nonzero
						// give 0b101.
						m_ai.TakeDamageAttributeBit = 0;
						int[] damageValues = { damageSourceElement.GetAttributeValue1(), damageSourceElement.GetAttributeValue2(), damageSourceElement.GetAttributeValue3(), damageSourceElement.GetAttributeValue4(), damageSourceElement.GetAttributeValue5(), damageSourceElement.GetAttributeValue6() };
						for (int i = 0; i < damageValues.Length; i++)
						{
							if (damageValues[i] != 0) m_ai.TakeDamageAttributeBit |= (byte)(1 << i);     
						}

						// m_isFirstDamage is still false on the first damaging hit because it is
						// set only further down, so DamageHitFirst fires before DamageHit exactly
						// once.
						if (!m_isFirstDamage)
						{
							m_ai.OnBehavior(BattleAiData.Pattern.TimingType.DamageHitFirst, damageSourceElement.GetId());
						}
						m_ai.OnBehavior(BattleAiData.Pattern.TimingType.DamageHit, damageSourceElement.GetId());
					}
				}

				if (0 < damageInfo.damage || 0 < damageInfo.breakDamage)
				{
					// isFirstDamage is true only for the first positive hit this actor takes.
					isFirstDamage = !m_isFirstDamage;
					m_isFirstDamage = true;

					// At zero HP, a source with a nonzero damage-effect type keeps the enemy alive
					// in the Damage state, playing the first motion that exists. Only effect type
					// 0 reports death.
					if (m_hp <= 0)
					{
						if (damageSourceElement.GetDamageEffectType() != 0)
						{
							if (damageInfo.damage != 0)
							{
								State = StateType.Damage;
								if (!PlayMotion("b_dmg2_add"))
								{
									if (!PlayMotion("b_dmg1_add"))
									{
										if (m_breakState != BreakStateType.Recover)
										{
											PlayMotion("b_dmg1");
										}
									}
								}
							}
						}
						else
						{
							isDead = true;
						}
					}

					if (0 < damageInfo.breakDamage)
					{
						// Copies the fields, runs the shared calculation, writes the results back,
						// then caps armor damage at 999999.
						int bp = this.m_bp;
						int bpArmorDamage = this.m_bpArmorDamage;
						CalcBreakDamage(ref bp, ref bpArmorDamage, damageInfo.breakDamage, damageSourceElement, damageInfo.isWeakness);
						this.m_bp = bp;
						this.m_bpArmorDamage = bpArmorDamage;
						if (999999 < this.m_bpArmorDamage)
						{
							this.m_bpArmorDamage = 999999;
						}

						DataSheet.ConfigSheet2.Record charaElem = GetBattleCharaSpecElem();
						if (charaElem != null)
						{ 
							int bpMaxIdx = charaElem.GetFlagC();
							if (0 < bpMaxIdx)
							{
								// Hides one node per BP segment lost. For example, with m_bpMax
								// 100 and 4 segments, lv is 25, and m_bp 40 gives ceil(1.6) = 2,
								// so baseIdx is 2 and nodes 0 and 1 are hidden.
								float lv = (float)m_bpMax / (float)bpMaxIdx;
								int baseIdx = (bpMaxIdx - (int)Mathf.Ceil(m_bp / lv));


								uint effectedBits = 0;
								for (int i = 0; i < baseIdx; i++)
								{
									effectedBits |= (1U << i);
									// The test uses the accumulated mask, so an effect spawns at
									// node i whenever any of nodes 0 to i is still visible.
									if((m_visibleGroupNodeBits & effectedBits) != 0)
									{
										Effect.Api.CreateInstanceArg createArg = new Effect.Api.CreateInstanceArg();
										createArg.m_strResourceName = "ml2801";
										createArg.m_strSubResource = "ml2801_exp_001";
										createArg.m_BindTransform = chara.GetElementIdTransform(Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.WEAK_BP01 + i));
										Effect.Api.CreateInstance(createArg);
									}
								}
								m_visibleGroupNodeBits &= ~effectedBits;
								chara.SetVisibleGroupNode(m_visibleGroupNodeBits);
							}
						}
					}

					if (isDead)
					{
						// ブレイクＢＰ０ＨＰ０
						if (m_breakState != BreakStateType.Break && m_bp <= 0)
						{
							OnBreak(damageInfo.owner, isDead);
							isBreak = true;
						}
					}
									
					else
					{
						// 仰け反りひるみ処理
						bool bIsPlay = UpdateBreakState();
						if (!bIsPlay)
						{
							if (m_breakState == BreakStateType.Break)
							{
								if( IsUsePlayerMotion() )
								{
									bIsPlay = PlayMotion("b_dead1_add");
								}
									else
								{
								bIsPlay = PlayMotion("b_fatal1_add");
								}
								if (!bIsPlay)
								{
									bIsPlay = PlayMotion("b_dmg2_add");
									if (!bIsPlay)
									{
										bIsPlay = PlayMotion("b_dmg1_add");
									}
								}
							}
							else if (m_bp <= 0)
							{
								bIsPlay = OnBreak(damageInfo.owner, isDead);
								isBreak = true;
							}
							else if (!string.IsNullOrEmpty(m_idleMotionName))
							{
								// The reaction is derived from the idle motion name. For example,
								// "b_idle1_0" becomes "b_idle1_add", with fallbacks to the generic
								// damage motions.
								int index = m_idleMotionName.LastIndexOf('_');
								if (index != -1)
								{
									string motionName = m_idleMotionName.Remove(index + 1);
									motionName += "add";

									bIsPlay = PlayMotion(motionName);
									if (!bIsPlay)
									{
										bIsPlay = PlayMotion("b_dmg2_add");
										if (!bIsPlay)
										{
											bIsPlay = PlayMotion("b_dmg1_add");
										}
									}
								}
							}
							else if (m_bp <= m_bpMax * 0.5f)
							{
								// ブレイク弱体状態への遷移処理
								if (m_breakState != BreakStateType.NearBegin)
								{
									// Entering the weak state: this is skipped while NearBegin is
									// playing, and repeated when NearIdle's motion is not looping.
									// b_weak1_0 leads to NearBegin, and otherwise b_weak1_1 plays
									// and the state is NearIdle.
									if (m_breakState != BreakStateType.NearIdle ||
										!chara.IsMotionLoop(0))
									{
										m_breakState = BreakStateType.NearIdle;
										if (PlayMotion("b_weak1_0"))
										{
											m_breakState = BreakStateType.NearBegin;
										}
										else
										{
											PlayMotion("b_weak1_1");
											m_breakState = BreakStateType.NearIdle;
										}
									}
								}

								bIsPlay = PlayMotion("b_weak1_add");
								if (!bIsPlay)
								{
									bIsPlay = PlayMotion("b_dmg2_add");
									if (!bIsPlay)
									{
										bIsPlay = PlayMotion("b_dmg1_add");
										if (!bIsPlay)
										{
											if (m_breakState != BreakStateType.Recover)
											{
												bIsPlay = PlayMotion("b_dmg1");
											}
										}
									}
								}
							}
							else if (m_breakState != BreakStateType.Recover && m_breakState != BreakStateType.NearEnd)
							{

								bIsPlay = PlayMotion("b_dmg2_add");
								if (!bIsPlay)
								{
									bIsPlay = PlayMotion("b_dmg1_add");
									if (!bIsPlay)
									{
										bIsPlay = PlayMotion("b_dmg1");
									}
								}
							}
						}

						// State becomes Damage only when some reaction motion actually started.
						if (bIsPlay)
						{
							State = StateType.Damage;
						}
					}

					if (m_ai != null && isBreak)
					{
						m_ai.TakeDamageBit |= (byte)(1 << (int)BattleAiData.Pattern.TakeDamageType.Break);
					}

					if (isDead)
					{
						// OnDead runs after break handling, so a break triggered at zero HP is
						// already recorded.
						OnDead();
					}

					//被ダメージ時の音変更設定対応
					StateSound.StateSoundType stateSoundType;
					// Damage-effect index 1 selects the second damage sound, and every other value
					// selects the first.
					if(damageSourceElement.GetDamageEffectIndex() != 1)
						stateSoundType = StateSound.StateSoundType.Damage0;
					else
						stateSoundType = StateSound.StateSoundType.Damage1;
					PlayStateSound(stateSoundType);
				}
				else if (0 > damageInfo.breakDamage)
				{
					// 回復
					int bp = this.m_bp;
					int bpArmorDamage = this.m_bpArmorDamage;
					// Negative break damage is recovery. Through CalcBreakDamage it raises BP or
					// reduces armor damage, depending on the source's break flag.
					CalcBreakDamage(ref bp, ref bpArmorDamage, damageInfo.breakDamage, damageSourceElement, damageInfo.isWeakness);
					this.m_bp = bp;
					this.m_bpArmorDamage = bpArmorDamage;

					// 「敵BP5割超」を条件としたbreakState遷移処理
					if (m_bp > m_bpMax * 0.5f)
					{
						if (m_breakState == BreakStateType.NearBegin ||
							m_breakState == BreakStateType.NearIdle)
						{
							if (PlayMotion("b_weak1_2"))
							{
								m_breakState = BreakStateType.NearEnd;
							}
						}
					}
				}
			}
			else
			{
				// プレイヤーの場合

				float beforeHpRate = GetHpRate();

				if (!BattleManager.Instance.DebugParameter.invinciblePc)
				{
					AddHp(-damageInfo.damage);
				}

				if (m_revengeDamages != null)
				{
					if (0 < damageInfo.originalDamage)
					{
						// Revenge damage accumulates the pre-adjustment damage, even when debug
						// invincibility skips the HP loss. OnRevive clears it.
						m_revengeDamages[0] += damageInfo.originalDamage;
					}
				}

				if (0 < damageInfo.damage)
				{
					isFirstDamage = !m_isFirstDamage;
					m_isFirstDamage = true;

					// 瀕死補正
					if (IsAutoAbility(Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1323))
					{
						float percent = Field.Api.GetResidentInteger("autoAbility1323", 30);
						// A hit that takes HP from at or above the threshold to below it leaves 1
						// HP. For example, at 30% with max HP 1000, going from 400 to 50 leaves 1,
						// while starting at 250 does not.
						float normalizeRate = percent * 0.01f;    // 0.3 なら 30% の意味
						if (GetHpRate() < normalizeRate && normalizeRate <= beforeHpRate)
						{
							m_hp = 1;
						}
					}

					if (m_hp <= 0)
					{
						OnDead();
						isDead = true;
					}
					else
					{
						if (State == StateType.Guard)
						{
							PlayMotion("b_dmg_guard1_add");
						}
						else
						{
							PlayMotion("b_dmg1_add");
						}

						//被ダメージ時の音変更設定対応
						StateSound.StateSoundType stateSoundType;
						if (damageSourceElement.GetDamageEffectIndex() != 1)
							stateSoundType = StateSound.StateSoundType.Damage0;
						else
							stateSoundType = StateSound.StateSoundType.Damage1;
						PlayStateSound(stateSoundType);

						BattleManager.Instance.OnPlayerDamage();
					}

					// In the PvP test mode a player also takes break damage, with the same
					// reactions as an enemy that is broken or has empty BP.
					if( BattleManager.Instance.PvpTest )
					{
						int bp = this.m_bp;
						int bpArmorDamage = this.m_bpArmorDamage;
						CalcBreakDamage(ref bp, ref bpArmorDamage, damageInfo.breakDamage, damageSourceElement, damageInfo.isWeakness);
						this.m_bp = bp;
						this.m_bpArmorDamage = bpArmorDamage;
						if (999999 < this.m_bpArmorDamage)
						{
							this.m_bpArmorDamage = 999999;
						}

						bool bIsPlay = false;
						 if (m_breakState == BreakStateType.Break)
						 {
							 if (IsUsePlayerMotion())
							 {
								 bIsPlay = PlayMotion("b_dead1_add");
							 }
							 else
							 {
								 bIsPlay = PlayMotion("b_fatal1_add");
							 }
							 if (!bIsPlay)
							 {
								 bIsPlay = PlayMotion("b_dmg2_add");
								 if (!bIsPlay)
								 {
									 bIsPlay = PlayMotion("b_dmg1_add");
								 }
							 }
						 }
						 else if (m_bp <= 0)
						 {
							 OnBreak(damageInfo.owner, isDead);
							 isBreak = true;
						 }
					}
				}
			}

			// Any positive damage, to a player or an enemy, removes the strong sleep status.
			if (0 < damageInfo.damage)
			{
				RemoveStatusEffect(BattleStatusEffect.GroupType.Sleep, BattleStatusEffect.StateType.Strong);
			}
		}

		/// <summary>
		/// 被ダメージ処理をする
		/// </summary>
		/// <param name="damage"></param>
		public void OnDamageNoReaction(int damage)
		{
			// The HP loss, sleep removal and AI notification are skipped under debug
			// invincibility, but the death check below always runs.
			if ((IsEnemy() && !BattleManager.Instance.DebugParameter.invincibleEnemy) ||
				(IsPlayer() && !BattleManager.Instance.DebugParameter.invinciblePc))
			{
				AddHp(-damage);

				if (damage > 0)
				{
					RemoveStatusEffect(BattleStatusEffect.GroupType.Sleep, BattleStatusEffect.StateType.Strong);
				}

				if (m_ai != null)
				{
					m_ai.OnBehavior(BattleAiData.Pattern.TimingType.DamageHit, string.Empty);
				}
			}

			if (m_hp <= 0)
			{
				// In party mode an actor at zero HP is set back to 1 HP instead of dying.
				// Otherwise it dies with a 0.75 s dead wait.
				if (App.Api.IsPartyMode())
				{
					// パーティーモードではHP1で踏みとどまる
					SetHp(1, true, true);
				}
				else
				{
					OnDead();
					m_deadWaitSec = 0.75f;
				}
			}
		}

		/// <summary>
		/// ＢＰとＢＰ装甲の回復処理
		/// </summary>
		public void OnBpAndBpArmorRecover(int bpRecover, int bpArmorRecover)
		{
			if (bpRecover > 0)
			{
				// BP is capped at m_bpMax after the increase.
				m_bp += bpRecover;
				if (m_bp > m_bpMax)
				{
					m_bp = m_bpMax;
				}

				// 「敵BP5割超」を条件としたbreakState遷移処理
				if (m_bp > m_bpMax * 0.5f)
				{
					if (m_breakState == BreakStateType.NearBegin ||
						m_breakState == BreakStateType.NearIdle)
					{
						// Unlike OnDamage's recovery path, the state becomes NearEnd whether or
						// not the motion plays, and the motion starts only while Idle.
						m_breakState = BreakStateType.NearEnd;
						if (State == StateType.Idle)
						{
							PlayMotion("b_weak1_2");
						}
					}
				}

				DataSheet.ConfigSheet2.Record charaElem = GetBattleCharaSpecElem();
				if (charaElem != null)
				{
					int bpMaxIdx = charaElem.GetFlagC();
					if (0 < bpMaxIdx)
					{
						float lv = (float)m_bpMax / (float)bpMaxIdx;
						// Shows again the nodes for the recovered segments, from baseIdx up. For
						// example, m_bp 60 of 100 with 4 segments gives ceil(2.4) = 3, baseIdx 1,
						// and nodes 1 to 3 shown.
						int baseIdx = (bpMaxIdx - (int)Mathf.Ceil(m_bp / lv));

						uint effectedBits = 0;
						for (int i = baseIdx; i < bpMaxIdx; i++)
						{
							effectedBits |= (1U << i);
							// The sparkle effect spawns only while none of the accumulated nodes
							// was already visible.
							if ((m_visibleGroupNodeBits & effectedBits) == 0)
							{
								Effect.Api.CreateInstance(new Effect.Api.CreateInstanceArg()
								{
									m_strResourceName = "ml2801",
									m_strSubResource = "ml2801_kira_001",
									m_BindTransform = chara.GetElementIdTransform(Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.WEAK_BP01 + i)),
								});
							}
						}
						m_visibleGroupNodeBits |= effectedBits;
						chara.SetVisibleGroupNode(m_visibleGroupNodeBits);
					}
				}
			}

			if (bpArmorRecover > 0)
			{
				// Armor recovery lowers the accumulated armor damage, with a floor of 0.
				m_bpArmorDamage -= bpArmorRecover;
				if (m_bpArmorDamage < 0)
				{
					m_bpArmorDamage = 0;
				}
			}
		}

		/// <summary>
		/// HIT フラグ
		/// </summary>
		/// <param name="isActionFirstHit"></param>
		/// <param name="isDead"></param>
		/// <param name="isBreak"></param>
		public void OnHit(out bool isActionFirstHit, bool isDead, bool isBreak)
		{
			// Reports whether this is the first hit of the current action, then marks the hit so
			// later calls return false.
			isActionFirstHit = ((m_actionFlagBit & ActionFlagBitType.Hit) == 0);
			m_actionFlagBit |= ActionFlagBitType.Hit;
			if (IsPlayer())
			{
				BattleManager.Instance.OnTutorialTrigger(BattleTutorialManager.TriggerType.PlayerActionHit);

				// A kill counts toward missions only for the local player's own actor, split
				// between the sub and main counters.
				if (null != BattleManager.Instance.GetSelfActor() && BattleManager.Instance.GetSelfActor() == this && isDead)
				{
					if (IsPlayerSub())
					{
						BattleUtility.AddMissionCount(MissionCountType.KillCountSub, 1);
					}
					else
					{
						BattleUtility.AddMissionCount(MissionCountType.KillCountMain, 1);
					}
				}
			}
		}

		/// <summary>
		/// 指定したアクターのダメージが、そのスキルによる最初のダメージとして扱うかどうか
		/// それなりに重い処理なので、アクション系クリップ（OnApply～）専用
		/// </summary>
		/// <returns>その対象にとって、スキルでの最初のダメージならtrue</returns>
		public bool IsActionTargetValidHitFirst(BattleActor targetActor)
		{
			bool isFirstHit = false;
			
			if (targetActor != null)
			{
				// Enemies use bit EnemyIndex and players use bit 24 + PartySlot of a per-action
				// mask. An actor that is neither gets 0 and is reported as a first hit on every
				// call.
				int targetBit = 0;
				if (targetActor.IsEnemy())
				{
					targetBit = 1 << targetActor.EnemyIndex;
				}
				else if (targetActor.IsPlayer())
				{
					targetBit = 1 << (24 + targetActor.PartySlot);
				}
				if ((m_actionTargetValidHitIndexBit & targetBit) == 0)
				{
					m_actionTargetValidHitIndexBit |= targetBit;
					isFirstHit = true;
				}
			}
			
			return isFirstHit;
		}

		/// <summary>
		/// 死んだときに実行する処理
		/// </summary>
		public void OnDead()
		{
			// Guarded on State, so repeated calls after death do nothing.
			if (State != StateType.Dead)
			{
				if (IsEnemy())
				{
					chara.EffectTurnOff();

					// 対象物から離れる処理
					chara.UnBind();

					PlayMotion("b_dead1");

					// ステータス効果クリア
					m_statusEffect.Clear();
				}
				else
				{
					PlayMotion("b_dead1_0");

					BattleManager.Instance.DeadNum++;

					// デバフ解除処理
					BattleStatusEffect.Result statusEffectResult = new BattleStatusEffect.Result();
					// Players keep buffs but lose debuffs through the CurseRecover parameter mask,
					// plus the two gimmick statuses.
					m_statusEffect.RemoveDebuff(ref statusEffectResult, (1 << (int)BattleStatusEffect.ParamType.CurseRecover), BattleStatusEffect.StateType.Strong);

					RemoveStatusEffect(BattleStatusEffect.GroupType.GimmickMr0901, BattleStatusEffect.StateType.Strong);
					RemoveStatusEffect(BattleStatusEffect.GroupType.GimmickMr0301, BattleStatusEffect.StateType.Strong);
				}
				UpdateStatusEffectGui(true);

				OnActionEnd();

				m_normalAttackNum = 0;

				// 報酬演出用に、この敵のドロップ報酬を保存しておく
				Db.DbManager.TemporarySaveData temporarySaveData = Db.Api.GetTemporarySaveData();
				// Reward items whose enemy name matches this character are queued for the delayed
				// reward effect. The lists are created on first use, which also resets the wait
				// timer.
				uint stageIndex = Db.Api.GetServerSequenceIndex();
				Db.DbManager.TemporaryRewardSaveData temporaryRewardSaveData = temporarySaveData.rewardSaveData[stageIndex];
				for (int i = 0; i < temporaryRewardSaveData.items.Length; i++)
				{
					Db.DbManager.TemporaryRewardItem temporaryRewardItem = temporaryRewardSaveData.items[i];
					if (temporaryRewardSaveData.items[i].core.IsExist() && chara.Name == BattleManager.GetEnemyActorName(temporaryRewardItem.core.entryIndex))
					{
						if (null == m_delayRewardItemIds)
						{
							m_delayRewardItemIds = new List<uint>();
							m_delayRewardRarityRanks = new List<uint>();
							m_delayRewardWaitSec = 0.0f;
						}
						m_delayRewardItemIds.Add(temporaryRewardItem.core.itemId);
						m_delayRewardRarityRanks.Add((uint)temporaryRewardItem.core.rarityRank);
					}
				}

				// Dead is set after the motions and rewards, with a None sub-state that IsDeadIdle
				// later checks against Idle.
				State = StateType.Dead;
				m_deadSubState = DeadSubStateType.None;

				PlayStateSound(StateSound.StateSoundType.Dead);

				StopAbilityStateSoundLoop();

				if (IsPlayer())
				{
					// A player's death lowers the battle BGM volume, and OnRevive restores it to
					// 1.0.
					float volume = Field.Api.GetResidentFloat("bgmBattleVolumeOnDeath", 0.5f);
					BgmManager.Instance.ChangeCurrentBgmVolume(volume, 1000);
				}

				if (m_ai != null)
				{
					m_ai.OnBehavior(BattleAiData.Pattern.TimingType.Dead, string.Empty);
				}

				BattleManager.Instance.OnDead(this);
			}
		}

		/// <summary>
		/// 報酬演出のエフェクト再生
		/// </summary>
		/// <param name="itemId"></param>
		/// <param name="rarityRank"></param>
		public void CreateRewardEffect(uint itemId, ushort rarityRank)
		{
			// A mask match on itemId selects the fixed card effect. Otherwise co-op and solo use
			// different item effects.
			Effect.Api.CreateInstanceArg createArg = new Effect.Api.CreateInstanceArg();
			createArg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty);

			// スキルポイントかどうかを確認する
			if ((itemId & 0xC0000000u) != 0)
			{
				// 固定
				createArg.m_strSubResource = "get_card_001";
			}
			else
			{
				// タイプで分岐する
				if (Field.Api.IsCoop())
				{
					createArg.m_strSubResource = "itemget_002";
				}
				else
				{
					createArg.m_strSubResource = "itemget_001";
				}
			}

			UnityEngine.Vector3 vec3Pos;
			// For a boss, the effect is placed at the body-center element, with per-spec height
			// offsets. Without that element, or when not fighting a boss, the character's own
			// position is used. The sound always uses the character position.
			if (BattleManager.Instance.m_boss)
			{
				UnityEngine.Transform transformCore = chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_CENTER));
				if (null != transformCore)
				{
					vec3Pos = transformCore.position;
					if (chara.spec == "ml0801")
					{
						vec3Pos.y += 3.125f;
					}
					if (chara.spec == "ml0821")
					{
						vec3Pos.y += 0.75f;
					}
				}
				else
				{
					// フォールバックとして通常位置
					vec3Pos = chara.transform.position;
				}
			}
			else
			{
				vec3Pos = chara.transform.position;
			}
			createArg.m_Matrix.m_vPos = vec3Pos;
			Effect.Api.CreateInstance(createArg);

			string SoundResourceName = Sound.Api.GetSoundResourceName("Resident");
			Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field_3D, SoundResourceName, "system_se_card_pop", 1.0f, 0, 0, chara.transform.position, null);
		}

		/// <summary>
		/// 復帰の見た目
		/// </summary>
		public void OnRevive()
		{
			// Only a dead actor revives, with full HP, and in party mode its action count is
			// refilled and its target restored.
			if (m_state == StateType.Dead)
			{
				if (!Ixrelin.Db.Api.IsTutorial())
				{
					m_manaUseNum = m_jobAbilityUseManaUseNum;
					UpdateJobAbilityGauge();
				}
				SetHp(m_hpMax, false, true);

				if (App.Api.IsPartyMode())
				{
					m_actionNum = GetActionNumMax();
					SetTargetByGlobalIndex(BattleManager.Instance.GetTargetGlobalIndex(m_targetActor));
				}

				PlayMotion("b_dead1_2");
				// Revive replaces Dead, so OnDead can run again for a later death.
				m_state = StateType.Revive;

                Effect.Api.CreateInstance(new Effect.Api.CreateInstanceArg()
                {
                    m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty),
                    m_strSubResource = "phoenix_002",
                    m_BindActor = chara.gameObject,
                });

                string SoundResourceName = Sound.Api.GetSoundResourceName("Resident");
                Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field_3D, SoundResourceName, "phoenix_002", 1.0f, 0, 0, chara.transform.position, null);
				PlayStateSound(StateSound.StateSoundType.Revive);

				// プレイヤーの蘇生時、死亡時に下げたBGMの音量をここで戻す
				if (this.IsPlayer())
				{
					BgmManager.Instance.ChangeCurrentBgmVolume(1.0f, 1000);
				}

				if (m_revengeDamages != null)
				{
					Array.Clear(m_revengeDamages, 0, m_revengeDamages.Length);
				}
			}
		}
    }
}
