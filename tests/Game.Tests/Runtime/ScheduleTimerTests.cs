using Ixrelin.Scheduler;
using Xunit;

namespace Game.Tests.Runtime
{
	public class ScheduleTimerTests
	{
		[Fact]
		public void StepsBySpeedAppliesAnAdjustmentOnceAndNeverStepsBack()
		{
			int unit = ScheduleTimer.CDevFramePerFrame;
			var timer = new ScheduleTimer();
			timer.Update();
			Assert.Equal(1, timer.CurrentFrame);

			timer.Speed = 0.5f;
			timer.Update();
			Assert.Equal((ulong)(unit + (int)(unit * 0.5f)), timer.CurrentCDevFrame);

			ulong at = timer.CurrentCDevFrame;
			timer.Speed = -1f;			// clamped to a stop, not run backwards
			timer.Update();
			Assert.Equal(at, timer.CurrentCDevFrame);

			timer.Speed = 1f;
			timer.SetAdjustmentTime(-10 * unit);	// more than one step back: the step becomes 0
			ulong before = timer.CurrentCDevFrame;
			timer.Update();
			Assert.Equal(before, timer.CurrentCDevFrame);
			timer.Update();				// the adjustment was used up
			Assert.Equal(before + (ulong)unit, timer.CurrentCDevFrame);
		}
	}
}
