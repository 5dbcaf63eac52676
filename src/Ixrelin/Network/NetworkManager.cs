/*
 * Runs the client side of all server traffic as a singleton. It downloads server info and a device
 * table, keeps an encrypted local account file, logs in, and sends game, party, ranking, social,
 * purchase and notification requests. Most exec* methods are coroutines that check the shared
 * session-error and no-account flags through Api, then run a blocking client call on a thread-pool
 * task. They yield one frame at a time until the task completes, then turn any exception into a
 * numbered session error and reset the client session. CreateIxrelinClient builds every
 * main-server client from static host, port and encryption fields that only SetupIxrelinClient
 * sets, so Login or Register must run before any other request. The exec*Coordinate methods queue
 * execPrepare, the data downloads, the requested commands, purchase recovery and notification
 * setup, wait at least 0.8 seconds, show an error box, and queue the whole batch again on retry.
 */
using UnityEngine;
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.IO;
using Ixrelin;
using Ixrelin.Db;
using Ixrelin.App;
using Ixrelin.Zone;
using Ixrelin.Script;
using Ixrelin.Gui;
using Ixrelin.Common;
using Ixrelin.Debug;
using Ixrelin.ScriptApi;
using Ixrelin.Battle;
using Ixrelin.Party;
using Ixrelin.DataSheet;

namespace Ixrelin.Network
{
    public class NetworkManager : IManager
    {        
        #region Field

        /// <summary>
        /// Starting value of the counter that execCommand advances after every command, whether the
        /// command succeeded, failed or got no reply. SaveDataId exposes the current value.
        /// </summary>
        public const uint c_InitSaveDataId = 1;
        /// <summary>
        /// Byte offsets into another account's server save data, used only by BindSocialAccount. A
        /// 32-bit value is read at 8 and another at 44, and a player name starts at 41448.
        /// </summary>
        private const int OFFSET_MAGIC_STONE = 8;
        private const int OFFSET_LEVEL = 44;
        private const int OFFSET_PLAYER_NAME = 41448;
        /// <summary>
        /// The name field holds at most 8 * 5 = 40 bytes. GetPlayerNameFrom stops earlier at the
        /// first zero byte.
        /// </summary>
        private const int PLAYER_NAME_LENGTH = 8 * 5;

        /// <summary>
        /// Single shared instance. The static coroutines read and write its session and save-data
        /// fields, and the worker methods inside Task.Run use it from thread-pool threads.
        /// </summary>
        public static NetworkManager Instance = new NetworkManager();

        /// <summary>
        /// Overwritten by the app_version or app_version_android line of the info file that
        /// execPrepare downloads. The last such line in the file wins.
        /// </summary>
        public string appVersion = "1.0.0";
        /// <summary>
        /// Takes the first data_version value execPrepare sees and keeps it. A later download with
        /// the same value clears forcePatch.
        /// </summary>
        public string dataVersion = string.Empty;
        /// <summary>
        /// Last mdata_version value seen. An empty string means none has been read yet, and
        /// execPrepare treats that as the first download.
        /// </summary>
        public string mdataVersion = string.Empty;
        /// <summary>
        /// Both start true, and execPrepare sets both true again whenever mdata_version changes.
        /// Nothing in this class sets them back to false.
        /// </summary>
        public bool change_datasheet = true;
        public bool change_management = true;
        /// <summary>
        /// Host of the main server, shared by every client that CreateIxrelinClient builds. It is
        /// null until SetupIxrelinClient runs. Register, and Login for a new account, replace it
        /// with the host name the client reports.
        /// </summary>
        public static string hostName = null;
        /// <summary>
        /// Set by execLogin when the login call returns Guid.Empty without throwing.
        /// </summary>
        public bool  sessionNoneAccount = false;
        public bool sessionError = false;
        public int  sessionErrorCode = 0;
        public bool sessionAlwaysError = false;
        public string sessionRestrictedMsg = null;
        public int sessionResult = 0;
        /// <summary>
        /// Session from the last successful Login. execLogin resets it to Guid.Empty on failure,
        /// and the worker methods copy it into each new client before their request.
        /// </summary>
        public Guid  sessionId = Guid.Empty;
        public Guid  userId = Guid.Empty;
        /// <summary>
        /// Advanced only through IncrementSaveDataId.
        /// </summary>
        private uint _savedataId = c_InitSaveDataId;
        /// <summary>
        /// Set by a maintenance=yes line in the info file. execPrepare never sets it back to false.
        /// </summary>
        public bool serverMaintenance = false;
        /// <summary>
        /// force_patch=yes sets both flags. A data_version equal to the stored one clears
        /// forcePatch, and the mdata_version rules clear forcePatch2, so the order of lines in the
        /// file decides the final values.
        /// </summary>
        public bool forcePatch = false;
        public bool forcePatch2 = false;
        /// <summary>
        /// Set by ignore_pack=yes and never cleared here.
        /// </summary>
        public bool ignorePack = false;
        /// <summary>
        /// Set when MainLoop.setupDevice returns false after execConsoleInfo has loaded every
        /// device row.
        /// </summary>
        public bool unsupportDevice = false;
        public int serverProgramVersion = 0;
        public int serverDataVersion = 0;
        /// <summary>
        /// Filled from the lang line only while the list is empty, so later downloads add nothing.
        /// voiceList follows the same rule for the voice line.
        /// </summary>
        public List<LanguageInfo> langList = new List<LanguageInfo>();
        public List<LanguageInfo> voiceList = new List<LanguageInfo>();

        /// <summary>
        /// Backing flag for IsInitStoreService. Only SetInitStoreService changes it, and only to
        /// true.
        /// </summary>
        public bool initStoreService = false;

        public long debugTime;
        /// <summary>
        /// Party server session. ExecPartyCommand logs in to the party server only while this is
        /// Guid.Empty, then keeps the returned id for later party commands.
        /// </summary>
        public Guid partySessionId = Guid.Empty;
        /// <summary>
        /// Cached party server address. CreateHost and FindHost set it to null so that each of them
        /// looks the server up again, while other party commands reuse the cached value.
        /// </summary>
        public IPAddress partyServerAdress = null;

        /// <summary>
        /// Account file path. CreateAccount computes it once, and Register, Login, the
        /// social-account methods and DeleteAccoutDat read it.
        /// </summary>
        private string accountPath = string.Empty;
        public static bool createKey = false;
        /// <summary>
        /// Port and encryption used for every main and party client. Only SetupIxrelinClient sets
        /// them; until then the port is 0 and encryption is on.
        /// </summary>
        private static int serverPort = 0;
        private static bool encryptedNetwork = true;
        /// <summary>
        /// MD5 of the platform's device identifier, stored at the start of execLogin.
        /// </summary>
        public static string deviceId = string.Empty;
        /// <summary>
        /// Set once the local account has been uploaded to the social cloud state, or found equal
        /// to it. execCreateAccount then stops queuing the normal BindSocialAccount step.
        /// </summary>
        public static bool bindSocialAccount = false;

        /// <summary>
        /// Time of the last successful info download. execPrepare does nothing within 10 minutes of
        /// it.
        /// </summary>
        private static DateTime connect_execPrepare_Download = new DateTime(0);
        /// <summary>
        /// Device description strings built by Init. Every Login sends them.
        /// </summary>
        private static string device_name = string.Empty;
        private static string graphics_name = string.Empty;
        private static string opengl_version = string.Empty;
        private static string operating_system = string.Empty;

        /// <summary>
        /// Reused parse targets for party replies. Each UpdateBattle, UpdateSnapBattle or
        /// SnapBattle reply re-Inits the same objects, so a result handed out earlier is
        /// overwritten by the next battle reply.
        /// </summary>
        private static PartyCommonSaveData s_pcsd = new PartyCommonSaveData();
        private static PartySaveData s_pad = new PartySaveData();
        /// <summary>
        /// Two header buffers used in turn, chosen by s_shsd_index. The header handed out by one
        /// host command stays intact while the next host command fills the other buffer.
        /// </summary>
        private static PartyHeaderSaveData s_phsd1 = new PartyHeaderSaveData();
        private static PartyHeaderSaveData s_phsd2 = new PartyHeaderSaveData();
        private static int s_shsd_index = 0;

        /// <summary>
        /// Per-request time stamps that throttle repeated calls. clearSocialTime resets the weekly,
        /// event and the two short-interval player stamps to DateTime(0).
        /// </summary>
        private static DateTime connect_execListPlayers = new DateTime(0);
        private static DateTime connect_execListPlayersTemp = new DateTime(0);
        private static DateTime connect_execFindPlayer = new DateTime(0);
        private static DateTime connect_execFindPlayerTemp = new DateTime(0);
        /// <summary>
        /// Best trial score so far. execWeeklyRanking keeps the larger of this value and the
        /// current score.
        /// </summary>
        private static int g_TrialBestScore = 0;
        private static DateTime connect_execWeeklyRanking = new DateTime(0);
        private static DateTime connect_execEventRanking = new DateTime(0);
        /// <summary>
        /// Purchase data strings already sent to the server, used as a set. execPurchases skips any
        /// store entry found here.
        /// </summary>
        public static Dictionary<string, string> purchase_hash = new Dictionary<string, string>();
        private static DateTime connect_execPurchases_Download = new DateTime(0);
        /// <summary>
        /// Social id captured by AddBindAccountAsyncCommand when BindAccount is queued. It is null
        /// when social sign-in is not active, and then BindAccount sends nothing.
        /// </summary>
        private static string socialId = null;
        private static DateTime connect_execInitRemoteNotification = new DateTime(0);

        public string Name()
        {
            return "NetworkManager";
        }

        /// <summary>
        /// execCommand calls this once at its end, after success, error or a null reply alike. The
        /// uint wraps to 0 after 4294967295.
        /// </summary>
        public void IncrementSaveDataId()
        {
            _savedataId++;
        }

        public uint SaveDataId
        {
            get
            {
                return _savedataId;
            }
        }

        /// <summary>
        /// Last reply from ExecCommand. It is set on a worker thread and read by execCommand only
        /// after the task has completed. Commands without a reply store null here, which replaces
        /// the previous bytes.
        /// </summary>
        private byte[] _savedata;
        public byte[] SaveData
        {
            get
            {
                return _savedata;
            }
        }

        private void SetSaveData(byte[] savedata)
        {
            _savedata = savedata;
        }

        /// <summary>
        /// Reply of the warehouse request, set on the worker thread by ExecWareHouse and applied by
        /// execWareHouse.
        /// </summary>
        private byte[] _ware_house_savedata;
        public byte[] WareHouseSaveData
        {
            get
            {
                return _ware_house_savedata;
            }
        }

        private void SetWareHouseSaveData(byte[] savedata)
        {
            _ware_house_savedata = savedata;
        }

        /// <summary>
        /// Reply of the party item request, set on the worker thread by ExecPartyItem and applied
        /// by execPartyItem.
        /// </summary>
        private byte[] _party_item_savedata;
        public byte[] PartyItemSaveData
        {
            get
            {
                return _party_item_savedata;
            }
        }

        private void SetPartyItemSaveData(byte[] savedata)
        {
            _party_item_savedata = savedata;
        }
        #endregion

        #region Implementation of NetworkManager

        public enum DebugCommand
        {
            PositionChange = 0,
            TimeOffset = 1,
            EndlessStamina = 2,
            ReceiveSaveData = 3,
            NewEncount = 4,
            MaxCardFolder = 5,
            HasCardMax = 6,
            ClearTemporarySavedata = 7,
            VisibleGadgetRoute = 8,
            HasJobCardMax = 9,
            EntryBonusRegion = 10,
            AddConditionRouteLock = 11,
            AddDailyMission = 12,
            FullItem = 13,
            HasStoneMax = 14,
            HasPanelMax = 15,
            HasMoneyMax = 16,
            HasFairyMax = 17,
            FairyFriend = 18,
            TermDebug = 19,
            HasTicketMax = 20,
            TelepoEnable = 21,
            CollectionMax = 22,
            DebugClear = 23,
            CardLevelMax = 24,
            StrongestCard = 25,
            OpenRegionDebug = 26,
            ClearRegionDebug = 27,
            UnlockRoute = 28,
            DailyMissionEnable = 29,
            HasClassChangeJobCardMax = 30,
            CardSkillMax = 31,
            IgnoreTutorial = 32,
            RewardChecker = 33,
            ReleaseDebug = 34,
            StoryFlag = 35,
            StaminaDec = 36,
            ClearGadgetRoute = 37,
            DailyMissionAddItem2_3 = 38,
            AddMagicStone = 39,
            RemoveTemporarySaveData = 40,
            GachaCheker = 41,
            MaintenanceRegion = 42,
            AddGlobalCounter = 43,
            FixActionSequence = 44,
            PlayerLevel = 45,
            OnePanelMax = 46,
            RewardDropBetter = 47,
            AutoInitialzieForPartyBattleDeck = 48,
            AddMultiLevel = 49,
            HasStampMax = 50,
            FullRewardItem = 51,
            FullRewardCard = 52,
            RewardDropIgnoreCard = 53,

            Etc0 = 999,
        }

        /// <summary>
        /// Outcomes stored through Api.SetSessionResult. OK and NONE share the value 0, so a result
        /// of 0 stands for both.
        /// </summary>
        public enum SessionResultType
        {
            SessionResultType_NONE = 0,
            SessionResultType_OK = SessionResultType_NONE,
            SessionResultType_CANCEL = 1,
            SessionResultType_INPUT_ERROR = 2,
            SessionResultType_EMPTY_ACCOUNT = 3,
            SessionResultType_EXIT_DIFFER_ACCOUNT = 4,
            SessionResultType_TERM_OUT = 5,
            SessionResultType_ERROR = 6,
            SessionResultType_INPUT_ERROR2 = 7,
            SessionResultType_SAME_INPUT_ERROR = 8,
            SessionResultType_INVITE_ERROR = 9,
            SessionResultType_ITEM_FULL = 10,
        }

        /// <summary>
        /// One entry of the lang or voice line in the info file. For an item written x:y, omit
        /// holds y; for a bare x it holds x.
        /// </summary>
        public struct LanguageInfo
        {
            public string omit;
        }

        /// <summary>
        /// Typed command form. ExecCommand tests for it before it treats its argument as a command
        /// string.
        /// </summary>
        private class ArgumentCommand
        {
            public string command;
            public DebugCommand debugCommand;
            public uint arg0;
            public uint arg1;
            public uint arg2;
            public uint arg3;
            public string args0;
            public string args1;
            public string args2;
            public string args3;
        }

        /// <summary>
        /// Arguments for execListPlayers. The command chooses following, followers or the general
        /// player list; offset and count page the first two.
        /// </summary>
        public class ListPlayersParams
        {
            public string command;
            public uint offset;
            public uint count;

            /// <summary>
            /// Defaults to the whole list: offset 0 and count 0xffffffff, the largest uint.
            /// </summary>
            public ListPlayersParams(string cmd)
            {
                command = cmd;
                offset = 0;
                count = 0xffffffff;
            }

            public ListPlayersParams(string cmd, uint off, uint n)
            {
                command = cmd;
                offset = off;
                count = n;
            }
        }

        /// <summary>
        /// One callback and its own tag, queued by execOriginalCommandCoordinate.
        /// </summary>
        public class OriginalCommandArg
        {
            public AsyncCommandManager.AsyncCommandCallBack callback;
            public object tag;

            public OriginalCommandArg(AsyncCommandManager.AsyncCommandCallBack cb, object arg = null)
            {
                callback = cb;
                tag = arg;
            }
        }

        /// <summary>
        /// Carries the callback that execTaskCoordinate_ queues; the callback itself receives a
        /// null tag.
        /// </summary>
        public class execTaskCoordinateObject
        {
            public AsyncCommandManager.AsyncCommandCallBack callback;
        }

        public uint execDebugCommand(DebugCommand command, uint arg0, uint arg1, uint arg2, uint arg3, string args0, string args1, string args2, string args3)
        {
			return 0;
        }

        public uint execDebugTime(long time)
        {
			return 0;
        }

        /// <summary>
        /// Builds the device strings once and passes them to IxrelinClient; Login sends the same
        /// strings. Height is written before width, so a 1080-wide, 1920-high screen gives a model
        /// name ending in _1920x1080.
        /// </summary>
        public void Init()
        {
            device_name = SystemInfo.deviceModel + "_" + Screen.height + "x" + Screen.width;
            graphics_name = SystemInfo.graphicsDeviceName;
            opengl_version = SystemInfo.graphicsDeviceVersion;
            operating_system = SystemInfo.operatingSystem;
            IxrelinClient.SetDeviceInfo(device_name, graphics_name, opengl_version, operating_system);
        }

        public void Final()
        {
        }

        public void CreateAccount()
        {
            // 何かの間違いで参照されても良いように、不正な参照によってゲームがクラッシュしたりしないようにしたい。
            if (accountPath == string.Empty)
            {
				// The path is computed only on the first call. Later calls keep that value even if
				// the game server or staging mode changes afterwards.
				accountPath = (string)GetAccountPath().Clone();
            }
        }

        public void Update()
        {
        }

        public void UpdateEnd()
        {
        }

        public void LateUpdate()
        {
        }

        public void LateUpdateEnd()
        {
        }

        public bool IsInitStoreService()
        {
            return initStoreService;
        }

