/*
 * Central singleton for the menu layer. It builds the layered panel hierarchy, tracks created GUI
 * products by handle, name and type, and keeps a stack of focusable products whose top receives
 * back-button and slide-side calls. Products are created asynchronously: CreateInstance returns a
 * handle at once and queues a command, and _DelegateCreateProduct later parents the object onto a
 * panel, attaches its component and registers it. Destroy, show/hide and similar requests are
 * queued as GuiCommand kinds that ExecCommand carries out. Menu switches are driven by zone-state
 * callbacks that record the previous and next menu mode, tear down the old menu and open the new
 * one, with finish flags polled by the zone; Update advances card caches, fades, the region-map
 * texture loader and a blinking alpha value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Ixrelin.App;
using Ixrelin.Effect;
using Ixrelin.Field;
using Ixrelin.Loader;
using Ixrelin.Party;
using Ixrelin.Renderer;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Ionic.Zlib;

namespace Ixrelin.Gui
{
	/// <summary>
	/// Implements IManager; one instance is created in the static field _i and reached through
	/// Instance, so all state here is shared by every caller.
	/// </summary>
	public class GuiManager : IManager
	{
		/// <summary>
		/// Appended to each pack path in m_ResourcePathArray, e.g. "System/Title/Title" becomes
		/// "System/Title/Title_gui__pack".
		/// </summary>
		public const string GUI_SUFFIX_STR = "_gui__pack";
		public const string GUI_BEGIN_MACRO = "$(#";
		public const string GUI_PLAYER_NAME_MACRO = "$(#player_name)";
		public const string GUI_SPRITE_MACRO = "$(#Sprite";
		public const string GUI_SPACE_MACRO = "$(#Space";
		public const string GUI_SPRITE_MACRO_STAMP = "Stamp";
		public const string GUI_SPRITE_MACRO_CARD = "Card";
		public const string GUI_LABEL_DESCRIPTION = "Label_Description";

		public const int NEXT_PAGE_ELEMENT_SHEET = 50;
		public const int CARD_LINE_NUM = 5;
		public const int MAX_USER_NAME_CHARACTER = 8;
		/// <summary>
		/// Besides its own use, this value is the depth step per panel kind in GetPanelDepth.
		/// </summary>
		public const int MAX_COMMENT_CHARACTER = 32;
		public const int MAX_PRESENT_BOX_MAIL = 80;
		public const int FONT_SIZE_PROG = 36;
		public const int FONT_SIZE_USER_POLICY = 28;
		public const int FONT_SIZE_CREDIT = 36;
		public const int FONT_SIZE_COPYRIGHT = 20;
		public const float MARGIN_TAB_X = 150f;
		public const float MARGIN_TAB_WIDTH = 64f;
		public const float SPLINE_TEXTURE_REPEAT_U = 8f;

		/// <summary>
		/// States of the region-map texture loader, advanced at most one step per Update call:
		/// None, Load, LoadWait, EndRequestWait, and, once a different texture number is requested,
		/// Unload and UnloadWait back to None.
		/// </summary>
		public enum LoadRegionTextureStep
		{
			None = 0,
			Load,
			LoadWait,
			EndRequestWait,
			Unload,
			UnloadWait,
		}
		/// <summary>
		/// Starts at None, the enum default; only the state machine in Update changes it.
		/// </summary>
		LoadRegionTextureStep _loadRegionTextureStep;

		/// <summary>
		/// Created when the type is initialised; Instance returns it, so every caller shares this
		/// one manager.
		/// </summary>
		private static GuiManager _i = new GuiManager();

		/// <summary>
		/// Parent of all panel roots and of m_AtlasInstanceRoot; Init creates both roots only while
		/// this is null, so later Init calls reuse them.
		/// </summary>
		private GameObject m_InstanceRoot;
		private GameObject m_AtlasInstanceRoot;
		/// <summary>
		/// The handle, name and type indexes below cover the same products; _RegisterProduct fills
		/// all three and _UnRegisterProduct empties them.
		/// </summary>
		private Dictionary<Api.GuiHandle, GuiProduct> m_ProductHandleDictionary = new Dictionary<Api.GuiHandle, GuiProduct>();
		private Dictionary<string, GuiProduct> m_ProductNameDictionary = new Dictionary<string, GuiProduct>();
		/// <summary>
		/// Per runtime type: the most recently registered product of that type and how many of that
		/// type are registered; the entry is removed when the count reaches zero.
		/// </summary>
		private Dictionary<Type, Pair<GuiProduct, int>> m_ProductTypeDictionary = new Dictionary<Type, Pair<GuiProduct, int>>();
		/// <summary>
		/// Stack of registered products whose CanFocus is true; the last element is FocusProduct
		/// and receives back-button and slide-side calls.
		/// </summary>
		private List<GuiProduct> m_FocusList = new List<GuiProduct>();
		/// <summary>
		/// Font colour index to a pair of colours; keys 0 to 30 come from the table in Init,
		/// followed by 8 stone colours.
		/// </summary>
		private Dictionary<int, Api.FontColorInfo> m_FontColorDict = new Dictionary<int, Api.FontColorInfo>();
		/// <summary>
		/// First key of the stone colours, set in Init to the table row count, which is 31.
		/// </summary>
		int m_FontColorElementKindBegin;
		/// <summary>
		/// Next value handed out by GetUniqueId; the first id returned is 1.
		/// </summary>
		private int m_iUniqueId = 1;
		/// <summary>
		/// Task id of the exit-game window, 0 when none; LateUpdate resets it once the task no
		/// longer exists, and back presses are ignored while it is non-zero.
		/// </summary>
		private uint m_CreateExitGameWindow;

		/// <summary>
		/// One panel root per Constants.PanelKind, 11 in all, built by the first RegisterPanel call
		/// that finds the g_GuiRoot2D object; null before that.
		/// </summary>
		private GameObject[] m_GuiPanelObjArray;
		/// <summary>
		/// Shared tween on the base panel; SetUpTweenRef copies its factor and speed into other
		/// tweens.
		/// </summary>
		private UITweener m_TweenRef;
		private UIPanel m_GuiPanel;
		private GuiRoot2D m_Root2D;
		private GuiTapEffect m_TapEffect;
		/// <summary>
		/// Full-screen collision mask on the TopMost panel; an enabled mask means UI input is
		/// blocked, see SetEnableUI.
		/// </summary>
		private GuiCollisionMask m_ScreenCollisionMask;

		private GameObject m_DebugConsole;
		private Camera m_GuiCam;
		private UICamera m_UICamera;
		private Font m_Font;
		/// <summary>
		/// Advanced every Update; FadeCommand commands in ExecCommand are forwarded to it.
		/// </summary>
		public FadeManager m_fadeManager = new FadeManager();
		private FileListInfo m_UpdateFileListInfo;

		private bool m_IsMenuTest;
		private bool m_IsGuiTest;
		private bool m_IsDisableDebugMenu;
		private bool m_IsDisableDebugField;
		private bool m_IsMainMenuLeft;
		private bool m_IsMainMenuReBuildInformation;

		/// <summary>
		/// Holds text data added by LoadTextResource and removed by UnLoadTextResource, keyed by
		/// instance name.
		/// </summary>
		public GuiTxtResManager m_TextManager = new GuiTxtResManager();
		private bool m_IsIOS;
		/// <summary>
		/// While true, Update skips the card managers and the stamp sound manager.
		/// </summary>
		private bool m_IsCreateCardCache;
		public bool IsCreateCardCache { get { return m_IsCreateCardCache; } set { m_IsCreateCardCache = value; } }
		/// <summary>
		/// Set when a hardware back press jumps to the home tab; cleared by
		/// _OnZoneStatePrevMenuFinish.
		/// </summary>
		private bool m_IsAndroidBackKeyToHome;
		/// <summary>
		/// Set once InitRaidBattleAtlas has registered the raid atlases, so later calls return at
		/// once.
		/// </summary>
		private bool m_IsGetRaidBattleAtlas;

		private Constants.Area m_Area;
		private Constants.Lang m_Lang;
		private CultureInfo m_CultureInfo;
		private CultureInfo m_CultureInfoMoney;

		/// <summary>
		/// Caches filled lazily from the type index by the matching properties below.
		/// </summary>
		private GuiMainMenu m_MainMenu;
		private GuiSelectCardWindow m_SelectCard;
		private GuiCardDetailInfoMenu m_CardDetail;
		private GuiCardDeck m_CardDeck;
		private GuiCardComposit m_CardComposit;
		private GuiCutInMessage m_CutInMessage;

		public NowLoadingManager nowLoadingManager = new NowLoadingManager();
		private GuiSystemMenu m_SystemMenu;
		/// <summary>
		/// Measures time between PrintStopWatch calls; each call restarts it.
		/// </summary>
		private Stopwatch m_Stopwatch = new Stopwatch();
		private bool m_EnableTalkIcon = true;

		/// <summary>
		/// Indexed by CardManagerKind, so the order Card, QuestBanner, Stamp must match that enum;
		/// the banner manager gets a fixed count of 16, the others take their counts from the app
		/// API.
		/// </summary>
		private CardManager[] m_CardManagerArray = new CardManager[]
		{
			new CardManager(Ixrelin.App.Api.GetCardThumCount(), GuiAtlasData.Kind.CardThum),
			new CardManager(16, GuiAtlasData.Kind.BillBoard),
			new CardManager(Ixrelin.App.Api.GetStampThumCount(), GuiAtlasData.Kind.Stamp),
		};
		/// <summary>
		/// Constructed with the argument 8; updated in Update under the same card-cache condition
		/// as the card managers.
		/// </summary>
		private StampSEManager m_StampSEManager = new StampSEManager(8);

		public delegate void ChangeMainMenuLeftCallback();
		/// <summary>
		/// Invoked last by the IsMainMenuLeft setter after a real change; null means no listener.
		/// </summary>
		public ChangeMainMenuLeftCallback changeMainMenuLeftCallback = null;

		/// <summary>
		/// Modes grouped by tab in blocks of 100: each block has a Begin value, members from
		/// Begin+1 upward, an End one past the last, and Max = End - Begin - 1, the member count.
		/// E.g. Home: 105 - 100 - 1 = 4; Shop gives 9, Card 10, Friend 11, Other 16.
		/// </summary>
		public enum MenuMode
		{
			None = 0,
			Begin_HomeMenu = 100,
			Information = Begin_HomeMenu + 1,
			PresentBox = Begin_HomeMenu + 2,
			RegionInfo = Begin_HomeMenu + 3,
			WorldMap = Begin_HomeMenu + 4,
			End_HomeMenu = Begin_HomeMenu + 5,
			/// <summary>
			/// Equals 4; also passed as the int argument to the tab click in the back-key path of
			/// _OnBackButtonClick.
			/// </summary>
			Max_HomeMenu = End_HomeMenu - Begin_HomeMenu - 1,
			/// <summary>
			/// Idle state with no menu open and the initial m_MenuMode; it lies in no block, so
			/// GetMenuModeToTab returns TabKind.Max for it.
			/// </summary>
			FieldIdle = 5,
			/// <summary>
			/// Shares the value 105 with End_HomeMenu, so every case written for End_HomeMenu
			/// handles quest reception; ItemsExchange follows as 106. Both lie outside the Home
			/// range in GetMenuModeToTab but IsHomeMenu counts them.
			/// </summary>
			QuestReception = End_HomeMenu,
			ItemsExchange,
			Begin_ShopMenu = 200,
			BuyFairyStone = Begin_ShopMenu + 1,
			BuyLicense = Begin_ShopMenu + 2,
			BuyItem = Begin_ShopMenu + 3,
			Scratch = Begin_ShopMenu + 4,
			RePurchase = Begin_ShopMenu + 5,
			FairyShop = Begin_ShopMenu + 6,
			ExpandCard = Begin_ShopMenu + 7,
			ExpandCardWarehouse = Begin_ShopMenu + 8,
			RecoverStamina = Begin_ShopMenu + 9,
			End_ShopMenu = Begin_ShopMenu + 10,
			Max_ShopMenu = End_ShopMenu - Begin_ShopMenu - 1,
			Begin_CardMenu = 300,
			CardDeck = Begin_CardMenu + 1,
			CardDeckParty = Begin_CardMenu + 2,
			AbilityCard = Begin_CardMenu + 3,
			CardWarehouse = Begin_CardMenu + 4,
			CardComposit = Begin_CardMenu + 5,
			CardSell = Begin_CardMenu + 6,
			CardClassChange = Begin_CardMenu + 7,
			JobCard = Begin_CardMenu + 8,
			SkillCard = Begin_CardMenu + 9,
			CardDictionary = Begin_CardMenu + 10,
			End_CardMenu = Begin_CardMenu + 11,
			Max_CardMenu = End_CardMenu - Begin_CardMenu - 1,
			Begin_FriendMenu = 400,
			Profile = Begin_FriendMenu + 1,
			Stamp = Begin_FriendMenu + 2,
			PossessedItems = Begin_FriendMenu + 3,
			WeeklyRanking = Begin_FriendMenu + 4,
			EventRanking = Begin_FriendMenu + 5,
			LoginBonus = Begin_FriendMenu + 6,
			LoginBonusSpecial = Begin_FriendMenu + 7,
			FollowList = Begin_FriendMenu + 8,
			FollowerList = Begin_FriendMenu + 9,
			FaceBook = Begin_FriendMenu + 10,
			SearchID = Begin_FriendMenu + 11,
			End_FriendMenu = Begin_FriendMenu + 12,
			Max_FriendMenu = End_FriendMenu - Begin_FriendMenu - 1,
			Begin_OtherMenu = 500,
			StoryLine = Begin_OtherMenu + 1,
			Trophy = Begin_OtherMenu + 2,
			PlayMovie = Begin_OtherMenu + 3,
			Help = Begin_OtherMenu + 4,
			Config = Begin_OtherMenu + 5,
			RelatedInformation = Begin_OtherMenu + 6,
			GooglePlus_GameCenter = Begin_OtherMenu + 7,
			CommonData = Begin_OtherMenu + 8,
			UserID = Begin_OtherMenu + 9,
			Inquiry = Begin_OtherMenu + 10,
			CodeIssuing = Begin_OtherMenu + 11,
			BuyInfomation = Begin_OtherMenu + 12,
			ClearSaveData = Begin_OtherMenu + 13,
			UserPolicy = Begin_OtherMenu + 14,
			Credit = Begin_OtherMenu + 15,
			Copyright = Begin_OtherMenu + 16,
			End_OtherMenu = Begin_OtherMenu + 17,
			Max_OtherMenu = End_OtherMenu - Begin_OtherMenu - 1,
			/// <summary>
			/// Titles of the login bonus lists: those of their menus.
			/// </summary>
			ListLoginBonusTop = LoginBonus,
			ListLoginBonusSpecialRewardTop = LoginBonusSpecial,
		};

		/// <summary>
		/// Current tab and mode and the ones before the last switch;
		/// _OnZoneStatePrevMenuDestroyRequest moves the current pair into the Prev fields and a
		/// failed switch restores it.
		/// </summary>
		private GuiMainMenu.TabKind m_ActiveTab = GuiMainMenu.TabKind.Home;
		private GuiMainMenu.TabKind m_PrevTab = GuiMainMenu.TabKind.Home;
		private GuiManager.MenuMode m_MenuMode = GuiManager.MenuMode.FieldIdle;
		private GuiManager.MenuMode m_PrevMenuMode = GuiManager.MenuMode.None;
		/// <summary>
		/// Handle of the menu product created or restarted by _OnZoneStateCreateMenu; null when no
		/// menu is open.
		/// </summary>
		private Api.GuiHandle m_ActiveMenuHandle;
		/// <summary>
		/// Handshake flags for a menu switch: PrevMenuFinish means the old menu is gone,
		/// NextMenuFinish that the new one is ready, PrevMenuFail that the switch failed.
		/// </summary>
		private bool m_PrevMenuFinish = false;
		private bool m_PrevMenuFail = false;
		private bool m_NextMenuFinish = false;
		/// <summary>
		/// Effect handle of the encounter filter; null means none is running, which
		/// BeginEncountFilter relies on.
		/// </summary>
		private Effect.Api.EffectHandle m_EncountFilter = null;
		/// <summary>
		/// Blinking value kept between 0 and 1 by Update; m_bDisplayAlpha holds the direction, true
		/// meaning rising.
		/// </summary>
		private float m_fDisplayAlpha;
		private bool m_bDisplayAlpha = true;
		/// <summary>
		/// Pushed to the main and field menus by IsSingleDeck; SetRaidBattleRegion sets it to the
		/// inverse of the raid flag.
		/// </summary>
		private bool m_bIsSingleDeck = true;

		private Constants.TutorialKind m_TutorialKind;
		private bool m_bIsRaidBattleRegion;

		public string Name()
		{
			return "GuiManager";
		}
		
		/// <summary>
		/// Depth is the panel kind times 32, e.g. kind 3 gives 96; RegisterPanel adds this value to
		/// every child UIPanel depth, so child depths above 32 reach into the next kind's range.
		/// </summary>
		public int GetPanelDepth(Constants.PanelKind kind)
		{
			return (int)kind * MAX_COMMENT_CHARACTER;
		}

		/// <summary>
		/// The array is null until RegisterPanel has built it, so this needs a prior successful
		/// RegisterPanel.
		/// </summary>
		public GameObject GetPanel(Constants.PanelKind kind)
		{
			return m_GuiPanelObjArray[(int)kind];
		}

		/// <summary>
		/// Fills three parallel arrays for a tab: modes, title ids and icon ids. Modes run from
		/// Begin+1 to Begin+Max in enum order, e.g. Home gives Information, PresentBox, RegionInfo,
		/// WorldMap; the worldwide shop uses a fixed list instead. A tab kind outside the switch
		/// leaves size 0 and all three outputs null.
		/// </summary>
		public void GetTabMenuTextArray(GuiMainMenu.TabKind kind, out MenuMode[] menuModeArray, out string[] strArray, out string[] strIconArray)
		{
			MenuMode beginMode = MenuMode.None;
			MenuMode[] nextMode = null;
			Int32 size = 0;
			Int32 i = 0;

			strArray = null;
			strIconArray = null;
			menuModeArray = null;

			switch (kind)
			{
				case GuiMainMenu.TabKind.Home: size = (int)MenuMode.Max_HomeMenu; beginMode = MenuMode.Begin_HomeMenu; break;
				case GuiMainMenu.TabKind.Card: size = (int)MenuMode.Max_CardMenu; beginMode = MenuMode.Begin_CardMenu; break;
				case GuiMainMenu.TabKind.Shop:
					size = (int)MenuMode.Max_ShopMenu;
					beginMode = MenuMode.Begin_ShopMenu;
					// The list has 9 entries, equal to Max_ShopMenu, because the loop indexes it
					// up to size - 1; it places RePurchase before Scratch, unlike the enum order.
					if (IsServiceWorldWide()) nextMode = new MenuMode[] { MenuMode.BuyFairyStone, MenuMode.BuyLicense, MenuMode.BuyItem, MenuMode.RePurchase, MenuMode.Scratch, MenuMode.FairyShop, MenuMode.ExpandCard, MenuMode.ExpandCardWarehouse, MenuMode.RecoverStamina };
					break;
				case GuiMainMenu.TabKind.Social: size = (int)MenuMode.Max_FriendMenu; beginMode = MenuMode.Begin_FriendMenu; break;
				case GuiMainMenu.TabKind.Other: size = (int)MenuMode.Max_OtherMenu; beginMode = MenuMode.Begin_OtherMenu; break;
			}
			if (0 < size)
			{
				strArray = new string[size];
				strIconArray = new string[size];
				menuModeArray = new MenuMode[size];
			}

			if (strArray != null)
			{
				for (i = 0; i < strArray.Length; ++i)
				{
					// E.g. Card tab with i = 0 gives 300 + 0 + 1, which is CardDeck.
					MenuMode mode = (nextMode != null)? nextMode[i] : beginMode + i + 1;
					strArray[i] = GetMainMenuTitleTextId(mode);
					strIconArray[i] = GetMainMenuIconId(mode);
					menuModeArray[i] = mode;
				}
			}
		}

		/// <summary>
		/// Fixed text id per mode; End_HomeMenu is also QuestReception, and None, FieldIdle and the
		/// Begin/End markers fall through to "unknown".
		/// </summary>
		public string GetMainMenuTitleTextId(MenuMode mode)
		{
			switch (mode)
			{
				case MenuMode.Information: return "$main_info_002";
				case MenuMode.WorldMap: return "$main_info_003";
				case MenuMode.PresentBox: return "$main_info_004";
				case MenuMode.RegionInfo: return "$reg_info_000";
				case MenuMode.CardDeck: return "$main_info_011";
				case MenuMode.JobCard: return "$main_info_012";
				case MenuMode.CardComposit: return "$main_info_013";
				case MenuMode.CardSell: return "$main_info_014";
				case MenuMode.CardDictionary: return "$main_info_015";
				case MenuMode.AbilityCard: return "$main_info_016";
				case MenuMode.CardClassChange: return "$main_info_017";
				case MenuMode.CardWarehouse: return "$main_info_085";
				case MenuMode.CardDeckParty: return "$main_info_086";
				case MenuMode.ClearSaveData: return "$main_info_087";
				case MenuMode.Stamp: return "$main_info_088";
				case MenuMode.SkillCard: return "$main_info_090";
				case MenuMode.BuyFairyStone: return "$main_info_021";
				case MenuMode.RecoverStamina: return "$main_info_022";
				case MenuMode.ExpandCard: return "$main_info_023";
				case MenuMode.Scratch: return "$main_info_024";
				case MenuMode.RePurchase: return "$main_info_025";
				case MenuMode.FairyShop: return "$main_info_026";
				case MenuMode.BuyLicense: return "$main_info_027";
				case MenuMode.BuyItem: return "$main_info_028";
				case MenuMode.ExpandCardWarehouse: return "$main_info_029";
				case MenuMode.SearchID: return "$main_info_032";
				case MenuMode.FollowList: return "$main_info_033";
				case MenuMode.FollowerList: return "$main_info_056";
				case MenuMode.WeeklyRanking: return "$main_info_034";
				case MenuMode.EventRanking: return "$main_info_031";
				case MenuMode.LoginBonus: return "$main_info_035";
				case MenuMode.LoginBonusSpecial: return "$main_info_089";
				case MenuMode.Config: return "$main_info_046";
				case MenuMode.Help: return "$main_info_041";
				// Util.IsIOS picks between two ids; GetMainMenuIconId does the same for this mode.
				case MenuMode.GooglePlus_GameCenter: return Util.IsIOS() ? "$main_info_051" : "$main_info_050";
				case MenuMode.UserID: return "$main_info_052";
				case MenuMode.CommonData: return "$main_info_042";
				case MenuMode.Inquiry: return "$main_info_053";
				case MenuMode.Profile: return "$main_info_054";
				case MenuMode.StoryLine: return "$main_info_055";
				case MenuMode.FaceBook: return "$main_info_057";
				case MenuMode.RelatedInformation: return "$main_info_058";
				case MenuMode.CodeIssuing: return "$main_info_059";
				case MenuMode.Trophy: return "$main_info_045";
				case MenuMode.PlayMovie: return "$main_info_060";
                case MenuMode.ItemsExchange: return "$main_info_061";
                case MenuMode.End_HomeMenu: return "$main_info_062";
				case MenuMode.PossessedItems: return "$main_info_063";
				case MenuMode.BuyInfomation: return "$main_info_043";
				case MenuMode.UserPolicy: return "$main_info_047";
				case MenuMode.Credit: return "$main_info_048";
				case MenuMode.Copyright: return "$main_info_049";
			}
			return "unknown";
		}

		/// <summary>
		/// Fixed icon id per mode; modes without a case, including every Home mode and Inquiry, get
		/// "icon_btl000".
		/// </summary>
		public string GetMainMenuIconId(MenuMode mode)
		{
			switch (mode)
			{
				case MenuMode.BuyFairyStone: return "icon_shop000";
				case MenuMode.Scratch: return "icon_shop001";
				case MenuMode.RecoverStamina: return "icon_shop002";
				case MenuMode.ExpandCard: return "icon_shop003";
				case MenuMode.RePurchase: return "icon_shop004";
				case MenuMode.FairyShop: return "icon_shop005";
				case MenuMode.BuyLicense: return "icon_shop006";
				case MenuMode.BuyItem: return "icon_shop007";
				case MenuMode.ExpandCardWarehouse: return "icon_shop008";
				case MenuMode.CardDeck: return "icon_card000";
				case MenuMode.CardComposit: return "icon_card001";
				case MenuMode.CardClassChange: return "icon_card002";
				case MenuMode.CardSell: return "icon_card003";
				case MenuMode.JobCard: return "icon_card004";
				case MenuMode.AbilityCard: return "icon_card005";
				case MenuMode.CardDictionary: return "icon_card006";
				case MenuMode.CardWarehouse: return "icon_card007";
				case MenuMode.CardDeckParty: return "icon_card008";
				case MenuMode.SkillCard: return "icon_card009";
				case MenuMode.Profile: return "icon_friends000";
				case MenuMode.WeeklyRanking: return "icon_friends001";
				case MenuMode.EventRanking: return "icon_friends002";
				case MenuMode.LoginBonus: return "icon_friends003";
				case MenuMode.FollowList: return "icon_friends004";
				case MenuMode.FollowerList: return "icon_friends005";
				case MenuMode.FaceBook: return "icon_friends006";
				case MenuMode.SearchID: return "icon_friends007";
				case MenuMode.PossessedItems: return "icon_friends008";
				case MenuMode.Stamp: return "icon_friends009";
				case MenuMode.LoginBonusSpecial: return "icon_friends010";
				case MenuMode.StoryLine: return "icon_etc000";
				// Worldwide service uses a separate icon id for this mode only.
				case MenuMode.RelatedInformation: return IsServiceWorldWide() ? "icon_etc001_ww" : "icon_etc001";
				case MenuMode.CodeIssuing: return "icon_etc015";
				case MenuMode.Trophy: return "icon_etc002";
				case MenuMode.PlayMovie: return "icon_etc016";
				case MenuMode.Help: return "icon_etc003";
				case MenuMode.Config: return "icon_etc004";
				case MenuMode.GooglePlus_GameCenter: return Util.IsIOS() ? "icon_etc013" : "icon_etc005";
				case MenuMode.CommonData: return "icon_etc006";
				case MenuMode.UserID: return "icon_etc012";
				case MenuMode.Inquiry: return "icon_etc008";
				case MenuMode.BuyInfomation: return "icon_etc010";
				case MenuMode.UserPolicy: return "icon_etc011";
				case MenuMode.Credit: return "icon_etc013";
				case MenuMode.Copyright: return "icon_etc014";
				case MenuMode.ClearSaveData: return "icon_etc017";
			}
            return "icon_btl000";

        }

		/// <summary>
		/// Any tab kind not listed falls through default to the Home background; the enum member
		/// name is the resource name.
		/// </summary>
		public string GetMainMenuBgResource(GuiMainMenu.TabKind kind)
		{
			switch (kind)
			{
				default:
				case GuiMainMenu.TabKind.Home   : return GuiManager.ResidentResource.g_MainSubMenuBgHome.ToString();
				case GuiMainMenu.TabKind.Card   : return GuiManager.ResidentResource.g_MainSubMenuBgCard.ToString();
				case GuiMainMenu.TabKind.Other  : return GuiManager.ResidentResource.g_MainSubMenuBgETC.ToString();
				case GuiMainMenu.TabKind.Social : return GuiManager.ResidentResource.g_MainSubMenuBgFriends.ToString();
				case GuiMainMenu.TabKind.Shop   : return GuiManager.ResidentResource.g_MainSubMenuBgShop.ToString();
			}
		}

		/// <summary>
		/// Resolves the tab's background resource from the resident pack and builds it through the
		/// overload below.
		/// </summary>
		public GameObject CreateMainMenuBg(GuiProduct cmp, GuiMainMenu.TabKind kind)
		{
			string strBg = GetMainMenuBgResource(kind);
			return CreateMainMenuBg(cmp, GuiManager.ResourcePack.ResidentPack, strBg);
		}

		/// <summary>
		/// Creates the control as a child of cmp's object, with strBg as both resource and instance
		/// name; if a child sprite named "Sprite_Bg" exists it gets GuiSetScreenSize. Returns the
		/// created object.
		/// </summary>
		public GameObject CreateMainMenuBg(GuiProduct cmp, ResourcePack pack, string strBg)
		{
			GameObject go = cmp.CreateControl(
				pack,
				strBg,
				strBg,
				new GuiProduct.CreateControlInstanceArg(cmp.gameObject));
			UISprite sp = Util.GetComponent<UISprite>(go, "Sprite_Bg", false);
			if (sp) sp.gameObject.AddComponent<GuiSetScreenSize>();
			return go;
		}

		/// <summary>
		/// Scans the five rows of GetMenuModeTable with a half-open range test and casts the row
		/// index to TabKind, so row order must follow TabKind's order. E.g. CardSell 306 lies in
		/// row 0, [301, 311); End_HomeMenu 105 and ItemsExchange 106 match no row and give
		/// TabKind.Max.
		/// </summary>
		public GuiMainMenu.TabKind GetMenuModeToTab(GuiManager.MenuMode mode)
		{
			int i = 0;
			int[,] table = GetMenuModeTable();

			for (i = 0; i < 5; ++i)
			{
				if (table[i, 0] <= (int)mode && (int)mode < table[i, 1])
				{
					return (GuiMainMenu.TabKind)i;
				}
			}

			return GuiMainMenu.TabKind.Max;
		}

		/// <summary>
		/// Rows are Card, Friend, Shop, Other, Home, each holding [Begin+1, End); a new array is
		/// built on every call.
		/// </summary>
		public int[,] GetMenuModeTable()
		{
			int[,] table = {
				{(int)GuiManager.MenuMode.Begin_CardMenu + 1     , (int)GuiManager.MenuMode.End_CardMenu},
				{(int)GuiManager.MenuMode.Begin_FriendMenu + 1   , (int)GuiManager.MenuMode.End_FriendMenu},
				{(int)GuiManager.MenuMode.Begin_ShopMenu + 1     , (int)GuiManager.MenuMode.End_ShopMenu},
				{(int)GuiManager.MenuMode.Begin_OtherMenu + 1    , (int)GuiManager.MenuMode.End_OtherMenu},
				{(int)GuiManager.MenuMode.Begin_HomeMenu + 1     , (int)GuiManager.MenuMode.End_HomeMenu},
			};
			return table;
		}

		/// <summary>
		/// Home covers 101 to 104 by number, plus End_HomeMenu (also QuestReception) and
		/// ItemsExchange, which GetMenuModeToTab does not map to any tab.
		/// </summary>
		public bool IsHomeMenu(GuiManager.MenuMode mode)
		{
            if (100 < (int)mode && (int)mode < 105) return true;
            switch (mode)
			{
                case MenuMode.End_HomeMenu:
                case MenuMode.ItemsExchange:
                    return true;
                default:
					return false;
			}
		}

		/// <summary>
		/// Whitelist: only the listed modes return true, every other mode false.
		/// </summary>
		public bool IsEnableMenuTrial(GuiManager.MenuMode kind)
		{
			switch (kind)
			{
				case GuiManager.MenuMode.StoryLine:
				case GuiManager.MenuMode.Help:
				case GuiManager.MenuMode.CardDeck:
				case GuiManager.MenuMode.AbilityCard:
				case GuiManager.MenuMode.JobCard:
				case GuiManager.MenuMode.CardDictionary:
				case GuiManager.MenuMode.UserPolicy:
				case GuiManager.MenuMode.Copyright:
				case GuiManager.MenuMode.RegionInfo:
				case GuiManager.MenuMode.PossessedItems:
					return true;
			}
			return false;
		}

		public static GuiManager Instance
		{
			get { return _i; }
		}

		//----------------------------------------------------------------------------------------------------------------------

		public Camera GetCamera()
		{
			return m_GuiCam;
		}

		public UIPanel GuiPanel
		{
			get {return m_GuiPanel; }
		}

		public Dictionary<Api.GuiHandle, GuiProduct> Debug_ProductHandleDictionary
		{
			get { return m_ProductHandleDictionary; }
		}

		public UICamera uiCamera
		{
			get { return m_UICamera; }
		}

		public FileListInfo UpdateFileListInfo
		{
			get { return m_UpdateFileListInfo; }
			set { m_UpdateFileListInfo = value; }
		}

		public GameObject InstanceRoot
		{
			get { return m_InstanceRoot; }
		}

		public GameObject AtlasInstanceRoot
		{
			get { return m_AtlasInstanceRoot; }
		}

		public bool IsMenuTest
		{
			get { return m_IsMenuTest; }
			set { m_IsMenuTest = value; }
		}

		public bool IsLandScape
		{
			get { return false; }
		}

		public bool IsGuiTest
		{
			get { return m_IsGuiTest; }
		}

		public bool IsIOS
		{
			get { return m_IsIOS; }
		}

		public bool IsJP
		{
			get { return IsArea(Constants.Area.JP); }
		}

		public bool IsWin
		{
			get { return (Ixrelin.App.Api.GetPlatoformName() == "_win"); }
		}

		public bool EnableTalkIcon
		{
			get { return m_EnableTalkIcon; }
			set { m_EnableTalkIcon = value; }
		}

		//----------------------------------------------------------------------------------------------------------------------
		public bool IsCreateExitGameWindow { get { return m_CreateExitGameWindow == 0 ? false : true; } }
		public Constants.TutorialKind tutorialKind
		{
			get { return m_TutorialKind; }
			set { m_TutorialKind = value; }
		}

		public bool IsTutorial { get { return m_TutorialKind != Constants.TutorialKind.None; } }

		public bool IsRaidBattleRegion { get { return m_bIsRaidBattleRegion; } }

		/// <summary>
		/// The setter stores the flag and pushes it to the main menu and field menu when each
		/// exists.
		/// </summary>
		public bool IsSingleDeck
		{
			get { return m_bIsSingleDeck; }
			set
			{
				m_bIsSingleDeck = value;
				if (mainMenu) mainMenu.SetDeckType(value);
				if (_GetFieldMenu()) _GetFieldMenu().SetDeckType(value);
			}
		}

		public GuiSystemMenu systemMenu
		{
			get { return m_SystemMenu; }
		}

		/// <summary>
		/// Looks the product up by type only while the cache is null; Unity's == treats a destroyed
		/// object as null, so a destroyed menu is looked up again on the next read.
		/// </summary>
		public GuiMainMenu mainMenu
		{
			get
			{
				if (m_MainMenu == null) m_MainMenu = Instance.GetProduct<GuiMainMenu>();
				return m_MainMenu;
			}
		}

		public GuiSelectCardWindow selectCard
		{
			get
			{
				if (m_SelectCard == null) m_SelectCard = Instance.GetProduct<GuiSelectCardWindow>();
				return m_SelectCard;
			}
		}

		public GuiCardDetailInfoMenu cardDetail
		{
			get
			{
				if (m_CardDetail == null) m_CardDetail = Instance.GetProduct<GuiCardDetailInfoMenu>();
				return m_CardDetail;
			}
		}

		public GuiCardDeck cardDeck
		{
			get
			{
				if (m_CardDeck == null) m_CardDeck = Instance.GetProduct<GuiCardDeck>();
				return m_CardDeck;
			}
		}

		public GuiCardComposit cardComposit
		{
			get
			{
				if (m_CardComposit == null) m_CardComposit = Instance.GetProduct<GuiCardComposit>();
				return m_CardComposit;
			}
		}

		public GuiCutInMessage cutInMessage
		{
			get
			{
				if (m_CutInMessage == null) m_CutInMessage = Instance.GetProduct<GuiCutInMessage>();
				return m_CutInMessage;
			}
		}

		public GuiTapEffect tapEffect
		{
			get { return m_TapEffect; }
		}

		/// <summary>
		/// Does nothing until RegisterPanel has attached the tap effect to the TopMost panel.
		/// </summary>
		public void CreateTapEffect()
		{
			if ((bool)m_TapEffect) m_TapEffect.CreateTapEffect();
		}

		/// <summary>
		/// Returns -1 when no tap effect exists, otherwise the tap effect's own result.
		/// </summary>
		public int CreateStampEffect(PartyManager.StampInfo stamp, Transform guiTransform, Vector2? vOffset = null)
		{
			if ((bool)m_TapEffect) return m_TapEffect.CreateStampEffect(stamp, guiTransform, vOffset);
			return -1;
		}

		public int CreateStampEffect(PartyManager.StampInfo stamp, Vector2 vScreen)
		{
			if ((bool)m_TapEffect) return m_TapEffect.CreateStampEffect(stamp, vScreen);
			return -1;
		}

		/// <summary>
		/// Indices into m_CardManagerArray; Max is the count used by the loop in Update.
		/// </summary>
		public enum CardManagerKind
		{
			Card = 0,
			QuestBanner,
			Stamp,
			Max
		}

		public CardManager cardManager
		{
			get { return m_CardManagerArray[(int)CardManagerKind.Card]; }
		}

		public CardManager QuestBannerManager
		{
			get { return m_CardManagerArray[(int)CardManagerKind.QuestBanner]; }
		}

		public CardManager StampManager
		{
			get { return m_CardManagerArray[(int)CardManagerKind.Stamp]; }
		}

		public StampSEManager StampSEManager
		{
			get { return m_StampSEManager; }
		}

		public Constants.Area area
		{
			get { return m_Area; }
		}

		public Constants.Lang lang
		{
			get { return m_Lang; }
		}

		public CultureInfo cultureInfo
		{
			get { return m_CultureInfo; }
		}

		public CultureInfo cultureInfoMoney
		{
			get { return m_CultureInfoMoney; }
		}

		/// <summary>
		/// Setting the current value does nothing. A change goes to the cached main menu and
		/// select-card window, then FocusProduct, then changeMainMenuLeftCallback. It reads the
		/// cached fields, not the lazy getters, so only menus already fetched are told;
		/// LoadConfigData writes the field without any of these calls.
		/// </summary>
		public bool IsMainMenuLeft
		{
			get { return m_IsMainMenuLeft; }
			set
			{
				if (m_IsMainMenuLeft == value) return;
				m_IsMainMenuLeft = value;
				if (m_MainMenu) m_MainMenu.OnChangeSlideSide(m_IsMainMenuLeft);
				if (m_SelectCard) m_SelectCard.OnChangeSlideSide(m_IsMainMenuLeft);
				GuiProduct product = FocusProduct;
				if (product) product.OnChangeSlideSide(m_IsMainMenuLeft);
				if (changeMainMenuLeftCallback != null) changeMainMenuLeftCallback();
			}
		}

		public GuiMainMenu.TabKind ActiveTab
		{
			get { return m_ActiveTab; }
		}

		public bool IsPrevMenuFinish
		{
			get { return m_PrevMenuFinish; }
		}

		public bool IsPrevMenuFail
		{
			get { return m_PrevMenuFail; }
		}

		public bool IsNextMenuFinish
		{
			get { return m_NextMenuFinish; }
		}

		/// <summary>
		/// -1 until a caller sets it; this class only stores it.
		/// </summary>
		int m_iMapNo = -1;
		public int MapNo
		{
			get { return m_iMapNo; }
			set { m_iMapNo = value; }
		}

		/// <summary>
		/// Atlas data loaded and unloaded by the region texture state machine in Update.
		/// </summary>
		private GuiAtlasData m_RegionMapData = new GuiAtlasData("g_RegionMap", GuiAtlasData.Kind.RegionMap);

		public GuiAtlasData regionMapData
		{
			get { return m_RegionMapData; }
		}

		/// <summary>
		/// _regionMapTextureNumber is the texture asked for and _loadedRegionMapTextureNumber the
		/// one loaded or loading; -1 means none in both.
		/// </summary>
		private int _regionMapTextureNumber = -1;
		private int _loadedRegionMapTextureNumber = -1;

		//----------------------------------------------------------------------------------------------------------------------
		public MenuMode menuMode
		{
			// Assigning the current value returns early; this setter leaves m_PrevMenuMode alone,
			// which only _OnZoneStatePrevMenuDestroyRequest sets.
			get { return m_MenuMode; }
			set
			{
				if (m_MenuMode == value) return;
				m_MenuMode = value;
			}
		}

		public MenuMode prevMenuMode
		{
			get { return m_PrevMenuMode; }
		}

		//----------------------------------------------------------------------------------------------------------------------

		
		public UITweener TweenRef
		{
			get { return m_TweenRef; }
		}

		public float DisplayAlpha
		{
			get { return m_fDisplayAlpha; }
		}

		public GuiCollisionMask ScreenCollisionMask
		{
			get { return m_ScreenCollisionMask; }
		}

		public Dictionary<int, Api.FontColorInfo> FontColorDict
		{
			get { return m_FontColorDict; }
		}

		/// <summary>
		/// Key of a stone colour in m_FontColorDict; with 31 table rows the base is 31, so kind 2
		/// gives 33.
		/// </summary>
		public int GetFontColorIndexElementKind(Constants.ColorStoneKind kind)
		{
			return m_FontColorElementKindBegin + (int)kind;
		}

		//----------------------------------------------------------------------------------------------------------------------

		public List<GuiProduct> FocusList
		{
			get { return m_FocusList; }
		}

		public GuiProduct FocusProduct
		{
			// Top of the focus stack, or null when the stack is empty.
			get { return m_FocusList.Count >= 1 ? m_FocusList[m_FocusList.Count-1] : null; }
		}

		//----------------------------------------------------------------------------------------------------------------------

		public GameObject DebugConsole
		{
			get { return m_DebugConsole; }
			set { m_DebugConsole = value; }
		}

		//----------------------------------------------------------------------------------------------------------------------
		public static string[] ResourcePackString =
		{
			"ResidentPack",
			"TitlePack",
			"StaticResidentPack",
			"SystemMenuPack",
			"CorporatePack",
			"CinemaFontPack",
            "RaidBattlePack",
            "Max"
		};

		/// <summary>
		/// ResourcePackString is indexed by these values and CreateInstance passes that string on;
		/// m_ResourcePathArray uses the same index but has no entry for Max.
		/// </summary>
		public enum ResourcePack
		{
			ResidentPack = 0,
			TitlePack,
			StaticResidentPack,
			SystemMenuPack,
			CorporatePack,
			CinemaFontPack,
			RaidBattlePack,
			Max
		}

		/// <summary>
		/// Base path per pack, indexed by ResourcePack; GetResourcePath may append a suffix.
		/// </summary>
		private string[] m_ResourcePathArray =
		{
			"System/Resident/Resident" + GUI_SUFFIX_STR,
			"System/Title/Title" + GUI_SUFFIX_STR,
			"System/StaticResident/StaticResident" + GUI_SUFFIX_STR,
			"System/SystemMenu/SystemMenu" + GUI_SUFFIX_STR,
			"System/Corporate/Corporate" + GUI_SUFFIX_STR,
			"System/CinemaFont/CinemaFont" + GUI_SUFFIX_STR,
            "System/RaidBattle/RaidBattle" + GUI_SUFFIX_STR,
        };

		/// <summary>
		/// Per pack, whether GetResourcePath appends "_tc" for area TC in asset-bundle mode; set
		/// for StaticResidentPack and CinemaFontPack.
		/// </summary>
		private bool[] m_ResourceOverrideFont = new bool[]{
			false,
			false,
			true,
			false,
			false,
			true,
			false
		};

		/// <summary>
		/// Member names double as resource and object names through ToString(), so renaming a
		/// member changes what is loaded or found.
		/// </summary>
		public enum ResidentResource
		{
			g_GuiRoot2D = 0,
			g_FadeSprite,
			g_NamePlate,
			g_NowLoading,
			g_DamagePop,
			g_LoadingIcon,
			g_LoadingIcon2,
			g_DummyControl,
			g_DummyResource,
			g_UserInfoInputControl,
			g_UserCodeInputControl,
			g_VersionNumLabel,
			g_Checkbox,
			g_PopupList,
			g_ConfigSlider,
			g_ConfigSlider2,
			g_ConfigToggleButton,
			g_MessageBox,
			g_ButtonControl,
			g_WindowControl,
			g_MainMenuScrollLabel,
			g_MainMenuStatus,
			g_Info24px3LineLabel,
			g_ConfigGraphicButton,
			g_ConfigTitleLabel,
			g_TapEffectControl,
			g_PresentBoxScrollItem,
			g_SkillPanelTittleLabel,
			g_LayoutFieldMenu,
			g_LayoutBattleMenu3,
			g_LayoutBattleMenuPause,
			g_LayoutFieldUnlockIconWindow,
			g_LayoutFieldUnlockPictureWindow,
			g_LayoutFieldUnLockMissionWindow,
			g_LayoutFieldUnLockMissionWindow2,
			g_LayoutFieldUnLockMissionWindow3,
			g_LayoutRaidBattleUnLockMissionWindow,
			g_LayoutRaidBattleUnLockMissionWindow2,
			g_LayoutRaidBattleUnLockMissionWindow3,
			g_LayoutFieldUnLockWantedWindow,
			g_LayoutFieldUnLockTextWindow,
			g_LayoutFieldUnLockTextNormalWindow,
			g_LayoutFieldBonusTelepoTimeWindow,
			g_LayoutFieldBonusTelepoWindow,
			g_LayoutFieldBonusTelepoNoWindow,
			g_LayoutFieldBonusTimeWindow,
			g_LayoutFieldBonusTimeCount,
			g_LayoutFieldTelepoButton,
			g_LayoutFieldTelepo,
			g_LayoutFieldBlackbg,
			g_LayoutFieldPlaceButton,
			g_LayoutFieldDailyMissionWindow,
			g_LayoutFieldDailyMissionWindow2,
			g_LayoutFieldArenaEntryWindow,
			g_LayoutFieldArenaLevelSelectWindow,
			g_LayoutFieldArenaLevelSelectWindow2,
			g_LayoutFieldArenaLevelSelectWindow3,
			g_LayoutFieldAreaBattleWindowA,
			g_LayoutFieldAreaBattleWindowB,
			g_LayoutFieldAreaWindowA,
			g_LayoutFieldAreaWindowB,
			g_LayoutFieldArenaBattleWindow2,
			g_LayoutFieldArenaWindow2,
			g_FieldBattleBonusItem,
			g_LayoutFieldAreaSupportCardSelect,
			g_LayoutFieldSupportListItem,
			g_LayoutFieldAreaSupportCardSelect2,
			g_LayoutFieldAreaBattleConfirmWindow,
			g_LayoutBattleResultTitle,
			g_LayoutBattleResultScore,
			g_LayoutBattleResultTimes,
			g_LayoutBattleResultRanking,
			g_LayoutBattleResultPlayer,
			g_LayoutRaidBattleResultPlayer,
			g_LayoutBattleResultCard,
			g_LayoutRaidBattleResultItem,
			g_LayoutBattleResultLevelup,
			g_LayoutRaidBattleResultLevelup,
			g_LayoutBattleResultJobLevelup,
			g_LayoutRaidBattleResultJobLevelup,
			g_LayoutBattleResultSkillInfo,
			g_LayoutBattleResultItem,
			g_LayoutBattleMenuElement,
			g_CinemaMessageBox,
			g_TransmittingBox,
			g_TalkBalloonWindow,
			g_CinemaMessageBoxVoice,
			g_ViewSurfaceSprite,
			g_LayoutCinemaController,
			g_FieldAreaLargeControl2,
			g_FieldAreaSmallControl2,
			g_FieldAreaArenaIcon,
			g_FieldBossIcon,
			g_FieldBossIcon2,
			g_FieldCautionIcon,
			g_FieldChaosIcon,
			g_FieldBossIconBig,
			g_FieldEventIcon,
			g_FieldElementInfluenceIcon,
			g_LayoutFieldFriendIcon,
			g_LayoutFieldFriendName,
			g_FieldPlaceIcon,
			g_FieldLockIcon,
			g_FieldSpline,
			g_TutorialWindow,
			g_SubMenuScrollButton,
			g_SubMenuScrollButtonNum,
			g_NpcBaloonPop,
			g_MainMenuButton01,
			g_MainMenuButton02,
			g_MainMenuButton03,
			g_MainMenuButton04,
			g_MainMenuButton05,
			g_MainMenuButton06,
			g_MainMenuButton07,
			g_MainMenuButton08,
			g_LayoutFieldMoveBar,
			g_LayoutFieldScoreMenu,
			g_LayoutStatusMenu,
			g_LayoutMainMenuUsePolicy,
			g_CardFrameThumbnail,
			g_CardFrameDisplayLabel,
			g_IconBadge,
			g_CardFrameNew,
			g_CardFrameSelectCheck,
			g_CardFrameFlash,
			g_CardElementIconBadge,
			g_CardElementSeatTab,
			g_ElementSeatButton,
			g_PageListIcon,
			g_CardSortJobIcon,
			g_CardSortElementIcon,
			g_LayoutCardList,
			g_LayoutCardDetail,
			g_LayoutJobCardMain,
			g_LayoutElementSeat,
			g_LayoutCardSortWindow,
			g_LayoutMainCardDeck,
			g_LayoutCardBox,
			g_LayoutStampMain,
			g_CardListRejectButton,
			g_CardAutoAbilityList,
			g_CardAbilityListDetailJob,
			g_LayoutSelectJob,
			g_LayoutSelectFairy,
			g_LayoutCardDeck,
			g_LayoutCardDeckWindow,
			g_LayoutCardAbilityWindow,
			g_LayoutCardJobSelectWindow,
			g_LayoutCardAutoAbilityWindow,
			g_LayoutMainCardDeckRental,
			g_LayoutSelectWeapon,
			g_LayoutCardDeckSelectWindow,
			g_SkillPanelReleaseLabelSkill,
			g_SkillPanelReleaseLabelSWeapon,
			g_LayoutSkillPanelRelease,
			g_LayoutSkillPanelReleaseSkill,
			g_LayoutSkillPanelReleaseJob,
			g_LayoutSkillPanelReleaseWeapon,
			g_LayoutCardRivivalConfirm,
			g_LayoutCardCompositionWindow,
			g_LayoutCardCompositionCardWindow,
			g_LayoutCardCompositionElementWindow,
			g_LayoutCardCompositionAbilityWindow,
			g_LayoutCardCompositionCardLevelUpWindow,
			g_LayoutCardCompositionElementLevelUpWindow,
			g_LayoutCardCompositionAbilityLevelUpWindow,
			g_LayoutCardCompositionRevivalTicketWindow,
			g_LayoutCardConfirmWindow,
			g_LayoutCardClassChange,
			g_LayoutCardBackDetailJob,
			g_LayoutCardBackDetailJobAbility,
			g_LayoutCardBackDetailSupport,
			g_LayoutCardBackDetailSupportAbility,
			g_LayoutCardBackDetailScroll,
			g_LayoutSkillInformation,
			g_TutorialMessageBox,
			g_TutorialFingerCursor,
			g_TutorialHighLightFrame,
			g_TutorialTitleLabel,
			g_TutorialThumbnailMessageBox,
			g_BattleMenuButton,
			g_BattleAutoButton,
			g_BattleTargetButton,
			g_BattleFingerCursor,
			g_BattleHpGaugeEnemy,
			g_BattleElementDrive,
			g_BattleEnemyState,
			g_BattleLabelFatal,
			g_BattlePlayerState,
			g_BattleCardDeck,
			g_BattleHpGauge,
			g_BattlePlayerTurn2,
			g_BattleTutorial,
			g_BattleCard,
			g_LayoutFieldUnLockBossWindow,
			g_LayoutFieldUnLockCardWindow,
			g_FieldUnlockDisplay,
			g_FieldEnemyArrivalLabel,
			g_FieldEnemyVanishLabel,
			g_LayoutFieldColosseumTitleLabel,
			g_LayoutFieldAreaBonusCard,
			g_LayoutFieldAreaBonusItem,
			g_LayoutFieldFriendFollowList,
			g_LayoutBattleResultFollow,
			g_LayoutFieldClaerTitleLabel,
			g_LayoutFieldClearTitle,
			g_LayoutFieldClearTitle2,
			g_LayoutFieldClearTitle3,
			g_LayoutMainMenuCard,
			g_LayoutMainMenuShop,
			g_LayoutMainMenuEtc,
			g_LayoutMainMenuFriends,
			g_LayoutMainMenuHome,
			g_ShopWindowScrollItem,
			g_LayoutInputBirthDay,
			g_LayoutMainMenuLabelAndButton,
			g_LayoutShopMenu,
			g_LayoutShopMenu_us,
			g_LayoutShopLicense,
			g_LayoutHelpMenu,
			g_LayoutHelpSubMenu,
			g_LayoutHelpWindow,
			g_LayoutInfoScroll,
			g_LayoutWorldMapInfo,
			g_LayoutWorldMapMenu,
			g_LayoutWorldMapInfoDisplay,
			g_LayoutWorldMapInfoDisplay2,
			g_LayoutWorldMapButtonControl,
			g_WorldMapButtonControl2,
			g_LayoutFieldRegionInfo,
			g_FieldAreaBonusItemList,
			g_FieldRegionInfoScrollItem,
			g_LayoutInputName,
			g_LayoutPresentBox,
			g_LayoutInformation,
			g_LayoutInputCode,
			g_LayoutInputCode1Box,
			g_LayoutFAQ,
			g_LayoutFAQWindow,
			g_LayoutMenuTitle,
			g_LayoutLogin,
			g_LayoutDataShare,
			g_LayoutRankingWeek,
			g_LayoutRankingScrollItem,
			g_LayoutFriendFollowListItem,
			g_RankingSelfDisplay2,
			g_RankingScrollTitle,
			g_LayoutLoginRankingWindow,
			g_LayoutRankingGiftList,
			g_LayoutRankingHistory,
			g_LayoutRankingEvent,
			g_LayoutRankingEventHistory,
			g_RankingEventTitle,
			g_RankingGift,
			g_LayoutFriendFollowList,
			g_LayoutFacebook,
			g_LayoutFriendIDSearch,
			g_LayoutShopGetCard,
			g_LayoutShopGetCardBonus,
			g_LayoutShopGetCardMenu,
			g_LayoutShopGetFairyTicket,
			g_LayoutShopGetCardInfo,
			g_LayoutShopGetCardTitle,
			g_LayoutCardRareIcon1,
			g_LayoutCardRareIcon2,
			g_LayoutCardRareIcon3,
			g_LayoutCardRareIcon4,
			g_LayoutCardRareIcon5,
			g_LayoutCardRareIcon6,
			g_LayoutShopFairy,
			g_LayoutShopFairyConfirmWindow,
			g_ShopTouchLabel,
			g_ShopGetCardTitleLabel,
			g_LayoutGetCardTitle,
			g_LayoutInputShare,
			g_LayoutEtcLoginBonus2,
			g_LayoutLoginBonusWindow2,
			g_MainSubMenuBgCard,
			g_MainSubMenuBgETC,
			g_MainSubMenuBgFriends,
			g_MainSubMenuBgHome,
			g_MainSubMenuBgShop,
			g_CinemaTitleLabel,
			g_CinemaTitleLabel2,
			g_BattleResultNextIcon,
			g_LayoutCardCompositionAutoAbilityLevelUpWindow,
			g_LayoutCardCompositionAutoAbilityLevelUpWindow2,
			g_LayoutInvitationCode,
			g_LayoutShopItem,
			g_BattleMovieSortButton,
			g_LayoutBattleMovieSortWindow,
			g_LayoutItemList,
			g_ItemListScoll,
			g_ItemListScoll2,
			g_StampBottomBg,
			g_StampEffectControl,
			g_StampMenuButton,
			g_LayoutStampMenu,
			g_LayoutCardSellSortWindow,
			g_LayoutCardCompositionRevivalInfo,
			g_LayoutCardCompositionRevivalList,
			g_ConfigSliderSeparator,
			g_ConfigSliderNoSeparator,
			g_LayoutCardDetailAbility,
			g_LayoutCardDetailJobAbility,
			g_LayoutCardDetailTrait,
			g_LayoutCardDetailTraitJob,
			Max
		};

		public enum TitleResource
		{
			g_TitlePanel,
			Max
		};

		public enum StaticResidentResource
		{
			Max
		}

        /// <summary>
        /// Names here are also used through ToString(); g_SystemMenu is both the resource and the
        /// product name that _GetSystemMenu looks up.
        /// </summary>
        public enum SystemMenuResource
        {
            g_SystemMenu,
			g_MessageBox,
			g_ButtonControl,
			g_LoginButtonControl,
			g_LoadCircleControl,
			g_SystemBgConrol,
			g_UserInfoInputControl,
			g_TransmittingBox,
			g_CinemaMessageBox,
            g_ConfigToggleButton,
            g_ConfigMenuButton,
            g_LayoutSystemDownload,
            g_LayoutUserPolicyConfirm,
            g_LayoutUserPolicyDisplay,
            g_LayoutOsShare,
            g_LayoutGameDataShare,
            g_LayoutInputUserName,
            g_LayoutInputShare,
            g_LayoutDownloadConfirm,
            g_LayoutNewGame1,
            g_LayoutNewGame2,
            g_LayoutNewGame3,
            g_LayoutNewGame4,
            g_LayoutNewGame5,
            g_LayoutNewGame6,
            Max
		}

		public enum CorporateResource
		{
			g_CorporatePanel,
			Max
		}

		/// <summary>
		/// g_RaidBattleWindowControl is the resource InitRaidBattleAtlas instantiates to harvest
		/// the raid atlases.
		/// </summary>
		public enum RaidBattleResource
		{
			g_RaidBattleWindowControl = 0,
			g_LayoutRaidBattleItemChange,
			g_RaidBattleItemChangeBg,
			g_RaidBattleItemChangeScrollItem,
			g_RaidBattleItemChangeTab,
			g_LayoutRaidBattleItemChange2,
			g_RaidBattleItemChangeScrollItem2,
			g_LayoutRaidBattleItemChangeWindow,
			g_LayoutRaidBattleItemChangeWindow2,
			g_LayoutRaidBattleQuestTop,
			g_LayoutRaidBattleQuestLvList,
			g_RaidBattleQuestLvScrollItem,
			g_RaidBattleQuestScrollItem,
			g_LayoutRaidBattleQuestDeckSelect,
			g_LayoutRaidBattleQuestPartySetting,
			g_LayoutRaidBattleQuestPartyRecruit,
			g_RaidBattleQuestInfoNotice,
			g_RaidBattleQuestInfoBonus,
			g_RaidBattleQuestInfoLabel,
			g_RaidBattleQuestInfoTitle,
			g_RaidBattleQuestCardDeck,
			g_RaidBattleQuestInputControl,
			g_RaidBattleQuestComment,
			g_LayoutRaidBattleQuestSort,
			g_RaidBattleQuestSortIcon,
			g_RaidBattleQuestSortBase,
			g_LayoutRaidBattleMessageWindow2,
			g_LayoutRaidBattleQuestSortList,
			g_LayoutRaidBattleQuestSortScrollItem,
			g_RaidBattleQuestSortScrollItemBase,
			g_LayoutRaidBattleQuestJoin,
			g_RaidBattleButtonControl,
			g_LayoutRaidBattleItemInformation,
			g_LayoutRaidBattlePlayerInformation,
			Max
		}

		//----------------------------------------------------------------------------------------------------------------------

		public void Init()
		{
			// Roots are created only on the first call; the rest of Init runs on every call.
			if (m_InstanceRoot == null)
			{
				m_InstanceRoot = CreateGameObjectSingleton("__GuiInstanceRoot");
				m_AtlasInstanceRoot = CreateGameObjectSingleton("__AtlasInstanceRoot");
				Ixrelin.Effect.Util.SetParent(m_AtlasInstanceRoot, m_InstanceRoot);
			}
			
			m_IsIOS = (Ixrelin.App.Api.GetPlatoformName() == "_iOS");

			// Takes the Camera from the camera manager's menu camera object; UICamera is added
			// only when that Camera is present.
			m_GuiCam = Ixrelin.Renderer.CameraManager.GetInstance().GetMenuCameraGameObject().GetComponent<Camera>();

			if (m_GuiCam != null)
			{
				m_UICamera = m_GuiCam.gameObject.AddComponent<UICamera>();
			}


			// Each row holds two 0xRRGGBB codes, turned into opaque colours by GetColor and stored
			// under the row index. Dictionary.Add throws on a key already present, so this setup
			// can run only once.
			uint[,] aColorTable =
			{
				{0xFFFFFF, 0xFFFFFF},
				{0xDCFFFF, 0x80DCDC},
				{0xFFF0DC, 0xDCA000},
				{0xFFA0A0, 0xFF5050},
				{0xFFFFDC, 0xDCDC60},
				{0xDCFFF0, 0x60DC60},
				{0xFFFFFF, 0x909090},
				{0xFFDC80, 0xFFDC80},
				{0xFFC0C0, 0xC08080},
				{0xE0E0FF, 0x8080C0},
				{0xFFFF80, 0xC0A080},
				{0xFFFFFF, 0x808080},
				{0xFFE0FF, 0x8040C0},
				{0xE0FFE0, 0x80C080},
				{0x80CEF4, 0x0080FF},
				{0xDCC0FF, 0x8040C0},
				{0xF0FFDC, 0x386000},
				{0xA0FFFF, 0x008080},
				{0xFFDCFF, 0xC060C8},
				{0xE6DCC0, 0x604840},
				{0xFFF010, 0xB88227},
				{0xFFF010, 0xB88227},
				{0xBFBFBF, 0x595959},
				{0xFF0000, 0x7F0000},
				{0x78FF00, 0x007F57},
				{0x808080, 0x202020},
				{0xFFF600, 0x985600},
				{0xF19EC2, 0xEA68A2},
				{0xFEE9EF, 0xBBDDF0},
				{0xFFD05F, 0xFF8A00},
				{0x2020C8, 0x000040},
			};
			for (int i = 0; i < aColorTable.GetLength(0); ++i)
			{
				m_FontColorDict.Add(i, new Api.FontColorInfo(GetColor(aColorTable[i, 0], 1f), GetColor(aColorTable[i, 1], 1f)));
			}

			// Stone colours start right after the table: 31 rows give keys 31 to 38 for the 8
			// stone kinds, each entry using the same colour twice.
			m_FontColorElementKindBegin = m_FontColorDict.Keys.Count;
			for (int i = 0; i < 8; ++i)
			{
				Constants.ColorStoneKind idx = (Constants.ColorStoneKind)i;
				int kind = m_FontColorElementKindBegin + i;
				Color col = Util.GetStoneColor(idx);
				m_FontColorDict.Add(kind, new Api.FontColorInfo(col, col));
			}
		}

		public void Final()
		{
		}

		/// <summary>
		/// Splits a 24-bit code into channels by shift and mask and scales each to 0..1, e.g.
		/// 0x336699 gives 0x33/255 = 0.2, 0x66/255 = 0.4, 0x99/255 = 0.6.
		/// </summary>
		private Color GetColor(uint colorCode, float a)
		{
			return new Color((colorCode>>16 & 0xFF)/255f, (colorCode>>8 & 0xFF)/255f, (colorCode    & 0xFF)/255f, a);
		}

		/// <summary>
		/// Sets NGUI word wrap, line-break rules and m_Lang from the language code, then m_Area and
		/// the culture name from the area code. Unknown languages get the us settings with word
		/// wrap; an unknown area keeps the old m_Area and the "ja-jp" culture. Both culture fields
		/// get separate instances of the same culture.
		/// </summary>
		public void OnChangeLang()
		{
			string cultureName = "ja-jp";
			switch (Ixrelin.App.Api.GetLang())
			{
				case "jp":
					NGUIText.enabledWordWrap = false;
                    NGUIText.kinsokuType = NGUIText.KinsokuType.Japanese;
					m_Lang = Constants.Lang.jp;
					break;
				// Both codes map to the same traditional Chinese settings.
				case "ch":
				case "ck":
					NGUIText.enabledWordWrap = false;
                    NGUIText.kinsokuType = NGUIText.KinsokuType.TraditionalChinese;
					m_Lang = Constants.Lang.tc;
					break;
				case "kr":
					NGUIText.enabledWordWrap = true;
                    NGUIText.kinsokuType = NGUIText.KinsokuType.Korean;
                    m_Lang = Constants.Lang.kr;
					break;
				default:
					NGUIText.enabledWordWrap = true;
                    NGUIText.kinsokuType = NGUIText.KinsokuType.None;
                    m_Lang = Constants.Lang.us;
					break;
			}


			switch (Ixrelin.App.Api.GetArea())
			{
				case "JP":
					m_Area = Constants.Area.JP;
					break;
				case "NE":
					m_Area = Constants.Area.NE;
					cultureName = "en-us";
					break;
				case "KR":
					m_Area = Constants.Area.KR;
					cultureName = "ko-KR";
					break;
				case "TC":
					m_Area = Constants.Area.TC;
					cultureName = "zh-HK";
					break;
			}

			m_CultureInfo = new CultureInfo(cultureName);
			m_CultureInfoMoney = new CultureInfo(cultureName);
		}

		/// <summary>
		/// Compares the live area string from the app API with the table entry, independent of
		/// m_Area and of whether OnChangeLang has run.
		/// </summary>
		public bool IsArea(Constants.Area area)
		{
			return (Ixrelin.App.Api.GetArea() == Constants.s_AreaStr[(int)area]);
		}

		public bool IsLang(Constants.Lang lang)
		{
			return (Ixrelin.App.Api.GetLang() == Constants.s_LangStr[(int)lang]);
		}

		/// <summary>
		/// Drives the worldwide shop order in GetTabMenuTextArray, the worldwide icon and
		/// IsAbilityShop.
		/// </summary>
		public bool IsServiceWorldWide()
		{
			return (Ixrelin.App.Api.GetService() == Ixrelin.App.Api.ServiceType.ServiceType2);
		}
		
		public bool IsAbilityShop
		{
			get
			{
				// True only on the worldwide service while the current mode is RePurchase.
				return (IsServiceWorldWide() && this.menuMode == GuiManager.MenuMode.RePurchase);
			}
		}

		//----------------------------------------------------------------------------------------------------------------------

		Dictionary<string, UIAtlas> m_AtlasDictionary = new Dictionary<string, UIAtlas>();
		/// <summary>
		/// Atlases and fonts found in registered resources, keyed by asset name; filled by
		/// _RegisterAtlas and _RegisterResidentResource.
		/// </summary>
		Dictionary<string, Font> m_FontDictionary = new Dictionary<string, Font>();

		/// <summary>
		/// s_AtlasResourceString is indexed by these values, so the enum and that array must keep
		/// the same order.
		/// </summary>
		public enum AtlasResource
		{
			ResidentAtlas = 0,
			ResidentAtlas2,
			ResidentAtlasSpline,
			ResidentIcon,
			RaidBattleAtlas,
			SkillIcon,
			Build,
			FieldIcon,
			RaidBattleIcon,
			ResidentManagement,
			battle_menu,
			battle_menu_c,
			Max
		}

		public enum FontResource
		{
			DefaultFont = 0,
			DefaultFontBold,
			Max
		}

		/// <summary>
		/// Built from the enum member names, so GetAtlas(AtlasResource) finds an atlas whose asset
		/// name equals the member name.
		/// </summary>
		private static string[] s_AtlasResourceString =
		{
			AtlasResource.ResidentAtlas.ToString(),
			AtlasResource.ResidentAtlas2.ToString(),
			AtlasResource.ResidentAtlasSpline.ToString(),
			AtlasResource.ResidentIcon.ToString(),
			AtlasResource.RaidBattleAtlas.ToString(),
			AtlasResource.SkillIcon.ToString(),
			AtlasResource.Build.ToString(),
			AtlasResource.FieldIcon.ToString(),
			AtlasResource.RaidBattleIcon.ToString(),
			AtlasResource.ResidentManagement.ToString(),
			AtlasResource.battle_menu.ToString(),
			AtlasResource.battle_menu_c.ToString(),
		};

		private static string[] s_FontResourceString =
		{
			FontResource.DefaultFont.ToString(),
			FontResource.DefaultFontBold.ToString(),
		};

		public UIAtlas GetAtlas(AtlasResource atlasResource)
		{
			return GetAtlas(s_AtlasResourceString[(int)atlasResource]);
		}

		/// <summary>
		/// Returns null for a name not registered yet, through TryGetValue.
		/// </summary>
		public UIAtlas GetAtlas(string strName)
		{
			UIAtlas retVal = null;
			m_AtlasDictionary.TryGetValue(strName, out retVal);
			return retVal;
		}

		public Font GetFont(FontResource res)
		{
			return GetFont(s_FontResourceString[(int)res]);
		}

		public Font GetFont(string strName)
		{
			Font retVal = null;
			m_FontDictionary.TryGetValue(strName, out retVal);
			return retVal;
		}

		/// <summary>
		/// E.g. CinemaFontPack in asset-bundle mode with area TC gives
		/// "System/CinemaFont/CinemaFont_gui__pack_tc"; every other combination returns the base
		/// path.
		/// </summary>
		public string GetResourcePath(ResourcePack res)
		{
			string tmpPath = string.Empty;

			if (Ixrelin.App.Api.IsAssetBundleMode())
			{
				if (m_ResourceOverrideFont[(int)res])
				{
					if (Ixrelin.App.Api.GetArea() == "TC")
					{
						tmpPath = "_tc";
					}
				}
			}

			return m_ResourcePathArray[(int)res] + tmpPath;
		}

		/// <summary>
		/// Instantiates a copy of the dummy resource only to harvest references: its sprites'
		/// atlases and its labels' TrueType fonts go into the dictionaries, then the copy is
		/// destroyed. A null resource returns without registering anything; a font name already
		/// present keeps its first font.
		/// </summary>
		public void _RegisterResidentResource()
		{
			GameObject go = Api.GetResource(ResourcePack.ResidentPack, ResidentResource.g_DummyResource.ToString());
			if (go == null) return;
			go = Instantiate(go, Vector3.zero, Quaternion.identity);
			
			_RegisterAtlas(go);

			UILabel[] aLabel = go.GetComponentsInChildren<UILabel>();
			foreach (UILabel label in aLabel)
			{
				Font tmpFont = null;
				if (!m_FontDictionary.TryGetValue(label.trueTypeFont.name, out tmpFont))
				{
					m_FontDictionary.Add(label.trueTypeFont.name, label.trueTypeFont);
				}
			}

			DestroyGameObject(go);
		}

		
		/// <summary>
		/// Walks every sprite, inactive ones included. Each atlas name is stored once; an entry
		/// whose stored atlas has since been destroyed reads as null under Unity rules, so it is
		/// removed and the new atlas takes its place.
		/// </summary>
		private void _RegisterAtlas(GameObject go)
		{
			UISprite[] aSprite = go.GetComponentsInChildren<UISprite>(true);
			for (int i = 0; i < aSprite.Length; ++i)
			{
				UIAtlas atlas = aSprite[i].atlas;
				if (atlas != null)
				{
					UIAtlas tmpAtlas = null;
					bool exist = m_AtlasDictionary.TryGetValue(atlas.name, out tmpAtlas);
					if(exist && tmpAtlas == null)
					{//中身がnullオブジェクトはEraseしなきゃダメ。
						m_AtlasDictionary.Remove( atlas.name );
						exist = false;
					}
					if (!exist)
					{
						m_AtlasDictionary.Add(atlas.name, atlas);
					}
				}
			}
		}

        /// <summary>
        /// Writes the field directly, so the notifications in IsMainMenuLeft's setter do not run.
        /// </summary>
        public void LoadConfigData()
        {
            m_IsMainMenuLeft = Ixrelin.Db.Api.GetMainMenuSwitch();
        }


		/// <summary>
		/// Only records the request; Update's state machine loads it over the following frames.
		/// </summary>
		public void LoadRegionTexture(int textureNumber)
		{
			_regionMapTextureNumber = textureNumber;
		}


		/// <summary>
		/// Requests -1; Update then unloads any loaded texture and stays in None.
		/// </summary>
		public void UnloadRegionTexture()
		{
			_regionMapTextureNumber = -1;
		}


		public int RegionMapTextureNumber
		{
			get
			{
				return _regionMapTextureNumber;
			}
		}


		/// <summary>
		/// True only once the requested texture has loaded and been applied, i.e. in EndRequestWait
		/// with the requested number equal to the loaded one.
		/// </summary>
		public bool IsStableRegionTexture()
		{
			bool isStable = false;
			if(_loadRegionTextureStep == LoadRegionTextureStep.EndRequestWait &&
				_regionMapTextureNumber == _loadedRegionMapTextureNumber)
			{
				isStable = true;
			}
			return isStable;
		}


		/// <summary>
		/// Per-frame work: card and stamp managers (skipped while the card cache is built), fade,
		/// now-loading, one step of the region texture loader, then the blink alpha.
		/// </summary>
		public void Update()
		{
			if ( !IsCreateCardCache )
			{
				for ( int i=0; i<(int)CardManagerKind.Max; ++i )
				{
					m_CardManagerArray[i].OnUpdate();
				}

				m_StampSEManager.OnUpdate();
			}
			m_fadeManager.Update();
			nowLoadingManager.Update(Ixrelin.App.Api.GetPreciseTime());
			// E.g. requesting 3 from None goes Load, then LoadWait until loaded and instanced,
			// then EndRequestWait. Requesting 5 then goes Unload, UnloadWait, None and Load with
			// 5, so a switch takes several frames.
			switch(_loadRegionTextureStep)
			{
				case LoadRegionTextureStep.None:
				{
					if(_regionMapTextureNumber != -1)
					{
						_loadRegionTextureStep = LoadRegionTextureStep.Load;
					}
				}
				break;
				case LoadRegionTextureStep.Load:
				{
					GuiManager.Instance.regionMapData.LoadResource(_regionMapTextureNumber);
					// Recorded when loading starts, so EndRequestWait can tell whether a newer
					// request arrived while this one loaded.
					_loadedRegionMapTextureNumber = _regionMapTextureNumber;
					_loadRegionTextureStep = LoadRegionTextureStep.LoadWait;
				}
				break;
				case LoadRegionTextureStep.LoadWait:
				{
					// CreateInstance runs only after IsLoaded is true; both must succeed in the
					// same call to move on, otherwise the check repeats next frame.
					if(GuiManager.Instance.regionMapData.IsLoaded()&&
						GuiManager.Instance.regionMapData.CreateInstance())
					{
						GuiFieldMenu fieldMenu = Ixrelin.Gui.Api.GetFieldMenu();
						// Without a field menu the atlas is not applied, but the state still moves
						// to EndRequestWait.
						if(fieldMenu != null)
						{
							UIAtlas atlas = GuiManager.Instance.regionMapData.GetAtlas();
							Ixrelin.Gui.Util.SetAtlas(fieldMenu.NavigationMapSprite, atlas);
						}
						_loadRegionTextureStep = LoadRegionTextureStep.EndRequestWait;
					}
				}
				break;
				case LoadRegionTextureStep.EndRequestWait:
				{
					if(_regionMapTextureNumber != _loadedRegionMapTextureNumber)
					{
						_loadRegionTextureStep = LoadRegionTextureStep.Unload;
					}
				}
				break;
				case LoadRegionTextureStep.Unload:
				{
					// The navigation map sprite's atlas is cleared before the resource is
					// unloaded.
					GuiFieldMenu fieldMenu = Ixrelin.Gui.Api.GetFieldMenu();
					if(fieldMenu != null)
					{
						Ixrelin.Gui.Util.SetAtlas(fieldMenu.NavigationMapSprite, null);
					}
					GuiManager.Instance.regionMapData.UnLoadResource();
					_loadRegionTextureStep = LoadRegionTextureStep.UnloadWait;
				}
				break;
				case LoadRegionTextureStep.UnloadWait:
				{
					// Only after the unload completes is the loaded number reset, so None can
					// start the next request.
					if(GuiManager.Instance.regionMapData.IsUnLoaded())
					{
						_loadedRegionMapTextureNumber = -1;
						_loadRegionTextureStep = LoadRegionTextureStep.None;
					}
				}
				break;
			}
			// Moves at 1 unit per second and reverses at each bound, clamping the overshoot; e.g.
			// at 0.5 rising with delta 0.6 it reaches 1.1, is set to 1 and turns to falling, so a
			// full cycle takes about 2 seconds.
			m_fDisplayAlpha += Api.GetDeltaTime() * (m_bDisplayAlpha ? 1 : -1);
			if (1f < m_fDisplayAlpha)
			{
				m_fDisplayAlpha = 1f;
				m_bDisplayAlpha = false;
			}
			else if (m_fDisplayAlpha < 0f)
			{
				m_fDisplayAlpha = 0f;
				m_bDisplayAlpha = true;
			}
		}
		
		public void UpdateEnd()
		{
		}

		public void LateUpdate()
		{
			// Reading this.mainMenu fills m_MainMenu through the lazy getter, so the checks below
			// see the current main menu.
			GuiMainMenu mainMenu = this.mainMenu;
			if (m_MainMenu)
			{
				bool bActive = Ixrelin.Zone.Api.IsActiveMainMenu();

				if (m_CreateExitGameWindow != 0)
				{
					// Clears the exit window id once its task has ended, which re-enables the
					// back-key path in _OnBackButtonClick.
					if (!App.Api.IsExistTaskId(m_CreateExitGameWindow)) m_CreateExitGameWindow = 0;
				}
				// Main menu activity follows the zone's state every frame, only while the user may
				// use the main menu.
				if ( m_MainMenu != null && Api.IsUserEnableMainMenu() )
				{
					m_MainMenu.SetActiveMainMenu(bActive);
				}
				// Polls UpdateInformation each frame until the main menu reports the rebuild
				// finished.
				if (m_IsMainMenuReBuildInformation)
				{
					m_MainMenu.UpdateInformation();
					if (m_MainMenu.IsFinishReBuildInformation())
					{
						m_IsMainMenuReBuildInformation = false;
					}
				}
			}
		}
		
		public void LateUpdateEnd()
		{
		}

		//----------------------------------------------------------------------------------------------------------------------

		public bool IsTTY(string str)
		{
			return MainLoop.IsTTY() && !string.IsNullOrEmpty(str);
		}

		/// <summary>
		/// Prints the elapsed time since the previous call when str is non-empty on a TTY build,
		/// then restarts the timer either way.
		/// </summary>
		public void PrintStopWatch( string str=null )
		{
			m_Stopwatch.Stop();
			if ( IsTTY(str) )
			{
				Util.ConsoleLog(str + " PrintStopWatch: " + m_Stopwatch.ElapsedMilliseconds + " ms");
			}
			m_Stopwatch.Reset();
			m_Stopwatch.Start();
		}

		//----------------------------------------------------------------------------------------------------------------------

		public int GetUniqueId()
		{
			// Post-increment: returns 1, then 2, and so on.
			return m_iUniqueId++;
		}

		//-------------------------------------------------
		//create/destroy/change
		public Api.GuiHandle CreateInstance(ResourcePack res, string subRes, string name, Api.CreateInstanceArg tag)
		{
			// Turns the pack enum into its name through ResourcePackString and routes the created
			// object through _DelegateCreateProduct.
			return CreateInstance(ResourcePackString[(int)res], subRes, name, new GameInstanceManager.CreateInstanceCallBack(Instance._DelegateCreateProduct), tag);
		}

		/// <summary>
		/// Returns the handle at once; the product is registered under it only when the callback
		/// runs, so GetProduct(handle) returns null until then. A null tag gets a new argument
		/// object, and the handle is stored in it so the callback can register under that handle.
		/// </summary>
		public Api.GuiHandle CreateInstance(string res, string subRes, string name, GameInstanceManager.CreateInstanceCallBack callback, Api.CreateInstanceArg tag)
		{
			GameInstanceManager.CreateInstanceArg command = new GameInstanceManager.CreateInstanceArg();

			Api.CreateInstanceArg arg = tag ?? new Api.CreateInstanceArg();
			Api.GuiHandle handle = new Api.GuiHandle();
			arg.Handle = handle;

			command.resource = res;
			command.sub_resource = subRes;
			command.callback = callback;
			command.callbacktag = arg;

			Ixrelin.App.Api.CreateGuiInstanceCommand(name, command);

			return handle;
		}

		//gui専用コールバック
		private void _DelegateCreateProduct(string name, UnityEngine.Object instance, object tag)
		{
			// The object is renamed first because _RegisterProduct keys the name index on it;
			// parenting comes before Init, and registration comes last, so the product is not yet
			// findable through GetProduct during Init.
			GameObject obj = instance as GameObject;
			Api.CreateInstanceArg arg = tag as Api.CreateInstanceArg;

			obj.name = name;
			RegisterPanel(obj, arg.m_SortId);
			GuiProduct product = Util.ExAttachComponent(obj, arg.m_AddComponentType) as GuiProduct;
			product.Init(arg);
			_RegisterProduct(arg.Handle, product);
		}

		/// <summary>
		/// The first call that finds g_GuiRoot2D builds all 11 panel roots; then, if go is given,
		/// it is parented to a panel chosen by sortId and each of its UIPanels gets that panel's
		/// depth added. Without g_GuiRoot2D it returns at once, leaving go unparented, and the
		/// build is tried again on the next call.
		/// </summary>
		public void RegisterPanel(GameObject go, Constants.SortId sortId=Constants.SortId.Default)
		{
			if(m_GuiPanelObjArray == null)
			{
				GameObject topO = Api.FindGameObject(GuiManager.ResidentResource.g_GuiRoot2D.ToString());
				if(topO == null)
				{
					return;
				}

				m_GuiPanelObjArray = new GameObject[11];

				for(int i = 0; i < 11; i++)
				{
					Constants.PanelKind kind = (Constants.PanelKind)i;
					GameObject childO = null;
					// Kind 0 reuses the existing root instead of a copy, and also creates the
					// shared tween reference and an inactive sprite object sized to the full-HD
					// size.
					if(i == 0)
					{
						childO = topO;
						m_GuiPanel = childO.GetComponent<UIPanel>();
						Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "Gui ScreenSize: " + Util.GetScreenSize());

						GameObject obj = CreateGameObject("__FullHD");
						UISprite sp = obj.AddComponent<UISprite>();
						sp.width = Mathf.CeilToInt(Util.GetFullHDSize().x);
						sp.height = Mathf.CeilToInt(Util.GetFullHDSize().y);
						Util.SetActive(obj, false);
						m_TweenRef = Util.CreateTweenRef(topO);
					}
					else
					{
						
						// Other kinds are copies of g_GuiRoot2D from StaticResidentPack, named
						// with the kind and given depth kind * 32.
						childO = Api.Instantiate(Api.GetResource(ResourcePack.StaticResidentPack, ResidentResource.g_GuiRoot2D.ToString()));
						childO.name = GuiManager.ResidentResource.g_GuiRoot2D.ToString() + "_" + kind.ToString();
						UIPanel pa = childO.GetComponent<UIPanel>();
						if(pa != null)
						{
							pa.depth = GetPanelDepth(kind);
						}
					}

					m_GuiPanelObjArray[i] = childO;
					switch (kind)
					{
						// The tap effect, the root component and the screen collision mask live on
						// the TopMost panel; SetEnableUI(true) starts with the mask disabled.
						case Constants.PanelKind.TopMost:
							m_TapEffect = Util.ExAttachComponent<GuiTapEffect>(childO);
							m_Root2D = Util.ExAttachComponent<GuiRoot2D>(childO);
							m_ScreenCollisionMask = CreateCollisionMask(childO, true);
							SetEnableUI(true);
							break;
					}

					Ixrelin.Effect.Util.SetParent(childO, m_InstanceRoot);
				}
			}

			if(go == null)
			{
				return;
			}

			GameObject objPanel = null;
			Constants.PanelKind selKind = Constants.PanelKind.Default;

			int[] Table = Constants.m_iPanelTable;
			// Scans from kind 10 down and takes the first kind whose threshold in m_iPanelTable is
			// below sortId, so the highest matching kind wins; when none matches, Default is used.
			for(int i = 10; i >= 0; --i)
			{
				if(Table[i] < (int)sortId)
				{
					selKind = (Constants.PanelKind)i;
					break;
				}
			}
			objPanel = m_GuiPanelObjArray[(int)selKind];
			Ixrelin.Effect.Util.SetParent(go, objPanel);

			UIPanel pa2 = objPanel.GetComponent<UIPanel>();
			// refDepth is 1 when the panel has no UIPanel. E.g. panel depth 96 and a child panel
			// at 2 end at 98. GetComponentsInChildren also returns go's own UIPanel and skips
			// inactive children.
			int refDepth = (pa2 != null) ? pa2.depth:1;

			UIPanel[] tmpArray = go.GetComponentsInChildren<UIPanel>();
			for(int i = 0; i < tmpArray.Length; i++)
				tmpArray[i].depth += refDepth;

		}
		//-------------------------------------------------
		//command task
		public void DestroyProduct(Api.GuiHandle handle)
		{
			// Queued, not immediate: the product stays registered until ExecCommand runs
			// DestroyProduct; the queue is chosen by _GetCommandQueType.
			_AddCommand(_GetCommandQueType(handle), GuiCommand.Kind.DestroyProduct, handle);
		}

		public void SetHideDestroy(Api.GuiHandle handle)
		{
			_AddCommand(_GetCommandQueType(handle), GuiCommand.Kind.SetHideDestroy, handle);
		}

		public void SetActiveProduct(Api.GuiHandle handle, bool bIsActive)
		{
			// ExecCommand reads the handle from arg1 and the flag from arg2, matching the order
			// queued here.
			_AddCommand(_GetCommandQueType(handle), GuiCommand.Kind.SetActiveProduct, handle, bIsActive);
		}

		public GuiProduct GetProduct(Api.GuiHandle handle)
		{
			// A null handle returns null before the dictionary lookup.
			if (handle == null) return null;
			GuiProduct retProduct = null;
			m_ProductHandleDictionary.TryGetValue(handle, out retProduct);
			return retProduct;
		}
		
		public GuiProduct GetProduct(string name)
		{
			GuiProduct retProduct = null;
			m_ProductNameDictionary.TryGetValue(name, out retProduct);
			return retProduct;
		}

		/// <summary>
		/// Looks up the exact runtime type, so a subclass instance is not found under its base
		/// type; returns the most recently registered product of that type.
		/// </summary>
		public T GetProduct<T>() where T : GuiProduct
		{
			Pair<GuiProduct, int> product;
			if (m_ProductTypeDictionary.TryGetValue(typeof(T), out product))
			{
				return product.Key as T;
			}
			return null;
		}

		/// <summary>
		/// Adds the product to all three indexes; Dictionary.Add throws if the handle or the object
		/// name is already registered, so names must be unique among live products. The type
		/// entry's count goes up and it now points at this newest product. Focusable products are
		/// pushed onto the focus stack.
		/// </summary>
		private void _RegisterProduct(Api.GuiHandle handle, GuiProduct cmp)
		{
			if (handle == null || cmp == null) return;
			Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "RegisterProduct: " + cmp.gameObject.name);
			m_ProductHandleDictionary.Add(handle, cmp);
			m_ProductNameDictionary.Add(cmp.gameObject.name, cmp);
			Type type = cmp.GetType();
			Pair<GuiProduct, int> product;
			m_ProductTypeDictionary.TryGetValue(type, out product);
			product.Value++;
			product.Key = cmp;
			m_ProductTypeDictionary[type] = product;
			if (cmp.CanFocus)
			{
				Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "UnFocus: " + (FocusProduct != null ? FocusProduct.name : "none"));
				Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "Focus: " + cmp.name);
				m_FocusList.Add(cmp);
			}
		}
		/// <summary>
		/// Reverses _RegisterProduct for a known handle and does nothing for an unknown one. The
		/// type count drops and the entry goes at zero; otherwise it keeps the product it held. The
		/// instance is removed from the app by name, and the product leaves the focus stack
		/// wherever it sits.
		/// </summary>
		private void _UnRegisterProduct(Api.GuiHandle handle)
		{
			if (handle == null) return;
			GuiProduct cmp = null;
			if (m_ProductHandleDictionary.TryGetValue(handle, out cmp))
			{
				Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "UnRegisterProduct: " + handle.Product.gameObject.name);
				m_ProductHandleDictionary.Remove(handle);
				m_ProductNameDictionary.Remove(handle.Product.gameObject.name);
				Type type = cmp.GetType();
				Pair<GuiProduct, int> product;
				if (m_ProductTypeDictionary.TryGetValue(type, out product))
				{
					product.Value--;
					if (product.Value != 0)
					{
						m_ProductTypeDictionary[type] = product;
					}
					else
					{
						m_ProductTypeDictionary.Remove(type);
					}
				}
				Api.RemoveInstance(handle.Product.gameObject.name);
				if (m_FocusList.Remove(cmp))
				{
					Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "Focus: " + (FocusProduct != null ? FocusProduct.name : "none"));
				}
			}
		}

		//----------------------------------------------------------------------
		//Collision
		
		public void SetEnableUI(bool bIsEnable)
		{
			// The mask blocks input, so enabling the UI disables the mask.
			if (m_ScreenCollisionMask)
			{
				m_ScreenCollisionMask.SetEnable(!bIsEnable);
			}
		}

		public bool IsEnableUI()
		{
			if (m_ScreenCollisionMask)
			{
				return !m_ScreenCollisionMask.IsEnable();
			}
			// Without a mask the UI counts as enabled.
			return true;
		}

		/// <summary>
		/// Makes a child of go named "__CollisionMask:" plus go's name, binds the mask to go, and
		/// resets local rotation and scale; local position is whatever the parent change left.
		/// </summary>
		public GuiCollisionMask CreateCollisionMask(GameObject go, bool bIsHightestDepth = false)
		{
			GameObject collisionGo = GuiManager.Instance.CreateGameObject("__CollisionMask:" + go.name);
			GuiCollisionMask cmp = Util.ExAttachComponent<GuiCollisionMask>(collisionGo);
			cmp.Bind(go, bIsHightestDepth);
			collisionGo.transform.parent = go.transform;
			collisionGo.transform.localRotation = Quaternion.identity;
			collisionGo.transform.localScale = Vector3.one;
			return cmp;
		}
	
		//----------------------------------------------------------------------
		//GameObject
		private GameObject CreateGameObjectSingleton(string name)
		{
			return new GameObject(name) { layer = Api.GetMenuLayer() };
		}

		public GameObject CreateGameObject(string name)
		{
			// New objects are put on the menu layer; CreateGameObjectSingleton does the same.
			return new GameObject(name) { layer = Api.GetMenuLayer() };
		}

		public void DestroyGameObject(GameObject go)
		{
			if (go == null) return;
			GameObject.DestroyObject(go);
		}

		/// <summary>
		/// Null in, null out. Tweens on the copy are disabled and only the root's layer is set to
		/// the menu layer, since setting layer does not change children.
		/// </summary>
		public GameObject Instantiate(GameObject go, Vector3 vPos, Quaternion quat)
		{
			if (go == null) return null;
			GameObject retGo = (GameObject)UnityEngine.Object.Instantiate(go, vPos, quat);
			Util.DisableTweens(retGo);
			retGo.layer = Api.GetMenuLayer();
			return retGo;
		}

		//----------------------------------------------------------------------
		//Tween
		
		public void SetUpTweenRef(UITweener data)
		{
			// Copies factor and speed from the shared reference tween and samples at once, so
			// enabled tweens run in step with it; m_TweenRef exists only after the first
			// successful RegisterPanel.
			if (data != null && data.enabled)
			{
				data.tweenFactor = m_TweenRef.tweenFactor;
				data.GuiAmountPerDelta = m_TweenRef.GuiAmountPerDelta;
				data.Sample(data.tweenFactor, false);
			}
		}

		public void ResetTweenRef()
		{
			// Sets the reference factor and speed to 1 but samples it at 0.
			m_TweenRef.tweenFactor = 1f;
			m_TweenRef.GuiAmountPerDelta = 1f;
			m_TweenRef.Sample(0f, false);
		}

		//----------------------------------------------------------------------
		//custom
		public static void LoadTextResource(string name, UnityEngine.Object instance, object tag)
		{
			// Static callback form; stores the first byte resource under the instance name through
			// the singleton, and adds nothing when the component holds no resources.
			GameObject go = instance as GameObject;
			ByteResourceComponent cmp = go.GetComponent<ByteResourceComponent>();
			if (cmp.GetResourceCount() > 0)
			{
				_i.m_TextManager.Add(name, cmp.GetResourceByte(0));
			}
		}

		public static void UnLoadTextResource(string name, UnityEngine.Object instance, object tag)
		{
			_i.m_TextManager.Remove(name);
		}

		/// <summary>
		/// Starts a rebuild only if none is running and the main menu is cached; LateUpdate then
		/// polls until IsFinishReBuildInformation clears the flag.
		/// </summary>
		public void MainMenuReBuildInformation()
		{
			if (m_IsMainMenuReBuildInformation) return;
			if (m_MainMenu)
			{
				m_MainMenu.ReBuildInformation();
				m_IsMainMenuReBuildInformation = true;
			}
		}
		
		/// <summary>
		/// This and the next few forwarders use the cached m_MainMenu, so they do nothing until
		/// mainMenu or LateUpdate has filled it; the badge and deck forwarders use the lazy getter.
		/// </summary>
		public void MainMenuDoIt(MenuMode mode)
		{
			if (m_MainMenu)
			{
				m_MainMenu.MenuDoIt(mode);
			}
		}

		public void MainMenuTabOpen(GuiMainMenu.TabKind kind)
		{
			if (m_MainMenu)
			{
				m_MainMenu.SetTabOpen(kind);
			}
		}

		public void MainMenuTabCollision(bool bEnable)
		{
			if (m_MainMenu)
			{
				m_MainMenu.SetTabCollision(bEnable);
			}
		}

		public void MainMenuShowHidePlayerStatus(bool bIsShow)
		{
			if (m_MainMenu)
			{
				m_MainMenu.ShowHidePlayerStatus(bIsShow);
			}
		}

		public void MainMenuShowHideBackButton(bool bIsShow)
		{
			if (m_MainMenu)
			{
				m_MainMenu.ShowHideBackButton(bIsShow);
			}
		}

		public void MainMenuUpdateTabBadge()
		{
			if (mainMenu)
			{
				mainMenu.UpdateTabBadge();
			}
		}

		public void MainMenuUpdateTabDeck(bool bIsForce = false)
		{
			if (mainMenu)
			{
				mainMenu.UpdateDeck(bIsForce);
			}
		}

		public void MainMenuShowIdleBackButton()
		{
			// Dereferences mainMenu without a check, so a main menu product must exist.
			if (mainMenu.IsBackButtonHideLoop)
			{
				MainMenuShowHideBackButton(true);
			}
		}

		/// <summary>
		/// Registers atlases from a throwaway copy of the raid window control, once. Returns false
		/// while the pack resource is null so callers can retry; after success it returns true
		/// without work.
		/// </summary>
		public bool InitRaidBattleAtlas()
		{
			if (m_IsGetRaidBattleAtlas) return true;

			GameObject go = Api.GetResource(ResourcePack.RaidBattlePack, RaidBattleResource.g_RaidBattleWindowControl.ToString());
			if (go == null) return false;
			go = Instantiate(go, Vector3.zero, Quaternion.identity);

			_RegisterAtlas(go);

			DestroyGameObject(go);

			m_IsGetRaidBattleAtlas = true;

			return true;
		}

		public void ShowHideBattleDamageInfo(bool bIsShow)
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.ShowHideBattleDamageInfo, null, bIsShow);
		}
		//----------------------------------------------------------------------
		public void _OnZoneStateFieldInit()
		{
        }

		/// <summary>
		/// Opens the menu for menuMode and stores its handle in m_ActiveMenuHandle; returns at once
		/// if the next menu is already marked finished. Some menus are kept alive and restarted
		/// through BeginMenu or a Start method when their product is still registered; others are
		/// always created as singletons.
		/// </summary>
		public void _OnZoneStateCreateMenu()
		{
			if(m_NextMenuFinish) return;

			m_PrevMenuFail = false;

			switch(menuMode)
			{
				case MenuMode.AbilityCard:
				case MenuMode.CardWarehouse:
				case MenuMode.CardSell:
				case MenuMode.SkillCard:
				case MenuMode.CardDictionary:
				case MenuMode.RePurchase:
					// All card list modes share GuiCardMenu, which receives the mode in its
					// parameter.
					GuiCardMenu.Param param1 = new GuiCardMenu.Param(menuMode);
					GuiCardMenu.CreateInstanceArg arg1 = new GuiCardMenu.CreateInstanceArg(param1);
					m_ActiveMenuHandle = Util.CreateSingleton<GuiCardMenu>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutMenuTitle.ToString(),
						Constants.SortId.Default,
						arg1
					);
					break;
				case MenuMode.End_HomeMenu:
					// End_HomeMenu is QuestReception; an existing product is restarted, otherwise
					// a singleton is created.
					GuiQuestReception receptionProduct = Instance.GetProduct<GuiQuestReception>();
					if (receptionProduct)
					{
						receptionProduct.BeginMenu();
						m_ActiveMenuHandle = receptionProduct.Handle;
					}
					else
					{
						m_ActiveMenuHandle = Util.CreateSingleton<GuiQuestReception>(
						   ResourcePack.ResidentPack,
						   ResidentResource.g_LayoutMenuTitle.ToString(),
						   Constants.SortId.Default, null
						);
					}
					break;
				case MenuMode.ItemsExchange:
					GuiItemsExchange itemsExchangeProduct = Instance.GetProduct<GuiItemsExchange>();
					if (itemsExchangeProduct)
					{
						itemsExchangeProduct.BeginMenu();
						m_ActiveMenuHandle = itemsExchangeProduct.Handle;
					}
					else
					{
						m_ActiveMenuHandle = Util.CreateSingleton<GuiItemsExchange>(
							ResourcePack.ResidentPack,
							ResidentResource.g_LayoutMenuTitle.ToString(),
							Constants.SortId.Default, null
						);
					}
					break;
				case MenuMode.JobCard:
					GuiJobCardMenu jobCardMenu = this.GetProduct<GuiJobCardMenu>();
					if (jobCardMenu)
					{
						jobCardMenu.BeginMenu();
						m_ActiveMenuHandle = jobCardMenu.Handle;
					}else {
						m_ActiveMenuHandle = Api.CreateJobCard();
					}
					break;
				case MenuMode.CardDeck:
				case MenuMode.CardDeckParty:
					GuiCardDeck cardDeckMenu = this.GetProduct<GuiCardDeck>();
					if(cardDeckMenu)
					{
						cardDeckMenu.BeginMenu();
						m_ActiveMenuHandle = cardDeckMenu.Handle;
					}else {
						m_ActiveMenuHandle = Api.CreateCardDeck(false);
					}	
					break;
				case MenuMode.CardComposit:
					GuiCardComposit cardCompositMenu = this.GetProduct<GuiCardComposit>();
					if(cardCompositMenu)
					{
						cardCompositMenu.BeginMenu();
						m_ActiveMenuHandle = cardCompositMenu.Handle;
					}else {
						m_ActiveMenuHandle = Api.CreateCardComposit();
					}
					break;
				case MenuMode.CardClassChange:
					GuiCardClassChange cardClassChangeMenu = this.GetProduct<GuiCardClassChange>();
					if(cardClassChangeMenu)
					{
						cardClassChangeMenu.BeginMenu();
						m_ActiveMenuHandle = cardClassChangeMenu.Handle;
					}else {
						m_ActiveMenuHandle = Api.CreateCardClassChange();
					}
					break;
				case MenuMode.BuyFairyStone:
					GuiFairyStoneShop.Param param2 = new GuiFairyStoneShop.Param(true, -1);
					GuiFairyStoneShop.CreateInstanceArg arg2 = new GuiFairyStoneShop.CreateInstanceArg(param2, Constants.SortId.Default);
					m_ActiveMenuHandle = Util.CreateSingleton<GuiFairyStoneShop>(
						ResourcePack.ResidentPack,
						ResidentResource.g_DummyControl.ToString(),
						Constants.SortId.Default,
						arg2
					);
					break;
				case MenuMode.WorldMap:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiWorldMap>(
						ResourcePack.ResidentPack,
						ResidentResource.g_DummyControl.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.BuyInfomation:
				case MenuMode.UserPolicy:
				case MenuMode.Credit:
				case MenuMode.Copyright:
					// Several modes share GuiUserPolicy and differ only in the layout resource;
					// _OnZoneStateDestroyMenu destroys that one type for all of them.
					m_ActiveMenuHandle = Util.CreateSingleton<GuiUserPolicy>(
							ResourcePack.ResidentPack,
							ResidentResource.g_LayoutMainMenuUsePolicy.ToString(),
							Constants.SortId.Default, null
					);
		            break;
				case MenuMode.UserID:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiUserPolicy>(
							ResourcePack.ResidentPack,
							ResidentResource.g_LayoutInvitationCode.ToString(),
							Constants.SortId.Default, null
					);
		            break;
				case MenuMode.Config:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiUserPolicy>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutHelpMenu.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.GooglePlus_GameCenter:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiUserPolicy>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutLogin.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.CommonData:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiUserPolicy>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutMenuTitle.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.RecoverStamina:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiUserPolicy>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutCardBox.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.ClearSaveData:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiUserPolicy>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutMainMenuLabelAndButton.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.ExpandCard:
				case MenuMode.ExpandCardWarehouse:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiUserPolicy>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutCardBox.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.Scratch:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiScratchMenu>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutMenuTitle.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.BuyLicense:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiBuyLicense>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutShopLicense.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.BuyItem:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiBuyItem>(
						ResourcePack.ResidentPack,
						ResidentResource.g_DummyControl.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.Profile:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiProfileMenu>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutInputName.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.Stamp:
					GuiStampMenu stampMenu = this.GetProduct<GuiStampMenu>();
					if(stampMenu)
					{
						stampMenu.BeginMenu();
						m_ActiveMenuHandle = stampMenu.Handle;
					}else {
						m_ActiveMenuHandle = Util.CreateSingleton<GuiStampMenu>(
							ResourcePack.ResidentPack,
							ResidentResource.g_LayoutMenuTitle.ToString(),
							Constants.SortId.Default, null
						);
					}
					break;
				case MenuMode.PossessedItems:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiReplacementItems>(
						ResourcePack.ResidentPack,
						ResidentResource.g_DummyControl.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.WeeklyRanking:
					GuiWeeklyRanking weeklyRanking = Instance.GetProduct<GuiWeeklyRanking>();
					if( weeklyRanking != null ) {
						weeklyRanking.StartWeeklyRanking();
						m_ActiveMenuHandle = weeklyRanking.Handle;
					}
					else {
						m_ActiveMenuHandle = Util.CreateSingleton<GuiWeeklyRanking>(
								ResourcePack.ResidentPack,
								ResidentResource.g_LayoutRankingWeek.ToString(),
								Constants.SortId.Default, null
						);
					}
					break;
				case MenuMode.EventRanking:
					GuiEventRanking eventRanking = Instance.GetProduct<GuiEventRanking>();
					if( eventRanking != null ) {
						eventRanking.StartEventRanking();
						m_ActiveMenuHandle = eventRanking.Handle;
					}
					else {
						m_ActiveMenuHandle = Util.CreateSingleton<GuiEventRanking>(
								ResourcePack.ResidentPack,
								ResidentResource.g_LayoutRankingEvent.ToString(),
								Constants.SortId.Default, null
						);
					}
					break;
				case MenuMode.FollowList:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiFollowing>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutFriendFollowList.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.FollowerList:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiFollowers>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutFriendFollowList.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.FaceBook:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiFacebookFriends>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutFacebook.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.SearchID:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiSearchID>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutFriendIDSearch.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.RegionInfo:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiRegionInfo>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutFieldRegionInfo.ToString(),
						Constants.SortId.Default, null
					);
					break;
				case MenuMode.PresentBox:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiUserPolicy>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutPresentBox.ToString(),
						Constants.SortId.Default, null
					);
					break;
	            case MenuMode.Information:
					GuiInformationMenu.Param param3 = new GuiInformationMenu.Param(false, 0);
					GuiInformationMenu.CreateInstanceArg arg3 = new GuiInformationMenu.CreateInstanceArg(param3);
					m_ActiveMenuHandle = Util.CreateSingleton<GuiInformationMenu>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutInformation.ToString(),
						Constants.SortId.Default, arg3
					);
					break;
				case MenuMode.StoryLine:
				case MenuMode.Help:
				case MenuMode.RelatedInformation:
				case MenuMode.CodeIssuing:
		            m_ActiveMenuHandle = Util.CreateSingleton<GuiHelpMenu>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutHelpMenu.ToString(),
						Constants.SortId.Default, null
					);
		            break;
				case MenuMode.LoginBonus:
				case MenuMode.LoginBonusSpecial:
					// The second parameter is true only for LoginBonusSpecial.
					GuiLoginBonus.Param param4 = new GuiLoginBonus.Param(false, (menuMode == MenuMode.LoginBonusSpecial) );
					GuiLoginBonus.CreateInstanceArg arg4 = new GuiLoginBonus.CreateInstanceArg(param4);
					m_ActiveMenuHandle = Util.CreateSingleton<GuiLoginBonus>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutEtcLoginBonus2.ToString(),
						Constants.SortId.Default, arg4
					);
					break;
				case MenuMode.FairyShop:
					m_ActiveMenuHandle = Util.CreateSingleton<GuiFairyShop>(
						ResourcePack.ResidentPack,
						ResidentResource.g_LayoutMenuTitle.ToString(),
						Constants.SortId.Default, null
					);
					break;
				default:
					// Modes without a case, such as FieldIdle or Inquiry, get no handle and mark
					// the next menu finished directly.
					m_ActiveMenuHandle = null;
					SetNextMenuFinish();
					break;
			}
		}

		/// <summary>
		/// Tears down by m_PrevMenuMode, the menu being left, not the current mode. Modes without a
		/// case set m_PrevMenuFinish at once; for the others IsFinishPrevMenuDestroy waits for
		/// SetPrevMenuFinish.
		/// </summary>
		public void _OnZoneStateDestroyMenu()
		{
			switch(m_PrevMenuMode)
			{
				case MenuMode.AbilityCard:
				case MenuMode.CardWarehouse:
				case MenuMode.CardSell:
				case MenuMode.SkillCard:
				case MenuMode.CardDictionary:
				case MenuMode.RePurchase:
					Util.DestroySingleton<GuiCardMenu>();
					break;
				case MenuMode.End_HomeMenu:
					Util.DestroySingleton<GuiQuestReception>();
					break;
				case MenuMode.ItemsExchange:
					Util.DestroySingleton<GuiItemsExchange>();
					break;
				case MenuMode.JobCard:
					Util.DestroySingleton<GuiJobCardMenu>();
					break;
				case MenuMode.CardDeck:
				case MenuMode.CardDeckParty:
					Util.DestroySingleton<GuiCardDeck>();
					break;
				case MenuMode.CardComposit:
					Util.DestroySingleton<GuiCardComposit>();
					break;
				case MenuMode.CardClassChange:
					Util.DestroySingleton<GuiCardClassChange>();
					break;
				case MenuMode.BuyFairyStone:
					Util.DestroySingleton<GuiFairyStoneShop>();
					break;
				case MenuMode.WorldMap:
					Util.DestroySingleton<GuiWorldMap>();
					break;
				case MenuMode.Profile:
					GuiProfileMenu profileMenu = Instance.GetProduct<GuiProfileMenu>();
					// When CheckCloseMenu returns true the method returns early: the singleton is
					// not destroyed and m_ActiveMenuHandle is kept.
					if (profileMenu.CheckCloseMenu()) return;
					Util.DestroySingleton<GuiProfileMenu>();
					break;
				case MenuMode.PossessedItems:
					Util.DestroySingleton<GuiReplacementItems>();
					break;
				case MenuMode.Config:
				case MenuMode.GooglePlus_GameCenter:
				case MenuMode.CommonData:
				case MenuMode.UserID:
				case MenuMode.BuyInfomation:
				case MenuMode.ClearSaveData:
				case MenuMode.UserPolicy:
				case MenuMode.Credit:
				case MenuMode.Copyright:
				case MenuMode.ExpandCard:
				case MenuMode.ExpandCardWarehouse:
				case MenuMode.RecoverStamina:
					Util.DestroySingleton<GuiUserPolicy>();
					break;
				case MenuMode.PresentBox:
					Util.DestroySingleton<GuiUserPolicy>();
					break;
				case MenuMode.BuyLicense:
					Util.DestroySingleton<GuiBuyLicense>();
					break;
				case MenuMode.BuyItem:
					Util.DestroySingleton<GuiBuyItem>();
					break;
				case MenuMode.StoryLine:
				case MenuMode.Help:
				case MenuMode.RelatedInformation:
				case MenuMode.CodeIssuing:
					Util.DestroySingleton<GuiHelpMenu>();
					break;
	            case MenuMode.Information:
					Util.DestroySingleton<GuiInformationMenu>();
					break;
				case MenuMode.Scratch:
					Util.DestroySingleton<GuiScratchMenu>();
					break;
				case MenuMode.LoginBonus:
				case MenuMode.LoginBonusSpecial:
					Util.DestroySingleton<GuiLoginBonus>();
					break;
				case MenuMode.WeeklyRanking:
					Util.DestroySingleton<GuiWeeklyRanking>();
					break;
				case MenuMode.EventRanking:
					Util.DestroySingleton<GuiEventRanking>();
					break;
				case MenuMode.SearchID:
					Util.DestroySingleton<GuiSearchID>();
					break;
				case MenuMode.RegionInfo:
					Util.DestroySingleton<GuiRegionInfo>();
					break;
				case MenuMode.FollowList:
					Util.DestroySingleton<GuiFollowing>();
					break;
				case MenuMode.FollowerList:
					Util.DestroySingleton<GuiFollowers>();
					break;
				case MenuMode.FaceBook:
					Util.DestroySingleton<GuiFacebookFriends>();
					break;
				case MenuMode.FairyShop:
					Util.DestroySingleton<GuiFairyShop>();
					break;
				case MenuMode.Stamp:
					Util.DestroySingleton<GuiStampMenu>();
					break;
				default:
					m_PrevMenuFinish = true;
					break;
			}

			// Cleared after every teardown case except the early Profile return.
			m_ActiveMenuHandle = null;
		}

		/// <summary>
		/// For modes that own a menu product it reports m_PrevMenuFinish; for the rest, such as
		/// FieldIdle, the old menu counts as gone.
		/// </summary>
		public bool IsFinishPrevMenuDestroy()
		{
			switch(m_PrevMenuMode)
			{
				case MenuMode.StoryLine:
				case MenuMode.Help:
				case MenuMode.Config:
				case MenuMode.RelatedInformation:
				case MenuMode.GooglePlus_GameCenter:
				case MenuMode.CommonData:
				case MenuMode.UserID:
				case MenuMode.Inquiry:
				case MenuMode.CodeIssuing:
				case MenuMode.BuyInfomation:
				case MenuMode.ClearSaveData:
				case MenuMode.UserPolicy:
				case MenuMode.Credit:
				case MenuMode.Copyright:
				case MenuMode.Profile:
				case MenuMode.Stamp:
				case MenuMode.WeeklyRanking:
				case MenuMode.EventRanking:
				case MenuMode.LoginBonus:
				case MenuMode.LoginBonusSpecial:
				case MenuMode.FollowList:
				case MenuMode.FollowerList:
				case MenuMode.FaceBook:
				case MenuMode.SearchID:
				case MenuMode.CardDeck:
				case MenuMode.CardDeckParty:
				case MenuMode.AbilityCard:
				case MenuMode.CardWarehouse:
				case MenuMode.CardComposit:
				case MenuMode.CardSell:
				case MenuMode.CardClassChange:
				case MenuMode.JobCard:
				case MenuMode.SkillCard:
				case MenuMode.CardDictionary:
				case MenuMode.BuyFairyStone:
				case MenuMode.BuyLicense:
				case MenuMode.BuyItem:
				case MenuMode.Scratch:
				case MenuMode.RePurchase:
				case MenuMode.FairyShop:
				case MenuMode.ExpandCard:
				case MenuMode.ExpandCardWarehouse:
				case MenuMode.RecoverStamina:
				case MenuMode.Information:
				case MenuMode.PresentBox:
				case MenuMode.RegionInfo:
				case MenuMode.WorldMap:
				case MenuMode.End_HomeMenu:
				case MenuMode.ItemsExchange:
					return m_PrevMenuFinish;
			}
			
			return true;
		}

		/// <summary>
		/// Same tab and mode: both finish flags are set and no switch starts. Otherwise the current
		/// pair moves to Prev, the new pair becomes current and a zone trigger starts the switch;
		/// e.g. from Card/CardDeck, asking Card/CardComposit sets m_PrevMenuMode to CardDeck and
		/// m_MenuMode to CardComposit.
		/// </summary>
		public void _OnZoneStatePrevMenuDestroyRequest(GuiMainMenu.TabKind tab, MenuMode mode)
		{
			m_PrevMenuFinish = m_NextMenuFinish = false;

			if (tab == m_ActiveTab && mode == m_MenuMode)
			{
				m_PrevMenuFinish = m_NextMenuFinish = true;
				return;
			}

			m_PrevTab = m_ActiveTab;
			m_PrevMenuMode = m_MenuMode;

			m_ActiveTab = tab;
			m_MenuMode = mode;

			Ixrelin.Zone.Api.SendZoneTrigger(Zone.ZoneStateMachine.ZoneTrigger.ZoneTrigger_MENU_ON_FIELD_OUT_REQ, "suc_Default", 0u);
		}

		/// <summary>
		/// On failure the previous tab and mode are restored, the main menu is told, and the fail
		/// flag is cleared; the back-key flag is cleared either way.
		/// </summary>
		public void _OnZoneStatePrevMenuFinish(bool bIsFail)
		{
			m_IsAndroidBackKeyToHome = false;
			if (bIsFail)
			{
				m_ActiveTab = m_PrevTab;
				m_MenuMode = m_PrevMenuMode;
				mainMenu._OnZoneStatePrevMenuFail();
				SetPrevMenuFail(false);
			}
			else
			{
			}
		}

		public void _OnZoneStateRegionJumpRequest()
		{
			if (m_MainMenu)
			{
				m_MainMenu._OnZoneStateRegionJumpRequest();
			}
		}
		public void SetPrevMenuFinish()
		{
			m_PrevMenuFinish = true;
		}

		public void SetPrevMenuFail(bool bFlag)
		{
			m_PrevMenuFail = bFlag;
		}

		public void SetNextMenuFinish()
		{
			m_NextMenuFinish = true;
		}

		public void SetRaidBattleRegion(bool bIsRaidBattleRegion)
		{
			m_bIsRaidBattleRegion = bIsRaidBattleRegion;
			// Raid regions switch to the multi-deck layout: IsSingleDeck becomes the inverse of
			// the flag.
			IsSingleDeck = bIsRaidBattleRegion ? false : true;
		}

		/// <summary>
		/// Asks the focused product, which may also set bEnableCollision; with nothing focused tabs
		/// are enabled and the flag is left unchanged.
		/// </summary>
		public bool IsEnableTabButton(ref bool bEnableCollision)
		{
			GuiProduct product = FocusProduct;
			if (product)
			{
				return product.IsEnableTabButton(ref bEnableCollision);
			}
			return true;
		}

		/// <summary>
		/// Two paths. With the back button shown, the focused product handles it: a true return
		/// plays the cancel sound, and with bIsSoftwareKey a false return falls back to
		/// OnAndroidBackButtonClick unless a tutorial runs. With the button hidden only the
		/// bIsSoftwareKey call acts: it closes an open slide menu, or, after the guards, opens the
		/// exit window when idle on the field or jumps to the home tab.
		/// </summary>
		public void _OnBackButtonClick(bool bIsSoftwareKey = false)
		{
			if (mainMenu == null) return;
			if (mainMenu.IsBackButtonShowLoop)
			{
				GuiProduct product = FocusProduct;
				if (product)
				{
					Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "_OnBackButtonClick(): " + product.name);

					if (product.OnBackButtonClick())
					{
						Api.PlaySE(Constants.SoundEffectKind.system_se_cancel_01);
					}
					else
					{
						if (bIsSoftwareKey)
						{
							if (Api.IsTutorial())
							{
								return;
							}
							product.OnAndroidBackButtonClick();
						}
					}
				}
			}
			else
			{
				if (bIsSoftwareKey)
				{
					if (mainMenu.IsTabOpen)
					{
						mainMenu.__CloseSlideMenuClick();
					}
					else
					{
						// Each guard returns without action: a tutorial, a product consuming the
						// key, tab clicks disabled, the focused product disabling tabs, a contact
						// menu, or an exit window already open.
						bool bEnableCollision = false;
						GuiProduct product = FocusProduct;
						if (Api.IsTutorial())
						{
							return;
						}
						if (product && product.OnAndroidBackButtonClick())
						{
							return;
						}

						if (!mainMenu._IsEnableTabClick())
						{
							return;
						}
						if (product && !product.IsEnableTabButton(ref bEnableCollision))
						{
							return;
						}
						if (Api.ExistContactMenu())//問い合わせ画面
						{
							return;
						}
						if (m_CreateExitGameWindow != 0)
						{
							return;
						}

						// The exit window opens only in FieldIdle with no field action sequence
						// playing; its task id blocks further presses until LateUpdate clears it.
						if (m_CreateExitGameWindow == 0
							&& this.menuMode == MenuMode.FieldIdle
							&& Ixrelin.Field.FieldManager.Instance.IsPlayActionSequence() == false
						)
						{
							m_CreateExitGameWindow = Ixrelin.App.Api.CreateExitGameWindow();
							
							return;
						}

						// The flag is read through IsAndroidBackKeyToHome; the tab call passes
						// Max_HomeMenu, value 4, as an int.
						m_IsAndroidBackKeyToHome = true;
						mainMenu.__OnTabButtonClick((int)MenuMode.Max_HomeMenu, false);
					}
				}
			}
		}

		public bool IsAndroidBackKeyToHome()
		{
			if (m_IsAndroidBackKeyToHome)
			{
				Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "m_IsAndroidBackKeyToHome: true!!");
			}
			return m_IsAndroidBackKeyToHome;
		}

		//----------------------------------------------------------------------
		public void _OnApplicationPause(bool pause)
		{
			UICamera._OnApplicationPause(pause);
		}
		//----------------------------------------------------------------------
		public void BackToHomeTab()
		{
			if (m_MainMenu)
			{
				m_MainMenu.BackToHomeTab();
			}
		}

		public void SetActiveMenuActive(bool active)
		{
			// Does nothing when no menu is open; the change is queued like SetActiveProduct.
			if (m_ActiveMenuHandle != null)
			{
				SetActiveProduct(m_ActiveMenuHandle, active);
			}
		}

		//----------------------------------------------------------------------
		//field menu custom
		GuiFieldMenu _GetFieldMenu()
		{
			return Instance.GetProduct<GuiFieldMenu>();
		}

		public void SetActiveFieldMenu(bool bIsActive)
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.SetActiveFieldMenu, null, bIsActive);
		}

		public void SetFieldMenuMode(GuiFieldMenu.Mode mode, bool blend)
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.SetFieldMenuMode, mode, blend);
		}

		public GuiFieldMenu.Status GetFieldMenuStatus()
		{
			// Init stands in for the status while no field menu is registered.
			if (_GetFieldMenu() == null) return GuiFieldMenu.Status.Init;
			return _GetFieldMenu().GetStatus();
		}

		public void ShowHideNavigationMap(bool bIsShow, bool bIsSkipAnimation)
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.ShowHideNavigationMap, null, new GuiCommand.ShowHideNavigationMapParam(bIsShow, bIsSkipAnimation));
		}

		//----------------------------------------------------------------------
		//talk log
		GuiTalkLog _GetTalkLog()
		{
			return Instance.GetProduct<GuiTalkLog>();
		}

		public void AddTalkLog(string strMessageId)
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.AddTalkLog, null, strMessageId);
		}

		public void ClearTalkLog()
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.ClearTalkLog);
		}

		public void SetTalkLogPos(bool bIsBottom)
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.SetTalkLogPos, null, bIsBottom);
		}
		//----------------------------------------------------------------------

		public void SetActiveMainMenu(bool bIsActive)
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.SetActiveMainMenu, null, bIsActive);
		}

		public void BeginEncountFilter()
		{
			// Creates the encounter effect only if none is held; EndEncountFilter turns its loop
			// off and drops the handle, so the next Begin creates a new one.
			if (m_EncountFilter != null) return;
			Effect.Api.CreateInstanceArg desc = new Effect.Api.CreateInstanceArg();
			desc.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty);
			desc.m_strSubResource = "encount_000";
			m_EncountFilter = Effect.Api.CreateInstance(desc);
		}

		public void EndEncountFilter()
		{
			if (m_EncountFilter == null) return;
			Effect.Api.SetEffectLoopOff(m_EncountFilter);
			m_EncountFilter = null;
		}

		//----------------------------------------------------------------------
		//system menu
		GuiSystemMenu _GetSystemMenu()
		{
			// Looked up by the name g_SystemMenu rather than by type, then cached.
			if (m_SystemMenu == null)
			{
				m_SystemMenu = GetProduct(SystemMenuResource.g_SystemMenu.ToString()) as GuiSystemMenu;
			}
			return m_SystemMenu;
		}

		public void CreateSystemMenu()
		{
			// Only registered menus are detected, so a creation still waiting for its callback is
			// not seen here. The menu is created at the NowLoading sort id with GuiSystemMenu
			// attached.
			if (_GetSystemMenu()) return;

			string name = SystemMenuResource.g_SystemMenu.ToString();
			Api.CreateInstanceArg arg = new Api.CreateInstanceArg();
			arg.m_SortId = Constants.SortId.NowLoading;
			arg.m_AddComponentType = typeof(GuiSystemMenu);
			Api.CreateInstance(ResourcePack.SystemMenuPack, name, name, arg);
		}

		public void DestroySystemMenu()
		{
			// Queues the destroy and drops the cache at once, so _GetSystemMenu looks the name up
			// again.
			if (m_SystemMenu)
			{
				DestroyProduct(m_SystemMenu.Handle);
				m_SystemMenu = null;
			}
		}

		public void SetSystemMenuStatus(GuiSystemMenu.SystemStatus status)
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.SetSystemMenuStatus, null, status);
		}

		public int GetSystemMenuResult(GuiSystemMenu.ResultKind status)
		{
			GuiSystemMenu system = _GetSystemMenu();
			if (system)
			{
				return system.GetResult(status);
			}
			// -1 when no system menu is registered.
			return -1;
		}

		public bool IsExistSystemMenu()
		{
			return _GetSystemMenu() ? true : false;
		}
		//----------------------------------------------------------------------
		//cinema message
		GuiCinemaMessage _GetCinemaMessage()
		{
			// GetProduct<T> keys on the exact runtime type, so a GuiTalkCinemaMessage product is
			// only found by a second lookup under its own type.
			GuiCinemaMessage message = Instance.GetProduct<GuiCinemaMessage>();
			if (message == null)
			{
				message = Instance.GetProduct<GuiTalkCinemaMessage>();
			}
			return message;
		}

		public void ShowCinemaMessage(string strMessageId)
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.ShowCinemaMessage, null, strMessageId);
		}

		public void HideCinemaMessage()
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.HideCinemaMessage);
		}
		//----------------------------------------------------------------------
		//cinema choice
		GuiCinemaChoice _GetCinemaChoice()
		{
			return Instance.GetProduct<GuiCinemaChoice>();
		}

		public void ShowCinemaChoice(string talkEventId)
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.ShowCinemaChoice, null, talkEventId);
		}

		public void HideCinemaChoice()
		{
			_AddCommand(_GetCommandQueType(null), GuiCommand.Kind.HideCinemaChoice);
		}

		private GameCommandManager.GameCommandQueType _GetCommandQueType(Api.GuiHandle handle)
		{
			// Commands for a registered handle go to the Update queue; null or unknown handles,
			// which includes every call passing null, go to the LateUpdateEnd queue.
			if (handle != null && m_ProductHandleDictionary.ContainsKey(handle))
			{
				return GameCommandManager.GameCommandQueType.GameCommandQueType_Update;
			}
			return GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd;
		}

		private void _AddCommand(GameCommandManager.GameCommandQueType type, GuiCommand.Kind kind, object arg2 = null, object arg3 = null)
		{
			// Wraps the kind and two values as a GuiCommand game command; these two values are
			// what ExecCommand reads as arg1 and arg2, as the pairs in each case show.
			GameCommandManager.Instance.addGameCommand(type, GameCommandManager.GameCommandType.GameCommandType_GuiCommand, kind, arg2, arg3);
		}

		//gui専用コマンド
		public void ExecCommand(GuiCommand.Kind command, object arg1 = null, object arg2 = null)
		{
			// Runs a queued GUI command. Cases that target a product look it up again at run time
			// and do nothing if it is no longer registered.
			Util.ConsoleLog(!MainLoop.IsTTY() ? "" : string.Format("Gui ExecCommand: {0}", command.ToString()));

			switch (command)
			{
				case GuiCommand.Kind.DestroyProduct:
					{
						Api.GuiHandle handle = arg1 as Api.GuiHandle;
						// Unregistering removes the product from every index and removes its
						// instance from the app.
						_UnRegisterProduct(handle);
					}
					break;
				case GuiCommand.Kind.SetHideDestroy:
					{
						Api.GuiHandle handle = arg1 as Api.GuiHandle;
						GuiProduct product = GetProduct(handle);
						if (product)
						{
							product.SetHideDestroy(true);
						}
					}
					break;
				case GuiCommand.Kind.SetActiveProduct:
					{
						Api.GuiHandle handle = arg1 as Api.GuiHandle;
						GuiProduct product = GetProduct(handle);
						if (product)
						{
							product.gameObject.SetActive((bool)arg2);
						}
					}
					break;
				case GuiCommand.Kind.FadeCommand:
					{
						string strPath = (string)arg1;
						FadeManager.FadeInitArg fadeDesc = (FadeManager.FadeInitArg)arg2;
						Instance.m_fadeManager.ChangeFadeAlphaCommand(strPath, fadeDesc);
					}
					break;
				case GuiCommand.Kind.SetSystemMenuStatus:
					{
						// arg2 is unboxed to int first and then cast to the enum.
						GuiSystemMenu.SystemStatus status = (GuiSystemMenu.SystemStatus)(int)arg2;
						GuiSystemMenu system = _GetSystemMenu();
						if (system)
						{
							system.SetSystemStatus(status);
						}
					}
					break;

				case GuiCommand.Kind.ShowCinemaMessage:
					{
						// Either cinema message type may answer, see _GetCinemaMessage.
						GuiCinemaMessage message = _GetCinemaMessage();
						if (message)
						{
							message.ShowMessage((string)arg2);
						}
					}
					break;
				case GuiCommand.Kind.HideCinemaMessage:
					{
						GuiCinemaMessage message = _GetCinemaMessage();
						if (message)
						{
							message.HideMessage();
						}
					}
					break;

				case GuiCommand.Kind.ShowCinemaChoice:
					{
						GuiCinemaChoice message = _GetCinemaChoice();
						if (message)
						{
							message.InitCinemaChoice((string)arg2);
						}
					}
					break;
				case GuiCommand.Kind.HideCinemaChoice:
					{
						GuiCinemaChoice message = _GetCinemaChoice();
						if (message)
						{
							message.ClearChoice();
						}
					}
					break;

				case GuiCommand.Kind.ShowHideNavigationMap:
					{
						GuiFieldMenu menu = _GetFieldMenu();
						if (menu)
						{
							GuiCommand.ShowHideNavigationMapParam param = (GuiCommand.ShowHideNavigationMapParam)arg2;
						}
					}
					break;
				case GuiCommand.Kind.SetActiveFieldMenu:
					{
						GuiFieldMenu menu = _GetFieldMenu();
						if (menu)
						{
							menu.SetActiveFieldMenu((bool)arg2);
						}
					}
					break;
				case GuiCommand.Kind.SetActiveMainMenu:
					{
						GuiMainMenu menu = Instance.GetProduct<GuiMainMenu>();
						if (menu)
						{
							menu.SetActiveMainMenu((bool)arg2);
						}
					}
					break;
				case GuiCommand.Kind.SetFieldMenuMode:
					{
						GuiFieldMenu menu = _GetFieldMenu();
						if (menu)
						{
							// arg1 carries the mode, unboxed to int before the enum cast.
							menu.SetMode((GuiFieldMenu.Mode)(int)arg1, (bool)arg2);
						}
					}
					break;
				case GuiCommand.Kind.AddTalkLog:
					{
						GuiTalkLog menu = _GetTalkLog();
						if (menu)
						{
							menu.AddTalkLog((string)arg2);
						}
					}
					break;
				case GuiCommand.Kind.ClearTalkLog:
					{
						GuiTalkLog menu = _GetTalkLog();
						if (menu)
						{
							menu.ClearTalkLog();
						}
					}
					break;
				case GuiCommand.Kind.SetTalkLogPos:
					{
						GuiTalkLog menu = _GetTalkLog();
						if (menu)
						{
							menu.SetTalkLogPos((bool)arg2);
						}
					}
					break;
				case GuiCommand.Kind.ShowHideBattleDamageInfo:
					{
					}
					break;
			}
		}
	}
}
