/*
 * Raid battle back button. On Awake it hooks its click to OnButtonClick and sets the label from
 * the localized text key. A click plays a cancel sound and cancels the pending multi-battle
 * command, but only when the party has commands in stock.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Battle;

public class GuiRaidBattleBackButton : MonoBehaviour {

	// 戻るボタンオブジェクト.
	public UIButton buttonObject;
	// 戻るボタンテキストオブジェクト.
	public UILabel buttonLabel;
	
	// 戻るボタンテキスト文字列.
	public string buttonText;

	private void Awake()
	{
		// レイド用戻るボタンの設定.
		if ( buttonObject != null )
		{
			EventDelegate.Add( buttonObject.onClick, new EventDelegate( this, "OnButtonClick" ) );
		}
		if ( buttonLabel != null )
		{
			Util.SetText(buttonLabel, Util.GetGuiText( buttonText ) );
		}
	}

	private void OnButtonClick()
	{
		if ( Ixrelin.Party.Api.HasCommandStock() )
		{
			Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_action_cancel );
			BattleManager.Instance.CancelMultiBattleCommand();
		}
	}

}
