/*
 * Two message windows for cinema scenes. GuiCinemaMessage shows a talker name with its frame
 * sprite and the message text; _Init looks its labels up lazily so ShowMessage also works before
 * Start, and a background click asks the field to skip the talk event while it is still running.
 * GuiCinemaTerraBattleMessage shows one text and records a click that callers poll through
 * IsClicked; hiding resets it to wait for the next message.
 */
using UnityEngine;

public class GuiTalkCinemaMessage : GuiCinemaMessage
{

}


public class GuiCinemaMessage : GuiProduct
{
	private const string LABEL_TITLE_NAME = "Label - Title";
	private const string LABEL_DESC_NAME = "Label_Description";
	private const string SPRITE_NAME = "SlicedSprite (Row Outline)";
	private const string SPRITE_MARK_NAME = "Sprite_Mjin";


	private UILabel m_TalkerLabel = null;
	private UILabel m_TextLabel = null;

	private UISprite m_Sprite = null;

	Ixrelin.Gui.GuiText _messageText;

	/// <summary>
	/// Guards _Init so the three lookups run once; each public entry point reaches _Init before
	/// touching the labels.
	/// </summary>
	bool m_bInit;

	void _Init()
	{
		if( m_bInit == true )
		{
			return;
		}
		m_bInit = true;

		m_TalkerLabel = Ixrelin.Gui.Util.GetComponent<UILabel>( gameObject, LABEL_TITLE_NAME, true );
		m_TextLabel = Ixrelin.Gui.Util.GetComponent<UILabel>( gameObject, LABEL_DESC_NAME, true );
		m_Sprite = Ixrelin.Gui.Util.GetComponent<UISprite>( gameObject, SPRITE_NAME, true );
	}

	protected override void OnStartProduct()
	{
		SetupFallThroughClick( false );

		// ゲームと連動しているリソースのため
		// どんな状況でも削除してはいけない.
		// または、非表示時にdestoyさせない.
		m_bHideDestroy = true;

		_Init();

		// Hide
		HideMessage();

		// _messageText is still the empty default unless ShowMessage ran before Start, so this
		// call relies on that order.
		_SetupMessage();

		// 親のStartを呼ぶ
		base.OnStartProduct();
	}

	protected override void OnFallThroughClick()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "GuiCinemaMessage: __OnFallThroughClick" : string.Empty );

		// イベント終了してなかったらスキップ処理開始
		if( !Ixrelin.Field.Api.IsTalkEventEnd() )
		{
			Ixrelin.Field.Api.SetSkipTalk();
		}
	}

	// 毎ループ時にコールされます
	protected override void OnUpdateProduct()
	{
		// 親のUpdateを呼ぶ
		base.OnUpdateProduct();

	}

	/// <summary>
	/// The talker label and its sprite are shown only when the message has a talker, while the body
	/// text is always set.
	/// </summary>
	void _SetupMessage()
	{
		_Init();

		bool b = false;
		if( string.IsNullOrEmpty( _messageText.GetTalker() ) == false )
		{
			b = true;
		}
		Ixrelin.Gui.Util.SetEnable( m_TalkerLabel, b );

		Ixrelin.Gui.Util.SetActive( m_Sprite.gameObject, b );

		if( b )
		{
			Ixrelin.Gui.Util.SetText( m_TalkerLabel, Ixrelin.Gui.Util.GetGuiText( _messageText.GetTalker() ), false );
		}

		Ixrelin.Gui.Util.SetText( m_TextLabel, _messageText, true );
	}

	public void ShowMessage( string strMessageId )
	{
		_messageText = new Ixrelin.Gui.GuiText( strMessageId );
		_SetupMessage();
	}

	public void HideMessage()
	{
		_Init();

		Ixrelin.Gui.Util.SetText( m_TalkerLabel );
		Ixrelin.Gui.Util.SetText( m_TextLabel );

		// Hides the talker sprite; _SetupMessage shows it again only for messages that have a
		// talker.
		Ixrelin.Gui.Util.SetActive( m_Sprite.gameObject, false );
	}
}

public class GuiCinemaTerraBattleMessage : GuiProduct
{
	private UILabel m_TextLabel = null;

	// 状態.
	enum Status
	{
		Start,	// スタート状態.
		Show,	// 表示状態.
		Clicked,// 押されたあとの状態.
	};
	/// <summary>
	/// Start until ShowMessage, Show while waiting for a click, Clicked after one; only Show
	/// accepts a click.
	/// </summary>
	Status _state = Status.Start;

	Ixrelin.Gui.GuiText _messageText;

	protected override void OnStartProduct()
	{
		_state = Status.Start;

		SetupFallThroughClick( false );

		m_TextLabel = Ixrelin.Gui.Util.GetComponent<UILabel>( gameObject, "Label_Title", false );
		Ixrelin.Gui.Util.SetText( m_TextLabel );

		// Hide
		Hide();

		_SetupMessage();
	}

	protected override void OnFallThroughClick()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "GuiCinemaTerraBattleMessage: __OnFallThroughClick" : string.Empty );

		if( _state == Status.Show ) {
			_state = Status.Clicked;
		}
	}

	void _SetupMessage()
	{
		// Leaves the label as it is when it was not found or the message has no display text.
		if( m_TextLabel && !string.IsNullOrEmpty(_messageText.GetDisplayText()) ){
			Ixrelin.Gui.Util.SetText( m_TextLabel, _messageText, true );
		}
	}

	public void ShowMessage( string strMessageId )
	{
		_messageText = new Ixrelin.Gui.GuiText( strMessageId );
		_SetupMessage();

		Show();
		// Colliders are turned back on together with Show.
		Ixrelin.Gui.Util.SetColliderEnable( gameObject, true );

		_state = Status.Show;
	}

	// タッチされたか？
	public bool IsClicked{
		get {
			return _state == Status.Clicked;
		}
	}

	/// <summary>
	/// Returning to Start means a click on a hidden window is ignored and IsClicked reads false
	/// until the next ShowMessage.
	/// </summary>
	protected override void OnHide() {
		_state = Status.Start;
	}
}
