/*
 * Lists reward items as name, count and icon rows in an 800 by 180 grid. Each Item takes its name
 * and count from the constructor, and Setup fills the labels from that name's StringRecordSheet
 * record. Create records the first row's atlas and sprite name. Each frame, _OnUpdate looks every
 * record up again and resets each thumbnail's sprite name.
 */
using System;
using System.Linq;
using System.IO;
using UnityEngine;

using Ixrelin;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Gui;

public class GuiRewardItemList : GuiBaseList
{
	private const string SPRITE_NAME_QUESTION = "icon_question";

	private GuiManager.MenuMode m_Kind;
	private UIAtlas m_OriginalAtlas = null;
	private string m_OriginalSpriteName = null;
    private UIAtlas _atlas = null;


	/// <summary>
	/// Set-only. The atlas is applied in _OnUpdate to records whose IntValue1 is 4 or 11.
	/// </summary>
	public UIAtlas Atlas
	{
		set { _atlas = value; }
	}
    public GuiManager.MenuMode kind
	{
		get { return m_Kind; }
		set { m_Kind = value; }
	}
    public class Item : GuiBaseList.Item
	{
        private UISprite m_Thumbnail = null;
        private int _itemCount;
        private string _itemName = string.Empty;

        public string ItemName { get { return _itemName; } }
        public UISprite Thumbnail { get { return m_Thumbnail; } }

        public Item(string itemName, int itemCount)
		{
            _itemName = itemName;
            _itemCount = itemCount;
		}
        public override void Setup(GameObject owner, GameObject go)
		{
            base.Setup( owner, go );

			// StringValue1 of this record gives the item name label.
			StringRecordSheet.StringRecord item = StringRecordSheet.Find(_itemName);

			m_Thumbnail = Util.GetComponent<UISprite>(go, "Sprite_Icon", false);
            UILabel item_name = Util.GetComponent<UILabel>(go, "Label_Item", false);
            Util.SetText(item_name, Util.GetGuiText(item.GetStringValue1()),true);
            UILabel item_itemCount = Util.GetComponent<UILabel>(go, "Label_Num", false);
            Util.SetText(item_itemCount, Util.GetGuiText(_itemCount.ToString()),true);
        }

        private void _Clear()
		{
			m_Thumbnail.color = Color.white;
			m_Thumbnail.enabled = true;
		}

		public override void OnUpdate()
		{

		}
	}

	override public void Create( GameObject itemPrefab )
	{
		base.Create( itemPrefab );

		// リスト項目のテクスチャとしてアトラスとスプライト名を
		// いちばん最初に保存しておく
		if( 0 < m_ItemList.Count )
        {
            // Only the first row's thumbnail atlas and sprite name are kept.
            var item = (GuiRewardItemList.Item)GetItem(0);
            UISprite thumbnail = item.Thumbnail;

			if( thumbnail != null )
			{
				m_OriginalAtlas = thumbnail.atlas;
				m_OriginalSpriteName = thumbnail.spriteName;
			}
		}

		m_Panel.widgetsAreStatic = true;
		m_Grid.Reposition();
	}

	override public float cellWidth
	{
		get { return 800; }
	}

	override public float cellHeight
	{
		get { return 180; }
	}


	public bool IsDictionary()
	{
		return (m_Kind == GuiManager.MenuMode.CardDictionary);
	}

	override protected GameObject _GetListObjectFromButton( GameObject pressed )
	{
		GameObject parent = pressed.transform.parent.gameObject;

		return (parent);
	}

	override protected void _OnStart()
	{
		base._OnStart();
	}

	override protected void _OnUpdate()
	{
		base._OnUpdate();

		for (int i = 0; i < m_ItemList.Count; ++i)
		{
			var item = (GuiRewardItemList.Item)GetItem(i);

			string item_name = item.ItemName;

			StringRecordSheet.StringRecord data = StringRecordSheet.Find(item_name);


			if (item.Thumbnail != null)
			{

				// Only records of type 4 or 11 switch to the assigned atlas, and only when one is
				// set and differs from the current atlas.
				if (data.GetIntValue1() == 4 || data.GetIntValue1() == 11)
				{
					if (_atlas && item.Thumbnail.atlas != _atlas && _atlas != null)
					{
						item.Thumbnail.atlas = _atlas;
					}
				}
				// The sprite name comes from StringValue3 on every frame, whether or not the atlas
				// changed.
				item.Thumbnail.spriteName = data.GetStringValue3();
			}
		}
	}

}
