/*
 * Builds a button list whose contents depend on the GUI manager's current menu mode: story titles,
 * help titles, or web entries (links or codes). For web entries it also loads a billboard atlas.
 * _OnUpdate polls until that atlas is ready, then sets each web item's icon from it once.
 * _OnDestroy clears those icons before the atlas is unloaded. Items in the other modes keep the
 * main-menu icon for the current mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiHelpList : GuiBaseList
{
	public class Item : GuiBaseList.Item
	{
		public UISprite m_Sprite_Icon;
		public UILabel m_Label_Num;
		public Ixrelin.Db.DbManager.WebItem m_WebItem;

		public Item()
		{					
		}
		public override void Setup( GameObject owner, GameObject go )
		{
			base.Setup( owner, go );
			m_Sprite_Icon = Ixrelin.Gui.Util.GetComponent<UISprite>( go, "Sprite_Icon" );
			m_Label_Num = Ixrelin.Gui.Util.GetComponent<UILabel>( go, "Label_Num" );
			
			// Every item starts with the current mode's main-menu icon; web items are switched to
			// atlas sprites later in _OnUpdate.
			Ixrelin.Gui.Util.SetSprite( m_Sprite_Icon, Ixrelin.Gui.GuiManager.Instance.GetMainMenuIconId( Ixrelin.Gui.GuiManager.Instance.menuMode ), null );
			Ixrelin.Gui.Util.SetText( m_Label_Num);
		}
	}

	Ixrelin.Gui.GuiAtlasData m_AtlasData;
	bool m_bSetAtlas;

	public override void Create(GameObject itemPrefab)
	{
		base.Create(itemPrefab);

		List<string> labels = new List<string>();
		Ixrelin.Db.DbManager.WebListItem webListItem = null;
		// Modes other than these four leave labels empty, so no items are built.
		switch( Ixrelin.Gui.GuiManager.Instance.menuMode )
		{
		case Ixrelin.Gui.GuiManager.MenuMode.StoryLine:
			List<Ixrelin.Db.DbManager.StoryListItem> storylist = Ixrelin.Db.Api.GetStroyListItem();
			foreach( Ixrelin.Db.DbManager.StoryListItem item in storylist )
			{
				labels.Add( item.sTitle);
			}
			break;
		case Ixrelin.Gui.GuiManager.MenuMode.Help:
			List<Ixrelin.Db.DbManager.HelpListItem> list = Ixrelin.Db.Api.GetHelpListItem();
			foreach( Ixrelin.Db.DbManager.HelpListItem item in list )
			{
				labels.Add( item.sTitle);
			}
			break;
		case Ixrelin.Gui.GuiManager.MenuMode.RelatedInformation:
		case Ixrelin.Gui.GuiManager.MenuMode.CodeIssuing:
		{
			bool isRelatedInformation= (Ixrelin.Gui.GuiManager.Instance.menuMode == Ixrelin.Gui.GuiManager.MenuMode.RelatedInformation);
			webListItem = Ixrelin.Db.Api.GetWebListItem( isRelatedInformation ? Ixrelin.Db.Api.WebListItemType.WebListItemType_Link : Ixrelin.Db.Api.WebListItemType.WebListItemType_Code );
			foreach( Ixrelin.Db.DbManager.WebItem item in webListItem.items )
			{
				labels.Add( item.sTitle);
			}
			// The atlas exists only for web lists; elsewhere it stays null, so _OnUpdate and
			// _OnDestroy skip their atlas work.
			m_AtlasData = new Ixrelin.Gui.GuiAtlasData( "__WebListItem", Ixrelin.Gui.GuiAtlasData.Kind.BillBoard );
			m_AtlasData.LoadResource( Ixrelin.Gui.Util.GetImageStringToId( webListItem.sImageId ) );
			break;
		}

		}
		for (int i =0; i < labels.Count; i++) {
			GuiHelpList.Item item = new GuiHelpList.Item();
			AddItem(item);
			_SetUpButton(item.gameObject, gameObject, CLICK_BUTTON_FUNC, new Ixrelin.Gui.GuiText( labels[i] ).GetText(), "Button");

			// labels were filled from webListItem.items in the same order, so index i pairs each
			// item with its web entry.
			if( webListItem != null ) 
			{
				item.m_WebItem = webListItem.items[i];
				Ixrelin.Gui.Util.SetText( item.m_Label_Num, Ixrelin.Gui.Util.GetGuiText( item.m_WebItem.sSubTitle ), true );
			}
		}
		m_Panel.widgetsAreStatic = false;
		m_CenterOnChild.enabled = false;
		AddVerticalScrollBarCollision( 50 );
		OnChangeSlideSide(Ixrelin.Gui.GuiManager.Instance.IsMainMenuLeft);
	}
	protected override void _OnUpdate()
	{
		base._OnUpdate();
		// Polled every frame until the atlas is loaded and instanced; m_bSetAtlas then stops the
		// icons from being assigned again.
		if( m_AtlasData != null && !m_bSetAtlas ) {
			if( m_AtlasData.IsLoaded() && m_AtlasData.CreateInstance() ) {
				for (int i =0; i < m_ItemList.Count; i++) {
					GuiHelpList.Item item = (GuiHelpList.Item)m_ItemList[i];
					if(  item.m_WebItem != null )
					{
						Ixrelin.Gui.Util.SetSprite( item.m_Sprite_Icon, item.m_WebItem.sImageName, m_AtlasData.GetAtlas() );
					}
				}
				m_bSetAtlas = true;
			}
		}
	}

	protected override void _OnDestroy()
	{
		// Web items drop their sprite before the atlas is released, so no icon still points at it.
		if( m_AtlasData != null ) {
			for (int i =0; i < m_ItemList.Count; i++) {
				GuiHelpList.Item item = (GuiHelpList.Item)m_ItemList[i];
				if(  item.m_WebItem != null )
				{
					Ixrelin.Gui.Util.SetSprite( item.m_Sprite_Icon, string.Empty, null );
				}
			}
			m_AtlasData.UnLoadResource();			
		}
		base._OnDestroy();
	}
}
