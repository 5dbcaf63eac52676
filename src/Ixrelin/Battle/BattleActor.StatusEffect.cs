/*
 * Manages a battle actor's status effects and the per-action state that depends on them. Each add,
 * remove, extend or refresh call passes a fresh Result to m_statusEffect and then applies its side
 * effects. Depending on the call, these can include an elemental gauge reset or refresh, debuff
 * invalidation, rescaling HP to the new HpMax, haste adjustments to ActionNum, the player's weapon
 * enchant visuals, and the status GUI. The same partial class decides whether player input is
 * accepted and drives the card ability and recast buttons from mana and charge state. It also
 * spawns action effects and sounds, clears motion shortcut lists on every PlayMotion, and runs the
 * battle-start and turn-start AI hooks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.DataSheet;
using Ixrelin.Field;
using Ixrelin.Effect;
using Ixrelin.Sound;
using Ixrelin.Gui;
using Ixrelin.Battle;
using Ixrelin.Motion;

namespace Ixrelin.Battle {

	public partial class BattleActor : System.IDisposable, Ixrelin.App.IBaseActor
	{
		// プレイヤー入力受付できるか.
		public bool IsPlayerInputAccept()
		{
			// Input needs a living target, at least one action left and no reserved action; only
			// then is the state checked.
			if(m_targetActor != null)
			{
				if(!m_targetActor.IsDead())
				{
					if(ActionNum > 0)
					{
						if(m_reserveAction == ReserveActionType.None)
						{
							if(State == StateType.CloseAttack && !BattleManager.Instance.IsInputWaiting())
							{
								return false;
							}
							if((State == StateType.Ability || State == StateType.Recast) && !BattleManager.Instance.IsInputWaiting())
							{
								return false;
							}
							// Ability and Recast cannot reach here without input waiting, because
							// the check above already returned. When not waiting, JobChange and
							// OptimaChange accept input only once IsActionEnd is true, and every
							// other state accepts at once.
							if(BattleManager.Instance.IsInputWaiting() || ((State != StateType.Ability && State != StateType.Recast && State != StateType.JobChange && State != StateType.OptimaChange) || IsActionEnd()))
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		

		// ターゲット.
		public BattleActor TargetActor {
			// Besides storing the target, the setter points the character's look-at at the
			// target's head element, or clears the look-at when given null.
			set {
				m_targetActor = value;
				if(m_targetActor != null)
				{
					chara.SetLookAtTarget(m_targetActor.chara.Name, ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_HEAD));
				}
				else
				{
					chara.ClearLookAtTarget();
				}
			}

			get{
				return m_targetActor;
			}
		}

		// ターゲット.
		public BattleActor AbilityTargetActor
		{
			get {
				return m_abilityTargetActor;
			}
		}

		// ダメージソース.
		public GameObject DamageSource
		{
			set {
				m_damageSource = value;
			}

			get{
				return m_damageSource;
			}
		}

		// ステータス効果を追加.
		public bool AddStatusEffect(int id, int turn, BattleStatusEffect.StateType state, int param = 0, bool updateGui = true, bool active = true)
		{
			// The numeric id is looked up as a string; an unknown id returns false and leaves
			// every state unchanged.
			DataSheet.UnitSheet.UnitRecord element = DataSheet.UnitSheet.Find(id.ToString());
			if(element != null)
			{
				return AddStatusEffect(element, turn, state, param, updateGui, active);
			}
			return false;
		}

		// ステータス効果を追加.
		public bool AddStatusEffect(DataSheet.UnitSheet.UnitRecord element, int turn, BattleStatusEffect.StateType state, int param = 0, bool updateGui = true, bool active = true)
		{
			bool ret = false;

			// 加速を取得しているかどうか.
			bool bHasteEntry = m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Haste);

			// 現在付与されているエンチャント効果を取得しておく.
			ElementAttributeType prevEnchantElement = ElementAttributeType.None;
			if(IsPlayer())
			{
				prevEnchantElement = m_statusEffect.GetEnchantProcEntry();
			}
			// HpMax is captured before the add so that current HP can be rescaled by the ratio of
			// new to old maximum afterwards.
			int prevHpMax = HpMax;



			// For records with these strength and intellect values, param is overridden from the
			// pre-add max HP. The first branch takes stamina percent of it, rounded: HpMax 2000
			// and stamina 15 give 2000*15*0.01+0.5 = 300.5, so 300. The second branch passes the
			// whole of prevHpMax.
			if(element.GetStrength() == 8 && element.GetIntellect() == 7)
			{
				param = (int)(prevHpMax * element.GetStamina() * 0.01f + 0.5f);
			}
			else if(element.GetIntellect() == 5)
			{
				if(element.GetStrength() == 5 || element.GetStrength() == 69)
				{
					param = prevHpMax;
				}
			}

			BattleStatusEffect.Result result = new BattleStatusEffect.Result();
			// Add fills result, and its flags and removeEntries drive every follow-up step; the
			// return value of Add is what this method returns.
			ret = m_statusEffect.Add(ref result, element, turn, state, param, active);
			// 属性ゲージリセット.
			if(result.resetElementalGauge)
			{
				// A reset takes precedence over a plain update, and both paths refresh the gauge
				// GUI.
				m_elementalGauge.Reset();
				UpdateElementalGaugeGui();
			}
			else if(result.updateElementalGauge)
			{
				UpdateElementalGaugeGui();
			}
			// Entries that the add displaced are handed to SetDebuffInvalid before HP and action
			// counts are touched.
			SetDebuffInvalid(result.removeEntries);

			// HPを比率計算しなおす.
			float rate = (float)HpMax / (float)prevHpMax;
			// Keeps the HP ratio: HpMax going from 1000 to 1200 with m_hp 500 gives rate 1.2 and
			// 500*1.2+0.5 = 600.5, so 600.
			SetHp((int)((float)m_hp * rate + 0.5f), false, false);

			if (IsPlayer())
			{
				if(!App.Api.IsPartyMode())
				{
					// 加速が付与した場合の攻撃数処理.
					bool bHaste = m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Haste);
					// Gaining haste scales the remaining actions up with rounding, so 3 becomes
					// 3*1.5+0.5 = 5. Losing haste scales them down with truncation, so 5 becomes
					// 3.
					if(bHasteEntry == false && bHaste == true)
					{
						ActionNum = (int)((float)ActionNum * 1.5f + 0.5f);
					}
					else if(bHasteEntry == true && bHaste == false)
					{
						// The guard keeps a single remaining action from truncating to 0 (1/1.5 =
						// 0.66).
						if(ActionNum > 1)
							ActionNum = (int)((float)ActionNum / 1.5f);
					}

					if (!IsEnemy())
					{
						Gui.Api.SetBattlePlayerAttackCount(ActionNum, GuiBattlePlayerTurnEffect.None);
					}
				}

				// 現在の付与されているエンチャント効果を取得しておく.
				ElementAttributeType currentEnchantElement = m_statusEffect.GetEnchantProcEntry();
				// The weapon effect is rebuilt only when the enchant element changed: the old loop
				// is turned off and the new element, possibly None, is applied.
				if(prevEnchantElement != currentEnchantElement)
				{
					SetWeaponEffectLoopOff();
					SetWeaponEffect(currentEnchantElement);
				}
			}

			// ステータス効果 GUI更新.
			if(updateGui)
			{
				// Passing updateGui false skips the refresh, leaving the caller to call
				// UpdateStatusEffectGui.
				UpdateStatusEffectGui(false);
			}
			return ret;
		}

		// ステータス効果を削除.
		public void RemoveStatusEffect(BattleStatusEffect.GroupType group, BattleStatusEffect.StateType state)
		{
			// 加速を取得しているかどうか.
			bool bHasteEntry = m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Haste);

			// 現在付与されているエンチャント効果を取得しておく.
			ElementAttributeType prevEnchantElement = ElementAttributeType.None;
			if(IsPlayer())
			{
				prevEnchantElement = m_statusEffect.GetEnchantProcEntry();
			}
			int prevHpMax = HpMax;

			BattleStatusEffect.Result result = new BattleStatusEffect.Result();
			// Unlike adding, removal has no party-mode check, and it only handles losing haste,
			// never gaining it.
			m_statusEffect.Remove(ref result, group, state);
			// 属性ゲージリセット.
			if(result.resetElementalGauge)
			{
				m_elementalGauge.Reset();
				UpdateElementalGaugeGui();
			}
			else if(result.updateElementalGauge)
			{
				UpdateElementalGaugeGui();
			}

			// HPを比率計算しなおす.
			float rate = (float)HpMax / (float)prevHpMax;
			SetHp((int)((float)m_hp * rate + 0.5f), false, false);

			if (IsPlayer())
			{
				// 加速が付与した場合の攻撃数処理.
				bool bHaste = m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Haste);
				if(bHasteEntry == true && bHaste == false)
				{
					if(ActionNum > 1)
						ActionNum = (int)((float)ActionNum / 1.5f);
				}

				if (!IsEnemy())
				{
					Gui.Api.SetBattlePlayerAttackCount(ActionNum, GuiBattlePlayerTurnEffect.None);
				}

				// ウェポンエフェクトオフ処理.
				if(prevEnchantElement != ElementAttributeType.None)
				{
					// The enchant proc for an element is found by offsetting IronSoul by the
					// element's enum value. This relies on the ProcType enchant entries being
					// ordered in step with ElementAttributeType.
					BattleStatusEffect.ProcType temp = BattleStatusEffect.ProcType.IronSoul;
					temp = temp + (int)prevEnchantElement;
					// The weapon loop is turned off only if the previous element's enchant is
					// gone; no new weapon effect is applied here.
					if(m_statusEffect.IsEntry(temp) == false)
					{
						SetWeaponEffectLoopOff();
					}
				}
			}

			// Here debuff invalidation runs after the player handling, whereas AddStatusEffect
			// runs it right after the gauge update.
			SetDebuffInvalid(result.removeEntries);

			// ステータス効果 GUI更新.
			UpdateStatusEffectGui(false);
		}

		// ステータス効果を削除.
		public void RemoveStatusEffectIgnorePermananet(BattleStatusEffect.GroupType group)
		{
			BattleStatusEffect.Result result = new BattleStatusEffect.Result();
			// This path only refreshes the gauge GUI, and only when entries were removed. It does
			// no gauge reset, no HP rescale and no status GUI refresh.
			m_statusEffect.RemoveIgnorePermanent(ref result, group);
			if(result.removeEntries.Count > 0){
				UpdateElementalGaugeGui();
			}
		}

		// ステータス効果を削除.
		public void RemoveStatusEffectBuff(int num, BattleStatusEffect.StateType state)
		{
			// 加速を取得しているかどうか.
			bool bHasteEntry = m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Haste);

			int prevHpMax = HpMax;

			BattleStatusEffect.Result result = new BattleStatusEffect.Result();
			// Buff removal rescales HP and handles haste loss like RemoveStatusEffect, but does
			// not call SetDebuffInvalid or touch weapon effects.
			m_statusEffect.RemoveBuff(ref result, num, state);
			// 属性ゲージリセット.
			if(result.resetElementalGauge)
			{
				m_elementalGauge.Reset();
				UpdateElementalGaugeGui();
			}
			else if(result.updateElementalGauge)
			{
				UpdateElementalGaugeGui();
			}
			// HPを比率計算しなおす.
			float rate = (float)HpMax / (float)prevHpMax;
			SetHp((int)((float)m_hp * rate + 0.5f), false, false);

			if (IsPlayer())
			{
				// 加速が付与した場合の攻撃数処理.
				bool bHaste = m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Haste);
				if(bHasteEntry == true && bHaste == false)
				{
					if(ActionNum > 1)
						ActionNum = (int)((float)ActionNum / 1.5f);
				}

				if (!IsEnemy())
				{
					Gui.Api.SetBattlePlayerAttackCount(ActionNum, GuiBattlePlayerTurnEffect.None);
				}
			}

			// ステータス効果 GUI更新.
			UpdateStatusEffectGui(false);
		}

		// ステータス効果を削除.
		public void RemoveStatusEffectDebuff(int num, BattleStatusEffect.StateType state)
		{
			BattleStatusEffect.Result result = new BattleStatusEffect.Result();
			// Debuff removal does not rescale HP or change ActionNum, so it keeps neither of those
			// rules.
			m_statusEffect.RemoveDebuff(ref result, num, state);
			// 属性ゲージリセット.
			if(result.resetElementalGauge)
			{
				m_elementalGauge.Reset();
				UpdateElementalGaugeGui();
			}
			else if(result.updateElementalGauge)
			{
				UpdateElementalGaugeGui();
			}

			SetDebuffInvalid(result.removeEntries);

			// ステータス効果 GUI更新.
			UpdateStatusEffectGui(false);
		}

		// ステータス効果を取得.
		public int GetStatusEffectValue(BattleStatusEffect.ProcType procType)
		{
			// These queries forward straight to m_statusEffect and cause no GUI update or other
			// side effect.
			return m_statusEffect.GetValue(procType);
		}
		// ステータス効果の有無を取得.
		public bool IsStatusEffectEntry(BattleStatusEffect.ProcType procType)
		{
			return m_statusEffect.IsEntry(procType);
		}
		// ステータス効果の有無を取得.
		public bool IsStatusEffectEntry(BattleStatusEffect.GroupType groupType)
		{
			return m_statusEffect.IsEntry(groupType);
		}
		// 属性ゲージ反応を必要とするステータス効果を取得.
		public BattleStatusEffect.ProcType GetStatusEffectElementalGaugeEntry()
		{
			return m_statusEffect.GetElementalGaugeEntry();
		}
		// ステータス効果の強化数を取得.
		public int GetStatusEffectBuffNum()
		{
			return m_statusEffect.GetBuffNum();
		}
		// ステータス効果の弱体数を取得.
		public int GetStatusEffectDebuffNum()
		{
			return m_statusEffect.GetDebuffNum();
		}
		// ステータス効果エントリーを取得.
		public int[,] GetStatusEffectEntries()
		{
			return m_statusEffect.GetEntries();	
		}
		// ステータス効果のエントリーを取得.
		public int[] GetStatusEffectEntry(BattleStatusEffect.GroupType group)
		{	
			return m_statusEffect.GetEntry(group);
		}
		// ステータス効果エントリーを設定.
		public void SetStatusEffectEntries(int[][] entries)
		{
			// Setting or clearing entries does not refresh the GUI, rescale HP or adjust
			// ActionNum; callers must follow up with UpdateStatusEffectGui where needed.
			m_statusEffect.SetEntries(entries);
		}
		// ステータス効果を全削除.
		public void ClearStatusEffectEntries()
		{
			m_statusEffect.Clear();
		}

		// ステータス効果ゲージ表示の更新.
		public void UpdateStatusEffectGui(bool immediate)
		{
			// Every non-enemy actor, not only the self actor, is shown in the player state GUI.
			if (!IsEnemy())
			{
				Gui.Api.SetBattlePlayerStates(this, m_statusEffect.GetGuiData(), immediate);
			}
			else
			{
				Gui.Api.SetBattleEnemyStates(this, m_statusEffect.GetGuiData(), immediate);
			}
		}

		// シールドダメージ計算.
		public void ProcStatusEffectShield(ref int damage)
		{
			// ProcShield may lower damage in place through the ref; the GUI is refreshed only when
			// it reports a change.
			if (m_statusEffect.ProcShield(ref damage))
			{
				UpdateStatusEffectGui(false);
			}
		}
		// 吸収数値をステータスエフェクトシールド分に加算計算.
		public void ProcStatusEffectDrain(int damage)
		{
			// シールドドレイン吸収計算.
			if (m_statusEffect.ProcDrain(damage))
			{
				UpdateStatusEffectGui(false);
			}
		}

		// 全ての状態効果強化を指定ターン数延長.
		public void AddStatusEffectTrunBuff(int turn)
		{
			// A zero turn count is a no-op, so no result processing or GUI refresh happens.
			if(turn != 0)
			{
				BattleStatusEffect.Result result = new BattleStatusEffect.Result();
				m_statusEffect.AddTurnBuff(ref result, turn);
				if(result.resetElementalGauge)
				{
					m_elementalGauge.Reset();
					UpdateElementalGaugeGui();
				}
				else if(result.updateElementalGauge)
				{
					UpdateElementalGaugeGui();
				}

				SetDebuffInvalid(result.removeEntries);
				UpdateStatusEffectGui(false);
			}
		}
		// 全ての状態効果強化を倍率延長.
		public void MulStatusEffectTrunBuff(float value)
		{
			// Unlike the additive version, the multiplier has no guard and always runs the full
			// result handling.
			BattleStatusEffect.Result result = new BattleStatusEffect.Result();
			m_statusEffect.MulTurnBuff(ref result, value);
			if(result.resetElementalGauge)
			{
				m_elementalGauge.Reset();
				UpdateElementalGaugeGui();
			}
			else if(result.updateElementalGauge)
			{
				UpdateElementalGaugeGui();
			}

			SetDebuffInvalid(result.removeEntries);
			UpdateStatusEffectGui(false);
		}
		// 全ての状態効果弱体を倍率延長.
		public void MulStatusEffectTrunDebuff(float value)
		{
			BattleStatusEffect.Result result = new BattleStatusEffect.Result();
			m_statusEffect.MulTurnDebuff(ref result, value);
			if(result.resetElementalGauge)
			{
				m_elementalGauge.Reset();
				UpdateElementalGaugeGui();
			}
			else if(result.updateElementalGauge)
			{
				UpdateElementalGaugeGui();
			}

			SetDebuffInvalid(result.removeEntries);
			UpdateStatusEffectGui(false);
		}
		// 状態効果強化を結合.
		public bool CombineStatusEffectBuff(BattleActor targetActor)
		{
			// Combining returns the result of m_statusEffect directly and does not refresh the GUI
			// or gauge.
			return m_statusEffect.CombineBuff(targetActor.m_statusEffect);
		}
		// 状態効果弱体を結合.
		public bool CombineStatusEffectDebuff(BattleActor targetActor)
		{
			return m_statusEffect.CombineDebuff(targetActor.m_statusEffect);
		}
		// ステータス効果を更新.
		public void RefreshStatusEffect()
		{
			BattleStatusEffect.Result result = new BattleStatusEffect.Result();
			// Refresh runs the same gauge and debuff handling as the other paths, but without HP
			// rescaling or action-count changes.
			m_statusEffect.Refresh(ref result);
			// 属性ゲージリセット.
			if(result.resetElementalGauge)
			{
				m_elementalGauge.Reset();
				UpdateElementalGaugeGui();
			}
			else if(result.updateElementalGauge)
			{
				UpdateElementalGaugeGui();
			}

			SetDebuffInvalid(result.removeEntries);

			// ステータス効果 GUI更新.
			UpdateStatusEffectGui(false);
		}
		
		// 職業強化値を取得(メーターブースターの上昇値は含まない).
		public int GetStatusEffectJobStatusUpValue()
		{
			int ret = 0;
			// Each of the four job types reads its own status-up proc; any other job type returns
			// 0.
			switch((Db.Api.JOB_TYPE)JobType)
			{
				case Db.Api.JOB_TYPE.JOB_TYPE_FORCE:
					ret = GetStatusEffectValue(BattleStatusEffect.ProcType.FighterStatusUp);
					break;
				case Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT:
					ret = GetStatusEffectValue(BattleStatusEffect.ProcType.MagicianStatusUp);
					break;
				case Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE:
					ret = GetStatusEffectValue(BattleStatusEffect.ProcType.RangerStatusUp);
					break;
				case Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL:
					ret = GetStatusEffectValue(BattleStatusEffect.ProcType.MonkStatusUp);
					break;
			}
			return ret;
		}

		
		// フォーカスエッジオン.
		public void EnableFocusEdge()
		{
		}
		
		// フォーカスエッジオフ.
		public void DisableFocusEdge()
		{
		}


		// カードアビリティのマナ使用状況表示.
		public void UpdateCardAbilityManaGui()
		{
			// Only the manager's self actor drives the card ability mana display.
			if(BattleManager.Instance.GetSelfActor() != this)
			{
				return;
			}

			if(m_manaManager != null)
			{
				int[] elementNums = m_manaManager.ElementNums;							
				if(m_cardAbilityInfos != null)
				{
					// Exactly five slots are processed, so m_cardAbilityInfos must hold at least
					// five entries.
					for(int i0 = 0; i0 < 5; ++i0)
					{
						int manaNum = 0;
						// displayCosts[0] is an element index into elementNums, and -1 means no
						// cost element, which leaves the shown count at 0. displayCosts[1] is the
						// total needed.
						if(m_cardAbilityInfos[i0].displayCosts[0] != -1)
						{				
							// 共通属性加算.
							manaNum = elementNums[m_cardAbilityInfos[i0].displayCosts[0]] + elementNums[7];
							// The count is clamped to the total. With 2 of the slot's element, 3
							// at index 7 and a cost of 4, the sum of 5 is shown as 4.
							if(manaNum > m_cardAbilityInfos[i0].displayCosts[1])
							{
								manaNum = m_cardAbilityInfos[i0].displayCosts[1];
							}
						}

						Gui.Api.SetBattleCardAbilityElementCount(i0, 0, manaNum, m_cardAbilityInfos[i0].displayCosts[1]);
					}
				}
			}
		}

		// カードアビリティ、エンチャントアビリティ、リキャストのボタン表示更新.
		public void UpdateActionGuiActive(bool enableInput)
		{			
			// With input disabled, all five ability buttons and the recast button are switched
			// off.
			if(enableInput == false)
			{
				for (int i0 = 0; i0 < 5; ++i0)
				{
					Gui.Api.SetBattleCardAbilityActive(i0, false);
				}
				Gui.Api.SetBattleEnableRecastButton(false);
			}
			else
			{
				for(int i0 = 0; i0 < 5; ++i0)
				{
					// The debug freeAbility flag enables all five buttons without checking charge
					// or mana, but the recast button below still follows the party-mode rule.
					if(BattleManager.Instance.DebugParameter.freeAbility == false)
					{
						// A button is active only when its charge turn is 0 and IsEnoughMana
						// accepts the real costs, not the display costs.
						bool result = m_cardAbilityInfos[i0].chargeTurn == 0 && IsEnoughMana(m_cardAbilityInfos[i0].costs);
						if(App.Api.IsPartyMode())
						{
							result = result && IsReachedInputLimit == false && IsDead() == false;
							// マルチ専用コマンドカードアビリティの場合はボタンをdisableする.
							if(result && m_cardAbilityInfos[i0].chargeTurnMax != 0)
							{
								// In party mode, a ready ability with a nonzero chargeTurnMax is
								// disabled when IsMultiBattleCommandCardAbility reports true for
								// its slot.
								result = !IsMultiBattleCommandCardAbility(i0);
							}
						}
						Gui.Api.SetBattleCardAbilityActive(i0, result);
					}
					else
					{
						Gui.Api.SetBattleCardAbilityActive(i0, true);
					}
				}

				// Outside party mode, recast is always enabled once input is on.
				bool rResult = true;
				if(App.Api.IsPartyMode())
				{
					rResult = rResult && IsReachedInputLimit == false && IsDead() == false;
				}

				Gui.Api.SetBattleEnableRecastButton(rResult);
			}
		}

		// バトルメニューのコマンドボタン表示設定用情報取得.
		public GuiBattleMenu.AbilityButtonInfo[] GetAbilityButtonInfo()
		{
			// Always five infos, read by index from m_cardAbilityInfos.
			GuiBattleMenu.AbilityButtonInfo[] infos = new GuiBattleMenu.AbilityButtonInfo[5];
			for(int i0 = 0; i0 < infos.Length; ++i0)
			{
				infos[i0] = new GuiBattleMenu.AbilityButtonInfo();
				infos[i0].cardIconName = m_cardAbilityInfos[i0].cardIconName;
				ElementAttributeType elementAttributeType = ElementAttributeType.None;
				DataSheet.RecordSheet18.Record elem = DataSheet.RecordSheet18.Find(m_cardAbilityInfos[i0].id);
				if(elem!= null)
				{
					int[] elementTypeNums = new int[]{
						elem.GetVerifiedSbyteValue22(),
						elem.GetVerifiedSbyteValue23(),
						elem.GetVerifiedSbyteValue24(),
						elem.GetVerifiedSbyteValue25(),
						elem.GetVerifiedSbyteValue26(),
						elem.GetVerifiedSbyteValue27(),
						elem.GetVerifiedSbyteValue28()
					};
					// The card element is the position of the first nonzero value among the seven
					// fields, cast to ElementAttributeType. If all are zero or the record is
					// missing, it stays None.
					for(int i01 = 0; i01 < elementTypeNums.Length; ++i01)
					{
						if(elementTypeNums[i01] != 0)
						{
							elementAttributeType = (ElementAttributeType)i01;
							break;
						}
					}
					infos[i0].cardAbilityName = elem.GetTextValue08();
					// If the record is missing, the name and damage target keep the defaults of a
					// new AbilityButtonInfo.
					infos[i0].damageTarget = (Db.Api.CARD_ABILITY_TARGET_TYPE)elem.GetSbyteValue33();
				}
				infos[i0].cardElementType = elementAttributeType;
				infos[i0].costElementType = (ElementAttributeType)m_cardAbilityInfos[i0].displayCosts[0];
				infos[i0].costElementTotalCount = m_cardAbilityInfos[i0].displayCosts[1];
				infos[i0].cardClass = m_cardAbilityInfos[i0].cardClass;
				infos[i0].cardAttribute = m_cardAbilityInfos[i0].cardAttribute;
				// The awake flag is derived from the slot's use count.
				infos[i0].awakeAbility = m_cardAbilityInfos[i0].IsAwakedAbilitySkill(m_cardAbilityInfos[i0].useCount);
			}
			return infos;
		}


		// 職業アビリティID取得.
		public string JobAbilityId
		{
			get{
				return m_jobAbilityId;
			}
		}
		// 職業アビリティのテキストリソースID取得.
		public string GetJobAbilityTextResourceId()
		{
			// An empty string comes back when the job ability record is not found.
			string resId = string.Empty;
			DataSheet.RecordSheet18.Record elem = DataSheet.RecordSheet18.Find(m_jobAbilityId);
			if(elem != null)
			{
				resId = elem.GetTextValue08();
			}
			return resId;
		}

		// 職業アビリティのマナ獲得量を取得.
		public int GetJobAbilityCreateManaNum()
		{
			// 基礎値2 + ジョブレベル量.
			int ret = 2;
			// With job_ability_level 3 this gives 2+3 = 5; if there is no job card info, the
			// result stays 2.
			Db.DbManager.JobCardInfo info = Db.Api.GetJobCardInfoSlot(m_deck);
			if(info != null)
			{
				// 基礎値2 + ジョブレベル量.
				ret += info.job_ability_level;
			}
			return ret;
		}

		// 外部条件による強制行動可能条件を追加.
		public void AddShortCutOutNumber(int number)
		{
			// Both shortcut lists are cleared by every PlayMotion call, so numbers added here
			// apply only to the motion currently playing.
			m_shortCutOutNumbers.Add(number);
		}
		// 外部条件による強制行動可能条件を追加.
		public void AddShortCutInNumber(int number)
		{
			m_shortCutInNumbers.Add(number);
		}
		// 外部条件によるアニメーションショートカットかチェック.
		public bool IsShortCutOut(int number)
		{
			bool ret = false;
			for(int i0 = 0; i0 < m_shortCutOutNumbers.Count; ++i0)
			{
				// An entry of -1 matches any number.
				if(m_shortCutOutNumbers[i0] == number || m_shortCutOutNumbers[i0] == -1)
				{
					ret = true;
					break;
				}

			}
			return ret;
		}

		/// <summary>
		/// モーションを再生.
		/// </summary>
		public bool PlayMotion(string name)
		{
			bool ret = false;
			// ショートカット条件を一度クリアする.
			m_shortCutOutNumbers.Clear();
			m_shortCutInNumbers.Clear();

			// This overload checks chara through Unity's object truth test; the PlayArg overload
			// below calls chara without that check.
			if(chara)
			{
				ret = chara.PlayMotion(name);

				if(!IsPlayer())
				{
					DataSheet.RecordSheet18.Record abilityElem = GetBattleAbilityElem();
					// For non-players, AnimTransScale is set to 0 unless the battle ability record
					// has value 73 or value 75 equal to 2. A missing record also zeroes it.
					if(abilityElem == null || (abilityElem.GetVerifiedSbyteValue73() != 2 && abilityElem.GetVerifiedSbyteValue75() != 2))
					{
						chara.AnimTransScale = 0;
					}				
				}
			}
			return ret;
		}
				
		public bool PlayMotion(MotionController.PlayArg arg)
		{
			bool ret = false;
			m_shortCutOutNumbers.Clear();
			m_shortCutInNumbers.Clear();

			ret = chara.PlayMotion(arg);
			if(!IsPlayer())
			{
				DataSheet.RecordSheet18.Record abilityElem = GetBattleAbilityElem();
				if(abilityElem == null || (abilityElem.GetVerifiedSbyteValue73() != 2 && abilityElem.GetVerifiedSbyteValue75() != 2))
				{
					chara.AnimTransScale = 0;
				}
			}
			return ret;
		}


		// ステート.
		public StateType State {
			get{
				return m_state;
			}

			set{
				// Setting State always resets the weapon parent and active state before storing
				// the value, even when the new state equals the current one.
				ResetWeaponParent();
				SetWeaponActive();
				m_state = value;
			}
		}

		public void CreateAttackTimingEffect()
		{
		}

		// 行動処理中かどうか.
		public bool IsAbilityAction()
		{
			bool ret = false;
			// Because && binds tighter than ||, this is true for Ability in its Ability substate,
			// or CloseAttack in the Attack or AttackWait substate.
			if(State == StateType.Ability && m_abilitySubState == AbilitySubStateType.Ability
				||  State == StateType.CloseAttack && (m_closeAttackSubState == CloseAttackSubStateType.Attack || m_closeAttackSubState == CloseAttackSubStateType.AttackWait))
			{
				ret = true;
			}
			return ret;
		}
		

		//-----------------------------------------------------------------------------
		// アクションエフェクトを作成.
		public ActionEffectHandle CreateActionEffect(string id, string abilityId, Vector3 pos, GameObject bindGameObject)
		{
			ActionEffectHandle ret;
			ret = new ActionEffectHandle();

			// An unknown id returns a handle with neither the effect nor the sound created.
			DataSheet.CompactRecordSheet.CompactRecord elem = DataSheet.CompactRecordSheet.Find(id);
			if(elem != null)
			{
				string strEffectCategoryName = string.Empty;
				// The effect name comes from text 01 after ReplaceResourceName. Int value 01
				// chooses the category source: 1 uses the resident resource, 2 the actor's spec
				// record, 3 the weapon's spec record, and 5 the ability record. Case 4 and any
				// other value leave the category empty, so no effect is created.
				string strEffectName = ReplaceResourceName(elem.GetTextValue01(), abilityId);
				switch(elem.GetIntValue01())
				{
					case 1: 
						strEffectCategoryName = Effect.Api.GetResourceName (Effect.Constants.ResourceCategory.Resident, string.Empty);
						break;
					case 2:						
						DataSheet.UnitSheet2.UnitRecord charaElem = DataSheet.UnitSheet2.Find(chara.spec);
						if(charaElem != null)
						{
							strEffectCategoryName = charaElem.GetText11();
						}
						break;
					case 3:						
						charaElem = DataSheet.UnitSheet2.Find(GetWeaponCharaSpec());
						if(charaElem != null)
						{
							strEffectCategoryName = charaElem.GetText11();
						}
						break;
					case 4:
						break;
					case 5: 
						DataSheet.RecordSheet18.Record abilityElem = DataSheet.RecordSheet18.Find(abilityId);
						if(abilityElem != null)
						{
							strEffectCategoryName = abilityElem.GetTextValue02();
						}
						break;
				}
				// An effect is created only when both names are non-empty; a bind object takes
				// precedence over the world position.
				if(string.IsNullOrEmpty(strEffectCategoryName) == false && string.IsNullOrEmpty(strEffectName) == false)
				{
					Effect.Api.CreateInstanceArg createArg = new Effect.Api.CreateInstanceArg();
					createArg.m_strResourceName = strEffectCategoryName;
					createArg.m_strSubResource = strEffectName;
					if(bindGameObject)
					{
						createArg.m_BindActor = bindGameObject;
					}
					else
					{
						createArg.m_Matrix.m_vPos = pos;
					}

					ret.effectHandle = Effect.Api.CreateInstance(createArg);
				}

				string strSoundCategoryName = string.Empty;
				// The sound follows the same scheme using text 02 and int value 02; case 5 also
				// skips the lookup when abilityId is empty.
				string strSoundName = ReplaceResourceName(elem.GetTextValue02(), abilityId);
				switch(elem.GetIntValue02())
				{
					case 1: 
						strSoundCategoryName = Sound.Api.GetSoundResourceName ("Resident");
						break;
					case 2:						
						DataSheet.UnitSheet2.UnitRecord charaElem = DataSheet.UnitSheet2.Find(chara.spec);
						if(charaElem != null)
						{
							strSoundCategoryName = Sound.Api.GetSoundResourceName(charaElem.GetText24());
						}
						break;
					case 3:						
						charaElem = DataSheet.UnitSheet2.Find(GetWeaponCharaSpec());
						if(charaElem != null)
						{
							strSoundCategoryName = Sound.Api.GetSoundResourceName(charaElem.GetText24());
						}
						break;
					case 4:
						break;
					case 5:
						if(string.IsNullOrEmpty(abilityId) == false)
						{
							DataSheet.RecordSheet18.Record abilityElem = DataSheet.RecordSheet18.Find(abilityId);
							if(abilityElem != null)
							{
								strSoundCategoryName = Sound.Api.GetSoundResourceName(abilityElem.GetTextValue05());
							}
						}
						break;
				}
				if(string.IsNullOrEmpty(strSoundCategoryName) == false && string.IsNullOrEmpty(strSoundName) == false)
				{
					if(bindGameObject)
					{
						// A bound sound follows the object's transform with a zero offset, while
						// an unbound one is placed at pos.
						ret.soundHandle = Sound.Api.CreateSound (Sound.SoundManager.SoundCategory.Field_3D, strSoundCategoryName, strSoundName, 1.0f, 0, 0, Vector3.zero, bindGameObject.transform);
					}
					else
					{
						ret.soundHandle = Sound.Api.CreateSound (Sound.SoundManager.SoundCategory.Field_3D, strSoundCategoryName, strSoundName, 1.0f, 0, 0, pos, null);
					}
				}
			}

			return ret;
		}

		// 武器ゲームオブジェクトを取得.
		public GameObject GetWeaponGameObject(int index)
		{
			// Only indexes 0 and 1 are accepted, so the weapon array is expected to hold at least
			// two entries; any other index returns null.
			if(m_weaponGameObject != null && (index == 0 || index == 1))
			{
				return m_weaponGameObject[index];
			}
			return null;
		}

		public BreakStateType BreakState{
			get{
				return m_breakState;
			}
		}

		// 通常攻撃のリアクション中の攻撃回数
		public int NormalAttackNum{
			set {
				m_normalAttackNum = value;		
			}
			
			get{
				return m_normalAttackNum;
			}
		}
		// アビリティの強さ補正値.
		public float AbilityDamageCoef{
			get {
				return m_abilityDamageCoef;
			}
		}
		// アビリティのレベルだけ取得.
		public int AbilityLevel 
		{
			get 
			{
				return m_abilityLevel;
			}
		}

		// アビリティの職業ボーナスを取得.
		public bool AbilityJobMatch{
			get {
				return m_abilityJobMatch;
			}
		}

		// 残りターン数.
		public int ActionNum{
			set {
				m_actionNum = value;
			}

			get {
				return m_actionNum;
			}
		}

		// 最大行動回数.
		public int ActionNumMax{
			set{
				m_actionNumMax = value;
			}
			
			get {
				return m_actionNumMax;
			}
		}

		/// <summary>
		/// Haste scales the maximum up with rounding, so 3 becomes 5. Slow halves it with rounding,
		/// so 3 becomes 3*0.5+0.5 = 2. Haste is checked first and wins if both are present.
		/// </summary>
		public int GetActionNumMax() {
			int ret = m_actionNumMax;
			if(m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Haste))
			{
				ret = (int)((float)ret * 1.5f + 0.5f);
			}
			else if(m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Slow))
			{
				ret = (int)((float)ret * 0.5f + 0.5f);
			}
			return ret;
		}

		// アクションパス.
		public bool ActionPass{
			set {
				m_actionPass = value;
			}

			get {
				return m_actionPass;
			}
		}

		// マルチバトルターン実行完了フラグの設定・取得.
		public bool MultiTurnEnd{
			set {
				m_multiTurnEnd = value;
			}

			get {
				return m_multiTurnEnd;
			}
		}

		// バトル開始.
		public bool OnBattleBegin()
		{
			bool ret = false;
			// バトル開始フラグをセット.
			if(!m_battleBeginFlag)
			{
				// Only the first call per battle does anything; later calls return false. The
				// return value is whatever the AI's battle-start behavior reports.
				m_battleBeginFlag = true;

				// AI用パラメータ初期化.
				if(m_ai != null)
				{
					m_ai.ClearParam();
					ret = m_ai.OnBehavior(BattleAiData.Pattern.TimingType.BattleStart, string.Empty);
				}
			}

			return ret;
		}
		// ターン開始.
		public void OnTurnBegin()
		{
			// 行動準備コマンド実行.
			m_readyAction = false;
			// 行動優先度リセット.
			m_actionPriority = 0;
			// The enemy target bits are cleared at every turn start along with the ready flag and
			// priority.
			m_enemyTargetIndexBit = 0;

			if(App.Api.IsPartyMode())
			{
                if (IsEnemy())
                {
                    // In party mode, enemies update their break state at each turn start.
                    UpdateBreakStateMulti(false);
                }
			}

			// AI 移動先条件更新
			if(m_ai != null && IsEnemy())
			{
				// The turn-begin AI behavior runs only for enemies that have an AI.
				m_ai.OnBehavior(BattleAiData.Pattern.TimingType.TurnBegin, string.Empty);
			}

		}
	}
}
