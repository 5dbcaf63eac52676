using System.Collections.Generic;
using UnityEngine;
using Ixrelin;
using Ixrelin.Gui;
using App = Ixrelin.App;
using Db = Ixrelin.Db;
using Network = Ixrelin.Network;
using Common = Ixrelin.Common;
using Sound = Ixrelin.Sound;

/// <summary>
/// A GuiProduct that fills its layout according to the menu mode read from GuiManager, then drives
/// every user action through the Status states below.
/// </summary>
public class GuiUserPolicy : GuiProduct
{
	/// <summary>
	/// Length of the expand-card arrays: index 0 is the single-step button row and index 1 is the
	/// multi-step row.
	/// </summary>
	private const int EXPAND_CARD_BUTTON = 2;

	/// <summary>
	/// States of OnUpdateProduct. Each prefixed group is one flow: it starts from a click handler
	/// and ends in WaitMsg or WaitSelect.
	/// </summary>
	private enum Status
	{
		InitCommand,
		Init,
		WaitShow,
		WaitSelect,
		WaitHide,
		WaitMsg,

		WaitUpdateCommand,

		RecoverStamina_Ask,
		RecoverStamina_WaitFairyStoneBuy,
		RecoverStamina_DoIt,
		RecoverStamina_Wait,

		ExpandCard_Ask,
		ExpandCard_WaitFairyStoneBuy,
		ExpandCard_DoIt,
		ExpandCard_Wait,

		PresentBox_CheckMsg,
		PresentBox_ExecCommand,
		PresentBox_Wait,
		PresentBox_ReceiveAll,
		PresentBox_DeleteAll,

		WaitLogIn,

		ClearSaveData_Ask,
		ClearSaveData_Ask2,
		ClearSaveData_DoIt,
		ClearSaveData_End,

		End,
	}

	/// <summary>
	/// Scroll list created only in Config mode by _InitConfigMenu; OnChangeSlideSide touches it
	/// only in that mode.
	/// </summary>
	private GuiBaseList m_ConfigList;
	/// <summary>
	/// The order of the members sets the top-to-bottom order of config rows, because
	/// _InitConfigMenu walks the values from 0 up to Max. Max is the loop bound, not a row.
	/// </summary>
	private enum ConfigKind
	{
		MainMenuLeft,
		Difficulty,
		BgmVolume,
		SeVolume,
		VoiceVolume,
		LangSeparator,
		TextLang,
		VoiceLang,
		ElectricPowerSeparator,
		FrameRate,
		Resolution,
		Graphics,
		OtherSeparator,
		PresentBoxAutoDelete,
		CheckRare,
		ReceiveNotice,
		DisableCompDirection,
		HideHandKerchief,
		DisableSound,
		Max,
	}
	/// <summary>
	/// Filled by _CreateControl with one entry per created row. A kind that was skipped has no
	/// entry, so _GetControlInfo returns null for it.
	/// </summary>
	private System.Collections.Generic.Dictionary<ConfigKind, BaseControlInfo> m_ConfigListInfo;
	/// <summary>
	/// Parent widget of every config row, bound to the scroll view background; its height is
	/// recomputed after all rows are placed.
	/// </summary>
	private UIWidget				m_parentSprite;

	private Status		 		m_Status;
	private UILabel 			m_LabelTitle;
	private UILabel 			m_LabelText;
	/// <summary>
	/// Copied from GuiManager.menuMode in InitCommand; later states branch on this copy.
	/// </summary>
	private GuiManager.MenuMode	m_Mode;
	private enum LayoutInputName
	{
		Title,
		Label,
		Input,
		Button,
		Comment,
	}
	/// <summary>
	/// Member positions are the indexes passed to GetLayoutControl in GooglePlus_GameCenter mode.
	/// </summary>
	private enum LayoutGooglePlus
	{
		Title,
		Login,
		Text1,
		Text2,
		Max,
	}
	/// <summary>
	/// Member positions are the indexes passed to GetLayoutControl in PresentBox mode.
	/// </summary>
	private enum LayoutPresentBox
	{
		Title,
		Window,
		Scroll,
		ReceiveButton,
		DeleteButton,
	}
	/// <summary>
	/// Button is the layout index of the single button in ClearSaveData mode.
	/// </summary>
	private enum LayoutMainMenuLabelAndButton
	{
		Title,
		Label,
		Button,
	}
	private InputInfo			m_InputInfo;
	private InputInfo			m_InputInfoComment;
	/// <summary>
	/// Set when a receive command is sent, so that PresentBox_Wait plays the bonus sound once and
	/// then clears it. Delete paths set it to false.
	/// </summary>
	private bool				m_bGetPresetnt;
	private GuiPresentBoxList	m_PresentBoxList;
	private UILabel				m_LabelPresentBoxList;
	/// <summary>
	/// Number of cards the pending receive would add, computed by the list click or by receive-all
	/// and checked by _CheckPresentCardFull.
	/// </summary>
	private int					m_PresentBoxCardCount;

	/// <summary>
	/// Every UIButton under the login layout. On iOS they are disabled together once the user is
	/// signed in.
	/// </summary>
	private UIButton[]				m_LoginButtons;
	private GameObject				m_LoginButtonObj;
	private GameObject				m_LoginInfo;

	private GameObject[]	m_ExpandCardButton;
	private UILabel[]		m_LabelExpandCardButton;
	private UILabel[]		m_LabelExpandCardText;
	/// <summary>
	/// Each value is the step multiplier. _GetNeedStoneCount casts it to int, so Add_10 charges for
	/// at most 10 steps.
	/// </summary>
	private enum ExpandCardKind
	{
		Add_1  = 1,
		Add_10 = 10,

		Max = 11,
	}
	/// <summary>
	/// Set in __OnExpandCardClick before the cost is computed, and read again when the server
	/// identifier is chosen.
	/// </summary>
	private ExpandCardKind 	m_ExpandCardKind = ExpandCardKind.Add_1;
	private GameObject		m_ExpandCardManyTextObj;
	private GameObject		m_ExpandCardManyButtonObj;
	/// <summary>
	/// Cost fixed at click time, so the confirmation text and CreateFairyStoneCheckFlow use the
	/// same number even if the ask is repeated after a purchase.
	/// </summary>
	private int				m_iExpandNeedStone;
	/// <summary>
	/// Chooses between the warehouse and normal card-slot queries, text ids and server identifiers.
	/// It is set in Init from the mode.
	/// </summary>
	private bool			m_bIsExpandCardWarehouse;

	/// <summary>
	/// Created in Init for CommonData mode, updated every frame in WaitSelect, and destroyed and
	/// nulled in OnHide.
	/// </summary>
	private GuiSystemMenu.CommonDataFlow	m_CommonDataFlow;

	private GameObject[]    m_RecoverStaminaButtons;
	private GameObject[]    m_RecoverStaminaTextObjs;
	private UILabel[]       m_RecoverStaminaTexts;
	/// <summary>
	/// Seconds component last drawn for each stamina gauge. The initial -1 differs from any
	/// TimeSpan.Seconds value (0 to 59), so the first update always draws.
	/// </summary>
	private int[]           m_RecoverStaminaSeconds		= {-1, -1, };
	/// <summary>
	/// True for button 0. It chooses the stamina gauge to test, the ask text, and the server
	/// identifier used in RecoverStamina_DoIt.
	/// </summary>
	private bool            m_RecoverStaminaSingle		= true;

	/// <summary>
	/// Allocates only the expand-card arrays and the config map. The stamina arrays are created in
	/// Init, and only in RecoverStamina mode.
	/// </summary>
	public GuiUserPolicy()
	{
		m_ExpandCardButton		= new GameObject[EXPAND_CARD_BUTTON];
		m_LabelExpandCardButton	= new UILabel[EXPAND_CARD_BUTTON];
		m_LabelExpandCardText	= new UILabel[EXPAND_CARD_BUTTON];

		m_ConfigListInfo		= new System.Collections.Generic.Dictionary<ConfigKind, BaseControlInfo>();
	}

	public override void Init( Api.CreateInstanceArg arg )
	{
		// The base class is set up first, then the screen is marked as able to take focus.
		base.Init( arg );

		m_bIsCanFocus = true;
	}

	protected override void OnStartProduct()
	{
		base.OnStartProduct();
	}

	protected override void OnDestroyProduct()
	{
		// Base teardown runs first, then GuiManager is told the previous menu has finished; this
		// pairs with SetNextMenuFinish in WaitShow.
		base.OnDestroyProduct();
		GuiManager.Instance.SetPrevMenuFinish();
	}

