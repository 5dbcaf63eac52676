/*
 * A static facade for battle cinema scripting. The execScript overloads put one or two arguments
 * into an object array, run the named class method on the shared CSharpVm and cast the result to
 * int or string. The other members pass calls through to CinemaManager's controller and its
 * event-name state, or to the CutScenePlayer's schedulers. Every call goes through a singleton, so
 * those instances must exist first.
 */
namespace Ixrelin.Cinema
{
	/// <summary>
	///  戦闘シネマコントローラ
	/// </summary>
	public static class Api
	{
		public static int execScript(string className, string methodName, string arg1)
		{
			object[] values = { arg1 };
			// Unboxing throws if the script returns null or anything other than a boxed int.
			return (int)ScriptApi.CSharpVm.Instance.execScript(className, methodName, values);
		}

		public static int execScript(string className, string methodName, int arg1)
		{
			object[] values = { arg1 };
			return (int)ScriptApi.CSharpVm.Instance.execScript(className, methodName, values);
		}

		public static int execScript(string className, string methodName, string arg1, string arg2)
		{
			object[] values = {arg1, arg2 };
			return (int)ScriptApi.CSharpVm.Instance.execScript(className, methodName, values);
		}

		public static int execScript(string className, string methodName, string arg1, int arg2)
		{
			object[] values = { arg1, arg2 };
			return (int)ScriptApi.CSharpVm.Instance.execScript(className, methodName, values);
		}

		public static string execScriptString(string className, string methodName, string arg1)
		{
			object[] values = { arg1 };
			// A null script result comes back as null, while a non-string result throws on the
			// cast.
			return (string)(ScriptApi.CSharpVm.Instance.execScript(className, methodName, values));
		}

		public static string execScriptString(string className, string methodName, int arg1)
		{
			object[] values = { arg1 };
			return (string)(ScriptApi.CSharpVm.Instance.execScript(className, methodName, values));
		}

		public static string execScriptString(string className, string methodName, string arg1, string arg2)
		{
			object[] values = { arg1, arg2 };
			return (string)(ScriptApi.CSharpVm.Instance.execScript(className, methodName, values));
		}

		public static string execScriptString(string className, string methodName, string arg1, int arg2)
		{
			object[] values = { arg1, arg2 };
			return (string)(ScriptApi.CSharpVm.Instance.execScript(className, methodName, values));
		}

		/// <summary>
		/// Passes the standby, main and end script pairs, the succession name and both arguments to
		/// the controller unchanged.
		/// </summary>
		public static void CreateCienma(string name, ScriptInfo stanbyCinema, ScriptInfo cinema, ScriptInfo endCinema, string succession, string arg1, string arg2)
		{
			CinemaManager.Instance.cinemaController.CreateCinema(name, stanbyCinema, cinema, endCinema, succession, arg1, arg2);
		}

		public static int GetCinemaCount()
		{
			return CinemaManager.Instance.cinemaController.GetCinemaCount();
		}

		public static bool IsTaskExecute(string name)
		{
			return CinemaManager.Instance.cinemaController.IsTaskExecute(name);
		}

		public static int GetCinemaEventCount()
		{
			// The number of cut-scene schedules the player holds; the two methods below treat
			// schedule 0 as the one that is playing.
			return Ixrelin.Scheduler.CutScenePlayer.Instance.ScheduleCount;
		}

		/// <summary>
		/// ゲーム中にシーン遷移した事象の名前設定
		/// </summary>
		/// <param name="name"></param>
		public static void SetEventNameOnGame(string name)
		{
			CinemaManager.Instance.SetEventNameOnGame(name);
		}

		/// <summary>
		/// ゲーム中にシーン遷移した事象の名前取得
		/// </summary>
		/// <returns></returns>
		public static string GetEventNameOnGame()
		{
			return CinemaManager.Instance.GetEventNameOnGame();
		}

		/// <summary>
		/// イベントを開始したか
		/// </summary>
		/// <returns></returns>
		public static bool IsEventOnMenu()
		{
			return CinemaManager.Instance.IsEventOnMenu();
		}

		/// <summary>
		/// イベント開始設定
		/// </summary>
		/// <returns></returns>
		public static void SetEventOnMenu(bool enable)
		{
			CinemaManager.Instance.SetEventOnMenu(enable);
		}

		/// <summary>
		/// メニューから飛ばされたシークエンスの名前取得
		/// </summary>
		/// <returns></returns>
		public static string GetEventNameOnMenu()
		{
			return CinemaManager.Instance.GetEventNameOnMenu();
		}

		/// <summary>
		/// メニューから飛ばされたシークエンスの名前設定
		/// </summary>
		/// <param name="name"></param>
		public static void SetEventNameOnMenu(string name)
		{
			CinemaManager.Instance.SetEventNameOnMenu(name);
		}

		/// <summary>
		/// スキップ中か
		/// </summary>
		/// <returns></returns>
		public static bool IsSkipping()
		{
			return Ixrelin.Scheduler.CutScenePlayer.Instance.IsSkipping();
		}

		//No.62 対応
		/// <summary>
		/// 初回ダウンロード時のジェストシーン再生中かの判定
		/// </summary>
		/// <returns></returns>
		public static bool IsFirstDownloadEvntFPSDown() {
			// False when there is no schedule. Otherwise it is true only when schedule 0 has the
			// name compared below and a block index above 9, e.g. 10 gives true and 9 gives false.
			if (Ixrelin.Scheduler.CutScenePlayer.Instance.ScheduleCount == 0)
			{
				return false;
			}
			Scheduler.Scheduler tmp = Scheduler.CutScenePlayer.Instance.GetScheduler(0);
			if (tmp.Name != "ev_0000_010"){
				return false;
			}
			if (9 < tmp.GetBlockIndex()){
				return true;
			}
			return false;
		}

		/// <summary>
		/// プレイ中シナリオ名を取得（０番の
		/// </summary>
		/// <returns></returns>
		public static string GetPlayingEventName()
		{
			// Returns null when nothing is scheduled, so callers must check before using the name.
			if (Ixrelin.Scheduler.CutScenePlayer.Instance.ScheduleCount == 0)
			{
				return null;
			}
			return Scheduler.CutScenePlayer.Instance.GetScheduler(0).Name;
		}	
	}
}
