/*
 * A static facade that the rest of the app calls for system flags, input, task ids, time scaling,
 * localized term text, encryption and async work. Most members forward to singletons such as
 * MainLoop, AppManager, NetworkManager, TaskIdServer, GameInstanceManager and AsyncCommandManager,
 * so those must exist before the call. The class also holds its own state: four time-scale factors
 * that feed every delta-time getter, and four ten-slot buffers that GetTermString refills on each
 * call. Term lookup runs in two stages: GetTermWrapperString checks a record's condition list and
 * either returns an early fallback or passes the record's description to GetTermString, which
 * picks a time- and weekday-dependent text variant.
 */
using UnityEngine;
using System.Collections;
using Ionic.Zlib;
using System.Collections.Generic;
using Ixrelin.Sound;
using System.Security.Cryptography;
using System.Text;
using Ixrelin.Db;
using Ixrelin.Party;
using Ixrelin.DataSheet;
using Ixrelin.Common;
using Ixrelin.Zone;
using Ixrelin.Gui;
using Ixrelin.Network;

namespace Ixrelin.App
{
	//----------------------------
	//	Api
	//	public API
	//----------------------------
	public class Api
	{
		static Dictionary<string,int> qs = null;


		//----------------------------
		//make
		//----------------------------
		public Api()
		{
		}

		//----------------------------
		//システム
		//----------------------------

		//----------------------------
		//データ名の取得
		//----------------------------
		public static string GetDataName()
		{
			return "mobius_data";
		}

		//----------------------------
		//体験版
		//----------------------------
		public static bool IsTrialMode()
		{
			return MainLoop.IsTrialMode();
		}

		//----------------------------
		//GDCバージョン
		//----------------------------
		public static bool IsGDCMode()
		{
			return false;
		}

		//----------------------------
		//協力対戦バージョン
		//----------------------------
		public static bool IsCooperateMode()
		{
			return false;
		}

		//----------------------------
		//メモリテスト
		//----------------------------
		public static bool IsMemoryTest()
		{
			return false;
		}

		//----------------------------
		//インストール直後のブート
		//----------------------------
		public static bool IsMasterBoot()
		{
			return MainLoop.IsMasterBoot();
		}

		//----------------------------
		//インストール直後のサーバアクセス
		//----------------------------
		public static bool IsMasterServer()
		{
			return MainLoop.IsMasterServer();
		}

		//----------------------------
		//メンテナンスを無視
		//----------------------------
		public static bool IsIgnoreMaintenance()
		{
			return MainLoop.IsIgnoreMaintenance();
		}

		//----------------------------
		//データシートが有効か
		//----------------------------
		public static bool IsDataSheetActive()
		{
			return MainLoop.IsDataSheetActive();
		}

		//----------------------------
		//データシートが動的か
		//----------------------------
		public static bool IsDataSheetDynamic()
		{
			return MainLoop.IsDataSheetDynamic();
		}

		//----------------------------
		//アセットバンドルが有効か
		//----------------------------
		public static bool IsAssetBundleMode()
		{
			return MainLoop.IsAssetBundleMode();
		}

		//----------------------------
		//アセットバンドルの更新チェックか
		//----------------------------
		public static bool IsUpdateData()
		{
			return MainLoop.IsUpdateData();
		}

		//----------------------------
		//ゲーム内フレーム
		//----------------------------
		public static long GetGameFrame()
		{
			// Before MainLoop has been created the frame count reads as 0 rather than throwing.
			if (MainLoop.Instance == null)
			{
				return 0;
			}
			return MainLoop.Instance.getGameFrame();
		}

		//----------------------------
		//エディタ
		//----------------------------
		public static bool IsEditorMode()
		{
			return MainLoop.IsEditorMode();
		}

		//----------------------------
		//新規アカウント
		//----------------------------
		public static bool IsNewAccount()
		{
			return MainLoop.IsNewAccount();
		}

		public static bool IsTermDebug()
		{
			return MainLoop.IsTermDebug();
		}

		public static bool IsAchievement()
		{
			return MainLoop.IsAchievement();
		}

		public static bool IsIgnoreRegionOpenFlag()
		{
			return MainLoop.IsIgnoreRegionOpenFlag();
		}

		public static bool IsIgnoreStoryFlag()
		{
			return MainLoop.IsIgnoreStoryFlag();
		}

		public static bool IsSelectDownLoad()
		{
			return MainLoop.IsSelectDownLoad();
		}

		public static bool IsIgnoreTitle()
		{
			return MainLoop.IsIgnoreTitle();
		}

		public static bool IsIgnoreText()
		{
			return MainLoop.IsIgnoreText();
		}

		public static bool IsIgnoreSetup()
		{
			return MainLoop.IsIgnoreSetup();
		}

		public static bool IsIgnoreDownloadEvent()
		{
			return MainLoop.IsIgnoreDownloadEvent();
		}

		public static bool IsAutoRetry()
		{
			return MainLoop.IsAutoRetry();
		}

		public static bool IsIgnoreDebugRegion()
		{
			return MainLoop.IsIgnoreDebugRegion();
		}

		public static bool IsRun()
		{
			return MainLoop.IsRun();
		}

		public static bool IsPartyMode()
		{
			// Party mode needs both the party-battle feature enabled and the current region to be
			// 200; either check failing gives false.
			if (!Db.Api.IsEnablePartyBattle())
			{
				return false;
			}

			if (Db.Api.GetRegion() == 200)
			{
				return true;
			}

			return false;
		}
	

		public enum ServiceType
		{
			ServiceType1,
			ServiceType2,
		};

		/// <summary>
		/// Only the area code "JP" selects ServiceType1; every other area, including an empty or
		/// unknown one, selects ServiceType2.
		/// </summary>
		public static ServiceType GetService()
		{
			if (GetArea() == "JP")
			{
				return ServiceType.ServiceType1;
			}
			return ServiceType.ServiceType2;

		}

		public static string GetArea()
		{
			return MainLoop.GetArea();
		}

		public static string GetLang()
		{
			return MainLoop.GetLang();
		}

		public static string GetVoice()
		{
			return MainLoop.GetVoice();
		}

		public static string GetShader()
		{
			return MainLoop.GetShader();
		}

		public static string GetVersion()
		{
			return MainLoop.GetVersion();
		}

		public static string GetRealVersion()
		{
			return MainLoop.GetRealVersion();
		}

