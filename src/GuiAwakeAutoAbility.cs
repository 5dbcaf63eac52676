/*
 * Shows a full-screen menu for a card awakening, where the new awake auto-ability either
 * overwrites one of the card's two awake slots or is discarded. Two windows are built from the
 * same layout: Select lists the new ability, the current slots and the overwrite and discard
 * buttons; Ask confirms which slot is overwritten. OnUpdateProduct runs the state machine: it
 * creates both windows, waits until they report hidden, fills them through _Set and fades Select
 * in. Button handlers on this object then set m_iResult and move through states that wait for one
 * window to fade out before the other appears. OK or a confirmed discard queues an async network
 * command and hides the menu; WaitHide waits for both to finish, puts the product to sleep and
 * reaches End, where Result exposes the outcome. Init must run first, and BeginMenu reopens the
 * sleeping menu for another card.
 */
using System.Collections.Generic;

using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.Network;

/// <summary>
/// 覚醒用自動能力表示
/// </summary>
public class GuiAwakeAutoAbility : GuiBaseMenu
{
	// ステータス
	private enum Status
	{
		Init = 0,
		WaitInit,
		InitLayout,
		WaitShow,
		WaitSelect,
		WaitHide,
		WaitMsg,
		WaitDecideOverWrite,
		ToSelectSlot,
		ToDecideOverWrite,
		AskDiscard,
		WaitCommand,
		BeginMenu,
		End,
	};

	/// <summary>
	/// 表示するLayout指定
	/// </summary>
	public enum WindowKind
	{
		Select = 0,
		Ask,
		Max,
	}

	// 自動能力表示種別
	private enum AutoAbilityDisplayKind
	{
		New = 0,
		Select1,
		Select2,
		Delete,
		Max,
	};
	/// <summary>
	/// Two slots: m_Slot, Select1/Select2 and the two overwrite buttons all run in parallel by
	/// index.
	/// </summary>
	private const int MAX_AUTO_ABILITY_SLOT = 2;

	//
	public class Param
	{
		public DbManager.CardInfo m_Card = null;

		public Param(DbManager.CardInfo card)
		{
			m_Card = card;
		}
	}

	public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
	{
		public Param	m_Param;
		public CreateInstanceArg( Param param ) {
			m_Param			= param;
		}
	}

	// ステータス
	private Status					m_Status				= Status.Init;
	private Param					m_Param					= null;

	/// <summary>
	/// Indexed by WindowKind, with one window for Select and one for Ask.
	/// </summary>
	private GuiAwakeAutoAbilityWindow[]	m_WindowInfo		= new GuiAwakeAutoAbilityWindow[(int)WindowKind.Max];

	private DbManager.AutoAbilityItem[]		m_Slot						= new DbManager.AutoAbilityItem[MAX_AUTO_ABILITY_SLOT];

	/// <summary>
	/// Holds 0 or 1 for the overwritten slot, -2 for a discard, and -1 when nothing is chosen or a
	/// choice was cancelled.
	/// </summary>
	private int						m_iResult					= -1;					// 外部連携用に結果を保持しておく

