/*
 * Shows an information screen as a GUI product. On its first update it sets the title, the
 * main-menu background and, outside testing mode, two side buttons, then creates a child web view
 * that loads the information URL. OnUpdateProduct steps a status machine from Init through
 * WaitLoadResource and WaitShow to WaitSelect. OnHide switches to WaitHide, after which the
 * product marks itself for destruction once hiding completes. The nested web view recomputes its
 * horizontal offset every frame from the main menu's slide tabs and from m_iCenter, which
 * ShowHideWebView sets. The side buttons only act while the status is WaitSelect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Gui;

public class GuiInformationMenu : GuiProduct
{
	private enum LayoutInformation : int {
		Title,
		Scroll,
	}

	private enum Status
	{
		Init,
		WaitShow,
		WaitSelect,
		WaitHide,
		WaitMsg,
		WaitLoadResource,
		WaitUnLoadResource,
		End,
	}

	public class Param
	{
		public bool m_bIsDownLoading;
		public int m_iOffsetY;

		public Param(bool bIsDownLoading, int iOffsetY = 0)
		{
			m_bIsDownLoading = bIsDownLoading;
			m_iOffsetY = iOffsetY;
		}
	}

	public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
	{
		public Param m_Param;

		public CreateInstanceArg(Param param)
		{
			m_Param = param;
		}
	}

	private Status m_Status;
	private Param m_Param;

	private List<Ixrelin.Db.DbManager.InfomationItem> m_InfomationItemList;
	private List<GuiRealInformationInfo> m_InformationList = new List<GuiRealInformationInfo>();

	//--- Web表示
	private GameObject m_WebViewObj;
	private GuiInformationWebView m_WebView;

	public class GuiInformationWebView : WebViewObject
	{
		/// <summary>
		/// Caches the last signed center given to _SetPos so margins are recomputed only when it
		/// changes; starting at -1 makes the first call apply unless that call's signed value is
		/// also -1.
		/// </summary>
		private float m_fOffset = -1;
		public int m_iCenter;
		public int m_iOffsetY;

		public int m_MarginX = MARGIN_X;
		public int m_MarginTop = MARGIN_Y;
		public int m_MarginBottom = MARGIN_Y_BOTTOM;

		private const int MARGIN_X = 120;
		private const int MARGIN_Y = 370;
		private const int MARGIN_Y_BOTTOM = 50;

		static Action<string> sh;
		void Start()
		{
			Init(delegate(String msg)
			{
				Util.ConsoleLog(MainLoop.IsTTY() ? string.Format("CallFromJS[{0}]", msg) : string.Empty);
			});
			
			LoadURL(Ixrelin.Db.Api.GetInfomationURL());
			SetVisibility(true);
			// After the page loads, every click in the page calls back with 'clicked', which
			// reaches the Init callback and is only logged.
			EvaluateJS("window.addEventListener('load', function() {"
						+ "\twindow.addEventListener('click', function() {"
						+ "\t\tUnity.call('clicked');"
						+ "\t}, false);"
						+ "}, false);");

			// 非表示にしておく
			_SetPos(Mathf.CeilToInt(Util.GetScreenSize().x));
		}

		/// <summary>
		/// Starts from m_iCenter and takes the largest x distance between menu.ScreenOut and any of
		/// the five active tab roots, then doubles it; e.g. center 0 and a root 300 from ScreenOut
		/// give 600.
		/// </summary>
		void Update()
		{
			GuiMainMenu menu = GuiManager.Instance.mainMenu;
			float fMax = m_iCenter;
			if (menu != null)
			{
				for (int i = 0; i < 5; ++i)
				{
					GuiMainMenu.TabInfo info = menu.GetTabInfo((GuiMainMenu.TabKind)i);
					if (!info.m_SlideMenuRootObj.activeInHierarchy) {
						continue;
					}
					Vector3 pos = menu.ScreenOut - info.m_SlideMenuRootObj.transform.localPosition;
					fMax = Mathf.Max(fMax, Mathf.Abs(pos.x));
				}
				fMax *= 2;
			}
			
			_SetPos(Mathf.CeilToInt(fMax));
		}
		
		// Web表示位置
		private void _SetPos(int iCenterX)
		{
			// Despite its name this holds the signed center: positive when the main menu is on the
			// left.
			int sign = GuiManager.Instance.IsMainMenuLeft ? iCenterX : -iCenterX;
			if (m_fOffset == sign)
			{
				return;
			}
			
			Vector2 size = Util.GetScreenSize();
			float wScale = ((float)Screen.width / size.x);
			float hScale = ((float)Screen.height / size.y);
			int wMrgin = Mathf.CeilToInt(m_MarginX * wScale);
			
			m_fOffset = sign;
			
			sign = Mathf.CeilToInt(sign * wScale);
			// The scaled offset is added to the left margin and subtracted from the right, so the
			// view keeps its width and slides sideways; e.g. scale 1 and offset 600 give left 720
			// and right -480. m_iOffsetY moves the top and bottom margins down together.
			SetMargins(wMrgin + sign, Mathf.CeilToInt(hScale * (m_MarginTop - m_iOffsetY)), wMrgin - sign, Mathf.CeilToInt(hScale * (m_MarginBottom + m_iOffsetY)));
		}
	}

	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
	{
		// The argument must be this class's nested CreateInstanceArg, or the cast throws.
		CreateInstanceArg cast = (CreateInstanceArg)arg;
		m_Param = cast.m_Param;
		base.Init(arg);
		m_bIsCanFocus = true;
	}

	protected override void OnStartProduct()
	{
		base.OnStartProduct();
	}

	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
		// Pairs with SetNextMenuFinish, which is called in WaitShow.
		GuiManager.Instance.SetPrevMenuFinish();
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch (m_Status)
		{
		case Status.Init:
			// While downloading, the title, background and side buttons are skipped, but the web
			// view is still created.
			if (!m_Param.m_bIsDownLoading)
			{
				GuiManager.MenuMode eMode = GuiManager.Instance.menuMode;
				string strTitle = GuiManager.Instance.GetMainMenuTitleTextId(eMode);
				GameObject layout;
				layout = GetLayoutControl((int)LayoutInformation.Title);
				UILabel label = Util.GetComponent<UILabel>(layout, "Label_Title");
				Util.SetText(label, Util.GetGuiText(strTitle));

				// 左右差分用Objの生成
				GuiManager.Instance.CreateMainMenuBg(this, GuiMainMenu.TabKind.Home);

				// 左右貼り付き
				if (!Ixrelin.Db.Api.IsTestingMode())
				{
					_CreateSideButton(GuiManager.ResidentResource.g_MainMenuButton07, "$main_info_100", (int)0, -800f);
					_CreateSideButton(GuiManager.ResidentResource.g_MainMenuButton08, "$main_info_101", (int)1, -530f);
				}
			}

			// Web表示
			m_WebViewObj = GuiManager.Instance.CreateGameObject("__GuiWebViewObj");
			m_WebView = m_WebViewObj.AddComponent<GuiInformationWebView>();
			m_WebView.m_iOffsetY = m_Param.m_iOffsetY;
			// Parented to this product, so the web view goes away with it.
			Ixrelin.Effect.Util.SetParent(m_WebViewObj, gameObject);

			m_Status = Status.WaitLoadResource;
			break;

		case Status.WaitLoadResource:
			// No loading happens here; this state passes through in a single frame.
			m_Status = Status.WaitShow;
			break;

		case Status.WaitShow:
			GuiManager.Instance.SetNextMenuFinish();
			m_Status = Status.WaitSelect;
			break;

		case Status.WaitHide:
			if (IsHideLoop)
			{
				m_Status = Status.WaitUnLoadResource;
			}
			break;

		case Status.WaitUnLoadResource:
			// End has no case, so after this the machine stays idle until the product is
			// destroyed.
			m_bHideDestroy = true;
			m_Status = Status.End;
			break;
		}
	}

	protected override void OnHide()
	{
		base.OnHide();
		m_Status = Status.WaitHide;
	}

	//--------------------------------------------------------
	// ボタン系
	//--------------------------------------------------------

	//タブ切り替え
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		switch (m_Status)
		{
		case Status.WaitSelect:
			// 横槍表示
			return true;
		}

		return false;
	}

	private bool _IsUserDisable()
	{
		if (m_Status == Status.WaitSelect)
		{
			return false;
		}
		return true;
	}
	
	private void _CreateSideButton(GuiManager.ResidentResource res, string strText, int idxButton, float fY)
	{
		GameObject btnObj = CreateControl(GuiManager.ResourcePack.ResidentPack, res, null, new CreateControlInstanceArg(gameObject));
		// The handler name is built from idxButton, so only indices 0 and 1 reach a method.
		Util.SetUpButton(btnObj, gameObject, "__OnSideButtonClick_" + idxButton, string.Empty, btnObj.name);
		Util.SetText(Util.GetComponent<UILabel>(btnObj, "Label - Title"), Util.GetGuiText(strText));
		
		// ボタン位置
		float fDir = (GuiManager.Instance.IsMainMenuLeft ? 1 : -1);
		float w = Util.GetScreenSize().x*0.5f * fDir;
		float margine = -30;		//外側に贄隠す

		// x is half the screen width toward the menu side, pulled 30 back toward the center; e.g.
		// a width of 1280 gives 610 on the left and -610 on the right.
		Vector3 pos = new Vector3(w + margine * fDir, fY);
		btnObj.transform.localPosition = pos;

		// Button反転
		btnObj.transform.localScale = new Vector3(fDir,1,1);

		UILabel[] arrLabel = btnObj.GetComponentsInChildren<UILabel>();
		// Labels are flipped again so their combined scale is 1 and text is not mirrored.
		foreach (UILabel label in arrLabel)
		{
			label.transform.localScale = new Vector3(fDir,1,1);
		}
	}

	// Web表示
	public void ShowHideWebView(bool bIsShow)
	{
		Vector2 size = Util.GetScreenSize();
		if (m_WebView != null)
		{
			// Hiding sets the center to twice the screen width, and Update doubles it again when a
			// main menu exists, moving the view well off-screen.
			m_WebView.m_iCenter = bIsShow ? 0 : Mathf.CeilToInt(size.x*2);
		}
	}

	private void __OnSideButtonClick_0() {__OnSideButtonClick(0);}
	private void __OnSideButtonClick_1() {__OnSideButtonClick(1);}

	private void __OnSideButtonClick(int idx)
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnSideButtonClick() idx: "+idx : string.Empty);
		if (_IsUserDisable())
		{
			return;
		}

		// Index 0 opens the information URL and any other index opens the difficulty URL in the
		// external browser.
		string url = (idx == 0) ? Ixrelin.Db.Api.GetInfomationURL() : Ixrelin.Db.Api.GetDifficultyURL() ;
		Application.OpenURL(url);
	}
}
