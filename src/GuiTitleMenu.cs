using Ixrelin.DataSheet;
using Ixrelin.Db;
using UnityEngine;
using Random = System.Random;
using Ixrelin.Sound;
using Ixrelin.App;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using Api = Ixrelin.Gui.Api;
using Constants = Ixrelin.Gui.Constants;

	
public class GuiTitleMenu : GuiProduct
{
	private bool m_bIsNewGame = false;
	private bool m_bWaitHide = false;

	protected override void OnStartProduct()
	{
		SetupFallThroughClick(false);

		UILabel lo_Label;
		lo_Label = Util.GetComponent<UILabel>(this.gameObject, "Label_copyright", /*lb_ExceptionNullComp*/ false);
		Util.SetText(lo_Label, Util.GetGuiText("$title_msg_01"), true);
		lo_Label = Util.GetComponent<UILabel>(this.gameObject, "Label_copyright2", /*lb_ExceptionNullComp*/ false);
		Util.SetText(lo_Label, Util.GetGuiText("$title_msg_03"), true);

		lo_Label = Util.GetComponent<UILabel>(this.gameObject, "Label_Touch", /*lb_ExceptionNullComp*/ false);

		UISprite rubi = Util.GetComponent<UISprite>(this.gameObject, "Sprite_rubi", false);
		// The ruby sprite is shown only when the service is not worldwide.
		Ixrelin.Gui.Util.SetEnable(rubi, GuiManager.Instance.IsServiceWorldWide() ? false : true);

		UISprite title = Util.GetComponent<UISprite>(this.gameObject, "Sprite_Title", false);
		if( GuiManager.Instance.IsServiceWorldWide() )
		{
			Ixrelin.Gui.Util.SetSprite(title, "title_font01_ww");
		}

		if (Ixrelin.Db.Api.IsPreDownLoad() == false)
		{
			Util.SetText(lo_Label, Util.GetGuiText("$title_msg_02"), true);

		}
		else
		{
			Util.SetText(lo_Label, Util.GetGuiText("$title_msg_02a"), true);
		}

		lo_Label = Util.GetComponent<UILabel>(this.gameObject, "Label_ver", /*lb_ExceptionNullComp*/ false);
		Util.SetText(lo_Label, Util.GetGuiText(Ixrelin.App.Api.GetRealVersion()), true);

        base.OnStartProduct();
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		// The flag is set only after the hide reaches its loop, so StartNewGame turns true after
		// the title has finished hiding.
		if (this.m_bWaitHide && this.IsHideLoop == true)
		{
			this.m_bHideDestroy = true;
			this.m_bWaitHide = false;
			this.m_bIsNewGame = true;
		}
	}

	public bool StartNewGame { get { return this.m_bIsNewGame; } }

    protected override void OnFallThroughClick()
    {
		// Repeated taps after the first are ignored, as are taps before the show loop or while the
		// pre-download is active.
		if (this.m_bIsNewGame == true || m_bWaitHide == true)
		{
			return;
		}
		if (this.IsShowLoop == false)
		{
			return;
		}
		if ( Ixrelin.Db.Api.IsPreDownLoad() == true)
		{
			return;
		}
		Api.PlaySE(Constants.SoundEffectKind.system_se_game_start);
		Hide();
		m_bWaitHide = true;
		Util.ConsoleLog(MainLoop.IsTTY() ? "OnClickNewGame()" : string.Empty);
	}
}
