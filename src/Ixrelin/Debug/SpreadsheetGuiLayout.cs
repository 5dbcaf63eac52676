/*
 * Draws a paged grid of buttons inside a fixed area. Each list entry becomes one row split into
 * cells on '/', and arrow buttons above and below scroll by one row or one page. _index keeps the
 * first visible row between frames, and after each DrawGUI call selectIndex holds the clicked
 * {row, column}, or null if nothing was clicked.
 */
using UnityEngine;

namespace Ixrelin.Debug
{
	public class SpreadsheetGuiLayout
	{
		public Rect area = new Rect(0,0,Screen.width,Screen.height);
		public float buttonHeight = 50;
		public int[] selectIndex = null;
		public int[] widthList = null;
		public GUIStyle style = null;
		public SpreadsheetGuiLayout()
		{}
		
		private int _index;
		private int _GetButtonCount()
		{
			// Reserves two button heights for the arrow rows: area height 500 and buttonHeight 50
			// give (500 - 100) / 50 = 8 visible rows, and at least one row is always kept.
			int ret = (int)((area.height - buttonHeight*2) / buttonHeight);
			if(ret <= 0)
			{
				ret = 1;
			}
			return ret;
		}
		private void _CheckIndex(string[] list)
		{
			int num = _GetButtonCount();
			// Clamps so the last page is full: with 20 entries and 8 rows, an index of 15 becomes
			// 12. A list shorter than a page, or an empty one, pushes the index negative, and the
			// next check turns that into 0.
			if(_index + num >= list.Length)
			{
				_index = list.Length - num;
			}
			if(_index < 0)
			{
				_index = 0;
			}
		}
		
		public void DrawGUI(string[] list)
		{
			// Cleared on every call, so a click is reported only during the call that handled it.
			selectIndex = null;
			GUILayout.BeginArea(area);
			int num = _GetButtonCount();
			_CheckIndex(list);
			int move = 0;
			
			GUILayout.BeginHorizontal();
			if(GUILayout.Button("↑"))
			{
				move--;
			}
			// The label shows the first visible row, counted from one, and the total number of
			// entries.
			if(GUILayout.Button("↑ページ  " + (_index + 1) + " / " + list.Length))
			{
				move -= num;
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginVertical();
			for(int row = _index; row < _index + num && row < list.Length; row++)
			{
				string[] cells = list[row].Split('/');
				GUILayout.BeginHorizontal();
				for(int column = 0; column < cells.Length; column++)
				{
					bool pressed;
					if(widthList == null)
					{
						pressed = (style == null) ? GUILayout.Button(cells[column]) : GUILayout.Button(cells[column], style);
					}
					else
					{
						// widthList is indexed by column, so it needs at least as many entries as
						// the widest row has cells.
						GUILayoutOption[] options = { GUILayout.ExpandWidth(false), GUILayout.Width(widthList[column]) };
						pressed = (style == null) ? GUILayout.Button(cells[column], options) : GUILayout.Button(cells[column], style, options);
					}
					if(pressed)
					{
						// The row is the absolute index into list, not the position on the page.
						selectIndex = new int[]{ row, column };
					}
				}
				GUILayout.EndHorizontal();
			}
			GUILayout.EndVertical();
			
			GUILayout.BeginHorizontal();
			if(GUILayout.Button("↓"))
			{
				move++;
			}
			if(GUILayout.Button("↓ページ"))
			{
				move += num;
			}
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			
			// Scrolling is applied only after the whole area is drawn, so every row in this pass
			// uses the index the pass began with; the result is then clamped again.
			_index += move;
			_CheckIndex(list);
		}
	}
}
