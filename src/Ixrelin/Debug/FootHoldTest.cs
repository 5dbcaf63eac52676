/*
 * A debug foothold test component that records itself as the static _i when it wakes and holds a
 * character list layout and event fields.
 */
using UnityEngine;

namespace Ixrelin.Debug
{
	public class FootHoldTest : MonoBehaviour {
		public bool decision;
		
		private bool drawList = true;
		private ListGuiLayout _selectCharaSpecLayout = new ListGuiLayout();
		
		private bool runEvent;
		private string eventName;
		
		// Singleton
		public static FootHoldTest _i = null;
		
		void Awake()
		{
			// instanceの保持
			_i = this;
		}
	}
}
