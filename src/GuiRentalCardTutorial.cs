/*
 * Runs the rental-card tutorial as a per-frame state machine. OnUpdateProduct either polls for an
 * outside condition and then builds the next prompt, or sits in WaitSelect and does nothing. The
 * click callbacks registered through TutorialUtil are what move the machine out of WaitSelect:
 * each hides the current prompt and sets the next status. GuiManager.Instance.tutorialKind is set
 * to RentalCard on the first update and reset to None only in Finish. The GuiProfileMenu captured
 * in WaitShowMenu is reused by the later card-selection states.
 */
using System;
using UnityEngine;
using Ixrelin.Gui;
public class GuiRentalCardTutorial : GuiProduct {
	//------------------------------------------------------------------------------
	// Enum
	//------------------------------------------------------------------------------
	enum Status {
		Init,
		WaitSelect,
		ShowTitle,
		WaitShowTitle,
		WaitTitleHide,
		WaitShowMenu,
		WaitShowSelectCard,
		WaitHideSelectCard,
		WaitFieldIdle,
		WaitFinish,
		Finish,
		End
	}

	//------------------------------------------------------------------------------
	// Constants
	//------------------------------------------------------------------------------
	const int TUTORIAL_RESOURCE_ID = 8014;

	//------------------------------------------------------------------------------
	// Private Member variable.
	//------------------------------------------------------------------------------
	Status m_Status = Status.Init;
	/// <summary>
	/// Captured in WaitShowMenu. WaitShowSelectCard and WaitHideSelectCard dereference it without a
	/// null check, so they must only be reached after that state.
	/// </summary>
	GuiProfileMenu m_RefCmp = null;
	TutorialUtil m_TutorialUtil;
	TutorialUtil.TitleMessage m_TitleMsg;
	TutorialUtil.MessageBox m_MsgObj;
	TutorialUtil.HighLightFrame m_HighLightFrame;
	TutorialUtil.FingerCursor m_FingerCursor;
	TutorialUtil.ImageMessageBox m_ImageMsgBox;

	//------------------------------------------------------------------------------
	// Unity API.
	//------------------------------------------------------------------------------
	public override void Init( Api.CreateInstanceArg arg ) {
		base.Init( arg );
	}

	protected override void OnStartProduct() {
		m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}

	protected override void OnDestroyProduct() {
		base.OnDestroyProduct();
	}

