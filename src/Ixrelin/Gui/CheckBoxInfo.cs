/*
 * Binds a check box built on UIToggle. The constructor finds the toggle and enlarges the root
 * widget's collider, and Setting.Apply sets the starting value and registers the change handlers.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    public class CheckBoxInfo : BaseControlInfo
    {
        public class Setting : BaseSetting
        {
            public bool m_Value = false;

            public override void Apply(BaseControlInfo ins)
            {
                CheckBoxInfo insCheckBox = (CheckBoxInfo)ins;

                base.Apply(ins);
                // The value is set before this call adds its handlers, so the handlers added here
                // do not react to the starting value.
                insCheckBox.toggle.value = m_Value;
                if (m_OnChange != null)
                {
                    insCheckBox.toggle.onChange.Add(m_OnChange);
                }
                // Handlers are appended, not replaced, so applying a setting twice registers each
                // handler twice.
                insCheckBox.toggle.onChange.Add(new EventDelegate(insCheckBox._PlaySE));
            }
        }

        private UIToggle m_Toggle;

        public CheckBoxInfo(GameObject go) : base(go)
        {
            m_Toggle = go.GetComponentInChildren<UIToggle>();

            var col = go.GetComponent<UIWidget>();
            // Enlarges the touch area by 40 on each axis beyond the widget's own size.
            col.boxColliderAddSize = new Vector3(40,40);
            col.ResizeCollider();
        }

        public UIToggle toggle
        {
            get { return m_Toggle; }
        }
    }
}
