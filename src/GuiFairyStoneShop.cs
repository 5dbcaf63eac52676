/*
 * Runs the purchase screen for the in-game stone currency as a state machine driven once per frame
 * by OnUpdateProduct, starting from PauseCapturing. It pauses capturing and waits a second,
 * optionally confirms the purchase prompt, collects a birth year and month through the nested
 * InputBirthDay panel when none is stored, and refreshes store products with the
 * execUpdateProductList coroutine. It then builds the product list and waits in WaitSelect. Button
 * callbacks only move m_Status, and each one checks the current status first, so clicks outside
 * their state do nothing. Hiding always ends in WaitHide, which resumes capturing after another
 * second before the screen is destroyed.
 */
using System.Collections;
using UnityEngine;

public class GuiFairyStoneShop : GuiProduct
{
	/// <summary>
	/// Only the states with a case in OnUpdateProduct do work each frame; BirthDaySelect and
	/// WaitSelect are idle states that are left through button callbacks.
	/// </summary>
	private enum Status
	{
		Init,
		PauseCapturing,
		WaitPauseCapturing,
		WaitResumeCapturing,
		BirthDayShow,
		BirthDaySelect,
		BirthDayAsk,
		BirthDayWait,
		BirthDayError,
		UpdateProductList,
		UpdateProductListWait,
		InitFairyStoneShop,
		WaitShow,
		WaitSelect,
		WaitHide,
		TeenAger_Check,
		BuyStoneDoIt,
		WaitServerCheck,
		WaitMessage,
		End
	}

	/// <summary>
	/// The order of these values matches the layout control indexes of the shop layout.
	/// </summary>
	private enum LayoutControl
	{
		BackButton,
		Window
	}

	/// <summary>
	/// The order of these values matches the GetLayoutControl indexes 0 to 6 that
	/// InputBirthDay.Create uses.
	/// </summary>
	private enum LayoutInputBirthDay
	{
		Window,
		InputYear,
		InputMonth,
		TextWarn,
		TextExample,
		OKButton,
		CancelButton
	}

	public class Param
	{
		public bool m_bIsShop;

		/// <summary>
		/// A value above zero makes the Init state show a confirmation box first and open the shop
		/// in window mode; the default of -1 skips that box.
		/// </summary>
		public int m_iNeedStoneCount = -1;

		public Param(bool bIsShop, int iNeedStoneCount = -1)
		{
			this.m_bIsShop = bIsShop;
			this.m_iNeedStoneCount = iNeedStoneCount;
		}
	}

	/// <summary>
	/// Carries a Param into Init, which casts its argument to this type; any other argument type
	/// throws InvalidCastException there.
	/// </summary>
	public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
	{
		public GuiFairyStoneShop.Param m_Param;

		public CreateInstanceArg(GuiFairyStoneShop.Param param, Ixrelin.Gui.Constants.SortId sortId = Ixrelin.Gui.Constants.SortId.Default) : base(sortId, null, null)
		{
			this.m_Param = param;
		}
	}

	/// <summary>
	/// Owns the birth-date entry panel for its parent screen. The parent creates it, routes the
	/// panel's button clicks back into it, polls IsHideLoop until the panel is gone, and then uses
	/// BirthDayAsk and CreateTask to confirm and send the date.
	/// </summary>
	public class InputBirthDay
	{
		private GuiProduct m_Parent;

		private GuiProduct m_Cmp;

		private UIInput m_InputBirthDayYear;

		private UIInput m_InputBirthDayMonth;

		private uint m_BirthDayYear;

		private uint m_BirthDayMonth;

		private string m_BirthDayMessage;

		public GuiProduct Cmp
		{
			get
			{
				return this.m_Cmp;
			}
		}

		/// <summary>
		/// Outside the JP region, the birth-date steps and the monthly spending limit are skipped
		/// entirely.
		/// </summary>
		public static bool IsSkipUserInfo()
		{
			return !Ixrelin.Gui.Util.IsJP();
		}

		/// <summary>
		/// True when a birth date is already stored, or when the step is skipped anyway; in either
		/// case the shop goes straight to the product list.
		/// </summary>
		public static bool IsSetUpBirthDay()
		{
			return Ixrelin.Db.Api.IsSetUpBirthDay() || GuiFairyStoneShop.InputBirthDay.IsSkipUserInfo();
		}

