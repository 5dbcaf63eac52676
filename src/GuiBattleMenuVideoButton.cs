/*
 * Opens the movie filter window when clicked, unless Clickable has been turned off.
 * GuiBattleMenuPause turns it off while a pause result or quit query is pending. Start sets the
 * label text.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Lobi;

public class GuiBattleMenuVideoButton : MonoBehaviour
{
	public UILabel buttonLabel;
	public string buttonText;
    bool clickable = true;

	void Start()
	{
		Util.SetText(this.buttonLabel, Util.GetGuiText(this.buttonText));
	}

	public void OnClickButton()
	{
        if (clickable == false)
        {
            return;
        }

        Ixrelin.Gui.Api.CreateMovieFilterWindow(LobiWebViewTypeRegion.LobiWebViewTypeRegion_NOW, LobiWebViewTypeArea.LobiWebViewTypeArea_NOW);
	}

    public bool Clickable
    {
        get { return clickable; }
        set
        {
            clickable = value;
        }
    }
}
