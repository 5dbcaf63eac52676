/*
 * Scales event time while the fast-forward button is held during the show loop, to 10x, or 5x on
 * master boot, and otherwise to 1x; hiding resets it to 1x. The talk subclass adds nothing.
 */
using UnityEngine;

public class GuiTalkCinemaControler : GuiCinemaControler
{

}

public class GuiCinemaControler : GuiProduct
{
	UIButton m_FastForward;
	
	protected override void OnStartProduct()
	{
		// ゲームと連動しているリソースのため
		// どんな状況でも削除してはいけない.
		// または、非表示時にdestoyさせない.
		m_bHideDestroy = true;

		m_FastForward = Ixrelin.Gui.Util.GetComponent<UIButton>( gameObject, "Button", false );

		// 親のStartを呼ぶ
		base.OnStartProduct();
	}

	// 毎ループ時にコールされます
	protected override void OnUpdateProduct()
	{
		if( m_BaseStatus == GuiProduct.BaseStatus.ShowLoop )
		{
			// Without a child named Button, the time scale is left untouched.
			if( m_FastForward )
			{
				
				float value = 1f;
				
				if( Ixrelin.Gui.Util.IsPressed( m_FastForward.gameObject ) )
				{
					value = 10f;
					
					// マスターブートなら早送りを5倍に
					if( Ixrelin.App.Api.IsMasterBoot() )
					{
						value = 5f;
					}
				}
				
				Ixrelin.App.Api.SetEventTimeScale( value );
			}
		}
		
		// 親のUpdateを呼ぶ
		base.OnUpdateProduct();
	}

	protected override void OnHide()
	{
		Ixrelin.App.Api.SetEventTimeScale( 1.0f );

		base.OnHide();
	}
}