		/// <summary>
		/// These return the NetworkManager's live list objects, so callers share and can modify the
		/// same instance.
		/// </summary>
		public static List<Ixrelin.Network.NetworkManager.LanguageInfo> GetLangList()
		{
			return NetworkManager.Instance.langList;
		}

		public static List<Ixrelin.Network.NetworkManager.LanguageInfo> GetVoiceList()
		{
			return NetworkManager.Instance.voiceList;
		}

		/// <summary>
		/// Strips every dot and parses what remains, so "1.2.3" becomes 123 and "1.2.10" becomes
		/// 1210. If the remainder is not a valid ulong (letters, empty, too long), TryParse leaves
		/// number at 0 and 0 is returned.
		/// </summary>
		public static ulong GetVersionValue(string version)
		{
			ulong number = 0;
			string target = version;
			target = target.Replace(".", string.Empty);
			ulong.TryParse(target, out number);
			return number;
		}







		public static string GetPlatoformName()
		{
			return MainLoop.GetPlatoformName();
		}

		public static string GetUserName()
		{
			return MainLoop.GetUserName();
		}

		public static void SetUserName(string name)
		{
			MainLoop.SetUserName(name);
		}

		public static string GetHashName()
		{
			return MainLoop.GetHashName();
		}

		public static void SetHashName(string value)
		{
			MainLoop.SetHashName(value);
		}

		public static string GetTargetName()
		{
			return MainLoop.GetTargetName();
		}

		public static string GetRootPath()
		{
			return MainLoop.GetRootPath();
		}

		public static string GetDataPath()
		{
			return MainLoop.GetDataPath();
		}

		public static string GetHttpUrl(bool management)
		{
			return MainLoop.GetHttpUrl(management);
		}

		public static string GetHttpUrl2(bool management)
		{
			return MainLoop.GetHttpUrl2(management);
		}

		public static void ConvertHttpUrl(string version)
		{
			MainLoop.ConvertHttpUrl(version);
		}

		public static void ConvertHttpUrl2(string version)
		{
			MainLoop.ConvertHttpUrl2(version);
		}

		public static bool IsMatchHttpUrl()
		{
			return MainLoop.IsMatchHttpUrl();
		}

		public static void MatchHttpUrl()
		{
			MainLoop.MatchHttpUrl();
		}

		public static void ChangeHttpUrl()
		{
			MainLoop.ChangeHttpUrl();
		}

		public static void ChangeHttpUrl2()
		{
			MainLoop.ChangeHttpUrl2();
		}

		public static void ChangeStgMode()
		{
			MainLoop.ChangeStgMode();
		}

		public static bool IsStgMode()
		{
			return IxrelinClientUtil.IsStgMode;
		}

		public static bool IsOutSideServer()
		{
			return MainLoop.IsOutSideServer();
		}

		//----------------------------
		//セーフモードか判定
		//----------------------------
		public static bool IsSafeMode()
		{
			return MainLoop.IsSafeMode();
		}

		//----------------------------
		//大データか判定
		//----------------------------
		public static bool IsLargeMode()
		{
			return MainLoop.IsLargeMode();
		}

		//----------------------------
		//大データか判定
		//----------------------------
		public static bool IsLargeModeEx()
		{
			return MainLoop.IsLargeModeEx();
		}

		//----------------------------
		//カードサムネイルの枚数を返す
		//----------------------------
		public static int GetCardThumCount()
		{
			// Large mode doubles the thumbnail budget: 768 card thumbnails instead of 384.
			if (IsLargeMode())
			{
				return 768;
			}

			return 384;
		}

		//----------------------------
		//スタンプサムネイルの枚数を返す
		//----------------------------
		public static int GetStampThumCount()
		{
			// Same doubling for stamps: 128 in large mode, otherwise 64.
			if (IsLargeMode())
			{
				return 128;
			}

			return 64;
		}

		public static string GetInfoUrl()
		{
			return MainLoop.GetInfoUrl();
		}

		public static string GetServerName()
		{
			return MainLoop.GetServerName();
		}

		/// <summary>
		/// The fix_port argument is not read; the same port suffix comes back either way.
		/// </summary>
		public static string GetGameServerPort(bool fix_port = false)
		{
			return ":443";
		}

		public static string GetGameServer()
		{
			// In presentation mode a default host is built from the server name with a dev prefix
			// and the fixed port. The "game_server" config entry, when present, overrides it.
			// Outside presentation mode the default passed to the config lookup is null.
			string server = null;
			if (Api.IsPresentation())
			{
				server = "dev." + GetServerName() + ".game.example"
					 + GetGameServerPort(false);
			}
			string ip = SystemConfig.getConfigString("game_server", server);
			return ip;
		}

		public static bool IsEncryptNetwork()
		{
			return MainLoop.IsEncryptNetwork();
		}

		public static bool IsDummyStore()
		{
			return MainLoop.IsDummyStore();
		}

		public static bool IsAssetbundleHash()
		{
			return MainLoop.IsAssetbundleHash();
		}

		public static bool IsPresentation()
		{
			return MainLoop.IsPresentation();
		}

		public static bool IsCheckApp()
		{
			return MainLoop.IsCheckApp();
		}

		public static bool IsPrepro()
		{
			return MainLoop.IsPrepro();
		}

		public static void DeleteAccout()
		{
			NetworkManager.DeleteAccoutDat();
		}
		//----------------------------
		//入力
		//----------------------------

		public static bool IsButtionDown(InputType type)
		{
			// Input queries go through the AppInput owned by AppManager, so they need
			// AppManager.Instance to be set up.
			return AppManager.Instance.appInput.IsButtionDown(type);
		}

		public static bool IsButtionUp(InputType type)
		{
			return AppManager.Instance.appInput.IsButtionUp(type);
		}

		public static bool IsButtionStay(InputType type)
		{
			return AppManager.Instance.appInput.IsButtionStay(type);
		}

		public static Vector2 GetRightAxis()
		{
			return AppManager.Instance.appInput.GetRightAxis();
		}

		public static int GetTouchCount()
		{
			return AppManager.Instance.appInput.GetTouchCount();
		}

		public static AppInput.Touch GetTouch(int index)
		{
			return AppManager.Instance.appInput.GetTouch(index);
		}



		public static Vector2 GetTouchEmulatePosition()
		{
			return AppManager.Instance.appInput.GetTouchEmulatePosition();
		}

