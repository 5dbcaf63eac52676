/*
 * Builds a generic dialog from a layout prefab. CreateInstance hands a Param to the GUI manager,
 * which adds this component and calls Init to store that Param. On the first update, each control
 * in m_ControlDict is sorted by a substring of its GameObject name and filled from the Param's
 * text ids, button ids and per-kind setting lists. Entries are matched by the order in which
 * controls of that kind are met. The window then waits for its show animation and takes a button
 * click as the answer. By default it closes itself, and GetResult reports the answer once the hide
 * animation ends.
 */
using System;

using UnityEngine;
using Ixrelin.Gui;

public class GuiLayoutWindow : GuiProduct
{
	#region 型/定数
	
	/// <summary>
	/// Steps of the per-frame state machine in OnUpdateProduct, normally Init, WaitShow,
	/// WaitSelect, WaitHide, End; WaitHide is entered only through Close.
	/// </summary>
	private enum Status
	{
		Init,
		WaitShow,
		WaitSelect,
		WaitHide,
		End,
	};
	
	/// <summary>
	/// Entries are used by position: text id n, button id n and setting n apply to the n-th control
	/// of that kind, in the order m_ControlDict enumerates them.
	/// </summary>
	public class Param
	{
		public GuiManager.ResourcePack	m_ResourcePack;
		public string					m_SubRes					= "";
		public Constants.SortId			m_SortId					= Constants.SortId.Default;
		
		public string					m_strTitleTextId			= "";
		public string[]					m_strTextIds				= null;
		public string[]					m_strButtonIds				= null;
		/// <summary>
		/// When true, a click records the answer but leaves the window open, and GetResult returns
		/// the answer without waiting for End; Close sets it back to false.
		/// </summary>
		public bool						m_bDisableAutoHide			= false;
		public bool						m_bEnableWindowInOutSE		= true;
		/// <summary>
		/// When null every click plays ok01; otherwise the clicked button index selects the entry.
		/// </summary>
		public Constants.SoundEffectKind[] m_ButtonClickSEs			= null;
		
		public System.Collections.Generic.List<TextInfo.Setting>			m_TextSettingList			= new System.Collections.Generic.List<TextInfo.Setting>();
		public System.Collections.Generic.List<InputInfo.Setting>			m_InputSettingList			= new System.Collections.Generic.List<InputInfo.Setting>();
		public System.Collections.Generic.List<CheckBoxInfo.Setting>		m_CheckBoxSettingList		= new System.Collections.Generic.List<CheckBoxInfo.Setting>();
		public System.Collections.Generic.List<ComboBoxInfo.Setting>		m_ComboBoxSettingList		= new System.Collections.Generic.List<ComboBoxInfo.Setting>();
		public System.Collections.Generic.List<ToggleButtonInfo.Setting>	m_ToggleButtonSettingList	= new System.Collections.Generic.List<ToggleButtonInfo.Setting>();
		
		public Param()
		{
		}
		
		/// <summary>
		/// Defaults sortId to MessageBox, unlike the field initializer's Default, so the two
		/// constructors produce different sort ids.
		/// </summary>
		public Param(
			GuiManager.ResourcePack	pack,
			string					subRes,
			string					strTitleTextId		= "",
			string[]				strTextIds			= null,
			string[]				strButtonIds		= null,
			string[]				strInputIds			= null,
			Constants.SortId		sortId				= Constants.SortId.MessageBox
			)
		{
			this.m_ResourcePack		= pack;
			this.m_SubRes			= subRes;
			this.m_SortId			= sortId;
			
			this.SetTitle( strTitleTextId );
			this.SetTextIds( strTextIds );
			this.SetButtonIds( strButtonIds );
		}

		public void SetTitle( string str )
		{
			m_strTitleTextId = str;
		}

		public void SetTextIds( string[] array )
		{
			m_strTextIds = array;
		}

		public void SetButtonIds( string[] array )
		{
			m_strButtonIds = array;
		}
	};
	#endregion
	
	
	#region 変数
	
	private Status						m_Status			= Status.Init;
	private Param						m_Param				= null;
	private int							m_iSelectAnswer		= -1;	// 選択中の回答 未選択時は-1
	
	private System.Collections.Generic.List<InputInfo>			m_InputList			= new System.Collections.Generic.List<InputInfo>();
	private System.Collections.Generic.List<TextInfo>			m_TextList			= new System.Collections.Generic.List<TextInfo>();
	private System.Collections.Generic.List<CheckBoxInfo>		m_CheckBoxList		= new System.Collections.Generic.List<CheckBoxInfo>();
	private System.Collections.Generic.List<ComboBoxInfo>		m_ComboBoxList		= new System.Collections.Generic.List<ComboBoxInfo>();
	private System.Collections.Generic.List<ToggleButtonInfo>	m_ToggleButtonList	= new System.Collections.Generic.List<ToggleButtonInfo>();
	
