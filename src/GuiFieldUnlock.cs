/*
 * Shows a notice for a card received as a reward. All labels and the sprite are looked up under
 * this object during the first update, and the description is built from the card's record. The
 * dialog has no button: a tap that falls through while waiting starts the hide, and the update
 * loop then walks the status to End.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiFieldUnlock : GuiProduct
{
	private enum LayoutControl
	{
		Title = 0,
		GetItem,
		Card,
		Treasure,
		BattleCount,
		Max,
	}

	public enum LockType
	{
		Boss,
		Card
	}

	public LockType lockType;

	/// <summary>
	/// Key into ItemSheet12, read once during Init to build the description.
	/// </summary>
	public string cardId;
	
	private GuiFieldUnlock.Status m_Status = GuiFieldUnlock.Status.Init;

	public UIAtlas atlas = null;

	private UISprite sprite;
	private UILabel m_DiscriptionLabel;
	private UILabel m_HeadLabel;
	private UILabel m_ItemLabel;

	private enum Status
	{
		Init,
		ShowTreasure,
		WaitSelect,
		Hide,
		WaitHide,
		End,
	}

	protected override void OnStartProduct()
	{
		SetupFallThroughClick( false );
		// The fall-through collision mask takes its depth from this product's sort id before base
		// start runs.
		m_FallThroughCollisionMask.SetDepth( (int)m_SortId );
		base.OnStartProduct();
	}
	
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		
		switch( m_Status )
		{
		case Status.Init:
			sprite = Util.GetComponent<UISprite>( this.gameObject, "Sprite_Item", false );
			m_HeadLabel = Util.GetComponent<UILabel>( this.gameObject, "Label_Head", false );
			m_ItemLabel = Util.GetComponent<UILabel>( this.gameObject, "Label_Item", false );
			m_DiscriptionLabel = Util.GetComponent<UILabel>( this.gameObject, "Label_Discription", false );
			
			// The header is passed as literal text rather than a text id.
			Util.SetText( m_HeadLabel, Util.GetGuiText("踏破報酬"), true );
			Util.SetText( m_ItemLabel );
			
			Ixrelin.DataSheet.ItemSheet12.ItemRecord card = Ixrelin.DataSheet.ItemSheet12.Find( cardId );
			// The description is the card's second value string, resolved as GuiText, followed by
			// a literal suffix.
			Util.SetText( m_DiscriptionLabel, Util.GetGuiText( new GuiText( card.GetValueString2() ).GetText() + "を入手しました！"), true );
			
			m_Status = Status.WaitSelect;
			break;
			
		case Status.WaitSelect:
			if( atlas != null )
			{
			Util.SetAtlas(sprite, this.atlas);
			}
			break;
			
		case Status.Hide:
			m_Status = Status.WaitHide;
			Util.SetAtlas( sprite, null );
			break;
			
		case Status.WaitHide:
			//完全に消えたら
			if (IsHideLoop != false)
			{
				//表示をやめた後の破棄の保証機能
				m_bHideDestroy = true;
				
				m_Status = Status.End;
			}
			break;
		}
	}

	protected override void OnFallThroughClick()
	{
			Util.ConsoleLog( MainLoop.IsTTY() != false ? "__OnFallThroughClick" : string.Empty ); 
			
			// Only WaitSelect reacts. Taps before the layout is set up or during hiding do
			// nothing.
			switch( m_Status )
			{
			case Status.WaitSelect:
				Hide();
				m_Status = Status.Hide;
				break;

			}
		
	}


}