        public void SetInitStoreService()
        {
            initStoreService = true;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Reloads the AES key and IV from Api. Otherwise the static fields keep the values read
        /// when the class was first initialized.
        /// </summary>
        public static void refrashAccountKey()
        {
            accountKey = System.Text.Encoding.UTF8.GetBytes(Ixrelin.App.Api.AesKey);
            accountIV = System.Text.Encoding.UTF8.GetBytes(Ixrelin.App.Api.AesIV);
        }

        /// <summary>
        /// Downloads the device table once per run, parses each row into ConsoleInfo, then asks
        /// MainLoop to set the device up. It returns at once when the table is already set up or a
        /// session error is pending. A failed download sets session error code 9 and stops before
        /// any row is added.
        /// </summary>
        public static IEnumerator execConsoleInfo(object tag)
        {
            if (ConsoleInfo.IsSetuped())
            {
                yield break;
            }

            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            
            // Every area except JP gets the _WW suffix on the file name.
            string path = Ixrelin.App.Api.GetInfoUrl() + "mobius_console" + (Ixrelin.App.Api.GetArea() == "JP" ? string.Empty : "_WW") + ".txt";
            IEnumerator download = MainLoop.DownloadByteAsync(path, true);
            // Steps the download enumerator by hand, one frame per step, so this coroutine keeps
            // control while the bytes arrive.
            while (download.MoveNext())
            {
                yield return null;
            }

            if (!MainLoop.IsDownloadSuccess())
            {
                Api.SetSessionErrorCode(9);
                Api.SetSessionError();
                yield break;
            }

            // Decodes as ASCII and splits only on CRLF. The loop starts at row 1, so the first
            // line is never parsed as a device.
            string ixrelinInfo = Encoding.ASCII.GetString(MainLoop.GetDownloadData(), 0, MainLoop.GetDownloadData().Length);
            string[] ixrelinInfolists = ixrelinInfo.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            for (int i = 1; i < ixrelinInfolists.Length; ++i)
            {
                // Defaults for columns a row does not reach. A row with only three cells keeps
                // quality none, target none, resolution 1.0 and the other preset values.
                ConsoleInfo info = new ConsoleInfo();

                info.device = "unknown";
                info.match = string.Empty;
                info.match_value = string.Empty;
                info.quality = "none";
                info.target = "none";
                info.shader = string.Empty;
                info.resolution = 1.0f;
                info.glare = true;
                info.DepthOfField = true;
                info.Vignette = true;
                info.shadow = true;
                info.shadow_resolution = 0.5f;
                info.antialias = true;
                info.corr = true;
                info.vertical_resolution = 999999;

                // Cells are comma-separated, with tabs stripped. Each field has a fixed cell
                // position, so inserting a column shifts every field after it.
                string[] items = ixrelinInfolists[i].Split(',');
                for (int j = 0; j < items.Length; ++j)
                {
                    items[j] = items[j].Replace("\t", string.Empty);
                }

                // index walks the fixed column order. Each block reads its cell only if the row is
                // long enough, and advances index even when the row is shorter.
                int index = 0;

                if (items.Length > index)
                {
                    info.device = items[index];
                }
                ++index;

                if (items.Length > index && items[index] != string.Empty)
                {
                    info.match = items[index];
                    // Turns placeholders into named regex groups. (*1), (*2) and (*3) capture
                    // digits into value1, value2 and value3, and (*-1), (*-2), (*-3) capture any
                    // text. For example Model(*1) becomes Model(?<value1>\d+).
                    info.match = info.match.Replace("(*1)", "(?<value1>\\d+)");
                    info.match = info.match.Replace("(*-1)", "(?<value1>.+)");
                    info.match = info.match.Replace("(*2)", "(?<value2>\\d+)");
                    info.match = info.match.Replace("(*-2)", "(?<value2>.+)");
                    info.match = info.match.Replace("(*3)", "(?<value3>\\d+)");
                    info.match = info.match.Replace("(*-3)", "(?<value3>.+)");
                }
                ++index;

                if (items.Length > index && items[index] != string.Empty)
                {
                    info.match_value = items[index];
                }
                ++index;

                if (items.Length > index && items[index] != string.Empty)
                {
                    info.quality = items[index];
                }
                ++index;

                if (items.Length > index)
                {
                    info.target = items[index];
                }
                ++index;

                if (items.Length > index)
                {
                    info.shader = items[index];
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 0;
                    // int.TryParse writes 0 on failure, so a non-numeric cell reads as false. Only
                    // the exact value 1 turns the flag on.
                    int.TryParse(items[index], out value);
                    info.EcoMode = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 0;
                    int.TryParse(items[index], out value);
                    info.dlight = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    // Parsed with the invariant culture, so a dot is always the decimal point. A
                    // cell that exists but does not parse leaves 0 in info.resolution, not the 1.0
                    // default.
                    float.TryParse(items[index], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out info.resolution);
                }
                ++index;

                if (items.Length > index)
                {
                    // The starting 1 does not survive a failed parse, because TryParse resets
                    // value to 0. An empty cell turns this flag off, while a row that ends before
                    // this cell keeps the default true.
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.DepthOfField = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.Vignette = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.glare = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.shadow = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    float.TryParse(items[index], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out info.shadow_resolution);
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.antialias = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.corr = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.proof = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.fog = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.dibu = (value == 1) ? true : false;
                }
                ++index;

                // Cells 19, 20 and 21 are skipped, so vertical_resolution is read from cell 22.
                ++index;
                ++index;
                ++index;

                if (items.Length > index)
                {
                    // A cell that exists but is not a number sets 0 here, replacing the 999999
                    // default.
                    int.TryParse(items[index], out info.vertical_resolution);
                }
                ++index;

                // Cells 23 to 33 repeat the graphics settings as a second set: resolution2, the
                // Alt flags and the fields ending in 2.
                if (items.Length > index)
                {
                    float.TryParse(items[index], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out info.resolution2);
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.AltDepthOfField = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.AltVignette = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.glare2 = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.shadow2 = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    float.TryParse(items[index], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out info.shadow_resolution2);
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.antialias2 = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.corr2 = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.proof2 = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.fog2 = (value == 1) ? true : false;
                }
                ++index;

                if (items.Length > index)
                {
                    int value = 1;
                    int.TryParse(items[index], out value);
                    info.dibu2 = (value == 1) ? true : false;
                }
                ++index;

                // Cells 34 to 36 are skipped; index is not read again after this.
                ++index;
                ++index;
                ++index;

                // Rows are registered in file order, one entry per line after the first.
                ConsoleInfo.AddConsoleInfo(
                    info.device,
                    info.match,
                    info.match_value,
                    info.quality,
                    info.target,
                    info.shader,
                    info.EcoMode,
                    info.dlight,
                    info.resolution,
                    info.DepthOfField,
                    info.Vignette,
                    info.glare,
                    info.shadow,
                    info.shadow_resolution,
                    info.antialias,
                    info.corr,
                    info.proof,
                    info.fog,
                    info.dibu,
                    info.vertical_resolution,
                    info.resolution2,
                    info.AltDepthOfField,
                    info.AltVignette,
                    info.glare2,
                    info.shadow2,
                    info.shadow_resolution2,
                    info.antialias2,
                    info.corr2,
                    info.proof2,
                    info.fog2,
                    info.dibu2);
            }

            // Runs only after every row is loaded, so device setup sees the complete table.
            if (!MainLoop.Instance.setupDevice())
            {
                NetworkManager.Instance.unsupportDevice = true;
            }

            yield break;
        }
        /// <summary>
        /// Account file key, read from Api when the type initializes; refrashAccountKey reloads it.
        /// The static IV is used only by the older IV-less file layout.
        /// </summary>
        private static byte[] accountKey = Encoding.UTF8.GetBytes(Ixrelin.App.Api.AesKey);
        private static byte[] accountIV = Encoding.UTF8.GetBytes(Ixrelin.App.Api.AesIV);

        /// <summary>
        /// Reads the current account file layout: a 16-byte random IV, then AES-128-CBC ciphertext
        /// of 80 plain bytes (two GUIDs and a 48-byte host field). PKCS7 pads those 80 bytes to 96,
        /// so a current file is 16 + 96 = 112 bytes.
        /// </summary>
        private static AccountData ReadAccountData(string ph)
        {
            byte[] accountDataBytes = File.ReadAllBytes(ph);
            // Files of at most 96 bytes cannot be the 112-byte current layout. They return null,
            // and every caller then reads them with ReadOldAccountData.
            if (accountDataBytes.Length <= 96)
            {
                return null;
            }
           
            int ivLength = 16;
            RijndaelManaged encryption = new RijndaelManaged();

            byte[] iv = new byte[ivLength];
            Buffer.BlockCopy(accountDataBytes, 0, iv, 0, ivLength);

            encryption.BlockSize = 128;
            encryption.KeySize = 128;
            encryption.Key = accountKey;
            encryption.IV = iv;
            encryption.Mode = CipherMode.CBC;
            encryption.Padding = PaddingMode.PKCS7;

            // AESで復号化
            byte[] decryptedBytes = encryption.CreateDecryptor().TransformFinalBlock(accountDataBytes, ivLength, accountDataBytes.Length - ivLength);

            // Bytes 0-15 are the user id and bytes 16-31 the password, each rebuilt with the Guid
            // byte-array constructor. This matches the ToByteArray calls in WriteAccountData.
            var userid_buf = new byte[16];
            Buffer.BlockCopy(decryptedBytes, 0, userid_buf, 0, 16);
            Guid userid = new Guid(userid_buf);
            var password_buf = new byte[16];
            Buffer.BlockCopy(decryptedBytes, 16, password_buf, 0, 16);
            Guid password = new Guid(password_buf);

            string hostname = null;
            if (decryptedBytes.Length > 32)
            {
                // The host name starts at byte 32 and ends at the first zero byte, at most 48
                // bytes. With the 80-byte plain block, 80 - 32 = 48, so the cap and the block end
                // agree.
                int max_str_len = decryptedBytes.Length - 32;
                if (max_str_len > 24 * 2)
                {
                    max_str_len = 24 * 2;
                }

				int str_len = 0;
				for (int i = 0; i < max_str_len; ++i)
				{
					if (decryptedBytes[32 + i] == 0)
					{
						break;
					}
					
					++str_len;
				}
                hostname = Encoding.UTF8.GetString(decryptedBytes, 32, str_len);
            }

            return new AccountData() { userid = userid, password = password, hostname = hostname };
        } 

        /// <summary>
        /// Reads the older layout: there is no IV prefix, and the whole file is decrypted with the
        /// constant accountIV. After decryption the layout is the same as in ReadAccountData.
        /// </summary>
        private static AccountData ReadOldAccountData(string ph)
        {
            byte[] accountDataBytes = File.ReadAllBytes(ph);

            RijndaelManaged encryption = new RijndaelManaged();

            encryption.BlockSize = 128;
            encryption.KeySize = 128;
            encryption.Key = accountKey;
            encryption.IV = accountIV;
            encryption.Mode = CipherMode.CBC;
            encryption.Padding = PaddingMode.PKCS7;

            // AESで復号化
            byte[] decryptedBytes = encryption.CreateDecryptor().TransformFinalBlock(accountDataBytes, 0, accountDataBytes.Length);

            var userid_buf = new byte[16];
            Buffer.BlockCopy(decryptedBytes, 0, userid_buf, 0, 16);
            Guid userid = new Guid(userid_buf);
            var password_buf = new byte[16];
            Buffer.BlockCopy(decryptedBytes, 16, password_buf, 0, 16);
            Guid password = new Guid(password_buf);

            string hostname = null;
            if (decryptedBytes.Length > 32)
            {
                int max_str_len = decryptedBytes.Length - 32;
                if (max_str_len > 24 * 2)
                {
                    max_str_len = 24 * 2;
                }

                int str_len = 0;
                for (int i = 0; i < max_str_len; ++i)
                {
                    if (decryptedBytes[32 + i] == 0)
                    {
                        break;
                    }

                    ++str_len;
                }
                hostname = Encoding.UTF8.GetString(decryptedBytes, 32, str_len);
            }

            return new AccountData() { userid = userid, password = password, hostname = hostname };
        }

        /// <summary>
        /// Downloads the area's info file of key=value lines and applies version, maintenance,
        /// patch and language settings to Instance. It returns at once within 10 minutes of the
        /// last successful download. A failed download sets session error code 10 and leaves the
        /// time stamp unchanged, so the next call tries again.
        /// </summary>
        public static IEnumerator execPrepare(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            bool setupLang = false;

            DateTime dateTime = Ixrelin.Db.Api.GetLocalDate();
            // Ticks are 100 ns, so dividing by 10000 gives milliseconds, and 600000 ms is 10
            // minutes. A call 4 minutes after the last download sees 240000 and returns.
            if (Math.Abs((int)((dateTime.Ticks - connect_execPrepare_Download.Ticks) / 10000)) < 600000)
            {
                yield break;
            }

            string path = Ixrelin.App.Api.GetInfoUrl() + "mobius_info_" + Ixrelin.App.Api.GetArea() + ".txt";
            IEnumerator download = MainLoop.DownloadByteAsync(path, true);
            while (download.MoveNext())
            {
                yield return null;
            }

            if (!MainLoop.IsDownloadSuccess())
            {
                Api.SetSessionErrorCode(10);
                Api.SetSessionError();
            }
            else
            {
                string ixrelinInfo = Encoding.ASCII.GetString(MainLoop.GetDownloadData(), 0, MainLoop.GetDownloadData().Length);
                string[] ixrelinInfolists = ixrelinInfo.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                // Set by an ignore_stg_version line. It only affects app_version lines that come
                // after it in the file.
                bool ignore_stg = false;

                for (int i = 0; i < ixrelinInfolists.Length; ++i)
                {
                    // Lines without exactly one '=' are skipped, including any value that itself
                    // contains '='.
                    string[] items = ixrelinInfolists[i].Split('=');
                    if (items.Length == 2)
                    {
                        if (items[0] == "ignore_stg_version")
                        {
                            // Suppresses the staging switch when the client's version value is not
                            // above the listed one. For example, a client equal to the listed
                            // version sets ignore_stg.
                            if (Ixrelin.App.Api.GetVersionValue(Ixrelin.App.Api.GetVersion()) <= Ixrelin.App.Api.GetVersionValue(items[1]))
                            {
                                ignore_stg = true;
                            }
                        }
                        else
                        if (items[0] == "app_version")
                        {
                            NetworkManager.Instance.appVersion = items[1];
                            // On the master server, a client newer than the published app version
                            // switches to staging. The switch is skipped when ignore_stg is set or
                            // the info URL already contains stg.; after it, execPrepare runs again
                            // and this pass stops without reading the remaining lines.
                            if (Ixrelin.App.Api.IsMasterServer() && !ignore_stg && (Ixrelin.App.Api.GetVersionValue(Ixrelin.App.Api.GetVersion()) > Ixrelin.App.Api.GetVersionValue(NetworkManager.Instance.appVersion)) && !Ixrelin.App.Api.GetInfoUrl().Contains("stg."))
                            {
                                Ixrelin.App.Api.ChangeStgMode();
                                // The nested call is stepped frame by frame inside this coroutine.
                                // This pass has not written a download stamp yet, so the nested
                                // call measures from the same last-download time.
                                IEnumerator retry = execPrepare(tag);
                                while (retry.MoveNext())
                                {
                                    yield return null;
                                }
                                yield break;
                            }
                        }
                        // Same rule for the Android key. This if starts a second else-if chain, so
                        // every line, app_version lines included, is also tested against the keys
                        // below.
                        if (items[0] == "app_version_android")
                        {
                            NetworkManager.Instance.appVersion = items[1];
                            if (Ixrelin.App.Api.IsMasterServer() && !ignore_stg && (Ixrelin.App.Api.GetVersionValue(Ixrelin.App.Api.GetVersion()) > Ixrelin.App.Api.GetVersionValue(NetworkManager.Instance.appVersion)) && !Ixrelin.App.Api.GetInfoUrl().Contains("stg."))
                            {
                                Ixrelin.App.Api.ChangeStgMode();
                                IEnumerator retry = execPrepare(tag);
                                while (retry.MoveNext())
                                {
                                    yield return null;
                                }
                                yield break;
                            }
                        }
                        else
                        if (items[0] == "maintenance")
                        {
                            if (items[1] == "yes") NetworkManager.Instance.serverMaintenance = true;
                        }
                        else
                        if (items[0] == "force_patch")
                        {
                            if (items[1] == "yes")
                            {
                                NetworkManager.Instance.forcePatch = true;
                                NetworkManager.Instance.forcePatch2 = true;
                            }
                        }
                        else
                        if (items[0] == "ignore_pack")
                        {
                            if (items[1] == "yes") NetworkManager.Instance.ignorePack = true;
                        }
                        else if (items[0] == "data_version")
                        {
                            // The first data_version seen becomes the stored one. forcePatch is
                            // then cleared whenever the file's value equals it, so force_patch
                            // only survives a data version change.
                            if (NetworkManager.Instance.dataVersion == string.Empty)
                            {
                                NetworkManager.Instance.dataVersion = items[1];
                            }

                            if (NetworkManager.Instance.dataVersion == items[1])
                            {
                                NetworkManager.Instance.forcePatch = false;
                            }
                        }
                        else
                        if (items[0] == "mdata_version")
                        {
                            // Worked case: stored empty and file 12 clears forcePatch2, sets both
                            // change flags and stores 12. A later 12 clears forcePatch2 again. A
                            // later 13 sets both flags and leaves forcePatch2 as force_patch left
                            // it.
                            if (NetworkManager.Instance.mdataVersion != items[1])
                            {
                                if (NetworkManager.Instance.mdataVersion == string.Empty)
                                {
                                    NetworkManager.Instance.forcePatch2 = false;
                                }

                                NetworkManager.Instance.change_datasheet = true;
                                NetworkManager.Instance.change_management = true;
                                NetworkManager.Instance.mdataVersion = items[1];
                            }
                            else
                            {
                                NetworkManager.Instance.forcePatch2 = false;
                            }
                        }
                        else
                        if (items[0] == "lang")
                        {
                            // Items are comma-separated. For x:y only y is kept, a bare x is kept
                            // whole, and items with two or more colons are dropped.
                            if (NetworkManager.Instance.langList.Count == 0)
                            {
                                setupLang = true;
                                string[] lang = items[1].Split(',');
                                for (int j = 0; j < lang.Length; ++j)
                                {
                                    string[] data = lang[j].Split(':');
                                    if (data.Length == 1)
                                    {
                                        LanguageInfo info = new LanguageInfo();
                                        info.omit = data[0];
                                        NetworkManager.Instance.langList.Add(info);
                                    }
                                    else
                                    if (data.Length == 2)
                                    {
                                        LanguageInfo info = new LanguageInfo();
                                        info.omit = data[1];
                                        NetworkManager.Instance.langList.Add(info);
                                    }
                                }
                            }
                        }
                        else
                        if (items[0] == "voice")
                        {
                            if (NetworkManager.Instance.voiceList.Count == 0)
                            {
                                setupLang = true;
                                string[] lang = items[1].Split(',');
                                for (int j = 0; j < lang.Length; ++j)
                                {
                                    string[] data = lang[j].Split(':');
                                    if (data.Length == 1)
                                    {
                                        LanguageInfo info = new LanguageInfo();
                                        info.omit = data[0];
                                        NetworkManager.Instance.voiceList.Add(info);
                                    }
                                    else
                                    if (data.Length == 2)
                                    {
                                        LanguageInfo info = new LanguageInfo();
                                        info.omit = data[1];
                                        NetworkManager.Instance.voiceList.Add(info);
                                    }
                                }
                            }
                        }
                    }
                }
                // Written only on success, so a failed download is retried on the next call.
                connect_execPrepare_Download = Ixrelin.Db.Api.GetLocalDate();
            }
            
            // Clears the shared download state on both the failure and the success path.
            MainLoop.ClearDownloadInfo();

            // Runs only when a lang or voice list was filled in this pass.
            if (setupLang)
            {
                MainLoop.Instance.setupLang();
            }

            yield return null;

        }

        /// <summary>
        /// Builds the account file path. It is account.dat when no game server is set, otherwise
        /// account-&lt;server&gt;.dat with colons turned into dashes, so host:5000 gives
        /// account-host-5000.dat. Staging mode inserts -stg, giving account-stg-host-5000.dat. The
        /// data folder name and its trailing slash in the data path are replaced by this file name,
        /// so the file sits beside that folder.
        /// </summary>
        internal static string GetAccountPath()
        {
            string gameServer = Ixrelin.App.Api.GetGameServer();
            string filename;
            if (string.IsNullOrEmpty(gameServer))
            {
				filename = "account.dat";
            }
            else
            {
				var sb = new StringBuilder();
				sb.Append("account-");
				sb.Append(gameServer.Replace(':', '-'));
				sb.Append(".dat");
				filename = sb.ToString();
            }

			if (IxrelinClientUtil.IsStgMode)
			{
				filename = filename.Replace("account", "account-stg");
			}

            string path = Ixrelin.App.Api.GetDataPath();
            path = path.Replace(Ixrelin.App.Api.GetDataName() + "/", filename);
            return path;
        }

        private static IxrelinClient CreateIxrelinClient()
        {
            // Connections time out after 5000 ms. Host, port and encryption come from the last
            // SetupIxrelinClient call.
            var client = new IxrelinClient(hostName, serverPort, encryptedNetwork) { ConnectTimeout = 5000 };
            return client;
        }

        /// <summary>
        /// このメソッドを呼んだ直後にCreateIxrelinClient()を使う前提で
        /// サーバーに接続するために必要なホスト名とポート番号を設定
        /// </summary>
        private static void SetupIxrelinClient(Guid userid, string hostname)
        {
            string gameServer = Ixrelin.App.Api.GetGameServer();
            bool isEncrypted = Ixrelin.App.Api.IsEncryptNetwork();

            // セーブデータに記録されていたホスト名を使い、指定されていなければ静的に計算する
            hostName = hostname ?? IxrelinClientUtil.GetHostName(gameServer, userid);
            // The port depends on the game server and on whether traffic is encrypted.
            serverPort = IxrelinClientUtil.GetPort(gameServer, isEncrypted);

            // All three statics must be set before CreateIxrelinClient runs, because it reads them
            // without checks.
            encryptedNetwork = isEncrypted;
        }

        private delegate void RegisterFunc();
        /// <summary>
        /// Registers the account on a worker thread. With a file present it registers the stored
        /// credentials and rewrites the file only when the client reports a different host. Without
        /// a file it creates a random user id and password, registers them and then writes a new
        /// file.
        /// </summary>
        private static void Register()
        {
            IxrelinClient client = null;
            Guid userid, password;
            string path = Instance.accountPath;
            if (File.Exists(path) == true)
            {
                var accountData = ReadAccountData(path);
                if (accountData == null)
                {
                    // A null result means the file uses the older IV-less layout.
                    accountData = ReadOldAccountData(path);
                }
                userid = accountData.userid;
                password = accountData.password;

                SetupIxrelinClient(userid, accountData.hostname);
                client = CreateIxrelinClient();

                client.Register(userid, password);
                // A host that differs from the stored one is saved. The rewrite always uses the
                // current layout with a fresh IV, so an older-format file is converted at this
                // point.
                if (hostName != client.HostName)
                {
                    hostName = client.HostName;
                    WriteAccountData(path, userid, password, hostName);
                }
            }
            else
            {
                // Same encryption and layout as WriteAccountData: a random IV prefix, then 80
                // plain bytes of user id, password and zero-padded host name.
                RijndaelManaged encryption = new RijndaelManaged();

                encryption.BlockSize = 128;
                encryption.KeySize = 128;
                encryption.Key = accountKey;
                encryption.Mode = CipherMode.CBC;
                encryption.Padding = PaddingMode.PKCS7;

                encryption.GenerateIV();

                userid = Guid.NewGuid();
                password = Guid.NewGuid();

                SetupIxrelinClient(userid, null);
                client = CreateIxrelinClient();

                client.Register(userid, password);

                hostName = client.HostName;

                // 16 * 2 + 24 * 2 = 80 bytes. A host name longer than 48 UTF-8 bytes does not fit,
                // and Buffer.BlockCopy throws.
                byte[] dataBytes = new byte[16 * 2 + 24 * 2];
                Buffer.BlockCopy(userid.ToByteArray(), 0, dataBytes, 0, 16);
                Buffer.BlockCopy(password.ToByteArray(), 0, dataBytes, 16, 16);

                byte[] hostnametmp = Encoding.UTF8.GetBytes(hostName);
                Buffer.BlockCopy(hostnametmp, 0, dataBytes, 32, hostnametmp.Length);

                byte[] encryptedBytes = encryption.CreateEncryptor().TransformFinalBlock(dataBytes, 0, dataBytes.Length);

                byte[] tmp = new byte[encryption.IV.Length + encryptedBytes.Length];
                Buffer.BlockCopy(encryption.IV, 0, tmp, 0, encryption.IV.Length);
                Buffer.BlockCopy(encryptedBytes, 0, tmp, encryption.IV.Length, encryptedBytes.Length);

                // The file is written only after Register returned without throwing, so a failed
                // registration leaves no file behind.
                System.IO.File.WriteAllBytes(path, tmp);
            }
        }

        /// <summary>
        /// Runs only while the no-account flag is set. Success clears that flag; any exception
        /// becomes session error code 11 and a reset of the client session.
        /// </summary>
        public static IEnumerator execRegister(object tag) 
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount() == false)
            {
                yield break;
            }

            // Makes sure accountPath is set before the worker reads it.
            Instance.CreateAccount();

            RegisterFunc registerFunc = Register;

