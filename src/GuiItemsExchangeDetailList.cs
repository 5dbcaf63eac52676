/*
 * Shows one party item's exchange options as a scrolling list. UpdateDetailData stores the item
 * and refreshes the list, and _BuildListInfo, the list's build hook, makes one ItemInfo for each
 * entry in exchangeInfo. Each recycled row Item binds its ItemInfo in SetItem and hands the entry
 * to a g_RaidBattleItemChangeScrollItem2. That object fills up to three material slots with names,
 * icons, required counts and owned totals, and redraws the time-limit label every frame. After
 * SetUpVolume, the left and right buttons change the entry's exchange count and rescale the
 * required counts shown.
 */
using UnityEngine;
using System.Collections.Generic;

using Ixrelin.Gui;
using Ixrelin.Db;
using Ixrelin.Battle;
using Ixrelin.Script;
using Ixrelin.Effect;
using Ixrelin.Party;

using Util = Ixrelin.Gui.Util;
using PartyItem = Ixrelin.Party.PartyManager.PartyItem;
using PartyItemExchangeInfo = Ixrelin.Party.PartyManager.PartyItemExchangeInfo;
using MailItem = Ixrelin.Db.DbManager.MailItem;

/// <summary>
/// アイテム交換（レイドバトル景品交換）画面のリスト
/// 中身のリストです
/// 親オブジェクトはGuiItemsExchange.cs
/// </summary>
public class GuiItemsExchangeDetailList : GuiCycleList
{
	/// <summary>
	/// Row data: the party item, the exchange entry at index, and index itself, all captured when
	/// it is constructed.
	/// </summary>
	public class ItemInfo : GuiCycleList.ItemInfo
	{
		public PartyItem							m_PartyItem;
		public PartyItemExchangeInfo				m_ExchangeInfo;
		public int index;
		public ItemInfo()
		{
			
		}

		public ItemInfo( PartyItem partyItem, int index )
		{
			m_PartyItem = partyItem;
			// An index outside exchangeInfo fails here; _BuildListInfo only passes indices below
			// its Count.
			m_ExchangeInfo = partyItem.exchangeInfo[index];
			this.index = index;
		}
	}

	public class Item : GuiCycleList.Item
	{
		private const int MaterialNum = 3;
		public ItemInfo				m_itemInfo;
		public g_RaidBattleItemChangeScrollItem2		m_ScrollItem;

		private PartyItemExchangeInfo					m_ExchangeInfo;

		private UIButton[] buttons;
		public Item(){}

		public override void Setup( GameObject owner, GameObject go )
		{
			base.Setup( owner, go );

			// Wraps the row's game object; the wrapper looks up its labels, buttons and material
			// slots once, in its constructor.
			m_ScrollItem = new g_RaidBattleItemChangeScrollItem2( gameObject );

			// Every button under the row, so Set can enable or disable them together.
			buttons = go.GetComponentsInChildren<UIButton>();
		}

		public void  Set(PartyItem item, int index, ItemInfo itemInfo)
		{
			// The list position doubles as the exchangeInfo index, which matches ItemInfo.index
			// because _BuildListInfo adds rows in exchangeInfo order.
			m_ExchangeInfo = item.exchangeInfo[index];
			m_ScrollItem.Set( m_ExchangeInfo );

			// Buttons and the buy label follow CanExchange: the label is fully opaque when the
			// entry can be exchanged and drawn at 0.25 alpha otherwise.
			Util.SetButtonEnable( buttons, itemInfo.m_ExchangeInfo.CanExchange() );
			Util.SetAlpha( m_ScrollItem.m_BuyButtonLabel, itemInfo.m_ExchangeInfo.CanExchange() ? 1 : 0.25f );
		}

		public override void SetItem( int index, GuiCycleList.ItemInfo itemInfo )
		{
			// The cast assumes the list holds only this ItemInfo type, which is what
			// _BuildListInfo adds.
			ItemInfo info = ( ItemInfo )itemInfo;

			base.SetItem( index, itemInfo );

			Set( info.m_PartyItem, index, info );
		}
		public override void ClearItem () {
			base.ClearItem ();

		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();
			
			// m_ScrollItem only exists after Setup, so an update before that skips the countdown
			// refresh.
			if( m_ScrollItem != null )
			{
				m_ScrollItem.OnUpdate();
			}
		}
	}

	/// <summary>
	/// item2
	/// </summary>
	public class g_RaidBattleItemChangeScrollItem2
	{
		/// <summary>
		/// Countdown helper: Set gives it the entry's end time and OnUpdate asks it for the label
		/// text each frame.
		/// </summary>
		GuiReplacementItemsList.TimeLimitInfo 	m_TimeLimitInfo = new GuiReplacementItemsList.TimeLimitInfo();
		public GameObject m_Obj;
		public ItemInfo m_itemInfo;