	/// <summary>
	/// Called every frame; each case does one step of work or one poll and then leaves until the
	/// next frame.
	/// </summary>
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch( m_Status )
		{
		case Status.InitCommand:
			m_Mode = GuiManager.Instance.menuMode;
			switch( m_Mode )
			{
			case GuiManager.MenuMode.UserPolicy:
			case GuiManager.MenuMode.Copyright:
				m_TaskId = App.Api.AddAsyncCommand( new App.AsyncCommandManager.AsyncCommandCallBack( App.FileListInfo.execCreateCopyrightText), null );
				break;
			}
			m_Status = Status.Init;
			break;

		case Status.Init:
			// While the queued task exists, the rest of Init is postponed to a later frame.
			if( _IsExistTaskId( ref m_TaskId ) == true )
			{
				break;
			}

			// labelText stays null when a mode writes its own text, and a font size of -1 means
			// the prefab size is kept. Both are tested after the mode switch.
			string sTextId			= GuiManager.Instance.GetMainMenuTitleTextId( m_Mode );
			string labelText		= null;
			int labelTextFontSize	= -1;

			GuiMainMenu.TabKind tab = GuiManager.Instance.GetMenuModeToTab(m_Mode);

			m_LabelTitle			= Util.GetComponent<UILabel>( gameObject, "Label_Title");
			m_LabelText				= Util.GetComponent<UILabel>( gameObject, "Label_Description");

			switch( m_Mode )
			{
			case GuiManager.MenuMode.UserPolicy:
				// The text id is the prefix with the current area appended, so each area has its
				// own policy text.
				labelText = new GuiText("$user_policy_" + App.Api.GetArea()).GetDisplayText();
				labelTextFontSize = 28;
				break;

			case GuiManager.MenuMode.Credit:
				labelText = new GuiText("$credit_001").GetDisplayText();
				labelTextFontSize = 36;
				break;

			case GuiManager.MenuMode.Copyright:
				labelText = new GuiText("$copyright_" + App.Api.GetArea()).GetDisplayText();
				labelTextFontSize = 20;
				break;

			case GuiManager.MenuMode.UserID:
			{
				GuiText text				= new GuiText("$user_id_001");
				string userID				= Db.Api.GetUserIdAutoHyphen();
				bool enableInvitationCode	= Db.Api.IsInviteCodeMode();
				// The user id, with hyphens, is placed into the format string. When invite-code
				// mode is on, a further paragraph is appended after two "@r" separators.
				labelText = string.Format(text.GetText(), userID);

				if( enableInvitationCode == true )
				{
					labelText += string.Format("@r@r{0}", Util.GetGuiText("$user_id_006").GetText());
				}

				GameObject layout;
				// The copy button and the two invitation text rows are set up in any case, but
				// shown only when invite-code mode is enabled.
				layout = GetLayoutControl( "Button_Copy" );
				Util.SetUpButton( layout, gameObject, "__OnClickInvitationCodeCopy", "$user_id_009", "Button");
				Util.SetActive( layout, enableInvitationCode );

				layout = GetLayoutControl( "Text1" );
				UILabel Label1 = Util.GetComponent<UILabel>( layout, "Label", true );
				// The invitation code is placed into its format text before the result is resolved
				// again as a GuiText.
				Util.SetText(Label1, Util.GetGuiText(string.Format(Util.GetGuiText("$user_id_007").GetDisplayText(), Db.Api.GetInvitationCode())));
				Util.SetActive( layout, enableInvitationCode );

				layout = GetLayoutControl( "Text2" );
				UILabel Label2 = Util.GetComponent<UILabel>( layout, "Label", true );
				Util.SetText(Label2, Util.GetGuiText(string.Format(Util.GetGuiText("$user_id_008").GetDisplayText(), Db.Api.GetInviteCount(), Db.Api.GetReserveInviteCount())));
				Util.SetActive( layout, enableInvitationCode );

				// Starting local position of the version rows; each created row moves the next one
				// 40 units down.
				Vector3 vPos = new Vector3(150, -880);

				for( int i=0; i < 1; ++i )
				{
					string labelTag			= string.Empty;
					string labelInfo		= string.Empty;

					GameObject menu;
					menu = CreateControl( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_VersionNumLabel , null, 
					                      new GuiProduct.CreateControlInstanceArg(gameObject, 0) );

					menu.transform.localPosition = vPos;
					vPos.y += -40;

					switch( i )
					{
					case 0:
						labelTag	= "$user_id_002";
						labelInfo	= App.Api.GetRealVersion();
						break;
					case 1:
						labelTag	= "$user_id_003";
						labelInfo	= Db.Api.GetServerVersion();
						break;
					case 2:
						labelTag	= "$user_id_004";
						labelInfo	= Db.Api.GetDataVersion();
						break;
					case 3:
						labelTag	= "DebugID";
						labelInfo	= "none";
						break;
					}
					Util.SetText( Util.GetComponent<UILabel>( menu, "Label_Title"), Util.GetGuiText(labelTag) );
					Util.SetText( Util.GetComponent<UILabel>( menu, "Label_Num"), Util.GetGuiText(labelInfo) );
				}
				break;
			}
			case GuiManager.MenuMode.BuyInfomation:
				GuiText buyInfo				= new GuiText("$buy_info_001");
				int MagicStonePay			= Db.Api.GetParameter(Db.DbManager.ParameterType.MagicStonePay);
				int MagicStoneFree			= Db.Api.GetParameter(Db.DbManager.ParameterType.MagicStoneFree);

				// The paid and free stone counts, then their sum. For example, 100 paid and 50
				// free gives the arguments 100, 50 and 150.
				labelText = string.Format( buyInfo.GetDisplayText(), MagicStonePay, MagicStoneFree, MagicStonePay + MagicStoneFree );
				break;
			case GuiManager.MenuMode.RecoverStamina:
				{
					// Two gauges: index 0 is read with the default stamina query, and index 1 with
					// the query passed false. The second is shown only when party battle is
					// enabled.
					m_RecoverStaminaButtons	= new GameObject[2];
					m_RecoverStaminaTextObjs	= new GameObject[2];
					m_RecoverStaminaTexts		= new UILabel[2];

					GameObject layout;
					layout = GetLayoutControl( "UniqueName_05" );
					// m_LabelText is replaced by the label inside this layout, so
					// _UpdateRecoverStaminaText and the font-size step write here. labelText stays
					// null in this mode.
					m_LabelText	= Util.GetComponent<UILabel>( layout, "Label_Description");

					layout = GetLayoutControl( "UniqueName_02" );
					// SetUpButton returns the object that is stored as the button. The callback is
					// bound by method name, which is why the per-index wrapper methods exist.
					layout = Util.SetUpButton( layout, gameObject, "__OnRecoverStaminaClick_0", string.Empty, "Button");
					m_RecoverStaminaButtons[0]	= layout;
					Util.SetText(layout.GetComponentInChildren<UILabel>(), Util.GetGuiText("$shop_stam_02"));

					layout = GetLayoutControl( "UniqueName" );
					m_RecoverStaminaTextObjs[0] = layout;
					m_RecoverStaminaTexts[0]  = Util.GetComponent<UILabel>( layout, "Label_Description");

					StaminaSkin skin = GuiManager.Instance.mainMenu.StaminaSkin;
					// Gauge 0 uses the colors of the main menu's stamina skin, and gauge 1 uses
					// the static StaminaSkin colors, so the two read differently.
					m_RecoverStaminaTexts[0].effectStyle = UILabel.Effect.Outline;
					Util.SetLabelInfo( m_RecoverStaminaTexts[0], Color.white, skin.OriginalLabelEffColor, skin.OriginalLabelTopColor, skin.OriginalLabelBtmColor );

					layout = GetLayoutControl( "UniqueName_03" );
					layout = Util.SetUpButton( layout, gameObject, "__OnRecoverStaminaClick_1", string.Empty, "Button" );
					m_RecoverStaminaButtons[1]	= layout;
					Util.SetText(layout.GetComponentInChildren<UILabel>(), Util.GetGuiText("$shop_stam_02"));

					layout = GetLayoutControl( "UniqueName_04" );
					m_RecoverStaminaTextObjs[1] = layout;
					m_RecoverStaminaTexts[1]  = Util.GetComponent<UILabel>( layout, "Label_Description");
					m_RecoverStaminaTexts[1].effectStyle = UILabel.Effect.Outline;
					Util.SetLabelInfo( m_RecoverStaminaTexts[1], Color.white, StaminaSkin.LabelEffColor, StaminaSkin.LabelTopColor, StaminaSkin.LabelBtmColor );

					// The second gauge's text, its button and an extra layout share the
					// party-battle flag for visibility.
					bool IsEnablePartyBattle = Db.Api.IsEnablePartyBattle();
					Util.SetActive( m_RecoverStaminaTextObjs[1], IsEnablePartyBattle );
					Util.SetActive( m_RecoverStaminaButtons[1], IsEnablePartyBattle );
					Util.SetActive( GetLayoutControl( "UniqueName_07" ), IsEnablePartyBattle );

					// The first draw happens here so that the texts are filled before the show
					// animation.
					_UpdateRecoverStaminaText();
				}
				break;
			case GuiManager.MenuMode.ClearSaveData:
				{
					Util.SetText(m_LabelText, Util.GetGuiText("$save_clear_001"));
					GameObject layout = GetLayoutControl( (int)LayoutMainMenuLabelAndButton.Button );
					Util.SetUpButton( layout, gameObject, "__OnClearSaveDataClick", "$save_clear_002", "Button");
				}
				break;
			case GuiManager.MenuMode.ExpandCard:
			case GuiManager.MenuMode.ExpandCardWarehouse:
				{
					// Both modes share one layout; this flag decides which card-slot data and text
					// ids are used from here on.
					m_bIsExpandCardWarehouse  = m_Mode == GuiManager.MenuMode.ExpandCardWarehouse;
					m_bIsSkipShowLoopColliderEnable=true;

					GameObject layout;
					layout = GetLayoutControl( "UniqueName_05" );
					// The title formats the per-step cost, the slots added per step and the slot
					// cap for the chosen target.
					string expandTitle = string.Format(
										Util.GetGuiText(m_bIsExpandCardWarehouse ? "$card_ware_031" : "$shop_card_001").GetDisplayText(),
										Db.Api.GetCardSlotCost(m_bIsExpandCardWarehouse), 
										Db.Api.GetCardSlotNum(m_bIsExpandCardWarehouse),
										Db.Api.GetCardSlotMax(m_bIsExpandCardWarehouse) );
					Util.SetText(Util.GetComponent<UILabel>( layout, "Label_Description"), Util.GetGuiText(expandTitle));

					layout	= GetLayoutControl( "UniqueName_02" );
					GuiProduct product = layout.GetComponent<GuiProduct>();
					product.m_bIsSkipShowLoopColliderEnable=true;
					// The static flag is false only while these buttons are set up, so they show a
					// disabled color once _UpdateExpandCard disables them. It is then set back to
					// true for other setup calls.
					Util.s_IgnoreButtonDisableColor = false;
					layout = Util.SetUpButton( layout, gameObject, "__OnExpandCardClick_0", string.Empty, "Button" );
					Util.s_IgnoreButtonDisableColor = true;
					m_ExpandCardButton[0]		= layout;
					m_LabelExpandCardButton[0]	= Util.GetComponent<UILabel>(layout, "Label", true);

					layout = GetLayoutControl( "UniqueName" );
					m_LabelExpandCardText[0]		
						= Util.GetComponent<UILabel>( layout, "Label_Description" );

					layout	= GetLayoutControl( "UniqueName_03" );
					product = layout.GetComponent<GuiProduct>();
					product.m_bIsSkipShowLoopColliderEnable=true;
					// The layout object is kept before `layout` is replaced by the button, so
					// _UpdateExpandCard can hide the whole second row.
					m_ExpandCardManyButtonObj	= layout;
					Util.s_IgnoreButtonDisableColor = false;
					layout = Util.SetUpButton( layout, gameObject, "__OnExpandCardClick_1", string.Empty, "Button" );
					Util.s_IgnoreButtonDisableColor = true;
					m_ExpandCardButton[1]		= layout;
					m_LabelExpandCardButton[1]	= Util.GetComponent<UILabel>( layout, "Label", true );

					layout = GetLayoutControl( "UniqueName_04" );
					m_ExpandCardManyTextObj		= layout;
					m_LabelExpandCardText[1]	= Util.GetComponent<UILabel>( layout, "Label_Description");

					// Fills the labels and the enable and visibility state from the current slot
					// counts; the same call refreshes them after a purchase.
					_UpdateExpandCard();
					break;
				}
			case GuiManager.MenuMode.PresentBox:
				{
					GameObject layout;
					layout = GetLayoutControl( (int)LayoutPresentBox.Scroll );
					// The list component is added at run time to the scroll layout. Item clicks
					// reach __OnPresentBoxListClick through a name-bound EventDelegate.
					m_PresentBoxList = layout.AddComponent<GuiPresentBoxList>();
					m_PresentBoxList.Create( Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_PresentBoxScrollItem.ToString() ) );
					m_PresentBoxList.m_OnClickButton.Add( new EventDelegate( this, "__OnPresentBoxListClick" ) );

					layout = GetLayoutControl( (int)LayoutPresentBox.ReceiveButton );
					Util.SetUpButton( layout, gameObject, "__OnPresentBoxReceiveClick", "$present_006", "Button");

					layout = GetLayoutControl( (int)LayoutPresentBox.DeleteButton );
					Util.SetUpButton( layout, gameObject, "__OnPresentBoxDeleteClick", "$present_007", "Button");

					layout = GetLayoutControl( "UniqueName_05" );
					Util.SetText( layout.GetComponentInChildren<UILabel>(), Util.GetGuiText("$present_017") );

					layout = GetLayoutControl( "UniqueName_06" );
					// Label for the "count/limit" text written by _UpdatePresentBoxList.
					m_LabelPresentBoxList = layout.GetComponentInChildren<UILabel>();

					_UpdatePresentBoxList();
				}
				break;

			case GuiManager.MenuMode.GooglePlus_GameCenter:
				{
					GameObject layout;

					layout = GetLayoutControl( (int)LayoutGooglePlus.Text1 );
					// Each login layout is optional; a missing one skips only its own setup.
					if( layout != null )
					{
						TextInfo TextInfo = new TextInfo( layout );
						new TextInfo.Setting()
						{
							// The title and body text ids are chosen by platform, iOS or
							// otherwise.
							m_Title = Util.IsIOS() ?  "$sys_mes_11_2" : "$sys_mes_11_1",
						}.Apply( TextInfo );
						TextInfo.SetText( Util.IsIOS() ? "$login_001_02" : "$login_001_01" );
					}

					layout = GetLayoutControl( (int)LayoutGooglePlus.Text2 );
					if( layout != null )
					{
						m_LoginInfo = layout;
					}

					layout = GetLayoutControl( (int)LayoutGooglePlus.Login );
					if( layout != null )
					{
						GuiProduct product				= layout.GetComponent<GuiProduct>();
						product.m_bIsSkipShowLoopColliderEnable = true;
						// Same disable-color handling as the expand-card buttons, so the login
						// button can look disabled on iOS.
						Util.s_IgnoreButtonDisableColor = false;
						Util.SetUpButton( layout, gameObject, "__OnLoginButtonClick", string.Empty, "Button" );
						Util.s_IgnoreButtonDisableColor = true;
						m_LoginButtonObj				= layout;
						m_LoginButtons					= layout.GetComponentsInChildren<UIButton>();


						// Hover and press tints are turned off, so the button's look is set only
						// by Util.UpdateLoginButton and SetButtonEnable.
						for( int i = 0; i < m_LoginButtons.Length; ++i )
						{
							m_LoginButtons[i].GuiIgnoreHoverColor	= true;
							m_LoginButtons[i].GuiIgnorePressColor	= true;
						}
					}
				}
				break;

			case GuiManager.MenuMode.CommonData:
				{
					m_CommonDataFlow = new GuiSystemMenu.CommonDataFlow( false );
				}
				break;

			case GuiManager.MenuMode.Config:
				_InitConfigMenu();
				break;
			}

