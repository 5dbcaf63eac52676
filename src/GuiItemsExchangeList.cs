/*
 * Lists the exchangeable party items of one type. UpdateShopData fetches the items for that type
 * and rebuilds the list; _BuildListInfo then wraps each party item in an ItemInfo. Recycled rows
 * show their item through g_RaidBattleItemChangeDisplay. Each frame a row also reapplies its
 * button sound and disables its button when the item is not on sale.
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
using Constants = Ixrelin.Gui.Constants;
using PartyItem = Ixrelin.Party.PartyManager.PartyItem;
using PartyItemType = Ixrelin.Party.PartyManager.PartyItemType;

/// <summary>
/// アイテム交換（レイドバトル景品交換）画面のリスト
/// 親オブジェクトはGuiItemsExchange.cs
/// </summary>
public class GuiItemsExchangeList : GuiCycleList
{
	public class ItemInfo : GuiCycleList.ItemInfo
	{
		public PartyItem							m_PartyItem;

		
		public ItemInfo()
		{
			
		}

		public ItemInfo( PartyItem partyItem )
		{
			m_PartyItem = partyItem;

		}
	}

	public class Item : GuiCycleList.Item
	{
		private PartyItem					m_PartyItem;

		private g_RaidBattleItemChangeDisplay m_ItemChangeDisplay;
		private UILabel m_LabelCaution;
		private UIButton[] m_Buttons;
		private UILabel m_ButtonLabel;
		private UILabel m_Note;
		private CardDisplayInfo	m_CardDisplayInfo;

		
		public Item(){}

		public override void Setup( GameObject owner, GameObject go )
		{
			base.Setup( owner, go );
			
			// The display wrapper starts with its lack icon hidden.
			m_ItemChangeDisplay = new g_RaidBattleItemChangeDisplay( gameObject );
			m_ItemChangeDisplay.SetActiveLackIcon( false );


			m_Buttons = go.GetComponentsInChildren<UIButton>();

			m_ButtonLabel = Util.GetComponent<UILabel>( gameObject, "Label - Spec", true );


			UILabel labelNum1 = Util.GetComponent<UILabel>( gameObject, "Label_Num1", true );
			// Label_Num1 is hidden for good, and the whole row stays hidden until the list assigns
			// it an item.
			Util.SetActive( labelNum1.gameObject, false );
			
			Util.SetActive( gameObject, false );
		}


		public void  Set(PartyItem partyItem, int index)
		{
			m_PartyItem = partyItem;
			

			m_ItemChangeDisplay.Set( partyItem );

			Util.SetText( m_ButtonLabel, Util.GetGuiText( "$mb_shop_btn_01" ) );
			// The row's buttons are enabled only while the item is on sale; the button label drops
			// to 0.25 alpha otherwise.
			Util.SetButtonEnable( m_Buttons, partyItem.IsSale() );
			Util.SetAlpha( m_ButtonLabel, m_PartyItem.IsSale() ? 1 : 0.25f );
		}

		public override void SetItem( int idxList, GuiCycleList.ItemInfo itemInfo )
		{
			ItemInfo info = ( ItemInfo )itemInfo;

			base.SetItem( idxList, itemInfo );

			Set( info.m_PartyItem, idxList );
		}
		public override void ClearItem () {
			base.ClearItem ();

		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();
			
			if( m_ItemChangeDisplay != null )
			{
				m_ItemChangeDisplay.OnUpdate();
			}

			// Rows that have never been given an item skip the button handling below.
			if( m_PartyItem == null )
			{
				return;
			}
			
			Util.SetFlushColor( m_Note, Color.white, Color.red );
			if( m_Buttons.Length > 0 )
			{
				for( int idx = 0 ; idx < m_Buttons.Length ; ++idx )
				{
					Util.SetUpButtonSE( m_Buttons[ idx ].gameObject, Constants.SoundEffectKind.system_se_decision_01 );
				}
				// Repeats the not-on-sale disable each frame, so the buttons stay off even if they
				// are re-enabled elsewhere.
				if( !m_PartyItem.IsSale() )
				{
					Util.SetButtonEnable( m_Buttons, false );
					Util.SetAlpha( m_ButtonLabel, 0.25f );
				}
			}

		}
	}

	#region メンバ変数


	private int 	m_iSelectedItem = 0;
	

	private PartyItemType m_PrevItemType;
	private List< PartyItem >	m_List = null;
	#endregion
	
	#region 関数

	public GuiItemsExchangeList() {}

	public override float cellHeight{ get{ return 280.0f; } }

	
	public override void Create( GameObject itemPrefab )
	{
		base.Create(itemPrefab);
		m_bSkipReposition = true;
		m_Panel.widgetsAreStatic = false;
		m_CenterOnChild.enabled = false;

		m_EnableScrollFromItemCount = false;

		m_CellOffsetY = 50;


		//m_MaxRowScreen + 1 だけクリックボタン作成しないと画面の端でクリックできなくなる
		for( int idx=0 ; idx < m_MaxRowScreen + 1 ; ++idx ){
			_CreateShopItem();
		}
		
		m_OnClickButton.Add( new EventDelegate( this, "__SelectItem" ) );
	}

	public void UpdateShopData( PartyItemType itemType )
	{
		m_List = Ixrelin.Party.Api.GetPartyItems( itemType );
		
		// Reset is true whenever the requested type differs from the previous call; refreshing the
		// same type rebuilds without a reset.
		bool  isReset = !(  1 != 0 &&
		                    m_PrevItemType == itemType );
		ReBuild( isReset );

		// Recorded after the rebuild so the next call can tell whether the type changed.
		m_PrevItemType = itemType;
		
	}
	
	protected override void _BuildListInfo()
	{
		// Requires m_List from UpdateShopData; one row per party item, in the order GetPartyItems
		// returned them.
		for( int idx = 0 ; idx < m_List.Count ; idx++ )
		{
			ItemInfo itemInfo = new ItemInfo( m_List[ idx ] );				
			m_ItemInfoList.Add( itemInfo );
		}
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
		// Records which row was clicked last.
		m_iSelectedItem = ClickItemIndex;
	}
	
	#endregion

}
