/*
 * Lists the party quests of one quest level in cells of varying height. Set stores the quest list
 * and must run before the list is built, because _BuildListInfo adds nothing while that list is
 * null. Each ItemInfo precomputes image ids and its own height. _GetHeight sums the heights of
 * earlier entries to find where a row starts. Cells wrap a raid-battle scroll item, whose term
 * updates make a cell refill itself.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Gui;
using PartyQuest = Ixrelin.Party.PartyManager.PartyQuest;

public class GuiQuestList
	: GuiCycleList
{
	private const int CELL_HEIGHT	= 375;
	private const int DATE_HEIGHT	= 25;

	private int m_iLevel;
	private List<PartyQuest> m_QuestList;
	//--------------------------------
	#region GuiQuestList-Item
	//--------------------------------
	// item info
	//--------------------------------
	public class ItemInfo
		: GuiCycleList.ItemInfo
	{
		public PartyQuest m_Quest;
		public int [] m_ThumIds;
		public int  m_iHeight;

		//----
		public ItemInfo( PartyQuest quest )
		{
			m_Quest    = quest;

			// Reads summon_image at indexes 0 to summon_count - 1, so that array needs at least
			// summon_count entries.
			m_ThumIds   = new int[ quest.summon_count ];
			// Term quests are 25 taller: 375 + 25 = 400, otherwise 375.
			m_iHeight    = CELL_HEIGHT + ( quest.IsTermQuest() ? DATE_HEIGHT : 0 );
			for( int i = 0 ; i < quest.summon_count ; ++i ){
			    m_ThumIds[ i ]      = Util.GetImageStringToId( quest.summon_image[ i ] );
			}

		}
	}
	//--------------------------------
	// item
	//--------------------------------
	public class Item
		: GuiCycleList.Item
	{
		public GuiQuestReception.g_RaidBattleQuestScrollItem m_RaidBattleQuestScrollItem;

		private UILabel m_LabelButton;

		//----
		public override void Setup( GameObject owner , GameObject go )
		{
			base.Setup( owner , go );

			m_RaidBattleQuestScrollItem	= new GuiQuestReception.g_RaidBattleQuestScrollItem( gameObject );
			m_LabelButton    = Util.GetComponent<UILabel>( m_RaidBattleQuestScrollItem.m_ButtonObj , "Label" , false );

			Util.SetActive( gameObject , false );
		}

		public override void SetItem( int idxList , GuiCycleList.ItemInfo itemInfo )
		{
			GuiQuestList    parent	= m_BaseList as GuiQuestList;
			ItemInfo		data    = (ItemInfo)itemInfo;

			base.SetItem( idxList , itemInfo );

			m_RaidBattleQuestScrollItem.Set( data , null );

			bool isTermQuest    = data.m_Quest.IsEnableTerm();
			bool isNoticeTerm   = data.m_Quest.IsNoticeTerm();
			// Only quests whose term is enabled get an active button. The label key is
			// quest_rece_014 for those, quest_rece_111 for notice-term quests, and quest_rece_091
			// otherwise.
			bool isButtonEnable = isTermQuest;

			Util.SetText( m_LabelButton , Util.GetGuiText( isTermQuest ? "$quest_rece_014" : isNoticeTerm ? "$quest_rece_111" : "$quest_rece_091" ) );
			Util.SetButtonEnable( m_RaidBattleQuestScrollItem.m_Buttons , isButtonEnable );
		}

		//------------------------
		public override void ClearItem()
		{
			base.ClearItem();
			if (m_RaidBattleQuestScrollItem != null)
				m_RaidBattleQuestScrollItem.ClearBanner();
		}
		//------------------------
		public override void OnUpdate()
		{
			// The info is read before base.OnUpdate and used afterwards.
			ItemInfo data = m_BaseItemInfo as ItemInfo;

			base.OnUpdate();

			if( data == null ) return;

			m_RaidBattleQuestScrollItem.OnUpdate();

			// When the scroll item reports a term change, SetItem is re-run with the same data to
			// refresh the label and button state.
			if (m_RaidBattleQuestScrollItem.IsUpdateTerm)
				SetItem(Index, data);
		}

		public void ClearBanner()
		{
			if ( m_RaidBattleQuestScrollItem != null )
				m_RaidBattleQuestScrollItem.ClearBanner();
		}
	}
	#endregion	// GuiQuestList-Item
	//--------------------------------
	// GuiQuestList メソッド
	//--------------------------------
	public override float cellHeight
	{
		get
		{
			// Returns 400, the height of a term-quest row, which is the larger of the two per-row
			// heights.
			return CELL_HEIGHT + 25;
		}
	}
	//--------------------------------
	public override void Create( GameObject itemPrefab )
	{
		base.Create( itemPrefab );
		
		m_bSkipReposition = true;

		m_Panel.widgetsAreStatic = false;
		m_CenterOnChild.enabled = false;

		m_EnableScrollFromItemCount = false;
		m_fScrollViewOffsetX = 15.0f;
		m_CellOffsetY = 60f;

		
		for ( int i = 0 ; i < ( m_MaxRowScreen + 1 ) ; ++i ){
			Item obj = new Item();
			AddItem( obj );
			// The flag is cleared only while each button is set up and is left true afterwards,
			// whatever it was before Create.
			Util.s_IgnoreButtonDisableColor = false;
			_SetUpButton( obj.m_RaidBattleQuestScrollItem.m_ButtonObj , gameObject , CLICK_BUTTON_FUNC , string.Empty );
			Util.s_IgnoreButtonDisableColor = true;
		}
	}

	protected override void _BuildListInfo()
	{
		if( null == m_QuestList )	return;

		for ( int i = 0 ; i < m_QuestList.Count ; ++i ){
			ItemInfo item_info = new ItemInfo( m_QuestList[ i ] );
			m_ItemInfoList.Add( item_info );
		}
	}

	public void Set( int iLevel , List<PartyQuest> list )
	{
		m_iLevel	= iLevel;
		m_QuestList	= list;
	}

	public void ClearBanner()
	{
		for (int i = 0; i < m_ItemList.Count; ++i)
		{
			var item = m_ItemList[i] as Item;

			item.ClearBanner();
		}
	}

	protected override int _GetHeight( int idx )
	{
		int height = 0;
		// Sums the heights of the entries before idx. For heights 375, 400, 375, idx 2 gives 775,
		// and any idx past the end gives the full total.
		for ( int i = 0 ; i < m_ItemInfoList.Count ; ++i  ){
			var item_info = (ItemInfo)m_ItemInfoList[ i ];
			if( idx == i )  break;
			height += item_info.m_iHeight;
		}
		return height;
	}
}
