/*
 * Shows TextLabel as a cinema message when the clip is entered and hides it when the clip exits.
 */
using UnityEngine;
using Ixrelin.Gui;

namespace Ixrelin.Scheduler
{
	// 文言付きラベル演出
	public class TextLabelClip : ResizableClip
	{
		public string TextLabel;
		
		public TextLabelClip()
		{
		}

		protected override void OnEnter( ClipParameter clipParameter )
		{
			Gui.Api.ShowCinemaMessage( TextLabel );
		}

		protected override void OnExit( ClipParameter clipParameter )
		{
			Gui.Api.HideCinemaMessage();
		}
	}
}