	protected override void OnUpdateProduct() {
		base.OnUpdateProduct();
		switch( m_Status ) {
		case Status.Init:
			// Global flag held for the tutorial's whole run and cleared again only in Finish.
			GuiManager.Instance.tutorialKind = Constants.TutorialKind.RentalCard;
			m_TutorialUtil = TutorialUtil.Create( gameObject, "__TutorialUtil" );
			// WaitShowTitle waits for IsLoadResource before any prompt uses these atlases. The
			// TUTORIAL_RESOURCE_ID atlas backs the first image box and the 8016 atlas backs the
			// closing one.
			m_TutorialUtil.LoadResource( TUTORIAL_RESOURCE_ID );
			m_TutorialUtil.LoadResource( 8016 );
			m_Status = Status.ShowTitle;
			break;
		case Status.WaitFinish:
			// Stays here while any GuiProfileMenu product still exists, so teardown starts only
			// once that menu is gone.
			if( GuiManager.Instance.GetProduct<GuiProfileMenu>() != null ) {
				break;
			}
			m_Status = Status.Finish;
			break;
		
		case Status.Finish:
			// The click list and screen collision are cleared before Destroy, which releases the
			// input hooks installed during the tutorial.
			m_TutorialUtil.SetClickObjList( (GameObject)null, null );
			m_TutorialUtil.SetEnableScreenCollision( false );
			m_TutorialUtil.Destroy();
			GuiManager.Instance.tutorialKind = Constants.TutorialKind.None;

			// m_BaseStatus and m_bHideDestroy hand teardown to the base class. End matches no
			// case, so this switch does nothing from then on.
			m_BaseStatus = BaseStatus.HideLoop;
			m_bHideDestroy = true;
			m_Status = Status.End;
			break;
		case Status.ShowTitle:
			m_TitleMsg = m_TutorialUtil.CreateTitleMessage( "$tuto_04_001", "$tuto_01_000" );
			m_Status = Status.WaitShowTitle;
			break;
		case Status.WaitShowTitle:
			// Two things must be done before this step is released: the title has reached its show
			// loop, and all resources have loaded. Whichever finishes last releases it.
			if( m_TitleMsg.IsShowLoop == false ) {
				break;
			}
			if( m_TutorialUtil.IsLoadResource() == false ) {
				break;
			}
			m_TutorialUtil.HideObjs();
			m_Status = Status.WaitTitleHide;
			break;
		case Status.WaitTitleHide:
			if( m_TitleMsg.IsHideLoop == false ) {
				break;
			}
			// From here the tutorial idles in WaitSelect until a screen click runs
			// __OnClickMsg_01, which starts the Social tab prompt.
			m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_01 );
			m_ImageMsgBox = m_TutorialUtil.CreateImageMessageBox( m_TutorialUtil.GetAtlas(TUTORIAL_RESOURCE_ID) );
			m_ImageMsgBox.SetImageWidth( 700 );
			m_ImageMsgBox.Set( "", "$tuto_04_002", null, GuiLayoutControl.Anchor.None, false );
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitShowMenu:
			var refCmp = GuiManager.Instance.GetProduct<GuiProfileMenu>();
			// Polls until the profile menu exists and has reached its own WaitSelect; only then is
			// its rental-card collider used.
			if( refCmp == null || refCmp.status != GuiProfileMenu.Status.WaitSelect ) {
				break;
			}

			// カードよく見る作業
			m_RefCmp = refCmp;
			BoxCollider bc = m_RefCmp.TutorialRentalCardCol;
			m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_04_005", bc );
			m_MsgObj.AddFitOffset( bc, 0, -1, 0, -32 );
			m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame( bc );
			m_FingerCursor = m_TutorialUtil.CreateFingerCursor( bc.gameObject, null );
			// A click on the highlighted collider runs __OnClickMsg_02, which re-enables screen
			// collision and moves on to WaitShowSelectCard.
			m_TutorialUtil.SetClickObjList( bc.gameObject, __OnClickMsg_02 );
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitShowSelectCard:
			if( m_RefCmp.status != GuiProfileMenu.Status.WaitSelectCard ) {
				break;
			}
			m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_04_006", GuiLayoutControl.Anchor.Top, true );
			m_MsgObj.AddWindowScaleOffset( 0, 0.5f );
			// The tutorial stops catching screen taps here. Progress now comes from the profile
			// menu firing TutorialSelectCardEvent.
			m_TutorialUtil.SetEnableScreenCollision( false );
			m_RefCmp.TutorialSelectCard = true;
			// The list is cleared first so exactly one entry, 8, is present. The same list, as an
			// array, also drives the highlight frame below.
			m_RefCmp.TutorialSelectCardList.Clear();
			m_RefCmp.TutorialSelectCardList.Add( 8 );
			m_RefCmp.TutorialSelectCardEvent = new EventDelegate( __OnClickSelectCard );
			m_TutorialUtil.CreateSelectCard( false );
			m_TutorialUtil.CreateSelectCardHighLightFrame( m_RefCmp.TutorialSelectCardList.ToArray(), false );
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitHideSelectCard:
			// Waits for the profile menu to leave card selection and return to its WaitSelect
			// before pointing back at the rental card.
			if( m_RefCmp.status != GuiProfileMenu.Status.WaitSelect ) {
				break;
			}
			BoxCollider bc1 = m_RefCmp.TutorialRentalCardCol;
			m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame( bc1 );
			m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_04_007", GuiLayoutControl.Anchor.Top, true );
			m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_03 );
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitFieldIdle:
			// Both conditions must hold: the main menu is in WaitTabSelect and its tab buttons
			// have reached their show loop.
			if( GuiManager.Instance.mainMenu.status != GuiMainMenu.Status.WaitTabSelect
					|| GuiManager.Instance.mainMenu.IsTabButtonShowLoop == false ) {
				break;
			}
			Api.PlaySE( Constants.SoundEffectKind.system_se_tutorial_end );
			m_ImageMsgBox = m_TutorialUtil.CreateImageMessageBox( m_TutorialUtil.GetAtlas(8016) );
			m_ImageMsgBox.SetImageWidth( 700 );
			m_ImageMsgBox.Set( "", "$tuto_04_009", null, GuiLayoutControl.Anchor.None, false );
			m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_End );
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitSelect:
			break;
		}
	}

	protected override void OnHide() {
		base.OnHide();
	}

	void __OnClickTitle() {
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickTitle()":"");
		m_TutorialUtil.HideObjs();
		m_Status = Status.WaitTitleHide;
	}

	/// <summary>
	/// Each click callback follows the same pattern. It hides the current prompt objects, creates
	/// the next prompt with its callback, and leaves the update in WaitSelect until that callback
	/// fires.
	/// </summary>
	void __OnClickMsg_01() {
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickMsg_01()":"");
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Social, "$tuto_04_003", __OnClickTab );
		m_Status = Status.WaitSelect;
	}

	void __OnClickTab() {
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickTab()":"");
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.CreateTabItemClick( GuiMainMenu.TabKind.Social, GuiManager.MenuMode.Profile, "$tuto_04_004", __OnClickProfile );
		m_Status = Status.WaitSelect;
	}

	/// <summary>
	/// Screen collision is turned back on before WaitShowMenu, which then polls for the
	/// GuiProfileMenu.
	/// </summary>
	void __OnClickProfile() {
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickProfile()":"");
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.SetEnableScreenCollision( true );
		m_Status = Status.WaitShowMenu;
	}

	void __OnClickMsg_02() {
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickMsg_02()":"");
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.SetEnableScreenCollision( true );
		m_Status = Status.WaitShowSelectCard;
	}

	void __OnClickSelectCard() {
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickSelectCard()":"");
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.SetEnableScreenCollision( true );
		m_Status = Status.WaitHideSelectCard;
	}

	void __OnClickMsg_03() {
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickMsg_03()":"");
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Home, "$tuto_04_008", __OnClickHomeButton );
		m_Status = Status.WaitSelect;
	}

	/// <summary>
	/// Blocks screen clicks and hands control to WaitFieldIdle, which waits for the main menu to
	/// settle before the closing message appears.
	/// </summary>
	void __OnClickHomeButton() {
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickHomeButton()":"");
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.SetScreenClickBlock();
		m_Status = Status.WaitFieldIdle;
	}

	void __OnClickMsg_End() {
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickHomeButton()":"");
		m_TutorialUtil.HideObjs();
		// After SetUpFinish, WaitFinish holds until no GuiProfileMenu remains, and then Finish
		// tears everything down.
		m_TutorialUtil.SetUpFinish();
		m_Status = Status.WaitFinish;
	}
}
