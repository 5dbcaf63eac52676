/*
 * Drives the skill-seed tutorial as a per-frame state machine on top of the card deck screen.
 * OnUpdateProduct handles the waiting states: it polls the title, the card deck and its skill
 * sheet window until each reaches the expected status, then sets up a message, highlight frame,
 * finger cursor or click target through a TutorialUtil, and parks in WaitSelect. WaitSelect has no
 * case, so nothing moves until a callback registered with the TutorialUtil fires. Each callback
 * hides the current tutorial objects, then either sets up the next prompt itself or sets the next
 * waiting state. The chain ends when the home tab click calls SetUpFinish, after which WaitFinish
 * and Finish restore the deck's drag settings and tear the utility down.
 */
using UnityEngine;
using Ixrelin.Db;

public class GuiSkillSeedTutorial : GuiProduct
{
	const int TUTORIAL_RESOURCE_ID = 8001;
	
	/// <summary>
	/// Steps of the tutorial; values with no case in OnUpdateProduct, such as WaitSelect and End,
	/// leave each update idle until a callback changes m_Status.
	/// </summary>
	private enum Status
	{
		Init,
		WaitSelectSkip,
		WaitSkipCommand,
		WaitSelect,
		
		// StepOne
		ShowTitle,
		WaitShowTitle,
		WaitTitleHide,
		
		// StepTwo
		WaitShowCardDeck,
		
		// StepThree
		WaitShowSkillWindow,
		
		// StepFour
		WaitShowReleasePanel,
		WaitReleasePanel,
		
		// StepFive
		CreateSelectCardConfirm,
		WaitShowAbilityWindow,
		WaitHideAbilityWindow,
		
		WaitFinish,
		Finish,
		End,
	};
	
	/// <summary>
	/// Current step; written both by OnUpdateProduct and by the click callbacks registered on
	/// m_TutorialUtil.
	/// </summary>
	private Status							m_Status		= Status.Init;
	/// <summary>
	/// Created in the Init step and destroyed in Finish; every other step and callback dereferences
	/// it, so none of them may run before Init.
	/// </summary>
	private Ixrelin.Gui.TutorialUtil			m_TutorialUtil	= null;
	/// <summary>
	/// Handles to objects TutorialUtil creates for the current prompt; each is overwritten by the
	/// next prompt, while removal goes through m_TutorialUtil.HideObjs rather than through these
	/// fields.
	/// </summary>
	private Ixrelin.Gui.TutorialUtil.TitleMessage		m_TitleMsg		= null;
	private Ixrelin.Gui.TutorialUtil.MessageBox			m_MsgObj		= null;
	private Ixrelin.Gui.TutorialUtil.HighLightFrame		m_HighLightFrame		= null;
	private Ixrelin.Gui.TutorialUtil.FingerCursor		m_FingerCursor		= null;
	private Ixrelin.Gui.TutorialUtil.ImageMessageBox		m_ImageMsgBox		= null;
	
	/// <summary>
	/// Looked up on each access rather than cached, so it reflects whichever card deck GuiManager
	/// holds at that moment; WaitFinish reads IsEnd through it, so a card deck must exist by then.
	/// </summary>
	private GuiCardDeck		_refProduct	{ get { return Ixrelin.Gui.GuiManager.Instance.cardDeck; } }
	
	public override void Init (Ixrelin.Gui.Api.CreateInstanceArg arg)
	{
		base.Init (arg);
	}
	
