/*
 * Runs a login bonus screen as a per-frame state machine driven by OnUpdateProduct. Init reads the
 * bonus list, counters and granted reward from the Db API for either the normal or special bonus,
 * fills every label, slot and card display, then starts the show animation. WaitShow waits for the
 * layout to appear and notifies GuiManager, WaitSelect updates card displays each frame, and
 * closing through the button or back key calls Hide. OnHide switches to WaitHide, which ends with
 * either a result of 0 in window mode or self-destruction otherwise, and GetResult reports -1
 * until End.
 */
using UnityEngine;
using System.Collections.Generic;

using Db = Ixrelin.Db.DbManager;
using Constants = Ixrelin.Gui.Constants;
using GuiText = Ixrelin.Gui.GuiText;
using GuiManager = Ixrelin.Gui.GuiManager;
using Util = Ixrelin.Gui.Util;


//==========================================================================================

// ログインボーナス
public class GuiLoginBonus : GuiProduct
{
	// アイテムの最大数
	public const int MAX_ITEM = 16;


	//==========================================================================================

	// 状態
	private enum Status
	{
		Init,
		WaitShow,
		WaitSelect,
		WaitHide,
		End,
	}

	/// <summary>
	/// Starting in Init makes the first update build the whole screen exactly once.
	/// </summary>
	private Status				m_Status		= Status.Init;
	private Param				m_Param			= null;
	/// <summary>
	/// Stays -1 unless window mode reaches End, where it becomes 0.
	/// </summary>
	private int					m_Result		= -1;
	/// <summary>
	/// Filled in Init from card rewards in the list and the granted reward, then updated every
	/// frame in WaitSelect.
	/// </summary>
	private List<Ixrelin.Gui.CardDisplayInfo>		m_CardDisplayInfoList	= new List<Ixrelin.Gui.CardDisplayInfo>();

	//==========================================================================================
	// 初期化
	//==========================================================================================
	// 生成パラメータ
	public class Param
	{
		public Constants.SortId		m_SortId;
		public bool					m_bIsWindow;
		public bool					m_bIsSpecial;

		public Param(
			bool	bIsWindow,
			bool	bIsSpecial
		){
			m_bIsWindow		= bIsWindow;
			m_bIsSpecial	= bIsSpecial;
			// Window mode sorts into the in-menu window layer, otherwise the Fade layer;
			// CreateInstanceArg passes this on to its base.
			m_SortId		= (bIsWindow) ? Constants.SortId.Window_In_Menu : Constants.SortId.Fade;
		}
	}


	// 生成引数
	public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
	{
		public Param				m_Param;

		public CreateInstanceArg(
			Param					param
		) : base(
			param.m_SortId
		){
			m_Param	= param;
		}
	}


	//------------------------------------------------------------------------------------------
	// 初期化
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
	{
		// The cast throws if a different argument type is passed in, and m_Param must be set
		// before the first update reads it.
		CreateInstanceArg	arg	= (CreateInstanceArg)tag;
		base.Init(arg);
		m_Param				= arg.m_Param;
		// Only window mode can take focus.
		m_bIsCanFocus		= (m_Param.m_bIsWindow) ? true : false;
	}

	// 開始
	protected override void OnStartProduct()
	{
		m_bIsSkipShowAction	= true;
		base.OnStartProduct();
	}

