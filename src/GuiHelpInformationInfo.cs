/*
 * Information page for a help entry. Create places the page root under the list's "Scroll View",
 * copies the entry's labels and starts loading the billboard image. A null entry gives no labels
 * and image id -1, so the base goes straight to End.
 */
using System.Collections.Generic;

public class GuiHelpInformationInfo : GuiInformationInfo
{
	Ixrelin.Db.DbManager.HelpItem m_Item;

	protected override string _GetBillBoardString()
	{
		return m_Item != null ?  m_Item.sBillBoard : null;
	}
	public	void	Create( string strName, Ixrelin.Db.DbManager.HelpItem item, GuiBaseList list )
	{
		_Create( strName, list, "Scroll View" );
		_Set( item );
		_LoadImage( _GetImageId() );
	}
	void _Set( Ixrelin.Db.DbManager.HelpItem item )
	{
		m_Item = item;
		m_Labels.Clear();
		if( item != null ) {
			m_Labels.AddRange( item.lables.ToArray() );
		}
	}
}