	/// <summary>
	/// 外部引き渡し用
	/// </summary>
	public int Result
	{
		// Returns -1 until End is reached; for example, after slot 1 is confirmed and the hide
		// finishes, it returns 1.
		get{ return (m_Status==Status.End)? m_iResult:-1; }
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
	{
		// A wrong argument type gives null here, and reading arg2.m_Param then throws.
		CreateInstanceArg arg2	= arg as CreateInstanceArg;
		base.Init(arg);
		m_Param					= arg2.m_Param;
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch( m_Status )
		{
		case Status.Init:
			// Both windows are created in the same frame; the next state waits until each reports
			// its hidden state before the menu begins.
			for ( int i = 0; i < (int)WindowKind.Max; i++ )
			{
				m_WindowInfo[i] = GuiAwakeAutoAbilityWindow.Create( this, (WindowKind)i );
			}
			m_Status = Status.WaitInit;
			break;

		case Status.WaitInit:
			if( m_WindowInfo[(int)WindowKind.Select].Cmp.IsShowHideLoopLayoutControl(false) == false ) {
				return;
			}
			if( m_WindowInfo[(int)WindowKind.Ask].Cmp.IsShowHideLoopLayoutControl(false) == false ) {
				return;
			}
			// BeginMenu is also the entry used by the public BeginMenu method, so the first
			// opening and later reopenings share the path into InitLayout.
			m_Status = Status.BeginMenu;
			break;

		case Status.InitLayout:
			{
				// The windows are filled before Select starts fading in, so no stale card data is
				// shown.
				_Set( m_Param.m_Card );

				//
				m_WindowInfo[(int)WindowKind.Select].ShowHide(true, true);
				m_Status = Status.WaitShow;
				break;
			}

		case Status.WaitShow:
			if( m_WindowInfo[(int)WindowKind.Select].Cmp.IsShowHideLoopLayoutControl(true) == false ) {
				return;
			}
			m_Status = Status.WaitSelect;
			break;

		case Status.WaitHide:
			// 待つ
			if( IsHideLoop == false ) {		// 隠れるまで待つ
				return;
			}

			// m_TaskId is set by _CreateCommand; the menu finishes only after that network command
			// is gone.
			if( Util.IsExistTaskId(ref m_TaskId) == true )		// コマンド完了まで待つ
			{
				return;
			}

			// The product is put to sleep rather than destroyed, so BeginMenu can wake it again
			// later.
			_SleepProduct();
			m_Status = Status.End;
			break;

		case Status.ToDecideOverWrite:
			if( m_WindowInfo[(int)WindowKind.Select].Cmp.IsShowHideLoopLayoutControl(false) == false ) {
				return;
			}

			// Ask is shown only after Select has finished fading out, so the two windows never
			// appear together.
			m_WindowInfo[(int)WindowKind.Ask].ShowHide(true, true);
			m_Status = Status.WaitDecideOverWrite;
			break;

		case Status.ToSelectSlot:
			// This is the reverse of ToDecideOverWrite: it waits for Ask to fade out before Select
			// returns.
			if( m_WindowInfo[(int)WindowKind.Ask].Cmp.IsShowHideLoopLayoutControl(false) == false ) {
				return;
			}

			m_WindowInfo[(int)WindowKind.Select].ShowHide(true, true);
			m_Status = Status.WaitSelect;
			break;

		case Status.AskDiscard:
			if( m_WindowInfo[(int)WindowKind.Select].Cmp.IsShowHideLoopLayoutControl(false) == false ) {
				return;
			}

			// 選択ウィンドウフェードアウト後にシステムメッセージ
			GuiMessageBox.Buttons buttons	= GuiMessageBox.Buttons.OKCancel;
			// The box is polled every frame through m_MsgHandle: 0 means OK, 1 means Cancel, and
			// any other value leaves the state unchanged until the player answers.
			int messageResult = Util.CheckMessageBox(
				ref m_MsgHandle,
				"$card_comp_021",
				"$card_comp_047",
				buttons,
				GuiMessageBox.Skin.Default,
				false,
				null,
				Constants.SoundEffectKind.system_se_window_in);

			switch( messageResult )
			{
			case 0:
				// A discard is recorded as -2, while the command receives -1, which _CreateCommand
				// maps to the empty-slot constant.
				m_iResult = -2;
				_CreateCommand(-1);

				Hide();
				break;

			case 1:
				// もう一方の選択ウィンドウを戻す
				m_WindowInfo[(int)WindowKind.Select].ShowHide(true, true);

				// The state returns to WaitShow, so input is re-enabled only after Select has
				// faded back in.
				m_Status = Status.WaitShow;
				break;

			default:
				break;
			}
			break;

		case Status.WaitMsg:
			// The state returns to WaitSelect once the message box gives a result other than -1.
			if( Util.CheckMessageBox(ref m_MsgHandle) != -1 ) {
				// メッセージ終了
				m_Status = Status.WaitSelect;
			}
			break;

		case Status.BeginMenu:
			m_Status	= Status.InitLayout;
			break;
		}
	}

	protected override void OnHide()
	{
		base.OnHide();

		{
			// フェードアウトした後破棄
			m_Status = Status.WaitHide;
		}
	}

	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		// Tab buttons are always disabled while this menu is open.
		return false;
	}

	//============================================================
	/// <summary>
	/// ユーザーがボタンを操作可能かどうか
	/// </summary>
	private bool	 _IsUserDisable()
	{
		// Input is accepted only in WaitSelect, and not even then when the Android back key is set
		// to return home.
		switch (m_Status )
		{
		case Status.WaitSelect:
			// Androidバックキーで閉じるならば、押させない.
			if (GuiManager.Instance.IsAndroidBackKeyToHome())
			{
				return true;
			}
			return false;
		default:
			break;
		}

		return true;
	}

	/// <summary>
	/// メニュー起動
	/// </summary>
	public void BeginMenu(DbManager.CardInfo card)
	{
		// m_Param must already exist from Init; only its card is replaced before the product is
		// woken up.
		m_Param.m_Card	= card;
		_WakeUpProduct();

		m_Status = Status.BeginMenu;
	}

