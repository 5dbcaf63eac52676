/*
 * Settings for a scrollable list of buttons: the drawing area, which takes the full screen size at
 * construction, the button height, the selected string, and an optional filter string.
 */
using UnityEngine;

namespace Ixrelin.Debug
{
	public class ListGuiLayout{
		public Rect area = new Rect(0,0,Screen.width,Screen.height);
		public float buttonHeight = 80;
		public string selectString;
		
		private int _index;
		
		private TextAnchor textAnchor = TextAnchor.MiddleCenter;
		
		private string _filterString = string.Empty;
		private bool _enableFilterString;
		
		public string filterString
		{
			get{return _filterString;}
			// Any assignment switches filtering on, including an empty string; the flag is not
			// cleared anywhere in this class.
			set
			{
				_filterString = value;
				_enableFilterString = true;
			}
		}
		public bool fix;
		
		private bool _useHistory = true;
		
		public void DrawGUI(string[] list,bool history, GUIStyle guiStyle = null)
		{
		}
	}
}
