/*
 * Runs queued callbacks in order on one background thread. addCommand appends under a mutex and
 * signals an event; the worker wakes, executes the head command, then removes it, repeating until
 * the queue is empty before it waits again.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace Ixrelin.App {
	//スレッドコマンド管理
	public class ThreadCommandManager {
		public static ThreadCommandManager Instance = new ThreadCommandManager();

		private Thread workerThread;
		public void Init() {
			// Must be called once to start the worker; commands added earlier stay queued and,
			// because the event stays signalled, run as soon as the thread starts.
			workerThread = new Thread( new ThreadStart( ThreadWork ) );
			workerThread.Start();
		}

		private void ThreadWork() {
			while( true ) {
				// One wake-up drains the whole queue, so several Set calls made before the worker
				// runs collapse into a single pass.
				are.WaitOne();

				while( isExistCommand() ) {
					execCommand( getTopCommnad() );

					// The head is removed only after its callback returns, so isExistCommand(id)
					// reports a running command as still present.
					exitTopCommnad();
				}
			}
		}

		public ThreadCommandManager() {

		}
		public delegate void ThreadCommandCallBack( System.Object tag );
		public class threadCommand : IDisposable {
			public ThreadCommandCallBack callback;
			public System.Object tag;

			public void Dispose() {
			}
		}

		private List<threadCommand> threadCommandQue = new List<threadCommand>();
		private Mutex mutex = new Mutex();
		private AutoResetEvent are = new AutoResetEvent( false );

		//コマンドを投げる
		public uint addCommand( ThreadCommandCallBack callback, System.Object tag = null ) {
			threadCommand command = new threadCommand();
			command.callback = callback;
			command.tag = tag;

			mutex.WaitOne();
			threadCommandQue.Add( command );
			mutex.ReleaseMutex();

			are.Set();
			// The returned ID is the command object's hash code, which isExistCommand(uint)
			// compares after casting back to int.
			return (uint)command.GetHashCode();
		}

		//コマンドの存在確認
		public bool isExistCommand( uint id ) {
			bool found = false;
			mutex.WaitOne();
			foreach( threadCommand command in threadCommandQue ) {
				if( (int)id == command.GetHashCode() ) {
					found = true;
					break;
				}
			}
			mutex.ReleaseMutex();
			return found;
		}

		//コマンドの存在確認
		public bool isExistCommand() {
			bool found = false;
			mutex.WaitOne();
			if( threadCommandQue.Count != 0 ) {
				found = true;
			}
			mutex.ReleaseMutex();
			return found;
		}


		//先頭コマンドを取得
		public threadCommand getTopCommnad() {
			if( threadCommandQue.Count > 0 ) {
				mutex.WaitOne();
				threadCommand topCommand = threadCommandQue[ 0 ];
				mutex.ReleaseMutex();
				return topCommand;
			}
			return null;
		}

		//先頭コマンドを処理済にする
		public void exitTopCommnad() {
			if( threadCommandQue.Count > 0 ) {
				mutex.WaitOne();
				threadCommand topCommand = threadCommandQue[ 0 ];
				threadCommandQue.Remove( topCommand );
				topCommand.Dispose();
				mutex.ReleaseMutex();
			}
		}

		//コマンド数を取得
		public int getCommandCount() {
			int count = 0;
			mutex.WaitOne();
			count = threadCommandQue.Count;
			mutex.ReleaseMutex();
			return count;
		}

		public static void execCommand( threadCommand command ) {
			if( command != null && command.callback != null ) {
				// Exceptions from a callback are caught here so the worker thread keeps
				// processing the rest of the queue.
				try {
					command.callback( command.tag );
				} catch( Exception ) {
				}
			}
		}
	}
}
