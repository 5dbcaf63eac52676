/*
 * A skill-information tooltip built on the base tooltip. Its Setup override runs inside the base
 * Create once the layout exists, finds the header in the window control and the icon, name and two
 * spec labels in UniqueName, and clears each label by passing an empty key through GetGuiText.
 * OnShowToolTip is not overridden, so showing always succeeds.
 */
using UnityEngine;
using Ixrelin;

namespace Ixrelin.Gui
{
    public class g_LayoutSkillInformationToolTipWindow : ToolTipWindow
    {
        protected UILabel m_Label_header;
        protected UISprite m_Sprite_Icon;
        protected UILabel m_Label_Name;
        protected UILabel m_Label_Spec01;
        protected UILabel m_Label_Spec02;

        public g_LayoutSkillInformationToolTipWindow()
        {
		}
		
        public override void Setup()
        {
            base.Setup();
			GameObject go;
			GuiProduct cmp = m_Cmp;
			
			// Only the lowercase "window" control is looked up here, with no "Window" fallback.
			go = cmp.GetLayoutControl("window");
			m_Label_header = Util.GetComponent<UILabel>(go, "Label_header", true);
			Util.SetText(m_Label_header, Util.GetGuiText(string.Empty), true);

			go = cmp.GetLayoutControl("UniqueName");
			m_Sprite_Icon = Util.GetComponent<UISprite>(go, "Sprite_Icon", true);
			m_Label_Name = Util.GetComponent<UILabel>(go, "Label_Name", true);
            Util.SetText(m_Label_Name, Util.GetGuiText(string.Empty), true);
            m_Label_Spec01 = Util.GetComponent<UILabel>(go, "Label_Spec01", true);
            Util.SetText(m_Label_Spec01, Util.GetGuiText(string.Empty), true);
            m_Label_Spec02 = Util.GetComponent<UILabel>(go, "Label_Spec02", true);
            Util.SetText(m_Label_Spec02, Util.GetGuiText(string.Empty), true);
        }
    }
}