		public static AppInput.Finger GetFinger()
		{
			return AppManager.Instance.appInput.GetFinger();
		}
		//----------------------------
		//taskid
		//----------------------------

		public static uint CreateTaskId()
		{
			// Task ids come from the TaskIdServer singleton; callers that create an id should hand
			// it back with RemoveTaskId, or it stays counted in GetTaskIdCount.
			return TaskIdServer.Instance.CreateTaskId();
		}

		public static void RemoveTaskId(uint taskId)
		{
			TaskIdServer.Instance.RemoveTaskId(taskId);
		}

		public static bool IsExistTaskId(uint taskId)
		{
			return TaskIdServer.Instance.IsExistTaskId(taskId);
		}

		public static int GetTaskIdCount()
		{
			return TaskIdServer.Instance.GetTaskIdCount();
		}
		//----------------------------
		//時間
		//----------------------------
		//ゲーム基準時間
		static float s_timeScale = 1.0f;
		//イベント基準時間
		static float s_timeEventScale = 1.0f;
		//バトル基準時間
		static float s_timeBattleScale = 1.0f;

		/// <summary>
		/// GetTimeScale multiplies the game, event and debug factors. The battle factor is applied
		/// only by the ForBattle getters. Each factor starts at 1, so a scale that was never set
		/// leaves time unchanged.
		/// </summary>
		static float s_debugScale = 1.0f;


		//経過時間
		//バトルは時間倍速が常にかかる
		public static float GetTimeScale()
		{
			// Example: game 1.0, event 0.5, debug 2.0 gives 1.0. If any factor is 0, every
			// delta-time getter built on this returns 0.
			return (s_timeScale * s_timeEventScale * s_debugScale);
		}

		//バトルはUnityでtimescaleで調整しているので表示アップデート系はそのまま利用者、サーバーとの同期はこちらを使います
		public static float GetTimeScaleForBattle()
		{
			// Battle sync time stacks the battle factor on top of the general scale, e.g. battle
			// 2.0 times general 1.0 gives 2.0.
			return (GetTimeBattleScale() * GetTimeScale());
		}




		//フレームタイム
		public static float GetDeltaTime()
		{
			// Unity's frame delta scaled by GetTimeScale. It already reflects Unity's own
			// Time.timeScale, which is then multiplied again here.
			return (Time.deltaTime * GetTimeScale());
		}

		//バトルはUnityでtimescaleで調整しているので表示アップデート系はそのまま利用者、サーバーとの同期はこちらを使います
		public static float GetDeltaTimeForBattle()
		{
			return (GetTimeBattleScale() * GetDeltaTime());
		}






		//バトル中のタイムスケールは同じだが
		//事象発生の時間が倍速で発生するのか関連のもの
		public static float GetBaseTimeScale()
		{
			// Returns only the raw game factor, without the event or debug factors that
			// GetTimeScale also multiplies in.
			return s_timeScale;
		}


		public static void SetTimeScale(float scale)
		{
			s_timeScale = scale;
		}

		//デバッグ用
		public static float GetDebugTimeScale()
		{
			return s_debugScale;
		}

		//デバッグ用
		public static void SetDebugTimeScale(float scale)
		{
			s_debugScale = scale;
		}


		public static float GetTimeEventScale()
		{
			return s_timeEventScale;
		}


		public static void SetEventTimeScale(float scale)
		{
			s_timeEventScale = scale;
		}

		public static float GetTimeBattleScale()
		{
			// When the stored battle scale is at least 1 and fast battle is active, the stored
			// value is replaced. In party mode it becomes 2.0 at 15 fps or less and 1.6 above
			// that; outside party mode it becomes 2.0. A stored scale below 1 is always returned
			// unchanged. Example: stored 1.0, fast, party mode, 30 fps gives 1.6.
			return (s_timeBattleScale >= 1.0f && IsBattleTimeFast()) ? (IsPartyMode() ? (MainLoop.Instance.FramePerSecond <= 15 ? 2.0f : 1.6f) : 2.0f) : s_timeBattleScale;
		}

		public static bool IsBattleTimeFast(bool ignoreState = false)
		{
			// Unless ignoreState is passed, fast battle is reported only while the zone is in the
			// battle-idle state.
			if (!ignoreState && Zone.Api.GetZoneState() != ZoneStateMachine.ZoneState.ZoneState_BATTLE_IDLE)
			{
				return false;
			}

			// In party mode the stored fast flag is not consulted: fast is on unless the
			// multi-battle finish camera is running.
			if (IsPartyMode())
			{
				if (Battle.Api.IsMultiFinishCamera())
				{
					return false;
				}
				return true;
			}

			return DbManager.Instance._battle_fast;
		}

		public static void SetBattleTimeFast(bool enable)
		{
			// Writes the flag that IsBattleTimeFast reads outside party mode; in party mode this
			// flag has no effect on the result.
			DbManager.Instance._battle_fast = enable;
		}

		public static void SetBattleTimeScale(float scale)
		{
			s_timeBattleScale = scale;
		}

		public static float GetTime()
		{
			return Time.time;
		}

		public static PreciseTime GetPreciseTime()
		{
			// Both PreciseTime helpers wrap the scaled frame delta: the battle variant includes
			// the battle factor, the plain one does not.
			return new PreciseTime(GetDeltaTime());
		}


		public static PreciseTime GetPreciseTimeForBattle()
		{
			return new PreciseTime(GetDeltaTimeForBattle());
		}

		public static ulong GetCurrentEpochTime()
		{
			// Seconds since the Unix epoch in UTC, from the tick difference divided by ticks per
			// second; integer division drops the fractional second.
			var currentDate = System.DateTime.Now.ToUniversalTime();
			var unixtime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			return (ulong)((currentDate.Ticks - unixtime.Ticks) / System.TimeSpan.TicksPerSecond);
		}

		public enum JobType
		{
			None = 0,
			Force,
			Technique,
			Intellect,
			Martial,
		};

		public static JobType GetMainJobTypeCurrentDeck()
		{
			// Reads the job card in the current deck's slot and converts its stored job_type
			// through the enum overload below.
			DbManager.JobCardInfo info = Db.Api.GetJobCardInfoSlot(Db.Api.GetCurrentCardDeck());
			return GetJobType((Db.Api.JOB_TYPE)info.job_type);
		}