	// 終了
	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
		// Runs after base teardown and complements the SetNextMenuFinish call made once the screen
		// appears.
		GuiManager.Instance.SetPrevMenuFinish();
	}

	//==========================================================================================
	// 更新
	//==========================================================================================
	// 更新
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch(m_Status){
		// 初期化
		case Status.Init:
		{
			// Only the title depends on normal or special, while the menu tab always comes from
			// the LoginBonus mode.
			GuiManager.MenuMode mode = (m_Param.m_bIsSpecial == true) ? GuiManager.MenuMode.ListLoginBonusSpecialRewardTop : GuiManager.MenuMode.ListLoginBonusTop;
			var tbtitle = GuiManager.Instance.GetMainMenuTitleTextId(mode);
			GuiMainMenu.TabKind		menuTab			= GuiManager.Instance.GetMenuModeToTab(GuiManager.MenuMode.LoginBonus);
			List<Db.LogInItem>			item_list		= Ixrelin.Db.Api.GetLoginBonusItem(m_Param.m_bIsSpecial);
			UILabel						helpRecepture	= null;
			GameObject	scrn;

			// 遷移アニメをスキップ
			SetupShowHideLayoutControl();

			// メインメニューのBGを生成
			if(menuTab != GuiMainMenu.TabKind.Max && m_Param.m_bIsWindow == false){
				GuiManager.Instance.CreateMainMenuBg(this, menuTab);
			}

			// タイトル
			scrn	= GetLayoutControl("TitleLabel");
			if(scrn != null){
				Util.SetText(scrn.GetComponentInChildren<UILabel>(), Util.GetGuiText(tbtitle));
			}

			// リスト上部の文
			scrn	= GetLayoutControl("ListTitle");
			if(scrn != null){
				// If Util.isPlural reports the count as plural, the _02 text is used, otherwise
				// _01, and the count is formatted into it.
				int	ticket_num	= Ixrelin.Db.Api.GetLoginBonusReserveTicket(m_Param.m_bIsSpecial);
				string msg		= string.Format(new GuiText((Util.isPlural(ticket_num) == true) ? "$login_003_02" : "$login_003_01").GetDisplayText(),ticket_num);
				Util.SetText(scrn.GetComponentInChildren<UILabel>(), Util.GetGuiText(msg));
			}

			// リセットされるまでの時間
			scrn	= GetLayoutControl("TimeLabel_01");
			if(scrn != null){
				int	day_num	= Ixrelin.Db.Api.GetLoginBonusReserveDay(m_Param.m_bIsSpecial);
				int	ticket_num	= Ixrelin.Db.Api.GetLoginBonusReserveTicket(m_Param.m_bIsSpecial);
				// For the normal bonus only, more remaining days than tickets selects
				// $login_001_03; for example 5 days and 3 tickets. The special bonus always uses
				// $login_001.
				if(day_num > ticket_num && m_Param.m_bIsSpecial == false){
					Util.SetText(scrn.GetComponentInChildren<UILabel>(), Util.GetGuiText("$login_001_03"));
				}else{
					Util.SetText(scrn.GetComponentInChildren<UILabel>(), Util.GetGuiText("$login_001"));
				}
			}

			// リセットされるまでの日数
			scrn	= GetLayoutControl("TimeLabel_02");
			if(scrn != null){
				int	reserve_num	= Ixrelin.Db.Api.GetLoginBonusReserveDay(m_Param.m_bIsSpecial);
				string msg		= string.Format(new GuiText((Util.isPlural(reserve_num) == true) ? "$login_002_02" : "$login_002_01").GetDisplayText(),reserve_num);
				Util.SetText(scrn.GetComponentInChildren<UILabel>(), Util.GetGuiText(msg));
			}

			// 受け取り方法
			scrn	= GetLayoutControl("HelpLabel");
			if(scrn != null){
				UILabel	label	= Util.GetComponent<UILabel>(scrn, "Label");
				Util.SetText(label, Util.GetGuiText((m_Param.m_bIsSpecial == true) ? "$login_005_02" : "$login_005_01"));
				// Kept so HelpLabel2 can copy its style; HelpLabel2 stays unfilled when HelpLabel
				// is missing.
				helpRecepture	= label;
			}

			scrn	= GetLayoutControl("HelpLabel2");
			if(scrn != null && helpRecepture != null){
				Util.SetText(helpRecepture);
				UILabel	_helpRecepture	= Util.GetComponent<UILabel>(scrn, "Label_Description");
				// Font, effect, spacing and effect color are copied so the scroll-view description
				// matches the first help label before it gets the same text.
				_helpRecepture.trueTypeFont	= helpRecepture.trueTypeFont;
				_helpRecepture.effectStyle	= helpRecepture.effectStyle;
				_helpRecepture.spacingX		= helpRecepture.spacingX;
				_helpRecepture.spacingY		= helpRecepture.spacingY;

				Util.SetLabelEffectColor(_helpRecepture, helpRecepture.effectColor);
				Util.SetScrollViewText(_helpRecepture, Util.GetGuiText((m_Param.m_bIsSpecial == true) ? "$login_005_02" : "$login_005_01"));
			}
			
			// ログボカード獲得演出のためのインデックス指定
			int	result_index	= (m_Param.m_bIsWindow) ? Ixrelin.Db.Api.GetLoginBonusResultIndex(m_Param.m_bIsSpecial) : -1;

			// リスト
			for(int i = 0;i < MAX_ITEM;i++){
				// With 10 items, slots 1 to 10 are shown and 11 to 16 are hidden.
				Db.LogInItem	_item	= (i < item_list.Count) ? item_list[i] : null;
				// Slot names are two-digit, zero-padded and 1-based: i = 0 gives ListItem_01 and i
				// = 15 gives ListItem_16.
				scrn	= GetLayoutControl("ListItem_" + (i + 1).ToString("D2"));
				Util.SetActive(scrn, (_item != null));

				// まだ登録されていないアイテムなので以降は行わない
				if(scrn == null || _item == null){
					continue;
				}

				Db.MailItem	data	= _item.present;

				UISprite	icon	= Util.GetComponent<UISprite>(scrn, "Sprite_Icon", false);

				// アイテム情報初期化
				string category, name, count, atlas;
				Util.GetMailItemInfo(data, out category, out name, out count, out atlas);				// リスト用
				// The item's own count is added to the name, and count is then reused for the
				// remaining reserve, so a reserve of 3 shows "x3".
				name	= name + "  " + count;
				count	= "x" + _item.reserve.ToString();

				Util.SetText(Util.GetComponent<UILabel>(scrn,"Label_Item", false), Util.GetGuiText(name));
				Util.SetText(Util.GetComponent<UILabel>(scrn,"Label_Name", false), Util.GetGuiText(name));
				Util.SetText(Util.GetComponent<UILabel>(scrn,"Label_Num", false), Util.GetGuiText(count));
				Util.SetSprite(icon,Util.GetPresentIcon(data));

				// 受け取り済みの表示
				GameObject	received	= Util.FindAllChildrenGameObject(scrn, "Received");
				UILabel		range		= Util.GetComponent<UILabel>(received, "Label_Received");

				// The Received overlay appears only on items already taken, but its text is set on
				// every shown slot.
				Util.SetActive(received, _item.received);
				Util.SetText(range, Util.GetGuiText("$present_015"));

				// ログボIDが正しかったら点滅タイプ
				if(i == result_index){
					UISprite	spr	= Util.GetComponent<UISprite>(received, "Sprite_icon");
					TweenAlpha	ta	= TweenAlpha.Begin(spr.gameObject, 0.75f, 0.0f);
					ta.m_GuiAction	= Constants.Action.ShowLoop;
					ta.tweenGroup	= (int)ta.m_GuiAction;
					ta.style		= UITweener.Style.PingPong;
					ta.method		= UITweener.Method.EaseInOut;
					ta.from			= 1.0f;
					ta.to			= 0.0f;
				}

				if(data.isCard() == true){
					Ixrelin.Gui.CardDisplayInfo	cardInfo	= new Ixrelin.Gui.CardDisplayInfo();
					cardInfo.SetUp(icon);
					// List cards take the window flag, while the granted reward card below always
					// passes false.
					cardInfo.Set(data, (m_Param.m_bIsWindow) ? true : false);
					m_CardDisplayInfoList.Add(cardInfo);
				}
			}

			// タイトル
			scrn	= GetLayoutControl("Window");
			if(scrn != null){
				// The special bonus uses mail text ids, while the normal bonus reuses the title id
				// from TitleLabel.
				Util.SetText(scrn.GetComponentInChildren<UILabel>(), Util.GetGuiText((m_Param.m_bIsSpecial == true) ? "$tmail_t00002" : tbtitle));
			}

			// タイトル
			scrn	= GetLayoutControl("Label_01");
			if(scrn != null){
				Util.SetText(scrn.GetComponentInChildren<UILabel>(), Util.GetGuiText((m_Param.m_bIsSpecial == true) ? "$tmail_l00002" : "$login_004"));
			}

			// 報酬
			scrn	= GetLayoutControl("GetItem");
			if(scrn != null){
				Db.MailItem	_reward	= Ixrelin.Db.Api.GetLoginBonusResult(m_Param.m_bIsSpecial);
				string	category, name, count, atlas;
				UISprite	icon	= Util.GetComponent<UISprite>(scrn, "Sprite_Icon", false);
				// The reward is drawn only when item info is found, and the atlas is swapped
				// before the sprite is set if one is named.
				if(Util.GetMailItemInfo(_reward, out category, out name, out count, out atlas) == true){
					if(string.IsNullOrEmpty(atlas) == false){
						Util.SetAtlas(icon, Ixrelin.Gui.GuiManager.Instance.GetAtlas(atlas));
					}

					Util.SetSprite(icon,Util.GetPresentIcon(_reward));
					// Name and count are joined with no separator, unlike the two spaces used in
					// the list.
					Util.SetText(Util.GetComponent<UILabel>(scrn,"Label_Name", false), Util.GetGuiText(name + count));

					if(_reward.isCard() == true){
						Ixrelin.Gui.CardDisplayInfo	cardInfo	= new Ixrelin.Gui.CardDisplayInfo();
						cardInfo.SetUp(icon);
						cardInfo.Set(_reward, false);
						m_CardDisplayInfoList.Add(cardInfo);
					}
				}
			}

			// Okボタンを初期化
			scrn	= GetLayoutControl("Button_01");
			if(scrn != null){
				// The OK button calls __OnClickClose by name on this object.
				Util.SetUpButton(scrn, gameObject, "__OnClickClose", "$sys_answer_01");
			}

			// 効果音再生
			if(m_Param.m_bIsWindow == true){
				Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_login_bonus);
			}

			// 表示
			ShowHideLayoutControl(true);
			// Advancing here keeps the Init block from running again.
			m_Status	= Status.WaitShow;
		}break;
		// タブボタンの表示待ち
		case Status.WaitShow:
			// The next-menu notice is sent only once the show loop is reached, so user input
			// starts only after the screen is fully shown.
			if(IsShowHideLoopLayoutControl(true) == true){
				GuiManager.Instance.SetNextMenuFinish();
				m_Status	= Status.WaitSelect;
			}
			break;
		// 選択待ち
		case Status.WaitSelect:
			// Card displays are updated only in this state, not while showing or hiding.
			foreach(Ixrelin.Gui.CardDisplayInfo cardInfo in m_CardDisplayInfoList)
			{
				cardInfo.m_CardDisplayItem.OnUpdate();
			}
			break;
		// 終了タブボタン待ち
		case Status.WaitHide:
			// Window mode leaves result 0 for the caller to read with GetResult, while full-screen
			// mode marks itself for destruction when hidden.
			if(IsHideLoop == true){
				if(m_Param.m_bIsWindow){
					m_Result		= 0;	//OKボタン
				}else{
					m_bHideDestroy	= true;
				}
				m_Status	= Status.End;
			}
			break;
		}
	}

	//==========================================================================================
	// イベント
	//==========================================================================================
	// 表示終了
	protected override void OnHide()
	{
		base.OnHide();
		// This is the only path out of WaitSelect; it is set after the base hide handling.
		m_Status	= Status.WaitHide;
	}

	//------------------------------------------------------------------------------------------
	// 操作不能状態
	private bool _IsUserDisable()
	{
		// Input counts only in WaitSelect, so a second close during hide is ignored.
		if(m_Status != Status.WaitSelect){
			return true;
		}
		return false;
	}

	// タブが有効になるか
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		switch(m_Status){
		case Status.WaitSelect:
			// Tabs are usable only in full-screen mode while waiting for input.
			return (m_Param.m_bIsWindow == false);
		}
		return false;
	}

	// Androidのバックボタン
	public override bool OnAndroidBackButtonClick()
	{
		switch(m_Status){
		case Status.WaitSelect:
			// In window mode the back key acts as the OK button and consumes the event, otherwise
			// the base class handles it.
			if(m_Param.m_bIsWindow == true){
				__OnClickClose();
				return true;
			}else{
				break;
			}
		}
		return base.OnAndroidBackButtonClick();
	}

	//------------------------------------------------------------------------------------------
	// 結果を戻すか
	public int GetResult()
	{
		// Polling callers get -1 before End, and in full-screen mode the result is still -1 at
		// End.
		return (m_Status == Status.End) ? m_Result : -1;
	}

	//==========================================================================================
	// ボタン関数
	//==========================================================================================
	// クローズ
	private void __OnClickClose()
	{
		// The method name is logged only when MainLoop.IsTTY() is true, otherwise an empty string
		// is passed.
		Util.ConsoleLog((MainLoop.IsTTY() == false) ? string.Empty : ("__OnClickClose()"));
		if(_IsUserDisable()){
			return;
		}
		if(m_Param.m_bIsWindow == true){
			// The decision sound plays only in window mode.
			Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_decision_01);
		}
		Hide();
	}
}
