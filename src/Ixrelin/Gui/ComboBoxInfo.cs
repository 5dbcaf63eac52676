/*
 * Wraps a popup-list control with a title label. Setting.Apply runs the base settings, then sets
 * the list position, items, default selection and change handlers, and SelectIndex reads back the
 * chosen position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ixrelin.Effect;

namespace Ixrelin.Gui
{
	public class ComboBoxInfo : BaseControlInfo
	{
		public ComboBoxInfo(GameObject go) : base (go)
		{
			titleLabel = Util.GetComponent<UILabel>(go, "Label_title", false);
			
			m_PopupList = go.GetComponentInChildren<UIPopupList>();
		}
		
		public UIPopupList popupList
		{
			get { return m_PopupList; }
		}
		
		public new class Setting : BaseControlInfo.BaseSetting
		{
			public List<string> m_ItemList = new List<string>();
			public int			m_DefaultIndex;
			public UIPopupList.Position m_Position = UIPopupList.Position.Below;
			
			public Setting()
			{
			}
			
			public override void Apply(BaseControlInfo ins)
			{
				ComboBoxInfo c = (ComboBoxInfo)ins;
				
				base.Apply(ins);
				c.m_PopupList.position = m_Position;
				
				// An empty m_ItemList leaves the popup's existing items untouched; otherwise
				// m_DefaultIndex must be a valid index into it.
				if (0 < m_ItemList.Count)
				{
					c.m_PopupList.items.Clear();
					c.m_PopupList.items.AddRange(m_ItemList.ToArray());
					c.m_PopupList.value = m_ItemList[m_DefaultIndex];
				}

				if (m_OnChange != null)
				{
					c.m_PopupList.onChange.Add(m_OnChange);
				}
				
				// The sound handler goes after any caller handler, and each Apply call adds it
				// again.
				c.m_PopupList.onChange.Add(new EventDelegate(c._PlaySE));
			}
		}
		
		#region AreaField	
		UIPopupList		m_PopupList;
		#endregion
		
		public int		SelectIndex
		{
			// Finds the index by looking up the current value text, so duplicate entries give the
			// first match and a value not in the list gives -1.
			get { return m_PopupList.items.IndexOf(m_PopupList.value); }
		}
	}
}
