/*
 * Builds the rows of a region info list, each showing either an item or a route lock.
 * Item.Initialize receives the row's object directly and takes one of two paths. If the item name
 * has a StringRecordSheet record, the row shows the item's name, managed key count and icon.
 * Otherwise the name is treated as a route lock key: the row shows the lock state, up to three
 * lock conditions or a help text, and an unlock button. The list itself is 800 wide, and each cell
 * is as tall as the public height field.
 */
using System.IO;
using UnityEngine;

using Ixrelin;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Gui;
using Ixrelin.Field;

public class GuiRegionInfoItemList : GuiBaseList
{
	private GuiManager.MenuMode m_Kind;
	private UIAtlas m_OriginalAtlas = null;
	private string m_OriginalSpriteName = null;
    private UIAtlas _atlas = null;
	/// <summary>
	/// Row height returned by cellHeight. Set it before the grid lays the rows out.
	/// </summary>
	public int height = 200;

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
		private DbManager.OuterPlayer _player = null;
        private string _arg0;
        private string _arg1;
        private string _arg2;
        private string _itemName = string.Empty;

        public string ItemName { get { return _itemName;} }
        public Item(string itemName, string arg0, string arg1, string arg2)
		{
            _itemName = itemName;
            _arg0 = arg0;
            _arg1 = arg1;
            _arg2 = arg2;
		}
		public override void Setup( GameObject owner, GameObject go )
		{
			base.Setup( owner, go );
		}
		public void Initialize(GameObject owner, GameObject resource,GuiAtlasData atlas)
		{
            var inst = Ixrelin.Db.Api.GetRegionSaveData();
            //分岐条件
            StringRecordSheet.StringRecord itemData = StringRecordSheet.Find(_itemName);
            ItemSheet9.ItemEntry keyItemData = ItemSheet9.Find(_itemName);
            // アイテム
            if (itemData != null)
            {
                Util.SetText(Util.GetComponent<UILabel>(resource, "Label_Item"), Util.GetGuiText(itemData.GetStringValue1()), true);
                // The count label shows the managed key count stored for this same item name, as
                // text.
                Util.SetText(Util.GetComponent<UILabel>(resource, "Label_Num"), Util.GetGuiText(Ixrelin.Db.Api.GetManagementKeyCount(_itemName).ToString()), true);
                UISprite itemicon = Util.GetComponent<UISprite>(resource, "Sprite_Icon");
                Util.SetSprite(itemicon, itemData.GetStringValue3(), atlas.GetAtlas());
            }
            else
            { 
                // Lock state is looked up for the current region name paired with this row's item
                // name.
                Ixrelin.Field.Api.RouteLockInfo info = new Ixrelin.Field.Api.RouteLockInfo(Ixrelin.Db.Api.GetRegionName(), _itemName);
                Util.SetText(Util.GetComponent<UILabel>(resource, "Label_Title2"), Util.GetGuiText(keyItemData.GetTextValue3()), true);
			// ルートロック状態を設定する
				if( info.lockType == Ixrelin.Field.Api.RouteLockInfo.LockType.Stop )
				{
					// 開けなくなっている
					Util.SetWidgetEnable(Util.FindAllChildrenGameObject(resource, "Icon_Release"), false, true);
				}
				else if( info.IsLock() )
				{
					// ロック中
					Util.SetWidgetEnable(Util.FindAllChildrenGameObject(resource, "Icon_Release"), false, true);
				}
				else
				{
					// フリー（フリーならunLockが正常なんだけど・・・）
					Util.SetWidgetEnable(Util.FindAllChildrenGameObject(resource, "Icon_UnRelease"), false, true);
				}


				// There are only three condition slots, so a fourth or later condition in
				// conditionList is never shown.
				GameObject[] lock_item = new GameObject[]
				{
					Util.FindAllChildrenGameObject(resource, "Lock_item1"),
					Util.FindAllChildrenGameObject(resource, "Lock_item2"),
					Util.FindAllChildrenGameObject(resource, "Lock_item3"),
				};
				GameObject help =  Util.FindAllChildrenGameObject(resource, "help");

				// Condition-based locks hide the help text and fill slot i from condition i. For
				// example, with two conditions, slots 1 and 2 are filled and slot 3 is hidden.
				if( info.lockType == Ixrelin.Field.Api.RouteLockInfo.LockType.Condition
					|| info.lockType == Ixrelin.Field.Api.RouteLockInfo.LockType.ImageCondition
				)
				{
					Util.SetActive(help, false);
					for( int i = 0; i < lock_item.Length; i++)
					{
						if( info.conditionList.Count > i)
						{
							Ixrelin.Field.Api.RouteLockInfo.Condition condition = info.conditionList[i];

							StringRecordSheet.StringRecord data = StringRecordSheet.Find(info.conditionList[i].stringArg1);
							// The "$reg_info_050" template is formatted with condition.value as
							// {0} and condition.integerArg as {1}.
							Util.SetText(Util.GetComponent<UILabel>(lock_item[i], "Label_Item"), Util.GetGuiText(string.Format(Util.GetGuiText("$reg_info_050").GetText(), condition.value, condition.integerArg)), true);
							// Both references start as the slot's own sprite. One is nulled below,
							// so the sprite goes to exactly one of the two icon argument
							// positions.
							UISprite icon_unlock = lock_item[i].GetComponent<UISprite>();
							UISprite icon_lock   = lock_item[i].GetComponent<UISprite>();
							if (condition.conditionType == Ixrelin.Field.Api.RouteLockInfo.Condition.ConditionType.GlobalCounter)
							{
								icon_unlock = null;
							}
							else
							{
								icon_lock = null;
							}
							
							// GlobalCounter conditions pass the sprite in the last (icon_lock)
							// position, and other conditions pass it in the icon_unlock position.
							// Every other widget argument is null.
							GuiRouteLock.UpdateConditionRouteLock( condition, atlas == null ? null : atlas.GetAtlas(), null, null, null, null, null, null, null, null, null,
							                                      icon_unlock, null, null, null, null, null, null, null, null, icon_lock );
						}
						else
						{
							Util.SetActive(lock_item[i], false);
						}
					}
				}
				else
				{
					// Any other lock type hides all three slots and shows help text instead:
					// "$reg_info_120" for Stop, "$reg_info_110" otherwise.
					foreach( GameObject item in lock_item)
					{
						Util.SetActive(item, false);
					}

					if( info.lockType == Ixrelin.Field.Api.RouteLockInfo.LockType.Stop )
					{
						Util.SetText(Util.GetComponent<UILabel>(help, "Label_help"), Util.GetGuiText("$reg_info_120"), true);
					}
					else
					{
						Util.SetText(Util.GetComponent<UILabel>(help, "Label_help"), Util.GetGuiText("$reg_info_110"), true);
					}
				}
				// The handler name ends with _arg2, so the owner can tell rows apart. For example,
				// _arg2 "3" gives "__OnClickDisplayUnlockWindow3".
				var btn = Util.SetUpButton(resource, owner, "__OnClickDisplayUnlockWindow" + _arg2, "$reg_info_080", "Button");
				Util.SetUpButtonSE (btn, Constants.SoundEffectKind.system_se_decision_01);
            }
		}

		public override void OnUpdate()
		{

		}
	}

	override public void Create( GameObject itemPrefab )
	{
		base.Create( itemPrefab );

		// Snapping to a child is turned off and widgets are marked static before the grid is
		// repositioned once.
		m_CenterOnChild.enabled = false;
		m_Panel.widgetsAreStatic = true;
		m_Grid.Reposition();
	}

	override public float cellWidth
	{
		get { return 800; }
	}

	override public float cellHeight
	{
		get { return height; }
	}

	public void RemoveAll()
	{
	}

	public bool IsDictionary()
	{
		return (m_Kind == GuiManager.MenuMode.CardDictionary);
	}

	override protected GameObject _GetListObjectFromButton( GameObject pressed )
	{
		// Buttons sit directly under their row object, so the pressed object's parent is returned
		// as the list entry.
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
	}
}
