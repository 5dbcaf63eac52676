/*
 * Wraps the four labels of a sell-summary layout. It finds them by child name, resets their text,
 * and can widen the title when the selection-count label is hidden.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    public class CardSellLabelDisplayItem
    {
        private GameObject m_Obj;
        public UILabel m_Label_Title;
        public UILabel m_Label_Select;
        public UILabel m_Label_Cost;
        public UILabel m_Label_Card;
        /// <summary>
        /// The initializer 200 is replaced in the constructor by the title label's real width, so
        /// this field only holds the base width for AdjustTitleWidth.
        /// </summary>
        readonly int m_iTitleWidth = 200;

        public CardSellLabelDisplayItem(GameObject go)
        {
            m_Obj = go;
            m_Label_Select = Util.GetComponent<UILabel>(go, "Label_Select", false);
            m_Label_Cost = Util.GetComponent<UILabel>(go, "Label_Cost", false);
            m_Label_Card = Util.GetComponent<UILabel>(go, "Label_Card", false);
            m_Label_Title = Util.GetComponent<UILabel>(go, "Label_Title", false);
            this.m_iTitleWidth = this.m_Label_Title.width;
            Util.SetText(m_Label_Select);
            Util.SetText(m_Label_Cost);
            Util.SetText(m_Label_Card);
            Util.SetText(m_Label_Title);
        }

        //売却枚数ゼロの時は、売却枚数の表記がなくなるので、その横幅を広げる
        public void AdjustTitleWidth()
        {
            // With a stored base of 250, an inactive Label_Select gives 550 and an active one
            // gives 250; adding to the stored base keeps repeated calls from piling up.
            int offsetWidth = this.m_Label_Select.gameObject.activeInHierarchy ? 0 : 300;
            this.m_Label_Title.width = m_iTitleWidth + offsetWidth;
        }
    }
}
