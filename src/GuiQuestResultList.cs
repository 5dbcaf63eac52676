/*
 * Shows a list of saved party headers, one row per entry with a quest banner, party members and a
 * comment. Set stores the array, and _BuildListInfo turns each non-null entry into an ItemInfo.
 * Each ItemInfo's height depends on whether its quest is a term quest, and _GetHeight sums those
 * heights to place rows. Create builds a fixed pool of Item rows, which SetItem refills with one
 * entry's data at a time. Tapping a role slot maps the pressed row back to its ItemInfo and passes
 * it to m_OnClickRole.
 */
using UnityEngine;

using Ixrelin.Gui;

public class GuiQuestResultList : GuiCycleList
{
	//--------------------------------------------------------------------------------------------------
	//						使用する定数
	//--------------------------------------------------------------------------------------------------
	#region 定数
	private const int CELL_HEIGHT = 680;		//	セルの高さ.
	private const int DATE_HEIGHT = 50;			//	期間クエストの場合の高さ.
	#endregion

	/// <summary>
	/// Source data. While it is null (before Set), _BuildListInfo adds nothing.
	/// </summary>
	private Ixrelin.Party.PartyHeaderSaveData[] m_phsds;

	/// <summary>
	/// Called with the tapped row's info and a role slot index from 0 to 3. If it is left null,
	/// taps are ignored.
	/// </summary>
	public OnClickRoleDelegate	m_OnClickRole;		//	ロールをタップした時.

	//	ロールをタップした時に呼ばれる関数.
	public delegate void OnClickRoleDelegate(ItemInfo info, int idxRole);

	/// <summary>
	/// Per-entry data, built once for each non-null save entry and kept in m_ItemInfoList.
	/// </summary>
	public class ItemInfo : GuiCycleList.ItemInfo
	{
		public Ixrelin.Party.PartyHeaderSaveData	m_PartyHeaderSaveData;
		public int		m_iHeight;
		//--------------------------------------------------------------------------------------------------
		//						パブリックメソッド
		//--------------------------------------------------------------------------------------------------
		#region パブリックメソッド
		//! コンストラクタ.
		public ItemInfo(Ixrelin.Party.PartyHeaderSaveData data)
		{
			Ixrelin.Party.PartyManager.PartyQuest quest = Ixrelin.Party.Api.GetPartyQuest( data.battle_id );
			m_PartyHeaderSaveData = data;
			// Term quests get extra room for their date. A normal quest is 680 high, and a term
			// quest is 680 + 50 = 730.
			m_iHeight = CELL_HEIGHT + (quest.IsTermQuest() ? DATE_HEIGHT : 0);
		}
		#endregion
	}
	/// <summary>
	/// One reusable row view. Setup wires it to the prefab layout once, and SetItem refills it for
	/// whichever entry it shows.
	/// </summary>
	public class Item : GuiCycleList.Item
	{
		//--------------------------------------------------------------------------------------------------
		//						フィールド
		//--------------------------------------------------------------------------------------------------
		#region フィールド
		private GuiProduct			m_LayoutProduct;		//	パーツ全体の管理クラス.
		private UILabel				m_LabelStamina;			//	消費APの表示文字列.
		private UILabel				m_LabelBattle;			//	バトル開始ボタン部分の文字列.

		private UILabel				m_Label_Clear;			//	クリア回数の表示文字列.

		private GuiQuestList.ItemInfo	m_QuestItemInfo;																//!< クエスト一覧情報

		public GameObject			m_ButtonObj;											//!< ボタンオブジェクト

		public GuiQuestReception.g_RaidBattleQuestScrollItem		m_RaidBattleQuestScrollItem; 	//!< レイドバトルクエストスクロールアイテムUI
		public GuiQuestReception.g_RaidBattleQuestCardDeckBase		m_RaidBattleQuestCardDeckBase;  //!< レイドバトルクエストカードデッキベースUI
        public GuiQuestReception.g_RaidBattleQuestComment			m_RaidBattleQuestComment;		//!< レイドバトルクエストコメントUI
		#endregion

