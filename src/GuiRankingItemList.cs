/*
 * Drives a ranking screen list built on GuiBaseList. Create fixes 800 by 300 cells and turns off
 * centering, and _OnStart calls UpdatePosition. UpdatePosition reads the weekly or event ranking
 * from DbManager, depending on eventRanking, and fills the player's own panel with score, rank and
 * the next border to reach. It also sets last-result rank icons and places headers and rows at
 * offsets read from resident floats. It can then scroll so the player's row comes into view. Each
 * Item wraps one outer player and passes rank, score and count into a player info view.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Ixrelin.Db;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;

public class GuiRankingItemList : GuiBaseList
{
	private Ixrelin.Gui.GuiManager.MenuMode m_Kind;

	public UIScrollBar scrollBar;

	private int _score;

	private int _rank;

	private int _lastEventRank;

	private int _lastWeeklyRank;

	private UIAtlas _atlas;

	public GameObject eventTitle;

	public GameObject selfDisplay;

	public GameObject scrollTitle;

	public bool eventRanking;

	private const string SPRITE_NAME_QUESTION = "icon_question";

	public UIPanel Panel {
		get {
			return this.m_Panel;
		}
	}

	public int Score {
		get {
			return this._score;
		}
		set {
			this._score = value;
		}
	}

	public int Rank {
		get {
			return this._rank;
		}
		set {
			this._rank = value;
		}
	}

	public int LastEventRank {
		get {
			return this._lastEventRank;
		}
		set {
			this._lastEventRank = value;
		}
	}

	public int LastWeeklyRank {
		get {
			return this._lastWeeklyRank;
		}
		set {
			this._lastWeeklyRank = value;
		}
	}

	public UIAtlas Atlas {
		set {
			this._atlas = value;
		}
	}

	public Ixrelin.Gui.GuiManager.MenuMode kind {
		get {
			return this.m_Kind;
		}
		set {
			this.m_Kind = value;
		}
	}

	public override void Create(GameObject itemPrefab) {
		base.Create(itemPrefab);
		// Centering is switched off because UpdatePosition sets every row's position itself.
		this.m_CenterOnChild.enabled = false;
		this.m_bSkipReposition = true;
		this.m_Panel.widgetsAreStatic = true;
		this.m_Grid.Reposition();
	}

	/// <summary>
	/// Matches the 300-unit row step used for row placement and scroll math in UpdatePosition.
	/// </summary>
	public override float cellHeight {
		get {
			return 300f;
		}
	}

	public override float cellWidth {
		get {
			return 800f;
		}
	}

	/// <summary>
	/// Entries 0 to 2 stand for ranks 1 to 3 when passed to SetRankingSprite.
	/// </summary>
	public static string[] GetEventRankSpriteNames() {
		string[] strArray1 = new string[3];
		strArray1[0] = "icon_rank004";
		strArray1[1] = "icon_rank005";
		strArray1[2] = "icon_rank006";
		return strArray1;
	}

	public static string[] GetWeeklyRankSpriteNames() {
		string[] strArray1 = new string[3];
		strArray1[0] = "icon_rank001";
		strArray1[1] = "icon_rank002";
		strArray1[2] = "icon_rank003";
		return strArray1;
	}

	public bool IsDictionary() {
		return this.m_Kind == Ixrelin.Gui.GuiManager.MenuMode.CardDictionary;
	}

	protected override GameObject _GetListObjectFromButton(GameObject pressed) {
		return pressed.transform.parent.gameObject;
	}

	protected override void _OnStart() {
		base._OnStart();
		this.UpdatePosition(false);
	}

	protected override void _OnUpdate() {
		base._OnUpdate();
		for (int num = 0; num < this.m_ItemList.Count; num++) {
			base.GetItem(num);
		}
	}

	/// <summary>
	/// Any list not flagged as eventRanking is treated as weekly.
	/// </summary>
	private bool _IsWeeklyRanking() {
		return !this.eventRanking;
	}

	public void UpdatePosition(bool nearRanking) {
		DbManager.RankingData outerRanking = this._IsWeeklyRanking() ? DbManager.Instance.WeeklyRanking : DbManager.Instance.EventRanking;
		GameObject objWork = Util.FindAllChildrenGameObject(this.selfDisplay, "Score", false);
		UILabel labWork = null;
		labWork = Util.GetComponent<UILabel>(objWork, "Label_Score", false);
		Util.SetText(labWork, Util.GetGuiText(this._score.ToString()), true);
		string rankString = this._rank.ToString();
		// A rank of 0 means unranked and shows the $rank_out text instead of a number.
		if (this._rank == 0) {
			rankString = "$rank_out";
		}
		labWork = Util.GetComponent<UILabel>(this.selfDisplay, "Label_Rank", false);
		Util.SetText(labWork, Util.GetGuiText(rankString), true);
		Util.SetWidgetEnable(Util.FindAllChildrenGameObject(this.selfDisplay, "NextScore_Close", false), false, true);
		GameObject objBorder = Util.FindAllChildrenGameObject(this.selfDisplay, "NextScore", false);
		UILabel labNextRank = Util.GetComponent<UILabel>(objBorder, "Label_NextRank", false);
		UILabel labTitle1 = Util.GetComponent<UILabel>(objBorder, "Label_Title", false);
		UILabel labNextScr = Util.GetComponent<UILabel>(objBorder, "Label_NextScore", false);
		UILabel labTitle2 = Util.GetComponent<UILabel>(objBorder, "Label_Title2", false);
		UILabel labNextCnt = Util.GetComponent<UILabel>(objBorder, "Label_Turn", false);
		UISprite spriteRank = Util.GetComponent<UISprite>(objBorder, "Sprite_RankBase3", false);
		Util.SetText(labNextRank, Util.GetGuiText("$rank_border"), true);
		Util.SetText(labTitle1, Util.GetGuiText("$rank_bscr"), true);
		Util.SetText(labTitle2, Util.GetGuiText("$rank_gcnt"), true);
		int borderIndex = 0;
		// The border logic uses the first of the player's records in the ranking data, not the
		// Rank property; having no records counts as rank 0.
		int myRank = (outerRanking.myRecords.Count > 0) ? outerRanking.myRecords[0].rank : 0;
		// The checks treat borderInfoList as non-empty and ordered by ascending rank. An unranked
		// player, or one ranked below the last border, is shown the last border. Example: with
		// borders at ranks 10, 100 and 1000 and myRank 150, the loop stops at index 2 (rank 1000),
		// so borderIndex 1 shows the rank-100 border.
		if (myRank == 0 || outerRanking.borderInfoList[outerRanking.borderInfoList.Count - 1].rank < myRank) {
			borderIndex = outerRanking.borderInfoList.Count - 1;
		} else if (outerRanking.borderInfoList[0].rank >= myRank) {
			// At or above the best border the panel is hidden, while borderIndex stays 0 and its
			// labels are still filled.
			Util.SetActive(objBorder, false);
		} else {
			for (int index = 0; index < outerRanking.borderInfoList.Count; index++) {
				if (outerRanking.borderInfoList[index].rank >= myRank) {
					borderIndex = index - 1;
					break;
				}
			}
		}
		if (borderIndex >= 0) {
			Util.SetText(labNextScr, Util.GetGuiText(outerRanking.borderInfoList[borderIndex].score.ToString()), true);
			Util.SetText(labNextCnt, Util.GetGuiText(outerRanking.borderInfoList[borderIndex].count.ToString()), true);
		} else {
			Util.SetText(labNextScr, Util.GetGuiText(string.Empty), true);
			Util.SetText(labNextCnt, Util.GetGuiText(string.Empty), true);
		}
		// Weekly rankings blank the count title and value, so only the border score remains.
		if (this._IsWeeklyRanking()) {
			Util.SetText(labTitle2, Util.GetGuiText(string.Empty), true);
			Util.SetText(labNextCnt, Util.GetGuiText(string.Empty), true);
			Util.SetSprite(spriteRank, "icon_claer", null);
		}
		UISprite rankSprite = Util.GetComponent<UISprite>(this.selfDisplay, "Sprite_RankIcon02", false);
		// Previous-result icons: ranks 1 to 3 pick from the event or weekly sprite set, and any
		// other value gets the clear icon.
		GuiRankingItemList.SetRankingSprite(rankSprite, this._lastEventRank, GuiRankingItemList.GetEventRankSpriteNames());
		rankSprite = Util.GetComponent<UISprite>(this.selfDisplay, "Sprite_RankIcon01", false);
		GuiRankingItemList.SetRankingSprite(rankSprite, this._lastWeeklyRank, GuiRankingItemList.GetWeeklyRankSpriteNames());
		// Starts at the top; the bar only moves again if nearRanking finds the player's row below.
		this.scrollBar.value = 0f;
		int myselfIndex = -1;
		float startScroll = 0f;
		if (!this._IsWeeklyRanking()) {
			if (this.eventTitle != null) {
				// Each offset is a resident float, with the second argument as its default (0, 410
				// and 640 for the three event headers).
				this.eventTitle.transform.localPosition = new Vector3(0f, Ixrelin.Field.Api.GetResidentFloat("RankingEventScrollOffset0", 0f), 0f);
			}
			if (this.selfDisplay != null) {
				this.selfDisplay.transform.localPosition = new Vector3(0f, Ixrelin.Field.Api.GetResidentFloat("RankingEventScrollOffset1", 410f), 0f);
			}
			if (this.scrollTitle != null) {
				this.scrollTitle.transform.localPosition = new Vector3(0f, Ixrelin.Field.Api.GetResidentFloat("RankingEventScrollOffset2", 640f), 0f);
			}
			float startPos = 0f;
			// Rows start below the headers only when all three header objects exist, otherwise at
			// 0. Each row sits 300 lower than the last: with the default 858, row 2 lands at 258.
			if (this.eventTitle != null && this.selfDisplay != null && this.scrollTitle != null) {
				startPos = Ixrelin.Field.Api.GetResidentFloat("RankingEventScrollOffset3", 858f);
			}
			for (int index = 0; index < this.m_ItemList.Count; index++) {
				GuiRankingItemList.Item item = (GuiRankingItemList.Item)base.GetItem(index);
				item.gameObject.transform.localPosition = new Vector3(0f, startPos - 300f * index, 0f);
				// If several rows match the current user, the last one wins.
				if (item._player.userId == Ixrelin.Db.Api.GetUserId()) {
					myselfIndex = index;
				}
			}
			startScroll = Ixrelin.Field.Api.GetResidentFloat("RankingEventItemStartViewOffset", -380f);
		} else {
			if (this.selfDisplay != null) {
				this.selfDisplay.transform.localPosition = new Vector3(0f, Ixrelin.Field.Api.GetResidentFloat("RankingWeeklyScrollOffset0", 290f), 0f);
			}
			if (this.scrollTitle != null) {
				this.scrollTitle.transform.localPosition = new Vector3(0f, Ixrelin.Field.Api.GetResidentFloat("RankingWeeklyScrollOffset1", 485f), 0f);
			}
			float startPos = 0f;
			// Weekly lists have no event title, so two headers decide the start, 703 by default.
			if (this.selfDisplay != null && this.scrollTitle != null) {
				startPos = Ixrelin.Field.Api.GetResidentFloat("RankingWeeklyScrollOffset2", 703f);
			}
			for (int index = 0; index < this.m_ItemList.Count; index++) {
				GuiRankingItemList.Item item = (GuiRankingItemList.Item)base.GetItem(index);
				item.gameObject.transform.localPosition = new Vector3(0f, startPos - 300f * index, 0f);
				if (item._player.userId == Ixrelin.Db.Api.GetUserId()) {
					myselfIndex = index;
				}
			}
			startScroll = Ixrelin.Field.Api.GetResidentFloat("RankingWeeklyItemStartViewOffset", -380f);
		}
		if (nearRanking && myselfIndex >= 0) {
			// startView is the content extent: with the default -380 and 10 rows it is 380 + 3000
			// = 3380. Scrolling happens only when this exceeds the panel clip height. For
			// myselfIndex 5 the target, two rows above the player, is 380 + 900 = 1280; with a
			// 1000-high panel the bar value is 1280 / 2380, about 0.54.
			float startView = 0f - (startScroll - 300f * this.m_ItemList.Count);
			float panelHeight = this.m_Panel.finalClipRegion.w;
			if (startView > panelHeight) {
				float scrollView = 0f - (startScroll - 300f * (myselfIndex - 2));
				this.scrollBar.value = scrollView / (startView - panelHeight);
			}
		}
	}

	/// <summary>
	/// rankIndex is 1-based, so spriteNames needs at least three entries. 0, negative values and
	/// values over 3 show icon_clear.
	/// </summary>
	public static void SetRankingSprite(UISprite sprite, int rankIndex, string[] spriteNames) {
		if (sprite != null) {
			if (rankIndex > 0 && rankIndex <= 3) {
				sprite.spriteName = spriteNames[rankIndex - 1];
			} else {
				sprite.spriteName = "icon_clear";
			}
		}
	}

	/// <summary>
	/// One ranking row, holding the outer player and the rank, score and battle count shown for it.
	/// </summary>
	public class Item : GuiBaseList.Item
	{
		private string _itemName = string.Empty;

		private int _itemCount;

		public DbManager.OuterPlayer _player;

		public int _rank;

		public int _score;

		public int _count;

		public GuiOuterPlayerInfo.GuiPlayerInfomation _info = new GuiOuterPlayerInfo.GuiPlayerInfomation();

		private List<GuiCardThumbnailList.CardDisplayItem> _cardItems = new List<GuiCardThumbnailList.CardDisplayItem>();

		private bool _eventRanking;

		public Item(string itemName, DbManager.OuterPlayer player, int rank, int score, int count, bool eventRanking) {
			this._itemName = itemName;
			this._player = player;
			this._rank = rank;
			this._score = score;
			this._count = count;
			this._eventRanking = eventRanking;
		}

		public string ItemName {
			get {
				return this._itemName;
			}
		}

		/// <summary>
		/// Rank, count and score go into _info before Create, and OuterPlayer is set after it,
		/// followed by one refresh. The resource type follows the eventRanking flag given to the
		/// constructor.
		/// </summary>
		public void Initialize() {
			GuiProduct progress = Util.GetProduct<GuiProduct>(this.gameObject);
			this._info.Rank = this._rank;
			this._info.BattleCount = this._count;
			this._info.Score = this._score;
			GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType resource = GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.WeeklyRanking;
			if (this._eventRanking) {
				resource = GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.EventRanking;
			}
			this._info.Create(resource, this.gameObject, null, 0);
			this._info.OuterPlayer = this._player;
			this._info.Update();
		}

		/// <summary>
		/// Refreshes the player info view on every list update.
		/// </summary>
		public override void OnUpdate() {
			this._info.Update();
		}
	}
}
