/*
 * Shows an event clip in one of two forms, chosen by Param.m_bIsBillBoard. The billboard form is a
 * resident scroll layout filled by a GuiBillBoardInformationInfo. The clip form is a tutorial
 * window whose sprite uses an atlas loaded from a numeric image id. OnUpdateProduct runs a
 * per-frame state machine that creates resources, polls until they are ready, shows the window and
 * then idles. A click on OK calls Hide, and OnHide moves the machine on to fade out, unload and
 * destroy. Init must run first, because m_Param is read by IsBillBoard and by every state;
 * m_Product and m_MsgBox are shared by the update, OnHide and the final cleanup.
 */
using Ixrelin.Common;
using Ixrelin.Gui;
using Api = Ixrelin.Gui.Api;

/// <summary>
/// イベントクリップ画像を表示するUI部品です.
/// </summary>
public class GuiAutoClip : GuiProduct {

	//============================================================
	// サブクラス定義.

	/// <summary>
	/// ステータス
	/// </summary>
	private enum Status
	{
		Init = 0,
		WaitResource,
		WaitShow,
		WaitSelect,
		WaitHide,
		UnLoadResource,
		End,
	}

	public class Param
	{
		public string	m_TextId;
        public string m_ImageId;
        public string m_ImageName;
        public bool m_bIsBillBoard;