		public static JobType GetJobType(Db.Api.JOB_TYPE jobType)
		{
			// Any job type outside the four listed cases maps to None.
			switch (jobType)
			{
				case Db.Api.JOB_TYPE.JOB_TYPE_FORCE:
					return JobType.Force;

				case Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT:
					return JobType.Intellect;

				case Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE:
					return JobType.Technique;

				case Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL:
					return JobType.Martial;
			}

			return JobType.None;
		}

		public static JobType GetJobType(string job)
		{
			// Starts as Force, so a string matching none of the four labels, including an empty
			// one, returns Force rather than None.
			JobType jobType = JobType.Force;
			switch (job)
			{
				case "戦士":
					jobType = JobType.Force;
					break;

				case "冒険家":
					jobType = JobType.Technique;
					break;

				case "魔導師":
					jobType = JobType.Intellect;
					break;

				case "モンク":
					jobType = JobType.Martial;
					break;

				default:
					break;
			}
			return jobType;
		}

		/// <summary>
		/// Condition codes stored in the wrapper record's Int1 column, one per row. Str1 to Str5,
		/// Int2 and Int3 of the same row hold the arguments.
		/// </summary>
		enum TermDefineWrapperConditionType
		{
			True = 0,
			DisablePleiadesPass = 1,
			Clear_PartyQuest = 2,
			NotClear_PartyQuest = 3,
			Enable_StoryFlag = 4,
			Disable_StoryFlag = 5,
			Exec_CoopActionSequence = 6,
			NotExec_CoopActionSequence = 7,
			PartyLevel = 8,
			ManagementItem_GreaterThan = 9,
			ManagementItem_Less = 10,
			SpecificJobEqual = 11,
			SpecificJobNotEqual = 12,
			Exec_ActionState = 13,
			NotExec_ActionState = 14,
			RegionSaveDataWork_GreaterThan = 15,
			RegionSaveDataWork_Less = 16,
			RegionSaveDataWork_Equal = 17,
			RegionSaveDataWork_NotEqual = 18,
			ManagementItem_Equal = 19,
			ManagementItem_NotEqual = 20,
		}

		/// <summary>
		/// Stored in Int4 of each row: this decides what GetTermWrapperString returns when that
		/// row's condition fails.
		/// </summary>
		enum TermDefineWrapperFailedType
		{
			return_off = 0,
			return_on = 1,
			return_stringArg00 = 2,
			return_stringArgItemCount = 3,
		}

