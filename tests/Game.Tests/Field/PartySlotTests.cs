/*
 * Tests whether an open party slot accepts a given role, and whether a member's command queue
 * holds a full turn. Party builds a header with every member slot taken, then reopens the leading
 * slots, one per role type given, so each case varies only the open slots' types. The queue test
 * sets my_slot and fresh command data before queuing; its finally block clears the queue and
 * resets both, leaving the shared PartyManager state unset.
 */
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
			// Role types fill the leading slots in order, so Party(10, 11) opens slots 0 and 1,
			// and Party() leaves every slot taken.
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

		// A member may queue up to 16 commands in a turn; the queue shows them all.
		[Fact]
		public void AFullQueueOfSixteenCommandsIsShown()
		{
			PartyManager.Instance.my_slot = 0;
			Ixrelin.Party.Api.SetCurrentParyCommond(new PartyCommonSaveData());
			try
			{
				for (int i = 0; i < PartyManager.PARTY_COMMAND_MAX; i++)
				{
					Ixrelin.Party.Api.SetCommandStock(0, 2, i % 6, 1, 0, 0);	// a card ability on target 1
				}
				int[,] queue = Ixrelin.Party.Api.GetCommandStock(0);
				Assert.Equal(16, queue.GetLength(0));
				// Entry 15 was queued with 15 % 6 = 3, so its row reads back the arguments 2, 3
				// and 1 in call order.
				Assert.Equal((2, 3, 1), (queue[15, 0], queue[15, 1], queue[15, 2]));
			}
			finally
			{
				Ixrelin.Party.Api.ClearCommandStock();
				Ixrelin.Party.Api.SetCurrentParyCommond(null);
				PartyManager.Instance.my_slot = -1;
			}
		}
	}
}
