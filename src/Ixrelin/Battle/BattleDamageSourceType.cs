/*
 * Each kind takes its number from a DamageSourceType member, so changing a number there changes it
 * here as well, and a record's kind converts between the two enums by a plain cast. Several names
 * differ from their source member; the code matches on the number, not the name.
 */
namespace Ixrelin.Battle
{
	/// <summary>
	/// Kind of a damage source record (RecordSheet11.Record.GetKind). The numbers are the sheet's kind
	/// numbers listed in DamageSourceType; the element kinds run in ElementAttributeType order from
	/// their first kind.
	/// </summary>
	public enum BattleDamageSourceType
	{
		BAD_KIND_DAMAGE = (int)DamageSourceType.Attack,
		BAD_KIND_HEAL = (int)DamageSourceType.Recover,
		/// <summary>
		/// BAD_KIND_BUFF and BAD_KIND_DEBUFF carry the removal numbers BuffRemove and DebuffRemove,
		/// so a test against either name matches a removal record.
		/// </summary>
		BAD_KIND_BUFF = (int)DamageSourceType.BuffRemove,
		BAD_KIND_DEBUFF = (int)DamageSourceType.DebuffRemove,
		BAD_KIND_ELEMENT_MANA_ADD = (int)DamageSourceType.ConvertFire,
		BAD_KIND_ELEMENT_MANA_DARK = (int)DamageSourceType.ConvertDark,
		BAD_KIND_ELEMENT_MANA_REMOVE = (int)DamageSourceType.RemoveFire,
		BAD_KIND_MANA_REMOVE = (int)DamageSourceType.RemoveElement,
		BAD_KIND_JOB_ABILITY_GAUGE = (int)DamageSourceType.JobAbilityGauge,
		BAD_KIND_BP = (int)DamageSourceType.BpRecover,
		BAD_KIND_BP_ARMOR = (int)DamageSourceType.BpArmorRecover,
		BAD_KIND_BP_AND_BP_ARMOR = (int)DamageSourceType.BpAndBpArmorRecover,
		BAD_KIND_BUFF_MANA_NUM = (int)DamageSourceType.ElementRatio,
		BAD_KIND_EXCLUSIVE_GROUP = (int)DamageSourceType.StatusEffectRemove,
		BAD_KIND_ELEMENTAL_GAUGE_FIRE_DOWN = (int)DamageSourceType.ElementRingFire,
		BAD_KIND_ELEMENTAL_GAUGE_DARK_DOWN = (int)DamageSourceType.ElementRingDark,
		BAD_KIND_BUFF_PIECE_COMBINE = (int)DamageSourceType.PartyBuffCombine,
		BAD_KIND_DEBUFF_PIECE_COMBINE = (int)DamageSourceType.PartyDebuffCombine,
		BAD_KIND_BUFF_STATUS_UP = (int)DamageSourceType.BuffTurnMul,
		BAD_KIND_DEBUFF_STATUS_UP = (int)DamageSourceType.DebuffTurnMul,
		BAD_KIND_ACTION_SPEED_DOWN = (int)DamageSourceType.ActionNumAttack,
		BAD_KIND_ACTION_SPEED_UP = (int)DamageSourceType.ActionNumRecover,
		BAD_KIND_PAD = (int)DamageSourceType.PadAttack,
	}
}
