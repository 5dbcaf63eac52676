/*
 * Keeps the app's fast battle speed in step with a toggle. On the first frame with a toggle, the
 * toggle takes the current setting. After that the toggle wins: each change writes the new setting
 * and plays the on or off sound.
 */
using UnityEngine;
using Ixrelin.App;
using Ixrelin.Gui;

public class GuiBattleMenuSpeedButton : MonoBehaviour
{
    public bool init;
	public UIToggle uiToggle;

    void Update()
    {
		if (this.uiToggle != null)
		{
            if (this.init == false)
            {
                this.init = true;
                this.uiToggle.value = Ixrelin.App.Api.IsBattleTimeFast(true);
            }

			if (Ixrelin.App.Api.IsBattleTimeFast(true))
			{
				if (!this.uiToggle.value)
				{
					Ixrelin.App.Api.SetBattleTimeFast(false);
					Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_doublespeed_off, false);
				}
			}
			else
			{
				if (this.uiToggle.value)
				{
					Ixrelin.App.Api.SetBattleTimeFast(true);
					Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_doublespeed_on, false);
				}
			}
		}
    }
}
