/*
 * Pops up a chain bonus label. Show fills in the text and plays tween group 100. Once that group
 * stops, Update calls Hide, which plays group 101. When group 101 ends, the object is deactivated
 * and the step returns to None.
 */
using UnityEngine;
using System.Text;
using Ixrelin.Gui;

public class GuiRaidBattleBonusLabel : MonoBehaviour {

	public enum Step
	{
		None,
		Show,
		Hide,
	}

	// ボーナス文字列オブジェクト.
	public UILabel chainLabel;
	
	// ボーナス文字列.
	public string chainText;

	private GuiBattleTweenList tweeners;
	private Step step = Step.None;

	private void Awake()
	{
		tweeners = new GuiBattleTweenList( gameObject );
	}

	private void Update()
	{
		// 開始・終了時の処理.
		switch ( step )
		{
			case Step.None:
				break;
			case Step.Show:
				if ( !tweeners.IsPlaying( 100 ) )
				{
					Hide();
				}
				break;
			case Step.Hide:
				if ( !tweeners.IsPlaying( 101 ) )
				{
					gameObject.SetActive(false);
					step = Step.None;
				}
				break;
		}
	}

	public void Show( int chain )
	{
		gameObject.SetActive(true);
		StringBuilder sb = new StringBuilder();
		sb.Append( chain );
		sb.Append( " " );
		sb.Append( Util.GetGuiText( chainText ).GetText() );
		sb.Append( "\nx" );
		// For example, chain 3 gives "3 <chainText>\nx" followed by GetChainBonus()[3], so chain
		// must be a valid index into that table.
		sb.Append( Ixrelin.Party.Api.GetChainBonus()[ chain ] );
		chainLabel.text = sb.ToString();

		tweeners.PlayForward( 100 );//Initでボーナスを表示するようにしたので、トランスフォームに変更が起こらなくなったため、強制的にアニメーション再生.
		step = Step.Show;
	}

	public void Hide()
	{
		// An inactive label is left alone, and its step does not change.
		if ( gameObject.activeInHierarchy )
		{
			gameObject.SetActive(true);
			tweeners.PlayForward( 101 );
			step = Step.Hide;
		}
	}
}
