/*
 * Builds a paged grid of fairy shop cards from shop sheet records that are currently on sale,
 * sorted by a per-record order value. _BuildListInfo filters and sorts the records, resolves each
 * one to an equipment record and splits the results into per-page ItemInfo objects. Each row Item
 * creates one thumbnail card per slot and, in SetItem, marks the selected fairy, equipped fairies
 * and new entries. Records are kept as string keys and looked up again on every property read.
 * SetCurrent on the list stores the current fairy and moves to the page whose row highlights it.
 */
using UnityEngine;
using System.Collections.Generic;
using Db = Ixrelin.Db;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Gui = Ixrelin.Gui;
using Network = Ixrelin.Network;
using App = Ixrelin.App;
using Api = Ixrelin.Db.Api;

/*===========================================================================*/
/*! 妖精ショップ：リスト
*/
/*===========================================================================*/
public class GuiFairyShopList : GuiPageList
{
	/// <summary>
	/// Chooses the equipment type through GetEquipmentType. Max maps to the fairy type, the same as
	/// Fairy.
	/// </summary>
	public enum Kind
	{
		Job,
		Weapon,
		Fairy,
		Max
	}

	/// <summary>
	/// Per-slot data for one shop entry. Only the equipment key and the shop record key are kept.
	/// Both properties look them up again on every read and return null when the slot had no
	/// record.
	/// </summary>
	public class EquipmentItemInfo {

		private string                  m_ShopDataId;
		private string                  m_DataId;
		public GuiCardThumbnailList.ItemInfo m_ItemInfo;

		public EquipmentItemInfo(HashedSheet.HashedRecord data, NameSheet2.NameRecord shopData)
        {
			m_ShopDataId = (shopData != null ? shopData.GetRecordKey() : null);
			m_DataId     = (data     != null ? data    .GetKey() : null);
			// The thumbnail info is built once, here, from the record passed in, even when that
			// record is null for an empty slot.
			m_ItemInfo = new GuiCardThumbnailList.ItemInfo();
			m_ItemInfo.SetEquipment(data);
		}

		public NameSheet2.NameRecord shopData
        {
			get { return NameSheet2.Find(m_ShopDataId); }
		}

		public HashedSheet.HashedRecord equipmentData
        {
			// Always looks the key up under the fairy equipment type, whatever Kind the list uses.
			get { return Api.GetEquipmentDatasheetElem(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, m_DataId); }
		}
	}

	/*-----------------------------------------------------------------------*/
	/*! アイテム(1ページ分)の管理
	*/
	/*-----------------------------------------------------------------------*/
	public class EquipmentItem
	{
		/// <summary>
		/// Binds one created thumbnail card to the EquipmentItemInfo it currently shows. m_Info is
		/// null after ClearItem.
		/// </summary>
		public GuiCardThumbnailList.Item m_Item;
		public EquipmentItemInfo m_Info;

		public EquipmentItem(GuiCardThumbnailList.Item item) {
			m_Item = item;
		}

		/// <summary>
		/// Stores info before handing its thumbnail info to the card, so the row's SetCurrent can
		/// later compare against m_Info.
		/// </summary>
		public void SetItem(int idx, EquipmentItemInfo info) {
			m_Info = info;
			m_Item.SetItem(idx, info.m_ItemInfo);
		}

		public void ClearItem()
        {
			m_Info = null;
			m_Item.ClearItem();
		}

		public void SetFrame(HashedSheet.HashedRecord data, Ixrelin.Db.Api.EQUIPMENT_TYPE type)
        {
			// The frame class comes from the record's first flag, or 1 for an empty slot.
			m_Item.CardDisplayItem.SetSpriteFrameClass( (data != null ? data.GetFlag1() : 1 ) );
		}
	}

	public class ItemInfo : GuiPageList.ItemInfo<EquipmentItemInfo>
    {
		public ItemInfo(int idxPage, GuiPageList list, List<HashedSheet.HashedRecord> dataList, List<NameSheet2.NameRecord> shopDataList) : base(idxPage, list)
		{
			// Slot i of page p reads data index p * maxScreen + i. For example, with a maxScreen
			// of 10, slot 3 of page 1 reads entry 13. Indices past either list get a null record,
			// so the trailing slots of the last page are empty EquipmentItemInfo objects rather
			// than missing entries.
			for (int i = 0; i < m_ItemInfoArray.Length; ++i)
            {
				int             idxData  = idxPage * list.maxScreen + i;
				HashedSheet.HashedRecord         data     = idxData < dataList    .Count ? dataList    [idxData] : null;
				NameSheet2.NameRecord     shopData = idxData < shopDataList.Count ? shopDataList[idxData] : null;
				m_ItemInfoArray[i] = new EquipmentItemInfo(data, shopData);
			}
		}
	}

