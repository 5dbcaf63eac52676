using UnityEngine;

public class GuiFieldMenuList : GuiBaseList {
	/*-----------------------------------------------------------------------*/
	/*! 構築
	*/
	/*-----------------------------------------------------------------------*/
	public override void Create(GameObject itemPrefab) {
		// The base list is built before any item is added.
		base.Create(itemPrefab);
		GuiFieldMenuList.Item item = new GuiFieldMenuList.Item();
		AddItem(item);
		// Centers on the added item at once, without animating.
		m_CenterOnChild.CenterOn(item.gameObject.transform, false);
	}

	//! Use this for initialization
	void Start () {
	}
	
	//! Update is called once per frame
	void Update () {
	}
	/*-----------------------------------------------------------------------*/
	/*! リスト：アイテム
	*/
	/*-----------------------------------------------------------------------*/
	public class Item : GuiBaseList.Item
	{
		public Item() {
		}

		public override void Setup(GameObject owner, GameObject go) {
			base.Setup( owner, go );
		}
	}
}