		private UILabel m_LabelNum;		
		private UILabel m_LabelTitle;

		private const int MaterialNum = 3;
		private UILabel m_LabelTerm;
		private UILabel m_LabelVolume;
		private UILabel m_LabelExchangeNum;
		private UIButton m_RightButton;
		private UIButton m_LeftButton;

		public PartyItemExchangeInfo	m_ExchangeInfo;
		/// <summary>
		/// Parallel per-material arrays; slot idx maps to the child "Sprite_Item" + (idx + 1), so
		/// slot 0 reads from Sprite_Item1.
		/// </summary>
		private UILabel[] m_MaterialNames = new UILabel[MaterialNum];
		private UILabel[] m_MaterialRequiredNums = new UILabel[MaterialNum];
		private UILabel[] m_MaterialNumTotals = new UILabel[MaterialNum];
		private UILabel[] m_MaterialNumSlashes = new UILabel[MaterialNum];
		private UISprite[] m_MaterialIcons = new UISprite[MaterialNum];
		private UISprite[] m_MaterialTermIcons = new UISprite[MaterialNum];

		/// <summary>
		/// False until SetUpVolume runs; while false, required counts are shown for a single
		/// exchange.
		/// </summary>
		private bool isActiveExchangeNum = false;
		
		public UILabel m_BuyButtonLabel;

		public g_RaidBattleItemChangeScrollItem2( GameObject go )
		{
			m_Obj = go;

			GameObject wLabels = Util.FindAllChildrenGameObject(go, "Label");
			
			m_LabelTitle = Util.GetComponent<UILabel>(wLabels, "Label_Title");
			m_LabelNum = Util.GetComponent<UILabel>(wLabels, "Label_Num");

			m_LabelTerm = Util.GetComponent<UILabel>( go, "Label_Date" );
			m_LabelVolume = Util.GetComponent<UILabel>(go, "Label_title", true );
			GameObject wVolume = Util.FindAllChildrenGameObject(go, "Volume", true );
			m_LabelExchangeNum = Util.GetComponent<UILabel>( wVolume, "Label_Num", true );

			m_RightButton = Util.GetComponent<UIButton>( go, "Button_right", true );
			m_LeftButton = Util.GetComponent<UIButton>( go, "Button_left", true );



			for( int idx = 0 ; idx < MaterialNum ; ++idx )
			{
				 string itemName = "Sprite_Item" + ( idx+ 1 );
				GameObject item = Util.GetComponent<UISprite>( go, itemName, true ).gameObject;

				m_MaterialIcons[ idx ] = Util.GetComponent<UISprite>( item, "Sprite_Icon", true );
				m_MaterialTermIcons[ idx ] = Util.GetComponent<UISprite>( item, "Sprite_Time", true );
				m_MaterialNames[ idx ] = Util.GetComponent<UILabel>( item, "Label_Title", true );
				m_MaterialRequiredNums[ idx ] = Util.GetComponent<UILabel>( item, "Label_Num", true );
				m_MaterialNumTotals[ idx ] = Util.GetComponent<UILabel>( item, "Label_Num2", true );
				m_MaterialNumSlashes[ idx ] = Util.GetComponent<UILabel>( item, "Label_slash", true );
				// The separator text does not depend on the entry, so it is set once here and not
				// in Set.
				Util.SetText( m_MaterialNumSlashes[ idx ], Util.GetGuiText( "$mb_shop_04" ) );
			}

			m_BuyButtonLabel = Util.GetComponent<UILabel>( go, "Label - Spec", true );			
		}

