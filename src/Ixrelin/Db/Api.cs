/*
 * Static facade (partial class Api) that reads game state from DbManager.Instance and resident
 * master-data values from DataSheet.Api, and turns them into flags, prices, times and display
 * strings for the rest of the game. The time helpers convert server epoch seconds into DateTime
 * values. GetRealtimeFromServer needs the server update time and the startup tick count already
 * stored on DbManager, and the date, licence and pass methods all build on it. Most feature
 * switches combine IsStgMode with an integer resident key, plus a default that applies when the
 * key is absent. Party, sub-party, menu and friend methods forward to the matching party manager,
 * and the sub-party calls are skipped while IsEnableJobChange is false. Static fields keep state
 * between calls, such as the field tutorial step and a one-shot notification guard.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Ixrelin.Script;
using Ixrelin.DataSheet;

#pragma warning disable 429 // Unreachable code

namespace Ixrelin.Db
{
	//	ゲーム自体の挙動に関するDB情報。
	public partial class Api
	{
		#region CONSTANT
		/// <summary>
		/// Equals ushort.MaxValue, the largest value that fits in the ushort card arrays declared
		/// below.
		/// </summary>
		public const int EmptyCardLoaclIndex = 65535;
		#endregion

		#region PRIVATE_VARIABLE
		private static System.Comparison<DbManager.AutoAbilityItem> AutoAbilitySortComparison;

		/// <summary>
		/// One-shot guard for IsNeedNucoFairy: that method clears it the first time it checks
		/// outside the teleport tutorial, and ReadyNeedNucoFairy sets it again.
		/// </summary>
		static bool tryNeedNucoFairy = true;						//	adanat_1038
		/// <summary>
		/// Starts at FIELD; NextFieldTutorialStep switches it between FIELD and BATTLE.
		/// </summary>
		static FieldTutorialStep s_FieldTutorialStep = FieldTutorialStep.FieldTutorialStep_FIELD;	//	初回用のチュートリアル段階
		static bool preMode = false;										//	バトル事前用モード -gui backyardで知らない勢力が出現する問題の回避
		static int[] CardLevelCapList = null;
		static bool ShowClassChangeAutoClip = false;
		static int[,] LevelCap = null;
		public static int recoverMagicStoneInterval = -1 ;
		public static int recoverMagicStoneValue = -1 ;
		public static int recoverMagicStoneMax = -1 ;

		private static AbilityShopCardListInfo abilityShopCardListInfo = new AbilityShopCardListInfo();

		private static bool pushCardDeck = false;
		private static ushort[] mainCardDeckTemp = new ushort[36];
		private static ushort[,] supportCardDeckTemp = new ushort[36,4];
		private static ushort[] selectEquipmentTemp = new ushort[72];
		private static ushort[] jobMasterTemp = new ushort[3];
		private static float[] SalePriceByLevel = null;
		private static int[] SaleCardPriceList = null;
		private static int[] SaleGachaCardPriceList = null;
		public static int[] compSuccessAllForStone = null;
		public static int[] compSuccessAllForAbility = null;
		public static int[] compSuccessAllForExp = null;
		public static bool[] compSuccessAllForAwake = null;

		public static int[] compWareHouseSuccessAllForStone = null;
		public static int[] compWareHouseSuccessAllForAbility = null;
		public static int[] compWareHouseSuccessAllForExp = null;
		public static bool[] compWareHouseSuccessAllForAwake = null;

		static int[] elementDropProb = null;
		static int[] compCardPriceList = null;
		static int[] compCardExpList = null;
		static int[] stoneCountList = null;
		static int[] CardStoneBonusList = null;
		static int[] cardAbilityLevelMaxList = null;
		static int[] cardSupportAbilityLevelMaxList = null;
		static float supportCardScale = 0.0f;

		static int[] revivalBoostCompMax = null;
		static int[] revivalBoostCompSMax = null;
		static int[] revivalPriceList = null;
		static int[] revivalPriceListMax = null;
		static int[] revivalPriceListSMax = null;

		static int[] evolveLevelList = null;
		static int[] evolvePriceList = null;

		public static int CONNECT_AWAKE_SLOT_EMPTY = 255;	//	connect.awake_index

		static string EmptyBindAccount = "00000000000000000000000000000000";

		public static bool onlyResourceQuality = false;
		/// <summary>
		/// Index 3 into base_reso selects the factor 0.5.
		/// </summary>
		static int staticResoScaleIndex = 3;
		static float[] base_reso = { 0.2f, 0.25f, 0.33333334f, 0.5f, 1.0f, 2.0f };

		#endregion


		#region METHOD

		#region サーバとクライアントのデータバージョンチェック
		/// <summary>
		/// Formats server epoch seconds as a version string: a four-digit year, a dot, the
		/// two-digit month and day, a dot, then the two-digit hour and minute. The fields come from
		/// ToLocalTime applied to the UTC result, so they follow the device's time zone.
		/// </summary>
		private static string _GetDebugVersion( ulong time )
		{
			DateTime date = GetAppUTCTimeFromTime(time);
			DateTime debugver = date.ToLocalTime() ;

			return string.Format("{0:0000}.{1:00}{2:00}.{3:00}{4:00}", debugver.Year, debugver.Month, debugver.Day, debugver.Hour, debugver.Minute);
		}

		//	サーバプログラムバージョンの取得
		public static string GetServerVersion()
		{
			// GetServerVersion and GetDataVersion share _GetDebugVersion and differ only in which
			// DbManager timestamp they pass.
			return _GetDebugVersion(DbManager.Instance.programBuiltTime);
		}

		//	マスタデータのバージョン取得
		public static string GetDataVersion()
		{
			return _GetDebugVersion(DbManager.Instance.datasheetTime);
		}
		#endregion

		public static string GetPlayerName()
		{
			return "player";
		}

		public static string GetPlayerWeaponName()
		{
			return "player_weapon";
		}

		public static string GetPlayerFairyName()
		{
			return "player_fairy";
		}

		public static string GetPlayerHandkerchiefName()
		{
			return "player_handk";
		}

		//	フェアリーのリソース名
		public static string GetDefaultEco( bool ignoreDeform = false )
		{
			// Looks up the current fairy snapshot in the hashed sheet. The fallback name is
			// returned when no record exists, and also when ignoreDeform is set and the record's
			// group is nonzero.
			DataSheet.HashedSheet.HashedRecord fairy = DataSheet.HashedSheet.Find(DbManager.Instance._snap_fairy);
			if( fairy != null )
			{
				if( ignoreDeform && fairy.GetGroup() != 0 )
				{
					return "sd0101";
				}
				return fairy.GetName();
			}
			return "sd0101";
		}

		public static string GetTestMapSet()
		{
			// The "test_mapset" config value overrides the default; an empty or missing value
			// falls back to the built-in map set.
			string mapset = SystemConfig.getConfigString("test_mapset", string.Empty);
			if( string.IsNullOrEmpty(mapset) )
			{
				mapset = "mapset0101_12";
			}
			return mapset;
		}

		public static string GetGraphicsTestMapSet()
		{
			return "mapset0505_00";
		}

		public static string GetNoneFollowUserId()
		{
			return "000000000000";
		}

		public static bool IsFollowUserId( string userid )
		{
			// The sentinel id, null and the empty string all count as no follow user. String
			// equality accepts null, so the order of the two checks does not matter.
			if( userid == GetNoneFollowUserId() || string.IsNullOrEmpty(userid) )
			{
				return false;
			}
			return true;
		}

		#region	共通処理
		//	現在時
		public static long GetRealtimeSinceServerup()
		{
			// DateTime ticks are 100 ns, so 1000*1000*1000/100 = 10,000,000 ticks per second.
			// Dividing a tick difference by it gives whole seconds and drops any fraction.
			const long TICK = ( 1000 * 1000 * 1000 / 100 );
			// _realtimeSinceStartup is treated as a DateTime tick count recorded earlier, so the
			// elapsed time is measured against the device clock.
			long sec = ( DateTime.Now.Ticks - (long)DbManager.Instance._realtimeSinceStartup ) / TICK;
			return sec;
		}

		//	サーバから更新後の現在時
		public static ulong	GetRealtimeFromServer()
		{
			// Server epoch seconds at the last update plus the seconds elapsed since then. For
			// example, 1000 stored with 25 s elapsed gives 1025.
			return DbManager.Instance._updateDecTime + (ulong)GetRealtimeSinceServerup();
		}

		//	UTCデート
		public static DateTime GetUTCDate()
		{
			return GetAppUTCTimeFromTime( GetRealtimeFromServer() );
		}

		//	ローカルデート
		public static DateTime GetLocalDate()
		{
			return GetAppLocalTimeFromTime( GetRealtimeFromServer() );
		}

		//	UTC
		public static DateTime GetAppUTCTimeFromTime(ulong time)
		{
			// Treats time as seconds since the Unix epoch, in UTC.
			DateTime utc  = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			utc = utc.AddSeconds( (double)time );
			return utc;
		}

		//	ローカルデート
		public static DateTime GetAppLocalTimeFromTime(ulong time)
		{
			// Adds a fixed offset chosen by area code and keeps DateTimeKind.Utc, so the result is
			// a shifted wall-clock value rather than a true local DateTime. An area not listed
			// gets plain UTC.
			DateTime utc  = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			long local = 0;
			if( Ixrelin.App.Api.GetArea() == "JP" )
			{
				local = 32400;	//	+9
				utc = utc.AddSeconds( (long)time + local );
			}
			else
			if( Ixrelin.App.Api.GetArea() == "NE" )
			{
				local = 28800;	//	-8
				// For "NE" the offset is subtracted. The sum is clamped at zero, so any time
				// earlier than 28800 seconds after the epoch becomes the epoch itself.
				utc = utc.AddSeconds( (long)time - local > 0 ? (long)time - local : 0 );
			}
			else
			if( Ixrelin.App.Api.GetArea() == "KR" )
			{
				local = 32400;	//	+9
				utc = utc.AddSeconds( (long)time + local );
			}
			else
			if( Ixrelin.App.Api.GetArea() == "TC" )
			{
				local = 28800;	//	+8
				utc = utc.AddSeconds( (long)time + local );
			}

			return utc;
		}

		//	受注数
		public static List<DbManager.MailItem>	GetConsumeItemList()
		{
			return DbManager.Instance.GetConsumeItemList();
		}
		//	配布数
		public static List<DbManager.MailItem>	GetExchangeItemList()
		{
			return DbManager.Instance.GetExchangeItemList();
		}
		//	一覧取得
		public static List<DbManager.MailItem> GetShopListItem( ShopListType type = ShopListType.ShopListType_ALL )
		{
			return DbManager.Instance.GetShopListItem( type );
		}

		public static string GetShopSaleId()
		{
			string term = Ixrelin.App.Api.GetTermString( "shop_sale" );
			return term;
		}
		public static int GetShopSaleValue( string id )
		{
			return DataSheet.Api.GetResidentInteger( id, 0 );
		}

		public static string GetShopSaleDescription( string id )
		{
			return DataSheet.Api.GetResidentString( id, string.Empty );
		}

		public static int GetShopSalePrice( string id, int cost )
		{
			// The resident integer is a percentage discount. Integer division truncates the
			// discount, so the final price rounds up: cost 99 at 15 gives 1485/100 = 14 off and
			// returns 85. A missing key gives 0 off and returns the full cost.
			int value = (cost * DataSheet.Api.GetResidentInteger( id, 0 )) / 100;
			return cost - value;
		}

		public static void SetConnectItemShopId( string sale, string item )
		{
			// Stores "sale,item" in the same field that SetConnectPartyShopId writes. The two
			// setters overwrite each other, and both getters return whichever string was written
			// last.
			DbManager.Instance._connectShopItemId = sale + "," + item;
		}

		public static string GetConnectItemShopId()
		{
			return DbManager.Instance._connectShopItemId;
		}


		public static void SetConnectPartyShopId( string item, int count = 1 )	//	ショップで商品名の入ったダイアログを出したい時に利用
		{
			// Writes "item,count"; for example, item "potion" with the default count gives
			// "potion,1".
			DbManager.Instance._connectShopItemId = item + "," + count.ToString();
		}

		public static string GetConnectPartyShopId()
		{
			return DbManager.Instance._connectShopItemId;
		}

		//	フレンドメール
		public static int GetNoneReceivedMail()
		{
			return DbManager.Instance.GetNoneReceivedMail();
		}
		public static List<DbManager.MailItem> GetMailListItem()
		{
			return DbManager.Instance.GetMailListItem();
		}
		public static DbManager.ItemLabel GetItemLabel( string name )
		{
			return DbManager.Instance.GetItemLabel( name );
		}

		//	プレゼント結果
		public static DbManager.MailItem GetPresentResult()
		{
			// A zero result code means there is nothing to show, so null is returned before any
			// lookup.
			if( DbManager.Instance._codeResult == 0 )
			{
				return null;
			}
			// Builds the lookup key as "t" plus the code padded to five digits; for example, 42
			// becomes "t00042".
			string code = "t" + DbManager.Instance._codeResult.ToString("D5");
			return DbManager.Instance.GetPresentResult( code );
		}
		public static uint GetCodeResult()
		{
			return (uint)DbManager.Instance._codeResult;
		}

		//	難易度の詳細URL
		public static string GetDifficultyURL()
		{
			return DataSheet.Api.GetResidentString("URL-Difficulty","http://www.game-info.example/information/difficulty.html");
		}

		//	インフォメーションURL
		public static string GetInfomationURL()
		{
			string url = string.Empty;
			// Testing mode reads the staging key instead. Either way, an empty value falls back to
			// the built-in news URL.
			if( IsTestingMode() )
			{
				url = DataSheet.Api.GetResidentString("URL-Information-stg",string.Empty);
			}
			else
			{
				url = DataSheet.Api.GetResidentString("URL-Information",string.Empty);
			}

			return ( string.IsNullOrEmpty(url) ) ? ("http://www.game-info.example/sp/news-app.html") : url;
		}

		//	インフォメーションサムネIDの読み込み
		public static string GetInfomationThumbnailId()
		{
			string id = DataSheet.Api.GetResidentString("Information_Thumbnail",string.Empty);
			return id;
		}

		//	インフォメーションチェック
		public static bool CheckInfomationMd5()
		{
			return DbManager.Instance.CheckInfomationMd5();
		}

		//	Shopインフォメーション内容取得
		public static DbManager.InfomationItem	GetShopInfomationItem()
		{
			return DbManager.GetInfomationItem("InfomationShop");
		}

		//	Etcインフォメーション内容取得
		public static DbManager.InfomationItem	GetETCInfomationItem()
		{
			return DbManager.GetInfomationItem("InfomationEtc");
		}

		//	Worldインフォメーション内容取得
		public static DbManager.InfomationItem	GetWorldInfomationItem()
		{
			return DbManager.GetInfomationItem("InfomationWorld");
		}

		//	Infoインフォメーション内容取得
		public static DbManager.InfomationItem	GetInfoInfomationItem()
		{
			return DbManager.GetInfomationItem("InfomationInfo");
		}

		//	ヘルプリスト
		public static List<DbManager.HelpListItem>	GetHelpListItem()
		{
			return DbManager.Instance.GetHelpListItem();
		}

		public static List<DbManager.StoryListItem>	GetStroyListItem()
		{
			return DbManager.Instance.GetStroyListItem();
		}

		//	ウェブページリンク	//	各種利用規約等（URL）
		public static DbManager.WebListItem GetWebListItem( WebListItemType type = default(WebListItemType) )
		{
			// The enum is passed as its integer value, and the default argument is the enum's zero
			// value.
			return DbManager.Instance.GetWebListItem( (int)type );
		}

		//	配布中ライセンス数
		public static int GetWifiCount()
		{
			return DataSheet.Api.GetResidentInteger("WifiCount", 3);
		}

		//	テスト中！
		public static bool IsTestingMode()
		{
			// Staging mode forces testing mode whatever the resident key says; otherwise only a
			// TestMode value of exactly 1 enables it.
			if( Ixrelin.App.Api.IsStgMode() )
			{
				return true;
			}

			return ( DataSheet.Api.GetResidentInteger("TestMode",0) == 1 ) ? true : false;
		}

		//	フェイスブック内で表示しているかどうか
		public static bool IsFaceBookMode()
		{
			return ( DataSheet.Api.GetResidentInteger("IsFaceBook",0) == 1 ) ? true : false;
		}

		//	サポートモードか？(※ローカルモード中を除く）
		public static bool IsSupportMode()
		{
			// Only staging mode turns support off; no resident key is consulted.
			if( Ixrelin.App.Api.IsStgMode() )
			{
				return false;
			}

			return true;
		}

		//	トラッキングモードか？
		public static bool IsTrackingMode()
		{
			if( Ixrelin.App.Api.IsStgMode() )
			{
				return false;
			}

			// The default of 1 means a missing "TrakingDisable" key leaves tracking off, and only
			// an explicit value other than 1 turns it on. IsLinkMode, IsCodeMode and
			// IsInviteCodeMode follow the same disable-key pattern.
			return ( DataSheet.Api.GetResidentInteger("TrakingDisable",1) == 1 ) ? false : true;
		}

		//	セーブデータのリセットモードか？
		public static bool IsResetSaveData()
		{
			return ( DataSheet.Api.GetResidentInteger("IsResetSaveData",1) == 0 ) ? false : true;
		}

		//	getTerm.Link「on」リンクが有効
		public static bool IsLinkMode()
		{
			if( Ixrelin.App.Api.IsStgMode() )
			{
				return false;
			}

			return ( DataSheet.Api.GetResidentInteger("IsLinkDisable",1) == 1 ) ? false : true;
		}

		//	|| ECOのみの判定 ||
		public static bool IsLicenceModel()
		{
			// The key is inverted: LicenceToGift set to 1 returns false, and any other value,
			// including the default 0, returns true.
			return ( DataSheet.Api.GetResidentInteger("LicenceToGift",0) == 1 ) ? false : true;
		}

		//	getTerm.Code「on」コードが有効
		public static bool IsCodeMode()
		{
			if( Ixrelin.App.Api.IsStgMode() )
			{
				return false;
			}

			return ( DataSheet.Api.GetResidentInteger("IsCodeDisable",1) == 1 ) ? false : true;
		}

		//	getTerm.Gacha_url && 特定コンテンツ(マスターデータ:IsGachaURL)
		public static bool IsGachaURL()
		{
			if( Ixrelin.App.Api.IsStgMode() )
			{
				return false;
			}
			// True only when the resident flag is 1 and the term string "Gacha_url" is exactly
			// "on"; every other combination gives false.
			return ( DataSheet.Api.GetResidentInteger("IsGachaURL",0) == 1 ) ? (Ixrelin.App.Api.GetTermString("Gacha_url") == "on") ? true : false : false;
		}

		//	招待コードが有効か？
		public static bool IsInviteCodeMode()
		{
			if( Ixrelin.App.Api.IsStgMode() )
			{
				return false;
			}

			// Invite codes depend on code mode, so disabling codes also disables invites even when
			// the invite key would enable them.
			if( !IsCodeMode() )
			{
				return false;
			}

			return ( DataSheet.Api.GetResidentInteger("IsInviteCodeDisable",1) == 1 ) ? false : true;
		}

		//	|| ECOのみの判定 ||
		public static bool IsLobiMode()
		{
			// Limited to area "JP" outside staging mode. There the default 0 leaves the mode on
			// unless the key is set to 1.
			if( Ixrelin.App.Api.GetArea() != "JP" )
			{
				return false;
			}

			if( Ixrelin.App.Api.IsStgMode() )
			{
				return false;
			}

			return ( DataSheet.Api.GetResidentInteger("IsLobiDisable",0) == 1 ) ? false : true;
		}

		//	Lobiが有効か？
		public static bool IsEnableLobiMode()
		{
			// Also off while the first-run tutorial is unfinished.
			return ( IsLobiMode() && IsTutorial() == false ) ? true : false;
		}

		//	adanat_1038 フェアリーを持たない使用者は通知を受け取る
		public static void ReadyNeedNucoFairy()
		{
			tryNeedNucoFairy = true;
		}

		public static bool IsNeedNucoFairy()
		{
			if( Ixrelin.App.Api.IsStgMode() )
			{
				return false;
			}

			// Checks at most once per ReadyNeedNucoFairy call, and not at all while the teleport
			// tutorial is pending. The guard is cleared before the bit test, so a false result is
			// not retried.
			if( !IsTutorialTelepo() && tryNeedNucoFairy )
			{
				tryNeedNucoFairy = false;
				// The offset selects one bit in the packed _fairy uint array: offset / 32 picks
				// the word and offset % 32 picks the bit. For example, offset 40 tests bit 8 of
				// word 1.
				int offset = 935 - GetFairyOffset();
				int f_index = offset / 32;
				int f_bit = offset % 32;
				// Reports true only when that bit is clear and the SDK bridge reports a signed-in
				// user.
				if( ( DbManager.Instance._fairy[f_index] & ( 1u << f_bit ) ) == 0 && Beltelio.Lobi.SDK.LobiCoreBridge.IsSignedIn() == true )
				{
					return true;
				}
			}
			return false;
		}

		//	ライセンスモードか？
		public static bool IsLiceneMode()
		{
			return ( DataSheet.Api.GetResidentInteger("LicenceDisable",0) == 1 ) ? false : true;
		}

		//	WIFI配信モードか？
		public static bool IsWifiMode()
		{
			return false;
		}

		//	プレダウンロードモードか？
		public static bool IsPreDownLoad()
		{
			return ( DataSheet.Api.GetResidentInteger("PreDownLoad",0) == 1 ) ? true : false;
		}

		//	Lobi表記時のライセンス一括配布用
		//	|| ECOのみの判定 ||
		public static string GetLobiDiscription( out string region, out string area, out string jobtype, out string job, bool battle)
		{
			// Every path assigns all four out parameters, using "empty" when the region record or
			// the job card is missing.
			DataSheet.SheetData2.DataRecord RegDat = DataSheet.SheetData2.Find(GetRegionName());
			if( RegDat != null )
			{
				region = Ixrelin.Gui.Util.GetGuiText(RegDat.GetPrefab()).GetText();
			}
			else
			{
				region = "empty";
			}
			area = Ixrelin.Field.Api.GetTargetGadgetDisplayName();

			// Removes the first "$(#...)" tag together with its closing parenthesis and keeps the
			// rest; for example, "$(#12)Cave" becomes "Cave".
			int labelNoFirst = area.IndexOf("$(#");//タグから始まる文字列ならソレを削る
			if(labelNoFirst != -1)
			{
				int labelNoEnd = area.IndexOf(")",labelNoFirst);
				area = area.Remove(labelNoFirst,labelNoEnd - labelNoFirst+1);
			}

			DbManager.JobCardInfo card = GetCurrentJobCardInfo();
			if( card != null )
			{
				jobtype = Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.Util.GetJobCardText( card ) ).GetText();
				// Prefers the title of the equipped job from the equipment sheet and falls back to
				// the job card's own name.
				DataSheet.HashedSheet.HashedRecord EqpDat = Db.Api.GetEquipmentDatasheetElem( EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, false, false );
				if( EqpDat != null )
				{
					job = Ixrelin.Gui.Util.GetGuiText(EqpDat.GetTitle()).GetText();
				}
				else
				{
					job = Ixrelin.Gui.Util.GetGuiText(card.getJobCard().GetJobName()).GetText();
				}
			}
			else
			{
				jobtype = "empty";
				job = "empty";
			}
			int level = DbManager.Instance._level;
			int joblevel = Db.Api.GetJobLevel( GetCurrentCardDeck() );
			int lobi_score = Ixrelin.Battle.Api.GetMissionCount (Ixrelin.Battle.MissionCountType.ScoreTotal);

			// In battle, level and job level come from the backed-up reward instead of live state.
			// Job level is the sum of the levels of the first four deck cards, so the array needs
			// at least four entries. A sum of 0 falls back to the current deck's job level.
			if(battle){
				level = DbManager.Instance._backupReward.level;
				joblevel = 0;
				DbManager.CardInfo[] cards = DbManager.Instance._backupReward.currentDeckCards;
				if(cards != null){
					for(int i = 0;i < 4;i++){
						if(cards[i] != null){
							joblevel += cards[i].level;
						}
					}
				}
				if(joblevel == 0){
					joblevel = Db.Api.GetJobLevel( GetCurrentCardDeck() );
				}
			}
			string text = Ixrelin.Gui.Util.GetGuiText("$msg_m_disc").GetText();
			// The "$msg_m_disc" template is filled in this order: region, area, user name, level,
			// job, job type, job level, score. The formatted text then passes through GetGuiText
			// again to resolve any tags it contains.
			return Ixrelin.Gui.Util.GetGuiText(string.Format( text, region, area, GetUserName(), level, job, jobtype, joblevel, lobi_score)).GetDisplayText();
		}

		//	現在の職業を指定（Ui.cs用)
		public static void SetLobiJobFilter( int type )
		{
			// The cast to ushort keeps only the low 16 bits of type.
			DbManager.Instance._lobi_job = (ushort)type;
		}

		//	取得
		public static int GetLobiJobFilter()
		{
			return DbManager.Instance._lobi_job;
		}

		//	スコア範囲で指定（Ui.cs用)
		public static void SetLobiScoreFilter( int type )
		{
			DbManager.Instance._lobi_score = (ushort)type;
		}

		//	取得
		public static int GetLobiScoreFilter()
		{
			return DbManager.Instance._lobi_score;
		}

		//	ライセンス支払い許可情報
		public static void	SetPayStamina( bool pay )
		{
			DbManager.Instance._pay_stamina = pay;
		}

		//	ライセンス支払い許可しているか？
		public static bool	IsPayStamina()
		{
			return DbManager.Instance._pay_stamina;
		}

		//	項目保存
		public static void UpdateAppNotification()
		{
			DbManager.Instance.UpdateAppNotification();
		}

		//	ポイントページ表示用
		public static List<DbManager.InGameItem>		GetInGameItem()
		{
			return DbManager.Instance.GetInGameItem();
		}

		//	ボーナスリージョン
		public static int		GetBonusRegionCost()
		{
			return DataSheet.Api.GetResidentInteger("bounesRegionCost", 400 );
		}

		//	パーティーアイテムの期限
		public static int		GetPartyItemLimitDay()
		{
			// Converts the day count to seconds; the default of 7 days gives 604800.
			return DataSheet.Api.GetResidentInteger("partyItemTime", 7 ) * 60 * 60 * 24;
		}

		//	ライセンス追加
		public static int GetLicenceCost()
		{
			return DataSheet.Api.GetResidentInteger("InGameItemLicence", 1500 );
		}

		//	ライセンス追加
		public static int GetLicenceCostStore()
		{
			return DataSheet.Api.GetResidentInteger("InGameItem03_price", 1200 );
		}

		//	使用可能ライセンス数
		public static int		GetLicenceCount()
		{
			return (int)DbManager.Instance._licene_count;
		}

		//	ライセンス期限までの残り日数
		public static int		GetLicenceReserve()
		{
			// A zero expiry means no licence time, so 0 is returned without any date math.
			if( DbManager.Instance._licene_time == 0 ) return 0;

			// When the expiry lies near the start or end of a year, both dates shift by the same
			// 40 days so the DayOfYear subtraction does not wrap across the year boundary. An
			// expiry on day 5 with today on day 360 of the previous year both move forward, to day
			// 45 and day 35, giving 10. An expiry on day 340 with today on day 330 both move back,
			// to 300 and 290, also giving 10. A negative difference is clamped to 0.
			DateTime lc = GetAppLocalTimeFromTime( DbManager.Instance._licene_time );
			DateTime ld = GetLocalDate();

			//	年末を飛び越えるチェックを想定
			if( lc.DayOfYear > ( 365 - 65 ) )
			{
				lc = lc.AddDays( -40d );
				ld = ld.AddDays( -40d );
			}
			else
			if( lc.DayOfYear < 100 )
			{
				lc = lc.AddDays( 40d );
				ld = ld.AddDays( 40d );
			}

			int day = lc.DayOfYear - ld.DayOfYear;
			if( day < 0 ) day = 0;

			return day;
		}

		//	ライセンス結果表示
		public static uint		GetLicenceResoult()
		{
			return DbManager.Instance._licene_resoult;
		}

		//	ライセンス結果解除
		public static void		ClearLicenceResoult( uint mask )
		{
			// Clears only the bits set in mask; for example, result 0b0111 with mask 0b0010 leaves
			// 0b0101.
			DbManager.Instance._licene_resoult &= ~mask;
		}

		//	プレアデスパスの残り時間
		public static TimeSpan	GetPleiadesPassReserve()
		{
			DateTime lc = GetAppLocalTimeFromTime( DbManager.Instance.pleiades_pass );
			DateTime ld = GetLocalDate();

			// The span is negative once the pass has expired, whereas GetPleiadesPass returns
			// default(DateTime) in that case.
			return ( lc - ld );
		}

		//	プレアデスパス期限（DateTime型のまま）
		public static DateTime	GetPleiadesPass()
		{
			DateTime lc = GetAppLocalTimeFromTime( DbManager.Instance.pleiades_pass );
			// Returns the expiry only while it is still in the future; otherwise it returns the
			// default DateTime, whose Ticks value is 0.
			if( GetLocalDate().Ticks < lc.Ticks ) return lc;

			return (new DateTime());
		}

		//	プレアデスパス付与状態
		public static bool		IsEnablePleiadesPass()
		{
			DateTime lc = GetAppLocalTimeFromTime( DbManager.Instance.pleiades_pass );
			if( GetLocalDate().Ticks < lc.Ticks ) return true;

			return false;
		}

		//	初回用のチュートリアル段階
		public static FieldTutorialStep GetFieldTutorialStep()
		{
			return s_FieldTutorialStep;
		}

		public static void NextFieldTutorialStep()
		{
			// Swaps FIELD and BATTLE; any other step value is left unchanged.
			if( s_FieldTutorialStep == FieldTutorialStep.FieldTutorialStep_FIELD )
			{
				s_FieldTutorialStep = FieldTutorialStep.FieldTutorialStep_BATTLE;
			}
			else
			if( s_FieldTutorialStep == FieldTutorialStep.FieldTutorialStep_BATTLE )
			{
				s_FieldTutorialStep = FieldTutorialStep.FieldTutorialStep_FIELD;
			}
		}

		//	WareHouse				//	0x00000004
		public static bool		IsCreatedWareHouse()
		{
			// Both creation checks read true when their bit in _worldFlag is set. The tutorial
			// checks below are the opposite: they read true while their bit is still clear.
			if( ( DbManager.Instance._worldFlag & 0x00000004u ) != 0 ) return true;
			return false;
		}

		//	PartyItem				//	0x00000010
		public static bool		IsCreatedPartyItem()
		{
			if( ( DbManager.Instance._worldFlag & 0x00000010u ) != 0 ) return true;
			return false;
		}


		//	WEAPON					//	0x20000000
		public static bool		IsTutorialWeapon()
		{
			return ( ( DbManager.Instance._worldFlag & 0x20000000u ) != 0 ) ? false : true;
		}

		//	JOB						//	0x40000000
		public static bool		IsTutorialJob()
		{
			return ( ( DbManager.Instance._worldFlag & 0x40000000u ) != 0 ) ? false : true;
		}

		//	JOB_CHANGE				//	0x00000008
		public static bool		IsTutorialJobChange()
		{
			return ( ( DbManager.Instance._worldFlag & 0x00000008u ) == 0 ) ? true : false ;
		}

		//	TERPO					//	0x10000000
		public static bool		IsTutorialTelepo()
		{
			return ( ( DbManager.Instance._worldFlag & 0x10000000u ) == 0 ) ? true : false;
		}

		//	タイトル→ニューゲーム→タイトル→コンティニュー時にチュートリアルかどうか判定することが不可能。
		public static void	 SetPreMode()
		{
			preMode = true;
		}

		public static bool	IsPreMode()
		{
			return preMode;
		}

		//	チュートリアル完了判定		//	0x08000000
		public static bool IsTutorial()
		{
			return ( ( DbManager.Instance._worldFlag & 0x08000000u ) == 0 ) ? true : false;
		}

		//	チュートリアルステップの確認
		public static DbManager.TUTORIAL_STEP GetTutorialStep()
		{
			return (DbManager.TUTORIAL_STEP)DbManager.Instance._tutorial_step;
		}

		//	World Map
		public static bool IsEnableWorldMap()
		{
			return IsStoryFlagFairyFriend();
		}

		//	フェアリーショップ
		public static bool IsEnableFairyShop()
		{
			return IsStoryFlagFairyFriend();
		}

		//	ジョブ変更
		public static bool IsEnableClassChange()
		{
			// Unlocked once at least one story region has been cleared.
			return ( DbManager.Instance._clearStoryRegion > 0 ) ? true : false;
		}

		//	目覚め
		public static bool IsEnableRevival()
		{
			// ServiceType2 enables revival without the story requirement.
			if( Ixrelin.App.Api.GetService() == Ixrelin.App.Api.ServiceType.ServiceType2 )
			{
				return true;
			}
			return ( DbManager.Instance._clearStoryRegion > 0 ) ? true : false;
		}

		//	デバッグAUTO
		public static bool EnableDebugAutoBattle
		{
			get;
			set;
		}

		//	自動戦闘可能なバトル？
		public static bool IsAutoBattleEnable()
		{
			//	01 初回チュートリアルフラグを参照
			if( Ixrelin.App.Api.GetService() == Ixrelin.App.Api.ServiceType.ServiceType1 )	//	ECO
			{
				// Only ServiceType1 blocks auto battle, and only while the first-run tutorial is
				// unfinished.
				if( IsTutorial() )
				{
					return false;
				}
			}

			return true;
		}

		//	進行中のアクションシーケンスにバトルがあるか
		public static bool IsExistBattleActionSequence()
		{
			// Each sequence query returns false or 0 once the executor reports the sequence as
			// ended, so callers get a neutral value rather than step data from a finished
			// sequence.
			if( Zone.ZoneActionSequenceExecutor.Instance.IsEnd() ) return false;
			return Zone.ZoneActionSequenceExecutor.Instance.IsExistBattle();
		}

		//	バトル特注処理のステップ　進捗位置
		public static int GetBattleActionSequenceCurrentStep()
		{
			if( Zone.ZoneActionSequenceExecutor.Instance.IsEnd() ) return 0;
			return Zone.ZoneActionSequenceExecutor.Instance.GetBattleCurrentStep();
		}

		//	バトル特注処理のステップ　カウント
		public static int GetBattleActionSequenceMaxStep()
		{
			if( Zone.ZoneActionSequenceExecutor.Instance.IsEnd() ) return 0;
			return Zone.ZoneActionSequenceExecutor.Instance.GetBattleMaxStep();
		}

		//	カメラシーケンスのステップインデックス
		public static int GetCameraSequenceIndex()
		{
			if( Zone.ZoneActionSequenceExecutor.Instance.IsEnd() ) return 0;
			return Zone.ZoneActionSequenceExecutor.Instance.GetCameraSequenceIndex();
		}

		public static bool IsRefreshJobChange()
		{
			return DbManager.Instance.partyManager.IsRefreshJobChange();
		}


		//リソースのリフレッシュ
		public static bool IsRefreshResource()
		{
			// Readiness is reported only after the zone state machine has initialised the game and
			// the GUI instance exists; until then the party manager is not asked.
			if( Zone.ZoneStateMachine.Instance.IsInitGame() == false )
			{
				return false;
			}
			if( Script.Resident.InitedGuiInstance() == false )
			{
				return false;
			}
			return DbManager.Instance.partyManager.IsRefreshResource();
		}

		public static bool IsPartyStatusNone()
		{
			return DbManager.Instance.partyManager.IsPartyStatusNone();
		}

		public static void ReloadPartyResource()
		{
			DbManager.Instance.partyManager.ReloadPartyResource();
		}

		public static void CreatePartyResource( DbPartyManager.DbPartyTypes type )
		{
			DbManager.Instance.partyManager.CreatePartyResource( type, false );
		}

		public static void RemovePartyResource( DbPartyManager.DbPartyTypes type )
		{
			DbManager.Instance.partyManager.RemovePartyResource( type );
		}
		//パーティーフェアリーの状態に応じた属性の色を変えたいから専用に作る
		public static void RefreshAbilityResource()
		{
			DbManager.Instance.partyManager.RefreshAbilityResource();
		}
		/// SubパーティーMenu用
		public static bool IsRefreshSubResource()
		{
			// Sub-party calls do nothing, or report not ready, while job change is unavailable.
			if( IsEnableJobChange() == false ) return false;

			if( Zone.ZoneStateMachine.Instance.IsInitGame() == false )
			{
				return false;
			}
			if( Script.Resident.InitedGuiInstance() == false )
			{
				return false;
			}
			return DbManager.Instance.subpartyManager.IsRefreshResource();
		}

		public static bool IsSubPartyStatusNone()
		{
			// Reports true when job change is unavailable, so callers treat the sub-party as
			// having no status.
			if( IsEnableJobChange() == false ) return true;
			return DbManager.Instance.subpartyManager.IsPartyStatusNone();
		}

		public static void ReloadSubPartyResource()
		{
			if( Db.Api.IsEnableJobChange() == false ) return;
			DbManager.Instance.subpartyManager.ReloadPartyResource();
		}

		public static void CreateSubPartyResource( DbPartyManager.DbPartyTypes type )
		{
			if( Db.Api.IsEnableJobChange() == false ) return;
			DbManager.Instance.subpartyManager.CreatePartyResource( type, false );
		}

		public static void RemoveSubPartyResource( DbPartyManager.DbPartyTypes type )
		{
			if( Db.Api.IsEnableJobChange() == false ) return;
			DbManager.Instance.subpartyManager.RemovePartyResource( type );
		}
		//パーティーフェアリーの状態に応じた属性の色を変えたいから専用に作る
		public static void RefreshSubAbilityResource()
		{
			if( Db.Api.IsEnableJobChange() == false ) return;
			DbManager.Instance.subpartyManager.RefreshAbilityResource();
		}
		/// その他パーティーMenu用
		public static bool IsPartyStatusNone(Ixrelin.Party.Api.PARTY_MEMBER_TYPE party)
		{
			// The party enum value indexes partyManagerSlot directly.
			return DbManager.Instance.partyManagerSlot[(int)party].IsPartyStatusNone();
		}

		public static void ReloadPartyResource(Ixrelin.Party.Api.PARTY_MEMBER_TYPE party)
		{
			// The party info is updated before the reload, so the reload starts from current
			// member data.
			DbManager.Instance.partyManagerSlot[(int)party].UpdatePartyInfo();
			DbManager.Instance.partyManagerSlot[(int)party].ReloadPartyResource();
		}

		public static void CreatePartyResource( Ixrelin.Party.Api.PARTY_MEMBER_TYPE party , DbPartyManager.DbPartyTypes type )
		{
			DbManager.Instance.partyManagerSlot[(int)party].CreatePartyResource( type, false );
		}

		public static void RemovePartyResource( Ixrelin.Party.Api.PARTY_MEMBER_TYPE party , DbPartyManager.DbPartyTypes type )
		{
			DbManager.Instance.partyManagerSlot[(int)party].RemovePartyResource( type );
		}
		//パーティーフェアリーの状態に応じた属性の色を変えたいから専用に作る
		public static void RefreshPartyAbilityResource(Ixrelin.Party.Api.PARTY_MEMBER_TYPE party )
		{
			DbManager.Instance.partyManagerSlot[(int)party].RefreshAbilityResource();
		}

		//	MenuPlayer
		//	ジョブと武器を指定（武器が空ならフェアリーのみ）
		public static bool RefreshMenuResource( string job, string weapon )
		{
			// Only an exact empty weapon string routes to the fairy-only overload, which then
			// receives the job argument as the fairy name. A null weapon takes the job-and-weapon
			// path.
			if( weapon == string.Empty )
			{
				return RefreshMenuResource( job );
			}

			DbManager.Instance.menuPlayerManager.SetMenuEquipmentJob( job, weapon );
			// Sets the equipment first, then asks whether the menu player's resources are ready.
			return DbManager.Instance.menuPlayerManager.IsRefreshResource();
		}
		//	MenuPlayer
		//	フェアリーのみ
		public static bool RefreshMenuResource( string fairy )
		{
			DbManager.Instance.menuPlayerManager.SetMenuEquipmentFairy( fairy );
			return DbManager.Instance.menuPlayerManager.IsRefreshResource();
		}

		//	JobMaster(Menu)用
		public static bool IsMenuPlayerStatusNone()
		{
			return DbManager.Instance.menuPlayerManager.IsPartyStatusNone();
		}

		public static void ReloadMenuPlayerResource()
		{
			DbManager.Instance.menuPlayerManager.ReloadPartyResource();
		}

		public static void CreateMenuPlayerResource()
		{
			DbManager.Instance.menuPlayerManager.CreatePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_MENU, false );
		}
		//	MenuPlayer 一時的に防具を付加しない
		public static void CreateMenuPlayerResourceOnlyWeapon()
		{
			// Passing true is the only difference from CreateMenuPlayerResource.
			DbManager.Instance.menuPlayerManager.CreatePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_MENU, true );
		}

		public static void RemoveMenuPlayerResource()
		{
			DbManager.Instance.menuPlayerManager.RemovePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_MENU );
		}

		//	FriendPlayer
		public static bool RefreshFriendResource( int slot, DbManager.OuterPlayer deck, string addCharaSpec )
		{
			// Slot 0 uses the first friend manager, and every other slot value uses the second.
			if( slot == 0 )
			{
				DbManager.Instance.freindPlayerManager1.SetFriendEquipmentJob( deck, addCharaSpec );
				return DbManager.Instance.freindPlayerManager1.IsRefreshResource();
			}
			DbManager.Instance.freindPlayerManager2.SetFriendEquipmentJob( deck, addCharaSpec );
			return DbManager.Instance.freindPlayerManager2.IsRefreshResource();
		}

		//	FriendPlayer
		public static bool IsFriendPlayerStatusNone( int slot )
		{
			if( slot == 0 )
			{
				return DbManager.Instance.freindPlayerManager1.IsPartyStatusNone();
			}
			return DbManager.Instance.freindPlayerManager2.IsPartyStatusNone();
		}

		//	FriendPlayer
		public static void ReloadFriendPlayerResource( int slot )
		{
			if( slot == 0 )
			{
				DbManager.Instance.freindPlayerManager1.ReloadPartyResource();
			}
			else
			{
				DbManager.Instance.freindPlayerManager2.ReloadPartyResource();
			}
		}

		//	FriendPlayer
		public static void CreateFriendPlayerResource( int slot, string name )
		{
			if( slot == 0 )
			{
				// The friend name is stored on the manager before resource creation starts.
				DbManager.Instance.freindPlayerManager1._friend_name = name;
				DbManager.Instance.freindPlayerManager1.CreatePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_FRIEND, false );
			}
			else
			{
				DbManager.Instance.freindPlayerManager2._friend_name = name;
				DbManager.Instance.freindPlayerManager2.CreatePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_FRIEND, false );
			}
		}

		//	FriendPlayer
		public static void RemoveFriendPlayerResource( int slot )
		{
			if( slot == 0 )
			{
				DbManager.Instance.freindPlayerManager1.RemovePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_FRIEND );
			}
			else
			{
				DbManager.Instance.freindPlayerManager2.RemovePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_FRIEND );
			}
		}

		//	取得したデバイスIDと一致しない場合
		public static bool IsOtherDeviceData()
		{
			//何もない
			if( DbManager.Instance._deviceId == string.Empty ) return false;

			// An empty stored id counts as the same device. Otherwise any mismatch with the
			// current device id counts as data from another device.
			return ( Ixrelin.Network.Api.GetDeviceId() == DbManager.Instance._deviceId ) ? false : true;
		}

		//	別端末の一時データがあるか
		public static bool HasTemporaryOtherDevice()
		{
			// In party mode with no party stock, there is never other-device data to offer.
			// Otherwise the stored temporary save must exist and carry a nonzero hash.
			if( Ixrelin.App.Api.IsPartyMode() && DbManager.Instance.party_stock == 0 ) return false;

			return ( IsOtherDeviceData() && DbManager.Instance._temporarySaveData != null && DbManager.Instance._temporarySaveData.hash != 0 ) ? true : false;
		}

		//	一時データがあるか
		public static bool	HasTemporarySingle()
		{
			//02 初回チュートリアルフラグを参照
			if( IsTestingMode() )
			{
				// Testing mode and an unfinished first-run tutorial both rule out the
				// temporary-save offer before the save data is examined.
				return false;
			}
			if( IsTutorial() )
			{
				return false;
			}

			// Also requires a non-initial save, a temporary save with a nonzero hash, and party
			// mode switched off.
			return ( IsInitialSaveData() == false && DbManager.Instance._temporarySaveData != null && DbManager.Instance._temporarySaveData.hash != 0 && Ixrelin.App.Api.IsPartyMode() == false ) ? true : false;	//	PartyModeであればここを通る際にすでに一時データの処理が済んでいる
		}

		public static bool IsComfirmTemporarySaveData()
		{
			return DbManager.Instance._confirm_temporarySaveData;
		}

		public static void ClearComfirmTemporarySaveData()
		{
			DbManager.Instance._confirm_temporarySaveData = false;
		}

		public static bool IsClearTemporarySaveData()
		{
			return DbManager.Instance._clear_temporarySaveData;
		}

		public static void SetClearTemporarySaveData( bool value )
		{
			DbManager.Instance._clear_temporarySaveData = value;
		}

		public static uint GetServerErrorCode()
		{
			return DbManager.Instance._server_error;
		}

		public static int GetRegion()
		{
			return DbManager.Instance._selectRegion;
		}

		public static void SetRegion( int region )
		{
			// The index is narrowed to short. UpdateRegionName must run after the index changes so
			// that GetRegionName returns the name for the new region.
			DbManager.Instance._selectRegion = (short)region;
			DbManager.Instance.UpdateRegionName();
		}

		public static string GetRegionName()
		{
			return DbManager.Instance._selectRegionName;
		}

		#endregion

		#endregion
	}
}
