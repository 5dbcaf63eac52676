/*
 * Shows card decks as a horizontally scrolling cycle list with one page per deck. Each page holds
 * a job card, four support cards and an optional rental card, plus job, weapon, ability and
 * deck-toggle buttons. Decks are addressed by a local index that GetDeckOffset turns into a global
 * one by adding 12 for Sub or 24 for Party, and ItemInfo reloads its cards through that offset, so
 * deckKind must be set before an index is assigned or a rebuild runs. Item._Setup builds each
 * page's widgets once and binds button and drag events to the list's private handlers by method
 * name; SetItem fills a page from its ItemInfo, and OnUpdate polls the scroll position to enable
 * colliders only on a page near the centre. Dropping one support card on another swaps the two
 * slots in the database, but only while m_Status is DragAbilityCard.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using Api = Ixrelin.Db.Api;
using Util = Ixrelin.Gui.Util;
using GuiResidentResource = Ixrelin.Gui.GuiManager.ResidentResource;

public class GuiCardDeckList : GuiCycleList
{
	/// <summary>
	/// Prefix for per-slot thumbnail names; GetCardFrameThumbnailName appends a one-based number,
	/// so slot 0 gets the prefix followed by 1.
	/// </summary>
	private const string CARD_FRAME_THUMBNAIL_NAME = "g_CardFrameThumbnail";

	private const int ADD_VISIBLE_HEIGHT = 0;

	/// <summary>
	/// Listener lists fired by the matching private click handlers below; each list is executed
	/// only when EventDelegate.IsValid accepts it.
	/// </summary>
	public List<EventDelegate> m_OnClickJobButton = new List<EventDelegate>();
	public List<EventDelegate> m_OnClickWeaponButton = new List<EventDelegate>();
	public List<EventDelegate> m_OnClickAutoAbilityButton = new List<EventDelegate>();
	public List<EventDelegate> m_OnClickAbilityButton = new List<EventDelegate>();
	public List<EventDelegate> m_OnClickSelectCardGroup = new List<EventDelegate>();
	public List<EventDelegate> m_OnClickDeckToggle = new List<EventDelegate>();
	public List<EventDelegate> m_OnClickCardDeckSwap = new List<EventDelegate>();

	/// <summary>
	/// Slot order of a deck page. These values index ItemInfo.m_CardArray, m_ItemInfoArray and
	/// Item.m_Items, and Max (6) sizes those arrays.
	/// </summary>
	public enum CardKind
	{
		Main,	// ジョブ
		Support1,
		Support2,
		Support3,
		Support4,
		Rental,	// レンタル

		Max,
	}

	/// <summary>
	/// The deck family the list currently shows; GetDeckOffset and GetDeckKind map Main, Sub and
	/// Party to global ranges 0–11, 12–23 and 24–35.
	/// </summary>
	public enum DeckKind
	{
		Main,
		Sub,
		Party,
		Max,
	}

	/// <summary>
	/// Idle by default, and DragAbilityCard between __DragDropBegin and __DragDropEnd; __OnSwapItem
	/// writes to the deck only in DragAbilityCard.
	/// </summary>
	public enum Status
	{
		Idle,
		DragAbilityCard,
	}

	/// <summary>
	/// Added to the role plate sprite in Item._Setup; SetItem stores the shown job's role here, so
	/// the shared tooltip reads it from whichever widget is touched.
	/// </summary>
	public class RoleIconTouchEvent : GuiTouchEventComponent
	{
		public Ixrelin.Party.Api.PARTY_ROLE_TYPE m_RoleType;
	}

	public class RoleIconToolTipWindow : g_LayoutSkillInformationToolTipWindow
	{
		public override void Setup()
		{
			base.Setup();
			Util.SetText(m_Label_header, Util.GetGuiText("$quest_rece_093"));
		}

		/// <summary>
		/// Fills the tooltip from the RoleIconTouchEvent on the widget under the current touch. It
		/// returns false, leaving the tooltip unshown, when there is no touch or the widget lacks
		/// that component.
		/// </summary>
		public override bool OnShowToolTip()
		{
			if (UICamera.currentTouch == null ||
				UICamera.currentTouch.current == null)
			{
				return false;
			}
			var roleIconTouchEvent = UICamera.currentTouch.current.GetComponent<RoleIconTouchEvent>();
			if (roleIconTouchEvent == null)
			{
				return false;
			}
			var lbl = Util.GetRoleLabel(roleIconTouchEvent.m_RoleType);
			Util.SetText(m_Label_Name, Util.GetGuiText(lbl));
			Util.SetSprite(m_Sprite_Icon, Util.GetRoleIcon(roleIconTouchEvent.m_RoleType, true));
			Util.SetText(m_Label_Spec01, Util.GetGuiText(Util.GetRoleHelpLabel(roleIconTouchEvent.m_RoleType)));
			// Offsets the tooltip by half the window width plus 100 on x and by -100 on y; e.g. a
			// 400-wide window gives (300, -100).
			m_TooltipPosOffset = new Vector2(m_SpriteWindow.width / 2 + 100, -100);
			return true;
		}
	}

	private GuiCardDeckList.Status m_Status = Status.Idle;
	/// <summary>
	/// Feature switches read by IsEnableCardDrag, Item.SetItem and CardDeckWindowDisplayItem.Set;
	/// apart from card dragging, a change shows on a page at its next SetItem.
	/// </summary>
	private bool m_bEnableDragDeck = true;
	private bool m_bEnableDragCard = true;
	private bool m_bEnableLeftRightArrow = true;
	private bool m_bEnableDeckCount = true;
	private bool m_bEnableSelectDeck = true;
	private bool m_bEnableRental = false;
	private bool m_bEnableToggleDeck = true;
	private bool m_bIsTabMenu = false;
	private bool m_bIsTabPage = false;
	/// <summary>
	/// Card placed in the Rental slot by SetItem, but only while m_bEnableRental is true.
	/// </summary>
	private DbManager.CardInfo m_RentalCard = null;
	/// <summary>
	/// Status overlay shown on the card thumbnails. __OnClickToggleStatus cycles it, and Max, the
	/// start value, is the step after Awake.
	/// </summary>
	private GuiCardThumbnailList.StatusType m_StatusType = GuiCardThumbnailList.StatusType.Max;
	private RoleIconToolTipWindow m_RoleIconToolTipWindow;
	/// <summary>
	/// Job whose deck window labels get the HSV tween, starting at JOB_TYPE_MAX; the PowerUpJob
	/// setter calls UpdateInfo to redraw.
	/// </summary>
	private Api.JOB_TYPE m_PowerUpJob = Api.JOB_TYPE.JOB_TYPE_MAX;
	private DeckKind m_DeckKind;

	/// <summary>
	/// A single horizontal row, one deck per column.
	/// </summary>
	public GuiCardDeckList()
	{
		m_VerticalScroll = false;
		m_MaxRow = 1;
	}

	public DeckKind deckKind
	{
		get
		{
			return m_DeckKind;
		}
		set
		{
			m_DeckKind = value;
		}
	}
	public RoleIconToolTipWindow roleIconToolTipWindow
	{
		get
		{
			return m_RoleIconToolTipWindow;
		}
	}
	public bool isMainDeck
	{
		get
		{
			return (m_DeckKind == GuiCardDeckList.DeckKind.Main);
		}
	}
	public bool isSubDeck
	{
		get
		{
			return (m_DeckKind == GuiCardDeckList.DeckKind.Sub);
		}
	}
	public bool isPartyDeck
	{
		get
		{
			return (m_DeckKind == GuiCardDeckList.DeckKind.Party);
		}
	}


	public int GetDeckOffset(int idxDeck)
	{
		return GetDeckOffset(idxDeck, this.deckKind);
	}

	/// <summary>
	/// Converts a local deck index to a global one. An index already in the sub (12–23) or party
	/// (24–35) range is returned unchanged; otherwise Sub adds 12 and Party adds 24. So local 3
	/// becomes 3, 15 or 27 for Main, Sub or Party, while 15 stays 15 in every mode.
	/// </summary>
	public static int GetDeckOffset(int idxDeck, DeckKind kind)
	{
		if (GetDeckKind(idxDeck) != DeckKind.Main)
		{
			return idxDeck;
		}

		var nBase = idxDeck;
		switch (kind)
		{
		case DeckKind.Sub: nBase += 12; break;
		case DeckKind.Party: nBase += 24; break;
		}
		return nBase;
	}

	/// <summary>
	/// On a party list, the passed index is replaced by GetCurrentCardDeck2 before offsetting; e.g.
	/// with that returning 1, the result is 25 whatever idxDeck was.
	/// </summary>
	public int GetCurrentCardDeck(int idxDeck)
	{
		if (this.isPartyDeck)
		{
			idxDeck = Api.GetCurrentCardDeck2();
		}
		return GetDeckOffset(idxDeck);
	}

	public int GetCurrentCardDeck()
	{
		return GetCurrentCardDeck(Api.GetCurrentCardDeck());
	}

	public bool EnableToggleDeck
	{
		get
		{
			return m_bEnableToggleDeck;
		}
		set
		{
			m_bEnableToggleDeck = value;
		}
	}

	public Api.JOB_TYPE PowerUpJob
	{
		get
		{
			return m_PowerUpJob;
		}
		set
		{
			m_PowerUpJob = value;
			UpdateInfo();
		}
	}

	/// <summary>
	/// Global index of the page at CurrentIndex, following the same party rule as
	/// GetCurrentCardDeck(int).
	/// </summary>
	public int GetCurrentCardDeckCurrentIndex()
	{
		return GetCurrentCardDeck(this.CurrentIndex);
	}

	/// <summary>
	/// Skin number for BaseSkin.SetSkin: 0 for main, 1 for sub, 2 for party. SetItem turns 1 into 0
	/// on a tab menu.
	/// </summary>
	public int GetDeckSkin()
	{
		var nSkin = isMainDeck ? 0 : isSubDeck ? 1 : 2;
		
		return nSkin;
	}

	//
	// static
	//
	public static int GetCurrentDeck()
	{
		// When the card deck screen or its list is missing, this returns the raw database index
		// with no sub or party offset.
		var idxDeck = Ixrelin.Db.Api.GetCurrentCardDeck();
		if (GuiManager.Instance.cardDeck != null &&
			GuiManager.Instance.cardDeck.deckList != null)
		{
			return GuiManager.Instance.cardDeck.deckList.GetCurrentCardDeck();
		}
		return idxDeck;
	}
	/// <summary>
	/// These statics read the list owned by GuiManager's card deck screen, not an instance of this
	/// class, and answer as for a main deck when that list is missing.
	/// </summary>
	public static DeckKind GetDeckKind()
	{
		if (GuiManager.Instance.cardDeck != null &&
			GuiManager.Instance.cardDeck.deckList != null)
		{
			return GuiManager.Instance.cardDeck.deckList.deckKind;
		}
		return DeckKind.Main;
	}
	/// <summary>
	/// Maps a global index to its family; anything below 12 or from 36 upward counts as Main, e.g.
	/// 30 gives Party and 40 gives Main.
	/// </summary>
	public static DeckKind GetDeckKind(int idxDeck)
	{
		if (12 <= idxDeck &&
			idxDeck < 24)
		{
			return DeckKind.Sub;
		}
		if (24 <= idxDeck &&
			idxDeck < 36)
		{
			return DeckKind.Party;
		}
		return DeckKind.Main;
	}
	/// <summary>
	/// Position within a 12-deck family, e.g. 27 gives 3; used for the arrow position and the deck
	/// count label.
	/// </summary>
	public static int GetMainDeckIndex(int idxDeck)
	{
		return (idxDeck % 12);
	}
	public static bool IsMainDeck()
	{
		if (GuiManager.Instance.cardDeck != null &&
			GuiManager.Instance.cardDeck.deckList != null)
		{
			return GuiManager.Instance.cardDeck.deckList.isMainDeck;
		}
		return true;
	}
	public static bool IsSubDeck()
	{
		if (GuiManager.Instance.cardDeck != null &&
			GuiManager.Instance.cardDeck.deckList != null)
		{
			return GuiManager.Instance.cardDeck.deckList.isSubDeck;
		}
		return false;
	}
	public static bool IsPartyDeck()
	{
		if (GuiManager.Instance.cardDeck != null &&
			GuiManager.Instance.cardDeck.deckList != null)
		{
			return GuiManager.Instance.cardDeck.deckList.isPartyDeck;
		}
		return false;
	}

	public Status status
	{
		get { return m_Status; }
	}

	public bool EnableDragDeck
	{
		get { return m_bEnableDragDeck; }
		set
		{
			m_bEnableDragDeck = value;
		}
	}

	public bool EnableDragCard
	{
		get { return m_bEnableDragCard; }
		set
		{
			m_bEnableDragCard = value;
		}
	}

	public bool EnableLeftRightArrow
	{
		get { return m_bEnableLeftRightArrow; }
		set { m_bEnableLeftRightArrow = value; }
	}

	public bool EnableRental
	{
		get { return m_bEnableRental; }
		set { m_bEnableRental = value; }
	}

	public DbManager.CardInfo RentalCard
	{
		get { return m_RentalCard; }
		set { m_RentalCard = value; }
	}

	public bool EnableDeckCount
	{
		get
		{
			return m_bEnableDeckCount;
		}
		set
		{
			m_bEnableDeckCount = value;
		}
	}

	public bool EnableSelectDeck
	{
		get
		{
			return m_bEnableSelectDeck;
		}
		set
		{
			m_bEnableSelectDeck = value;
		}
	}

	public bool IsTabMenu
	{
		get { return m_bIsTabMenu; }
		set { m_bIsTabMenu = value; }
	}

	public bool IsTabPage
	{
		get { return m_bIsTabPage; }
		set 
		{
			// Turning the tab page on switches off deck count, deck and card dragging, deck
			// selection and arrows. Turning it off restores none of them, so callers must reset
			// those flags themselves.
			m_bIsTabPage = value;
			if (value == true)
			{
				EnableDeckCount = false;
				EnableDragDeck = false;
				EnableDragCard = false;
				EnableSelectDeck = false;
				EnableLeftRightArrow = false;
			}
		}
	}

	public GuiCardThumbnailList.StatusType statusType
	{
		get { return m_StatusType; }
		set { m_StatusType = value;}
	}

	static public string GetCardFrameThumbnailName(int idx)
	{
		return CARD_FRAME_THUMBNAIL_NAME + (idx + 1);
	}

	/// <summary>
	/// Runs the _Create coroutine to completion in one call. Here its yields only end a MoveNext
	/// step, so no frame is waited.
	/// </summary>
	public override void Create(GameObject itemPrefab)
	{
		var it = _Create(itemPrefab);
		while (it.MoveNext()) {}
	}

	public IEnumerator _Create(GameObject itemPrefab)
	{
		var vScreenSize = Util.GetScreenSize();
		// Sets the list's screen width to 1.25 times the screen height, e.g. 900 for a 720-high
		// screen.
		this._ReSizeScreenWidth(Util.GetScreenSize().y * 1.25f);

		base.Create(itemPrefab);

		// m_bCreateList stays false while pages are built and is set true only after the loop and
		// cleanup finish.
		m_bCreateList = false;
		m_RoleIconToolTipWindow = new GuiCardDeckList.RoleIconToolTipWindow();
		m_RoleIconToolTipWindow.Create(this.gameObject, Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack,GuiResidentResource.g_LayoutSkillInformation.ToString()));

		// One page object per visible column; a tab page stops after the first, since it shows a
		// single deck that SetDeckInfo swaps in.
		for (int i=0; i < m_MaxColScreen; i++)
		{
			var info = new GuiCardDeckList.Item();
			var go = this._BeforeSetup();
			// _Setup is a coroutine. The loop below drives it and yields whenever it yields, and
			// _AfterSetup runs only when it has finished.
			var initFunc = info._Setup(this.gameObject, go);
			info.Setup(this.gameObject, go);
			while(initFunc.MoveNext())
			{
				yield return null;
			}
			this._AfterSetup(info, go);
			if (this.m_bIsTabPage == true)
			{
				break;
			}
		}

		if (this.m_bIsTabPage == false)
		{
			// The drag-and-drop root sits one depth above the panel, so dragged cards draw over
			// the list; tab pages have card dragging off and skip it.
			Util.CreateDragDropRoot(this.gameObject, this.m_Panel.depth + 1);
		}

		// s_InitTimer spreads long initialisation: when IsStep returns true, one frame is yielded
		// and the timer restarts. _Setup uses the same pattern.
		if (Util.s_InitTimer.IsStep(string.Empty))
		{
			yield return null;
			Util.s_InitTimer.Start();
		}

		var col = Util.GetComponent<BoxCollider>(this.gameObject, "Outline", false);
		if (col)
		{
			UnityEngine.Object.Destroy(col);
		}

		this._InVisibleScrollBar();

		this.m_CenterOnChild.enabled = true;
		this.m_bCreateList = true;

		Vector3 vPos = this.scrollView.transform.localPosition;
		Util.ConsoleLog(MainLoop.IsTTY() ? "IsEnableCardDrag: init posX:" + vPos.x.ToString() : string.Empty);

		// The scroll view is moved to x = 0 after its starting position is logged, which puts page
		// 0 exactly at the centre IsEnableCardDrag measures against.
		vPos.x = 0;
		this.scrollView.transform.localPosition = vPos;
	}

	protected override int _VisibleItemCount
	{
		get
		{
			// A tab page reports a single visible item.
			return (this.m_bIsTabPage) ? 1 : base._VisibleItemCount;
		}
	}

	protected override void _BuildListInfo()
	{
		// At least three ItemInfos are built; e.g. a database maximum of 2 still gives local
		// indices 0, 1 and 2. Each constructor loads cards using the current deckKind.
		int	nDeckMax = Ixrelin.Db.Api.GetCardDeckMax();
		nDeckMax = Mathf.Max (nDeckMax, 3);
		for (int i=0; i < nDeckMax; i++)
		{
			var info = new GuiCardDeckList.ItemInfo(this, i);
			m_ItemInfoList.Add(info);
		}
	}

	/// <summary>
	/// Overridden empty, so scroll bar changes do nothing in this list.
	/// </summary>
	protected override void _OnChangeScrollBar()
	{
	}

	//
	// Sets an index of deck(local index).
	//
	public void SetDeckInfo(int idxDeck, bool bIsResetDeckKind=false)
	{
		// Reuses the first page and its info, which fits the single-page tab layout; the call does
		// nothing if either is missing.
		var info = GetItemInfo(0) as ItemInfo;
		var item = GetItem(0) as Item;

		if (info == null ||  
			item == null)
		{
			return;
		}
	
		// deckKind is reset before Index is assigned, because the Index setter reloads cards
		// through GetDeckOffset, which reads deckKind.
		if (bIsResetDeckKind)
		{
			this.deckKind = GuiCardDeckList.DeckKind.Main;
		}

		info.Index = idxDeck;
		item.SetItem(info.Index, info);
	}

	/// <summary>
	/// Tests whether a page is close enough to the centre to act on. Click mode ignores
	/// EnableDragCard and allows ±80 units; drag mode needs EnableDragCard and allows ±10. E.g.
	/// with cellWidth 1000, page 2 has its centre at 2000, so a scroll x of -2050 (posX 2050)
	/// passes for clicks but not for drags.
	/// </summary>
	public bool IsEnableCardDrag(int idx=-1, bool bIsClickCard=false)
	{
		if (bIsClickCard)
		{
		}
		else if (this.EnableDragCard == false)
		{
			return false;
		}

		float is_clickRange = (bIsClickCard) ? 80 : 10;

		// An idx of -1 means the current page.
		var center =((idx == -1) ? this.CurrentIndex : idx) * this.cellWidth;
		// The content moves left as pages advance, so the negated x is the scroll distance
		// compared with each page's centre.
		var posX = -this.scrollView.transform.localPosition.x;
		var range = is_clickRange;
		var bEnable = ((center - range) <= posX && posX <= (center + range));

		if (false == bIsClickCard) {
			Util.ConsoleLog (MainLoop.IsTTY() ? string.Format ("IsEnableCardDrag: center:{0} posX: {1} bEnable:{2}", center, posX, bEnable) : string.Empty);
		}

		return( bEnable);
	}

	public void DeleteStatus(GuiCardThumbnailList.CardDisplayItem.StatusObj[] needTypes)
	{
		// Passes the status list to every card slot on every built page.
		for (int i=0; i < m_ItemList.Count; i++)
		{
			var item = m_ItemList[i] as Item;
			for (int j=0; j < item.m_Items.Length; j++)
			{
				item.m_Items[j].CardDisplayItem.DeleteStatus(needTypes);
			}
		}
	}

#region EVENT.

	/// <summary>
	/// Swap entry points for support slots 1 to 4. _Setup binds them by the name __OnSwapItem_ plus
	/// the slot index, so renaming them breaks the binding.
	/// </summary>
	private void __OnSwapItem_1()
	{
		__OnSwapItem(1);
	}

	private void __OnSwapItem_2()
	{
		__OnSwapItem(2);
	}

	private void __OnSwapItem_3()
	{
		__OnSwapItem(3);
	}

	private void __OnSwapItem_4()
	{
		__OnSwapItem(4);
	}
	
	/// <summary>
	/// Commits a drag swap between two support slots of the current page. Both database writes read
	/// m_CardArray before UpdateCard reloads it, so each slot gets the other's old card.
	/// </summary>
	private void __OnSwapItem(int idx)
	{
		if (m_Status != Status.DragAbilityCard)
		{
			return;
		}
		// m_CurrentIndex is the local deck of the centred page; an out-of-range value aborts the
		// swap.
		var idxDeck = this.m_CurrentIndex;
		if (idxDeck < 0 ||
			idxDeck >= m_ItemInfoList.Count)
		{
			return;
		}
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnSwapItem idxDeck: " + idxDeck.ToString() : string.Empty);

		var info = m_ItemInfoList[idxDeck] as ItemInfo;
		var item = GetItem(info) as Item;
		var dragDropItem = item.m_Items[idx].CardDisplayItem.ButtonObj.GetComponent<GuiCardDeckDragDropItem>();
		int iSelectIdx, iSrcIdx;

		// GetSwapInfo supplies the drop-target slot and the source slot; a false result means
		// nothing is written.
		if (dragDropItem.GetSwapInfo(out iSelectIdx, out iSrcIdx) == false) {
			return;
		}
		Util.ConsoleLog (MainLoop.IsTTY() ? string.Format("  {0} => {1}", iSelectIdx, iSrcIdx) : string.Empty);

		// Slot numbers count Main as 0, so subtracting 1 gives the support position. Target 2 with
		// source 4 puts slot 4's card in position 1 and slot 2's card in position 3.
		Api.SetSupportCardLoaclIndex(GetDeckOffset(idxDeck), iSelectIdx - 1, info.m_CardArray[iSrcIdx]);
		Api.SetSupportCardLoaclIndex(GetDeckOffset(idxDeck), iSrcIdx - 1, info.m_CardArray[iSelectIdx]);
		// Player status is recalculated after both writes; then the page reloads its cards and
		// redraws.
		Api.CalcPlayerStatus();

		info.UpdateCard();
		item.SetItem(idxDeck, info);

		// refresh for only tab-menu deck.
		GuiManager.Instance.MainMenuUpdateTabDeck(true);
		Ixrelin.Gui.Api.PlaySE(SoundEffectKind.system_se_cursor_01, false);
	}

	//
	// ドラッグスタート
	//
	private void __DragDropBegin()
	{
		// Reached through m_OnDragDropBegin on each support slot; it lets __OnSwapItem act.
		m_Status = Status.DragAbilityCard;
	}

	//
	// ドラッグ終了
	//
	private void __DragDropEnd()
	{
		// Returning to Idle makes a later swap callback outside a drag do nothing.
		m_Status = Status.Idle;
	}

	// ジョブボタン
	private void __OnJobButtonClick()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "GuiCardDeckList.__OnJobButtonClick()" : string.Empty);
		if (EventDelegate.IsValid(m_OnClickJobButton))
		{
			EventDelegate.Execute(m_OnClickJobButton);
		}
	}
	
	// 武器ボタン
	private void __OnWeaponButtonClick()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "GuiCardDeckList.__OnWeaponButtonClick()" : string.Empty);
		if (EventDelegate.IsValid(m_OnClickWeaponButton))
		{
			EventDelegate.Execute(m_OnClickWeaponButton);
		}
	}

	// アビリティ（常時）
	private void __OnAutoAbilityButtonClick()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "GuiCardDeckList.__OnAutoAbilityButtonClick()" : string.Empty);
		if (EventDelegate.IsValid(m_OnClickAutoAbilityButton))
		{
			EventDelegate.Execute(m_OnClickAutoAbilityButton);
		}
	}

	// アビリティ
	private void __OnAbilityButtonClick()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "GuiCardDeckList.__OnAbilityButtonClick()" : string.Empty);
		if (EventDelegate.IsValid(m_OnClickAbilityButton))
		{
			EventDelegate.Execute(m_OnClickAbilityButton);
		}
	}

	// ステータス切り替え
	void __OnClickToggleStatus()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "GuiCardDeckList.__OnClickToggleStatus()" : string.Empty);

		GuiCardThumbnailList.StatusType nStatusNext;
		// Cycles Ability, Seed, Awake, Max and back to Ability. Any other value also leads to
		// Ability, so the start value Max gives Ability on the first click.
		switch (this.m_StatusType)
		{
		case GuiCardThumbnailList.StatusType.Ability:
			nStatusNext = GuiCardThumbnailList.StatusType.Seed;
			break;
		case GuiCardThumbnailList.StatusType.Seed:
			nStatusNext = GuiCardThumbnailList.StatusType.Awake;
			break;
		case GuiCardThumbnailList.StatusType.Awake:
			nStatusNext = GuiCardThumbnailList.StatusType.Max;
			break;
		default:
			nStatusNext = GuiCardThumbnailList.StatusType.Ability;
			break;
		}

		this.m_StatusType = nStatusNext;
		UpdateInfo();
		Util.PlaySelectSE();
	}

	// カードデッキ一覧
	void __OnClickSelectCardDeckGroup()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "GuiCardDeckList.__OnClickSelectCardDeckGroup()" : string.Empty);
		if (EventDelegate.IsValid(m_OnClickSelectCardGroup))
		{
			EventDelegate.Execute(m_OnClickSelectCardGroup);
		}
	}
		
	// メイン=>サブデッキ切り替え
	void __OnClickDeckToggle()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "GuiCardDeckList.__OnClickDeckToggle()" : string.Empty);

		// Toggles only between Main and Sub: Main (0) becomes Sub (1), Sub wraps to Main, and
		// Party (2) also becomes Main because 3 exceeds 1.
		var nDeckKind = (int)this.deckKind;
		++nDeckKind;
		if (nDeckKind > 1)
		{
			nDeckKind = 0;
		}

		this.deckKind = (DeckKind)nDeckKind;
		// The centred position and its deck are read before ReBuild and reapplied after it; a tab
		// page also re-applies its deck to its single page through SetDeckInfo.
		var idxCurrentIndex = this.CurrentIndex;

		var info = GetItemInfo(idxCurrentIndex) as ItemInfo;
		var idxDeck = info.Index;
		ReBuild(true);

		SetActiveIndex(idxCurrentIndex);
		if (this.m_bIsTabPage == true)
		{
			this.SetDeckInfo(idxDeck);
		}

		if (EventDelegate.IsValid(m_OnClickDeckToggle))
		{
			EventDelegate.Execute(m_OnClickDeckToggle);
		}

		Util.PlaySelectSE();
	}

	// カード入れ替えクリック
	void __OnClickCardDeckSwap()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "GuiCardDeckList.__OnClickCardDeckSwap()" : string.Empty);

		// Party decks ignore the swap button; SetItem also shows it only on Sub.
		if (this.deckKind == DeckKind.Party)
		{
			return;
		}

		if (EventDelegate.IsValid(m_OnClickCardDeckSwap))
		{
			EventDelegate.Execute(m_OnClickCardDeckSwap);
		}

		Util.PlaySelectSE();
	}
#endregion

	/// <summary>
	/// Job name, level, deck number, element info and arrows of a page's FieldBattleCardDeck block;
	/// Set fills it for each deck, and SetPowerUpJob highlights it.
	/// </summary>
	public class CardDeckWindowDisplayItem
	{
		public GameObject m_Obj;
		private bool m_bEnableLabel;
		
		public UILabel m_Label_Deck;	
		public UILabel m_LabelDeckSelect;
		public UILabel m_LabelDeckSelect2;
		public UILabel m_LabelDeckCount;
		public UILabel m_LabelJobName;
		public UILabel m_LabelJobLevel;

		public UISprite m_Sprite_base1;
		public UISprite m_Sprite_waku1;
		UILabel m_Label_ElementInfo;
		UISprite m_Sprite_base1_ElementInfo;
		UISprite m_Sprite_waku1_ElementInfo;
		public BoxCollider m_WindowMenuCollider;

		UILabel m_LabelJobLv;
		UISprite m_Sprite_line;
		GuiTweenHsvColor[] m_TweenHsvColorLv;
	
		public GuiBaseList.LeftRightArrow m_LeftRightArrow;

		GameObject m_ElementInfoObj;
		private Api.JOB_TYPE m_JobType = Api.JOB_TYPE.JOB_TYPE_MAX; // ジョブタイプ最大数は無効値.

		private GuiCardDeck.StatusInfo.DropElement m_DropElement;
		/// <summary>
		/// Layout position of ElementInfo; Set moves the block relative to this base, so repeated
		/// calls do not add up.
		/// </summary>
		private Vector3 m_ElementInfoObjPos = Vector3.zero;

		public CardDeckWindowDisplayItem(GameObject go, GuiBaseList list=null)
		{
			this.m_Obj = go;

			Util.RemoveComponent<TweenScale>(go);

			this.m_Sprite_base1 = Util.GetComponent<UISprite>(go, "Sprite_base1");
			this.m_Sprite_waku1 = Util.GetComponent<UISprite>(go, "Sprite_waku1");
			this.m_Sprite_line = Util.GetComponent<UISprite>(go, "Sprite_line");
			
			this.m_LabelJobLv = Util.GetComponent<UILabel>(go, "Label_header3");			
			Util.SetText(this.m_LabelJobLv, Util.GetGuiText("$card_deck_030"));

			this.m_Label_Deck = Util.GetComponent<UILabel>(go, "Label_Deck");	
			Util.SetText(this.m_Label_Deck);
			this.m_LabelDeckSelect = Util.GetComponent<UILabel>(go, "Label_DeckSelectTitle");
			Util.SetText(this.m_LabelDeckSelect);
			this.m_LabelDeckCount = Util.GetComponent<UILabel>(go, "Label_Page");
			
			this.m_WindowMenuCollider = Util.GetComponent<BoxCollider>(go, "WindowMenu");

			this.m_LabelJobLevel = Util.GetComponent<UILabel>(go, "Label_Lv");
			this.m_LabelJobName = Util.GetComponent<UILabel>(go, "Label_header2");

			this.m_LeftRightArrow = new GuiBaseList.LeftRightArrow(go);
			// Arrows are wired to scroll only when a list is passed.
			if (list)
			{
				this.m_LeftRightArrow.SetUpScroll(list);
			}

			// 属性情報.
			var col = Util.FindAllChildrenGameObject(go, "ElementInfo", false);
			// Element info, its frames, the deck selection header and the drop element are set up
			// only when an ElementInfo child exists; otherwise those fields stay null.
			if (col)
			{
				this.m_ElementInfoObj = col;
				this.m_ElementInfoObjPos = col.transform.localPosition;
				this.m_Sprite_base1_ElementInfo = Util.GetComponent<UISprite>(col, "Sprite_base1");
				this.m_Sprite_waku1_ElementInfo = Util.GetComponent<UISprite>(col, "Sprite_waku1");

				// この二つ、ラベルサイズを整えるため個別にセットしておく
				this.m_LabelDeckSelect2 = Util.GetComponent<UILabel>(go, "Label_header");
				Util.SetText(this.m_LabelDeckSelect2, Util.GetGuiText("$area_inf_deck"));
				if (m_LabelDeckSelect2 != null)
				{
					Ixrelin.Effect.Util.SetParent(m_LabelDeckSelect2.gameObject, m_LabelDeckSelect2.transform.parent.parent.gameObject);
				}
				var label = Util.GetComponent<UILabel>(go, "Label_header2");
				m_Label_ElementInfo = label;
				Util.SetText(label, Util.GetGuiText("$chr_status_080"));

				// 配色システム.
				m_DropElement = new GuiCardDeck.StatusInfo.DropElement(col, "Icon_Element");
			}

			// レベル表示エフェクト.
			this.m_TweenHsvColorLv = new GuiTweenHsvColor[4];
			// Four widgets get an HSV tween at saturation 0.2; SetPowerUpJob turns the tweens on
			// only for the matching job.
			this.m_TweenHsvColorLv[0] = Util.CreateTweenHsvColor(this.m_LabelJobLv.gameObject);;
			this.m_TweenHsvColorLv[1] = Util.CreateTweenHsvColor(this.m_LabelJobLevel.gameObject);;
			this.m_TweenHsvColorLv[2] = Util.CreateTweenHsvColor(this.m_LabelJobName.gameObject);;
			this.m_TweenHsvColorLv[3] = Util.CreateTweenHsvColor(this.m_Sprite_line.gameObject);;

			for (int i=0; i < this.m_TweenHsvColorLv.Length; ++i)
			{
				this.m_TweenHsvColorLv[i].m_Saturate = 0.2f;
			}
		}

		public bool EnableLabel
		{
			get
			{
				return m_bEnableLabel;
			}
			set
			{
				m_bEnableLabel = value;
				Util.SetEnable(m_Sprite_line, m_bEnableLabel);
				Util.SetEnable(m_LabelJobName, m_bEnableLabel);
				Util.SetEnable(m_LabelJobLevel, m_bEnableLabel);
				Util.SetEnable(m_LabelJobLv, m_bEnableLabel);
			}
		}

		/// <summary>
		/// Write-only; shows or hides the ElementInfo block.
		/// </summary>
		public bool EnableElementInfo
		{
			set
			{
				Util.SetActive(m_ElementInfoObj, value);
			}
		}

		/// <summary>
		/// Registers outline labels and back sprites with the page skin, so SetSkin can restyle
		/// them for the deck family.
		/// </summary>
		public void RegisterSkin(Ixrelin.Gui.BaseSkin skin)
		{
			skin.RegisterDeckOutLine(this.m_LabelDeckSelect2);
			skin.RegisterDeckOutLine(this.m_LabelDeckCount);
			skin.RegisterDeckOutLine(this.m_Label_ElementInfo);
			skin.RegisterDeckBack(this.m_Sprite_base1, this.m_Sprite_waku1);
			skin.RegisterDeckBack(this.m_Sprite_base1_ElementInfo, this.m_Sprite_waku1_ElementInfo);
		}

		/// <summary>
		/// A missing job card only resets m_JobType to the JOB_TYPE_MAX sentinel and leaves every
		/// label as it was.
		/// </summary>
		public void Set(GuiCardDeckList list, int idxList, DbManager.JobCardInfo jobCard)
		{
			if (jobCard == null ||
				jobCard.getJobCard() == null)
			{
				m_JobType = Api.JOB_TYPE.JOB_TYPE_MAX;
				return;
			}

			bool isMake = Api.IsEnableJobChange();
			// idxList is global; the deck count label and arrows use its position within the
			// family, e.g. 14 gives 2.
			int idxOriginal = GuiCardDeckList.GetMainDeckIndex( idxList );

			m_JobType = (Api.JOB_TYPE)jobCard.getJobCard().GetGroup();

			// ジョブ名とレベル.
			Util.SetText(m_LabelJobName, Util.GetJobName(idxList));			// ジョブ名
			Util.SetText(m_LabelJobLevel, Util.GetGuiText(Api.GetJobLevel(idxList).ToString()));	// レベル

			Util.SetText(m_LabelDeckCount, Util.GetDeckCountStr(idxOriginal));

			if (m_DropElement != null)
				m_DropElement.Set(idxList);
			if (m_ElementInfoObj != null)
			{
				// Element info shift: 195 when job change is enabled outside a party deck, 75 on a
				// party deck, else 0, added to the stored layout position.
				int offset = 0;
				bool isParty = list.isPartyDeck;
				if (isMake && !isParty)
					offset = 195;
				else if (isParty)
					offset = 75;

				m_ElementInfoObj.transform.localPosition = m_ElementInfoObjPos + new Vector3(offset, 0, 0);
			}

			if (list != null)
			{
				// Passing -1 gives no arrow position when arrows are disabled.
				var pos = list.EnableLeftRightArrow ? idxOriginal : -1;
				m_LeftRightArrow.Set(pos, list.m_ItemInfoList.Count);

				if (this.m_WindowMenuCollider)
				{
					this.m_WindowMenuCollider.enabled = list.EnableDragDeck;
				}

				Util.SetEnable(m_Label_Deck, list.EnableDeckCount);
				Util.SetEnable(m_LabelDeckCount, list.EnableDeckCount);

				Util.SetEnable(m_LabelDeckSelect2, list.EnableSelectDeck);
			}
		}

		/// <summary>
		/// Only a page whose job matches keeps its tweens running; the others stop them and set
		/// each widget's colour back to white.
		/// </summary>
		public void SetPowerUpJob(Api.JOB_TYPE type)
		{
			bool isPowerUp = this.m_JobType == type;
			
			for (int i=0; i < m_TweenHsvColorLv.Length; ++i)
			{
				Util.SetEnable(m_TweenHsvColorLv[i], isPowerUp);
				if (isPowerUp == false)
				{
					Util.SetColor(m_TweenHsvColorLv[i].GetComponent<UIWidget>(), Color.white);
				}
			}
		}
	}

	/// <summary>
	/// Header showing job name and level. Its layout position is kept so SetItem can shift it
	/// sideways from a fixed base.
	/// </summary>
	public class g_CardDeckTitleLevel
	{
		public GameObject m_Obj;
		public UILabel m_LabelJobName;
		public UILabel m_LabelCardLevel;

		private Vector3 m_vPos;

		public g_CardDeckTitleLevel(GameObject go)
		{
			m_Obj = go;
			m_vPos = go.transform.localPosition;

			Util.SetText(Util.GetComponent<UILabel>(go, "Label_header3"), Util.GetGuiText("$card_deck_030"));
			m_LabelJobName = Util.GetComponent<UILabel>(go, "Label_header2");
			m_LabelCardLevel = Util.GetComponent<UILabel>(go, "Label_Lv");
		}

		public Vector3 Pos
		{
			get { return m_vPos; }
		}

		/// <summary>
		/// Both labels are read by global deck index.
		/// </summary>
		public void Set(int idxDeck, DbManager.JobCardInfo jobCard)
		{
			Util.SetText(m_LabelJobName, Util.GetJobName(idxDeck));			// ジョブ名
			Util.SetText(m_LabelCardLevel, Util.GetGuiText(Api.GetJobLevel(idxDeck).ToString()));	// レベル
		}
	}

	/// <summary>
	/// Per-deck data of one page: card indices and thumbnail infos for the six slots.
	/// </summary>
	public class ItemInfo : GuiCycleList.ItemInfo
	{
		/// <summary>
		/// Card indices in CardKind order, from Util.GetCardDeckLocalIndexArray for the offset
		/// deck.
		/// </summary>
		public int[] m_CardArray;
		private GuiCardDeckList m_DeckList;
		private int m_Index = -1; // ローカルデッキインデックス。 入れ替え時に全体インデックスに変換して、未入れ替わりチェックしている・・
		public GuiCardThumbnailList.ItemInfo[] m_ItemInfoArray = new GuiCardThumbnailList.ItemInfo[(int)GuiCardDeckList.CardKind.Max];

		public ItemInfo(GuiCardDeckList list, int index)
		{
			m_DeckList = list;
			m_Index = index;
			for (int i=0; i < (int)GuiCardDeckList.CardKind.Max; i++)
			{
				m_ItemInfoArray[i] = new GuiCardThumbnailList.ItemInfo();
			}
			UpdateCard();
		}

		/// <summary>
		/// Setting the index reloads the cards at once.
		/// </summary>
		public int Index
		{
			get { return m_Index; }
			set
			{
				m_Index = value;
				UpdateCard();
			}
		}

		/// <summary>
		/// Reloads from the global index under the owning list's current deckKind, so the same
		/// local index loads different decks in Main and Sub.
		/// </summary>
		public void UpdateCard()
		{
			m_CardArray = Util.GetCardDeckLocalIndexArray(m_DeckList.GetDeckOffset(m_Index));
			for (int i=0; i < (int)GuiCardDeckList.CardKind.Max; i++)
			{
				var idx = m_CardArray[i];
				var kind = (GuiCardDeckList.CardKind)i;

				// ローカル
				switch (kind)
				{
				case GuiCardDeckList.CardKind.Main:
					var jobCard = Api.GetJobCardInfoLoaclIndex(idx);
					m_ItemInfoArray[i].SetJobCard(jobCard);
					break;
				// Rental is not read from the deck; SetItem fills it from the list's RentalCard.
				case GuiCardDeckList.CardKind.Rental:
					break;
				default:
					var card = Api.GetCardInfoLoaclIndex(idx);
					m_ItemInfoArray[i].SetCard(card);
					break;
				}
			}
		}
	}

	public class Item : GuiCycleList.Item
	{
		/// <summary>
		/// Indexes m_ButtonInfoArray, and Max sizes it.
		/// </summary>
		public enum ButtonKind
		{
			Job,
			Weapon,
			AutoAbility,
			Ability,
			SelecCard,
			ToggleStatus,
			ToggleDeck,

			Max,
		}

		public class ButtonInfo
		{
			public GameObject m_Obj;
			public UILabel m_Label;
			public UISprite m_Icon;
			
			public BoxCollider m_Col;
			public ButtonInfo(GameObject go)
			{
				m_Obj = go;
				m_Label = Util.GetComponent<UILabel>(go, "Label - Spec", false);
				m_Icon = Util.GetComponent<UISprite>(go, "Sprite_Spec", false);
				m_Col = go.GetComponentInChildren<BoxCollider>();
			}

			public void SetAtlas(UIAtlas atlas)
			{
				// Shows a question mark when Util.SetAtlas reports failure.
				if (Util.SetAtlas(m_Icon, atlas) == false)
				{
					Util.SetQuestion(m_Icon);
				}
			}

			/// <summary>
			/// Puts the icon back on the resident icon atlas, replacing the job or weapon image
			/// atlas.
			/// </summary>
			public void ClearAtlas()
			{
				var atlas = GuiManager.Instance.GetAtlas(GuiManager.AtlasResource.ResidentIcon);
				Util.SetAtlas(m_Icon, atlas);
			}
		}

        /// <summary>
        /// Thumbnail item per slot in CardKind order; _Setup leaves an entry null when its
        /// container has no Grid.
        /// </summary>
        public GuiCardThumbnailList.Item[] m_Items = new GuiCardThumbnailList.Item[(int)GuiCardDeckList.CardKind.Max];
        private GuiEquipmentList.EquipmentItemInfo m_WeaponItemInfo;
		public CardDeckWindowDisplayItem m_CardDeckWindowDisplayItem = null;
		private GuiCardDeck.ColorStoneDisplayItem m_ColorStoneDisplayItem = null;
		private BadgeDisplayItem m_JobBadgeDisplayItem = null;
		private BadgeDisplayItem m_WeaponBadgeDisplayItem = null;
		
		// カードデッキウィンドウ
		public int		m_idxDeck		= -1;
		private UILabel m_LabelTitle;
		/// <summary>
		/// Container colliders per slot, enabled and disabled by OnUpdate together with the card
		/// colliders.
		/// </summary>
		private BoxCollider[] m_ContainerColliderArray = new BoxCollider[(int)GuiCardDeckList.CardKind.Max];
		private GuiCardDeckList.g_CardDeckTitleLevel m_CardDeckTitleLevel = null;
		private UISprite m_SpriteToggle;
		private UILabel	m_LabelToggleDeck;
		private UISprite m_SpriteRollPlate;
		private BoxCollider m_ColRollPlate;
		private RoleIconTouchEvent m_RoleIconTouchEvent;
		private GameObject m_CardDeckSwapObj;
		private BoxCollider m_DeckCollider;
		private BoxCollider m_DeckWindowCollider;
		private GuiCardDeckDragDropItem[] m_DragDropItems;
		private UIDragScrollView[] m_DragDropScrollViews = new UIDragScrollView[(int)GuiCardDeckList.CardKind.Max];
		/// <summary>
		/// Every drag scroll view under the page, switched by EnableDragDeck in SetItem.
		/// </summary>
		private List<UIDragScrollView> m_DeckWindowDragScrollViewList = new List<UIDragScrollView>();

		private UILabel m_LabelDeckCount;
		private ButtonInfo[] m_ButtonInfoArray = new ButtonInfo[(int)ButtonKind.Max];
		private UILabel m_Label_Bouns;
		private int m_iJobImageId = -1;
		private UISprite m_SpriteWeaponRare;
		private GuiProduct m_LayoutDeckProduct;
		/// <summary>
		/// Last applied drag state: -1 unknown, 0 page near centre, 1 away from centre. OnUpdate
		/// changes colliders only when this value changes.
		/// </summary>
		private int m_iDragMove = -1;
		private GameObject m_ColorStoneObj = null;
		private GameObject m_RentalRootObj = null;
		private BoxCollider m_SeedToggleStatusCollider = null;
		private Ixrelin.Gui.BaseSkin m_Skin;
		private Ixrelin.Gui.WindowSkin m_WindowSkin;
		/// <summary>
		/// Stays null unless _Setup finds an Arrow layout control.
		/// </summary>
		System.Nullable<GuiBaseList.LeftRightArrow> m_LeftRightArrow;

		public BoxCollider GetContainerCollider(int idx)
		{
			return m_ContainerColliderArray[idx];
		}

		public ButtonInfo GetButtonInfo(ButtonKind kind)
		{
			return m_ButtonInfoArray[(int)kind];
		}

		public BoxCollider GetSeedToggleStatusCollider()
		{
			return m_SeedToggleStatusCollider;
		}

		public GameObject colorStoneObj {
			get { return m_ColorStoneObj; }
		}

		public UILabel GetLabelCardDeckLevel()
		{
			return m_CardDeckTitleLevel.m_LabelCardLevel;
		}

		public UILabel GetLabelJobName()
		{
			return m_CardDeckTitleLevel.m_LabelJobName;
		}

		/// <summary>
		/// Level labels of filled support slots. Rental - 1 is 4, so i runs 0 to 3 over m_Items 1
		/// to 4, with two labels per filled slot; three filled supports give six labels.
		/// </summary>
		public List<UILabel> GetLabelCardLevels()
		{
			List<UILabel> labels = new List<UILabel>();
			for (int i = 0; i < (int)GuiCardDeckList.CardKind.Rental - 1; i++)
			{
				if (m_Items[i + 1].itemInfo.Card == null) continue;
				labels.Add(m_Items[i + 1].CardDisplayItem.LabelLv);
				labels.Add(m_Items[i + 1].CardDisplayItem.LabelLvNum);
			}
			return labels;
		}

		/// <summary>
		/// Builds a page's widgets once, yielding between groups when s_InitTimer asks, and leaves
		/// the page inactive at the end. Several lookups reassign go, so each block uses the
		/// control fetched just before it.
		/// </summary>
		public IEnumerator _Setup(GameObject owner, GameObject go)
		{
			GameObject resObj = Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiResidentResource.g_CardFrameThumbnail.ToString());
			var vDeckSubColor = GuiCardDeck.StatusInfoSet.GetDeckLabelEffectColor( GuiCardDeckList.DeckKind.Sub );
			var vDeckPartyColor = GuiCardDeck.StatusInfoSet.GetDeckLabelEffectColor( GuiCardDeckList.DeckKind.Party );

			// Null when the owning list is not a GuiCardDeckList; the role icon tooltip is then
			// left unwired.
			var cardDeckList = m_BaseList as GuiCardDeckList;

			m_Skin = new Ixrelin.Gui.BaseSkin(go);

			// LayOutDeck.
			m_LayoutDeckProduct = go.AddComponent<GuiProduct>();
			// From here go is the window control, not the page root that carries the GuiProduct.
			go = m_LayoutDeckProduct.GetLayoutControl ("window");
			if (go) 
			{
				Util.RemoveComponent<TweenScale>(go);
				Util.RemoveComponent<TweenAlpha>(go);

				m_LabelTitle = Util.GetComponent<UILabel> (go, "Label_header");
				this.m_DeckWindowCollider = Util.GetComponent<BoxCollider>(go, "UISlicedSprite_window");
				if (this.m_DeckWindowCollider)
				{
					this.m_DeckWindowCollider.gameObject.AddComponent<UIDragScrollView>();
				}
				
				this.m_WindowSkin = new Ixrelin.Gui.WindowSkin(go);
			}

			if (Util.s_InitTimer.IsStep("GuiCardDeckList _Setup 1"))
			{
				yield return null;
				Util.s_InitTimer.Start();
			}
			
			// カード
			go = m_LayoutDeckProduct.GetLayoutControl ("CardDeck");
			// Slots live in Container_01 to Container_06; a slot without a Grid child is skipped,
			// and its m_Items entry stays null.
			for (int i = 0; i < (int)GuiCardDeckList.CardKind.Max; i++)
			{
				var strName = "Container_0" + (i + 1);
				var obj = Util.FindAllChildrenGameObject (go, strName, true);
				var gridObj = Util.FindAllChildrenGameObject (obj, "Grid", true);
				if (gridObj == null) continue;

				var item = new GuiCardThumbnailList.Item(i);
				var itemObj = Ixrelin.Gui.Api.Instantiate (resObj);
			
				var kind = (GuiCardDeckList.CardKind)i;
				this.m_Items [i] = item;

				item.Create (owner, itemObj );
				Ixrelin.Effect.Util.SetParent (itemObj, gridObj, true);

				Util.SetActive(item.gameObject, true);

				item.CardDisplayItem.CreateStatus();
				if (Util.s_InitTimer.IsStep("GuiCardDeckList _Setup 2"))
				{
					yield return null;
					Util.s_InitTimer.Start();
				}

				Ixrelin.Gui.Api.SetupSort(item.gameObject, 30);

				var buttonObj = Util.FindAllChildrenGameObject(itemObj, GuiCardThumbnailList.CARD_BUTTON_NAME, true); // カードボタン
				Util.SetUpButtonSE(buttonObj, SoundEffectKind.None);

				var col = obj.GetComponent<BoxCollider>();
				m_ContainerColliderArray[i] = col;

				// Only support slots get drag-and-drop; Main and Rental stay fixed.
				switch (kind)
				{
				case GuiCardDeckList.CardKind.Main:
					break;
				case GuiCardDeckList.CardKind.Rental:
					{
						Util.SetText(Util.GetComponent<UILabel>(obj, "Label_Main", true), Util.GetGuiText("$card_deck_036"));
						m_RentalRootObj = obj;
					}
					break;
				default:
					var dragDrop = item.CardDisplayItem.ButtonObj.AddComponent<GuiCardDeckDragDropItem>();
					// Bound by method name, so __OnSwapItem_1 to __OnSwapItem_4 must exist on the
					// list for support slots 1 to 4.
					dragDrop.m_OnSwapItem.Add(new EventDelegate(m_BaseList, "__OnSwapItem_" + i));
					dragDrop.m_OnDragDropBegin.Add(new EventDelegate(m_BaseList, "__DragDropBegin"));
					dragDrop.m_OnDragDropEnd.Add(new EventDelegate(m_BaseList, "__DragDropEnd"));

					buttonObj = m_BaseList._SetUpButton(obj, owner, "__OnClickButtonBaseList", string.Empty, strName);
					Util.SetUpButtonSE(buttonObj, SoundEffectKind.None);

					// The container's drag scroll view starts disabled.
					var scrollView = obj.AddComponent<UIDragScrollView>();
					this.m_DragDropScrollViews[i] = scrollView;
					Util.SetEnable(this.m_DragDropScrollViews[i], false);
					break;
				}

				if ( Util.s_InitTimer.IsStep("GuiCardDeckList _Setup 3") )
				{ 
					yield return null; 
					Util.s_InitTimer.Start(); 
				}
			}

			//main.
			{
				var label = Util.GetComponent<UILabel>(go, "Label_Main");
				m_Skin.RegisterDeckOutLine(label);
				Util.SetText(label, Util.GetGuiText("$card_deck_022"));

				label = Util.GetComponent<UILabel> (go, "Label_Support");
				m_Skin.RegisterDeckOutLine(label);
				Util.SetText(label, Util.GetGuiText("$card_deck_023"));

				label = Util.GetComponent<UILabel> (go, "Label_Bouns");
				m_Skin.RegisterDeckOutLine(label);
				m_Label_Bouns = label;
			}

			// デッキついーン.
			go = Util.FindAllChildrenGameObject (go, "DeckMenu", false);
			// go is now DeckMenu inside CardDeck; its collider is widened to the full screen width
			// below.
			m_DeckCollider = go.GetComponent<BoxCollider>();
			Util.RemoveComponent<TweenScale>(go);
			
			// パネルスワイプ用のドラッグ対象一覧.
			m_DragDropItems = this.gameObject.GetComponentsInChildren<GuiCardDeckDragDropItem> ();
	        
			// 画面幅に合わせてコライダー適用範囲を広げる
			var vScreenSize = Util.GetScreenSize();
			// Only x follows the screen width; y keeps the collider's own height.
			if (m_DeckCollider)
			{
				m_DeckCollider.size = new Vector3(vScreenSize.x, m_DeckCollider.size.y);
			}

			if (Util.s_InitTimer.IsStep("GuiCardDeckList _Setup 4"))
			{
				yield return null;
				Util.s_InitTimer.Start();
			}

			// デック数
			go = m_LayoutDeckProduct.GetLayoutControl ("CardDeckPageLabel");
			if (go) 
			{
				m_LabelDeckCount = Util.GetComponent<UILabel> (go, "Label_Select", true);
				var label = m_LabelDeckCount;
				m_Skin.RegisterDeckOutLine(label);
			}

			// 左右矢印エフェクト.
			go = m_LayoutDeckProduct.GetLayoutControl("Arrow");
			if (go)
			{
				m_LeftRightArrow = new GuiBaseList.LeftRightArrow(go);
				this.m_LeftRightArrow.Value.SetUpScroll(m_BaseList);
			}

			if (Util.s_InitTimer.IsStep("GuiCardDeckList _Setup 5"))
			{
				yield return null;
				Util.s_InitTimer.Start();
			}

			// ジョブボタン
			go = m_LayoutDeckProduct.GetLayoutControl ("JobButton");
			if (go) 
			{
				var info = new ButtonInfo(go);
				Util.SetText(info.m_Label, Util.GetGuiText("$card_deck_034"));

				m_ButtonInfoArray[(int)ButtonKind.Job] = new ButtonInfo(go);
				// Looks up the handler by name on owner; go becomes the returned button object,
				// which then hosts the badge.
				go = Util.SetUpButton (go, owner, "__OnJobButtonClick", string.Empty, "Button"); // ジョブボタン
				
				m_JobBadgeDisplayItem = _CreateBadge (go);
			}

			// 武器ボタン
			go = m_LayoutDeckProduct.GetLayoutControl ("WeaponButton");
			if (go) 
			{
				var info = new ButtonInfo(go);
				Util.SetText(info.m_Label, Util.GetGuiText("$card_deck_035"));

				m_ButtonInfoArray[(int)ButtonKind.Weapon] = new ButtonInfo(go);
				go = Util.SetUpButton(go, owner, "__OnWeaponButtonClick", string.Empty, "Button"); // 武器ボタン
				// The rarity sprite is looked up under the weapon button object.
				m_SpriteWeaponRare = Util.GetComponent<UISprite> (go, "Sprite_Rare");
				
				m_WeaponBadgeDisplayItem = _CreateBadge (go);
			}
			
			// アビリティ常時ボタン
			go = m_LayoutDeckProduct.GetLayoutControl("AutoAbilityButton");
			if (go)
			{
				var info = new ButtonInfo(go);
				m_ButtonInfoArray[(int)ButtonKind.AutoAbility] = info;
				Util.SetText(info.m_Label, Util.GetGuiText("$card_deck_031"));
				Util.SetSprite(info.m_Icon, "icon_Ability_Auto");
				Util.SetUpButton(go, owner, "__OnAutoAbilityButtonClick", string.Empty, "Button"); // アビリティ状態ボタン
			}

			// アビリティボタン
			go = m_LayoutDeckProduct.GetLayoutControl("AbilityButton");
			if (go)
			{
				var info = new ButtonInfo(go);
				m_ButtonInfoArray[(int)ButtonKind.Ability] = info;
				Util.SetText(info.m_Label, Util.GetGuiText("$card_deck_032"));
				Util.SetSprite(info.m_Icon, Util.GetAbilityIcon());
				Util.SetUpButton(go, owner, "__OnAbilityButtonClick", string.Empty, "Button"); // アビリティ状態ボタン
			}

			if (Util.s_InitTimer.IsStep("GuiCardDeckList _Setup 6"))
			{
				yield return null;
				Util.s_InitTimer.Start();
			}

			 // キャラ情報
			go = m_LayoutDeckProduct.GetLayoutControl("FieldBattleCardDeck");
			if (go)
			{
				m_CardDeckWindowDisplayItem = new CardDeckWindowDisplayItem(go, m_BaseList);
				m_CardDeckWindowDisplayItem.RegisterSkin(m_Skin);
			}

			// ジョブ固有とレベル.
			go = m_LayoutDeckProduct.GetLayoutControl("UniqueName");
			if (go)
			{
				m_CardDeckTitleLevel = new GuiCardDeckList.g_CardDeckTitleLevel(go);
			}

			 // 配色.
			go = m_LayoutDeckProduct.GetLayoutControl("ElementalInventry");
			if (go)
			{
				m_ColorStoneDisplayItem = new GuiCardDeck.ColorStoneDisplayItem(go, false);
				m_ColorStoneObj = go;
			}

			if (Util.s_InitTimer.IsStep("GuiCardDeckList _Setup 7"))
			{
				yield return null;
				Util.s_InitTimer.Start();
			}

			 // 常時アビリティデータ表示切り替えボタン
			go = m_LayoutDeckProduct.GetLayoutControl("SeedDisplay");
			if (go)
			{
				var info = new ButtonInfo(go);
				m_ButtonInfoArray[(int)ButtonKind.ToggleStatus] = info;
				m_SpriteToggle = Util.GetComponent<UISprite>(go, "Sprite_Spec");
				
				// デッキとクローンで挙動が違うため個別のEvent化のためのみ追加.
				GameObject buttonObj = Util.SetUpButton(go, list.gameObject, "__OnClickToggleStatus", string.Empty, "Button");
				// This collider is exposed through GetSeedToggleStatusCollider.
				m_SeedToggleStatusCollider = buttonObj.GetComponentInChildren<BoxCollider>();
			}

			 // クリアボタン
			go = m_LayoutDeckProduct.GetLayoutControl("ClearButton");
			if (go)
			{
				// The clear button is hidden on every page.
				Util.SetActive(go, false);
			}

			 // カードデッキ一覧
			go = m_LayoutDeckProduct.GetLayoutControl("UniqueName_11");
			if (go)
			{
				var info = new ButtonInfo(go);
				m_ButtonInfoArray[(int)ButtonKind.SelecCard] = info;
				Util.SetUpButton(go, list.gameObject, "__OnClickSelectCardDeckGroup", "$card_deck_039", "Button");
			 	// Hidden in trial mode.
			 	Util.SetActive(go, !Ixrelin.App.Api.IsTrialMode());
			}

			 // デッキ切り替え. (^^
			go = m_LayoutDeckProduct.GetLayoutControl("JobChange");
			if (go)
			{
				Util.SetActive(go, true);

				var info = new ButtonInfo(go);
				m_ButtonInfoArray[(int)ButtonKind.ToggleDeck] = info;

				GameObject buttonObj = Util.SetUpButton(go, list.gameObject, "__OnClickDeckToggle", string.Empty, "Button");
				m_LabelToggleDeck = buttonObj.GetComponentInChildren<UILabel>();
			}

			 // バトルタイプがパーティ.
			go = m_LayoutDeckProduct.GetLayoutControl ("RollPlate");
			if (go) 
			{
				Util.SetActive(go, true);

				m_SpriteRollPlate = Util.GetComponent<UISprite>( go, "icon", true);
				// Tooltip wiring needs the owning list's shared RoleIconToolTipWindow; the added
				// collider resizes with the sprite.
				if (cardDeckList)
				{
					var col = m_SpriteRollPlate.gameObject.AddComponent<BoxCollider>();
					m_ColRollPlate = col;
					m_SpriteRollPlate.autoResizeBoxCollider = true;
					m_SpriteRollPlate.ResizeCollider();
					m_RoleIconTouchEvent = m_SpriteRollPlate.gameObject.AddComponent<RoleIconTouchEvent>();
					m_RoleIconTouchEvent.TooltipEventListener = cardDeckList.roleIconToolTipWindow;
				}
			}

			// セカンドデッキのカード入れ替え
			go = m_LayoutDeckProduct.GetLayoutControl("DeckChange");
			if (go)
			{
				this.m_CardDeckSwapObj = go;
				Util.SetUpButton(go, list.gameObject, "__OnClickCardDeckSwap", "$card_deck_051", "Button");
			}

			// 入れ替え禁止オブジェクト登録.
			var dragScrollViews = m_LayoutDeckProduct.GetComponentsInChildren<UIDragScrollView>(true);
			// Drag scroll views under the product, inactive ones included, are kept so SetItem can
			// switch page swiping with EnableDragDeck.
			foreach (var scrollview in dragScrollViews)
			{
				m_DeckWindowDragScrollViewList.Add (scrollview);
			}

			Util.SetActive(gameObject, false);
		}

		public override void Setup(GameObject owner, GameObject go)
		{
			base.Setup(owner, go);
		}

		BadgeDisplayItem _CreateBadge(GameObject go)
		{
			// Badge at depth 25, offset (36, 36) and scaled to 60%, starting at count -1 until
			// SetItem supplies the real counts.
			var nDepth = 25;
			var vOffset = new Vector2 (36, 36);		// ずらし量

			var vScale = new Vector3 (0.6f, 0.6f, 1f); 

			BadgeDisplayItem item = BadgeDisplayItem.Create(go, nDepth, vOffset);
			var lbl = Util.GetComponent<UILabel>(go, "Label_Badge");
			if (lbl)
			{
				lbl.gradientTop = lbl.gradientBottom = Color.white;
			}
			item.Obj.transform.localScale = vScale;
			item.SetCount (-1);

			return item;
		}

		/// <summary>
		/// Frames of every built card slot, skipping slots that _Setup left null.
		/// </summary>
		public override GameObject[] GetLongPressButtonObjects()
		{
			List<GameObject> liWork = new List<GameObject>();

			for( int nI = 0; nI < this.m_Items.Length; ++nI )
			{
				if (m_Items[nI] != null)
					liWork.Add (this.m_Items [nI].CardDisplayItem.Frame.gameObject);
			}

			return liWork.ToArray();
		}

		/// <summary>
		/// Fills the page for local index idxList. Drag state is reset first (card position, scale
		/// and m_iDragMove -1), so OnUpdate reapplies collider states on its next call.
		/// </summary>
		public override void SetItem(int idxList, GuiCycleList.ItemInfo itemInfo)
		{
			ItemInfo info = (ItemInfo)itemInfo;
			GuiCardThumbnailList.Item item;
			GuiCardDeckList.CardKind kind;
			GuiCardDeckList deckList = m_BaseList as GuiCardDeckList;

			for (int i = 0; i < m_DeckWindowDragScrollViewList.Count; ++i)
			{
				var scrollView = m_DeckWindowDragScrollViewList [i];
				Util.SetEnable(scrollView, deckList.EnableDragDeck);
			}

			for (int i = 0; i < m_DragDropItems.Length; ++i)
			{
				var dragDropItem = m_DragDropItems [i];
				dragDropItem.enabled = deckList.EnableDragCard;
				dragDropItem.GuiTransform.localPosition = Vector3.zero;
				dragDropItem.GuiTransform.localScale = Vector3.one;
			}
			m_iDragMove = -1;

			base.SetItem (idxList, itemInfo);

			// Everything after base.SetItem reads the database by global index; e.g. local 2 on a
			// Sub list reads deck 14.
			int idxDeck = deckList.GetDeckOffset (idxList);
			if (m_CardDeckTitleLevel != null)
			{
				m_CardDeckTitleLevel.Set(idxDeck, info.m_ItemInfoArray[0].JobCard);
			}

			// カードデッキWindowタイトル、表示位置調整
			Util.SetText(m_LabelTitle, Util.GetGuiText(new GuiText("$card_info_002").GetDisplayText() + Api.GetJobLevel(idxDeck).ToString()));//ラベル更新 "カードデッキ　Lv."
			Util.SetEnable( this.m_Label_Bouns, deckList.isMainDeck );
			// The bonus text appears only on the main deck, formatted with the first entry of
			// GetCardExpScale.
			Util.SetText( this.m_Label_Bouns, Util.GetGuiText((deckList.isMainDeck)?string.Format( new GuiText("$card_deck_026").GetDisplayText(), Ixrelin.Db.Api.GetCardExpScale()[0] ):string.Empty));

			// Level / JobCard.
			var itemInfoJob = info.m_ItemInfoArray [0];
			// The static value read here is written back after the slot loop, so whatever the
			// per-slot calls assign to it in between does not outlast this method.
			var deckStatusInfo = GuiCardThumbnailList.s_DeckStatusInfo;
			GuiCardThumbnailList.s_DeckStatusInfo.Set(idxDeck, itemInfoJob.JobCard);

			//ラベル更新 "デッキXX"
			Util.SetText(m_LabelDeckCount, Util.GetDeckCountStr(idxList));

			for (int j = 0; j < (int)GuiCardDeckList.CardKind.Max; j++)
			{
				// idxCard numbers slots across the list, 6 per deck: local deck 2, slot 3 gives
				// 15.
				var idxCard = idxList * (int)GuiCardDeckList.CardKind.Max + j;
				var itemInfoC = info.m_ItemInfoArray[j];
				item = m_Items[j];
				kind = (GuiCardDeckList.CardKind)j;

				switch (kind)
				{
				case GuiCardDeckList.CardKind.Main:
					break;
				case GuiCardDeckList.CardKind.Rental:
					// The rental root follows EnableRental, and the rental card is copied into the
					// slot only when it is on.
					Util.SetActive(m_RentalRootObj, deckList.EnableRental);
					if (deckList.EnableRental)
					{
						itemInfoC.SetCard(deckList.RentalCard);
					}
					break;
				default:
					// Support slots hide their base plate.
					Util.SetEnable(item.CardDisplayItem.BasePlate, false);
					break;
				}

				item.SetItem (idxCard, itemInfoC);
				// The flags are cleared after each slot's SetItem, then the overlay is applied
				// from the list's statusType.
				item.CardDisplayItem.IsOver = false;
				item.CardDisplayItem.IsLock = false;
				item.CardDisplayItem.IsPointUp = false;
				item.CardDisplayItem.IsEquipment = false;
				item.CardDisplayItem.SetStatus(deckList.statusType, itemInfoC, GuiSortCardWindow.SortKind.Max);
			}
			GuiCardThumbnailList.s_DeckStatusInfo = deckStatusInfo;

			{
				// Requests the job and weapon images; OnUpdate applies their atlases every frame
				// once they can be fetched.
				m_iJobImageId = Util.GetImageStringToId (Ixrelin.Db.Api.GetEquipmentDatasheetElemSlot (idxDeck, Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB).GetImageString());
				m_WeaponItemInfo = new GuiEquipmentList.EquipmentItemInfo(Api.GetEquipmentDatasheetElemSlot(idxDeck, Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON));
				GuiManager.Instance.cardManager.LoadRequest(m_WeaponItemInfo.m_ItemInfo.ImageId);
				GuiManager.Instance.cardManager.LoadRequest(m_iJobImageId);
				if (m_WeaponItemInfo.m_Data != null)
				{
					Util.SetSprite(m_SpriteWeaponRare, Util.GetWeaponRareIcon( m_WeaponItemInfo.m_Data.GetRarity()));
				}
			}

			if (m_JobBadgeDisplayItem != null)
			{
				m_JobBadgeDisplayItem.SetCount(Api.GetJobNewCount(idxDeck));
			}

			if (m_WeaponBadgeDisplayItem != null)
			{
				// The weapon badge count is keyed by the job group of the Main slot's card.
				m_WeaponBadgeDisplayItem.SetCount(Api.GetWeaponNewCount((Api.JOB_TYPE)info.m_ItemInfoArray[0].JobCard.getJobCard().GetGroup()));
			}

			string imageName = "icon_cardcahnge";
			Util.SetSprite(m_SpriteToggle, imageName);

			// ジョブチェンジが存在するデッキのみ、許容
			int nToggleDeckOffset = 0;
			// Title shift is 190 when job change applies, replaced by 75 below when the role icon
			// shows, else 0. The toggle button also needs EnableToggleDeck, and its label depends
			// on whether the deck is Main.
			if (m_ButtonInfoArray[(int)ButtonKind.ToggleDeck] != null)
			{
				bool bHasJobChange = (Api.IsEnableJobChange() && !(deckList.deckKind == GuiCardDeckList.DeckKind.Party));

				if (bHasJobChange)
				{
					nToggleDeckOffset = 190;
				}

				Util.SetActive(m_ButtonInfoArray[(int)ButtonKind.ToggleDeck].m_Obj, (bHasJobChange && deckList.EnableToggleDeck && !(deckList.deckKind == GuiCardDeckList.DeckKind.Party)));
				Util.SetText(m_LabelToggleDeck, Util.GetGuiText((int)deckList.deckKind == (int)GuiCardDeckList.DeckKind.Main ? "$card_deck_042" : "$card_deck_043"));
			}

			// バトルタイプがパーティならロールアイコン表示
			bool bIsEnablePartyBattle = Api.IsEnablePartyBattle();
			// The role icon needs party battle, a party deck and a list that is not a tab menu;
			// its collider follows the same flag.
			bool bIsEnableRoleIcon = bIsEnablePartyBattle && (deckList.isPartyDeck) && !(deckList.IsTabMenu);
			Util.SetEnable(m_SpriteRollPlate, bIsEnableRoleIcon);
			if (m_ColRollPlate)
				m_ColRollPlate.enabled = bIsEnableRoleIcon;


			if (bIsEnableRoleIcon)
			{
				string name, spriteName;
				Color color;
				// The role comes from the slot type of the job equipped on this deck.
				RecordSheet9.Record roleInfo = RecordSheet9.Find(Api.GetEquipment(idxDeck, Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB));
				
					var slotType = DbManager.JobCardInfo.getJobSlotType(roleInfo);
				{
					Util.GetSlotInfo (slotType, out name, out spriteName, out color, true);
					Util.SetSprite (m_SpriteRollPlate, spriteName);
				}
				nToggleDeckOffset = 75;
				if (m_RoleIconTouchEvent)
				{
					var roleType = Ixrelin.Gui.Util.GetSlotToRole(slotType);
					m_RoleIconTouchEvent.m_RoleType = roleType;
				}
			}
			if (m_CardDeckSwapObj)
			{
				// The swap button is shown only on the Sub deck.
				Util.SetActive(m_CardDeckSwapObj, deckList.deckKind == GuiCardDeckList.DeckKind.Sub);
			}

			if (m_CardDeckTitleLevel != null)
			{
				// Shifted from the stored base, so repeated SetItem calls do not accumulate.
				m_CardDeckTitleLevel.m_Obj.transform.localPosition = m_CardDeckTitleLevel.Pos + new Vector3(nToggleDeckOffset, 0, 0);
			}

			if (m_ColorStoneDisplayItem != null)
			{
				// Colour stones are hidden on a sub deck, judged by the card deck screen's list
				// through the static IsSubDeck rather than by this list.
				Util.SetActive(m_ColorStoneDisplayItem.Obj, (!GuiCardDeckList.IsSubDeck()));
				m_ColorStoneDisplayItem.Set(idxDeck);
			}

			// カードデックWindow
			if (m_CardDeckWindowDisplayItem != null)
			{
				m_CardDeckWindowDisplayItem.Set(deckList, idxDeck, itemInfoJob.JobCard);
				m_CardDeckWindowDisplayItem.SetPowerUpJob(deckList.PowerUpJob);
			}

			// Left Right Arrow.
			if (m_LeftRightArrow.HasValue)
			{
				// The count passed to the arrows is the list's item count, while the position is
				// the local page index.
				var pos = deckList.EnableLeftRightArrow ? idxList : -1;
				m_LeftRightArrow.Value.Set(pos, deckList.ItemCount);
			}

			// スキン設定.
			int nSkin = deckList.GetDeckSkin();
			// Tab menus use the main skin for sub decks; party keeps skin 2.
			if (deckList.IsTabMenu)
			{
				if (nSkin == 1)
				{
					nSkin = 0;
				}
			}
			m_Skin.SetSkin(nSkin);

			if (m_WindowSkin != null)
			{
				m_WindowSkin.SetDeckSkin();
			}
		}

		public override void ClearItem()
		{
			// Job and weapon icons go back to the resident atlas before the base clearing.
			if (m_ButtonInfoArray[(int)ButtonKind.Job] != null)
			{
				m_ButtonInfoArray[(int)ButtonKind.Job].ClearAtlas();
			}

			if (m_ButtonInfoArray[(int)ButtonKind.Weapon] != null)
			{
				m_ButtonInfoArray[(int)ButtonKind.Weapon].ClearAtlas();
			}

			base.ClearItem();
		}

		public override void OnUpdate()
		{
			// Runs each frame, but only for a page with item info.
			if (m_BaseItemInfo == null) return;
			var deckList = (m_BaseList as GuiCardDeckList);

			base.OnUpdate ();
			// A page within ±80 of the centre in click mode gets 0, otherwise 1; a tab page
			// measures from index 0 because it has one page. E.g. a page 100 units off-centre gets
			// 1 and its colliders turn off.
			int nDragMove = deckList.IsEnableCardDrag((deckList.IsTabPage)? 0 :this.Index, true) ? 0 : 1; // ローカルインデックス
			bool bNeedApply = (m_iDragMove != nDragMove);
			
			bool bEnableColliders = nDragMove == 1 ? false : true;
			if (bNeedApply) {
				m_iDragMove = nDragMove;
			}
			var info = m_BaseItemInfo as ItemInfo;
			for (int i = 0; i < (int)GuiCardDeckList.CardKind.Max; i++)
			{
				var item = m_Items [i];
				var itemInfo = info.m_ItemInfoArray [i];
				item.OnUpdate ();

				if (bNeedApply)
				{
					// Empty slots keep their colliders off even on the page at the centre.
					Util.SetColliderEnable(item.gameObject, (itemInfo.Empty == true)?false:bEnableColliders);
					if (this.m_ContainerColliderArray[i])
					{
						this.m_ContainerColliderArray[i].enabled = bEnableColliders;
					}
				}
			}

			if (m_ButtonInfoArray[(int)ButtonKind.Job] != null)
			{
				// Atlases are fetched every frame, so an icon leaves the question mark once
				// cardManager returns a usable atlas.
				var atlas = GuiManager.Instance.cardManager.GetAtlas(m_iJobImageId);
				m_ButtonInfoArray[(int)ButtonKind.Job].SetAtlas(atlas);
			}

			if (m_WeaponItemInfo != null && m_ButtonInfoArray[(int)ButtonKind.Weapon] != null)
			{
				var atlas = GuiManager.Instance.cardManager.GetAtlas(m_WeaponItemInfo.m_ItemInfo.ImageId);
				m_ButtonInfoArray[(int)ButtonKind.Weapon].SetAtlas(atlas);
			}

			if (bNeedApply)
			{
				// Button colliders follow the same state, and change only when it changes.
				for (int i = 0; i < m_ButtonInfoArray.Length; ++i)
				{
					if (m_ButtonInfoArray[i] != null)
					{
						m_ButtonInfoArray[i].m_Col.enabled = bEnableColliders;
					}
				}
			}
		}

	}
}
