/*
 * Shows the job card folder as pages of card thumbnails. _BuildListInfo splits the folder into
 * pages of maxScreen slots each; slots past the end of the folder or for cards with local_index -1
 * stay empty. Each page Item creates one thumbnail per slot in Setup and fills them in SetItem,
 * marking the card equal to CurrentCard and flagging new cards. While pages scroll, OnUpdate
 * gathers new-flagged cards that become visible into VisibleCardList, and ClearNewFlag later
 * clears the flag only on those cards and refreshes the main menu badge.
 */
using UnityEngine;
using System.Collections.Generic;

using Ixrelin.Gui;
using Ixrelin.Db;
using Ixrelin.Effect;
using System;
using Ixrelin.Battle;

using Util = Ixrelin.Gui.Util;
using JobCardInfo = Ixrelin.Db.DbManager.JobCardInfo;

public class GuiJobCardList : GuiPageList
{
	public class ItemInfo : GuiPageList.ItemInfo<GuiCardThumbnailList.ItemInfo>
	{
		public bool											m_IsVisible;

		public ItemInfo( int idxPage, GuiPageList list, List<JobCardInfo> cardList )
		:base (idxPage, list)
		{
			for( int i = 0; i < m_ItemInfoArray.Length; i++ )
			{
				int idxCard;
				JobCardInfo card;
				// Global card index for this slot, e.g. with maxScreen 12, page 2 slot 3 reads
				// card 27; slots past the end of cardList get a null card.
				idxCard = idxPage * list.maxScreen + i;
				if( idxCard < cardList.Count )
				{
					card = cardList[ idxCard ];
				}
				else
				{
					card = null;
				}
				
				m_ItemInfoArray[i] = new GuiCardThumbnailList.ItemInfo();
				m_ItemInfoArray[i].SetJobCard( card );
			}
		}
	}
	
	public class Item : GuiPageList.Item<GuiCardThumbnailList.Item>
	{
		public Item(){}

		public override void Setup( GameObject owner, GameObject go )
		{
			base.Setup( owner, go );
			// One thumbnail prefab is instantiated per slot, parented to the page and placed at
			// the list's slot position.
			GameObject resource = Ixrelin.Gui.Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardFrameThumbnail.ToString() );
			GuiPageList list = (GuiPageList)m_BaseList;
			for( int i = 0 ; i < m_Items.Length ; ++i )
			{
				GameObject obj = Ixrelin.Gui.Api.Instantiate( resource ) ;
				GuiCardThumbnailList.Item item = new GuiCardThumbnailList.Item(i);
				Ixrelin.Effect.Util.SetParent( obj, go, true );
				m_Items[ i ] = item;
				item.Create( owner, obj );
				item.CardDisplayItem.CreateStatus ();
				item.CardDisplayItem.CreatePointUp();
				item.CardDisplayItem.CreateNewMark();

				// Every thumbnail is given status, point-up and new-mark parts, and then
				// DeleteStatus is called with s_NeedTypes.
				item.CardDisplayItem.DeleteStatus( s_NeedTypes );
				obj.transform.localPosition = list.GetChildPos(i);
			}
			// The page stays hidden until the list assigns it data.
			Util.SetActive( this.gameObject, false );
		}

		public override GameObject[] GetLongPressButtonObjects()
		{
			List< GameObject > list = new List< GameObject >();

			ItemInfo itemInfo = (ItemInfo)m_BaseItemInfo;
			if( itemInfo != null )
			{
				for( int i = 0 ; i < m_Items.Length ; i++ )
				{
					GuiCardThumbnailList.ItemInfo cardInfo = itemInfo.m_ItemInfoArray[ i ];
					// Only slots holding a card return their frame, so empty slots do not react to
					// a long press.
					if( m_Items[i] != null && cardInfo.JobCard != null )
					{
						list.Add( m_Items[ i ].CardDisplayItem.Frame.gameObject );
					}
				}
			}
			return list.ToArray();
		}

