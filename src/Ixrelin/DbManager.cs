/*
 * Keeps the client-side player, party, card, mail, region and settings data as public fields on a
 * DbManager that other code reaches through the static Instance. The constructor connects the
 * party managers to each other and fills the job-card array so that no entry is null.
 * GetInfomationItem builds a weighted pool of information entries from data sheets, filtering them
 * by time window, weekday and story progress, and then picks one at random. CheckInfomationMd5
 * hashes the shop and ETC information items and reports whether that hash changed since the
 * previous call. GetItemLabel and the two item-list builders turn item names and counts into
 * display data.
 */
namespace Ixrelin
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using Ixrelin;
	using Ixrelin.App;
	using Ixrelin.Db;

	namespace Db
	{
		public partial class DbManager : IManager
		{
			/// <summary>
			/// Field initializers run before this body, so every manager and array used here
			/// already exists when the wiring below happens.
			/// </summary>
			public DbManager()
			{
				// Links the main party manager to the one built with its second flag set, so the
				// main manager can reach the sub party through _sub_party_manager.
				this.partyManager._sub_party_manager = this.subpartyManager;
				// Slot 0 to 2 of partyManagerSlot take the managers constructed with indices 2, 3
				// and 4, in that order; callers indexing the slot array get partyManager2 at index
				// 0.
				this.partyManagerSlot[0] = this.partyManager2;
				this.partyManagerSlot[1] = this.partyManager3;
				this.partyManagerSlot[2] = this.partyManager4;
				// The bound matches both the _jobCardInfo length and JOB_CARD_INFO_MAX (100);
				// without this loop every element would be null, because new JobCardInfo[100]
				// allocates references only.
				for (int i = 0; i < 100; i++)
				{
					this._jobCardInfo[i] = new JobCardInfo();
				}
			}
			
			/// <summary>
			/// Built during the class's static initialization; the static methods below, such as
			/// GetEventFlag, read player state through this instance rather than through a
			/// parameter.
			/// </summary>
			public static DbManager Instance = new DbManager();
			private const int JOB_SKILL_MAX = 8;
			private const int WEAPON_SKILL_MAX = 12;
			private const int SKILL_MAX = 40;
			/// <summary>
			/// The sub, party and total deck constants step by 12 (12, 24, 36), and
			/// CARD_DECK_SLOT_MAX is the length of _mainCardDeck and the first dimension of
			/// _supportCardDeck.
			/// </summary>
			public const int CARD_DECK_SUB_SLOT = 12;
			public const int CARD_DECK_PARTY_SLOT = 24;
			public const int CARD_DECK_SLOT_MAX = 36;
			/// <summary>
			/// The three NPC slot numbers continue directly after the 36 slots counted by
			/// CARD_DECK_SLOT_MAX, giving 36, 37 and 38.
			/// </summary>
			public const int CARD_DECK_NPC1_SLOT = 36;
			public const int CARD_DECK_NPC2_SLOT = 37;
			public const int CARD_DECK_NPC3_SLOT = 38;
			public const int SUPPORT_CARD_SLOT_MAX = 4;
			/// <summary>
			/// 8192 equals the bit count of the 256 uint entries in storyFlag (256 × 32).
			/// </summary>
			public const int StoryFlagMax = 8192;
			public const int CoopActionSequenceMax = 1024;
			public const int CHALLENGE_REGION_CLEAR_GADGET_MAX = 32;
			public const int MAIL_MAX = 80;
			public const int STORY_FLAG_MAX = 16;
			private const int ACHIEVEMENT_MASK_MAX = 12;
			public const int BonusRegionMax = 8;
			public const int JOB_CARD_INFO_MAX = 100;
			public const int CARD_INFO_MAX = 1024;
			public const int WARE_HOUSE_CARD_INFO_MAX = 2048;
			public const int ITEM_INFO_MAX = 128;
			/// <summary>
			/// Matches the length of partyItem and the scan bound in GetExchangeItemList.
			/// </summary>
			public const int PARTY_ITEM_MAX = 1024;
			public const int QUEST_MASK_MAX = 64;
			private const uint _client_version = 19;
			public bool FirstServerToClientServerSaveData;
			public short _selectRegion = 101;
			public string _selectRegionName = "region0101";
			public string _uninitRegionName = "";
			public short _saveDataVersion;
			public bool _forceChangeRegion;
			public int _stamina;
			public uint _colorStone;
			public uint[] _magicStone = new uint[4];
			public uint[] _colorStones = new uint[8];
			public uint[] _ticket = new uint[11];
			public uint _server_error;
			public uint _licene_count;
			public uint _licene_resoult;
			public ulong _licene_time;
			public uint _serviceMagicStone;
			public uint _worldFlag;
			public uint _regionSaveDataOffset;
			public uint _temporarySaveDataOffset;
			public uint _debugSaveDataOffset;
			public uint _saveDataEndOffset;
			public ulong _staminaDecTime;
			public ushort _serverProgramVersion;
			public ushort _serverDataVersion;
			public int _level;
			public ulong _prevMagicStoneRecoveryTime;
			public int _staminaMax;
			public uint _experience;
			public int _experience_reserve;
			public uint _hp;
			public uint _gill;
			public int _multi_stamina;
			public int _multi_staminaMax;
			public ulong _multi_staminaDecTime;
			public int _multi_level;
			public uint _multi_experience;
			public int _multi_experience_reserve;
			public bool _dailyMissionResult;
			public byte _loginBonusResultStock;
			public byte _loginBonusResult;
			public byte _supportCardMax;
			public ushort _commitCardMax;
			public ushort _commitJobCardMax;
			public ushort _commitJobCardShowMax;
			public ushort _friendRentalCount;
			public ushort _inviteCount;
			public ushort _inviteReserve;
			public ushort _inviteTotal;
			public ushort _shopMask;
			public ushort _cardMax;
			public ushort _wareHouseCardMax;
			public ushort _currentCardDeck;
			public ushort _currentCardDeck2;
			public ushort _rentalCard;
			public ushort _filter_type;
			public ushort _filter_type_;
			public ushort _cardDeckMax;
			public ushort _codeResult;
			public ushort _jobLevel;
			public bool _changeDate;
			public uint[] _quest_mask = new uint[64];
			/// <summary>
			/// GetExchangeItemList reads this with a 1-based index taken from a sheet value, so a
			/// sheet value of 1 reads _itemLimit[0] and the highest usable value is 64.
			/// </summary>
			public ulong[] _itemLimit = new ulong[64];
			public bool _changeLoginSheet;
			public uint _loginBonusMask;
			public ushort _loginBonusId;
			public ushort _lastDay;
			public ulong _loginBonusTime;
			public ushort _loginBonusIndex;
			public bool _changeLoginSheet2;
			public uint _loginBonusMask2;
			public ushort _loginBonusId2;
			public ulong _loginBonusTime2;
			public ushort _loginBonusIndex2;
			public byte _loginBonusResultStock2;
			public byte _loginBonusResult2;
			public uint[] _payMoney = new uint[4];
			public uint _power;
			public uint _pierce;
			public uint _link;
			public uint _critical;
			public uint _speed;
			public uint _guard;
			public uint _jobAttribute_sub;
			public ushort _jobLevel_sub;
			public uint _hp_sub;
			public uint _power_sub;
			public uint _pierce_sub;
			public uint _link_sub;
			public uint _critical_sub;
			public uint _speed_sub;
			public uint _guard_sub;
			public uint _jobAttribute_party;
			public ushort _jobLevel_party;
			public uint _hp_party;
			public uint _power_party;
			public uint _pierce_party;
			public uint _link_party;
			public uint _critical_party;
			public uint _speed_party;
			public uint _guard_party;
			public uint _sabo_count;
			public uint _jobAttribute;
			public ulong _playerHash;
			public uint _managed_version;
			public uint _tutorial_step;
			public string _deviceId = "";
			public string _playerName = "";
			public uint _serverConnectIdentifier;
			public uint _birthday_year;
			public uint _birthday_month;
			public float _cardExpScale;
			public string _userId = "";
			public string _bindAccountId = "";
			/// <summary>
			/// The mail time, item and two argument arrays all share the MAIL_MAX length of 80.
			/// </summary>
			public ulong[] _mailTime = new ulong[80];
			public uint[] _mailItem = new uint[80];
			public ulong[] _mailArg0 = new ulong[80];
			public ulong[] _mailArg1 = new ulong[80];
			public uint[] _storyFlag = new uint[16];
			public uint[] achievementMask = new uint[12];
			public int[] dailyMissionItem = new int[4];
			public int[] dailyMissionItemCount = new int[4];
			public ulong[] bonusRegionEndTime = new ulong[8];
			public uint[] bonusRegionNumber = new uint[8];
			public uint[] newRegion = new uint[16];
			public uint[] openRegion = new uint[16];
			public uint[] historyRegion = new uint[16];
			public uint[] maintenanceRegoin = new uint[16];
			public ushort[] challengeRegionClearGadgetCount = new ushort[32];
			public ulong _updateDecTime;
			public uint[] s_weapon = new uint[8];
			public uint[] k_weapon = new uint[8];
			public uint[] w_weapon = new uint[8];
			public uint[] f_weapon = new uint[8];
			public uint[] _fairy = new uint[8];
			public uint[] s_weapon_new = new uint[8];
			public uint[] k_weapon_new = new uint[8];
			public uint[] w_weapon_new = new uint[8];
			public uint[] f_weapon_new = new uint[8];
			public uint[] _fairy_new = new uint[8];
			public uint[] awake_ability = new uint[16];
			public string _playerComment = "";
			public uint _battleResult;
			public ushort _service_release_counter;
			public bool _buy_specified_gacha;
			public uint _shot_seed;
			public uint _followCount;
			public uint _followMax;
			public uint _mailCount;
			public uint[] storyFlag = new uint[256];
			public bool _firstDailyMission;
			public int dailyMissionType;
			public ushort dailyMissionGetReward;
			public uint dailyMissionTargetValue;
			public uint dailyMissionCurrentValue;
			public ushort lastSelectBattleLevelIndex;
			public uint bonusRegionKey;
			public ushort lastWeeklyRankingIndex;
			public ushort lastEventRankingIndex;
			public uint debug_timeOffsetSecond;
			public uint debug_mask;
			public string _openRegionMd5;
			public string _saleCardTableMd5;
			/// <summary>
			/// GetEventFlag multiplies this by 100; a value of 0 makes that method fall back to its
			/// tutorial and fairy-friend checks.
			/// </summary>
			public int _clearStoryRegion;
			public int _clearSearchRegion;
			public ulong last_network_time;
			public ulong weekly_ranking_end_time;
			public uint strengthen_exp;
			public uint strengthen_gill;
			public uint strengthen_seed;
			public uint multi_strengthen_exp;
			public uint multi_strengthen_gill;
			public uint multi_strengthen_seed;
			public uint awake_card_exist;
			public uint awake_ability_count;
			public uint awake_ability_index;
			public uint awake_ability_direction;
			public ulong datasheetTime;
			public ulong programBuiltTime;
			public string lastSupportUserId;
			public ulong last_weekly_ranking_reward_time;
			public ulong last_event_ranking_reward_time;
			public string lobi_EncryptedExternalID_base64;
			public string lobi_IV_base64;
			public ulong gift_pass_time;
			public uint gift_pass_count;
			public uint[] gift_pass = new uint[6];
			public bool pleiades_init;
			public bool pleiades_flag;
			public ulong pleiades_pass;
			public uint party_stock;
			public uint party_index;
			public uint[,] party_role = new uint[6,4];
			public uint[] party_level = new uint[6];
			public string[] party_comment = new string[6];
			public uint find_level_filter;
			public uint find_element_filter;
			public uint find_range_filter;
			public uint[] stamp_table = new uint[32];
			public uint[] stamp_table_new = new uint[32];
			public uint stamp_page1;
			public uint[,] stamp_info = new uint[3,8];
			public uint[,] stamp_info2 = new uint[3,8];
			public uint[,] stamp_info3 = new uint[3,8];
			public uint[,] stamp_info4 = new uint[3,8];
			public uint stamp_page2;
			public uint stamp_page3;
			public uint stamp_page4;
			public uint stamp_page5;
			public int[] rewardSupportValue = new int[16];
			public uint[] coopActionSequence = new uint[32];
			public RegionSaveData _regionSaveData;
			public bool _confirm_temporarySaveData = true;
			public TemporarySaveData _temporarySaveData;
			public TemporaryRewardItemCore[,] delayRewardItems = new TemporaryRewardItemCore[64,40];
			public bool _clear_temporarySaveData;
			public BackupReward _backupReward;
			/// <summary>
			/// Every entry starts at 65535 (ushort.MaxValue) rather than 0, as do the entries of
			/// _evolveMaterialCard.
			/// </summary>
			public ushort[] _compCard = new ushort[]{65535, 65535, 65535, 65535, 65535, 65535};
			public Api.CARD_COMP_REVIVAL _compRevival;
			public string _compCardBonus = "";
			public ushort _ware_house_mode;
			public ushort[] _saleCard = new ushort[10];
			public ushort _evolveCard;
			public bool _ware_house_neet_fresh = true;
			public bool _party_item_neet_fresh = true;
			public ushort _revivalCard;
			public ushort[] _evolveMaterialCard = new ushort[]{65535, 65535, 65535, 65535, 65535};
			public bool _revivalBoost;
			public string _connectPlayerName;
			public string _connectPlayerComment;
			public string _connectFairy;
			public uint _connectRentalCard;
			public string _connectPresentCode;
			public uint _connectIdentifier;
			public uint _connectBirthDay;
			public uint _connectMailBoxMessage;
			public uint _connectFairyToRevival;
			public uint _connectAwakeSlot;
			public bool _connectAwakeStep;
			public string _connectSecretCode;
			public string _connectCustomer;
			public string _connectOs_version;
			public string _connectApp_version;
			public string _connectModel;
			public string _connectMail;
			public string _connectType1;
			public string _connectType2;
			public string _connectComment;
			public bool _connectJobSheetUseTicket;
			public ushort _connectJobSheetMain;
			public ushort _connectJobSheet;
			public ushort _connectJobPanel;
			public ushort _connectFairyId;
			public string _connectGachaId;
			public short _connectSelectRegion;
			public bool _connectReset;
			public string _connectCodeId;
			public string _connectShopItemId;
			public string _connectPurchaseData = "";
			public string _connectPurchaseSignature = "";
			/// <summary>
			/// Stores DateTime.Now.Ticks, which counts 100-nanosecond units, captured once when the
			/// instance is constructed.
			/// </summary>
			public ulong _realtimeSinceStartup = (ulong)DateTime.Now.Ticks;
			public uint[] _cardTable = new uint[128];
			public uint[] _cardSaleTable = new uint[128];
			public ushort[] _mainCardDeck = new ushort[36];
			/// <summary>
			/// Shaped CARD_DECK_SLOT_MAX × SUPPORT_CARD_SLOT_MAX, which gives four support entries
			/// for each of the 36 deck slots.
			/// </summary>
			public ushort[,] _supportCardDeck = new ushort[36,4];
			public Dictionary<string, List<CardInfo>> _card_dec = new Dictionary<string, List<CardInfo>>();
			public uint _autoSaleFilter;
			public CardInfo[] _cardInfo;
			public CardInfo[] _wareHouseCardInfo = new CardInfo[2048];
			public List<CardInfo> _wareHouseCardList = new List<CardInfo>();
			public Dictionary<string, List<CardInfo>> _ware_house_card_dec = new Dictionary<string, List<CardInfo>>();
			public OuterPlayer[] _outerPlayers;
			public int _outerPlayerReloadCount;
			public OuterPlayer[] _followingOuterPlayers;
			public OuterPlayer[] _followersOuterPlayers;
			public OuterPlayer _foundOuterPlayer;
			public OuterPlayer _activeFollowOuterPlayer;
			public DateTime _activeFollowNetworkTime;
			public OuterPlayer[] _foundOuterPlayers;
			private RankingData _weeklyRanking;
			private RankingData _weeklyRankingFacebook;
			private RankingData _eventRanking;
			private RankingData _lastWeeklyRanking;
			private RankingData _lastWeeklyRankingFacebook;
			private RankingData _lastEventRanking;
			/// <summary>
			/// Each index is a party item number. GetExchangeItemList turns a nonzero count at
			/// index i into an item named "iParty" plus i in four digits.
			/// </summary>
			public ushort[] partyItem = new ushort[1024];
			public ushort[] _selectEquipment = new ushort[72];
			public byte[] _selectSort = new byte[8];
			public byte[] _selectSort2 = new byte[8];
			public byte[] _selectSort3 = new byte[8];
			public byte[] _selectSort_ = new byte[8];
			public byte[] _selectSort2_ = new byte[8];
			public byte[] _selectSort3_ = new byte[8];
			public byte[] _selectSortBook = new byte[8];
			public ushort[] _selectFilter = new ushort[3];
			public ushort[] _selectFilter2 = new ushort[3];
			public ushort[] _selectFilter3 = new ushort[3];
			public ushort[] _selectFilter_ = new ushort[3];
			public ushort[] _selectFilter2_ = new ushort[3];
			public ushort[] _selectFilter3_ = new ushort[3];
			public ushort[] _selectFilterBook = new ushort[3];
			public ushort[] _job_master = new ushort[3];
			public string _currentCardDeckMd5 = "";
			public string _currentSeedPanelMd5 = "";
			public string _currentNewIconMd5 = "";
			public string _currentWareHouseNewIconMd5 = "";
			public string _currentPartyItemMd5 = "";
			public DbPartyManager partyManager = new DbPartyManager(false, false, 0);
			/// <summary>
			/// Filled in the constructor with partyManager2 to partyManager4; until then all three
			/// entries are null.
			/// </summary>
			public DbPartyManager[] partyManagerSlot = new DbPartyManager[3];
			public DbPartyManager partyManager2 = new DbPartyManager(false, false, 2);
			public DbPartyManager partyManager3 = new DbPartyManager(false, false, 3);
			public DbPartyManager partyManager4 = new DbPartyManager(false, false, 4);
			public DbPartyManager subpartyManager = new DbPartyManager(false, true, 0);
			public DbPartyManager menuPlayerManager = new DbPartyManager(true, false, 0);
			public DbPartyManager freindPlayerManager1 = new DbPartyManager(true, "friend1");
			public DbPartyManager freindPlayerManager2 = new DbPartyManager(true, "friend2");
			public JobCardInfo[] _jobCardInfo = new JobCardInfo[100];
			public List<CardInfo> _cardList = new List<CardInfo>();
			public List<JobCardInfo> _jobCardList = new List<JobCardInfo>();
			public List<ItemInfo> _itemList = new List<ItemInfo>();
			private Dictionary<string, long> _globalCounter = new Dictionary<string, long>();
			public string _equipment1 = "";
			public string _equipment2 = "";
			public string _fairyId = "";
			public string _snap_fairy = "";
			public string _equipment1_sub = "";
			public string _equipment2_sub = "";
			public string _equipment1_party = "";
			public string _equipment2_party = "";
			public BattleData _battleData = new BattleData();
			public uint _version;
			public uint _sequenceId;
			public uint _serverSequenceId;
			public uint _sequenceIndex;
			public uint _backSequenceIndex;
			public uint _current_hp;
			public uint _current_ability_point;
			public uint _current_ability_point_sub;
			public string _current_card_name;
			public uint _current_card_level;
			public uint _current_card_ability_level;
			public uint _current_card_ability_skill;
			public uint _current_job;
			public bool _hasBattleData;
			public MultiBattleData _multiBattleData;
			/// <summary>
			/// Starts at -1 rather than 0, so a fresh instance never matches sequence index 0.
			/// </summary>
			public int _footHoldSequenceIndex = -1;
			public float[] _footHoldPos = new float[3];
			public float[] _footHoldRot = new float[4];
			public uint _footHoldSequenceId;
			public uint _footHoldServerSequenceId;
			public uint _footHoldSequenceMask;
			public uint[] _jobAttribute_npc = new uint[3];
			public ushort[] _jobLevel_npc = new ushort[3];
			public uint[] _hp_npc = new uint[3];
			public uint[] _power_npc = new uint[3];
			public uint[] _pierce_npc = new uint[3];
			public uint[] _link_npc = new uint[3];
			public uint[] _critical_npc = new uint[3];
			public uint[] _speed_npc = new uint[3];
			public uint[] _guard_npc = new uint[3];
			public string[] _equipment1_npc = new string[3];
			public string[] _equipment2_npc = new string[3];
			public float _bgmVolume = 1f;
			public float _seVolume = 1f;
			public float _voiceVolume = 1f;
			public ushort[] _gachaResult = new ushort[10];
			public ulong _weeklyRankingPreviewId;
			public ulong _eventRankingPreviewId;
			public uint _continueIdentifier;
			public bool _invalid_accountLogin;
			public bool _accountLogin;
			public bool _mainMenuSwitch;
			public bool _autoMailKeep;
			public bool _battleCameraVrtRotReverse;
			public bool _battleCameraHrzRotReverse;
			public bool _resource_high;
			public bool _resource_confirm;
			public bool _rare_card_confirm;
			public bool _weapon_confirm;
			public bool _job_confirm;
			public bool _disable_message;
			public bool _dirty_disable_message = true;
			public bool _ecology_enable;
			public float _reso_scale;
			public ushort _last_day;
			public bool _ecology_enable2;
			public ushort _story_level;
			public ushort _lobi_job;
			public ushort _lobi_score;
			public bool _lobi_selfMic;
			public bool _lobi_selfCamera;
			public bool _quick_select_battle;
			public bool _battle_fast;
			public ushort _battle_auto_type;
			public string _lang_select = "";
			public string _voice_select = "";
			public bool _job_change_confirm;
			public bool _auto_job_change;
			public bool _hide_hand_kerchief;
			public bool _disable_comp_direction;
			public bool _pay_stamina;
			public bool _auto_job_ability;
			public bool _disable_sound;
			public bool _disable_sound_stock_write;
			public bool _disable_sound_stock;
			/// <summary>
			/// Starts empty, so the first CheckInfomationMd5 call reports a change whenever the
			/// computed hash is non-empty.
			/// </summary>
			private string infomationMd5 = string.Empty;
			private int _lastLevel = -1;
			private List<int> _nextLevelStoneExp = new List<int>();
			private List<int> _totalStoneExp = new List<int>();
			/// <summary>
			/// GetConsumeItemList walks these names in this order, so the order of its result
			/// follows this array.
			/// </summary>
			private static string[] consumeItemNameList = new string[11]{"iStaminaTicket", "iRaiseTicket", "iFairyTicket", "iFriendTicket", "iRevivalTicket", "iGachaTicket", "iBanishTicket", "iBonusKey", "iPanelTicket1", "iPanelTicket2", "iPanelTicket3"};
			/// <summary>
			/// Static, so every DbManager shares one rand() sequence; it starts at 1 and advances
			/// on each call.
			/// </summary>
			private static uint start_rand = 1;

			/// <summary>
			/// Every entry is a default-constructed JobCardParameter, shared by all instances
			/// because the array is static.
			/// </summary>
			private static JobCardParameter[] JobCardParameters = new JobCardParameter[]{
				new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(),
				new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(),
				new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(),
				new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(),
				new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(),
				new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(),
				new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter(),
				new JobCardParameter(), new JobCardParameter(), new JobCardParameter(), new JobCardParameter()};

			/// <summary>
			/// Returns a fixed identifier for this manager, independent of any instance state.
			/// </summary>
			public string Name()
			{
				return "DbManager";
			}
			
			/// <summary>
			/// Turns story progress into a number that GetInfomationItem compares against each
			/// entry's range. A cleared-region count of 3 gives 300. At 0 the result stays 0 during
			/// the tutorial, becomes 10 after it, and becomes 20 whenever the fairy-friend story
			/// flag is set, because that check runs second and overwrites the earlier value.
			/// </summary>
			public static int GetEventFlag()
			{
				int flag = DbManager.Instance._clearStoryRegion * 100;
				if (flag == 0)
				{
					if (!(bool)Api.IsTutorial())
					{
						flag = 10;
					}
					// Runs even when the tutorial check left the flag at 0, so the fairy-friend
					// flag alone is enough to produce 20.
					if ((bool)Api.IsStoryFlagFairyFriend())
					{
						flag = 20;
					}
				}
				return flag;
			}
			
			/// <summary>
			/// Each record whose id starts with the given prefix contributes each of its text slots
			/// as a candidate. A candidate that passes every filter is added to a list once per
			/// unit of weight, so a uniform random pick over that list favours heavier entries. The
			/// picked entry's caption, source, target and extra fields fill the returned item.
			/// </summary>
			public static InfomationItem GetInfomationItem(string id)
			{
				// 対象のInfomationを取得する
				List<string> infomationList = new List<string>();
				bool debugMode = false;
				// Debug mode is on in testing mode or when code mode is off, and it only hides the
				// one tip entry checked below.
				if ((bool)Api.IsTestingMode() || !Api.IsCodeMode())
				{
					debugMode = true;
				}
				string s;
				string infomationID;
				int endPosingFlag;
				ulong period;
				ulong endPeriod;
				ulong now;
				DateTime time3;
				int regionFlag;
				int regionMax;
				int weight;
				int i;
				foreach (var record in Ixrelin.DataSheet.MultiValueSheet.GetRecords())
				{
					s = (string)record.GetId();
					// Matches by prefix, so a prefix such as "Info" also admits every longer id
					// that begins with it.
					if (!s.StartsWith(id))
					{
						continue;
					}
					for (i = 0; i < (int)record.GetCount(); i++)
					{
						infomationID = (string)record.GetTextAt(i);
						if (string.IsNullOrEmpty(infomationID))
						{
							continue;
						}
						if (debugMode != false && infomationID == "Info_Tips14")
						{
							continue;
						}
						Ixrelin.DataSheet.ParsedSheet.ParsedRecord infomation = Ixrelin.DataSheet.ParsedSheet.Find(infomationID);
						
						// 掲載時期チェック
						period = (ulong)infomation.GetRangeStartValue();
						endPeriod = (ulong)infomation.GetRangeEndValue();
						// An end value of 0 means the entry has no end date.
						if (endPeriod == 0)
						{
							endPeriod = ulong.MaxValue;
						}
						now = (ulong)Api.GetRealtimeFromServer();
						time3 = (DateTime)Api.GetLocalDate();
						// The width field is a weekday bitmask indexed by DayOfWeek, where Sunday
						// is 0. A width of 0x41 sets bits 0 and 6, so the entry appears only on
						// Sunday and Saturday, while a width of 0 shows it every day.
						if (infomation.GetWidth() != 0 && (infomation.GetWidth() & (1 << (int)time3.DayOfWeek)) == 0)
						{
							continue;
						}
						
						// Both ends are inclusive; an entry drops out only when the server time is
						// before the start or after the end.
						if ((period > now) || (now > endPeriod))
						{
							continue;
						}
						
						// 領域進行フラグチェック
						regionFlag = GetEventFlag();
						// The height field is the lowest allowed event flag and the depth field is
						// an exclusive upper bound; a depth of 0 is replaced by 268435455, which
						// no longer limits the range.
						regionMax = (int)infomation.GetHeight();
						endPosingFlag = (int)infomation.GetDepth();
						if (endPosingFlag == 0)
						{
							endPosingFlag = 268435455;
						}
						// With height 10 and depth 20, a flag of 10 qualifies but 20 does not; a
						// flag of 300 needs a depth above 300 or a depth of 0.
						if (regionMax <= regionFlag && regionFlag < endPosingFlag)
						{
							// A negative number in the record removes that slot from the pool
							// entirely.
							if (record.GetNumberAt(i) < 0)
							{
								continue;
							}
							// A stored number of 0 gives weight 1 and one list entry; a stored
							// number of 2 gives three entries, which triples that slot's chance
							// relative to a weight-1 entry.
							weight = record.GetNumberAt(i) + 1;
							// When the licence reserve is 0 this entry's weight is multiplied by
							// 3, so a stored number of 2 gives 9 entries.
							if (("Info_Shop_License00" == (string)record.GetTextAt(i)) && Api.GetLicenceReserve() == 0)
							{
								weight *= 3;
							}
							for(int j = 0;j < weight; j++)
							{
								infomationList.Add((string)record.GetTextAt(i));
							}
						}
					}
				}
				
				// Guarantees a non-empty list, so the random index below always has at least one
				// entry to pick from.
				if (infomationList.Count == 0)
				{
					infomationList.Add("Info_FailSafe");
				}
				
				Ixrelin.DataSheet.ParsedSheet.ParsedRecord infomation2;
				
				// 対象をランダムで決定
				System.Random random = new System.Random();
				int n = random.Next(infomationList.Count);
				infomation2 = Ixrelin.DataSheet.ParsedSheet.Find(infomationList[n]);
				
				return new InfomationItem()
				{
					sBillBoard = (string)infomation2.GetCaption(),
					sTitle = (string)infomation2.GetSource(),
					spriteName = (string)infomation2.GetTarget(),
					textId = (string)infomation2.GetExtra()
				};
			}
			
			/// <summary>
			/// Builds one string from the billboard and text id of the shop item followed by the
			/// ETC item, hashes it, and stores the hash. It returns true only when that hash
			/// differs from the stored one, so a second call with unchanged items returns false.
			/// </summary>
			public bool CheckInfomationMd5()
			{
				DbManager.InfomationItem[] infomation = new DbManager.InfomationItem[]{
					Api.GetShopInfomationItem(),
					Api.GetETCInfomationItem()
				};
				
				string md5 = string.Empty;
				for (int i = 0; i < infomation.Length; i++)
				{
					// Concatenation order matters: swapping the two items or the two fields would
					// produce a different hash for the same content.
					md5 += (string)infomation[i].sBillBoard + (string)infomation[i].textId;
				}
				md5 = Ixrelin.App.Api.GetMd5FromString(md5);
				
				if (infomationMd5 != md5)
				{
					infomationMd5 = md5;
					return true;
				}
				return false;
			}
			
			/// <summary>
			/// Picks a data sheet from the first character of the name, and for the "st" prefix
			/// from the first two. If no record is found, the label keeps empty label, image type
			/// and atlas strings. Branch order matters: an 's' that is not followed by 't' falls
			/// through to the last sheet. An empty name throws on name[0], and the one-character
			/// name "s" throws on name[1].
			/// </summary>
			public ItemLabel GetItemLabel(string name)
			{
				ItemLabel itemLabel = new ItemLabel();
				itemLabel.name = name;
				itemLabel.sLable = string.Empty;
				itemLabel.imageType = string.Empty;
				itemLabel.atlasName = string.Empty;
				
				// The 'c', 'w'/'e', 'j' and "st" branches all set imageType to "none"; only the
				// final branch reads an image type from its record.
				if (name[0] == 'c')
				{
					Ixrelin.DataSheet.ItemSheet12.ItemRecord rec = Ixrelin.DataSheet.ItemSheet12.Find(name);
					if (rec != null)
					{
						itemLabel.sLable = (string)rec.GetValueString2();
						itemLabel.imageType = "none";
					}
				}
				else if (name[0] == 'w' || name[0] == 'e')
				{
					Ixrelin.DataSheet.HashedSheet.HashedRecord rec = Ixrelin.DataSheet.HashedSheet.Find(name);
					if (rec != null)
					{
						itemLabel.sLable = (string)rec.GetTitle();
						itemLabel.imageType = "none";
					}
				}
				else if (name[0] == 'j')
				{
					Ixrelin.DataSheet.RecordSheet9.Record rec = Ixrelin.DataSheet.RecordSheet9.Find(name);
					if (rec != null)
					{
						itemLabel.sLable = (string)rec.GetSoundName();
						itemLabel.imageType = "none";
					}
				}
				else if (name[0] == 's' && name[1] == 't')
				{
					Ixrelin.DataSheet.RecordSheetTwo2.SheetRecordTwo rec = Ixrelin.DataSheet.RecordSheetTwo2.Find(name);
					if (rec != null)
					{
						itemLabel.sLable = (string)rec.GetLabel();
						itemLabel.imageType = "none";
					}
				}
				else
				{
					Ixrelin.DataSheet.StringRecordSheet.StringRecord rec = Ixrelin.DataSheet.StringRecordSheet.Find(name);
					if (rec != null)
					{
						itemLabel.sLable = (string)rec.GetStringValue1();
						itemLabel.imageType = (string)rec.GetStringValue3();
						// Records whose first int value lies in 13 to 18, both ends included, take
						// their image from "ResidentAtlas2"; all other records leave the atlas
						// name empty.
						if (13 <= rec.GetIntValue1() && rec.GetIntValue1() <= 18)
						{
							itemLabel.atlasName = "ResidentAtlas2";
						}
					}
				}
				
				return itemLabel;
				
			}
			
			/// <summary>
			/// Builds one MailItem for each consumable name and keeps only those whose count, read
			/// through getItemCountFromMailItem, is above zero, so the list can be empty.
			/// </summary>
			public List<MailItem> GetConsumeItemList()
			{
				List<MailItem> itemList = new List<MailItem>();
				for (int i = 0; i < consumeItemNameList.Length; i++)
				{
					MailItem item = new MailItem();
					item.sTitle = string.Empty;
					item.sItem = consumeItemNameList[i];
					if (item.getItemCountFromMailItem() > 0)
					{
						itemList.Add(item);
					}
				}
				return itemList;
			}
			
			/// <summary>
			/// Scans all 1024 party item counts and returns one MailItem for each nonzero count, in
			/// index order. For example, index 7 with a count of 3 becomes "iParty0007" with
			/// itemCount 3.
			/// </summary>
			public List<MailItem> GetExchangeItemList()
			{
				List<MailItem> itemList = new List<MailItem>();
				for (int i = 0; i < 1024; i++)
				{
					if (this.partyItem[i] != 0)
					{
						MailItem item = new MailItem();
						item.sTitle = string.Empty;
						item.sItem = "iParty" + i.ToString("D4"); 
						item.itemCount = partyItem[i];
						
						Ixrelin.DataSheet.StringRecordSheet.StringRecord rec = Ixrelin.DataSheet.StringRecordSheet.Find(item.sItem);
						// An item with no sheet record is still listed, only without a receive
						// time or term flag.
						if (rec != null)
						{
							if ((int)rec.GetIntValue2() > 0)
							{
								// A second int value of 3 reads _itemLimit[2] and adds the party
								// item limit day from Api; the result becomes the item's
								// receiveTime and marks it as a term item.
								item.receiveTime = this._itemLimit[(int)rec.GetIntValue2() - 1] + (ulong)Api.GetPartyItemLimitDay();
								item.termItem = true;
							}
						}
						
						itemList.Add(item);
					}
				}
				return itemList;
			}

			/// <summary>
			/// Advances the shared static state by multiplying it by 1103515245 and adding 12345,
			/// then returns the low 31 bits, so results lie in 0 to 2147483647.
			/// </summary>
			private uint rand()
			{
				// Unsigned arithmetic wraps modulo 2^32 outside a checked context, so this line
				// cannot throw on overflow.
				start_rand = start_rand * 1103515245 + 12345;

				// Starting from 1, the first call stores 1103527590, which is below 2^31, so the
				// mask leaves it unchanged and that value is returned.
				return(start_rand & 0x7fffffff);
			}
		}
	}
	
}
