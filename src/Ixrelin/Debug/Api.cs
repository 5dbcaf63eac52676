/*
 * Static debug helpers for console logging at three levels, allocation and cost timing hooks, a
 * debug console submit, select history, and a direct write to the Android native log through
 * P/Invoke.
 */
using UnityEngine;
using System;
using Ixrelin.Debug;
using Ixrelin.Battle;
using System.Runtime.InteropServices;

namespace Ixrelin
{
	namespace Debug
	{
		public class Api
		{
			/// <summary>
			/// Reset to zero by clear_allocation.
			/// </summary>
			private static uint s_last = 0;

			/// <summary>
			/// Binds to __android_log_write in the native log library, which takes a priority, a
			/// tag and the message text.
			/// </summary>
			[DllImport("log")]
			private static extern int __android_log_write(int prio, string tag, string text);

			/// <summary>
			/// Members count up from 0 in declared order, so ANDROID_LOG_WARN casts to 5 and
			/// ANDROID_LOG_ERROR to 6.
			/// </summary>
			private enum android_LogPriority
			{
				ANDROID_LOG_UNKNOWN = 0,
				ANDROID_LOG_DEFAULT,
				ANDROID_LOG_VERBOSE,
				ANDROID_LOG_DEBUG,
				ANDROID_LOG_INFO,
				ANDROID_LOG_WARN,
				ANDROID_LOG_ERROR,
				ANDROID_LOG_FATAL,
				ANDROID_LOG_SILENT,
			};

			public static void clear_allocation()
			{
				s_last = 0;
			}


			public static void check_allocation(string name)
			{
			}

			public static void ConsoleLog(string output)
			{
			}

			public static void ConsoleLog(string output, UnityEngine.Object o)
			{
			}

			public static void ConsoleLogWarning(string output)
			{
			}

			public static void ConsoleLogWarning(string output, UnityEngine.Object o)
			{
			}

			public static void ConsoleLogError(string output)
			{
			}

			public static void ConsoleLogError(string output, UnityEngine.Object o)
			{
			}

			public static void WarnNative(string msg)
			{
				// Writes at ANDROID_LOG_WARN under the fixed tag "Ixrelin"; it needs the native
				// "log" library, so calling it where that library is missing throws.
				__android_log_write((int)android_LogPriority.ANDROID_LOG_WARN, "Ixrelin", msg);
			}

			/// <summary>
			/// Returns 0 for any command string.
			/// </summary>
			public static uint OnSubmitDebugConsole(string strCommand)
			{
				return 0;
			}

			public static void ClearCost()
			{
			}

			public static void StartCost(string name)
			{
			}

			public static void EndCost(string name)
			{
			}

			public static void AddSelectHistory(string str)
			{
			}

			/// <summary>
			/// Returns null whatever list is passed, so callers must handle a null result.
			/// </summary>
			public static string[] SortHistoryString(string[] list)
			{
				return null;
			}

		}
	}
} //Api
