/*
 * Runs a battle actor's player-side actions. UsePlayerAbility checks a card's mana cost and works
 * out its job match. It then picks a backstep, run-in, absorb-in-place or immediate use from the
 * area state and the ability record, and charges mana, counters, GUI and camera. Abilities not
 * fired at once are queued in m_requestAbilitys. Guard, idle state and idle motion share the State
 * and sub-state fields with this path, and effect and sound lookups map a numeric category to a
 * resource name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Field;
using Ixrelin.Motion;
using Ixrelin.Gui;
using Ixrelin.Script;
using Ixrelin.Effect;
using Ixrelin.Sound;
using Ixrelin.App;

namespace Ixrelin.Battle
{
	public partial class BattleActor : IDisposable, IBaseActor
	{
		/// <summary>
		/// Returns false before this method changes anything when the card's mana is short (unless
		/// the debug freeAbility flag is set), or when the record is missing or IsUseAbility
		/// rejects it. Otherwise it commits and returns true, except that a failed PlayMotion in a
		/// movement branch returns false partway. cardIndex -1 means no card: zero cost, no job
		/// match, and itmp stays null.
		/// </summary>
		public bool UsePlayerAbility(string abilityId, int abilityLevel, int cardIndex, bool normalAttack = false, bool jobAttack = false, bool forceAbsorb = false, bool padAttack = false)
		{
			// Used only when the ability is queued below.
			bool jobMatch = false;
			// Sum of the card's per-element costs, e.g. costs {2,0,1,...} give 3; zero steers to
			// the non-absorb branches below.
			int totalAbsorbCost = 0;
			int[] itmp = null;
			if (cardIndex != -1 && m_cardAbilityInfos[cardIndex].costs != null)
			{
				itmp = m_cardAbilityInfos[cardIndex].costs;
				foreach (int n in itmp)
				{
					totalAbsorbCost += n;
				}
				if (!IsEnoughMana(itmp) && !BattleManager.Instance.DebugParameter.freeAbility)
				{
					return false;
				}
				// Support cards always match. The auto abilities CS1326 to CS1329 each add a match
				// for one job type, and the four Missmatch status effects then clear it for their
				// job type, so a status mismatch wins over an auto ability.
				jobMatch = m_jobType == m_cardAbilityInfos[cardIndex].jobType;
				if (m_cardAbilityInfos[cardIndex].jobType == Db.Api.JOB_TYPE.JOB_TYPE_SUPPORT)
				{
					jobMatch = true;
				}
				else
				{
					if (IsAutoAbility(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1326) && (m_cardAbilityInfos[cardIndex].jobType == Db.Api.JOB_TYPE.JOB_TYPE_FIGHTER))
					{
						jobMatch = true;
					}
					else if (IsAutoAbility(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1327) && (m_cardAbilityInfos[cardIndex].jobType == Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT))
					{
						jobMatch = true;
					}
					else if (IsAutoAbility(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1328) && (m_cardAbilityInfos[cardIndex].jobType == Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE))
					{
						jobMatch = true;
					}
					else if (IsAutoAbility(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1329) && (m_cardAbilityInfos[cardIndex].jobType == Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL))
					{
						jobMatch = true;
					}
					if (m_statusEffect.IsEntry(BattleStatusEffect.ProcType.FighterMissmatch) && (m_cardAbilityInfos[cardIndex].jobType == Db.Api.JOB_TYPE.JOB_TYPE_FIGHTER))
					{
						jobMatch = false;
					}
					else if (m_statusEffect.IsEntry(BattleStatusEffect.ProcType.RangerMissmatch) && (m_cardAbilityInfos[cardIndex].jobType == Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE))
					{
						jobMatch = false;
					}
					else if (m_statusEffect.IsEntry(BattleStatusEffect.ProcType.MagicianMissmatch) && (m_cardAbilityInfos[cardIndex].jobType == Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT))
					{
						jobMatch = false;
					}
					else if (m_statusEffect.IsEntry(BattleStatusEffect.ProcType.MonkMissmatch) && (m_cardAbilityInfos[cardIndex].jobType == Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL))
					{
						jobMatch = false;
					}
				}
			}
			bool fairyFollow = false;
			RecordSheet18.Record info = RecordSheet18.Find(abilityId);
			if (info != null && IsUseAbility(info))
			{
				BattleManager.Instance.CheckPlayerTargetChange();
				if (!normalAttack)
				{
					OnActionEnd();
				}
				// SbyteValue29 holds a 1-based element with 0 for none, so a value of 1 gives enum
				// value 0. The weapon effect is switched only when the status at ProcType 140 plus
				// that index is not active. Without an element, a non-normal ability turns the
				// looping weapon effect off.
				if (info.GetSbyteValue29() != 0)
				{
					ElementAttributeType elementAttributeType = (ElementAttributeType)info.GetSbyteValue29() - 1;
					if (!m_statusEffect.IsEntry((BattleStatusEffect.ProcType)(140 + (int)elementAttributeType)))
					{
						SetWeaponEffectLoopOff();
						SetWeaponEffect(elementAttributeType);
						m_abilityWeaponEffect = true;
					}
				}
				else if (!normalAttack)
				{
					SetWeaponEffectLoopOff();
				}
				// Job attacks fire the ability at once and then place the actor directly, without
				// a movement motion. Positions here are taken from the world origin, since the
				// area checks use the horizontal length of the position vector. Nothing below in
				// this branch runs if UseAbility fails.
				if (jobAttack)
				{
					if (UseAbility(info, abilityLevel, 0, false, false))
					{
						m_abilitySubState = AbilitySubStateType.Ability;

						Vector3 dir = GetBackStepBaseDir();
						float dis = BattleManager.Instance.GetPlayerAreaRandomDistance();

						Vector3 pos = dir * dis;
						// Value 0 places the actor GetVerifiedFloatValue12 units from the
						// close-attack point, on the line back toward the random spot, and makes
						// it face that point. The area becomes Close when the resulting horizontal
						// distance is under the area start distance.
						if (info.GetVerifiedSbyteValue11() == 0)
						{
							Vector3 offset = pos;
							// The offset keeps pos horizontally but uses the body_center height
							// above the feet.
							offset.y = chara.GetElementIdTransform("body_center").transform.position.y - chara.transform.position.y;
							Vector3 playerPos;
							if (GetCloseAttackPos(out playerPos, pos, offset))
							{
								Vector3 tmpDir = pos - playerPos;
								tmpDir.y = 0.0f;
								tmpDir = tmpDir.normalized;

								pos = playerPos + tmpDir*info.GetVerifiedFloatValue12();
								chara.transform.rotation = Quaternion.LookRotation(-tmpDir);
								chara.OnSetRotDirection(-tmpDir);
							}
							Vector3 vTmpPos = pos;
							vTmpPos.y = 0;
							float fDist = vTmpPos.magnitude;

							if (fDist < BattleManager.Instance.GetPlayerAreaDistanceStart())
							{
								m_areaState = AreaStateType.Close;
							}
							else
							{
								m_areaState = AreaStateType.Neutral;
							}
						}
						else if (info.GetVerifiedSbyteValue11() == 1 ||
								 info.GetVerifiedSbyteValue11() == 2)
						{
							// Values 1 and 2 keep the random spot, face back along -dir and set
							// Neutral; 2 also resets ChainNum.
							chara.transform.rotation = Quaternion.LookRotation(-dir);
							chara.OnSetRotDirection(-dir);
							m_areaState = AreaStateType.Neutral;

							if(info.GetVerifiedSbyteValue11() == 2)
							{
								BattleManager.Instance.ChainNum = 0;
							}
						}
						// The ray starts half the controller height above pos and reaches down one
						// full height (2.0 without a controller). Ground more than half a height
						// above or below pos is therefore missed, and pos.y keeps its value.
						RaycastHit hit;
						float fHeight = chara.GetCharacterControllerComponent() != null ? chara.GetCharacterControllerComponent().height : 2.0f;
						Vector3 start = pos + Vector3.up * (fHeight * 0.5f);
						if (Physics.Raycast(start, Vector3.down, out hit, fHeight, 1 << LayerMask.NameToLayer("Phy Bg")))
						{
							pos.y = hit.point.y;
						}
						chara.transform.position = pos;

						PhysicsController ph = chara.GetPhysicsControllerComponent();
						if (ph)
						{
							ph.Reset(1.0f);
						}
					}
				}
				else if (info.GetVerifiedSbyteValue11() == 2)
				{
					// Unless already Far, the actor backsteps with b_back3 scaled to cover the gap
					// to a random area distance. E.g. a random 9 minus a current horizontal
					// distance of 6 gives 3, a scale of 1.0 with the default 3.0 motion distance.
					// When Far it absorbs in place. Either way the chain count resets.
					if (m_areaState != AreaStateType.Far)
					{
						float fDist = BattleManager.Instance.GetPlayerAreaRandomDistance();
						Vector3 pos = chara.transform.position;
						pos.y = 0.0f;
						fDist -= pos.magnitude;
						if (!PlayMotion("b_back3"))
						{
							return false;
						}
						chara.AnimTransScale = fDist / Field.Api.GetResidentFloat("cBackstepMotionMoveDistance", 3.0f);
						m_areaState = AreaStateType.Neutral;
						m_abilitySubState = AbilitySubStateType.AbsorbBegin;
						fairyFollow = true;
					}
					else
					{
						if (!PlayMotion("b_absorb1_0"))
						{
							return false;
						}
						m_abilitySubState = AbilitySubStateType.AbsorbBegin;
					}
					BattleManager.Instance.ChainNum = 0;
				}
				else if (m_areaState == AreaStateType.Close)
				{
					// At close range, a cost, forceAbsorb or padAttack backsteps with b_back3 into
					// AbsorbBegin; otherwise b_back2 goes straight to AbsorbEnd. Both scale the
					// backstep to GetConnectBackStepMoveDistance and leave the actor in Interval.
					if (totalAbsorbCost != 0 || forceAbsorb || padAttack)
					{
						if (!PlayMotion("b_back3"))
						{
							return false;
						}
						m_abilitySubState = AbilitySubStateType.AbsorbBegin;
					}
					else
					{
						if (!PlayMotion("b_back2"))
						{
							return false;
						}
						m_abilitySubState = AbilitySubStateType.AbsorbEnd;
					}
					Vector3 backStepPos = GetBackStepVector();

					float fDist = GetConnectBackStepMoveDistance();
					// E.g. a connect distance of 4.5 with the default 3.0 gives AnimTransScale
					// 1.5.
					chara.AnimTransScale = fDist / Field.Api.GetResidentFloat("cBackstepMotionMoveDistance", 3.0f);
					chara.rotAngle = BackStepRotAngle;
					chara.OnSetRotDirection(-(backStepPos.normalized));
					m_areaState = AreaStateType.Interval;
					fairyFollow = true;
				}
				else if (totalAbsorbCost != 0 || forceAbsorb || padAttack)
				{
					// A costed ability outside Close absorbs in place.
					if (!PlayMotion("b_absorb1_0"))
					{
						return false;
					}
					m_abilitySubState = AbilitySubStateType.AbsorbBegin;
					// カメラ
					int nProb = Field.Api.GetResidentInteger("absorbCameraProb", 50);
					// With the default 50, the random value % 100 is 0 to 99, so the action camera
					// fires for 50 of the 100 values. bornPos runs from 1 to nMax, e.g. nMax 3
					// picks sy_element1, 2 or 3. A pattern count of 0 disables it.
					if (nProb > (Api.GetRandomUnsignedInteger() % 100))
					{
						int nMax = Field.Api.GetResidentInteger("absorbCameraPatternNum", 0);
						if (nMax != 0)
						{
							uint bornPos = (Api.GetRandomUnsignedInteger() % (uint)nMax) + 1;
							BattleManager.Instance.CameraManager.InitAction("sy_element" + bornPos.ToString(), this);
							BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.Action);
						}
					}

					fairyFollow = true;
				}
				else if (info.GetVerifiedSbyteValue11() == 0)
				{
					//接近技
					float areaDist = -1.0f;
					Vector3 playerPos;
					// areaDist stays -1 when no attack position is found, which leads to using the
					// ability at once. The actor runs only when the target point is farther than
					// the record's minimum GetVerifiedFloatValue12. The area is set to Close in
					// both cases.
					if (GetCloseAttackPos(out playerPos))
					{
						playerPos.y = 0.0f;
						m_moveAttackPos = playerPos;
						m_moveAttackStartPos = chara.transform.position;
						areaDist = Vector3.Distance(m_moveAttackStartPos, m_moveAttackPos);
					}
					float minMoveDistance = info.GetVerifiedFloatValue12();
					if (0.0f <= areaDist && minMoveDistance < areaDist)
					{
						PlayMotion("b_run1");
						chara.moveSpeed = Field.Api.GetResidentFloat("closeAttackSpeedStart", 12.0f);
						chara.OnSetMoveDirection((m_moveAttackPos - m_moveAttackStartPos).normalized);
						chara.rotAngle = Field.Api.GetResidentFloat("closeAttackRotAngleSpeed", 360.0f);
						PlayStateSound(StateSound.StateSoundType.Run);

						m_safetyProcSec = SafetyProcSec;

						m_abilitySubState = AbilitySubStateType.Run;
					}
					else
					{
						if (UseAbility(info, abilityLevel, 0, false, false))
						{
							m_abilitySubState = AbilitySubStateType.Ability;
						}
					}
					m_areaState = AreaStateType.Close;

				}
				else
				{
					// ノーマル

					// プレイヤーが一定距離離れている場合の動作
					{
						bool bNoCool = false;
						// Every fourth normal attack resets the counter to 1. When inside the area
						// start distance, it backsteps with b_back2 into AbsorbEnd, and bNoCool
						// then skips the run-or-use step below. If b_back2 fails to play, the
						// run-or-use step still runs.
						if (normalAttack && m_normalAttackNum == 4)
						{
							m_normalAttackNum = 1;

							Vector3 temp = chara.transform.position;
							temp.y = 0;
							float temp2 = temp.magnitude;
							if (temp2 < BattleManager.Instance.GetPlayerAreaDistanceStart())
							{
								if (PlayMotion("b_back2"))
								{
									float fDist = GetConnectBackStepMoveDistance();
									chara.AnimTransScale = fDist / Field.Api.GetResidentFloat("cBackstepMotionMoveDistance", 3.0f);


									m_abilitySubState = AbilitySubStateType.AbsorbEnd;
									bNoCool = true;
								}
							}
						}

						if (!bNoCool)
						{
							{
								Vector3 temp = chara.transform.position;
								temp.y = 0;
								float temp2 = temp.magnitude;
								// Beyond the area end distance times
								// FarRunAreaDistanceEndAdjustScale, the actor runs toward the
								// target actor's ground position in RunNeutral; otherwise the
								// ability fires now. m_targetActor must be non-null here.
								if (BattleManager.Instance.GetPlayerAreaDistanceEnd() * FarRunAreaDistanceEndAdjustScale < temp2)
								{
									PlayMotion("b_run1");
									chara.moveSpeed = Field.Api.GetResidentFloat("closeAttackSpeedStart", 12.0f);
									Vector3 playerPos = m_targetActor.chara.transform.position;
									playerPos.y = 0;
									Vector3 dir = playerPos - temp;
									chara.OnSetMoveDirection(dir.normalized);
									chara.rotAngle = Field.Api.GetResidentFloat("closeAttackRotAngleSpeed", 360.0f);
									PlayStateSound(StateSound.StateSoundType.Run);

									m_safetyProcSec = SafetyProcSec;
									m_abilitySubState = AbilitySubStateType.RunNeutral;
								}
								else
								{
									if (UseAbility(info, abilityLevel, 0, false, false))
									{
										m_abilitySubState = AbilitySubStateType.Ability;
									}
								}
							}
						}
					}
				}

				// State becomes Ability in every branch that gets this far, including deferred
				// ones.
				State = BattleActor.StateType.Ability;

				if (BattleManager.Instance.CameraManager.CurrentCameraType != BattleCameraManager.CameraType.Action)
				{
					if (!normalAttack)
					{
						BattleManager.Instance.ChangeTargetSelectCamera(false);
					}
				}


				// Any sub state other than Ability (run, backstep, absorb) queues the request,
				// carrying jobMatch with it.
				if (m_abilitySubState != BattleActor.AbilitySubStateType.Ability)
				{
					// 発動しないのでキューに保存
					RequestAbilityInfo info2 = new RequestAbilityInfo();
					info2.abilityId = abilityId;
					info2.level = abilityLevel;
					info2.jobMatch = jobMatch;

					m_requestAbilitys.Add(info2);

					if (BattleManager.Instance.CameraManager.IsActionAbilityChangeDefault())
					{
						BattleManager.Instance.ChangeTargetSelectCamera(false);
					}
				}
				m_useCardAbilityIndex = cardIndex;



				// m_recastManaNum keeps the raw card cost. fOldCount is the element count before
				// DrawMana and feeds the 5105 bonus below.
				m_recastManaNum = totalAbsorbCost;
				int fOldCount = m_manaManager.ElementNum;
				if (totalAbsorbCost != 0)
				{
					if (!BattleManager.Instance.DebugParameter.freeAbility)
					{
						Transform hand = chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_HAND_LEFT));
						DrawMana(hand, itmp, totalAbsorbCost, BattleMana.DrawType.Ability);
						// Skill 5501 raises the counted use. With the default 25 and one copy, a
						// cost of 8 becomes 8 + (int)(8*0.25+0.5) = 10. Only AddManaUseNum and the
						// 1502 share see the raised value.
						int num = GetUseCardAbilitySkillNum(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5501);
						if (num > 0)
						{
							float fRate = Field.Api.GetResidentInteger("abilitySkill5501", 25) * num * 0.01f;
							totalAbsorbCost += (int)((float)totalAbsorbCost * fRate + 0.5f);
						}
						AddManaUseNum(totalAbsorbCost);
						//1502
						int rate;
						// In party mode, CS1502 adds rate percent of the raised cost to every
						// other actor's use count. E.g. rate 50 and cost 10 add (int)5.5 = 5 to
						// each of them, but nothing to this actor.
						if (Ixrelin.App.Api.IsPartyMode() && GetAutoAbilityParam(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1502, out rate))
						{
							float fRate = ((float)rate * 0.01f);
							int cost = (int)((float)totalAbsorbCost * fRate + 0.5f);
							List<BattleActor> actors = BattleManager.Instance.GetMultiBattleActorList();
							for (int ii = 0; ii < actors.Count; ++ii)
							{
								if(this != actors[ii])
								{
									actors[ii].AddManaUseNum(cost);
								}
							}
						}
						//1502


						UpdateManaGui();
					}
					// This sound plays even with freeAbility. itmp is non-null here because a
					// non-zero cost requires card costs, and entry 6 picks between the two sounds.
					StateSound.StateSoundType soundType = itmp[6] == 0 ? StateSound.StateSoundType.AbsorbBegin0 : StateSound.StateSoundType.AbsorbBegin1;
					PlayStateSound(soundType);
				}


				BattleManager.Instance.EndSlow();

				// The action name shows only in solo play with no reserved action. Pad attacks use
				// the enemy-style banner, with one bit for each non-zero field from SbyteValue22
				// to SbyteValue28.
				if (m_reserveAction == ReserveActionType.None)
				{
					if (!Ixrelin.App.Api.IsPartyMode())
					{
						if (!padAttack)
						{
							Gui.Api.SetBattlePlayerActionName(info.GetTextValue08());
						}
						else
						{
							ElementAttributeBitType ebt = ElementAttributeBitType.None;
							if (info.GetVerifiedSbyteValue22() != 0)
							{
								ebt |= ElementAttributeBitType.Fire;
							}
							if (info.GetVerifiedSbyteValue23() != 0)
							{
								ebt |= ElementAttributeBitType.Water;
							}
							if (info.GetVerifiedSbyteValue24() != 0)
							{
								ebt |= ElementAttributeBitType.Wind;
							}
							if (info.GetVerifiedSbyteValue25() != 0)
							{
								ebt |= ElementAttributeBitType.Earth;
							}
							if (info.GetVerifiedSbyteValue26() != 0)
							{
								ebt |= ElementAttributeBitType.Light;
							}
							if (info.GetVerifiedSbyteValue27() != 0)
							{
								ebt |= ElementAttributeBitType.Dark;
							}
							if (info.GetVerifiedSbyteValue28() != 0)
							{
								ebt |= ElementAttributeBitType.Recovery;
							}
							Gui.Api.ShowBattleEnemyActionName(info.GetTextValue08(), ebt);
						}
					}
				}

				// Skill 5402 or a pad attack skips spending an action, and OnActionStart is told
				// which case applies.
				bool skill5402Flag = IsUseCardAbilitySkill(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5402) || padAttack;
				if (!skill5402Flag)
				{
					DecrementActionNum();
					if (!IsEnemy())
					{
						Gui.Api.SetBattlePlayerAttackCount(m_actionNum);
					}
				}
				OnActionStart(skill5402Flag);

				// Any non-normal ability restarts the normal-attack count at 0.
				if (!normalAttack)
				{
					m_normalAttackNum = 0;
				}

				BattleManager.Instance.SetFairyFollowPlayer(fairyFollow);

				// チュートリアルトリガー チェック
				BattleManager.Instance.OnTutorialTrigger(BattleTutorialManager.TriggerType.PlayerStartAbility);

				int elementIndex;
				int abilityManaNum;
				// The counts are read after DrawMana. 5162 is flagged when both the card's element
				// and entry 7 are empty. 5163 is flagged when all remaining mana, if any, sits in
				// the card's element or entries 6 and 7. E.g. counts {0,3,0,0,0,0,1,0} with
				// element 1 give 4 of 4, setting 5163.
				if (GetUseCardAbilityManaInfo(out elementIndex, out abilityManaNum))
				{
					int[] tempElementNums = m_manaManager.ElementNums;
					if (tempElementNums[elementIndex] == 0 && tempElementNums[7] == 0)
					{
						m_actionFlagBit |= ActionFlagBitType.AbilitySkill5162;
					}
					int tempManaNum = 0;
					int tempElementManaNum = 0;
					for (int ii = 0; ii < tempElementNums.Length; ++ii)
					{
						tempManaNum += tempElementNums[ii];
						if (ii == elementIndex || ii == 6 || ii == 7)
						{
							tempElementManaNum += tempElementNums[ii];
						}
					}
					m_actionManaNum = tempManaNum;
					if (tempElementManaNum > 0 && tempElementManaNum == tempManaNum)
					{
						m_actionFlagBit |= ActionFlagBitType.AbilitySkill5163;
					}
				}


				Gui.Api.SetBattleTargetButtonEnable(false);

				// 5105・・・バトル時、マナペンデュラムが自分側へ大きく傾いている時、通常攻撃のダメージがアップする。
				int fuusouCount = GetUseCardAbilitySkillNum(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5105);
				// The bonus grows with the square of how far fOldCount exceeds the threshold, and
				// reaches s*100 per copy at a count of 16. E.g. threshold 8, s 1.0 and a count of
				// 12 give (1/0.25)*0.0625*100 = 25, adding 25 for one copy.
				if (fuusouCount > 0)
				{
					// マナ数0
					// 01: 0.063
					// 02: 0.125
					// 03: 0.188
					// 04: 0.250
					// 05: 0.313
					// 06: 0.375
					// 07: 0.438
					// 08: 0.500

					int tempThr = Field.Api.GetResidentInteger("abilitySkill5105_0", 8);// 0.5
					if (tempThr <= fOldCount)
					{
						float s = Field.Api.GetResidentInteger("abilitySkill5105_1", 100) * 0.01f;
						float tempFuusou = (16 - tempThr) / 16.0f;
						float tempMana = (fOldCount - tempThr) / 16.0f;
						m_actionDamageGroupParam += (int)((s / (tempFuusou * tempFuusou)) * (tempMana * tempMana) * 100.0f * fuusouCount + 0.5f);
					}
				}
				return true;
			}
			// Reached when the record is missing or IsUseAbility rejects it.
			return false;
		}
		/// <summary>
		/// Acts only when not already guarding. Floating characters enter Guard with sub state None
		/// and no motion, so EndGuard later plays no end motion for them.
		/// </summary>
		public void StartGuard()
		{
			if (State != BattleActor.StateType.Guard)
			{
				chara.OnSetStopDirection(Vector3.zero);
				State = BattleActor.StateType.Guard;
				if (!chara.CheckFlag(Character.Flag.Float))
				{
					PlayMotion("b_guard1_0");
					m_guardSubState = BattleActor.GuardSubStateType.Start;
				}
				else
				{
					m_guardSubState = BattleActor.GuardSubStateType.None;
				}
				BattleManager.Instance.HideGuardFairy();
			}
		}
		/// <summary>
		/// Plays the end motion only from Start or Loop, so repeated calls after End do nothing.
		/// </summary>
		public void EndGuard(bool force = false)
		{
			if (State == BattleActor.StateType.Guard)
			{
				if (m_guardSubState == BattleActor.GuardSubStateType.Start ||
					m_guardSubState == BattleActor.GuardSubStateType.Loop)
				{
					PlayEndGuardMotion();
					m_guardSubState = BattleActor.GuardSubStateType.End;
				}
			}
		}
		/// <summary>
		/// Uses b_guard1_3 while ChainNum is non-zero and b_guard1_2 otherwise; interpFrame is
		/// passed on unchanged, with -1 by default.
		/// </summary>
		public void PlayEndGuardMotion(int interpFrame = -1)
		{
			MotionController.PlayArg arg = new MotionController.PlayArg();
			arg.interpFrame = interpFrame;
			if (BattleManager.Instance.ChainNum != 0)
			{
				arg.name = "b_guard1_3";
			}
			else
			{
				arg.name = "b_guard1_2";
			}
			PlayMotion(arg);
		}
		public int Power
		{
			get { return m_power; }
			set { m_power = value; }
		}
		/// <summary>
		/// m_enemyIndex -1 marks a non-enemy actor.
		/// </summary>
		public bool IsEnemy()
		{
			return m_enemyIndex != -1;
		}
		/// <summary>
		/// A non-zero changed bit set replaces the base set; 0 means no change is in force.
		/// </summary>
		public ushort GetElementAttributeBit()
		{
			if (m_changeElementAttributeBit != 0)
			{
				return m_changeElementAttributeBit;
			}
			return m_elementAttributeBit;
		}
		public ushort ElementAttributeBit
		{
			get { return m_elementAttributeBit; }
			set { m_elementAttributeBit = value; }
		}
		public ushort ChangeElementAttributeBit
		{
			get { return m_changeElementAttributeBit; }
			set { m_changeElementAttributeBit = value; }
		}
		public ushort AbsorbAttributeBit
		{
			get { return m_absorbAttributeBit; }
			set { m_absorbAttributeBit = value; }
		}
		/// <summary>
		/// Compared with card job types when UsePlayerAbility works out jobMatch.
		/// </summary>
		public Db.Api.JOB_TYPE JobType
		{
			get { return m_jobType; }
			set { m_jobType = value; }
		}
		public BattleAi Ai
		{
			get { return m_ai; }
		}
		/// <summary>
		/// Returns -1 when chara is missing or destroyed, using the Unity object truth test.
		/// </summary>
		public int GroundTriangleIndex
		{
			get
			{
				if (chara)
				{
					return chara.GroundTriangleIndex;
				}
				return -1;
			}
		}
		/// <summary>
		/// Returns null in the same case.
		/// </summary>
		public GameObject GroundGameObject
		{
			get
			{
				if (chara)
				{
					return chara.GroundGameObject;
				}
				return null;
			}
		}
		/// <summary>
		/// 1 is resident effects, 2 this character's unit text, 3 the weapon's unit text, 5 to 7
		/// three ability record fields, and 8 the mapset block name when the region has a record.
		/// Category 4 creates the action effect at once and leaves outResName empty, as do unknown
		/// categories. outSubResName is always the placeholder-substituted input.
		/// </summary>
		public void GetEffectResource(out string outResName, out string outSubResName, int category, string inSubResName, string abilityId, Vector3 pos, GameObject bindGameObject = null)
		{
			outResName = string.Empty;
			outSubResName = ReplaceResourceName(inSubResName, abilityId);
			if (category == 1)
			{
				outResName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty);
			}
			else if (category == 2)
			{
				UnitSheet2.UnitRecord db = UnitSheet2.Find(chara.spec);
				if (db != null)
				{
					outResName = db.GetText11();
				}
			}
			else if (category == 3)
			{
				UnitSheet2.UnitRecord db = UnitSheet2.Find(GetWeaponCharaSpec());
				if (db != null)
				{
					outResName = db.GetText11();
				}
			}
			else if (category == 4)
			{
				CreateActionEffect(outSubResName, abilityId, pos, bindGameObject);
			}
			else if (category == 5)
			{
				RecordSheet18.Record ab = RecordSheet18.Find(abilityId);
				if (ab != null)
				{
					outResName = ab.GetTextValue02();
				}
			}

			else if (category == 6)
			{
				RecordSheet18.Record ab = RecordSheet18.Find(abilityId);
				if (ab != null)
				{
					outResName = ab.GetTextValue03();
				}
			}

			else if (category == 7)
			{
				RecordSheet18.Record ab = RecordSheet18.Find(abilityId);
				if (ab != null)
				{
					outResName = ab.GetTextValue04();
				}
			}
			else if (category == 8)
			{
				SheetData2.DataRecord map = SheetData2.Find(Db.Api.GetRegionName());
				if (map != null)
				{
					outResName = Field.Api.GetCurrentMapsetEffectBlockName();
				}
			}
		}

		/// <summary>
		/// Replaces every "WEAPON" with the weapon spec when it is non-empty, else leaves it. Every
		/// "ABILITY" becomes abilityId, or m_abilityId when abilityId is null or empty. E.g.
		/// "ef_WEAPON_ABILITY" with spec "w01" and id "a02" gives "ef_w01_a02". name must not be
		/// null.
		/// </summary>
		public string ReplaceResourceName(string name, string abilityId)
		{
			if (name.Contains("WEAPON"))
			{
				string weaponSpec = GetWeaponCharaSpec();
				if (!string.IsNullOrEmpty(weaponSpec))
				{
					name = name.Replace("WEAPON", weaponSpec);
				}
			}
			if (name.Contains("ABILITY"))
			{
				if (string.IsNullOrEmpty(abilityId))
				{
					name = name.Replace("ABILITY", m_abilityId);
				}
				else
				{
					name = name.Replace("ABILITY", abilityId);
				}
			}
			return name;
		}
		/// <summary>
		/// Uses the same category scheme as GetEffectResource, but resolves through Sound.Api from
		/// GetText24, GetTextValue05 to 07 and the map record's GetTextB; the region case is 9, not
		/// 8. Category 4 creates the action effect from the raw inName and leaves both names empty.
		/// For 5 to 7 and 9, both names stay empty when the record is missing, while 2 and 3 still
		/// pass inName through.
		/// </summary>
		public void GetSoundResource(out string outResName, out string outName, int category, string inName, string abilityId, Vector3 pos, GameObject bindGameObject = null)
		{
			outResName = string.Empty;
			outName = string.Empty;
			if (category == 1)
			{
				outResName = Sound.Api.GetSoundResourceName("Resident");
				outName = inName;
			}
			else if (category == 2)
			{
				UnitSheet2.UnitRecord db = UnitSheet2.Find(chara.spec);
				if (db != null)
				{
					outResName = Ixrelin.Sound.Api.GetSoundResourceName(db.GetText24());
				}
				outName = inName;
			}
			else if (category == 3)
			{
				UnitSheet2.UnitRecord db = UnitSheet2.Find(GetWeaponCharaSpec());
				if (db != null)
				{
					outResName = Ixrelin.Sound.Api.GetSoundResourceName(db.GetText24());
				}
				outName = inName;
			}
			else if (category == 4)
			{
				CreateActionEffect(inName, abilityId, pos, bindGameObject);
			}
			else if (category == 5)
			{
				RecordSheet18.Record ab = RecordSheet18.Find(abilityId);
				if (ab != null)
				{
					outResName = Sound.Api.GetSoundResourceName(ab.GetTextValue05());
					outName = inName;
				}
			}

			else if (category == 6)
			{
				RecordSheet18.Record ab = RecordSheet18.Find(abilityId);
				if (ab != null)
				{
					outResName = Sound.Api.GetSoundResourceName(ab.GetTextValue06());
					outName = inName;
				}
			}

			else if (category == 7)
			{
				RecordSheet18.Record ab = RecordSheet18.Find(abilityId);
				if (ab != null)
				{
					outResName = Sound.Api.GetSoundResourceName(ab.GetTextValue07());
					outName = inName;
				}
			}
			else if (category == 9)
			{
				SheetData2.DataRecord map = SheetData2.Find(Db.Api.GetRegionName());
				if (map != null)
				{
					outResName = Ixrelin.Sound.Api.GetSoundResourceName(map.GetTextB());
					outName = inName;
				}
			}
		}
		/// <summary>
		/// Runs when not idle, when forced, or to leave an idle turn. With a reserved action and
		/// actions left, it sets Idle and calls ProcReserveAction, without playing the idle motion
		/// or enabling the target button. Otherwise the idle motion plays, and a solo player gets
		/// the target button back.
		/// </summary>
		public void SetStateIdle(bool force = false, int startFrame = 0, int interpFrame = -1)
		{
			// 強制指定、あるいはIdle状態ではないときだけセット
			if (State != StateType.Idle || force ||
				(State == StateType.Idle && m_idleSubState == IdleSubStateType.Turn))
			{
				if (m_reserveAction != ReserveActionType.None && m_actionNum > 0)
				{
					State = StateType.Idle;
					m_idleSubState = IdleSubStateType.None;

					ProcReserveAction();
				}
				else
				{
					PlayIdleMotion(startFrame, interpFrame);
					// モーションを再生してからステートを切り替え
					State = StateType.Idle;
					m_idleSubState = IdleSubStateType.None;
					if (!Ixrelin.App.Api.IsPartyMode() && IsPlayer())
					{
						Gui.Api.SetBattleTargetButtonEnable(true);
					}
				}
			}
		}
		/// <summary>
		/// A set m_idleMotionName overrides b_idle1 and skips the weak motions. The current motion
		/// name is cut after its last '/' so it compares with bare names, and a motion already
		/// playing is not restarted.
		/// </summary>
		void PlayIdleMotion(int startFrame=0, int interpFrame=-1)
		{
			string idleMotionName;
			if (string.IsNullOrEmpty(m_idleMotionName))
			{
				idleMotionName = "b_idle1";
			}
			else
			{
				idleMotionName = m_idleMotionName;
			}
			string currentMotionName = chara.GetMotionPlayName(0);
			int index = currentMotionName.LastIndexOf('/');
			if (index != -1)
			{
				currentMotionName = currentMotionName.Substring(index + 1);
			}
			MotionController.PlayArg arg = new MotionController.PlayArg();
			arg.startFrame = startFrame;
			arg.interpFrame = interpFrame;
			// Broken non-player actors loop b_dead1_1 (player-style motions) or b_fatal1_1, and
			// fall back to idle if that fails.
			if (m_breakState == BreakStateType.Break && !IsPlayer())
			{
				if (IsUsePlayerMotion())
				{
					arg.name = "b_dead1_1";
				}
				else
				{
					arg.name = "b_fatal1_1";
				}
				if (currentMotionName != arg.name && !PlayMotion(arg))
				{
					arg.name = idleMotionName;
					PlayMotion(arg);
				}
			}
			else if (string.IsNullOrEmpty(m_idleMotionName))
			{
				// NearBegin plays b_weak1_0 and returns. If it cannot play, the state drops to
				// NearIdle and b_weak1_1 is tried. If b_weak1_0 is already playing, NearBegin
				// falls through to the plain idle motion.
				if (m_breakState == BreakStateType.NearBegin)
				{
					arg.name = "b_weak1_0";
					if (currentMotionName != arg.name)
					{
						if (PlayMotion(arg))
						{
							return;
						}
						else
						{
							m_breakState = BreakStateType.NearIdle;
						}
					}
				}
				if (m_breakState == BreakStateType.NearIdle)
				{
					arg.name = "b_weak1_1";
					if (currentMotionName != arg.name && !PlayMotion(arg))
					{
						arg.name = idleMotionName;
						PlayMotion(arg);
					}
				}
				else
				{
					arg.name = idleMotionName;
					if (currentMotionName != arg.name)
					{
						PlayMotion(arg);
					}
				}
			}
			else
			{
				arg.name = idleMotionName;
				if (currentMotionName != arg.name)
				{
					PlayMotion(arg);
				}
			}
		}
		/// <summary>
		/// True only with a living target, at least one action left, and the actor idle or the
		/// manager waiting for input.
		/// </summary>
		public bool IsPlayerInput()
		{
			if (m_targetActor != null && !m_targetActor.IsDead() && m_actionNum > 0)
			{
				if (State == BattleActor.StateType.Idle || BattleManager.Instance.IsInputWaiting())
				{
					return true;
				}
			}
			return false;
		}
	}
}