			// The font size is applied only when a mode chose one and the label exists, and before
			// the text is set.
			if( labelTextFontSize != -1 && m_LabelText )
			{
				m_LabelText.fontSize = labelTextFontSize;
			}

			// The title is always set; the description is written only when a mode produced
			// labelText.
			Util.SetText( m_LabelTitle, Util.GetGuiText(sTextId) );
			if( labelText != null )
			{
				Util.SetText( m_LabelText, Util.GetGuiText(labelText) );
			}

			// TabKind.Max means the mode has no tab, so no menu background is created.
			if( tab != GuiMainMenu.TabKind.Max )
			{
				GuiManager.Instance.CreateMainMenuBg( this, tab );
			}

			// The scroll view is reset to its start position because the content above has just
			// been filled.
			UIScrollView scroll = gameObject.GetComponentInChildren<UIScrollView>();
			if( scroll )
			{
				scroll.ResetPosition();
			}

			m_Status = Status.WaitShow;
			break;

		// Waits until the show animation has reached its loop. Login info is refreshed with
		// immediate colors, then GuiManager is told this menu has finished opening.
		case Status.WaitShow:
			if( IsShowLoop == false )
			{
				break;
			}

			switch( m_Mode )
			{
			case GuiManager.MenuMode.GooglePlus_GameCenter:
				{
					_UpdateLoginInfo(true);
				}
				break;
			}
			GuiManager.Instance.SetNextMenuFinish();
			m_Status = Status.WaitSelect;
			break;

		// Idle state for user input. Only CommonData, Config and RecoverStamina need per-frame
		// work here; the others wait for click handlers.
		case Status.WaitSelect:
			{
				switch( m_Mode )
				{
				case GuiManager.MenuMode.CommonData:
					if( m_CommonDataFlow == null )
					{
						// Leaves the whole update for this frame while no flow exists.
						return;
					}
					m_CommonDataFlow.OnUpdate();

					switch( m_CommonDataFlow.GetStatus() )
					{
					// Finished results need no action here; only a network error is passed on.
					case GuiSystemMenu.CommonDataFlow.Status.Result_SameOSFinish:
					case GuiSystemMenu.CommonDataFlow.Status.Result_OtherOSFinish:
						break;

					case GuiSystemMenu.CommonDataFlow.Status.Result_NetWorkError:
						_OnNetworkConnectionError();
						break;
					}
					break;

				case GuiManager.MenuMode.Config:
					_WaitSelectConfig();
					break;
				
				case GuiManager.MenuMode.RecoverStamina:
					// Called each frame so the countdown stays current; the gauge texts themselves
					// are redrawn only when the seconds value changes.
					_UpdateRecoverStaminaText();
					break;
				}
			}
			break;

		// Entered from OnHide. Once the hide loop is reached, m_TaskId is cleared, so
		// WaitUpdateCommand waits only on commands queued in this step.
		case Status.WaitHide:
			if( IsHideLoop == false )
			{
				break;
			}
			m_TaskId = 0;

			switch( m_Mode )
			{
			case GuiManager.MenuMode.Config:
				_OnFinishConfig();
				break;

			case GuiManager.MenuMode.GooglePlus_GameCenter:
				// After a social sign-in, the account bind command is queued before the menu is
				// destroyed.
				if( Common.Api.IsSocialAuthenticated == true )
				{
					m_TaskId = App.Api.AddMainAsyncCommand( new App.AsyncCommandManager.AsyncCommandCallBack(Network.NetworkManager.execBindAccount), null ); 
				}
				break;
			}
			m_InputInfo = null;
			m_InputInfoComment = null;
			m_Status = Status.WaitUpdateCommand;
			break;

		// While the network check fails the state stays here and is checked again each frame; on
		// success the product is marked to be destroyed on hide and ends.
		case Status.WaitUpdateCommand:
			if( _IsExistTaskId( ref m_TaskId ) == true )
			{
				break;
			}

			if( _CheckNetworkConnection() == true )
			{
				m_bHideDestroy = true;
				m_Status = Status.End;
			}
			break;
		// General wait for an open message box: -1 means no choice yet, and any button returns to
		// WaitSelect.
		case Status.WaitMsg:
			{
				int selectID = Util.CheckMessageBox(ref m_MsgHandle);
				if (selectID != -1)
				{
					m_Status = Status.WaitSelect;
				}
			}
			break;

		// Polled each frame with the handle by reference. Choice 0 starts the buy check for one
		// stamina ticket and choice 1 cancels.
		case Status.RecoverStamina_Ask:
			{
				int selectID = Util.CheckMessageBox(ref m_MsgHandle, "$msg_title_008", m_RecoverStaminaSingle ? "$shop_stam_03" : "$shop_stam_08", GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, GuiMessageBox.DefaultFromTextButtonSE, Constants.SoundEffectKind.system_se_window_in );

				switch( selectID )
				{
				case 0:
					GuiPopUpItemShop.Param param = new GuiPopUpItemShop.Param( null, Db.Api.ShopListType.ShopListType_STAMINA_TICKET, 1, null );
					GuiPopUpItemShop.Result result;
					result = Api.BuyCheckFlow( param );
					// OK goes straight to the server command. Any other result means a purchase
					// flow is running, which must finish before asking again.
					if( result == GuiPopUpItemShop.Result.OK )
					{
						m_Status = Status.RecoverStamina_DoIt;
					}
					else
					{
						m_Status = Status.RecoverStamina_WaitFairyStoneBuy;
					}
					break;

				case 1:
					m_Status = Status.WaitSelect;
					break;
				}
			}
			break;
		// After the purchase flow and a good network check, the user is asked again instead of
		// being charged automatically.
		case Status.RecoverStamina_WaitFairyStoneBuy:
			if( Api.IsFinishBuyCheckFlow() == false )
			{
				break;
			}

			if( _CheckNetworkConnection() == false )
			{
				break;
			}
	
			m_Status = Status.RecoverStamina_Ask;
			break;

