/*
 * A popup window lets the player choose which card star classes and attributes the auto-sale
 * filter covers. It reads the flags from Ixrelin.Db.Api when shown and writes them back when
 * hidden. OnUpdateProduct runs a state machine. Init builds the buttons and then calls Hide; that
 * case sets no status itself. OnShow moves to WaitShow, which becomes Edit once the show animation
 * ends. OK opens a message box (WaitMsg) and then hides. OnHide saves the flags and moves to
 * WaitHide, which ends in FinishEdit. BeginEdit reopens the window only from FinishEdit.
 */
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.Gui;

public class GuiAutoSaleFilterWindow : GuiProduct {
	public class Param {
	}
	/// <summary>
	/// Carries the Param into Init and asks the base arg for the SelectSort sort id.
	/// </summary>
	public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg {
		public GuiAutoSaleFilterWindow.Param m_Param;

		public CreateInstanceArg(GuiAutoSaleFilterWindow.Param param) :
				base(Ixrelin.Gui.Constants.SortId.SelectSort) {
			m_Param = param;
		}
    }

	private enum Status {
		Init,
		WaitShow,
		WaitHide,
		WaitMsg,
		Edit,
		FinishEdit,
	}

	/// <summary>
	/// Class buttons are laid out three per row, 260 apart horizontally and 95 apart vertically.
	/// </summary>
	const int MAX_COL   = 3;
	const int MAX_CLASS = 6;

	/// <summary>
	/// The colon at the end is what _GetClickIndex splits on to recover the button index.
	/// </summary>
	const string BUTTON_PREFIX = "__Button:";

	private Status                 m_Status = Status.Init;
	private Param                  m_Param;
	private bool                   m_bIsBackButton;
	
	private UIButton[]                 m_ClearButtons = null;
	private GuiSortCardWindow.FilterInfo[] m_FilterClassArray = new GuiSortCardWindow.FilterInfo[MAX_CLASS];
	/// <summary>
	/// CreateAttributeMasks replaces this array through its out parameter, so its final length
	/// comes from that call, not from the 9 here.
	/// </summary>
	private GuiSortCardWindow.FilterInfo[] m_FilterAttrArray = new GuiSortCardWindow.FilterInfo[9];

	public bool IsFinish {
		get {
			return (m_Status == Status.FinishEdit);
		}
	}

