/*
 * A debug menu page listed as "TriggerHistory". It holds a step that chooses between pool and
 * history views, plus one spreadsheet layout for each view; Select puts it back on the StatePool
 * step with no pool chosen.
 */
using UnityEngine;
using Ixrelin.Debug;

namespace Ixrelin.Debug.DebugMenu
{
	public class Trigger : IDebugMenu
	{
		public enum Step{
			StatePool,
			History,
		}
		
		private delegate string GetString();
		
		private Step _step;
		private SpreadsheetGuiLayout _guiLayout = new SpreadsheetGuiLayout();
		private SpreadsheetGuiLayout _guiHistoryLayout = new SpreadsheetGuiLayout();
		private string _selectPool = string.Empty;
		
		public Trigger()
		{
			// The static _i points at whichever instance was constructed last.
			_i = this;
		}

		public static Trigger _i = null;
		
		public string GetListString()
		{
			return "TriggerHistory";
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
			_selectPool = string.Empty;
			_step = Step.StatePool;
		}
	}
}
