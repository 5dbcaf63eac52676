/*
 * Builds a badge widget from a resident prefab and controls what it shows: a capped count, a text
 * or exclamation mark, or a lock sprite. The constructor instantiates the prefab. Create then sets
 * the sort depth, the parent and the local offset, while SetUpButtonPos instead reparents the
 * badge onto a button and places it near the corner of that button's background sprite. SetCount,
 * SetText and SetNewMark all write the same label and toggle the same widget, so whichever runs
 * last decides what is visible.
 */
using UnityEngine;
using Ixrelin.Effect;

//====================================
// バッジ表示システム（ツール）
//====================================

namespace Ixrelin.Gui
{
    public class BadgeDisplayItem
    {
        protected GameObject m_Obj;
        protected UILabel m_Label;
        protected UISprite m_Sprite;
        protected int m_iCount = 0;

        public BadgeDisplayItem()
        {
            // The label is the first UILabel found among the prefab's children, and the sprite is
            // the child named "Sprite_badge".
            m_Obj = Api.Instantiate(Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_IconBadge.ToString()));
            m_Label = m_Obj.GetComponentInChildren<UILabel>();
            m_Sprite = Util.GetComponent<UISprite>(m_Obj, "Sprite_badge", false);
        }

        public static BadgeDisplayItem Create(GameObject parent, int iDepth, Vector2 vOffset)
        {
            BadgeDisplayItem instance = new BadgeDisplayItem();
            Api.SetupSort(instance.Obj, iDepth);
            Ixrelin.Effect.Util.SetParent(instance.Obj, parent, true);
            instance.Obj.transform.localPosition = new Vector3(vOffset.x, vOffset.y);

            return instance;
        }

        public void Destroy()
        {
            Api.UnInstantiate(m_Obj, true);
        }

        //-------------------------------
        // GetSet
        //-------------------------------

        public GameObject Obj { get { return m_Obj; } }

        public UILabel label { get { return m_Label; } }

        public UISprite Sprite { get { return m_Sprite; } }

        //-------------------------------
        // バッジに表示する数値を指定します
        // 0はバッジが表示されなくなります
        //-------------------------------
        public void SetCount(int iCount)
        {
            m_iCount = iCount;
            // Counts above 99 show the fixed text "99+", so 150 shows 99+ and 42 shows 42.
            // m_iCount keeps the real value, so GetCount still returns 150.
            Util.SetText(m_Label, 99 < iCount ? Util.GetGuiText("99+") : Util.GetGuiText(iCount.ToString()));
            // A count of zero or below hides the widget. The label text is still written, so a
            // later positive count only has to show it again.
            Util.SetWidgetEnable(m_Obj, 0 < iCount);
        }

        //-------------------------------
        // newのバッジに変更し、文字を非表示に
        //--------------------------------
        public void SetNewMark(int iCount)
        {
            // Any positive value shows "!". Zero or a negative value passes an empty string, which
            // SetText turns into hiding the badge. The stored count is left unchanged.
            SetText(0 < iCount ? "!" : string.Empty);
        }

        //-------------------------------
        // バッジ化した文字を表示
        //-------------------------------
        public void SetText(string str)
        {
            Util.SetText(m_Label, Util.GetGuiText(str));
            // Null or empty text hides the whole badge object, not only the label.
            Util.SetWidgetEnable(m_Obj, !(string.IsNullOrEmpty(str)));
        }

        //-------------------------------
        // 鍵バッジの表現
        //-------------------------------
        public void SetLockIcon()
        {
            Util.SetWidgetEnable(m_Obj, true);
            // The label is cleared so only the sprite shows. The anchor is removed so the size can
            // be set directly, and the width is set to the height to make the sprite square, so a
            // height of 40 gives 40x40.
            Util.SetText(m_Label);
            m_Sprite.SetAnchor(null);
            m_Sprite.width = m_Sprite.height;
            Util.SetColor(m_Sprite, Color.white);
            Util.SetAtlas(m_Sprite, GuiManager.Instance.GetAtlas(GuiManager.AtlasResource.ResidentAtlas));
            Util.SetSprite(m_Sprite, "CardLockBase03");
        }

        //-------------------------------
        // バッジに現在設定されている数値
        //           を取得します
        //-------------------------------
        public int GetCount()
        {
            // Returns the last value passed to SetCount. SetText, SetNewMark and SetLockIcon do
            // not change it.
            return m_iCount;
        }

        //-------------------------------
        // バッジに矢印を右か左どちらかに設定します
        //-------------------------------
        public void SetUpLeftRight(bool bIsLeft)
        {
            float fPMVal = bIsLeft ? -1 : 1;

            Vector3 vScl = m_Obj.transform.localScale;
            // Only the sign of the x scale changes and its size is kept: 1.5 becomes -1.5 for left
            // and stays 1.5 for right. Repeated calls therefore never flip the badge back.
            vScl.x = Mathf.Abs(vScl.x) * fPMVal;
            m_Obj.transform.localScale = vScl;

            // Sets the label x scale to the same sign so the text is not shown mirrored.
            label.transform.localScale = new Vector3(fPMVal, 1, 1);
        }

        //-------------------------------
        // 親のGameobjectに対して
        // バッジを表示する理想の位置にUIを配置し、兄弟にする
        //-------------------------------
        public void SetUpButtonPos(GameObject go)
        {
            //親のボタンのサイズを測ることを前提に創られている

            UISprite bg = Util.GetComponent<UISprite>(go, "SlicedSprite_diff", true);

            // go needs a child sprite named "SlicedSprite_diff", because bg is used without a null
            // check.
            Ixrelin.Effect.Util.SetParent(Obj, go, true);
            // The badge is drawn 10 depth units above the background so it sits on top. The
            // position set next is half the background size minus 24 on each axis, with integer
            // halving. A 200x80 background puts the badge at (76, 16).
            Api.SetupSort(Obj, bg.depth + 10);

            //角の半分を差し引くように表示
            Obj.transform.localPosition = new Vector3(
                bg.width / 2 - (float)24
                , bg.height / 2 - (float)24
                );
        }
    }
}
