using Ixrelin.Party;
using Xunit;
using Role = Ixrelin.Party.Api.PARTY_ROLE_TYPE;

namespace Game.Tests.Field
{
	public class PartySlotTests
	{
		static PartyHeaderSaveData Party(params uint[] roleTypes)
		{
			var party = new PartyHeaderSaveData();
			for (int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++)
			{
				party.userId[i] = "member" + i;		// taken
			}
			for (int i = 0; i < roleTypes.Length; i++)
			{
				party.userId[i] = string.Empty;		// open, with the slot's role type
				party.role_type[i] = roleTypes[i];
			}
			return party;
		}

		[Fact]
		public void AnOpenSlotTakesOnlyTheRoleItWasOpenedFor()
		{
			Assert.False(Party().IsEmptyYourSlot(Role.PARTY_ROLE_TYPE_MAX, true));		// full party
			Assert.True(Party(0).IsEmptyYourSlot(Role.PARTY_ROLE_TYPE_DEFFENDER, false));	// type 0 takes anyone

			var breaker = Party(2);
			Assert.True(breaker.IsEmptyYourSlot(Role.PARTY_ROLE_TYPE_BREAKER, false));
			Assert.False(breaker.IsEmptyYourSlot(Role.PARTY_ROLE_TYPE_ATTAKER, false));
			Assert.True(breaker.IsEmptyYourSlot(Role.PARTY_ROLE_TYPE_MAX, false));		// any role
			Assert.True(Party(1).IsEmptyYourSlot(Role.PARTY_ROLE_TYPE_ATTAKER, false));

			Assert.False(Party(10, 11).IsEmptyYourSlot(Role.PARTY_ROLE_TYPE_MAX, true));	// never offered

			var reserved = Party(12);
			Assert.False(reserved.IsEmptyYourSlot(Role.PARTY_ROLE_TYPE_ATTAKER, false));
			Assert.True(reserved.IsEmptyYourSlot(Role.PARTY_ROLE_TYPE_ATTAKER, true));	// private users only
		}
	}
}
