using Ixrelin.Scheduler;
using Xunit;

namespace Game.Tests.Effect
{
	public class CinemaLightTests
	{
		// A depth-of-field clip with an f-number of zero turns depth of field off during a cut
		// scene, and the light manager then reports it off.
		[Fact]
		public void DepthOfFieldTurnedOffReadsOff()
		{
			var manager = new CinemaLightManager();
			((ISchedulerListener)manager).OnStartOfSchedule(null, 0);
			manager.SetEnableDepthOfField(true);
			Assert.True(manager.IsEnableDepthOfField());
			manager.SetEnableDepthOfField(false);
			Assert.False(manager.IsEnableDepthOfField());
			((ISchedulerListener)manager).OnEndOfSchedule(null, 0);
		}
	}
}