		public void  Set( PartyItemExchangeInfo exchangeInfo )
		{
			m_ExchangeInfo = exchangeInfo;


			Util.SetText( m_LabelNum, Util.GetGuiText( "$mb_shop_03" ) );
			Util.SetText( m_LabelTitle, Util.GetGuiText( "$mb_shop_02" ) );
			
			Util.SetText( m_BuyButtonLabel, Util.GetGuiText( "$mb_shop_08" ) );

			for( int idx = 0 ; idx < MaterialNum ; ++idx )
			{
				// Expects exchangeMaterials to hold at least MaterialNum entries; an empty itemId
				// marks a slot with no material.
				PartyItemExchangeInfo.MaterialInfo materialInfo = m_ExchangeInfo.exchangeMaterials[ idx ];

				string itemName = "Sprite_Item" + ( idx+ 1 );
				GameObject item = Util.GetComponent<UISprite>( m_Obj, itemName, true ).gameObject;

				// Unused slots are hidden rather than cleared, so text left from an earlier entry
				// is never shown.
				if( materialInfo.itemId == string.Empty )
				{
					Util.SetActive( item, false );
				}
				else
				{
					Util.SetActive( item, true );
					string label = Ixrelin.Db.Api.GetItemLabel( materialInfo.itemId ).sLable;
					
					// The required count is scaled by DisplayedRequiredNum, e.g. 4 per exchange
					// with exchangeNum 3 and the volume active displays 12, without it 4.
					string text = string.Format( ( new GuiText( "$mb_shop_10" )).GetText(), ( materialInfo.itemRequiredNum * DisplayedRequiredNum ).ToString() );
					Util.SetText( m_MaterialNames[ idx ], Util.GetGuiText( label ) );
					Util.SetText( m_MaterialRequiredNums[ idx ], Util.GetGuiText( text ) );
					Util.SetText( m_MaterialNumTotals[ idx ], Util.GetGuiText( materialInfo.itemTotal.ToString() ) );
					Util.SetActive( m_MaterialTermIcons[ idx ], materialInfo.IsTermItem() );


					m_MaterialNumTotals[ idx ].pivot = UIWidget.Pivot.Right;

					string imageType = Ixrelin.Db.Api.GetItemLabel( materialInfo.itemId ).imageType;
					Util.SetSprite( m_MaterialIcons[ idx ], imageType );


					// The owned total turns red when the player does not hold enough of that
					// material.
					Color finalColor = materialInfo.IsItemEnough() ? Color.white : Color.red;
					Util.SetLabelInfo( m_MaterialNumTotals[ idx ], finalColor, finalColor, finalColor, finalColor);
				}
			}

			// m_TimeLimitInfo is only updated for entries with an end time; OnUpdate reads it only
			// under the same condition.
			if( exchangeInfo.HasEndTime() )
			{
				m_TimeLimitInfo.Set(exchangeInfo.endTime);			
			}
			// The term label starts empty; OnUpdate fills in the countdown each frame.
			Util.SetText( m_LabelTerm, Util.GetGuiText( string.Empty) );
		}

		/// <summary>
		/// Multiplier for the displayed required counts: the chosen exchange count once the volume
		/// control is active, otherwise 1.
		/// </summary>
		private int DisplayedRequiredNum{ get{ return isActiveExchangeNum ? m_ExchangeInfo.exchangeNum : 1; } set{}}

		void UpdateMaterialNums()
		{
			for( int idx = 0 ; idx < MaterialNum ; ++idx )
			{
				PartyItemExchangeInfo.MaterialInfo materialInfo = m_ExchangeInfo.exchangeMaterials[ idx ];

				string itemName = "Sprite_Item" + ( idx+ 1 );
				GameObject item = Util.GetComponent<UISprite>( m_Obj, itemName, true ).gameObject;

				// Only the required-count labels are rewritten; names, icons and totals stay as
				// Set left them.
				if( materialInfo.itemId != string.Empty )
				{
					string text = string.Format( ( new GuiText( "$mb_shop_10" )).GetText(), ( materialInfo.itemRequiredNum * DisplayedRequiredNum ).ToString() );
					Util.SetText( m_MaterialRequiredNums[ idx ], Util.GetGuiText( text ) );
				}
			}
		}
		
		/// <summary>
		/// Wires the left and right buttons to __OnClickLeft and __OnClickRight through listener,
		/// turns on count scaling, then redraws the count, button states and required numbers.
		/// </summary>
		public void SetUpVolume( GameObject listener )
		{
			Util.SetUpButton( m_RightButton.gameObject, listener, "__OnClickRight", string.Empty, "Button_right" );
			Util.SetUpButton( m_LeftButton.gameObject, listener, "__OnClickLeft", string.Empty, "Button_left" );			
			Util.SetText( m_LabelVolume, Util.GetGuiText( "$mb_shop_14" ) );
			isActiveExchangeNum = true;
			UpdateExchangeNum();
		}
		public void UpdateExchangeNum()
		{
			// Before Set has run there is no entry to show, so nothing is drawn.
			if( m_ExchangeInfo == null )
			{
				return;
			}
			else
			{
				string text = string.Format( ( new GuiText( "$mb_shop_13" )).GetText(), m_ExchangeInfo.exchangeNum.ToString() );
				Util.SetText( m_LabelExchangeNum, Util.GetGuiText(text) );
				// Each arrow is enabled only while the entry reports that the count can still move
				// in that direction.
				Util.SetEnable( m_RightButton, m_ExchangeInfo.canIncreaseExchangeNum() );
				Util.SetEnable( m_LeftButton, m_ExchangeInfo.canDecleaseExchangeNum() );
			}
			UpdateMaterialNums();
		}
		
