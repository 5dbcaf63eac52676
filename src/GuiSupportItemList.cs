/*
 * Scrolling list of support player entries with a fixed 800 by 360 cell size. Each Item pairs a
 * DbManager.OuterPlayer with a GuiPlayerInfomation view: Initialize builds the view with the
 * Support resource type and assigns the player, and OnUpdate passes each frame's update to it.
 */
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.Gui;

public class GuiSupportItemList : GuiBaseList
{
	public class Item : GuiBaseList.Item
	{
		public DbManager.OuterPlayer _player;
		/// <summary>
		/// Created with each item and filled by Initialize.
		/// </summary>
		GuiOuterPlayerInfo.GuiPlayerInfomation _info = new GuiOuterPlayerInfo.GuiPlayerInfomation();
		string _itemName = string.Empty;

		public Item(string itemName, DbManager.OuterPlayer player)
		{
			_itemName = itemName;
			_player = player;
		}
		
		public GuiOuterPlayerInfo.GuiPlayerInfomation Info 
		{
			get {return _info; }
		}

		public string ItemName
		{
			get { return _itemName; }
		}
		
		#region GuiBaseList.Item
		public override void Setup( GameObject owner, GameObject go ) 
		{
			base.Setup( owner, go );
		}
		#endregion
		
		#region implemented abstract members of GuiBaseList.ItemBase
		public void Initialize(GameObject owner, GameObject resource, int index)
		{
			// Creates the view from the resource and index, then gives it the player.
			_info.Create(GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.Support, resource, owner, index);
			_info.OuterPlayer = _player;
		}
		
		public override void OnUpdate() 
		{
			_info.Update();
		}
		#endregion
	}

	GuiManager.MenuMode m_Kind;
	public GuiManager.MenuMode kind { get{ return m_Kind; } set{ m_Kind = value; } }

	UIAtlas m_OriginalAtlas;
	string m_OriginalSpriteName;

	UIAtlas _atlas;
	public UIAtlas Atlas { set { _atlas = value; } }

	#region implemented abstract members of GuiBaseList
	public override void Create( GameObject itemPrefab )
	{
		base.Create( itemPrefab );
		// Turns centring off and marks widgets static, then lays out the grid once.
		m_CenterOnChild.enabled = false;
		m_Panel.widgetsAreStatic = true;
		m_Grid.Reposition();
	}
	public override float cellWidth
	{
		get {return 800;}
	}
	
	public override float cellHeight
	{
		get {return 360;}
	}
	
	public void RemoveAll()
	{
	}
	
	public bool IsDictionary()
	{
		return m_Kind == GuiManager.MenuMode.CardDictionary;
	}
	
	protected override GameObject _GetListObjectFromButton(GameObject pressed)
	{
		// Buttons sit one level below the item's top object, so the parent is returned as the list
		// item.
		GameObject top = pressed.transform.parent.gameObject;
		return top;
	}
	
	protected override void _OnStart()
	{
		base._OnStart();
	}
	
	protected override void _OnUpdate()
	{
		base._OnUpdate();
	}
	#endregion
}
