/*
 * Boots the game and drives its frame loop. Start works out platform paths, reads SystemConfig
 * into static flags, sets physics layer collisions, builds the asset and info URLs, fixes the
 * manager list and loads the crypto key. The static getters expose those values to the rest of the
 * program, so they only hold configured values once Start has run. setupDevice then appends a
 * quality and target to the asset URL, so it must run before GetHttpUrl is used. Each frame,
 * Update and LateUpdate visit the managers in list order. LateUpdateEnd steps the asset-bundle and
 * async command queues by hand, and the static download helpers share one WebClient and one set of
 * result fields.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Ixrelin;
using Ixrelin.Zone;
using Ixrelin.Renderer;
using Ixrelin.Effect;
using Ixrelin.Gui;
using Ixrelin.Loader;
using Ixrelin.Cinema;
using Ixrelin.Debug;
using Ixrelin.Db;
using Ixrelin.Common;
using Ixrelin.App;
using Ixrelin.Network;
using Ixrelin.Sound;
using Ixrelin.Battle;
using Ixrelin.Party;
using Ixrelin.Field;
using System.Net;
using System.Threading;
using Ionic.Zlib;
using CameraManager = Ixrelin.Renderer.CameraManager;

/// <summary>
/// Unity adds a RenderContext to this GameObject if one is missing; Start and setupDevice configure
/// it through RenderContext.GetInstance().
/// </summary>
[RequireComponent(typeof(Ixrelin.Renderer.RenderContext))]
public class MainLoop : MonoBehaviour
{
	/// <summary>
	/// Keyのuint値.
	/// </summary>
	public uint key;

	/// <summary>
	/// Filled once in Start. Init, Final, Update, UpdateEnd, LateUpdate and LateUpdateMiddle all
	/// walk it front to back, so its order is the call order. Until Start runs it is null, and any
	/// of those loops would throw.
	/// </summary>
	IManager[] _managerList = null;

	
	/// <summary>
	/// 出力ファイル.
	/// </summary>
	FileInfo outputFile = null;
	/// <summary>
	/// Set in Start from the per-platform config key, with rootPath as the fallback. TtyPath
	/// returns it as is.
	/// </summary>
	private string _ttyPath = null;

    /// <summary>
    /// フレームレート
    /// </summary>
    public int FramePerSecond { get; protected set; }

    /// <summary>
    /// Seconds between FPS samples. At 0.5 the FramePerSecond value is refreshed about twice per
    /// second.
    /// </summary>
    public float Frequency = 0.5f;


	/// <summary>
	/// フラグ.
	/// </summary>
	private bool _outputEnabled = true;

	/// <summary>
	/// ルートパス格納用
	/// </summary>
	static string rootPath = null;
	/// <summary>
	/// stg2以降データパス格納用
	/// </summary>
	static string dataPath = null;


	/// <summary>
	/// ストリーミングパス格納用
	/// </summary>
	static string streamingPath = null;
	/// <summary>
	/// プラットフォーム名格納用
	/// </summary>
	static string platoformName = null;

	/// <summary>
	/// 常駐GUIバンドル.
	/// </summary>
	AssetBundle static_gui_resident = null;
	
	//! _awake後のゲーム開始されてからのフレーム.
	private long gameFrame;

	/// <summary>
	/// 起動モード.
	/// IsTrialModeの1つ上にしか優先度はない
	/// </summary>
	static bool _isMasterMode = false;

	/// <summary>
	/// マスター用の起動モードか？.
	/// </summary>
	public static bool IsMasterBoot()
	{
		// Returns a fixed true. The _isMasterMode value read from config in Start does not change
		// the result.
		return true;
	}

	/// <summary>
	/// サーバーを立ち上げて、でバグビルドで起動させるかどうか.
	/// </summary>
	static bool _isMasterServer = false;

	/// <summary>
	/// トライアルモードか.
	/// </summary>
	static bool _isTrialMode = false;

	/// <summary>
	/// トライアルモードか.
	/// </summary>
	public static bool IsTrialMode()
	{
		return false;
	}

	/// <summary>
	/// マスターサーバーか.
	/// </summary>
	public static bool IsMasterServer()
	{
		// Start sets _isMasterServer to true after all config reads, so once Start has run this
		// returns true.
		return _isMasterServer;
	}

	/// <summary>
	/// メンテナンス中でも機能させるかどうか.
	/// </summary>
	public static bool IsIgnoreMaintenance()
	{
		return false;
	}

	/// <summary>
	/// アセットバンドル動作かどうか.
	/// </summary>
	static bool _isAssetBundleMode = false;

	/// <summary>
	/// アセットバンドルで稼働するかどうか.
	/// </summary>
	public static bool IsAssetBundleMode()
	{
		return true;
	}

	/// <summary>
	/// データシート使用してるかどうか.
	/// </summary>
	static bool _isDataSheetActive = false;

	/// <summary>
	/// データシート使用してるかどうか.
	/// </summary>
	public static bool IsDataSheetActive()
	{
		return false;
	}

	/// <summary>
	/// 動的にデータの追加取得をするかどうか
	/// </summary>
	public static bool IsDataSheetDynamic()
	{
		return true;
	}

	/// <summary>
	/// 最新データを更新するかどうか.
	/// </summary>
	static bool _isUpdateData = false;

	/// <summary>
	/// 最新データを更新するかどうか.
	/// </summary>
	public static bool IsUpdateData()
	{
		return true;
	}

	public static bool IsTermDebug()
	{
		return false;
	}

	public static bool IsAchievement()
	{
		// _achievement is forced to true in Start, whatever the config holds.
		return _achievement;
	}

	/// <summary>
	/// せlect downloadか.
	/// </summary>
	static bool _isSelectDownLoad = false;

	/// <summary>
	/// 新規アカウントを自動で作るかどうか.
	/// </summary>
	static bool _isNewAccount = false;

	/// <summary>
	/// 自動引き継ぎするかどうか.
	/// </summary>
	static bool _isAutoRetry = false;

	/// <summary>
	/// TITLE飛ばし.
	/// </summary>
	static bool _isIgnoreTitle = false;

	/// <summary>
	/// submitTextを飛ばす.
	/// </summary>
	static bool _isIgnoreText = false;
	/// <summary>
	/// submit SetUp飛ばし.
	/// </summary>
	static bool _isIgnoreSetup = false;
	/// <summary>
	/// Tutorial飛ばし.
	/// </summary>
	static bool _isIgnore_tutorial = false;

	/// <summary>
	/// ダウンロードイベント飛ばし.
	/// </summary>
	static bool _isIgnoreDownloadEvent = false;

	/// <summary>
	/// Debugフィールド飛ばし.
	/// </summary>
	static bool _isIgnoreDebugRegion = true;

	/// <summary>
	/// 通信暗号化.
	/// </summary>
	static bool _isEncryptNetwork = true;

	/// <summary>
	/// Start first reads this from "dummy_store" and then sets it to false on a later line.
	/// IsDummyStore does not read it.
	/// </summary>
	static bool _isDummyStore = false;

	/// <summary>
	/// TlsHandshake使用.
	/// </summary>
	static bool _isTlsHandshake = true;

	/// <summary>
	/// ファイル名ハッシュ化.
	/// </summary>
	static bool _isAssetbundleHash = false;

	/// <summary>
	/// TTY出力するかどうか.
	/// </summary>
	static bool _tty = true;

	/// <summary>
	/// Read from "term_debug" in Start. IsTermDebug returns a fixed false.
	/// </summary>
	static bool _termDebug = true;

	static bool _achievement = false;

	/// <summary>
	/// TTY_FilterString.
	/// </summary>
	static string[] _ttyFilterString = null;

	/// <summary>
	/// Parsed from "tty_log_level" in Start. The TTYLogLevel property can change it later at
	/// runtime.
	/// </summary>
	static LogLevel _ttyLogLevel = LogLevel.Log;

	/// <summary>
	/// Start writes "JP" here again after the config reads, so GetArea returns that value.
	/// </summary>
	static string _area = "JP";

	/// <summary>
	/// 使用している言語.
	/// </summary>
	static string _lang = "jp";

	/// <summary>
	/// Replaced by setupLang with the voice choice it settles on in DbManager.
	/// </summary>
	static string _voice = "jp";
	
	/// <summary>
	/// Shader出力フラグ.
	/// </summary>
	static string _shader = string.Empty;
	
	/// <summary>
	/// 使用しているアカウント名.
	/// </summary>
	static string _userName = string.Empty;

	/// <summary>
	/// 使用しているアカウント名.
	/// </summary>
	static string _hashName = string.Empty;

	/// <summary>
	/// 使用しているターゲット名（高解像度(high)、標準解像度(middle)、Android Adreno(adreno) ）.
	/// </summary>
	static string _target = string.Empty;
	
	/// <summary>
	/// サーバー名
	/// </summary>
	static string _server_name = string.Empty;

	/// <summary>
	/// HTTP_PROXY
	/// </summary>
	static string _http_proxy = null;
	
	/// <summary>
	/// プリゼンテーションモード.
	/// </summary>
	static bool _presentation = false;

	/// <summary>
	/// アプリの起動検知方法モード.
	/// </summary>
	static bool _check_app = false;

	/// <summary>
	/// タッチエフェクト表示フラグ.
	/// </summary>
	static bool _disable_tap_effect = false;

	/// <summary>
	/// 強制自動バトル挙動.
	/// </summary>
	static bool _singleBattle = false;
	/// <summary>
	/// Stores the flag only. IsSingleBattle below returns a fixed false.
	/// </summary>
	public static void SetSingleBattle(bool f) { _singleBattle = f; }
	public static bool IsSingleBattle() { return false; }

	/// <summary>
	/// 強制自動移動挙動.
	/// </summary>
	static bool _singleMove = false;
	public static void SetSingleMove(bool f) { _singleMove = f; }
	public static bool IsSingleMove() { return false; }

	/// <summary>
	/// ランダムバトルに遭遇しない挙動.
	/// </summary>
	static bool _ignoreBattle = false;
	public static void SetIgnoreBattle(bool f) { _ignoreBattle = f; }
	/// <summary>
	/// Unlike IsSingleBattle, this one returns the stored flag, so SetIgnoreBattle takes effect.
	/// </summary>
	public static bool IsIgnoreBattle() { return _ignoreBattle; }

	/// <summary>
	/// モンスターが出ない.
	/// </summary>
	static bool _banishBattle = false;
	/// <summary>
	/// Setter for _banishBattle. Its value is returned by IsBanishBattle.
	/// </summary>
	public static void SeBanishBattle(bool f) { _banishBattle = f; }
	public static bool IsBanishBattle() { return _banishBattle; }

	/// <summary>
	/// ログインボーナス表示制御.
	/// </summary>
	static bool _showhideLoginBonus = true;
	public static void SetShowHideLoginBonus(bool f) { _showhideLoginBonus = f; }
	/// <summary>
	/// Starts true, so the login bonus is shown until SetShowHideLoginBonus(false) is called.
	/// </summary>
	public static bool IsShowHideLoginBonus() { return _showhideLoginBonus; }

	/// <summary>
	/// フルバトル報告報酬のアイテム表示制御.
	/// </summary>
	static bool _showhideFullBattleRewardItem = false;
	public static void SetShowHideFullBattleRewardItem(bool f) { _showhideFullBattleRewardItem = f; }
	public static bool IsShowHideFullBattleRewardItem() { return _showhideFullBattleRewardItem; }

	/// <summary>
	/// フルバトル報告報酬のカード表示制御.
	/// </summary>
	static bool _showhideFullBattleRewardCard = false;
	public static void SetShowHideFullBattleRewardCard(bool f) { _showhideFullBattleRewardCard = f; }
	public static bool IsShowHideFullBattleRewardCard() { return _showhideFullBattleRewardCard; }

	/// <summary>
	/// Off by default. Only the two methods below read or write it.
	/// </summary>
	static bool _rewardDropIgnoreCard = false;
	public static void SetRewardDropIgnoreCard(bool f) { _rewardDropIgnoreCard = f; }
	public static bool IsRewardDropIgnoreCard() { return _rewardDropIgnoreCard; }

	/// <summary>
	/// フィールド解除文つきムービーを無視.
	/// </summary>
	static bool _ignore_region_open_flag = false;

	/// <summary>
	/// ストーリーフラグを無視.
	/// </summary>
	static bool _ignore_story_flag = false;

	/// <summary>
	/// セーブデータ作成時にフィールドが閉じているかどうか
	/// </summary>
	public static bool IsIgnoreRegionOpenFlag() { return false; }

	/// <summary>
	/// セーブデータ作成時にストーリーを進めるかどうか
	/// </summary>
	public static bool IsIgnoreStoryFlag() { return false; }

	/// <summary>
	/// 設定のアウターID重複メンテナンスリージョンを開くフラグ.
	/// </summary>
	static bool _ignore_maintenance_region = false;

	/// <summary>
	/// Returns a fixed false. SetIgnoreMaintenanceRegion writes the field, but this method does not
	/// read it.
	/// </summary>
	public static bool IsIgnoreMaintenanceRegion() { return false; }

	public static void SetIgnoreMaintenanceRegion(bool b) { _ignore_maintenance_region = b; }

	/// <summary>
	/// ローカルホスト接続フラグ
	/// </summary>
	static bool _debug_localhost = false;

	/// <summary>
	/// Returns a fixed false, whatever _debug_localhost holds.
	/// </summary>
	public static bool IsDebugLocalHost() { return false; }
	
	// セーフモードかどうか
	static bool _safe_mode = false;
	/// <summary>
	/// Set in Start when SystemInfo.systemMemorySize, which Unity reports in megabytes, is 700 or
	/// less. A 512 MB device gets true. setupDevice then turns off the intermediate surface.
	/// </summary>
	public static bool IsSafeMode() { return _safe_mode; }

	// ラージモードかどうか
	static bool _large_mode = false;
	/// <summary>
	/// True for devices with 1800 MB or more, as reported in Start.
	/// </summary>
	public static bool IsLargeMode() { return _large_mode; }

	// ラージモード2かどうか
	static bool _large_mode_ex = false;
    /// <summary>
    /// Start first sets this from the same 1800 MB test and then forces it to true, so after Start
    /// it is true on every device.
    /// </summary>
    public static bool IsLargeModeEx() { return _large_mode_ex; }

	/// <summary>
	/// せlect downloadか.
	/// </summary>
	public static bool IsSelectDownLoad()
	{
		return false;
	}

	/// <summary>
	/// ビューワーモードかどうか.
	/// </summary>
	public static bool IsEditorMode()
	{
		return false;
	}

	/// <summary>
	/// 新規アカウントを自動で作るかどうか.
	/// </summary>
	public static bool IsNewAccount()
	{
		return false;
	}
 
	/// <summary>
	/// 自動引き継ぎするかどうか.
	/// </summary>
	public static bool IsAutoRetry()
	{
		return false;
	}

	/// <summary>
	/// 設定のアウターIDを使い回すリージョン
	/// </summary>
	public static string[] fixOuterPlayerUserId = new string[5];

	/// <summary>
	/// TITLE飛ばし.
	/// </summary>
	public static bool IsIgnoreTitle()
	{
		return false;
	}

	/// <summary>
	/// submitTextを飛ばす.
	/// </summary>
	public static bool IsIgnoreText()
	{
		return false;
	}

	/// <summary>
	/// submit SetUp飛ばし.
	/// </summary>
	public static bool IsIgnoreSetup()
	{
		return false;
	}

	/// <summary>
	/// ダウンロードイベント飛ばし.
	/// </summary>
	public static bool IsIgnoreDownloadEvent()
	{
		return false;
	}

	/// <summary>
	/// Debugフィールド飛ばし.
	/// </summary>
	public static bool IsIgnoreDebugRegion()
	{
		return false;
	}

	/// <summary>
	/// 通信暗号化.
	/// </summary>
	public static bool IsEncryptNetwork()
	{
		return true;
	}

	public static bool IsDummyStore()
	{
		return false;
	}


	/// <summary>
	/// WebClient通信でTlsHandshakeするかどうか
	/// </summary>
	public static bool IsTlsHandshake()
	{
		return true;
	}

	/// <summary>
	/// ファイル名ハッシュ化を使用するかどうか.
	/// </summary>
	public static bool IsAssetbundleHash()
	{
		return true;
	}

	/// <summary>
	/// プリゼンテーションモードかどうか.
	/// </summary>
	public static bool IsPresentation()
	{
		return _presentation;
	}

	/// <summary>
	/// アプリの起動検知方法モードかどうか.
	/// </summary>
	public static bool IsCheckApp()
	{
		return _check_app;
	}

	public static bool IsPrepro()
	{
		return false;
	}


	/// <summary>
	/// Start writes both version strings again, so these initial values only hold before Start
	/// runs.
	/// </summary>
	static string _appVersion = "0001.0000.0000";
	static string _realAppVersion = "1.0.0";

    /// <summary>
    /// Assigned in Awake, which Unity runs before any Start, so other components can reach
    /// MainLoop.Instance from their own Start.
    /// </summary>
    public static MainLoop Instance = null;

	/// <summary>
	/// アセット取得先URL.
	/// </summary>
	static string httpUrl = "http://203.0.113.10/asset/" + Ixrelin.App.Api.GetDataName();
	/// <summary>
	/// A second asset URL next to httpUrl. setupDevice sets it to either the chosen URL or its
	/// "_middle/" variant. ChangeHttpUrl copies it into httpUrl, and ChangeHttpUrl2 or MatchHttpUrl
	/// copy the other way.
	/// </summary>
	static string httpUrl2 = "http://203.0.113.10/asset/" + Ixrelin.App.Api.GetDataName();

	/// <summary>
	/// お知らせ取得先URL.
	/// </summary>
	static string infoUrl = "http://203.0.113.10/asset/";

	/// <summary>
	/// 外部サーバーを使用しているかどうか.
	/// </summary>
	static bool outsideServer = false;

	/// <summary>
	/// 最後にタッチされた時刻（フレームレート制御用）.
	/// </summary>
	static System.DateTime frameRateContorol_time = new System.DateTime(0);

	public static bool IsRun()
	{
		// True once Awake has run on an instance.
		return Instance != null;
	}

	public static bool IsTTY()
	{
		return _tty;
	}

	public static bool IsTTYFilter(string log)
	{
		// Returns a fixed false. The _ttyFilterString array split in Start is not used here.
		return false;
	}

	/// <summary>
	/// Read and write access to the shared TTY log level, which Start first parses from config.
	/// </summary>
	public static LogLevel TTYLogLevel
	{
		get
		{
			return _ttyLogLevel;
		}
		set
		{
			_ttyLogLevel = value;
		}
	}

	/// <summary>
	/// Returns the area code that Start fixed.
	/// </summary>
	public static string GetArea()
	{
		return _area;
	}

	public static string GetLang()
	{
		return _lang;
	}

	public static string GetVoice()
	{
		return _voice;
	}

	/// <summary>
	/// Returns the app version string that Start wrote in after the config reads.
	/// </summary>
	public static string GetVersion()
	{
		return _appVersion;
	}

	/// <summary>
	/// Returns the second version string, which Start also writes.
	/// </summary>
	public static string GetRealVersion()
	{
		return _realAppVersion;
	}

	/// <summary>
	/// After setupDevice this is empty or carries a "_gles_" prefix.
	/// </summary>
	public static string GetShader()
	{
		return _shader;
	}

	public static string GetUserName()
	{
		return _userName;
	}

	/// <summary>
	/// Plain setters like this one replace the static value for every caller in the process.
	/// </summary>
	public static void SetUserName(string name)
	{
		_userName = name;
	}

	public static string GetHashName()
	{
		return _hashName;
	}

	public static void SetHashName(string value)
	{
		_hashName = value;
	}

	/// <summary>
	/// Empty until setupDevice picks a target from ConsoleInfo or from the platform fallback.
	/// </summary>
	public static string GetTargetName()
	{
		return _target;
	}

	public static string GetServerName()
	{
		// Strips every slash from the stored name, so "dev1/" is returned as "dev1". The stored
		// _server_name itself keeps its slashes, because GetHttpUrl_ and ChangeStgMode match on
		// it.
		return _server_name.Replace("/", string.Empty);
	}

	public static string GetHttpProxy()
	{
		return _http_proxy;
	}

	/// <summary>
	/// The getter always yields false and the setter discards its value, so tap effects stay
	/// enabled.
	/// </summary>
	public static bool DisableTapEffect
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	public string TtyPath()
	{
		return _ttyPath;
	}

	/// <summary>
	/// TTYファイルにテキストを追記する
	/// </summary>
	public void outputText(string text)
	{
		// Writing is skipped unless config turned on "tty_output", and also when there is no
		// existing output file.
		if (!_outputEnabled)
			return;

		if (outputFile == null || !outputFile.Exists)
			return;

		// Opens, writes, flushes and closes on every call, so each piece of text reaches the file
		// at once. The cost is reopening the file each time.
		StreamWriter writer = outputFile.AppendText();
		writer.Write(text);
		writer.Flush();
		writer.Close();
	}

	public static string GetRootPath()
	{
		return rootPath;
	}

	public static string GetDataPath()
	{
		return dataPath;
	}

	/// <summary>
	/// Switches the primary asset URL to the alternate one that setupDevice prepared, such as the
	/// "_middle/" quality path.
	/// </summary>
	public static void ChangeHttpUrl()
	{
		httpUrl = httpUrl2;
	}

	/// <summary>
	/// Does the same as MatchHttpUrl: the alternate URL takes the primary's value.
	/// </summary>
	public static void ChangeHttpUrl2()
	{
		httpUrl2 = httpUrl;
	}

	/// <summary>
	/// Inserts a version folder after the target in every place the target appears. With target "T"
	/// and version "12", ".../T/" becomes ".../T/12/". String.Replace throws on an empty oldValue,
	/// so this needs setupDevice to have set _target first.
	/// </summary>
	public static void ConvertHttpUrl(string version)
	{
		httpUrl = httpUrl.Replace(_target, _target + "/" + version);
	}

	public static void ConvertHttpUrl2(string version)
	{
		httpUrl2 = httpUrl2.Replace(_target, _target + "/" + version);
	}

	/// <summary>
	/// Both getters return a copy with the data version inserted. The stored URLs themselves stay
	/// unchanged.
	/// </summary>
	public static string GetHttpUrl(bool management)
	{
		return GetHttpUrl_(httpUrl, management);
	}

	public static string GetHttpUrl2(bool management)
	{
		return GetHttpUrl_(httpUrl2, management);
	}

	public static bool IsMatchHttpUrl()
	{
		// An exact string comparison. After setupDevice it is false only when the two quality
		// paths differ.
		return httpUrl == httpUrl2 ? true : false;
	}

	public static void MatchHttpUrl()
	{
		httpUrl2 = httpUrl;
	}

	/// <summary>
	/// データバージョンを付加したURLを取得する
	/// </summary>
	public static string GetHttpUrl_(string httpUrl_, bool management)
	{
		// A management request uses the network manager's mdataVersion, and any other request uses
		// dataVersion. A management request with an empty mdataVersion leaves the URL alone even
		// if dataVersion is set.
		if (management) {
			if (NetworkManager.Instance.mdataVersion != string.Empty) {
				// The version goes right after "asset/" plus the server name. With an empty server
				// name and version "42", "…asset/X_high/" becomes "…asset/42/X_high/".
				httpUrl_ = httpUrl_.Replace("asset/" + _server_name, "asset/" + _server_name + NetworkManager.Instance.mdataVersion + "/");
			}
		}
		else if (NetworkManager.Instance.dataVersion != string.Empty) {
			httpUrl_ = httpUrl_.Replace("asset/" + _server_name, "asset/" + _server_name + NetworkManager.Instance.dataVersion + "/");
		}
		return httpUrl_;
	}

	public static string GetInfoUrl()
	{
		return infoUrl;
	}

	/// <summary>
	/// 接続先をステージング環境に切り替える
	/// </summary>
	public static void ChangeStgMode()
	{
		// With a server name set, every "dev" becomes "stg" and the server name is cut out of all
		// three URLs. Without one, the production host labels are rewritten to staging ones.
		// Replace acts on every match anywhere in each URL.
		if (_server_name != string.Empty) {
			httpUrl = httpUrl.Replace("dev", "stg");
			httpUrl = httpUrl.Replace(_server_name, string.Empty);
			httpUrl2 = httpUrl2.Replace("dev", "stg");
			httpUrl2 = httpUrl2.Replace(_server_name, string.Empty);
			infoUrl = infoUrl.Replace("dev", "stg");
			infoUrl = infoUrl.Replace(_server_name, string.Empty);
			// Cleared so that GetHttpUrl_ and GetServerName no longer see the old server name.
			_server_name = string.Empty;
		}
		else {
			httpUrl = httpUrl.Replace("game-service.example", "staging-service.example");
			httpUrl = httpUrl.Replace("jp.", string.Empty);
			httpUrl = httpUrl.Replace("static.", "stg.static.");
			httpUrl = httpUrl.Replace("cache.", "stg.cache.");
			httpUrl2 = httpUrl2.Replace("game-service.example", "staging-service.example");
			httpUrl2 = httpUrl2.Replace("jp.", string.Empty);
			httpUrl2 = httpUrl2.Replace("static.", "stg.static.");
			httpUrl2 = httpUrl2.Replace("cache.", "stg.cache.");
			infoUrl = infoUrl.Replace("game-service.example", "staging-service.example");
			infoUrl = infoUrl.Replace("jp.", string.Empty);
			infoUrl = infoUrl.Replace("web.", "stg.web.");
		}
		// Leaving for staging always turns off presentation mode and tells the network layer about
		// the switch.
		_presentation = false;
		Ixrelin.Network.Api.ServerStgMode();
	}

	public static bool IsOutSideServer()
	{
		return outsideServer;
	}

	/// <summary>
	/// One of "_win", "_android", "_iOS" or "_unknown" after Start. Every bundle path is suffixed
	/// with it.
	/// </summary>
	public static string GetPlatoformName()
	{
		return platoformName;
	}

	static string getAppSupportPath()
	{
		return GetFilesDirPath();
	}

	/// <summary>
	/// Androidのアプリ専用ファイルディレクトリを取得する
	/// </summary>
	static string GetFilesDirPath()
	{
		// Walks UnityPlayer.currentActivity to Context.getFilesDir() through JNI. The nested using
		// blocks release each Java reference once the path string has been copied out.
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				using (AndroidJavaObject filesDir = activity.Call<AndroidJavaObject>("getFilesDir")) {
					return filesDir.Call<string>("getAbsolutePath");
				}
			}
		}
	}

	protected void Awake()
	{
		// Set first so that Instance is valid for every later lifecycle call, including Start's
		// own use of Instance.key.
		Instance = this;
		Screen.fullScreen = false;
	}

	GradientAlphaKey[] Test() {
		GradientAlphaKey[] keyList = new GradientAlphaKey[5];
		
		return keyList;
	}


    /// <summary>
    /// FPSの取得
    /// </summary>
    System.Collections.IEnumerator FPS()
    {

        // Runs for the object's whole life once Start launches it. Each pass measures frames over
        // one wait and turns that into frames per real second.
        while (true)
        {

            int lastFrameCount = Time.frameCount;

            float lastRealTime = Time.realtimeSinceStartup;

            // WaitForSeconds uses scaled time, so the window stretches when Time.timeScale drops.
            // Dividing by realtimeSinceStartup keeps the result in real seconds.
            yield return new WaitForSeconds(Frequency); // 処理をしばらく中断 

            int frameCount = Time.frameCount - lastFrameCount;

            float realTime = Time.realtimeSinceStartup - lastRealTime;

            // For example, 30 frames over a real 0.5 s gives 60. The result is rounded to the
            // nearest whole frame rate.
            FramePerSecond = Mathf.RoundToInt(frameCount / realTime);
        }
    }


    void Start()
    {
        // The coroutine is started by name, so renaming FPS without changing this string would
        // stop the measurement without any compile error.
        StartCoroutine("FPS");
		//! フォルダのルートパスを取得して置く
		rootPath = Application.dataPath;
		// First guess for the writable data folder, from the app files directory. Later branches
		// and a later assignment of rootPath replace it.
		dataPath = MainLoop.getAppSupportPath() + "/" + Ixrelin.App.Api.GetDataName() + "/";
		streamingPath = Application.streamingAssetsPath + "/" + Ixrelin.App.Api.GetDataName();

		// Stays "_unknown" when the OS string matches none of the branches below. Bundle paths
		// then carry that suffix.
		platoformName = "_unknown";
		string osname = SystemInfo.operatingSystem;
		string tty_path_name = string.Empty;
		// プレイフォーム名を取得しておく
		if(osname.Contains("Windows")) {
			// Every "Assets" in the project path is replaced, so a path like "C:/proj/Assets"
			// becomes "C:/proj/Assets/Resources/ixrelin_data/".
			rootPath = rootPath.Replace("Assets","Assets/Resources/ixrelin_data/");
			platoformName = "_win";
			tty_path_name = "tty_path_win";

			streamingPath = "file://" + streamingPath;
			if(!Directory.Exists(dataPath))
				Directory.CreateDirectory(dataPath);
		}
		else if(osname.Contains("Mac OS X")) {
			rootPath = rootPath.Replace("Assets","Assets/Resources/ixrelin_data/");
			// macOS takes the Windows suffix, so it loads the same bundle files as Windows. Only
			// its TTY config key differs.
			platoformName = "_win";
			tty_path_name = "tty_path_osx";
			
			streamingPath = "file://" + streamingPath;
		}
		else if(osname.Contains("Android")) {
			// Android keeps its root under the app files directory, plus the data name.
			rootPath = getAppSupportPath() + "/" + Ixrelin.App.Api.GetDataName() + "/";
			platoformName = "_android";
			tty_path_name = "tty_path_android";
		}
		else if(osname.Contains("iPhone")) {
			// iOS uses persistentDataPath first, but a few lines later rootPath is set to
			// dataPath.
			rootPath = Application.persistentDataPath + "/" + Ixrelin.App.Api.GetDataName() + "/";
			platoformName = "_iOS";
			tty_path_name = "tty_path_ios";

			streamingPath = "file://" + streamingPath;

			// iOSは常にポートレートに固定
			Screen.orientation = ScreenOrientation.AutoRotation;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;

			rootPath = dataPath;
		}
		// Adds the platform folder: with data name X on Android this gives
		// "<streamingAssetsPath>/X_android/".
		streamingPath = streamingPath + platoformName + "/";


		// ToBinary gives a 64-bit value, and the cast to uint keeps its low 32 bits, so the seed
		// changes with the current tick count.
		Ixrelin.Common.Random.GetInstance().SetSeed((uint)System.DateTime.Now.ToBinary());

		// 当たり判定の初期化
		for(int l1 = 0; l1 < 32; l1++) {
			for(int l2 = 0; l2 < 32; l2++) {
				Physics.IgnoreLayerCollision(l1, l2, true);
			}
		}
		// レイヤーをどう判定させるかこやつらでリストアップ
		string[,] hash_iLayerSettings = new[,]
		{ 
			{ "Default", "Phy Character" },
			{ "Phy DamageReceive", "Phy Damage" },
			{ "Phy Character", "Phy Mana" },
			{ "Phy Character", "Phy EnemyCharacter" },
			{ "Phy Character", "Phy Damage" },
			{ "Phy Character", "Phy Bg" },
			{ "Phy Character", "Phy Character" },
			{ "Phy Bg", "Phy Mana" },
			{ "Phy EnemyCharacter", "Phy Mana" },
		};
		// Each row turns collision back on for one pair. LayerMask.NameToLayer returns -1 for a
		// name that is missing from the project's layer settings.
		for (int i = 0; i < hash_iLayerSettings.GetLength(0); i++)
		{
			int layeri = UnityEngine.LayerMask.NameToLayer(hash_iLayerSettings[i,0]);
			int layerj = UnityEngine.LayerMask.NameToLayer(hash_iLayerSettings[i,1]);
			// 当たり判定初期化したので当たるように変更
			Physics.IgnoreLayerCollision(layeri, layerj, false);
		}

		
		// Must come before every config read below, and it loads from rootPath, so the platform
		// branches above have to run first.
		SystemConfig.Init(rootPath);

		// Each flag reads a "yes"-style config key with the default shown. Several of them (master
		// server, dummy store, new account, asset-bundle, update, hash, data sheet) are set again
		// later in Start, so the later values win.
		_isMasterMode				= SystemConfig.isConfigStringYes("master_enable",	true);
		_isTrialMode				= SystemConfig.isConfigStringYes("trial_enable",	false);
		_isAssetBundleMode			= SystemConfig.isConfigStringYes("assetbundle_enable",	true);
		_isDataSheetActive  		= SystemConfig.isConfigStringYes("datasheet_active",	true);
		_isUpdateData  				= SystemConfig.isConfigStringYes("update_enable",	true);
		_tty						= SystemConfig.isConfigStringYes("tty", false);
		// A non-empty "tty_filter_string" is split on '/' into separate filter strings.
		if(!string.IsNullOrEmpty(SystemConfig.getConfigString("tty_filter_string", string.Empty)))
		{
			_ttyFilterString = SystemConfig.getConfigString("tty_filter_string", string.Empty).Split('/');
		}
		// Enum.Parse also accepts numeric text, so "99" gives an undefined value. The IsDefined
		// check below resets that to Log. Unknown names make Enum.Parse throw.
		_ttyLogLevel			= (LogLevel)System.Enum.Parse(typeof(LogLevel), SystemConfig.getConfigString("tty_log_level", "Log"));
		if(!System.Enum.IsDefined(typeof(LogLevel), _ttyLogLevel))
		{
			_ttyLogLevel 			= LogLevel.Log;
		}
		// Gate for outputText. It defaults to off.
		_outputEnabled				= SystemConfig.isConfigStringYes("tty_output", false);
		_isNewAccount				= SystemConfig.isConfigStringYes("new_account", true);
		_isAutoRetry				= SystemConfig.isConfigStringYes("auto_retry", false);
		_isIgnoreTitle				= SystemConfig.isConfigStringYes("ignore_title", false);
		_isIgnoreText				= SystemConfig.isConfigStringYes("ignore_text", false);
		_isIgnoreSetup				= SystemConfig.isConfigStringYes("ignore_setup", false);
		_isIgnoreDownloadEvent		= SystemConfig.isConfigStringYes("ignore_download_event", false);
		_isIgnoreDebugRegion  		= SystemConfig.isConfigStringYes("ignore_debug_region", true);
		_isEncryptNetwork  			= SystemConfig.isConfigStringYes("encrypt_network", true);
		_isDummyStore  				= SystemConfig.isConfigStringYes("dummy_store", true);
		_isTlsHandshake  			= SystemConfig.isConfigStringYes("tls_handshake", true);
		_isAssetbundleHash  		= SystemConfig.isConfigStringYes("assetbundle_hash", true);
		_isSelectDownLoad    		= SystemConfig.isConfigStringYes("select_download", false);
		_termDebug    				= SystemConfig.isConfigStringYes("term_debug", false);
		_isIgnore_tutorial			= SystemConfig.isConfigStringYes("ignore_tutorial", false);
		_ignore_region_open_flag	= SystemConfig.isConfigStringYes("ignore_region_open_flag", false);
		_ignore_story_flag			= SystemConfig.isConfigStringYes("ignore_story_flag", false);
		// Five fixed outer user IDs, one per index 0 to 4. They stay empty strings when not
		// configured.
		fixOuterPlayerUserId[0]		= SystemConfig.getConfigString("outer_player_userid_0", string.Empty);
		fixOuterPlayerUserId[1]		= SystemConfig.getConfigString("outer_player_userid_1", string.Empty);
		fixOuterPlayerUserId[2]		= SystemConfig.getConfigString("outer_player_userid_2", string.Empty);
		fixOuterPlayerUserId[3]		= SystemConfig.getConfigString("outer_player_userid_3", string.Empty);
		fixOuterPlayerUserId[4]		= SystemConfig.getConfigString("outer_player_userid_4", string.Empty);

		// An empty value means no asset server was configured. It is filled with the built-in
		// default a few lines below.
		string web_server			= SystemConfig.getConfigString("web_server", string.Empty);
		_presentation		 		= SystemConfig.isConfigStringYes("presentation", false);
		_check_app					= SystemConfig.isConfigStringYes("app_check", false);
		// Hard-coded versions replace whatever the class held, so config has no say over them.
		@_appVersion = "2016.0508.0001";
		@_realAppVersion = "1.4.020";
		_isDummyStore = false;
		_isNewAccount = false;
		_isMasterServer = true;
		_isSelectDownLoad = false;
		_achievement = true;

		
		// Host label used in the default asset URL. It is swapped for "web." later to derive
		// infoUrl.
		string stg_server_name  = "cache";
		_check_app = true;
		// After this line web_server is never empty, so the branch at the outsideServer assignment
		// below runs on every start.
		if (web_server == string.Empty) web_server = "http://"+stg_server_name+".jp.game-service.example/asset/" + (Ixrelin.App.Api.GetDataName());  

		// Puts the network client into its product mode before any request goes out.
		Ixrelin.Network.IxrelinClientUtil.ServerProductMode();
		
		// rootPath is the data folder from here on. Directory.CreateDirectory does nothing when
		// the folder already exists.
		dataPath = rootPath;
		if(dataPath == rootPath)

			Directory.CreateDirectory(dataPath);
		
		if(web_server != string.Empty){
			outsideServer = true;
			
			// An external asset server turns data sheets off and replaces the compiled-in asset
			// URL.
			_isDataSheetActive  		= false;

			httpUrl = web_server;

			// infoUrl comes from the asset URL: the "cache." label becomes "web." and the data
			// name is removed, so "…cache.host/asset/X" turns into "…web.host/asset/".
			infoUrl = httpUrl.Replace(stg_server_name+".","web.");
			infoUrl = infoUrl.Replace(Ixrelin.App.Api.GetDataName(),"");
		}



		//HTTP PROXY
		string http_proxy = SystemConfig.getConfigString("http_proxy", null);
		// An empty or missing proxy setting gives null, which GetDownloadClientDownload reads as
		// "no proxy".
		if(string.IsNullOrEmpty(http_proxy))
		{
			_http_proxy = null;
		}
		else
		{
			_http_proxy = "http://" + http_proxy + "/";
		}

		RenderContext rc = RenderContext.GetInstance();
		// A value of 0 is passed for the aspect, which the inline comment ties to 4:3.
		rc.SetPresentationAspect(0.0f);		// 4:3
		
		// Forced on after the config reads, so the config values for these three flags have no
		// effect.
		_isAssetBundleMode	 		= true;
		_isUpdateData	     		= true;
		_isAssetbundleHash  		= true;
		
		// Each platform reads its own key, and an unknown platform reads the empty key. An empty
		// result falls back to rootPath.
		string tty_path = SystemConfig.getConfigString(tty_path_name, string.Empty);
		if(string.IsNullOrEmpty(tty_path)) 
			tty_path = rootPath;
		_ttyPath = tty_path;
		
		// Only Windows creates the TTY folder. Other platforms assume it exists.
		if(osname.Contains("Windows")) {
			if (!Directory.Exists(_ttyPath))
				Directory.CreateDirectory(_ttyPath);
		}

		_area = "JP";

		// SystemInfo.systemMemorySize is in megabytes. A 1 GB device is neither safe nor large
		// mode, because 1024 lies between 700 and 1800.
		_safe_mode		= SystemInfo.systemMemorySize <= 700 ? true : false;
		_large_mode		= SystemInfo.systemMemorySize >= 1800 ? true : false;
		_large_mode_ex	= SystemInfo.systemMemorySize >= 1800 ? true : false;

		_large_mode_ex = true; //全デバイスExONじゃないとデータシートがないからEXにデバイスの区別いらないじゃん
		
		// The order of this array is the order managers are initialised, updated and shut down in.
		// Moving an entry changes which manager sees another's results first within a frame.
		_managerList = new IManager[]
		{
			AppManager._i,
			BattleManager.Instance,
			CinemaManager.Instance,
			DbManager.Instance,
			PartyManager.Instance,
			Ixrelin.Debug.DebugManager.GetInstance(),
			EffectManager.Instance,
			FieldManager.Instance,
			GuiManager.Instance,
			NetworkManager.Instance,
			SoundManager.Instance,
			AssetBundleManager.Instance,
		};
		
		//! スリープから開始して参加する
		Wakeup();
		
		// 暗号化キーを取得する
		System.IntPtr p = NativePlugin.getCryKey2(Instance.key);
		// Marshal.PtrToStringAnsi returns null for a null pointer, so no key setup happens when
		// the plugin returns nothing.
		string data_string = Marshal.PtrToStringAnsi(p);
		if (data_string != null) {
			// Expects at least two comma-separated fields: the first becomes the AES IV and the
			// second the AES key. Fewer fields make the second index throw.
			string[] array = data_string.Split (',');
			
			// キーのセットアップ
			Ixrelin.App.Api.AesIV = array [0];
			Ixrelin.App.Api.AesKey = array [1];
			
			// 非暗号化通信でとってきたマスターデータとデータシートのチェック
			NetworkManager.refrashAccountKey();
		}


		// 前処理用つっこみ

		Thread self = new Thread(FileListInfo.First_AssetListCheck);
		// The asset list check runs on its own thread alongside the main loop. Start does not wait
		// for it.
		self.Start();

		// Adds the EndDraw component to the menu camera's GameObject.
		CameraManager.GetInstance().GetMenuCameraGameObject().AddComponent<EndDraw>();
	}
	
	/// <summary>
	/// 言語リソースをセットアップする
	/// </summary>
	public void setupLang()
	{
		#region アセットバンドルが使用できる場合はサーバから選択しているメッセージ言語とボイス言語を取得する
		// The chosen language must appear in the server's list. An empty or unknown choice falls
		// back to the first entry, and with an empty list the choice stays as it was.
		if (Ixrelin.App.Api.IsAssetBundleMode()) {
			if (DbManager.Instance._lang_select == string.Empty) {
				if (NetworkManager.Instance.langList.Count > 0)
					DbManager.Instance._lang_select = NetworkManager.Instance.langList[0].omit;
			}
			else {
                bool isNotFound = true;
				for (int i = 0; i < NetworkManager.Instance.langList.Count; i++) {
					if (DbManager.Instance._lang_select == NetworkManager.Instance.langList[i].omit) {
                        isNotFound = false;
						break;
					}
				}
				
				// For example, a saved "fr" that is missing from a list ["jp","en"] becomes "jp".
				if (isNotFound && NetworkManager.Instance.langList.Count > 0) {
					DbManager.Instance._lang_select = NetworkManager.Instance.langList[0].omit;
				}
			}
			// The static language follows the DbManager selection, so GetLang matches what the
			// database layer stores.
			_lang = DbManager.Instance._lang_select;

			if(DbManager.Instance._voice_select == string.Empty) {
                if(NetworkManager.Instance.voiceList.Count > 0) {
                    DbManager.Instance._voice_select = NetworkManager.Instance.voiceList[0].omit;
                }
            }
            else {
                bool isNotFound = true;
                for (int i = 0; i < NetworkManager.Instance.voiceList.Count; i++) { 
                    if(DbManager.Instance._voice_select == NetworkManager.Instance.voiceList[i].omit) {
                        isNotFound = false;
                        break;
                    }
                }

                if (isNotFound && NetworkManager.Instance.voiceList.Count > 0) {
                    DbManager.Instance._voice_select = NetworkManager.Instance.voiceList[0].omit;
                }
            }
			// Voices follow the same rules as languages: an empty or unknown choice takes the
			// first server entry.
			_voice = DbManager.Instance._voice_select;
        }
		#endregion
		
		// Called even when asset bundles are off, so the GUI refreshes with the current _lang.
		GuiManager.Instance.OnChangeLang();
	}

	/// <summary>
	/// Picks a ConsoleInfo for this device and from it builds the asset URL's quality and target
	/// folders and the render settings. Returns false only for a device whose quality is "none",
	/// and then leaves httpUrl2 and _target untouched.
	/// </summary>
	public bool setupDevice()
	{
		Ixrelin.App.ConsoleInfo consoleInfo = null;
		//! ハードとシェーダを名前から一致検索
		consoleInfo = ConsoleInfo.GetConsoleInfo( SystemInfo.deviceModel, SystemInfo.graphicsDeviceVersion, SystemInfo.graphicsDeviceName );

		//! ハードとシェーダを名前から完全一致検索
		consoleInfo = ConsoleInfo.GetConsoleInfo( SystemInfo.deviceModel, SystemInfo.graphicsDeviceVersion, SystemInfo.graphicsDeviceName );

		//! シェーダの名前から一致検索
		if( consoleInfo == null ) {
			// When the model lookup fails, the GPU name is used as the lookup key instead.
			consoleInfo = ConsoleInfo.GetConsoleInfo( SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceVersion, null );
		}


		
		//! 一致検索でなにも見つからなかった。ここから部分一致検索
		if( consoleInfo == null ) {
			// Falls back to a vendor default by GPU name. An unknown GPU uses the "None" entry,
			// which can itself be missing and leave consoleInfo null.
			if( SystemInfo.graphicsDeviceName.Contains("Adreno") ){
				consoleInfo = ConsoleInfo.GetConsoleInfo( "AdrenoDefault", SystemInfo.graphicsDeviceVersion, null );
			} else if ( SystemInfo.graphicsDeviceName.Contains("Mali") ){
				consoleInfo = ConsoleInfo.GetConsoleInfo( "MaliDefault", SystemInfo.graphicsDeviceVersion, null );
			} else if ( SystemInfo.graphicsDeviceName.Contains("NVIDIA") ){
				consoleInfo = ConsoleInfo.GetConsoleInfo( "NVIDIADefault", SystemInfo.graphicsDeviceVersion, null );
			} else if ( SystemInfo.graphicsDeviceName.Contains("PowerVR") ){
				consoleInfo = ConsoleInfo.GetConsoleInfo( "PowerVRDefault", SystemInfo.graphicsDeviceVersion, null );
			} else {
				consoleInfo = ConsoleInfo.GetConsoleInfo( "None", SystemInfo.graphicsDeviceVersion, null );
			}
		}


		// A config value other than "default" forces the quality folder even when the device table
		// says otherwise.
		string asset_quality = SystemConfig.getConfigString("asset_quality","default");
		if (asset_quality == "default")
		{
			if (consoleInfo == null) {
				// With no device entry, the high-quality folder is used, so "…/X" becomes
				// "…/X_high/".
				httpUrl += "_high" + "/";
			} else {
				if (consoleInfo.quality == "none")
				{
					return false;
				}
				// For example, quality "middle" and target "T" end up as "…/X_middle/T/" once the
				// target is appended below.
				httpUrl += "_" + consoleInfo.quality + "/";
			}
		}
		else
		{
			httpUrl += "_" + asset_quality + "/";
		}

		if( consoleInfo != null ) {
			_shader = consoleInfo.shader;
			httpUrl += consoleInfo.target + "/";
			_target = consoleInfo.target;

			RenderContext rc = RenderContext.GetInstance();
			// Screens shorter than the entry's vertical_resolution get the first set of scale and
			// effect switches. Taller ones get the alternate set. With 1080 in the entry and a
			// 720-pixel screen, the first set applies.
			if( Screen.height < consoleInfo.vertical_resolution ) {
				Ixrelin.Db.Api.SetStaticResoScale( consoleInfo.resolution );

				rc.SetDepthOfFieldEnabled( consoleInfo.DepthOfField );
				rc.SetDepthComparisonEnabled( consoleInfo.DepthOfField );
				rc.SetVeilingGlareEnabled( consoleInfo.glare );
				rc.SetDynamicShadowEnabled( consoleInfo.shadow );
				rc.SetOpticalVignetteEnabled( consoleInfo.Vignette );
				rc.SetAntiAliasEnabled( consoleInfo.antialias );
				rc.SetColorCorrectionEnabled( consoleInfo.corr );
				rc.SetLowPrecisionProofEnabled( consoleInfo.proof );
				rc.SetRadiationFogEnabled( consoleInfo.fog );
				rc.SetDirectionalBlurEnabled( consoleInfo.dibu );
			} else {
				Ixrelin.Db.Api.SetStaticResoScale( consoleInfo.resolution2 );

				rc.SetDepthOfFieldEnabled( consoleInfo.AltDepthOfField );
				rc.SetDepthComparisonEnabled( consoleInfo.AltDepthOfField );
				rc.SetVeilingGlareEnabled( consoleInfo.glare2 );
				rc.SetDynamicShadowEnabled( consoleInfo.shadow2 );
				rc.SetOpticalVignetteEnabled( consoleInfo.AltVignette );
				rc.SetAntiAliasEnabled( consoleInfo.antialias2 );
				rc.SetColorCorrectionEnabled( consoleInfo.corr2 );
				rc.SetLowPrecisionProofEnabled( consoleInfo.proof2 );
				rc.SetRadiationFogEnabled( consoleInfo.fog2 );
				rc.SetDirectionalBlurEnabled( consoleInfo.dibu2 );
			}
			// "aux" also turns on the auxiliary light. Any non-empty shader name gets the "_gles_"
			// prefix that GetShader callers see.
			if( _shader != string.Empty ) {
				if( _shader == "aux" ) {
					rc.SetAuxiliaryLightEnabled( true );
				}else {
					rc.SetAuxiliaryLightEnabled( false );
				}
				_shader = "_gles_" + _shader;
			}
			if( _safe_mode ) {
				rc.SetIntermediateSurfaceEnabled( false );
			}
			if( consoleInfo.dlight ) {
				rc.SetBrokenCompilerProofEnabled( true );
			}

			// Eco mode from the device table only applies to fresh save data, so a player's saved
			// setting is not overwritten.
			if(Ixrelin.Db.Api.IsInitialSaveData() && consoleInfo.EcoMode)
			{
				Ixrelin.Db.Api.SetEcology(true);
			}
		}
		else {
			// With TTY off, an empty string is logged instead of the device name.
			Ixrelin.Debug.Api.ConsoleLogError( IsTTY()? "none registration device: " + SystemInfo.deviceModel : string.Empty );
			Ixrelin.Debug.Api.ConsoleLogError( IsTTY()? "none registration device: " + SystemInfo.graphicsDeviceName : string.Empty );
			// Unregistered devices use the platform name without underscores plus "_adreno", for
			// example "android_adreno".
			httpUrl += platoformName.Replace("_","")+"_adreno"+"/";
			_target = platoformName.Replace("_","")+"_adreno";
		}

		// A URL already on the middle folder locks resource quality to the lower setting.
		if(httpUrl.Contains("_middle/")){
			Ixrelin.Db.Api.onlyResourceQuality = true;
			Ixrelin.Db.Api.SetResourceQuality(false);
		}

		// Three outcomes follow. Unconfirmed resources that are not set to high quality move both
		// URLs to "_middle/". Confirmed high-quality resources keep httpUrl on high and point
		// httpUrl2 at middle. Otherwise the two URLs stay equal.
		httpUrl2 = httpUrl;

		if (!Ixrelin.Db.Api.IsResourceConfirm()) {
			if (!Ixrelin.Db.Api.GetResourceQuality() && httpUrl.Contains("_high/")) {
				httpUrl = httpUrl.Replace("_high/", "_middle/");
				httpUrl2 = httpUrl;
			}
		} else if (httpUrl.Contains("_high/")){
			httpUrl2 = httpUrl.Replace("_high/", "_middle/");
		}
		

		return true;
	}

    /// <summary>
    /// フレームを取得
    /// </summary>
    public long getGameFrame()
    {
		// Counts Update calls since this component started. It is a long, so it does not wrap in
		// practice.
		return gameFrame;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
		//! 全マネージャーの初期化
		for (int i = 0; i < _managerList.Length; ++i) {
			// Calls each manager's Init in list order. It must be called after Start has built the
			// list.
			IManager mgr = _managerList[i];
			mgr.Init();
		}
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    public void Final()
    {
		//! 全マネージャーの終了処理
		for (int i = 0; i < _managerList.Length; ++i) {
			IManager mgr = _managerList[i];
			// Runs every manager's Final in the same order as Init. OnApplicationQuit calls it.
			mgr.Final();
		}
    }

	/// <summary>
	/// 省電力設定と状況に応じて描画間隔を切り替える
	/// </summary>
	public static void FrameRateContorol()
	{
		// Sets the camera syncher interval from the power setting and the current activity. The
		// most-saving mode uses 2, 4 or 6 for loading, active or idle. Saving mode uses 4, 2 or 3
		// for slow, active or other. Normal mode uses 3 for slow and 2 otherwise.
		if (Ixrelin.Db.Api.IsMostEcology())
		{
			bool isLoading = false;
			bool isActive = false;
			if (Ixrelin.Loader.Api.getCommandCount() > 0 || AsyncCommandManager.PrimaryInstance.getCommandCount() > 0 || AsyncCommandManager.SecondaryInstance.getCommandCount() > 0)
			{
				isLoading = true;
			}
			if (!isLoading && Ixrelin.Cinema.Api.GetCinemaEventCount() > 0)
			{
				isLoading = true;
			}
			// While idle in battle, activity depends only on whether battle allows a lower frame
			// rate. Touch and menu checks are skipped.
			if (Ixrelin.Zone.Api.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_BATTLE_IDLE)
			{
				if (!Ixrelin.Battle.Api.IsLowerFpsEnable())
				{
					isActive = true;
				}
			}
			else
			{
				if (Ixrelin.App.Api.GetFinger().IsTouch())
				{
					isActive = true;
					frameRateContorol_time = Ixrelin.Db.Api.GetLocalDate();
				}
				if (!isLoading)
				{
					System.DateTime now = Ixrelin.Db.Api.GetLocalDate();
					// Ticks divided by 10000 gives milliseconds. A touch 0.5 s ago is 5,000,000
					// ticks, or 500 ms, and still counts as active because it is under 1000.
					if (System.Math.Abs((int)((now.Ticks - frameRateContorol_time.Ticks) / 10000)) < 1000)
					{
						isActive = true;
					}
				}
				if (Ixrelin.Field.Api.IsRegionMapAutoMoving())
				{
					isActive = true;
				}
				if (!isLoading)
				{
					GameObject menuLayer = EffectManager.Instance.GetEffectLayerRoot(Ixrelin.Effect.Constants.EffectLayer.Menu);
					if (menuLayer != null && menuLayer.transform.childCount > 0)
					{
						isActive = true;
					}
				}
			}
			// During the first download event with frame rate lowering enabled, loading is
			// ignored, so the frame falls back to the active or idle interval.
			if (isLoading && Ixrelin.Zone.Api.IsDownloading() && Ixrelin.Cinema.Api.IsFirstDownloadEvntFPSDown())
			{
				isLoading = false;
			}
			int interval = 0;
			if (isLoading)
			{
				interval = 2;
			}
			else if (isActive)
			{
				interval = 4;
			}
			else
			{
				interval = 6;
			}
			CameraManager.GetInstance().GetSyncher().SetInterval(interval);
		}
		else if (Ixrelin.Db.Api.IsEcology())
		{
			// In this mode pending loads count as activity rather than a separate loading state.
			bool isActive = false;
			bool isSlow = false;
			if (Ixrelin.Loader.Api.getCommandCount() > 0 || AsyncCommandManager.PrimaryInstance.getCommandCount() > 0 || AsyncCommandManager.SecondaryInstance.getCommandCount() > 0)
			{
				isActive = true;
			}
			if (Ixrelin.App.Api.GetFinger().IsTouch())
			{
				isActive = true;
				frameRateContorol_time = Ixrelin.Db.Api.GetLocalDate();
			}
			if (!isActive)
			{
				System.DateTime now = Ixrelin.Db.Api.GetLocalDate();
				if (System.Math.Abs((int)((now.Ticks - frameRateContorol_time.Ticks) / 10000)) < 1000)
				{
					isActive = true;
				}
			}
			if (!isActive && Ixrelin.Cinema.Api.GetCinemaEventCount() > 0)
			{
				isActive = true;
			}
			if (Ixrelin.Zone.Api.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_BATTLE_IDLE)
			{
				if (Ixrelin.Battle.Api.IsLowerFpsEnable())
				{
					isSlow = true;
				}
				// Battle idle always ends up not active here, even after a touch, so it gets 3 or,
				// with lower frame rate allowed, 4.
				isActive = false;
			}
			else
			{
				if (Ixrelin.Field.Api.IsRegionMapAutoMoving())
				{
					isActive = true;
				}
				if (!isActive)
				{
					GameObject menuLayer = EffectManager.Instance.GetEffectLayerRoot(Ixrelin.Effect.Constants.EffectLayer.Menu);
					if (menuLayer != null && menuLayer.transform.childCount > 0)
					{
						isActive = true;
					}
				}
			}
			// Battle time below 0.2 or event time above 1.0 forces the slowest interval. A battle
			// scale of 0.4 only cancels activity, which gives 3.
			if (Ixrelin.App.Api.GetTimeBattleScale() < 0.2f || Ixrelin.App.Api.GetTimeEventScale() > 1.0f)
			{
				isSlow = true;
			}
			else if (Ixrelin.App.Api.GetTimeBattleScale() < 0.6f)
			{
				isActive = false;
			}
			if (isActive && Ixrelin.Zone.Api.IsDownloading() && Ixrelin.Cinema.Api.IsFirstDownloadEvntFPSDown())
			{
				isActive = false;
			}
			int interval = 0;
			if (isSlow)
			{
				interval = 4;
			}
			else if (isActive)
			{
				interval = 2;
			}
			else
			{
				interval = 3;
			}
			CameraManager.GetInstance().GetSyncher().SetInterval(interval);
		}
		else
		{
			// Normal mode only slows down for idle menus, an open main-menu tab, unusual time
			// scales or the first download event. A touch within the last second keeps it at 2.
			bool isSlow = false;
			bool isTouched = false;
			if (Ixrelin.App.Api.GetFinger().IsTouch())
			{
				isTouched = true;
				frameRateContorol_time = Ixrelin.Db.Api.GetLocalDate();
			}
			if (!isTouched)
			{
				System.DateTime now = Ixrelin.Db.Api.GetLocalDate();
				if (System.Math.Abs((int)((now.Ticks - frameRateContorol_time.Ticks) / 10000)) < 1000)
				{
					isTouched = true;
				}
			}
			// On the field menu, the world map, scratch and fairy shop screens are excluded. Other
			// screens slow down only when the menu effect layer has no children.
			if (Ixrelin.Zone.Api.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_MENU_ON_FIELD_IDLE)
			{
				if (!isTouched)
				{
					if (GuiManager.Instance.menuMode != GuiManager.MenuMode.WorldMap && GuiManager.Instance.menuMode != GuiManager.MenuMode.Scratch && GuiManager.Instance.menuMode != GuiManager.MenuMode.FairyShop)
					{
						GameObject menuLayer = EffectManager.Instance.GetEffectLayerRoot(Ixrelin.Effect.Constants.EffectLayer.Menu);
						if (menuLayer != null && menuLayer.transform.childCount == 0)
						{
							isSlow = true;
						}
					}
				}
			}
			else if (Ixrelin.Zone.Api.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_FIELD_IDLE && !isTouched && GuiManager.Instance.mainMenu != null && GuiManager.Instance.mainMenu.IsTabOpen)
			{
				isSlow = true;
			}
			// The threshold here is 0.5, higher than the 0.2 used in saving mode, so slow-motion
			// battles drop frames sooner.
			if (Ixrelin.App.Api.GetTimeBattleScale() < 0.5f || Ixrelin.App.Api.GetTimeEventScale() > 1.0f)
			{
				isSlow = true;
			}
			if (!isSlow && Ixrelin.Zone.Api.IsDownloading() && Ixrelin.Cinema.Api.IsFirstDownloadEvntFPSDown())
			{
				isSlow = true;
			}
			int interval = 0;
			if (isSlow)
			{
				interval = 3;
			}
			else
			{
				interval = 2;
			}
			CameraManager.GetInstance().GetSyncher().SetInterval(interval);
		}
	}
	
	//! Update毎にフレームを取得するので
	//! フレームのカウントもここでとる
	void Update () {
		// Counted before anything else so that every manager sees the same frame number within
		// this Update.
		gameFrame++;

		// Input is skipped only when render debug is on and its application menu is closed. In
		// every other case it is read before the zone logic runs.
		if (!(RenderContext.GetInstance().IsDebugEnabled() && Ixrelin.Renderer.DebugManager.GetInstance().IsRenderDebugEnabled() && !Ixrelin.Renderer.DebugManager.GetInstance().GetRenderDebug().IsApplicationMenuEnabled()))
		{
			AppManager._i.UpdateInput();
		}

		// Zone sequences and the state machine step before the managers, so managers see the zone
		// state of this frame.
		ZoneActionSequenceExecutor.Instance.Update();
		ZoneFootHoldSequenceExecutor._i.Update();

		ZoneStateMachine.Instance.StateIdle();

		for (int i = 0; i < _managerList.Length; ++i) {
			//! 方をIManagerにキャスト
			IManager mgr = _managerList[i];
			mgr.Update();
		}

		// Queued game commands of the Update kind run after all managers have updated.
		GameCommandManager.Instance.execCommnad(GameCommandManager.GameCommandQueType.GameCommandQueType_Update);
	}
	
	/// <summary>
	/// Has no body. Nothing happens when it is called.
	/// </summary>
	public void UpdateMiddle()
	{
		
	}
	
	/// <summary>
	/// 全体の更新の後に処理される更新関数
	/// </summary>
	public void UpdateEnd()
	{
		//! 全マネージャーの更新
		for (int i = 0; i < _managerList.Length; ++i) {
			//! 方をIManagerにキャスト
			IManager mgr = _managerList[i];
			// Each manager's UpdateEnd runs in list order, then the UpdateEnd command queue.
			mgr.UpdateEnd();
		}
		GameCommandManager.Instance.execCommnad(GameCommandManager.GameCommandQueType.GameCommandQueType_UpdateEnd);
	}

	/// <summary>
	/// Unity calls this after every Update. Managers run first, then the LateUpdate command queue.
	/// </summary>
	void LateUpdate() 
	{
		//! 全マネージャーの更新
		for (int i = 0; i < _managerList.Length; ++i) {
			//! 方をIManagerにキャスト
			IManager mgr = _managerList[i];
			mgr.LateUpdate();
		}
		GameCommandManager.Instance.execCommnad(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdate);
	}
	
	/// <summary>
	/// Gate for LateUpdateMiddle. It starts true.
	/// </summary>
	private bool LateUpdateMiddle_flag = true;
	/// <summary>
	/// 全体の更新の後に処理される更新関数
	/// </summary>
	public void LateUpdateMiddle()
	{
		if(LateUpdateMiddle_flag == false) return;
		
		//! 全マネージャーの更新
		for (int i = 0; i < _managerList.Length; ++i) {
			//! 方をIManagerにキャスト
			IManager mgr = _managerList[i];
			// This calls the managers' LateUpdateEnd, despite the method's own name. The camera
			// update that follows sees their final state.
			mgr.LateUpdateEnd();
		}

		//! ビューポート更新
		AppManager._i.UpdateCamera();
	}
	
	private bool LateUpdateEnd_flag = true;
	/// <summary>
	/// 全体の更新の後に処理される更新関数
	/// </summary>
	public void LateUpdateEnd()
	{
		// LateUpdateEnd_flag gates all queue processing below.
		if(LateUpdateEnd_flag == false) return;
		
		// Each bundle queue keeps at most one command in progress. A command's enumerator is
		// stepped once per call. When the command has removed its task id, it is popped and the
		// next one starts in the same frame. Otherwise the queue waits until the next frame.
		AssetBundleManager.loadCommand ct = AssetBundleManager.Instance.getTopCommnad();
		while (ct != null)
		{
			if(ct.enumerator == null)
			{
				// The first MoveNext runs execLoder up to its first yield. Rename, release and
				// spec commands finish inside it and are popped at once.
				ct.enumerator = execLoder(ct);
				ct.enumerator.MoveNext();
			}
			else 
			{
				ct.enumerator.MoveNext();
			}
			
			// execLoder removes the task id as its last step, so a missing id means the command
			// has finished.
			if (Ixrelin.App.Api.IsExistTaskId(ct.taskid) == false)
			{
				AssetBundleManager.Instance.exitTopCommnad();
			}
			else 
			{
				break;
			}
			ct = AssetBundleManager.Instance.getTopCommnad();
		}
		
		// The second bundle queue uses the same step-and-pop rule. The seven queues advance
		// independently, so a slow load in one does not hold up another.
		AssetBundleManager.loadCommand ct2 = AssetBundleManager.Instance.getTopCommnad2();
		while (ct2 != null)
		{
			if(ct2.enumerator == null)
			{
				ct2.enumerator = execLoder(ct2);
				ct2.enumerator.MoveNext();
			}
			else 
			{
				ct2.enumerator.MoveNext();
			}
			
			if (Ixrelin.App.Api.IsExistTaskId(ct2.taskid) == false)
			{
				AssetBundleManager.Instance.exitTopCommnad2();
			}
			else 
			{
				break;
			}
			ct2 = AssetBundleManager.Instance.getTopCommnad2();
		}
		
		// Third queue, handled the same way.
		AssetBundleManager.loadCommand ct3 = AssetBundleManager.Instance.getTopCommnad3();
		while (ct3 != null)
		{
			if(ct3.enumerator == null)
			{
				ct3.enumerator = execLoder(ct3);
				ct3.enumerator.MoveNext();
			}
			else 
			{
				ct3.enumerator.MoveNext();
			}
			
			if (Ixrelin.App.Api.IsExistTaskId(ct3.taskid) == false)
			{
				AssetBundleManager.Instance.exitTopCommnad3();
			}
			else 
			{
				break;
			}
			ct3 = AssetBundleManager.Instance.getTopCommnad3();
		}
		
		// Fourth queue, handled the same way.
		AssetBundleManager.loadCommand ct4 = AssetBundleManager.Instance.getTopCommnad4();
		while (ct4 != null)
		{
			if(ct4.enumerator == null)
			{
				ct4.enumerator = execLoder(ct4);
				ct4.enumerator.MoveNext();
			}
			else 
			{
				ct4.enumerator.MoveNext();
			}
			
			if (Ixrelin.App.Api.IsExistTaskId(ct4.taskid) == false)
			{
				AssetBundleManager.Instance.exitTopCommnad4();
			}
			else 
			{
				break;
			}
			ct4 = AssetBundleManager.Instance.getTopCommnad4();
		}
		
		// Fifth queue, handled the same way.
		AssetBundleManager.loadCommand ct5 = AssetBundleManager.Instance.getTopCommnad5();
		while (ct5 != null)
		{
			if(ct5.enumerator == null)
			{
				ct5.enumerator = execLoder(ct5);
				ct5.enumerator.MoveNext();
			}
			else 
			{
				ct5.enumerator.MoveNext();
			}
			
			if (Ixrelin.App.Api.IsExistTaskId(ct5.taskid) == false)
			{
				AssetBundleManager.Instance.exitTopCommnad5();
			}
			else 
			{
				break;
			}
			ct5 = AssetBundleManager.Instance.getTopCommnad5();
		}
		
		// Sixth queue, handled the same way.
		AssetBundleManager.loadCommand ct6 = AssetBundleManager.Instance.getTopCommnad6();
		while (ct6 != null)
		{
			if(ct6.enumerator == null)
			{
				ct6.enumerator = execLoder(ct6);
				ct6.enumerator.MoveNext();
			}
			else 
			{
				ct6.enumerator.MoveNext();
			}
			
			if (Ixrelin.App.Api.IsExistTaskId(ct6.taskid) == false)
			{
				AssetBundleManager.Instance.exitTopCommnad6();
			}
			else 
			{
				break;
			}
			ct6 = AssetBundleManager.Instance.getTopCommnad6();
		}
		
		// Seventh queue, handled the same way.
		AssetBundleManager.loadCommand ct7 = AssetBundleManager.Instance.getTopCommnad7();
		while (ct7 != null)
		{
			if(ct7.enumerator == null)
			{
				ct7.enumerator = execLoder(ct7);
				ct7.enumerator.MoveNext();
			}
			else 
			{
				ct7.enumerator.MoveNext();
			}
			
			if (Ixrelin.App.Api.IsExistTaskId(ct7.taskid) == false)
			{
				AssetBundleManager.Instance.exitTopCommnad7();
			}
			else 
			{
				break;
			}
			ct7 = AssetBundleManager.Instance.getTopCommnad7();
		}
		
		// The async command queues stop while the top task id still exists. This loop does not pop
		// the top command itself; it re-reads getTopCommnad after each step.
		AsyncCommandManager.asyncCommand acmd = AsyncCommandManager.PrimaryInstance.getTopCommnad ();
		while (acmd != null)
		{
			if(acmd.enumerator == null)
			{
				acmd.enumerator = AsyncCommandManager.execCommand(AsyncCommandManager.PrimaryInstance,acmd);
				acmd.enumerator.MoveNext();
			}
			else 
			{
				acmd.enumerator.MoveNext();
			}
			
			if (Ixrelin.App.Api.IsExistTaskId(acmd.taskid))
			{
				break;
			}
			acmd = AsyncCommandManager.PrimaryInstance.getTopCommnad ();
		}
		// The secondary queue is stepped after the primary one, with the same rules.
		acmd = AsyncCommandManager.SecondaryInstance.getTopCommnad ();
		while (acmd != null)
		{
			if(acmd.enumerator == null)
			{
				acmd.enumerator = AsyncCommandManager.execCommand(AsyncCommandManager.SecondaryInstance,acmd);
				acmd.enumerator.MoveNext();
			}
			else 
			{
				acmd.enumerator.MoveNext();
			}
			
			if (Ixrelin.App.Api.IsExistTaskId(acmd.taskid))
			{
				break;
			}
			acmd = AsyncCommandManager.SecondaryInstance.getTopCommnad ();
		}

		// LateUpdateEnd game commands run after all loaders have been stepped this frame.
		GameCommandManager.Instance.execCommnad(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd);

		// Escape is the Android back key. The Windows editor also accepts it for testing. It is
		// ignored during the tutorial.
		if(Application.platform == RuntimePlatform.Android ||
		   Application.platform == RuntimePlatform.WindowsEditor)
		{
			if(!Ixrelin.Db.Api.IsTutorial())
			{
				if(Input.GetKeyDown(KeyCode.Escape))
				{
					GuiManager.Instance._OnBackButtonClick(true);
				}
			}
		}

		// UI panels update last, after every queue and command of the frame.
		UIPanel.LateUpdates();
	}

	void OnApplicationPause(bool pause)
	{
		// Sound and GUI learn of both pause and resume.
		SoundManager.Instance.OnAppPause(pause);

		GuiManager.Instance._OnApplicationPause(pause);
		
		//! スリープから開始して参加する  
		if (pause == false) {
			// Wakeup runs only on resume, as it does at the end of Start.
			Wakeup ();
		}
	}

	void OnApplicationQuit()
	{
		// Managers shut down before sound gets its own quit call.
		Final();
		SoundManager.Instance.OnApplicationQuit();
	}

    /// <summary>
    /// スリープから目を覚まさせる
    /// </summary>
	private void Wakeup()
	{
	}

	/// <summary>
	/// Carries both the input and the result: the thread writes the transformed bytes back into
	/// data.
	/// </summary>
	private class ThreadExecCryptArg {
		public byte[] data;
		public bool decrypt;
	}
	
	private static void ThreadExecCrypt(System.Object tag)
	{
		// The `as` cast gives null for any other argument type, and reading arg.decrypt would then
		// throw.
		ThreadExecCryptArg arg = tag as ThreadExecCryptArg;
		if(arg.decrypt)
		{
			arg.data = Ixrelin.App.Api.Decrypt(arg.data);
		}
		else
		{
			arg.data = Ixrelin.App.Api.Encrypt(arg.data);
		}
	}
	
	
	private class ThreadExecLoadFileArg {
		public string name;
		public byte[] data;
		public bool uncompress;
		public bool decrypt;
	}
	
	private static void ThreadExecLoadFile(System.Object tag)
	{
		ThreadExecLoadFileArg arg = tag as ThreadExecLoadFileArg;
		// Reads, then decompresses, then decrypts, so the file on disk must be the zlib form of
		// encrypted bytes.
		arg.data = File.ReadAllBytes(arg.name);
		
		if(arg.uncompress)
			arg.data = ZlibStream.UncompressBuffer(arg.data);
		
		if(arg.decrypt)
			arg.data = Ixrelin.App.Api.Decrypt(arg.data);
	}
	
	private class ThreadExecWriteFileArg {
		public string name;
		public byte[] data;
		public bool uncompress;
		public bool decrypt;
	}
	
	private static void ThreadExecWriteFile(System.Object tag)
	{
		ThreadExecWriteFileArg arg = tag as ThreadExecWriteFileArg;
		
		
		// Writing applies the same decompress-then-decrypt order before saving, so the file ends
		// up as plain bytes.
		if(arg.uncompress)
			arg.data = ZlibStream.UncompressBuffer(arg.data);
		
		if(arg.decrypt)
			arg.data = Ixrelin.App.Api.Decrypt(arg.data);
		
		// ファイル書き込み
		File.WriteAllBytes(arg.name, arg.data);
	}

	static void downloadClient_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
	{
		// When the server sends no length, WebClient reports -1 and the ratio turns negative. The
		// stall check in the download coroutines only compares successive values, so it still
		// works.
		downloadProgress = (float)e.BytesReceived / (float)e.TotalBytesToReceive;
	}

	static void downloadClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
	{
		// Any error or cancellation marks the download failed, sets session error code 38 and
		// zeroes the client timestamp.
		if( e.Error != null || e.Cancelled ){
			ResetDownloadClientDownload();
			Ixrelin.Network.Api.SetSessionErrorCode(38);
			downloadSuccess = false;

			if( e.Cancelled ){
				downloadFailedReason = DownloadFailedReason.Canceled;
			}else if( e.Error != null ){
				// Any IOException is reported as a full disk, even if another I/O problem caused
				// it.
				if( e.Error is System.IO.IOException ){
					downloadFailedReason = DownloadFailedReason.DiskFull;
				}else{
					downloadFailedReason = DownloadFailedReason.Others;
				}
			}else{
				downloadFailedReason = DownloadFailedReason.Unknown;
			}
		}
		// UserState is the WaitContext passed to the async call. Setting it ends the coroutine's
		// polling loop.
		WaitContext ctx = (WaitContext)e.UserState;
		ctx.IsCompleted = true;
		// Refreshes the timestamp on every completion, after the reset above, so the client's
		// reuse window counts from the moment it finished.
		create_downloadClient_Download = Ixrelin.Db.Api.GetLocalDate();
	}

	static void downloadClient_DownloadDataCompleted(object sender, System.Net.DownloadDataCompletedEventArgs e)
	{
		if( e.Error != null || e.Cancelled ){
			ResetDownloadClientDownload();
			Ixrelin.Network.Api.SetSessionErrorCode(38);
			downloadSuccess = false;

			if( e.Cancelled ){
				downloadFailedReason = DownloadFailedReason.Canceled;
			}else if( e.Error != null ){
				if( e.Error is System.IO.IOException ){
					downloadFailedReason = DownloadFailedReason.DiskFull;
				}else{
					downloadFailedReason = DownloadFailedReason.Others;
				}
			}else{
				downloadFailedReason = DownloadFailedReason.Unknown;
			}
		}
		// Only a successful download replaces downloadData. After a failure the previous bytes
		// remain until ClearDownloadInfo.
		if( e.Error == null && !e.Cancelled ){
			downloadData = e.Result;
		}
		WaitContext ctx = (WaitContext)e.UserState;
		ctx.IsCompleted = true;
		create_downloadClient_Download = Ixrelin.Db.Api.GetLocalDate();
	}

	public static byte[] GetDownloadData()
	{
		return downloadData;
	}

	public static bool IsDownloadSuccess()
	{
		return downloadSuccess;
	}

	public static DownloadFailedReason GetDownloadFailedReason()
	{
		return downloadFailedReason;
	}
	
	/// <summary>
	/// Resets all shared download state. execLoder calls it right after checking the result of each
	/// file download.
	/// </summary>
	public static void ClearDownloadInfo()
	{
		downloadProgress = 0.0f;
		downloadData = null;
		downloadSuccess = true;
		downloadFailedReason = DownloadFailedReason.None;
	}
	
	public static System.Collections.IEnumerator waitTimeTask(System.Object tag)
	{
		// The tag must be a boxed float. Any other type makes the unboxing throw
		// InvalidCastException.
		float wait_timer = (float)tag;
		float timer = 0.0f;
		while(timer < wait_timer)
		{
			// Counts game delta time, so pausing or scaling the game stretches the wait.
			timer += Ixrelin.App.Api.GetDeltaTime();
			
			yield return null;
		}
		
	}
	
	
	

	/// <summary>
	/// Why a download failed, as set by the completion handlers.
	/// </summary>
	public enum DownloadFailedReason
	{
		None,
		Canceled,
		DiskFull,
		Others,
		Unknown,
	}
	/// <summary>
	/// These fields are shared by every download, so only one download's result can be held at a
	/// time.
	/// </summary>
	static float downloadProgress = 0.0f;
	static byte[] downloadData = null;
	static bool downloadSuccess = true;
	static DownloadFailedReason downloadFailedReason = DownloadFailedReason.None;

	/// <summary>
	/// Zeroes the timestamp that GetDownloadClientDownload compares against.
	/// </summary>
	static void ResetDownloadClientDownload()
	{
		create_downloadClient_Download = new System.DateTime(0);
	}

	static System.DateTime create_downloadClient_Download = new System.DateTime(0);
	static WebClient downloadClient_Download = null;
	/// <summary>
	/// Reuses the shared client if it was touched within the last 2000 ms, for example 1.5 s ago.
	/// An older client is disposed and a new one is built with proxy and handlers. Each reuse
	/// refreshes the timestamp.
	/// </summary>
	static WebClient GetDownloadClientDownload()
	{
		if( downloadClient_Download != null ){
			System.DateTime now = Ixrelin.Db.Api.GetLocalDate();
			if( System.Math.Abs ((int)((now.Ticks-create_downloadClient_Download.Ticks) / 10000)) > 2000 ){
				downloadClient_Download.Dispose();
				downloadClient_Download = null;
			}else{
				create_downloadClient_Download = Ixrelin.Db.Api.GetLocalDate();
				return downloadClient_Download;
			}
		}
		WebClient downloadClient = new WebClient();
		if (_http_proxy != null) {
			downloadClient.Proxy = new WebProxy(_http_proxy, false);
		}
		downloadClient.DownloadProgressChanged += (downloadClient_DownloadProgressChanged);
		downloadClient.DownloadFileCompleted += (downloadClient_DownloadFileCompleted);
		downloadClient.DownloadDataCompleted += (downloadClient_DownloadDataCompleted);

		downloadClient_Download = downloadClient;
		create_downloadClient_Download = Ixrelin.Db.Api.GetLocalDate();
		return downloadClient_Download;
	}

	/// <summary>
	/// Completion flag that WebClient callbacks set while the main thread polls it, hence the lock
	/// in both accessors.
	/// </summary>
	class WaitContext
	{
		bool m_IsCompleted;

		public bool IsCompleted
		{
			get
			{
				lock (this) {
					return m_IsCompleted;
				}
			}
			set
			{
				lock (this) {
					m_IsCompleted = value;
				}
			}
		}
	}

	/// <summary>
	/// Adds headers that ask servers and proxies for a fresh copy.
	/// </summary>
	static void IgnoreCache(WebClient downloadClient)
	{
		downloadClient.Headers.Add("Pragma", "no-cache");
		downloadClient.Headers.Add("Cache-Control", "no-cache");
	}

	/// <summary>
	/// A stall watchdog cancels the transfer when progress has not changed for more than 4 s of
	/// game time. Any change in progress resets the timer. The coroutine ends only after the
	/// completion callback fires, including after a cancel.
	/// </summary>
	public static System.Collections.IEnumerator DownloadFileAsync(string url, string filePath)
	{
		// Reset before starting. Only the completion handler can set it back to false.
		downloadSuccess = true;
		WaitContext ctx = new WaitContext();

		WebClient downloadClient = GetDownloadClientDownload();
		
		downloadProgress = 0.0f;
		downloadClient.DownloadFileAsync(new System.Uri(url), filePath, ctx);
		float timer = 0.0f;
		float downloadProgress_ = downloadProgress;
		while (!ctx.IsCompleted) {
			timer += Ixrelin.App.Api.GetDeltaTime();
			if( downloadProgress_ == downloadProgress ){
				if( timer > 4.0f ){
					downloadClient.CancelAsync();
				}
			}else{
				timer = 0.0f;
			}
			downloadProgress_ = downloadProgress;

			yield return null;
		}
		yield return null;
	}

	public static System.Collections.IEnumerator DownloadByteAsync(string url, bool ignoreCache = false)
	{
		// Logs the start only when TTY output is on.
		Ixrelin.Debug.Api.ConsoleLog(IsTTY()? "download file start: " + url : string.Empty);

		downloadSuccess = true;
		WaitContext ctx = new WaitContext();

		WebClient downloadClient = GetDownloadClientDownload();
		// Because the client is shared, the headers are cleared when the cache is not bypassed, so
		// no-cache headers from an earlier call do not leak in.
		if (ignoreCache) {
			IgnoreCache(downloadClient);
		} else {
			downloadClient.Headers.Clear();
		}
		downloadProgress = 0.0f;
		downloadClient.DownloadDataAsync(new System.Uri(url), ctx);
		float timer = 0.0f;
		float downloadProgress_ = downloadProgress;
		while (!ctx.IsCompleted) {
			timer += Ixrelin.App.Api.GetDeltaTime();
			if( downloadProgress_ == downloadProgress ){
				if( timer > 4.0f ){
					downloadClient.CancelAsync();
				}
			}else{
				timer = 0.0f;
			}
			downloadProgress_ = downloadProgress;

			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Picks a loader by bundle type, defaulting to the character loader, then handles one command:
	/// wait, rename, load or release. Removing the task id at the end tells LateUpdateEnd that the
	/// command is done.
	/// </summary>
	private System.Collections.IEnumerator execLoder(AssetBundleManager.loadCommand command)
	{
		AssetBundleManager.ResourceLoader loader = AssetBundleManager.Instance.chrLoader;
		
		if (command.type == AssetBundleManager.AssetBundleType.AssetBundleType_Gui)
		{
			loader = AssetBundleManager.Instance.guiLoader;
		}
		else if (command.type == AssetBundleManager.AssetBundleType.AssetBundleType_Effect)
		{
			loader = AssetBundleManager.Instance.effectLoader;
		}
		else if (command.type == AssetBundleManager.AssetBundleType.AssetBundleType_Bg)
		{
			loader = AssetBundleManager.Instance.bgLoader;
		}
		else if (command.type == AssetBundleManager.AssetBundleType.AssetBundleType_System)
		{
			loader = AssetBundleManager.Instance.systemLoader;
		}
		else if (command.type == AssetBundleManager.AssetBundleType.AssetBundleType_Spec)
		{
			// データシートなどの特殊ファイルなので無条件でいい
			loader = AssetBundleManager.Instance.specLoader;
			
			// Spec bundles are registered by name and path with no bundle object, and reference
			// counts still apply. They finish without yielding.
			if(command.load==true) {
				if(loader.checkReference(command.name) != 0)
				{
					loader.incrementReference(command.name);
				}else
				{
					loader.addResource(command.name, command.path, null, null);
				}
			}else {
				loader.removeResource(command.name);
			}
			
			Ixrelin.App.Api.RemoveTaskId(command.taskid);
			yield break;
		}
		else if (command.type == AssetBundleManager.AssetBundleType.AssetBundleType_Sound)
		{
			loader = AssetBundleManager.Instance.soundLoader;
		}


		// A wait command yields each frame until the named resource exists, which holds its queue
		// in place.
		if (command.wait)
		{
			// ロード終了待ち
			while(loader.getResource(command.name) == null) {
				yield return null;
			}
		}
		else if (command.rename)
		{
			// The name holds "old,new". The callback receives the new name.
			string[] renameString = command.name.Split(',');
			loader.renameResource(renameString[0], renameString[1]);
			if( command.callback != null  )
			{
				command.callback(renameString[1], null, null);
			}
		}
		else if (command.load)
		{
			// A resource already loaded only gains a reference. No file work happens.
			if (loader.checkReference(command.name) != 0)
			{
				// 既に読み込んでいるので参照数を増やして終わり
				loader.incrementReference(command.name);
			}
			else
			{
				if (command.download)
				{
					// Local target path. In hash mode, files under "/Pack/" get ".pack" instead of
					// ".unity3d".
					string downloadPath = dataPath + command.path + platoformName + ".unity3d";
					if (Ixrelin.App.Api.IsAssetbundleHash() && downloadPath.Contains("/Pack/")) {
						downloadPath = downloadPath.Replace(".unity3d", ".pack");
					}

					// ダウンロード先のディレクトリがない場合は作っておく
					Directory.CreateDirectory(Path.GetDirectoryName(downloadPath));
					// The remote URL is built from the current asset URL with the data version
					// inserted and the same Pack renaming.
					command.path = GetHttpUrl(command.management) + command.path + platoformName + ".unity3d";

					if (Ixrelin.App.Api.IsAssetbundleHash() && command.path.Contains("/Pack/")) {
						command.path = command.path.Replace(".unity3d", ".pack");
					}


					// ダウンロードしたファイルをストレージに書き出す
					FileListInfo fileInfo = command.callbacktag as FileListInfo;
					// callbacktag must be a FileListInfo here, because its progress is updated
					// every frame while the download runs.
					System.Collections.IEnumerator enumerator = DownloadFileAsync(command.path, downloadPath);
					while (enumerator.MoveNext())
					{
						fileInfo.download_progress = downloadProgress;
						yield return null;
					}


					// On failure the file info is marked unsuccessful, with storage_error set for
					// a full disk. The read happens before ClearDownloadInfo wipes the reason.
					if(IsDownloadSuccess() == false){
						fileInfo.success = false;
						fileInfo.storage_error = GetDownloadFailedReason() == DownloadFailedReason.DiskFull ? true : false;
					}
					// Downloading only writes the file. Nothing is registered with the loader in
					// this branch.
					ClearDownloadInfo();
				}
				else if (command.stream)
				{
					// ダウンロードせず streamingAssets から読む
					command.path = streamingPath + command.path + platoformName + ".unity3d";
					
					// Streaming-asset bundles are read through WWW without copying them into the
					// data folder.
					using (WWW www = new WWW (command.path)) {
						yield return www;
						while(!www.isDone)
						{
							yield return null;
						}
						AssetBundle bundle = www.assetBundle;
						
						yield return null;
						
						// A null bundle or one without a main asset registers nothing and skips
						// the callback.
						Object obj = (bundle != null) ? bundle.mainAsset : null;
						
						if (obj != null)
						{
							if (command.resident)
							{
								// 常駐扱いで登録
								loader.addResource(command.name, command.path, bundle, obj);
								bundle.StripStreamData();
							}
							else
							{
								loader.addResource(command.name, command.path, bundle, obj);
								bundle.StripStreamData();
							}

							if (command.callback != null)
							{
								command.callback(command.name, obj, command.callbacktag);
							}	
						}
					}
				}
				else if(command.binary != null)
				{
					
					// Memory bundles are decrypted first and then loaded synchronously.
					command.binary = Ixrelin.App.Api.Decrypt(command.binary);
					AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate(command.binary);
					Object obj = (bundle != null) ? bundle.mainAsset : null;
					
					if (obj != null)
					{
						if (command.resident)
						{
							// 常駐扱いで登録
							loader.addResource(command.name, command.path, bundle, obj);
							bundle.StripStreamData();
						}
						else
						{
							loader.addResource(command.name, command.path, bundle, obj);
							bundle.StripStreamData();
						}
						
						if (command.callback != null)
						{
							command.callback(command.name, obj, command.callbacktag);
						}

						// データシート以外はメインアセットを解放する
						AssetBundleManager.assetBundleInfo bundleInfo = loader.getResource(command.name);
						// Apart from the two data-sheet packs, Unload(true) destroys the loaded
						// objects right after the callback, so the callback must take what it
						// needs before returning.
						if (command.name != "DsPack" && command.name != "DsPackRegion")
						{
							bundleInfo.mainAsset = null;
							bundleInfo.asset.Unload(true);
						}
					
						yield return null;
					}
					
				}
				else
				{
					// A missing path is replaced with "error", which leads to a file that does not
					// exist.
					if (command.path == null || command.path.Length == 0)
					{
						// 引数が不完全
						command.path = "error";
					}
					
					if (Ixrelin.App.Api.IsAssetbundleHash()) {
						// In hash mode the path becomes its digest with a slash after the second
						// character, so a digest "ab12…" gives "Hash/ab/12…".
						command.path = "Hash/" + Ixrelin.App.Api.GetMd5FromString( command.path ).Insert(2,"/");
					}
					
					// アセットバンドルから読む
					command.path = dataPath + command.path + platoformName + ".unity3d";
					
					bool asset_exist = false;
					if(File.Exists(command.path)){
						asset_exist = true;
					}
					
					if(asset_exist){

						AssetBundle bundle = null;
						
						// blockload is cleared just before the test, so the asynchronous WWW path
						// is the one taken.
						command.blockload = false;
						if(command.blockload) {
							// 同期ロード
							bundle = AssetBundle.CreateFromFile(command.path);
							
						}else {
							// 非同期ロード
							using(WWW www = new WWW("file://" + command.path)) {
								
								yield return www;
								
								while(!www.isDone)
								{
									yield return null;
								}
								bundle = www.assetBundle;
								// A file that does not load as a bundle ends the command without
								// registering anything.
								if (bundle == null)
								{
									Ixrelin.App.Api.RemoveTaskId(command.taskid);
									yield break;
								}
							}
						}
						
						yield return null;
						
						Object obj = bundle.mainAsset;
						
						if (obj != null)
						{
							if (command.resident)
							{
								// 常駐扱いで登録
								loader.addResource(command.name, command.path, bundle, obj);
								bundle.StripStreamData();
							}
							else
							{
								loader.addResource(command.name, command.path, bundle, obj);
								bundle.StripStreamData();
							}

							if (command.callback != null)
							{
								command.callback(command.name, obj, command.callbacktag);
							}			
							
							// Sound bundles have their main asset unloaded after the callback, the
							// same way memory bundles are.
							if(command.type == AssetBundleManager.AssetBundleType.AssetBundleType_Sound)
							{
								AssetBundleManager.assetBundleInfo bundleInfo = loader.getResource(command.name);
								
								bundleInfo.mainAsset = null;
								bundleInfo.asset.Unload(true);
							}
						}
					}
				}
			}
		}
		else
		{
			// 解放
			if (loader.checkReference(command.name) == 1)
			{
				// When this release drops the last reference, the callback gets the main asset as
				// a GameObject before removal. For other asset types that cast gives null.
				if (command.callback != null)
				{
					command.callback(command.name, loader.getResource(command.name).mainAsset as GameObject, command.callbacktag);
				}
			}
			
			// 解放
			loader.removeResource(command.name);
		}
		
		
		// Also reached when a local bundle file is missing. The command then ends with nothing
		// loaded and no callback.
		Ixrelin.App.Api.RemoveTaskId(command.taskid);
	}

	private void DismissingPostVideoViewCallback(string message)
	{
		// Hands the message straight to the Lobi API's handler.
		Ixrelin.Lobi.Api.DismissingPostVideoViewCallback(message);
	}
}
