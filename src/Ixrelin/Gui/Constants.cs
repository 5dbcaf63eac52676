/*
 * Shared GUI lookup data with no methods: area and language codes, a table of database
 * colour-stone types, panel sort bases, sort-order ids, and many kind enums. SortId and
 * m_iPanelTable are both built from PANEL_SORT_DIFF, so each band of sort values is 1000 wide.
 * Many enums end in Max, which equals the count of members before it when values start at 0.
 */
using System;
using System.Security;
using Ixrelin.Db;
namespace Ixrelin.Gui {
	public class Constants {
		/// <summary>
		/// Entries follow the Area order, so s_AreaStr[(int)Area.KR] is "KR", and Area.Max equals
		/// the array length of 4.
		/// </summary>
		public static readonly string[] s_AreaStr = {
			"JP", "NE", "KR", "TC"
		};
		/// <summary>
		/// Entries follow the Lang order in the same way, and Lang.Max equals the length of 4.
		/// </summary>
		public static readonly string[] s_LangStr = {
			"jp", "us", "kr", "tc"
		};
		public enum Area
		{
			JP,
			NE,
			KR,
			TC,
			Max
		}

		public enum Lang
		{
			jp,
			us,
			kr,
			tc,
			Max
		}

		public const string InformationSeparator = "Separator";
		public const string InformationPlayButton = "PlayButton";
		// 数値変換用
		#region Parable Convert or Calculation
		public static readonly Db.Api.COLOR_STONE_TYPE[] ColorStoneTable = {
			Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_FIRE,
			Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_WATER,
			Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_WIND,
			Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_SOIL,
			Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_LIGHT,
			Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_DARK,
			Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_CRYSTAL,
		};
		#endregion
		#region Deck and Card
		public const int MAX_SUPPORT_CARD_PER_DECK = 4;
		#endregion
		#region Sort Constants
		public const int PANEL_SORT_DIFF = 1000;
		/// <summary>
		/// Eleven sort bases: the first is 1 and the rest are multiples of 1000. The order is not
		/// ascending, since the seventh entry is 3000. The array is static but not readonly, so its
		/// entries can be changed at run time.
		/// </summary>
		public static int[] m_iPanelTable = new int[11]{
			1
			, Constants.PANEL_SORT_DIFF
			, Constants.PANEL_SORT_DIFF * 2
			, Constants.PANEL_SORT_DIFF * 4
			, Constants.PANEL_SORT_DIFF * 5
			, Constants.PANEL_SORT_DIFF * 6
			, Constants.PANEL_SORT_DIFF * 3
			, Constants.PANEL_SORT_DIFF * 7
			, Constants.PANEL_SORT_DIFF * 8
			, Constants.PANEL_SORT_DIFF * 9
			, Constants.PANEL_SORT_DIFF * 10
		};

		/// <summary>
		/// Each Begin* member opens a 1000-wide band, and the indented members are offsets inside
		/// it. For example, StepResult is 1010, FieldMenu 1020, SelectCard 1021, TalkIcon 1022 and
		/// AreaSelectWindow 1023. Some names share a value: SlidePlayerStatus with MainMenuTab
		/// (5010), MainMenu with BattleResult (6050), and Corporate with Fade (7000). ToString() on
		/// such a value can return either name.
		/// </summary>
		public enum SortId {
			Default = 1,
			Begin3D = 300,
				FadeFilter3D = Begin3D + 100,
			BeginFieldMenu = Constants.PANEL_SORT_DIFF * 1,
				StepResult = BeginFieldMenu   +   10,
				FieldMenu = StepResult + 10,
				SelectCard = FieldMenu + 1,
                TalkIcon = SelectCard + 1,
				AreaSelectWindow = TalkIcon + 1,
			BeginCardDetail = Constants.PANEL_SORT_DIFF * 2,
				CardDetail = BeginCardDetail  +   50,
			BeginMainMenuBackTab = Constants.PANEL_SORT_DIFF * 3,
				MainMenuBackTab = BeginMainMenuBackTab    +   10,
			BeginSlideMenu = Constants.PANEL_SORT_DIFF * 4,
				SlideMenu = BeginSlideMenu    +   10,
			BeginMainMenuTab = Constants.PANEL_SORT_DIFF * 5,
				MainMenuTab = BeginMainMenuTab    +   10,
				SlidePlayerStatus = MainMenuTab,
			BeginScreen = Constants.PANEL_SORT_DIFF * 6,
				BuyFairyStone = BeginScreen   +   10,
				SelectSort = BuyFairyStone + 10,
				MainMenu = BeginScreen + 50,
				BattleResult = BeginScreen + 50,
				/// <summary>
				/// These follow on from BattleResult: TalkLog is 6100, Window_In_Menu 6110 and
				/// SceenMessageCommonDataShare 6120.
				/// </summary>
				TalkLog = BattleResult + 50,
				Window_In_Menu = TalkLog + 10,
				SceenMessageCommonDataShare = Window_In_Menu + 10,
			BeginFade = Constants.PANEL_SORT_DIFF * 7,
				Corporate = BeginFade + 0,
				Fade = BeginFade + 0,
				FadeFilter = BeginFade + 10,
				/// <summary>
				/// These follow on from FadeFilter (7010): CinemaMessage is 7020, CinemaController
				/// 7030 and NowLoading 7040.
				/// </summary>
				CinemaMessage = FadeFilter+10,
				CinemaController = CinemaMessage+10,
				NowLoading = CinemaController+10,
			BeginMessageBox = Constants.PANEL_SORT_DIFF * 8,
				MessageBox = BeginMessageBox   +   10,
			BeginMessageBoxError = Constants.PANEL_SORT_DIFF * 9,
				MessageBoxError     = BeginMessageBoxError + 10,
			BeginTopMost = Constants.PANEL_SORT_DIFF * 10,
                TapEffect = BeginTopMost + 20,
                DebugOutput = BeginTopMost + 100,
        }
		#endregion
		#region Special Type for Design
		public enum StatusKind
		{
			HP,
			Power,
			Pierce,
			Link,
			Critical,
			Speed,
			Guard,
			Job,
			ColorStone,
			Weapon,
			Max
		}