	/// <summary>
	/// Calls in any other state are ignored, so a window that is still opening, editing or closing
	/// cannot be restarted.
	/// </summary>
	public void BeginEdit() {
		switch ( m_Status ) {
		case Status.FinishEdit:
			break;
		default:
			return;
		}
		_UpdateButtonStatus( false );
		Show();
		Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in, false );
	}

	public override void Init( Ixrelin.Gui.Api.CreateInstanceArg tag ) {
		// A tag of any other type makes this cast throw InvalidCastException.
		CreateInstanceArg param = (CreateInstanceArg)tag;
		base.Init( param );
		m_Param = param.m_Param;
		m_bIsCanFocus = true;
	}
	
	protected override void OnStartProduct() {
		m_bIsSkipShowAction = true;
		SetupFallThroughClick( false );
		base.OnStartProduct();
	}

	protected override void OnDestroyProduct() {
		base.OnDestroyProduct();
	}
	
	protected override void OnUpdateProduct() {
		base.OnUpdateProduct();
		switch ( m_Status ) {
		case Status.Init:
			GameObject windowTopObject = null;
			int biggestDepth = 0;
			Vector3 rareButtonDiff = Vector3.zero;
			{
				GameObject go;
				windowTopObject = go = GetLayoutControl( "window" );
				SetupShowHideLayoutControl( false, 0.25f, 0.25f );

				UILabel label = Util.GetComponent<UILabel>( go, "Label_header", true );
				Util.SetText( label, Util.GetGuiText( "$card_info_022" ), true );

				go = GetLayoutControl( "Ok_button1" );

				go = GetLayoutControl( "Ok_button1" );
				// The flag is false only while the Clear button is set up, and is set back to true
				// straight after.
				Util.s_IgnoreButtonDisableColor = false;
				go = Util.SetUpButton( go, gameObject, "__OnClickButton_Clear", "$card_sort_023", "Button" );
				Util.s_IgnoreButtonDisableColor = true;
				m_ClearButtons = go.GetComponents<UIButton>();
				
				go = GetLayoutControl( "OK_button2" );
				Util.SetUpButton( go, gameObject, "__OnClickButton_OK", Util.GetGuiText( Ixrelin.Gui.Constants.TextLabel.OK ).GetDisplayText(), "Button" );

				go = GetLayoutControl( "Line1_Title" );
				label = Util.GetComponent<UILabel>( go, "Label_Select", true );
				Util.SetText( label, Util.GetGuiText( "$card_info_023" ), true );

				go = GetLayoutControl( "Line2_Title" );
				label = Util.GetComponent<UILabel>( go, "Label_Select", true );
				Util.SetText( label, Util.GetGuiText( "$card_info_024" ), true );

				go = GetLayoutControl( "CardSortStartIcon" );
				if (go) {
					int i = 0;
					biggestDepth = Util.GetBiggestWidgetDepth( go );
					// The star icon's offset from the window top is the origin of the button grid,
					// and the icon itself serves as a layout template.
					rareButtonDiff = go.transform.localPosition - windowTopObject.transform.localPosition;

					for ( int j = 0 ; j < MAX_CLASS ; j++ ) {
						GameObject rareButton = Ixrelin.Gui.Api.Instantiate( Ixrelin.Gui.Api.GetResource
							( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardSortElementIcon.ToString() ) );
						// i advances with j on every pass. For example, j = 4 gives xx = 1 and yy
						// = 1, so the button sits at the origin plus (260, -95).
						int xx = i % MAX_COL;
						int yy = i / MAX_COL;
						bool bIsCreate = true;

						// For j = 4 the name is "__Rare___Button:4", which splits on ':' to index
						// 4.
						rareButton.name = "__Rare_" + BUTTON_PREFIX + j.ToString();
						Ixrelin.Gui.Api.SetupSort( rareButton, biggestDepth );
						rareButton.transform.localPosition = rareButtonDiff + new Vector3( xx * 260, - yy * 95 );

						Ixrelin.Effect.Util.SetParent( rareButton, windowTopObject, true );

						// The label gets j + 1 stars; for example, j = 2 gives three.
						string txt = new string( '★', j + 1 );
						m_FilterClassArray[ j ] = new GuiSortCardWindow.FilterInfo( rareButton, new Color( 0f, 1f, 1f ) );
						Util.SetEnable( m_FilterClassArray[ j ].label, false );
						Util.SetEnable( m_FilterClassArray[ j ].sprite, false );
						Util.SetActive( m_FilterClassArray[ j ].labelStar.gameObject, true );
						Util.SetText( m_FilterClassArray[ j ].labelStar, Util.GetGuiText( txt ), true );
						Util.SetUpButton( rareButton, gameObject, "__OnClickClass", string.Empty, "Icon" );

						if ( bIsCreate ) {
							i++;
						}
					}
					// The template is hidden once its six copies are made.
					Util.SetActive( go, false );
				}

				go = GetLayoutControl( "CardSortElementIcon" );
				if (go) {
					// タイプ
					GuiSortCardWindow.CreateAttributeMasks( go, out m_FilterAttrArray, gameObject, "__OnClickMaskAttribute", windowTopObject, 260, 95 );
				}
				
				// Fills the new arrays from the saved flags before the first Hide. OnHide then
				// writes the same values back.
				_Load();
				Hide();
			}
			break;
		case Status.WaitShow:
			// Waits until the show animation finishes, then applies button colors immediately and
			// lets edits begin.
			if ( !IsShowHideLoopLayoutControl( true ) ) {
				return;
			}
			_UpdateButtonStatus( true );
			m_Status = Status.Edit;
			break;
		case Status.WaitHide:
			if ( !IsShowHideLoopLayoutControl( false ) ) {
				return;
			}
			// Restores the back-button visibility that OnShow remembered.
			_SleepProduct();
			GuiManager.Instance.MainMenuShowHideBackButton( m_bIsBackButton );
			m_Status = Status.FinishEdit;
			break;
		case Status.WaitMsg:
			// While the box is open the result is -1. Any other result closes the window, which
			// saves the flags through OnHide.
			int result = Util.CheckMessageBox( ref m_MsgHandle );
			if (result != -1) {
				Hide();
			}
			break;
		}
	}

	protected override void OnShow() {
		base.OnShow();
		{
			_Load();
			_UpdateButtonStatus();
			// Remembers whether the back button was visible so the WaitHide case can restore it.
			m_bIsBackButton = GuiManager.Instance.mainMenu.IsShowBackButton;
			GuiManager.Instance.MainMenuShowHideBackButton( false );
			_WakeUpProduct();
			ShowHideLayoutControl( true, false );
			m_Status = Status.WaitShow;
		}
	}

	protected override void OnHide() {
		base.OnHide();
		{
			// Array slot i stores star class i + 1 in the Db, while attribute slot i is cast
			// directly to CARD_ATTRIBUTE_TYPE.
			for (int i = 0; i < m_FilterClassArray.Length ; i++) {
				Ixrelin.Db.Api.SetAutoSaleFilterClass( i + 1, m_FilterClassArray[ i ].Enable );
			}
			for ( int i = 0; i < m_FilterAttrArray.Length ; i++ ) {
				Ixrelin.Db.Api.SetAutoSaleFilterAttribute( (Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE)i, m_FilterAttrArray[ i ].Enable );
			}
			_ApplyFilterSetting();
			ShowHideLayoutControl( false, false );
			m_Status = Status.WaitHide;
		}
	}
	
	public override bool IsEnableTabButton( ref bool bEnableCollision ) {
		return false;
	}

	private void _Load() {
		for ( int i = 0 ; i < m_FilterClassArray.Length ; i++ ) {
			bool bEffect = Ixrelin.Db.Api.IsAutoSaleFilterClass( i + 1 );
			m_FilterClassArray[ i ].Enable = bEffect;
		}
		
		for ( int i = 0 ; i < m_FilterAttrArray.Length ; i++ ) {
			bool bEffect = Ixrelin.Db.Api.IsAutoSaleFilterAttribute( (Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE)i );
			m_FilterAttrArray[ i ].Enable = bEffect;
		}

		_ApplyFilterSetting();
	}

	/// <summary>
	/// Shows only the first existClass class buttons. For example, 4 leaves one to four stars
	/// visible and hides five and six; 0 hides all six.
	/// </summary>
	private void _UpdateButtonStatus( bool bImmediateColor = false ) {
		int existClass = Ixrelin.Db.Api.GetExistCardClass();

		for ( int i = 0 ; i < MAX_CLASS ; i++ ) {
			bool bIsActive = i < existClass;
			Util.SetActive( m_FilterClassArray[ i ].Obj, bIsActive );
		}

		// Clear is enabled when any class or attribute is switched off, including hidden class
		// buttons.
		bool bIsEnableClear = false;
		for (int i = 0; i < m_FilterClassArray.Length ; i++ ) {
			if ( !m_FilterClassArray[ i ].Enable ) {
				bIsEnableClear = true;
				break;
			}
		}
		for ( int i = 0 ; i < m_FilterAttrArray.Length ; i++ ) {
			if ( !m_FilterAttrArray[ i ].Enable ) {
				bIsEnableClear = true;
				break;
			}
		}
		Util.SetButtonEnable( m_ClearButtons, bIsEnableClear, bImmediateColor );
	}
	
	private void _ApplyFilterSetting() {
	}

	private int _GetClickIndex( GameObject go ) {
		string name = go.name;
		// int.Parse throws if the text after the colon is not a number, or if the name has no
		// colon.
		string[] splitted = name.Split( new char[] { ':' } );
		int index = int.Parse( splitted[ 1 ] );
		return index;
	}

	private void __OnClickClass() {
		// The pressed object is a child of the button, so the indexed name is read from its
		// parent.
		int index = _GetClickIndex( UICamera.currentTouch.pressed.transform.parent.gameObject );
		Util.ConsoleLog( ( !MainLoop.IsTTY() ) ? ( string.Empty ) : ( string.Format( "__OnClickClass() idx:{0}", index ) ) );
		Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01, false );
		// Toggles only the in-memory flag; nothing is saved until OnHide.
		m_FilterClassArray[ index ].Enable = !m_FilterClassArray[ index ].Enable;
		_UpdateButtonStatus();
	}

	private void __OnClickMaskAttribute() {
		int index = _GetClickIndex( UICamera.currentTouch.pressed.transform.parent.gameObject );
		Util.ConsoleLog( ( !MainLoop.IsTTY() ) ? ( string.Empty ) : ( string.Format( "__OnClickMaskAttribute() idx:{0}", index ) ) );
		Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01, false );
		// 属性は作る時から動的なので、ありえない状態は無い
		m_FilterAttrArray[ index ].Enable = !m_FilterAttrArray[ index ].Enable;
		_UpdateButtonStatus();
	}

	private void __OnClickButton_OK() {
		__OnClickButton_OKClear( true );
	}

	private void __OnClickButton_Clear() {
		__OnClickButton_OKClear( false );
	}
	
	/// <summary>
	/// OK does not save here. It opens the message box and waits in WaitMsg; the hide that follows
	/// persists the flags. Clear turns every flag back on, but leaves them unsaved until the window
	/// hides.
	/// </summary>
	private void __OnClickButton_OKClear( bool bIsOk ) {
		Util.ConsoleLog( ( !MainLoop.IsTTY() ) ? ( string.Empty ) : ( "__OnClickButton_OKClear() " + bIsOk ) );
		Util.PlayDecideSE( bIsOk );
		if ( bIsOk ) {
			Util.CheckMessageBox( ref m_MsgHandle, "$card_info_021", "$card_info_025", GuiMessageBox.Buttons.OK );
			m_Status = Status.WaitMsg;
		}
		else {
			for (int i = 0; i < m_FilterClassArray.Length ; i++ ) {
				m_FilterClassArray[ i ].Enable = true;
			}
			for ( int i = 0 ; i < m_FilterAttrArray.Length ; i++ ) {
				m_FilterAttrArray[ i ].Enable = true;
			}
			_UpdateButtonStatus();
		}
	}
}
