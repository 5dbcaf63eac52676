/*
 * Lists quest levels, one row per level that has at least one quest. _BuildListInfo walks the
 * party quest packs, and a pack's position plus one becomes its level. SetItem counts the quests
 * shown and the ones cleared, looks up the title sprite and campaign id in TextSheet2, and fills
 * the labels. While a campaign id is set, OnUpdate keeps the row's bonus display updated.
 * GetIndexFromQuestLevel maps a level back to its row.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.DataSheet;
using PartyQuest = Ixrelin.Party.PartyManager.PartyQuest;
using PartyQuestPack = Ixrelin.Party.PartyManager.PartyQuestPack;

public class GuiQuestLvList
	: GuiCycleList
{
	//--------------------------------
	// item info
	//--------------------------------
	public class ItemInfo
		: GuiCycleList.ItemInfo
	{
		public int m_iLevel;
		public List<PartyQuest> m_QuestList;

		//----
		public ItemInfo( int iLevel , List<PartyQuest> list )
		{
			m_iLevel		= iLevel;
			m_QuestList	= list;
		}
	}
	//--------------------------------
	// item
	//--------------------------------
	public class Item
		: GuiCycleList.Item
	{
		private UISprite m_Icon_Title;
		private UILabel m_Label_Title;
		private UILabel m_Label_Clear;
		public GameObject m_ButtonObj;

		private GuiSelectBattle.BonusContainer _bonusContainer;
		private GuiProduct _product;

		/// <summary>
		/// Filled in SetItem from the matching TextSheet2 record. A non-empty _campaignId is what
		/// turns on the bonus update in OnUpdate.
		/// </summary>
		private string _titleSpriteName = string.Empty;
		private string _campaignId = string.Empty;

		//----
		public override void Setup( GameObject owner , GameObject go )
		{
			base.Setup( owner , go );


			m_Icon_Title			= Util.GetComponent<UISprite>( gameObject, "Icon_Title" , true );
			Util.SetAtlas(m_Icon_Title, GuiManager.Instance.GetAtlas(GuiManager.AtlasResource.RaidBattleAtlas));
			m_Label_Title			= Util.GetComponent<UILabel>( gameObject , "Label_Title" , true );
			m_Label_Clear			= Util.GetComponent<UILabel>( gameObject , "Label_Clear" , true );

			Util.SetText( Util.GetComponent<UILabel>( gameObject , "Label_SeedBonus" ) );
			Util.SetSprite( Util.GetComponent<UISprite>( gameObject , "Icon_Seed" ) , "icon_claer" );

			m_ButtonObj				= Util.FindAllChildrenGameObject( gameObject , "Button" , false );

			Util.SetActive( gameObject , false );

			// The bonus container is keyed by the cell object's name and drawn at offset (90,
			// -100) inside the cell.
			_bonusContainer = new GuiSelectBattle.BonusContainer(gameObject.name);
			_bonusContainer.rootObject = gameObject;
			_bonusContainer.displayOffset = new Vector3(90f, -100f, 0f);
			_product = Util.GetProduct<GuiProduct>(owner);
		}

		public override void SetItem( int idxList , GuiCycleList.ItemInfo itemInfo )
		{
			var data = (ItemInfo)itemInfo;

			base.SetItem( idxList , itemInfo );

			int iLevel = data.m_iLevel;


			int iClearCnt   = 0;
			int iAllCnt     = 0;

			// Quests under notice are left out of both counts. For example, 5 quests with one
			// under notice and 2 cleared show 2/4.
			if( data.m_QuestList != null ){
				for( int i = 0 ; i < data.m_QuestList.Count ; ++i ){
					PartyQuest q	= data.m_QuestList[ i ];
					if ( q.IsNoticeTerm() ) continue;	// 告知受注中は表示しない場合。

					++iAllCnt;

					if( q.clear	)	++iClearCnt;
				}
			}

			// The first record whose line count equals the level supplies the sprite name and
			// campaign id.
			foreach (TextSheet2.TextRecord info in TextSheet2.GetRecords())
			{
				if (info.GetLineCount() == iLevel)
				{
					_titleSpriteName = info.GetNote();
					_campaignId = info.GetLabel();
					break;
				}
			}

			Util.SetSprite(m_Icon_Title, _titleSpriteName);
			Util.SetText( m_Label_Title , Util.GetQuestLevelStr( iLevel , false) );
			Util.SetText( m_Label_Clear , Util.GetGuiText( string.Format( "{0} {1}/{2}" , Util.GetGuiText( "$quest_rece_013" ).GetDisplayText() , iClearCnt , iAllCnt ) ) );
		}

		//------------------------
		public override void ClearItem()
		{
			// The bonus display is hidden before the base clear, so a reused cell does not keep
			// the previous row's bonus.
			_bonusContainer.Hide();
			base.ClearItem();
		}
		//------------------------
		public override void OnUpdate()
		{
			var data = m_BaseItemInfo as ItemInfo;
			// Bonus updates run only while the cell is visible in the hierarchy.
			if (!string.IsNullOrEmpty(_campaignId) && gameObject.activeInHierarchy)
				_bonusContainer.Update(_product, _campaignId, false);
			base.OnUpdate();
		}
	}
	//--------------------------------
	// GuiQuestLvList メソッド
	//--------------------------------
	public override float cellHeight
	{
		get
		{
			return 200;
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
		// Half of the 200 row height, i.e. 100.
		m_CellOffsetY = cellHeight / 2f;

		
		for ( int i = 0 ; i < ( m_MaxRowScreen + 1 ) ; ++i ){
			Item obj = new Item();
			AddItem( obj );
			_SetUpButton( obj.m_ButtonObj , gameObject , CLICK_BUTTON_FUNC , "$quest_rece_014" );
		}

	}
	//--------------------------------
	protected override void _BuildListInfo()
	{
		PartyQuestPack  pack    = Ixrelin.Party.Api.GetPartyQuestPack();
		// Empty packs make no row. For example, if pack 0 is empty and pack 1 has quests, the
		// first row is level 2, so row index and level differ.
		for ( int i = 0 ; i < pack.questPacks.Length ; ++i ){
			List<PartyQuest> list   = pack.questPacks[ i ];
			if( null == list || list.Count == 0 ) continue;

			ItemInfo item_info = new ItemInfo( i + 1 , list );
			m_ItemInfoList.Add( item_info );
		}
	}

	//--------------------------------
	public int GetIndexFromQuestLevel( int iLevel )
	{
		// Linear search that returns -1 when no row has the level.
		for( int i = 0 ; i < m_ItemInfoList.Count ; ++i ){
			var item_info = (ItemInfo)m_ItemInfoList[ i ];
			if ( item_info.m_iLevel == iLevel ) return i;
		}
		return -1;
	}
}
