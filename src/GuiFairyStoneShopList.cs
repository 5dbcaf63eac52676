/*
 * Fills a scrolling shop list with one of two kinds of entry: fairy-stone packs priced in real
 * money, or other items bought with in-game currency. _BuildListInfo builds one ItemInfo per entry
 * and applies a sale discount to gem prices for items. Each row Item then calls the matching Set
 * overload from SetItem to fill its labels. Rows look up their labels once in Setup and create a
 * card display only for the item kind, which Set and OnUpdate then use. Setup, SetItem, OnUpdate
 * and _BuildListInfo all branch on kind.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Gui;
using Gui = Ixrelin.Gui;
using Db  = Ixrelin.Db;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Network = Ixrelin.Network;
using App = Ixrelin.App;

/*===========================================================================*/
/*! 妖精石ショップ：リスト
*/
/*===========================================================================*/
public class GuiFairyStoneShopList : GuiCycleList
{
	/// <summary>
	/// Only Stone and Item have branches. For Max, _BuildListInfo adds no entries.
	/// </summary>
	public enum Kind
	{
		Stone,		// 妖精石
		Item,		// その他アイテム
		Max
	}

	/*-----------------------------------------------------------------------*/
	/*! アイテムの情報
	*/
	/*-----------------------------------------------------------------------*/
	public class ItemInfo : GuiCycleList.ItemInfo
	{
		/// <summary>
		/// Entry for the stone kind. Only m_InGameItem is set, and m_ShopItemData keeps its default
		/// values.
		/// </summary>
		public ItemInfo(DbManager.InGameItem data)
		{
			m_InGameItem = data;
		}

		/// <summary>
		/// Entry for the item kind. A price type of 0 counts as gem: that price goes through
		/// GetShopSalePrice with the shop sale id, while other types keep the item's own price.
		/// </summary>
		public ItemInfo(string shopSaleId, DbManager.MailItem item)
		{
			bool isGem = (item.itemPriceType == 0);
			m_ShopSaleId				= shopSaleId;
			// m_ShopItemData is a struct field, not a property, so its members are assigned in
			// place.
			m_ShopItemData.m_iPriceType	= item.itemPriceType;

			//機器割引を適用した値段をセットする
			if( isGem ) {
				m_ShopItemData.m_iPrice = Db.Api.GetShopSalePrice( shopSaleId, item.itemPrice );
			}
			else {
				m_ShopItemData.m_iPrice = item.itemPrice;
			}
			m_ShopItemData.m_strItemId	= item.sTitle;
			m_ShopItemData.m_MailItem	= item;
		}

		public DbManager.InGameItem	m_InGameItem;

		public string			m_ShopSaleId;			//!< @brief 機器割引だった場合割引元のショップ情報のID
		public ShopItemData		m_ShopItemData;			//!< @brief アイテムデータ
	};


	/// <summary>
	/// Price, price type and source mail item for an item-kind entry, held by value inside
	/// ItemInfo.
	/// </summary>
	public struct ShopItemData
	{
		public int				m_iPrice;				//!< @brief 価格
		public int				m_iPriceType;			//!< @brief 価格の種類フラグ
		public string			m_strItemId;

		public DbManager.MailItem		m_MailItem;				//!< @brief アイテムを取得していない場合に持つメールアイテム
	}

	/*-----------------------------------------------------------------------*/
	/*! 妖精石ショップ：アイテム単体
	*/
	/*-----------------------------------------------------------------------*/
	public class Item :	GuiCycleList.Item
	{
		//! [GUI Item] Set アイテム
		private UISprite					m_Sprite_Icon;

		private UILabel						m_Label_Title1;
		private UILabel						m_Label_Num1;
		private UILabel						m_Label_Title2;
		private UILabel						m_Label_Num2;
		private UILabel						m_Label_Spec;
		private UILabel						m_Label_Bonus;