		public void Create(GuiProduct parent)
		{
			// The button callbacks below are wired to the parent's game object, so clicks arrive
			// at the outer class's private handlers and not at this object.
			GameObject gameObject = parent.CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutInputBirthDay.ToString(), "__InputBirthDay", new GuiProduct.CreateControlInstanceArg(parent.gameObject, 1));
			this.m_Parent = parent;
			this.m_BirthDayYear = 0u;
			this.m_BirthDayMonth = 0u;
			// If the layout fails to load, m_Cmp stays null and IsHideLoop reports the panel as
			// already gone.
			if (gameObject)
			{
				this.m_Cmp = gameObject.GetComponent<GuiProduct>();
				this.m_Cmp.SetupShowHideLayoutControl(false, 0.25f, 0.25f);
				Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(this.m_Cmp.GetLayoutControl(0), "Label_header", false), Ixrelin.Gui.Util.GetGuiText("$msg_title_003"), true);
				GameObject layoutControl = this.m_Cmp.GetLayoutControl(1);
				Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(layoutControl, "Label_title", false), Ixrelin.Gui.Util.GetGuiText("$shop_info_004"), true);
				UIInput componentInChildren = layoutControl.GetComponentInChildren<UIInput>();
				// The year input takes at most 4 integer digits; the month input below takes at
				// most 2.
				componentInChildren.characterLimit = 4;
				componentInChildren.validation = UIInput.Validation.Integer;
				componentInChildren.keyboardType = UIInput.KeyboardType.NumberPad;
				Ixrelin.Gui.Util.SetText(componentInChildren.label, default(Ixrelin.Gui.GuiText), false);
				this.m_InputBirthDayYear = componentInChildren;
				layoutControl = this.m_Cmp.GetLayoutControl(2);
				Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(layoutControl, "Label_title", false), Ixrelin.Gui.Util.GetGuiText("$shop_info_005"), true);
				componentInChildren = layoutControl.GetComponentInChildren<UIInput>();
				componentInChildren.characterLimit = 2;
				componentInChildren.validation = UIInput.Validation.Integer;
				componentInChildren.keyboardType = UIInput.KeyboardType.NumberPad;
				Ixrelin.Gui.Util.SetText(componentInChildren.label, default(Ixrelin.Gui.GuiText), false);
				this.m_InputBirthDayMonth = componentInChildren;
				layoutControl = this.m_Cmp.GetLayoutControl(3);
				Ixrelin.Gui.Util.SetText(layoutControl.GetComponentInChildren<UILabel>(), Ixrelin.Gui.Util.GetGuiText("$shop_msg_002"), true);
				layoutControl = this.m_Cmp.GetLayoutControl(4);
				Ixrelin.Gui.Util.SetText(layoutControl.GetComponentInChildren<UILabel>(), Ixrelin.Gui.Util.GetGuiText("$shop_msg_003"), true);
				layoutControl = this.m_Cmp.GetLayoutControl(5);
				Ixrelin.Gui.Util.SetUpButton(layoutControl, parent.gameObject, "__OnSetBirthDayClick", "$sys_answer_01", "Button");
				layoutControl = this.m_Cmp.GetLayoutControl(6);
				Ixrelin.Gui.Util.SetUpButton(layoutControl, parent.gameObject, "__OnSetBirthDayCancelClick", "$sys_cancel", "Button");
			}
		}

		public bool __OnSetBirthDayClick()
		{
			uint num = 0u;
			// On a failed parse, TryParse sets the value to 0, so an empty or non-numeric field
			// reaches IsValidBirthDay as 0.
			uint.TryParse(this.m_InputBirthDayYear.label.text, out num);
			uint num2 = 0u;
			uint.TryParse(this.m_InputBirthDayMonth.label.text, out num2);
			Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : string.Format("__OnSetBirthDayClick() year: {0} month: {1}", num, num2));
			this.m_BirthDayYear = num;
			this.m_BirthDayMonth = num2;
			Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01, false);
			// Valid input builds the confirmation text from the $shop_msg_004 format with the year
			// and month, for example 1990 and 4, and starts hiding the panel. Invalid input leaves
			// the panel shown, and the parent moves to BirthDayError.
			if (Ixrelin.Gui.Util.IsValidBirthDay(this.m_BirthDayYear, this.m_BirthDayMonth))
			{
				Ixrelin.Gui.GuiText guiText = new Ixrelin.Gui.GuiText("$shop_msg_004");
				this.m_BirthDayMessage = string.Format(guiText.GetDisplayText(), num, num2);
				this.Cmp.Hide();
				return true;
			}
			return false;
		}

		public void PlayShowSE()
		{
			Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_attention_01, false);
			Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in, false);
		}

		/// <summary>
		/// Returns false while the panel is still playing its hide animation. Once the hide
		/// finishes, the parent is asked to destroy the panel by name and m_Cmp is cleared, so
		/// later calls return true at once.
		/// </summary>
		public bool IsHideLoop()
		{
			if (this.m_Cmp == null)
			{
				return true;
			}
			if (!this.m_Cmp.IsHideLoop)
			{
				return false;
			}
			this.m_Parent.SetHideDestroyControl(this.m_Cmp.gameObject.name);
			this.m_Cmp = null;
			return true;
		}

		/// <summary>
		/// Returns whatever CheckMessageBox gives for the OK/Cancel box. The parent treats 0 as
		/// confirm, 1 as re-enter, and any other value as still open.
		/// </summary>
		public int BirthDayAsk(ref Ixrelin.Gui.Api.GuiHandle msgHandle)
		{
			int result = Ixrelin.Gui.Util.CheckMessageBox(ref msgHandle, "$msg_title_004", this.m_BirthDayMessage, GuiMessageBox.Buttons.OKCancel, GuiMessageBox.Skin.Default, true, null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
			return result;
		}

		public int BirthDayError(ref Ixrelin.Gui.Api.GuiHandle msgHandle)
		{
			int result = Ixrelin.Gui.Util.CheckMessageBox(ref msgHandle, "$sys_title_03", "$shop_msg_005", GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, true, null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
			return result;
		}

		/// <summary>
		/// Stores the entered year and month before queuing the network command, then queues a
		/// one-second wait after it. The returned id is the one from the second
		/// AddMainAsyncCommand, and the parent polls it in BirthDayWait.
		/// </summary>
		public uint CreateTask()
		{
			uint result = 0u;
			Ixrelin.Db.Api.SetConnectBityhDay(this.m_BirthDayYear, this.m_BirthDayMonth);
			result = Ixrelin.App.Api.AddMainAsyncCommand(new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execCommandCoordinate), "BirthDay");
			result = Ixrelin.App.Api.AddMainAsyncCommand(new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(MainLoop.waitTimeTask), 1f);
			return result;
		}
	}

	private const float WAIT_CAPTURING_TIME = 1f;

	/// <summary>
	/// Starts at PauseCapturing rather than Init, so capturing is always paused before any shop UI
	/// appears.
	/// </summary>
	private GuiFairyStoneShop.Status m_Status = GuiFairyStoneShop.Status.PauseCapturing;

	private GuiFairyStoneShopList m_MenuList;

	private GuiFairyStoneShop.Param m_Param;

	private GameObject m_StoneWindow;

	private bool m_IsShowStoneWindow;

	/// <summary>
	/// True only when the shop was opened with a positive needed-stone count. It selects window
	/// mode, which shows a header and close button, and disables the tab buttons and the
	/// back-to-close handling in full mode.
	/// </summary>
	private bool m_IsWindow;

	private string m_BuyStoneMsg;

	private UILabel m_LabelStone;

	private UILabel m_LabelAge;

	private UILabel m_LabelMoney;

	private GuiCollisionMask m_CollisionMask;

	private GuiFairyStoneShop.InputBirthDay m_InputBirthDayObj;

	/// <summary>
	/// Accumulates delta time in seconds for both one-second capture waits; WaitHide resets it to 0
	/// before the resume wait.
	/// </summary>
	private float m_fWaitCapturingTime;

	private bool m_bWaitCapturing;

	/// <summary>
	/// The item picked in __OnClickBuy. TeenAger_Check and BuyStoneDoIt read it, and it is cleared
	/// once the purchase ends or is refused.
	/// </summary>
	private Ixrelin.Db.DbManager.InGameItem m_SelectInGameItem;

	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
	{
		GuiFairyStoneShop.CreateInstanceArg createInstanceArg = (GuiFairyStoneShop.CreateInstanceArg)tag;
		base.Init(createInstanceArg);
		this.m_Param = createInstanceArg.m_Param;
		// Allows this screen to receive focus.
		this.m_bIsCanFocus = true;
	}

	protected override void OnStartProduct()
	{
		// Configured before the base start runs; the show action is skipped because the state
		// machine drives the showing itself.
		base.SetupFallThroughClick(false);
		this.m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}

	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
		// Called after the base teardown whichever path led here, including when SetNextMenuFinish
		// was never called in Init.
		Ixrelin.Gui.GuiManager.Instance.SetPrevMenuFinish();
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		switch (this.m_Status)
		{
		case GuiFairyStoneShop.Status.PauseCapturing:
		{
			// The flag is set unconditionally, so both capture waits always run for the full
			// second.
			this.m_bWaitCapturing = true;
			if (this.m_bWaitCapturing)
			{
				Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : "Beltelio.Lobi.SDK.LobiRecBridge.PauseCapturing()");
				Beltelio.Lobi.SDK.LobiRecBridge.PauseCapturing();
				this.m_fWaitCapturingTime = 0f;
			}
			this.m_Status = GuiFairyStoneShop.Status.WaitPauseCapturing;
			break;
		}
		case GuiFairyStoneShop.Status.WaitPauseCapturing:
		{
			if (this.m_bWaitCapturing)
			{
				this.m_fWaitCapturingTime += Ixrelin.Gui.Api.GetDeltaTime();
				// Returning holds the state until one second of delta time has added up; for
				// example, at 60 frames per second this is about 60 frames.
				if (this.m_fWaitCapturingTime < 1f)
				{
					return;
				}
			}
			this.m_Status = GuiFairyStoneShop.Status.Init;
			break;
		}
		case GuiFairyStoneShop.Status.WaitResumeCapturing:
		{
			if (this.m_bWaitCapturing)
			{
				this.m_fWaitCapturingTime += Ixrelin.Gui.Api.GetDeltaTime();
				if (this.m_fWaitCapturingTime < 1f)
				{
					return;
				}
				Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : "Beltelio.Lobi.SDK.LobiRecBridge.ResumeCapturing()");
				Beltelio.Lobi.SDK.LobiRecBridge.ResumeCapturing();
			}
			this.m_bHideDestroy = true;
			this.m_Status = GuiFairyStoneShop.Status.End;
			break;
		}
		case GuiFairyStoneShop.Status.Init:
		{
			// With a positive needed-stone count, a FromText box is shown first. Answer 0
			// continues in window mode, answer 1 hides the screen, and any other value keeps
			// polling the box on the next frame.
			if (0 < this.m_Param.m_iNeedStoneCount)
			{
				int num = Ixrelin.Gui.Util.CheckMessageBox(ref this.m_MsgHandle, "$field_msg_009", "$field_msg_002", GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, GuiMessageBox.DefaultFromTextButtonSE, Ixrelin.Gui.Constants.SoundEffectKind.system_se_attention_01);
				this.m_IsWindow = true;
				switch (num)
				{
				case 0:
					break;
				case 1:
					this.Hide();
					return;
				default:
					return;
				}
			}
			else if (Ixrelin.Gui.GuiManager.Instance.menuMode == Ixrelin.Gui.GuiManager.MenuMode.BuyFairyStone)
			{
				// Full-screen mode opened from the main menu shop tab gets the main menu
				// background, and m_IsWindow stays false.
				Ixrelin.Gui.GuiManager.Instance.CreateMainMenuBg(this, GuiMainMenu.TabKind.Shop);
				this.m_IsWindow = false;
				Ixrelin.Gui.GuiManager.Instance.SetNextMenuFinish();
			}
			this.m_Status = GuiFairyStoneShop.Status.BirthDayShow;
			break;
		}
		case GuiFairyStoneShop.Status.BirthDayShow:
		{
			if (GuiFairyStoneShop.InputBirthDay.IsSetUpBirthDay())
			{
				this.m_Status = GuiFairyStoneShop.Status.UpdateProductList;
			}
			else
			{
				// An existing panel object is reused, for example when returning from
				// BirthDayError with the panel still shown. A null object, set by a cancel in
				// BirthDayAsk or by a destroyed panel, makes a new panel here.
				if (this.m_InputBirthDayObj == null)
				{
					this.m_InputBirthDayObj = new GuiFairyStoneShop.InputBirthDay();
					this.m_InputBirthDayObj.Create(this);
					this.m_InputBirthDayObj.PlayShowSE();
				}
				this.m_Status = GuiFairyStoneShop.Status.BirthDaySelect;
			}
			break;
		}
		case GuiFairyStoneShop.Status.BirthDayAsk:
		{
			// The confirmation box is only opened after the panel has finished hiding and has been
			// destroyed.
			if (!this.m_InputBirthDayObj.IsHideLoop())
			{
				return;
			}
			int num = this.m_InputBirthDayObj.BirthDayAsk(ref this.m_MsgHandle);
			if (num != 0)
			{
				if (num == 1)
				{
					this.m_InputBirthDayObj = null;
					this.m_Status = GuiFairyStoneShop.Status.BirthDayShow;
				}
			}
			else
			{
				this.m_TaskId = this.m_InputBirthDayObj.CreateTask();
				this.m_Status = GuiFairyStoneShop.Status.BirthDayWait;
			}
			break;
		}
		case GuiFairyStoneShop.Status.BirthDayWait:
		{
			if (Ixrelin.Gui.Util.IsExistTaskId(ref this.m_TaskId))
			{
				return;
			}
			// If the connection check fails, the status is left unchanged and the check runs again
			// on the next frame. On success, the stored birth date decides whether the shop
			// continues or shows the error box.
			if (this._CheckNetworkConnection())
			{
				if (GuiFairyStoneShop.InputBirthDay.IsSetUpBirthDay())
				{
					this.m_Status = GuiFairyStoneShop.Status.UpdateProductList;
				}
				else
				{
					this.m_Status = GuiFairyStoneShop.Status.BirthDayError;
				}
			}
			break;
		}
		// Any closed answer to the error box returns to BirthDayShow. If the input panel is still
		// in place it is kept; if it was already destroyed, the object is dropped so a new one is built.
		case GuiFairyStoneShop.Status.BirthDayError:
		{
			int num2 = this.m_InputBirthDayObj.BirthDayError(ref this.m_MsgHandle);
			if (num2 != -1)
			{
				if (this.m_InputBirthDayObj.Cmp == null)
				{
					this.m_InputBirthDayObj = null;
				}
				this.m_Status = GuiFairyStoneShop.Status.BirthDayShow;
			}
			break;
		}
		case GuiFairyStoneShop.Status.UpdateProductList:
		{
			// The coroutine keeps retrying the store refresh for as long as the user chooses
			// retry, so this state can last a long time.
			this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(GuiFairyStoneShop.execUpdateProductList), null);
			this.m_Status = GuiFairyStoneShop.Status.UpdateProductListWait;
			break;
		}
		case GuiFairyStoneShop.Status.UpdateProductListWait:
		{
			if (Ixrelin.Gui.Util.IsExistTaskId(ref this.m_TaskId))
			{
				return;
			}
			if (this._CheckNetworkConnection())
			{
				this.m_Status = GuiFairyStoneShop.Status.InitFairyStoneShop;
			}
			break;
		}
		case GuiFairyStoneShop.Status.InitFairyStoneShop:
		{
			// The worldwide service uses a separate shop layout from the regional one.
			string layoutName = (!Ixrelin.Gui.GuiManager.Instance.IsServiceWorldWide()) ? Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutShopMenu.ToString() : Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutShopMenu_us.ToString();
			string itemName = Ixrelin.Gui.GuiManager.ResidentResource.g_ShopWindowScrollItem.ToString();
			GameObject gameObject = this.CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, layoutName, "__" + layoutName, new GuiProduct.CreateControlInstanceArg(base.gameObject, 1));
			if (gameObject)
			{
				GuiProduct component = gameObject.GetComponent<GuiProduct>();
				this.m_StoneWindow = gameObject;
				// Hiding deactivates the window; the show and hide animations each take 0.25
				// seconds.
				component.SetHideDeactive(true);
				component.SetupShowHideLayoutControl(false, 0.25f, 0.25f);
				this.m_MenuList = gameObject.AddComponent<GuiFairyStoneShopList>();
				this.m_MenuList.kind = GuiFairyStoneShopList.Kind.Stone;
				this.m_MenuList.Create(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, itemName));
				// Clicks on list items route to __OnClickBuy, which accepts them only in
				// WaitSelect.
				this.m_MenuList.m_OnClickButton.Add(new EventDelegate(this, "__OnClickBuy"));
				this.m_MenuList.ReBuild(true);
				gameObject = component.GetLayoutControl("UniqueName");
				// The title block is shown only in full-screen mode; the header and close button
				// further down are shown only in window mode.
				Ixrelin.Gui.Util.SetActive(gameObject, (!this.m_IsWindow) ? true : false);
				Ixrelin.Gui.Util.SetText(gameObject.GetComponentInChildren<UILabel>(), Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.GuiManager.Instance.GetMainMenuTitleTextId(Ixrelin.Gui.GuiManager.MenuMode.BuyFairyStone)), true);
				gameObject = component.GetLayoutControl("UniqueName_01");
				Ixrelin.Gui.Util.SetText(gameObject.GetComponentInChildren<UILabel>(), Ixrelin.Gui.Util.GetGuiText("$shop_info_023"), true);
				gameObject = component.GetLayoutControl("UniqueName_02");
				// The two extra info buttons exist only for the non-worldwide service, and their
				// text keys get the area code appended.
				bool flag = !Ixrelin.Gui.GuiManager.Instance.IsServiceWorldWide();
				gameObject = component.GetLayoutControl("UniqueName_03");
				Ixrelin.Gui.Util.SetActive(gameObject, flag);
				if (flag)
				{
					Ixrelin.Gui.Util.SetUpButton(gameObject, base.gameObject, "__OnClickCommercial_0", "$commer03b_" + Ixrelin.App.Api.GetArea(), "Button");
				}
				gameObject = component.GetLayoutControl("UniqueName_04");
				Ixrelin.Gui.Util.SetActive(gameObject, flag);
				if (flag)
				{
					Ixrelin.Gui.Util.SetUpButton(gameObject, base.gameObject, "__OnClickCommercial_1", "$commer01b_" + Ixrelin.App.Api.GetArea(), "Button");
				}
				gameObject = component.GetLayoutControl("UniqueName_05");
				this.m_LabelStone = Ixrelin.Gui.Util.GetComponent<UILabel>(gameObject, "Label_Cost", false);
				this.m_LabelAge = Ixrelin.Gui.Util.GetComponent<UILabel>(gameObject, "Label_Select", false);
				this.m_LabelMoney = Ixrelin.Gui.Util.GetComponent<UILabel>(gameObject, "Label_Card", false);
				gameObject = component.GetLayoutControl("UniqueName_09");
				Ixrelin.Gui.Util.SetActive(gameObject, this.m_IsWindow);
				Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(gameObject, "Label_header", false), Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.GuiManager.Instance.GetMainMenuTitleTextId(Ixrelin.Gui.GuiManager.MenuMode.BuyFairyStone)), true);
				gameObject = component.GetLayoutControl("UniqueName_10");
				Ixrelin.Gui.Util.SetUpButton(gameObject, base.gameObject, "__OnClickCloseButton", "$field_msg_003", "Button");
				Ixrelin.Gui.Util.SetActive(gameObject, this.m_IsWindow);
				// The mask is placed 10 depth units above the deepest widget of the window so it
				// covers everything. It is enabled while a purchase is in flight to block clicks,
				// and disabled when the window is shown and after the server reply.
				this.m_CollisionMask = Ixrelin.Gui.GuiManager.Instance.CreateCollisionMask(component.gameObject, false);
				this.m_CollisionMask.SetDepth(Ixrelin.Gui.Util.GetBiggestWidgetDepth(component.gameObject) + 10);
			}
			// The cost, age and spending labels are filled before the show animation starts.
			this._UpdateBuyInfo();
			this.m_IsShowStoneWindow = true;
			if (this.m_IsWindow)
			{
				Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in, false);
			}
			this.m_Status = GuiFairyStoneShop.Status.WaitShow;
			break;
		}
		case GuiFairyStoneShop.Status.WaitShow:
		{
			GuiProduct component2 = this.m_StoneWindow.GetComponent<GuiProduct>();
			// Selection only opens once the window has reached its shown loop; until then the mask
			// stays as created.
			if (component2.IsShowLoop)
			{
				this.m_CollisionMask.SetEnable(false);
				this.m_Status = GuiFairyStoneShop.Status.WaitSelect;
			}
			break;
		}
		case GuiFairyStoneShop.Status.TeenAger_Check:
		{
			Ixrelin.Db.DbManager.InGameItem selectInGameItem = this.m_SelectInGameItem;
			// IsBuy is called again every frame with the same message handle while it returns -1.
			// A return of 0 goes on to purchase, and 1 means a box is already up, so the state
			// waits for that box in WaitMessage.
			int num3 = GuiFairyStoneShop.IsBuy(ref this.m_MsgHandle, selectInGameItem.price);
			if (num3 != 0)
			{
				if (num3 == 1)
				{
					this.m_Status = GuiFairyStoneShop.Status.WaitMessage;
				}
			}
			else
			{
				this.m_Status = GuiFairyStoneShop.Status.BuyStoneDoIt;
			}
			break;
		}
		case GuiFairyStoneShop.Status.BuyStoneDoIt:
		{
			Ixrelin.Db.DbManager.InGameItem selectInGameItem2 = this.m_SelectInGameItem;
			string productId = selectInGameItem2.productId;
			// Adds the current stone count to the paid and free amounts of the item. For example,
			// 4900 owned plus 100 paid plus 20 free gives 5020; with a cap of 5000 the purchase is
			// refused with a message and no purchase command is sent.
			int num4 = Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.MagicStone) + selectInGameItem2.fairy_stone + selectInGameItem2.fairy_stone_free;
			if (Ixrelin.Gui.Util.GetMaxMagicStone() >= num4)
			{
				Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : ("buy productId: " + productId));
				this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execBuyMagicStone), productId);
				this.m_CollisionMask.SetEnable(true);
				this.m_Status = GuiFairyStoneShop.Status.WaitServerCheck;
			}
			else
			{
				this.m_SelectInGameItem = null;
				this.m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(new GuiMessageBox.Param(GuiMessageBox.Buttons.OK, "$sys_title_03", "$shop_msg_010", GuiMessageBox.Skin.Default, Ixrelin.Gui.Constants.SortId.MessageBox, true, null));
				this.m_Status = GuiFairyStoneShop.Status.WaitMessage;
			}
			break;
		}
		case GuiFairyStoneShop.Status.WaitServerCheck:
		{
			// Returns while the purchase command is still running; the collision mask keeps the
			// window blocked until then.
			if (Ixrelin.Gui.Util.IsExistTaskId(ref this.m_TaskId))
			{
				return;
			}
			this.m_CollisionMask.SetEnable(false);
			if (this._CheckNetworkConnection())
			{
				// The message text depends on whether the session result is SESSION_ERROR_NONE,
				// and the labels are refreshed so the new stone count shows. A failed connection
				// check leaves the status unchanged.
				this.m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(new GuiMessageBox.Param(GuiMessageBox.Buttons.OK, "$sys_title_01", (Ixrelin.Network.Api.GetSessionResult() != Ixrelin.Network.Constants.SessionResult.SESSION_ERROR_NONE) ? "$shop_info_007" : "$shop_info_006", GuiMessageBox.Skin.Default, Ixrelin.Gui.Constants.SortId.MessageBox, true, null));
				this._UpdateBuyInfo();
				this.m_SelectInGameItem = null;
				this.m_Status = GuiFairyStoneShop.Status.WaitMessage;
			}
			break;
		}
		case GuiFairyStoneShop.Status.WaitMessage:
		{
			// Any closed answer, meaning any value other than -1, returns to product selection.
			if (Ixrelin.Gui.Util.CheckMessageBox(ref this.m_MsgHandle) != -1)
			{
				this.m_Status = GuiFairyStoneShop.Status.WaitSelect;
			}
			break;
		}
		case GuiFairyStoneShop.Status.WaitSelect:
			break;
		case GuiFairyStoneShop.Status.WaitHide:
		{
			if (!base.IsHideLoop)
			{
				return;
			}
			// The timer is reset here so the resume wait measures a full second after the hide
			// finishes.
			this.m_fWaitCapturingTime = 0f;
			this.m_Status = GuiFairyStoneShop.Status.WaitResumeCapturing;
			break;
		}
		}
	}

	/// <summary>
	/// Any hide, from Init, cancel or the close button, drops the birth-date panel object and
	/// overrides the current state with WaitHide.
	/// </summary>
	protected override void OnHide()
	{
		base.OnHide();
		this.m_InputBirthDayObj = null;
		this.m_Status = GuiFairyStoneShop.Status.WaitHide;
	}

	protected override void OnFallThroughClick()
	{
		Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : "__OnFallThroughClick");
	}

	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		if (this.m_Status == GuiFairyStoneShop.Status.WaitSelect)
		{
			// Tab buttons are enabled only while idle in selection and only in full-screen mode.
			return (!this.m_IsWindow) ? true : false;
		}
		return false;
	}

	public override bool OnAndroidBackButtonClick()
	{
		GuiFairyStoneShop.Status status = this.m_Status;
		// During birth-date entry, back acts as cancel. During selection in window mode, it acts
		// as close. Every other case goes to the base handler.
		if (status != GuiFairyStoneShop.Status.BirthDaySelect)
		{
			if (status == GuiFairyStoneShop.Status.WaitSelect)
			{
				if (this.m_IsWindow)
				{
					this.__OnClickCloseButton();
					return true;
				}
			}
		}
		else
		{
			this.__OnSetBirthDayCancelClick();
			return true;
		}
		return base.OnAndroidBackButtonClick();
	}

	/// <summary>
	/// Returns 0 to allow the purchase, 1 when a blocking message box has been opened, and -1 while
	/// the confirmation box is still waiting for an answer. Buyers in the over-20 category, and
	/// regions that skip user info, pass at once.
	/// </summary>
	public static int IsBuy(ref Ixrelin.Gui.Api.GuiHandle msgHandle, int iPrice)
	{
		Ixrelin.Db.Api.BIRTHDAY_TYPE birthDayType = Ixrelin.Db.Api.GetBirthDayType();
		if (birthDayType == Ixrelin.Db.Api.BIRTHDAY_TYPE.BIRTHDAY_TYPE_OVER_20 || GuiFairyStoneShop.InputBirthDay.IsSkipUserInfo())
		{
			return 0;
		}
		// For example, 4000 already paid this month plus a price of 1200 gives 5200. If the
		// maximum for the birth-date category is 5000, the limit message is shown and 1 is
		// returned.
		uint num = Ixrelin.Db.Api.GetPayMoneyPerMonth() + (uint)iPrice;
		if (Ixrelin.Db.Api.GetPayMoneyMaxPerMonth(birthDayType) < num)
		{
			Ixrelin.Gui.Util.CheckMessageBox(ref msgHandle, "$msg_title_005", "$shop_msg_009", GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, true, null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
			return 1;
		}
		int num2 = Ixrelin.Gui.Util.CheckMessageBox(ref msgHandle, "$msg_title_005", "$shop_msg_007", GuiMessageBox.Buttons.OKCancel, GuiMessageBox.Skin.Default, true, null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
		switch (num2)
		{
		case 0:
			return 0;
		// Declining the confirmation opens a further OK box and returns 1, so the caller waits for
		// that box and then goes back to selection.
		case 1:
			Ixrelin.Gui.Util.CheckMessageBox(ref msgHandle, "$msg_title_005", "$shop_msg_008", GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, true, null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
			return 1;
		default:
			return -1;
		}
	}

	/// <summary>
	/// Only window mode toggles the window. The call is ignored when the window has not been built
	/// yet, or when it is already in the requested state.
	/// </summary>
	private void _ShowHideStoneWindow(bool bIsShow)
	{
		if (!this.m_IsWindow)
		{
			return;
		}
		if (this.m_StoneWindow == null)
		{
			return;
		}
		if (this.m_IsShowStoneWindow == bIsShow)
		{
			return;
		}
		GuiProduct component = this.m_StoneWindow.GetComponent<GuiProduct>();
		if (bIsShow)
		{
			component.Show();
		}
		else
		{
			component.Hide();
		}
		this.m_IsShowStoneWindow = bIsShow;
	}

	private void _UpdateBuyInfo()
	{
		Ixrelin.Gui.GuiText magicStoneStr = Ixrelin.Gui.Util.GetMagicStoneStr();
		// In regions that skip user info, the stone and age labels are cleared, and the money
		// label shows the stone count instead of the spending text.
		if (GuiFairyStoneShop.InputBirthDay.IsSkipUserInfo())
		{
			Ixrelin.Gui.Util.SetText(this.m_LabelStone, default(Ixrelin.Gui.GuiText), false);
			Ixrelin.Gui.Util.SetText(this.m_LabelAge, default(Ixrelin.Gui.GuiText), false);
			Ixrelin.Gui.Util.SetText(this.m_LabelMoney, magicStoneStr, true);
		}
		else
		{
			string realMoneyString = Ixrelin.Gui.Util.GetRealMoneyString((decimal)((int)Ixrelin.Db.Api.GetPayMoneyPerMonth()), null);
			int payMoneyMaxPerMonth = (int)Ixrelin.Db.Api.GetPayMoneyMaxPerMonth(Ixrelin.Db.Api.GetBirthDayType());
			// The limit part is added only when the category maximum is above zero; otherwise the
			// spending label shows only the amount already paid.
			string text = (0 >= payMoneyMaxPerMonth) ? string.Empty : string.Format(new Ixrelin.Gui.GuiText("$shop_info_021").GetDisplayText(), Ixrelin.Gui.Util.GetRealMoneyString((decimal)payMoneyMaxPerMonth, null));
			string str;
			// Categories other than under 20 and over 20 fall back to the $shop_info_016 text.
			switch (Ixrelin.Db.Api.GetBirthDayType())
			{
			case Ixrelin.Db.Api.BIRTHDAY_TYPE.BIRTHDAY_TYPE_UNDER_20:
				str = "$shop_info_017";
				break;
			case Ixrelin.Db.Api.BIRTHDAY_TYPE.BIRTHDAY_TYPE_OVER_20:
				str = "$shop_info_018";
				break;
			default:
				str = "$shop_info_016";
				break;
			}
			Ixrelin.Gui.Util.SetText(this.m_LabelStone, magicStoneStr, true);
			Ixrelin.Gui.Util.SetText(this.m_LabelAge, Ixrelin.Gui.Util.GetGuiText(string.Format(new Ixrelin.Gui.GuiText("$shop_info_014").GetDisplayText(), new Ixrelin.Gui.GuiText(str).GetDisplayText())), true);
			Ixrelin.Gui.Util.SetText(this.m_LabelMoney, Ixrelin.Gui.Util.GetGuiText(new Ixrelin.Gui.GuiText("$shop_info_015").GetDisplayText() + realMoneyString + text), true);
		}
	}

	/// <summary>
	/// Coroutine run by the main async command queue. Each attempt refreshes the store products,
	/// then flags a session error when any in-game item is missing from the store. The session
	/// error box then either loops for a retry or lets the coroutine finish.
	/// </summary>
	public static IEnumerator execUpdateProductList(object tag)
	{
		Ixrelin.Network.Api.ResetSessionResult();
		bool retry;
		Ixrelin.Script.Resident.SessionErrorMessageBoxResult result = new Ixrelin.Script.Resident.SessionErrorMessageBoxResult();
		do
		{
			retry = false;
			float timer = 0f;
			Ixrelin.Network.Api.ClearSessionError();
			Ixrelin.Gui.Api.BeginLoadingMsg("$sys_mes_01");
			Ixrelin.Network.StoreService.UpdateProducts();
			// Waits at least one second even when the update finishes sooner, so the loading
			// message stays visible for that long.
			while (Ixrelin.Network.StoreService.IsUpdatingProducts() || timer < 1f)
			{
				timer += Ixrelin.App.Api.GetDeltaTime();
				yield return null;
			}
			System.Collections.Generic.List<Ixrelin.Db.DbManager.InGameItem> inGameItem = Ixrelin.Db.Api.GetInGameItem();
			// Every in-game item must match a store product by productId. For example, if items A
			// and B are defined and the store returns only A, the check for B sets the error. The
			// error code is set before the error flag.
			foreach (Ixrelin.Db.DbManager.InGameItem item in inGameItem)
			{
				bool find = false;
				int num = Ixrelin.Network.StoreService.GetProductCount();
				for (int i = 0; i < num; i++)
				{
					string product = Ixrelin.Network.StoreService.GetProduct(i);
					Ixrelin.Network.Product product2 = new Ixrelin.Network.Product(product);
					if (item.productId == product2.ProductId)
					{
						find = true;
						break;
					}
				}
				if (!find)
				{
					Ixrelin.Network.Api.SetSessionErrorCode(Ixrelin.Network.Constants.SessionErrorCode.SESSION_ERROR_CODE_UNKNOWN_ERROR);
					Ixrelin.Network.Api.SetSessionError();
				}
			}
			Ixrelin.Gui.Api.EndLoadingMsg();
			IEnumerator coroutine = Ixrelin.Script.Resident.ShowSessionErrorMessageBox(result, false);
			while (coroutine.MoveNext())
			{
				yield return null;
			}
			// Only a retry answer loops. Any other answer ends the coroutine, and the caller's
			// connection check then decides what happens next.
			if (result.type == Ixrelin.Script.Resident.SessionErrorMessageBoxResult.SessionErrorMessageBoxResultType.SessionErrorMessageBoxResultType_RETRY)
			{
				retry = true;
			}
		}
		while (retry);
		yield return null;
	}

	private void __OnSetBirthDayClick()
	{
		// Clicks that arrive outside BirthDaySelect are ignored, for example during the panel's
		// hide animation.
		if (this.m_Status != GuiFairyStoneShop.Status.BirthDaySelect)
		{
			return;
		}
		if (this.m_InputBirthDayObj.__OnSetBirthDayClick())
		{
			this.m_Status = GuiFairyStoneShop.Status.BirthDayAsk;
		}
		else
		{
			this.m_Status = GuiFairyStoneShop.Status.BirthDayError;
		}
	}

	private void __OnSetBirthDayCancelClick()
	{
		if (this.m_Status != GuiFairyStoneShop.Status.BirthDaySelect)
		{
			return;
		}
		Ixrelin.Gui.Util.PlayDecideSE(false);
		// When opened from the main menu shop tab, cancelling goes back to the home tab; otherwise
		// the screen hides itself.
		if (Ixrelin.Gui.GuiManager.Instance.menuMode == Ixrelin.Gui.GuiManager.MenuMode.BuyFairyStone)
		{
			Ixrelin.Gui.GuiManager.Instance.BackToHomeTab();
		}
		else
		{
			this.Hide();
		}
	}

	private void __OnClickCommercial_0()
	{
		this.__OnClickCommercial(0);
	}

	private void __OnClickCommercial_1()
	{
		this.__OnClickCommercial(1);
	}

	private void __OnClickCommercial(int idx)
	{
		if (this.m_Status != GuiFairyStoneShop.Status.WaitSelect)
		{
			return;
		}
		// Index 0 uses the commer03 and commer04 title and body keys, and index 1 uses commer01
		// and commer02; each key gets the area suffix appended.
		GuiMessageBox.Param param = new GuiMessageBox.Param(GuiMessageBox.Buttons.OK, (idx != 0) ? ("$commer01_" + Ixrelin.App.Api.GetArea()) : ("$commer03_" + Ixrelin.App.Api.GetArea()), (idx != 0) ? ("$commer02_" + Ixrelin.App.Api.GetArea()) : ("$commer04_" + Ixrelin.App.Api.GetArea()), GuiMessageBox.Skin.Default, Ixrelin.Gui.Constants.SortId.MessageBox, false, null);
		param.m_FontSize = 28;
		param.m_bShowBlackBack = true;
		// The message box is raised by 380 units, with a 28-point font and a black backdrop.
		param.m_WindowOffset = new Vector3(0f, 380f, 0f);
		Ixrelin.Gui.Util.PlayDecideSE(true);
		this.m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(param);
		this.m_Status = GuiFairyStoneShop.Status.WaitMessage;
	}

	private void __OnClickCloseButton()
	{
		if (this.m_Status != GuiFairyStoneShop.Status.WaitSelect)
		{
			return;
		}
		Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cancel_01, false);
		this.Hide();
	}

	private void __OnClickBuy()
	{
		if (this.m_Status != GuiFairyStoneShop.Status.WaitSelect)
		{
			return;
		}
		// The clicked list entry is stored so that the purchase states can read its price, product
		// id and stone amounts.
		GuiFairyStoneShopList.ItemInfo itemInfo = this.m_MenuList.GetClickItem() as GuiFairyStoneShopList.ItemInfo;
		this.m_SelectInGameItem = itemInfo.m_InGameItem;
		Ixrelin.Gui.Util.PlayDecideSE(true);
		this.m_Status = GuiFairyStoneShop.Status.TeenAger_Check;
	}
}
