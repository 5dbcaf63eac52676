/*
 * Drives a search-by-user-ID screen as a state machine advanced once per frame by OnUpdateProduct:
 * Init builds the layout, WaitShow waits for the show animation, and WaitSelect is the idle state
 * in which clicks are accepted. A search click queues an async find-player command on the three
 * typed 4-character fields. The result from DbManager then either shows a timed error label or
 * animates in a player card. Follow and unfollow clicks queue their own async commands. Every
 * network wait lasts until the task id is gone and at least one second has passed, and it ends
 * back in WaitSelect.
 */
using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.Network;
using System;
using UnityEngine;
public class GuiSearchID : GuiProduct
{
	public enum Status
	{
		Init,
		WaitShow,
		WaitSelect,
		SearchId,
		SearchIdWait,
		SearchIdCheck,
		SearchIdHideWait,
		SearchIdShowWait,
		NetworkAddFollowCheck,
		NetworkAddFollow,
		NetworkAddFollowEndWait,
		NetworkRemoveFollow,
		NetworkRemoveFollowEndWait,
		WaitHide,
		End
	}

	/// <summary>
	/// Current step of the screen; OnUpdateProduct handles exactly one state per frame, the click
	/// handlers jump it forward, and OnHide forces WaitHide.
	/// </summary>
	private GuiSearchID.Status m_Status;

	private GuiFollowItemList _itemList;

	/// <summary>
	/// Id of the most recent queued async command, checked with IsExistTaskId to detect that it has
	/// finished.
	/// </summary>
	private uint _taskid;

	private GameObject _findPlayer;

	/// <summary>
	/// True while the player card is shown; it gates the per-frame card refresh at the end of
	/// OnUpdateProduct and decides whether a failed search must first hide an existing card.
	/// </summary>
	private bool _findPlayerEnable;

	private GuiOuterPlayerInfo.GuiPlayerInfomation _findPlayerInfo;

	private UILabel[] _searchIdLabels;

	private GameObject _searchErrorObj;

	private UILabel _searchErrorLabel;

	private Ixrelin.Db.DbManager.OuterPlayer _foundOuterPlayer;

	private PreciseTime _timer = new PreciseTime(0L);

	/// <summary>
	/// Countdown for the search error label; any positive value keeps the label visible, and the
	/// frame that brings it to zero or below hides and clears it.
	/// </summary>
	private PreciseTime _timerFindError = new PreciseTime(0L);

	/// <summary>
	/// Text id for the error label, re-read every frame while the countdown runs, so changing it
	/// mid-countdown switches the message.
	/// </summary>
	private string _errorTextId = string.Empty;

	public GuiSearchID.Status status
	{
		get
		{
			return this.m_Status;
		}
	}

	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
	{
		base.Init(tag);
		this.m_bIsCanFocus = true;
	}

