/*
 * Wraps a help-label layout: it finds Label_Title and Label_Card by child name, resets each with
 * Util.SetText, and exposes the root object.
 */
using UnityEngine;
using Db = Ixrelin.Db.DbManager;

namespace Ixrelin.Gui
{
    public class g_CardIconHelpLabel
    {
        private GameObject m_Obj;
        public UILabel m_Label_Title;
        public UILabel m_Label_Card;

        public g_CardIconHelpLabel(GameObject go)
        {
            m_Obj = go;
            m_Label_Title = Util.GetComponent<UILabel>(go, "Label_Title", false);
            Util.SetText(m_Label_Title);
            m_Label_Card = Util.GetComponent<UILabel>(go, "Label_Card", false);
            Util.SetText(m_Label_Card);
        }

        public GameObject Obj { get {return m_Obj; } }
    }
}
