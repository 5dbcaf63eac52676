/*
 * Runs a gacha (scratch) tutorial as a state machine that OnUpdateProduct advances once per frame.
 * Each waiting state polls another GUI product (the title message, scratch menu, message box or
 * card detail) and returns early until it is ready. It then builds the next overlay (highlight
 * frame, finger cursor, message box or tab prompt) through a TutorialUtil and parks in WaitSelect.
 * Click and drag callbacks hide the current overlays and set the next waiting state, so control
 * passes back and forth between the update loop and those callbacks. Finish tears everything down
 * and hides and destroys this product.
 */
using UnityEngine;
using Ixrelin.Gui;

//-----------------------------------------------
//-----------------------------------------------
public class GuiGachaTutorial : GuiProduct
{

	/// <summary>
	/// WaitSelect and End have no case in the update switch, so the machine idles in them until a
	/// callback assigns a new state.
	/// </summary>
	private enum Status
	{
		Init,
		WaitSelect,

		ShowTitle,
		WaitShowTitle,
		WaitTitleHide,

		WaitScratchMenuShow,
		WaitScratchAsk,
		WaitScratchResult,
		WaitScratchSlide,
		WaitScratchReturn,
		
		// 各終了処理.
		Finish,
		End
	}

	/// <summary>
	/// Starting at Init makes the first update create the TutorialUtil before any other state runs.
	/// </summary>
	private Status m_Status = Status.Init;
	/// <summary>
	/// Owns every overlay and input hook. It is created in the Init state and destroyed in Finish,
	/// so callbacks must only fire between those two states.
	/// </summary>
	private TutorialUtil m_TutorialUtil;
	private TutorialUtil.TitleMessage m_TitleMsg;
	private TutorialUtil.MessageBox m_MsgObj;
	private TutorialUtil.HighLightFrame m_HighLightFrame;
	private TutorialUtil.FingerCursor m_FingerCursor;
	private TutorialUtil.ImageMessageBox m_ImageMsgBox;

	/// <summary>
	/// Used both to load the resource in the Init state and to fetch the atlas for the image
	/// message box, so the two uses must stay the same id.
	/// </summary>
	private const int TUTORIAL_RESOURCE_ID = 8012;

	//-----------------------------------------------
	//-----------------------------------------------
	public GuiGachaTutorial()
	{
	}

	//-----------------------------------------------
	//-----------------------------------------------
	public override void Init( Api.CreateInstanceArg arg )
	{
		base.Init( arg );
	}

	//-----------------------------------------------
	//-----------------------------------------------
	protected override void OnStartProduct()
	{
		// The flag is set before the base call so that base.OnStartProduct already sees it as
		// true.
		m_bIsSkipShowAction = true;

		base.OnStartProduct();
	}