	protected override void OnStartProduct()
	{
		this.m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}

	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
		GuiManager.Instance.SetPrevMenuFinish();
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		PreciseTime preciseTime = Ixrelin.App.Api.GetPreciseTime();
		// Runs before the state switch on every frame, so the error label counts down
		// independently of searches or follow requests in progress.
		if (this._timerFindError.Get() > 0L)
		{
			Util.SetWidgetEnable(this._searchErrorObj, true, true);
			Util.SetText(this._searchErrorLabel, Util.GetGuiText(this._errorTextId), true);
			this._timerFindError -= preciseTime;
			if (this._timerFindError.Get() <= 0L)
			{
				this._timerFindError = new PreciseTime(0L);
				Util.SetWidgetEnable(this._searchErrorObj, false, true);
				Util.SetText(this._searchErrorLabel);
			}
		}
		switch (this.m_Status)
		{
		case GuiSearchID.Status.Init:
		{
			GuiMainMenu.TabKind menuModeToTab = GuiManager.Instance.GetMenuModeToTab(GuiManager.MenuMode.SearchID);
			GuiManager.Instance.CreateMainMenuBg(this, menuModeToTab);
			GameObject layoutControl = base.GetLayoutControl("UniqueName");
			Util.SetText(Util.GetComponent<UILabel>(layoutControl, "Label_Title", false), Util.GetGuiText("$social_id_000"), true);
			GameObject layoutControl2 = base.GetLayoutControl("UniqueName_01");
			Util.SetText(Util.GetComponent<UILabel>(layoutControl2, "Label_title", false), Util.GetGuiText("$social_id_010"), true);
			GameObject[] array = new GameObject[]
			{
				Util.FindAllChildrenGameObject(layoutControl2, "InputBox1", false),
				Util.FindAllChildrenGameObject(layoutControl2, "InputBox2", false),
				Util.FindAllChildrenGameObject(layoutControl2, "InputBox3", false)
			};
			// Splits the user's own id into three 4-character chunks; for "ABCDEFGHIJKL" this
			// gives "ABCD", "EFGH" and "IJKL". It assumes the id has at least 12 characters, since
			// Remove(4, 8) throws otherwise.
			string[] array2 = new string[]
			{
				Ixrelin.Db.Api.GetUserId().Remove(4, 8),
				Ixrelin.Db.Api.GetUserId().Remove(8, 4).Remove(0, 4),
				Ixrelin.Db.Api.GetUserId().Remove(0, 8)
			};
			for (int i = 0; i < array.Length; i++)
			{
				GameObject gameObject = array[i];
				UILabel uILabel = Util.GetComponent<UILabel>(gameObject, "Label_input", false);
				uILabel.text = array2[i];
			}
			GameObject layoutControl3 = base.GetLayoutControl("UniqueName_02");
			Util.SetText(Util.GetComponent<UILabel>(layoutControl3, "Label_title", false), Util.GetGuiText("$social_id_020"), true);
			GameObject[] array3 = new GameObject[]
			{
				Util.FindAllChildrenGameObject(layoutControl3, "InputBox1", false),
				Util.FindAllChildrenGameObject(layoutControl3, "InputBox2", false),
				Util.FindAllChildrenGameObject(layoutControl3, "InputBox3", false)
			};
			this._searchIdLabels = new UILabel[]
			{
				Util.GetComponent<UILabel>(array3[0], "Label_input", false),
				Util.GetComponent<UILabel>(array3[1], "Label_input", false),
				Util.GetComponent<UILabel>(array3[2], "Label_input", false)
			};
			Util.SetText(this._searchIdLabels[0], Util.GetGuiText("$social_id_030"), true);
			// Each search field accepts only alphanumerics and at most 4 characters, matching the
			// three chunks joined into one id when a search starts.
			for (int j = 0; j < array3.Length; j++)
			{
				UIInput component = array3[j].GetComponent<UIInput>();
				component.validation = UIInput.Validation.Alphanumeric;
				component.keyboardType = UIInput.KeyboardType.NamePhonePad;
				component.inputType = UIInput.InputType.Standard;
				component.characterLimit = 4;
			}
			GameObject layoutControl4 = base.GetLayoutControl("UniqueName_03");
			// The button is bound by method name to __OnClickSearckId, so renaming that handler
			// requires changing this string.
			GameObject gameObject2 = Util.SetUpButton(layoutControl4, base.gameObject, "__OnClickSearckId", "$social_id_040", "Button");
			Util.SetUpButtonSE(gameObject2, Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
			GameObject layoutControl5 = base.GetLayoutControl("UniqueName_04");
			Util.SetText(Util.GetComponent<UILabel>(layoutControl5, "Label_Title", false), Util.GetGuiText("$social_id_050"), true);
			this._searchErrorObj = base.GetLayoutControl("UniqueName_09");
			this._searchErrorLabel = Util.GetComponent<UILabel>(this._searchErrorObj, "Label_Point", false);
			Util.SetWidgetEnable(this._searchErrorObj, false, true);
			Util.SetText(this._searchErrorLabel);
			// Builds the player card once here and keeps it disabled; searches only toggle it and
			// refresh its contents.
			this._findPlayer = base.CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFriendFollowListItem.ToString(), "search_id", new GuiProduct.CreateControlInstanceArg(base.gameObject, 1));
			GuiProduct product = Util.GetProduct<GuiProduct>(this._findPlayer);
			product.gameObject.transform.localPosition = new Vector3(0f, -290f, 0f);
			this._findPlayerInfo = new GuiOuterPlayerInfo.GuiPlayerInfomation();
			this._findPlayerInfo.Create(GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.AreaFreeTalk, this._findPlayer, base.gameObject, 0);
			this._findPlayerEnable = false;
			Util.SetWidgetEnable(this._findPlayer, false, true);
			GameObject layoutControl6 = base.GetLayoutControl("UniqueName_05");
			Util.SetActive(layoutControl6, false);
			GameObject layoutControl7 = base.GetLayoutControl("UniqueName_06");
			Util.SetActive(layoutControl7, false);
			GameObject layoutControl8 = base.GetLayoutControl("UniqueName_07");
			Util.SetActive(layoutControl8, false);
			GameObject layoutControl9 = base.GetLayoutControl("UniqueName_08");
			Util.SetActive(layoutControl9, false);
			// Starts the screen's show animation; WaitShow polls for its completion.
			base.ShowHideLayoutControl(true, false);
			this.m_Status = GuiSearchID.Status.WaitShow;
			break;
		}
		case GuiSearchID.Status.WaitShow:
			// Input stays blocked until the show animation finishes; only then does the menu
			// manager get the finished signal and clicks become accepted.
			if (base.IsShowHideLoopLayoutControl(true))
			{
				Ixrelin.Gui.GuiManager.Instance.SetNextMenuFinish();
				this.m_Status = GuiSearchID.Status.WaitSelect;
			}
			break;
		case GuiSearchID.Status.WaitHide:
			// After OnHide, waits for the hide animation, then marks the product for destruction.
			if (base.IsHideLoop)
			{
				this.m_bHideDestroy = true;
				this.m_Status = GuiSearchID.Status.End;
			}
			break;
		case GuiSearchID.Status.SearchId:
			// Queues the find-player command with the three field texts joined, for example "ABCD"
			// + "EFGH" + "IJKL" gives "ABCDEFGHIJKL".
			NetworkManager.clearSocialTime();
			this._taskid = Ixrelin.App.Api.AddMainAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execOriginalCommandCoordinate), new NetworkManager.OriginalCommandArg(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execFindPlayer), this._searchIdLabels[0].text + this._searchIdLabels[1].text + this._searchIdLabels[2].text));
			this._timer = new PreciseTime(0L);
			// If an old error is still showing, the countdown is cut to a minimal positive value
			// so the next frame's subtraction ends it and clears the stale message.
			if (this._timerFindError.Get() > 0L)
			{
				this._timerFindError = new PreciseTime(1L);
			}
			this.m_Status = GuiSearchID.Status.SearchIdWait;
			break;
		case GuiSearchID.Status.SearchIdWait:
			this._timer += preciseTime;
			// Leaves only when the task is gone and at least one second has passed. Even an
			// instant reply keeps the wait state for a second, and the result is then read from
			// DbManager's shared field.
			if (!Ixrelin.App.Api.IsExistTaskId(this._taskid) && this._timer.GetSecond() >= 1f)
			{
				this._foundOuterPlayer = Ixrelin.Db.DbManager.Instance._foundOuterPlayer;
				this.m_Status = GuiSearchID.Status.SearchIdCheck;
			}
			break;
		case GuiSearchID.Status.SearchIdCheck:
		{
			// Not found and finding your own id are both errors. They use separate text ids, and
			// the error label stays up while the countdown runs.
			if (this._foundOuterPlayer == null || (this._foundOuterPlayer != null && this._foundOuterPlayer.userId == Ixrelin.Db.Api.GetUserId()))
			{
				Util.SetWidgetEnable(this._searchErrorObj, true, true);
				this._timerFindError = new PreciseTime(3f);
				if (this._foundOuterPlayer == null)
				{
					this._errorTextId = "$social_id_060";
				}
				else
				{
					this._errorTextId = "$social_id_061";
				}
				GuiProduct product2 = Util.GetProduct<GuiProduct>(this._findPlayer);
				// An already visible card from an earlier search is animated out before returning
				// to WaitSelect; otherwise nothing needs hiding.
				if (this._findPlayerEnable)
				{
					product2.ShowHideLayoutControl(false, false);
					this.m_Status = GuiSearchID.Status.SearchIdHideWait;
				}
				else
				{
					this.m_Status = GuiSearchID.Status.WaitSelect;
				}
			}
			else
			{
				// On success the card is enabled and flagged for refresh before its show animation
				// starts, so it appears with the new player's data.
				this._findPlayerEnable = true;
				Util.SetWidgetEnable(this._findPlayer, true, true);
				this._findPlayerInfo.Refresh = true;
				GuiProduct product3 = Util.GetProduct<GuiProduct>(this._findPlayer);
				product3.ShowHideLayoutControl(true, false);
				this.m_Status = GuiSearchID.Status.SearchIdShowWait;
			}
			break;
		}
		case GuiSearchID.Status.SearchIdHideWait:
		{
			GuiProduct product4 = Util.GetProduct<GuiProduct>(this._findPlayer);
			// Only after the hide animation completes is the card disabled and the enabled flag
			// cleared, which stops the per-frame refresh.
			if (product4.IsShowHideLoopLayoutControl(false))
			{
				this._findPlayerEnable = false;
				Util.SetWidgetEnable(this._findPlayer, false, true);
				this.m_Status = GuiSearchID.Status.WaitSelect;
			}
			break;
		}
		case GuiSearchID.Status.SearchIdShowWait:
		{
			GuiProduct product5 = Util.GetProduct<GuiProduct>(this._findPlayer);
			if (product5.IsShowHideLoopLayoutControl(true))
			{
				this.m_Status = GuiSearchID.Status.WaitSelect;
			}
			break;
		}
		case GuiSearchID.Status.NetworkAddFollowCheck:
		{
			// Polled every frame; results other than Ok and Faild leave the state unchanged, so
			// the check repeats next frame.
			Ixrelin.Gui.Api.AddFollowerStatus addFollowerStatus = Ixrelin.Gui.Api.UpdateAddFollower(this._foundOuterPlayer.userId);
			switch (addFollowerStatus)
			{
			case Ixrelin.Gui.Api.AddFollowerStatus.Ok:
				this.m_Status = GuiSearchID.Status.NetworkAddFollow;
				break;
			case Ixrelin.Gui.Api.AddFollowerStatus.Faild:
				this.m_Status = GuiSearchID.Status.WaitSelect;
				break;
			}
			break;
		}
		case GuiSearchID.Status.NetworkAddFollow:
			Util.PlayDecideSE(true);
			// The local follow count is raised when the follow request is queued, not when it
			// completes. An unfollow lowers it in the click handler.
			Ixrelin.Db.DbManager.Instance._followCount++;
			this._timer = new PreciseTime(0L);
			this._taskid = Ixrelin.App.Api.AddMainAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execOriginalCommandCoordinate), new NetworkManager.OriginalCommandArg(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execFollow), this._findPlayerInfo.OuterPlayer.userId));
			this.m_Status = GuiSearchID.Status.NetworkAddFollowEndWait;
			break;
		case GuiSearchID.Status.NetworkAddFollowEndWait:
			this._timer += preciseTime;
			if (!Ixrelin.App.Api.IsExistTaskId(this._taskid) && this._timer.GetSecond() >= 1f)
			{
				// Once the follow command has finished and a second has passed, the card is
				// switched to the followed state.
				this._findPlayerInfo.SetFollow(true);
				this.m_Status = GuiSearchID.Status.WaitSelect;
			}
			break;
		case GuiSearchID.Status.NetworkRemoveFollow:
			Util.PlayDecideSE(true);
			this._timer = new PreciseTime(0L);
			// Like a search, the unfollow clears the social time before queuing its command; the
			// follow path does not call this.
			NetworkManager.clearSocialTime();
			this._taskid = Ixrelin.App.Api.AddMainAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execOriginalCommandCoordinate), new NetworkManager.OriginalCommandArg(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execUnfollow), this._findPlayerInfo.OuterPlayer.userId));
			this.m_Status = GuiSearchID.Status.NetworkRemoveFollowEndWait;
			break;
		case GuiSearchID.Status.NetworkRemoveFollowEndWait:
			this._timer += preciseTime;
			if (!Ixrelin.App.Api.IsExistTaskId(this._taskid) && this._timer.GetSecond() >= 1f)
			{
				this._findPlayerInfo.SetFollow(false);
				this.m_Status = GuiSearchID.Status.WaitSelect;
			}
			break;
		}
		// While the card is shown, it gets the current search result and updates every frame,
		// after the state switch has had its effect.
		if (this._findPlayerEnable && this._findPlayerInfo != null)
		{
			this._findPlayerInfo.OuterPlayer = this._foundOuterPlayer;
			this._findPlayerInfo.Update();
		}
	}

	/// <summary>
	/// Hiding from any state, including a pending network wait, switches straight to WaitHide.
	/// </summary>
	protected override void OnHide()
	{
		base.OnHide();
		this.m_Status = GuiSearchID.Status.WaitHide;
	}

	private bool _IsUserDisable()
	{
		// Every state except WaitSelect counts as busy, so clicks during animations or network
		// waits are ignored.
		return this.m_Status != GuiSearchID.Status.WaitSelect;
	}

	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		// Tab buttons are enabled only in WaitSelect; bEnableCollision is left untouched.
		GuiSearchID.Status status = this.m_Status;
		return status == GuiSearchID.Status.WaitSelect;
	}

	private void __OnClickSearckId()
	{
		bool tTY = MainLoop.IsTTY();
		Util.ConsoleLog(((!tTY) ? string.Empty : "__OnClickGift()") ?? string.Empty);
		if (this._IsUserDisable())
		{
			return;
		}
		this.m_Status = GuiSearchID.Status.SearchId;
		// EncodeUserId is used only as a check on the joined text. If it throws, the search is
		// replaced with an immediate not-found result and goes straight to the error display.
		try
		{
			IxrelinClientUtil.EncodeUserId(this._searchIdLabels[0].text + this._searchIdLabels[1].text + this._searchIdLabels[2].text);
		}
		catch (Exception)
		{
			this._foundOuterPlayer = null;
			this.m_Status = GuiSearchID.Status.SearchIdCheck;
		}
	}

	private void __OnClickFollow0()
	{
		bool tTY = MainLoop.IsTTY();
		Util.ConsoleLog(((!tTY) ? string.Empty : "__OnClickFollow0()") ?? string.Empty);
		if (this._IsUserDisable())
		{
			return;
		}
		// Bit 0 of flags chooses the action. When it is clear, a follow is attempted; when it is
		// set, the player is unfollowed.
		if ((byte)((byte)this._foundOuterPlayer.flags & 1) == 0)
		{
			this.m_Status = GuiSearchID.Status.NetworkAddFollowCheck;
		}
		else
		{
			// The count is lowered here at click time, before the unfollow command is queued in
			// NetworkRemoveFollow.
			Ixrelin.Db.DbManager.Instance._followCount--;
			this.m_Status = GuiSearchID.Status.NetworkRemoveFollow;
		}
	}
}
