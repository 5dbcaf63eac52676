/*
 * Shows a one-page grid of card thumbnails taken from the cards assigned through SrcCards.
 * _BuildListInfo keeps a card only when IgnoreRareCheck is set or IsCheckRareCard passes, then
 * wraps the kept cards in a single ItemInfo page. That page gives each screen slot one card, or
 * null. Create adds one Item whose Setup instantiates a card-frame thumbnail per slot, and SetItem
 * binds each slot and hides rows after the first unless the list is multi-line. SrcCards must be
 * set before the list info is built.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Api = Ixrelin.Gui.Api;

public class GuiSellRareCardList : GuiPageList
{
	/// <summary>
	/// Status kinds passed to DeleteStatus right after CreateStatus on every thumbnail in Setup.
	/// </summary>
	public static readonly GuiCardThumbnailList.CardDisplayItem.StatusObj[] s_NeedTypes =
	{
		GuiCardThumbnailList.CardDisplayItem.StatusObj.Label_Num,
		GuiCardThumbnailList.CardDisplayItem.StatusObj.Warehouse,
	};
	
	public bool				IsMultiLine					{ get { return m_bIsbMultiLine; } }
	public bool				IgnoreRareCheck				{ get { return m_bIgnoreRareCheck; } set { m_bIgnoreRareCheck = value; } }
	public DbManager.CardInfo[]	SrcCards				{ set { m_SrcCards = value; } }
	
	DbManager.CardInfo[]		m_SrcCards				= null;
	/// <summary>
	/// Set only in _BuildListInfo, to true when more cards pass the filter than maxCol; it keeps
	/// its old value when none pass.
	/// </summary>
	bool						m_bIsbMultiLine			= false;
	bool						m_bIgnoreRareCheck		= false;
	List<DbManager.CardInfo> m_CardList = new List<DbManager.CardInfo>();

	public GuiSellRareCardList() : base()
	{

	}

	public class ItemInfo : GuiPageList.ItemInfo<GuiCardThumbnailList.ItemInfo>
	{
		public DbManager.CardInfo[] m_Cards = null;

		public ItemInfo( int idxPage, GuiPageList list, DbManager.CardInfo[] cards ) : base( idxPage, list )
		{
			m_Cards = cards;
			for( int f = 0; f < m_ItemInfoArray.Length; ++f )
			{
				// Card index is the page times maxScreen plus the slot, e.g. page 0, slot 3 gives
				// card 3; slots past the end of cards get a null card.
				int cnt = idxPage * list.maxScreen + f;
				DbManager.CardInfo card = ( cnt < cards.Length ) ? cards[ cnt ] : null;

				m_ItemInfoArray[ f ] = new GuiCardThumbnailList.ItemInfo();
				m_ItemInfoArray[ f ].SetCard( card );
			}
		}
	}

	public class Item : GuiPageList.Item<GuiCardThumbnailList.Item>
	{
		public Item() : base()
		{

		}

		public override void Setup( GameObject owner, GameObject go )
		{
			base.Setup( owner, go );

			//ラベル、アイコンつきのカードサムネイルで構成＝親でたくさんとりまきつつaddItem
			GameObject cardPrefab = Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardFrameThumbnail.ToString() );
			GuiPageList parentList = (GuiPageList)m_BaseList;
			for(int i = 0; i < m_Items.Length; i++)
			{
				GameObject card = Api.Instantiate( cardPrefab );
				GuiCardThumbnailList.Item newItem = new GuiCardThumbnailList.Item( i );
				Ixrelin.Effect.Util.SetParent( card, go, true );
			
				m_Items[i] = newItem;
				newItem.Create( owner, card );
				newItem.CardDisplayItem.CreateStatus();
				newItem.CardDisplayItem.DeleteStatus( s_NeedTypes );
				// Thumbnail positions come from the parent list's horizontal layout for slot i.
				card.transform.localPosition = parentList.GetChildPosHorizontal( i );
			}
			Util.SetActive( gameObject, false );
		}

		public override GameObject[] GetLongPressButtonObjects()
		{
			return null;
		}

		public override void SetItem( int idxList, GuiCycleList.ItemInfo itemInfo )
		{
			ItemInfo info = (ItemInfo) itemInfo;
			GuiSellRareCardList parentList = (GuiSellRareCardList)m_BaseList;

			base.SetItem( idxList, itemInfo );

			for( int f = 0; f < m_Items.Length; ++f )
			{
				GuiCardThumbnailList.ItemInfo itemInfoThis = info.m_ItemInfoArray[ f ];
				GuiCardThumbnailList.Item item = m_Items[ f ];
				int n = idxList * m_Items.Length + f;
				// Row of the slot, e.g. maxCol 5 and slot 7 gives row 1, so that thumbnail is
				// shown only when IsMultiLine is true.
				int line = f / parentList.maxCol;
				DbManager.CardInfo pCard = itemInfoThis.Card;

				item.SetItem( n, itemInfoThis );
				item.CardDisplayItem.SetStatusSimple( GuiSortCardWindow.SortKind.Rare, itemInfoThis.Sheet );
				// Empty slots with a null card are shown as not in the warehouse.
				item.CardDisplayItem.IsWarehouse = (pCard != null ) ? pCard.ware_house : false;
				if( 0 < line )
				{
					Util.SetActive( item.gameObject, parentList.IsMultiLine );
				}
			}
			Util.PlayAction( parentList.gameObject, Constants.Action.ShowLoop, 0.0f );
		}

		public override void ClearItem()
		{
			base.ClearItem();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			// Nothing is bound yet, so the child thumbnails are not updated.
			if( m_BaseItemInfo == null )
			{
				return;
			}
			ItemInfo info = (ItemInfo) m_BaseItemInfo;
			GuiSellRareCardList parentList = ( m_BaseList as GuiSellRareCardList );
			
			for( int i = 0; i < m_Items.Length; i++ )
			{
				GuiCardThumbnailList.Item item = m_Items[ i ];
				item.OnUpdate();
			}
		}
	}

	public override void Create( GameObject itemPrefab )
	{
		//自分のマスを格納する領域を確保する
		_SetUpComponents();
		// Cells are made square by copying the width into the height.
		m_Grid.cellHeight = m_Grid.cellWidth;

		base.Create( itemPrefab );
		//非同期で作るlistはいったんlistの作成を止める
		m_bCreateList = false;
		// Exactly one Item is added, which matches the single page built in _BuildListInfo.
		for( int f = 0; f < 1; ++f )
		{
			Item item = new Item();
			AddItem( item );
		}
		m_CenterOnChild.enabled = true;
		//無事つくったら作成スイッチをON!
		m_bCreateList = true;
	}

	protected override void _BuildListInfo()
	{
		DbManager.CardInfo[] cards = m_SrcCards;
		m_CardList.Clear();

		if( cards != null )
		{
			for( int f = 0; f < cards.Length; ++f )
			{
				// The condition reduces to the ignore flag or a passing rare check on the card's
				// record.
				if( m_bIgnoreRareCheck || ( !m_bIgnoreRareCheck && IsCheckRareCard( cards[ f ].getCard() ) ) )
				{
					m_CardList.Add( cards[ f ] );
				}
			}
		}

		// When no card passes, no page is added and m_bIsbMultiLine is left unchanged.
		if( m_CardList.Count == 0 )
		{
			return;
		}

		cards = m_CardList.ToArray();
		m_bIsbMultiLine = maxCol < cards.Length;

		// Only page 0 is built, so cards past the first maxScreen are never shown.
		for ( int f = 0; f < 1; ++f )
		{
			ItemInfo itemInfo = new ItemInfo( f, this, cards );
			m_ItemInfoList.Add( itemInfo );
		}
	}
	
	public static bool IsCheckRareCard( ItemSheet12.ItemRecord card )
	{
		// True when GetValueSbyte6 returns 3 or more.
		return 3 <= card.GetValueSbyte6();
	}
}