    /*-----------------------------------------------------------------------*/
    /*! アイテム(1行分)の管理
    */
    /*-----------------------------------------------------------------------*/
    public class Item : GuiPageList.Item<EquipmentItem> {
		public Item() { }

		/// <summary>
		/// Creates one card per slot from the resident card-frame thumbnail prefab and parents it
		/// under go. It adds the equipment, point-up and new-mark parts and places the card at the
		/// list's child position for that slot. The row is then deactivated.
		/// </summary>
		public override void Setup(GameObject owner, GameObject go) {
			base.Setup(owner, go);

			GameObject prefab        = Gui.Api.GetResource(Gui.GuiManager.ResourcePack.ResidentPack, Gui.GuiManager.ResidentResource.g_CardFrameThumbnail.ToString());
			GuiPageList guiPageList = (GuiPageList) m_BaseList;

			for (int i = 0; i < m_Items.Length; ++i) {
				GameObject                  objItem = Gui.Api.Instantiate(prefab);
				GuiCardThumbnailList.Item         item    = new GuiCardThumbnailList.Item(i);

				Ixrelin.Effect.Util.SetParent(objItem, go, true);
				m_Items[i] = new EquipmentItem(item);

				item.Create(owner, objItem);
				item.CardDisplayItem     .CreateEquipment();
				item.CardDisplayItem     .CreatePointUp();
				item.CardDisplayItem     .CreateNewMark();
				objItem.transform.localPosition = guiPageList.GetChildPos(i);
			}
			Gui.Util.SetActive(this.gameObject, false);
		}
		/// <summary>
		/// Returns null, so rows here offer no long-press buttons.
		/// </summary>
		public override GameObject[] GetLongPressButtonObjects() { return null; }
		public override void OnUpdate() {
			base.OnUpdate();

			// A row with no page bound does not update its cards.
			if( m_BaseItemInfo == null ) return;
			for( int i = 0; i < m_Items.Length; i++ ) {
				EquipmentItem item = m_Items[i];
				item.m_Item.OnUpdate();
			}
		}

		/// <summary>
		/// Sets point-up on each slot whose equipment key matches fairy and clears it on the
		/// others; a null fairy clears every slot. Returns true when any slot matched, which the
		/// list uses to pick the page. When no page is bound, it returns false without touching the
		/// cards.
		/// </summary>
		public bool SetCurrent(HashedSheet.HashedRecord fairy) {

			if( m_BaseItemInfo == null ) return false;
			ItemInfo info = (ItemInfo)m_BaseItemInfo;
			bool findFairy = false;

			for( int i = 0; i < m_Items.Length; i++ ) {
				EquipmentItem item = m_Items[i];
				EquipmentItemInfo itemInfo = item.m_Info;

				item.m_Item.CardDisplayItem.IsPointUp = (                         fairy            != null &&
														 itemInfo.equipmentData  != null &&
														 fairy          .GetKey() == itemInfo.equipmentData.GetKey());
				if( item.m_Item.CardDisplayItem.IsPointUp ) { findFairy = true; }
			}
			return findFairy;
		}

		public override void SetItem(int idxList, GuiCycleList.ItemInfo itemInfo) {
			ItemInfo        _itemInfo = (ItemInfo)itemInfo;
			GuiFairyShopList list      = (GuiFairyShopList)m_BaseList;
			// When no fairy is selected, falls back to the record that GetEquipmentDatasheetElem
			// returns for the list's type.
			HashedSheet.HashedRecord select_fairy  = list.SelectFairy != null ? list.SelectFairy : Api.GetEquipmentDatasheetElem(list.EquipType, false, false);

			base.SetItem(idxList, itemInfo);
			for( int i = 0; i < m_Items.Length; i++ ) {
				EquipmentItemInfo equipmentItemInfo = _itemInfo.m_ItemInfoArray[i];
				EquipmentItem item = m_Items[i];

				// Global slot index. For example, row 2 with 10 slots gives 20 for its first slot.
				int           idxData  = idxList * m_Items.Length + i;
				HashedSheet.HashedRecord       data     = equipmentItemInfo.equipmentData;
				NameSheet2.NameRecord   shopData = equipmentItemInfo.shopData;

				bool pointUp       = (data     != null && data.GetKey() == select_fairy.GetKey());
				bool isEquip       =  data     != null ? Api.GetFairyEquipmentList()   .Contains(data.GetKey())                             : false;
				// The new mark applies only when the term named by the shop record's third string
				// value reads "on".
				bool showNewMark   = (shopData != null && App.Api.GetTermString(shopData.GetValueString3(), null) == "on");

				item.SetItem(idxData, equipmentItemInfo);
				item.m_Item.CardDisplayItem.SetLevel(-1, -1);
				item.SetFrame(data, list.EquipType);
				// Both equipped flags follow membership in the fairy equipment list, and only
				// while ShowEquipCheck is set.
				item.m_Item.CardDisplayItem.IsEquipment           = item.m_Item.CardDisplayItem.IsEquipmentCurrentDeck = isEquip && list.ShowEquipCheck;
				item.m_Item.CardDisplayItem.IsPointUp             = pointUp;
				// An equipped fairy never shows the new mark, even when its term is on.
				item.m_Item.CardDisplayItem.IsNew                 = showNewMark && !isEquip;
			}
		}

