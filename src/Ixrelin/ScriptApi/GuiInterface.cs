/*
 * Declares only the FadeLayer enum, with the single value FadeLayer_Default.
 */
using UnityEngine;

namespace Ixrelin.ScriptApi
{
	public class GuiInterface
	{
		public GuiInterface ()
		{
		}

		public enum FadeLayer
		{
			FadeLayer_Default			//	デフォルトのフェードレイヤー
		}

	}
}
