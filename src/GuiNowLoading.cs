/*
 * Drives a loading screen: on start it fills the title, message and user-ID labels, fits the
 * background to the screen and collects the loading-icon sprites. Each frame then animates the
 * icon through GuiLoadingIcon.GuiUpdate, using an accumulated elapsed time.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.App;
using Ixrelin.Common;
using App = Ixrelin.App;
using Db = Ixrelin.Db;

public class GuiNowLoading : GuiProduct
{
	private UILabel m_TitleLabel;

	private UILabel m_TextLabel;

	private UILabel m_Label_ID;

	protected override void OnStartProduct()
	{
		m_bHideDestroy = true;

		m_TextLabel = Util.GetComponent<UILabel>(gameObject, "Label_Nowloading");
		m_TitleLabel = Util.GetComponent<UILabel>(gameObject, "Label_Title");
		m_Label_ID = Util.GetComponent<UILabel>(gameObject, "Label_ID");

		Util.SetText( m_TextLabel, Util.GetGuiText( Constants.TextKind.sys_mes, 3 ));
		Util.SetText( m_TitleLabel, Util.GetGuiText( Constants.TextKind.sys_mes, 4 ) );
		// In trial mode the ID label gets empty text; otherwise it shows the label text and the
		// hyphenated user ID, joined by a full-width colon.
		Util.SetText( m_Label_ID, Util.GetGuiText( App.Api.IsTrialMode() ? string.Empty : string.Format( "{0}：{1}", Util.GetGuiText("$main_info_052").GetText(), Db.Api.GetUserIdAutoHyphen()  ) ) );

		GameObject bgObj = Util.FindAllChildrenGameObject( gameObject, "Sprite_BG" );
		// The screen-size component is attached only when a Sprite_BG child is found.
		if( bgObj )
		{
			GuiSetScreenSize GuiSetScreenSize = Util.ExAttachComponent<GuiSetScreenSize>( bgObj );
		}

		// Fills every icon field through out parameters; they must be set here before
		// OnUpdateProduct passes them to GuiUpdate.
		GuiLoadingIcon.GuiInit( gameObject, out _circle1Sprite, out _circle2Sprite, out _markSprite, out _textLabel, out _show, out _hide, out _allSprites, out _allLabels, out _allSpriteBaseAlphas, "Sprite_circle1", "Sprite_circle2", "Sprite_Mark", "Label_Text" );

		base.OnStartProduct();
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		PreciseTime time = App.Api.GetPreciseTime();
		{
			// Uses the elapsed time from before this frame's time is added.
			GuiLoadingIcon.GuiUpdate( _circle1Sprite, _circle2Sprite, _markSprite, _textLabel, _show, _hide, ref _calcHide, _elapsedTime, _allSprites, _allSpriteBaseAlphas, _allLabels );
		}
		_elapsedTime += time;
	}

	private List<UISprite> _allSprites;
	private List<float> _allSpriteBaseAlphas;
	private List<UILabel> _allLabels;
	private UISprite _circle1Sprite;
	private UISprite _circle2Sprite;
	private UISprite _markSprite;
	private UILabel _textLabel;
	private TweenAlpha _show;
	private TweenAlpha _hide;
	/// <summary>
	/// Passed by ref so GuiUpdate can keep its value from one frame to the next.
	/// </summary>
	private bool _calcHide;
	private PreciseTime _elapsedTime;
}