	//-----------------------------------------------
	//-----------------------------------------------
	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
	}

	//-----------------------------------------------
	//-----------------------------------------------
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch ( m_Status ) {
			case Status.Init:
			GuiManager.Instance.tutorialKind = Constants.TutorialKind.CardDeck;
			m_TutorialUtil = TutorialUtil.Create( gameObject, "__TutorialUtil" );
			// Loading may finish later: WaitShowTitle checks IsLoadResource before moving on, so
			// nothing here waits for it.
			m_TutorialUtil.LoadResource( TUTORIAL_RESOURCE_ID );
			m_Status = Status.ShowTitle;
			break;

			case Status.Finish:
			// Clears the click target and screen collision before Destroy so no tutorial input
			// routing is left behind. HideLoop with m_bHideDestroy then hides this product and
			// destroys it. End has no case, so later updates do nothing.
			m_TutorialUtil.SetClickObjList( (GameObject)null, null );
			m_TutorialUtil.SetEnableScreenCollision( false );
			m_TutorialUtil.Destroy();
			GuiManager.Instance.tutorialKind = Constants.TutorialKind.None;
			m_BaseStatus = BaseStatus.HideLoop;
			m_bHideDestroy = true;
			m_Status = Status.End;
			break;

			case Status.ShowTitle:
			m_TitleMsg = m_TutorialUtil.CreateTitleMessage( "$tuto_20_001", "$tuto_01_000" );
			m_Status = Status.WaitShowTitle;
			break;

			case Status.WaitShowTitle:
			// Both the title's show loop and the resource load must be done. Either check failing
			// returns, and the check is retried next frame, so the title stays up until resources
			// are ready.
			if ( !m_TitleMsg.IsShowLoop ) {
				return;
			}
			if ( !m_TutorialUtil.IsLoadResource() ) {
				return;
			}
			// HideObjs starts hiding the title, and WaitTitleHide waits for its hide loop before
			// showing the first message.
			m_TutorialUtil.HideObjs();
			m_Status = Status.WaitTitleHide;
			break;

			case Status.WaitTitleHide:
			if ( !m_TitleMsg.IsHideLoop ) {
				return;
			}
			// From now on a tap anywhere on screen calls __OnClickMsg_01, which replaces this
			// image message with the shop tab prompt.
			m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_01 );

			// メッセージボックスを出す
			m_ImageMsgBox = m_TutorialUtil.CreateImageMessageBox( m_TutorialUtil.GetAtlas( TUTORIAL_RESOURCE_ID ) );
			// Width is applied before Set fills the box; the title argument is an empty string, so
			// only the body text appears.
			m_ImageMsgBox.SetImageWidth( 700 );
			m_ImageMsgBox.Set( string.Empty, "$tuto_20_002", null, GuiLayoutControl.Anchor.None );

			m_Status = Status.WaitSelect;
			break;

			case Status.WaitScratchMenuShow:
			// Polls until the scratch menu product exists and reports it is shown for the
			// tutorial. Until then the return keeps this state.
			GuiScratchMenu scrachMenu = GuiManager.Instance.GetProduct<GuiScratchMenu>();
			if ( scrachMenu == null ) {
				return;
			}
			if ( !scrachMenu.IsShowForTutorial() ) {
				return;
			}
			GameObject btnObj = scrachMenu.GetNormalButtonObject();
			// If the normal button or its BoxCollider is missing, the state is left unchanged and
			// the whole lookup repeats next frame.
			if ( btnObj != null ) {
				BoxCollider col = btnObj.GetComponent<BoxCollider>();
				if ( col != null ) {
					m_TutorialUtil.SetClickObjList( btnObj, __OnClickNormalGacha );
					m_MsgObj = m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_20_005", GuiLayoutControl.Anchor.BottomRight );
					m_MsgObj.AddScreenScaleOffset( -0.2f, 0.9f );
					m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame( col );
					// The highlight is moved left by 0.25 screen and stretched to 1.2 times its
					// width (height unchanged) so it frames the button area more loosely.
					m_HighLightFrame.AddScreenPos( -0.25f, 0f );
					m_HighLightFrame.AddSizeScale( new Vector2( 1.2f, 1f ) );
					m_TutorialUtil.CreateFingerCursor( btnObj , TutorialUtil.GetOffsetLeftRightScreenScale( 0, 0.03f ) );
					m_Status = Status.WaitSelect;
				}
			}
			break;

			case Status.WaitScratchAsk:
			// Waits for the confirmation message box opened by the normal gacha button to reach
			// its show loop before hooking its first button.
			GuiMessageBox msgBox = GuiManager.Instance.GetProduct<GuiMessageBox>();
			if ( msgBox == null ) {
				return;
			}
			if ( msgBox.IsShowLoop == false ) {
				return;
			}
			// The button is found by child names "__Button_0" then "Button". If either lookup
			// fails the state stays and retries next frame.
			GuiProduct btnProduct = Util.GetComponent<GuiProduct>( msgBox.gameObject, "__Button_0", true );
			if ( btnProduct != null ) {
				UIButton btn = Util.GetComponent<UIButton>( btnProduct.gameObject, "Button", true );
				if ( btn != null ) {
					BoxCollider col = btn.gameObject.GetComponent<BoxCollider>();
					m_TutorialUtil.SetClickObjList( btn.gameObject, __OnClickSendCommand );
					TutorialUtil.MessageBox msgObj = m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_20_006", col );
					msgObj.AddWindowOffset( 100, 120 );
					UIPanel panel = msgObj.m_Obj.AddComponent<UIPanel>();
					// Depth is the message box panel depth plus 10 so the tutorial text draws
					// above the confirmation box it points at.
					panel.depth = GuiManager.Instance.GetPanelDepth( Constants.PanelKind.MessageBox ) + 10;
					m_TutorialUtil.CreateHighLightFrame( col );
					m_TutorialUtil.CreateFingerCursor( btn.gameObject , TutorialUtil.GetOffsetLeftRightScreenScale( -0.2f, -0.01f ) );
					m_Status = Status.WaitSelect;
				}
			}
			break;

			case Status.WaitScratchResult:
			// After the draw is sent, two outcomes are handled: the scratch menu shown again leads
			// to the exit prompts, and the card detail shown leads to the swipe lesson. Anything
			// else returns and retries.
			GuiScratchMenu scratchMenu = GuiManager.Instance.GetProduct<GuiScratchMenu>();
			if ( scratchMenu == null ) {
				return;
			}
			if ( scratchMenu.IsShowForTutorial() ) {
				// On ServiceType1 (the JP area) the player is sent straight home; otherwise the
				// shop tab steps come first.
				if ( Ixrelin.App.Api.GetService() == Ixrelin.App.Api.ServiceType.ServiceType1 ) {
					m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Home, "$tuto_20_007", __OnClickHome );
				} else {
					m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Shop, "$tuto_20_011", __OnClicShopTab2 );
				}
				m_Status = Status.WaitSelect;
				return;
			} else if ( scratchMenu.IsDetailForTutorial() ) {
				// The same swipe cursor setup is repeated in __OnSlideCardDetail, so changes to
				// offsets or tween must be made in both places.
				TutorialUtil.FingerCursor fingerCursor = m_TutorialUtil.CreateFingerCursor( GuiManager.Instance.cardDetail.TutorialCollisionMask.gameObject , TutorialUtil.GetOffsetLeftRightScreenScale( 0.1f, -0.55f ) );
				UIPanel panel = fingerCursor.m_Obj.AddComponent<UIPanel>();
				panel.depth = GuiManager.Instance.GetPanelDepth( Constants.PanelKind.MessageBox ) + 10;
				// The cursor's default tweens are removed and replaced by one TweenPosition that
				// moves it 200 units left over 1 second, looping, to act as a swipe hint.
				Util.RemoveComponent<TweenPosition>( fingerCursor.m_Obj, true );
				Util.RemoveComponent<TweenAlpha>( fingerCursor.m_Obj, true );
				TweenPosition tp = TweenPosition.Begin( fingerCursor.m_Obj, 1f, fingerCursor.m_Obj.transform.localPosition + new Vector3( -200, 0, 0 ) );
				tp.style = UITweener.Style.Loop;
				tp.m_GuiAction = Constants.Action.ShowLoop;
				// tweenGroup is set to the integer value of the same ShowLoop action assigned just
				// above.
				tp.tweenGroup = (int)tp.m_GuiAction;
				TutorialUtil.MessageBox msgObj = m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_20_008", GuiManager.Instance.cardDetail.TutorialCollisionMask );
				msgObj.AddScreenScaleOffset( 0, -0.3f );
				// Every page drag on the card detail now calls __OnSlideCardDetail, which picks
				// the next prompt from the page index.
				GuiManager.Instance.cardDetail.TutorialPageDragEvent = new EventDelegate( __OnSlideCardDetail );
				m_Status = Status.WaitSelect;
			} else {
				return;
			}
			break;

			case Status.WaitScratchSlide:
			// Reached after the third card page. It waits until the detail view is confirmed and
			// then asks for the back button, whose click goes to __OnClickBackButton.
			GuiScratchMenu scratchMenu2 = GuiManager.Instance.GetProduct<GuiScratchMenu>();
			if ( scratchMenu2 == null ) {
				return;
			}
			if ( scratchMenu2.IsDetailForTutorial() ) {
				m_TutorialUtil.CreateBackButtonClick( "$tuto_20_009", __OnClickBackButton );
				m_Status = Status.WaitSelect;
			} else {
				return;
			}
			break;

			case Status.WaitScratchReturn:
			// After leaving the detail, waits for the scratch menu to be shown again and then
			// offers the same region-dependent exit prompt as WaitScratchResult.
			GuiScratchMenu scratchMenu3 = GuiManager.Instance.GetProduct<GuiScratchMenu>();
			if ( scratchMenu3 == null ) {
				return;
			}
			if ( scratchMenu3.IsShowForTutorial() ) {
				if ( Ixrelin.App.Api.GetService() == Ixrelin.App.Api.ServiceType.ServiceType1 ) {
					m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Home, "$tuto_20_007", __OnClickHome );
				} else {
					m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Shop, "$tuto_20_011", __OnClicShopTab2 );
				}
				m_Status = Status.WaitSelect;
			} else {
				return;
			}
			break;
		}
	}

	//-----------------------------------------------
	//-----------------------------------------------
	protected override void OnHide()
	{
		base.OnHide();
	}

	//-----------------------------------------------
	//-----------------------------------------------
	// タイトルだけ、タップ受け付け中
	private void __OnClickTitle()
	{
		// Hides the title overlays and returns to WaitTitleHide, whose hide-loop check then
		// decides when the first message appears.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickTitle()" : string.Empty );

		m_TutorialUtil.HideObjs();
		
		m_Status = Status.WaitTitleHide;
	}

	//-----------------------------------------------
	//-----------------------------------------------
	private void __OnClickMsg_01()
	{
		// Replaces the first image message with a prompt on the shop tab; clicking that tab calls
		// __OnClicShopTab.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickMsg_01()" : string.Empty );

		m_TutorialUtil.HideObjs();
		m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Shop, "$tuto_20_003", __OnClicShopTab );
		m_Status = Status.WaitSelect;
	}

	//-----------------------------------------------
	//-----------------------------------------------
	private void __OnClicShopTab2()
	{
		// Reached only from the non-ServiceType1 exit prompt. It highlights the shop's RePurchase
		// item, and a screen tap moves on to __OnClickMsg_02.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClicShopTab2()" : string.Empty );

		m_TutorialUtil.HideObjs();
		m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_02 );
		BoxCollider col = m_TutorialUtil.GetTabItemCol( GuiMainMenu.TabKind.Shop, GuiManager.MenuMode.RePurchase );
		m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame( col  );
		m_MsgObj = m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_20_012", GuiLayoutControl.Anchor.Bottom, true );
		m_MsgObj.AddScreenScaleOffset( 0, -0.35f );

		m_Status = Status.WaitSelect;
	}

	//-----------------------------------------------
	//-----------------------------------------------
	private void __OnClickMsg_02()
	{
		// Second shop explanation step: highlights the BuyItem entry with a message raised 0.25
		// screen, and the next screen tap calls __OnClickMsg_03.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClicShopTab2()" : string.Empty );

		m_TutorialUtil.HideObjs();
		m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_03 );
		BoxCollider col = m_TutorialUtil.GetTabItemCol( GuiMainMenu.TabKind.Shop, GuiManager.MenuMode.BuyItem );
		m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame( col  );
		m_MsgObj = m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_20_014", GuiLayoutControl.Anchor.Bottom, true );
		m_MsgObj.AddScreenScaleOffset( 0, -0.25f );

		m_Status = Status.WaitSelect;
	}

	//-----------------------------------------------
	//-----------------------------------------------
	private void __OnClickMsg_03()
	{
		// Ends the shop explanation with the home tab prompt. Its click reaches __OnClickHome and
		// so the Finish state.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickMsg_01()" : string.Empty );

		m_TutorialUtil.HideObjs();
		m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Home, "$tuto_20_007", __OnClickHome );
		m_Status = Status.WaitSelect;
	}

	//-----------------------------------------------
	//-----------------------------------------------
	private void __OnClicShopTab()
	{
		// Points at the Scratch item inside the shop tab; its click calls __OnCardGacha.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClicShopTab()" : string.Empty );

		m_TutorialUtil.HideObjs();
		m_TutorialUtil.CreateTabItemClick( GuiMainMenu.TabKind.Shop, GuiManager.MenuMode.Scratch, "$tuto_20_004", __OnCardGacha );
		m_Status = Status.WaitSelect;
	}

	//-----------------------------------------------
	//-----------------------------------------------
	private void __OnCardGacha()
	{
		// Hands control back to the update loop, which polls until the scratch menu has opened.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickCardDeck()" : string.Empty );
		
		m_TutorialUtil.HideObjs();
		m_Status = Status.WaitScratchMenuShow;
	}

	//-----------------------------------------------
	//-----------------------------------------------
	private void __OnClickNormalGacha()
	{
		// WaitScratchAsk then polls for the confirmation message box this button opens.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickNormalGacha()" : string.Empty );
		
		m_TutorialUtil.HideObjs();
		m_Status = Status.WaitScratchAsk;
	}

	//-----------------------------------------------
	//-----------------------------------------------
	private void __OnClickSendCommand()
	{
		// WaitScratchResult then waits for either the menu or the card detail to appear after the
		// draw.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickSendCommand()" : string.Empty );
		
		m_TutorialUtil.HideObjs();
		m_Status = Status.WaitScratchResult;
	}

	//-----------------------------------------------
	//-----------------------------------------------
	private void	__OnSlideCardDetail()
	{
		// Runs on each card detail page drag. Example: CurrentIndex 2 ends the swipe lesson in
		// WaitScratchSlide; 1 shows the second prompt raised 0.45 screen; any other value, such as
		// 0 after dragging back, repeats the first prompt raised 0.3 screen. Every branch
		// reassigns TutorialPageDragEvent so the next drag also reaches this method.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnSlideCardDetail()" : string.Empty );
		
		m_TutorialUtil.HideObjs();
		if ( GuiManager.Instance.cardDetail.ActiveList.CurrentIndex == 2 ) {
			GuiManager.Instance.cardDetail.TutorialPageDragEvent = new EventDelegate( __OnSlideCardDetail );
			m_Status = Status.WaitScratchSlide;
		} else if ( GuiManager.Instance.cardDetail.ActiveList.CurrentIndex == 1 ) {
			TutorialUtil.FingerCursor fingerCursor = m_TutorialUtil.CreateFingerCursor( GuiManager.Instance.cardDetail.TutorialCollisionMask.gameObject , TutorialUtil.GetOffsetLeftRightScreenScale( 0.1f, -0.55f ) );
			UIPanel panel = fingerCursor.m_Obj.AddComponent<UIPanel>();
			panel.depth = GuiManager.Instance.GetPanelDepth( Constants.PanelKind.MessageBox ) + 10;
			Util.RemoveComponent<TweenPosition>( fingerCursor.m_Obj, true );
			Util.RemoveComponent<TweenAlpha>( fingerCursor.m_Obj, true );
			TweenPosition tp = TweenPosition.Begin( fingerCursor.m_Obj, 1f, fingerCursor.m_Obj.transform.localPosition + new Vector3( -200, 0, 0 ) );
			tp.style = UITweener.Style.Loop;
			tp.m_GuiAction = Constants.Action.ShowLoop;
			tp.tweenGroup = (int)tp.m_GuiAction;
			TutorialUtil.MessageBox msgObj = m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_20_010", GuiManager.Instance.cardDetail.TutorialCollisionMask );
			msgObj.AddScreenScaleOffset( 0, -0.45f );
			GuiManager.Instance.cardDetail.TutorialPageDragEvent = new EventDelegate( __OnSlideCardDetail );
			m_Status = Status.WaitSelect;
		} else {
			TutorialUtil.FingerCursor fingerCursor = m_TutorialUtil.CreateFingerCursor( GuiManager.Instance.cardDetail.TutorialCollisionMask.gameObject , TutorialUtil.GetOffsetLeftRightScreenScale( 0.1f, -0.55f ) );
			UIPanel panel = fingerCursor.m_Obj.AddComponent<UIPanel>();
			panel.depth = GuiManager.Instance.GetPanelDepth( Constants.PanelKind.MessageBox ) + 10;
			Util.RemoveComponent<TweenPosition>( fingerCursor.m_Obj, true );
			Util.RemoveComponent<TweenAlpha>( fingerCursor.m_Obj, true );
			TweenPosition tp = TweenPosition.Begin( fingerCursor.m_Obj, 1f, fingerCursor.m_Obj.transform.localPosition + new Vector3( -200, 0, 0 ) );
			tp.style = UITweener.Style.Loop;
			tp.m_GuiAction = Constants.Action.ShowLoop;
			tp.tweenGroup = (int)tp.m_GuiAction;
			TutorialUtil.MessageBox msgObj = m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_20_008", GuiManager.Instance.cardDetail.TutorialCollisionMask );
			msgObj.AddScreenScaleOffset( 0, -0.3f );
			GuiManager.Instance.cardDetail.TutorialPageDragEvent = new EventDelegate( __OnSlideCardDetail );
			m_Status = Status.WaitSelect;
		}
	}

	//-----------------------------------------------
	//-----------------------------------------------
	private void __OnClickBackButton()
	{
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickBackButton()" : string.Empty );
		
		m_TutorialUtil.HideObjs();
		// Scrolling on the card detail is turned back on before leaving it, and WaitScratchReturn
		// then waits for the menu.
		GuiManager.Instance.cardDetail.SetEnableScroll( true );
		m_Status = Status.WaitScratchReturn;
	}

	//-----------------------------------------------
	//-----------------------------------------------
	private void __OnClickHome()
	{
		// Last tutorial step: the next update runs Finish, which removes the TutorialUtil and
		// clears the tutorial kind.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickHome()" : string.Empty );
		
		m_TutorialUtil.HideObjs();
		m_Status = Status.Finish;
	}
}