		public override void ClearItem() {
			base.ClearItem();

			// After the base clears the row, each slot's info and card are cleared.
			for( int i = 0; i < m_Items.Length; i++ ) {
				EquipmentItem item = m_Items[i];
				item.ClearItem();
			}
		}
    }

    /*-----------------------------------------------------------------------*/
    /*! メンバ変数
    */
    /*-----------------------------------------------------------------------*/
	private Kind                            m_Kind = Kind.Fairy;

    private List<string>                    m_EquipmentList;		//! 表示に使うところのデータ
	/// <summary>
	/// Parallel lists filled by _BuildListInfo. Index i holds the equipment key (null when it did
	/// not resolve) and the shop record key of the i-th sorted entry. SetCurrent uses them to find
	/// a fairy's shop record.
	/// </summary>
	private List<string>                    m_DataIdList     = new List<string>();
	private List<string>                    m_ShopDataIdList = new List<string>();

    /// <summary>
    /// The current fairy, its shop record and the selected fairy are kept as keys and resolved
    /// through the properties below. An empty or null key yields null.
    /// </summary>
    private string                          m_CurrentFairy;
	private string                          m_CurrentFairyShopData;
	private string                          m_SelectFairy;

	private bool                            m_bShowEquipCheck = true;

	public Kind                kind		{ get { return m_Kind;	} set { m_Kind = value;	} }
	public Api.EQUIPMENT_TYPE  EquipType	{ get { return GetEquipmentType(m_Kind); } }

	public HashedSheet.HashedRecord CurrentFairy {
		get {
			return (string.IsNullOrEmpty(m_CurrentFairy) ? null : Api.GetEquipmentDatasheetElem(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, m_CurrentFairy));
		}
	}

	public NameSheet2.NameRecord CurrentFairyShopData {
		get {
			return (string.IsNullOrEmpty(m_CurrentFairyShopData) ? null : NameSheet2.Find(m_CurrentFairyShopData));
		}
	}

	public HashedSheet.HashedRecord SelectFairy {
		get { return (string.IsNullOrEmpty(m_SelectFairy) ? null : Api.GetEquipmentDatasheetElem(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, m_SelectFairy)); }
		// Stores only the key. Assigning null clears the selection, after which SetItem uses its
		// fallback record.
		set { m_SelectFairy = (value != null ? value.GetKey() : null); }
	}

    //! 表示する機器のリスト
    public List<string> EquipmentList { get { return m_EquipmentList; } set { m_EquipmentList = value; } }

	//! 装備中マークを表示するか
	public bool          ShowEquipCheck { get { return m_bShowEquipCheck; } set { m_bShowEquipCheck = value; } }

	public static Db.Api.EQUIPMENT_TYPE GetEquipmentType(Kind kind) {
		return ((kind == Kind.Job) ? (Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB) : (kind == Kind.Weapon) ? (Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON) : Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY);
	}

	/*-----------------------------------------------------------------------*/
	/*! 構築
	*/
	/*-----------------------------------------------------------------------*/
	public override void Create(GameObject itemPrefab) {
		m_iMaxRow = 2;
		m_iMaxCol = 5;
		base.Create(itemPrefab);
		// m_bCreateList stays false while the rows and list icons are built and is set to true
		// only after that.
		m_bCreateList = false;
		// Creates one row more than m_MaxColScreen, for example 6 rows when m_MaxColScreen is 5.
		for (int i = 1, j = 0; j < m_MaxColScreen + i; j++) {
			GuiFairyShopList.Item item = new GuiFairyShopList.Item();
			AddItem(item);
		}
		_AdjustListIconPos(75);
		m_CenterOnChild.enabled = true;
		_CreateListIcon();
		_UpdateListIcon( 0 );
		m_bCreateList = true;
	}

