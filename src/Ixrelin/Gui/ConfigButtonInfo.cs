/*
 * A config-screen row made of a title label, a button and a second label. Setting.Apply runs the
 * base settings, wires the button to a listener and function name, fills Label01 from a text key
 * and sets whether the button is enabled.
 */
using System;
using UnityEngine;
using Ixrelin.Effect;


namespace Ixrelin.Gui
{
	public class ConfigButtonInfo : BaseControlInfo
	{
		public new class Setting : BaseControlInfo.BaseSetting
		{
			public GameObject m_Listener;
			public string	m_Label;
			
			public string	m_strFunc = String.Empty;
			public bool		m_Enable = true;
			public Setting()
			{
			}
			
			public override void Apply(BaseControlInfo ins)
			{
				ConfigButtonInfo b = (ConfigButtonInfo)ins;
				
				base.Apply(ins);
				
				// Passes the base setting's m_Text along with the listener and function name to
				// the button setup.
				Util.SetUpButton(b.ButtonObj, m_Listener, m_strFunc, m_Text, "Button");
				// m_Label is a text key resolved through GetGuiText before it is shown.
				Util.SetText(b.m_Label01, Util.GetGuiText(m_Label), true);
                Util.SetButtonEnable(b.m_ButtonObj, m_Enable);
			}
		}
		
		public ConfigButtonInfo(GameObject go) : base(go)
		{
			titleLabel = Util.GetComponent<UILabel>(go, "Label_Title", false);
			// The button is found by searching all children for the name "Button".
			m_ButtonObj = Util.FindAllChildrenGameObject(go, "Button", false);
			m_Label01 = Util.GetComponent<UILabel>(go, "Label01", false);
		}
		
		#region AreaField
		GameObject	m_ButtonObj;
		
		UILabel		m_Label01;
		
		#endregion
		
		#region AreaProperty
		public GameObject ButtonObj
		{
			get {return m_ButtonObj;}
		}
		
		/// <summary>
		/// Returns titleLabel, which is the Label_Title label and not a label on the button.
		/// </summary>
		public UILabel LabelButton
		{
			get {return titleLabel;}
		}
		
		public UILabel Label
		{
			get {return m_Label01;}
		}
		
		#endregion
		
	}
}
