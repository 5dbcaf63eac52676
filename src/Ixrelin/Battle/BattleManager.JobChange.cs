/*
 * Swaps the player between two job actors during battle and carries their state across, and adds
 * helpers for enemy targeting, card loading and first-call warm-up. The Current_Job parameter
 * decides which actor is shown: when it is nonzero the sub-name actor is in front, and when it is
 * 0 the main-name actor is. A job's deck is the current card deck index, and the other job's deck
 * is that index plus 12. ProcChangeJob hides the outgoing actor and shows the incoming one. It
 * moves filtered status effects, mana, HP ratio, gauge ratio and target to the incoming actor,
 * then swaps m_playerActor and m_playerActorSub. With loadData true it only restores visibility,
 * references, enemy targets and the back-job ring; it does not toggle the parameter, carry values
 * across, refresh the GUI, or play effects and sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using DataSheet = Ixrelin.DataSheet;
using Common = Ixrelin.Common;
using Db = Ixrelin.Db;
using App = Ixrelin.App;
using Network = Ixrelin.Network;
using Gui = Ixrelin.Gui;
using Party = Ixrelin.Party;
using EffectDefs = Ixrelin.Effect.Constants;
using Comp = Ixrelin.Field.ExtensionElementIdDefinition.Index;
using Field = Ixrelin.Field;
using Sound = Ixrelin.Sound;

namespace Ixrelin.Battle
{
	/// <summary>
	/// バトルマネージャ.
	/// </summary>
	public partial class BattleManager : Zone.BackgroundLoader, System.IDisposable, IManager
	{
		/// <summary>
		/// 初回に動くのが重いメソッドを起動時にキャッシュさせる.
		/// </summary>
		public void CreateMethodCache()
		{
			// Each call passes empty, null, zero or None values and discards any result, so any
			// callee added here must accept such inputs.
			Api.GetRandomUnsignedInteger();
			Api.GetRandomSingleFloat();
			CreateDamageSource("", null, null, Vector3.zero, null, false, false);
			m_damageSourceManager.CreateMethodCache();
			m_manaObjectManager.CreateMethodCache();
			CreateMana(null, Vector3.zero, 0, false, 0, 0);
			UpdateManaGui();
			OnPlayerHit(false, false, false);
			BattleUtility.AddMissionCount(MissionCountType.None, 0);
			BattleUtility.AddBattleScore(0);
			GetScoreTurnNum();
			AddTotalTakeDamage(null, 0);
			{
				BattleDamage.HitArg arg = new BattleDamage.HitArg();
				BattleDamage.OnHit(arg);
				BattleDamage.ProcElementAbilitySkill(null, null, Vector3.zero);
			}
			{
				// A throwaway actor that exists only so its members can be called once; it is not
				// kept after this block.
				BattleActor chara = new BattleActor();
				// One variable receives every out parameter below because only the call matters,
				// not the values.
				bool bUnique;
				chara.OnHit(out bUnique, false, false);
				chara.OnDamage(out bUnique, out bUnique, out bUnique, null, null);
				chara.IsActionTargetValidHitFirst(null);
				int iValue = 0;
				chara.ProcStatusEffectShield(ref iValue);
				chara.GetStatusEffectValue(BattleStatusEffect.ProcType.None);
				chara.GetUseCardAbilitySkillNum(Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_NONE);
				chara.IsUseCardAbilitySkill(Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_NONE);
				chara.IsBreakDamage();
				string strDummy0 = chara.JobAbilityId;
				// The self-assignment runs both the getter and the setter of the property.
				chara.ActionFlagBit = chara.ActionFlagBit;
				chara.CalcBreakDamage(ref iValue, ref iValue, 0, null, false);
				chara.UpdateBreakState();
				chara.AddHp(0);
				chara.PlayMotion("");
				chara.UpdateCardAbilityManaGui();
				chara.ActionFlagBit = chara.ActionFlagBit;
				chara.GetEffectResource(out strDummy0, out strDummy0, 0, "", "", Vector3.zero, null);
				chara.GetSoundResource(out strDummy0, out strDummy0, 0, "", "", Vector3.zero, null);
			}
			{
				BattleAi dtmy = new BattleAi("", null);
				dtmy.OnBehavior(BattleAiData.Pattern.TimingType.DamageHit, "");
				DataSheet.RecordSheet11.Find("");
				// Only the first record is touched, because the unconditional break below ends the
				// loop after one pass; an empty sheet skips the body.
				foreach (DataSheet.RecordSheet11.Record dummy in DataSheet.RecordSheet11.GetRecords())
				{
					if (dummy != null)
					{
						dummy.GetValue01();
						dummy.GetValue02();
						dummy.GetValue03();
						dummy.GetValue04();
						dummy.GetValue05();
						dummy.GetValue06();
						dummy.GetValue07();
						dummy.GetValue08();
						dummy.GetValue09();
						dummy.GetValue10();
						dummy.GetValue11();
						dummy.GetValue12();
						dummy.GetValue13();
						dummy.GetValue14();
						dummy.GetValue15();
						dummy.GetValue16();
						dummy.GetValue17();
						dummy.GetValue18();
						dummy.GetValue19();
						dummy.GetValue20();
						dummy.GetValue21();
						dummy.GetValue22();
						dummy.GetValue23();
						dummy.GetValue24();
						dummy.GetValue25();
						dummy.GetValue26();
						dummy.GetValue27();
						dummy.GetValue28();
						dummy.GetValue29();
						dummy.GetValue30();
						dummy.GetValue31();
						dummy.GetValue32();
						dummy.GetValue33();
						dummy.GetValue34();
						dummy.GetValue35();
						dummy.GetValue36();
						dummy.GetValue37();
						dummy.GetValue38();
						dummy.GetValue39();
						dummy.GetValue40();
						dummy.GetValue41();
						dummy.GetValue42();
						dummy.GetValue43();
						dummy.GetValue44();
						dummy.GetValue45();
						dummy.GetValue46();
						dummy.GetValue47();
						dummy.GetValue48();
						dummy.GetValue49();
						dummy.GetValue50();
						dummy.GetValue51();
						dummy.GetValue52();
						dummy.GetValue53();
						dummy.GetValue54();
						dummy.GetValue55();
						dummy.GetValue56();
						dummy.GetValue57();
						dummy.GetValue58();
						dummy.GetValue59();
						dummy.GetValue60();
						dummy.GetValue61();
						dummy.GetValue62();
						dummy.GetValue63();
						dummy.GetValue64();
						dummy.GetValue65();
						dummy.GetValue66();
						dummy.GetValue67();
						dummy.GetValue68();
						dummy.GetValue69();
						dummy.GetValue70();
						dummy.GetValue71();
						dummy.GetValue72();
						dummy.GetValue73();
						dummy.GetValue74();
						dummy.GetValue75();
						dummy.GetValue76();
						dummy.GetValue77();
						dummy.GetValue78();
						dummy.GetValue79();
					}
					// Leaves after the first record whether or not it was null.
					break;
				}
				foreach (DataSheet.RecordSheet3.Record dummy in DataSheet.RecordSheet3.GetRecords())
				{
					if (dummy != null)
					{
						dummy.GetByteValue01();
						dummy.GetTextValue02();
					}
					break;
				}
				OnTutorialTrigger(BattleTutorialManager.TriggerType.EnemyBroken);
				Db.Api.GetDropElementCountTable();
				Db.Api.GetDropElementTypeTable();
			}
			Gui.Api.SetBattleCardAbilityElementCount(0, 0, 0, 0);
			// The self-assignment runs both the getter and the setter of ChainNum.
			ChainNum = ChainNum;
		}

		/// <summary>
		/// チェーンステップの基準方向.
		/// </summary>
		public Vector3 GetBackStepBaseDir()
		{
			// Chaos battles reverse the base direction, so the back step points along the opposite
			// axis.
			return ChaosBattle ? Vector3.back : Vector3.forward;
		}

		public int GetEnemyAiCommonCounter(int index)
		{
			// The index is not range-checked here, so an index outside the counter array throws.
			return m_enemyAiCommonCounters[index];
		}

		public void SetEnemyAiCommonCounter(int index, int value)
		{
			// The value is narrowed to short, so values outside -32768..32767 wrap; for example
			// 40000 is stored as -25536.
			m_enemyAiCommonCounters[index] = (short)value;
		}

		/// <summary>
		/// 職業チェンジまでの交代ターン数.
		/// </summary>
		public byte PlayerJobChangeChargeTurn
		{
			get
			{
				return m_playerJobChangeChargeTurn;
			}
			set
			{
				// In party mode the GUI is never touched; in solo mode it is touched only when the
				// value actually changes and a battle menu exists.
				if(App.Api.IsPartyMode() == false)
				{
					if(m_playerJobChangeChargeTurn != value)
					{
						if(GuiBattleMenu.Instance != null)
							GuiBattleMenu.Instance.SetJobChangeChargeTurn(value, false);
					}
				}
				// The backing field is written in every case, including party mode and unchanged
				// values.
				m_playerJobChangeChargeTurn = value;
			}
		}

		/// <summary>
		/// 職業チェンジ交代によって発生する敵からのタゲチェンで生き残る確率.
		/// 10%単位.
		/// </summary>
		public byte PlayerJobChangeThroughTurn
		{
			get
			{
				return m_playerJobChangeThroughTurn;
			}

			// Plain store with no range check and no GUI update.
			set
			{
				m_playerJobChangeThroughTurn = value;
			}
		}

		/// <summary>
		/// 職業チェンジ処理.
		/// </summary>
		public void ProcChangeJob(bool loadData = false)
		{
			// Only a real switch flips the parameter: 0 becomes 1 and any nonzero value becomes 0.
			// On load the stored value is taken as already correct.
			if(loadData == false)
			{
				// パラメータ変更.
				Db.Api.SetParameter(Db.DbManager.ParameterType.Current_Job, (Db.Api.GetParameter(Db.DbManager.ParameterType.Current_Job) == 0) ? 1 : 0);
			}
			
			// 現在プレイヤーアクター設定.
			BattleActor actor;
			BattleActor actorSub;
			// Read after the flip: "actor" is always the outgoing front actor and "actorSub" is
			// the incoming one, so nonzero selects the main-name actor to hide.
			if(Db.Api.GetParameter(Db.DbManager.ParameterType.Current_Job) != 0)
			{
				actor = FindActor(GetBattlePlayerName());
				actorSub = FindActor(GetBattlePlayerSubName());
			}
			else
			{
				actor = FindActor(GetBattlePlayerSubName());
				actorSub = FindActor(GetBattlePlayerName());
			}
			
			// 表のプレイヤー非表示.
			actor.chara.OnSetActive(false);
			// The order is mirrored: the outgoing actor is notified before its object is disabled,
			// and the incoming object is enabled before it is notified.
			actor.chara.gameObject.SetActive(false);

			// 裏のプレイヤー表示.
			actorSub.chara.gameObject.SetActive(true);
			actorSub.chara.OnSetActive(true);

			if(loadData == false)
			{
				// 状態異常変更.
				// 組み替えられる四属性の状態異常だけ消し、それ以外は保持する.
				ElementAttributeType[] subJobUseAttributes = BattleUtility.GetJobUseAttributeArray(actorSub.Deck, false);
				// Each row is one effect entry with four columns; column 0 is the id looked up in
				// UnitSheet.
				int[,] aryStatus = actor.GetStatusEffectEntries();
				// One slot per source row; a row skipped by the filter stays null in this jagged
				// array.
				int[][] aryStatusNew = new int[aryStatus.GetLength(0)][];
				for(int i = 0; i < aryStatusNew.GetLength(0); i++)
				{
					// The record's intellect and armor fields are read as the entry's two proc
					// types. An id with no record is copied over unchanged.
					DataSheet.UnitSheet.UnitRecord datasheet = DataSheet.UnitSheet.Find(aryStatus[i, 0].ToString());
					if(datasheet != null)
					{
						BattleStatusEffect.ProcType[] procType = new BattleStatusEffect.ProcType[2] {(BattleStatusEffect.ProcType)datasheet.GetIntellect(), (BattleStatusEffect.ProcType)datasheet.GetArmor()};
						bool[] isForceOrDeforceStatusEffect = new bool[2]{BattleUtility.IsStatusEffectProcForce(procType[0]) || BattleUtility.IsStatusEffectProcDeforce(procType[0]),
																		  BattleUtility.IsStatusEffectProcForce(procType[1]) || BattleUtility.IsStatusEffectProcDeforce(procType[1])};
						// An entry with no force or deforce proc type is copied over unchanged;
						// only force/deforce entries go through the element check.
						if(isForceOrDeforceStatusEffect[0] || isForceOrDeforceStatusEffect[1])
						{
							bool isForceOrDeforceStatusEffectFourElements = false;
							for(int j = 0; j < 2; j++)
							{
								if(isForceOrDeforceStatusEffect[j])
								{
									BattleStatusEffect.ProcType type = procType[j];
									ElementAttributeType elementAttriute = ElementAttributeType.None;
									// The proc type becomes an element by its offset from the
									// first type of its range, so ContinuousDamageFire+2 or
									// DebuffFire+2 both give attribute value 2. Types outside both
									// ranges stay None.
									if((BattleStatusEffect.ProcType.ContinuousDamageFire <= type) && (type <= BattleStatusEffect.ProcType.ForceDamageArmored))
									{
										elementAttriute = (ElementAttributeType)(type - BattleStatusEffect.ProcType.ContinuousDamageFire);
									}
									else if((BattleStatusEffect.ProcType.DebuffFire <= type) && (type <= BattleStatusEffect.ProcType.DebuffTimeSpeedEtherTelescopic))
									{
										elementAttriute = (ElementAttributeType)(type - BattleStatusEffect.ProcType.DebuffFire);
									}
										
									// The entry is kept if either of its force/deforce proc types
									// maps to an attribute in the incoming job's list.
									for(int k = 0; k < subJobUseAttributes.Length; k++)
									{
										if(subJobUseAttributes[k] == elementAttriute)
										{
											isForceOrDeforceStatusEffectFourElements = true;
											break;
										}
									}
								}
							}
							// Skipping leaves this row null, which drops the effect from the
							// incoming actor.
							if(isForceOrDeforceStatusEffectFourElements == false)
								continue;
						}
					}
					// Surviving rows copy all four columns unchanged.
					aryStatusNew[i] = new int[4];
					aryStatusNew[i][0] = aryStatus[i, 0];
					aryStatusNew[i][1] = aryStatus[i, 1];
					aryStatusNew[i][2] = aryStatus[i, 2];
					aryStatusNew[i][3] = aryStatus[i, 3];
				}
				// The outgoing actor loses all entries, and the incoming actor receives the
				// filtered array, null rows included.
				actor.ClearStatusEffectEntries();
				actorSub.SetStatusEffectEntries(aryStatusNew);

				// マナ切り替え.
				actor.TransferMana(actorSub);

				// 四属性の概念変更.
				int enableDeck;
				int disableDeck;
				// Mirrors the actor choice above: when Current_Job is nonzero the +12 deck is
				// enabled and the base deck is disabled, and the reverse when it is 0.
				if(Db.Api.GetParameter(Db.DbManager.ParameterType.Current_Job) != 0)
				{
					disableDeck = Db.Api.GetCurrentCardDeck();
					enableDeck = Db.Api.GetCurrentCardDeck() + 12;
				}
				else
				{
					disableDeck = Db.Api.GetCurrentCardDeck() + 12;
					enableDeck = Db.Api.GetCurrentCardDeck();
				}
				ElementAttributeType[] enableAttributes = BattleUtility.GetJobUseAttributeArray(enableDeck, false);
				ElementAttributeType[] disableAttributes = BattleUtility.GetJobUseAttributeArray(disableDeck, false);
				// Collects the enabled deck's attributes that the disabled deck lacks. For
				// example, enabled A,B,C,D against disabled A,B,E,F gives C,D.
				List<ElementAttributeType> forceElement = new List<ElementAttributeType>();
				foreach(ElementAttributeType elem in enableAttributes)
				{
					bool bFound = false;
					foreach(ElementAttributeType elem2 in disableAttributes)
					{
						if(elem == elem2)
						{
							bFound = true;
							break;
						}
					}
					if(bFound == false)
						forceElement.Add(elem);
				}
				// Mana is converted only when the new job brings at least one new attribute.
				if(forceElement.Count > 0)
				{
					// Checks the circuit-balance auto abilities in attribute order from 0 through
					// Time; only the first one found converts mana, and the GUI is refreshed once.
					for(int i = 0; i <= (int)ElementAttributeType.Time; i++)
					{
						if(actorSub.IsAutoAbility(Db.DbManager.AutoAbilityType.FourElementsCircuitBalance + (int)i))
						{
							actorSub.ConvertManaElement((ElementAttributeType)i, forceElement);
							UpdateManaGui();
							break;
						}
					}
				}

				// ターン数変更.
				actorSub.ActionNum = actor.ActionNum;

				// HP反映.
				actorSub.chara.transform.position = actor.chara.transform.position;
				// The incoming actor takes over the outgoing actor's position, rotation and facing
				// so the swap happens in place.
				actorSub.chara.transform.rotation = actor.chara.transform.rotation;
				actorSub.chara.OnSetRotDirection(actor.chara.GetRotDirection());
				// HP carries over as a ratio of maximum HP, because the two actors can have
				// different maximums.
				float fHpRate = actor.GetHpRate();
				// Ratios are compared as truncated whole percentages. For example, 0.505 and 0.509
				// both give 50, so the incoming actor's HP is not rescaled.
				if((int)(fHpRate * 100f) != (int)(actorSub.GetHpRate() * 100f))
				{
					// Rounds half up. For example, HpMax 333 at ratio 0.5 gives 166.5 + 0.5 = 167.
					int iHp = (int)(actorSub.HpMax * fHpRate + 0.5f);
					// Keeps the incoming actor alive: HpMax 300 at ratio 0.001 gives 0.8, which
					// truncates to 0 and is raised to 1.
					if(iHp < 1)
						iHp = 1;
					actorSub.SetHp(iHp, false, true);
				}
				else
				{
					// ダメージレートが同じ場合最大HP変更によるHP上書きのみ行う.
					actorSub.SetHp(actorSub.Hp, false, true);
				}

				// ターゲット変更.
				actorSub.TargetActor = actor.TargetActor;

				// ジョブアビリティ変更.
				float fManaRate = (float)actor.ManaUseNum / (float)actor.JobAbilityUseManaUseNum;
				// Job ability gauge fill is carried over as used mana divided by the ability's
				// mana cost, compared again by truncated percent.
				float fManaRateSub = (float)actorSub.ManaUseNum / (float)actorSub.JobAbilityUseManaUseNum;
				if((int)(fManaRate * 100f) != (int)(fManaRateSub * 100f))
				{
					// Rescales the fill to the incoming actor's cost, rounding half up.
					actorSub.ManaUseNum = (int)(actorSub.JobAbilityUseManaUseNum * fManaRate + 0.5f);
					// Stops rounding from making a partial gauge full. For example, 99/100 is
					// 0.99; with a cost of 50 that gives 49.5 + 0.5 = 50, which is then lowered to
					// 49.
					if((fManaRate < 1f) && (actorSub.ManaUseNum == actorSub.JobAbilityUseManaUseNum))
						actorSub.ManaUseNum--;
				}
				// Redraws the gauge even when the percentages matched and nothing was rescaled.
				actorSub.UpdateJobAbilityGauge();

				// ABキャラ属性変更.
				actorSub.PrevUseCardAbilityAttribute = actor.PrevUseCardAbilityAttribute;

				// エーテルパウダーターン変更.
				actorSub.CardAbilityInfos[(int)CardAbilityType.EtherPowder].chargeTurn = actor.CardAbilityInfos[(int)CardAbilityType.EtherPowder].chargeTurn;
				// Ether Powder keeps its charge and use count across the switch, so switching jobs
				// cannot reset it.
				actorSub.CardAbilityInfos[(int)CardAbilityType.EtherPowder].useCount = actor.CardAbilityInfos[(int)CardAbilityType.EtherPowder].useCount;

				// 復讐ダメージ加算値をクリア.
				System.Array.Clear(actorSub.RevengeDamages, 0, actorSub.RevengeDamages.Length);
			}

			// 状態設定.
			actorSub.State = actor.State;

			// 輝大剣エフェクト関連.
			actor.SetWeaponEffectLoopOff();
			// The weapon loop effect moves from the outgoing actor to the incoming one, and this
			// also runs on load.
			actorSub.SetEnchantWeaponEffect();

			// カメラ設定.
			m_cameraManager.OnJobChange(actor, actorSub);

			// アクセス用アクター変更.
			m_playerActor = actorSub;
			// From here on m_playerActor is the incoming actor and m_playerActorSub is the one
			// just hidden.
			m_playerActorSub = actor;

			if(loadData == false)
			{
				// 職業チェンジカウント設定.
				int jobChangeNum;
				// The CS1410 auto ability parameter sets the turns until the next switch; going
				// through the property also updates the menu in solo mode.
				m_playerActor.GetAutoAbilityParam(Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1410, out jobChangeNum);
				// Cast to byte, so the parameter is kept in 0..255.
				PlayerJobChangeChargeTurn = (byte)jobChangeNum;

				// 職業チェンジ直後は敵にターンを渡さない.
				if(m_playerActor.ActionNum == 0)
					BattleManager.Instance.OnEnemyNoActionPlayerActionContinue();

				// プレイヤーアクターを開始.
				m_playerActor.State = BattleActor.StateType.Idle;
				// An actor with actions left goes back to idle; otherwise it advances its pad
				// combo and then uses a pad ability if one is usable, or guards.
				if(m_playerActor.ActionNum > 0)
				{
					m_playerActor.SetStateIdle();
				}
				else
				{
					m_playerActor.UpdatePadComboTurn();
					if(m_playerActor.IsUsePadAbility())
						m_playerActor.UsePadAbility();
					else
						m_playerActor.StartGuard();
				}
			}

			// 敵のターゲット変更.
			for(int i = 0; i < m_actorList.Count; i++)
			{
				// Every active enemy is pointed at the new front actor, on load as well as on a
				// live switch.
				BattleActor other = m_actorList[i];
				if(other == null)
					continue;
				if(other.IsEnemy() == false)
					continue;
				if(other.IsActive() == false)
					continue;
				other.TargetActor = m_playerActor;
			}

			if(loadData == false)
			{
				// GUI変更.
				Gui.Api.ShowBattleMenu(m_playerActor.JobType, m_playerActor.GetAbilityButtonInfo(), m_playerActor.GetJobAbilityTextResourceId(), BattleUtility.GetJobUseAttributeArray(m_playerActor.Deck, false), m_playerActor.Hp, m_playerActor.HpMax, m_playerActor.ManaUseNum, m_playerActor.JobAbilityUseManaUseNum, true);
				// The debug free-ability flag shows the job ability gauge as full, overriding the
				// values just sent.
				if(m_debugParameter.freeAbility)
				{
					Gui.Api.SetBattleJobAbilityGaugeValue(1, 1);
				}
				m_playerActor.UpdateCardAbilityTurnCountGui();
				m_playerActor.UpdateStatusEffectGui(false);
				UpdateManaGui();
				m_playerActor.ElementalGauge.Reset();
				m_playerActor.UpdateElementalGaugeGui();
				Gui.Api.SetBattlePlayerActionName("");
				// The job equipment record follows the same flag; nonzero Current_Job requests the
				// second entry.
				DataSheet.HashedSheet.HashedRecord datasheetEquipment = Db.Api.GetEquipmentDatasheetElem(Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, Db.Api.GetParameter(Db.DbManager.ParameterType.Current_Job) == 0 ? false : true);
				if(datasheetEquipment != null)
				{
					ElementAttributeType attribute = ElementAttributeType.None;
					// Takes the first circuit-balance auto ability in attribute order, or None if
					// the actor has none, for the switch banner.
					for(int i = 0; i <= (int)ElementAttributeType.Time; i++)
					{
						if(m_playerActor.IsAutoAbility(Db.DbManager.AutoAbilityType.FourElementsCircuitBalance + i))
						{
							attribute = (ElementAttributeType)i;
							break;
						}
					}
					Gui.Api.ShowBattleJobChange(datasheetEquipment.GetTitle(), attribute);
				}
			}

			// Refreshes the back-job ring in both modes, so it always shows the attributes of the
			// deck not in use.
			UpdateSubJobElementRing();
			
			if(loadData == false)
			{
				// エフェクト生成.
				Effect.Api.CreateInstance(new Effect.Api.CreateInstanceArg(){m_strResourceName = Effect.Api.GetResourceName(EffectDefs.ResourceCategory.Resident, ""), m_strSubResource = "change_001", m_BindActor = m_playerActor.chara.gameObject});
				// The returned sound handle is used only to measure the play length for lip sync.
				int nDummy = m_playerActor.PlayStateSound(Sound.StateSound.StateSoundType.JobChange);
				GameObject actorGameObject = m_playerActor.chara.gameObject;
				if(actorGameObject)
				{
					Motion.FacialController facialController = actorGameObject.GetComponent<Motion.FacialController>();
					if(facialController != null)
					{
						// リップシンクON.
						int iPlayTime = Sound.Api.GetPlayTime(nDummy);
						if(iPlayTime > 0)
						{
							// Lip sync lasts 90% of the voice's millisecond length. For example,
							// 2000 ms gives 1.8 seconds; a length of 0 or less skips lip sync.
							Common.PreciseTime time = new Common.PreciseTime(iPlayTime / 1000f * 0.9f);
							facialController.EnableLipsync = true;
							facialController.StartLipsync(time.GetSecond());
						}
					}
				}
				string strResource = Sound.Api.GetSoundResourceName("Resident");
				Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field_3D, strResource, "system_se_jobchange", 1.0f, 0, 0, m_playerActor.chara.transform.position, null);
				if(m_isJobBgm)
				{
					// BGM変更.
					int jobType = Db.Api.GetCurrentCardDeck();
					// Uses the same +12 deck indexing, so each job picks its own battle BGM with
					// the shared random value.
					if(Db.Api.GetParameter(Db.DbManager.ParameterType.Current_Job) != 0)
						jobType += 12;
					string strBgm = BattleUtility.GetBgmName(jobType, m_bgmRandValue);
					Sound.Api.PlayBgm(Sound.BgmManager.BgmLayer.Bgm_Battle, strBgm, 0, 1.0f);
				}
			}

			// Runs in both modes so the fairy follows the new front actor.
			SetFairyFollowPlayer(true);
		}

		/// <summary>
		/// 対戦の敵全体に状態異常付与.
		/// </summary>
		/// <param name="owner">付与者.</param>
		/// <param name="statusEffectId">状態異常.</param>
		/// <param name="prob">確率.</param>
		/// <param name="turn">ターン数.</param>
		public void AddStatusEffectEnemy(BattleActor owner, int statusEffectId, int prob, int turn)
		{
			for(int i = 0; i < m_actorList.Count; i++)
			{
				BattleActor other = m_actorList[i];
				if(other == null)
					continue;
				if(other.IsEnemy() == false)
					continue;
				if(other.IsActive() == false)
					continue;
				// The roll is 0..99 and the effect applies only when it is below prob. prob 30
				// hits on rolls 0..29; 100 or more always hits; 0 or less never does. Each enemy
				// rolls separately.
				if(prob <= (Api.GetRandomUnsignedInteger() % 100))
					continue;
				Gui.Constants.PopupStatusKind kind;
				Gui.Constants.PopupStatusEffect statusEffect;
				string strPopupMessage;
				BattleUtility.AddStatusEffect(out kind, out statusEffect, out strPopupMessage, owner, other, statusEffectId, turn, BattleStatusEffect.StateType.Normal);
				if(string.IsNullOrEmpty(strPopupMessage) == false)
				{
					// The popup anchors at the magic guard element of the enemy's model, or at the
					// model's own transform if that element is missing.
					Transform parentTransform = other.chara.GetElementIdTransform(Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.MAGIC_GUARD));
					if(parentTransform == false)
						parentTransform = other.chara.transform;
					// Each axis gets a separate random offset, scaled by 100 and shifted by -50,
					// so stacked popups do not overlap exactly.
					Vector2 posRand = new Vector2(Common.Random.GetInstance().GetSingleFloat() * 100f - 50f, Common.Random.GetInstance().GetSingleFloat() * 100f - 50f);
					Gui.Api.AddStatusPopup(kind, statusEffect, strPopupMessage, parentTransform, posRand);
					Gui.Api.ShowPopup();
				}
				// The enemy's status icons refresh after every successful roll, popup or not.
				other.UpdateStatusEffectGui(false);
			}
		}

		/// <summary>
		/// ブレイクエフェクト作成.
		/// </summary>
		public void CreateBreakEffect()
		{
			// The previous break effect is destroyed first, so the stored handle refers to one
			// instance at a time.
			Effect.Api.DestroyEffect(m_breakEffectHandle);
			Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
			arg.m_strResourceName = Effect.Api.GetResourceName(EffectDefs.ResourceCategory.Resident, "");
			arg.m_strSubResource = "break_fil_001";
			m_breakEffectHandle = Effect.Api.CreateInstance(arg);
		}

		/// <summary>
		/// プレイヤーのカード読み込み.
		/// </summary>
		private void LoadPlayerCardResources()
		{
			// アクター設定.
			BattleActor actor = FindActor(GetBattlePlayerName());
			
			// 所持カード読み込みのリクエスト.
			LoadCardResource(actor);
			// In party mode only each member's job card is requested. In solo mode the front
			// actor's held cards and job card are loaded, plus the sub actor's when it exists.
			if(App.Api.IsPartyMode() == true)
			{
				for(int i = 0; i < m_multiBattleActorList.Count; i++)
				{
					// The card number is the job card name after its first three characters;
					// int.Parse throws if the rest is not an integer.
					if(m_multiBattleActorList[i] != null && m_multiBattleActorList[i].ElementJobCard != null)
						Ixrelin.Gui.GuiManager.Instance.cardManager.LoadRequest(int.Parse(m_multiBattleActorList[i].ElementJobCard.GetName().Substring(3)));
				}

			}
			else
			{
				// No null check here, so solo mode needs the front actor and its job card to
				// exist.
				Ixrelin.Gui.GuiManager.Instance.cardManager.LoadRequest(int.Parse(actor.ElementJobCard.GetName().Substring(3)));

				// アクター設定.
				BattleActor actorSub = FindActor(GetBattlePlayerSubName());
				if (actorSub != null)
				{
					LoadCardResource(actorSub);

					// 所持カード読み込みのリクエスト.
					Ixrelin.Gui.GuiManager.Instance.cardManager.LoadRequest(int.Parse(actorSub.ElementJobCard.GetName().Substring(3)));
				}
			}
		}

		/// <summary>
		/// カード読み込み.
		/// </summary>
		private void LoadCardResource(BattleActor actor)
		{
			// A null actor is skipped without error.
			if (actor != null)
			{
				// カード.
				for (int i = 0; i < actor.CardAbilityInfos.Length; i++)
				{
					// Empty or null icon names are skipped; others are parsed from the fourth
					// character on, like job card names.
					if (string.IsNullOrEmpty(actor.CardAbilityInfos[i].cardIconName) == false)
					{
						Ixrelin.Gui.GuiManager.Instance.cardManager.LoadRequest(int.Parse(actor.CardAbilityInfos[i].cardIconName.Substring(3)));
					}
				}
			}
		}

		/// <summary>
		/// 裏の職業発動属性リング更新.
		/// </summary>
		private void UpdateSubJobElementRing()
		{
			// Returns without work when no battle menu exists.
			if(GuiBattleMenu.Instance == null)
				return;
			
			// 発動属性.
			ElementAttributeType[] subJobUseAttributes;
			// Picks the deck that ProcChangeJob treats as disabled, so the ring shows the back
			// job: the base deck when Current_Job is nonzero, the +12 deck otherwise.
			if(Db.Api.GetParameter(Db.DbManager.ParameterType.Current_Job) != 0)
			{
				subJobUseAttributes = BattleUtility.GetJobUseAttributeArray(Db.Api.GetCurrentCardDeck(), false);
			}
			else
			{
				subJobUseAttributes = BattleUtility.GetJobUseAttributeArray(Db.Api.GetCurrentCardDeck() + 12, false);
			}
			
			// Guiにデッキ四属性のセット.
			GuiBattleMenu.Instance.SetSubJobElementalGauge(subJobUseAttributes);
		}

		/// <summary>
		/// 敵のターゲットアクター取得.
		/// </summary>
		/// <returns>ターゲットアクター.</returns>
		public BattleActor GetEnemyTargetActor(BattleActor actor)
		{
			BattleActor targetActor = null;

			if(App.Api.IsPartyMode() == true)
			{
				// -1 means the enemy has no provoke target; any other value is used directly as an
				// index into the party list.
				int iPartnerParam = actor.GetStatusEffectProvokeParam();
				if(iPartnerParam != -1)
				{
					targetActor = m_multiBattleActorList[iPartnerParam];
				}
				else
				{
					List<BattleActor> aryTarget = new List<BattleActor>();
					List<BattleActor> aryTargetWithBit = new List<BattleActor>();
					for(int i = 0; i < m_multiBattleActorList.Count; i++)
					{
						if(m_multiBattleActorList[i].IsActive() == false)
							continue;
						// One bit per party slot marks members this enemy has already targeted.
						// For example, mask 0b0101 excludes slots 0 and 2. Every active member
						// still goes into the fallback list.
						if(((1 << m_multiBattleActorList[i].PartySlot) & actor.EnemyTargetIndexBit) == 0)
							aryTarget.Add(m_multiBattleActorList[i]);
						aryTargetWithBit.Add(m_multiBattleActorList[i]);
					}
					// When every active member's bit is set, the mask is cleared and all active
					// members become eligible again.
					if(aryTarget.Count == 0)
					{
						// ターゲットビットが全員分立っている場合は、全員を対象に選ぶ.
						actor.EnemyTargetIndexBit = 0;
						aryTarget = aryTargetWithBit;
					}

					if(0 < aryTarget.Count)
					{
						// Chooses uniformly, apart from modulo bias, from the eligible members.
						int targetIndex = (int)(GetRandomUnsignedInteger() % aryTarget.Count);
						targetActor = aryTarget[targetIndex];
					}
					else
					{
						// 全滅している場合は、プレイヤーをセットして抜ける.
						// (プレイヤーが全滅でない場合、ターゲットを補正する必要がある)
						targetActor = Instance.GetPlayerActor();
					}
				}
			}
			else
			{
				// Outside party mode enemies always target the player actor.
				targetActor = Instance.GetPlayerActor();
			}

			return targetActor;
		}

		/// <summary>
		/// 全体攻撃時の敵のターゲットアクター取得.
		/// </summary>
		/// <returns>ターゲットアクター.</returns>
		public BattleActor GetEnemyTargetActorAttackAll()
		{
			BattleActor targetActor = null;

			// Needs more than two members in the list and then more than two active ones;
			// otherwise the method returns null.
			if(App.Api.IsPartyMode() == true && m_multiBattleActorList.Count > 2)
			{
				List<BattleActor> aryTarget = new List<BattleActor>();
				for(int i = 0; i < m_multiBattleActorList.Count; i++)
				{
					if(m_multiBattleActorList[i].IsActive() == false)
						continue;
					aryTarget.Add(m_multiBattleActorList[i]);
				}

				if(2 < aryTarget.Count)
				{
					// For each target, stores its two smallest distances to the other targets,
					// starting at float.MaxValue.
					float[,] aryDist = new float[aryTarget.Count, 2];
					Vector3[] arySetVec = new Vector3[aryTarget.Count];

					for (int i = 0; i < aryTarget.Count; i++)
					{
						aryDist[i, 0] = float.MaxValue;
						aryDist[i, 1] = float.MaxValue;
						arySetVec[i] = aryTarget[i].chara.transform.position;
						// Height is ignored, so distances are measured on the ground plane.
						arySetVec[i].y = 0f;
					}

					for (int i = 0; i < aryTarget.Count - 1; i++)
					{
						for (int j = i + 1; j < aryTarget.Count; j++)
						{
							float fDist = Vector3.Distance(arySetVec[i], arySetVec[j]);
							int[] aryArrayIndex = new int[] { i, j };
							// Each pair distance is inserted into both actors' two sorted slots.
							// Example: distances 5, 3, 4 give [5,Max], then [3,5], then [3,4]. A
							// new nearest value pushes the old nearest into the second slot.
							for (int k = 0; k < aryArrayIndex.Length; k++)
							{
								for (int l = 0; l < 2; l++)
								{
									int nArrayIndex = aryArrayIndex[k];
									if (fDist < aryDist[nArrayIndex, l])
									{
										if (l == 0)
											aryDist[nArrayIndex, l + 1] = aryDist[nArrayIndex, l];
										aryDist[nArrayIndex, l] = fDist;
										break;
									}
								}
							}
						}
					}
					// Despite its name, this holds the smallest sum found. The chosen target has
					// the smallest sum of its two nearest-neighbour distances, the centre of the
					// tightest group, and ties keep the earlier actor.
					float fMaxDist = float.MaxValue;
					for (int i = 0; i < aryTarget.Count; i++)
					{
						float fSumDist = aryDist[i, 0] + aryDist[i, 1];
						if (fSumDist < fMaxDist)
						{
							fMaxDist = fSumDist;
							targetActor = aryTarget[i];
						}
					}
				}
			}

			return targetActor;
		}

		/// <summary>
		/// マルチバトルのアクターリスト取得.
		/// </summary>
		/// <returns>アクターリスト.</returns>
		public List<BattleActor> GetMultiBattleActorList()
		{
			return m_multiBattleActorList;
		}

		/// <summary>
		/// マルチバトルのアクター取得.
		/// </summary>
		/// <param name="index">インデックス.</param>
		public BattleActor GetMultiBattleActorByIndex(int index)
		{
			// Out-of-range indexes return null instead of throwing.
			if(0 <= index  && index < m_multiBattleActorList.Count)
				return m_multiBattleActorList[index];
			return null;
		}

		/// <summary>
		/// マルチバトルの現在の順番取得.
		/// </summary>
		/// <returns>現在の順番.</returns>
		public int GetMultiBattleCurrentOrder()
		{
			return m_multiBattleCurrentOrder;
		}

		/// <summary>
		/// 自分のアクター取得.
		/// </summary>
		/// <returns>自分のアクター.</returns>
		public BattleActor GetSelfActor()
		{
			// In party mode the local player's own actor can differ from the actor whose turn it
			// is.
			if(App.Api.IsPartyMode())
				return m_selfActor;

			return GetPlayerActor();
		}

		/// <summary>
		/// プレイヤーの行動を放棄.
		/// </summary>
		public void SetPlayerActionPass()
		{
			// Passes only when it is the local actor's turn and its input is not yet finished. The
			// GUI reports "finished" when party commands are stocked, and "pass" otherwise.
			if(m_selfActor == m_playerActor && m_selfActor.CommandInputEnd == false)
			{
				if(Party.Api.HasCommandStock())
					Gui.Api.OnEndInput(Gui.Api.EndInputType.ActionFinished);
				else
					Gui.Api.OnEndInput(Gui.Api.EndInputType.Pass);
				m_selfActor.UseActionPass();
				
				EndSlow();
			}
			
			// In PvpTest mode the player actor passes regardless of the turn and input checks
			// above.
			if(PvpTest)
				m_playerActor.UseActionPass();
		}
	}
}