	/// <summary>
	/// The flag is assigned before the base call so it is already set when base.OnStartProduct
	/// runs.
	/// </summary>
	protected override void OnStartProduct()
	{
		// スキップボタンを隠さない
		m_bIsSkipShowAction	= true;
		
		// 基底処理
		base.OnStartProduct();
	}
	
	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
	}
	
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		
		switch( m_Status )
		{
		// Runs once per tutorial: flags the global tutorial kind, which Finish resets to None,
		// then creates the utility under this GameObject.
		case Status.Init:
			{
				// チュートリアル中に設定
				Ixrelin.Gui.GuiManager.Instance.tutorialKind	= Ixrelin.Gui.Constants.TutorialKind.SkillSeed;
				
				// チュートリアルユーティリティ作成
				m_TutorialUtil	= Ixrelin.Gui.TutorialUtil.Create( gameObject, "__TutorialUtil" );
				// Both loads are only started here; WaitShowTitle waits on IsLoadResource before
				// going on, and the atlas of 8005 later backs the image message box.
				m_TutorialUtil.LoadResource( 8005 );
				m_TutorialUtil.LoadResource( 8013 );
				
				m_Status	= Status.ShowTitle;
			}
			break;
			
		// Reached from __OnClickHomeButton after SetUpFinish; returns every frame until the card
		// deck reports IsEnd.
		case Status.WaitFinish:
			{
				// 終了を待つ
				if( !_refProduct.IsEnd )
					return;
				
				m_Status		= Status.Finish;
			}
			break;
			
		// Teardown restores the deck dragging turned off in WaitShowCardDeck, clears the click
		// target and screen collision, and destroys the utility last, since the preceding calls go
		// through it.
		case Status.Finish:
			{
				// チュートリアルのカード選択解除
				GuiCardDeck product = Ixrelin.Gui.GuiManager.Instance.cardDeck;
				// Unity object test: false when the deck is missing or destroyed, so the drag
				// flags are restored only on a live deck.
				if( product )
				{
					product.deckList.EnableDragDeck	= true;
					product.deckList.EnableDragCard	= true;
				}
				
				// クリック対象オブジェクトの解除
				m_TutorialUtil.SetClickObjList( (GameObject)null, null );
				
				m_TutorialUtil.SetEnableScreenCollision( false );
				m_TutorialUtil.Destroy();
				
				// チュートリアル終了
				Ixrelin.Gui.GuiManager.Instance.tutorialKind	= Ixrelin.Gui.Constants.TutorialKind.None;

				// Switches the base state to HideLoop with m_bHideDestroy set; m_Status then goes
				// to End, which has no case, so this switch does nothing on later frames.
				m_BaseStatus = GuiProduct.BaseStatus.HideLoop;
				m_bHideDestroy = true;

				m_Status		= Status.End;
			}
			break;
			
		case Status.ShowTitle:
			{
				// Both text keys are resolved by TutorialUtil; the title's show and hide progress
				// is then polled through IsShowLoop and IsHideLoop.
				m_TitleMsg	= m_TutorialUtil.CreateTitleMessage( "$tuto_02_001", "$tuto_01_000" );
				m_Status	= Status.WaitShowTitle;
			}
			break;
			
		// Both the title's show and the loads started in Init must be done; whichever finishes
		// last decides the frame on which this advances.
		case Status.WaitShowTitle:
			{
				// タイトル表示を待つ
				if( !m_TitleMsg.IsShowLoop )
					return;
				
				// リソース読み込みを待つ
				if( !m_TutorialUtil.IsLoadResource() )
					return;
				
				// インスタンスを隠す
				m_TutorialUtil.HideObjs();
				
				m_Status		= Status.WaitTitleHide;
			}
			break;
			
		case Status.WaitTitleHide:
			{
				// タイトル非表示を待つ
				if( !m_TitleMsg.IsHideLoop )
					return;
				
				// The first screen tap after the image message appears calls __OnClickMsg_01,
				// which starts the menu tab chain.
				m_TutorialUtil.SetClickScreenCallBack( new EventDelegate.Callback( __OnClickMsg_01 ) );
				
				// イメージメッセージ作成
				m_ImageMsgBox	= m_TutorialUtil.CreateImageMessageBox(
					m_TutorialUtil.GetAtlas( 8005 )
				);
				
				// Built from the atlas of resource 8005, which is why WaitShowTitle waited for
				// loading to finish.
				m_ImageMsgBox.SetImageWidth( 700 );
				m_ImageMsgBox.Set( string.Empty, "$tuto_02_002", null, GuiLayoutControl.Anchor.None, false );
				m_ImageMsgBox.AddScreenScaleOffset( 0f, -0.30f );
				
				m_Status	= Status.WaitSelect;
			}
			break;
			
		// Reads m_ImageMsgBox.Result every frame: 0 goes on with the explanation through
		// __OnClickMsg_01, 1 clears m_TaskId and waits for the skip command, and any other value
		// matches no case, so the state stays and is polled again next frame.
		case Status.WaitSelectSkip:
			{
				int result	= m_ImageMsgBox.Result;
				switch( result )
				{
				case 0:	// 説明を見る
					{
						__OnClickMsg_01();
						
						// 選択待ち
						m_Status	= Status.WaitSelect;
					}
					break;
				
				case 1:	// 説明を飛ばす
					{
						// 呼び出すタスク
						m_TaskId	= 0;
						
						// コマンド終了待ち
						m_Status	= Status.WaitSkipCommand;
					}
					break;
				}
			}
			break;
			
		// _IsExistTaskId gets m_TaskId by reference; this state holds until it returns false, then
		// jumps straight to Finish, passing over all the remaining steps.
		case Status.WaitSkipCommand:
			{
				// 終了待ち
				if( _IsExistTaskId( ref m_TaskId ) )
					return;
				
				// 終了
				m_Status	= Status.Finish;
			}
			break;
			
		// Entered after the card deck menu item is tapped; returns each frame until the deck
		// exists and is in its WaitSelect status, so the collider and deck list read below are in
		// place.
		case Status.WaitShowCardDeck:
			{
				GuiCardDeck product	= Ixrelin.Gui.GuiManager.Instance.cardDeck;
				if( product == null
				||	product.status != GuiCardDeck.Status.WaitSelect		)
					return;
				
				// Deck and card dragging are turned off so only the highlighted skill sheet button
				// takes the tap, which leads to __OnClickSkillPanelButton; Finish turns both back
				// on.
				BoxCollider col	= product.TutorialSkillSheetButtonObj;
				
				// チュートリアルのカード選択禁止
				product.deckList.EnableDragDeck	= false;
				product.deckList.EnableDragCard	= false;
				product.deckList.UpdateInfo();
				
				// クリック対象オブジェクトの設定
				m_TutorialUtil.SetClickObjList( col.gameObject,
					new EventDelegate.Callback( __OnClickSkillPanelButton ) );
					
				// メッセージボックスの設定
				m_MsgObj	= m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_02_005", col );
				m_MsgObj.AddWindowScaleOffset( 0f, 0.80f );
					
				// ハイライトフレームの作成
				m_HighLightFrame	= m_TutorialUtil.CreateHighLightFrame( col );
				
				// 指カーソルの作成
				m_FingerCursor = m_TutorialUtil.CreateFingerCursor( col.gameObject, Ixrelin.Gui.TutorialUtil.GetOffsetLeftRightScreenScale( 0.2f, -0.02f ) );
				
				m_Status	= Status.WaitSelect;
			}
			break;
			
		// Waits for the deck's WaitSkillSelect status; the highlight frame covers all of
		// TutorialElementWidgets, scaled with AddSizeScale(0.9, 1), and the next screen tap goes
		// to __OnClickMsg_02.
		case Status.WaitShowSkillWindow:
			{
				GuiCardDeck product	= Ixrelin.Gui.GuiManager.Instance.cardDeck;
				if( product == null
				||	product.status != GuiCardDeck.Status.WaitSkillSelect	)
					return;

				UIWidget[]	widgets	= product.TutorialElementWidgets;
				
				m_TutorialUtil.SetClickScreenCallBack( new EventDelegate.Callback( __OnClickMsg_02 ) );
					
				// メッセージボックスの設定
				m_MsgObj	= m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_02_006",
					GuiLayoutControl.Anchor.Top, true );
				
				m_MsgObj.AddScreenScaleOffset( 0f, 0.45f );
				
				// ハイライトフレームの作成
				m_HighLightFrame	= m_TutorialUtil.CreateHighLightFrame();
				m_HighLightFrame.SetWidgets( widgets );
				m_HighLightFrame.AddSizeScale( new Vector2( 0.9f, 1f ) );
				
				m_Status	= Status.WaitSelect;
			}
			break;
			
		// Polls the skill sheet window until its release panel window is in its show loop; after
		// that only the panel's OK button is clickable, leading to __OnClickReleasePanelOKButton.
		case Status.WaitShowReleasePanel:
			{
				GuiCardDeck product	= Ixrelin.Gui.GuiManager.Instance.cardDeck;

				if( !product.skillSheetWindow.TutorialIsShowLoopRelesePanelWindow )
					return;
				
				// リリースボタン情報
				BoxCollider col	= product.skillSheetWindow.TutorialReleasePanelOkButton;
				
				// クリック対象オブジェクトの設定
				m_TutorialUtil.SetClickObjList( col.gameObject,
					new EventDelegate.Callback( __OnClickReleasePanelOKButton ) );
				// ハイライトフレームの作成
				m_HighLightFrame	= m_TutorialUtil.CreateHighLightFrame( col );

				// 指カーソルの作成
				m_TutorialUtil.CreateFingerCursor( col.gameObject, Ixrelin.Gui.TutorialUtil.GetOffsetLeftRightScreenScale( 0.2f, 0 ) );
					
                // メッセージボックスの設定
                m_MsgObj = m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_02_007a", GuiLayoutControl.Anchor.Top, true );
                m_MsgObj.AddScreenScaleOffset( 0f, -0.35f );
				
				m_Status	= Status.WaitSelect;
			}
			break;
			
		// Waits for the skill sheet window to return to WaitSkillSelect, then highlights
		// TutorialReleasePanel_col, which __OnClickMsg_02 stored earlier in the chain; the next
		// screen tap goes to __OnClickMsg_04.
		case Status.WaitReleasePanel:
			{
				GuiCardDeck product	= Ixrelin.Gui.GuiManager.Instance.cardDeck;
				
				// スキルシートウィンドウの待機を待つ
				if( product.skillSheetWindow.status != GuiSkillSheetWindow.Status.WaitSkillSelect )
					return;

				m_TutorialUtil.SetClickScreenCallBack( new EventDelegate.Callback( __OnClickMsg_04 ) );
				
				BoxCollider col			= TutorialReleasePanel_col;
					
				// ハイライトフレームの作成
				m_HighLightFrame	= m_TutorialUtil.CreateHighLightFrame( col );
				m_HighLightFrame.AddSizeScale( new Vector2( 1.1f, 1.1f ) );
				
				// メッセージボックスの設定
				m_MsgObj	= m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_02_008",
					GuiLayoutControl.Anchor.Top, true );
				m_MsgObj.AddScreenScaleOffset( 0f, -0.10f );
				
				m_Status	= Status.WaitSelect;
			}
			break;
		}
	}
	
	protected override void OnHide ()
	{
		base.OnHide ();
	}
	
	/// <summary>
	/// Hides the tutorial objects and goes to WaitTitleHide, which then waits for the title's hide
	/// loop.
	/// </summary>
	void __OnClickTitle()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickTitle()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();
		
		m_Status	= Status.WaitTitleHide;
	}
	
	/// <summary>
	/// Screen tap handler for the image message, also called directly from WaitSelectSkip when
	/// Result is 0; prompts a tap on the Card main-menu tab, continuing in __OnClickCardTab.
	/// </summary>
	void __OnClickMsg_01()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickMsg_01()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();
		
		// タブクリック
		m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Card, "$tuto_02_003", new EventDelegate.Callback( __OnClickCardTab ) );
		
		m_Status	= Status.WaitSelect;
	}
	
	/// <summary>
	/// Second step of the menu path: prompts the CardDeck item inside the Card tab, continuing in
	/// __OnClickCardDeck.
	/// </summary>
	void __OnClickCardTab()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickCardTab()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();

		// カードデッキクリック
		m_TutorialUtil.CreateTabItemClick(
			GuiMainMenu.TabKind.Card,
			Ixrelin.Gui.GuiManager.MenuMode.CardDeck,
			"$tuto_02_004",
			new EventDelegate.Callback( __OnClickCardDeck ) );
		
		m_Status	= Status.WaitSelect;
	}
		
	/// <summary>
	/// Screen collision is turned on here and stays on until Finish; WaitShowCardDeck then waits
	/// for the deck screen to reach its WaitSelect status.
	/// </summary>
	void __OnClickCardDeck()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickCardDeck()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();
		
		m_TutorialUtil.SetEnableScreenCollision( true );
		m_Status	= Status.WaitShowCardDeck;
	}
	
	/// <summary>
	/// Same pattern as __OnClickCardDeck, but hands over to WaitShowSkillWindow.
	/// </summary>
	void __OnClickSkillPanelButton()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickSkillPanelButton()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();
		
		m_TutorialUtil.SetEnableScreenCollision( true );
		m_Status	= Status.WaitShowSkillWindow;
	}
	
	/// <summary>
	/// Sets up the prompt right away instead of through a waiting state, so the skill sheet list's
	/// TutorialReleasePanel must already exist when the screen is tapped; its collider is kept in
	/// the static field for WaitReleasePanel.
	/// </summary>
	void __OnClickMsg_02()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickMsg_02()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();

		GuiCardDeck product	= Ixrelin.Gui.GuiManager.Instance.cardDeck;
		
		// クリック対象オブジェクトの設定
		BoxCollider col	= product.skillSheetWindow.skillSheetList.TutorialReleasePanel;
		TutorialReleasePanel_col = col;
		m_TutorialUtil.SetClickObjList( col.gameObject,
			new EventDelegate.Callback( __OnClickMsg_03 ) );
			
			
		// メッセージボックスの設定
		m_MsgObj	= m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_02_007",
			GuiLayoutControl.Anchor.TopLeft, true );
		m_MsgObj.AddScreenScaleOffset( -0.20f, -0.10f );
		
		// ハイライトフレームの作成
		m_HighLightFrame	= m_TutorialUtil.CreateHighLightFrame( col );
		m_HighLightFrame.AddSizeScale( new Vector2( 1.1f, 1.1f ) );
		
		// 指カーソルの作成
		m_FingerCursor = m_TutorialUtil.CreateFingerCursor( col.gameObject, Ixrelin.Gui.TutorialUtil.GetOffsetLeftRightScreenScale( 0.06f, -0.06f ) );
		
		m_Status	= Status.WaitSelect;
	}
	
	/// <summary>
	/// Tapping the release panel leads to WaitShowReleasePanel, which waits for the release window
	/// before highlighting its OK button.
	/// </summary>
	void __OnClickMsg_03()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickMsg_03()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();
		
		m_TutorialUtil.SetEnableScreenCollision( true );
		
		// リリースボタンクリック
		m_Status	= Status.WaitShowReleasePanel;
	}
	/// <summary>
	/// Static, so the value is shared by every instance and outlives this one; it holds whatever
	/// __OnClickMsg_02 last assigned.
	/// </summary>
	static BoxCollider TutorialReleasePanel_col = null;
	
	/// <summary>
	/// Moves to WaitReleasePanel, which waits for the skill sheet window to be back in
	/// WaitSkillSelect.
	/// </summary>
	void __OnClickReleasePanelOKButton()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickReleasePanelOKButton()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();
		
		m_TutorialUtil.SetEnableScreenCollision( true );
		
		m_Status	= Status.WaitReleasePanel;
	}
	
	/// <summary>
	/// Prompts the back button, whose callback is __OnClickMsg_06, so the later messages run 04,
	/// 06, 05, 10 rather than in numeric order.
	/// </summary>
	void __OnClickMsg_04()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickMsg_04()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();
		
		// 戻るクリック
		m_TutorialUtil.CreateBackButtonClick( "$tuto_02_009",
			new EventDelegate.Callback( __OnClickMsg_06 ) );
		
		m_Status	= Status.WaitSelect;
	}
	
	/// <summary>
	/// Reached by a screen tap from __OnClickMsg_06; highlights the deck's job and weapon window
	/// buttons, each scaled by 1.1, and the next screen tap goes to __OnClickMsg_10.
	/// </summary>
	void __OnClickMsg_05()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickMsg_05()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();

		GuiCardDeck cardDeck	= Ixrelin.Gui.GuiManager.Instance.cardDeck;
		
		m_TutorialUtil.SetClickScreenCallBack( new EventDelegate.Callback( __OnClickMsg_10 ) );
		
		// メッセージボックスの設定
		m_MsgObj	= m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_02_010",
			GuiLayoutControl.Anchor.TopLeft, true );
		m_MsgObj.AddScreenScaleOffset( -0.50f, 0.2f );
		
		m_TutorialUtil.CreateHighLightFrame( cardDeck.TutorialShowJobWindowButton ).AddSizeScale( new Vector2( 1.1f, 1.1f ) );
		m_TutorialUtil.CreateHighLightFrame( cardDeck.TutorialShowWeaponWindowButton ).AddSizeScale( new Vector2( 1.1f, 1.1f ) );
		
		m_Status	= Status.WaitSelect;
	}
	
	/// <summary>
	/// Reached from the back button; highlights the bounds of TutorialDeckColorStoneObj, and the
	/// next screen tap goes to __OnClickMsg_05.
	/// </summary>
	void __OnClickMsg_06()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickMsg_06()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();

		GuiCardDeck cardDeck	= Ixrelin.Gui.GuiManager.Instance.cardDeck;
		
		m_TutorialUtil.SetClickScreenCallBack( new EventDelegate.Callback( __OnClickMsg_05 ) );
		
		// メッセージボックスの設定
		m_MsgObj	= m_TutorialUtil.CreateMessageBox( string.Empty, "$tuto_02_011",
			GuiLayoutControl.Anchor.TopRight, true );
		m_MsgObj.AddScreenScaleOffset( 0.50f, 0.2f );
		
		m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
		m_HighLightFrame.SetBounds( cardDeck.TutorialDeckColorStoneObj );
		m_HighLightFrame.AddSizeScale( new Vector2( 1.1f, 1.1f ) );

		m_Status = Status.WaitSelect;
	}

	/// <summary>
	/// Prompts a tap on the Home tab through CreateTabClick; this is the last prompt before
	/// completion.
	/// </summary>
	void __OnClickMsg_10()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickMsg_10()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();
		
		GuiMainMenu.TabInfo info	= Ixrelin.Gui.GuiManager.Instance.mainMenu.GetTabInfo( GuiMainMenu.TabKind.Home );
		BoxCollider			col		= info.m_TabButtonObj.GetComponentInChildren<BoxCollider>();

		// ホームタブクリック
		m_TutorialUtil.CreateTabClick( GuiMainMenu.TabKind.Home, "$tuto_02_014",
			new EventDelegate.Callback( __OnClickHomeButton ) );

		m_Status	= Status.WaitSelect;
	}
	
	/// <summary>
	/// Final tap: SetUpFinish is requested on the utility and the state moves to WaitFinish, where
	/// the card deck's IsEnd is polled before Finish tears everything down.
	/// </summary>
	void __OnClickHomeButton()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickHomeButton()" : string.Empty );

		// インスタンスを隠す
		m_TutorialUtil.HideObjs();

		// チュートリアル完了
		m_TutorialUtil.SetUpFinish();

		m_Status	= Status.WaitFinish;
	}
}
