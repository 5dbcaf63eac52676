/*
 * Runs a battle actor's turn and action cycle and the weapon, effect and sound work tied to it.
 * ReadyAction opens the actor's turn: it applies per-turn HP recovery or damage, ticks status
 * effects, rescales HP to the new maximum and fixes how many actions the actor gets. When an
 * action-number status effect is present, the caller polls UpdateReadyAction until it returns
 * true. Each action is bracketed by OnActionStart and OnActionEnd, and RequestActionEnd and
 * IsActionEnd gate when it counts as finished. OnTurnEnd and OnEnemyTurnEnd reset per-turn fields
 * and tick counters, and m_actionNum, m_commandNum, m_actionEndRequest and m_actionEndWaitSec are
 * shared across all these steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Db;
using Ixrelin.Sound;
using Ixrelin.DataSheet;
namespace Ixrelin.Battle
{
	public partial class BattleActor : IDisposable, Ixrelin.App.IBaseActor
	{
		/// <summary>
		/// Returns true only when an ActionNum status effect is present and the turn is not
		/// skipped. It returns false early for a broken non-player, or when HP reaches zero outside
		/// party mode. m_readyAction is set before any early return.
		/// </summary>
		public bool ReadyAction()
		{
			m_readyAction = true;
			bool canAction = false;
			if(IsBreak() && !IsPlayer())
			{
				return canAction;
			}
			m_breakDamage = false;
			
			// HpMax is captured before the status effects tick, so the rescale further down can
			// tell whether the maximum changed.
			int hitMaxBase = HpMax;
			int hpRate = m_statusEffect.GetValue(BattleStatusEffect.ProcType.TurnRecovery);
			if(hpRate > 0)
			{
				// Rounds half up. With HpMax 1000 and rate 5, 1000*5*0.01+0.5 = 50.5, which heals
				// 50.
				int hitValue = (int)(hitMaxBase * hpRate * 0.01f + 0.5f);
				this.AddHp(hitValue);
				Gui.Api.ShowDamagePopup(chara.GetElementIdTransform(Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.MAGIC_HIT)),
					Gui.Constants.PopUpValueKind.Heal, hitValue);
			}
			else if(hpRate < 0)
			{
				int hitValue = (int)(hitMaxBase * (-hpRate) * 0.01f + 0.5f);
				// The shield can lower hitValue through the ref before the HP is subtracted.
				ProcStatusEffectShield(ref hitValue);
				this.AddHp(-hitValue);
				if(m_ai != null) m_ai.OnBehavior(BattleAiData.Pattern.TimingType.DamageHit);
				Transform hitEffectPoint = chara.GetElementIdTransform(Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.MAGIC_HIT));
				if(hitEffectPoint)
				{
					Gui.Api.AddStatusPopup(Gui.Constants.PopupStatusKind.Full, Gui.Constants.PopupStatusEffect.None, "$dmg_label_01", hitEffectPoint);
					Gui.Api.AddDamagePopup(hitEffectPoint, Gui.Constants.PopUpValueKind.DOT, hitValue);
					Gui.Api.ShowPopup();
				}
				// Sleep is removed only if some damage is left after the shield.
				if(hitValue > 0) this.RemoveStatusEffect(Ixrelin.Battle.BattleStatusEffect.GroupType.Sleep, Ixrelin.Battle.BattleStatusEffect.StateType.Strong);
			}
			// In party mode the actor is kept alive at 1 HP. Otherwise it dies and loses the turn.
			if(this.Hp <= 0)
			{
				if(Ixrelin.App.Api.IsPartyMode()){
					SetHp(1);
				}else{
					this.OnDead();
					return canAction;
				}
			}

			// Skip and the enchant attribute are read before OnReadyAction ticks the effects, so
			// both reflect the effects as they stood at turn start.
			bool skip = m_statusEffect.IsEntry(BattleStatusEffect.ProcType.TurnSkip);
			
			ElementAttributeType oldEnchantAttribute = m_statusEffect.GetEnchantProcEntry();

			BattleStatusEffect.Result result = new BattleStatusEffect.Result();
			m_statusEffect.OnReadyAction(ref result);
			if(result.resetElementalGauge)
			{
				m_elementalGauge.Reset();
				UpdateElementalGaugeGui();
			}
			else if(result.updateElementalGauge){
				UpdateElementalGaugeGui();
			}
			
			// Keeps the HP ratio when the maximum changed during the tick. If HpMax went from 1000
			// to 1200 with 500 HP, then 500*1.2+0.5 gives 600.
			float rate = (float)HpMax / hitMaxBase;
			int tempHp = (int)(m_hp * rate + 0.5f);
			if(tempHp < 0) tempHp = 1;
			SetHp(tempHp, false, false);
				
			// First-turn auto abilities apply to players only.
			if(IsPlayer() && BattleManager.Instance.TurnNum == 1)
			{
				UpdatePinchAutoAbility();
				
				int AUTOABILITY_MAX_NORMAL = 11;
				int[] NORMAL_ABNORMALTYPES = {1,2,3,4,5,6,23,7,8,9,10};
				// The length check keeps index i in range in both the ability enum offset and the
				// type table. value works as a percent chance: with value 30 the effect applies
				// when the roll mod 100 falls in 0..29. The duration is a resident integer with a
				// default of 1.
				if(AUTOABILITY_MAX_NORMAL == NORMAL_ABNORMALTYPES.Length) {
					for(int i = 0; i < AUTOABILITY_MAX_NORMAL; ++i) {
						int time = Field.Api.GetResidentInteger("autoAbility"+(1051+i).ToString(), 1);
						int value;
						if(GetAutoAbilityParam((DbManager.AutoAbilityType.AUTOABILITYTYPE_NORMAL0+i), out value) && value > Api.GetRandomUnsignedInteger() % 100) {
							AddStatusEffect(NORMAL_ABNORMALTYPES[i], time, BattleStatusEffect.StateType.Normal, 0, true, true);
						}
					}
				}
				
				// These are passed to BattleManager to apply to enemies, with id 50+i and duration
				// default 2. No random roll is made here.
				const int AUTOABILITY_MAX_ABNORMAL = 6;
				for(int i = 0; i < AUTOABILITY_MAX_ABNORMAL; ++i) {
					int time = Field.Api.GetResidentInteger("autoAbility"+(1071+i).ToString(), 2);
					int value;
					if(GetAutoAbilityParam((DbManager.AutoAbilityType.AUTOABILITYTYPE_ABNORMAL0+i), out value)) {
						BattleManager.Instance.AddStatusEffectEnemy(this, 50+i, value, time);
					}
				}
			}

			int turn;
			GuiBattlePlayerTurnEffect effect = GuiBattlePlayerTurnEffect.None;
			// Party or PvP-test players build up actions. With a carried m_actionNum of 2,
			// recovery 3 and a max of 4, turn is 5 and is clamped to 4. In this branch the GUI
			// effect stays None.
			if((App.Api.IsPartyMode() || BattleManager.Instance.PvpTest) && IsPlayer()){
				int recoverTurn = Field.Api.GetResidentInteger("actionNumRecoverByTurn", 3);
				int actionNumMax = GetActionNumMax();
				if(m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Haste))	++recoverTurn;
				if(m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Slow))	--recoverTurn;
				
				turn = m_actionNum + recoverTurn;
				if(actionNumMax < turn){	turn = actionNumMax;
				}
			} else{
				bool affectedByFairy;
				// Other actors roll their count from GetActionNumBase, and the fairy flag picks
				// the GUI turn effect.
				turn = GetActionNumBase(out affectedByFairy);
				if(affectedByFairy){
					effect = GuiBattlePlayerTurnEffect.Fairy;
				}else{
					effect = GuiBattlePlayerTurnEffect.Normal;
				}
			}

			m_actionPass = false;
			m_multiTurnEnd = false;
			m_forceSendSnap = false;
			// m_commandNum takes the count before a skip zeroes turn.
			m_commandNum = turn;
			m_commandInputEnd = false;
			m_multiBattleCmdList.Clear();
			if(skip){
				turn = 0;
			}else if(m_statusEffect.IsEntry(BattleStatusEffect.ProcType.ActionNum)){
				// This arms the timer that UpdateReadyAction counts down. Enemies with fewer than
				// 2 actions keep whatever value the timer already has.
				if(IsPlayer() || turn >= 2) m_actionNumStatusEffectDirectWaitSec = ActionNumStatusEffectDirectSec;
				canAction = true;
			}
			
			this.SetDebuffInvalid(result.removeEntries);
			UpdateStatusEffectGui(false);
			
			m_actionNum = turn;

			if(IsPlayer())
			{
				if(oldEnchantAttribute != ElementAttributeType.None &&
						m_statusEffect.GetEnchantProcEntry() == ElementAttributeType.None){
					this.SetWeaponEffectLoopOff();
				}

				// The debug flag forces zero actions and puts the player on guard.
				if(BattleManager.Instance.DebugParameter.alwaysEnemyTurn)
				{
					m_actionNum = 0;
					if(State != StateType.Guard) this.StartGuard();
				}
				
				UpdateCardAbilityTurnCountGui();
				if(!IsEnemy()){
					Gui.Api.SetBattlePlayerAttackCount(
						m_actionNum, effect);
				}
				int autoManaUpNum;
				if(GetAutoAbilityParam(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1325, out autoManaUpNum)) {
					AddManaUseNum(autoManaUpNum);
				}
				
				// With an ActionNum effect present, EndReadyAction is delayed until
				// UpdateReadyAction finishes its decrement.
				if(m_actionNum != 0 && canAction == false) {
					this.EndReadyAction();
				}
				
				// The job change charge does not tick on the first turn of the first battle.
				if(!BattleManager.Instance.IsFirstBattle() || BattleManager.Instance.TurnNum != 1)
				{
					if(BattleManager.Instance.PlayerJobChangeChargeTurn > 0)
						BattleManager.Instance.PlayerJobChangeChargeTurn--;
				}
				
				// Mana and card charge turns are snapshotted for party play. The loop writes into
				// m_multiAiCardChargeTurn once per CardAbilityInfos entry.
				if(Ixrelin.App.Api.IsPartyMode()){
					m_multiAiManaUseNum = ManaUseNum;
					for (int i = 0; i < CardAbilityInfos.Length; i++){
						m_multiAiCardChargeTurn[i] = CardAbilityInfos[i].chargeTurn;
					}
				}
			}

			return canAction;
		}
		
		/// <summary>
		/// Applies only to a player with a target that is not reviving. Because &amp;&amp; binds
		/// tighter than ||, party mode alone is enough to enter the inner block. Outside party mode
		/// it needs a running chain and an actor that is not mid-ability or mid-close-attack, or
		/// that is at those states' idle or guard transition.
		/// </summary>
		private void EndReadyAction()
		{
			if(this.IsPlayer() && (m_state != StateType.Revive) && this.TargetActor != null) {
				this.EndGuard(false);
				if(BattleManager.Instance.ChainNum != 0 &&
						(
							(m_state != StateType.Ability || m_abilitySubState == AbilitySubStateType.ToIdle || m_abilitySubState == AbilitySubStateType.ToGuard) && 
							(m_state != StateType.CloseAttack || m_closeAttackSubState == CloseAttackSubStateType.ToIdle)
						) || 
						Ixrelin.App.Api.IsPartyMode()
					){
					if(this.PartyMemberType == Ixrelin.Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME){
						BattleManager.Instance.StartSlow(true);
					}
					this.UpdateStatusEffectActionEnd(); 
				}
			}
		}

		/// <summary>
		/// Called each frame while the ActionNum effect plays out. After the timer runs out, the
		/// count is decremented. It finishes when DecrementActionNum reports true or the count
		/// reaches 0; otherwise the timer is re-armed for another step. Returns true once the
		/// caller may continue.
		/// </summary>
		public bool UpdateReadyAction()
		{
			bool canAction = false;

			m_actionNumStatusEffectDirectWaitSec -= App.Api.GetDeltaTime();
			if(m_actionNumStatusEffectDirectWaitSec <= 0)
			{
				int count = m_actionNum;
				List<BattleStatusEffect.Entry> removeEntries = new List<BattleStatusEffect.Entry>();
				if(m_statusEffect.DecrementActionNum(ref count, ref removeEntries)){
					m_actionNum = count;
					if(m_actionNum > 0){
						this.EndReadyAction();
					}
					canAction = true;
				}else{
					m_actionNum = count;
					if(m_actionNum == 0){
						canAction = true;
					}else{
						m_actionNumStatusEffectDirectWaitSec = ActionNumStatusEffectDirectSec;
					}
				}
				// Entries removed by the decrement are passed to SetDebuffInvalid, and the command
				// count is synced with the new action count.
				this.SetDebuffInvalid(removeEntries);
				m_commandNum = m_actionNum;

				if(!this.IsEnemy()){ 
					Gui.Api.SetBattlePlayerAttackCount(
						m_actionNum, GuiBattlePlayerTurnEffect.None);
				}
				UpdateStatusEffectGui(false);
			}
			return canAction;
		}

		/// <summary>
		/// Actions are cleared at turn end except in party or PvP-test play, where a player's
		/// remainder carries into the next ReadyAction sum. In party mode, enemies are still
		/// cleared.
		/// </summary>
		public void OnTurnEnd()
		{
			if(!Ixrelin.App.Api.IsPartyMode() && !BattleManager.Instance.PvpTest){
				m_actionNum = 0;
			}
			if(Ixrelin.App.Api.IsPartyMode() && IsEnemy()){
				m_actionNum = 0;
			}
			m_actionFlagBit = 0;
			m_actionEndRequest = false;
			m_actionEndWaitSec = 0;
			m_actionManaNum = 0;
			m_actionDamageGroupParam = 0;
			m_actionTargetValidHitIndexBit = 0;
			m_turnFlagBit = 0;
			
			this.UpdateRevengeDamage();
			
			if(this.IsPlayer())
			{
				DbManager.BattleData battleData = Db.Api.GetBattleData();
				// The optima effect counter ticks down only while an optima type is set (not -1),
				// and stops at zero.
				if(battleData.optimaType != -1)
				{
					if(battleData.optimaEffectCount > 0) battleData.optimaEffectCount--;
				}
			}

			// A broken actor keeps its AI's taken-damage bits.
			if(IsBreak()) return;
			
			if(m_ai != null)
			{
				m_ai.TakeDamageBit = 0;
				m_ai.TakeDamageAttributeBit = 0;
			}
		}

		/// <summary>
		/// Card ability charge turns tick once per enemy turn and stop at zero.
		/// </summary>
		public void OnEnemyTurnEnd()
		{
			if(this.IsPlayer())
			{
				if(m_cardAbilityInfos != null)
				{
					for(int i = 0; i < m_cardAbilityInfos.Length; i++)
					{
						if(m_cardAbilityInfos[i].chargeTurn > 0)
						{
							m_cardAbilityInfos[i].chargeTurn--;
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the per-action fields, a subset of what OnTurnEnd resets. The chain count grows
		/// only when a player targets a non-player.
		/// </summary>
		public void OnActionStart(bool freeAction = false)
		{
			m_actionFlagBit = 0;
			m_actionManaNum = 0;
			m_actionDamageGroupParam = 0;
			m_actionTargetValidHitIndexBit = 0;
			
			if(this.IsPlayer())
			{
				BattleManager.Instance.OnPlayerActionStart(freeAction);
				BattleManager.Instance.SetFairyFollowPlayer(false);
				BattleManager.Instance.ShowGuardFairy();
				if(!this.TargetActor.IsPlayer()) BattleManager.Instance.ChainNum++;
			}
			
			if(Ixrelin.App.Api.IsPartyMode() && IsEnemy() && m_targetActor != null && !m_targetActor.IsParty(this)){
				 // Sets one bit per target party slot, taken mod 32 so it stays within an int.
				 // Slot 33 sets bit 1.
				 m_enemyTargetIndexBit |= 1 << (m_targetActor.PartySlot % 32); 
			}

			m_actionEndRequest = false;
			m_actionEndWaitSec = 0;
			
			this.StopAbilityStateSoundLoop();
			
			m_updateStatusEffectActionEnd = true;
		}

		/// <summary>
		/// For a player, cleanup runs only when ending one of the listed action states. For other
		/// actors, the actor is warped back to m_placementPos when the ability record asks for it.
		/// Both paths then update the end-of-action status effects and request the action end.
		/// </summary>
		public void OnActionEnd()
		{
			if(this.IsPlayer()){
				if(State == StateType.Ability ||
					State == StateType.CloseAttack ||
					State == StateType.Recast ||
					State == StateType.JobChange ||
					State == StateType.OptimaChange
				){
					if(m_jobAbilityEffectHandle != null)
					{
						Effect.Api.SetEffectLoopOff(m_jobAbilityEffectHandle);
						m_jobAbilityEffectHandle = null;
					}
					var abilityElem = GetBattleAbilityElem();
					if(abilityElem != null){
						if(m_abilityWeaponEffect){
							m_abilityWeaponEffect = false;
							// The record value is shifted down by one to get the attribute.
							// ProcType.Wind plus the attribute picks the matching enchant proc.
							// When no such enchant is active, the ability's weapon effect is
							// replaced by the enchant effect.
							ElementAttributeType attr = (ElementAttributeType)(abilityElem.GetSbyteValue29() - 1);
							if(attr != ElementAttributeType.None
								&& !m_statusEffect.IsEntry((BattleStatusEffect.ProcType)((int)BattleStatusEffect.ProcType.Wind + (int)attr))
							){
								this.SetWeaponEffectLoopOff();
								SetEnchantWeaponEffect();
							}
						}
						else if(m_normalAttackNum == 0 && m_weaponEffectHandle[0] == null){
							SetEnchantWeaponEffect();
						}
					}
					BattleManager.Instance.OnPlayerActionEnd();
					Gui.Api.SetBattlePlayerActionName(string.Empty);
					Field.Api.SetPhysicsGroupEnable(instance, "l_look_ik", Motion.PhysicsGroupEnableLayer.Battle, true);

					m_prevUseCardAbilityAttribute = GetUseCardAbilityAttribute();
					m_useCardAbilityIndex = -1;
					
					PlayerActionType = Ixrelin.Battle.PlayerActionType.None;
				}
			}
			else{
				RecordSheet18.Record abilityElem = GetBattleAbilityElem();
				if(abilityElem != null && (abilityElem.GetVerifiedSbyteValue73() == (int)DbManager.AbilityReverseActionType.WarpPosition ||
					abilityElem.GetVerifiedSbyteValue75() == (int)DbManager.AbilityPlaceMentCancelType.TargetIs ))
					this.chara.transform.position = m_placementPos;
			}
			
			UpdateStatusEffectActionEnd();

			// IsActionEnd still waits on the end wait and the ability wait time.
			m_actionEndRequest = true;

			// Pad combo state is reset to neutral: combo 0 and damage rate 1.
			if(m_padAbility){
				m_padAbility = false;
				DbManager.BattleData battleData = Db.Api.GetBattleData();
				battleData.padCombo = 0;
				battleData.padDamageType = 0;
				battleData.padDamageRate = 1;
				battleData.padUseElementBonusCount = 0;
				battleData.padComboBonusCount = 0;
				Gui.Api.HidePadCombo();
				Gui.Api.HidePadTurnCount();
				Gui.Api.HidePadAttackPower();
			}
		}

		/// <summary>
		/// The fairy flag is discarded, but a fairy cheer is still consumed.
		/// </summary>
		public int GetActionNumBase()
		{
			bool affectedByFairy;
			return GetActionNumBase(out affectedByFairy);
		}

		/// <summary>
		/// A player rolls from a CountRecordSheet row picked by a parameter slot: 0 by default, the
		/// party parameter type in party mode, or 1000 for a sub player. Count1 and Count3 are
		/// weights for the results Count2 and Count4. With weights 3 and 1, total is 4, rolls 0..2
		/// give Count2 and 3 gives Count4. A missing row or a zero total leaves 1.
		/// </summary>
		public int GetActionNumBase(out bool affectedByFairy)
		{
			int result = 1;
			if(this.IsPlayer())
			{
				int slotNo = 0;
				if(Ixrelin.App.Api.IsPartyMode())
				{
					int[] partyParameterType = Ixrelin.Party.Api.GetPartyParameterType();
					slotNo = partyParameterType[m_partySlot];
				}
				else if(m_playerSub)
				{
					slotNo = 1000;
				}

				int index = Db.Api.GetParameter(DbManager.ParameterType.PARAMETER_TYPE_BUILDSP_ACT0 + slotNo);
				CountRecordSheet.CountRecord actionNumChance = Ixrelin.DataSheet.CountRecordSheet.Find(index.ToString());
				if(actionNumChance != null)
				{
					int total = actionNumChance.GetCount1() + actionNumChance.GetCount3(); 
					if(0 < total)
					{
						int rand = (int)(Api.GetRandomUnsignedInteger() % total);
						if(rand < actionNumChance.GetCount1())
						{
							result = actionNumChance.GetCount2();
						}
						else
						{
							result = actionNumChance.GetCount4();
						}
					}
				}
				// The fairy cheer is used up here, adding one action.
				if(BattleManager.Instance.FairyActor != null && BattleManager.Instance.FairyActor.CheerEffect)
				{
					result++;
					BattleManager.Instance.FairyActor.CheerEffect = false;
					affectedByFairy = true;
				}
				else
				{
					affectedByFairy = false;
				}

				// Haste and slow round half up. With haste 1 becomes 2 and 3 becomes 5; with slow
				// 1 stays 1 and 3 becomes 2.
				if(m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Haste))	result = (int)(result * 1.5f + 0.5f);
				if(m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Slow))	result = (int)(result * 0.5f + 0.5f);
			}
			else
			{
				// Enemies start from their stored max and shift by one for haste or slow.
				result = m_actionNumMax;
				if(m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Haste))	result++;
				if(m_statusEffect.IsEntry(BattleStatusEffect.ProcType.Slow))	result--;
				affectedByFairy = false;
			}
			return result;
		}

		/// <summary>
		/// The end is requested only when no abilities are queued and the current ability record
		/// has no value in text field 62. Enemies also get a random wait scaled by the resident
		/// turnEndRandomWaitSec, whose default is 0.5.
		/// </summary>
		public void RequestActionEnd()
		{
			if(m_requestAbilitys.Count == 0){
				RecordSheet18.Record abilityElem = GetBattleAbilityElem();
				if(abilityElem == null || string.IsNullOrEmpty(abilityElem.GetVerifiedTextValue62())) {
					m_actionEndRequest = true;
					if(IsEnemy()) m_actionEndWaitSec = Api.GetPlayerMovementRandomSingleFloat() * Field.Api.GetResidentFloat("turnEndRandomWaitSec", 0.5f);
				}
			}
		}
		
		/// <summary>
		/// All four conditions must hold. An ability in its Escape substate holds the action open.
		/// </summary>
		public bool IsActionEnd()
		{
			return m_actionEndRequest && m_actionEndWaitSec <= 0 && m_abilityWaitTime.GetSecond() == 0 && !(this.State == BattleActor.StateType.Ability && m_abilitySubState == BattleActor.AbilitySubStateType.Escape);
		}

		/// <summary>
		/// Distance sets the backstep: up to 2 gives b_back5 moving 1, up to 4 gives b_back4 moving
		/// 2, and anything further gives b_back1 moving 4, all as resident defaults. A distance of
		/// 3 picks b_back4.
		/// </summary>
		public void GetToIdleBackStepMotionInfo(out string motionName, out float motionMoveDistance, float distance)
		{
			motionName = string.Empty;
			motionMoveDistance = 0.0f;
			float smallBorder = Field.Api.GetResidentFloat("sBackstepBorderDistance", 2.0f);
			float middleBorder = Field.Api.GetResidentFloat("mBackstepBorderDistance", 4.0f);
			if(distance <= smallBorder)
			{
				motionName = "b_back5";
				motionMoveDistance = Field.Api.GetResidentFloat("sBackstepMotionMoveDistance", 1.0f);
			}
			else if(distance <= middleBorder)
			{
				motionName = "b_back4";
				motionMoveDistance = Field.Api.GetResidentFloat("mBackstepMotionMoveDistance", 2.0f);
			}
			else
			{
				motionName = "b_back1";
				motionMoveDistance = Field.Api.GetResidentFloat("lBackstepMotionMoveDistance", 4.0f);
			}
		}

		/// <summary>
		/// A nonzero level sheet weight for the current scene overrides the random value. Otherwise
		/// it interpolates, so with a factor of 0.5 and the defaults 1.5 and 3.0 the distance is
		/// 2.25.
		/// </summary>
		public float GetConnectBackStepMoveDistance()
		{
			DataSheet.LevelSheet.LevelRecord sheet = DataSheet.LevelSheet.Find(BattleManager.Instance.currentBattleScene);
			if(sheet != null && sheet.GetWeight() != 0.0f)
			{
				return sheet.GetWeight();
			}

			float min = Field.Api.GetResidentFloat("cBackstepMoveDistanceMin", 1.5f);
			float max = Field.Api.GetResidentFloat("cBackstepMoveDistanceMax", 3.0f);
			return (max - min) * Api.GetPlayerMovementRandomSingleFloat() + min;
        }
        
        /// <summary>
        /// Copies item fields 10 through 16 into a seven-entry array in that order.
        /// </summary>
        public static int[] GetManaCosts(ItemSheet12.ItemRecord cardElem)
		{
			int[] manaCosts = 
			{
				cardElem.GetValueSbyte10(),
				cardElem.GetValueSbyte11(),
				cardElem.GetValueSbyte12(),
				cardElem.GetValueSbyte13(),
				cardElem.GetValueSbyte14(),
				cardElem.GetValueSbyte15(),
				cardElem.GetValueSbyte16(),
			};
			return manaCosts;
		}
        
		/// <summary>
		/// A zero intParam on an attach clip falls back to a fixed element id. Setting
		/// m_weaponAttach lets ResetWeaponParent restore the weapons later.
		/// </summary>
		public void OnEnterBattleClip(Ixrelin.Scheduler.BattleClip clip)
		{
			switch(clip.type)
			{
				case Ixrelin.Scheduler.BattleClip.Type.Weapon0Attach:
					if(m_weaponGameObject != null && m_weaponGameObject[0])
					{
						int attach = clip.intParam;
						if(attach == 0) attach = 30;
						CustomTransform.SetParentLocalKeep(m_weaponGameObject[0].transform, chara.GetElementIdTransform(Field.ExtensionElementIdDefinition.GetName(attach)));
						m_weaponAttach = true;
					}
					break;
				case Ixrelin.Scheduler.BattleClip.Type.Weapon1Attach:
					if(m_weaponGameObject != null && m_weaponGameObject[1])
					{
						int attach = clip.intParam;
						if(attach == 0) attach = 29;
						CustomTransform.SetParentLocalKeep(m_weaponGameObject[1].transform, chara.GetElementIdTransform(Field.ExtensionElementIdDefinition.GetName(attach)));
						m_weaponAttach = true;
					}
					break;
				case Ixrelin.Scheduler.BattleClip.Type.WeaponActive:
					// Any nonzero intParam means active. With no weapon objects, the constrained
					// objects are toggled instead.
					bool active = (clip.intParam == 0) ? false : true;
					if(m_weaponGameObject != null)
					{
						if(m_weaponGameObject[0])
						{
							m_weaponGameObject[0].SetActive(active);
						}
						if(m_weaponGameObject[1])
						{
							m_weaponGameObject[1].SetActive(active);
						}
					}
					else
					{
						for(int i = 0; i < chara.constrainedObjects.Count; i++)
						{
							if(chara.constrainedObjects[i] != null)	chara.constrainedObjects[i].SetActive(active);
						}
					}
					break;
				// Collision is switched on and off through the collider's trigger flag, not by
				// enabling the collider.
				case Ixrelin.Scheduler.BattleClip.Type.CollisionOn:
					{
						Collider c = chara.GetComponent<Collider>();
						if(c)
						{
							c.isTrigger = false;
						}
					}
					break;
				case Ixrelin.Scheduler.BattleClip.Type.CollisionOff:
					{
						Collider c = chara.GetComponent<Collider>();
						if(c)
						{
							c.isTrigger = true;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Returns the weapons to the right and left active elements only after a clip moved them.
		/// </summary>
		public void ResetWeaponParent()
		{
			if(m_weaponAttach && m_weaponGameObject != null)
			{
				if(m_weaponGameObject[0]) CustomTransform.SetParentLocalKeep(m_weaponGameObject[0].transform, chara.GetElementIdTransform(Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.WEP_ACTIVE_RIGHT)));
				if(m_weaponGameObject[1]) CustomTransform.SetParentLocalKeep(m_weaponGameObject[1].transform, chara.GetElementIdTransform(Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.WEP_ACTIVE_LEFT)));
				m_weaponAttach = false;
			}
		}

		public void SetWeaponActive()
		{
			if(m_weaponGameObject != null)
			{
				if(m_weaponGameObject[0])
				{
					m_weaponGameObject[0].SetActive(true);
				}
				if(m_weaponGameObject[1])
				{
					m_weaponGameObject[1].SetActive(true);
				}
			}
			else
			{
				for(int i = 0; i < chara.constrainedObjects.Count; i++)
				{
					if(chara.constrainedObjects[i] != null)	chara.constrainedObjects[i].SetActive(true);
				}
			}
		}

		/// <summary>
		/// Destroys both weapon effects at once, unlike SetAbsorbEffectLoopOff, which lets the
		/// effect finish its loop.
		/// </summary>
		public void SetWeaponEffectLoopOff()
		{
			if(m_weaponEffectHandle[0] != null)
			{
				Effect.Api.DestroyEffect(m_weaponEffectHandle[0]);
				m_weaponEffectHandle[0] = null;
			}
			if(m_weaponEffectHandle[1] != null)
			{
				Effect.Api.DestroyEffect(m_weaponEffectHandle[1]);
				m_weaponEffectHandle[1] = null;
			}
		}

		public void SetAbsorbEffectLoopOff()
		{
			if(m_absorbEffectHandle != null)
			{
				Effect.Api.SetEffectLoopOff(m_absorbEffectHandle);
				m_absorbEffectHandle = null;
			}
		}

		public void CreateAbsorbEffect()
		{
			Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
			arg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty);
			arg.m_strSubResource = "eisyou_002";
			arg.m_BindActor = chara.gameObject;
			m_absorbEffectHandle = Effect.Api.CreateInstance(arg);
		}
		
		/// <summary>
		/// Destroys the weapon, absorb and job ability effects immediately and clears their
		/// handles, so repeat calls do nothing.
		/// </summary>
		public void DestroyEffect()
		{
			if(m_weaponEffectHandle != null)
			{
				if(m_weaponEffectHandle[0] != null)
				{
					Effect.Api.DestroyEffect(m_weaponEffectHandle[0]);
					m_weaponEffectHandle[0] = null;
				}

				if(m_weaponEffectHandle[1] != null)
				{
					Effect.Api.DestroyEffect(m_weaponEffectHandle[1]);
					m_weaponEffectHandle[1] = null;
				}
			}

			if(m_absorbEffectHandle != null)
			{
				Effect.Api.DestroyEffect(m_absorbEffectHandle);
				m_absorbEffectHandle = null;
			}

			if(m_jobAbilityEffectHandle != null)
			{
				Effect.Api.DestroyEffect(m_jobAbilityEffectHandle);
				m_jobAbilityEffectHandle = null;
			}
		}

		public int PlayStateSound(StateSound.StateSoundType type)
		{
			return PlayStateSound(type, instance.transform);
		}

		/// <summary>
		/// Players use the key "player" and a job costume flag taken from the job design record.
		/// Other actors use their spec. Returns 0 when chara is missing or the spec has no sound
		/// setting.
		/// </summary>
		public int PlayStateSound(StateSound.StateSoundType type, Transform transform)
		{
			int handle = 0;
			string key;
			bool jobCostume = false;
			if(IsPlayer())
			{
				key = "player";
				
				string job = Db.Api.GetEquipment(m_deck, Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);
				RecordSheet9.Record jobDesignElem = RecordSheet9.Find(job);
				jobCostume = jobDesignElem != null ? jobDesignElem.GetDuration() == 1: false;
			}
			else
			{
				key = chara.spec;
			}
			if(chara)
			{
				UnitSheet2.UnitRecord soundSetting = UnitSheet2.Find(chara.spec);
				if(soundSetting != null)
				{
					handle = Sound.Api.PlayStateSound(type, key, soundSetting, transform, jobCostume);
				}
			}
			return handle;
		}

		public bool RandomAttribute
		{
			get
			{
				return m_randomAttribute;
			}
			set
			{
				m_randomAttribute = value;
			}
		}

		public bool UnknownAttribute
		{
			get
			{
				return m_unknownAttribute;
			}
			set
			{
				m_unknownAttribute = value;
			}
		}

		public bool BpSpecialCalc
		{
			get
			{
				return m_bpSpecialCalc;
			}
		}

		public bool IsInNeutralArea()
		{
			return (m_areaState == AreaStateType.In && m_state == StateType.Idle);
		}

		public CardAbilityInfo[] CardAbilityInfos{get{return m_cardAbilityInfos;}}

		/// <summary>
		/// True when both actors are on the same side. False for null.
		/// </summary>
		public bool IsParty(BattleActor actor)
		{
			bool party = false;
			if(actor != null)
			{
				party = (this.IsEnemy() && actor.IsEnemy() || this.IsPlayer() && actor.IsPlayer());
			}
			return party;
		}

		public bool IsActive()
		{
			return (this.State != BattleActor.StateType.Dead) && (this.State != BattleActor.StateType.Escape) && chara.gameObject.activeInHierarchy;
		}

		public bool IsRewardWait()
		{
			return (m_delayRewardWaitSec > 0);
		}

		public bool IsEscape()
		{
			return this.State == BattleActor.StateType.Escape;
		}

		/// <summary>
		/// When the ability's retreat type is ClassLeave and no motion name is set, the escape
		/// substate is entered, which holds IsActionEnd at false.
		/// </summary>
		public void SetAiAbilityState()
		{
			State = StateType.Ability;
			RecordSheet18.Record abilityElem = GetBattleAbilityElem();
			if(abilityElem.GetVerifiedSbyteValue11() == (int)DbManager.AbilityRetreatType.ClassLeave && string.IsNullOrEmpty(m_playMotionName))
			{
				m_abilitySubState = AbilitySubStateType.Escape;
			}
		}

		/// <summary>
		/// Hides the enemy and records its escape in battle data. It uses the first slot that
		/// already holds the current action id or is still free (-1). If every slot is taken,
		/// nothing is recorded, and the enemy flag is set only when EnemyIndex is within range.
		/// </summary>
		private void EscapeEnemy()
		{
			if(BattleManager.Instance.GetEnemyNum(true) == 1) {
				BattleManager.Instance.LastEnemyEscape = true;
			}
			State = StateType.Escape;
			Gui.Api.DestroyBattleEnemyHpBar(this);
			chara.gameObject.SetActive(false);
			int actionId = Zone.Api.GetActionIndex();
			DbManager.BattleData battleData = Db.Api.GetBattleData();
			int index = -1;
			for(int i = 0; i < battleData.enemyEscapeActionIndex.Length; i++)
			{
				if(battleData.enemyEscapeActionIndex[i] == actionId || battleData.enemyEscapeActionIndex[i] == -1)
				{
					index = i;
					break;
				}
			}
			if(index != -1)
			{
				battleData.enemyEscapeActionIndex[index] = actionId;
				if(0 <= EnemyIndex && EnemyIndex < battleData.enemyEscapeCharaFlags.GetLength(1))
				{
					battleData.enemyEscapeCharaFlags[index, EnemyIndex] = true;
				}
			}
		}

		public int EnemyIndex
		{
			get
			{
				return m_enemyIndex;
			}
		}

		public PlayerActionType PlayerActionType
		{
			get
			{
				return m_playerActionType;
			}
			set
			{
				m_playerActionType = value;
			}
		}

		public AreaStateType AreaState
		{
			get
			{
				return m_areaState;
			}
			set
			{
				m_areaState = value;
			}
		}

		/// <summary>
		/// Clearing the handle makes later calls do nothing.
		/// </summary>
		private void StopAbilityStateSoundLoop()
		{
			if(m_abilityStateSoundLoopHandle != 0)
			{
		        Sound.Api.StopSound(m_abilityStateSoundLoopHandle, 500);
				m_abilityStateSoundLoopHandle = 0;
			}
		}

		public bool IsUseCardAbilitySkill(DbManager.AbilitySkillType abilitySkillType)
		{
			return IsUseCardAbilitySkill(m_useCardAbilityIndex, abilitySkillType);
		}

		/// <summary>
		/// An index of -1 means no card ability and returns false. Otherwise the search stops at
		/// the first matching skill type.
		/// </summary>
		public bool IsUseCardAbilitySkill(int cardAbilityIndex, DbManager.AbilitySkillType abilitySkillType)
		{
			bool ret = false;
			if(cardAbilityIndex != -1)
			{
				for(int i = 0; i < m_cardAbilityInfos[cardAbilityIndex].abilitySkillList.Count && !ret; i++)
				{
					ret = (m_cardAbilityInfos[cardAbilityIndex].abilitySkillList[i].skill_type == abilitySkillType);
				}
			}
			return ret;
		}
	}
}
