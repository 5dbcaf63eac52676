/*
 * Drag item for deck cards that starts only when the deck list allows card dragging. The deck
 * scroll view is turned off while the drag runs.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiCardDeckDragDropItem : GuiBaseDragDropItem 
{
    protected override void OnDragDropStart() 
    {
        if (!GuiManager.Instance.cardDeck.deckList.IsEnableCardDrag(-1, false))
        {
            return;
        }

        if(_OnDragDropStart())
        {
            // This is reached only when the base start succeeded, so a refused drag leaves
            // scrolling on.
            GuiManager.Instance.cardDeck.deckList.scrollView.enabled = false;
        }
	}
	
	protected override void OnDragDropRelease(GameObject surface) 
    {
		if(_OnDragDropRelease(surface))
        {
            GuiManager.Instance.cardDeck.deckList.scrollView.enabled = true;
        }
	}
}
