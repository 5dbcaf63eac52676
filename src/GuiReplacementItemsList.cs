/*
 * Shows consumable or exchangeable mail items in a recycling list. Create makes one more Item row
 * than m_MaxRowScreen, and SetItem rebinds those rows to entries. _BuildListInfo takes the consume
 * or exchange list from the Db Api and gives each entry a height: 150 for Consume, 70 for
 * Exchange, plus 40 for timed items. _GetHeight adds these heights up to position each entry. Each
 * frame, a row with a date label refreshes its deadline text through TimeLimitInfo, which rebuilds
 * the text only when the shown unit value changes. Set kind before Create, because both cellHeight
 * and the list source depend on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.Db;
using Api = Ixrelin.Db.Api;

public class GuiReplacementItemsList : GuiCycleList
{
	public enum Kind
	{
		Consume = 0,
		Exchange,
		Max,
	}

	private List<DbManager.MailItem> m_MailList;
	private Kind m_Kind;

	override public float cellHeight
	{
		get
		{
			if( m_Kind == Kind.Consume )
			{
				return 150;
			}
			return 70;
		}
	}

	public Kind kind
	{
		get { return m_Kind; }
		set { m_Kind = value; }
	}

	override public void Create( GameObject itemPrefab )
	{
		base.Create( itemPrefab );

		m_bSkipReposition = true;
		m_Panel.widgetsAreStatic = false;
		m_CenterOnChild.enabled = false;
		m_EnableScrollFromItemCount = false;

		if( m_Kind == Kind.Consume )
		{
			// Consume rows are offset by half a cell (75). Exchange rows use no offset.
			m_CellOffsetY = cellHeight / 2f;
		}
		else
		{
			m_CellOffsetY = 0f;
		}

		// The Items created here are the only ones, one more than m_MaxRowScreen. SetItem later
		// rebinds them to list entries.
		for( int i = 0; i < m_MaxRowScreen + 1; i++ )
		{
			Item item = new Item();
			AddItem( item );
		}
	}

	override protected void _BuildListInfo()
	{
		m_MailList = (m_Kind == Kind.Consume) ? Api.GetConsumeItemList() : Api.GetExchangeItemList();
		for( int i = 0; i < m_MailList.Count; i++ )
		{
			// Each entry starts from cellHeight rounded up. ItemInfo then adds the timed-item
			// extra.
			ItemInfo info = new ItemInfo( m_MailList[i], Mathf.CeilToInt(cellHeight) );
			m_ItemInfoList.Add( info );
		}
	}

	override protected int _GetHeight( int idx )
	{
		int iHeight = 0;
		// Returns the summed height of all entries before idx. For example, with Exchange entries
		// of 70 (untimed) and 110 (timed), idx 2 gives 180 and idx 0 gives 0. An idx at or past
		// the end returns the total.
		for( int i = 0; i < m_ItemInfoList.Count; i++ )
		{
			ItemInfo info = (ItemInfo)m_ItemInfoList[i];
			if( idx == i )
			{
				break;
			}
			iHeight += info.m_iHeight;
		}
		return iHeight;
	}


	/// <summary>
	/// Formats the time remaining until a receive time and caches the last shown value for each
	/// unit.
	/// </summary>
	public class TimeLimitInfo
	{
		ulong m_receiveTime;
		string m_Str;
		bool m_bIsTimeOver;
		long m_TotalSeconds = -1;
		int m_iDays = -1;
		int m_iHours = -1;
		int m_iMinutes = -1;
		int m_iSeconds = -1;

		public bool IsTimeOver { get { return m_bIsTimeOver; } }

		/// <summary>
		/// Resetting every cache to -1 makes the next GetText rebuild the text, even for a time
		/// equal to the previous one.
		/// </summary>
		public void Set(ulong receiveTime)
		{
			m_receiveTime = receiveTime;

			m_TotalSeconds = -1;
			m_iDays	= -1;
			m_iHours	= -1;
			m_iMinutes= -1;
			m_iSeconds= -1;
			m_bIsTimeOver = false;
		}

		public GuiText	GetText(string strLimit = null)
		{
			// A time of 0 or ulong.MaxValue means there is no deadline, so the text is empty.
			if( (m_receiveTime	== 0)
			||	(m_receiveTime == ulong.MaxValue)
			)
			{
				// 最大値.
				m_Str = string.Empty;
				return Util.GetGuiText(m_Str);
			}

			DateTime nowTime		= Api.GetUTCDate();
			DateTime resoucetime	= Api.GetAppUTCTimeFromTime(m_receiveTime);
			TimeSpan result = resoucetime-nowTime;

			m_bIsTimeOver = false;
			if( resoucetime <= nowTime )
			{
				m_Str = "$quest_rece_091";	// あと0日
				m_bIsTimeOver = true;
			}
			else if( m_TotalSeconds != (long)result.TotalSeconds )
			{
				// Everything below runs only when the whole number of seconds left has changed
				// since the last call.
				int iOut = 0;
				bool bFlag = false;
				m_TotalSeconds = (long)result.TotalSeconds;

				// Only the largest nonzero unit is shown. For example, 1 day 5 hours gives days =
				// 1 with the singular key, and 0 days 3 hours 20 minutes gives hours = 3 with the
				// plural key.
				if( 0 < result.Days )
				{
					// If this unit's value matches the cached one, bFlag stays false and m_Str
					// keeps its composed text. For example, going from 2d 3h to 2d 2h leaves the
					// text alone. With under one second left, no branch runs, and the previous
					// text also stays.
					if( m_iDays != result.Days )
					{
						iOut = result.Days;
						m_iDays = iOut;
						m_Str = Util.isPlural( iOut ) ? "$quest_rece_084" : "$quest_rece_083";	//	{0}日
						bFlag = true;
					}
				}
				else if( 0 < result.Hours )
				{
					if( m_iHours != result.Hours )
					{
						iOut = result.Hours;
						m_iHours = iOut;
						m_Str = Util.isPlural( iOut ) ? "$quest_rece_086" : "$quest_rece_085";	//	{0}時間
						bFlag = true;
					}
				}
				else if( 0 < result.Minutes )
				{
					if( m_iMinutes != result.Minutes )
					{
						iOut = result.Minutes;
						m_iMinutes = iOut;
						m_Str = Util.isPlural( iOut ) ? "$quest_rece_088" : "$quest_rece_087";	//	{0}分
						bFlag = true;
					}
				}
				else if( 0 < result.Seconds )
				{
					if( m_iSeconds != result.Seconds )
					{
						iOut = result.Seconds;
						m_iSeconds = iOut;
						m_Str = Util.isPlural( iOut ) ? "$quest_rece_090" : "$quest_rece_089";	//	{0}秒
						bFlag = true;
					}
				}

				if( bFlag )
				{
					// Joins the display text of the prefix (strLimit or "$quest_rece_082") with
					// the unit template formatted with iOut.
					m_Str = Util.GetGuiText(string.IsNullOrEmpty(strLimit) ? "$quest_rece_082" : strLimit).GetDisplayText()	// 期限：
																				+ Util.GetGuiText(String.Format( Util.GetGuiText(m_Str).GetText(), iOut )).GetDisplayText();
				}
			}

			return Util.GetGuiText(m_Str);
		}
	}

	public class ItemInfo : GuiCycleList.ItemInfo
	{
		// 不定形要素
		public DbManager.MailItem	m_MailItem;
		public int	m_iHeight;
		public ItemInfo( DbManager.MailItem item, int iCellHeight )
		{
			m_MailItem = item;
			m_iHeight = iCellHeight;
			// A nonzero receiveTime marks a timed item.
			if( m_MailItem.receiveTime != 0 )
			{
				//期限付きアイテムは高さを40増やす
				m_iHeight += 40;
			}
		}
	}

	public class Item : GuiCycleList.Item
	{
		//UIブロック	　：アイテム		：Label_Item
		//			  ：個数		：Label_Num
		//			  ：アイコン		：Sprite_Icon

		// 個々の要素
		private UISprite m_Sprite_Icon;
		private UISprite m_Sprite_Time;
		private UILabel	m_Label_Item;
		private UILabel m_Label_Num;
		private UILabel	m_Label_Date;
		private CardDisplayInfo m_CardDisplayInfo;
		private TimeLimitInfo	m_TimeLimitInfo;
		private bool			m_bEnableTimeLimit;

		public Item()
		{
		}

		public override void Setup( GameObject owner, GameObject go )
		{
			base.Setup( owner, go );
			
			// Child widgets are found by name. A Label_Date child turns the deadline display on,
			// and Label_Title stands in when Label_Item is missing.
			m_Sprite_Icon = Util.GetComponent<UISprite>(gameObject, "Sprite_Icon", true); 
			m_Sprite_Time = Util.GetComponent<UISprite>(gameObject, "Sprite_Time", true); 
			m_Label_Item = Util.GetComponent<UILabel>(gameObject, "Label_Item", true);		
			m_Label_Num = Util.GetComponent<UILabel>(gameObject, "Label_Num", true);		
			m_Label_Date= Util.GetComponent<UILabel>(gameObject, "Label_Date", true);		
			Util.SetText(m_Label_Date);
			if( m_Label_Date != null )
			{
				m_TimeLimitInfo = new TimeLimitInfo();
				m_bEnableTimeLimit = true;
			}

			if( m_Label_Item == null )
			{
				m_Label_Item = Util.GetComponent<UILabel>(gameObject, "Label_Title", true);
			}

			// 表示オフ
			Util.SetActive(gameObject, false );
		}

		public override void	SetItem( int idxList, GuiCycleList.ItemInfo itemInfo )
		{
			ItemInfo item = (ItemInfo)itemInfo;
			base.SetItem( idxList, itemInfo );

			string		iconName;
			string		itemName;
			string		Num;
			string		ExplainText;

			GuiReplacementItemsList kind = (GuiReplacementItemsList)m_BaseList;

			// 交換品リスト
			Util.GetMailItemInfo( item.m_MailItem, out iconName, out itemName, out Num, out ExplainText, item.m_MailItem.getItemCountFromMailItem());
			// アイテム名
			Util.SetText(m_Label_Item, Util.GetGuiText(itemName), true);
			// 個数
			Util.SetText(m_Label_Num, Util.GetGuiText(Num), true);

			// アイテムアイコン
			Util.SetSprite(m_Sprite_Icon, Util.GetPresentIcon(item.m_MailItem), null );

			if(m_Sprite_Time)
			{
				// The time sprite is visible only for term items.
				Util.SetActive(m_Sprite_Time.gameObject, item.m_MailItem.isTermItem() );
			}

			if( m_bEnableTimeLimit )
			{
				// Only the deadline is stored here. The label text is filled in on the next
				// OnUpdate.
				m_TimeLimitInfo.Set(item.m_MailItem.receiveTime);
			}
		}
		public override void ClearItem()
		{
			base.ClearItem();

		}
		public override void OnUpdate()
		{
			base.OnUpdate();

			ItemInfo item = (ItemInfo)m_BaseItemInfo;
			// A row not bound to an entry does no refresh.
			if( item == null ){	return;}

			if( m_bEnableTimeLimit )
			{
				Util.SetText(m_Label_Date, m_TimeLimitInfo.GetText(), true);
			}

		}
	}

}