		private CardDisplayInfo				m_CardDisplayInfo;		//!< @brief アイテムの絵
		/// <summary>
		/// Labels are found by child name under go. m_CardDisplayInfo is created only for the item
		/// kind and stays null for stones, so it is used only in item-kind branches.
		/// </summary>
		public override void Setup(GameObject owner, GameObject go) {
			base.Setup(owner, go);

			GuiFairyStoneShopList list = m_BaseList as GuiFairyStoneShopList;

			m_Sprite_Icon	= Util.GetComponent<UISprite>(go, "Sprite_Icon", false);
			m_Label_Title1	= Util.GetComponent<UILabel>( go, "Label_Title1", false );
			m_Label_Num1	= Util.GetComponent<UILabel>( go, "Label_Num1", false );
			m_Label_Title2	= Util.GetComponent<UILabel>( go, "Label_Title2", false );
			m_Label_Num2	= Util.GetComponent<UILabel>( go, "Label_Num2", false );
			m_Label_Spec	= Util.GetComponent<UILabel>( go, "Label - Spec", false );
			m_Label_Bonus	= Util.GetComponent<UILabel>( go, "Label_Bonus", false );

			//'Icon_Item' prefab の processから来たときのみのための処理
			switch(list.kind)
			{
				case GuiFairyStoneShopList.Kind.Item : 
					m_CardDisplayInfo = new CardDisplayInfo();
					m_CardDisplayInfo.SetUp( m_Sprite_Icon );
					break;
			}
		}

		/*-----------------------------------------------------------------------*/
		/*! データ設定
		*/
		/*-----------------------------------------------------------------------*/
		public void Set(int index, DbManager.InGameItem item)
        {
            // Looks up the store product by id to show its local price. Paid stones and free bonus
            // stones are held apart.
            Network.Product product = Network.StoreService.FindProduct(item.productId);

            int    iGem        = item.fairy_stone;
			int    iBonusGem   = item.fairy_stone_free;

            // 日本はゲーム内通貨を別で扱うのでここでの計算が必要となる.
            if( App.Api.GetArea() != "JP" ) {
                iGem     += iBonusGem;
                iBonusGem = 0;
            }

			// The icon name is "icon_gem" plus the row index padded to three digits, so index 2
			// shows icon_gem002.
			Util.SetSprite( m_Sprite_Icon, "icon_gem"+index.ToString("D3"), null);

			// 価格テキスト.
			Util.SetText( m_Label_Title1, Util.GetGuiText( "$shop_info_012" ), true );	// 価格.
			Util.SetText( m_Label_Num1, Util.GetGuiText( Util.GetRealMoneyString(product.PriceAmount, product.PriceCurrencyCode) ), true );

			// 数値テキスト.
			Util.SetText( m_Label_Title2, Util.GetGuiText(Constants.TextLabel.Stone), true );	// 妖精石.
			Util.SetText( m_Label_Num2, Util.GetGuiText(Util.GetDigitString(iGem+iBonusGem)+new GuiText("$shop_info_020").GetDisplayText() ), true );

			// 付与情報のテキスト.
			Util.SetText( m_Label_Spec, Util.GetGuiText(Constants.TextLabel.Buy), true );	// 購入.

			// ボーナステキスト.
			Util.SetText( m_Label_Bonus, Util.GetGuiText(
				GuiManager.Instance.IsServiceWorldWide()  ? 
				string.Empty : string.Format(Util.GetGuiText("$shop_info_011").GetDisplayText(), Util.GetDigitString(iGem + iBonusGem), Util.GetDigitString(iGem), Util.GetDigitString(iBonusGem) ) ), true );	// ジェム＋ボーナス.
		}

