/*
 * A debug field menu kept as the static _i. Waking runs Init, which clears the sleep flag and
 * selects the WorldMap step. SelectMenu can be read or changed from outside, while Sleep can only
 * be written.
 */
using UnityEngine;

namespace Ixrelin.Debug
{
	public class FieldGui : MonoBehaviour
	{
		public enum SelectMenuStep
		{
			WorldMap,
			Card,
			Item,
			Wol,
			PresentEvent,
			Equip,
			Region,
			Compose,
		}

		private FieldGui.SelectMenuStep _selectMenu;

		public FieldGui.SelectMenuStep SelectMenu {
			get {
				return _selectMenu;
			}
			set {
				_selectMenu = value;
			}
		}

		private bool _sleep;

		public bool Sleep {
			set {
				_sleep = value;
			}
		}

		public bool decision;
		
		private string targetFactor = string.Empty;


		public void Init(){
			_sleep = false;
			SelectMenu = SelectMenuStep.WorldMap;
		}

		private void Awake()
		{
			// instanceの保持
			_i = this;
			// Init is public, so callers can also run it later to wake the menu and return it to
			// WorldMap.
			Init();
		}
		
		public static FieldGui _i = null;

		void OnGUI()
		{
		}

	}
}
