/*
 * Forwards drag start and release to the shared single-drag helpers of the base item.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiCardRoleDragDropItem : GuiBaseDragDropItem 
{
    protected override void OnDragDropStart() 
    {
        if(_OnDragDropStart())
        {

        }
	}
	
	protected override void OnDragDropRelease(GameObject surface) 
    {
        if (_OnDragDropRelease(surface))
        {

        }
	}
}