		/*-----------------------------------------------------------------------*/
		/*! その他アイテムのデータ設定
		*/
		/*-----------------------------------------------------------------------*/
		public void Set(int index, ItemInfo info)
		{
			DbManager.MailItem	item = info.m_ShopItemData.m_MailItem;
			DbManager.ItemLabel	Label = Db.Api.GetItemLabel(item.sItem);
			// A once-only item whose received count is 0 counts as already bought: its button is
			// disabled and the spec label shows different text.
			bool bBuyed = item.isOnceItem() && item.getReceivedItem() == 0;

			bool isGem = (item.itemPriceType == 0);

			string strTitle;
			string strNum;
			string strSpec;
			string strBonus;
			Util.GetMailItemInfo(item, out strSpec, out strTitle, out strNum, out strBonus, -1);

			// The icon sprite is hidden for present items.
			Util.SetEnable(m_Sprite_Icon, !item.isPresent());
			Util.SetSprite(m_Sprite_Icon, Label.imageType, null);

			// The title uses the bulletin board setup at font size 36 and shows the item sentence.
			// The first number label is emptied.
			Util.SetupElectricBulletinBoard( m_Label_Title1 );
			m_Label_Title1.fontSize = 36;
			Util.SetText(m_Label_Title1, Util.GetGuiText(item.sSentence), true);
			Util.SetText(m_Label_Num1);
			Util.SetText(m_Label_Title2, Util.GetGuiText(strTitle), true);
			Util.SetText(m_Label_Num2, Util.GetGuiText(strNum), true);

			Util.SetText(m_Label_Spec, bBuyed ? Util.GetGuiText("$buy_item_008") : Util.GetGuiText(Constants.TextLabel.Buy), true);
			Util.SetButtonEnable(gameObject, bBuyed ? false : true);

			//(機器割引を適用した)売値設定
			string strPrice = (isGem ?
				 Util.GetGuiText("$shop_info_024").GetDisplayText() + Util.GetDigitString(info.m_ShopItemData.m_iPrice) + Util.GetGuiText("$shop_info_020").GetDisplayText() :
				 Util.GetGuiText("$shop_info_025").GetDisplayText() + Util.GetDigitString(info.m_ShopItemData.m_iPrice) + Util.GetGuiText("$item_0002").GetDisplayText()
				 );

			// Once-only items that ask for it get extra text, with the received count formatted
			// in, appended after "@r".
			if (item.isOnceItem() && item.isShowOnceText())
			{
				//ボーナス：限定品にのみ出現
				strPrice += "@r" + Util.GetGuiText("$buy_item_009").GetDisplayText()
					+ string.Format(Util.GetGuiText("$buy_item_010").GetDisplayText(), item.getReceivedItem(), (string.Empty));
			}

			Util.SetText(m_Label_Bonus, Util.GetGuiText(strPrice), true);

			// Passes the mail item to the card display created in Setup.
			m_CardDisplayInfo.SetMailItem(item);
		}


		/*-----------------------------------------------------------------------*/
		/*! データ設定
		*/
		/*-----------------------------------------------------------------------*/
		public override void SetItem(int idx, GuiCycleList.ItemInfo itemInfo)
		{
			// Casts to this list's ItemInfo. The base call runs before the kind-specific fill.
			ItemInfo info = (ItemInfo)itemInfo;
			base.SetItem(idx, itemInfo);

			GuiFairyStoneShopList list = m_BaseList as GuiFairyStoneShopList;
			switch(list.kind)
			{
				case GuiFairyStoneShopList.Kind.Stone:
					Set(idx, info.m_InGameItem);
					break;
				//その他のアイテムにはこのidxは使わないのでスルー.
				case GuiFairyStoneShopList.Kind.Item: 
					Set(idx, info);
					break;
			}
		}