		#region メソッド
		//--------------------------------------------------------------------------------------------------
		//						パブリックメソッド
		//--------------------------------------------------------------------------------------------------
		#region パブリックメソッド
		//! 初期化.
		public override void Setup(GameObject owner, GameObject go)
		{
			base.Setup(owner, go);
			// The three sub-views are built from layout controls that this GuiProduct looks up by
			// the names "Base", "Member" and "Comment".
			GuiProduct lo = go.AddComponent<GuiProduct>();
			m_LayoutProduct = lo;

			// クエストスクロールアイテム
			go = lo.GetLayoutControl("Base");
			m_RaidBattleQuestScrollItem = new GuiQuestReception.g_RaidBattleQuestScrollItem(go);

			//						ボタンを初期化.
			m_ButtonObj = m_RaidBattleQuestScrollItem.m_ButtonObj;

			// パーティ情報
			go = lo.GetLayoutControl("Member");
			// The deck view gets the owning list, m_BaseList, and its title label is switched off
			// right after.
			m_RaidBattleQuestCardDeckBase = new GuiQuestReception.g_RaidBattleQuestCardDeckBase(m_BaseList, go, false, true, true);
			Ixrelin.Gui.Util.SetEnable(m_RaidBattleQuestCardDeckBase.m_Label_Title, false);
			// コメント情報.
			go = lo.GetLayoutControl("Comment");
			m_RaidBattleQuestComment = new GuiQuestReception.g_RaidBattleQuestComment(go);

			// Rows start inactive once setup is done.
			Ixrelin.Gui.Util.SetActive(gameObject, false);
		}

		//!	アイテムを設定.
		public override void SetItem(int idxList, GuiCycleList.ItemInfo itemInfo)
		{
			GuiQuestResultList list = m_BaseList as GuiQuestResultList;
			GuiQuestResultList.ItemInfo info = (GuiQuestResultList.ItemInfo)itemInfo;

			base.SetItem(idxList, itemInfo);

			//	PHSDが含むバトルIDから、歯車情報(PartyQuest)を引いて, QuestItemInfo を新規作成.
			m_QuestItemInfo = new GuiQuestList.ItemInfo( Ixrelin.Party.Api.GetPartyQuest( info.m_PartyHeaderSaveData.battle_id ) );

			m_RaidBattleQuestScrollItem.Set( m_QuestItemInfo, info.m_PartyHeaderSaveData );
			m_RaidBattleQuestCardDeckBase.Set(info.m_PartyHeaderSaveData, false);
            m_RaidBattleQuestCardDeckBase.SetUpSelectRole(true, info.m_PartyHeaderSaveData);

			m_RaidBattleQuestComment.Set(info.m_PartyHeaderSaveData.party_comment);
		}

		//! アイテムを消去.
		public override void ClearItem()
		{
			base.ClearItem();
			// Clearing a row also clears its banner.
			ClearBanner();
		}

		//! 更新処理.
		public override void OnUpdate()
		{
			// Info is read before base.OnUpdate. Rows without an ItemInfo of this type skip the
			// sub-view updates.
			GuiQuestResultList.ItemInfo info = m_BaseItemInfo as GuiQuestResultList.ItemInfo;
			base.OnUpdate();
			if( info == null ){
				return;
			}

			m_RaidBattleQuestScrollItem.OnUpdate();
			m_RaidBattleQuestCardDeckBase.OnUpdate();
		}

		//	バナーを消す.
		public void ClearBanner()
		{
			// The null check covers rows whose Setup has not run yet.
			if( m_RaidBattleQuestScrollItem != null )
				m_RaidBattleQuestScrollItem.ClearBanner();
		}
		#endregion
		#endregion
	}

	//	パブリックメソッド.
	#region パブリックメソッド
	//	セルの高さ.
	public override float cellHeight
	{
		// Always the base height. The per-row height that includes DATE_HEIGHT comes from
		// _GetHeight.
		get { return CELL_HEIGHT; }
	}

