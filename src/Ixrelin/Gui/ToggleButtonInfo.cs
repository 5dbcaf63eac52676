/*
 * A two-tab toggle, Tab01 and Tab02 with their labels, that acts as one boolean where true selects
 * the left tab. Setting.Apply groups the tabs, sets their texts and default state, and attaches
 * handlers to the left tab only.
 */
using UnityEngine;
using Ixrelin.Effect;


namespace Ixrelin.Gui
{
	public class ToggleButtonInfo : BaseControlInfo
	{
		public ToggleButtonInfo(GameObject go) : base(go)
		{
			titleLabel = Util.GetComponent<UILabel>(go, "Label_Title", false);
			
			m_Labels[0] = Util.GetComponent<UILabel>(go, "Label01", false);
			m_Labels[1] = Util.GetComponent<UILabel>(go, "Label02", false);

			m_Toggles[0] = Util.GetComponent<UIToggle>(go, "Tab01", false);
			m_Toggles[1] = Util.GetComponent<UIToggle>(go, "Tab02", false);
		}
		
		public void SetToggle(bool bToggle)
		{
			// Setting the right tab to the complement keeps exactly one tab on.
			m_Toggles[0].value = bToggle;
			m_Toggles[1].value = !bToggle;
		}
		
		public bool GetToggle()
		{
			// The state is read from the left tab only.
			return m_Toggles[0].value;
		}
		
		public new class Setting : BaseControlInfo.BaseSetting
		{
			/// <summary>
			/// Default text keys, resolved through GetGuiText, for the left and right tabs.
			/// </summary>
			public string[]	m_Texts = new string[]{"Left", "Right"};
			public bool		m_Default = true;
			
			public Setting()
			{
			}
			
			public override void Apply(BaseControlInfo ins)
			{
				ToggleButtonInfo t = (ToggleButtonInfo)ins;
				base.Apply(ins);
				
				UIToggle left = t.m_Toggles[0];
				UIToggle right = t.m_Toggles[1];
				
				// A shared unique group id makes the two tabs exclusive with each other without
				// tying them to any other toggle control.
				left.group = right.group = GuiManager.Instance.GetUniqueId();
				
				Util.SetText(t.m_Labels[0], Util.GetGuiText(m_Texts[0]), true);
				Util.SetText(t.m_Labels[1], Util.GetGuiText(m_Texts[1]), true);
				t.SetToggle(m_Default);
				
				if (m_OnChange != null)
				{
					// Handlers sit on the left tab only; because the left tab changes on every
					// flip, one handler sees each switch.
					left.onChange.Add(m_OnChange);
				}
				
				left.onChange.Add(new EventDelegate(t._PlaySE));
			}
		}
		
		#region AreaField
		// MEMO 左右で使いたくない場所もあるかも知れないので、そういった部分に関してのみ、配列を使うようにしてます。
		UILabel[]	m_Labels = new UILabel[2];
		/// <summary>
		/// Two fixed slots: index 0 is the left tab and index 1 the right.
		/// </summary>
		UIToggle[]	m_Toggles = new UIToggle[2];
		
		#endregion
	}
}
