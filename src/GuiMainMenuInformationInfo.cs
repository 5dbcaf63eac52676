/*
 * Information page variant that writes into an existing sprite and label instead of building
 * parts. Its labels are the item's sprite name and text id. _OnBeforeBuild applies them once the
 * atlas loads. ReLoad unloads first and then sets the new item, so Update loads the new image
 * after unloading finishes.
 */
using System.Collections.Generic;

public class GuiMainMenuInformationInfo : GuiInformationInfo
{	
	Ixrelin.Db.DbManager.InfomationItem m_Item;

	UISprite		m_Sprite;
	UILabel			m_Label;

	bool			m_UsePartsData;

	protected override string _GetBillBoardString()
	{
		return m_Item != null ?  m_Item.sBillBoard : null;
	}
	
	public override bool IsBuildParts
	{
		get { return m_UsePartsData ? false : true; }
	}
	public	void	ReLoad( Ixrelin.Db.DbManager.InfomationItem item)
	{
		_ReLoad();
		_Set( item );
	}
	void _Set( Ixrelin.Db.DbManager.InfomationItem item )
	{
		m_Item = item;
		m_Labels.Clear();
		if( item != null ) {
			m_Labels.AddRange(new string[]{item.spriteName, item.textId});
		} else {
			// A null item counts as already built, and its image id is -1, so nothing is drawn.
			m_Build = true;
		}
	}
	public void	Create( string strName, Ixrelin.Db.DbManager.InfomationItem item, UISprite sprite, UILabel label )
	{
		m_strName = strName;
		m_UsePartsData = true;
		m_Sprite = sprite;
		m_Label = label;
		_Set( item );
		_LoadImage( _GetImageId() );
	}
	public override	void	UnLoad()
	{

		// The sprite lets go of the atlas before the base class unloads it.
		Ixrelin.Gui.Util.SetAtlas( m_Sprite, null );
		base.UnLoad();
	}
	protected override void _OnBeforeBuild()
	{
		base._OnBeforeBuild();
		if( m_UsePartsData ) {
			for ( int i = 0; i < m_Labels.Count; i++ )
			{
				string label = m_Labels[i];
				// The first '$' label sets the text and ends the loop; labels before it are
				// applied as the sprite name from the loaded atlas.
				if( label[0] == '$' ) {
					Ixrelin.Gui.Util.SetText( m_Label, Ixrelin.Gui.Util.GetGuiText(label), true);
					break;
				}
				UIAtlas atlas = m_AtlasData.GetAtlas();
				Ixrelin.Gui.Util.SetSprite( m_Sprite, label, atlas );
			}		
		}
	}
}
