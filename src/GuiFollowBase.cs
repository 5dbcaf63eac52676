/*
 * Shows a paged list of outer players and lets the user follow or unfollow each one, run by a
 * state machine that advances once per OnUpdateProduct call. Subclasses supply the player array,
 * the request that refreshes it, the title text, whether the follow count shows and the menu mode.
 * A fetch task is started and polled until its id disappears, then Init builds the widgets and
 * pager and waits for the show animation before idling in WaitSelect. Click handlers move the
 * state into the add or remove follow steps, which send an async command, wait for it, update
 * local flags and counts, and return to WaitSelect. After the switch, each update also refreshes
 * the count label, the page label and the prev/next buttons.
 */
using UnityEngine;
using Ixrelin.Common;
using Ixrelin.Gui;
using Ixrelin.Db;

public abstract class GuiFollowBase : GuiProduct
{
	public enum Status
	{
		Network = 0,
		NetworkEndWait = 1,
		Init = 2,
		WaitShow = 3,
		WaitSelect = 4,
		NetworkAddFollowCheck = 5,
		NetworkAddFollow = 6,
		NetworkAddFollowEndWait = 7,
		NetworkRemoveFollow = 8,
		NetworkRemoveFollowEndWait = 9,
		WaitHide = 10,
		End = 11,
	}

	/// <summary>
	/// Starts at Network, so the first update queues the list fetch.
	/// </summary>
	Status m_Status = Status.Network;
	public Status status { get { return m_Status; } }

	GuiFollowItemList	_itemList = null;
	UIScrollBar			_scrollBar;
	UILabel				_pageLabel;
	UILabel				_followCountLabel;
	GameObject			_prevButtonObject;
	GameObject			_nextButtonObject;

	/// <summary>
	/// _currentCount is the shown follow count; after a follow or unfollow it is adjusted locally
	/// rather than refetched.
	/// </summary>
	int					_countMax		  = 0;
	int					_currentCount	  = 0;

	/// <summary>
	/// Players per page, clamped to at least 1 in OnStartProduct; _currentPage is zero-based.
	/// </summary>
	int		    _maxPlayerPage    = 1;
	int			_currentPage      = 0;

	/// <summary>
	/// Set by __OnClickFollow and read by the add/remove follow states.
	/// </summary>
	GuiOuterPlayerInfo.GuiPlayerInfomation _selectInfo = null;

	/// <summary>
	/// Id of the pending async command; a task counts as finished once IsExistTaskId no longer
	/// reports it.
	/// </summary>
	uint		_taskid				= 0;

	protected abstract Ixrelin.Db.DbManager.OuterPlayer[] _Players{get;}

	protected abstract uint _UpdateFollowList();

	protected abstract string _GetTitleTextId();
	protected abstract bool _IsShowFollowCount();
	protected abstract Ixrelin.Gui.GuiManager.MenuMode _GetMenuMode();

	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
	{
		base.Init(tag);
		
		m_bIsCanFocus = true;
	}
	
	protected override void OnStartProduct()
	{
		m_bIsSkipShowAction = true;

		// The clamp below keeps the page-count divisions in OnUpdateProduct and __OnClickNext from
		// dividing by zero.
		_maxPlayerPage  = Ixrelin.Field.Api.GetResidentInteger("FollowPagePlayerCount", 5);
		if(_maxPlayerPage < 1)
		{
			_maxPlayerPage = 1;
		}

		base.OnStartProduct();
	}
	
	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
		
