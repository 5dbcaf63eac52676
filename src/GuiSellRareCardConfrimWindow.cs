/**
 * @file	GuiSellRareCardConfrimWindow.cs
 * @brief	レアカード確認ウィンドウを作る.
 * @date	2016/8/4
 */
using UnityEngine;
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.DataSheet;
using Api = Ixrelin.Gui.Api;

/// <summary>
/// レアカード確認ウィンドウを作る.
/// </summary>
public class GuiSellRareCardConfrimWindow : GuiBaseWindow
{
	/// <summary>
	/// In the shown code only CardWarehouse changes behavior; every other kind uses the default
	/// rare-card texts.
	/// </summary>
	public enum Kind
	{
		Sell,
		Composit,
		ClassChange,
		CardWarehouse,
		Max,
	}

	private UISprite	m_SpriteWindow;
	private int			m_iDefaultWindowHeight;

	// 選択結果
	private int			m_iResult = -1;

	// コントロール
	public  GuiSellRareCardList			m_List;
	public UILabel          m_LabelTitle;
	public UILabel          m_LabelDesc;

	private GameObject[]	m_ButtonObjs = new GameObject[2];
	private Vector3[]		m_DefaultButtonPos = new Vector3[2];

	/// <summary>
	/// 0 after OK, 1 after Cancel; -1 until a button has been pressed.
	/// </summary>
	Kind					m_Kind = Kind.Sell;
	public Kind				kind { get { return m_Kind; } set { m_Kind = value; } }
	/// <summary>
	/// Reads -1 whenever Cmp.IsShowHideLoopLayoutControl(false) is false, otherwise the stored
	/// button result.
	/// </summary>
	public int				Result
	{
		get
		{ if(!Cmp.IsShowHideLoopLayoutControl(false)){ return -1; } return m_iResult;	}
	}

	static public GuiSellRareCardConfrimWindow Create(GuiProduct parent, Kind kind = Kind.Sell)
	{
		GuiManager.ResidentResource	layout = GuiManager.ResidentResource.g_LayoutCardConfirmWindow;
		GameObject obj = parent.CreateControl(GuiManager.ResourcePack.ResidentPack, layout, null, new GuiProduct.CreateControlInstanceArg(parent.gameObject, 0));
		GuiSellRareCardConfrimWindow	handle = null;
		if (obj)
		{
			handle = obj.AddComponent<GuiSellRareCardConfrimWindow>();
			handle.m_Kind = kind;
			handle._Init(parent);
		}
		return handle;
	}


	/// <summary>
	/// 初期化処理.
	/// </summary>
	private void _Init(GuiProduct parent)
	{
		m_CreatePanel = true;
		_Init();
		
		// Gives the window's own panel a sort order of 10, after m_CreatePanel set before _Init.
		Api.SetupPanelSort(gameObject, 10);

		GameObject proxy, proxy10;
		proxy10 = gameObject;	// _Initの親の中にあるモノ専用, foreachで殺されるので、いちいち覚えておく
		GuiProduct cmp = Cmp;
		cmp.HideLayoutAutoDeActive = true;
		if(proxy10)
		{
			proxy = cmp.GetLayoutControl("window");
			if(proxy)
			{
				m_LabelTitle = Util.GetComponent<UILabel>(proxy, "Label_header", true);
				Util.SetText(m_LabelTitle, Util.GetGuiText("$card_msg_003"));
				m_SpriteWindow = Util.GetComponent<UISprite>(proxy, "UISlicedSprite_window", true);
				// Stored so CheckRareCard can size from the default each call rather than from the
				// last changed height.
				m_iDefaultWindowHeight = m_SpriteWindow.height;
			}


			proxy = cmp.GetLayoutControl("CardJobScroll");
			if(proxy)
			{
				m_List = proxy.AddComponent<GuiSellRareCardList>();
				m_List.Create(Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardFrameThumbnail.ToString()));
			}
	
			proxy = cmp.GetLayoutControl("Label");
			if(proxy)
			{
				m_LabelDesc = proxy.GetComponentInChildren<UILabel>();
			}

			proxy = cmp.GetLayoutControl("Button2");
			if(proxy)
			{
				m_ButtonObjs[0] = proxy;
				// Default positions are kept so each layout change offsets from them and shifts
				// never add up across calls.
				m_DefaultButtonPos[0] = proxy.transform.localPosition;
				Util.SetUpButton(proxy, gameObject, "__OnClickButton_0", "$sys_answer_01", "Button");
			}
			proxy = cmp.GetLayoutControl("Button1");
			if(proxy)
			{
				m_ButtonObjs[1] = proxy;
				m_DefaultButtonPos[1] = proxy.transform.localPosition;
				Util.SetUpButton(proxy, gameObject, "__OnClickButton_1", "$sys_cancel", "Button");
			}
		}