		/*-----------------------------------------------------------------------*/
		//! アップデート
		/*-----------------------------------------------------------------------*/
		public override void OnUpdate() {
			base.OnUpdate();

			GuiFairyStoneShopList list		 = m_BaseList as GuiFairyStoneShopList;
			GuiFairyStoneShopList.ItemInfo info = m_BaseItemInfo as ItemInfo;
			// Nothing updates when no entry is bound.
			if (info == null) return;
			switch(list.kind)
			{
				case GuiFairyStoneShopList.Kind.Item :
					if (info.m_ShopItemData.m_MailItem == null) return;
					// Only card or equipment mail items drive the card display's per-frame update.
					// Stones skip it.
					if (info.m_ShopItemData.m_MailItem.isCard() || info.m_ShopItemData.m_MailItem.isEquipment())
					{
						m_CardDisplayInfo.m_CardDisplayItem.OnUpdate();
					}
					break;
			}
		}
	};

	/// <summary>
	/// Each row is 280 units tall.
	/// </summary>
	public override float cellHeight { get { return 200f + 80f; } }

	private int		m_iSelectStone;											//!< @brief 選択中の妖精石ID

	private Kind	m_Kind;													//!< @brief 妖精石ショップのカテゴリ

	/// <summary>
	/// Buy currency passed to GetShopListItem when the item kind is built. Defaults to GILL.
	/// </summary>
	private Db.Api.ShopListType					m_BuyMethod = Db.Api.ShopListType.ShopListType_GILL;			//妖精 or ジル
	/// <summary>
	/// Set from GetShopSaleId in the item branch of _BuildListInfo. It stays empty before that and
	/// for stones.
	/// </summary>
	private string								m_ShopSaleId = string.Empty;

	public Kind		kind			{ get { return m_Kind;			} set { m_Kind = value;			} }
	public Db.Api.ShopListType	buyMethod		{ get { return m_BuyMethod;		} set { m_BuyMethod = value;	} }
	public string	ShopSaleId		{ get { return m_ShopSaleId;	}  }

	/*-----------------------------------------------------------------------*/
	/*! データ構築
	*/
	/*-----------------------------------------------------------------------*/
	public override void Create(GameObject itemPrefab)
	{
		base.Create( itemPrefab );
		m_bEnableButtonSE = false;
		m_CellOffsetY = 55f+11f;
		// Creates one row more than m_MaxRowScreen, for example 5 rows when 4 fit on screen.
		for( int i = 0 ; i < m_MaxRowScreen+1 ; i++ ) {
			GuiFairyStoneShopList.Item item = new GuiFairyStoneShopList.Item();
			AddItem( item );
			// The static flag is cleared only around _SetUpButton, so the shop buttons get a grey
			// disabled look. Afterwards it is set back to true, not to its earlier value.
			Util.s_IgnoreButtonDisableColor = false;	//ショップは購入不可能グレーアウト有り
			_SetUpButton(item.gameObject, this.gameObject, CLICK_BUTTON_FUNC, string.Empty, "Button" );
			Util.s_IgnoreButtonDisableColor = true;		//ランクアップは購入不可能グレーアウト無し
		}
		// Centering on a child stays off for this list.
		m_CenterOnChild.enabled = false;
	}

	protected override void _BuildListInfo()
	{
		switch(m_Kind)
		{
			case Kind.Stone:		// 妖精石.
				{
					// One entry per in-game stone item, in the order returned.
					List<DbManager.InGameItem> _list = Db.Api.GetInGameItem();
					for (int i = 0; i < _list.Count; i++) {
						ItemInfo info = new ItemInfo(_list[i]);
						m_ItemInfoList.Add(info);
					}
				}
				break;
			case Kind.Item:			// その他アイテム.
				{
					List<DbManager.MailItem> list = Db.Api.GetShopListItem(buyMethod);

					// The sale id is fetched once, before any entry is built, because each item's
					// discounted price in the constructor depends on it. All entries share it.
					m_ShopSaleId = Db.Api.GetShopSaleId();

					for (int i = 0; i < list.Count; i++) {
						ItemInfo info = new ItemInfo(m_ShopSaleId, list[i]);
						m_ItemInfoList.Add(info);
					}
				}
				break;
		}
	}
}