	/// <summary>
	/// Buttons whose name contains the login button control name go to m_LogInButtonList and the
	/// rest to m_ButtonList, but both share one click index counter during setup.
	/// </summary>
	private System.Collections.Generic.List<GameObject>			m_ButtonList		= new System.Collections.Generic.List<GameObject>();
	private System.Collections.Generic.List<GameObject>			m_LogInButtonList	= new System.Collections.Generic.List<GameObject>();
	#endregion
	
	#region public インタフェース
	// 生成要求
	private class CreateInstanceArg : Api.CreateInstanceArg
	{
		public Param	m_Param;
			
		/// <summary>
		/// Carries the Param through Api.CreateInstance so Init can recover it from the base-typed
		/// argument.
		/// </summary>
		public CreateInstanceArg( Param param ) : base( param.m_SortId, null, null)
		{
			m_Param			= param;
		}
	}
	
	/// <summary>
	/// The sub-resource name is used as both sub-resource and asset name; the returned handle is
	/// the one Api.CreateInstance leaves on the argument.
	/// </summary>
	public static Api.GuiHandle CreateInstance( Param param )
	{
		CreateInstanceArg arg = new CreateInstanceArg( param );
		GuiManager.ResourcePack pack = param.m_ResourcePack;
		string subRes = param.m_SubRes;
		string assetName = param.m_SubRes;
		// ここから先処理するのは派生クラスのインスタンス生成
		arg.m_AddComponentType = typeof(GuiLayoutWindow);
		Api.CreateInstance( pack, subRes, assetName, arg );

		return arg.Handle;
	}
	
	/// <summary>
	/// Each array property copies its list with ToArray, so callers get a snapshot and changing the
	/// array does not change the window's lists.
	/// </summary>
	public InputInfo[] InputArray
	{
		get
		{
			return m_InputList.ToArray();
		}
	}
	
	public CheckBoxInfo[] CheckBoxArray
	{
		get
		{
			return m_CheckBoxList.ToArray();
		}
	}
	
	public ComboBoxInfo[] ComboBoxArray
	{
		get
		{
			return m_ComboBoxList.ToArray();
		}
	}
	
	public ToggleButtonInfo[] ToggleButtonArray
	{
		get
		{
			return m_ToggleButtonList.ToArray();
		}
	}
	
	
	public GameObject[] ButtonArray
	{
		get
		{
			return m_ButtonList.ToArray();
		}
	}
	
	
	public GameObject[] LogInButtonArray
	{
		get
		{
			return m_LogInButtonList.ToArray();
		}
	}

	/// <summary>
	/// The cast expects an argument built by CreateInstance; any other Api.CreateInstanceArg throws
	/// here.
	/// </summary>
	public override void Init( Api.CreateInstanceArg tag )
	{
		CreateInstanceArg arg = (CreateInstanceArg)tag;
		base.Init( arg );
		m_Param			= arg.m_Param;

	}
	
	/// <summary>
	/// Returns -1 while nothing is chosen. With auto-hide, e.g. after clicking button 1, this gives
	/// -1 during WaitHide and 1 once the status reaches End; with auto-hide disabled the latest
	/// click is returned at once.
	/// </summary>
	public int GetResult()
	{
		if( m_Param.m_bDisableAutoHide )
		{
			return m_iSelectAnswer;
		}
		else
		{
			return ( m_Status == Status.End ) ? m_iSelectAnswer : -1;
		}
	}

	#endregion
	
