/*
 * Shows the entries of a help list or a story list as buttons. The caller assigns one or both list
 * fields before Create. When both are set, help entries come first, then story entries. Every item
 * uses the main-menu icon for the current menu mode.
 */
using UnityEngine;

public class GuiHelpSubList : GuiBaseList
{
	public class Item : GuiBaseList.Item
	{
		Ixrelin.Db.DbManager.HelpItem m_HelpItem;
		Ixrelin.Db.DbManager.StoryItem m_StoryItem;
		UISprite m_Sprite_Icon;

		/// <summary>
		/// An item holds either a help entry or a story entry; the other field stays null.
		/// </summary>
		public Item( Ixrelin.Db.DbManager.HelpItem item)
		{					
			m_HelpItem = item;
		}
		public Item( Ixrelin.Db.DbManager.StoryItem item)
		{					
			m_StoryItem = item;
		}
		public override void Setup( GameObject owner, GameObject go )
		{
			base.Setup( owner, go );
			m_Sprite_Icon = Ixrelin.Gui.Util.GetComponent<UISprite>( go, "Sprite_Icon" );
			Ixrelin.Gui.Util.SetSprite( m_Sprite_Icon, Ixrelin.Gui.GuiManager.Instance.GetMainMenuIconId( Ixrelin.Gui.GuiManager.Instance.menuMode ), null);
		}
	}
	
	public Ixrelin.Db.DbManager.HelpListItem m_HelpListItem;
	public Ixrelin.Db.DbManager.StoryListItem m_StoryListItem;

	public override void Create(GameObject itemPrefab)
	{
		base.Create(itemPrefab);
		// A null list contributes no items.
		if( m_HelpListItem != null )
		for (int i =0; i < m_HelpListItem.items.Count; i++) {
			Ixrelin.Db.DbManager.HelpItem item = m_HelpListItem.items[i];
			GuiHelpSubList.Item sublistitem = new GuiHelpSubList.Item(item);
			AddItem(sublistitem);
			_SetUpButton(sublistitem.gameObject, gameObject, CLICK_BUTTON_FUNC, new Ixrelin.Gui.GuiText( item.sTitle ).GetText(), "Button");
		}
		if( m_StoryListItem != null )
		for (int i =0; i < m_StoryListItem.items.Count; i++) {
			Ixrelin.Db.DbManager.StoryItem item = m_StoryListItem.items[i];
			GuiHelpSubList.Item sublistitem = new GuiHelpSubList.Item(item);
			AddItem(sublistitem);
			_SetUpButton(sublistitem.gameObject, gameObject, CLICK_BUTTON_FUNC, new Ixrelin.Gui.GuiText( item.sTitle ).GetText(), "Button");
		}

		m_Panel.widgetsAreStatic = false;
		m_CenterOnChild.enabled = false;
		AddVerticalScrollBarCollision( 50 );
		OnChangeSlideSide(Ixrelin.Gui.GuiManager.Instance.IsMainMenuLeft);
	}
}
