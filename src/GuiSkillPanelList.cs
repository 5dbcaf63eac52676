/*
 * Builds a fixed list of MAX_PANEL items, each with a button that calls CLICK_BUTTON_FUNC and
 * plays no sound effect, and maps a pressed button back to its item.
 */
using UnityEngine;
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.Db;

public class GuiSkillPanelList : GuiBaseList
{
	public Ixrelin.Db.DbManager.ElementSheet	m_Sheet;

	public const int MAX_PANEL = 16;
	public const int MAX_ELEMENT = 3;

	public GuiSkillPanelList() : base()
	{
	}

	// 子クラスで上書きしてください。
	protected override void _OnStart()
	{
	}
	
	public override void Create( GameObject itemPrefab )
	{
		base.Create( itemPrefab );
		
		// Item depth is raised by 20 after the base setup and before any item is added.
		m_ItemDepth += 20;

		// リストを作成
		for ( int i = 0; i < MAX_PANEL; ++ i )
		{
			Item item = new Item();

			// アイテムを追加
			AddItem( item);
			
			// Up ボタン
			GameObject up = _SetUpButton( item.gameObject, this.gameObject, CLICK_BUTTON_FUNC, "", "Button" );
			Ixrelin.Gui.Util.SetUpButtonSE( up, Ixrelin.Gui.Constants.SoundEffectKind.None );
		}
	}

	// ボタンからGuiCycleListのオブジェクトを返す仮想関数
	protected override GameObject _GetListObjectFromButton( GameObject pressed )
	{
		// リストアイテム情報を取得（ボタンの親にGuiListItemが設定されているはず）
		GameObject obj = pressed.transform.parent.gameObject;
		// This relies on Create placing each button directly under its item's object.
		return obj;
	}

	public class Item : GuiBaseList.Item
	{
		public Item() : base()
		{
		}
		public override void Setup( GameObject owner, GameObject go )
		{
			base.Setup( owner, go );
		}
	}
}
