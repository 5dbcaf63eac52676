/*
 * Shows TextLabel in the cinema battle message window and holds the clip in Sync sub-status until
 * that window reports a click, then hides it and sets Normal.
 */
using UnityEngine;
using Ixrelin.Gui;

namespace Ixrelin.Scheduler
{
	// 文言付きラベル演出
	public class TerraLabelClip : ClipBase
	{
		public string TextLabel;
		
		bool _loaded;
		
		public TerraLabelClip()
		{
		}

		protected override void OnEnter( ClipParameter clipParameter )
		{
			_loaded = false;
			SubStatus = ClipSubStatus.Sync;
		}

		protected override void OnIdle( ClipParameter clipParameter )
		{
			var message = GuiManager.Instance.GetProduct<GuiCinemaTerraBattleMessage>();
			// Until the window exists, each idle simply returns and tries again.
			if ( message == null ) {
				return;
			}

			if ( _loaded ) {
				if ( message.IsClicked ) {
					// メッセージウィンドウを閉じる
					message.Hide();
					
					// ラベル終了
					SubStatus = ClipSubStatus.Normal;
				}
			}
			else {
				// ラベル表示
				message.ShowMessage( TextLabel );
				_loaded = true;
			}
		}
	}
}