		public void ShowHideTermLabel(bool isShow)
		{
			Util.SetActive (m_LabelTerm, isShow);
		}
		
		public void ShowHideVolume(bool isShow)
		{
			// The Volume container is found by walking up from the right button, since it is not
			// stored when the object is built.
			GameObject wVolume = Util.FindInParentsGameObject(m_RightButton.gameObject, "Volume", true );
			Util.SetActive(wVolume, isShow );
		}
		
		public void OnUpdate()
		{
			if( m_ExchangeInfo == null )
			{
				return;
			}
			if( m_ExchangeInfo.HasEndTime() )
			{
				GuiText text = Util.GetGuiText(string.Empty);
				if(m_ExchangeInfo.HasEndTime())
				{
					text = m_TimeLimitInfo.GetText();
				}
				Util.SetText( m_LabelTerm, text);
			}
		}
		
		public void __OnClickRight()
		{
			// Guarded by the same check that enables the button, so a click cannot push the count
			// past its limit; the full redraw follows the change.
			if( m_ExchangeInfo.canIncreaseExchangeNum () )
			{
				m_ExchangeInfo.AddExchangeNum(1);
				UpdateExchangeNum();
			}
		}
		
		public void __OnClickLeft()
		{
			if( m_ExchangeInfo.canDecleaseExchangeNum () )
			{
				m_ExchangeInfo.AddExchangeNum(-1);
				UpdateExchangeNum();
			}
		}
	}


	const  int					MaterialNum				= 3;
	
	private int 	m_iSelectedItemSet = 0;
	
	//各リストの情報
	private PartyItem		m_PartyItem;
	
	public GuiItemsExchangeDetailList() {}

	/// <summary>
	/// Fixed row height the cycle list uses to lay out and recycle rows.
	/// </summary>
	public override float cellHeight{ get{ return 410.0f; } }

	
	public override void Create( GameObject itemPrefab )
	{
		base.Create(itemPrefab);

		m_bSkipReposition = true;
		m_Panel.widgetsAreStatic = false;
		m_CenterOnChild.enabled = false;

		m_EnableScrollFromItemCount = false;

		m_CellOffsetY = 90;




		//m_MaxRowScreen + 1 だけクリックボタン作成しないと画面の端でクリックできなくなる
		for( int idx=0 ; idx < m_MaxRowScreen + 1 ; ++idx ){
			_CreateShopItem();
		}
		
		// Each row click records ClickItemIndex through __SelectItem.
		m_OnClickButton.Add( new EventDelegate( this, "__SelectItem" ) );
	}

	/// <summary>
	/// リストを設定
	/// </summary>
	public void UpdateDetailData( PartyItem partyItem )
	{
		// The item must be stored before the refresh so that _BuildListInfo reads the new exchange
		// entries.
		m_PartyItem = partyItem;
		UpdateInfo();
		
	}

	
	protected override void _BuildListInfo()
	{
		// Uses m_PartyItem from UpdateDetailData and makes one row per exchange entry.
		for( int idx = 0 ; idx < m_PartyItem.exchangeInfo.Count; idx++ )
		{
			ItemInfo itemInfo = new ItemInfo( m_PartyItem, idx );
			m_ItemInfoList.Add( itemInfo );

		}
	}

	/// <summary>
	///交換素材を持ち分を取得
	/// </summary>
	private Dictionary<string, MailItem> _GetMaterialNumDict()
	{
		List< MailItem > mailItemList = Ixrelin.Db.Api.GetExchangeItemList();
		Dictionary< string, MailItem > result = new Dictionary< string, MailItem >();
		for( int idx = 0, max = mailItemList.Count ; idx < max ; ++idx )
		{
			// Keyed by the item's sItem; if two mail items share a key, the later one overwrites
			// the earlier.
			result[ mailItemList[ idx ].sItem ] = mailItemList[ idx ];	
		}
		return result;
	}

	private void _CreateShopItem()
	{
		Item shop = new Item();;
		AddItem( shop );

		// The static flag is false only while this row's button is set up and is left true
		// afterwards.
		Util.s_IgnoreButtonDisableColor = false;
		_SetUpButton( shop.gameObject, gameObject, CLICK_BUTTON_FUNC, string.Empty,  "Button" );
		Util.s_IgnoreButtonDisableColor = true;
	}

	private void __SelectItem()
	{
		m_iSelectedItemSet = ClickItemIndex;
	}
}