            // Register runs on a thread-pool thread through Task.Run. The coroutine checks
            // IsCompleted once per frame so the main loop is never blocked.
            var registerCtx = System.Threading.Tasks.Task.Run(() => registerFunc());
            while (registerCtx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                // GetResult rethrows any exception from the worker thread. That is why the error
                // handling sits around this call and not around Task.Run.
                registerCtx.GetAwaiter().GetResult();

                // Cleared only after Register completed without an exception.
                Api.ClearSessionNoneAccount();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(11);
                Api.SetSessionError();
                
                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        private delegate Guid LoginFunc();
        /// <summary>
        /// Logs in on a worker thread and returns the session id. With no file yet, it writes a new
        /// file with random credentials before the login request, so the file exists even if the
        /// login fails.
        /// </summary>
        private static Guid Login()
        {
            IxrelinClient client = null;
            Guid userid, password;
            string path = Instance.accountPath;
            if (File.Exists(path) == true)
            {
                var accountData = ReadAccountData(path);
                if (accountData == null)
                {
                    accountData = ReadOldAccountData(path);
                }
                userid = accountData.userid;
                password = accountData.password;

                SetupIxrelinClient(userid, accountData.hostname);
                client = CreateIxrelinClient();
            }
            else 
            {
                userid = Guid.NewGuid();
                password = Guid.NewGuid();

                SetupIxrelinClient(userid, null);
                client = CreateIxrelinClient();
                // HostName is read from the new client before any request and saved in the new
                // file.
                hostName = client.HostName;

                WriteAccountData(path, userid, password, hostName);
            }

            // Sends the device strings from Init with the credentials.
            return client.Login(userid, password, device_name, graphics_name, opengl_version, operating_system);
		}

        /// <summary>
        /// Logs in unless the no-account flag is set, then stores the session and user id. An empty
        /// session marks the account as absent. An exception clears the session and sets error code
        /// 12, and a Restricted server code also keeps the server's message.
        /// </summary>
        public static IEnumerator execLogin(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            // Stores the MD5 of the platform's device identifier in the static deviceId.
            deviceId = Ixrelin.App.Api.GetMd5FromString(SystemInfo.deviceUniqueIdentifier);

            Instance.CreateAccount();

            LoginFunc loginFunc = Login;

            var loginCtx = System.Threading.Tasks.Task.Run(() => loginFunc());
            while (loginCtx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                Instance.sessionId = loginCtx.GetAwaiter().GetResult();
                Instance.userId = IxrelinClient.GetUserId();

                // Guid.Empty without an exception is treated as no account on the server.
                if (Instance.sessionId == Guid.Empty)
                {
                    Instance.sessionNoneAccount = true;
                }
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Instance.sessionId = Guid.Empty;
                
                Api.SetSessionErrorCode(12);
                Api.SetSessionError();
                
                IxrelinClient.ResetSession();

            	// Only an IxrelinServerException with code Restricted yields a user message. Other
            	// errors leave sessionRestrictedMsg as it was.
            	var serverError = e as IxrelinServerException;
                if (serverError != null && serverError.Code == ErrorCode.Restricted)
                {
                    Instance.sessionRestrictedMsg = serverError.Message;
                }
            }

            yield return null;
        }

        /// <summary>
        /// Deletes the local account file if it exists. The next Login then creates a new random
        /// account and file.
        /// </summary>
        public static void DeleteAccoutDat()
        {
            string path = Instance.accountPath;
            if (File.Exists(path) == true)
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// In/out argument for execPartyCommand. command is the input; battle_arg is filled for
        /// battle commands; savedata holds the raw reply; phsd, pcsd, psd or fpil with phsds hold
        /// the parsed result, depending on the command.
        /// </summary>
        public class ExecPartyCommandArg
        {
            public string command;
            public byte[] savedata;
            public PartyHeaderSaveData phsd;
            public PartyCommonSaveData pcsd;
            public PartySaveData psd;
            public FindPartyIdList fpil;
            /// <summary>
            /// FindHost fills one slot per listed party, so a reply may list at most six parties.
            /// </summary>
            public PartyHeaderSaveData[] phsds = new PartyHeaderSaveData[6];
            public uint[] battle_arg;
        }

        delegate void ExecPartyCommandFunc(object arg);
        /// <summary>
        /// Runs one party request on a worker thread and stores the reply bytes in the argument's
        /// savedata.
        /// </summary>
        private static void ExecPartyCommand(object arg) 
        {
            ExecPartyCommandArg pdgad = arg as ExecPartyCommandArg;

            // FindHost with no party id is a search on the main server, using the find filters. It
            // does not touch the party server or its session.
            if (pdgad.command == "FindHost" && PartyManager.Instance.connect_party_id == 0)
            {
                Instance.partyServerAdress = null;

                IxrelinClient findServer = CreateIxrelinClient();
                findServer.SessionId = Instance.sessionId;
                pdgad.savedata = findServer.FindHost(
                    PartyManager.Instance.connect_find_party_level,
                    PartyManager.Instance.connect_find_party_elem,
                    PartyManager.Instance.connect_my_role,
                    PartyManager.Instance.connect_find_range
                    );
            }
            else
            {
                // CreateHost and FindHost always look the party server up again. The other
                // commands reuse the cached address, or look it up once when none is cached.
                if (pdgad.command == "CreateHost" || pdgad.command == "FindHost")
                {
                    Instance.partyServerAdress = null;
                }

                if (Instance.partyServerAdress == null)
                {
                    IxrelinClient findServer = CreateIxrelinClient();
                    findServer.SessionId = Instance.sessionId;
                    if (pdgad.command == "CreateHost")
                    {
                        // CreateHost uses the address the main server returns from
                        // GetRemoteAddress. Other commands ask for the server that holds
                        // connect_party_id.
                        Instance.partyServerAdress = findServer.GetRemoteAddress();
                    }
                    else
                    {
                        Instance.partyServerAdress = findServer.GetServerAddress(PartyManager.Instance.connect_party_id);
                    }
                }

                // When FindHost resolves to IPAddress.Any, no party connection is made. The reply
                // becomes 1024 zero bytes, which execPartyCommand parses like any FindHost reply.
                if (pdgad.command == "FindHost" && Instance.partyServerAdress != null && Instance.partyServerAdress.ToString() == IPAddress.Any.ToString())
                {
                    pdgad.savedata = new byte[1024];
                }
                else
                {
                    // Party clients use the same port and encryption as the main server, with the
                    // same 5000 ms connect timeout.
                    IxrelinPartyClient client = new IxrelinPartyClient(Instance.partyServerAdress, serverPort, encryptedNetwork);
                    client.ConnectTimeout = 5000;

                    client.SessionId = Instance.partySessionId;
                    // Logs in to the party server only while no party session exists, and keeps
                    // the id for later commands.
                    if (client.SessionId == Guid.Empty)
                    {
                        Instance.partySessionId = client.Login(Ixrelin.Db.Api.GetUserId(), IxrelinClient.GetPassword());
                    }

                    byte[] savedata = null;
                    switch (pdgad.command)
                    {
                        case "CreateHost":
                            // Each of the four role arguments is the slot's role type, with the AI
                            // deck type shifted into bit 4 and up when the slot is an AI slot.
                            // Deck type 3 on an AI slot adds 0x30.
                            pdgad.savedata = client.CreateParty(
                                PartyManager.Instance.connect_quest_id,
                                PartyManager.Instance.connect_low_level,
                                (int)PartyManager.Instance.connect_role_type[0] | (PartyManager.Instance.connect_role_type[0] == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_AI ? (PartyManager.Instance.connect_role_deck_type[0] << 4) : 0),
                                (int)PartyManager.Instance.connect_role_type[1] | (PartyManager.Instance.connect_role_type[1] == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_AI ? (PartyManager.Instance.connect_role_deck_type[1] << 4) : 0),
                                (int)PartyManager.Instance.connect_role_type[2] | (PartyManager.Instance.connect_role_type[2] == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_AI ? (PartyManager.Instance.connect_role_deck_type[2] << 4) : 0),
                                (int)PartyManager.Instance.connect_role_type[3] | (PartyManager.Instance.connect_role_type[3] == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_AI ? (PartyManager.Instance.connect_role_deck_type[3] << 4) : 0),
                                PartyManager.Instance.connect_party_comment
                                );
                            break;
                        case "DeleteHost":
                            pdgad.savedata = client.LeaveParty(
                                PartyManager.Instance.connect_party_id,
                                Ixrelin.Db.Api.GetUserIdData()
                                );
                            break;
                        case "UpdateHost":
                            pdgad.savedata = client.UpdateParty(
                                PartyManager.Instance.connect_party_id,
                                Ixrelin.Db.Api.GetUserIdData(),
                                0,
                                Party.Api.GetStampId()
                                );
                            break;
                        case "FindHost":
                            pdgad.savedata = client.FindParty(
                                PartyManager.Instance.connect_party_id,
                                PartyManager.Instance.connect_my_role
                                );
                            break;
                        case "JoinHost":
                            pdgad.savedata = client.JoinParty(
                                PartyManager.Instance.connect_party_id,
                                PartyManager.Instance.connect_join_party_slot,
                                PartyManager.Instance.connect_my_role
                                );
                            break;
                        case "FixHost":
                            // Sends deck -1 when the ready state was cancelled and not set again;
                            // otherwise it sends the current second deck.
                            pdgad.savedata = client.FixParty(
                                PartyManager.Instance.connect_party_id,
                                Ixrelin.Db.Api.GetUserIdData(),
                                (Party.Api.IsReadyParty() == false && Party.Api.IsReadyCancelParty()) ? -1 : Ixrelin.Db.Api.GetCurrentCardDeck2()
                                );
                            break;
                        case "LeaveHost":
                            pdgad.savedata = client.LeaveParty(
                                PartyManager.Instance.connect_party_id,
                                Ixrelin.Db.Api.GetUserIdData()
                                );
                            break;
                        case "ReadyHost":
                            // ReadyHost reuses UpdateParty with flag 1 and 0xffffffff in the stamp
                            // position. UpdateHost sends 0 and the current stamp id.
                            pdgad.savedata = client.UpdateParty(
                                PartyManager.Instance.connect_party_id,
                                Ixrelin.Db.Api.GetUserIdData(),
                                1,
                                0xffffffff
                                );
                            break;
                        case "UpdateBattle":
                            pdgad.savedata = client.UpdatePartyBattle(
                                pdgad.battle_arg,
                                Ixrelin.Db.Api.GetUserIdData(),
                                Party.Api.GetStampId()
                                );
                            break;
                        case "UpdateSnapBattle":
                            pdgad.savedata = client.UpdateSnapPartyBattle(
                                pdgad.battle_arg,
                                Ixrelin.Db.Api.GetUserIdData(),
                                Party.Api.GetStampId()
                                );
                            break;
                        case "SnapBattle":
                            var snap_data = PartyManager.Instance.snap_data;
                            pdgad.savedata = client.SnapPartyBattle(
                                pdgad.battle_arg,
                                snap_data,
                                Ixrelin.Db.Api.GetUserIdData(),
                                Party.Api.GetStampId()
                                );
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Resumes a stored party at start-up. It asks the party server for party_stock's header
        /// through UpdateHost, then resumes the battle, records the id for a later restart, or
        /// sends ClearAction to drop the party. A stock of 0 means no party, and nothing is sent.
        /// </summary>
        public static IEnumerator initPartyCommand(object tag)
        {
            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            if (DbManager.Instance.party_stock == 0)
            {
                yield break;
            }

            ExecPartyCommandArg arg = new ExecPartyCommandArg();
            arg.command = "UpdateHost";

            Party.Api.SetHostId((int)DbManager.Instance.party_stock);

            IEnumerator iterator = execPartyCommand(arg);
            while (iterator.MoveNext())
            {
                yield return null;
            }

            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            bool cancel_party = false;

            // Each case that cannot resume sets cancel_party: no header, a header not joined, a
            // finished battle, or a party joined in another slot that has not started.
            if (arg.phsd != null && arg.phsd.IsJoinHost() == true)
            {
                if (arg.phsd.commandData.IsFinishBattle())
                {
                    cancel_party = true;
                }
                else if (arg.phsd.GetHostSlot() == arg.phsd.GetJoinHostSlot())
                {
                    // Own host slot: a started party resumes at the server's sequence index. If no
                    // local action sequence exists, the battle step is forced and the index is
                    // then taken from PartyManager's forced value.
                    if (arg.phsd.IsStartHost())
                    {
                        Party.Api.SetCurrentPary(arg.phsd, true);
        				Ixrelin.Db.Api.SetServerSequenceIndex(arg.phsd.commandData.sequenceIndex);
                        if (!Ixrelin.Db.Api.IsExistBattleActionSequence())
                        {
                            Party.Api.SetForceBattleStep(true, arg.phsd, arg.phsd.commandData.sequenceIndex);
                            Ixrelin.Db.Api.SetServerSequenceIndex(PartyManager.Instance.froce_sequenceIndex);
                        }
                    }
                    else
                    {
                        // Not started yet: the id is kept in restart_party_id for a later restart.
                        PartyManager.Instance.restart_party_id = (int)DbManager.Instance.party_stock;
                    }
                }
                else
                {
                    // Joined in a different slot: the party resumes only if the host has started.
                    // The forced-step path here keeps the server's sequence index.
                    if (arg.phsd.IsStartHost())
                    {
                        Party.Api.SetCurrentPary(arg.phsd, true);
                        Ixrelin.Db.Api.SetServerSequenceIndex(arg.phsd.commandData.sequenceIndex);
                        if (!Ixrelin.Db.Api.IsExistBattleActionSequence())
                        {
                            Party.Api.SetForceBattleStep(true, arg.phsd, arg.phsd.commandData.sequenceIndex);
                        }
                    }
                    else
                    {
                        cancel_party = true;
                    }
                }
            }
            else
            {
                cancel_party = true;
            }

            // ClearAction also resets the current party once execCommand applies its reply.
            if (cancel_party)
            {
                iterator = execCommand("ClearAction");
                while (iterator.MoveNext())
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Builds the battle argument array for battle commands, runs ExecPartyCommand on a worker
        /// thread, then parses the reply into shared party structures and clears per-turn send
        /// state. Any earlier session error is cleared first, so a party command always runs unless
        /// the no-account flag is set.
        /// </summary>
        public static IEnumerator execPartyCommand(object tag) 
        {
            Api.ClearSessionError();

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            ExecPartyCommandArg arg_ = tag as ExecPartyCommandArg;
            if (arg_.command == "UpdateBattle")
            {
                // Layout of the 36 values: 0 party id, 1 turn magic, 2 packed command header, 3-8
                // up to two commands of three values each, 10-11 revival or exec key, 12-15 slot
                // HP, 17 exit flag, 19 sequence index, 20-27 two values per slot, 28-35 eight
                // enemy HP values. Unset entries stay 0.
                uint[] arg = new uint[36];
                arg[0] = (uint)PartyManager.Instance.connect_party_id;
                arg[1] = PartyManager.Instance.snap_magic;

                // Commands are sent only when the snapshot's turn magic matches the current
                // command turn. Otherwise arg[2] is 0 and no commands go out.
                if (PartyManager.Instance.current_command != null && PartyManager.Instance.snap_magic == PartyManager.Instance.current_command.turnMagic)
                {
                    int slot = PartyManager.Instance.my_slot;
                    int SendCommandIndex = Party.Api.GetSendCommandIndex(slot);

                    // The pending count is the stock index minus the sent index, capped at 2 so
                    // the commands fit in arg[3..8]; a count of 0 is sent as 128. Stock 7 and sent
                    // 5 gives 2 commands, and stock 9 and sent 5 is capped to 2.
                    PartyManager.Instance.connect_command_count[slot] = PartyManager.Instance.stock_command_index[slot] - SendCommandIndex;
                    if (PartyManager.Instance.connect_command_count[slot] > 2)
                    {
                        PartyManager.Instance.connect_command_count[slot] = 2;
                    }
                    else if (PartyManager.Instance.connect_command_count[slot] == 0)
                    {
                        PartyManager.Instance.connect_command_count[slot] = 128;
                    }

                    // Packs slot, count and start index. Slot 1, count 2 and index 5 give
                    // 0x010205.
                    arg[2] = (uint)((slot << 16) | (PartyManager.Instance.connect_command_count[slot] << 8) | SendCommandIndex);
                    // 128 fails this test. With nothing of its own pending, the slot's header
                    // stays in arg[2] and the loop below looks for an auto-AI slot with pending
                    // commands.
                    if (PartyManager.Instance.connect_command_count[slot] < 15)
                    {
                        for (int i = 0; i < PartyManager.Instance.connect_command_count[slot]; ++i)
                        {
                            arg[3 + (i * 3)] = (uint)PartyManager.Instance.stock_command_type[slot, SendCommandIndex + i];
                            arg[4 + (i * 3)] = (uint)PartyManager.Instance.stock_command_arg1[slot, SendCommandIndex + i];
                            arg[5 + (i * 3)] = (uint)PartyManager.Instance.stock_command_arg2[slot, SendCommandIndex + i];
                        }
                    }
                    else
                    {
                        // Sends the first auto-AI slot that has pending commands, overwriting
                        // arg[2] with that slot's header. Slots with nothing pending are skipped.
                        for (int j = 0; j < 4; ++j)
                        {
                            slot = j;
                            if (!Party.Api.IsAutoAiStatus(j))
                            {
                                continue;
                            }

                            SendCommandIndex = Party.Api.GetSendCommandIndex(slot);

                            PartyManager.Instance.connect_command_count[slot] = PartyManager.Instance.stock_command_index[slot] - SendCommandIndex;
                            if (PartyManager.Instance.connect_command_count[slot] == 0)
                            {
                                continue;
                            }

                            if (PartyManager.Instance.connect_command_count[slot] > 2)
                            {
                                PartyManager.Instance.connect_command_count[slot] = 2;
                            }
                            else if (PartyManager.Instance.connect_command_count[slot] == 0)
                            {
                                PartyManager.Instance.connect_command_count[slot] = 128;
                            }

                            arg[2] = (uint)((slot << 16) | (PartyManager.Instance.connect_command_count[slot] << 8) | SendCommandIndex);
                            if (PartyManager.Instance.connect_command_count[slot] < 15)
                            {
                                for (int i = 0; i < PartyManager.Instance.connect_command_count[slot]; ++i)
                                {
                                    arg[3 + (i * 3)] = (uint)PartyManager.Instance.stock_command_type[slot, (SendCommandIndex + i)];
                                    arg[4 + (i * 3)] = (uint)PartyManager.Instance.stock_command_arg1[slot, (SendCommandIndex + i)];
                                    arg[5 + (i * 3)] = (uint)PartyManager.Instance.stock_command_arg2[slot, (SendCommandIndex + i)];
                                }
                                break;
                            }
                        }
                    }
                }
                else
                {
                    arg[2] = 0;
                }

                // A revival slot takes precedence: arg[10] = 0xffffffff marks it and arg[11] holds
                // the slot. Otherwise a non-zero exec key goes into arg[10]. Both are reset after
                // any reply to a battle command.
                if (PartyManager.Instance.connect_revival_slot >= 0)
                {
                    arg[10] = 0xffffffff;
                    arg[11] = (uint)PartyManager.Instance.connect_revival_slot;
                }
                else if (PartyManager.Instance.connect_exec_key != 0)
                {
                    arg[10] = (uint)PartyManager.Instance.connect_exec_key;
                }

                arg[12] = PartyManager.Instance.send_hp[0];
                arg[13] = PartyManager.Instance.send_hp[1];
                arg[14] = PartyManager.Instance.send_hp[2];
                arg[15] = PartyManager.Instance.send_hp[3];

                arg[17] = (uint)((PartyManager.Instance.exit_battle == true) ? 1 : 0);

                arg[19] = Ixrelin.Db.Api.GetServerSequenceIndex();

                arg[20] = PartyManager.Instance.send_ele[0, 0];
                arg[21] = PartyManager.Instance.send_ele[0, 1];
                arg[22] = PartyManager.Instance.send_ele[1, 0];
                arg[23] = PartyManager.Instance.send_ele[1, 1];
                arg[24] = PartyManager.Instance.send_ele[2, 0];
                arg[25] = PartyManager.Instance.send_ele[2, 1];
                arg[26] = PartyManager.Instance.send_ele[3, 0];
                arg[27] = PartyManager.Instance.send_ele[3, 1];

                arg[28] = PartyManager.Instance.send_e_hp[0];
                arg[29] = PartyManager.Instance.send_e_hp[1];
                arg[30] = PartyManager.Instance.send_e_hp[2];
                arg[31] = PartyManager.Instance.send_e_hp[3];
                arg[32] = PartyManager.Instance.send_e_hp[4];
                arg[33] = PartyManager.Instance.send_e_hp[5];
                arg[34] = PartyManager.Instance.send_e_hp[6];
                arg[35] = PartyManager.Instance.send_e_hp[7];

                arg_.battle_arg = arg;
            }
            else if (arg_.command == "UpdateSnapBattle")
            {
                uint[] arg = new uint[36];
                arg[0] = (uint)PartyManager.Instance.connect_party_id;
                arg[1] = PartyManager.Instance.snap_magic;

                arg[2] = 0;

                if (PartyManager.Instance.connect_revival_slot >= 0)
                {
                    arg[10] = 0xffffffff;
                    arg[11] = (uint)PartyManager.Instance.connect_revival_slot;
                }
                else if (PartyManager.Instance.connect_exec_key != 0)
                {
                    arg[10] = (uint)PartyManager.Instance.connect_exec_key;
                }

                arg[12] = PartyManager.Instance.send_hp[0];
                arg[13] = PartyManager.Instance.send_hp[1];
                arg[14] = PartyManager.Instance.send_hp[2];
                arg[15] = PartyManager.Instance.send_hp[3];

                arg[17] = (uint)((PartyManager.Instance.exit_battle == true) ? 1 : 0);

                arg[19] = Ixrelin.Db.Api.GetServerSequenceIndex();

                arg[20] = PartyManager.Instance.send_ele[0, 0];
                arg[21] = PartyManager.Instance.send_ele[0, 1];
                arg[22] = PartyManager.Instance.send_ele[1, 0];
                arg[23] = PartyManager.Instance.send_ele[1, 1];
                arg[24] = PartyManager.Instance.send_ele[2, 0];
                arg[25] = PartyManager.Instance.send_ele[2, 1];
                arg[26] = PartyManager.Instance.send_ele[3, 0];
                arg[27] = PartyManager.Instance.send_ele[3, 1];

                arg[28] = PartyManager.Instance.send_e_hp[0];
                arg[29] = PartyManager.Instance.send_e_hp[1];
                arg[30] = PartyManager.Instance.send_e_hp[2];
                arg[31] = PartyManager.Instance.send_e_hp[3];
                arg[32] = PartyManager.Instance.send_e_hp[4];
                arg[33] = PartyManager.Instance.send_e_hp[5];
                arg[34] = PartyManager.Instance.send_e_hp[6];
                arg[35] = PartyManager.Instance.send_e_hp[7];

                arg_.battle_arg = arg;
            }
            else if (arg_.command == "SnapBattle")
            {
                uint[] arg = new uint[36];
                arg[0] = (uint)PartyManager.Instance.connect_party_id;
                arg[1] = PartyManager.Instance.snap_magic;

                arg[2] = 0;

                // arg[9] is 1 when a snapshot must be sent, and 2 when a revival step is needed,
                // which takes priority.
                arg[9] = (uint)((Party.Api.IsNeedSendSnap(false) == true) ? 1 : 0);
                arg[9]=(uint)((Party.Api.IsNeedRevivalStep() == true) ? 2 : arg[9]);


                if (PartyManager.Instance.connect_revival_slot >= 0)
                {
                    arg[10] = 0xffffffff;
                    arg[11] = (uint)PartyManager.Instance.connect_revival_slot;
                }
                else if (PartyManager.Instance.connect_exec_key != 0)
                {
                    arg[10] = (uint)PartyManager.Instance.connect_exec_key;
                }

                arg[12] = PartyManager.Instance.send_hp[0];
                arg[13] = PartyManager.Instance.send_hp[1];
                arg[14] = PartyManager.Instance.send_hp[2];
                arg[15] = PartyManager.Instance.send_hp[3];

                // Only SnapBattle sends the local sequence index in arg[16] and the
                // enemy-destroyed flag in arg[18].
                arg[16] = PartyManager.Instance.send_sequenceIndex;

                arg[17] = (uint)((PartyManager.Instance.exit_battle == true) ? 1 : 0);
                arg[18] = (uint)((PartyManager.Instance.destroy_emeny == true) ? 1 : 0);

                arg[19] = Ixrelin.Db.Api.GetServerSequenceIndex();

                arg[20] = PartyManager.Instance.send_ele[0, 0];
                arg[21] = PartyManager.Instance.send_ele[0, 1];
                arg[22] = PartyManager.Instance.send_ele[1, 0];
                arg[23] = PartyManager.Instance.send_ele[1, 1];
                arg[24] = PartyManager.Instance.send_ele[2, 0];
                arg[25] = PartyManager.Instance.send_ele[2, 1];
                arg[26] = PartyManager.Instance.send_ele[3, 0];
                arg[27] = PartyManager.Instance.send_ele[3, 1];

                arg[28] = PartyManager.Instance.send_e_hp[0];
                arg[29] = PartyManager.Instance.send_e_hp[1];
                arg[30] = PartyManager.Instance.send_e_hp[2];
                arg[31] = PartyManager.Instance.send_e_hp[3];
                arg[32] = PartyManager.Instance.send_e_hp[4];
                arg[33] = PartyManager.Instance.send_e_hp[5];
                arg[34] = PartyManager.Instance.send_e_hp[6];
                arg[35] = PartyManager.Instance.send_e_hp[7];

                arg_.battle_arg = arg;
            }

			// ExecCommandFunc has the same single-object signature as ExecPartyCommand, so it can
			// wrap it.
			ExecCommandFunc func = ExecPartyCommand;

            var ctx = System.Threading.Tasks.Task.Run(() => func(tag));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                // Any failure sets error 99999 and resets both the main and the party client
                // sessions.
                ctx.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(99999);
                Api.SetSessionError();
                
                IxrelinClient.ResetSession();
                IxrelinPartyClient.ResetSession();
            }

            // Post-processing runs only when reply bytes arrived.
            if (arg_.savedata != null)
            {
                // Commands that sent a stamp or a revival/exec key clear them, so the same values
                // are not sent twice.
                if (arg_.command == "UpdateHost" || arg_.command == "UpdateBattle" || arg_.command == "UpdateSnapBattle" || arg_.command == "SnapBattle")
                {
                    Party.Api.ClearStampId();
                    PartyManager.Instance.connect_revival_slot = -1;
                    PartyManager.Instance.connect_exec_key = 0;
                }

                if (arg_.command == "FixHost" || arg_.command == "CreateHost" || arg_.command == "JoinHost")
                {
                    PartyManager.Instance.connect_ready_ok = false;
                    PartyManager.Instance.connect_ready_cancel = false;
                }

                if (arg_.command == "CreateHost" || arg_.command == "DeleteHost" || arg_.command == "UpdateHost" || arg_.command == "JoinHost" || arg_.command == "FixHost" || arg_.command == "LeaveHost" || arg_.command == "ReadyHost")
                {
                    // Alternates between the two header buffers: call one fills s_phsd1, call two
                    // s_phsd2, call three s_phsd1 again.
                    if (s_shsd_index == 0)
                    {
                        arg_.phsd = s_phsd1;
                    }
                    else
                    {
                        arg_.phsd = s_phsd2;
                    }
                    ++s_shsd_index;
                    s_shsd_index %= 2;

                    arg_.phsd.Init();
                    arg_.phsd.SetUpData(arg_.savedata, 0);
                    // The raw bytes are dropped once parsed; callers read arg.phsd.
                    arg_.savedata = null;
                }
                else if (arg_.command == "FindHost")
                {
                    arg_.fpil = new FindPartyIdList();
                    // The reply starts with the id list, followed by one header per listed party.
                    // Each SetUpData returns the offset where the next header begins.
                    int offset = arg_.fpil.SetUpData(arg_.savedata);
                    for (int i = 0; i < arg_.fpil.count; ++i)
                    {
                        arg_.phsds[i] = new PartyHeaderSaveData();
                        arg_.phsds[i].Init();
                        offset = arg_.phsds[i].SetUpData(arg_.savedata, offset);
                    }
                    arg_.savedata = null;
                }
                else if (arg_.command == "UpdateBattle")
                {
                    s_pcsd.Init();
                    arg_.pcsd = s_pcsd;
                    arg_.pcsd.SetUpData(arg_.savedata, 0);

                    // Only non-host slots (my_slot above 0) take the server's command lists, and
                    // only for slots whose last command has type 0xffff. Those entries replace the
                    // local stock from index 0.
                    if (PartyManager.Instance.snap_magic == arg_.pcsd.turnMagic && PartyManager.Instance.my_slot > 0)
                    {
                        for (int i = 0; i < 4; ++i)
                        {
                            int target_slot = i;
                            int step = arg_.pcsd.command_step[target_slot];
                            if (step > 0 && arg_.pcsd.command_type[target_slot, step - 1] == 0xffff)
                            {
                                PartyManager.Instance.stock_command_index[target_slot] = step;
                                for (int j = 0; j < step; ++j)
                                {
                                    PartyManager.Instance.stock_command_type[target_slot, j] = arg_.pcsd.command_type[target_slot, j];
                                    PartyManager.Instance.stock_command_arg1[target_slot, j] = arg_.pcsd.command_arg1[target_slot, j];
                                    PartyManager.Instance.stock_command_arg2[target_slot, j] = arg_.pcsd.command_arg2[target_slot, j];
                                }
                            }
                        }
                    }

                    Party.Api.SetCurrentParyCommondCopy(arg_.pcsd);
                }
                else if (arg_.command == "UpdateSnapBattle")
                {
                    s_pcsd.Init();
                    arg_.pcsd = s_pcsd;
                    int offset = 0;
                    offset = arg_.pcsd.SetUpData(arg_.savedata, offset);

                    // Snapshot replies hold the command data followed by the party data, read back
                    // to back through the returned offset.
                    s_pad.Init();
                    arg_.psd = s_pad;
                    offset = arg_.psd.SetUpData(arg_.savedata, offset);

                    Party.Api.SetCurrentParyCommondCopy(arg_.pcsd);
                    Party.Api.SetCurrentParyDataCopy(arg_.psd);
                }
                else if (arg_.command == "SnapBattle")
                {
                    s_pcsd.Init();
                    arg_.pcsd = s_pcsd;
                    int offset = 0;
                    offset = arg_.pcsd.SetUpData(arg_.savedata, offset);

                    s_pad.Init();
                    arg_.psd = s_pad;
                    offset = arg_.psd.SetUpData(arg_.savedata, offset);

                    Party.Api.SetCurrentParyCommondCopy(arg_.pcsd);
                    Party.Api.SetCurrentParyDataCopy(arg_.psd);

                    // The snapshot has been sent and answered, so the pending snapshot data is
                    // dropped.
                    PartyManager.Instance.snap_data = null;
                }
            }

            yield return null;
        }

        delegate void ExecCommandFunc(object arg);
        /// <summary>
        /// Sends one command string to the main server on a worker thread and stores the reply in
        /// SaveData. A string with no matching case leaves the reply null, which still replaces the
        /// previous SaveData.
        /// </summary>
        private static void ExecCommand(object arg)
        {
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;

            byte[] savedata = null;
            ArgumentCommand args = arg as ArgumentCommand;
            if (args != null)
            {
            }
            else
            {
                var command = arg as string;
                switch (command)
                {
                    case "CheckAction":
                        // The simple action commands differ only in the action type; the other
                        // arguments are constant empty values.
                        savedata = client.StartAction((uint)ActionType.ActionType_NONE, 0, 0, 0, string.Empty, -1, -1, -1, 0, 0, 0);
                        break;

                    case "ChangeAction":
                        savedata = client.StartAction((uint)ActionType.ActionType_CHANGE, 0, 0, 0, string.Empty, -1, -1, -1, 0, 0, 0);
                        break;

                    case "InitAction":
                        // Data from another device, or a pending clear of temporary data, starts
                        // with the other-device type instead of the plain init type.
                        if (Ixrelin.Db.Api.IsOtherDeviceData() || Ixrelin.Db.Api.IsClearTemporarySaveData())
                        {
                            savedata = client.StartAction((uint)ActionType.ActionType_OTHER_DEVICE, 0, 0, 0, string.Empty, -1, -1, -1, 0, 0, 0);
                        }
                        else
                        {
                            savedata = client.StartAction((uint)ActionType.ActionType_INIT, 0, 0, 0, string.Empty, -1, -1, -1, 0, 0, 0);
                        }
                        break;

                    case "StayAction":
                        savedata = client.StartAction((uint)ActionType.ActionType_STAY, 0, 0, 0, string.Empty, -1, -1, -1, 0, 0, 0);
                        break;

                    case "StartAction":
                        {
                            int card_id = 0;
                            int card_ability_level = 0;
                            // With no support player the card name is emptied, so card id and
                            // packed level stay 0. Otherwise the rental card's values are first
                            // copied into DbManager.
                            if (Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer == null)
                            {
                                DbManager.Instance._current_card_name = string.Empty;
                            }
                            else
                            {
                                DbManager.Instance._current_card_name = Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer.rentalCard.cardName;
                                DbManager.Instance._current_card_level = Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer.rentalCard.level;
                                DbManager.Instance._current_card_ability_level = Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer.rentalCard.ability_level;
                                DbManager.Instance._current_card_ability_skill = Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer.rentalCard.skill_level;
                            }
                            
                            if (!string.IsNullOrEmpty(DbManager.Instance._current_card_name))
                            {
                                int dummy = 0;
                                // The card id is the four characters after the first. Card names
                                // must be at least five characters long or Substring throws;
                                // non-numeric text leaves card_id at 0.
                                int.TryParse(DbManager.Instance._current_card_name.Substring(1, 4), out card_id);
                                // Packs level into bits 24-31, ability level into 16-23 and skill
                                // into 0-15. Level 50, ability 3 and skill 10 give 0x3203000A.
                                card_ability_level = (int)(((0xff000000) & ((uint)(DbManager.Instance._current_card_level) << 24)) | ((0x00ff0000) & ((uint)(DbManager.Instance._current_card_ability_level) << 16)) | ((0x0000ffff) & ((uint)(DbManager.Instance._current_card_ability_skill))));
                            }
                            uint jump_flag = 0;
                            // The ignore-battle request is consumed here: it becomes the EndBattle
                            // jump flag once and is then cleared.
                            if (Ixrelin.Field.FieldManager.Instance.ignoreBattle)
                            {
                                jump_flag |= (uint)ActionProcessJumpFlag.EndBattle;
                                Ixrelin.Field.FieldManager.Instance.ignoreBattle = false;
                            }

                            string lastSupportOuterPlayer_userId = string.Empty;
                            if (Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer != null)
                            {
                                lastSupportOuterPlayer_userId = Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer.userId;
                            }

                            savedata = client.StartAction(
                                (uint)ActionType.ActionType_GUEST_ACTION_SEQUENCE,
                                Ixrelin.Field.FieldManager.Instance.tapGadgetTargetId,
                                Ixrelin.Field.FieldManager.Instance.TelepoTargetId,
                                (uint)Ixrelin.Field.FieldManager.Instance._colosseumEntry,
                                lastSupportOuterPlayer_userId,
                                Ixrelin.Field.FieldManager.Instance.CurrentDeck,
                                card_id,
                                card_ability_level,
                                (uint)Ixrelin.Db.Api.GetStoryLevel(),
                                jump_flag,
                                (uint)Ixrelin.Field.FieldManager.Instance._specificJob
                                );
                        }
                        break;

                    case "EndAction":
                        // With debug parameters, or a failed status hash check, the battle score
                        // is cleared before the counts below are read.
                        if (Ixrelin.Battle.Api.IsUseDebugParameter() || !Ixrelin.Db.Api.IsCheckStatusHashAll())
                        {
                            BattleUtility.ClearBattleScore();
                        }

                        // Slots 0-23 are mission counts by type. Slot 24 is then replaced by the
                        // no-death count, and slot 4 by the current ability points.
                        uint[] score = new uint[25];
                        for (int i = 0; i < 25; ++i)
                        {
                            score[i] = (uint)Ixrelin.Battle.Api.GetMissionCount((Ixrelin.Battle.MissionCountType)i);
                        }
                        // （あまり）ハードコードしたくない
                        score[24] = (uint)Party.Api.GetNoneDeadCount();
                        // An active campaign with a non-zero bonus type doubles the ability use
                        // counts, so 7 uses are sent as 14.
                        int portionValue = 1;
                        var trgRegion = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());         // 現在地を含むリージョンデータ
                        var trgCampaign = Ixrelin.Db.Api.GetCampaignInfo(CampaignSheet.Find(trgRegion.GetTag()));  // 現在開催中のキャンペーン
                        if (trgCampaign != null && trgCampaign.GetBonusType() != 0) {
                            portionValue *= 2;
                        }

                        uint[] ability = new uint[8];
                        for (int i = 0; i < 4; ++i)
                        {
                            ability[i] = (uint)(Ixrelin.Battle.Api.GetAbilityUseCount(i) * portionValue);
                        }
                        for (int i = 0; i < 4; ++i)
                        {
                            ability[4 + i] = (uint)(Ixrelin.Battle.Api.GetSubAbilityUseCount(i) * portionValue);
                        }

                        // 所持アビリティポイントを上書き
                        score[4] = (uint)Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.Current_Ability_Point);

                        var p_IxrelinClientAwayParamList = IxrelinClient.AwayParam.GetCurrentAwayParamList();
                        // Sends the scores with 128, the away-parameter list and a jump flag of 0.
                        savedata = client.EndAction(
                            Ixrelin.Db.Api.GetSequenceId(),
                            128,
                            score,
                            ability,
                            p_IxrelinClientAwayParamList,
                            0, // actionProcessJumpFlag
                            Party.Api.IsHostPlayer(),
                            Party.Api.IsPayStamina()
                            );
                        break;

                    case "EndFootHold":
                        // Sends the quest's order value from TextSheet2 in the juryoku position,
                        // or 0 when no quest is set.
                        var questName = Party.Api.GetQuestName();
                        var juryoku = 0u;
                        if(string.IsNullOrEmpty(questName) == false) {
                            var questInfo = TextSheet2.Find(questName);
                            juryoku = (uint)questInfo.GetOrder();
                        }
                        savedata = client.EndAction(
                            Ixrelin.Db.Api.GetFootHoldLocalSequenceId(),
                            0,
                            null,
                            new uint[8],
                            null,
                            juryoku, // juryoku
                            Party.Api.IsHostPlayer(),
                            Party.Api.IsPayStamina()
                            );
                        break;

                    case "ClearAction":
                        savedata = client.StartAction((uint)ActionType.ActionType_NOT, 0, 0, 0, string.Empty, -1, -1, -1, 0, 0, 0);
                        break;

                    case "CardDeck":
                        // Buffer of 886 words: 36 decks of 8 words (0-287), 50 sort and filter
                        // words (288-337), 16 job words (338-353), 102 job sheet words (354-455)
                        // and 430 icon words (456-885).
                        int deck_num = 36;
                        ushort[] collection = new ushort[(8 * deck_num) + 50 + 16 + 102 + 150 + 56 + 16 + 8 + 200];

                        for (int i = 0; i < deck_num; ++i)
                        {
                            var supportIndexes = Ixrelin.Db.Api.GetSupportCardLoaclIndex(i);

                            // Card slots 0-4 are sent as local index + 1, so -1 becomes 0xFFFF and
                            // wraps to 0. Slots 5 and 6 are sent unchanged, and slot 7 is 0.
                            collection[(8 * i) + 0] = (ushort)Ixrelin.Db.Api.GetMainCardLoaclIndex(i);
                            collection[(8 * i) + 0]++;
                            collection[(8 * i) + 1] = (ushort)supportIndexes[0];
                            collection[(8 * i) + 1]++;
                            collection[(8 * i) + 2] = (ushort)supportIndexes[1];
                            collection[(8 * i) + 2]++;
                            collection[(8 * i) + 3] = (ushort)supportIndexes[2];
                            collection[(8 * i) + 3]++;
                            collection[(8 * i) + 4] = (ushort)supportIndexes[3];
                            collection[(8 * i) + 4]++;
                            collection[(8 * i) + 5] = (ushort)supportIndexes[4];
                            collection[(8 * i) + 6] = (ushort)supportIndexes[5];
                            collection[(8 * i) + 7] = 0;
                        }
                        // Current deck in the low byte, second deck in the high byte: decks 3 and
                        // 5 give 0x0503.
                        collection[(8 * deck_num) + 0] = (ushort)(Ixrelin.Db.Api.GetCurrentCardDeck() | (Ixrelin.Db.Api.GetCurrentCardDeck2() << 8));

                        int[] card_sort = Ixrelin.Db.Api.GetCardSort(0, false);
                        // Each sort word packs two sort keys, each plus one. Keys 2 and 0 give (1
                        // << 8) | 3 = 0x0103.
                        collection[(8 * deck_num) + 1] = (ushort)(((card_sort[1] + 1) << 8) | (card_sort[0] + 1));
                        collection[(8 * deck_num) + 2] = (ushort)(((card_sort[3] + 1) << 8) | (card_sort[2] + 1));
                        collection[(8 * deck_num) + 3] = (ushort)(((card_sort[5] + 1) << 8) | (card_sort[4] + 1));
                        collection[(8 * deck_num) + 4] = (ushort)(((card_sort[7] + 1) << 8) | (card_sort[6] + 1));
                        collection[(8 * deck_num) + 5] = (ushort)(Ixrelin.Db.Api.GetFilterType(false));
                        card_sort = Ixrelin.Db.Api.GetCardSortBook();
                        collection[(8 * deck_num) + 6] = (ushort)(((card_sort[1] + 1) << 8) | (card_sort[0] + 1));
                        collection[(8 * deck_num) + 7] = (ushort)(((card_sort[3] + 1) << 8) | (card_sort[2] + 1));
                        collection[(8 * deck_num) + 8] = (ushort)(((card_sort[5] + 1) << 8) | (card_sort[4] + 1));
                        collection[(8 * deck_num) + 9] = (ushort)(((card_sort[7] + 1) << 8) | (card_sort[6] + 1));
                        collection[(8 * deck_num) + 10] = (ushort)(Ixrelin.Db.Api.GetCardJobFilter(false, 0, false) | (Ixrelin.Db.Api.GetCardOtherFilterDb(false, 0, false)<<8));
                        collection[(8 * deck_num) + 11] = (ushort)(Ixrelin.Db.Api.GetCardAttributeFilter(false, 0, false));
                        collection[(8 * deck_num) + 12] = (ushort)(Ixrelin.Db.Api.GetCardJobFilterBook() | (Ixrelin.Db.Api.GetCardOtherFilterDb(true, 0, false)<<8));
                        collection[(8 * deck_num) + 13] = (ushort)(Ixrelin.Db.Api.GetCardAttributeFilterBook());

                        card_sort = Ixrelin.Db.Api.GetCardSort(1, false);
                        collection[(8 * deck_num) + 14] = (ushort)(((card_sort[1] + 1) << 8) | (card_sort[0] + 1));
                        collection[(8 * deck_num) + 15] = (ushort)(((card_sort[3] + 1) << 8) | (card_sort[2] + 1));
                        collection[(8 * deck_num) + 16] = (ushort)(((card_sort[5] + 1) << 8) | (card_sort[4] + 1));
                        collection[(8 * deck_num) + 17] = (ushort)(((card_sort[7] + 1) << 8) | (card_sort[6] + 1));
                        collection[(8 * deck_num) + 18] = (ushort)(0);
                        card_sort = Ixrelin.Db.Api.GetCardSort(2, false);
                        collection[(8 * deck_num) + 19] = (ushort)(((card_sort[1] + 1) << 8) | (card_sort[0] + 1));
                        collection[(8 * deck_num) + 20] = (ushort)(((card_sort[3] + 1) << 8) | (card_sort[2] + 1));
                        collection[(8 * deck_num) + 21] = (ushort)(((card_sort[5] + 1) << 8) | (card_sort[4] + 1));
                        collection[(8 * deck_num) + 22] = (ushort)(((card_sort[7] + 1) << 8) | (card_sort[6] + 1));
                        collection[(8 * deck_num) + 23] = (ushort)(0);
                        collection[(8 * deck_num) + 24] = (ushort)(Ixrelin.Db.Api.GetCardJobFilter(false, 1, false) | (Ixrelin.Db.Api.GetCardOtherFilterDb(false, 1, false) << 8));
                        collection[(8 * deck_num) + 25] = (ushort)(Ixrelin.Db.Api.GetCardAttributeFilter(false, 1, false));
                        collection[(8 * deck_num) + 26] = (ushort)(Ixrelin.Db.Api.GetCardJobFilter(false, 2, false) | (Ixrelin.Db.Api.GetCardOtherFilterDb(false, 2, false) << 8));
                        collection[(8 * deck_num) + 27] = (ushort)(Ixrelin.Db.Api.GetCardAttributeFilter(false, 2, false));

                        card_sort = Ixrelin.Db.Api.GetCardSort(0, true);
                        collection[(8 * deck_num) + 28] = (ushort)(((card_sort[1] + 1) << 8) | (card_sort[0] + 1));
                        collection[(8 * deck_num) + 29] = (ushort)(((card_sort[3] + 1) << 8) | (card_sort[2] + 1));
                        collection[(8 * deck_num) + 30] = (ushort)(((card_sort[5] + 1) << 8) | (card_sort[4] + 1));
                        collection[(8 * deck_num) + 31] = (ushort)(((card_sort[7] + 1) << 8) | (card_sort[6] + 1));
                        collection[(8 * deck_num) + 32] = (ushort)(Ixrelin.Db.Api.GetFilterType(true));
                        card_sort = Ixrelin.Db.Api.GetCardSort(1, true);
                        collection[(8 * deck_num) + 33] = (ushort)(((card_sort[1] + 1) << 8) | (card_sort[0] + 1));
                        collection[(8 * deck_num) + 34] = (ushort)(((card_sort[3] + 1) << 8) | (card_sort[2] + 1));
                        collection[(8 * deck_num) + 35] = (ushort)(((card_sort[5] + 1) << 8) | (card_sort[4] + 1));
                        collection[(8 * deck_num) + 36] = (ushort)(((card_sort[7] + 1) << 8) | (card_sort[6] + 1));
                        collection[(8 * deck_num) + 37] = (ushort)(0);
                        card_sort = Ixrelin.Db.Api.GetCardSort(2, true);
                        collection[(8 * deck_num) + 38] = (ushort)(((card_sort[1] + 1) << 8) | (card_sort[0] + 1));
                        collection[(8 * deck_num) + 39] = (ushort)(((card_sort[3] + 1) << 8) | (card_sort[2] + 1));
                        collection[(8 * deck_num) + 40] = (ushort)(((card_sort[5] + 1) << 8) | (card_sort[4] + 1));
                        collection[(8 * deck_num) + 41] = (ushort)(((card_sort[7] + 1) << 8) | (card_sort[6] + 1));
                        collection[(8 * deck_num) + 42] = (ushort)(0);
                        collection[(8 * deck_num) + 43] = (ushort)(Ixrelin.Db.Api.GetCardJobFilter(false, 0, true) | (Ixrelin.Db.Api.GetCardOtherFilterDb(false, 0, true) << 8));
                        collection[(8 * deck_num) + 44] = (ushort)(Ixrelin.Db.Api.GetCardAttributeFilter(false, 0, true));
                        collection[(8 * deck_num) + 45] = (ushort)(Ixrelin.Db.Api.GetCardJobFilter(false, 1, true) | (Ixrelin.Db.Api.GetCardOtherFilterDb(false, 1, true) << 8));
                        collection[(8 * deck_num) + 46] = (ushort)(Ixrelin.Db.Api.GetCardAttributeFilter(false, 1, true));
                        collection[(8 * deck_num) + 47] = (ushort)(Ixrelin.Db.Api.GetCardJobFilter(false, 2, true) | (Ixrelin.Db.Api.GetCardOtherFilterDb(false, 2, true) << 8));
                        collection[(8 * deck_num) + 48] = (ushort)(Ixrelin.Db.Api.GetCardAttributeFilter(false, 2, true));
                        collection[(8 * deck_num) + 49] = (ushort)(0);

                        // Only three job words are filled; the other 13 are zero.
                        collection[(8 * deck_num) + 50] = DbManager.Instance._job_master[0];
                        collection[(8 * deck_num) + 50 + 1] = DbManager.Instance._job_master[1];
                        collection[(8 * deck_num) + 50 + 2] = DbManager.Instance._job_master[2];
                        for (int i = 3; i < 16; ++i)
                        {
                            collection[(8 * deck_num) + 50 + i] = 0;
                        }

                        // When no sync is needed, 0xFFFF fills the two header words and all 100
                        // sheet words.
                        if (Ixrelin.Db.Api.IsNeedSyncSeedPanel())
                        {
                            collection[(8 * deck_num) + 50 + 16] = 0;
                            collection[(8 * deck_num) + 50 + 16 + 1] = 0;
                            for (int i = 0; i < 100; ++i)
                            {
                                if (DbManager.Instance._jobCardInfo[i] != null)
                                {
                                    collection[(8 * deck_num) + 50 + 16 + 2 + i] = (DbManager.Instance._jobCardInfo[i].currentSheet);
                                }
                            }
                        }
                        else
                        {
                            collection[(8 * deck_num) + 50 + 16] = 0xffff;
                            collection[(8 * deck_num) + 50 + 16 + 1] = 0xffff;
                            for (int i = 0; i < 100; ++i)
                            {
                                collection[(8 * deck_num) + 50 + 16 + 2 + i] = 0xffff;
                            }
                        }

                        if (Ixrelin.Db.Api.IsNeedSyncCardNewIcon())
                        {
                            // Icon block offsets from 456: +2..+8 new bits for 100 job cards,
                            // +10..+73 new bits for 1024 cards, +80..+143 favorite bits,
                            // +150..+165 fairy words split into halves, +166..+229 four weapon
                            // words per group split into halves, +230..+429 job_new halves for 100
                            // job cards.
                            int new_icon_ids = (8 * deck_num) + 50 + 16 + 102;
                            collection[new_icon_ids + 0] = 0;
                            collection[new_icon_ids + 1] = 0;
                            for (int i = 0; i < 100; ++i)
                            {
                                // Card i sets bit i % 16 of word i / 16, so job card 37 sets bit 5
                                // of word +4.
                                int group = i / 16;
                                int bit = i % 16;
                                if (DbManager.Instance._jobCardInfo[i] != null && DbManager.Instance._jobCardInfo[i].new_flag)
                                {
                                    collection[new_icon_ids + 2 + group] |= (ushort)(1 << bit);
                                }
                            }
                            for (int i = 0; i < 1024; ++i)
                            {
                                int group = i / 16;
                                int bit = i % 16;
                                if (DbManager.Instance._cardInfo[i] != null && DbManager.Instance._cardInfo[i].new_flag)
                                {
                                    collection[new_icon_ids + 10 + group] |= (ushort)(1 << bit);
                                }
                            }

                            for (int i = 0; i < 1024; ++i)
                            {
                                int group = i / 16;
                                int bit = i % 16;
                                if (DbManager.Instance._cardInfo[i] != null && DbManager.Instance._cardInfo[i].favorite_flag)
                                {
                                    collection[new_icon_ids + 80 + group] |= (ushort)(1 << bit);
                                }
                            }


                            for (int i = 0; i < 8; ++i)
                            {
                                // Each 32-bit value is split into its low and then its high 16
                                // bits: 0x00030001 gives 0x0001, then 0x0003.
                                collection[new_icon_ids + 150 + (i * 2) + 0] = (ushort)(0x0000ffff & DbManager.Instance._fairy_new[i]);
                                collection[new_icon_ids + 150 + (i * 2) + 1] = (ushort)(0x0000ffff & (DbManager.Instance._fairy_new[i]>>16));
                            }

                            for (int i = 0; i < 8; ++i)
                            {
                                collection[new_icon_ids + 166 + (i * 8) + 0] = (ushort)(0x0000ffff & DbManager.Instance.s_weapon_new[i]);
                                collection[new_icon_ids + 166 + (i * 8) + 1] = (ushort)(0x0000ffff & (DbManager.Instance.s_weapon_new[i] >> 16));
                                collection[new_icon_ids + 166 + (i * 8) + 2] = (ushort)(0x0000ffff & DbManager.Instance.k_weapon_new[i]);
                                collection[new_icon_ids + 166 + (i * 8) + 3] = (ushort)(0x0000ffff & (DbManager.Instance.k_weapon_new[i] >> 16));
                                collection[new_icon_ids + 166 + (i * 8) + 4] = (ushort)(0x0000ffff & DbManager.Instance.w_weapon_new[i]);
                                collection[new_icon_ids + 166 + (i * 8) + 5] = (ushort)(0x0000ffff & (DbManager.Instance.w_weapon_new[i] >> 16));
                                collection[new_icon_ids + 166 + (i * 8) + 6] = (ushort)(0x0000ffff & DbManager.Instance.f_weapon_new[i]);
                                collection[new_icon_ids + 166 + (i * 8) + 7] = (ushort)(0x0000ffff & (DbManager.Instance.f_weapon_new[i] >> 16));
                            }

                            for (int i = 0; i < 100; ++i)
                            {
                                if (DbManager.Instance._jobCardInfo[i] != null)
                                {
                                    if (DbManager.Instance._jobCardInfo[i].job_new != 0)
                                    {
                                        collection[new_icon_ids + 230 + (i * 2) + 0] = (ushort)(0x0000ffff & DbManager.Instance._jobCardInfo[i].job_new);
                                        collection[new_icon_ids + 230 + (i * 2) + 1] = (ushort)(0x0000ffff & (DbManager.Instance._jobCardInfo[i].job_new >> 16));
                                    }
                                }
                            }
                        }
                        else
                        {
                            int new_icon_ids = (8 * deck_num) + 50 + 16 + 102;
                            // 430 words of 0xFFFF cover the whole icon block when no sync is
                            // needed.
                            for (int i = 0; i < 430; ++i)
                            {
                                collection[new_icon_ids + i] = 0xffff;
                            }
                        }

                        savedata = client.CardDeck(collection);

                        break;

                    case "SaleCard":
                        // Ten card ids are sent as index + 1, then the 32-bit cost split into two
                        // words: 70000 gives 4464 (low) and 1 (high).
                        ushort[] collection_sale = new ushort[(10 + 2)];
                        int[] sale_card_id = Ixrelin.Db.Api.GetSaleCardList();
                        collection_sale[0] = (ushort)(sale_card_id[0]);
                        collection_sale[0]++;
                        collection_sale[1] = (ushort)(sale_card_id[1]);
                        collection_sale[1]++;
                        collection_sale[2] = (ushort)(sale_card_id[2]);
                        collection_sale[2]++;
                        collection_sale[3] = (ushort)(sale_card_id[3]);
                        collection_sale[3]++;
                        collection_sale[4] = (ushort)(sale_card_id[4]);
                        collection_sale[4]++;
                        collection_sale[5] = (ushort)(sale_card_id[5]);
                        collection_sale[5]++;
                        collection_sale[6] = (ushort)(sale_card_id[6]);
                        collection_sale[6]++;
                        collection_sale[7] = (ushort)(sale_card_id[7]);
                        collection_sale[7]++;
                        collection_sale[8] = (ushort)(sale_card_id[8]);
                        collection_sale[8]++;
                        collection_sale[9] = (ushort)(sale_card_id[9]);
                        collection_sale[9]++;
                        int sale_cost = Ixrelin.Db.Api.GetSaleCardCost();
                        collection_sale[10] = (ushort)(sale_cost & 0xffff);
                        collection_sale[11] = (ushort)((sale_cost >> 16) & 0xffff);
                        savedata = client.CardSale(collection_sale);
                        break;

                    case "ComposeCard":
                        // Stores the awake step flag before the request is sent.
                        DbManager.Instance._connectAwakeStep = Ixrelin.Db.Api.IsAwakeAutoAbilityStep();
                        ushort[] collection_compose = new ushort[6];
                        // Non-energy revival sends one card + 1, then 0xFFFF, then the revival
                        // type. The energy case sends six cards, each + 1.
                        if (Ixrelin.Db.Api.GetCompRevivalType() != ComposeRevivalType.ComopseRevivalType_ENERGY)
                        {
                            int[] sale_comp_id = Ixrelin.Db.Api.GetCompCardList();
                            collection_compose[0] = (ushort)(sale_comp_id[0]);
                            collection_compose[0]++;
                            collection_compose[1] = 0xffff;
                            collection_compose[2] = (ushort)Ixrelin.Db.Api.GetCompRevivalType();
                        }
                        else
                        {
                            int[] sale_comp_id = Ixrelin.Db.Api.GetCompCardList();
                            collection_compose[0] = (ushort)(sale_comp_id[0]);
                            collection_compose[0]++;
                            collection_compose[1] = (ushort)(sale_comp_id[1]);
                            collection_compose[1]++;
                            collection_compose[2] = (ushort)(sale_comp_id[2]);
                            collection_compose[2]++;
                            collection_compose[3] = (ushort)(sale_comp_id[3]);
                            collection_compose[3]++;
                            collection_compose[4] = (ushort)(sale_comp_id[4]);
                            collection_compose[4]++;
                            collection_compose[5] = (ushort)(sale_comp_id[5]);
                            collection_compose[5]++;
                        }
                        savedata = client.ComposeCard(collection_compose, Ixrelin.Db.Api.GetCompCardBouns());
                        break;

                    case "EvolveCard":
                        ushort[] collection_evolve = new ushort[6];
                        int evolve_target_id = Ixrelin.Db.Api.GetEvolveCard();
                        int[] evolve_material_id = Ixrelin.Db.Api.GetEvolveMaterialCard();
                        collection_evolve[0] = (ushort)(evolve_target_id);
                        collection_evolve[0]++;
                        collection_evolve[1] = (ushort)(evolve_material_id[0]);
                        collection_evolve[1]++;
                        collection_evolve[2] = (ushort)(evolve_material_id[1]);
                        collection_evolve[2]++;
                        collection_evolve[3] = (ushort)(evolve_material_id[2]);
                        collection_evolve[3]++;
                        collection_evolve[4] = (ushort)(evolve_material_id[3]);
                        collection_evolve[4]++;
                        collection_evolve[5] = (ushort)(evolve_material_id[4]);
                        collection_evolve[5]++;
                        savedata = client.EvolveCard(collection_evolve);
                        break;

                    case "WareHouse":
                        // 2048 warehouse favorite flags packed into 128 words of 16 bits: card 37
                        // is bit 5 of word 2.
                        ushort[] collection_all = new ushort[(2048 / 16)];
                        for (int i = 0; i < 2048; ++i)
                        {
                            int group = i / 16;
                            int bit = i % 16;
                            if (DbManager.Instance._wareHouseCardInfo[i] != null && DbManager.Instance._wareHouseCardInfo[i].favorite_flag)
                            {
                                collection_all[group] |= (ushort)(1 << bit);
                            }
                        }
                        savedata = client.WareHouse((uint)CommandWareHouseType.WareHouseType_ALL, collection_all);
                        break;

                    case "ToWareHouse":
                        // Ten ids + 1, with Db's warehouse mode as the request type. FromWareHouse
                        // uses the same layout.
                        int[] collection_to_id = Ixrelin.Db.Api.GetToWareHouseCardList();
                        ushort[] collection_to = new ushort[10];
                        collection_to[0] = (ushort)(collection_to_id[0]);
                        collection_to[0]++;
                        collection_to[1] = (ushort)(collection_to_id[1]);
                        collection_to[1]++;
                        collection_to[2] = (ushort)(collection_to_id[2]);
                        collection_to[2]++;
                        collection_to[3] = (ushort)(collection_to_id[3]);
                        collection_to[3]++;
                        collection_to[4] = (ushort)(collection_to_id[4]);
                        collection_to[4]++;
                        collection_to[5] = (ushort)(collection_to_id[5]);
                        collection_to[5]++;
                        collection_to[6] = (ushort)(collection_to_id[6]);
                        collection_to[6]++;
                        collection_to[7] = (ushort)(collection_to_id[7]);
                        collection_to[7]++;
                        collection_to[8] = (ushort)(collection_to_id[8]);
                        collection_to[8]++;
                        collection_to[9] = (ushort)(collection_to_id[9]);
                        collection_to[9]++;
                        savedata = client.WareHouse((uint)Ixrelin.Db.Api.GetWareHouseCardMode(), collection_to);
                        break;

                    case "FromWareHouse":
                        int[] collection_from_id = Ixrelin.Db.Api.GetFromWareHouseCardList();
                        ushort[] collection_from = new ushort[10];
                        collection_from[0] = (ushort)(collection_from_id[0]);
                        collection_from[0]++;
                        collection_from[1] = (ushort)(collection_from_id[1]);
                        collection_from[1]++;
                        collection_from[2] = (ushort)(collection_from_id[2]);
                        collection_from[2]++;
                        collection_from[3] = (ushort)(collection_from_id[3]);
                        collection_from[3]++;
                        collection_from[4] = (ushort)(collection_from_id[4]);
                        collection_from[4]++;
                        collection_from[5] = (ushort)(collection_from_id[5]);
                        collection_from[5]++;
                        collection_from[6] = (ushort)(collection_from_id[6]);
                        collection_from[6]++;
                        collection_from[7] = (ushort)(collection_from_id[7]);
                        collection_from[7]++;
                        collection_from[8] = (ushort)(collection_from_id[8]);
                        collection_from[8]++;
                        collection_from[9] = (ushort)(collection_from_id[9]);
                        collection_from[9]++;
                        savedata = client.WareHouse((uint)Ixrelin.Db.Api.GetWareHouseCardMode(), collection_from);
                        break;

                    case "OverDrive":
                        savedata = client.Command(CommandType.CommandType_OVERDRIVE, 0, 0);
                        break;

                    case "ChangeRegion":
                        // Adds 65536 to the region when a reset is requested, so region 12 with a
                        // reset becomes 65548.
                        savedata = client.Command(CommandType.CommandType_CHANGE_REGION, (int)Ixrelin.Db.Api.GetConnectIdentifier(), Ixrelin.Db.Api.GetConnectRegion() | (Ixrelin.Db.Api.GetConnectReset() ? 65536 : 0));
                        break;

                    case "AutoSaleCard":
                        // Sends the sale exclusion table as it is, plus eight book sort keys + 1,
                        // the book job/other filter word, the attribute filter and the auto-sale
                        // filter.
                        uint[] collection_exclusion = DbManager.Instance._cardSaleTable;
                        ushort[] collection_filter = new ushort[(8) + (2 + 1)];
                        int[] card_sale_sort = Ixrelin.Db.Api.GetCardSortBook();
                        collection_filter[0] = (ushort)(card_sale_sort[0] + 1);
                        collection_filter[1] = (ushort)(card_sale_sort[1] + 1);
                        collection_filter[2] = (ushort)(card_sale_sort[2] + 1);
                        collection_filter[3] = (ushort)(card_sale_sort[3] + 1);
                        collection_filter[4] = (ushort)(card_sale_sort[4] + 1);
                        collection_filter[5] = (ushort)(card_sale_sort[5] + 1);
                        collection_filter[6] = (ushort)(card_sale_sort[6] + 1);
                        collection_filter[7] = (ushort)(card_sale_sort[7] + 1);
                        collection_filter[8] = (ushort)(Ixrelin.Db.Api.GetCardJobFilterBook() | (Ixrelin.Db.Api.GetCardOtherFilterDb(true, 0, false) << 8));
                        collection_filter[9] = (ushort)(Ixrelin.Db.Api.GetCardAttributeFilterBook());
                        collection_filter[10] = (ushort)DbManager.Instance._autoSaleFilter;
                        savedata = client.AutoSaleCard(collection_exclusion, collection_filter);
                        break;

                    case "OpenRegion":
                        // Sixteen open-region words, read from Db in order.
                        uint[] collection_open = new uint[16];
                        collection_open[0] = Ixrelin.Db.Api.GetOpenRegion(0);
                        collection_open[1] = Ixrelin.Db.Api.GetOpenRegion(1);
                        collection_open[2] = Ixrelin.Db.Api.GetOpenRegion(2);
                        collection_open[3] = Ixrelin.Db.Api.GetOpenRegion(3);
                        collection_open[4] = Ixrelin.Db.Api.GetOpenRegion(4);
                        collection_open[5] = Ixrelin.Db.Api.GetOpenRegion(5);
                        collection_open[6] = Ixrelin.Db.Api.GetOpenRegion(6);
                        collection_open[7] = Ixrelin.Db.Api.GetOpenRegion(7);
                        collection_open[8] = Ixrelin.Db.Api.GetOpenRegion(8);
                        collection_open[9] = Ixrelin.Db.Api.GetOpenRegion(9);
                        collection_open[10] = Ixrelin.Db.Api.GetOpenRegion(10);
                        collection_open[11] = Ixrelin.Db.Api.GetOpenRegion(11);
                        collection_open[12] = Ixrelin.Db.Api.GetOpenRegion(12);
                        collection_open[13] = Ixrelin.Db.Api.GetOpenRegion(13);
                        collection_open[14] = Ixrelin.Db.Api.GetOpenRegion(14);
                        collection_open[15] = Ixrelin.Db.Api.GetOpenRegion(15);
                        savedata = client.OpenRegion(collection_open);
                        break;

                    case "RevivalCard":
                        savedata = client.Command(CommandType.COMMANDTYPE_REVIVAL_CARD, Ixrelin.Db.Api.GetRevivalCard(), Ixrelin.Db.Api.IsBoostRevivalCard()?1:0);
                        break;

                    case "MagicStone":
                        // Price and currency are added when the store knows the product. Otherwise
                        // only the purchase data and signature are sent.
                        Receipt receipt = new Receipt(Ixrelin.Db.Api.GetConnectPurchaseData());
                        Product product = StoreService.FindProduct(receipt.ProductId);
                        if (product != null)
                        {
                            savedata = client.MagicStoneAndroid(Ixrelin.Db.Api.GetConnectPurchaseData(), Ixrelin.Db.Api.GetConnectPurchaseSignature(), product.PriceAmount, product.PriceCurrencyCode);
                        }
                        else
                        {
                            savedata = client.MagicStoneAndroid(Ixrelin.Db.Api.GetConnectPurchaseData(), Ixrelin.Db.Api.GetConnectPurchaseSignature());
                        }
                        break;

                    case "ItemShop":
                        savedata = client.CommandString(CommandStringType.CommandType_SHOP, (int)Ixrelin.Db.Api.GetConnectIdentifier(), Ixrelin.Db.Api.GetConnectItemShopId());
                        break;

                    case "PartyShop":
                        savedata = client.CommandString(CommandStringType.CommandType_PARTY_SHOP, (int)Ixrelin.Db.Api.GetConnectIdentifier(), Ixrelin.Db.Api.GetConnectPartyShopId());
                        break;

                    case "RecoverStamina":
                        savedata = client.Command(CommandType.CommandType_RECOVER_STAMINA, (int)Ixrelin.Db.Api.GetConnectIdentifier(), 0);
                        break;

                    case "RecoverMultiStamina":
                        savedata = client.Command(CommandType.CommandType_RECOVER_STAMINA, (int)Ixrelin.Db.Api.GetConnectIdentifier(), 1);
                        break;

                    case "BattleContinue":
                        savedata = client.Command(CommandType.CommandType_BATTLE_CONTINUE, (int)Ixrelin.Db.Api.GetClientContinueIdentifier(), (int)0);
                        break;

                    case "RecoverMagicStone":
                        savedata = client.Command(CommandType.COMMANDTYPE_GET_RECOVERY_MAGICSTONE, (int)Ixrelin.Db.Api.GetClientContinueIdentifier(), (int)0);
                        break;

                    case "Gacha":
                        savedata = client.CommandString(CommandStringType.CommandType_GACHA, (int)Ixrelin.Db.Api.GetConnectIdentifier(), Ixrelin.Db.Api.GetConnectGachaId());
                        break;

                    case "Fairy":
                        savedata = client.Command(CommandType.COMMANDTYPE_FAIRY, (int)Ixrelin.Db.Api.GetConnectIdentifier(), (int)Ixrelin.Db.Api.GetFariyShopId());
                        break;

                    case "Licence":
                        savedata = client.Command(CommandType.COMMANDTYPE_LICENCE, (int)0, (int)0);
                        break;

                    case "FairyNuco":
                        savedata = client.Command(CommandType.COMMANDTYPE_FAIRY_NUCO, (int)0, (int)0);
                        break;

                    case "AwakeAbility":
                        savedata = client.Command(CommandType.COMMANDTYPE_AWAKE_ABILITY, (int)Ixrelin.Db.Api.GetConnectAwakeSlot(), (int)0);
                        break;

                    case "TutorialStep":
                        savedata = client.Command(CommandType.COMMANDTYPE_TUTORIAL_STEP, (int)0, (int)0);
                        break;

                    case "FairyToRevival":
                        savedata = client.Command(CommandType.COMMANDTYPE_FAIRY_TO_REVIVAL, (int)Ixrelin.Db.Api.GetConnectIdentifier(), (int)Ixrelin.Db.Api.GetFairyToRevival());
                        break;

                    case "JobSheet":
                        // The first argument holds the ticket flag at bit 30 plus the main id. The
                        // second holds the sheet in the high 16 bits and the panel in the low 16
                        // bits.
                        savedata = client.Command(CommandType.COMMANDTYPE_JOB_SHEET, ((Ixrelin.Db.Api.IsOpenJobSheeetTicket() ? 1 : 0) << 30) | Ixrelin.Db.Api.GetOpenJobSheeetMain(), (Ixrelin.Db.Api.GetOpenJobSheeet() << 16) | Ixrelin.Db.Api.GetOpenJobSheeetPanel());
                        break;

                    case "JobSheetAuto":
                        savedata = client.Command(CommandType.COMMANDTYPE_JOB_SHEET_AUTO, ((Ixrelin.Db.Api.IsOpenJobSheeetTicket() ? 1 : 0) << 30) | Ixrelin.Db.Api.GetOpenJobSheeetMain(), Ixrelin.Db.Api.GetOpenJobSheeet());
                        break;

                    case "CardSlot":
                        savedata = client.Command(CommandType.COMMANDTYPE_CARD_SLOT, (int)Ixrelin.Db.Api.GetConnectIdentifier(), (int)0);
                        break;

                    case "CardSlot50":
                        savedata = client.Command(CommandType.COMMANDTYPE_CARD_SLOT50, (int)Ixrelin.Db.Api.GetConnectIdentifier(), (int)0);
                        break;

                    case "CardWareHouseSlot":
                        savedata = client.Command(CommandType.COMMANDTYPE_CARD_WARE_HOUSE, (int)Ixrelin.Db.Api.GetConnectIdentifier(), (int)0);
                        break;

                    case "CardWareHouseSlot100":
                        savedata = client.Command(CommandType.COMMANDTYPE_CARD_WARE_HOUSE100, (int)Ixrelin.Db.Api.GetConnectIdentifier(), (int)0);
                        break;

                    case "EndSelfAction":
                        savedata = client.Command(CommandType.CommandType_END_SELF_ACTION, 0, 0);
                        break;

                    case "BirthDay":
                        savedata = client.Command(CommandType.COMMANDTYPE_BIRTH_DAY, (int)Ixrelin.Db.Api.GetConnectBityhDay(), (int)0);
                        break;

                    case "Mail":
                        savedata = client.Command(CommandType.COMMANDTYPE_MAIL, (int)Ixrelin.Db.Api.GetConnectMailBoxMessage(), 0);
                        break;

                    case "ChangeName":
                        savedata = client.CommandString(CommandStringType.CommandType_CHANGE_NAME, 0, Ixrelin.Db.Api.GetConnectPlayerName());
                        break;

                    case "ChangeProfile":
                        // The rental card index is sent + 1.
                        savedata = client.SetProfile(Ixrelin.Db.Api.GetConnectPlayerName(), Ixrelin.Db.Api.GetConnectPlayerComment(), Ixrelin.Db.Api.GetConnectFairy(), Ixrelin.Db.Api.GetConnectRentalCard() + 1);
                        break;

                    case "BindAccount":
                        // Sends only when AddBindAccountAsyncCommand captured a social id and Db
                        // reports an empty bind account; the MD5 of that id is sent. Otherwise the
                        // reply stays null.
                        if (socialId != null && Ixrelin.Db.Api.IsEmptyBindAccount())
                        {
                            savedata = client.CommandString(CommandStringType.CommandType_BIND_ACCOUNT, 0, Ixrelin.App.Api.GetMd5FromString(socialId));
                        }
                        break;

                    case "PresentCode":
                        savedata = client.CommandString(CommandStringType.CommandType_PRESENT_CODE, 0, Ixrelin.Db.Api.GetConnectPresentCode());
                        break;

                    case "RouteUnlock":
                        savedata = client.Command(CommandType.COMMANDTYPE_ROUTEUNLOCK, (int)Ixrelin.Db.Api.GetConnectIdentifier(), Field.FieldManager.Instance.RouteUnlockTargetId);
                        break;

                    case "Telepo":
                        savedata = client.Command(CommandType.COMMANDTYPE_TELEPO, Field.FieldManager.Instance.TelepoTargetId, 0);
                        break;

                    case "ColosseumEntry":
                        // The colosseum entry is sent minus one.
                        savedata = client.Command(CommandType.COMMANDTYPE_COLOSSEUM_ENTRY, (int)Ixrelin.Db.Api.GetConnectIdentifier(), Field.FieldManager.Instance._colosseumEntry-1);
                        break;

                    case "ColosseumBattle":
                        savedata = client.Command(CommandType.COMMANDTYPE_COLOSSEUM_BATTLE, (int)0, (int)0);
                        break;

                    case "CoopActionSequence":
					    // Looks up the running foothold action sequence and sends its second
					    // number.
					    var sequenceInfo = Ixrelin.DataSheet.TypedColumnSheet.Find(Ixrelin.Zone.ZoneFootHoldSequenceExecutor._i.playFootHoldActionSequenceId);
                        savedata = client.Command(CommandType.COMMANDTYPE_COOP_ACTION_SEQUECNE, (int)sequenceInfo.GetSecondNumber(), (int)0);
                        break;

                    case "Infomaion":
                        savedata = client.InquireInfomaion((int)Ixrelin.Db.Api.GetConnectIdentifier(), Ixrelin.Db.Api.GetInquireInfomaion());
                        break;
                }
            }

            // Runs for every command, so a command without a reply clears the SaveData left by the
            // previous one.
            Instance.SetSaveData(savedata);
        }

        /// <summary>
        /// Coroutine wrapper for ExecCommand. It skips on a pending error or no account, runs the
        /// request on a worker thread, applies the reply through Db, then maps per-command results
        /// to session errors or results. A failed request sets code 14.
        /// </summary>
        public static IEnumerator execCommand(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            ExecCommandFunc func = ExecCommand;
            var ctx = System.Threading.Tasks.Task.Run(() => func(tag));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                ctx.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(14);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            string command = tag as string;
            // The reply is applied only when no error occurred. Every branch below reads the Db
            // state that ServerToClientServerSaveData has just filled.
            if (!Api.IsSessionError() && Instance.SaveData != null)
            {
                Ixrelin.Db.Api.ServerToClientServerSaveData(Instance.SaveData);

                // CheckAction turns a temporary save from another device, or a confirmed single
                // temporary save, into error 15. Otherwise a pending confirmation is cleared.
                if (command == "CheckAction" && Ixrelin.Db.Api.HasTemporaryOtherDevice())
                {
                    Api.SetSessionErrorCode(15);
                    Api.SetSessionError();
                    Ixrelin.Db.Api.ClearComfirmTemporarySaveData();
                }
                else if (command == "CheckAction" && Ixrelin.Db.Api.IsComfirmTemporarySaveData())
                {
                    if (Ixrelin.Db.Api.HasTemporarySingle())
                    {
                        Api.SetSessionErrorCode(15);
                        Api.SetSessionError();
                    }
                    else
                    {
                        Ixrelin.Db.Api.ClearComfirmTemporarySaveData();
                    }
                }
                else if (command == "InitAction")
                {
                    Ixrelin.Db.Api.SetClearTemporarySaveData(false);
                }
                else if (command == "ClearAction")
                {
                    Party.Api.SetCurrentPary(null, false);
                }
                else if (command == "PresentCode" && Ixrelin.Db.Api.GetPresentResult() == null)
                {
                    // A null present result is an input error; server codes 1 and 2 replace it
                    // with the same-input or invite result.
                    Api.SetSessionResult(SessionResultType.SessionResultType_INPUT_ERROR);
                    if (Ixrelin.Db.Api.GetServerErrorCode() == 1)
                    {
                        Api.SetSessionResult(SessionResultType.SessionResultType_SAME_INPUT_ERROR);
                    }
                    else if (Ixrelin.Db.Api.GetServerErrorCode() == 2)
                    {
                        Api.SetSessionResult(SessionResultType.SessionResultType_INVITE_ERROR);
                    }
                }
                else if (command == "ChangeName" || command == "ChangeProfile")
                {
                    // After the reply is applied, a stored name that still differs from the
                    // requested one means the change was refused; code result 2 selects
                    // INPUT_ERROR2. Trailing zero characters are trimmed before comparing, and the
                    // comment gets the same check when one was requested.
                    string toName = Ixrelin.Db.Api.GetConnectPlayerName();
                    string baseName = Ixrelin.Db.Api.GetUserName().TrimEnd('\0');
                    if (toName != baseName)
                    {
                        if (Ixrelin.Db.Api.GetCodeResult() == 2)
                        {
                            Api.SetSessionResult(SessionResultType.SessionResultType_INPUT_ERROR2);
                        }
                        else
                        {
                            Api.SetSessionResult(SessionResultType.SessionResultType_INPUT_ERROR);
                        }
                    }

                    string toComment = Ixrelin.Db.Api.GetConnectPlayerComment();
                    string baseComment = Ixrelin.Db.Api.GetPlayerComment().TrimEnd('\0');
                    if (toComment != null && toComment != baseComment)
                    {
                        if (Ixrelin.Db.Api.GetCodeResult() == 2)
                        {
                            Api.SetSessionResult(SessionResultType.SessionResultType_INPUT_ERROR2);
                        }
                        else
                        {
                            Api.SetSessionResult(SessionResultType.SessionResultType_INPUT_ERROR);
                        }
                    }
                }
                else if (command == "EndAction" || command == "StayAction" || command == "BindAccount")
                {
                    // Refreshes achievements when the bound account matches.
                    if (Ixrelin.Db.Api.IsMatchBindAccount())
                    {
                        Ixrelin.Common.Api.UpdateAchievements();
                    }
                }
                else if (command == "Fairy" || command == "Gacha" || command == "ComposeCard")
                {
                    // Any non-zero server code becomes TERM_OUT for these commands. FairyToRevival
                    // maps it to ITEM_FULL instead.
                    if (Ixrelin.Db.Api.GetServerErrorCode() != 0)
                    {
                        Api.SetSessionResult(SessionResultType.SessionResultType_TERM_OUT);
                    }
                }
                else if (command == "FairyToRevival")
                {
                    if (Ixrelin.Db.Api.GetServerErrorCode() != 0)
                    {
                        Api.SetSessionResult(SessionResultType.SessionResultType_ITEM_FULL);
                    }
                }
                else if (command == "ItemShop" || command == "PartyShop")
                {
                    // Shop code 1 becomes TERM_OUT and code 2 becomes ITEM_FULL; other codes set
                    // nothing.
                    if (Ixrelin.Db.Api.GetServerErrorCode() == 1)
                    {
                        Api.SetSessionResult(SessionResultType.SessionResultType_TERM_OUT);
                    }
                    else if (Ixrelin.Db.Api.GetServerErrorCode() == 2)
                    {
                        Api.SetSessionResult(SessionResultType.SessionResultType_ITEM_FULL);
                    }
                }
            }
            else if (command == "BindAccount" && Ixrelin.Db.Api.IsMatchBindAccount())
            {
                // Even with an error or no reply, a matching bound account still refreshes
                // achievements after BindAccount.
                Ixrelin.Common.Api.UpdateAchievements();
            }

            // Advanced once per command, whatever the outcome.
            Instance.IncrementSaveDataId();

            yield return null;
        }

        /// <summary>
        /// Fetches the warehouse save data on a worker thread.
        /// </summary>
        private static void ExecWareHouse(object arg)
        {
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;

            byte[] savedata = null;

            savedata = client.ExecWareHouse();

            Instance.SetWareHouseSaveData(savedata);
        }

        /// <summary>
        /// Skipped in trial mode. A non-null tag with no warehouse created yet passes null to Db
        /// and sends nothing. Otherwise the reply goes to Db when no error occurred; a failed
        /// request sets code 42.
        /// </summary>
        public static IEnumerator execWareHouse(object tag)
        {
            if (Ixrelin.App.Api.IsTrialMode())
            {
                yield break;
            }

            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            if (tag != null && !Ixrelin.Db.Api.IsCreatedWareHouse())
            {
                Ixrelin.Db.Api.ServerToWareHouseServerSaveData(null);
                yield break;
            }

            ExecCommandFunc func = ExecWareHouse;
            var ctx = System.Threading.Tasks.Task.Run(() => func(tag));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                ctx.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(42);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            if (!Api.IsSessionError() && Instance.WareHouseSaveData != null)
            {
                Ixrelin.Db.Api.ServerToWareHouseServerSaveData(Instance.WareHouseSaveData);
            }
        }

        private static void ExecPartyItem(object arg)
        {
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;

            byte[] savedata = null;

            // The party index is sent only when role info should be written; otherwise 0xffffffff
            // is sent.
            savedata = client.ExecPartyItem(
                Party.Api.IsWriteRoleInfo() ? DbManager.Instance.party_index : 0xffffffff,
                DbManager.Instance.party_role,
                DbManager.Instance.party_level,
                DbManager.Instance.party_comment,
                DbManager.Instance.find_level_filter,
                DbManager.Instance.find_element_filter,
                DbManager.Instance.stamp_page1,
                DbManager.Instance.stamp_page2,
                DbManager.Instance.stamp_page3,
                DbManager.Instance.stamp_page4,
                DbManager.Instance.stamp_page5,
                DbManager.Instance.stamp_info,
                DbManager.Instance.stamp_info2,
                DbManager.Instance.stamp_info3,
                DbManager.Instance.stamp_info4,
                DbManager.Instance.stamp_table_new
                );

            Instance.SetPartyItemSaveData(savedata);
        }

        /// <summary>
        /// Skipped in trial mode. When party battle is disabled, or the tag is non-null and no
        /// party item data exists yet, Db gets null and nothing is sent. A failed request sets code
        /// 43; on success the write-role flag is cleared before the reply is applied.
        /// </summary>
        public static IEnumerator execPartyItem(object tag)
        {
            if (Ixrelin.App.Api.IsTrialMode())
            {
                yield break;
            }

            if (!Ixrelin.Db.Api.IsEnablePartyBattle())
            {
                Ixrelin.Db.Api.ServerToPartyItemServerSaveData(null);
                yield break;
            }

            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            if (tag != null && !Ixrelin.Db.Api.IsCreatedPartyItem())
            {
                Ixrelin.Db.Api.ServerToPartyItemServerSaveData(null);
                yield break;
            }

            ExecCommandFunc func = ExecPartyItem;
            var ctx = System.Threading.Tasks.Task.Run(() => func(tag));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                ctx.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(43);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            if (!Api.IsSessionError() && Instance.PartyItemSaveData != null)
            {
                Party.Api.ClearWriteRoleInfo();
                Ixrelin.Db.Api.ServerToPartyItemServerSaveData(Instance.PartyItemSaveData);
            }
        }

        delegate void ExecCodeCreaterFunc(object arg);
        /// <summary>
        /// Creates a present code with a client that has no session id set, and stores the returned
        /// id in Db.
        /// </summary>
        private static void ExecCodeCreater(object arg)
        {
            IxrelinClient client = CreateIxrelinClient();
            string codeId = client.CreatePresentCode(Ixrelin.Db.Api.GetConnectCreateCode());
            Ixrelin.Db.Api.SetConnectCreateCodeId(codeId);
        }

        /// <summary>
        /// Runs even without an account, skipping only on a pending error. A failed request sets
        /// code 40.
        /// </summary>
        public static IEnumerator execCodeCreater(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            ExecCodeCreaterFunc func = ExecCodeCreater;
            var ctx = System.Threading.Tasks.Task.Run(() => func(null));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                ctx.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(40);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        /// <summary>
        /// Resets the weekly and event ranking stamps and the two short-interval player stamps to
        /// DateTime(0). The long-interval following and active-follow stamps keep their values.
        /// </summary>
        public static void clearSocialTime()
        {
            connect_execWeeklyRanking = new DateTime(0);
            connect_execEventRanking = new DateTime(0);
            connect_execFindPlayerTemp = new DateTime(0);
            connect_execListPlayersTemp = new DateTime(0);
        }

        delegate List<byte[]> ExecListPlayersFunc(object arg);
        /// <summary>
        /// Following and Followers page with offset and count. Any other command, null included,
        /// gets the general player list.
        /// </summary>
        private static List<byte[]> ExecListPlayers(object arg)
        {
            ListPlayersParams param = arg as ListPlayersParams;
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            switch (param.command)
            {
                case "Following":
                    return client.GetFollowing(param.offset, param.count);
                case "Followers":
                    return client.GetFollowers(param.offset, param.count);
                default:
                    return client.GetPlayers();
            }
        }

        /// <summary>
        /// Accepts a ListPlayersParams or a command string. Following_time_check is throttled by
        /// the resident UpdateActiveFollowMinute value (30 by default, 1800000 ms) and then sent as
        /// Following; other commands are throttled to one minute. A failed request sets code 16.
        /// </summary>
        public static IEnumerator execListPlayers(object tag)
        {
            ListPlayersParams param = tag as ListPlayersParams;
            if (param == null)
            {
                param = new ListPlayersParams(tag as string);
            }

            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            // Trial mode rebuilds the outer players locally and sends no request.
            if (Ixrelin.App.Api.IsTrialMode())
            {
                DbManager.Instance._outerPlayers = null;
                DbManager.Instance.RepairOuterPlayer();
                yield break;
            }

            if (param.command == "Following_time_check")
            {
                DateTime dateTime = Ixrelin.Db.Api.GetLocalDate();
                int updateActiveFollowMinute = Ixrelin.Field.Api.GetResidentInteger("UpdateActiveFollowMinute", 30);
                if (Math.Abs((int)((dateTime.Ticks - connect_execListPlayers.Ticks) / 10000)) < updateActiveFollowMinute * 60 * 1000)
                {
                    yield break;
                }
                param.command = "Following";
            }
            else
            {
                DateTime dateTime = Ixrelin.Db.Api.GetLocalDate();
                if (Math.Abs((int)((dateTime.Ticks - connect_execListPlayersTemp.Ticks) / 10000)) < 60000)
                {
                    yield break;
                }
            }

            ExecListPlayersFunc func = ExecListPlayers;
            var ctx = System.Threading.Tasks.Task.Run(() => func(param));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                List<byte[]> players = ctx.GetAwaiter().GetResult();
                switch (param.command)
                {
                    case "Following":
                        Ixrelin.Db.Api.SetFollowingOuterPlayers(players);
                        break;
                    case "Followers":
                        Ixrelin.Db.Api.SetFollowersOuterPlayers(players);
                        break;
                    default:
                        Ixrelin.Db.Api.SetOuterPlayers(players);
                        break;
                }

                // A null tag writes the short-interval stamp. Any tag, a command string included,
                // writes the long-interval stamp.
                if (tag == null)
                {
                    connect_execListPlayersTemp = Ixrelin.Db.Api.GetLocalDate();
                }
                else
                {
                    connect_execListPlayers = Ixrelin.Db.Api.GetLocalDate();
                }
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(16);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        delegate byte[] ExecFindPlayerFunc(object arg);
        /// <summary>
        /// Looks up one player by user id; execFindPlayer passes its tag through unchanged.
        /// </summary>
        private static byte[] ExecFindPlayer(object arg)
        {
            string userid = arg as string;
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            return client.FindPlayer(userid);
        }

        /// <summary>
        /// An empty id looks up the active follow player, throttled by UpdateActiveFollowMinute
        /// minutes; a given id is throttled to one minute. The reply goes to the matching Db slot,
        /// and its stamp is written only on success. A failed request sets code 17.
        /// </summary>
        public static IEnumerator execFindPlayer(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            if (Ixrelin.App.Api.IsTrialMode())
            {
                yield break;
            }

            {
                string userid = tag as string;
                if (string.IsNullOrEmpty(userid))
                {
                    DateTime dateTime = Ixrelin.Db.Api.GetLocalDate();
                    int updateActiveFollowMinute = Ixrelin.Field.Api.GetResidentInteger("UpdateActiveFollowMinute", 30);
                    if (Math.Abs((int)((dateTime.Ticks - connect_execFindPlayer.Ticks) / 10000)) < updateActiveFollowMinute * 60 * 1000)
                    {
                        yield break;
                    }
                }
                else
                {
                    DateTime dateTime = Ixrelin.Db.Api.GetLocalDate();
                    if (Math.Abs((int)((dateTime.Ticks - connect_execFindPlayerTemp.Ticks) / 10000)) < 60000)
                    {
                        yield break;
                    }
                }
            }

            ExecFindPlayerFunc func = ExecFindPlayer;
            var ctx = System.Threading.Tasks.Task.Run(() => func(tag));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                byte[] player = ctx.GetAwaiter().GetResult();
                string userid = tag as string;
                if (string.IsNullOrEmpty(userid))
                {
                    Ixrelin.Db.Api.SetActiveFollowOuterPlayer(player);
                    connect_execFindPlayer = Ixrelin.Db.Api.GetLocalDate();
                }
                else
                {
                    Ixrelin.Db.Api.SetFoundOuterPlayer(player);
                    connect_execFindPlayerTemp = Ixrelin.Db.Api.GetLocalDate();
                }
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(17);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        delegate RankingData ExecGetRankingFunc(object arg);
        /// <summary>
        /// Requests ranking data of the given type, passing 9 as the second argument and null as
        /// the third.
        /// </summary>
        private static RankingData ExecGetRanking(object arg)
        {
            RankingType type = (RankingType)arg;
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            return client.GetRanking(type, 9, null);
        }

        /// <summary>
        /// Trial mode builds a local three-entry ranking and sends no request. Otherwise the weekly
        /// ranking is fetched at most once a minute; a failed request sets code 19.
        /// </summary>
        public static IEnumerator execWeeklyRanking(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            if (Ixrelin.App.Api.IsTrialMode())
            {
                int score = Ixrelin.Battle.Api.GetMissionCount(Ixrelin.Battle.MissionCountType.ScoreTotal);
                // Keeps the larger score: a best of 500 and a current score of 300 give 500.
                int bestScore = g_TrialBestScore < score ? score : g_TrialBestScore;
                RankingData data = new RankingData();
                {
                    RankingRecord item = new RankingRecord();
                    item.score = bestScore;
                    item.rank = 1;
                    data.myRecords.Add(item);
                }
                {
                    RankingRecordDetail item = new RankingRecordDetail();
                    item.rank = 1;
                    item.score = bestScore;
                    item.userId = Ixrelin.Db.Api.GetUserId();
                    data.myRanking.Add(item);
                }
                {
                    RankingRecordDetail item = new RankingRecordDetail();
                    item.rank = 2;
                    item.score = 2;
                    data.myRanking.Add(item);
                }
                {
                    RankingRecordDetail item = new RankingRecordDetail();
                    item.rank = 3;
                    item.score = 1;
                    data.myRanking.Add(item);
                }
                Ixrelin.Db.Api.SetWeeklyRanking(data);

                // Fills the first entry's player from local data, using the entries that
                // SetWeeklyRanking has just stored.
                DbManager.OuterPlayer player = DbManager.Instance.WeeklyRanking.myRanking[0].player;
                player.userId = Ixrelin.Db.Api.GetUserId();
                player.jobLevel = (ushort)Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.Level);
                player.currentDeck = (ushort)Ixrelin.Db.Api.GetCurrentCardDeck();
                DbManager.OuterPlayerDeck playerDeck = player.decks[player.currentDeck];
                playerDeck.jobCard.cardName = Ixrelin.Db.Api.GetJobCardInfoSlot(player.currentDeck).card_name;
                DbManager.CardInfo[] ablityCardInfo = Ixrelin.Db.Api.GetCardInfoSlot(player.currentDeck);
                // Copies four support cards; empty local slots leave those entries unchanged.
                for (int i = 0; i < 4; ++i)
                {
                    DbManager.CardInfo cardInfo = ablityCardInfo[i];
                    if (cardInfo != null)
                    {
                        playerDeck.supportCards[i].cardName = cardInfo.card_name;
                        playerDeck.supportCards[i].level = (byte)cardInfo.level;
                    }
                }
                player.rentalCard.cardName = Ixrelin.Db.Api.GetCardInfoLoaclIndex(Ixrelin.Db.Api.GetRentalCardLoaclIndex()).card_name;
                playerDeck.Repair();

                // Ranks 2 and 3 use two tutorial players from GammaSheet.
                DbManager.Instance.WeeklyRanking.myRanking[1].player = new DbManager.OuterPlayer();
                DbManager.SetupOuterPlayer(ref DbManager.Instance.WeeklyRanking.myRanking[1].player, GammaSheet.Find("outer_tuto_00"));
                DbManager.Instance.WeeklyRanking.myRanking[2].player = new DbManager.OuterPlayer();
                DbManager.SetupOuterPlayer(ref DbManager.Instance.WeeklyRanking.myRanking[2].player, GammaSheet.Find("outer_tuto_01"));

                g_TrialBestScore = bestScore;
                yield break;
            }

            DateTime dateTime = Ixrelin.Db.Api.GetLocalDate();
            if (Math.Abs((int)((dateTime.Ticks - connect_execWeeklyRanking.Ticks) / 10000)) < 60000)
            {
                yield break;
            }

            ExecGetRankingFunc func = ExecGetRanking;
            var ctx = System.Threading.Tasks.Task.Run(() => func(RankingType.Weekly));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                RankingData data = ctx.GetAwaiter().GetResult();
                Ixrelin.Db.Api.SetWeeklyRanking(data);
                connect_execWeeklyRanking = Ixrelin.Db.Api.GetLocalDate();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(19);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        /// <summary>
        /// Event ranking, with the same one-minute throttle and flow as the weekly one. A failed
        /// request sets code 20.
        /// </summary>
        public static IEnumerator execEventRanking(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            if (Ixrelin.App.Api.IsTrialMode())
            {
                yield break;
            }

            DateTime dateTime = Ixrelin.Db.Api.GetLocalDate();
            if (Math.Abs((int)((dateTime.Ticks - connect_execEventRanking.Ticks) / 10000)) < 60000)
            {
                yield break;
            }

            ExecGetRankingFunc func = ExecGetRanking;
            var ctx = System.Threading.Tasks.Task.Run(() => func(RankingType.Event));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                RankingData data = ctx.GetAwaiter().GetResult();
                Ixrelin.Db.Api.SetEventRanking(data);
                connect_execEventRanking = Ixrelin.Db.Api.GetLocalDate();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(20);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        /// <summary>
        /// Not throttled and not skipped in trial mode. A failed request sets code 21.
        /// </summary>
        public static IEnumerator execFacebookRanking(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            ExecGetRankingFunc func = ExecGetRanking;
            var ctx = System.Threading.Tasks.Task.Run(() => func(RankingType.Facebook));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                RankingData data = ctx.GetAwaiter().GetResult();
                Ixrelin.Db.Api.SetWeeklyRankingFacebook(data);
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(21);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        /// <summary>
        /// Not throttled. A failed request sets code 22.
        /// </summary>
        public static IEnumerator execLastWeeklyRanking(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            ExecGetRankingFunc func = ExecGetRanking;
            var ctx = System.Threading.Tasks.Task.Run(() => func(RankingType.LastWeekly));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                RankingData data = ctx.GetAwaiter().GetResult();
                Ixrelin.Db.Api.SetLastWeeklyRanking(data);
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(22);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        /// <summary>
        /// Not throttled. A failed request sets code 23.
        /// </summary>
        public static IEnumerator execLastEventRanking(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            ExecGetRankingFunc func = ExecGetRanking;
            var ctx = System.Threading.Tasks.Task.Run(() => func(RankingType.LastEvent));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                RankingData data = ctx.GetAwaiter().GetResult();
                Ixrelin.Db.Api.SetLastEventRanking(data);
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(23);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        /// <summary>
        /// Not throttled. A failed request sets code 24.
        /// </summary>
        public static IEnumerator execLastFacebookRanking(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            ExecGetRankingFunc func = ExecGetRanking;
            var ctx = System.Threading.Tasks.Task.Run(() => func(RankingType.LastFacebook));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                RankingData data = ctx.GetAwaiter().GetResult();
                Ixrelin.Db.Api.SetLastWeeklyRankingFacebook(data);
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(24);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        delegate void ExecFollowFunc(object arg);
        /// <summary>
        /// Follow and unfollow take the target user id string as their tag.
        /// </summary>
        private static void ExecFollow(object arg)
        {
            string userid = arg as string;
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            client.Follow(userid);
        }

        private static void ExecUnfollow(object arg)
        {
            string userid = arg as string;
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            client.Unfollow(userid);
        }

        /// <summary>
        /// A failed request sets code 25.
        /// </summary>
        public static IEnumerator execFollow(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            ExecFollowFunc func = ExecFollow;
            var ctx = System.Threading.Tasks.Task.Run(() => func(tag));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                ctx.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(25);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        /// <summary>
        /// A failed request sets code 26.
        /// </summary>
        public static IEnumerator execUnfollow(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            ExecFollowFunc func = ExecUnfollow;
            var ctx = System.Threading.Tasks.Task.Run(() => func(tag));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                ctx.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(26);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        /// <summary>
        /// Buys an item through the store, then sends the receipt to the server and consumes it,
        /// with a retry box around the server part. A cancel or a store error sets the session
        /// result and stops before anything is sent.
        /// </summary>
        public static IEnumerator execBuyMagicStone(object tag)
        {
            Api.ResetSessionResult();

            StoreService.Purchase(tag as string, Api.GetUserId());
            while (StoreService.IsPurchasing())
            {
                yield return null;
            }

            if (StoreService.GetPurchaseResult() == StoreResult.UserCanceled)
            {
                Api.SetSessionResult(SessionResultType.SessionResultType_CANCEL);
                yield break;
            }

            if (StoreService.GetPurchaseResult() != StoreResult.OK)
            {
                Api.SetSessionResult(SessionResultType.SessionResultType_ERROR);
                yield break;
            }

            // Waits at least 0.8 seconds of frame time before sending.
            float timer = 0.0f;
            while (timer < 0.8f)
            {
                timer += Ixrelin.App.Api.GetDeltaTime();
                yield return null;
            }

            string purchaseData = StoreService.GetPurchaseData();
            string purchaseSignature = StoreService.GetPurchaseSignature();
            // MagicStone and execPurchaseConsume both read the receipt stored here.
            Ixrelin.Db.Api.SetConnectPurchaseData(purchaseData, purchaseSignature);

            bool retry = false;
            var result = new Ixrelin.Script.Resident.SessionErrorMessageBoxResult();
            do
            {
                retry = false;
                timer = 0.0f;
                Api.ClearSessionError();
                Ixrelin.Gui.Api.BeginLoadingMsg("$sys_mes_01");

                // Queues prepare, data sheet, management list, MagicStone and consume. Only the
                // last task id is watched, together with the 0.8-second minimum.
                Ixrelin.App.Api.AddAsyncCommand(execPrepare, null);
                Ixrelin.App.Api.AddAsyncCommand(FileListInfo.execLoadDataSheetBinary, null);
                Ixrelin.App.Api.AddAsyncCommand(ZoneStateMachine.execDownloadManagementList, null);
                Ixrelin.App.Api.AddAsyncCommand(execCommand, "MagicStone");
                uint task = Ixrelin.App.Api.AddAsyncCommand(execPurchaseConsume, null);
                while (Ixrelin.App.Api.IsExistTaskId(task) || timer < 0.8f)
                {
                    timer += Ixrelin.App.Api.GetDeltaTime();
                    yield return null;
                }

                Ixrelin.Gui.Api.EndLoadingMsg();

                // The message box decides whether the whole batch is queued again.
                IEnumerator messageBox = Ixrelin.Script.Resident.ShowSessionErrorMessageBox(result, false);
                while (messageBox.MoveNext())
                {
                    yield return null;
                }

                if (result.type == Ixrelin.Script.Resident.SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY)
                {
                    retry = true;
                }
            } while (retry);

            if (!Ixrelin.Db.Api.IsTestingMode() && Ixrelin.Db.Api.IsTrackingMode())
            {
                // Tracks the payment only for products listed as InGameItem01 to InGameItem06 in
                // the resident strings, using the matching _price value, or 120 if it is absent.
                for (int i = 1; i <= 6; ++i)
                {
                    string commonStr = "InGameItem" + i.ToString("D2");
                    if (Ixrelin.DataSheet.Api.GetResidentString(commonStr, string.Empty) == tag as string)
                    {
                        Ixrelin.Common.Api.TrackPayment(tag as string, Ixrelin.DataSheet.Api.GetResidentInteger(commonStr + "_price", 120), "JPY", 1);
                        break;
                    }
                }
            }

            // Records the purchase so execPurchases does not send it again. Dictionary.Add throws
            // if the same data string is already present.
            purchase_hash.Add(purchaseData, purchaseData);

            yield return null;
        }

        /// <summary>
        /// Recovers purchases the store still reports. Each one not yet in purchase_hash is sent
        /// with MagicStone and consumed, one at a time. It runs at most once a minute and only
        /// after the store service is ready; a failure sets code 27 and ends the loop.
        /// </summary>
        public static IEnumerator execPurchases(object tag)
        {
            if (!Api.IsInitStoreService())
            {
                yield break;
            }

            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            DateTime dateTime = Ixrelin.Db.Api.GetLocalDate();
            if (Math.Abs((int)((dateTime.Ticks - connect_execPurchases_Download.Ticks) / 10000)) < 60000)
            {
                yield break;
            }

            StoreService.GetPurchases();
            while (StoreService.IsGettingPurchases())
            {
                yield return null;
            }

            for (int i = 0; i < StoreService.GetPurchaseDataCount(); ++i)
            {
                string purchaseData = StoreService.GetPurchaseData(i);
                string purchaseSignature = StoreService.GetPurchaseSignature(i);
                // Set before the hash check, so the connect purchase data ends up as the last
                // entry examined.
                Ixrelin.Db.Api.SetConnectPurchaseData(purchaseData, purchaseSignature);

                if (purchase_hash.ContainsKey(purchaseData))
                {
                    continue;
                }

                IEnumerator iterator = execCommand("MagicStone");
                while (iterator.MoveNext())
                {
                    yield return null;
                }

                iterator = execPurchaseConsume(null);
                while (iterator.MoveNext())
                {
                    yield return null;
                }

                // Stops at the first failure. That purchase stays out of purchase_hash and is
                // tried again on a later call.
                if (Api.IsSessionError())
                {
                    Api.SetSessionErrorCode(27);
                    Api.SetSessionError();
                    break;
                }

                purchase_hash.Add(purchaseData, purchaseData);
            }

            // The stamp is written even after a failure, so the next attempt waits a minute.
            connect_execPurchases_Download = Ixrelin.Db.Api.GetLocalDate();

            yield return null;
        }

        /// <summary>
        /// Consumes the purchase token taken from the stored receipt. A non-zero result sets code
        /// 28.
        /// </summary>
        public static IEnumerator execPurchaseConsume(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            Receipt receipt = new Receipt(Ixrelin.Db.Api.GetConnectPurchaseData());
            StoreService.Consume(receipt.PurchaseToken);
            while (StoreService.IsConsuming())
            {
                yield return null;
            }

            if (StoreService.GetConsumeResult() != 0)
            {
                Api.SetSessionErrorCode(28);
                Api.SetSessionError();
            }
        }

        /// <summary>
        /// Same batch as execCommandCoordinate, but refreshes the connect identifier once before
        /// the first attempt; retries reuse that identifier.
        /// </summary>
        public static IEnumerator execCommandCoordinateWithIdentifier(object tag)
        {
            Api.ResetSessionResult();
            Ixrelin.Db.Api.RefreshConnectIdentifier();

            bool retry = false;
            var result = new Ixrelin.Script.Resident.SessionErrorMessageBoxResult();
            do
            {
                retry = false;
                float timer = 0.0f;
                Api.ClearSessionError();
                Ixrelin.Gui.Api.BeginLoadingMsg("$sys_mes_01");

                Ixrelin.App.Api.AddAsyncCommand(execPrepare, null);
                Ixrelin.App.Api.AddAsyncCommand(FileListInfo.execLoadDataSheetBinary, null);
                Ixrelin.App.Api.AddAsyncCommand(ZoneStateMachine.execDownloadManagementList, null);

                // The tag is either a single command string or an array of strings, queued in
                // array order.
                string[] command_strings = tag as string[];
                uint task = 0;
                if (command_strings == null)
                {
                    task = Ixrelin.App.Api.AddAsyncCommand(execCommand, tag as string);
                }
                else
                {
                    for (int i = 0; i < command_strings.Length; ++i)
                    {
                        task = Ixrelin.App.Api.AddAsyncCommand(execCommand, command_strings[i]);
                    }
                }
                // Purchase recovery and notification setup follow the commands, so task ends up as
                // the id of the last one queued.
                task = Ixrelin.App.Api.AddAsyncCommand(execPurchases, null);
                task = Ixrelin.App.Api.AddAsyncCommand(execInitRemoteNotification, null);

                // Waits until the last queued task is gone and at least 0.8 seconds have passed,
                // which keeps the loading message on screen at least that long.
                while (Ixrelin.App.Api.IsExistTaskId(task) || timer < 0.8f)
                {
                    timer += Ixrelin.App.Api.GetDeltaTime();
                    yield return null;
                }

                Ixrelin.Gui.Api.EndLoadingMsg();

                IEnumerator messageBox = Ixrelin.Script.Resident.ShowSessionErrorMessageBox(result, false);
                while (messageBox.MoveNext())
                {
                    yield return null;
                }

                if (result.type == Ixrelin.Script.Resident.SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY)
                {
                    retry = true;
                }
            } while (retry);

            yield return null;
        }

        /// <summary>
        /// Queues prepare, the data downloads, the given commands, purchase recovery and
        /// notification setup. It then shows the session error box and repeats the whole batch
        /// while the player picks retry.
        /// </summary>
        public static IEnumerator execCommandCoordinate(object tag)
        {
            Api.ResetSessionResult();

            bool retry = false;
            var result = new Ixrelin.Script.Resident.SessionErrorMessageBoxResult();
            do
            {
                retry = false;
                float timer = 0.0f;
                Api.ClearSessionError();
                Ixrelin.Gui.Api.BeginLoadingMsg("$sys_mes_01");

                Ixrelin.App.Api.AddAsyncCommand(execPrepare, null);
                Ixrelin.App.Api.AddAsyncCommand(FileListInfo.execLoadDataSheetBinary, null);
                Ixrelin.App.Api.AddAsyncCommand(ZoneStateMachine.execDownloadManagementList, null);

                string[] command_strings = tag as string[];
                uint task = 0;
                if (command_strings == null)
                {
                    task = Ixrelin.App.Api.AddAsyncCommand(execCommand, tag as string);
                }
                else
                {
                    for (int i = 0; i < command_strings.Length; ++i)
                    {
                        task = Ixrelin.App.Api.AddAsyncCommand(execCommand, command_strings[i]);
                    }
                }
                task = Ixrelin.App.Api.AddAsyncCommand(execPurchases, null);
                task = Ixrelin.App.Api.AddAsyncCommand(execInitRemoteNotification, null);

                while (Ixrelin.App.Api.IsExistTaskId(task) || timer < 0.8f)
                {
                    timer += Ixrelin.App.Api.GetDeltaTime();
                    yield return null;
                }

                Ixrelin.Gui.Api.EndLoadingMsg();

                IEnumerator messageBox = Ixrelin.Script.Resident.ShowSessionErrorMessageBox(result, false);
                while (messageBox.MoveNext())
                {
                    yield return null;
                }

                if (result.type == Ixrelin.Script.Resident.SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY)
                {
                    retry = true;
                }
            } while (retry);

            yield return null;
        }

        /// <summary>
        /// Like execCommandCoordinateWithIdentifier, but queues arbitrary callbacks, each with its
        /// own tag, from one OriginalCommandArg or an array of them.
        /// </summary>
        public static IEnumerator execOriginalCommandCoordinate(object tag)
        {
            Api.ResetSessionResult();
            Ixrelin.Db.Api.RefreshConnectIdentifier();

            bool retry = false;
            var result = new Ixrelin.Script.Resident.SessionErrorMessageBoxResult();
            do
            {
                retry = false;
                float timer = 0.0f;
                Api.ClearSessionError();
                Ixrelin.Gui.Api.BeginLoadingMsg("$sys_mes_01");

                Ixrelin.App.Api.AddAsyncCommand(execPrepare, null);
                Ixrelin.App.Api.AddAsyncCommand(FileListInfo.execLoadDataSheetBinary, null);
                Ixrelin.App.Api.AddAsyncCommand(ZoneStateMachine.execDownloadManagementList, null);

                OriginalCommandArg[] command_args = tag as OriginalCommandArg[];
                uint task = 0;
                if (command_args == null)
                {
                    OriginalCommandArg arg = tag as OriginalCommandArg;
                    task = Ixrelin.App.Api.AddAsyncCommand(arg.callback, arg.tag);
                }
                else
                {
                    for (int i = 0; i < command_args.Length; ++i)
                    {
                        OriginalCommandArg arg = command_args[i];
                        task = Ixrelin.App.Api.AddAsyncCommand(arg.callback, arg.tag);
                    }
                }
                task = Ixrelin.App.Api.AddAsyncCommand(execPurchases, null);
                task = Ixrelin.App.Api.AddAsyncCommand(execInitRemoteNotification, null);

                while (Ixrelin.App.Api.IsExistTaskId(task) || timer < 0.8f)
                {
                    timer += Ixrelin.App.Api.GetDeltaTime();
                    yield return null;
                }

                Ixrelin.Gui.Api.EndLoadingMsg();

                IEnumerator messageBox = Ixrelin.Script.Resident.ShowSessionErrorMessageBox(result, false);
                while (messageBox.MoveNext())
                {
                    yield return null;
                }

                if (result.type == Ixrelin.Script.Resident.SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY)
                {
                    retry = true;
                }
            } while (retry);

            yield return null;
        }

        /// <summary>
        /// Queues only execPrepare and the callback. execTaskCoordinateOnlyRetry passes true as the
        /// message box's second argument instead of false.
        /// </summary>
        public static IEnumerator execTaskCoordinate(object tag)
        {
            return execTaskCoordinate_(tag, false);
        }

        public static IEnumerator execTaskCoordinateOnlyRetry(object tag)
        {
            return execTaskCoordinate_(tag, true);
        }

        /// <summary>
        /// The callback is queued with a null tag; the tag object only carries the callback.
        /// </summary>
        public static IEnumerator execTaskCoordinate_(object tag, bool only_retry)
        {
            Api.ResetSessionResult();

            bool retry = false;
            var result = new Ixrelin.Script.Resident.SessionErrorMessageBoxResult();
            do
            {
                retry = false;
                float timer = 0.0f;
                Api.ClearSessionError();
                Ixrelin.Gui.Api.BeginLoadingMsg("$sys_mes_01");

                Ixrelin.App.Api.AddAsyncCommand(execPrepare, null);

                execTaskCoordinateObject tag_object = tag as execTaskCoordinateObject;
                uint task = Ixrelin.App.Api.AddAsyncCommand(tag_object.callback, null);

                while (Ixrelin.App.Api.IsExistTaskId(task) || timer < 0.8f)
                {
                    timer += Ixrelin.App.Api.GetDeltaTime();
                    yield return null;
                }

                Ixrelin.Gui.Api.EndLoadingMsg();

                IEnumerator messageBox = Ixrelin.Script.Resident.ShowSessionErrorMessageBox(result, only_retry);
                while (messageBox.MoveNext())
                {
                    yield return null;
                }

                if (result.type == Ixrelin.Script.Resident.SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY)
                {
                    retry = true;
                }
            } while (retry);

            yield return null;
        }

        /// <summary>
        /// Captures the social id at queue time, so BindAccount uses the id present when it was
        /// queued, and returns the queued task id.
        /// </summary>
        public static uint AddBindAccountAsyncCommand()
        {
            socialId = Ixrelin.Common.Api.IsSocialAuthenticated ? Ixrelin.Common.Api.SocialId : null;
            return Ixrelin.App.Api.AddAsyncCommand(execCommand, "BindAccount");
        }

        /// <summary>
        /// Runs the Resident SequenceStart script with "account" and steps it to its end.
        /// </summary>
        public static IEnumerator execBindAccount(object tag)
        {
            object[] obj = new object[] { "account", null };
            IEnumerator iterator = (IEnumerator)CSharpVm.Instance.execScript("Resident", "SequenceStart", obj);
            while (iterator.MoveNext())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Creates the account and binds social state in one batch, repeating it while the box asks
        /// for retry. FORCE_OVERRIDE repeats with a forced upload of the local account, and
        /// NONE_OVERRIDE repeats with a restore from the cloud state; both reset the session result
        /// first.
        /// </summary>
        public static IEnumerator execCreateAccount(object tag)
        {
            Api.ResetSessionResult();

            bool retry = false;
            bool forceOverride = false;
            bool noneOverride = false;
            var result = new Ixrelin.Script.Resident.SessionErrorMessageBoxResult();
            do
            {
                retry = false;
                float timer = 0.0f;
                Api.ClearSessionError();
                Ixrelin.Gui.Api.BeginLoadingMsg("$sys_mes_01");

                Ixrelin.App.Api.AddAsyncCommand(execRegister, null);
                // Queued right after execRegister.
                ZoneStateMachine.StartConnect(true, null);

                // Once bindSocialAccount is true, the normal bind step is not queued again on
                // retry.
                if (Ixrelin.Common.Api.IsSocialAuthenticated)
                {
                    if (!noneOverride)
                    {
                        if (forceOverride)
                        {
                            Ixrelin.App.Api.AddAsyncCommand(Ixrelin.Common.Api.ForceBindSocialAccount, null);
                        }
                        else if (!bindSocialAccount)
                        {
                            Ixrelin.App.Api.AddAsyncCommand(Ixrelin.Common.Api.BindSocialAccount, null);
                        }
                    }
                    else
                    {
                        Ixrelin.App.Api.AddAsyncCommand(Ixrelin.Common.Api.RestoreSocialAccount, null);
                        Ixrelin.App.Api.AddAsyncCommand(Ixrelin.Common.Api.RestoreSocialAccountConfirm, null);
                    }
                }

                AddBindAccountAsyncCommand();
                // ChangeName is the last task queued and the one watched.
                uint task = Ixrelin.App.Api.AddAsyncCommand(execCommand, "ChangeName");

                while (Ixrelin.App.Api.IsExistTaskId(task) || timer < 0.8f)
                {
                    timer += Ixrelin.App.Api.GetDeltaTime();
                    yield return null;
                }

                Ixrelin.Gui.Api.EndLoadingMsg();

                IEnumerator messageBox = Ixrelin.Script.Resident.ShowSessionErrorMessageBox(result, true);
                while (messageBox.MoveNext())
                {
                    yield return null;
                }

                if (result.type == Ixrelin.Script.Resident.SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY)
                {
                    retry = true;
                }
                else if (result.type == Ixrelin.Script.Resident.SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_FORCE_OVERRIDE)
                {
                    retry = true;
                    forceOverride = true;
                    Api.ResetSessionResult();
                }
                else if (result.type == Ixrelin.Script.Resident.SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_NONE_OVERRIDE)
                {
                    retry = true;
                    noneOverride = true;
                    Api.ResetSessionResult();
                }
            } while (retry);

            // After a forced upload, shows one OK box naming the social account, unless the game
            // is returning to title.
            if (!Ixrelin.Zone.Api.IsReturnToTitle() && Ixrelin.Common.Api.IsSocialAuthenticated && forceOverride)
            {
                GuiMessageBox.Param param = new GuiMessageBox.Param(
                    GuiMessageBox.Buttons.OK,
                    string.Empty,
                    string.Format(new GuiText("$sys_msg_35").GetDisplayText(), Ixrelin.Common.Api.SocialAccountName),
                    GuiMessageBox.Skin.Default,
                    Ixrelin.Gui.Constants.SortId.MessageBox,
                    false,
                    (Ixrelin.Gui.Constants.SoundEffectKind[])null);
                Ixrelin.Gui.Api.GuiHandle handle = Ixrelin.Gui.Api.CreateMessageBox(param);
                int idx = -1;
                // Polls each frame until CheckMessageBox returns a button index other than -1.
                while (idx == -1)
                {
                    idx = Ixrelin.Gui.Util.CheckMessageBox(ref handle);
                    yield return null;
                }
                Ixrelin.Gui.Api.DestroyProduct(handle);
            }

            yield return null;
        }

        /// <summary>
        /// Asks the server for a secret code with a fresh client, which is disposed afterwards.
        /// </summary>
        public static string CreateSecretCode()
        {
            using (var client = CreateIxrelinClient())
            {
                return client.CreateSecretCode();
            }
        }

        /// <summary>
        /// Restores credentials from a secret code and overwrites the local account file with them.
        /// </summary>
        public static void RestoreSecret(string secretCode)
        {
            using (var client = CreateIxrelinClient())
            {
                var accountData = client.RestoreSecret(secretCode);
                WriteAccountData(Instance.accountPath, accountData.userid, accountData.password, accountData.hostname);
            }
        }

        /// <summary>
        /// Writes the current layout: a random 16-byte IV, then AES-128-CBC with PKCS7 over 80
        /// bytes holding the user id, the password and up to 48 bytes of zero-padded UTF-8 host
        /// name. ReadAccountData reads it back.
        /// </summary>
        private static void WriteAccountData(string ph, Guid userid, Guid passwd, string hostName)
        {
            RijndaelManaged encryption = new RijndaelManaged();

            encryption.BlockSize = 128;
            encryption.KeySize = 128;
            encryption.Key = accountKey;
            encryption.Mode = CipherMode.CBC;
            encryption.Padding = PaddingMode.PKCS7;

            encryption.GenerateIV();

            byte[] dataBytes = new byte[16 * 2 + 24 * 2];
            Buffer.BlockCopy(userid.ToByteArray(), 0, dataBytes, 0, 16);
            Buffer.BlockCopy(passwd.ToByteArray(), 0, dataBytes, 16, 16);

            byte[] hostnametmp = Encoding.UTF8.GetBytes(hostName);
            Buffer.BlockCopy(hostnametmp, 0, dataBytes, 32, hostnametmp.Length);

            byte[] encryptedBytes = encryption.CreateEncryptor().TransformFinalBlock(dataBytes, 0, dataBytes.Length);

            byte[] tmp = new byte[encryption.IV.Length + encryptedBytes.Length];
            Buffer.BlockCopy(encryption.IV, 0, tmp, 0, encryption.IV.Length);
            Buffer.BlockCopy(encryptedBytes, 0, tmp, encryption.IV.Length, encryptedBytes.Length);

            System.IO.File.WriteAllBytes(ph, tmp);
        }

        /// <summary>
        /// Logs in with another account's credentials on a lite client and fetches its save data
        /// through InquireInfomaion with eight empty strings. An empty session gives null.
        /// </summary>
        private static byte[] ExecGetServerSaveData(AccountData accountData)
        {
            IxrelinClientLite client = new IxrelinClientLite(accountData.hostname, serverPort, encryptedNetwork);
            Guid session = client.Login(accountData.userid, accountData.password, device_name, graphics_name, opengl_version, operating_system);
            if (session == Guid.Empty)
            {
                return null;
            }
            string[] arg = new string[8];
            for (int i = 0; i < arg.Length; ++i)
            {
                arg[i] = string.Empty;
            }
            return client.InquireInfomaion(0, arg);
        }

        /// <summary>
        /// Reads the name at OFFSET_PLAYER_NAME up to the first zero byte, at most 40 bytes.
        /// </summary>
        private static string GetPlayerNameFrom(byte[] serverSaveData)
        {
            int str_len = 0;
            for (int i = 0; i < PLAYER_NAME_LENGTH; ++i)
            {
                if (serverSaveData[OFFSET_PLAYER_NAME + i] == 0)
                {
                    break;
                }
                ++str_len;
            }

            return Encoding.UTF8.GetString(serverSaveData, OFFSET_PLAYER_NAME, str_len);
        }

        /// <summary>
        /// Compares the account stored in the social cloud state with the local file. The same
        /// account is only marked bound. No cloud data, or a cloud account whose login gives no
        /// session, uploads the local account. A cloud account with save data records its name,
        /// level and magicStone and sets EXIT_DIFFER_ACCOUNT.
        /// </summary>
        public IEnumerator BindSocialAccount()
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Ixrelin.Common.Api.IsSocialAuthenticated == false)
            {
                Api.SetSessionError();
                yield break;
            }

            bool completed = false;
            byte[] loadData = null;
            bool loadSuccess = false;
            // The callback may arrive later; the coroutine polls completed each frame.
            AndroidPlatform.Instance.LoadState((result, data) =>
            {
                loadSuccess = result;
                loadData = data;
                completed = true;
            });

            while (!completed)
            {
                yield return null;
            }

            if (!loadSuccess)
            {
                Api.SetSessionErrorCode(29);
                Api.SetSessionError();
                yield break;
            }

            AccountData bindedAccountData = null;
            // Cloud layout: 16 bytes of user id, 16 bytes of password, then the host name in the
            // remaining bytes. This is the order the upload below writes.
            if (loadData != null)
            {
                byte[] userid = new byte[16];
                Array.Copy(loadData, userid, userid.Length);
                byte[] password = new byte[16];
                Array.Copy(loadData, userid.Length, password, 0, password.Length);

                bindedAccountData = new AccountData();
                bindedAccountData.userid = new System.Guid(userid);
                bindedAccountData.password = new System.Guid(password);
                bindedAccountData.hostname = Encoding.UTF8.GetString(loadData, userid.Length + password.Length, loadData.Length - (userid.Length + password.Length));
            }

            if (System.IO.File.Exists(accountPath) == false)
            {
                yield return null;
            }

            bool needUpload = false;
            AccountData accountData = ReadAccountData(accountPath);
            if (accountData == null)
            {
                accountData = ReadOldAccountData(accountPath);
            }
            if (bindedAccountData != null)
            {
                // Any difference in id, password or host counts as another account.
                if (bindedAccountData.userid != accountData.userid || bindedAccountData.password != accountData.password || bindedAccountData.hostname != accountData.hostname)
                {
                    Func<AccountData, byte[]> func = ExecGetServerSaveData;
                    var ctx = System.Threading.Tasks.Task.Run(() => func(bindedAccountData));

                    while (ctx.IsCompleted == false)
                    {
                        yield return null;
                    }

                    byte[] serverSaveData = null;
                    try 
                    { 
                        serverSaveData = ctx.GetAwaiter().GetResult();
                    }
                    catch (Exception e)
                    {
                        string errMsg = e.ToString();
                        Api.SetSessionErrorCode(12);
                        Api.SetSessionError();
                        IxrelinClient.ResetSession();
                        yield break;
                    }
                    
                    // Null means the other account's login returned an empty session, and the
                    // local account is uploaded instead.
                    if (serverSaveData != null)
                    {
                        int magicStone = BitConverter.ToInt32(serverSaveData, OFFSET_MAGIC_STONE);
                        int level = BitConverter.ToInt32(serverSaveData, OFFSET_LEVEL);
                        string playerName = GetPlayerNameFrom(serverSaveData);
                        Api.SetDifferAccountInfo(playerName, level, magicStone);
                        Api.SetSessionResult(SessionResultType.SessionResultType_EXIT_DIFFER_ACCOUNT);
                        bindSocialAccount = true;
                        yield break;
                    }
                    needUpload = true;
                }
                else
                {
                    bindSocialAccount = true;
                    yield break;
                }
            }
            else
            {
                needUpload = true;
            }

            if (needUpload)
            {
                byte[] userid = accountData.userid.ToByteArray();
                byte[] password = accountData.password.ToByteArray();
                byte[] hostname = Encoding.UTF8.GetBytes(accountData.hostname);
                // Concatenates the user id, password and host name bytes with no length field, so
                // on load the host name is everything after byte 32.
                byte[] saveData = userid.Concat(password).Concat(hostname).ToArray();

                completed = false;
                bool result = false;
                AndroidPlatform.Instance.UpdateState(saveData, (updateResult) =>
                {
                    completed = true;
                    result = updateResult;
                });

                while (!completed)
                {
                    yield return null;
                }

                if (!result)
                {
                    Api.SetSessionErrorCode(30);
                    Api.SetSessionError();
                    yield break;
                }
                bindSocialAccount = true;
            }

            yield break;
        }

        /// <summary>
        /// Uploads the local account to the cloud state without comparing. A failed upload sets
        /// code 31.
        /// </summary>
        public IEnumerator ForceBindSocialAccount()
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Ixrelin.Common.Api.IsSocialAuthenticated == false)
            {
                Api.SetSessionError();
                yield break;
            }

            AccountData accountData = ReadAccountData(accountPath);
            if (accountData == null)
            {
                accountData = ReadOldAccountData(accountPath);
            }
            byte[] userid = accountData.userid.ToByteArray();
            byte[] password = accountData.password.ToByteArray();
            byte[] hostname = Encoding.UTF8.GetBytes(accountData.hostname);
            byte[] saveData = userid.Concat(password).Concat(hostname).ToArray();

            bool completed = false;
            bool result = false;
            AndroidPlatform.Instance.UpdateState(saveData, (updateResult) =>
            {
                completed = true;
                result = updateResult;
            });

            while (!completed)
            {
                yield return null;
            }

            if (!result)
            {
                Api.SetSessionErrorCode(31);
                Api.SetSessionError();
                yield break;
            }
            bindSocialAccount = true;
        }

        /// <summary>
        /// Loads the cloud state and writes it over the local account file. No cloud data sets
        /// EMPTY_ACCOUNT and keeps the file; a failed load sets code 32.
        /// </summary>
        public IEnumerator RestoreSocialAccount()
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Ixrelin.Common.Api.IsSocialAuthenticated == false)
            {
                Api.SetSessionError();
                yield break;
            }

            bool completed = false;
            byte[] loadData = null;
            bool success = false;
            AndroidPlatform.Instance.LoadState((result, data) =>
            {
                success = result;
                loadData = data;
                completed = true;
            });

            while (!completed)
            {
                yield return null;
            }

            if (!success)
            {
                Api.SetSessionErrorCode(32);
                Api.SetSessionError();
                yield break;
            }

            if (loadData == null)
            {
                Api.SetSessionResult(SessionResultType.SessionResultType_EMPTY_ACCOUNT);
                yield break;
            }

            byte[] userid = new byte[16];
            Array.Copy(loadData, userid, userid.Length);
            byte[] password = new byte[16];
            Array.Copy(loadData, userid.Length, password, 0, password.Length);
            Guid accountDataUserid = new System.Guid(userid);
            Guid accountDataPassword = new System.Guid(password);
            string hostname = Encoding.UTF8.GetString(loadData, userid.Length + password.Length, loadData.Length - (userid.Length + password.Length));
            WriteAccountData(accountPath, accountDataUserid, accountDataPassword, hostname);
        }

        private static void ExecBindFacebookUser(string facebookId)
        {
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            client.BindFacebookUser(facebookId);
        }

		delegate void ExecBindFacebookUserFunc(string facebookId);
        /// <summary>
        /// A failed request sets code 33.
        /// </summary>
        public static IEnumerator execBindFacebookUser(object tag)
        {
            string facebookId = tag as string;

            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

			ExecBindFacebookUserFunc func = ExecBindFacebookUser;
            var ctx = System.Threading.Tasks.Task.Run(() => func(facebookId));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                ctx.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(33);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        private static void ExecUpdateFacebookFriends(List<string> facebookIds)
        {
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            client.UpdateFacebookFriends(facebookIds);
        }

		delegate void ExecUpdateFacebookFriendsFunc(List<string> facebookIds);
        /// <summary>
        /// A failed request sets code 34.
        /// </summary>
        public static IEnumerator execUpdateFacebookFriends(object tag)
        {
            List<string> facebookIds = tag as List<string>;

            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            ExecUpdateFacebookFriendsFunc func = ExecUpdateFacebookFriends;
            var ctx = System.Threading.Tasks.Task.Run(() => func(facebookIds));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                ctx.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(34);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        private static List<string> ExecFindFacebookUsers(List<string> facebookIds)
        {
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            List<string> userIds = new List<string>();
            for (int i = 0, numFacebookIds = facebookIds.Count; i < numFacebookIds; i++)
            {
                userIds.Add(client.FindFacebookUser(facebookIds[i]));
            }
            return userIds;
        }

		delegate List<string> ExecFindFacebookUsersFunc(List<string> facebookIds);
        /// <summary>
        /// Maps each Facebook id to the user id found at the same index, rebuilding
        /// FacebookId2UserId. A duplicate id makes Dictionary.Add throw, which ends as session
        /// error 35.
        /// </summary>
        public static IEnumerator execFindFacebookUsers(object tag)
        {
            List<string> facebookIds = tag as List<string>;
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            ExecFindFacebookUsersFunc func = ExecFindFacebookUsers;
            var ctx = System.Threading.Tasks.Task.Run(() => func(facebookIds));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                List<string> userIds = ctx.GetAwaiter().GetResult(); ;
                FacebookId2UserId.Clear();
                int idCount = facebookIds.Count;
                for (int i = 0; i < idCount; i++)
                {
                    FacebookId2UserId.Add(facebookIds[i], userIds[i]);
                }
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(35);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        private static List<string> ExecFindFacebookUserFacebookIds(List<string> userIds)
        {
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            List<string> facebookIds = new List<string>();
            for (int i = 0, numUserIds = userIds.Count; i < numUserIds; i++)
            {
                facebookIds.Add(client.FindFacebookUserFacebookId(userIds[i]));
            }
            return facebookIds;
        }

		delegate List<string> ExecFindFacebookUserFacebookIdsFunc(List<string> userIds);
        /// <summary>
        /// Maps each user id to the Facebook id at the same index, rebuilding UserId2FacebookId. A
        /// failure, a duplicate id included, sets code 36.
        /// </summary>
        public static IEnumerator execFindFacebookUserFacebookIds(object tag)
        {
            List<string> userIds = tag as List<string>;

            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            ExecFindFacebookUserFacebookIdsFunc func = ExecFindFacebookUserFacebookIds;
            var ctx = System.Threading.Tasks.Task.Run(() => func(userIds));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                List<string> facebookIds = ctx.GetAwaiter().GetResult();
                UserId2FacebookId.Clear();
                int idCount = userIds.Count;
                for (int i = 0; i < idCount; i++)
                {
                    UserId2FacebookId.Add(userIds[i], facebookIds[i]);
                }
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(36);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }

            yield return null;
        }

        /// <summary>
        /// Clears the cancel and error state before each Facebook operation.
        /// </summary>
        private static void StartFacebookOperation()
        {
            FacebookCancelled = false;
            FacebookErrorMessage = null;
        }

        /// <summary>
        /// Steps a Facebook coroutine and turns exceptions into state. Cancellation sets
        /// FacebookCancelled, other errors store their text, and both end the caller's loop.
        /// </summary>
        private static bool FacebookMoveNext(IEnumerator enumerator)
        {
            try
            {
                return enumerator.MoveNext();
            }
            catch (FacebookCancelledException)
            {
                FacebookCancelled = true;
                return false;
            }
            catch (Exception e)
            {
                FacebookErrorMessage = e.ToString();
                return false;
            }
        }
        
		/// <summary>
		/// Result state shared by the Facebook coroutines; callers read it after the coroutine
		/// ends.
		/// </summary>
		public static bool FacebookCancelled = false;
        public static string FacebookErrorMessage;
        public static string FacebookRequestId;
        public static List<FacebookRequest> FacebookAppRequests = new List<FacebookRequest>();
        public static List<FacebookUser> FacebookInvitableFriends = new List<FacebookUser>();
        public static List<FacebookUser> FacebookFriends = new List<FacebookUser>();
        /// <summary>
        /// Rebuilt on each run of execFindFacebookUsers and execFindFacebookUserFacebookIds.
        /// </summary>
        public static Dictionary<string, string> FacebookId2UserId = new Dictionary<string, string>();
        public static Dictionary<string, string> UserId2FacebookId = new Dictionary<string, string>();

        public static bool IsFacebookInitialized { get { return FacebookClient.IsInitialized; } }
        public static bool IsFacebookLoggedIn { get { return FacebookClient.IsLoggedIn; } }
        public static string FacebookUserId { get { return FacebookClient.UserId; } }

        public static void FacebookInit()
        {
            FacebookClient.Init();
        }

        public static IEnumerator FacebookLogin(object tag)
        {
            StartFacebookOperation();

            var ctx = FacebookClient.Login();
            while (FacebookMoveNext(ctx))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Logs out and clears every cached Facebook list and state field.
        /// </summary>
        public static void FacebookLogout()
        {
            FacebookClient.Logout();
            FacebookCancelled = false;
            FacebookErrorMessage = null;
            FacebookAppRequests.Clear();
            FacebookInvitableFriends.Clear();
            FacebookFriends.Clear();
            FacebookRequestId = null;
        }

        /// <summary>
        /// Clears the list first; the request then fills it while it runs.
        /// </summary>
        public static IEnumerator GetFacebookAppRequests(object tag)
        {
            StartFacebookOperation();
            FacebookAppRequests.Clear();

            var ctx = FacebookClient.GetAppRequests(FacebookAppRequests);
            while (FacebookMoveNext(ctx))
            {
                yield return null;
            }
        }

        public static IEnumerator DeleteFacebookAppRequest(object tag)
        {
            StartFacebookOperation();

            var requestId = (string)tag;

            var ctx = FacebookClient.DeleteRequest(requestId);
            while (FacebookMoveNext(ctx))
            {
                yield return null;
            }
        }

        public static IEnumerator GetFacebookInvitableFriends(object tag)
        {
            StartFacebookOperation();
            FacebookInvitableFriends.Clear();

            var ctx = FacebookClient.GetInvitableFriends(FacebookInvitableFriends);
            while (FacebookMoveNext(ctx))
            {
                yield return null;
            }
        }

        public static IEnumerator GetFacebookFriends(object tag)
        {
            StartFacebookOperation();
            FacebookFriends.Clear();

			var ctx = FacebookClient.GetFriends(FacebookFriends);
            while (FacebookMoveNext(ctx))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Sends an app request and stores the request id when a response arrives.
        /// </summary>
        public static IEnumerator FacebookInvite(object tag)
        {
            StartFacebookOperation();
            FacebookRequestId = null;

            var data = (FacebookInviteData)tag;
            var response = new Reference<FacebookAppRequest>();

            var ctx = FacebookClient.AppRequest(data.Message, data.To.ToArray(), data.Data, data.Title, response);
            while (FacebookMoveNext(ctx))
            {
                yield return null;
            }

            if (response.Value != null) FacebookRequestId = response.Value.Request;
        }

        private delegate void DeviceTokenFunc(byte[] deviceToken);

        /// <summary>
        /// The token calls run on worker threads, started from execInitRemoteNotification.
        /// </summary>
        private static void AddDeviceToken(byte[] deviceToken)
        {
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            client.AddDeviceToken(deviceToken);
        }

        private static void RemoveDeviceToken(byte[] deviceToken)
        {
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            client.RemoveDeviceToken(deviceToken);
        }

        public static IEnumerator execDummyRemoteNotification(object tag)
        {
            yield break;
        }

        /// <summary>
        /// Registers or unregisters the push token with the server when the message setting is
        /// marked dirty. It is throttled to 5 seconds. The stamp and the dirty flag change only on
        /// success, so a failure is retried on the next call; Add fails with code 36 and remove
        /// with code 37.
        /// </summary>
        public static IEnumerator execInitRemoteNotification(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            if (Api.IsSessionNoneAccount())
            {
                yield break;
            }

            DateTime dateTime = Ixrelin.Db.Api.GetLocalDate();
            if (Math.Abs((int)((dateTime.Ticks - connect_execInitRemoteNotification.Ticks) / 10000)) < 5000)
            {
                yield break;
            }

            // Registers again when there is no token or the last registration failed.
            if (AppNotification.deviceToken == null || AppNotification.registrationError != null)
            {
                AppNotification.RegisterForNotifications();
            }

            if (AppNotification.deviceToken != null && AppNotification.registrationError == null && DbManager.Instance._dirty_disable_message)
            {
                if (Ixrelin.Db.Api.IsEnableMessage())
                {
                    DeviceTokenFunc func = AddDeviceToken;
                    var ctx = System.Threading.Tasks.Task.Run(() => func(AppNotification.deviceToken));
                    while (ctx.IsCompleted == false)
                    {
                        yield return null;
                    }
                    try
                    {
                        ctx.GetAwaiter().GetResult();
                        connect_execInitRemoteNotification = Ixrelin.Db.Api.GetLocalDate();
                        DbManager.Instance._dirty_disable_message = false;
                        Ixrelin.Db.Api.UpdateAppNotification();
                    }
                    catch (Exception e)
                    {
                        string errMsg = e.ToString();

                        Api.SetSessionErrorCode(36);
                        Api.SetSessionError();

                        IxrelinClient.ResetSession();
                    }
                }
                else
                {
                    DeviceTokenFunc func = RemoveDeviceToken;
                    var ctx = System.Threading.Tasks.Task.Run(() => func(AppNotification.deviceToken));
                    while (ctx.IsCompleted == false)
                    {
                        yield return null;
                    }
                    try
                    {
                        ctx.GetAwaiter().GetResult();
                        connect_execInitRemoteNotification = Ixrelin.Db.Api.GetLocalDate();
                        DbManager.Instance._dirty_disable_message = false;
                        Ixrelin.Db.Api.UpdateAppNotification();
                    }
                    catch (Exception e)
                    {
                        string errMsg = e.ToString();

                        Api.SetSessionErrorCode(37);
                        Api.SetSessionError();

                        IxrelinClient.ResetSession();

					    Ixrelin.Debug.Api.ConsoleLogWarning(!MainLoop.IsTTY() ? string.Empty : errMsg);
                    }
                }
            }

            yield break;
        }

        /// <summary>
        /// Fetches the global counter values by name.
        /// </summary>
        private static long[] ExecGetCounterValues(string[] names)
        {
            IxrelinClient client = CreateIxrelinClient();
            client.SessionId = Instance.sessionId;
            return client.GetCounterValues(names);
        }

		delegate long[] ExecGetCounterValuesFunc(string[] names);
        /// <summary>
        /// The names are copied from the table's keys first, so values can be written back by index
        /// without enumerating the dictionary while it changes. The reply must hold one value per
        /// name. A failed request sets code 40.
        /// </summary>
        public static IEnumerator execGetCounterValues(object tag)
        {
            if (Api.IsSessionError())
            {
                Api.SetSessionError();
                yield break;
            }

            var table = Ixrelin.Field.Api.GetGlobalCounterIds();
            string[] names = new string[table.Count];
            table.Keys.CopyTo(names, 0);

            ExecGetCounterValuesFunc func = ExecGetCounterValues;
            var ctx = System.Threading.Tasks.Task.Run(() => func(names));
            while (ctx.IsCompleted == false)
            {
                yield return null;
            }

            try
            {
                var values = ctx.GetAwaiter().GetResult();
                for (int i = 0; i < names.Length; i++)
                {
                    table[names[i]] = values[i];
                }
                Ixrelin.Db.Api.SetGlobalCounter(table);
            }
            catch (Exception e)
            {
                string errMsg = e.ToString();

                Api.SetSessionErrorCode(40);
                Api.SetSessionError();

                IxrelinClient.ResetSession();
            }
        }

        #endregion
    }
}
