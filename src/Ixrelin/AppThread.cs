/*
 * Runs the four per-frame actor phases on AppActorManager. WakeUpThread does the work directly on
 * the calling thread with index 0. Each phase therefore finishes before the call returns, and
 * phases run in the order the caller issues them.
 */
using System.Threading;
using System.Collections.Generic;

using UnityEngine;

namespace Ixrelin
{
	namespace App
	{

	/// <summary>
	/// Pairs a log level with the text to print.
	/// </summary>
	class ConsoleLogThreadSafeWork
	{
		public enum ConsoleLogType
		{
			ConsoleLogType_LOG,
			ConsoleLogType_WARNING,
			ConsoleLogType_ERROR,
		}

		public ConsoleLogType type;
		public string output;	   //出力文字列.
	}

	public class AppThread
	{
		int processorCount;   //CPU数.

		Thread[] workerThreads;
		/// <summary>
		/// false:ブロックする。true:ブロックを通過する.
		/// </summary>
		AutoResetEvent[] mainEvent;
		AutoResetEvent[] subEvent;
		//乱打してロックされまくるので二重バッファ用.
		List<ConsoleLogThreadSafeWork>[]			outputWork;

		public AppThread()
		{
		}

		public void Init()
		{
			processorCount = SystemInfo.processorCount;
			processorCount = 1;
		}

		void InitThreadTaskWork(ThreadWorkType type)
		{
			//バックグラウンドスレッドの前処理.
			switch(type)
			{
			case ThreadWorkType.ThreadWorkType_CHARA_UPDATE:
				{
				}break;
			case ThreadWorkType.ThreadWorkType_CHARA_UPDATE_END:
				{
					 
				}break;
			case ThreadWorkType.ThreadWorkType_CHARA_LATE_UPDATE:
				{
				}
				break;
			case ThreadWorkType.ThreadWorkType_CHARA_LATE_UPDATE_END:
				{
				}
				break;
			}
		}
		//Thread用の処理.
		void ThreadTaskWork(int threadIndex, ThreadWorkType type)
		{
			// Each phase maps to the AppActorManager method of the same name; NONE, or any other
			// value, does nothing.
			switch(type)
			{
			case ThreadWorkType.ThreadWorkType_CHARA_UPDATE:
				{
					AppManager.Instance.appActorManager.Update();
				}break;
				case ThreadWorkType.ThreadWorkType_CHARA_UPDATE_END:
				{
					AppManager.Instance.appActorManager.UpdateEnd();
				}break;
				case ThreadWorkType.ThreadWorkType_CHARA_LATE_UPDATE:
				{
					AppManager.Instance.appActorManager.LateUpdate();
				}break;
				case ThreadWorkType.ThreadWorkType_CHARA_LATE_UPDATE_END:
				{
					AppManager.Instance.appActorManager.LateUpdateEnd();
				}break;

			}
		}

		public void WakeUpThread(ThreadWorkType type)
		{
			//基本のメインスレッドで処理を行う.
			ThreadTaskWork(0, type);
		}

		/// <summary>
		/// NONE comes first, so a default-initialized value selects no work.
		/// </summary>
		public enum ThreadWorkType
		{
			ThreadWorkType_NONE,
			ThreadWorkType_CHARA_UPDATE,
			ThreadWorkType_CHARA_UPDATE_END,
			ThreadWorkType_CHARA_LATE_UPDATE,
			ThreadWorkType_CHARA_LATE_UPDATE_END,
		}
	}
	}
}