	//	初期化処理.
	public override void Create( GameObject itemPrefab)
	{
		base.Create(itemPrefab);

		//	リストのスクロールを止める.
		m_bSkipReposition = true;
		// Widgets stay non-static, centering on a child is off, and scrolling is not gated on the
		// item count.
		m_Panel.widgetsAreStatic = false;
		m_CenterOnChild.enabled = false;
		m_EnableScrollFromItemCount = false;

		//	表示開始位置をあげる.
		m_CellOffsetY = 220;

		//	必要なリストアイテムを追加
		for (int i = 0; i < m_MaxRowScreen + 1; i++)
		{
			//	アイテムを追加.
			Item item = new Item();
			// One more row than m_MaxRowScreen is created, and these Item objects are reused for
			// all entries however many there are.
			AddItem( item );

			//	ボタンを設定.
			_SetUpButton( item.m_ButtonObj, gameObject, CLICK_BUTTON_FUNC, "$quest_rece_014", "Button" );
		}
	}

	//	必要な情報をリストに設定する.
	protected override void _BuildListInfo()
	{
		//	データが設定されていないなら.
		if( m_phsds == null )
			return ;

		//	PHSDの分だけ作成.
		for (int i = 0; i < m_phsds.Length; i++)
        {
            // Null entries are skipped, so list indices can be lower than array indices. For [a,
            // null, b], b becomes info 1.
            if(m_phsds[i] == null)
                continue;
			ItemInfo info = new ItemInfo(m_phsds[i]);
			m_ItemInfoList.Add( info );
		}
	}

	protected override int _GetHeight(int idx)
	{
		// Returns row idx's offset as the sum of the heights of all earlier rows. Heights 680,
		// 730, 680 give 0 for idx 0, 680 for idx 1 and 1410 for idx 2. An idx at or past Count
		// gives the total of all rows.
		int		sum = 0;

		for( int i = 0; i < m_ItemInfoList.Count; i++ ){
			ItemInfo info = (ItemInfo)m_ItemInfoList[i];
			if( idx == i ){
				break;
			}
			sum += info.m_iHeight;
		}

		return sum;
	}

	//	データを設定.
	public void Set( Ixrelin.Party.PartyHeaderSaveData[] phsds)
	{
		// Only stores the reference. Rows come from it the next time _BuildListInfo runs.
		m_phsds = phsds;
	}

	//	バナーを消す.
	public void ClearBanner()
	{
		// Clears the banner of every pooled row, shown or not.
		for( int i=0; i < m_ItemList.Count; i++) {
			GuiQuestResultList.Item item = m_ItemList[i] as GuiQuestResultList.Item;
			item.ClearBanner();
		}
	}
	#endregion

	//--------------------------------------------------------------------------------------------------
	//						プライベートメソッド
	//--------------------------------------------------------------------------------------------------
	//	ロールをタップしたとき.
	void __OnClickPartyMember_0 () { __OnClickPartyMember(0); }
	void __OnClickPartyMember_1 () { __OnClickPartyMember(1); }
	void __OnClickPartyMember_2 () { __OnClickPartyMember(2); }
	void __OnClickPartyMember_3 () { __OnClickPartyMember(3); }
	/// <summary>
	/// Shared handler for the four slot entry points, each of which passes its fixed slot index.
	/// </summary>
	void __OnClickPartyMember (int idx)
	{
		// The message text is built only on TTY. Otherwise an empty string is logged.
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "GuiQuestResultList.__OnClickPartyMember() idx: "+ idx : "" );
		// Finds the row that owns the pressed button. IndexOf gives the row's position in the item
		// pool, while item.Index gives the entry it currently shows, so the info lookup uses
		// item.Index.
		GameObject go = _GetListObjectFromButton(UICamera.currentTouch.pressed);
		int idxItem = IndexOf(go);
		GuiQuestResultList.Item item = (GuiQuestResultList.Item)m_ItemList[idxItem];
		GuiQuestResultList.ItemInfo info = (GuiQuestResultList.ItemInfo)m_ItemInfoList[item.Index];

		//	登録されている関数があれば.
		if( m_OnClickRole != null )
			m_OnClickRole(info, idx);
	}
}
