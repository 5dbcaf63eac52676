/*
 * Holds three static logging commands for scripts, each taking one output string. All three bodies
 * are empty, so calls to ConsoleLog, ConsoleLogWarning or ConsoleLogError write nothing and have
 * no effect.
 */
using UnityEngine;

namespace Ixrelin.ScriptApi
{
	//	デバッグ機能
	public class DebugInterface
	{
		public DebugInterface ()
		{
		}

		//	コンソールログ出力
		public static void  ConsoleLog(				//	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                                               // fromIxrelin.Script.CCommandCall
		                                 string	output	//	コンソールログ出力
		                                ) {
		}

		public static void  ConsoleLogWarning(				//	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                               // fromIxrelin.Script.CCommandCall
		                               string	output	//	コンソールログ出力
		                               ) {
		}

		public static void  ConsoleLogError(				//	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                               // fromIxrelin.Script.CCommandCall
		                               string	output	//	コンソールログ出力
		                               ) {
		}
	}
}
