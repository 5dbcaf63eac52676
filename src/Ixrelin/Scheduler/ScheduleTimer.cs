/*
 * Fixed-point playback clock that counts sub-frame units, where CDevFramePerFrame units make one
 * frame. That value is static, so changing it or FrameRate affects every timer and the speed
 * conversion in cut-scene playback.
 */
using Ixrelin.Common;

namespace Ixrelin.Scheduler
{
	public class ScheduleTimer
	{
		private int _adjustmentTime;
		public ulong CurrentCDevFrame { get; set; }
		private static int _internalFrame = (int)(PreciseTime.GetUnitVESA() * 2).Get();
		private static readonly int INTERNAL_PRECISION = (int)PreciseTime.GetUnitSecond().Get();
		public int CurrentFrame { get { return (int)(CurrentCDevFrame / (ulong)CDevFramePerFrame); } set { CurrentCDevFrame = (ulong)(value * CDevFramePerFrame); } }
		public float CurrentFrameFloat { get { return (float)CurrentCDevFrame / CDevFramePerFrame; } }
		private float _speed = 1f;
		public float Speed { get { return _speed; } set { _speed = value >= 0f ? value : 0f; } }
		public void Update()
		{
			int still = (int)(CDevFramePerFrame * Speed);
			// A pending adjustment is added once and then cleared, and a negative total is clamped
			// to 0. With 1000 units per frame, speed 1 and an adjustment of -2500, the clock stays
			// where it is.
			if(0 != _adjustmentTime)
			{
				still += _adjustmentTime;
				_adjustmentTime = 0;
				if(0 > still)
				{
					still = 0;
				}
			}
			CurrentCDevFrame += (ulong)still;
		}
		public void UpdateReverse()
		{
			int still = (int)(CDevFramePerFrame * Speed);
			CurrentCDevFrame -= (ulong)still;
		}
		public void SetAdjustmentTime(int time)
		{
			_adjustmentTime = time;
		}
		public static int CDevFramePerFrame
		{
			get
			{
				return _internalFrame;
			}
			set
			{
				_internalFrame = value;
			}
		}
		public static int InternalPrecision
		{
			get
			{
				return INTERNAL_PRECISION;
			}
		}
		public static float FrameRate
		{
			get
			{
				return (float)INTERNAL_PRECISION / (float)CDevFramePerFrame;
			}
			set
			{
				// The division truncates: with a precision of 1000000 and a rate of 60, this
				// stores 16666 units, which reads back as about 60.002.
				CDevFramePerFrame = (int)(INTERNAL_PRECISION / value);
			}
		}
	}
}
