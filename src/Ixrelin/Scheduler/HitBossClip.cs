/*
 * Shows the boss display with a caption taken from the scheduler's name and hides it on exit.
 * OnEnter marks the clip Auto. The first OnIdle that finds the display not yet finished clears the
 * Auto flag, and _init keeps that from happening again.
 */
using Ixrelin.Common;

namespace Ixrelin.Scheduler
{
	public class HitBossClip : ResizableClip
	{
		private bool _init;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			// Drops the "ev_" prefix, so "ev_0123" becomes "$b0123_001". Names shorter than three
			// characters make Substring throw.
			string text = clipParameter.Scheduler.Name.Substring("ev_".Length);
			string text2 = string.Format("$b{0}_001", text);
			if (Ixrelin.Gui.Api.GetTextResource(text2) == null)
			{
				// When no such text resource exists, null is passed as the caption.
				text2 = null;
			}
			Ixrelin.Gui.Api.CreateHitBossDisplay(text2, -1f);
			this._init = false;
			this.SubStatus = ClipSubStatus.Auto;
		}

		protected override void OnIdle(ClipParameter clipParameter)
		{
			if (!this._init && !Ixrelin.Gui.Api.IsHitBossDisplyFinish())
			{
				this._init = true;
				// Clears only the Auto bit and keeps any other flags in SubStatus.
				this.SubStatus &= ~ClipSubStatus.Auto;
			}
		}

		protected override void OnExit(ClipParameter clipParameter)
		{
			Ixrelin.Gui.Api.HideHitBossDisplay();
		}
	}
}
