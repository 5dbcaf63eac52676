/*
 * Lists follow-player pages, each in a fixed 800x480 cell. Each Item wraps a GuiPlayerInfomation
 * panel bound to one outer player. Initialize must be called to create that panel before OnUpdate
 * forwards per-frame updates to it.
 */
using UnityEngine;


public class GuiFollowItemList : GuiBaseList {

	public class Item : GuiBaseList.Item
	{
		GuiOuterPlayerInfo.GuiPlayerInfomation _info = new GuiOuterPlayerInfo.GuiPlayerInfomation();
		Ixrelin.Db.DbManager.OuterPlayer _player;
		string _itemName = string.Empty;


		public Item (string itemName, Ixrelin.Db.DbManager.OuterPlayer player)
		{
			_itemName = itemName;
			_player = player;
		}

		public GuiOuterPlayerInfo.GuiPlayerInfomation Info {
			get {
				return _info;
			}
		}

		public string ItemName {
			get {
				return _itemName;
			}
		}
		
		public override void Setup (GameObject owner, GameObject go)
		{
			base.Setup (owner, go);
		}
		
		/// <summary>
		/// Creates the panel with the Follow resource type at the given index, then binds the
		/// player passed to the constructor.
		/// </summary>
		public void Initialize (GameObject owner, GameObject resource, int index)
		{
			_info.Create( GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.Follow, resource, owner, index );
			_info.OuterPlayer = _player;
		}
		public override void OnUpdate()
		{
			_info.Update();
		}
	}
	
	private Ixrelin.Gui.GuiManager.MenuMode m_Kind;
	public Ixrelin.Gui.GuiManager.MenuMode kind{
		set{ m_Kind = value;}
		get{ return m_Kind;}
	}

	UIAtlas m_OriginalAtlas;
	string m_OriginalSpriteName;

	UIAtlas _atlas;
	public UIAtlas Atlas { set{ _atlas = value; }}

public override void Create(GameObject itemPrefab)
	{
		base.Create(itemPrefab);
		m_CenterOnChild.enabled = false;
		m_Panel.widgetsAreStatic = true;
		m_Grid.Reposition();
	}

	public override float cellWidth { get { return 800F; } }
	public override float cellHeight { get { return 480F; } }

	public	void	RemoveAll()
	{	
	}

	public bool IsDictionary()
	{
		return m_Kind == Ixrelin.Gui.GuiManager.MenuMode.CardDictionary;
	}
	
	/// <summary>
	/// Buttons sit one level below their list item, so the pressed object's parent is returned as
	/// the item object.
	/// </summary>
	protected override GameObject _GetListObjectFromButton( GameObject pressed )
	{
		GameObject gameObj = pressed.transform.parent.gameObject;
		return gameObj;
	}
	
	
	protected override void _OnStart()
	{
		base._OnStart();
	}
	protected override void _OnUpdate()
	{
		base._OnUpdate();
	}

}
