/*
 * Enums for scheduler and clip state: the scheduler kind, the scheduler's status, a clip's status
 * and sub status, and clip flags. The clip enums are backed by byte, so each value fits in one
 * byte.
 */
using UnityEngine;
using System;

namespace Ixrelin
{
	namespace Scheduler
	{
		#region
		//////////////////////////////////////////////////////////////////
		//スケジューラタイプ
		//////////////////////////////////////////////////////////////////
		public enum SchedulerType
		{
			CutScheduler  = 0,
			MotionScheduler,
			/// <summary>
			/// Alias of CutScheduler, so both are zero and compare equal.
			/// </summary>
			Event = CutScheduler,	// イベント(カットシーン)のスケジューラ
		}
		#endregion
		

		#region
		//////////////////////////////////////////////////////////////////
		//ステータス
		//////////////////////////////////////////////////////////////////
		public enum SchedulerStatus
		{
			/// <summary>
			/// Zero, so an uninitialised status reads Empty.
			/// </summary>
			Empty = 0,
			Ready,
			Run,
			Stop,
			Quit,
		}
		#endregion

		
		#region
		//////////////////////////////////////////////////////////////////
		//サブステータス
		//////////////////////////////////////////////////////////////////
		public enum ClipStatus : byte
		{
			Wait = 0,
			Initial,
			Run,
			End,
			Release,
		}
		#endregion
		

		#region
		//////////////////////////////////////////////////////////////////
		//フラッグ
		//////////////////////////////////////////////////////////////////
		[Flags]
		public enum ClipFlags : byte
		{
			/// <summary>
			/// Each flag is a single bit and flags can be combined; all six use the low six bits of
			/// the byte.
			/// </summary>
			RunOnce			= 0x01,
			Referenced		= 0x02,
			Skip			= 0x04,
			NoneSkip		= 0x08,
			Executed		= 0x10,
			IsKilled		= 0x20,
		}
		
		public enum ClipSubStatus : byte
		{
			Normal			= 0x00,
			Sync			= 0x01,
			Auto			= 0x02,
		}
		#endregion
	}
}
