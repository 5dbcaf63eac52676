/*
 * Static facade over the NetworkManager singleton's session state: error flags and code,
 * restricted message, result, missing-account flag, version, device and user IDs, maintenance and
 * patch flags, store setup and debug commands. Most calls read or write NetworkManager.Instance
 * directly; a few forward to DbManager.Instance, App.Api or IxrelinClientUtil. The only state held
 * here is the differing-account name, level and stone count. Save-data section sizes come from
 * consecutive section offsets, with the server section starting at 0.
 */
using System;
using Ixrelin.Db;
using Ixrelin.App;

namespace Ixrelin.Network
{
	public class Api
	{
		/// <summary>
		/// These three statics are written only together by SetDifferAccountInfo; until then the
		/// name reads null and both ints read 0.
		/// </summary>
		static string DifferAccountInfo_name;
		static int DifferAccountInfo_level;
		static int DifferAccountInfo_stone;

		// セッションのエラー設定
		public static void SetAlwaysSessionErrorSwitch(bool enable)
		{
			NetworkManager.Instance.sessionAlwaysError = enable;
		}
		public static bool IsSessionNoneAccount()
		{
			return NetworkManager.Instance.sessionNoneAccount;
		}
		public static void ClearSessionNoneAccount()
		{
			NetworkManager.Instance.sessionNoneAccount = false;
		}
		public static void SetSessionNoneAccount()
		{
			NetworkManager.Instance.sessionNoneAccount = true;
		}
		public static bool IsSessionError()
		{
			// Non-short-circuit | evaluates all three; true if the session error flag, the
			// always-error switch or the unsupported-device flag is set.
			return NetworkManager.Instance.sessionError |
					NetworkManager.Instance.sessionAlwaysError |
					IsUnSpportDevice();
		}
		public static void ClearSessionError()
		{
			// ClearSessionError resets the code to 0 and the message to null but leaves
			// sessionAlwaysError and unsupportDevice alone, so IsSessionError can stay true
			// afterwards.
			SetSessionErrorCode(0);
			NetworkManager.Instance.sessionError = false;
			NetworkManager.Instance.sessionRestrictedMsg = null;
		}
		public static void SetSessionError()
		{
			NetworkManager.Instance.sessionError = true;
		}
		public static void SetSessionErrorCode(int code)
		{
			NetworkManager.Instance.sessionErrorCode = code;
		}
		public static int GetSessionErrorCode()
		{
			return NetworkManager.Instance.sessionErrorCode;
		}
		public static string GetSessionRestrictedMessage()
		{
			return NetworkManager.Instance.sessionRestrictedMsg;
		}
		public static string GetNetworkErrorMessage()
		{
			// A restricted message set on the session takes precedence; with none, a fixed message
			// key is returned.
			if (NetworkManager.Instance.sessionRestrictedMsg != null)
			{
				return NetworkManager.Instance.sessionRestrictedMsg;
			}
			else
			{
				return "$sys_err_01";
			}
		}
		// 異アカウント
		public static void SetDifferAccountInfo(string name, int level, int stone)
		{
			DifferAccountInfo_name = name;
			DifferAccountInfo_level = level;
			DifferAccountInfo_stone = stone;
		}
		public static string GetDifferAccountName()
		{
			return DifferAccountInfo_name;
		}
		public static int GetDifferAccountLevel()
		{
			return DifferAccountInfo_level;
		}
		public static int GetDifferAccountStone()
		{
			return DifferAccountInfo_stone;
		}
		// セッションの実行結果
		public static void ResetSessionResult()
		{
			// Stored as a plain int, so after a reset GetSessionResult returns whichever
			// SessionResultType value equals 0.
			NetworkManager.Instance.sessionResult = 0;
		}
		public static void SetSessionResult(NetworkManager.SessionResultType type)
		{
			NetworkManager.Instance.sessionResult = (int)type;
		}
		public static NetworkManager.SessionResultType GetSessionResult()
		{
			// The cast does not check that the stored int is a defined SessionResultType member.
			return (NetworkManager.SessionResultType)NetworkManager.Instance.sessionResult;
		}
		// バージョン取得
		public static string GetAppVersion()
		{
			return NetworkManager.Instance.appVersion;
		}
		// 端末ID
		public static string GetDeviceId()
		{
			return NetworkManager.deviceId;
		}
		// ユーザー固有ID取得
		public static Guid GetUserId()
		{
			return NetworkManager.Instance.userId;
		}
		// メンテナンス中チェック
		public static bool IsMaintenance()
		{
			// The App-side ignore switch overrides the server's maintenance flag.
			if (App.Api.IsIgnoreMaintenance())
			{
				return false;
			}
			return NetworkManager.Instance.serverMaintenance;
		}
		// アプリ強制最新版取得
		public static bool IsForcePatch()
		{
			// Either of the two force-patch flags is enough.
			return NetworkManager.Instance.forcePatch || NetworkManager.Instance.forcePatch2;
		}
		public static bool IsUnSpportDevice()
		{
			return NetworkManager.Instance.unsupportDevice;
		}
		// 課金初期化チェック
		public static bool IsInitStoreService()
		{
			return NetworkManager.Instance.IsInitStoreService();
		}
		// 課金初期化
		public static void SetInitStoreService()
		{
			NetworkManager.Instance.SetInitStoreService();
		}
		// セーブデータの取得
		public static uint GetSaveDataId()
		{
			return NetworkManager.Instance.SaveDataId;
		}
		public static byte[] GetSaveData()
		{
			return NetworkManager.Instance.SaveData;
		}
		public static int GetServerSaveDataOffset()
		{
			// The server section always begins at offset 0; the other section starts come from
			// DbManager as ints.
			return 0;
		}
		public static int GetRegionSaveDataOffset()
		{
			return (int)DbManager.Instance._regionSaveDataOffset;
		}
		public static int GetTemporarySaveDataOffset()
		{
			return (int)DbManager.Instance._temporarySaveDataOffset;
		}
		public static int GetDebugSaveDataOffset()
		{
			return (int)DbManager.Instance._debugSaveDataOffset;
		}
		public static int GetSaveDataEndOffset()
		{
			return (int)DbManager.Instance._saveDataEndOffset;
		}
		public static int GetServerSaveDataSize()
		{
			// Each size is the next section's offset minus this one's. Example: region offset 100
			// and temporary offset 150 give a server size of 100 - 0 = 100 and a region size of
			// 150 - 100 = 50.
			return GetRegionSaveDataOffset() - GetServerSaveDataOffset();
		}
		public static int GetRegionSaveDataSize()
		{
			return GetTemporarySaveDataOffset() - GetRegionSaveDataOffset();
		}
		public static int GetTemporatySaveDataSize()
		{
			return GetDebugSaveDataOffset() - GetTemporarySaveDataOffset();
		}
		public static int GetDebugSaveDataSize()
		{
			return GetSaveDataEndOffset() - GetDebugSaveDataOffset();
		}