	/// <summary>
	/// 初期表示
	/// </summary>
	private void _Set(DbManager.CardInfo card)
	{
		// 並んでいる順に使用するといった仕様は無いです。awake = trueのスロットを使用
		// 覚醒時はawake = true/false関係なく常に呼ばれるので、ここでもう一度入れ替えチェック
		List<DbManager.AutoAbilityItem> autoAbility = card.GetAutoAbility();

		// 上限数固定なので再取得不要
		m_Slot[0] = m_Slot[1] = null;
		// The awake abilities are taken in list order, stopping at two. For example, with [A
		// awake, B, C awake, D awake], the slots become A and C, and D is ignored.
		int count = 0;
		for (int i = 0; i < autoAbility.Count; i++)
		{
			if (autoAbility[i].awake)
			{
				m_Slot[count++] = autoAbility[i];
			}

			// The check follows the assignment, so count never exceeds MAX_AUTO_ABILITY_SLOT and
			// m_Slot is never indexed out of range.
			if (count >= MAX_AUTO_ABILITY_SLOT)
			{
				break;
			}
		}

		// 覚醒付与自動能力
		DbManager.AutoAbilityItem awakeAbility = Ixrelin.Db.Api.GetAwakeAbility();
		// Both windows show the new ability under the New entry; in the Ask window that entry is
		// the AutoAblityList4 row.
		m_WindowInfo[(int)WindowKind.Select].m_AutoAbilityArray[(int)AutoAbilityDisplayKind.New].Set(awakeAbility);
		m_WindowInfo[(int)WindowKind.Ask].m_AutoAbilityArray[(int)AutoAbilityDisplayKind.New].Set(awakeAbility);

		// 既存の自動能力
		for(int i = 0; i < MAX_AUTO_ABILITY_SLOT; i++)
		{
			DbManager.AutoAbilityItem ability = m_Slot[i];
			GuiAutoAbilityList.AbilityDisplayItem item = m_WindowInfo[(int)WindowKind.Select].m_AutoAbilityArray[(int)AutoAbilityDisplayKind.Select1 + i];
			// An empty slot hides both its row and its overwrite button; for example, with one
			// awake ability, Select2 and Button_2 are hidden.
			bool bFlg = (ability != null);
			Util.SetActive( item.Obj, bFlg );
			Util.SetActive( m_WindowInfo[(int)WindowKind.Select].m_SelectButtonObjArray[i], bFlg );

			if( bFlg == true )
			{
				item.Set(ability);
			}
		}
	}

	// 選択したindex
	private void _CreateCommand(int idx)
	{
		// コマンド生成
		Ixrelin.Db.Api.SetConnectAwakeSlot( (uint)((idx==-1)? Ixrelin.Db.Api.CONNECT_AWAKE_SLOT_EMPTY : idx) );
		// The target slot is set just before this call (-1 becomes CONNECT_AWAKE_SLOT_EMPTY, other
		// values are cast to uint), and the returned task id is polled in WaitHide.
		m_TaskId	= Ixrelin.App.Api.AddMainAsyncCommand( NetworkManager.execCommandCoordinateWithIdentifier, "AwakeAbility" );
	}

	/// <summary>
	/// Buttons call handlers by name with no arguments, so each slot needs its own wrapper.
	/// </summary>
	private void __OnClickOverWrite0()
	{
		__OnClickOverWrite(0);
	}
	private void __OnClickOverWrite1()
	{
		__OnClickOverWrite(1);
	}
	private void __OnClickOverWrite(int idx)
	{
		Util.ConsoleLog((!MainLoop.IsTTY())? string.Empty : "__OnClickOverWrite() idx: "+idx);
		if( _IsUserDisable() == true ) {
			return;
		}
		Util.PlayDecideSE(true);

		// The chosen slot's ability fills the Ask window's Delete entry (red background) while
		// Select fades out; ToDecideOverWrite then brings in Ask.
		m_iResult = idx;
		m_WindowInfo[(int)WindowKind.Ask].m_AutoAbilityArray[(int)AutoAbilityDisplayKind.Delete].Set(m_Slot[idx]);
		m_WindowInfo[(int)WindowKind.Select].ShowHide(false, true);
		m_Status = Status.ToDecideOverWrite;
	}

	private void __OnClickDiscard()
	{
		Util.ConsoleLog((!MainLoop.IsTTY())? string.Empty : "__OnClickDiscard()");
		if( _IsUserDisable() == true ) {
			return;
		}
		Util.PlayDecideSE(false);

		// The confirmation box is opened by AskDiscard only after this fade-out has finished.
		m_WindowInfo[(int)WindowKind.Select].ShowHide(false, true);
		m_Status = Status.AskDiscard;
	}