	/// <summary>
	/// Collects and sorts the shop records for fairies on sale, then resolves each one to equipment
	/// of EquipType and rebuilds the parallel key lists. It adds one page per count from
	/// _CalcPageCount and picks the first entry as current when none is set.
	/// </summary>
	protected override void _BuildListInfo() {
		int                         serial    = Api.GetCurrentCardDeck();
		Api.EQUIPMENT_TYPE          type      = EquipType;
		List<HashedSheet.HashedRecord>       fairyList = new List<HashedSheet.HashedRecord>();
		List<NameSheet2.NameRecord>   dataList  = new List<NameSheet2.NameRecord>();
		{
			dataList.Clear();
			bool    isTesting = false;
			// In testing mode, a record qualifies when its second string value is exactly
			// "fairy_sale_term2nd_only". Otherwise, it qualifies when the term named by that value
			// reads "on".
			if( Api.IsTestingMode() ) {
				isTesting = true;
			}
			foreach( var elem in NameSheet2.GetRecords() ) {
				if( ( isTesting && elem.GetValueString2() == "fairy_sale_term2nd_only" ) ||
				    ( !isTesting && App.Api.GetTermString( elem.GetValueString2(), null ) == "on" ) ) {
					bool    add   = false;
					// Insertion sort on the first int value, ascending. A record goes before the
					// first entry with a larger value, so equal values keep sheet order. For
					// example, with values [1, 3] a new 2 goes to index 1, and a new 3 is
					// appended.
					for( int i = 0; i < dataList.Count; ++i ) {
						if( elem.GetValueInt1() < dataList[ i ].GetValueInt1() ) {
							dataList.Insert( i, elem );
							add = true;
							break;
						}
					}
					if( add == false ) {
						dataList.Add( elem );
					}
				}
			}
		}

		int	count =_CalcPageCount(dataList.Count);

		// 装備リスト.
		fairyList.Clear();
		m_DataIdList.Clear();
		m_ShopDataIdList.Clear();
		for (int dataNo = 0; dataNo < dataList.Count; ++dataNo) {
			// A key that does not resolve stays as a null entry, so fairyList, dataList and both
			// key lists keep the same indices.
			HashedSheet.HashedRecord data = Api.GetEquipmentDatasheetElem(type, dataList[ dataNo ].GetValueString1());
			fairyList.Add(data);
			m_DataIdList.Add(data != null ? data.GetKey() : null);
			m_ShopDataIdList.Add(dataList[ dataNo ].GetRecordKey());
		}

		// ページ作成.
		for (int idxPage = 0; idxPage < count; ++idxPage) {
			// Every page receives the full lists and takes its own slice by page index.
			ItemInfo pageInfo = new ItemInfo(idxPage, this, fairyList, dataList);
			m_ItemInfoList.Add(pageInfo);
		}

		// カレント.
		if (fairyList.Count > 0 && m_CurrentFairy == null) {
			m_CurrentFairy = fairyList[0].GetKey();
			m_CurrentFairyShopData = dataList[ 0 ].GetRecordKey();
		}
	}

	/// <summary>
	/// Records fairy as current and takes the shop record key of the first entry with the same
	/// equipment key; when none matches, the previous shop key stays. A null fairy clears only the
	/// current key and returns before touching the rows.
	/// </summary>
	public void SetCurrent(HashedSheet.HashedRecord fairy) {
		if( fairy != null ) {
			m_CurrentFairy = fairy.GetKey();
			for( int i = 0; i < m_ShopDataIdList.Count; ++i ) {
				if( i < m_DataIdList.Count && m_DataIdList[ i ] == fairy.GetKey() ) {
					m_CurrentFairyShopData = m_ShopDataIdList[ i ];
					break;
				}
			}
		}
		else {
			m_CurrentFairy = null;
		}

		if( fairy == null ) return;

		// Only pages with a bound row are checked. A page whose row highlights the fairy becomes
		// the active index if it is not already.
		for( int i = 0; i < m_ItemInfoList.Count; i++ ) {
			ItemInfo info = (ItemInfo) m_ItemInfoList[i];
			Item     item = (Item)     GetItem(info);
			if (item == null) continue;

			bool bSetPointUp = item.SetCurrent(fairy);

			//どこか１ヶ所でポイントアップしていればいいので
			//手前のページでのポイントアップを最後に他のページで解除しないように分岐。
			if( bSetPointUp ) {
				if( i != CurrentIndex ) {
					SetActiveIndex( i );
				}
			}
		}
	}

	public GuiFairyShopList.EquipmentItem GetSelectItem()
	{
		// Returns the selected slot as found by the base list's generic lookup.
		EquipmentItem select_item = GetSelectItem<EquipmentItem>();
		return select_item;
	}
}
