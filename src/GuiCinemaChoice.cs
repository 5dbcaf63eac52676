/*
 * Builds a vertical column of choice buttons for a talk event from one text-sheet record, and
 * removes them again. InitCinemaChoice reads up to four id/text column pairs and creates a button
 * for each pair with a non-empty id, encoding id, text and slot index into the control name.
 * ClearChoice rebuilds the same names from the stored event id to destroy them. A click reads the
 * pressed button's parent name, passes its third colon-separated field to the talk manager's
 * selection and plays a decision sound.
 */
using UnityEngine;
using Ixrelin.DataSheet;

public class GuiCinemaChoice : GuiProduct
{
	private const int BUTTON_WIDTH = 256;
	private const int BUTTON_HEIGHT = 120;
	private const string LABEL_TITLE_NAME = "Label - Title";
	private const string LABEL_DESC_NAME = "Label_Description";

	/// <summary>
	/// Stored by InitCinemaChoice so that ClearChoice can look up the same record and rebuild the
	/// button names it must destroy.
	/// </summary>
	private string m_talkEventId;

	readonly string[] SPRITE_NAME_LIST =
	{
		"SpriteLine01",
		"SpriteLine02",
		"SpriteLine03",
		"SpriteLine04",
		"SpriteMjin01",
		"SpriteMjin02",
	};

	protected override void OnStartProduct()
	{
		// ゲームと連動しているリソースのため
		// どんな状況でも削除してはいけない.
		// または、非表示時にdestoyさせない.
		m_bHideDestroy = true;

		// 親のStartを呼ぶ
		base.OnStartProduct();
	}

	protected override void OnFallThroughClick()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "GuiCinemaMessageVoice: __OnFallThroughClick" : string.Empty );
	}

	void __OnClickSelectionButton()
	{
		GameObject pressed = UICamera.currentTouch.pressed;
		// The encoded control name sits on the parent of the pressed object, not on the pressed
		// object itself.
		GameObject productGo = pressed.transform.parent.gameObject;
		string[] strNames = productGo.name.Split( new char[]{ ':'} );
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickSelectionButton() name: " + productGo.name :  string.Empty );
		// Field 2 of "__SelectionButton:id:text:index" is the text column, e.g.
		// "__SelectionButton:T1:EV_02:1" yields "EV_02".
		string strNextTalkEventId = productGo.name.Split( new char[]{ ':'} )[2];
		Ixrelin.Field.FieldManager.Instance.talkManager.InitSelection( strNextTalkEventId );
		Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01, false );
	}

	protected override void OnUpdateProduct()
	{
		// 親のUpdateを呼ぶ
		base.OnUpdateProduct();
	}
	
	public void InitCinemaChoice( string talkEventId )
	{
		m_talkEventId = talkEventId;

		TextSheet3.TextRecord talkEventRef = TextSheet3.Find( talkEventId );
		
		if( talkEventRef != null )
		{
			string[] texts = new string[]
			{
				talkEventRef.GetColumn21(), talkEventRef.GetColumn23(), 
				talkEventRef.GetColumn25(), talkEventRef.GetColumn27()
			};
	
			string[] textIds = new string[]
			{
				talkEventRef.GetColumn20(), talkEventRef.GetColumn22(), 
				talkEventRef.GetColumn24(), talkEventRef.GetColumn26()
			};
			
			// 「Label - Title」＋２
			Vector3 baseLocalPos = new Vector3( (Ixrelin.Gui.Util.GetScreenSize().x * 0.5f) - 300, 80 );

			// With subtitles on, the column starts at y -550 instead of 80; x is half the screen
			// width minus 300 in both cases.
			if( Ixrelin.Field.FieldManager.Instance.talkManager.IsSubTitle )
			{
				baseLocalPos = new Vector3( (Ixrelin.Gui.Util.GetScreenSize().x * 0.5f) - 300, -550 );
			}

			int cnt = 0;
			// Slots are walked from 3 down to 0, so the last filled slot gets cnt 0 and sits at
			// the base position; empty ids are skipped without leaving a gap.
			for( int i = textIds.Length - 1; i >= 0; i-- )
			{
				if( !string.IsNullOrEmpty( textIds[i] ) )
				{
					Ixrelin.Gui.GuiText guiText = new Ixrelin.Gui.GuiText( textIds[i] );
					GameObject go = CreateControl( Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_ButtonControl.ToString(), "__SelectionButton:" + textIds[i] + ":" + texts[i] + ":" + i.ToString(), new CreateControlInstanceArg( gameObject ) );
					Ixrelin.Gui.Util.SetUpButton( go, gameObject, "__OnClickSelectionButton", guiText.GetText(), "Button" );
					// With a divisor of one, x is always 0 and y equals cnt, so the third button
					// created lands at base plus (0, 240).
					int x = cnt % 1;
					int y = cnt / 1;
					go.transform.localPosition = baseLocalPos + new Vector3( x * BUTTON_WIDTH, y * BUTTON_HEIGHT );
					cnt++;
				}
			}
		}
	}

	public void ClearChoice()
	{
		TextSheet3.TextRecord talkEventRef = TextSheet3.Find( m_talkEventId );
		
		if( talkEventRef != null )
		{
			string[] textIds = new string[]
			{
				talkEventRef.GetColumn20(), talkEventRef.GetColumn22(), 
				talkEventRef.GetColumn24(), talkEventRef.GetColumn26()
			};
			string[] texts = new string[]
			{
				talkEventRef.GetColumn21(), talkEventRef.GetColumn23(), 
				talkEventRef.GetColumn25(), talkEventRef.GetColumn27()
			};

			int cnt = 0;
			foreach( string textId in textIds )
			{
				if( !string.IsNullOrEmpty( textId ) )
				{
					// cnt counts every slot, empty or not, so it equals the index i that
					// InitCinemaChoice wrote into the name.
					DestroyControl( "__SelectionButton:" + textId + ":" + texts[cnt] + ":" + cnt.ToString() );
				}
				cnt ++;
			}
		}
	}
}