	private void __OnClickOK()
	{
		Util.ConsoleLog((!MainLoop.IsTTY())? string.Empty : "__OnClickOK()");
		// OK is accepted only in WaitDecideOverWrite, where m_iResult already holds the slot
		// chosen by __OnClickOverWrite.
		if( m_Status != Status.WaitDecideOverWrite ) {
			return;
		}

		Util.PlayDecideSE(true);

		_CreateCommand(m_iResult);

		m_WindowInfo[(int)WindowKind.Ask].ShowHide(false, true);
		// Hide leads to OnHide, which sets WaitHide, where the command is awaited.
		Hide();
	}

	private void __OnClickCancel()
	{
		Util.ConsoleLog((!MainLoop.IsTTY())? string.Empty : "__OnClickCancel()");
		if( m_Status != Status.WaitDecideOverWrite ) {
			return;
		}
		// Cancelling clears the chosen slot, so Result cannot report a slot that was not
		// confirmed.
		m_iResult	= -1;
		Util.PlayDecideSE(false);

		m_WindowInfo[(int)WindowKind.Ask].ShowHide(false, true);
		m_Status = Status.ToSelectSlot;
	}

	//============================================================
	/// <summary>
	/// 前面に表示する親ウィンドウ
	/// </summary>
	private class GuiAwakeAutoAbilityWindow : GuiBaseWindow
	{
		private WindowKind					m_Kind;
		private GuiProduct					m_Parent;

		/// <summary>
		/// Indexed by AutoAbilityDisplayKind; _Init assigns all four entries for both window kinds,
		/// mapping them to different layout rows per kind.
		/// </summary>
		public GuiAutoAbilityList.AbilityDisplayItem[]		m_AutoAbilityArray		= new GuiAutoAbilityList.AbilityDisplayItem[(int)AutoAbilityDisplayKind.Max];
		/// <summary>
		/// Only indexes 0 and 1, the two overwrite buttons, are filled.
		/// </summary>
		public UnityEngine.GameObject[]						m_SelectButtonObjArray	= new UnityEngine.GameObject[(int)AutoAbilityDisplayKind.Max];