		cmp = null;
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
	}


	/// <summary>
	/// 項目が0ならWindow表示しない
	/// </summary>
	public bool CheckRareCard(Ixrelin.Db.DbManager.CardInfo[] cards, bool bIsSellCard = false)
	{
		// Outside selling, the window is skipped when the user setting is off, except for the card
		// warehouse kind, which always goes on.
		if(!bIsSellCard)
		{
			if(m_Kind != Kind.CardWarehouse)
			{
   				if(!Ixrelin.Db.Api.IsRareCardConfirm())
   				{
   					return false;
   				}
			}
		}

		m_List.SrcCards = cards;
		m_List.ReBuild(true);

		// アイテム数が変わるレイアウトが変わる
		Vector3 pos = m_List.IsMultiLine ? Vector3.zero : new Vector3(0.0f, 180.0f, 0.0f);
		m_SpriteWindow.height = m_List.IsMultiLine ? m_iDefaultWindowHeight : m_iDefaultWindowHeight - 180;
		for (int i=0; i<2; ++i)
		{
			m_ButtonObjs[i].transform.localPosition = m_DefaultButtonPos[i] + pos;
		}

		// 説明が変わる
		string messageTitle, messageDesc;
		if(bIsSellCard)
		{
			int gill = 0;
			int count = 0;
			messageTitle	= "$card_msg_004";
			gill		= Util.GetSaleInfo(cards, out count);
			if(0 < count)
			{
				messageDesc = string.Format(Util.GetGuiText("$card_msg_001_r").GetDisplayText(), Util.GetGilStr(gill), count);
			}
			else
			{
				messageDesc = string.Format(Util.GetGuiText("$card_msg_001").GetDisplayText(), Util.GetGilStr(gill));
			}
		}
		else
		{
			switch(m_Kind)
			{
			case Kind.CardWarehouse:
				messageTitle	= "$main_info_085";
				if(GuiManager.Instance.selectCard.m_ThumbnailList.IsWareHouse)
				{ messageDesc = "$card_ware_008"; }
				else
				{ messageDesc = "$card_ware_007"; }
				break;

			default:
				messageTitle	= "$card_msg_003";
				messageDesc		= "$card_msg_002";
				break;
			}
		}

		Util.SetText(m_LabelTitle, Util.GetGuiText(messageTitle));
		Util.SetText(m_LabelDesc, Util.GetGuiText(messageDesc));

		// Shown only if the rebuilt list has items; with none, false is returned and the caller
		// goes on without a prompt.
		if(0 < m_List.ItemCount)
		{
			m_WindowInSE = bIsSellCard ? Constants.SoundEffectKind.system_se_selling : Constants.SoundEffectKind.system_se_enchant;
			ShowHide(true, true);
			return true;
		}
		return false;
	}



	/// <summary>
	/// ボタン押下(0)
	/// </summary>
	private void __OnClickButton_0()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickButton_0": string.Empty);
		_OnClickButton(true);
	}

	/// <summary>
	///  ボタン押下（１）
	/// </summary>
	private void __OnClickButton_1()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickButton_1": string.Empty);
		_OnClickButton(false);
	}

	/// <summary>
	/// はいボタンかどうか
	/// </summary>
	public bool _OnClickButton(bool bIsOk)
	{
		// Presses are ignored unless IsShowHideLoopLayoutControl(true) holds, and false is
		// returned.
		if(!Cmp.IsShowHideLoopLayoutControl(true))
		{
			return false;
		}

		Util.PlayDecideSE(bIsOk);

		// 結果
		m_iResult = bIsOk ? 0 : 1;

		// Hides the window after recording the result; Result reads -1 again once
		// IsShowHideLoopLayoutControl(false) stops holding.
		Cmp.ShowHideLayoutControl(false, false);
		return true;
	}
}
