/*
 * A config-screen separator row that shows only a title; Setting.Apply runs the base settings,
 * then writes m_Text, resolved through GetGuiText, into Label_Title.
 */
using UnityEngine;
using Ixrelin.Effect;


namespace Ixrelin.Gui
{
	public class ConfigSeparatorInfo : BaseControlInfo
	{
		public new class Setting : BaseControlInfo.BaseSetting
		{
			public Setting()
			{
			}
			
			public override void Apply(BaseControlInfo ins)
			{
				ConfigSeparatorInfo s = (ConfigSeparatorInfo)ins;
				
				base.Apply(ins);
				
				Util.SetText(s.m_LabelTitle, Util.GetGuiText(m_Text), true);
			}
		}
		
		public ConfigSeparatorInfo(GameObject go) : base(go)
		{
			// titleLabel is not assigned here; the label is kept in m_LabelTitle, and only Apply
			// writes to it.
			m_LabelTitle = Util.GetComponent<UILabel>(go, "Label_Title", false);
		}
		
		#region AreaField
		UILabel		m_LabelTitle;
		#endregion
	}
}
