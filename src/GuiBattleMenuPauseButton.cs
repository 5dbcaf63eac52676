/*
 * Sets the back and quit button labels from GUI text keys in Start, skipping any label that is
 * unset. The two button messages are public so that GuiBattleMenuPause.Init can point their clicks
 * at its own handlers.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiBattleMenuPauseButton : MonoBehaviour
{
    public UILabel backButtonLabel;
    public string backButtonText;
    public UIButtonMessage backButtonMessage;
	public UILabel quitButtonLabel;
	public string quitButtonText;
	public UIButtonMessage quitButtonMessage;

	void Start()
	{
		if (this.backButtonLabel != null)
		{
			Util.SetText(this.backButtonLabel, Util.GetGuiText(this.backButtonText));
		}
		if (this.quitButtonLabel != null)
		{
			Util.SetText(this.quitButtonLabel, Util.GetGuiText(this.quitButtonText));
		}
	}
}
