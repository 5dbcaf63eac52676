/*
 * A config-screen slider row. The constructor finds the title, the value label and the slider, and
 * Setting.Apply sets the starting value, the step count and an optional change handler. Value,
 * LabelValue and slider give callers direct access to the parts.
 */
using UnityEngine;
using Ixrelin.Effect;


namespace Ixrelin.Gui
{
	public class ConfigSliderInfo : BaseControlInfo
	{
		public new class Setting : BaseControlInfo.BaseSetting
		{
			public Kind		m_Kind;
			/// <summary>
			/// The default of 1.0 puts the slider at its full position.
			/// </summary>
			public float	m_Value = 1.0f;
			public int		m_Step;
			public Setting()
			{
			}
			
			public override void Apply(BaseControlInfo ins)
			{
				ConfigSliderInfo s = (ConfigSliderInfo)ins;
				base.Apply(ins);
				
				s.m_Slider.value = m_Value;
				s.m_Slider.numberOfSteps = m_Step;
				if (m_OnChange != null)
				{
					// Only the caller's handler is added; unlike the combo box and toggle, no
					// sound handler is attached.
					s.m_Slider.onChange.Add(m_OnChange);
				}
			}
		}
		
		public ConfigSliderInfo(GameObject go) : base(go)
		{
			titleLabel = Util.GetComponent<UILabel>(go, "Label_Title", false);
			m_LabelValue = Util.GetComponent<UILabel>(go, "Label", false);
			
			m_Slider = Util.GetComponent<UISlider>(go, "ColoredSlider", false);
		}
		
		public enum Kind
		{
			Default = 0,
			NoSeparator,
			
			Max,
			/// <summary>
			/// Separator is an alias of Default, so both are 0, and Max is 2, the count of distinct
			/// kinds.
			/// </summary>
			Separator = Default,
		}
		
		#region AreaField
		UISlider	m_Slider;
		UILabel		m_LabelValue;
		
		#endregion
		
		#region AreaProperty
		
		public float Value
		{
			get {return m_Slider.value;}
		}
		
		public UILabel LabelValue
		{
			get {return m_LabelValue;}
		}
		
		public UISlider slider
		{
			get {return m_Slider;}
		}
		
		#endregion
	}
}
