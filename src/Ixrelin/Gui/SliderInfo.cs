/*
 * Holds a slider control's root, its text label and the UISlider found under "Control - Simple
 * Progress Bar". The slider's BoxCollider is removed so the slider no longer receives touch input.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    public class SliderInfo
    {
        GameObject m_Obj;
        UILabel m_Label;
        UISlider m_Slider;

        public SliderInfo(GameObject go)
        {
            m_Obj = go;
            m_Label = Util.GetComponent<UILabel>(go, "Label_Text", false);
            m_Slider = Util.GetComponent<UISlider>(go, "Control - Simple Progress Bar");
            // Skipped when no slider is found.
            if (m_Slider) { Util.RemoveComponent<BoxCollider>(m_Slider.gameObject); }
        }

        public GameObject gameObject { get { return m_Obj; } }
        public UILabel label { get { return m_Label; } }
        public UISlider slider { get { return m_Slider; } }
    }
}