		public override void SetItem( int idxList, GuiCycleList.ItemInfo itemInfo )
		{
			ItemInfo cardInfo = ( ItemInfo )itemInfo;
			GuiJobCardList parent = ( GuiJobCardList )m_BaseList;
			int maxCounter = Ixrelin.Db.Api.GetTotalJobCardShowCount();

			base.SetItem( idxList, itemInfo );

			for ( int i = 0 ; i < m_Items.Length ; i++ )
			{
				GuiCardThumbnailList.ItemInfo rowCard = cardInfo.m_ItemInfoArray[ i ];
				GuiCardThumbnailList.Item item = m_Items[ i ];
                // Position of this slot across all pages, compared with the total show count
                // below.
                int idx = idxList * m_Items.Length + i;
				
				item.SetItem( idx, rowCard );
				// Point-up marks the slot whose card is the list's CurrentCard; empty slots never
				// get it.
				item.CardDisplayItem.IsPointUp = ( parent.CurrentCard != null && rowCard.JobCard != null && parent.CurrentCard == rowCard.JobCard ) ? true : false;
				item.CardDisplayItem.IsNew = rowCard.JobCard != null ? rowCard.JobCard.new_flag : false;
				item.CardDisplayItem.SetStatus( GuiCardThumbnailList.StatusType.Max, rowCard, GuiSortCardWindow.SortKind.Rare );				
				// describleのみの場合はDisplayCardList()を通らないためここで追加
				if( rowCard.JobCard == null && idx < maxCounter )
				{
					item.CardDisplayItem.SetQuestion(true);
				}
			}
		}
		public override void ClearItem () {
			// Clears each thumbnail's display without calling the base ClearItem.
			for( int i = 0; i < m_Items.Length; i++ )
			{
				m_Items[ i ].CardDisplayItem.Clear();
			}
		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();

			if( m_BaseItemInfo == null )
			{
				return;
			}

			ItemInfo itemInfo = (ItemInfo)m_BaseItemInfo;
			GuiJobCardList list = m_BaseList as GuiJobCardList;
			for( int i = 0 ; i < m_Items.Length ; i++ )
			{
				GuiCardThumbnailList.Item item = m_Items[ i ];
				GuiCardThumbnailList.ItemInfo cardInfo = itemInfo.m_ItemInfoArray[ i ];
				
				item.OnUpdate();

				if( cardInfo.JobCard == null )
				{
					continue;
				}
				// A new-flagged card is added once, and only after its frame is visible in the
				// panel, so ClearNewFlag only clears cards the player has scrolled to.
				if( list != null && cardInfo.JobCard.new_flag == true && !list.VisibleCardList.Contains( cardInfo.JobCard ) && list.panel.IsVisible( item.CardDisplayItem.Frame ) )
				{
					list.VisibleCardList.Add( cardInfo.JobCard );
				}
			}
		}
	}
	
    #region メンバ変数
	public static readonly GuiCardThumbnailList.CardDisplayItem.StatusObj[]	s_NeedTypes = 
		new GuiCardThumbnailList.CardDisplayItem.StatusObj[]
	{
		GuiCardThumbnailList.CardDisplayItem.StatusObj.JobSeat,
	};

    private JobCardInfo							m_CurrentCard;
    private List<JobCardInfo>                   m_CardList = new List<JobCardInfo>();
    private List<JobCardInfo>                   m_VisibleCardList = new List<JobCardInfo>();
	#endregion
    #region プロパティ

    public List<JobCardInfo> VisibleCardList
    {
        get
        {
            return m_VisibleCardList;
        }
    }

    public JobCardInfo CurrentCard
    {
        get
        {
            return m_CurrentCard;
        }
        set
        {
            m_CurrentCard = value;
        }
    }
	#endregion


	#region 関数
	public override void Create( GameObject itemPrefab )
	{
		base.Create(itemPrefab);
		// Held false while the page items are added and set to true once creation is done.
		m_bCreateList = false;

		//リストがループしている場合はm_MaxColScreen+1だけ生成します
		int remain = 1;

		for( int idxColScreen=0 ; idxColScreen < m_MaxColScreen + remain ; ++idxColScreen ){
			Item item = new Item();
			AddItem( item );
		}

		if( m_ListIconParentObj != null )
		{
			// Moves the page indicator parent 70 units down.
			m_ListIconParentObj.transform.localPosition -= new Vector3( 0.0f, 70.0f, 0.0f );
		}
		
		
		m_CenterOnChild.enabled = true;

		m_bCreateList = true;


		return;
	}

	protected override void _BuildListInfo()
	{
		List<JobCardInfo> allList = Ixrelin.Db.Api.GetShowJobCardFolder();
		for( int i = 0; i < allList.Count; i++ )
		{
			JobCardInfo card = allList[ i ];
			// local_index -1 is stored as a null entry, so it becomes an empty slot but still
			// takes its place in the paging.
			if( card.local_index == -1 )
			{
				card = null;
			}
			m_CardList.Add( card );
		}
		
		int	pageCount = _CalcPageCount( m_CardList.Count );
		for( int idxPage = 0 ; idxPage < pageCount ; idxPage++ )
		{
			ItemInfo itemInfo = new ItemInfo( idxPage, this, m_CardList );
			m_ItemInfoList.Add( itemInfo );
		}

		// Cleared once the pages are built, since each page has already copied its cards into its
		// thumbnail infos.
		m_CardList.Clear();
	}
	
	
	public void SetCurrent( JobCardInfo card )
	{
		// The card is stored even if no page contains it; a null card only clears the selection.
		m_CurrentCard = card;
		if( card == null )
		{
			return;
		}
		for( int i = 0; i < m_ItemInfoList.Count; i++ )
		{
			ItemInfo itemInfo = ( ItemInfo )m_ItemInfoList[ i ];
			for( int j = 0; j < itemInfo.m_ItemInfoArray.Length; j++ )
			{
				if( card != null && itemInfo.m_ItemInfoArray[ j ].JobCard != null
				   && card == itemInfo.m_ItemInfoArray[ j ].JobCard )
				{
					// Jumps to the first page holding the card; the search stops at the first
					// match.
					SetActiveIndex( i );
					return;
				}
			}
		}
	}

	/// <summary>
	/// すべてのnew_flagを解除する
	/// </summary>
	public void ClearNewFlag()
	{
		// Only cards gathered in VisibleCardList lose their new flag; new cards the player never
		// scrolled to keep it.
		for( int i = 0 ; i < m_VisibleCardList.Count ; i++ )
		{
			JobCardInfo card = m_VisibleCardList[ i ];
			if( card != null )
			{
				card.new_flag = false;
			}
		}
		GuiManager.Instance.MainMenuUpdateTabBadge();
	}
	
	/// <summary>
	/// カードリストの選択中のアイテムを返す
	/// </summary>
	public GuiCardThumbnailList.Item GetSelectItem()
	{
		GuiCardThumbnailList.Item item = GetSelectItem<GuiCardThumbnailList.Item>();
		return item;
	}
    #endregion
}
