/*
 * Keeps the timed status effects on one battle actor as a list of entries, each tied by id to a
 * UnitSheet record that supplies its group, its reverse group, two proc types and their values.
 * Add merges a new effect with any entry of the same, opposing or same-class group, keeps new
 * entries roughly ordered by turns left, and trims the list to a size cap. Turns run down in
 * OnReadyAction, or in UpdateActionEnd for action groups after OnAction has marked an action;
 * DecrementActionNum handles entries carrying the ActionNum proc. Queries such as GetValue and
 * IsEntry read the sheet records, and each mutating call reports removed entries and
 * elemental-gauge flags through a shared Result. GetEntries and SetEntries save and restore the
 * list as integer rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.DataSheet;
using Ixrelin.App;
using Ixrelin.Field;

namespace Ixrelin.Battle
{
	public class BattleStatusEffect
	{
		/// <summary>
		/// Filled in by the mutating methods and read by the caller: removed entries, and whether
		/// the elemental gauge must be reset (a force entry went away) or refreshed (a gauge proc
		/// was added or a deforce entry went away).
		/// </summary>
		public class Result
		{
			public bool resetElementalGauge;
			public bool updateElementalGauge;
			public List<BattleStatusEffect.Entry> removeEntries = new List<BattleStatusEffect.Entry>();
		}
		
		/// <summary>
		/// One active effect; group and reverseGroup are copied from the sheet record named by id
		/// so the list can be scanned without a sheet lookup.
		/// </summary>
		public class Entry
		{
			public string id;
			/// <summary>
			/// Turns left; Add clamps to 99; entries with negative turns are not counted down by
			/// OnReadyAction or UpdateActionEnd, and RemoveIgnorePermanent targets those.
			/// </summary>
			public int turn;
			/// <summary>
			/// Per-group amount: a stack count for element drives, a pool for shields and drains, a
			/// multiplier for parameter-scale groups, and a match key for provoke.
			/// </summary>
			public int param;
			/// <summary>
			/// Compared as integers, so Normal &lt; Strong &lt; Ignore; Ignore entries are skipped
			/// by nearly every query here.
			/// </summary>
			public BattleStatusEffect.StateType state;
			public BattleStatusEffect.GroupType group;
			public BattleStatusEffect.GroupType reverseGroup;
			/// <summary>
			/// Entries with active false add nothing in GetValue until OnAction sets the flag.
			/// </summary>
			public bool active;
			/// <summary>
			/// Only entries with this set are counted down by UpdateActionEnd.
			/// </summary>
			public bool updateActionEnd;
			
			public Entry()
			{
			}
			
			/// <summary>
			/// Copies the effect data but leaves active and updateActionEnd false, so the copy
			/// counts in GetValue only after the next OnAction.
			/// </summary>
			public Entry(BattleStatusEffect.Entry target)
				: this()
			{
				this.id = target.id;
				this.turn = target.turn;
				this.param = target.param;
				this.state = target.state;
				this.group = target.group;
				this.reverseGroup = target.reverseGroup;
			}
		}
		
		/// <summary>
		/// Several names share a value (BuffStart and Barrier, DebuffStart and Bio, BuffStart2 and
		/// TakeOverFire), so the start and end markers act as inclusive or exclusive range bounds
		/// rather than separate groups.
		/// </summary>
		public enum GroupType
		{
			None = 0,
			BuffStart = 1,
			Barrier = 1,
			Brave = 2,
			Syncle = 3,
			Sence = 4,
			Endrain = 5,
			Regene = 6,
			Haste = 7,
			Shield = 8,
			Berserk = 9,
			Clit = 10,
			ForceFire = 11,
			ForceWater = 12,
			ForceWind = 13,
			ForceEarth = 14,
			ForceLight = 15,
			ForceDark = 16,
			ElementDriveFire = 17,
			ElementDriveWater = 18,
			ElementDriveWind = 19,
			ElementDriveEarth = 20,
			ElementDriveLight = 21,
			ElementDriveDark = 22,
			Veil = 23,
			AttributeEnhanceFire = 24,
			AttributeEnhanceWater = 25,
			AttributeEnhanceWind = 26,
			AttributeEnhanceEarth = 27,
			AttributeEnhanceLight = 28,
			AttributeEnhanceDark = 29,
			AttributeEnchantFire = 30,
			AttributeEnchantWater = 31,
			AttributeEnchantWind = 32,
			AttributeEnchantEarth = 33,
			AttributeEnchantLight = 34,
			AttributeEnchantDark = 35,
			BreakDefenseUp = 36,
			RecoveryElementProbUp = 37,
			BreakDisable = 38,
			OneTimeBrave = 39,
			OneTimeSyncle = 40,
			Anger = 41,
			OneTimeElementDriveUp = 42,
			HighVeil = 43,
			MartialArts = 44,
			MartialCombat = 45,
			NormalAttackHitAll = 46,
			Charge = 47,
			BuffEnd = 48,
			DebuffStart = 50,
			Bio = 50,
			Stun = 51,
			Debarrier = 52,
			Debrave = 53,
			Slow = 54,
			Desyncle = 55,
			Desence = 56,
			Deshield = 57,
			Declit = 58,
			Weak = 59,
			DeforceFire = 60,
			DeforceWater = 61,
			DeforceWind = 62,
			DeforceEarth = 63,
			DeforceLight = 64,
			DeforceDark = 65,
			ParameterDown = 66,
			BreakDefenseDown = 67,
			Blin = 68,
			Thorn = 69,
			CriticalDefenseDown = 70,
			FighterMissmatch = 71,
			RangerMissmatch = 72,
			MagicianMissmatch = 73,
			MonkMissmatch = 74,
			Sadness = 75,
			Provoke = 76,
			GimmickMr0901 = 82,
			GimmickMr0301 = 83,
			Sleep = 84,
			DebuffEnd = 85,
			BuffStart2 = 100,
			TakeOverFire = 100,
			TakeOverWater = 101,
			TakeOverWind = 102,
			TakeOverEarth = 103,
			TakeOverLight = 104,
			TakeOverDark = 105,
			FighterStatusUp = 106,
			RangerStatusUp = 107,
			MagicianStatusUp = 108,
			MonkStatusUp = 109,
			BuffEnd2 = 110,
			/// <summary>
			/// Bounds of the ranges BattleUtility classifies groups by: the parameter scaling
			/// buffs, the element forces, element drives and enchants, their debuff counterparts and
			/// the second buff range.
			/// </summary>
			MaxhpRatio = Barrier,
			Avoid = Clit,
			Force = ForceFire,
			ForceEnd = ForceDark,
			ElementDriveStart = ElementDriveFire,
			ElementDriveEnd = ElementDriveDark,
			AttributeEnchantWhite = AttributeEnchantFire,
			AttributeEnchantNone = AttributeEnchantDark,
			Deforce = DeforceFire,
			DeforceEnd = DeforceDark,
			ForceBuffStart = BuffStart2,
			ForceBuffEnd = BuffEnd2
		}
		
		/// <summary>
		/// Proc numbers stored in a record's two proc slots; the element families sit at fixed
		/// bases (110, 120, 130, 140) so an element is found by subtracting the base.
		/// </summary>
		public enum ProcType
		{
			None = 0,
			BraveDamage = 1,
			TakeDamage = 2,
			Synchro = 3,
			Break = 4,
			Drain = 5,
			TurnRecovery = 6,
			ReductionDamage = 7,
			Critical = 8,
			SufferDamageWeak = 9,
			ActionNum = 10,
			DebuffResist = 11,
			EnhanceDamageFire = 12,
			EnhanceDamageWater = 13,
			EnhanceDamageWind = 14,
			EnhanceDamageEarth = 15,
			EnhanceDamageLight = 16,
			EnhanceDamageDark = 17,
			GiveDamage = 18,
			TakeBreakDamage = 19,
			AttackMissProb = 20,
			RecoveryElementProbAdd = 21,
			TakeCritical = 22,
			JobAbilityGauge = 23,
			ElementDriveCount = 24,
			TakeOverFire = 25,
			TakeOverWater = 26,
			TakeOverWind = 27,
			TakeOverEarth = 28,
			TakeOverLight = 29,
			TakeOverDark = 30,
			MagicDamageFire = 31,
			NormalAttackJobAbilityGaugeAdd = 32,
			FighterStatusUp = 33,
			RangerStatusUp = 34,
			MagicianStatusUp = 35,
			MonkStatusUp = 36,
			JobAbilityRatioDamageUp = 90,
			JobAbilityRatioBreakDamageUp = 91,
			NormalAttackHitAll = 92,
			Haste = 100,
			Slow = 101,
			DefenceZero = 102,
			CriticalZero = 103,
			BreakDisable = 104,
			FighterMissmatch = 105,
			RangerMissmatch = 106,
			MagicianMissmatch = 107,
			MonkMissmatch = 108,
			JobAbilityGaugeAddZero = 109,
			ElementalGaugeMaxFire = 110,
			ElementalGaugeMaxWater = 111,
			ElementalGaugeMaxWind = 112,
			ElementalGaugeMaxEarth = 113,
			ElementalGaugeMaxLight = 114,
			ElementalGaugeMaxDark = 115,
			ElementalGaugeZeroFire = 120,
			ElementalGaugeZeroWater = 121,
			ElementalGaugeZeroWind = 122,
			ElementalGaugeZeroEarth = 123,
			ElementalGaugeZeroLight = 124,
			ElementalGaugeZeroDark = 125,
			ReductionDamageFire = 130,
			ReductionDamageWater = 131,
			ReductionDamageWind = 132,
			ReductionDamageEarth = 133,
			ReductionDamageLight = 134,
			ReductionDamageDark = 135,
			EnchantFire = 140,
			EnchantWater = 141,
			EnchantWind = 142,
			EnchantEarth = 143,
			EnchantLight = 144,
			EnchantDark = 145,
			Provoke = 150,
			TurnSkip = 151,
			/// <summary>
			/// Bounds of the element ranges read by offset: gauge to the maximum (Force, UP) or to
			/// zero (Deforce, DOWN), reduction of damage taken by element, and the enchants.
			/// </summary>
			Force = ElementalGaugeMaxFire,
			ForceEnd = ElementalGaugeMaxDark,
			ContinuousDamageFire = ElementalGaugeMaxFire,
			ForceDamageArmored = ElementalGaugeMaxDark,
			ElementalGauge_FireUP = ElementalGaugeMaxFire,
			ElementalGauge_DarkUP = ElementalGaugeMaxDark,
			Deforce = ElementalGaugeZeroFire,
			DeforceEnd = ElementalGaugeZeroDark,
			DebuffFire = ElementalGaugeZeroFire,
			DebuffTimeSpeedEtherTelescopic = ElementalGaugeZeroDark,
			ElementalGauge_FireDOWN = ElementalGaugeZeroFire,
			ElementalGauge_DarkDOWN = ElementalGaugeZeroDark,
			TakeDamageFire = ReductionDamageFire,
			ReductionDamageAll = ReductionDamageFire + (int)ElementAttributeType.Almighty,
			ChangeAttributeWhite = EnchantFire,
			ChangeAttributeNone = EnchantDark,
			IronSoul = EnchantFire,
			Wind = EnchantFire,
			/// <summary>
			/// Status effect ids given to BattleActor.AddStatusEffect. The plain buffs and debuffs
			/// share the number of their group (as ss809StatusIds and the immunity ids do); the
			/// skill-made effects below have ids of their own, each element or job range in
			/// element order from its first id.
			/// </summary>
			BuffStart = (int)GroupType.BuffStart,
			Barrier = (int)GroupType.Barrier,
			Brave = (int)GroupType.Brave,
			Syncle = (int)GroupType.Syncle,
			Regen = (int)GroupType.Regene,
			Clit = (int)GroupType.Clit,
			DebuffStart = (int)GroupType.DebuffStart,
			Stun = (int)GroupType.Stun,
			Debarrier = (int)GroupType.Debarrier,
			Debrave = (int)GroupType.Debrave,
			Desyncle = (int)GroupType.Desyncle,
			CounterExecFire = 160,
			RatioStatusAbilityAttackForOwnElementFire = 170,
			AutoAttack = 180,
			AutoCover = 181,
			TurnActionNum = 182,
			RatioStatusAbilityAttack = 183,
			HitEndStatusAbilityAttackToAll = 184,
			BreakDamageElementNoneWeakness = 190,
			BreakDamageFire = 191,
			BreakDamageWater = 192,
			BreakDamageWind = 193,
			BreakDamageEarth = 194,
			BreakDamageLight = 195,
			VsEnchantFire = 200,
			VsEnchantWater = 201,
			VsEnchantWind = 202,
			VsEnchantEarth = 203,
			VsEnchantLight = 204,
			VsEnchantDark = 205
		}

		/// <summary>
		/// Status effect ids that are not named by a proc: the element resists added by a recast,
		/// one per element from RESIST_FIRE, each reducing damage taken by its element.
		/// </summary>
		public static class SpecialEffectId
		{
			public const int RESIST_FIRE = (int)ProcType.ReductionDamageFire;
			/// <summary>
			/// Each further element resist is RESIST_FIRE plus that element's enum value.
			/// </summary>
			public const int RESIST_WATER = RESIST_FIRE + (int)ElementAttributeType.Water;
		}

		/// <summary>
		/// Index into the array GetEntry returns for the GimmickMr0901 group ({ id, turn, state,
		/// param }): its turns hold the fire resist left, which a fire resist lowers.
		/// </summary>
		public enum GimmickMr0901ParamIndex
		{
			RESIST_FIRE = 1
		}

		/// <summary>
		/// Status parameter kinds; a dying actor removes (1 << CurseRecover) debuffs.
		/// </summary>
		public enum ParamType
		{
			CurseRecover = 0
		}
		
		public enum StateType
		{
			Normal,
			Strong,
			Ignore
		}
		
		/// <summary>
		/// The turn clamps in this class use the same limit of 99.
		/// </summary>
		private const int TurnMax = 99;
		
		/// <summary>
		/// Used for the deck's job attributes when gauge procs are added and for the player check
		/// that picks the list size cap.
		/// </summary>
		private BattleActor m_actor;
		
		/// <summary>
		/// Insertion order matters: Add inserts by turns, replaced entries move to the end, and
		/// several removals work from the end backwards.
		/// </summary>
		private List<BattleStatusEffect.Entry> m_entries = new List<BattleStatusEffect.Entry>();
		
		/// <summary>
		/// Set by OnAction and cleared by UpdateActionEnd so each action counts down action groups
		/// once.
		/// </summary>
		private bool m_isAction;
		
		public BattleStatusEffect(BattleActor actor)
		{
			this.m_actor = actor;
		}
		
		/// <summary>
		/// Returns true when an entry was created or changed; null records and zero turns do
		/// nothing and return false.
		/// </summary>
		public bool Add(ref BattleStatusEffect.Result result, UnitSheet.UnitRecord element, int turn, BattleStatusEffect.StateType state, int param = 0, bool active = true)
		{
			bool result2 = false;
			if (element != null && turn != 0)
			{
				// Group comes from the record's strength slot, and the two proc types from its
				// intellect and armor slots.
				BattleStatusEffect.GroupType group = (BattleStatusEffect.GroupType)element.GetStrength();
				BattleStatusEffect.ProcType[] array = new BattleStatusEffect.ProcType[]
				{
					(BattleStatusEffect.ProcType)element.GetIntellect(),
					(BattleStatusEffect.ProcType)element.GetArmor()
				};
				// Marks which of the two procs pushes an elemental gauge to its maximum or to
				// zero.
				bool[] array2 = new bool[]
				{
					BattleUtility.IsStatusEffectProcForce(array[0]) || BattleUtility.IsStatusEffectProcDeforce(array[0]),
					BattleUtility.IsStatusEffectProcForce(array[1]) || BattleUtility.IsStatusEffectProcDeforce(array[1])
				};
				bool resetElementalGauge = false;
				// A gauge proc is accepted only when its element is one the actor's deck job uses;
				// with no actor or a deck of -1 the whole add is refused.
				if (array2[0] || array2[1])
				{
					bool flag = false;
					int num = (this.m_actor != null) ? this.m_actor.Deck : -1;
					if (num != -1)
					{
						ElementAttributeType[] jobUseAttributeArray = BattleUtility.GetJobUseAttributeArray(num, false);
						for (int i = 0; i < 2; i++)
						{
							if (array2[i])
							{
								BattleStatusEffect.ProcType procType = array[i];
								ElementAttributeType elementAttributeType = ElementAttributeType.None;
								// The element is the offset from the family base:
								// ElementalGaugeMaxWind (112) minus 110 gives element 2, which is
								// then matched against the job's attribute array.
								if (110 <= (int)procType && (int)procType <= 115)
								{
									elementAttributeType = (ElementAttributeType)((int)procType - 110);
								}
								else if (120 <= (int)procType && (int)procType <= 125)
								{
									elementAttributeType = (ElementAttributeType)((int)procType - 120);
								}
								for (int j = 0; j < jobUseAttributeArray.Length; j++)
								{
									if (jobUseAttributeArray[j] == elementAttributeType)
									{
										flag = true;
										break;
									}
								}
							}
						}
					}
					if (!flag)
					{
						return result2;
					}
				}
				// Only the first entry of the same group is merged with; the list holds at most
				// one per group when it is filled through Add.
				BattleStatusEffect.Entry entry = null;
				for (int k = 0; k < this.m_entries.Count; k++)
				{
					if (this.m_entries[k].group == group)
					{
						entry = this.m_entries[k];
						break;
					}
				}
				if (turn > 99)
				{
					turn = 99;
				}
				if (entry != null)
				{
					// An existing entry with zero or negative turns blocks the add entirely, and
					// nothing new is created.
					if (entry.turn > 0)
					{
						// Element drives stack their param up to 10, and turns become half of it
						// rounded up: 3 stacked plus 4 added gives param 7 and 4 turns.
						if (BattleUtility.IsStatusEffectGroupElementDrive(group))
						{
							entry.param += param;
							if (entry.param > 10)
							{
								entry.param = 10;
							}
							entry.turn = entry.param + 1 >> 1;
							entry.updateActionEnd = active;
							// Moving the entry to the end marks it as most recent for RemoveBuff
							// and the size trim.
							this.m_entries.Remove(entry);
							this.m_entries.Add(entry);
							result2 = true;
						}
						else if (group == BattleStatusEffect.GroupType.Shield || group == BattleStatusEffect.GroupType.Endrain)
						{
							// Shield and drain replace on a stronger state, or the same state with
							// more turns, or equal turns with a larger pool.
							if ((int)entry.state < (int)state || (entry.state == state && (entry.turn < turn || (entry.turn == turn && entry.param < param))))
							{
								entry.state = state;
								entry.turn = turn;
								entry.param = param;
								entry.updateActionEnd = active;
								this.m_entries.Remove(entry);
								this.m_entries.Add(entry);
								result2 = true;
							}
						}
						else if (group == BattleStatusEffect.GroupType.GimmickMr0901)
						{
							// This group adds turns as a counter, including negative amounts,
							// clamped to 0..99; state and param stay and the entry is not moved.
							entry.turn += turn;
							if (entry.turn > 99)
							{
								entry.turn = 99;
							}
							else if (entry.turn < 0)
							{
								entry.turn = 0;
							}
							result2 = true;
						}
						else if (BattleUtility.IsStatusEffectGroupBuff(group) || BattleUtility.IsStatusEffectGroupOneTime(group))
						{
							// Ordinary buffs and one-time effects are replaced only by a stronger
							// state or strictly more turns at the same state.
							if ((int)entry.state < (int)state || (entry.state == state && entry.turn < turn))
							{
								entry.state = state;
								entry.turn = turn;
								entry.param = param;
								entry.updateActionEnd = active;
								this.m_entries.Remove(entry);
								this.m_entries.Add(entry);
								result2 = true;
							}
						}
						else if (group == BattleStatusEffect.GroupType.MartialArts || group == BattleStatusEffect.GroupType.MartialCombat || group == BattleStatusEffect.GroupType.NormalAttackHitAll || group == BattleStatusEffect.GroupType.Charge)
						{
							// These groups also refresh on equal turns at the same state.
							if ((int)entry.state < (int)state || (entry.state == state && entry.turn <= turn))
							{
								entry.state = state;
								entry.turn = turn;
								entry.param = param;
								entry.updateActionEnd = active;
								this.m_entries.Remove(entry);
								this.m_entries.Add(entry);
								result2 = true;
							}
						}
						else if (BattleUtility.IsStatusEffectGroupDebuff(group) || group == BattleStatusEffect.GroupType.Provoke)
						{
							// Debuffs and provoke are replaced only by a stronger state; more
							// turns alone do not extend them.
							if ((int)entry.state < (int)state)
							{
								entry.state = state;
								entry.turn = turn;
								entry.param = param;
								entry.updateActionEnd = active;
								this.m_entries.Remove(entry);
								this.m_entries.Add(entry);
								result2 = true;
							}
						}
					}
				}
				else
				{
					BattleStatusEffect.Entry entry2 = null;
					bool flag2 = false;
					// With no same-group entry, the first conflicting entry in list order is
					// found: an opposing one (its reverse group, or force against deforce) or a
					// same-class one (force, deforce or enchant of another element), with flag2
					// marking the same-class case.
					for (int l = 0; l < this.m_entries.Count; l++)
					{
						if (this.m_entries[l].reverseGroup == group || (BattleUtility.IsStatusEffectGroupForce(this.m_entries[l].group) && BattleUtility.IsStatusEffectGroupDeforce(group)) || (BattleUtility.IsStatusEffectGroupDeforce(this.m_entries[l].group) && BattleUtility.IsStatusEffectGroupForce(group)))
						{
							entry2 = this.m_entries[l];
							break;
						}
						if ((BattleUtility.IsStatusEffectGroupForce(this.m_entries[l].group) && BattleUtility.IsStatusEffectGroupForce(group)) || (BattleUtility.IsStatusEffectGroupDeforce(this.m_entries[l].group) && BattleUtility.IsStatusEffectGroupDeforce(group)) || (BattleUtility.IsStatusEffectGroupAttributeEnchant(this.m_entries[l].group) && BattleUtility.IsStatusEffectGroupAttributeEnchant(group)))
						{
							entry2 = this.m_entries[l];
							flag2 = true;
							break;
						}
					}
					bool flag3 = true;
					if (entry2 != null)
					{
						// A same-class entry, an Ignore entry or a weaker entry is dropped and the
						// new one is added; that dropped entry is not reported in removeEntries.
						if (entry2.state == BattleStatusEffect.StateType.Ignore || (int)entry2.state < (int)state || flag2)
						{
							this.m_entries.Remove(entry2);
						}
						else
						{
							// A stronger opposing entry blocks the new one; at equal strength both
							// cancel, the old one being reported and a lost force entry requesting
							// a gauge reset.
							flag3 = false;
							if (entry2.state == state)
							{
								this.m_entries.Remove(entry2);
								result.removeEntries.Add(entry2);
								if (BattleUtility.IsStatusEffectGroupForce(entry2.group))
								{
									resetElementalGauge = true;
								}
							}
						}
					}
					if (flag3)
					{
						if (BattleUtility.IsStatusEffectGroupElementDrive(group))
						{
							// A new element drive gets param capped at 10 and turns from it: param
							// 5 gives 3 turns.
							if (param > 10)
							{
								param = 10;
							}
							turn = param + 1 >> 1;
						}
						BattleStatusEffect.Entry entry3 = new BattleStatusEffect.Entry();
						entry3.id = element.GetKey();
						entry3.turn = turn;
						entry3.param = param;
						entry3.state = state;
						entry3.group = group;
						entry3.reverseGroup = (BattleStatusEffect.GroupType)element.GetAgility();
						entry3.active = active;
						// active false leaves the effect out of GetValue until OnAction, for
						// effects that must wait for the next action.
						entry3.updateActionEnd = active;
						flag3 = false;
						// Inserted before the first entry with more turns, so entries with equal
						// turns keep arrival order.
						for (int m = 0; m < this.m_entries.Count; m++)
						{
							if (this.m_entries[m].turn > turn)
							{
								flag3 = true;
								this.m_entries.Insert(m, entry3);
								break;
							}
						}
						if (!flag3)
						{
							this.m_entries.Add(entry3);
						}
						result2 = true;
					}
				}
				// Both flags are overwritten here, even when the add was refused by an existing
				// entry.
				result.resetElementalGauge = resetElementalGauge;
				result.updateElementalGauge = (array2[0] || array2[1]);
				// The list is capped at 32 entries for a player outside party mode and at 16
				// otherwise.
				int num2 = (this.m_actor.IsPlayer() && !Ixrelin.App.Api.IsPartyMode()) ? 32 : 16;
				if (this.m_entries.Count > num2)
				{
					int num3 = this.m_entries.Count - num2;
					int count = 0;
					// The excess is cut from the first entry with positive turns, skipping
					// permanent ones at the front; if too few entries follow, the last ones go
					// instead, and with none positive it cuts from index 0. With 18 entries, a cap
					// of 16 and the first positive at index 3, indices 3 and 4 are removed.
					// Trimmed entries are not reported in the result.
					for (int n = 0; n < this.m_entries.Count; n++)
					{
						if (this.m_entries[n].turn > 0)
						{
							if (this.m_entries.Count - n < num3)
							{
								count = this.m_entries.Count - num3;
							}
							else
							{
								count = n;
							}
							break;
						}
					}
					this.m_entries.RemoveRange(count, num3);
				}
			}
			return result2;
		}
		
		public void Clear()
		{
			this.m_entries.Clear();
		}
		
		/// <summary>
		/// Removes every entry of the group whose state is at or below the given strength, so
		/// Strong clears Normal and Strong entries, and Ignore clears all of them.
		/// </summary>
		public bool Remove(ref BattleStatusEffect.Result result, BattleStatusEffect.GroupType group, BattleStatusEffect.StateType state)
		{
			bool result2 = false;
			for (int i = this.m_entries.Count - 1; i >= 0; i--)
			{
				if (this.m_entries[i].group == group && (int)this.m_entries[i].state <= (int)state)
				{
					// Inserting at index 0 while walking backwards keeps removeEntries in list
					// order.
					result.removeEntries.Insert(0, this.m_entries[i]);
					this.m_entries.RemoveAt(i);
				}
			}
			// The gauge reset depends only on the group, whether or not anything was removed.
			result.resetElementalGauge = BattleUtility.IsStatusEffectGroupElementalGauge(group);
			return result2;
		}

		/// <summary>
		/// Only Ignore entries with negative turns are taken, so timed entries of the group stay.
		/// </summary>
		public bool RemoveIgnorePermanent(ref BattleStatusEffect.Result result, BattleStatusEffect.GroupType group)
		{
			bool result2 = false;
			for (int i = this.m_entries.Count - 1; i >= 0; i--)
			{
				if (this.m_entries[i].group == group && this.m_entries[i].state == BattleStatusEffect.StateType.Ignore && this.m_entries[i].turn <= -1)
				{
					result.removeEntries.Insert(0, this.m_entries[i]);
					this.m_entries.RemoveAt(i);
				}
			}
			result.resetElementalGauge = BattleUtility.IsStatusEffectGroupElementalGauge(group);
			return result2;
		}
		
		/// <summary>
		/// Removes buffs up to the given strength from the end of the list; num 0 removes all of
		/// them, otherwise at most num. Turns are zeroed before reporting, and removeEntries
		/// receives them in reverse list order.
		/// </summary>
		public void RemoveBuff(ref BattleStatusEffect.Result result, int num, BattleStatusEffect.StateType state)
		{
			for (int i = this.m_entries.Count - 1; i >= 0; i--)
			{
				if ((int)this.m_entries[i].state <= (int)state)
				{
					if (BattleUtility.IsStatusEffectGroupBuff(this.m_entries[i].group))
					{
						this.m_entries[i].turn = 0;
						if (!result.resetElementalGauge)
						{
							result.resetElementalGauge = this.IsForceProcEntry(this.m_entries[i]);
						}
						result.removeEntries.Add(this.m_entries[i]);
						this.m_entries.RemoveAt(i);
						if (num != 0)
						{
							num--;
							if (num <= 0)
							{
								break;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Same as RemoveBuff for debuffs, but losing a deforce debuff sets updateElementalGauge
		/// rather than the reset flag.
		/// </summary>
		public void RemoveDebuff(ref BattleStatusEffect.Result result, int num, BattleStatusEffect.StateType state)
		{
			for (int i = this.m_entries.Count - 1; i >= 0; i--)
			{
				if ((int)this.m_entries[i].state <= (int)state)
				{
					if (BattleUtility.IsStatusEffectGroupDebuff(this.m_entries[i].group))
					{
						this.m_entries[i].turn = 0;
						if (!result.updateElementalGauge)
						{
							result.updateElementalGauge = this.IsDeforceProcEntry(this.m_entries[i]);
						}
						result.removeEntries.Add(this.m_entries[i]);
						this.m_entries.RemoveAt(i);
						if (num != 0)
						{
							num--;
							if (num <= 0)
							{
								break;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Called once per turn: counts down non-negative entries outside the action groups, which
		/// UpdateActionEnd handles instead.
		/// </summary>
		public void OnReadyAction(ref BattleStatusEffect.Result result)
		{
			for (int i = this.m_entries.Count - 1; i >= 0; i--)
			{
				if (this.m_entries[i].turn > -1)
				{
					if (!BattleUtility.IsStatusEffectGroupAction(this.m_entries[i].group))
					{
						if (BattleUtility.IsStatusEffectGroupElementDrive(this.m_entries[i].group))
						{
							// An element drive loses 2 stacks per turn, and its turns are
							// recomputed: param 5 becomes 3 with 2 turns, and param 2 becomes 0
							// and ends it.
							this.m_entries[i].param -= 2;
							if (this.m_entries[i].param <= 0)
							{
								this.m_entries[i].turn = 0;
							}
							else
							{
								this.m_entries[i].turn = this.m_entries[i].param + 1 >> 1;
							}
						}
						else
						{
							UnitSheet.UnitRecord record = UnitSheet.Find(this.m_entries[i].id);
							// Entries carrying the ActionNum proc (10) in either slot are counted
							// by DecrementActionNum instead, unless they are Ignore; entries whose
							// record is missing still count down.
							if (record == null || ((record.GetIntellect() != 10 && record.GetArmor() != 10) || this.m_entries[i].state == BattleStatusEffect.StateType.Ignore))
							{
								this.m_entries[i].turn--;
							}
						}
						// Expired entries raise the gauge flags for lost force or deforce procs
						// and are reported in list order.
						if (this.m_entries[i].turn == 0)
						{
							if (!result.resetElementalGauge)
							{
								result.resetElementalGauge = this.IsForceProcEntry(this.m_entries[i]);
							}
							if (!result.updateElementalGauge)
							{
								result.updateElementalGauge = this.IsDeforceProcEntry(this.m_entries[i]);
							}
							result.removeEntries.Insert(0, this.m_entries[i]);
							this.m_entries.RemoveAt(i);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Spends actionNum against ActionNum-proc entries in list order, one turn per action,
		/// stopping when actionNum runs out. With actionNum 2 and entries at 1 and 3 turns, the
		/// first expires and the second drops to 2, so it returns false; it returns true only when
		/// no processed entry has turns left.
		/// </summary>
		public bool DecrementActionNum(ref int actionNum, ref List<BattleStatusEffect.Entry> removeEntries)
		{
			bool flag = true;
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				UnitSheet.UnitRecord record = UnitSheet.Find(this.m_entries[i].id);
				if (record != null)
				{
					if (this.m_entries[i].state != BattleStatusEffect.StateType.Ignore)
					{
						if (record.GetIntellect() == 10 || record.GetArmor() == 10)
						{
							if (this.m_entries[i].turn > 0)
							{
								actionNum--;
								this.m_entries[i].turn--;
								if (this.m_entries[i].turn > 0)
								{
									flag = false;
								}
								else
								{
									removeEntries.Add(this.m_entries[i]);
								}
								if (actionNum <= 0)
								{
									break;
								}
							}
						}
					}
				}
			}
			// Every entry at 0 turns is swept out here, whatever its group, and only the ActionNum
			// ones are reported.
			for (int j = this.m_entries.Count - 1; j >= 0; j--)
			{
				if (this.m_entries[j].turn == 0)
				{
					this.m_entries.RemoveAt(j);
				}
			}
			return flag;
		}
		
		/// <summary>
		/// Marks that an action happened and activates every entry, including those added inactive
		/// and those made by the Combine methods, so they count in GetValue and in the next
		/// UpdateActionEnd.
		/// </summary>
		public bool OnAction(ref List<BattleStatusEffect.Entry> removeEntrys)
		{
			bool result = false;
			this.m_isAction = true;
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				this.m_entries[i].active = true;
				this.m_entries[i].updateActionEnd = true;
			}
			return result;
		}
		
		/// <summary>
		/// Sums the value of the proc over active, non-Ignore entries: the first slot uses the
		/// record's stamina and the second its speed, multiplied by param for parameter-scale
		/// groups. An entry with param 3 and stamina 10 adds 30, and a record with the proc in both
		/// slots adds twice.
		/// </summary>
		public int GetValue(BattleStatusEffect.ProcType procType)
		{
			int num = 0;
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				BattleStatusEffect.Entry entry = this.m_entries[i];
				if (entry.state != BattleStatusEffect.StateType.Ignore)
				{
					if (entry.active)
					{
						int num2 = 1;
						if (BattleUtility.IsStatusEffectGroupParamScale(entry.group))
						{
							num2 = entry.param;
						}
						UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
						if (record != null)
						{
							if (record.GetIntellect() == (int)procType)
							{
								// Element damage reduction uses the element-drive tiers of param
								// instead of the record values.
								if (BattleUtility.IsStatusEffectProcReductionDamageAttribute(procType))
								{
									num += this.GetProcReductionDamageAttributeValue(entry);
								}
								else
								{
									num += record.GetStamina() * num2;
								}
							}
							if (record.GetArmor() == (int)procType)
							{
								if (BattleUtility.IsStatusEffectProcReductionDamageAttribute(procType))
								{
									num += this.GetProcReductionDamageAttributeValue(entry);
								}
								else
								{
									num += record.GetSpeed() * num2;
								}
							}
						}
					}
				}
			}
			return num;
		}
		
		/// <summary>
		/// Unlike GetValue, this ignores the active flag, so an effect still waiting for OnAction
		/// already counts as present.
		/// </summary>
		public bool IsEntry(BattleStatusEffect.ProcType procType)
		{
			bool result = false;
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				BattleStatusEffect.Entry entry = this.m_entries[i];
				if (entry.state != BattleStatusEffect.StateType.Ignore)
				{
					UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
					if (record != null)
					{
						if ((int)procType == record.GetIntellect())
						{
							result = true;
							break;
						}
						if ((int)procType == record.GetArmor())
						{
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}
		
		public bool IsEntry(BattleStatusEffect.GroupType groupType)
		{
			bool result = false;
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				BattleStatusEffect.Entry entry = this.m_entries[i];
				if (entry.state != BattleStatusEffect.StateType.Ignore)
				{
					UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
					if (record != null)
					{
						// The group is read from the sheet record rather than from the entry.
						if ((int)groupType == record.GetStrength())
						{
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Returns the first gauge proc in list order, checking the first slot before the second;
		/// None when there is none.
		/// </summary>
		public BattleStatusEffect.ProcType GetElementalGaugeEntry()
		{
			BattleStatusEffect.ProcType result = BattleStatusEffect.ProcType.None;
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				BattleStatusEffect.Entry entry = this.m_entries[i];
				if (entry.state != BattleStatusEffect.StateType.Ignore)
				{
					UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
					if (record != null)
					{
						BattleStatusEffect.ProcType procType = (BattleStatusEffect.ProcType)record.GetIntellect();
						if (BattleUtility.IsStatusEffectProcElementalGauge(procType))
						{
							result = procType;
							break;
						}
						procType = (BattleStatusEffect.ProcType)record.GetArmor();
						if (BattleUtility.IsStatusEffectProcElementalGauge(procType))
						{
							result = procType;
							break;
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Returns -1 when no non-Ignore provoke entry exists, otherwise the param of the first
		/// one.
		/// </summary>
		public int GetProvokeParam()
		{
			int result = -1;
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				BattleStatusEffect.Entry entry = this.m_entries[i];
				if (entry.state != BattleStatusEffect.StateType.Ignore)
				{
					if (entry.group == BattleStatusEffect.GroupType.Provoke)
					{
						result = entry.param;
						break;
					}
				}
			}
			return result;
		}
		
		public int GetBuffNum()
		{
			int num = 0;
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				if (this.m_entries[i].state != BattleStatusEffect.StateType.Ignore)
				{
					if (BattleUtility.IsStatusEffectGroupBuff(this.m_entries[i].group))
					{
						num++;
					}
				}
			}
			return num;
		}
		
		public int GetDebuffNum()
		{
			int num = 0;
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				if (this.m_entries[i].state != BattleStatusEffect.StateType.Ignore)
				{
					if (BattleUtility.IsStatusEffectGroupDebuff(this.m_entries[i].group))
					{
						num++;
					}
				}
			}
			return num;
		}
		
		/// <summary>
		/// Rows are { id, turn, state, param }, the column order SetEntries reads back; ids must be
		/// numeric, as int.Parse throws FormatException otherwise.
		/// </summary>
		public int[,] GetEntries()
		{
			int[,] array = new int[this.m_entries.Count, 4];
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				array[i, 0] = int.Parse(this.m_entries[i].id);
				array[i, 1] = this.m_entries[i].turn;
				array[i, 2] = (int)this.m_entries[i].state;
				array[i, 3] = this.m_entries[i].param;
			}
			return array;
		}
		
		/// <summary>
		/// Returns null when the group is absent; only the first entry of the group is read.
		/// </summary>
		public int[] GetEntry(BattleStatusEffect.GroupType group)
		{
			int[] result = null;
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				if (this.m_entries[i].group == group)
				{
					result = new int[]
					{
						int.Parse(this.m_entries[i].id),
						this.m_entries[i].turn,
						(int)this.m_entries[i].state,
						this.m_entries[i].param
					};
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Replaces the whole list, keeping row order with no sorting or size cap; null rows are
		/// skipped. The new list is built first, so a failing row leaves the current entries
		/// unchanged.
		/// </summary>
		public void SetEntries(int[][] entries)
		{
			List<BattleStatusEffect.Entry> list = new List<BattleStatusEffect.Entry>(entries.Length);
			for (int i = 0; i < entries.Length; i++)
			{
				if (entries[i] != null)
				{
					BattleStatusEffect.Entry entry = new BattleStatusEffect.Entry();
					entry.id = entries[i][0].ToString();
					entry.turn = entries[i][1];
					entry.state = (BattleStatusEffect.StateType)entries[i][2];
					entry.param = entries[i][3];
					UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
					if (record != null)
					{
						// An id with no record leaves group and reverse group at their default,
						// None.
						entry.group = (BattleStatusEffect.GroupType)record.GetStrength();
						entry.reverseGroup = (BattleStatusEffect.GroupType)record.GetAgility();
					}
					// Restored entries count in GetValue at once, but updateActionEnd stays false
					// until the next OnAction.
					entry.active = true;
					list.Add(entry);
				}
			}
			this.m_entries.Clear();
			this.m_entries.AddRange(list);
		}
		
		/// <summary>
		/// Ignore entries and entries with no record never count as force.
		/// </summary>
		private bool IsForceProcEntry(BattleStatusEffect.Entry entry)
		{
			bool result = false;
			if (entry.state != BattleStatusEffect.StateType.Ignore)
			{
				UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
				if (record != null)
				{
					result = (BattleUtility.IsStatusEffectProcForce((BattleStatusEffect.ProcType)record.GetIntellect()) || BattleUtility.IsStatusEffectProcForce((BattleStatusEffect.ProcType)record.GetArmor()));
				}
			}
			return result;
		}
		
		private bool IsDeforceProcEntry(BattleStatusEffect.Entry entry)
		{
			bool result = false;
			if (entry.state != BattleStatusEffect.StateType.Ignore)
			{
				UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
				if (record != null)
				{
					result = (BattleUtility.IsStatusEffectProcDeforce((BattleStatusEffect.ProcType)record.GetIntellect()) || BattleUtility.IsStatusEffectProcDeforce((BattleStatusEffect.ProcType)record.GetArmor()));
				}
			}
			return result;
		}
		
		public ElementAttributeType GetEnchantProcEntry()
		{
			ElementAttributeType result = ElementAttributeType.None;
			// Checks the enchant procs at 140 plus each element value in element order and returns
			// the first present, or None.
			for (int i = 0; i <= 5; i++)
			{
				if (this.IsEntry((BattleStatusEffect.ProcType)(140 + i)))
				{
					result = (ElementAttributeType)i;
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Tiers by element-drive stacks: 6 or more reads elementalDriveResist3 (default 50), 4 to
		/// 5 reads elementalDriveResist2 (35), 1 to 3 reads elementalDriveResist1 (20), and 0 or
		/// less gives 0; param 5 gives 35 unless the resident value overrides it.
		/// </summary>
		private int GetProcReductionDamageAttributeValue(BattleStatusEffect.Entry entry)
		{
			int result = 0;
			if (entry.param >= 6)
			{
				result = Ixrelin.Field.Api.GetResidentInteger("elementalDriveResist3", 50);
			}
			else if (entry.param >= 4)
			{
				result = Ixrelin.Field.Api.GetResidentInteger("elementalDriveResist2", 35);
			}
			else if (entry.param >= 1)
			{
				result = Ixrelin.Field.Api.GetResidentInteger("elementalDriveResist1", 20);
			}
			return result;
		}
		
		/// <summary>
		/// Builds one display item per entry with a record, with the icon chosen by state and a
		/// name from the record's category, apart from ids 17 to 22, which get fixed name keys.
		/// </summary>
		public GuiBattleStateData[] GetGuiData()
		{
			List<GuiBattleStateData> list = new List<GuiBattleStateData>();
			List<int> list2 = new List<int>();
			for (int i = 0; i < this.m_entries.Count; i++)
			{
				BattleStatusEffect.Entry entry = this.m_entries[i];
				UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
				if (record != null)
				{
					GuiBattleStateData guiBattleStateData = new GuiBattleStateData();
					switch (entry.state)
					{
					case BattleStatusEffect.StateType.Normal:
						guiBattleStateData.SpriteName = record.GetName();
						break;
					case BattleStatusEffect.StateType.Strong:
						guiBattleStateData.SpriteName = record.GetTitle();
						break;
					case BattleStatusEffect.StateType.Ignore:
						guiBattleStateData.SpriteName = record.GetDescription();
						break;
					}
					// One-time effects leave TurnCount at its default so no countdown is shown.
					if (!BattleUtility.IsStatusEffectGroupOneTime(entry.group))
					{
						guiBattleStateData.TurnCount = this.m_entries[i].turn;
					}
					guiBattleStateData.IsBuff = BattleUtility.IsStatusEffectGroupBuff((BattleStatusEffect.GroupType)record.GetStrength());
					switch (record.GetKey())
					{
					case "17":
						guiBattleStateData.Name = "$bt_info_08";
						break;
					case "18":
						guiBattleStateData.Name = "$bt_info_09";
						break;
					case "19":
						guiBattleStateData.Name = "$bt_info_10";
						break;
					case "20":
						guiBattleStateData.Name = "$bt_info_11";
						break;
					case "21":
						guiBattleStateData.Name = "$bt_info_12";
						break;
					case "22":
						guiBattleStateData.Name = "$bt_info_13";
						break;
					default:
						guiBattleStateData.Name = record.GetCategory();
						break;
					}
					// list2 holds each item's grade in parallel, and items sort by grade
					// descending, then by fewer turns first; ties go after. A grade-2 item with 3
					// turns goes before a grade-2 item with 5 turns.
					int num = -1;
					for (int j = 0; j < list.Count; j++)
					{
						if (list2[j] < (int)record.GetGrade())
						{
							num = j;
							break;
						}
						if (list2[j] == (int)record.GetGrade())
						{
							if (list[j].TurnCount > guiBattleStateData.TurnCount)
							{
								num = j;
								break;
							}
						}
					}
					if (num != -1)
					{
						list.Insert(num, guiBattleStateData);
						list2.Insert(num, (int)record.GetGrade());
					}
					else
					{
						list.Add(guiBattleStateData);
						list2.Add((int)record.GetGrade());
					}
				}
			}
			return list.ToArray();
		}
		
		/// <summary>
		/// Shield entries (group 8) absorb damage from the end of the list backwards. With damage
		/// 100 and shields of 60 and 50, the first breaks and leaves 40, and the second drops to 10
		/// and takes the rest. Returns true if any shield broke; broken shields are not reported in
		/// a Result.
		/// </summary>
		public bool ProcShield(ref int damage)
		{
			bool result = false;
			if (damage > 0)
			{
				for (int i = this.m_entries.Count - 1; i >= 0; i--)
				{
					BattleStatusEffect.Entry entry = this.m_entries[i];
					if (entry.state != BattleStatusEffect.StateType.Ignore)
					{
						UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
						if (record != null)
						{
							if (record.GetStrength() == 8)
							{
								if (entry.param > damage)
								{
									entry.param -= damage;
									damage = 0;
								}
								else
								{
									damage -= entry.param;
									entry.turn = 0;
									this.m_entries.RemoveAt(i);
									result = true;
								}
							}
						}
					}
				}
			}
			return result;
		}
		
		public bool ProcDrain(int value)
		{
			bool result = false;
			if (value > 0)
			{
				for (int i = this.m_entries.Count - 1; i >= 0; i--)
				{
					BattleStatusEffect.Entry entry = this.m_entries[i];
					if (entry.state != BattleStatusEffect.StateType.Ignore)
					{
						UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
						if (record != null)
						{
							// Endrain (5) and Thorn (69) entries each lose the full value from
							// their param pool rather than sharing it, and are removed at 0 or
							// less.
							if (record.GetStrength() == 5 || record.GetStrength() == 69)
							{
								entry.param -= value;
								if (entry.param <= 0)
								{
									entry.turn = 0;
									this.m_entries.RemoveAt(i);
									result = true;
								}
							}
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Shifts the turns of every non-Ignore buff by a positive or negative amount, clamped to
		/// 99; buffs reaching 0 or less are removed and reported.
		/// </summary>
		public void AddTurnBuff(ref BattleStatusEffect.Result result, int turn)
		{
			for (int i = this.m_entries.Count - 1; i >= 0; i--)
			{
				BattleStatusEffect.Entry entry = this.m_entries[i];
				if (entry.state != BattleStatusEffect.StateType.Ignore)
				{
					if (BattleUtility.IsStatusEffectGroupBuff(entry.group))
					{
						UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
						if (record != null)
						{
							entry.turn += turn;
							if (entry.turn <= 0)
							{
								entry.turn = 0;
								if (!result.updateElementalGauge)
								{
									result.updateElementalGauge = this.IsDeforceProcEntry(entry);
								}
								result.removeEntries.Insert(0, entry);
								this.m_entries.RemoveAt(i);
							}
							else if (entry.turn > 99)
							{
								entry.turn = 99;
							}
						}
					}
				}
			}
		}
		
		public void MulTurnBuff(ref BattleStatusEffect.Result result, float value)
		{
			for (int i = this.m_entries.Count - 1; i >= 0; i--)
			{
				BattleStatusEffect.Entry entry = this.m_entries[i];
				if (entry.state != BattleStatusEffect.StateType.Ignore)
				{
					if (BattleUtility.IsStatusEffectGroupBuff(entry.group))
					{
						UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
						if (record != null)
						{
							// Rounding up keeps shortened buffs alive: 3 turns times 0.5 gives 2,
							// and 1 times 0.3 stays 1.
							entry.turn = (int)Mathf.Ceil((float)entry.turn * value);
							if (entry.turn <= 0)
							{
								entry.turn = 0;
								if (!result.updateElementalGauge)
								{
									result.updateElementalGauge = this.IsDeforceProcEntry(entry);
								}
								result.removeEntries.Insert(0, entry);
								this.m_entries.RemoveAt(i);
							}
							else if (entry.turn > 99)
							{
								entry.turn = 99;
							}
						}
					}
				}
			}
		}
		
		public void MulTurnDebuff(ref BattleStatusEffect.Result result, float value)
		{
			for (int i = this.m_entries.Count - 1; i >= 0; i--)
			{
				BattleStatusEffect.Entry entry = this.m_entries[i];
				if (entry.state != BattleStatusEffect.StateType.Ignore)
				{
					if (BattleUtility.IsStatusEffectGroupDebuff(entry.group))
					{
						UnitSheet.UnitRecord record = UnitSheet.Find(entry.id);
						if (record != null)
						{
							// Truncation shortens debuffs: 3 turns times 0.5 gives 1, and 1 times
							// 0.5 gives 0, which removes it.
							entry.turn = (int)((float)entry.turn * value);
							if (entry.turn <= 0)
							{
								entry.turn = 0;
								if (!result.updateElementalGauge)
								{
									result.updateElementalGauge = this.IsDeforceProcEntry(entry);
								}
								result.removeEntries.Insert(0, entry);
								this.m_entries.RemoveAt(i);
							}
							else if (entry.turn > 99)
							{
								entry.turn = 99;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Runs only after OnAction and then clears the mark, so repeated calls count down once per
		/// action. Action-group entries flagged updateActionEnd lose one turn and are dropped
		/// silently at 0; returns true if any was counted.
		/// </summary>
		public bool UpdateActionEnd()
		{
			bool result;
			if (!this.m_isAction)
			{
				result = false;
			}
			else
			{
				this.m_isAction = false;
				bool result2 = false;
				for (int i = this.m_entries.Count - 1; i >= 0; i--)
				{
					if (this.m_entries[i].turn > -1)
					{
						if (this.m_entries[i].updateActionEnd)
						{
							if (BattleUtility.IsStatusEffectGroupAction(this.m_entries[i].group))
							{
								this.m_entries[i].turn--;
								if (this.m_entries[i].turn == 0)
								{
									this.m_entries.RemoveAt(i);
								}
								result2 = true;
							}
						}
					}
				}
				result = result2;
			}
			return result;
		}
		
		/// <summary>
		/// Removes every provoke entry (group 76 from the record) whose param matches, returning
		/// true if any was removed.
		/// </summary>
		public bool RemoveProvoke(int param)
		{
			bool result = false;
			for (int i = this.m_entries.Count - 1; i >= 0; i--)
			{
				UnitSheet.UnitRecord record = UnitSheet.Find(this.m_entries[i].id);
				if (record != null)
				{
					if (record.GetStrength() == 76)
					{
						if (this.m_entries[i].param == param)
						{
							this.m_entries[i].turn = 0;
							this.m_entries.RemoveAt(i);
							result = true;
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Merges the other actor's non-Ignore buffs into this list. The same group takes the
		/// stronger state and adds turns (capped at 99) and params. An opposing entry with turns is
		/// reduced by the incoming one, or, if the incoming turns are larger, replaced by a copy
		/// holding the difference. Anything else is appended as a copy. Returns true if any buff
		/// was merged.
		/// </summary>
		public bool CombineBuff(BattleStatusEffect target)
		{
			bool result = false;
			for (int i = 0; i < target.m_entries.Count; i++)
			{
				if (BattleUtility.IsStatusEffectGroupBuff(target.m_entries[i].group))
				{
					if (target.m_entries[i].state != BattleStatusEffect.StateType.Ignore)
					{
						bool flag = false;
						for (int j = 0; j < this.m_entries.Count; j++)
						{
							if (target.m_entries[i].group == this.m_entries[j].group)
							{
								if ((int)this.m_entries[j].state < (int)target.m_entries[i].state)
								{
									this.m_entries[j].state = target.m_entries[i].state;
								}
								this.m_entries[j].turn += target.m_entries[i].turn;
								if (this.m_entries[j].turn > 99)
								{
									this.m_entries[j].turn = 99;
								}
								this.m_entries[j].param += target.m_entries[i].param;
								flag = true;
								break;
							}
							if (target.m_entries[i].reverseGroup == this.m_entries[j].group)
							{
								if (this.m_entries[j].turn > 0)
								{
									if (target.m_entries[i].turn <= this.m_entries[j].turn)
									{
										// Equal turns bring the opposing entry to 0, where it
										// stays until Refresh or DecrementActionNum sweeps it out.
										this.m_entries[j].turn -= target.m_entries[i].turn;
										this.m_entries[j].param -= target.m_entries[i].param;
										flag = true;
										break;
									}
									// Opposing entry with 2 turns and param 5 against an incoming
									// one with 5 turns and param 8 gives a new entry with 3 turns
									// and param 3.
									BattleStatusEffect.Entry entry = new BattleStatusEffect.Entry(target.m_entries[i]);
									entry.turn -= this.m_entries[j].turn;
									entry.param -= this.m_entries[j].param;
									this.m_entries.Remove(this.m_entries[j]);
									this.m_entries.Add(entry);
									flag = true;
									break;
								}
							}
						}
						if (!flag)
						{
							BattleStatusEffect.Entry item = new BattleStatusEffect.Entry(target.m_entries[i]);
							this.m_entries.Add(item);
						}
						result = true;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Same merge as CombineBuff for debuffs, except that a replacing copy keeps the incoming
		/// param rather than subtracting the opposing one.
		/// </summary>
		public bool CombineDebuff(BattleStatusEffect target)
		{
			bool result = false;
			for (int i = 0; i < target.m_entries.Count; i++)
			{
				if (BattleUtility.IsStatusEffectGroupDebuff(target.m_entries[i].group))
				{
					if (target.m_entries[i].state != BattleStatusEffect.StateType.Ignore)
					{
						bool flag = false;
						for (int j = 0; j < this.m_entries.Count; j++)
						{
							if (target.m_entries[i].group == this.m_entries[j].group)
							{
								if ((int)this.m_entries[j].state < (int)target.m_entries[i].state)
								{
									this.m_entries[j].state = target.m_entries[i].state;
								}
								this.m_entries[j].turn += target.m_entries[i].turn;
								if (this.m_entries[j].turn > 99)
								{
									this.m_entries[j].turn = 99;
								}
								this.m_entries[j].param += target.m_entries[i].param;
								flag = true;
								break;
							}
							if (target.m_entries[i].reverseGroup == this.m_entries[j].group)
							{
								if (this.m_entries[j].turn > 0)
								{
									if (target.m_entries[i].turn <= this.m_entries[j].turn)
									{
										this.m_entries[j].turn -= target.m_entries[i].turn;
										this.m_entries[j].param -= target.m_entries[i].param;
										flag = true;
										break;
									}
									BattleStatusEffect.Entry entry = new BattleStatusEffect.Entry(target.m_entries[i]);
									entry.turn -= this.m_entries[j].turn;
									this.m_entries.Remove(this.m_entries[j]);
									this.m_entries.Add(entry);
									flag = true;
									break;
								}
							}
						}
						if (!flag)
						{
							BattleStatusEffect.Entry item = new BattleStatusEffect.Entry(target.m_entries[i]);
							this.m_entries.Add(item);
						}
						result = true;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Sweeps out and reports the entries left at 0 turns by the other methods, flagging a
		/// gauge refresh for a lost deforce entry.
		/// </summary>
		public void Refresh(ref BattleStatusEffect.Result result)
		{
			for (int i = this.m_entries.Count - 1; i >= 0; i--)
			{
				if (this.m_entries[i].turn == 0)
				{
					if (!result.updateElementalGauge)
					{
						result.updateElementalGauge = this.IsDeforceProcEntry(this.m_entries[i]);
					}
					result.removeEntries.Insert(0, this.m_entries[i]);
					this.m_entries.RemoveAt(i);
				}
			}
		}
	}
}