		public static string GetTermWrapperString(string termDefineWrapperId, JobType specificJob)
		{
			// Reads the wrapper record's rows in order. The first row whose condition fails ends
			// the call with that row's fallback. If no row fails, the record's description is
			// resolved through GetTermString. An unknown id gives an empty string.
			RecordSheet20.Record data = RecordSheet20.Find(termDefineWrapperId);
			if (data == null)
			{
				return string.Empty;
			}

			for (int i = 0; i < data.CountInt1(); i++)
			{
				// isNext marks a failed condition. A condition code not handled by the switch
				// leaves it false, so such rows count as passed.
				bool isNext = false;

				switch ((TermDefineWrapperConditionType)data.GetInt1(i))
				{
					case TermDefineWrapperConditionType.True:
						break;
					case TermDefineWrapperConditionType.DisablePleiadesPass:
						if (Db.Api.IsEnablePleiadesPass())
						{
							isNext = true;
						}
						break;

					case TermDefineWrapperConditionType.Clear_PartyQuest:
						if (!Party.Api.IsClearQuest(data.GetStr1(i)))
						{
							isNext = true;
						}
						break;

					case TermDefineWrapperConditionType.NotClear_PartyQuest:
						if (Party.Api.IsClearQuest(data.GetStr1(i)))
						{
							isNext = true;
						}
						break;

					case TermDefineWrapperConditionType.Enable_StoryFlag:
						if (!Db.Api.IsStoryFlag(data.GetStr1(i)))
						{
							isNext = true;
						}
						break;

					case TermDefineWrapperConditionType.Disable_StoryFlag:
						if (Db.Api.IsStoryFlag(data.GetStr1(i)))
						{
							isNext = true;
						}
						break;

					case TermDefineWrapperConditionType.Exec_CoopActionSequence:
						if (!Db.Api.IsCoopActionSequence(data.GetStr1(i)))
						{
							isNext = true;
						}
						break;

					case TermDefineWrapperConditionType.NotExec_CoopActionSequence:
						if (Db.Api.IsCoopActionSequence(data.GetStr1(i)))
						{
							isNext = true;
						}
						break;

					case TermDefineWrapperConditionType.PartyLevel:
						{
							// Both bounds are parsed from strings, so a non-numeric value throws
							// FormatException. The range is half-open: min 10, max 20 passes
							// levels 10 to 19.
							int min_level = int.Parse(data.GetStr1(i));
							int max_level = int.Parse(data.GetStr2(i));
							int level = Db.Api.GetParameter(DbManager.ParameterType.MultiLevel);
							if (!(min_level <= level && level < max_level))
							{
								isNext = true;
							}
						}
						break;

					case TermDefineWrapperConditionType.ManagementItem_GreaterThan:
						{
							long item_count = 0;
							// Adds the owned counts of up to five management keys, then, when Int3
							// is positive, reduces the sum modulo Int3 before comparing with Int2.
							// Example: counts 3 and 4 with Int3 = 5 give 7 % 5 = 2. With Int2 = 2
							// this passes GreaterThan (>=), because the comparison is inclusive.
							// The three variants below repeat this sum and differ only in the
							// comparison.
							item_count += Db.Api.GetManagementKeyCount(data.GetStr1(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr2(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr3(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr4(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr5(i));

							if (data.GetInt3(i) > 0)
							{
								item_count %= data.GetInt3(i);
							}

							if (item_count >= data.GetInt2(i))
							{

							}
							else
							{
								isNext = true;
							}
						}
						break;

					case TermDefineWrapperConditionType.ManagementItem_Less:
						{
							long item_count = 0;
							item_count += Db.Api.GetManagementKeyCount(data.GetStr1(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr2(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr3(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr4(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr5(i));

							if (data.GetInt3(i) > 0)
							{
								item_count %= data.GetInt3(i);
							}

							if (item_count < data.GetInt2(i))
							{

							}
							else
							{
								isNext = true;
							}
						}
						break;

					case TermDefineWrapperConditionType.ManagementItem_Equal:
						{
							long item_count = 0;
							item_count += Db.Api.GetManagementKeyCount(data.GetStr1(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr2(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr3(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr4(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr5(i));

							if (data.GetInt3(i) > 0)
							{
								item_count %= data.GetInt3(i);
							}

							if (item_count == data.GetInt2(i))
							{

							}
							else
							{
								isNext = true;
							}
						}
						break;

					case TermDefineWrapperConditionType.ManagementItem_NotEqual:
						{
							long item_count = 0;
							item_count += Db.Api.GetManagementKeyCount(data.GetStr1(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr2(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr3(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr4(i));
							item_count += Db.Api.GetManagementKeyCount(data.GetStr5(i));

							if (data.GetInt3(i) > 0)
							{
								item_count %= data.GetInt3(i);
							}

							if (item_count != data.GetInt2(i))
							{

							}
							else
							{
								isNext = true;
							}
						}
						break;

					case TermDefineWrapperConditionType.SpecificJobEqual:
						// Both job checks convert the row's label through the string overload, so
						// an unrecognized label compares as Force.
						if (GetJobType(data.GetStr1(i)) == specificJob)
						{

						}
						else
						{
							isNext = true;
						}
						break;

					case TermDefineWrapperConditionType.SpecificJobNotEqual:
						if (GetJobType(data.GetStr1(i)) != specificJob)
						{

						}
						else
						{
							isNext = true;
						}
						break;

					case TermDefineWrapperConditionType.Exec_ActionState:
						{
							// Region save data is fetched per row, so the conditions see its state
							// at the moment of evaluation.
							DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
							if (regionSaveData.IsExecActionState(data.GetStr1(i)))
							{

							}
							else
							{
								isNext = true;
							}
						}
						break;

					case TermDefineWrapperConditionType.NotExec_ActionState:
						{
							DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
							if (!regionSaveData.IsExecActionState(data.GetStr1(i)))
							{

							}
							else
							{
								isNext = true;
							}
						}
						break;

					case TermDefineWrapperConditionType.RegionSaveDataWork_GreaterThan:
						{
							DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
							// Int2 is the index into regionSaveDataWork and Int3 the value
							// compared against. An index outside the array throws. GreaterThan is
							// inclusive (>=).
							if (regionSaveData.regionSaveDataWork[data.GetInt2(i)] >= data.GetInt3(i))
							{

							}
							else
							{
								isNext = true;
							}
						}
						break;

					case TermDefineWrapperConditionType.RegionSaveDataWork_Less:
						{
							DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
							if (regionSaveData.regionSaveDataWork[data.GetInt2(i)] < data.GetInt3(i))
							{

							}
							else
							{
								isNext = true;
							}
						}
						break;

					case TermDefineWrapperConditionType.RegionSaveDataWork_Equal:
						{
							DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
							if (regionSaveData.regionSaveDataWork[data.GetInt2(i)] == data.GetInt3(i))
							{

							}
							else
							{
								isNext = true;
							}
						}
						break;

					case TermDefineWrapperConditionType.RegionSaveDataWork_NotEqual:
						{
							DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
							if (regionSaveData.regionSaveDataWork[data.GetInt2(i)] != data.GetInt3(i))
							{

							}
							else
							{
								isNext = true;
							}

						}
						break;
				}

				if (isNext)
				{
					// A failed-type value not listed in the switch returns nothing here, so
					// evaluation moves on to the next row.
					switch ((TermDefineWrapperFailedType)data.GetInt4(i))
					{
						case TermDefineWrapperFailedType.return_off:
							return "off";

						case TermDefineWrapperFailedType.return_on:
							return "on";

						case TermDefineWrapperFailedType.return_stringArg00:
							return data.GetStr9(i);

						case TermDefineWrapperFailedType.return_stringArgItemCount:
							{
								// Chooses one of five strings, Str9 to Str13, by the owned count
								// of the Str14 key modulo Int5. Example: count 7, Int5 = 3 gives
								// index 1, which is Str10. Int5 must be between 1 and 5, or the
								// modulo or the array index throws.
								int count = Db.Api.GetManagementKeyCount(data.GetStr14(i));

								string[] args = new string[]
								{
									data.GetStr9(i),
									data.GetStr10(i),
									data.GetStr11(i),
									data.GetStr12(i),
									data.GetStr13(i),
								};

								return args[count % data.GetInt5(i)];
							}
					}
				}
			}

			// Reached only when every row passed or had no handled fallback; the description is
			// treated as a term name.
			return GetTermString(data.GetDescription());
		}

		/// <summary>
		/// Receives the matched slot's window from GetTermString. The defaults span the whole ulong
		/// range, and they stay untouched when no slot matches.
		/// </summary>
		public class TermStringTime
		{
			public ulong start_time = 0;
			public ulong end_time = ulong.MaxValue;
		}

		public static string GetTermString(string name, TermStringTime time = null)
		{
			// A name with no primary record is returned unchanged, so callers can pass plain text
			// as well as term ids.
			PrimarySheet.PrimaryRecord termDefine = PrimarySheet.Find(name);
			if (termDefine == null)
			{
				return name;
			}

			// Text04 is the default text, used when no time slot below matches.
			name = termDefine.GetText04();

			// The ten slots are loaded from the highest-numbered columns down. The loop below
			// checks slot 0 first, so the variant in columns 41 to 44 takes precedence over the
			// one in columns 5 to 8.
			term_id_list[0] = termDefine.GetText44();
			term_id_list[1] = termDefine.GetText40();
			term_id_list[2] = termDefine.GetText36();
			term_id_list[3] = termDefine.GetText32();
			term_id_list[4] = termDefine.GetText28();
			term_id_list[5] = termDefine.GetText24();
			term_id_list[6] = termDefine.GetText20();
			term_id_list[7] = termDefine.GetText16();
			term_id_list[8] = termDefine.GetText12();
			term_id_list[9] = termDefine.GetText08();

			start_time_list[0] = (ulong)termDefine.GetTicks41();
			start_time_list[1] = (ulong)termDefine.GetTicks37();
			start_time_list[2] = (ulong)termDefine.GetTicks33();
			start_time_list[3] = (ulong)termDefine.GetTicks29();
			start_time_list[4] = (ulong)termDefine.GetTicks25();
			start_time_list[5] = (ulong)termDefine.GetTicks21();
			start_time_list[6] = (ulong)termDefine.GetTicks17();
			start_time_list[7] = (ulong)termDefine.GetTicks13();
			start_time_list[8] = (ulong)termDefine.GetTicks09();
			start_time_list[9] = (ulong)termDefine.GetTicks05();

			end_time_list[0] = (ulong)termDefine.GetTicks42();
			end_time_list[1] = (ulong)termDefine.GetTicks38();
			end_time_list[2] = (ulong)termDefine.GetTicks34();
			end_time_list[3] = (ulong)termDefine.GetTicks30();
			end_time_list[4] = (ulong)termDefine.GetTicks26();
			end_time_list[5] = (ulong)termDefine.GetTicks22();
			end_time_list[6] = (ulong)termDefine.GetTicks18();
			end_time_list[7] = (ulong)termDefine.GetTicks14();
			end_time_list[8] = (ulong)termDefine.GetTicks10();
			end_time_list[9] = (ulong)termDefine.GetTicks06();

			week_list[0] = (uint)termDefine.GetNumber43();
			week_list[1] = (uint)termDefine.GetNumber39();
			week_list[2] = (uint)termDefine.GetNumber35();
			week_list[3] = (uint)termDefine.GetNumber31();
			week_list[4] = (uint)termDefine.GetNumber27();
			week_list[5] = (uint)termDefine.GetNumber23();
			week_list[6] = (uint)termDefine.GetNumber19();
			week_list[7] = (uint)termDefine.GetNumber15();
			week_list[8] = (uint)termDefine.GetNumber11();
			week_list[9] = (uint)termDefine.GetNumber07();

			// A slot is chosen only if its id is non-empty, its weekday mask allows today, and the
			// server time lies inside its inclusive start–end window. The first such slot wins.
			for (int i = 0; i < week_list.Length; i++)
			{
				if (term_id_list[i] == string.Empty)
				{
					continue;
				}

				ulong startTime = start_time_list[i];
				ulong endTime = end_time_list[i];

				// An end time of 0 means the window has no upper limit.
				if (endTime == 0)
				{
					endTime = ulong.MaxValue;
				}

				ulong server_time = Db.Api.GetRealtimeFromServer();
				System.DateTime t = Db.Api.GetLocalDate();

				// Bit n of the mask stands for DayOfWeek n, with Sunday as bit 0. A mask of 0x41
				// allows Sunday and Saturday only; a mask of 0 allows every day. The day comes
				// from local date, while the window test uses server time.
				if ((week_list[i] != 0) && (((int)week_list[i] & (1 << (int)t.DayOfWeek)) == 0))
				{
					continue;
				}

				if (startTime <= server_time && server_time <= endTime)
				{
					if (time != null)
					{
						time.start_time = startTime;
						time.end_time = endTime;
					}

					name = term_id_list[i];
					break;
				}
			}

			return name;
		}

		/// <summary>
		/// Working buffers for GetTermString, fully overwritten on each call. Being static, they
		/// are shared by every caller, including across threads.
		/// </summary>
		static string[] term_id_list = new string[10];
		static ulong[] start_time_list = new ulong[10];
		static ulong[] end_time_list = new ulong[10];
		static uint[] week_list = new uint[10];

		public static string GetMd5FromString(string str)
		{
			// Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, giving a
			// 32-character string.
			byte[] sourceBytes = Encoding.UTF8.GetBytes(str);
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] targetBytes = md5.ComputeHash(sourceBytes);
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < targetBytes.Length; i++)
			{
				result.Append(targetBytes[i].ToString("x2"));
			}
			return result.ToString();
		}

		/// <summary>
		/// AesKey is read as UTF-8 by both Encrypt and Decrypt and must form a valid AES key length
		/// (16, 24 or 32 bytes). Any other length throws inside their try blocks, so they return
		/// null.
		/// </summary>
		public static string AesIV = "iv";
		public static string AesKey = "key";

		static public byte[] Encrypt(byte[] binary)
		{
			byte[] binarys = null;
			var message = binary;
			try
			{
				var uuid = System.Guid.NewGuid();
				// A new GUID in "N" format is 32 hex characters, so its first 16 give the 16 ASCII
				// bytes CBC needs as an IV, fresh for each call.
				var iv = uuid.ToString("N").Substring(0, 16);       // IV must be 16bytes 

				RijndaelManaged ryDotNet = new RijndaelManaged();
				ryDotNet.BlockSize = 128;
				ryDotNet.KeySize = 128;
				ryDotNet.IV = Encoding.UTF8.GetBytes(iv);
				ryDotNet.Key = Encoding.UTF8.GetBytes(AesKey);
				ryDotNet.Mode = CipherMode.CBC;
				ryDotNet.Padding = PaddingMode.PKCS7;

				using (var aesEncryptor = ryDotNet.CreateEncryptor())
				{
					var encypted = aesEncryptor.TransformFinalBlock(message, 0, message.Length);
					// Output layout: the 16 IV bytes, then the ciphertext. PKCS7 padding means a
					// 20-byte message becomes 32 bytes of ciphertext, 48 in total. Decrypt depends
					// on this layout.
					binarys = new byte[encypted.Length + 16];

					var uuidBytes = Encoding.ASCII.GetBytes(iv);
					System.Buffer.BlockCopy(uuidBytes, 0, binarys, 0, uuidBytes.Length);
					System.Buffer.BlockCopy(encypted, 0, binarys, 16, encypted.Length);
				}
			}
			catch
			{
				// Any failure, including a null input, yields null instead of an exception.
				binarys = null;
			}
			return binarys;
		}

		static public string Encrypt(string value)
		{
			// The text is encoded as ASCII, so characters outside ASCII become '?' before
			// encryption. The Base64 result carries the IV prefix from the byte overload.
			byte[] binary = System.Text.Encoding.ASCII.GetBytes(value);
			binary = Encrypt(binary);
			value = System.Convert.ToBase64String(binary);

			//Base64の最後に空文字列を削る
			value = value.TrimEnd('\0');
			return value;
		}

		static public byte[] Decrypt(byte[] binary)
		{
			byte[] binarys = null;
			try
			{
				// The first 16 bytes are taken as the IV written by Encrypt, and the rest is
				// decrypted. Input shorter than 16 bytes, a wrong key, or bad padding ends in the
				// catch and returns null.
				var iv = System.Text.Encoding.ASCII.GetString(binary, 0, 16);
				var message = binary;

				RijndaelManaged ryDotNet = new RijndaelManaged();
				ryDotNet.BlockSize = 128;
				ryDotNet.KeySize = 128;
				ryDotNet.IV = Encoding.UTF8.GetBytes(iv);
				ryDotNet.Key = Encoding.UTF8.GetBytes(AesKey);
				ryDotNet.Mode = CipherMode.CBC;
				ryDotNet.Padding = PaddingMode.PKCS7;

				using (var aes = ryDotNet.CreateDecryptor())
				{
					binarys = aes.TransformFinalBlock(message, 16, message.Length - 16);
				}
			}
			catch
			{
				binarys = null;
			}
			return binarys;
		}



		static public string Decrypt(string value)
		{
			// Reverses the string Encrypt: Base64 decode, decrypt, then ASCII decode. Invalid
			// Base64 throws FormatException here, since this step is outside any try.
			byte[] binary = System.Convert.FromBase64String(value);
			binary = Decrypt(binary);
			value = System.Text.Encoding.ASCII.GetString(binary, 0, binary.Length);

			//Base64の最後に空文字列を削る
			value = value.TrimEnd('\0');
			return value;
		}

		public static uint AddMainAsyncCommand(AsyncCommandManager.AsyncCommandCallBack callback, object tag = null)
		{
			// The primary and secondary AsyncCommandManager instances hold separate queues; the
			// returned id identifies the command in whichever queue received it.
			return AsyncCommandManager.PrimaryInstance.addCommand(callback, tag);
		}

		//	複数の引数は配列 (T[]) にまとめて一つのタグで渡す
		public static uint AddMainAsyncCommand<T>(AsyncCommandManager.AsyncCommandCallBack callback, T tag1, T tag2)
		{
			// Both tags must share one type T; the callback receives them as a two-element T[] in
			// argument order.
			return AddMainAsyncCommand(callback, new T[] { tag1, tag2 });
		}

		public static int GetMainAsyncCommandCount()
		{
			return AsyncCommandManager.PrimaryInstance.getCommandCount();
		}

		public static uint AddAsyncCommand(AsyncCommandManager.AsyncCommandCallBack callback, object tag = null)
		{
			return AsyncCommandManager.SecondaryInstance.addCommand(callback, tag);
		}

		public static int GetAsyncCommandCount()
		{
			return AsyncCommandManager.SecondaryInstance.getCommandCount();
		}

		public static uint AddThreadCommand(ThreadCommandManager.ThreadCommandCallBack callback, object tag = null)
		{
			// Thread commands can be checked by id, or with no argument, for whether any command
			// at all is still registered.
			return ThreadCommandManager.Instance.addCommand(callback, tag);
		}

		public static bool IsExistThreadCommand(uint id)
		{
			return ThreadCommandManager.Instance.isExistCommand(id);
		}

		public static bool IsExistThreadCommand()
		{
			return ThreadCommandManager.Instance.isExistCommand();
		}

		//----------------------------
		//描画
		//----------------------------

		public static CameraObject CreateCamera(string name, CameraLayer layer)
		{
			// Cameras are managed by name and layer through the AppManager's camera manager;
			// RemoveLayerCamera clears by layer instead of by name.
			return AppManager.Instance.cameraManager.CreateCamera(name, layer);
		}

		public static void RemoveCamera(string name)
		{
			AppManager.Instance.cameraManager.RemoveCamera(name);
		}

		public static void RemoveLayerCamera(CameraLayer layer)
		{
			AppManager.Instance.cameraManager.RemoveLayerCamera(layer);
		}

		public static CameraObject GetCamera(string name)
		{
			return AppManager.Instance.cameraManager.GetCamera(name);
		}

		public static CameraObject GetActiveCamera()
		{
			return AppManager.Instance.cameraManager.GetActiveCamera();
		}

		public static void SetCameraOffset(Vector3 offset)
		{
			AppManager.Instance.cameraManager.SetCameraOffset(offset);
		}

		//----------------------------
		//アプリアクター
		//----------------------------

		public static AppActor FindAppActor(string name)
		{
			return AppManager.Instance.appActorManager.FindActor(name);
		}

		public static void ChangeActorMode(string name, ActorMode mode)
		{
			// The mode change goes onto the Update command queue instead of being applied in this
			// call.
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_Update, GameCommandManager.GameCommandType.GameCommandType_ActorModeChange, name, mode, 0);
		}

		//----------------------------
		//オブジェクト関係
		//----------------------------

		public static string GetInstanceTypeName(GameInstanceManager.InstacneType type)
		{
			return GameInstanceManager.Instance.getInstanceTypeName(type);
		}

		//キャラ
		public static void CreateCharaInstanceCommand(string name, GameInstanceManager.CreateInstanceArg arg)
		{
			// Every create and remove helper below queues a command on the LateUpdateEnd queue
			// instead of acting at once. A Find right after a Create may therefore miss the
			// instance until that queue has been processed.
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_CreateInstance, GameInstanceManager.InstacneType.InstacneType_Chr, name, arg);
		}

		public static void RemoveCharaInstanceCommand(string name, GameInstanceManager.RemoveInstanceArg arg)
		{
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_RemoveInstance, GameInstanceManager.InstacneType.InstacneType_Chr, name, arg);
		}

		public static GameObject FindChrGameObject(string name)
		{
			// The find helpers cast with 'as', so a stored object that is not a GameObject comes
			// back as null.
			return GameInstanceManager.Instance.FindGameObject(GameInstanceManager.InstacneType.InstacneType_Chr, name) as GameObject;
		}

		public static int GetChrGameObjectCount()
		{
			return GameInstanceManager.Instance.GetGameObjectCount(GameInstanceManager.InstacneType.InstacneType_Chr);
		}

		//エフェクト
		public static void CreateEffectInstanceCommand(string name, GameInstanceManager.CreateInstanceArg arg)
		{
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_CreateInstance, GameInstanceManager.InstacneType.InstacneType_Effect, name, arg);
		}

		public static void RemoveEffectInstanceCommand(string name, GameInstanceManager.RemoveInstanceArg arg)
		{
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_RemoveInstance, GameInstanceManager.InstacneType.InstacneType_Effect, name, arg);
		}

		public static GameObject FindEffectGameObject(string name)
		{
			return GameInstanceManager.Instance.FindGameObject(GameInstanceManager.InstacneType.InstacneType_Effect, name) as GameObject;
		}

		public static int GetEffectGameObjectCount()
		{
			return GameInstanceManager.Instance.GetGameObjectCount(GameInstanceManager.InstacneType.InstacneType_Effect);
		}

		//ＧＵＩ
		public static void CreateGuiInstanceCommand(string name, GameInstanceManager.CreateInstanceArg arg)
		{
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_CreateInstance, GameInstanceManager.InstacneType.InstacneType_Gui, name, arg);
		}

		public static void RemoveGuiInstanceCommand(string name, GameInstanceManager.RemoveInstanceArg arg)
		{
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_RemoveInstance, GameInstanceManager.InstacneType.InstacneType_Gui, name, arg);
		}

		public static GameObject FindGuiGameObject(string name)
		{
			return GameInstanceManager.Instance.FindGameObject(GameInstanceManager.InstacneType.InstacneType_Gui, name) as GameObject;
		}

		public static int GetGuiGameObjectCount()
		{
			return GameInstanceManager.Instance.GetGameObjectCount(GameInstanceManager.InstacneType.InstacneType_Gui);
		}

		//背景
		public static void CreateBgInstanceCommand(string name, GameInstanceManager.CreateInstanceArg arg)
		{
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_CreateInstance, GameInstanceManager.InstacneType.InstacneType_Bg, name, arg);
		}

		public static void RemoveBgInstanceCommand(string name, GameInstanceManager.RemoveInstanceArg arg)
		{
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_RemoveInstance, GameInstanceManager.InstacneType.InstacneType_Bg, name, arg);
		}

		public static GameObject FindBgGameObject(string name)
		{
			return GameInstanceManager.Instance.FindGameObject(GameInstanceManager.InstacneType.InstacneType_Bg, name) as GameObject;
		}

		public static int GetBgGameObjectCount()
		{
			return GameInstanceManager.Instance.GetGameObjectCount(GameInstanceManager.InstacneType.InstacneType_Bg);
		}

		//システム
		public static void CreateSystemInstanceCommand(string name, GameInstanceManager.CreateInstanceArg arg)
		{
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_CreateInstance, GameInstanceManager.InstacneType.InstacneType_System, name, arg);
		}

		public static void RemoveSystemInstanceCommand(string name, GameInstanceManager.RemoveInstanceArg arg)
		{
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_RemoveInstance, GameInstanceManager.InstacneType.InstacneType_System, name, arg);
		}

		public static GameObject FindSystemGameObject(string name)
		{
			return GameInstanceManager.Instance.FindGameObject(GameInstanceManager.InstacneType.InstacneType_System, name) as GameObject;
		}

		public static int GetSystemGameObjectCount()
		{
			return GameInstanceManager.Instance.GetGameObjectCount(GameInstanceManager.InstacneType.InstacneType_System);
		}

		//サウンド
		public static void CreateSoundInstanceCommand(string name, GameInstanceManager.CreateInstanceArg arg)
		{
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_CreateInstance, GameInstanceManager.InstacneType.InstacneType_Sound, name, arg);
		}

		public static void RemoveSoundInstanceCommand(string name, GameInstanceManager.RemoveInstanceArg arg)
		{
			GameCommandManager.Instance.addGameCommand(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd, GameCommandManager.GameCommandType.GameCommandType_RemoveInstance, GameInstanceManager.InstacneType.InstacneType_Sound, name, arg);
		}

		public static UnityEngine.Object FindSoundGameObject(string name)
		{
			// Unlike the other find helpers, sounds are returned as UnityEngine.Object without a
			// cast, so non-GameObject sound assets are returned as well.
			return GameInstanceManager.Instance.FindGameObject(GameInstanceManager.InstacneType.InstacneType_Sound, name);
		}

		public static int GetSoundGameObjectCount()
		{
			return GameInstanceManager.Instance.GetGameObjectCount(GameInstanceManager.InstacneType.InstacneType_Sound);
		}

		public enum ActiveFieldActorsLayer
		{
			Application,
			CutScene,
			Max,
		}

		public static void SetActiveFieldActors(ActiveFieldActorsLayer layer, bool active)
		{
			// Field actors are toggled per ActiveFieldActorsLayer, so the application and the
			// cut-scene layer each set their own state.
			AppManager.Instance.appActorManager.SetActiveFieldActors(layer, active);
		}

		public static void SetActiveBattleActors(bool active)
		{
			AppManager.Instance.appActorManager.SetActiveBattleActors(active);
		}

		public static void SetActiveBgObjects(bool active)
		{
			AppManager.Instance.appActorManager.SetActiveBgObjects(active);
		}

		public static void SetActiveCinemaActors(bool active)
		{
			AppManager.Instance.appActorManager.SetActiveCinemaActors(active);
		}

		public static void SetActiveTalkActors(bool active)
		{
			AppManager.Instance.appActorManager.SetActiveTalkActors(active);
		}

		
		//終了ダイアログ表示
		public static uint CreateExitGameWindow()
		{
			// The dialog runs as a coroutine on the primary async queue; the returned id is that
			// command's id.
			return App.Api.AddMainAsyncCommand(createExitGameWindow);
		}

		public static IEnumerator createExitGameWindow(object tag)
		{
			int idx = -1;
			GuiMessageBox.Param param = new GuiMessageBox.Param(
				GuiMessageBox.Buttons.YesNo
				, "$app_quit_t"
				, "$app_quit"
				, GuiMessageBox.Skin.Default
				, Ixrelin.Gui.Constants.SortId.MessageBox);
			Ixrelin.Gui.Api.GuiHandle handle = Ixrelin.Gui.Api.CreateMessageBox(param);
			idx = -1;
			// The message box reports -1 until a button is pressed, so this polls once per frame
			// until a choice arrives.
			while (idx == -1)
			{
				idx = Ixrelin.Gui.Api.GetMessageBoxResult(handle);
				yield return null;
			}
			// ターミナルが消えていないのであればこのタイミングで消す
			Ixrelin.Gui.Api.DestroyProduct(handle);

			// Only result index 0 quits the application; any other choice just closes the dialog.
			if (idx == 0)
			{
				Application.Quit();
			}
		}
	}
}
