/*
 * Wraps a control's GameObject together with its title label and two divider sprites, and pairs it
 * with a BaseSetting that holds the values to push into it. Apply writes the title and shows or
 * hides each divider sprite. Subclasses extend both the wrapper and the setting.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    public class BaseControlInfo
    {
        public class BaseSetting
        {
            /// <summary>
            /// The base Apply does not use this field; subclass Apply methods attach it to their
            /// own controls.
            /// </summary>
            public EventDelegate m_OnChange;
            public string m_Title = string.Empty;
            public string m_Text = string.Empty;
            public bool m_EnableLineUp = true;
            public bool m_EnableLineDown = true;

            public virtual void Apply(BaseControlInfo ins)
            {
                ins.SetTitle(m_Title);

                Util.SetEnable(ins.m_SpriteLineUp, m_EnableLineUp);
                Util.SetEnable(ins.m_SpriteLineDown, m_EnableLineDown);
            }
        }

        protected GameObject m_Obj;
        protected UILabel titleLabel;

        protected UISprite m_SpriteLineUp;
        protected UISprite m_SpriteLineDown;

        public BaseControlInfo(GameObject go)
        {
            m_Obj = go;
            titleLabel = Util.GetComponent<UILabel>(go, "Label", false);

            m_SpriteLineUp = Util.GetComponent<UISprite>(go, "SpriteLineUp", false);
            m_SpriteLineDown = Util.GetComponent<UISprite>(go, "SpriteLineDown", false);
        }

        public GameObject gameObject { get { return m_Obj; } }
        public UILabel labelTitle
        {
            get { return titleLabel; }
        }

        public void SetTitle(string str)
        {
            Util.SetText(titleLabel, Util.GetGuiText(str));
        }

        public virtual void _PlaySE()
        {
            // The cursor sound plays only while a touch is being processed. Values changed from
            // code outside input handling make no sound.
            if (UICamera.currentTouch == null) { return; }
            Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
        }
    }
}