		public enum ElementEquipmentKind
		{
			Job,
			Weapon,
			Max
		}
        
		/// <summary>
		/// FireStone is 0 through Crystal at 7, so Max is 8.
		/// </summary>
		public enum ColorStoneKind
		{
			FireStone,
			WaterStone,
			WindStone,
			SoilStone,
			LightStone,
			DarkStone,
			DarkMatterStone,
            Crystal,
			Max,
			/// <summary>
			/// MaxJobElement is an alias with value 4, the same as LightStone. It is declared with
			/// an explicit value after Max, so it shifts no other member.
			/// </summary>
			MaxJobElement   =   LightStone,
		}
       
		public enum PopUpValueKind
		{
			None,
			Damage,
			Heal,
			DOT,
			TakeOver,
			Reserved,
			Fatal,
		}
		[Flags]
		public enum PopUpValueOption
		{
			Critical = 1,
			Weekness = 2,
			Resist = 4,
			Enhanced = 8,
			Reduced = 16,
		}
		public enum PopupStatusEffect
		{
			None,
			Buff,
			Debuff,
		}
		public enum PopupStatusKind
		{
			Full,
			Resist,
			Guard,
		}
		public enum MessageBoxKind
		{
			Default,
		}

		public enum Action
		{
			None,
			/// <summary>
			/// Members after Show count up from it: Hide is 101, ShowLoop 102, FieldIn 103, and so
			/// on to UIFocus at 113. The indentation does not affect the values.
			/// </summary>
			Show    =   100,
			Hide,
			ShowLoop,
				FieldIn,
				FieldLoop,
				FieldOut,
				BattleIn,
				BattleLoop,
				BattleOut,
				UIActive,
				UIPassive,
				UIMove,
				UILabelChange,
				UIFocus,
		}

		public enum CardFrameId {
			/// <summary>
			/// Each later member adds one: Rare3 is 90002, Rare7 90006, Job 90007, JobChange 90008
			/// and Max 90009.
			/// </summary>
			Rare1_2 = 90001,
			Rare3,
			Rare4,
			Rare5,
			Rare6,
			Rare7,
			Job,
			JobChange,
			Max
		}
		
		public enum MacroType {
			/// <summary>
			/// Obj is 1, Objs 2, NObjs 3 and Cnt 4, so Max is 5.
			/// </summary>
			None = 0,
			Obj,
			Objs,
			NObjs,
			Cnt,
			Max
		}
		
		public enum TextKind
		{
			sys_mes,
			sys_err,
			sys_answer,
			btl_msg,
			btl_info,
			field_info,
			Max
		}
		
		public enum PanelKind
		{
			Default,
			FieldMenu,
			CardDetail,
			MainMenuBackTab,
			SlideMenu,
			MainMenuTab,
			Screen,
			Fade,
			MessageBox,
			MessageBoxError,
			TopMost,
			Max,
		}

