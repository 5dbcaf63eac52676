using Ixrelin.Battle;
using Ixrelin.Party;
using Xunit;

namespace Game.Tests.Battle
{
	public class BattleRulesTests
	{
		// A break gives mana of the element the enemy is weak to: the opposite of its own.
		[Fact]
		public void WeaknessIsTheOppositeElementAndRecoveryHasNone()
		{
			int Weak(ElementAttributeType e) => BattleUtility.GetInverseAttributeBit(1 << (int)e);

			Assert.Equal(ElementAttributeType.Water, BattleUtility.GetAttributeTypeFromBit(Weak(ElementAttributeType.Fire)));
			Assert.Equal(ElementAttributeType.Fire, BattleUtility.GetAttributeTypeFromBit(Weak(ElementAttributeType.Water)));
			Assert.Equal(ElementAttributeType.Earth, BattleUtility.GetAttributeTypeFromBit(Weak(ElementAttributeType.Wind)));
			Assert.Equal(ElementAttributeType.Dark, BattleUtility.GetAttributeTypeFromBit(Weak(ElementAttributeType.Light)));
			Assert.Equal(ElementAttributeType.Recovery, BattleUtility.GetAttributeTypeFromBit(Weak(ElementAttributeType.Recovery)));
			Assert.Equal(ElementAttributeType.None, BattleUtility.GetAttributeTypeFromBit(0));
		}

		// Buffs and debuffs are what removal and merging act on; one-shot actions, provoke and the
		// gimmicks are neither, and the element gauge procs read their element by offset.
		[Fact]
		public void StatusEffectGroupsClassifyAsBuffDebuffOrNeither()
		{
			Assert.True(BattleUtility.IsStatusEffectGroupBuff(BattleStatusEffect.GroupType.Brave));
			Assert.True(BattleUtility.IsStatusEffectGroupBuff(BattleStatusEffect.GroupType.TakeOverDark));
			Assert.False(BattleUtility.IsStatusEffectGroupBuff(BattleStatusEffect.GroupType.OneTimeBrave));
			Assert.False(BattleUtility.IsStatusEffectGroupBuff(BattleStatusEffect.GroupType.ElementDriveFire));

			Assert.True(BattleUtility.IsStatusEffectGroupDebuff(BattleStatusEffect.GroupType.Stun));
			Assert.False(BattleUtility.IsStatusEffectGroupDebuff(BattleStatusEffect.GroupType.Provoke));
			Assert.False(BattleUtility.IsStatusEffectGroupDebuff(BattleStatusEffect.GroupType.GimmickMr0901));

			Assert.True(BattleUtility.IsStatusEffectProcForce(BattleStatusEffect.ProcType.ElementalGaugeMaxDark));
			Assert.True(BattleUtility.IsStatusEffectProcDeforce(BattleStatusEffect.ProcType.ElementalGaugeZeroFire));
			Assert.False(BattleUtility.IsStatusEffectProcElementalGauge(BattleStatusEffect.ProcType.EnchantFire));
		}

		// A chain counts the party members whose queued commands use an element, each member once,
		// and scales damage by the chain bonus of that rank.
		[Fact]
		public void ChainCountsMembersPerElementAndRaisesTheBonus()
		{
			int Command(MultiBattleCommandType type, ElementAttributeType e) => ((int)e << 6) | (int)type;
			var common = new PartyCommonSaveData();
			common.command_type[0, 0] = Command(MultiBattleCommandType.CARD_ABILITY, ElementAttributeType.Fire);
			common.command_type[0, 1] = Command(MultiBattleCommandType.CARD_ABILITY, ElementAttributeType.Fire);
			common.command_step[0] = 2;
			common.command_type[1, 0] = Command(MultiBattleCommandType.CARD_ABILITY, ElementAttributeType.Fire);
			common.command_type[1, 1] = Command(MultiBattleCommandType.ELEMENT_RECAST, ElementAttributeType.Water);
			common.command_step[1] = 2;
			PartyManager.Instance.my_slot = -1;
			Ixrelin.Party.Api.SetCurrentParyCommond(common);

			Assert.Equal(2, Ixrelin.Party.Api.GetChainCommand((int)BattleChainType.Attribute, (int)ElementAttributeType.Fire));
			Assert.Equal(0, Ixrelin.Party.Api.GetChainCommand((int)BattleChainType.Attribute, (int)ElementAttributeType.Water));
			Assert.Equal(1, Ixrelin.Party.Api.GetChainCommand(ChainCondition.ELEMENT_RECAST, (int)ElementAttributeType.Water));

			float[] bonus = Ixrelin.Party.Api.GetChainBonus();
			Assert.Equal(1f, bonus[0]);
			Assert.True(bonus[1] > bonus[0]);
		}
	}
}