		case Status.RecoverStamina_DoIt:
			// The identifier string chosen by m_RecoverStaminaSingle selects which server command
			// restores stamina.
			m_TaskId = App.Api.AddMainAsyncCommand( new App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execCommandCoordinateWithIdentifier), m_RecoverStaminaSingle ? "RecoverStamina" : "RecoverMultiStamina" );

			m_Status = Status.RecoverStamina_Wait;
			break;

		case Status.RecoverStamina_Wait:
			if (Util.IsExistTaskId(ref m_TaskId) == true)
			{
				break;
			}

			// Only on a good network check: the heal effect plays, the gauge text is redrawn at
			// once, and an OK box is opened and waited on in WaitMsg. Otherwise the state stays
			// here.
			if (_CheckNetworkConnection() == true)
			{
				Ixrelin.Effect.Api.CreateMenuEffect( Ixrelin.Effect.Constants.MenuEffectResident.m_heal_001, GuiManager.Instance.mainMenu.StaminaEffObj );
				_UpdateRecoverStaminaText(); // 即、表示更新

				GuiMessageBox.Param param = new GuiMessageBox.Param( GuiMessageBox.Buttons.OK, "$msg_title_007", "$shop_stam_04", GuiMessageBox.Skin.Default, Constants.SortId.MessageBox, false );
				m_MsgHandle = Api.CreateMessageBox( param );
				m_Status = Status.WaitMsg;
			}
			break;

		case Status.ExpandCard_Ask:
			{
				// For example, a cost of 40, a step count of 5 in single mode, and 120 stones held
				// fill the text with 40, 5 and 120.
				int codeStone = m_iExpandNeedStone;
				string text = string.Format(
					new GuiText( m_bIsExpandCardWarehouse ? "$card_ware_033" : "$shop_card_003" ).GetText(), 	// テキスト取得
					codeStone, 												// ①の拡張に使う魔法石
					(m_ExpandCardKind == ExpandCardKind.Add_1 ? Db.Api.GetCardSlotNum(m_bIsExpandCardWarehouse) : Db.Api.GetCardSlotNumx10(m_bIsExpandCardWarehouse) ), 	// ①拡張した際に増えるスロット数
					Db.Api.GetParameter( Db.DbManager.ParameterType.MagicStone ) );  // 所持魔法石

				string ExpandCardTitle		= m_bIsExpandCardWarehouse ? "$main_info_029" : "$msg_title_009";

				int selectID= Util.CheckMessageBox( ref m_MsgHandle, ExpandCardTitle, text, GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, GuiMessageBox.DefaultFromTextButtonSE, Constants.SoundEffectKind.system_se_window_in );
				switch( selectID )
				{
				case 0:
					// True means a stone purchase flow was opened, so it must finish and the ask
					// repeat. False sends the expansion command at once.
					if( Api.CreateFairyStoneCheckFlow( codeStone ) == true )
					{
						m_Status = Status.ExpandCard_WaitFairyStoneBuy;
					}
					else
					{
						m_Status = Status.ExpandCard_DoIt;
					}
					break;

				case 1:
					m_Status = Status.WaitSelect;
					break;
				}
			}
			break;
		case Status.ExpandCard_WaitFairyStoneBuy:
			{
				if( Api.IsFinishFairyStoneCheckFlow() == false )
				{
					break;
				}

				if( _CheckNetworkConnection() == false )
				{
					break;
				}

				m_Status = Status.ExpandCard_Ask;
			}
			break;
		case Status.ExpandCard_DoIt:
			{
				// Four identifiers, chosen by target (warehouse or normal) and by step kind
				// (single or multi).
				string expandShopType = m_bIsExpandCardWarehouse ? ( m_ExpandCardKind == ExpandCardKind.Add_1 ? "CardWareHouseSlot" : "CardWareHouseSlot100" ) : ( m_ExpandCardKind == ExpandCardKind.Add_1 ? "CardSlot" : "CardSlot50" );
				m_TaskId = App.Api.AddMainAsyncCommand( new App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execCommandCoordinateWithIdentifier), expandShopType );
				m_Status = Status.ExpandCard_Wait;
			}
			break;
		case Status.ExpandCard_Wait:
			if( Util.IsExistTaskId( ref m_TaskId ) == true )
			{
				break;
			}

			if( _CheckNetworkConnection() == false )
			{
				break;
			}

			// Labels and button enable state are refreshed with the new slot counts before the
			// completion box is shown.
			_UpdateExpandCard();
			{
				GuiMessageBox.Param param = new GuiMessageBox.Param( GuiMessageBox.Buttons.OK, m_bIsExpandCardWarehouse ? "$main_info_029" : "$msg_title_009", m_bIsExpandCardWarehouse ? "$card_ware_034" : "$shop_card_004", GuiMessageBox.Skin.Default, Constants.SortId.MessageBox, false );
				m_MsgHandle = Api.CreateMessageBox( param );
			}
			m_Status = Status.WaitMsg;
			break;

		// Answer to the box opened by __OnPresentBoxListClick. Choice 0 deletes an item already
		// received, or receives an unreceived one after the card-space check.
		case Status.PresentBox_CheckMsg:
			int receiveSelId0 = Util.CheckMessageBox(ref m_MsgHandle);
			switch (receiveSelId0)
			{
			case 0:
				{
					Db.DbManager.MailItem item = m_PresentBoxList.GetClickItem();
					if (item.received == true)
					{
						Db.Api.ConnectSendDeleteMailBoxMessage(item.index);
					}
					else
					{
						if (_CheckPresentCardFull() == true)
						{
							// _CheckPresentCardFull has opened its own box and set WaitMsg, so
							// this update ends here.
							return;
						}

						m_bGetPresetnt = true;
						Db.Api.ConnectSendMailBoxMessage(item.index);
					}
					m_Status = Status.PresentBox_ExecCommand;
				}
				break;
			case 1:
				m_Status = Status.WaitSelect;
				break;
			}
			break;

		// Answer to the receive-all box. The card-space check uses the card total summed in
		// __OnPresentBoxReceiveClick.
		case Status.PresentBox_ReceiveAll:
			int receiveSelId1 = Util.CheckMessageBox(ref m_MsgHandle);
			switch (receiveSelId1)
			{
			case 0:
				if (_CheckPresentCardFull() == true)
				{
					return;
				}

				m_bGetPresetnt = true;
				Db.Api.ConnectAllReceiveMailBoxMessage();
				m_Status = Status.PresentBox_ExecCommand;
				break;
			case 1:
				m_Status = Status.WaitSelect;
				break;
			}
			break;

		case Status.PresentBox_DeleteAll:
			int deleteSelId1 = Util.CheckMessageBox(ref m_MsgHandle);
			switch (deleteSelId1)
			{
			case 0:
				{
					// Deletion gets no bonus sound, so the flag is cleared.
					m_bGetPresetnt = false;
					Db.Api.ConnectAllDeleteMailBoxMessage();
					m_Status = Status.PresentBox_ExecCommand;
				}
				break;
			case 1:
				m_Status = Status.WaitSelect;
				break;
			}
			break;

		// One queued command runs the "Mail" command and then the party item step, in that order.
		// Single receive, single delete, receive-all and delete-all all share it.
		case Status.PresentBox_ExecCommand:
			m_TaskId = App.Api.AddMainAsyncCommand( new App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate), new Network.NetworkManager.OriginalCommandArg[]{
				new Network.NetworkManager.OriginalCommandArg( new App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execCommand), "Mail" ),
				new Network.NetworkManager.OriginalCommandArg( new App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execPartyItem), null ) } );
			m_Status = Status.PresentBox_Wait;
			break;

		case Status.PresentBox_Wait:
			if( Util.IsExistTaskId( ref m_TaskId ) == true )
			{
				break;
			}

			if( _CheckNetworkConnection() == false )
			{
				break;
			}

			// The list is rebuilt and the count label redrawn from the refreshed mail data before
			// returning to WaitSelect.
			m_PresentBoxList.ReBuild( true );
			_UpdatePresentBoxList();

			if( m_bGetPresetnt == true )
			{
				Api.PlaySE( Constants.SoundEffectKind.system_se_bonus_get );
				m_bGetPresetnt = false;
			}

			m_Status = Status.WaitSelect;
			break;

		// Save clearing needs two confirmations in a row; cancelling either one returns to
		// WaitSelect.
		case Status.ClearSaveData_Ask:
			{
				int selectID = Util.CheckMessageBox(ref m_MsgHandle, "$main_info_087", "$save_clear_003", GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, GuiMessageBox.DefaultFromTextButtonSE, Constants.SoundEffectKind.system_se_window_in );

				switch( selectID )
				{
				case 0:
					m_Status = Status.ClearSaveData_Ask2;
					break;

				case 1:
					m_Status = Status.WaitSelect;
					break;
				}
			}
			break;

		case Status.ClearSaveData_Ask2:
			{
				int selectID = Util.CheckMessageBox(ref m_MsgHandle, "$main_info_087", "$save_clear_004", GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, GuiMessageBox.DefaultFromTextButtonSE, Constants.SoundEffectKind.system_se_window_in );

				switch( selectID )
				{
				case 0:
					m_Status = Status.ClearSaveData_DoIt;
					break;

				case 1:
					m_Status = Status.WaitSelect;
					break;
				}
			}
			break;

		case Status.ClearSaveData_DoIt:
			// 全データを初期化してアンインストール可能な状態とする。
			App.Api.DeleteAccout();
			// The completion box is opened with no button sound.
			Util.CheckMessageBox(ref m_MsgHandle, "$main_info_087", "$save_clear_005", GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, null, Constants.SoundEffectKind.system_se_window_in );
			m_Status = Status.ClearSaveData_End;
			break;
		}
	}

	/// <summary>
	/// Config saves its settings and CommonData tears down its flow before the base hide runs.
	/// WaitHide then waits for the hide animation.
	/// </summary>
	protected override void OnHide()
	{
		switch( m_Mode )
		{
		case GuiManager.MenuMode.Config:
			_OnHideConfig();
			break;

		case GuiManager.MenuMode.CommonData:
			if( m_CommonDataFlow != null )
			{
				m_CommonDataFlow.Destroy();
				m_CommonDataFlow = null;
			}
			break;
		}
		base.OnHide();
		m_Status	= Status.WaitHide;
	}

	/// <summary>
	/// Tabs are usable only in WaitSelect. In CommonData mode they are also blocked unless the flow
	/// is waiting for the OS selection; bEnableCollision is left unchanged.
	/// </summary>
	public override bool IsEnableTabButton( ref bool bEnableCollision )
	{
		switch( m_Status )
		{
		case Status.WaitSelect:
			switch( m_Mode )
			{
			case GuiManager.MenuMode.CommonData:
				if( m_CommonDataFlow != null && m_CommonDataFlow.GetStatus() != GuiSystemMenu.CommonDataFlow.Status.WaitCommonDataSelectOS )
				{
					return false;
				}
				break;
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Every click handler calls this first. Input is accepted only in WaitSelect, and not while
	/// the Android back key is returning to home.
	/// </summary>
	private bool _IsUserDisable()
	{
		switch( m_Status )
		{
		case Status.WaitSelect:
			if( GuiManager.Instance.IsAndroidBackKeyToHome() == true )
			{
				return true;
			}
			return false;
		}

		return true;
	}

	//	左メニュー/右メニュー切り替え
	public override void OnChangeSlideSide( bool bIsLeft )
	{
		// Only Config mode has a list to mirror to the other side; the other modes ignore the
		// change.
		switch( m_Mode )
		{
		case GuiManager.MenuMode.Config:
			m_ConfigList.OnChangeSlideSide(bIsLeft);
			break;
		}
	}

	/// <summary>
	/// Returns the current folder max and the max after one step of the given kind. For example,
	/// max 100 and a step of 5 give 100 and 105; when no step remains, "---" is shown instead of
	/// the new max.
	/// </summary>
	private string _GetExpandCardInfoStr( ExpandCardKind kind )
	{
		string text;

		int numAdd  = kind == ExpandCardKind.Add_1 ? Db.Api.GetCardSlotNum(m_bIsExpandCardWarehouse) : Db.Api.GetCardSlotNumx10(m_bIsExpandCardWarehouse);
		int numMax  = Db.Api.GetCardFolderMaxCount(m_bIsExpandCardWarehouse);
		int newMax  = numMax + numAdd;

		int count	= _GetExpandCardCount();
		bool bMax	= count == 0;
		text		= string.Format( new GuiText( m_bIsExpandCardWarehouse ? "$card_ware_035" : "$shop_card_005" ).GetDisplayText(), numMax, bMax ? "---" : newMax.ToString() );

		return text;
	}

	/// <summary>
	/// Remaining single steps: (slot cap - current max) / step size, using integer division and
	/// floored at 0. For example, cap 300, current 280 and step 5 give 4.
	/// </summary>
	private int _GetExpandCardCount()
	{
		int num		= Db.Api.GetCardSlotMax(m_bIsExpandCardWarehouse) - Db.Api.GetCardFolderMaxCount(m_bIsExpandCardWarehouse);
		num			= num / Db.Api.GetCardSlotNum(m_bIsExpandCardWarehouse);

		return Mathf.Max( 0, num );
	}

	/// <summary>
	/// Formats the button label with the number of slots the button adds.
	/// </summary>
	private string _GetExpandCardButtonText( int iCount )
	{
		string text	= string.Format( new GuiText( m_bIsExpandCardWarehouse ? "$card_ware_032" :  "$shop_card_002" ).GetDisplayText(), iCount );
		return text;
	}

	/// <summary>
	/// Both buttons are disabled when no step remains. The multi-step row is shown only when at
	/// least 2 steps remain; for example, a count of 1 leaves only the single row.
	/// </summary>
	private void _UpdateExpandCard()
	{
		string text;

		int count	= _GetExpandCardCount();
		bool bMax	= count == 0;

		text		= _GetExpandCardInfoStr( ExpandCardKind.Add_1 );
		Util.SetText( m_LabelExpandCardText[0], Util.GetGuiText(text) );
		Util.SetText( m_LabelExpandCardButton[0], Util.GetGuiText(_GetExpandCardButtonText( Db.Api.GetCardSlotNum(m_bIsExpandCardWarehouse) )) );
		Util.SetButtonEnable( m_ExpandCardButton[0], bMax ? false : true );

		text		= _GetExpandCardInfoStr( ExpandCardKind.Add_10 );
		Util.SetText( m_LabelExpandCardText[1], Util.GetGuiText(text) );
		Util.SetText( m_LabelExpandCardButton[1], Util.GetGuiText(_GetExpandCardButtonText( Db.Api.GetCardSlotNumx10(m_bIsExpandCardWarehouse) )) );
		Util.SetButtonEnable( m_ExpandCardButton[1], bMax ? false : true );

		Util.SetActive( m_ExpandCardManyTextObj,   (2 <= count ) );
		Util.SetActive( m_ExpandCardManyButtonObj, (2 <= count ) );
	}

	private string _CreateInputUserNameText()
	{
		string text = new GuiText( "$user_name_001" ).GetDisplayText();
		text = string.Format( text, Db.Api.GetUserName() );
		return text;
	}

	/// <summary>
	/// Reads GuiManager's current mode rather than m_Mode. Expansion cost is the per-step cost ×
	/// min(remaining steps, kind); for example, cost 10, 4 remaining and Add_10 give 40. Modes not
	/// listed cost 0.
	/// </summary>
	private int _GetNeedStoneCount()
	{
		int iNeedMagicStone = 0;
		switch( GuiManager.Instance.menuMode )
		{
		case GuiManager.MenuMode.ExpandCard:
			{
				int iCount		= _GetExpandCardCount();
				int iAddSlot	= Mathf.Min(iCount, (int)m_ExpandCardKind );
				iNeedMagicStone	= Db.Api.GetCardSlotCost(false) * iAddSlot;
				break;
			}
		case GuiManager.MenuMode.ExpandCardWarehouse:
			{
				int iCount		= _GetExpandCardCount();
				int iAddSlot	= Mathf.Min(iCount, (int)m_ExpandCardKind );
				iNeedMagicStone	= Db.Api.GetCardSlotCost(true) * iAddSlot;
				break;
			}
		case GuiManager.MenuMode.RecoverStamina:
			iNeedMagicStone	= Db.Api.GetRecoverStaminaCost();
			break;
		}
		return iNeedMagicStone;
	}

	private bool _CheckMagicStone()
	{
		int iNeedMagicStone = _GetNeedStoneCount();
		int iMagicStone = Db.Api.GetParameter( Db.DbManager.ParameterType.MagicStone );

		return iNeedMagicStone <= iMagicStone;
	}

	private void _UpdateRecoverStaminaText()
	{
		// The description is rewritten on every call; the gauge texts below only when their
		// seconds value changes.
		string text = Util.GetRecoverStaminaStr();
		Util.SetText( m_LabelText, Util.GetGuiText(text) );

		int now;
		int max;
		System.TimeSpan span;
		Util.GetStaminaInfo( out now, out max, out span );

		// Because only the seconds component is compared, the text is redrawn about once per
		// second.
		if (m_RecoverStaminaSeconds[0] != span.Seconds)
		{
			m_RecoverStaminaSeconds[0] = span.Seconds;

			Util.SetScrollViewText( m_RecoverStaminaTexts[0],
				Util.GetGuiText(
					string.Format(
							Util.GetGuiText("$shop_stam_06").GetDisplayText(),
							"@r     " + Util.GetStaminaStr(now, max),
							"@r     " + Util.GetStaminaTimeText(now, max, span).GetDisplayText() ) ) );
		}

		// With party battle off the second gauge is hidden, so its query and redraw are skipped.
		if (!Db.Api.IsEnablePartyBattle())
		{
			return;
		}
		Util.GetStaminaInfo(out now, out max, out span, false);

		if (m_RecoverStaminaSeconds[1] == span.Seconds)
		{
			return;
		}
		m_RecoverStaminaSeconds[1] = span.Seconds;

		Util.SetScrollViewText(m_RecoverStaminaTexts[1],
			Util.GetGuiText(
				string.Format(
				Util.GetGuiText("$shop_stam_07").GetDisplayText(),
				"@r     " + Util.GetStaminaStr(now, max),
				"@r     " + Util.GetStaminaTimeText(now, max, span).GetDisplayText())));
	}

	/// <summary>
	/// Parameterless wrappers, because buttons bind their callback by name with no argument.
	/// </summary>
	private void __OnRecoverStaminaClick_0()
	{
		__OnRecoverStaminaClick(0);
	}
	private void __OnRecoverStaminaClick_1()
	{
		__OnRecoverStaminaClick(1);
	}
	/// <summary>
	/// Remembers which gauge was chosen. The ask flow starts only when that gauge is below max; a
	/// full gauge gets an attention box instead.
	/// </summary>
	private void __OnRecoverStaminaClick(int idx)
	{
		if( _IsUserDisable() == true )
		{
			return;
		}

		Util.ConsoleLog("__OnRecoverStaminaClick() idx: " + idx);

		m_RecoverStaminaSingle = idx == 0;

		Util.PlayDecideSE();

		// スタミナが一定以上あれば、警告
		int now;
		int max;
		System.TimeSpan span;
		// The query for the chosen gauge: the default one for idx 0, and the false variant for idx
		// 1, matching the two texts.
		Util.GetStaminaInfo( out now, out max, out span, m_RecoverStaminaSingle );
		if( now < max )
		{
			//	Yes/No
			m_Status = Status.RecoverStamina_Ask;
		}
		else
		{
			GuiMessageBox.Param param = new GuiMessageBox.Param( GuiMessageBox.Buttons.OK, "$msg_title_006", "$shop_stam_05", GuiMessageBox.Skin.Default, Constants.SortId.MessageBox, true );
			param.m_WindowInSE = Constants.SoundEffectKind.system_se_attention_01;
			m_MsgHandle = Api.CreateMessageBox( param );
			m_Status = Status.WaitMsg;
		}
	}
	/// <summary>
	/// Only moves to the first confirmation; no data is touched until ClearSaveData_DoIt.
	/// </summary>
	private void __OnClearSaveDataClick()
	{
		if( _IsUserDisable() == true )
		{
			return;
		}

		Util.ConsoleLog("__OnClearSaveDataClick()");

		Util.PlayDecideSE();

		m_Status = Status.ClearSaveData_Ask;
	}

	private void __OnExpandCardClick_0()
	{
		__OnExpandCardClick( 0 );
	}
	private void __OnExpandCardClick_1()
	{
		__OnExpandCardClick( 1 );
	}
	/// <summary>
	/// The kind must be set before _GetNeedStoneCount, because the cost depends on it. A cost of 0
	/// means no step remains, so only an attention sound plays.
	/// </summary>
	private void __OnExpandCardClick( int idx )
	{
		if( _IsUserDisable() == true )
		{
			return;
		}

		Util.ConsoleLog("__OnExpandCardClick() idx: " + idx);
		m_ExpandCardKind = (idx == 0) ? ExpandCardKind.Add_1 : ExpandCardKind.Add_10;

		m_iExpandNeedStone = _GetNeedStoneCount();
		if( m_iExpandNeedStone == 0 )
		{
			Api.PlaySE( Constants.SoundEffectKind.system_se_attention_01, false );
			return;
		}
		Api.PlaySE( Constants.SoundEffectKind.system_se_decision_01, false );

		m_Status = Status.ExpandCard_Ask;
	}

	/// <summary>
	/// Formats the mail count over a fixed limit of 80, each with two digits; for example, 7 mails
	/// give "07/80".
	/// </summary>
	private void _UpdatePresentBoxList()
	{
        List<Db.DbManager.MailItem> mailItemList = Db.Api.GetMailListItem();
		string sText = mailItemList.Count.ToString("D2") + "/" + 80.ToString("D2") ;
		Util.SetText( m_LabelPresentBoxList, Util.GetGuiText(sText) );
	}

	/// <summary>
	/// Uses the normal card folder. For example, with max 100, 98 held and 3 pending, 101 exceeds
	/// 100, so a box opens, the Card tab opens and WaitMsg is set; true tells the caller to stop.
	/// </summary>
	private bool _CheckPresentCardFull()
	{
		if( 0 < m_PresentBoxCardCount &&
			Db.Api.GetCardFolderMaxCount( false ) < ( Db.Api.GetCardFolderCount( false ) + m_PresentBoxCardCount ) )
		{
			Util.CheckMessageBox( ref m_MsgHandle, "$msg_title_009", "$field_msg_007", GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, null, Constants.SoundEffectKind.system_se_attention_01 );

			GuiManager.Instance.MainMenuTabOpen( GuiMainMenu.TabKind.Card );
			
			m_Status = Status.WaitMsg;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Opens the detail box for the clicked mail and records its card count for the later space
	/// check.
	/// </summary>
	private void __OnPresentBoxListClick()
	{
		if( _IsUserDisable() == true )
		{
			return;
		}

		int idx = m_PresentBoxList.ClickItemIndex;
		Db.DbManager.MailItem item = m_PresentBoxList.GetClickItem();

		Util.ConsoleLog("__OnPresentBoxListClick() idx: " + idx + " title: " + new GuiText(item.sTitle).GetDisplayText() );

		Api.PlaySE( Constants.SoundEffectKind.system_se_decision_01, false );

		GuiText sentenceText = new GuiText( item.sSentence );
		// The body is the sentence, a blank line and the present description. The two button
		// labels follow after '|' separators, for use with Buttons.FromText; the first label
		// depends on whether the item was already received.
		string strMsg = string.Format( "{0}{1}{2}|{3}|{4}", 
			sentenceText.GetDisplayText(),
			System.Environment.NewLine + System.Environment.NewLine,
			Util.GetPresentString(item),
			new GuiText( item.received ? "$present_009" : "$present_008" ).GetDisplayText(),
			new GuiText( "$sys_cancel" ).GetDisplayText() );

		// Reset first, so a non-card item leaves 0 and the space check passes.
		m_PresentBoxCardCount = 0;
		if( item.isCard() == true )
		{
			m_PresentBoxCardCount += item.itemCount;
		}

		m_MsgHandle = Api.CreateMessageBox( new GuiMessageBox.Param( GuiMessageBox.Buttons.FromText, item.sTitle, strMsg, 
		                                          GuiMessageBox.Skin.Default, Constants.SortId.MessageBox, true, GuiMessageBox.DefaultFromTextButtonSE ) );

		m_Status = Status.PresentBox_CheckMsg;
	}
	private void __OnPresentBoxReceiveClick()
	{
		if( _IsUserDisable() == true )
		{
			return;
		}

		Util.ConsoleLog("__OnPresentBoxReceiveClick()");

		string TEXT_006 = "$present_006";
		
		// Only unreceived mail counts; if there is none, an OK box opens instead of the
		// confirmation.
		List<Db.DbManager.MailItem> hasItemList = new List<Db.DbManager.MailItem>();
		foreach( Db.DbManager.MailItem item in m_PresentBoxList.MailList )
		{
			if( item.received == false )
			{
				hasItemList.Add( item );
			}
		}

		if( hasItemList.Count == 0 )
		{
			m_MsgHandle = Api.CreateMessageBox( new GuiMessageBox.Param( GuiMessageBox.Buttons.OK, TEXT_006, "$present_013", GuiMessageBox.Skin.Default, Constants.SortId.MessageBox ) );
			m_Status	= Status.WaitMsg;
			return;
		}
		Api.PlaySE( Constants.SoundEffectKind.system_se_decision_01, false );

		string strMsg = new GuiText( "$present_012" ).GetDisplayText();

		// Groups the mail by item key. For example, two mails of the same item with counts 3 and 2
		// become one line showing 5.
		Dictionary<string,List<Db.DbManager.MailItem> > mailCheckDictionary = new Dictionary<string, List<Db.DbManager.MailItem>>();
		foreach( Db.DbManager.MailItem item in hasItemList )
		{
			List<Db.DbManager.MailItem> mailList;
			if( mailCheckDictionary.TryGetValue( item.sItem, out mailList ) == false )
			{
				mailList = new List<Db.DbManager.MailItem>();
				mailCheckDictionary.Add( item.sItem, mailList );
			}
			mailList.Add( item );
		}

		// i counts the groups written, so the blank-line separator is left out after the last
		// group.
		int i = 0;
		m_PresentBoxCardCount = 0;
		foreach( string s in mailCheckDictionary.Keys )
		{
			List<Db.DbManager.MailItem> mailList;
			int iItemCount = 0;
			mailCheckDictionary.TryGetValue(s,out mailList );
			foreach( Db.DbManager.MailItem item in mailList )
			{
				iItemCount += item.itemCount;
				if( item.isCard() == true )
				{
					// Card items add to the total checked by _CheckPresentCardFull when the user
					// confirms.
					m_PresentBoxCardCount += item.itemCount;
				}
			}

			strMsg += Util.GetPresentString(mailList[0], iItemCount);
			++i;
			if( i < mailCheckDictionary.Keys.Count )
			{
				strMsg += System.Environment.NewLine + System.Environment.NewLine;
			}
		}

		m_MsgHandle = Api.CreateMessageBox( new GuiMessageBox.Param( GuiMessageBox.Buttons.OKCancel, TEXT_006, strMsg, GuiMessageBox.Skin.Default, Constants.SortId.MessageBox, true ) );
		m_Status	= Status.PresentBox_ReceiveAll;
	}
	/// <summary>
	/// Counts every mail, received or not. An empty list gets an OK box; otherwise an OK/Cancel
	/// confirmation leads to PresentBox_DeleteAll.
	/// </summary>
	private void __OnPresentBoxDeleteClick()
	{
		if( _IsUserDisable() == true )
		{
			return;
		}

		Util.ConsoleLog("__OnPresentBoxDeleteClick()");

		string TEXT_007 = "$present_007";
		if( m_PresentBoxList.MailList.Count == 0 )
		{
			m_MsgHandle = Api.CreateMessageBox( new GuiMessageBox.Param( GuiMessageBox.Buttons.OK, TEXT_007, "$present_014", GuiMessageBox.Skin.Default, Constants.SortId.MessageBox ) );
			m_Status	= Status.WaitMsg;
			return;
		}

		Api.PlaySE( Constants.SoundEffectKind.system_se_decision_01, false );

		string strMsg = new GuiText( "$present_010" ).GetDisplayText();

		m_MsgHandle = Api.CreateMessageBox( new GuiMessageBox.Param( GuiMessageBox.Buttons.OKCancel, TEXT_007, strMsg, GuiMessageBox.Skin.Default, Constants.SortId.MessageBox, true ) );
		m_Status	= Status.PresentBox_DeleteAll;
	}
	private void __OnLoginButtonClick()
	{
		Util.ConsoleLog("__OnLoginButtonClick()");
		if( _IsUserDisable() == true )
		{
			return;
		}

		// When signed in, non-iOS platforms sign out. When signed out, WaitLogIn is set and
		// authentication starts with a callback.
		bool bLogin	= Common.Api.IsSocialAuthenticated;
		if( bLogin == true )
		{
			// オフィシャルにサインアウトAPIがないのでログアウトさせない
			if( Util.IsIOS() == true )
			{
			}
			else
			{
				Common.Api.SocialSignOut();
			}
		}
		else
		{
			m_Status = Status.WaitLogIn;

			Common.Api.SocialAuthenticate( () => 
			{
				// The callback ignores its result if the state moved on meanwhile. On iOS a failed
				// sign-in opens an error box; otherwise the info is refreshed and input is
				// accepted again.
				if( m_Status != Status.WaitLogIn )
				{
					return;
				}
				if( Util.IsIOS() == true && Common.Api.IsSocialAuthenticated == false )
				{
					m_MsgHandle = Api.CreateMessageBox( new GuiMessageBox.Param( GuiMessageBox.Buttons.OK, "$sys_title_03", "$login_001_13", GuiMessageBox.Skin.Default, Constants.SortId.MessageBox, true ) );
					m_Status	= Status.WaitMsg;
					return;
				}
				_UpdateLoginInfo(false);
				m_Status = Status.WaitSelect;
				return;
			});
		}
		// Runs right away, before the authentication callback, so a sign-out is reflected in the
		// same click.
		_UpdateLoginInfo(false);
	}
	private void _UpdateLoginInfo( bool bImmediateColor = false )
	{
		// Rewrites the login status text and the button look from the current social state.
		TextInfo TextInfo = new TextInfo( m_LoginInfo );
		TextInfo.SetText( Util.GetLoginInfoString() );

		Util.UpdateLoginButton( m_LoginButtonObj );

		// オフィシャルにサインアウトAPIがないのでログアウトさせない
		if( Util.IsIOS() == true )
		{
			// On iOS all login buttons are disabled once signed in; bImmediateColor is passed on
			// for the color change.
			Util.SetButtonEnable( m_LoginButtons, Common.Api.IsSocialAuthenticated ? false : true, bImmediateColor );
		}
	}
	/// <summary>
	/// Copies the invitation code to the clipboard and shows a confirmation box that is waited on
	/// in WaitMsg.
	/// </summary>
	private void __OnClickInvitationCodeCopy()
	{
		Util.ConsoleLog("__OnClickInvitationCodeCopy()");
		if( _IsUserDisable() == true )
		{
			return;
		}

		Common.Api.SetTextToClipboard( Db.Api.GetInvitationCode() );

		Util.PlayDecideSE();
		Util.CheckMessageBox( ref m_MsgHandle, "$sys_title_01", "$user_id_010", GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, true, null, Constants.SoundEffectKind.system_se_window_in );

		m_Status = Status.WaitMsg;
	}

	/// <summary>
	/// Builds the config rows in ConfigKind order. fHeight carries the next row's y position down
	/// through _CreateControl.
	/// </summary>
	private void _InitConfigMenu()
	{
		GameObject layout;
		float fHeight = 0;

		layout		= GetLayoutControl( "UniqueName_02" );
		UILabel menuLabel = Util.GetComponent<UILabel>( layout, "Label_Select", true );

		Util.SetText( menuLabel, Util.GetGuiText("$config_008") );

		// List
		{
			// Layout index 1 holds the scroll list; the background binding below becomes the
			// parent of every row.
			layout			= GetLayoutControl( 1 );

			m_ConfigList = layout.AddComponent<GuiBaseList>();
			m_ConfigList.Create( Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_SubMenuScrollButton.ToString() ) );
			m_ConfigList.AddVerticalScrollBarCollision( 50f );
			m_ConfigList.OnChangeSlideSide( GuiManager.Instance.IsMainMenuLeft );

			GameObject BgObj = Util.FindAllChildrenGameObject( m_ConfigList.gameObject, "Scroll View" );
			m_parentSprite = GuiInformationInfo.CreateBindObj( BgObj, m_ConfigList.backGround );

			// `continue` drops a kind entirely: no control is built and no map entry is made.
			for( int i = 0; i < (int)ConfigKind.Max; i++ )
			{
				ConfigKind configKind = (ConfigKind)i;
				switch( configKind )
				{
				// The volume rows are dropped in safe mode or when sound is disabled, and
				// DisableSound is dropped in safe mode only.
				case ConfigKind.BgmVolume:			if( App.Api.IsSafeMode() == true || Db.Api.IsDisableSound() == true )	continue;	break;
				case ConfigKind.SeVolume:			if( App.Api.IsSafeMode() == true || Db.Api.IsDisableSound() == true )	continue;	break;
				case ConfigKind.VoiceVolume:		if( App.Api.IsSafeMode() == true || Db.Api.IsDisableSound() == true )	continue;	break;
				case ConfigKind.Graphics:			if( Db.Api.IsOnlyResourceQuality() == true )							continue;	break;
				case ConfigKind.DisableSound:		if( App.Api.IsSafeMode() == true )										continue;	break;
				case ConfigKind.HideHandKerchief:	if( Db.Api.IsEnableHandkerchief( false ) == false )						continue;	break;
				// The language rows are dropped when there is only one choice. The separator is
				// dropped only when both lists have a single entry.
				case ConfigKind.LangSeparator:		if( App.Api.GetLangList().Count == 1 && App.Api.GetVoiceList().Count == 1 )	continue;	break;
				case ConfigKind.TextLang:			if( App.Api.GetLangList().Count == 1)									continue;	break;
				case ConfigKind.VoiceLang:			if( App.Api.GetVoiceList().Count == 1)									continue;	break;
				}

				BaseControlInfo.BaseSetting setting		= null;
				switch( configKind )
				{
				case ConfigKind.LangSeparator:
					setting = new ConfigSeparatorInfo.Setting()
					{
						m_Text = "$config_022",
					};
					break;
				case ConfigKind.TextLang:
					{
						ComboBoxInfo.Setting s		= new ComboBoxInfo.Setting();
						List<Network.NetworkManager.LanguageInfo> langList	= App.Api.GetLangList();
						string omit	= Db.Api.GetSelectLang();
						// If the selected language is not in the list, the combo box starts at the
						// first item.
						int idx		= 0;

						s.m_Title	= "$config_020";
						for( int j = 0; j < langList.Count; j++ )
						{
							s.m_ItemList.Add( Util.GetGuiText( Db.Api.GetOmitLabel( langList[j].omit ) ).GetDisplayText() );
							if( omit == langList[j].omit )
							{
								idx = j;
							}
						}
						s.m_DefaultIndex = idx;
						s.m_OnChange = new EventDelegate( this, "__OnChangeTextLang" );
						setting		= s;
					}
					break;
				case ConfigKind.VoiceLang:
					{
						ComboBoxInfo.Setting s		= new ComboBoxInfo.Setting();
						List<Network.NetworkManager.LanguageInfo> voiceList	= App.Api.GetVoiceList();
						string omit	= Db.Api.GetSelectVoice();
						int idx		= 0;

						s.m_Title	= "$config_019";
						for( int j = 0; j < voiceList.Count; j++ )
						{
							s.m_ItemList.Add( Util.GetGuiText( Db.Api.GetOmitLabel( voiceList[j].omit ) ).GetDisplayText() );
							if( omit == voiceList[j].omit )
							{
								idx = j;
							}
						}
						s.m_DefaultIndex = idx;
						s.m_OnChange = new EventDelegate( this, "__OnChangeVoiceLang" );
						setting		= s;
					}
					break;

				case ConfigKind.MainMenuLeft:
					{
						ToggleButtonInfo.Setting toggle	= new ToggleButtonInfo.Setting();
						toggle.m_Title		= "$config_001";
						toggle.m_Default	= GuiManager.Instance.IsMainMenuLeft;
						toggle.m_Texts[0]	= "$config_001_01";
						toggle.m_Texts[1]	= "$config_001_02";
						toggle.m_OnChange	= new EventDelegate( this, "__OnChangeMainMenuPos" );
						setting				= toggle;
					}
					break;
				case ConfigKind.Difficulty:
					{
						ConfigSliderInfo.Setting slider		= new ConfigSliderInfo.Setting();
						// Maps the level to 0..1 over max-1 intervals. For example, max 3 and
						// level 1 give 0.5; __OnChangeDifficulty reverses this with CeilToInt.
						float f	= (float)Db.Api.GetStoryLevel() / (float)(Db.Api.GetStoryLevelMax() - 1);
						slider.m_Title		= "$config_016";
						slider.m_Step		= Db.Api.GetStoryLevelMax();
						slider.m_Value		= f;
						slider.m_OnChange	= new EventDelegate( this, "__OnChangeDifficulty" );
						setting				= slider;
					}
					break;
				case ConfigKind.PresentBoxAutoDelete:
					setting = new CheckBoxInfo.Setting()
					{
						m_Title		= "$config_005",
						m_Value		= Db.Api.GetAutoMailDelete(),
						m_OnChange	= new EventDelegate( this, "__OnChangePresentBoxAutoDelete" ),
					};
					break;
				case ConfigKind.CheckRare:
					setting = new CheckBoxInfo.Setting()
					{
						m_Title		= "$config_009",
						m_Value		= Db.Api.IsRareCardConfirm(),
						m_OnChange	= new EventDelegate( this, "__OnChangeCheckRare" ),
					};
					break;
				case ConfigKind.DisableSound:
					setting = new CheckBoxInfo.Setting()
					{
						m_Title		= "$config_023",
						m_Value		= Db.Api.IsDisableSoundDb(),
						m_OnChange	= new EventDelegate( this, "__OnChangeDisableSound" ),
					};
					break;
				case ConfigKind.HideHandKerchief:
					setting = new CheckBoxInfo.Setting()
					{
						m_Title		= "$config_017",
						m_Value		= Db.Api.IsHideHandKerchief(),
						m_OnChange	= new EventDelegate( this, "__OnChangeHideHandKerchief" ),
					};
					break;
				case ConfigKind.DisableCompDirection:
					setting = new CheckBoxInfo.Setting()
					{
						m_Title		= "$config_018",
						m_Value		= Db.Api.IsDisableCompDirection(),
						m_OnChange	= new EventDelegate( this, "__OnChangeDisableCompDirection" ),
					};
					break;
				case ConfigKind.ReceiveNotice:
					setting = new CheckBoxInfo.Setting()
					{
						m_Title		= "$config_010",
						m_Value		= Db.Api.IsEnableMessage(),
						m_OnChange	= new EventDelegate( this, "__OnChangeReceiveNotice" ),
					};
					break;
				case ConfigKind.OtherSeparator:
					setting = new ConfigSeparatorInfo.Setting()
					{
						m_Text		= "$config_012",
					};
					break;

			case ConfigKind.BgmVolume:
				setting = new ConfigSliderInfo.Setting()
				{
					m_Title		= "$config_002",
					m_Value		= Db.Api.GetBgmVolume(),
					m_OnChange	= new EventDelegate( this, "__OnChangeBgmVolume" ),
				};
				break;
			case ConfigKind.SeVolume:
				setting = new ConfigSliderInfo.Setting()
				{
					m_Title		= "$config_003",
					m_Value		= Db.Api.GetSeVolume(),
					m_OnChange	= new EventDelegate( this, "__OnChangeSeVolume" ),
				};
				break;
				case ConfigKind.VoiceVolume:
					setting = new ConfigSliderInfo.Setting()
					{
						m_Title		= "$config_004",
						m_Value		= Db.Api.GetVoiceVolume(),
						m_OnChange	= new EventDelegate( this, "__OnChangeVoiceVolume" ),
					};
					break;
				case ConfigKind.ElectricPowerSeparator:
					setting = new ConfigSeparatorInfo.Setting()
					{
						m_Text		= "$config_013",
					};
					break;
				case ConfigKind.FrameRate:
					// A three-step slider whose stored value is used as the slider position with
					// no conversion.
					setting = new ConfigSliderInfo.Setting()
					{
						m_Kind		= ConfigSliderInfo.Kind.NoSeparator,
						m_Title		= "$config_015",
						m_Step		= 3,
						m_Value		= Db.Api.GettEcologySlider(),
						m_OnChange	= new EventDelegate( this, "__OnChangeFrameRate" ),
					};
					break;
				case ConfigKind.Resolution:
					{
						ConfigSliderInfo.Setting slider		= new ConfigSliderInfo.Setting();
						// Maps the stored scale to a slider position: 0.5 to 0, 1 to 1, and any
						// other value to 0.5. __OnChangeResolution maps back 0 to 0.5, 1 to 1 and
						// any other position to 0.75.
						float f	= Db.Api.GetResoScale();
						if( f == 0.5f )
						{
							f = 0;
						}
						else if( f == 1 )
						{
							f = 1;
						}
						else
						{
							f = 0.5f;
						}

						slider.m_Kind		= ConfigSliderInfo.Kind.NoSeparator;
						slider.m_Title		= "$config_014";
						slider.m_Step		= 3;
						slider.m_Value		= f;
						slider.m_OnChange	= new EventDelegate( this, "__OnChangeResolution" );
						setting				= slider;
					}
					break;
				case ConfigKind.Graphics:
					// The button is enabled according to the stored resource-confirm flag;
					// __OnClickGraphics sets that flag and disables the button.
					setting = new ConfigButtonInfo.Setting()
					{
						m_Title		= "$config_011",
						m_Listener	= gameObject,
						m_strFunc	= "__OnClickGraphics",
						m_Label		= _GetGraphicsStr(),
						m_Text		= "$config_011_03",
						m_Enable	= Db.Api.IsResourceConfirm(),
					};
					break;
				}
				_CreateControl( configKind, setting, ref fHeight );
			}

			// Same condition as the volume skip rule, so these lookups find the three volume
			// sliders. If the two conditions drift apart, _GetControlInfo returns null here.
			if( App.Api.IsSafeMode() == false && Db.Api.IsDisableSound() == false)
			{
				ConfigSliderInfo info = null;
				info = _GetControlInfo( ConfigKind.BgmVolume ) as ConfigSliderInfo;
				info.slider.onDragFinished = new UIProgressBar.OnDragFinished( _Slider_OnDragFinished );
				info = _GetControlInfo( ConfigKind.SeVolume ) as ConfigSliderInfo;
				info.slider.onDragFinished = new UIProgressBar.OnDragFinished( _Slider_OnDragFinished );
				info = _GetControlInfo( ConfigKind.VoiceVolume ) as ConfigSliderInfo;
				info.slider.onDragFinished = new UIProgressBar.OnDragFinished( _Slider_OnDragFinished );
			}

			// The background height is set to half the children's bounds, rounded up, and then the
			// scrollbars are refreshed for the new content size.
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds( m_parentSprite.transform, m_parentSprite.transform );
			m_parentSprite.height = Mathf.CeilToInt(bounds.size.y * 0.5f);
			m_ConfigList.scrollView.UpdateScrollbars( true );
		}
	}

	/// <summary>
	/// Chooses the prefab by setting type, applies the setting, records the control under its kind
	/// and places it at fY. Checkboxes sit at x -350 and others at 0. Rows step down 200 units and
	/// separators 60; for example, rows start at 0, -200 and -400, and after a separator the next
	/// row sits at -460.
	/// </summary>
	private void _CreateControl( ConfigKind kind, BaseControlInfo.BaseSetting i, ref float fY )
	{
		float fX = 0;
		float fOffY = 200;

		BaseControlInfo controlInfo	= null;
		GameObject obj				= null;
		if( i is CheckBoxInfo.Setting )
		{
			CheckBoxInfo.Setting setting = i as CheckBoxInfo.Setting;
			obj = base.CreateControl( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_Checkbox, null, new GuiProduct.CreateControlInstanceArg( m_parentSprite.gameObject ) );
			controlInfo	= new CheckBoxInfo( obj );
			fX			= -350f;
		}
		else if( i is ComboBoxInfo.Setting )
		{
			ComboBoxInfo.Setting setting = i as ComboBoxInfo.Setting;
			obj = base.CreateControl( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_PopupList, null, new GuiProduct.CreateControlInstanceArg( m_parentSprite.gameObject ) );
			controlInfo	= new ComboBoxInfo( obj );
		}
		else if( i is ConfigSliderInfo.Setting )
		{
			ConfigSliderInfo.Setting setting = i as ConfigSliderInfo.Setting;
			GuiManager.ResidentResource resource = (setting.m_Kind == ConfigSliderInfo.Kind.Separator) ? GuiManager.ResidentResource.g_ConfigSliderSeparator : GuiManager.ResidentResource.g_ConfigSliderNoSeparator;
			obj = base.CreateControl( GuiManager.ResourcePack.ResidentPack, resource, null, new GuiProduct.CreateControlInstanceArg( m_parentSprite.gameObject ) );
			controlInfo	= new ConfigSliderInfo( obj );
		}
		else if( i is ToggleButtonInfo.Setting )
		{
			ToggleButtonInfo.Setting setting = i as ToggleButtonInfo.Setting;
			obj = base.CreateControl( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_ConfigToggleButton, null, new GuiProduct.CreateControlInstanceArg( m_parentSprite.gameObject ) );
			controlInfo	= new ToggleButtonInfo( obj );
		}
		else if( i is ConfigButtonInfo.Setting )
		{
			ConfigButtonInfo.Setting setting = i as ConfigButtonInfo.Setting;
			obj = base.CreateControl( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_ConfigGraphicButton, null, new GuiProduct.CreateControlInstanceArg( m_parentSprite.gameObject ) );
			controlInfo	= new ConfigButtonInfo( obj );
		}
		else if( i is ConfigSeparatorInfo.Setting )
		{
			ConfigSeparatorInfo.Setting setting = i as ConfigSeparatorInfo.Setting;
			obj = base.CreateControl( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_ConfigTitleLabel, null, new GuiProduct.CreateControlInstanceArg( m_parentSprite.gameObject ) );
			controlInfo	= new ConfigSeparatorInfo( obj );
			fOffY = 60;
		}
		i.Apply( controlInfo );

		// Dictionary.Add throws on a duplicate key; each kind is created once per build.
		m_ConfigListInfo.Add( kind, controlInfo );

		obj.transform.localPosition	= new Vector3( fX, fY, 0 );
		fY		   -= fOffY;
	}

	private string _GetGraphicsStr()
	{
		// Text id for the Graphics button label, chosen by the stored resource quality flag.
		return Db.Api.GetResourceQuality() ? "$config_011_01" : "$config_011_02";
	}

	/// <summary>
	/// Shared by the three volume sliders, so the cursor sound plays when a drag ends rather than
	/// on every value change.
	/// </summary>
	private void _Slider_OnDragFinished()
	{
		Api.PlaySE( Constants.SoundEffectKind.system_se_cursor_01, false );
	}

	private void _WaitSelectConfig()
	{
	}

	private BaseControlInfo _GetControlInfo( ConfigKind kind )
	{
		// Returns null for kinds that were skipped at build time.
		m_ConfigListInfo.TryGetValue( kind, out BaseControlInfo info );
		return info;
	}

	private void __OnChangeMainMenuPos()
	{
		Util.ConsoleLog("__OnChangeMainMenuPos()");
		// The change is ignored while the Android back key is returning to home.
		if( GuiManager.Instance.IsAndroidBackKeyToHome() == true )
		{
			Util.ConsoleLog("__OnChangeMainMenuPos() return");
			return;
		}

		ToggleButtonInfo info	= _GetControlInfo( ConfigKind.MainMenuLeft ) as ToggleButtonInfo;
		// GuiManager and the stored setting both take the new toggle value, then a save is queued.
		GuiManager.Instance.IsMainMenuLeft	= info.GetToggle();
		Db.Api.SetMainMenuSwitch( info.GetToggle() );
		_SaveConfig();
	}
	private void __OnChangePresentBoxAutoDelete()
	{
		Util.ConsoleLog("__OnChangePresentBoxAutoDelete()");
		CheckBoxInfo info = _GetControlInfo( ConfigKind.PresentBoxAutoDelete ) as CheckBoxInfo;
		// Checkbox handlers read the toggle, store it and queue a save.
		bool check = info.toggle.value;
		Db.Api.SetAutoMailDelete( check );
		_SaveConfig();
	}
	private void __OnChangeCheckRare()
	{
		Util.ConsoleLog("__OnChangeCheckRare()");
		CheckBoxInfo info = _GetControlInfo( ConfigKind.CheckRare ) as CheckBoxInfo;
		bool check = info.toggle.value;
		Db.Api.SetRareCardConfirm( check );
		_SaveConfig();
	}
	private void __OnChangeDisableSound()
	{
		// Ignored outside WaitSelect. Otherwise a notice box, chosen by the new value, is opened
		// and waited on in WaitMsg.
		if( m_Status != Status.WaitSelect )
		{
			return;
		}
		Util.ConsoleLog("__OnChangeDisableSound()");

		CheckBoxInfo info = _GetControlInfo( ConfigKind.DisableSound ) as CheckBoxInfo;
		bool check = info.toggle.value;
		Db.Api.SetDisableSoundDb( check );
		_SaveConfig();
		m_MsgHandle = Api.CreateMessageBox( new GuiMessageBox.Param( GuiMessageBox.Buttons.OK, "$config_023_01", Db.Api.IsDisableSoundDb() ? "$config_023_02" : "$config_023_03", GuiMessageBox.Skin.Default, Constants.SortId.MessageBox, true ) );
		m_Status = Status.WaitMsg;
	}
	private void __OnChangeHideHandKerchief()
	{
		Util.ConsoleLog("__OnChangeHideHandKerchief()");
		CheckBoxInfo info = _GetControlInfo( ConfigKind.HideHandKerchief ) as CheckBoxInfo;
		bool check = info.toggle.value;
		Db.Api.SetHideHandKerchief( check );
		_SaveConfig();
	}
	private void __OnChangeDisableCompDirection()
	{
		Util.ConsoleLog("__OnChangeDisableCompDirection()");
		CheckBoxInfo info = _GetControlInfo( ConfigKind.DisableCompDirection ) as CheckBoxInfo;
		bool check = info.toggle.value;
		Db.Api.SetDisableCompDirection( check );
		_SaveConfig();
	}
	private void __OnChangeReceiveNotice()
	{
		Util.ConsoleLog("__OnChangeReceiveNotice()");
		CheckBoxInfo info = _GetControlInfo( ConfigKind.ReceiveNotice ) as CheckBoxInfo;
		bool check = info.toggle.value;
		Db.Api.SetEnableMessage( check );
		_SaveConfig();
	}
	private void __OnClickGraphics()
	{
		Util.ConsoleLog("__OnClickGraphics()");
		ConfigButtonInfo info = _GetControlInfo( ConfigKind.Graphics ) as ConfigButtonInfo;
		// The button is disabled and the confirm flag stored before the notice box opens, so it
		// cannot be pressed again.
		Util.SetButtonEnable( info.ButtonObj, false );
		Db.Api.SetResourceConfirm( true );
		_SaveConfig();
		m_MsgHandle = Api.CreateMessageBox( new GuiMessageBox.Param( GuiMessageBox.Buttons.OK, "$config_011_04", "$config_011_05", GuiMessageBox.Skin.Default, Constants.SortId.MessageBox, true ) );
		m_Status	= Status.WaitMsg;
	}

	private void __OnChangeBgmVolume()
	{
		ConfigSliderInfo info = _GetControlInfo( ConfigKind.BgmVolume ) as ConfigSliderInfo;
		// The value is stored and applied to playback at once. No save is queued here; the Config
		// hide path saves through _OnHideConfig.
		Db.Api.SetBgmVolume( info.Value );
		Sound.Api.SetBgmVolume( info.Value );
	}
	private void __OnChangeSeVolume()
	{
		ConfigSliderInfo info = _GetControlInfo( ConfigKind.SeVolume ) as ConfigSliderInfo;
		Db.Api.SetSeVolume( info.Value );
		Sound.Api.SetSeVolume( info.Value );
	}
	private void __OnChangeVoiceVolume()
	{
		ConfigSliderInfo info = _GetControlInfo( ConfigKind.VoiceVolume ) as ConfigSliderInfo;
		Db.Api.SetVoiceVolume( info.Value );
		Sound.Api.SetVoiceVolume( info.Value );
	}
	private void __OnChangeResolution()
	{
		ConfigSliderInfo info = _GetControlInfo( ConfigKind.Resolution ) as ConfigSliderInfo;
		float f = info.Value;
		// Slider position back to scale: 0 gives 0.5, 1 gives 1, and the middle gives 0.75. The
		// cursor sound plays only when the scale actually changes.
		if( f == 0 )
		{
			f = 0.5f;
		}
		else if( f == 1 )
		{
			f = 1;
		}
		else
		{
			f = 0.75f;
		}
		if( Db.Api.GetResoScale() != f )
		{
			Api.PlaySE( Constants.SoundEffectKind.system_se_cursor_01, false );
		}

		Db.Api.SetResoScale( f );
		_SaveConfig();
		// The value label shows one of three text ids chosen by the scale.
		Util.SetText(info.LabelValue, Util.GetGuiText( f == 1 ? "$config_014c" : (f == 0.75f ? "$config_014b" : "$config_014a" ) ) );
		Util.ConsoleLog("__OnChangeResolution() " + f);
	}
	private void __OnChangeFrameRate()
	{
		ConfigSliderInfo info = _GetControlInfo( ConfigKind.FrameRate ) as ConfigSliderInfo;
		float f = info.Value;
		// The sound plays only on a real change. The label maps 1 and 0 to the end texts and any
		// other value to the middle text.
		if( Db.Api.GettEcologySlider() != f )
		{
			Api.PlaySE( Constants.SoundEffectKind.system_se_cursor_01, false );
		}
		Db.Api.SetEcologySlider( f );
		_SaveConfig();
		Util.SetText(info.LabelValue, Util.GetGuiText( f == 1 ? "$config_013c" : (f == 0 ? "$config_013a" : "$config_013b" ) ) );
		Util.ConsoleLog("__OnChangeFrameRate() " + f);
	}
	private void __OnChangeDifficulty()
	{
		ConfigSliderInfo info = _GetControlInfo( ConfigKind.Difficulty ) as ConfigSliderInfo;
		// For example, max 3 and value 0.5 give ceil(1.0) = 1. The state pool is refreshed after
		// the level is stored.
		int level = Mathf.CeilToInt( info.Value * ( Db.Api.GetStoryLevelMax() - 1 ) );
		if( Db.Api.GetStoryLevel() != level )
		{
			Api.PlaySE( Constants.SoundEffectKind.system_se_cursor_01, false );
		}
		Db.Api.SetStoryLevel( level );
		_SaveConfig();
		Api.RefreshStatePool();
		Util.SetText(info.LabelValue, Util.GetGuiText( level == 0 ? "$config_016a" : (level == 1 ? "$config_016b" : "$config_016c" ) ) );
		Util.ConsoleLog("__OnChangeDifficulty() " + level);
	}

	private void __OnChangeTextLang()
	{
		// Ignored outside WaitSelect. idx indexes GetLangList in the same order used to fill the
		// combo box; choosing the current language does nothing.
		if( m_Status != Status.WaitSelect )
		{
			return;
		}

		ComboBoxInfo boxInfo	= _GetControlInfo( ConfigKind.TextLang ) as ComboBoxInfo;
		int idx	= boxInfo.popupList.GuiSelectIndex;

		List<Network.NetworkManager.LanguageInfo> langList	= App.Api.GetLangList();
		Util.ConsoleLog("__OnChangeTextLang() idx: " + idx);
		if( Db.Api.GetSelectLang() == langList[idx].omit )
		{
			return;
		}
		Db.Api.SetSelectLang( langList[idx].omit );
		_SaveConfig();


		// After a real change, a notice box opens and is waited on in WaitMsg.
		m_MsgHandle = Api.CreateMessageBox( new GuiMessageBox.Param( GuiMessageBox.Buttons.OK, "$config_020", "$config_021", GuiMessageBox.Skin.Default, Constants.SortId.MessageBox, true ) );
		m_Status = Status.WaitMsg;
	}

	private void __OnChangeVoiceLang()
	{
		// Same flow as the text language, using the voice list and the voice setting.
		if( m_Status != Status.WaitSelect )
		{
			return;
		}

		ComboBoxInfo boxInfo	= _GetControlInfo( ConfigKind.VoiceLang ) as ComboBoxInfo;
		int idx	= boxInfo.popupList.GuiSelectIndex;

		List<Network.NetworkManager.LanguageInfo> langList	= App.Api.GetVoiceList();
		Util.ConsoleLog("__OnChangeVoiceLang() idx: " + idx);
		if( Db.Api.GetSelectVoice() == langList[idx].omit )
		{
			return;
		}
		Db.Api.SetSelectVoice( langList[idx].omit );
		_SaveConfig();


		m_MsgHandle = Api.CreateMessageBox( new GuiMessageBox.Param( GuiMessageBox.Buttons.OK, "$config_019", "$config_021", GuiMessageBox.Skin.Default, Constants.SortId.MessageBox, true ) );
		m_Status = Status.WaitMsg;
	}

	/// <summary>
	/// Runs from OnHide so settings are saved even if no change handler saved them.
	/// </summary>
	private void _OnHideConfig()
	{
		_SaveConfig();
	}
	private void _OnFinishConfig()
	{
		// Runs after the hide animation. The task id it may set is waited on in WaitUpdateCommand
		// before the menu ends.
		if( Db.Api.IsDirtyMessage() )
		{
			m_TaskId = Network.Api.execRemoteNotification();
		}
	}
	private void _SaveConfig()
	{
		// Queues the client save as an async command rather than saving at once; the task id is
		// not kept.
		App.Api.AddAsyncCommand( new App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Db.DbManager.execClientSaveData2), false );
	}
}