		public enum SoundEffectKind {
			/// <summary>
			/// None takes 0, so the sound entries start at 1, and Max equals the number of members
			/// before it, None included.
			/// </summary>
			None,
			system_se_cursor_01,
			system_se_window_in,
			system_se_decision_01,
			system_se_window_out,
			system_se_cancel_01,
			system_se_error_01,
			system_se_battle_target_select,
			system_se_player_turn_in,
			system_se_player_turn_out,
			system_se_enemy_turn_in,
			system_se_enemy_turn_out,
			system_se_count_down_loop,
			system_se_battle_start,
			system_se_encount_in,
			system_se_tab_in,
			system_se_tab_out,
			system_se_ed_menu_in,
			system_se_cursor_02,
			system_se_ed_menu_out,
			system_se_auto_on,
			system_se_auto_off,
			system_se_targetview_on,
			system_se_targetview_off,
			system_se_ja_full,
			system_se_doublespeed_on,
			system_se_doublespeed_off,
			system_se_jobchange_recast,
			system_se_player_phase,
			system_se_enemy_phase,
			system_se_action_cancel,
			system_se_eleinfluence,
			system_se_eleinfluence_up,
			system_se_eleinfluence_down,
			system_se_attention_01,
			system_se_panel_open,
			system_se_sale,
			system_se_gousei,
			system_se_card_open,
			system_se_countup_loop,
			system_se_levelup,
			system_se_login_bonus,
			system_se_game_start,
			system_se_tutorial_in,
			system_se_tutorial_alert_loop,
			system_se_tutorial_end,
			system_se_gacha_obi,
			system_se_gousei_in,
			system_se_gousei_charge,
			system_se_bonus_get,
			system_se_send_stamp,
			system_se_party_in,
			system_se_party_out,
			system_se_party_complete,
			system_se_raidbattle_win,
			system_se_decide,
			system_se_cancel,
			system_se_enchant,
			system_se_selling,
			system_se_Equip_01,
			victory03,
			click,
			ok01,

			Max
		}
		
		public enum TabGroupNo {
			/// <summary>
			/// Every member has an explicit value, so declaration order does not matter. BuyItem is
			/// declared last but is the smallest at 250.
			/// </summary>
			CardTab     =   98,
			PartyPreset =   251,
			PayStamina =    252,
			ReplacementItem =   253,
			StampRole = 254,
			BuyItem     =   250,
		}
		
		public enum TextLabel
		{
			Cancel,
			OK,
			HP,
			MP,
			Turn,
			TotalDamage,
			Chain,
			Time,
			BattleResult,
			StepResult,
			Escape,
			RewardExperience,
			RewardGill,
			NextLevel,
			LevelUp,
			OverDrive,
			ExecOverDrive,
			UnlockRoute,
			OD_CosmosAreaCount,
			OD_Effect,
			OD_Hp,
			OD_Cure,
			OD_Attack,
			OD_Chain,
			OD_Soul,
			HpRecover,
			Power,
			ChainBonus,
			OverSoul,
			OverNeed,
			Stamina,
			StaminaWait,
			ShortCutSub,
			ShortCutShop,
			ShortCutCustom,
			Stone,
			AskBuyStone,
			AskMoveRecoverStamina,
			Buy,
			Back,
			NeedBuyStone,
			Max
		}
		
		public enum SkillPanelTicketKind
		{
			Gold,
			Bronze,
			Silver,
			Crystal,
			Max
		}
		
		public enum FairyStoneShopKind
		{
			BuyStone,
			FieldStaminaRecover,
			StaminaRecover,
			BattleContinue,
			Max
		}

		public enum TutorialKind
		{
			None,
			CardDeck,
			CardDeck2,
            SkillSeed,
			CardComposit,
			RentalCard,
			GachaCard,
			StepResultExp,
			StepResultSeed,
			FieldMenu0,
			SelectBattle0,
			FieldMenu1,
			SelectBattle1,
			FieldMenu2,
			SelectBattle2,
			FieldMenuTelepo,
			Telepo,
			NewJobWeapon,
			Max,
		}

		public enum GroupId
		{
			/// <summary>
			/// These take 0 through 3 in declaration order.
			/// </summary>
			START,
			RESTING,
			ENHANCEMENT,
			END,
		}

		/// <summary>
		/// WAIT is what Util.CheckMessageBox returns while the box is open.
		/// </summary>
		public enum Result
		{
			WAIT = -1,
		}

		public enum ElementInfluenceType
		{
			Default,
		}

		public enum CardSkillAbilityType
		{
			ParamUp,
			ParamScale,
			AutoAbility,
			Taisei,
			Weapon,
			Job,
			AbilitySkill,
			Max
		}
		#endregion
	}
}