		public static uint ExecDebugCommand(
			NetworkManager.DebugCommand command,
			uint arg0, uint arg1, uint arg2, uint arg3,
			string args0, string args1, string args2, string args3)
		{
			// All eight arguments pass through unchanged, and NetworkManager's uint result is
			// returned as is.
			return NetworkManager.Instance.execDebugCommand(command, arg0, arg1, arg2, arg3, args0, args1, args2, args3);
		}
		public static uint ExecDebugTime(long time)
		{
			return NetworkManager.Instance.execDebugTime(time);
		}
		/// <summary>
		/// サーバーを強制的に本番モードに変更
		/// </summary>
		public static void ServerProductMode()
		{
			IxrelinClientUtil.ServerProductMode();
		}
		/// <summary>
		/// サーバーを強制的にSTGモードに変更
		/// </summary>
		public static void ServerStgMode()
		{
			IxrelinClientUtil.ServerStgMode();
		}

		public static uint execRemoteNotification()
		{
			// Queues execCommandCoordinate on the main async command list, with
			// execDummyRemoteNotification and a null argument wrapped in an OriginalCommandArg.
			// Returns the uint that AddMainAsyncCommand gives.
			return App.Api.AddMainAsyncCommand(
				NetworkManager.execCommandCoordinate, new NetworkManager.OriginalCommandArg(
				NetworkManager.execDummyRemoteNotification,
				null));
		}
		public static string GetAccountPath()
		{
			return NetworkManager.GetAccountPath();
		}
		public static void MakeLobiEncryptedExId(string userId, out string encExId, out string iv)
		{
			// Both out parameters are set to empty strings, whatever userId is passed.
			encExId = string.Empty;
			iv = string.Empty;
		}
	}
}
