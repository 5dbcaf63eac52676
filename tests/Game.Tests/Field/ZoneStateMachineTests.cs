using Ixrelin.Zone;
using Xunit;
using State = Ixrelin.Zone.ZoneStateMachine.ZoneState;
using Trigger = Ixrelin.Zone.ZoneStateMachine.ZoneTrigger;

namespace Game.Tests.Field
{
	public class ZoneStateMachineTests
	{
		[Fact]
		public void TriggerMovesTheStateOnlyWhereTheTableHasARowForIt()
		{
			var zone = new ZoneStateMachine();
			// no row for this trigger from NONE: nothing moves
			Assert.False(zone.SendTrigger(Trigger.ZoneTrigger_INIT_GAME_OUT_REQ));
			Assert.Equal(State.ZoneState_NONE, zone.GetZoneState());

			var boot = new[] {
				(Trigger.ZoneTrigger_INIT_GAME_IN_REQ, State.ZoneState_INIT_GAME_INIT),
				(Trigger.ZoneTrigger_INIT_GAME_IN_DONE, State.ZoneState_INIT_GAME_IDLE),
				(Trigger.ZoneTrigger_INIT_GAME_OUT_REQ, State.ZoneState_INIT_GAME_END),
				(Trigger.ZoneTrigger_INIT_GAME_OUT_DONE, State.ZoneState_INIT_SERVER_INIT),
				(Trigger.ZoneTrigger_INIT_SERVER_IN_DONE, State.ZoneState_INIT_SERVER_IDLE),
				(Trigger.ZoneTrigger_INIT_SERVER_OUT_REQ, State.ZoneState_INIT_SERVER_END),
				(Trigger.ZoneTrigger_INIT_SERVER_OUT_DONE, State.ZoneState_INIT_BOOT_INIT),
			};
			foreach (var (trigger, to) in boot)
			{
				zone.SetStateInfoStep(3);
				Assert.True(zone.SendTrigger(trigger));
				Assert.Equal(to, zone.GetZoneState());
				Assert.Equal(0, zone.GetZoneStateStep());	// the entry hook starts the new state from step 0
			}

			// a trigger already used is no longer valid from the state it led to
			zone.SetStateInfoStep(3);
			Assert.False(zone.SendTrigger(Trigger.ZoneTrigger_INIT_SERVER_OUT_DONE));
			Assert.Equal(State.ZoneState_INIT_BOOT_INIT, zone.GetZoneState());
			Assert.Equal(3, zone.GetZoneStateStep());
		}
	}
}
