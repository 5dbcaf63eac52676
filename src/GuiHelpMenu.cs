/*
 * Runs a main-menu screen that lists categories for the current menu mode, using a per-frame state
 * machine kept in m_Status. On the first update it fills m_HelpInfoList from the database
 * according to menuMode. A list click then does one of three things: it opens an external app or
 * URL, it requests a generated code over the network, or it builds a sub-list for the chosen
 * category. Picking a sub-list entry builds a window whose information object is loaded through
 * the update loop and later unloaded before the sub-list is shown again. Click handlers mostly
 * just switch m_Status, and OnUpdateProduct carries out the waits; OnHide sends teardown through
 * unloading before destruction.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiHelpMenu : GuiProduct
{
	/// <summary>
	/// States of the update loop. Each click handler checks the current state before acting, so a
	/// click that arrives in any other state is ignored.
	/// </summary>
	private enum Status
	{
		Init,       //初期化
		WaitShow,   //表示待ち
		WaitSelect, //入力待ち
		WaitHide,   //終了待ち
		WaitSelectDetail,
		WaitCloseButton,
		WaitCloseWindow,
		WaitFinishPlayCinema,
		PlayCinemaError,
		WaitLoadResource,
		WaitUnLoadResource,
		WaitGetCode,
		WaitCodeMsg,
		WaitMsg,
		SetDestroy,
		End,        //終了
	}

	/// <summary>
	/// Values are cast to int and used as indexes for GetLayoutControl, so their order has to match
	/// the control order of the layout.
	/// </summary>
	private enum LayoutControl
	{
		Title,
		List,
	}

	/// <summary>
	/// Indexes into a category sub-list layout; only BackButton is read here.
	/// </summary>
	private enum LayoutSubList
	{
		List,
		BackButton,
	}

	/// <summary>
	/// Indexes into the detail window layout: Scroll receives the content list and Button is
	/// hidden.
	/// </summary>
	private enum LayoutWindow
	{
		Window,
		Scroll,
		Button,
	}

	private Status m_Status;
	private GameObject m_TitleObj;
	/// <summary>
	/// Index into m_HelpInfoList of the category whose sub-list is open, or -1 while the top list
	/// is shown. The unload and back handlers index with it directly, so it has to be valid in
	/// WaitSelectDetail and after.
	/// </summary>
	private int m_ActiveCategory = -1;
	private GuiProduct m_ListProduct;
	private GuiHelpList m_List;
	private List<HelpInfo> m_HelpInfoList = new List<HelpInfo>();
	/// <summary>
	/// Set once teardown starts in WaitHide. When unloading finishes, WaitUnLoadResource then goes
	/// to SetDestroy instead of reshowing the sub-list.
	/// </summary>
	private bool m_bIsSetupDestroy;
	/// <summary>
	/// Window built on each sub-list click; m_Information holds its content and is null when
	/// nothing is loaded.
	/// </summary>
	private GuiProduct m_Window;
	private GuiInformationInfo m_Information;
	private GameObject m_LabelSubTitleObj;
	private UILabel m_LabelSubTitle;
	/// <summary>
	/// Web item of the code request in progress. Its description title is later formatted with the
	/// returned code.
	/// </summary>
	private Ixrelin.Db.DbManager.WebItem m_SelectWebItem;

	/// <summary>
	/// One entry per row of the top list. Only the item that matches the constructor used is set;
	/// the other two stay null. m_Obj, m_Product and m_List are filled the first time the row is
	/// clicked in Help or StoryLine mode and are reused after that.
	/// </summary>
	private class HelpInfo
	{
		public Ixrelin.Db.DbManager.HelpListItem m_HelpListItem;
		public Ixrelin.Db.DbManager.StoryListItem m_StoryListItem;
		public Ixrelin.Db.DbManager.WebItem m_WebItem;
		public GameObject m_Obj;
		public GuiProduct m_Product;
		public GuiHelpSubList m_List;

		public HelpInfo(Ixrelin.Db.DbManager.HelpListItem item)
		{
			m_HelpListItem = item;
		}

		public HelpInfo(Ixrelin.Db.DbManager.StoryListItem item)
		{
			m_StoryListItem = item;
		}

		public HelpInfo(Ixrelin.Db.DbManager.WebItem item)
		{
			m_WebItem = item;
		}
	}

	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
	{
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

		// Pairs with the SetNextMenuFinish call made on the first WaitShow frame.
		Ixrelin.Gui.GuiManager.Instance.SetPrevMenuFinish();
	}

	//更新処理
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch (m_Status)
		{
			case Status.Init:
				// Runs once, on the first update: it builds the title, the sub-title, the top list
				// and the category data, then moves to WaitShow.
				m_TitleObj = GetLayoutControl((int)LayoutControl.Title);
				{
					var LabelObj = Ixrelin.Gui.Util.GetComponent<UILabel>(m_TitleObj, "Label_Title");
					Ixrelin.Gui.Util.SetText(LabelObj, Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.GuiManager.Instance.GetMainMenuTitleTextId(Ixrelin.Gui.GuiManager.Instance.menuMode)));
					Ixrelin.Gui.GuiManager.Instance.CreateMainMenuBg(this, GuiMainMenu.TabKind.Other);
				}

				{
					var tmpobj = GetLayoutControl("UniqueName_03");
					m_LabelSubTitleObj = tmpobj;
				}

				{
					var tmpobj = GetLayoutControl("UniqueName_02");
					m_LabelSubTitle = Ixrelin.Gui.Util.GetComponent<UILabel>(tmpobj, "Label_Select", true);
					Ixrelin.Gui.Util.SetText(m_LabelSubTitle);
					// With null the sub-title object is hidden and its text is empty until a
					// category is opened.
					_UpdateSubTitle(null);
				}

				var ListObj = GetLayoutControl((int)LayoutControl.List);
				Ixrelin.Gui.Util.AddShowHideTween(ListObj, 0.25f);
				m_ListProduct = ListObj.GetComponent<GuiProduct>();
				m_ListProduct.SetHideDeactive(true);
				m_List = ListObj.AddComponent<GuiHelpList>();
				m_List.Create(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_SubMenuScrollButtonNum.ToString()));
				// The delegate is bound by method name, so renaming __OnHelpMenuListClick would
				// silently break the click.
				m_List.m_OnClickButton.Add(new EventDelegate(this, "__OnHelpMenuListClick"));

				// Each mode adds one HelpInfo per database item, in database order; ClickItemIndex
				// is later used directly as an index into this list. A mode not listed here leaves
				// the list empty.
				switch (Ixrelin.Gui.GuiManager.Instance.menuMode)
				{
				case Ixrelin.Gui.GuiManager.MenuMode.Help:
					{
						var list = Ixrelin.Db.Api.GetHelpListItem();
						for (int i = 0; i < list.Count; ++i)
						{
							var info = new HelpInfo(list[i]);
							m_HelpInfoList.Add(info);
						}
					}
					break;

				case Ixrelin.Gui.GuiManager.MenuMode.StoryLine:
					{
						var list = Ixrelin.Db.Api.GetStroyListItem();
						for (int i = 0; i < list.Count; ++i)
						{
							var info = new HelpInfo(list[i]);
							m_HelpInfoList.Add(info);
						}
					}
					break;

				case Ixrelin.Gui.GuiManager.MenuMode.RelatedInformation:
					{
						var list = Ixrelin.Db.Api.GetWebListItem(Ixrelin.Db.Api.WebListItemType.WebListItemType_Web);
						for (int i = 0; i < list.items.Count; ++i)
						{
							var info = new HelpInfo(list.items[i]);
							m_HelpInfoList.Add(info);
						}
					}
					break;

				case Ixrelin.Gui.GuiManager.MenuMode.CodeIssuing:
					{
						var list = Ixrelin.Db.Api.GetWebListItem(Ixrelin.Db.Api.WebListItemType.WebListItemType_Code);
						for (int i = 0; i < list.items.Count; ++i)
						{
							var info = new HelpInfo(list.items[i]);
							m_HelpInfoList.Add(info);
						}
					}
					break;
				}

				m_Status = Status.WaitShow;
				break;

			case Status.WaitShow:
				// Lasts a single frame before input is accepted.
				Ixrelin.Gui.GuiManager.Instance.SetNextMenuFinish();
				m_Status = Status.WaitSelect;
				break;

			// Entered from OnHide and waits until the hide loop ends. If window content is still
			// loaded it is unloaded first; m_bIsSetupDestroy makes the unload state finish with
			// SetDestroy.
			case Status.WaitHide:
				if (!IsHideLoop)
					break;

				m_bIsSetupDestroy = true;
				if (m_Information != null)
				{
					// アンロードを行う.
					m_Information.UnLoad();
					m_Status = Status.WaitUnLoadResource;
				}
				else
				{
					m_Status = Status.SetDestroy;
				}
				break;

			// Entered after a sub-list click. The information object is updated every frame until
			// it is built and the main menu back button has finished hiding; then the window is
			// shown.
			case Status.WaitLoadResource:
				m_Information.Update();
				if (m_Information.IsBuild && Ixrelin.Gui.GuiManager.Instance.mainMenu.IsBackButtonHideLoop)
				{
					m_Window.Show();
					Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(true);
					m_Status = Status.WaitCloseButton;
				}
				break;

			// After a close click, unloading starts only once the window's hide loop is done.
			case Status.WaitCloseWindow:
				if (m_Window.IsHideLoop)
				{
					m_Information.UnLoad();
					m_Status = Status.WaitUnLoadResource;
				}
				break;

			// When unloading completes, either teardown continues or the view returns to the
			// sub-list of m_ActiveCategory. In that case the window control is destroyed and the
			// sub-title goes back to the category title.
			case Status.WaitUnLoadResource:
				m_Information.Update();
				if (m_Information.IsUnLoaded())
				{
					m_Information = null;
					if(m_bIsSetupDestroy)
					{
						m_Status = Status.SetDestroy;
					}
					else
					{
						var Info = m_HelpInfoList[m_ActiveCategory];

						_UpdateSubTitle(Info);
						if (m_Window)
							SetHideDestroyControl(m_Window.gameObject.name);
						Info.m_Product.Show();
						Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(true);
						m_Status = Status.WaitSelectDetail;
					}
				}
				break;

			case Status.SetDestroy:
				m_bHideDestroy = true;
				m_Status = Status.End;
				break;

			// Shown when party mode blocks cinema playback. -1 is treated as no answer yet; any
			// other result returns to the open window.
			case Status.PlayCinemaError:
				var result = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle, "$sys_title_01", "$story_line_000",
					GuiMessageBox.Buttons.OK,
					GuiMessageBox.Skin.Default, true, null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
				if (result != -1)
				{
					m_Status = Status.WaitCloseButton;
				}
				break;

			case Status.WaitGetCode:
				// Waits for the network task in m_TaskId, then shows either a not-found message or
				// the code.
				if (_IsExistTaskId(ref m_TaskId))
					break;

				if (Ixrelin.Db.Api.IsEmptyCreateCode())
				{
					Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle, "$sys_title_01", "$code_not_find",
						GuiMessageBox.Buttons.OK,
						GuiMessageBox.Skin.Default, true, null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
					m_Status = Status.WaitMsg;
				}
				else
				{
					// The description text is a format string whose {0} receives the code; the
					// result and the copy label are joined with '|' and passed with
					// Buttons.FromText.
					var Description = string.Format(Ixrelin.Gui.Util.GetGuiText(m_SelectWebItem.sDescriptionTitle).GetText(), Ixrelin.Db.Api.GetConnectCreateCode());
					var strMessage = string.Format("{0}|{1}", Description, Ixrelin.Gui.Util.GetGuiText("$code_copy").GetText());

					Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle, "$sys_title_01", strMessage,
						GuiMessageBox.Buttons.FromText,
						GuiMessageBox.Skin.Default, true, null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
					m_Status = Status.WaitCodeMsg;
				}
				break;

			case Status.WaitCodeMsg:
				var anser = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle);
				// 0 copies the code to the clipboard and 1 just closes; any other value, such as
				// -1 while the box is open, returns without changing state so the check repeats
				// next frame.
				switch (anser)
				{
				case 0: // コピー
					Ixrelin.Common.Api.SetTextToClipboard(Ixrelin.Db.Api.GetConnectCreateCode());
					break;
				case 1: // 戻る
					break;
				default:
					return;
				}
				m_Status = Status.WaitSelect;
				break;

			case Status.WaitMsg:
				var result2 = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle);
				if (result2 != -1)
				{
					m_Status = Status.WaitSelect;
				}
				break;
		}
	}

	// Hide.
	protected override void OnHide()
	{
		base.OnHide();

		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
		// Starts teardown from whatever state is current.
		m_Status = Status.WaitHide;
	}

	/// <summary>
	/// Tabs are allowed while waiting for input. During window load, close and unload they stay
	/// enabled but collision is cleared, and every other state returns false.
	/// </summary>
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		switch (m_Status)
		{
			case Status.WaitSelect:
			case Status.WaitSelectDetail:
			case Status.WaitCloseButton:
				return true;

			case Status.WaitCloseWindow:
			case Status.WaitLoadResource:
			case Status.WaitUnLoadResource:
				bEnableCollision = false;
				return true;

			default:
				return false;
		}
	}

	/// <summary>
	/// Returns false only in WaitSelect, so top-list clicks are accepted only in that state.
	/// </summary>
	private bool _IsUserDisable()
	{
		if (m_Status == Status.WaitSelect)
			return false;

		if (Ixrelin.Gui.GuiManager.Instance.IsAndroidBackKeyToHome())
			return true;

		return true;
	}

	/// <summary>
	/// Reads the title from the item field that matches the current mode, so the HelpInfo must have
	/// been built in that same mode. Passing null hides the sub-title object and sets empty text.
	/// </summary>
	private void _UpdateSubTitle(HelpInfo info)
	{
		string strTitle = string.Empty;
		if (info != null)
		{
			switch (Ixrelin.Gui.GuiManager.Instance.menuMode)
			{
			case Ixrelin.Gui.GuiManager.MenuMode.Help:
				strTitle = info.m_HelpListItem.sTitle;
				break;
			case Ixrelin.Gui.GuiManager.MenuMode.StoryLine:
				strTitle = info.m_StoryListItem.sTitle;
				break;
			case Ixrelin.Gui.GuiManager.MenuMode.RelatedInformation:
				strTitle = info.m_WebItem.sTitle;
				break;
			case Ixrelin.Gui.GuiManager.MenuMode.CodeIssuing:
				strTitle = info.m_WebItem.sTitle;
				break;
			}
		}
		Ixrelin.Gui.Util.SetActive(m_LabelSubTitleObj, info != null);
		Ixrelin.Gui.Util.SetText(m_LabelSubTitle, Ixrelin.Gui.Util.GetGuiText(strTitle));
	}


	/// <summary>
	/// In a category sub-list, back returns to the categories; with a window open, back closes it.
	/// Both also hide the main menu back button, and every other state is left to the base class.
	/// </summary>
	public override bool OnBackButtonClick()
	{
		switch (m_Status)
		{
		case Status.WaitSelectDetail:
			__OnBackToCategoryClick();
			Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
			return true;
		case Status.WaitCloseButton:
			__OnCloseWindowClick();
			Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
			return true;
		default:
			return base.OnBackButtonClick();
		}
	}

	//説明一覧クリック
	private void __OnHelpMenuListClick()
	{
		//入力不能中
		if (_IsUserDisable())
		{
			return;
		}

		// Used directly as an index into m_HelpInfoList, matching the order in which Init added
		// the entries.
		int itemIdx = m_List.ClickItemIndex;
		var Info = m_HelpInfoList[itemIdx];//helpinfoを取得
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnHelpMenuListClick() idx:" + itemIdx.ToString() : string.Empty);

		// Cleared so that only a code-issuing click leaves it set.
		m_SelectWebItem = null;

		switch (Ixrelin.Gui.GuiManager.Instance.menuMode)
		{
		case Ixrelin.Gui.GuiManager.MenuMode.RelatedInformation:
			if (Info.m_WebItem != null)
			{
				// This item opens an app from a launch and install pair read from the data sheet.
				// If either row is missing, built-in fallback strings are used.
				if (Info.m_WebItem.id == "web04")
				{
					var bootAndroid = Ixrelin.DataSheet.SecondarySheet.Find("FFPortalBootAndroid");
					var installAndroid = Ixrelin.DataSheet.SecondarySheet.Find("FFPortalInstallAndroid");
					if (bootAndroid != null &&  installAndroid != null)
					{
						WebViewObject.OpenApp(bootAndroid.GetText04(), installAndroid.GetText04());
					}
					else
					{
						WebViewObject.OpenApp("com.example.portal://", "https://store.example/apps/details?id=com.example.portal");
					}
				}
				else
				{
					// sURL and sScheme hold space-separated alternatives. On iPhone the second
					// entry is used, or the first when there is only one; elsewhere the first is
					// used. Example: sURL "a b" opens b on iPhone and a otherwise.
					string[] pOpenStrArray = Info.m_WebItem.sURL.Split(' ');
					if (pOpenStrArray.Length > 0)
					{
						// With no scheme the URL is opened directly; otherwise the scheme and URL
						// go to OpenApp.
						if (!string.IsNullOrEmpty(Info.m_WebItem.sScheme))
						{
							string[] SchemeArray = Info.m_WebItem.sScheme.Split(' ');
							if (SchemeArray.Length > 0)
							{
								if (Application.platform == RuntimePlatform.IPhonePlayer)
								{
									WebViewObject.OpenApp(SchemeArray[System.Math.Min(1, SchemeArray.Length - 1)], pOpenStrArray[System.Math.Min(1, pOpenStrArray.Length - 1)]);
								}
								else
								{
									WebViewObject.OpenApp(SchemeArray[0], pOpenStrArray[0]);
								}
							}
						}
						else
						{
							{
								if (Application.platform == RuntimePlatform.IPhonePlayer)
								{
									Application.OpenURL(pOpenStrArray[System.Math.Min(1, pOpenStrArray.Length - 1)]);
								}
								else
								{
									Application.OpenURL(pOpenStrArray[0]);
								}
							}
						}
					}
				}
			}
			break;
		case Ixrelin.Gui.GuiManager.MenuMode.CodeIssuing:
			if (Info.m_WebItem != null)
			{
				// Stores the item and its id, queues the code-creation network task, and waits for
				// it in WaitGetCode.
				m_SelectWebItem = Info.m_WebItem;
				Ixrelin.Db.Api.SetConnectCreateCodeId(m_SelectWebItem.id);

				Ixrelin.Network.NetworkManager.execTaskCoordinateObject obj = new Ixrelin.Network.NetworkManager.execTaskCoordinateObject();
				obj.callback = Ixrelin.Network.NetworkManager.execCodeCreater;
				m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execTaskCoordinate, obj);

				m_Status = Status.WaitGetCode;
			}
			break;
		default:

			// Help and StoryLine modes open the category's sub-list in place of the top list.
			_UpdateSubTitle(Info);
			// The sub-list control is built once per category, named with its index, and reused on
			// later clicks.
			if (Info.m_Obj == null)
			{
				//表示が無い場合はレイアウトから複数し更新も行わせる
				var Object = CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutHelpSubMenu.ToString(), "__SubHelp:" + itemIdx.ToString(), new CreateControlInstanceArg(this.gameObject, 5));
				Ixrelin.Gui.Util.AddShowHideTween(Object, 0.25f);

				//Infoに格納
				Info.m_Obj = Object;
				Info.m_Product = Object.GetComponent<GuiProduct>();
				Info.m_Product.SetHideDeactive(true);
				Info.m_List = Object.AddComponent<GuiHelpSubList>();

				// Only the item for the current mode is handed to the sub-list.
				switch (Ixrelin.Gui.GuiManager.Instance.menuMode)
				{
				case Ixrelin.Gui.GuiManager.MenuMode.Help:
					Info.m_List.m_HelpListItem = Info.m_HelpListItem;
					break;
				case Ixrelin.Gui.GuiManager.MenuMode.StoryLine:
					Info.m_List.m_StoryListItem = Info.m_StoryListItem;
					break;
				}

				Info.m_List.Create(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_SubMenuScrollButton.ToString()));
				Info.m_List.m_OnClickButton.Add(new EventDelegate(this, "__OnHelpMenuSubListClick"));

				var obj = Info.m_Product.GetLayoutControl((int)LayoutSubList.BackButton);
				Ixrelin.Gui.Util.SetUpButton(obj, this.gameObject, "__OnBackToCategoryClick", "$field_msg_003"/*戻る*/, "Button");
				// The sub-list's own back button stays hidden; back is handled through
				// OnBackButtonClick and the main menu back button.
				Ixrelin.Gui.Util.SetActive(obj, false);
			}

			Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(true);

			//表示してアクティブ中のカテゴリーを記録
			m_ActiveCategory = itemIdx;
			Info.m_Product.Show();
			m_ListProduct.Hide();
			m_Status = Status.WaitSelectDetail;
			break;
		}
	}

	// カテゴリーに戻る.
	private void __OnBackToCategoryClick()
	{
		if (m_Status != Status.WaitSelectDetail)
			return;

		var Info = m_HelpInfoList[m_ActiveCategory];

		_UpdateSubTitle(null);

		Info.m_Product.Hide();
		m_ListProduct.Show();
		m_Status = Status.WaitSelect;
		m_ActiveCategory = -1;
	}

	//説明一覧下層クリック
	private void __OnHelpMenuSubListClick()
	{
		//入力不能中
		if (m_Status != Status.WaitSelectDetail)
		{
			return;
		}

		//アクティブ中のカテゴリーを取得
		var Info = m_HelpInfoList[m_ActiveCategory];

		int itemIdx = Info.m_List.ClickItemIndex;
		var mode = Ixrelin.Gui.GuiManager.Instance.menuMode;

		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnHelpMenuSubListClick() idx:" + itemIdx.ToString() : string.Empty);

		var Object = CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutHelpWindow, null, new CreateControlInstanceArg(this.gameObject, 5));
		Ixrelin.Gui.Util.AddShowHideTween(Object, 0.25f);
		m_Window = Object.GetComponent<GuiProduct>();
		var ContentsObject = m_Window.GetLayoutControl((int)LayoutWindow.Scroll);

		var List = ContentsObject.AddComponent<GuiBaseList>();
		List.Create(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_SubMenuScrollButton.ToString()));
		List.AddVerticalScrollBarCollision(50f);
		// Moves the scroll bar 15 units along x after the collision is added.
		List.ScrollBarX += 15f;
		List.OnChangeSlideSide(Ixrelin.Gui.GuiManager.Instance.IsMainMenuLeft);

		//情報を取得してコンポーネント追加
		string strTitle = string.Empty;
		// Only StoryLine and Help create content. StoryLine registers this object as the
		// play-event button listener, which ties in with the __OnPlayEventClick handlers below.
		switch (mode)
		{
		case Ixrelin.Gui.GuiManager.MenuMode.StoryLine:
			{
				var StoryLineInfoInfo = new GuiStoryLineInformationInfo();
				StoryLineInfoInfo.m_PlayEventButtonListener = this.gameObject;
				m_Information = StoryLineInfoInfo;
				StoryLineInfoInfo.m_BeginHeight = 16;
				StoryLineInfoInfo.Create("__Info", Info.m_StoryListItem.items[itemIdx], List);
				strTitle = Info.m_StoryListItem.items[itemIdx].sTitle;
			}
			break;
		case Ixrelin.Gui.GuiManager.MenuMode.Help:
			{
				var HelpInfoInfo = new GuiHelpInformationInfo();
				m_Information = HelpInfoInfo;
				HelpInfoInfo.m_BeginHeight = 16;
				HelpInfoInfo.Create("__Help", Info.m_HelpListItem.items[itemIdx], List);
				strTitle = Info.m_HelpListItem.items[itemIdx].sTitle;
			}
			break;
		}
		Ixrelin.Gui.Util.SetText(m_LabelSubTitle, Ixrelin.Gui.Util.GetGuiText(strTitle));

		{
			var ButtonObj = m_Window.GetLayoutControl((int)LayoutWindow.Button);
			Ixrelin.Gui.Util.SetActive(ButtonObj, false);
		}

		{
			var LabelObj = Ixrelin.Gui.Util.GetComponent<UILabel>(Object, "Label_header");
			Ixrelin.Gui.Util.SetText(LabelObj, Ixrelin.Gui.Util.GetGuiText(strTitle));
		}

		// The window stays inactive and the category sub-list stays hidden while content loads;
		// WaitLoadResource shows the window once it is built.
		Ixrelin.Gui.Util.SetActive(Object, false);
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);

		Info.m_Product.Hide();
		m_Status = Status.WaitLoadResource;
	}

	// ウインドウを閉じる.
	private void __OnCloseWindowClick()
	{
		// Acts only while the window waits for close; the unload follows in WaitCloseWindow.
		if (m_Status != Status.WaitCloseButton)
			return;

		m_Window.Hide();
		m_Status = Status.WaitCloseWindow;
	}

	/// <summary>
	/// Fixed entry points for up to six play-event buttons, each passing its index into EventArray.
	/// </summary>
	private void __OnPlayEventClick_0() { __OnPlayEventClick(0); }
	private void __OnPlayEventClick_1() { __OnPlayEventClick(1); }
	private void __OnPlayEventClick_2() { __OnPlayEventClick(2); }
	private void __OnPlayEventClick_3() { __OnPlayEventClick(3); }
	private void __OnPlayEventClick_4() { __OnPlayEventClick(4); }
	private void __OnPlayEventClick_5() { __OnPlayEventClick(5); }
	private void __OnPlayEventClick(int idx)
	{
		// The cast assumes the loaded content is story-line content, and it runs before the state
		// check below.
		GuiStoryLineInformationInfo Info = (GuiStoryLineInformationInfo)m_Information;
		string eventName = Info.EventArray[idx];
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnPlayEventClick() " + eventName : string.Empty);

		if (m_Status != Status.WaitCloseButton)
			return;

		// シネマ再生はパーティーモード使用不可
		if (Ixrelin.App.Api.IsPartyMode())
		{
			m_Status = Status.PlayCinemaError;
			return;
		}
		// Silences the menu BGM, sets the event name, and sends the zone trigger with a new task
		// id. The window then waits until __SetFinishCinema is called.
		Ixrelin.Sound.Api.PlayBgm(Ixrelin.Sound.BgmManager.BgmLayer.Bgm_MenuStory, "music_silence_01", 1000, 1.0f);
		Ixrelin.Cinema.Api.SetEventNameOnMenu(eventName);
		uint taskid = Ixrelin.App.Api.CreateTaskId();
		/// シネマ再生要求
		Ixrelin.Zone.Api.SendZoneTrigger(Ixrelin.Zone.ZoneStateMachine.ZoneTrigger.ZoneTrigger_FIELD_IN_DONE, "suc_Default", taskid);
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
		Ixrelin.Gui.Util.PlayDecideSE();
		m_Status = Status.WaitFinishPlayCinema;

	}
	// イベント再生完了
	public void __SetFinishCinema()
	{
		if (m_Status != Status.WaitFinishPlayCinema)
			return;

		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__SetFinishCinema() " : string.Empty);
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(true);
		m_Status = Status.WaitCloseButton;
	}
}
