/*
 * Runs a step-by-step guided tour of the card deck screen as a state machine that OnUpdateProduct
 * advances. Click callbacks hide the previous guidance, build the next message, highlight frame
 * and finger cursor through the shared TutorialUtil, and then set m_Status. Init creates the
 * TutorialUtil and preloads two atlases, and the title is shown and hidden. The player is then led
 * through the Card tab, the deck menu item, a free card frame, card selection and its confirm
 * button, the level frames, and the Home tab. No case handles WaitSelect, so from that state
 * progress comes only from a callback firing. Finish turns deck dragging back on, tears down the
 * TutorialUtil, clears the global tutorial kind and hands the product to the base hide loop for
 * destruction.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Gui;

// チュートリアル.
public class GuiCardDeckTutorial : GuiProduct
{
	// リソースID.
	private const int TUTORIAL_RESOURCE_ID = 8000;

	// 状態.
	private enum Status
	{
		Init,				// [初期化]

		WaitSelectSkip,		// チュートリアルスキップ選択待ち.
		WaitSkipCommand,	// スキップコマンド完了待ち.

		WaitSelect,			// 選択待ち
		ShowTitle,			// チュートリアルタイトル表示.

		WaitShowTitle,	// チュートリアルタイトル表示完了待ち.
		WaitTitleHide,	// チュートリアルタイトル非表示完了待ち.

		WaitShowCardDeck,			// カードの表示確定待ち

		CreateSelectCardConfirm,	// 選択カード詳細表示メッセージ生成.

		JobLevelWindow,				// 兵隊フレーム、レベルフレーム説明表示.
		WaitShowAbilityWindow,		// 能力ウィンドウ表示待ち.
		WaitHideAbilityWindow,		// 能力ウィンドウ非表示待ち.

		WaitFinish,		// 完了.
		Finish,			// 終了.

		End,			// 終了.
	};
	/// <summary>
	/// Current step. It starts at Init and ends at End; after End no case in the update switch
	/// matches. WaitSelect also has no case, so it is the idle state between callbacks.
	/// </summary>
	private Status m_Status = Status.Init;

	// チュートリアル共通.
	private Ixrelin.Gui.TutorialUtil						m_TutorialUtil;

	// 表示用オブジェクト.
	private Ixrelin.Gui.TutorialUtil.TitleMessage		m_TitleMsg = null;
	/// <summary>
	/// Each step that creates a new display object overwrites these handles. The previous objects
	/// are hidden through m_TutorialUtil.HideObjs(), which every callback calls first, not through
	/// these fields.
	/// </summary>
	private Ixrelin.Gui.TutorialUtil.MessageBox			m_MsgObj = null;
	private Ixrelin.Gui.TutorialUtil.HighLightFrame		m_HighLightFrame = null;
	private Ixrelin.Gui.TutorialUtil.FingerCursor		m_FingerCursor = null;
	private Ixrelin.Gui.TutorialUtil.ImageMessageBox		m_ImageMsgBox = null;

	// Use this for initialization.
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
	{
		base.Init(arg);
	}

	// 起動.
	protected override void OnStartProduct()
	{
		// Set before the base start is called, so the flag is already in place when the base logic
		// runs.
		m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}

	// 破棄.
	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
	}

	// 更新.
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		// Each case performs one step and usually moves m_Status on. A waiting case breaks early
		// and is retried on the next update until its condition holds.
		switch( m_Status )
		{
		case Status.Init:
			{
				// Marks the card deck tutorial as active globally; Finish sets it back to None.
				Ixrelin.Gui.GuiManager.Instance.tutorialKind = Ixrelin.Gui.Constants.TutorialKind.CardDeck;

				// チュートリアル共通.
				m_TutorialUtil = Ixrelin.Gui.TutorialUtil.Create( this.gameObject, "__TutorialUtil" );
				// Both atlases are requested up front. 8003 is used by the intro image box in
				// WaitTitleHide, and 8004 by the closing image box in
				// __OnClickSeedStatusToggleButton.
				m_TutorialUtil.LoadResource( 8003 );
				m_TutorialUtil.LoadResource( 8004 );

				// チュートリアルタイトル.
				m_Status = Status.ShowTitle;
			}
			break;
		// チュートリアル完了待ち.
		case Status.WaitFinish:
			{
				GuiCardDeck cardDeck = Ixrelin.Gui.GuiManager.Instance.cardDeck;
				// Reached after __OnClickHomeButton calls SetUpFinish. This polls every frame
				// until the deck screen reports IsEnd.
				if( cardDeck.IsEnd == false ){ break; }

				// 終了.
				m_Status = Status.Finish;
			}
			break;
		// 終了.
		case Status.Finish:
			{
				GuiCardDeck cardDeck = Ixrelin.Gui.GuiManager.Instance.cardDeck;
				// Turns back on the dragging that WaitShowCardDeck turned off. It is skipped when
				// GuiManager holds no deck, which can happen on the skip path, since that path
				// never opens the deck.
				if( cardDeck != null ){
					cardDeck.deckList.EnableDragDeck = true;
					cardDeck.deckList.EnableDragCard = true;
				}

				// チュートリアル共通.
				m_TutorialUtil.SetClickObjList( ( GameObject )null, null );
				m_TutorialUtil.SetEnableScreenCollision( false );
				m_TutorialUtil.Destroy();

				Ixrelin.Gui.GuiManager.Instance.tutorialKind = Ixrelin.Gui.Constants.TutorialKind.None;

				//終了.
				m_BaseStatus = BaseStatus.HideLoop;
				m_bHideDestroy = true;
				m_Status = Status.End;
			}
			break;
		//----------------------------
		// チュートリアルタイトル.
		//----------------------------
		case Status.ShowTitle:
			{
				m_TitleMsg = m_TutorialUtil.CreateTitleMessage( "$tuto_01_001", "$tuto_01_000" );
				m_Status = Status.WaitShowTitle;
			}
			break;
		case Status.WaitShowTitle:
			{
				// Two conditions must hold: the title has finished showing, and IsLoadResource
				// returns true. The second matters because the next step immediately calls
				// GetAtlas(8003).
				if( m_TitleMsg.IsShowLoop == false ){ break; }
				if( m_TutorialUtil.IsLoadResource() == false ){ break; }

				m_TutorialUtil.HideObjs();

				m_Status = Status.WaitTitleHide;
			}
			break;
		case Status.WaitTitleHide:
			{
				// The HideObjs call in the previous step starts the title hiding. This waits for
				// that to finish before the intro image box is shown.
				if( m_TitleMsg.IsHideLoop == false ){ break; }

				// A click anywhere on screen dismisses the intro and runs __OnClickMsg_01, which
				// leads on to the Card tab.
				m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_01 );
				m_ImageMsgBox = m_TutorialUtil.CreateImageMessageBox( m_TutorialUtil.GetAtlas( 8003 ) );
				m_ImageMsgBox.SetImageWidth( 700 );
				m_ImageMsgBox.Set( "", "$tuto_01_002", null, GuiLayoutControl.Anchor.None, false );
				m_ImageMsgBox.AddScreenScaleOffset( 0.0f, -0.3f );
				m_Status = Status.WaitSelect;
			}
			break;
		//----------------------------
		// チュートリアルスキップ選択待ち.
		//----------------------------
		case Status.WaitSelectSkip:
			{
				// Result 0 continues the tutorial and 1 skips it. Any other value leaves the state
				// unchanged, so the box is polled again on the next frame.
				int result = m_ImageMsgBox.Result;
				switch( result )
				{
				case 0:
					{
						// チュートリアル継続.
						__OnClickMsg_01();

						m_Status = Status.WaitSelect;
					}
					break;
				case 1:
					{
						// スキップ.
						m_TaskId = 0;

						// m_TaskId is reset to zero just before this; WaitSkipCommand then polls
						// it through _IsExistTaskId.
						m_Status = Status.WaitSkipCommand;
					}
					break;
				}
			}
			break;
		//----------------------------
		// スキップコマンド完了待ち.
		//----------------------------
		case Status.WaitSkipCommand:
			{
				// Stays here while _IsExistTaskId returns true, then jumps straight to Finish,
				// bypassing every guided step.
				if( _IsExistTaskId( ref m_TaskId ) == true ){ break; }

				// 終了.
				m_Status = Status.Finish;
			}
			break;
		case Status.WaitShowCardDeck:
			{
				GuiCardDeck cardDeck = Ixrelin.Gui.GuiManager.Instance.cardDeck;
				// The deck screen is opened by the tab menu callbacks. This case waits until the
				// deck instance exists and is in its own WaitSelect state before it reads the
				// deck's frames.
				if( cardDeck == null || cardDeck.status != GuiCardDeck.Status.WaitSelect ) { break; }

				//----------------------------
				// 空きフレーム説明.
				//----------------------------
				// 空きフレームがある位置を取得.
				List<GameObject> freeCardFrame = cardDeck.TutorialGetFreeCardFrame;

				// Only the first free frame is highlighted and pointed at, although clicks are
				// accepted on every frame in the list. An empty list throws here, because index 0
				// is read without a check.
				BoxCollider col = freeCardFrame[ 0 ].GetComponentInChildren< BoxCollider >();

				// Deck and card dragging are switched off so the player can only follow the guided
				// clicks; Finish switches both back on.
				cardDeck.deckList.EnableDragDeck = false;
				cardDeck.deckList.EnableDragCard = false;

				// 使用できない兵隊を非表示にするので情報を更新.
				cardDeck.deckList.UpdateInfo();

				// 操作するオブジェクトを限定.
				m_TutorialUtil.SetClickObjList(	freeCardFrame,	__OnClickFreeCardFrame );

				// 説明文.
				m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_01_005", GuiLayoutControl.Anchor.TopRight, true );
				m_MsgObj.AddScreenScaleOffset( 0.5f, 0.32f );

				// 空きフレームの位置を囲む.
				m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame( col );
				m_HighLightFrame.AddSizeScale( new Vector2( 1.1f, 1.1f ) );

				// 指.
				m_FingerCursor = m_TutorialUtil.CreateFingerCursor( freeCardFrame[ 0 ], TutorialUtil.GetOffsetLeftRightScreenScale( 0.0f, 0.08f ) );

				// From here progress depends on __OnClickFreeCardFrame, which the click list above
				// calls when a free frame is pressed.
				m_Status = Status.WaitSelect;
			}
			break;
		//----------------------------
		// 選択したカードの確認表示.
		//----------------------------
		case Status.CreateSelectCardConfirm:
			{
				// 説明文.
				m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_01_006a", GuiLayoutControl.Anchor.BottomLeft, true );
				m_MsgObj.AddScreenScaleOffset( -0.35f, -0.52f );

				// 決定ボタンが操作対象.
				BoxCollider col = Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialGetSelectCardConfirmOK;
				// Only the confirm dialog's OK button accepts clicks. Pressing it calls
				// __OnClickSelectCardConfirmOK, which moves on to JobLevelWindow.
				m_TutorialUtil.SetClickObjList( col.gameObject, __OnClickSelectCardConfirmOK );

				// 決定ボタンまわりに光.
				m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame( col );

				// 指させ.
				m_FingerCursor = m_TutorialUtil.CreateFingerCursor( col.gameObject, TutorialUtil.GetOffsetLeftRightScreenScale( -0.15f, 0.0f ) );

				m_Status = Status.WaitSelect;
			}
			break;
		//----------------------------
		// 兵隊フレーム、レベルフレーム説明表示.
		//----------------------------
		case Status.JobLevelWindow:
			{
				GuiCardDeck cardDeck = Ixrelin.Gui.GuiManager.Instance.cardDeck;
				// As in WaitShowCardDeck, this retries every frame until the deck exists and is in
				// its WaitSelect state.
				if( cardDeck == null || cardDeck.status != GuiCardDeck.Status.WaitSelect ) { break; }

				// クリックされたカードにカーソル.
				m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_02 );

				//----------------------------
				// 説明文表示と、兵隊フレーム,レベルフレーム
				// に光フレーム表示.
				//----------------------------
				List< UIWidget > deckLevelList = Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialDeckLevelList;

				// TutorialDeckLevelList is read in consecutive pairs, a frame widget followed by
				// its level widget, and each pair gets one highlight. For example, 6 widgets give
				// the pair 0,1 here, then the loop covers 2,3 and 4,5, making three highlights.
				UIWidget[] widgetList = new UIWidget[2];
				widgetList[ 0 ] = deckLevelList[ 0 ];
				widgetList[ 1 ] = deckLevelList[ 1 ];
				// 兵隊フレームとレベルフレームは２重に光フレームを囲む.
				m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
				m_HighLightFrame.SetWidgets( widgetList );
				// The first pair is sized and shifted differently from the others, which use the
				// scale set inside the loop below.
				m_HighLightFrame.AddSizeScale( new Vector2( 1.6f, 1f ) );
				m_HighLightFrame.AddScreenPos( -0.05f, 0f );

				// 残りの兵隊フレームとレベルフレームに光フレーム表示.
				for( int i = 2; i < deckLevelList.Count; i += 2 )
				{
					widgetList[ 0 ] = deckLevelList[ i ];
					widgetList[ 1 ] = deckLevelList[ i + 1 ];
					// 兵隊フレームとレベルフレームに光フレームを囲む.
					m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
					m_HighLightFrame.SetWidgets( widgetList );
					m_HighLightFrame.AddSizeScale( new Vector2( 1.8f, 1.1f ) );
				}

				// 説明文表示.
				m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_01_008", GuiLayoutControl.Anchor.Top, false );
				m_MsgObj.AddScreenScaleOffset( 0.05f, -0.55f );

				// A screen click now runs __OnClickMsg_02, which was registered at the top of this
				// case.
				m_Status = Status.WaitSelect;
			}
			break;
		//----------------------------
		// 能力ウィンドウ表示待ち.
		//----------------------------
		case Status.WaitShowAbilityWindow:
			{
				// TutorialShowHideAbilityWindow(true) is polled every frame. Only after it returns
				// true does this step read the window's close button collider and target it.
				if( Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialShowHideAbilityWindow( true ) == false ){ break; }

				// ウィンドウを閉じるボタンの説明.
				// 説明文.
				m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_01_009a", GuiLayoutControl.Anchor.Bottom, true );
				m_MsgObj.AddScreenScaleOffset( 0.0f, -0.7f );

				// ウィンドウを閉じるボタンが操作対象.
				BoxCollider col = Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialAbilityWindowCloseButton;
				m_TutorialUtil.SetClickObjList( col.gameObject, __OnClickAbilityWindowClose );

				// ウィンドウを閉じるボタンまわりに光.
				m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame( col );

				// 指させ.
				m_FingerCursor = m_TutorialUtil.CreateFingerCursor( col.gameObject, TutorialUtil.GetOffsetLeftRightScreenScale( -0.15f, 0.0f ) );

				m_Status = Status.WaitSelect;
			}
			break;
		//----------------------------
		// 能力ウィンドウ非表示待ち.
		//----------------------------
		case Status.WaitHideAbilityWindow:
			{
				// Mirrors the show wait: it polls with false until the window is reported hidden,
				// then guides the player to the seed status toggle button.
				if( Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialShowHideAbilityWindow( false ) == false ){ break; }

				// イベント登録.
				BoxCollider col = Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialToggleSeedStatusButton;
				m_TutorialUtil.SetClickObjList(	col.gameObject, __OnClickSeedStatusToggleButton );

				// 説明文表示.
				m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_01_010", GuiLayoutControl.Anchor.Top, true );
				m_MsgObj.AddScreenScaleOffset( 0.1f, 0.55f );

				// 光を表示.
				m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame( col );
				m_HighLightFrame.AddSizeScale( new Vector2( 1.2f, 1.2f ) );

				// 指.
				m_FingerCursor = m_TutorialUtil.CreateFingerCursor( col.gameObject, TutorialUtil.GetOffsetLeftRightScreenScale( 0.0f, 0.03f ) );

				m_Status = Status.WaitSelect;
			}
			break;
		}
	}

	// 非表示通知.
	protected override void OnHide()
	{
		base.OnHide();
	}

	//============================================================
	// Callback.
	//============================================================
	// チュートリアル説明１クリック.
	void __OnClickTitle()
	{
		// The callback name is logged only when MainLoop.IsTTY() is true; otherwise ConsoleLog
		// receives an empty string. Every callback below uses the same pattern.
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickTitle()" ) );

		m_TutorialUtil.HideObjs();

		// Moves to WaitTitleHide, the same state WaitShowTitle enters, so a click can advance the
		// title step.
		m_Status = Status.WaitTitleHide;
	}

	// チュートリアル説明中画面クリック.
	void __OnClickMsg_01()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickMsg_01()" ) );

		// Called both by a screen click after the intro and by WaitSelectSkip when result 0 is
		// chosen. It hides the intro box and targets the Card tab.
		m_TutorialUtil.HideObjs();

		//----------------------------
		// [カード]タブクリック.
		//----------------------------
		// [カード]タブが操作対象.
		m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Card, "$tuto_01_003", __OnClickCardTab );

		m_Status = Status.WaitSelect;
	}

	// カードタブクリック.
	void __OnClickCardTab()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickCardTab()" ) );

		// The next click target is the card deck entry in the Card tab's menu, which leads to
		// __OnClickCardDeck.
		m_TutorialUtil.HideObjs();

		// [カード]タブが操作対象.
		m_TutorialUtil.CreateTabItemClick( GuiMainMenu.TabKind.Card,
											GuiManager.MenuMode.CardDeck,
											"$tuto_01_004",
											__OnClickCardDeck );

		m_Status = Status.WaitSelect;
	}

	// カードデッキクリック.
	void __OnClickCardDeck()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickCardDeck()" ) );

		m_TutorialUtil.HideObjs();

		// Screen collision is switched on before the deck screen loads. Only Finish ever switches
		// it off.
		m_TutorialUtil.SetEnableScreenCollision( true );

		m_Status = Status.WaitShowCardDeck;
	}

	// 空きフレームクリック.
	void __OnClickFreeCardFrame()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickFreeCardFrame()" ) );

		m_TutorialUtil.HideObjs();

		// カードを選択してください.
		m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_01_006", GuiLayoutControl.Anchor.TopRight, true );
		m_MsgObj.AddScreenScaleOffset( 0.4f, 0.32f );

		// 選択するカードを構造体で指定.
		int[] effectIdStr =
		{
			3,
		};

		// 選択するカードを構造体で指定.
		m_TutorialUtil.CreateSelectCard( false );

		// 選択したカードの色
		m_TutorialUtil.CreateSelectCardHighLightFrame( effectIdStr, false );

		// 指定したカードを押すと内部でクリックが作られ次のイベントに渡される.
		Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialSelectCard = true;
		// With TutorialSelectCard set, the deck reports a press on the chosen card by invoking
		// this delegate. That runs __OnClickSelectCard, which clears the flag again.
		Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialSelectCardEvent = new EventDelegate (new EventDelegate.Callback (__OnClickSelectCard));

		m_Status = Status.WaitSelect;
	}

	// カードクリック.
	void __OnClickSelectCard()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickSelectCard()" ) );

		m_TutorialUtil.HideObjs();

		m_TutorialUtil.SetEnableScreenCollision( true );

		// Clears the card selection mode set in __OnClickFreeCardFrame. The confirm guidance
		// itself is built on the next update, in CreateSelectCardConfirm.
		Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialSelectCard = false;

		m_Status = Status.CreateSelectCardConfirm;
	}

	// カード詳細表示OKボタンクリック.
	void __OnClickSelectCardConfirmOK()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickSelectCardConfirmOK()" ) );

		m_TutorialUtil.HideObjs();

		m_Status = Status.JobLevelWindow;
	}

	// 兵隊レベルフレームクリック.
	void __OnClickMsg_02()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickMsg_02()" ) );

		m_TutorialUtil.HideObjs();

		// After the status area explanation, a screen click leads to __OnClickMsg_04 and the Home
		// tab step.
		m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_04 );

		//----------------------------
		// ステータス表示部分に光のフレームを表示.
		//----------------------------
		// 骨組みを作る.
		m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
		// ターゲットのオブジェクトを入れて
		m_HighLightFrame.SetBounds( Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialStatusInfoSetObj );

		// 説明文.
		m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_01_008a", GuiLayoutControl.Anchor.Bottom, true );
		m_MsgObj.AddScreenScaleOffset( -0.1f, -0.1f );

		m_Status = Status.WaitSelect;
	}

	// カードフレームクリック.
	void __OnClickMsg_02a()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickMsg_02a()" ) );

		m_TutorialUtil.HideObjs();

		// The next screen click runs __OnClickMsg_03, after the first entry of TutorialCardFrames
		// has been outlined.
		m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_03 );

		//----------------------------
		// 選択したカードのフレームを囲む.
		//----------------------------
		List< UIWidget > cardFrames = Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialCardFrames;

		// フレームの内側に白いフレームを表示.
		m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
		// Only index 0 is outlined here; __OnClickSeedStatusToggleButton later outlines every
		// entry.
		m_HighLightFrame.SetWidget( cardFrames[ 0 ] );
		m_HighLightFrame.AddSizeScale( new Vector2( 1.1f, 1.1f ) );

		// 説明文.
		m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_01_007", GuiLayoutControl.Anchor.TopLeft, true );
		m_MsgObj.AddScreenScaleOffset( -0.45f, 0.33f );

		m_Status = Status.WaitSelect;
	}

	// カードフレームクリック.
	void __OnClickMsg_03()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickMsg_03()" ) );

		m_TutorialUtil.HideObjs();

		// [能力ウィンドウ表示]が操作対象.
		BoxCollider col = Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialShowAbilityWindowButton;
		// Only the show-ability button accepts clicks. Its callback switches to
		// WaitShowAbilityWindow.
		m_TutorialUtil.SetClickObjList(	col.gameObject, __OnClickShowAbilityWindow );

		// 説明文表示.
		m_MsgObj = m_TutorialUtil.CreateMessageBox( "", "$tuto_01_009", GuiLayoutControl.Anchor.Top, true );
		m_MsgObj.AddScreenScaleOffset( 0.0f, 0.19f );

		// 光を表示.
		m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame( col );
		m_HighLightFrame.AddSizeScale( new Vector2( 1.1f, 1.1f ) );

		// 指.
		m_FingerCursor = m_TutorialUtil.CreateFingerCursor( col.gameObject, TutorialUtil.GetOffsetLeftRightScreenScale( 0.0f, 0.04f ) );

		m_Status = Status.WaitSelect;
	}

	// 能力ウィンドウ表示.
	void __OnClickShowAbilityWindow()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickShowAbilityWindow()" ) );

		m_TutorialUtil.HideObjs();

		// Screen collision is switched on while waiting for the window to open, as in the other
		// transitions into a wait state.
		m_TutorialUtil.SetEnableScreenCollision( true );

		// 能力ウィンドウの表示を待つ.
		m_Status = Status.WaitShowAbilityWindow;
	}

	// 能力ウィンドウ閉じる.
	void __OnClickAbilityWindowClose()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickAbilityWindowClose()" ) );

		m_TutorialUtil.HideObjs();
		m_TutorialUtil.SetEnableScreenCollision( true );

		// 能力ウィンドウが閉じたのを待つ.
		m_Status = Status.WaitHideAbilityWindow;
	}

	// シードステータス切り替えボタンクリック.
	void __OnClickSeedStatusToggleButton()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickSeedStatusToggleButton()" ) );

		m_TutorialUtil.HideObjs();

		// 能力ウィンドウの説明時に表示したフレームを囲む.
		List< UIWidget > cardFrames = Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialCardFrames;

		// フレームの内側に白いフレームを表示.
		for( int i = 0; i < cardFrames.Count; i++ )
		{
			// One highlight is created per card frame; m_HighLightFrame ends up holding only the
			// last one created.
			m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
			m_HighLightFrame.SetWidget( cardFrames[ i ] );
		}

		// 説明文表示中にメニューに容易に移行したいのでスキップボタンくりっくと同じイベントを登録.
		m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_04 );
		// Uses the second preloaded atlas. A screen click while this box is shown goes to
		// __OnClickMsg_04.
		m_ImageMsgBox = m_TutorialUtil.CreateImageMessageBox( m_TutorialUtil.GetAtlas( 8004 ) );
		m_ImageMsgBox.SetImageWidth( 700 );
		m_ImageMsgBox.Set( "", "$tuto_01_011", null, GuiLayoutControl.Anchor.Top, true );
		m_ImageMsgBox.AddScreenScaleOffset( 0.0f, 0.3f );

		m_Status = Status.WaitSelect;
	}

	// スキップ.
	void __OnClickMsg_04()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickMsg_04()" ) );

		// Shared ending for the status info step and the seed status step: both route a screen
		// click here. The Home tab click then leads to __OnClickHomeButton.
		m_TutorialUtil.HideObjs();

		//----------------------------
		// [ホーム]ボタンを指差し.
		//----------------------------
		// 対象オブジェクト.
		GuiMainMenu.TabInfo tabInfo = Ixrelin.Gui.GuiManager.Instance.mainMenu.GetTabInfo( GuiMainMenu.TabKind.Home );
		BoxCollider col = tabInfo.m_TabButtonObj.GetComponentInChildren< BoxCollider >();

		// 操作対象オブジェクト.
		m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Home,
										"$tuto_01_012",
										__OnClickHomeButton );

		m_Status = Status.WaitSelect;
	}

	// ホームボタンクリック.
	void __OnClickHomeButton()
	{
		Ixrelin.Gui.Util.ConsoleLog( ( !MainLoop.IsTTY() ? "" : "__OnClickHomeButton()" ) );

		m_TutorialUtil.HideObjs();

		// チュートリアル終了.
		m_TutorialUtil.SetUpFinish();

		// SetUpFinish is called before the state changes. WaitFinish then polls the deck's IsEnd
		// before Finish tears everything down.
		m_Status = Status.WaitFinish;
	}
}