	#region GuiProduct::継承メンバ
	/// <summary>
	/// Marks the base show action as skipped and starts the layout control hidden, so the window
	/// appears only when the Init step calls ShowHideLayoutControl(true).
	/// </summary>
	protected override void OnStartProduct() 
	{
		m_bIsSkipShowAction = true;
		
		SetupShowHideLayoutControl( false );
		
		base.OnStartProduct();
	}
	
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		// Init runs once; WaitShow and WaitHide poll the animation each frame, while WaitSelect
		// and End do nothing until a click or Close changes the status.
		switch( m_Status )
		{
			case Status.Init:
			{
				GuiLayoutControl control = gameObject.GetComponent<GuiLayoutControl>();
				
				// Counts buttons of both kinds and picks both the button id and the handler name
				// __OnClickButton_j; a button past the end of the id array is still counted and
				// listed, but not set up.
				int j = 0;
				
				foreach( string key in m_ControlDict.Keys )
				{
					GameObject go;
					m_ControlDict.TryGetValue( key, out go );
					
					// Computed first because these two name checks also route controls into the
					// button and input branches below.
					bool LoginButtonControl = ( go.name.IndexOf( GuiManager.SystemMenuResource.g_LoginButtonControl.ToString() ) > (-1) );
					bool SmallInputControl = ( go.name.IndexOf( GuiManager.ResidentResource.g_UserCodeInputControl.ToString() ) > (-1) );
					
					//gameObject.name を比較して、処理を振り分ける。
					if ( go.name.IndexOf( GuiManager.ResidentResource.g_WindowControl.ToString() ) > (-1) )
					{
						// ウィンドウテキスト処理
						Util.SetText( Util.GetComponent<UILabel>( go, "Label_header" ), Util.GetGuiText(m_Param.m_strTitleTextId) );
					}
					else if ( ( go.name.IndexOf( GuiManager.ResidentResource.g_ButtonControl.ToString() ) > (-1) ) || LoginButtonControl )
					{
						// ボタン処理
						if( ( m_Param.m_strButtonIds != null ) && ( j < m_Param.m_strButtonIds.Length ) )
						{
							// The handler name string must match one of the __OnClickButton_N
							// methods defined below.
							Util.SetUpButton(go, gameObject, "__OnClickButton_" + j.ToString(), m_Param.m_strButtonIds[j], "Button" );
						}
						
						if( LoginButtonControl )
						{
							m_LogInButtonList.Add(go);
						}
						else
						{
							m_ButtonList.Add(go);
						}
						
						j++;
					}
					else if ( ( go.name.IndexOf( GuiManager.ResidentResource.g_MainMenuScrollLabel.ToString() ) > (-1) ) 
							||( go.name.IndexOf( GuiManager.ResidentResource.g_Info24px3LineLabel.ToString() ) > (-1) )
						)
					{
						//ラベル処理
						TextInfo info = new TextInfo( go );
						
						// The number of labels already collected is this label's index. For
						// example, with two text ids the first two labels get them and a third
						// gets only its setting, if one exists. The text id is set after the
						// setting is applied.
						int i = m_TextList.Count;
						if( i < m_Param.m_TextSettingList.Count )
						{
							TextInfo.Setting s = m_Param.m_TextSettingList[i];
							s.Apply( info );
						}
						
						if( ( m_Param.m_strTextIds != null ) && ( i < m_Param.m_strTextIds.Length ) )
						{
							info.SetText( m_Param.m_strTextIds[i] );
						}

						m_TextList.Add(info);
					}
					else if ( ( go.name.IndexOf( GuiManager.ResidentResource.g_UserInfoInputControl.ToString() ) > (-1) ) 
							||( SmallInputControl ) )
					{
						// インプット処理
						InputInfo info = new InputInfo( go );
						
						int i = m_InputList.Count;
						// The input is emptied before its setting is applied, so any preset text
						// can come only from the setting.
						info.text = string.Empty;
						if( i < m_Param.m_InputSettingList.Count )
						{
							InputInfo.Setting s = m_Param.m_InputSettingList[i];
							s.Apply( info );
						}
						
						m_InputList.Add(info);
					}
					else if ( go.name.IndexOf( GuiManager.ResidentResource.g_Checkbox.ToString() ) > (-1) )
					{
						CheckBoxInfo info = new CheckBoxInfo( go );
						
						// Same positional rule as labels: the n-th checkbox gets the n-th checkbox
						// setting, and extra checkboxes keep their prefab state.
						int i = m_CheckBoxList.Count;
						if( i < m_Param.m_CheckBoxSettingList.Count )
						{
							CheckBoxInfo.Setting s = m_Param.m_CheckBoxSettingList[i];
							s.Apply( info );
						}

						m_CheckBoxList.Add(info);
					}
					else if ( ( go.name.IndexOf( GuiManager.ResidentResource.g_PopupList.ToString() ) > (-1) ) )
					{
						ComboBoxInfo info = new ComboBoxInfo( go );
						
						int i = m_ComboBoxList.Count;
						if( i < m_Param.m_ComboBoxSettingList.Count )
						{
							ComboBoxInfo.Setting s = m_Param.m_ComboBoxSettingList[i];
							s.Apply( info );
						}
						
						m_ComboBoxList.Add(info);
					}
					else if ( ( go.name.IndexOf( GuiManager.ResidentResource.g_ConfigToggleButton.ToString() ) > (-1) ) )
					{
						ToggleButtonInfo info = new ToggleButtonInfo( go );
						
						int i = m_ToggleButtonList.Count;
						if( i < m_Param.m_ToggleButtonSettingList.Count )
						{
							ToggleButtonInfo.Setting s = m_Param.m_ToggleButtonSettingList[i];
							s.Apply( info );
						}
						
						m_ToggleButtonList.Add(info);
					}
				}
				
				
				// Runs after every control is wired: the collision mask is created, the show
				// animation starts, and the window-in sound plays only if enabled.
				GuiManager.Instance.CreateCollisionMask( gameObject );
				ShowHideLayoutControl( true );
				
				if( m_Param.m_bEnableWindowInOutSE  )
				{
					_playSE( Constants.SoundEffectKind.system_se_window_in );
				}
				m_Status = Status.WaitShow;
				break;
			}
			case Status.WaitShow:
			{
				// Returning keeps WaitShow until the show loop reports done; only then does the
				// status allow clicks.
				if( !IsShowHideLoopLayoutControl( true ) )
				{
					return;
				}
				m_Status = Status.WaitSelect;
				break;
			}
			case Status.WaitSelect:
			{
				break;
			}
			case Status.WaitHide:
			{
				// Stays in WaitHide until the hide loop ends; reaching End is what lets GetResult
				// release the answer in auto-hide mode.
				if( !IsShowHideLoopLayoutControl( false ) )
				{
					return;
				}
				
				m_Status = Status.End;
				break;
			}
			case Status.End:
			{
				break;
			}
		}
	}
	
	protected override void OnHide()
	{
	}
	#endregion
	#region GuiWindow::純粋仮想関数
	#endregion

	#region GuiLayoutWindow::Virtual関数
	#endregion
	
	#region GuiLayoutWindow::メンバ関数
	// 回答をクリア
	public void ClearAnswer()
	{
		m_iSelectAnswer = -1;
	}
	
	/// <summary>
	/// Clearing m_bDisableAutoHide makes GetResult wait for End again. Both the base Hide and the
	/// layout hide animation start here, and WaitHide then polls for the end.
	/// </summary>
	public void Close()
	{
		m_Param.m_bDisableAutoHide = false;
		Hide();
		ShowHideLayoutControl( false );
		m_Status = Status.WaitHide;
	}
	
	/// <summary>
	/// Refreshes only the first login button's labels, and rewrites the third collected label with
	/// the login info string when at least three labels exist.
	/// </summary>
	public void UpdateLogInButton()
	{
		var logInButtons = LogInButtonArray;
		
		// ボタンの階層ラベルを切り替える
		if ( (logInButtons != null)
			&&( 0 < logInButtons.Length )
			)
		{
			Util.UpdateLoginButton( logInButtons[0] );
		}		
		
		// ログインデータのラベルを切り替える serial + covline
		if( 3 <= m_TextList.Count )
		{
			TextInfo info = m_TextList[2];
			string infoStr = Util.GetLoginInfoString();
			info.SetText( infoStr );
		}
	}
	
	#endregion

	#region オーバーライド可能なイベントハンドラ
	#endregion
	
	#region 制御用
	/// <summary>
	/// Always reports tab buttons as disabled and leaves bEnableCollision unchanged.
	/// </summary>
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		return false;
	}
	#endregion
	
	#region イベントハンドラ
	void _playSE( Constants.SoundEffectKind kind )
	{
		Api.PlaySE( kind );
	}
	
	/// <summary>
	/// Fixed handler names reached through the name string built in the Init step; each forwards
	/// its own index.
	/// </summary>
	void __OnClickButton_0()
	{
		__OnClickButton( 0 );
	}

	void __OnClickButton_1()
	{
		__OnClickButton( 1 );
	}

	void __OnClickButton_2()
	{
		__OnClickButton( 2 );
	}

	void __OnClickButton_3()
	{
		__OnClickButton( 3 );
	}

	void __OnClickButton_4()
	{
		__OnClickButton( 4 );
	}
	
	void __OnClickButton_5()
	{
		__OnClickButton( 5 );
	}
	
	/// <summary>
	/// Clicks outside WaitSelect are ignored, so presses during the show or hide animation or after
	/// End change nothing. Example: with auto-hide on, clicking button 2 stores 2, plays
	/// m_ButtonClickSEs[2] or ok01, then calls Close.
	/// </summary>
	void __OnClickButton(int idx)
	{
		// Logs the index only when MainLoop.IsTTY() is true; otherwise an empty string is logged.
		Util.ConsoleLog ( ( MainLoop.IsTTY () ? "on click !! " + idx.ToString () : string.Empty ) );
		if( m_Status != Status.WaitSelect )
		{
			return;
		}
		m_iSelectAnswer	= idx;
		_playSE( (m_Param.m_ButtonClickSEs == null) ? Constants.SoundEffectKind.ok01 : m_Param.m_ButtonClickSEs[idx] );
		if( m_Param.m_bDisableAutoHide )
		{
		}
		else
		{
			Close();
		}
	}
		
	#endregion
}