        public Param(string textId, string imageId, string imageName, bool bIsBillBoard)
		{
            if (bIsBillBoard == true)
            {
                // The trace is written only for billboard parameters and only when
                // MainLoop.IsTTY() is true; otherwise an empty string is passed to the logger.
                Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : string.Format("BillBoard() TextId:{0} ImageId:{1}", textId, imageId));
            }
            m_TextId = textId;
            m_ImageId = imageId;
            m_ImageName = imageName;
            m_bIsBillBoard = bIsBillBoard;
		}
	};

	public class CreateInstanceArg : Api.CreateInstanceArg
	{
		public Param	m_Param;

		/// <summary>
		/// The base argument places this part at the message-box sort id.
		/// </summary>
		public CreateInstanceArg( Param param ) : base(Constants.SortId.MessageBox)
		{
			m_Param			= param;
		}
	};

    //============================================================
	// 定数定義.
	private const float	CHANGE_SPRITE_TIME	= 3.0f;		// スプライト切り替え秒数

	//============================================================
	// インスタンス変数.
	private Status					m_Status			= Status.Init;		// ステータス

	/// <summary>
	/// m_MsgBox holds the AnnounceDisplay control in billboard mode or the tutorial window in clip
	/// mode; m_Product is the GuiProduct whose show/hide progress the states poll.
	/// </summary>
	private Param					m_Param				= null;				// パラメータ
	private UnityEngine.GameObject	m_MsgBox			= null;				// ゲームオブジェクト
	private GuiProduct				m_Product			= null;				// 部品の参照

	/// <summary>
	/// Set only in clip mode, so it stays null for billboards and the atlas checks in WaitResource
	/// and UnLoadResource fall through.
	/// </summary>
	private GuiAtlasData			m_AtlasData			= null;				// テクスチャ情報

	private UISprite				m_Sprite			= null;				// sprite
	private UILabel					m_LabelTitle		= null;				// ラベル
	private UILabel					m_LabelDesc			= null;				// ラベル

	private float					m_fTimer			= 0.0f; 			// スプライトカウンター
	private int						m_ImageIndex		= 0;				// 画像のインデックス

    //============================================================
	// プロパティ定義.
    public bool IsBillBoard
	{
		// Reads through m_Param, so it throws a NullReferenceException if used before Init has
		// stored the parameters.
		get{ return m_Param.m_bIsBillBoard; }
	}

    /// <summary>
    /// Created only in billboard mode, and only when the AnnounceDisplay control is found;
    /// otherwise the build and unload polling is skipped.
    /// </summary>
    private GuiBillBoardInformationInfo m_BillBoardInformationInfo = null;

	//============================================================
	// 関数定義.

	/// <summary>
	/// この部品を初期化して使用可能な状態にします.
	/// 生成したこの部品を使用する前に一度だけ呼び出す必要があります.
	/// </summary>
	/// <param name="tag">この部品を使用する為の情報.</param>
	public override void Init( Api.CreateInstanceArg tag )
	{
		// If tag is not this class's CreateInstanceArg, the as-cast yields null and reading
		// arg.m_Param throws.
		var arg	= tag as CreateInstanceArg;
		base.Init(arg);
		m_Param = arg.m_Param;
	}

	/// <summary>
	/// このメソッドが最初に呼び出される直前に呼び出される関数
	/// </summary>
	protected override void OnStartProduct()
	{
		m_bIsSkipShowAction	= true;
		// タップ抑制しない.
		SetupFallThroughClick(false);
		base.OnStartProduct();
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void OnUpdateProduct() {
		base.OnUpdateProduct();

		// Each state either returns to retry on the next frame or advances m_Status; End has no
		// case, so nothing runs once it is reached.
		switch (m_Status)
		{
		case Status.Init:
            if (IsBillBoard == true)
            {
                // Billboard path: the scroll layout is created as a child of this object, and a
                // 0.25 s alpha tween drives its show/hide.
                UnityEngine.GameObject layoutGameObject = this.CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutInfoScroll, null, new GuiProduct.CreateControlInstanceArg(this.gameObject, 5));
                Util.AddShowHideTweenAlpha(layoutGameObject, 0.25f);
                GuiProduct product = layoutGameObject.GetComponent<GuiProduct>();
                m_Product = product;
                layoutGameObject = product.GetLayoutControl("UniqueName_01");

                // The UniqueName_01 control is hidden.
                Util.SetActive(layoutGameObject, false);

                layoutGameObject = product.GetLayoutControl("AnnounceDisplay");
                if (layoutGameObject)
                {
                    UILabel dateLabel = Util.GetComponent<UILabel>(layoutGameObject, "Label_Date", true);
                    UISprite mdLabel = Util.GetComponent<UISprite>(layoutGameObject, "Sprite_beta", true);
                    UISprite frameLabel = Util.GetComponent<UISprite>(layoutGameObject, "Sprite_Frameline", true);

                    // ResizeHeight lets the date label grow vertically to fit its text instead of
                    // clipping it.
                    dateLabel.overflowMethod = UILabel.Overflow.ResizeHeight;

                    m_BillBoardInformationInfo = new GuiBillBoardInformationInfo();
                    m_BillBoardInformationInfo.SetSpriteName(m_Param.m_ImageName);
                    // The info object builds asynchronously into the given sprite and label;
                    // WaitResource keeps calling Update until IsBuild is true.
                    m_BillBoardInformationInfo.Create("__Info", m_Param.m_TextId, m_Param.m_ImageId, mdLabel, dateLabel);
                }

                // The control stays inactive until the build finishes and WaitResource activates
                // it.
                Util.SetActive(layoutGameObject, false);
                m_MsgBox = layoutGameObject;
            }
            else
            {
                // Clip mode needs a numeric image id: "12" becomes 12, while a non-numeric string
                // makes int.Parse throw a FormatException.
                int eventClipId = int.Parse(m_Param.m_ImageId);
                m_AtlasData = new GuiAtlasData("__ClipImage", GuiAtlasData.Kind.AutoClip);
                m_AtlasData.LoadResource(eventClipId);
            }
			m_Status = Status.WaitResource;
			break;

		case Status.WaitResource:
			// Returning leaves the status unchanged, so loading is polled again on the next frame.
			if( m_AtlasData != null && !m_AtlasData.IsLoaded()) {
				return;
			}

			// A false return from CreateInstance means the atlas instance is not ready yet, so it
			// is retried next frame like the load check.
			if( m_AtlasData != null && !m_AtlasData.CreateInstance()) {
				return;
			}

            if (m_BillBoardInformationInfo != null)
            {
                m_BillBoardInformationInfo.Update();
                if (m_BillBoardInformationInfo.IsBuild == false)
                {
                    return;
                }
            }

            if (IsBillBoard == true)
            {
                // The control is activated first, then its show tween is started; WaitShow polls
                // for that tween to finish.
                Util.SetActive(m_MsgBox, true);

                m_Product.ShowHideLayoutControl(true);
            }
            else
            {
                //パネル生成.
                UnityEngine.GameObject msgBox = CreateControl(
                    GuiManager.ResourcePack.ResidentPack,
                    GuiManager.ResidentResource.g_TutorialWindow.ToString(),
                    GuiManager.ResidentResource.g_TutorialWindow.ToString(),
                    new GuiProduct.CreateControlInstanceArg(this.gameObject, 1));
                GuiProduct product = msgBox.GetComponent<GuiProduct>();
                m_Product = product;
                m_MsgBox = msgBox;

                //ボタン.
                UnityEngine.GameObject buttonObj = Util.SetUpButton(msgBox, this.gameObject, "__OnClickOK", Util.GetGuiText(Constants.TextLabel.OK).GetText(), "Button");
                if (buttonObj)
                {
                    //ボタンのクリックSE.
                    Util.SetUpButtonSE(buttonObj, Constants.SoundEffectKind.system_se_decision_01);
                }
                //メッセージ.
                m_LabelTitle = Util.GetComponent<UILabel>(msgBox, "Label - Title");
                Util.SetText(m_LabelTitle, Util.GetGuiText("$msg_title_001"), true);

                m_LabelDesc = Util.GetComponent<UILabel>(msgBox, "Label_Description");
                // The description text comes from m_TextId, and the title uses a fixed text id.
                Util.SetText(m_LabelDesc, Util.GetGuiText(m_Param.m_TextId), true);
                if (m_LabelDesc)
                {
                    // In NGUI, a maxLineCount of 0 removes the line limit, so long descriptions
                    // are not cut off.
                    m_LabelDesc.maxLineCount = 0;
                }


                m_Sprite = Util.GetComponent<UISprite>(msgBox, "Sprite_beta");
                // m_AtlasData is always set in clip mode, and it has finished loading by this
                // point.
                Util.SetAtlas(m_Sprite, (m_AtlasData).GetAtlas());

                //----------------------------------
                // UIScrollView が移動させた位置にとどまるように（スクロールスナップしない）
                UIScrollView scroll = Util.GetComponent<UIScrollView>(msgBox, "SubPanel");
                if (scroll)
                {
                    scroll.RestrictWithinBounds(true);
                }
            }
			// SE再生
			Api.PlaySE(Constants.SoundEffectKind.system_se_window_in, false);

			m_Status = Status.WaitShow;
			break;

		case Status.WaitShow:
			if( m_MsgBox == null) {
				return;
			}

            // Billboards wait on the layout control's show state, and clip windows wait on the
            // product's IsShowLoop.
            if (IsBillBoard == true)
            {
                if (m_Product.IsShowHideLoopLayoutControl(true) == false)
                {
                    return;
                }
            }
            else
            {
                if (m_Product.IsShowLoop == false)
                {
                    return;
                }
            }
			m_Status = Status.WaitSelect;
			break;

		// Nothing happens here; only __OnClickOK (through Hide and OnHide) leaves this state.
		case Status.WaitSelect:
			break;

		case Status.WaitHide:
			if( m_MsgBox == null ) {
				return;
			}

            if (IsBillBoard == true)
            {
                if (m_Product.IsShowHideLoopLayoutControl(false) == false)
                {
                    return;
                }
                // Unloading of the billboard data starts only after the hide animation is done;
                // its completion is polled in UnLoadResource.
                m_BillBoardInformationInfo.UnLoad();
            }
            else
            {
                if (m_Product.IsHideLoop == false)
                {
                    return;
                }
            }
			m_Status = Status.UnLoadResource;
			break;

		case Status.UnLoadResource:
			// Only one of m_AtlasData and m_BillBoardInformationInfo is ever set, so the atlas
			// unload runs once in clip mode and the polling loop runs only for billboards.
			if (m_AtlasData != null) {
				m_AtlasData.UnLoadResource();
			}

            if (m_BillBoardInformationInfo != null)
            {
                m_BillBoardInformationInfo.Update();
                if (m_BillBoardInformationInfo.IsUnLoaded() == false)
                {
                    return;
                }
                m_BillBoardInformationInfo = null;
            }

			// リソース解放
			DestroyControl(m_MsgBox.name);
			m_Product		= null;
			m_MsgBox		= null;
			// m_bHideDestroy is set together with End, after which updates stop advancing.
			m_bHideDestroy	= true;
			m_Status		= Status.End;
			break;
		}
	}

	/// <summary>
	/// 隠す初期化前の処理
	/// </summary>
	protected override void OnHide()
	{
		base.OnHide();
		// The state moves to WaitHide whatever the current state; the hide animation is started
		// only if the window already exists.
		m_Status	= Status.WaitHide;
		if( m_MsgBox != null ) {
            if (IsBillBoard == true)
            {
                // Billboards play the window-out sound here, while clip windows hide through their
                // own product.
                m_Product.ShowHideLayoutControl(false);
                Api.PlaySE(Constants.SoundEffectKind.system_se_window_out, false);
            }
            else
            {
                m_Product.Hide();
            }
        }
	}

	/// <summary>
	/// OKボタン按下時の処理
	/// </summary>
	private void __OnClickOK()
	{
		Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : "__OnClickOK");
		// Clicks during the show animation or after hiding are ignored, so Hide is requested at
		// most once from this button.
		if( m_Status != Status.WaitSelect ) {
			return;
		}

		Hide();
	}
}