		// Counterpart of the SetNextMenuFinish call made when the show animation ends.
		Ixrelin.Gui.GuiManager.Instance.SetPrevMenuFinish();
	}

	/// <summary>
	/// Items are removed from the last index down so removals do not shift the remaining indices.
	/// Up to _maxPlayerPage players are then added from _currentPage * _maxPlayerPage; with 12
	/// players, 5 per page and page 2, it starts at 10 and adds players 10 and 11. Each item gets
	/// its slot index (count), which the __OnClickFollowN handlers use to find it.
	/// </summary>
	void _UpdatePlayerList(Ixrelin.Db.DbManager.OuterPlayer[] players)
	{
		for(int i=_itemList.ItemCount - 1;i>=0;i--)
			_itemList.RemoveItem(i);

		int startIndex = _currentPage * _maxPlayerPage;
		int count      = 0;
		for (int i = startIndex; i < players.Length; ++i)
		{
			GuiFollowItemList.Item item = new GuiFollowItemList.Item("follow", players[i]);
			_itemList.AddItem(item);
			item.gameObject.AddComponent<GuiProduct>();
			item.Initialize(this.gameObject, item.gameObject, count);
			count++;
			if (count >= _maxPlayerPage)
			{
				break;
			}
		}
		
		_scrollBar.value = 0.0f;
	}
	
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		Ixrelin.Common.PreciseTime now = Ixrelin.App.Api.GetPreciseTime();

		switch (m_Status)
		{
		case Status.Network:
			// The subclass returns the id of the fetch task it queued.
			_taskid   = _UpdateFollowList();
			m_Status  = Status.NetworkEndWait;
			break;
		case Status.NetworkEndWait:
			if(!Ixrelin.App.Api.IsExistTaskId(_taskid))
			{
			    m_Status = Status.Init;
			}
			break;
		case Status.Init:
			GuiMainMenu.TabKind tab = Ixrelin.Gui.GuiManager.Instance.GetMenuModeToTab(_GetMenuMode());
			Ixrelin.Gui.GuiManager.Instance.CreateMainMenuBg(this, tab);

			GuiProduct product = Util.GetProduct<GuiProduct>(gameObject);

			GameObject titleObject = GetLayoutControl("UniqueName");
			Util.SetText(Util.GetComponent<UILabel>(titleObject, "Label_Title"), Util.GetGuiText(_GetTitleTextId()));

			GameObject oListRoot = GetLayoutControl("UniqueName_02");
			UIGrid g = Util.GetComponent<UIGrid>(oListRoot, "UIGrid");
			_scrollBar   = Util.GetComponent<UIScrollBar>(oListRoot, "Scroll Bar");
			// With no players the item list component is never created.
			if(_Players != null && _Players.Length > 0) {
				_itemList = oListRoot.AddComponent<GuiFollowItemList>();
				_itemList.Create(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutFriendFollowListItem.ToString()));
			
				_UpdatePlayerList(_Players);
			}

			GameObject oControlPrev = GetLayoutControl("UniqueName_04");
			// All three pager controls are hidden when every player fits on one page. Their cached
			// fields then stay null, so the end-of-update refresh skips them.
			if(_Players == null || _Players.Length <= _maxPlayerPage) {
				Util.SetActive(oControlPrev, false);
			} else {
				GameObject	controlButtonPrev = Util.SetUpButton(oControlPrev, this.gameObject, "__OnClickPrev", "$social_fl_020");// 戻る
				Util.SetUpButtonSE(controlButtonPrev,Constants.SoundEffectKind.system_se_decision_01);
				_prevButtonObject = controlButtonPrev;
			}

			GameObject oControlNext = GetLayoutControl("UniqueName_03");
			if(_Players == null || _Players.Length <= _maxPlayerPage) {
				Util.SetActive(oControlNext, false);
			} else {
				GameObject	controlButtonNext = Util.SetUpButton(oControlNext, this.gameObject, "__OnClickNext", "$social_fl_030");// 進む
				Util.SetUpButtonSE(controlButtonNext,Constants.SoundEffectKind.system_se_decision_01);
				_nextButtonObject = controlButtonNext;
			}

			GameObject oController = GetLayoutControl("UniqueName_05");
			if(_Players == null || _Players.Length <= _maxPlayerPage) {
				Util.SetActive(oController, false);
			} else {
				_pageLabel = Util.GetComponent<UILabel>(oController, "Label_Point");
			}

			GameObject oFollowing   = GetLayoutControl("UniqueName_01");
			_countMax               = Ixrelin.Field.Api.GetResidentInteger("FollowingMax", 5);
			_followCountLabel       = Util.GetComponent<UILabel>(oFollowing, "Label_Num");
			// The count starts as the number of players in the list.
			_currentCount           = (_Players != null) ? _Players.Length : 0;
			if(!_IsShowFollowCount()) {
				Util.SetWidgetEnable(_followCountLabel.gameObject, false);
			}

			// Starts the show animation; WaitShow polls until it completes.
			ShowHideLayoutControl(true, false);		
			m_Status = Status.WaitShow;
			break;
		case Status.WaitShow:
			if(IsShowHideLoopLayoutControl(true))
			{
				Ixrelin.Gui.GuiManager.Instance.SetNextMenuFinish();
				m_Status = Status.WaitSelect;
			}
			break;
		case Status.WaitSelect:
			break;
		case Status.NetworkAddFollowCheck:
			// The check is polled each update; a result other than Ok or Faild leaves the state
			// unchanged, so it is asked again next time.
			Ixrelin.Gui.Api.AddFollowerStatus check = Ixrelin.Gui.Api.UpdateAddFollower(_selectInfo.OuterPlayer.userId);
			switch(check) {
			case Ixrelin.Gui.Api.AddFollowerStatus.Ok:
				m_Status = Status.NetworkAddFollow;
				break;
			case Ixrelin.Gui.Api.AddFollowerStatus.Faild:
				m_Status = Status.WaitSelect;
				break;
			}
			break;
		case Status.NetworkAddFollow:
			Ixrelin.Gui.Util.PlayDecideSE();
			// The global follow count is raised before the request is sent, just as an unfollow
			// lowers it in __OnClickFollow.
			Ixrelin.Db.DbManager.Instance._followCount++;
			Ixrelin.Network.NetworkManager.clearSocialTime();
			_taskid = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg(Ixrelin.Network.NetworkManager.execFollow, _selectInfo.OuterPlayer.userId));
			m_Status = Status.NetworkAddFollowEndWait;
			break;
		case Status.NetworkAddFollowEndWait:
			if(!Ixrelin.App.Api.IsExistTaskId(_taskid)) {
				// Once the task is gone, the item shows as followed, the local count goes up, and
				// FRIEND is set on the first _outerPlayers entry with the same userId.
				_selectInfo.SetFollow(true);
				_currentCount++;
				if(Ixrelin.Db.DbManager.Instance._outerPlayers != null) {
					foreach(Ixrelin.Db.DbManager.OuterPlayer tmp in Ixrelin.Db.DbManager.Instance._outerPlayers) {
						if(tmp.userId == _selectInfo.OuterPlayer.userId) {
							tmp.flags |= Ixrelin.Db.DbManager.OuterPlayerFlag.FRIEND;
							break;
						}
					}
				}
				m_Status = Status.WaitSelect;
			}
			break;
		case Status.NetworkRemoveFollow:
			Ixrelin.Gui.Util.PlayDecideSE();
			Ixrelin.Network.NetworkManager.clearSocialTime();
			_taskid = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg(Ixrelin.Network.NetworkManager.execUnfollow, _selectInfo.OuterPlayer.userId));
			m_Status = Status.NetworkRemoveFollowEndWait;
			break;
		case Status.NetworkRemoveFollowEndWait:
			if(!Ixrelin.App.Api.IsExistTaskId(_taskid)) {
				// Mirror of the follow completion: clears the item's follow mark, lowers the count
				// and removes FRIEND from the matching _outerPlayers entry.
				_selectInfo.SetFollow(false);
				_currentCount--;
				if(Ixrelin.Db.DbManager.Instance._outerPlayers != null) {
					foreach(Ixrelin.Db.DbManager.OuterPlayer tmp in Ixrelin.Db.DbManager.Instance._outerPlayers) {
						if(tmp.userId == _selectInfo.OuterPlayer.userId) {
							tmp.flags &= ~Ixrelin.Db.DbManager.OuterPlayerFlag.FRIEND;
							break;
						}
					}
				}
				m_Status = Status.WaitSelect;
			}
			break;
		case Status.WaitHide:
			if(IsHideLoop)
			{
				// Flags the product for destruction once the hide animation has finished.
				m_bHideDestroy = true;
				m_Status = Status.End;
			}
			break;
		}

		if(_followCountLabel != null) {
			Util.SetText(_followCountLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$social_fl_000").GetText(), _currentCount, _countMax)));
		}
		int maxPage = 1;
		if(_Players != null) {
			// Ceiling division: 12 players at 5 per page gives (12 + 4) / 5 = 3 pages.
			maxPage = (_Players.Length + (_maxPlayerPage - 1)) / _maxPlayerPage;
		}
		if(_pageLabel != null) {
			Util.SetText(_pageLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$btl_info_17").GetText(), _currentPage + 1, maxPage)));
		}

		if(_prevButtonObject != null) {
			// Prev is hidden on the first page and Next on the last; the activeInHierarchy checks
			// mean SetActive is called only when the visibility changes.
			if(_currentPage == 0 && _prevButtonObject.activeInHierarchy) {
				Util.SetActive(_prevButtonObject, false);
			}
			if(_currentPage != 0 && !_prevButtonObject.activeInHierarchy) {
				Util.SetActive(_prevButtonObject, true);
			}
		}
		if(_nextButtonObject != null) {
			if(_currentPage == maxPage - 1 && _nextButtonObject.activeInHierarchy) {
				Util.SetActive(_nextButtonObject, false);
			}
			if(_currentPage != maxPage - 1 && !_nextButtonObject.activeInHierarchy) {
				Util.SetActive(_nextButtonObject, true);
			}
		}
	}
	
	protected override void OnHide()
	{
		base.OnHide();
		
		m_Status = Status.WaitHide;
	}

	/// <summary>
	/// Restarts the whole fetch-and-build sequence from Network.
	/// </summary>
	protected void Reload()
	{
		m_Status = Status.Network;
	}

	/// <summary>
	/// Clicks are ignored unless the screen is idle in WaitSelect, and also while
	/// IsAndroidBackKeyToHome reports true.
	/// </summary>
	bool _IsUserDisable()
	{
		if(m_Status != Status.WaitSelect)
			return true;
		
		if(Ixrelin.Gui.GuiManager.Instance.IsAndroidBackKeyToHome())
			return true;
		
		return false;
	}

	/// <summary>
	/// Tab buttons are enabled only in WaitSelect; bEnableCollision is left as passed.
	/// </summary>
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		switch(m_Status)
		{
		case Status.WaitSelect:
			return true;
		default:
			break;
		}
		
		return false;
	}
	
	void __OnClickPrev()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickPrev" : string.Empty);
		
		if(_IsUserDisable())
			return ;
		
		// The guard stops at page 0, so the clamp after the decrement never triggers from here.
		if(_currentPage <= 0) {
			return ;
		}
		
		_currentPage--;
		if(_currentPage < 0) {
			_currentPage = 0;
		}
		_UpdatePlayerList( _Players );
	}

	void __OnClickNext()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickNext" : string.Empty);
		
		if(_IsUserDisable())
			return ;

		// Same page count as in OnUpdateProduct; the guard stops paging past the last page.
		int maxPage = (_Players.Length + (_maxPlayerPage - 1)) / _maxPlayerPage;
		if(_currentPage >= maxPage - 1) {
			return ;
		}

		_currentPage++;
		if(_currentPage >= maxPage) {
			_currentPage = maxPage - 1;
		}
		_UpdatePlayerList( _Players );
	}

	/// <summary>
	/// One handler per visible slot, 0 to 9; slot n refers to item n on the current page.
	/// </summary>
	void __OnClickFollow0() { __OnClickFollow(0); }
	void __OnClickFollow1() { __OnClickFollow(1); }
	void __OnClickFollow2() { __OnClickFollow(2); }
	void __OnClickFollow3() { __OnClickFollow(3); }
	void __OnClickFollow4() { __OnClickFollow(4); }
	void __OnClickFollow5() { __OnClickFollow(5); }
	void __OnClickFollow6() { __OnClickFollow(6); }
	void __OnClickFollow7() { __OnClickFollow(7); }
	void __OnClickFollow8() { __OnClickFollow(8); }
	void __OnClickFollow9() { __OnClickFollow(9); }
	
	/// <summary>
	/// A player without FRIEND goes to the add-follow check; otherwise the global follow count is
	/// lowered at once and the unfollow request follows on the next update.
	/// </summary>
	void __OnClickFollow(int index)
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickFollow"+index : string.Empty);
		
		if(_IsUserDisable())
			return ;
		
		if(_itemList.ItemCount > index) {
			GuiFollowItemList.Item item = _itemList.GetItem(index) as GuiFollowItemList.Item;
			_selectInfo = item.Info;
			if((_selectInfo.OuterPlayer.flags & Ixrelin.Db.DbManager.OuterPlayerFlag.FRIEND) == 0) {
				m_Status = Status.NetworkAddFollowCheck;
			} else {
				Ixrelin.Db.DbManager.Instance._followCount--;
				m_Status = Status.NetworkRemoveFollow;
			}
		}
	}
}
