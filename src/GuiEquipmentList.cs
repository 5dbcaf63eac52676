/*
 * Shows a paged grid of equipment thumbnails for jobs, weapons or fairies on top of GuiPageList.
 * _BuildListInfo turns a list of equipment keys into datasheet records and splits them into
 * per-page ItemInfo objects. Each page Item wraps card thumbnails in EquipmentItem objects, and
 * SetItem marks each thumbnail by comparing its record key with the selected or deck equipment and
 * with m_CurrentEquip. The kind value sets the row count and the per-thumbnail status objects at
 * creation, and the equipment type used for lookups. _Create can spread thumbnail creation across
 * frames, while Create runs it all in one call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Gui;
using Ixrelin.Effect;
using Api = Ixrelin.Db.Api;
using Util = Ixrelin.Gui.Util;

public class GuiEquipmentList : GuiPageList
{
	public enum Kind
	{
		Job,
		Weapon,
		Fairy,
		Max,
	}
	private Kind m_Kind;
	public Kind kind
	{
		get { return m_Kind; }
		// Setting kind reloads m_CurrentEquip at once because GetDeckEquip depends on the
		// EquipType derived from kind; the value then stays fixed until kind is set again.
		set { m_Kind = value; m_CurrentEquip = GetDeckEquip(); }
	}
	public Api.EQUIPMENT_TYPE EquipType
	{
		get { return GetEquipmentType(m_Kind); }
	}
	/// <summary>
	/// When non-null, this key list takes priority over the lists fetched from Api in
	/// _BuildListInfo.
	/// </summary>
	private List<string> m_EquipmentList = null;
	private HashedSheet.HashedRecord m_CurrentEquip = null;
	/// <summary>
	/// When set, it replaces the deck equipment as the reference for the equipped mark in SetItem.
	/// </summary>
	private HashedSheet.HashedRecord m_SelectEquip = null;
	public HashedSheet.HashedRecord CurrentEquip
	{
		get { return m_CurrentEquip; }
	}
	public HashedSheet.HashedRecord SelectEquip
	{
		get { return m_SelectEquip; }
		set { m_SelectEquip = value; }
	}
	public List<string> EquipmentList
	{
		get { return m_EquipmentList; }
		set { m_EquipmentList = value; }
	}
	/// <summary>
	/// Records in the same order as the key list; page p, slot j reads index p * maxScreen + j.
	/// </summary>
	private List<HashedSheet.HashedRecord> m_DataList = new List<HashedSheet.HashedRecord>();
	private bool m_bShowEquipCheck = true;
	public bool ShowEquipCheck
	{
		get { return m_bShowEquipCheck; }
		set { m_bShowEquipCheck = value; }
	}
	/// <summary>
	/// Passed to DeleteStatus when job thumbnails are built; Roll is the status object that SetItem
	/// later toggles.
	/// </summary>
	public static readonly GuiCardThumbnailList.CardDisplayItem.StatusObj[] s_NeedTypes = new GuiCardThumbnailList.CardDisplayItem.StatusObj[]
	{
		GuiCardThumbnailList.CardDisplayItem.StatusObj.Roll,
	};

	public class EquipmentItemInfo
	{
		public HashedSheet.HashedRecord m_Data;
		public GuiCardThumbnailList.ItemInfo m_ItemInfo;
		/// <summary>
		/// data is null for padding slots past the end of the list and is passed on unchanged.
		/// </summary>
		public EquipmentItemInfo(HashedSheet.HashedRecord data)
		{
			m_Data = data;

			m_ItemInfo = new GuiCardThumbnailList.ItemInfo();
			m_ItemInfo.SetEquipment(data);
		}
	}

	public class EquipmentItem
	{
		public GuiCardThumbnailList.Item m_Item = null;
		public EquipmentItemInfo m_Info = null;
		public EquipmentItem(GuiCardThumbnailList.Item item)
		{
			m_Item = item;
		}
		public void SetItem(int idx, EquipmentItemInfo info)
		{
			m_Info = info;
			m_Item.SetItem(idx, info.m_ItemInfo);
		}
		public void ClearItem()
		{
			m_Info = null;
			m_Item.CardDisplayItem.Clear();
		}
		public void SetFrame(HashedSheet.HashedRecord data, Api.EQUIPMENT_TYPE type)
		{
			// The frame class comes from the record's flag1, with 1 for an empty slot.
			m_Item.CardDisplayItem.SetSpriteFrameClass((null != data) ? data.GetFlag1() : 1);
			switch (type)
			{
			case Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB:
				{
					// The index stays -1 when there is no data or no RecordSheet9 record; the
					// frame is then enabled but given alpha 0, so it is hidden without being
					// deactivated.
					int jobIconIdx = -1;
					RecordSheet9.Record card = null;
					if (null != data)
					{
						card = RecordSheet9.Find(data.GetKey());
						if (null != card)
						{
							jobIconIdx = card.GetGroup();
						}
					}
					m_Item.CardDisplayItem.SetJobIcon(jobIconIdx);
					Util.SetEnable(m_Item.CardDisplayItem.Frame, true);
					Util.SetAlpha(m_Item.CardDisplayItem.Frame, (jobIconIdx == -1) ? 0 : 1);
				}
				break;

			case Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON:
				// An empty slot passes -1 as the rarity.
				m_Item.CardDisplayItem.SetWeaponRareIcon(null != data ? data.GetFlag1() : -1);
				break;

			case Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY:
				break;
			}
		}
	}


	public class ItemInfo : GuiPageList.ItemInfo<EquipmentItemInfo>
	{
		public ItemInfo(int idxPage, GuiPageList list, List<HashedSheet.HashedRecord> dataList) : base(idxPage, list)
		{
			for (int j = 0; j < m_ItemInfoArray.Length; j++)
			{
				// With maxScreen 5, page 2, slot 3 gives idx 13; any idx at or past dataList.Count
				// yields a null record, so the last page is padded.
				int idx = idxPage * list.maxScreen + j;
				HashedSheet.HashedRecord data = (idx < dataList.Count) ? (dataList[idx]) : null;
				m_ItemInfoArray[j] = new EquipmentItemInfo(data);
			}
		}
	}
	public class Item : GuiPageList.Item<EquipmentItem>
	{
		public Item() : base() { }

		/// <summary>
		/// Instantiates one thumbnail per slot under go and yields whenever the init timer reports
		/// its step used up, restarting the timer afterwards.
		/// </summary>
		public IEnumerator _Setup(GameObject owner, GameObject go)
		{
			GameObject itemPrefab = Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardFrameThumbnail.ToString());

			GuiPageList list = (GuiPageList)m_BaseList;
			for (int i = 0; i < m_Items.Length; i++)
			{
				GameObject itemObj = Ixrelin.Gui.Api.Instantiate(itemPrefab);

				var cardThumb = new GuiCardThumbnailList.Item(i);

				// 子描画オブジェクトに設定.
				Ixrelin.Effect.Util.SetParent(itemObj, go, true);

				// 擬似的なサムネイルアイテム
				m_Items[i] = new EquipmentItem(cardThumb);
				cardThumb.Create(owner, itemObj);

				cardThumb.CardDisplayItem.CreateEquipment();
				cardThumb.CardDisplayItem.CreatePointUp();
				cardThumb.CardDisplayItem.CreateNewMark();

				// The && test uses Unity's object-to-bool conversion, so a missing list skips the
				// job-only setup.
				GuiEquipmentList equipList = list as GuiEquipmentList;
				if (equipList && equipList.kind == GuiEquipmentList.Kind.Job)
				{
					cardThumb.CardDisplayItem.CreateStatus();
					cardThumb.CardDisplayItem.DeleteStatus(s_NeedTypes);
					cardThumb.CardDisplayItem.IsEnableRole = true;
				}

				itemObj.transform.localPosition = list.GetChildPos(i);

				if (Util.s_InitTimer.IsStep("GuiEquipmentList _Setup"))
				{
					yield return null;
					Util.s_InitTimer.Start();
				}
			}
			// The page object starts inactive after its thumbnails are built.
			Util.SetActive(gameObject, false);
		}
		public override void Setup(GameObject owner, GameObject go)
		{
			base.Setup(owner, go);
		}
		public override GameObject[] GetLongPressButtonObjects()
		{
			return null;
		}

		// 毎フレーム呼ばれるリストアイテム更新(スクロール時に呼ばれる場合がある).
		public override void OnUpdate()
		{
			base.OnUpdate();
			// Cards are updated only after a page has been given item info.
			if (m_BaseItemInfo != null)
			{
				for (int i = 0; i < m_Items.Length; i++)
				{
					EquipmentItem item = m_Items[i];
					item.m_Item.OnUpdate();	// カード更新
				}
			}
		}
		public override void SetItem(int idxList, GuiCycleList.ItemInfo itemInfo)
		{
			ItemInfo info = (ItemInfo)itemInfo;
			GuiEquipmentList list = (GuiEquipmentList)m_BaseList;

			// The equipped mark follows the selection if there is one; otherwise it follows the
			// deck equipment fetched now, not the m_CurrentEquip snapshot.
			HashedSheet.HashedRecord deckEquip = list.SelectEquip != null ? (list.SelectEquip) : (list.GetDeckEquip());

			// アイテム情報をセット.
			base.SetItem(idxList, itemInfo);
			for (int i = 0; i < m_Items.Length; i++)
			{
				EquipmentItemInfo iteminfo = info.m_ItemInfoArray[i];
				EquipmentItem item = m_Items[i];

				// With 5 slots per page, page 2, slot 1 gives 11.
				int idxData = idxList * m_Items.Length + i;

				// カード情報表示
				HashedSheet.HashedRecord cardData = iteminfo.m_Data;

				// 装備中武器
				bool isEquip = (cardData != null && deckEquip != null) ? (cardData.GetKey() == deckEquip.GetKey()) : (false);
				// The change mark compares the key with m_CurrentEquip and is shown only when
				// ShowEquipCheck is true.
				bool isPointUp = (cardData != null && list.CurrentEquip != null) ? (cardData.GetKey() == list.CurrentEquip.GetKey()) : (false);

				bool isNew = false;





				item.SetItem(idxData, iteminfo);
				item.m_Item.CardDisplayItem.SetLevel(-1, -1);

				item.SetFrame(cardData, list.EquipType);

				// 「装備中」アイコン.
				item.m_Item.CardDisplayItem.IsEquipment = item.m_Item.CardDisplayItem.IsEquipmentCurrentDeck = isEquip;

				// 「変更中」アイコン.
				item.m_Item.CardDisplayItem.IsPointUp = isPointUp && list.ShowEquipCheck;

				switch (list.EquipType)
				{
				case Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB:
					{
						isNew = (cardData != null) && Api.IsJobNewIcon(GuiCardDeckList.GetCurrentDeck(), cardData.GetKey());

						// Roles are shown only for a non-empty slot in the CardDeckParty menu
						// mode, and the Roll status object is toggled to match.
						bool isRole = (cardData != null) && (GuiManager.Instance.menuMode == GuiManager.MenuMode.CardDeckParty && list.EquipType == Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);
						item.m_Item.CardDisplayItem.IsEnableRole = isRole;
						Util.SetActive(item.m_Item.CardDisplayItem.GetStatusObj(GuiCardThumbnailList.CardDisplayItem.StatusObj.Roll), isRole);
						if (cardData != null)
						{
							RecordSheet9.Record card = RecordSheet9.Find(cardData.GetKey());
							item.m_Item.CardDisplayItem.SetRoleIcon(card);
						}
					}
					break;

				case Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON:
					// The weapon new flag is keyed by the group of the current deck's job card
					// together with the weapon key.
					isNew = (cardData != null) && Api.IsWeaponNewIcon((Api.JOB_TYPE)Util.GetJobCard(GuiCardDeckList.GetCurrentDeck()).getJobCard().GetGroup(), cardData.GetKey());
					break;

				case Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY:
					isNew = (cardData != null) && Api.IsFairyNewIcon(cardData.GetKey());
					break;
				}



				// Empty slots always end with isNew false.
				item.m_Item.CardDisplayItem.IsNew = isNew;
			}
		}

		public override void ClearItem()
		{
			for (int i = 0; i < m_Items.Length; i++)
			{
				EquipmentItem item = m_Items[i];
				// Slots are skipped if _Setup has not filled them.
				if (item != null)
				{
					item.ClearItem();
				}
			}
		}
	}

	/// <summary>
	/// Any kind other than Job or Weapon, including Max, maps to the fairy type.
	/// </summary>
	public static Api.EQUIPMENT_TYPE GetEquipmentType(Kind kind)
	{
		return
			(kind == GuiEquipmentList.Kind.Job) ? (Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB) :
			(kind == GuiEquipmentList.Kind.Weapon) ? (Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON) :
			(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY);
	}

	/// <summary>
	/// Fairy lists use two rows and the others use one, all with five columns; m_bCreateList stays
	/// false while the page items are built.
	/// </summary>
	public IEnumerator _Create(GameObject itemPrefab)
	{
		switch (kind)
		{
		case Kind.Job:
			m_iMaxRow = 1;
			break;
		case Kind.Weapon:
		default:
			m_iMaxRow = 1;
			break;
		case Kind.Fairy:
			m_iMaxRow = 2;
			break;
		}
		m_iMaxCol = 5;

		base.Create(itemPrefab);

		m_bCreateList = false;

		int iCacheCount = 1;

		// The list builds one more page item than m_MaxColScreen.
		for (int i = 0; i < m_MaxColScreen + iCacheCount; i++)
		{
			var item = new Item();

			var go = _BeforeSetup();	// GameObject生成.

			// InitItemとSetupを分割して順にInitItemしてく対応
			var initItem = item._Setup(this.gameObject, go);
			// An iterator body does not run until MoveNext, so Setup runs before any thumbnail is
			// created.
			item.Setup(this.gameObject, go);
			while (initItem.MoveNext())
			{
				yield return null;
			}

			_AfterSetup(item, go);
		}

		_AdjustListIconPos(175);	// アイコンリストの座標を補正.
		m_CenterOnChild.enabled = true;
		_CreateListIcon();			// アイコンハイライトを製作
		_UpdateListIcon(0);			// アイコンハイライトと左右のスクロールボタンを更新

		m_bCreateList = true;

		yield return null;
	}

	public override void Create(GameObject itemPrefab)
	{
		// Draining the iterator here makes every yield in _Setup and _Create return immediately,
		// so the whole list is built within this call.
		var itr = _Create(itemPrefab);
		while (itr.MoveNext());
	}
	/// <summary>
	/// リスト情報作成.
	/// </summary>
	protected override void _BuildListInfo()
	{
		Api.EQUIPMENT_TYPE equipType = EquipType;
		List<string> equipList = null;
		// The source order is the explicit list, then the fairy list, then the list for the
		// current deck index and type.
		if (m_EquipmentList != null)
		{
			equipList = m_EquipmentList;
		}
		else if (m_Kind == Kind.Fairy)
		{
			equipList = Api.GetFairyEquipmentList();
		}
		else
		{
			int deck = (int)GuiCardDeckList.GetCurrentDeck();
			equipList = Api.GetEquipmentList(deck, equipType);
		}

		int pageCount = _CalcPageCount(equipList.Count);

		// Records are rebuilt on each call; each ItemInfo copies its records into
		// EquipmentItemInfo objects when constructed.
		m_DataList.Clear();
		for (int i = 0; i < equipList.Count; i++)
		{
			m_DataList.Add(Api.GetEquipmentDatasheetElem(equipType, equipList[i]));
		}

		// リスト情報分、要素を作る.
		for (int i = 0; i < pageCount; i++)
		{
			ItemInfo itemInfo = new ItemInfo(i, this, m_DataList);
			m_ItemInfoList.Add(itemInfo);
		}
	}
	public EquipmentItem GetSelectItem()
	{
		var item = GetSelectItem<EquipmentItem>();

		return item;
	}
	public HashedSheet.HashedRecord GetDeckEquip()
	{
		// For fairies both deck flags are false, because IsSubDeck and IsPartyDeck return false
		// for any type other than job and weapon.
		Api.EQUIPMENT_TYPE eqType = EquipType;

		bool sub = IsSubDeck();
		bool party = IsPartyDeck();
		HashedSheet.HashedRecord eq = Api.GetEquipmentDatasheetElem(eqType, sub, party);

		return eq;
	}
	public bool IsSubDeck()
	{
		// Job and weapon follow the deck list's sub-deck state; every other type returns false.
		switch (EquipType)
		{
		case Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB:
		case Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON:
			return GuiCardDeckList.IsSubDeck();
		}
		return false;
	}
	public bool IsPartyDeck()
	{
		switch (EquipType)
		{
		case Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB:
		case Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON:
			return GuiCardDeckList.IsPartyDeck();
		}
		return false;
	}
}