		/// <summary>
		/// 生成
		/// </summary>
		public static GuiAwakeAutoAbilityWindow Create(GuiProduct parent, WindowKind kind )
		{
			// Both window kinds instantiate the same layout as children of the parent; the method
			// returns null if creation fails.
			UnityEngine.GameObject layoutGameObject	= parent.CreateControl(GuiManager.ResourcePack.ResidentPack,
																  GuiManager.ResidentResource.g_LayoutCardCompositionAutoAbilityLevelUpWindow2, null,
																  new GuiProduct.CreateControlInstanceArg(parent.gameObject, 0));
			GuiAwakeAutoAbilityWindow window = null;
			if ( layoutGameObject )
			{
				// m_Kind and m_Parent are set before _Init because _Init reads both.
				window					= layoutGameObject.AddComponent<GuiAwakeAutoAbilityWindow>();
				window.m_Kind			= kind;
				window.m_Parent			= parent;
				window._Init();
			}

			return window;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		private void _Init()
		{
			// m_CreatePanel is set before base._Init, and m_Panel is used at the end of this
			// method for the depth.
			m_CreatePanel				= true;

			// レイアウトオブジェクト名
			UnityEngine.GameObject layoutGameObject	= gameObject;
			GuiProduct	 playout				= layoutGameObject.GetComponent<GuiProduct>();

			// 3択
			layoutGameObject	= playout.GetLayoutControl("ListTitle4");
			// These three rows are activated before base._Init and then set per kind further down.
			Util.SetActive(layoutGameObject, true);
			layoutGameObject	= playout.GetLayoutControl("AutoAblityList4");
			Util.SetActive(layoutGameObject, true);
			layoutGameObject	= playout.GetLayoutControl("Button_ok");
			Util.SetActive(layoutGameObject, true);
			
			base._Init();

			// -----

			bool bSelect				= (m_Kind==WindowKind.Select);

			// 共通
			layoutGameObject			= playout.GetLayoutControl("window");
			UILabel header				= Util.GetComponent<UILabel>(layoutGameObject, "Label_header", true);
			Util.SetText(header, Util.GetGuiText("$card_comp_021"), true);

			// The Select window shows the new ability in the top row and the removed one in row 4
			// (hidden); the Ask window swaps them, putting the removed ability on top with a red
			// background.
			var kindNew					= (bSelect==true)? AutoAbilityDisplayKind.New : AutoAbilityDisplayKind.Delete;
			layoutGameObject			= playout.GetLayoutControl("AutoAblityList");
			m_AutoAbilityArray[(int)kindNew]	= new GuiAutoAbilityList.AbilityDisplayItem(layoutGameObject);
			if( kindNew == AutoAbilityDisplayKind.Delete )
			{
				m_AutoAbilityArray[(int)kindNew].SetEnableRedBack(true);
			}

			layoutGameObject			= playout.GetLayoutControl("ListTilte");
			UILabel selectLabel1		= Util.GetComponent<UILabel>(layoutGameObject, "Label_Select", true);
			Util.SetText(selectLabel1, Util.GetGuiText( (bSelect==true)? "$card_comp_031":"$card_comp_028" ), true);

			// 個別
			// 選択
			layoutGameObject			= playout.GetLayoutControl("ListTitle2");
			UILabel list2Label			= Util.GetComponent<UILabel>(layoutGameObject, "Label", true);
			Util.SetText(list2Label, Util.GetGuiText( (bSelect==true)? "$card_comp_023":"$card_comp_027" ), true);

			layoutGameObject			= playout.GetLayoutControl("ListTitle3");
			UILabel list3Label			= Util.GetComponent<UILabel>(layoutGameObject, "Label_Select", true);
			Util.SetText(list3Label, Util.GetGuiText( (bSelect==true)? "$card_comp_024":"$card_comp_031" ), true);

			layoutGameObject			= playout.GetLayoutControl("AutoAblityList2");
			m_AutoAbilityArray[(int)AutoAbilityDisplayKind.Select1]	= new GuiAutoAbilityList.AbilityDisplayItem(layoutGameObject);
			Util.SetActive(layoutGameObject, bSelect);
			layoutGameObject			= playout.GetLayoutControl("AutoAblityList3");
			m_AutoAbilityArray[(int)AutoAbilityDisplayKind.Select2]	= new GuiAutoAbilityList.AbilityDisplayItem(layoutGameObject);
			Util.SetActive(layoutGameObject, bSelect);

			// 確認
			layoutGameObject			= playout.GetLayoutControl("ListTitle4");
			Util.SetActive(layoutGameObject, false);
			var kindOld					= (bSelect==true)? AutoAbilityDisplayKind.Delete : AutoAbilityDisplayKind.New;
			layoutGameObject			= playout.GetLayoutControl("AutoAblityList4");
			m_AutoAbilityArray[(int)kindOld]	= new GuiAutoAbilityList.AbilityDisplayItem(layoutGameObject);
			Util.SetActive(layoutGameObject, (bSelect==true)? false : true);

			layoutGameObject			= playout.GetLayoutControl("Button_cancel");
			// The same button discards in Select and cancels in Ask; all handlers are methods on
			// the parent menu's object.
			Util.SetUpButton( layoutGameObject, m_Parent.gameObject, (bSelect==true) ? "__OnClickDiscard" : "__OnClickCancel", (bSelect==true) ? "$card_comp_026" : "$sys_cancel", "Button" );

			layoutGameObject			= playout.GetLayoutControl("Button_1");
			m_SelectButtonObjArray[0]		= Util.SetUpButton( layoutGameObject, m_Parent.gameObject, "__OnClickOverWrite0", "$card_comp_025", "Button" );
			Util.SetActive(layoutGameObject, bSelect);

			layoutGameObject			= playout.GetLayoutControl("Button_2");
			m_SelectButtonObjArray[1]		= Util.SetUpButton( layoutGameObject, m_Parent.gameObject, "__OnClickOverWrite1", "$card_comp_025", "Button" );
			Util.SetActive(layoutGameObject, bSelect);

			layoutGameObject			= playout.GetLayoutControl("Button_ok");
			Util.SetUpButton( layoutGameObject, m_Parent.gameObject, "__OnClickOK", "$sys_answer_01", "Button" );
			// OK appears only in the Ask window, where __OnClickOK checks for WaitDecideOverWrite.
			Util.SetActive(layoutGameObject, !bSelect);

			// The panel depth is raised to the high card-detail value so these windows draw in
			// front.
			m_Panel.depth				= Util.GetCardDetailPanelDepthHigh();

			// 全てのAbilityにColliderをつけない
			for(int i = 0; i < m_AutoAbilityArray.Length; i++ )
			{
				// Removing the box colliders keeps the ability rows from catching taps.
				Util.RemoveComponent<UnityEngine.BoxCollider>(m_AutoAbilityArray[i].Obj, true);
			}
		}
	}
};
