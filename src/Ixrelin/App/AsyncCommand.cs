/*
 * Runs queued commands one at a time in first-in, first-out order. addCommand appends a command
 * with a fresh task id, and getTopCommnad marks the head as running and returns it. execCommand
 * steps the command's enumerator to its end, releases the task id and removes the head through
 * exitTopCommnad. PrimaryInstance and SecondaryInstance keep separate queues.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Ixrelin.Renderer;

namespace Ixrelin.App
{
	public class AsyncCommandManager
	{
		public class asyncCommand : System.IDisposable
		{
			public bool run;
			public uint taskid;
			public AsyncCommandCallBack callback;
			public IEnumerator enumerator;
			public object tag;

			public asyncCommand()
			{
			}

			public void exec()
			{
				run = true;
			}

			public void Dispose()
			{
			}
		}

		private List<asyncCommand> asyncCommandQue = new List<asyncCommand>();

		public delegate IEnumerator AsyncCommandCallBack( object tag );

		//シングルトン化	まずはこの記述でインスタンスを生成する。
		public static AsyncCommandManager PrimaryInstance = new AsyncCommandManager();			//インスタンス
		public static AsyncCommandManager SecondaryInstance = new AsyncCommandManager();			//インスタンス

		public AsyncCommandManager()
		{
		}

		//*******************
		//処理メイン
		//*******************

		//__/__/__/__/__/__/__/
		//コマンドの登録 戻り値はタスクの番号
		public uint addCommand( AsyncCommandCallBack callback, object tag = null )
		{
			asyncCommand command = new asyncCommand();
			command.run = false;
			command.callback = callback;
			command.tag = tag;
			command.taskid = Api.CreateTaskId();
			command.enumerator = null;		//null で初期化　直前でインスタンスを生成する

			asyncCommandQue.Add( command );

			return command.taskid;
		}

		//タスク先頭のコマンドの取得 取得と同時に実行する
		public asyncCommand getTopCommnad()
		{
			// リストにアイテムが１つ以上あること
			if( asyncCommandQue.Count > 0 ) {
				// アイテムがすでにexecしていないこと
				if( asyncCommandQue[0].run == false ) {
					// Repeated calls before the head is removed return the same command and leave
					// run set to true.
					asyncCommandQue[0].exec();
				}

				return asyncCommandQue[0];
			}

			return null;
		}

		//タスク先頭のコマンドの消去 コマンドが実行中でなければ消去する
		public void exitTopCommnad()
		{
			// リストにアイテムが１つ以上あること
			// アイテムがすでにexecしていること
			if( ( asyncCommandQue.Count > 0 ) && ( asyncCommandQue[0].run == true ) ) {
				asyncCommand command = asyncCommandQue[0];
				asyncCommandQue.Remove( command );
				command.Dispose();
			}
		}

		public int getCommandCount()
		{
			return asyncCommandQue.Count;
		}

		public static IEnumerator execCommand( AsyncCommandManager acm , AsyncCommandManager.asyncCommand command )
		{
			// Each MoveNext advances the callback's enumerator one step and this method yields
			// null in its place, so the values the callback yields are discarded; driven as a
			// coroutine, a callback that yields three times takes three steps before cleanup.
			IEnumerator enumrator = command.callback( command.tag );
			while( enumrator.MoveNext() ) {
				yield return null;
			}

			Api.RemoveTaskId( command.taskid );
			// Removes whatever is at the head, so command should be the one returned by
			// getTopCommnad on this same manager.
			acm.exitTopCommnad();
		}
	}
}
