/*
 * Hands out task IDs and keeps the list of IDs in use so callers can check and release them.
 */
using System;
using System.Collections.Generic;
using Ixrelin.Debug;

//タスクサーバー
namespace Ixrelin.App {
	//タスクIDサーバー
	//uint: タスクID(step:20 + rand:12)
	public class TaskIdServer {
		//自身のインスタンス
		public static TaskIdServer Instance = new TaskIdServer();

		private uint taskStep;
		private List<uint> existTask = new List<uint>();

		public TaskIdServer () {
		}

		//タスクIDを生成
		public uint CreateTaskId() {
			System.Random rnd = new System.Random();
			uint rd = (uint)rnd.Next( 0x1000 );
			taskStep++;
			// The step fills the low 20 bits and a random value below 0x1000 fills bits 20-31,
			// e.g. step 3 with random 5 gives 0x00500003.
			uint taskId = taskStep | (rd << 20);
			if( IsExistTaskId( taskId ) ) {
			}
			existTask.Add( taskId );
			return taskId;
		}
		
		//タスクIDを破棄
		public void RemoveTaskId( uint taskId ) {
			if( !IsExistTaskId( taskId ) ) {
				if( taskId != 0 ) {
					//ありえない
				}
			}
			else {
				existTask.Remove( taskId );
			}
		}
		//存在するか判定
		public bool IsExistTaskId( uint taskId ) {
			return existTask.Contains( taskId );
		}

		//存在するタスク数を取得
		public int GetTaskIdCount() {
			return existTask.Count;
		}
	}
}
