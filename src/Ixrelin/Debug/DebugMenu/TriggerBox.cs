/*
 * A debug menu page listed under the name "TriggerBox", holding one SpreadsheetGuiLayout for its
 * rows.
 */
using UnityEngine;
using Ixrelin.Debug;

namespace Ixrelin.Debug.DebugMenu
{
	public class TriggerBox: IDebugMenu
	{
		private SpreadsheetGuiLayout _guiLayout = new SpreadsheetGuiLayout();

		public TriggerBox()
		{
		}

		public string GetListString()
		{
			return "TriggerBox";
		}
		public void DrawGUI(float scale){
		}

		public void Init(){
		}
		public void Exit(){
		}
		public void Update()
		{
		}
		
		public void Select()
		{
		}
	}
}
