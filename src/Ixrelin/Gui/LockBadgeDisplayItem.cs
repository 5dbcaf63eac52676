/*
 * A badge that shows only the lock sprite. After the base constructor has instantiated the badge
 * prefab, this constructor detaches the frame and badge sprites from their anchors, hides the
 * label and sets the lock sprite. Create repeats the base placement steps for this type. SetEnable
 * changes the object's active state instead of the widget toggle used by the base setters.
 */
using UnityEngine;
using Ixrelin.Effect;

//====================================
// バッジ表示システム（ツール）
//====================================

namespace Ixrelin.Gui
{
    public class LockBadgeDisplayItem : BadgeDisplayItem
    {
        public LockBadgeDisplayItem() : base()
        {
            var bg = Util.GetComponent<UISprite>(m_Obj, "Sprite_waku", false);
            bg.SetAnchor(null);

            m_Sprite.SetAnchor(null);
            Util.SetEnable(m_Label, false);

            Util.SetAtlas(m_Sprite, GuiManager.Instance.GetAtlas(GuiManager.AtlasResource.ResidentAtlas));
            Util.SetSprite(m_Sprite, "CardLockBase03");
            Util.SetColor(m_Sprite, Color.white);
        }

        /// <summary>
        /// The new modifier hides the base Create, so calling BadgeDisplayItem.Create still
        /// produces a plain badge.
        /// </summary>
        public static new LockBadgeDisplayItem Create(GameObject parent, int iDepth, Vector2 vOffset)
        {
            LockBadgeDisplayItem instance = new LockBadgeDisplayItem();
            Api.SetupSort(instance.Obj, iDepth);
            Ixrelin.Effect.Util.SetParent(instance.Obj, parent, true);
            instance.Obj.transform.localPosition = new Vector3(vOffset.x, vOffset.y);
            return instance;
        }

        public void SetEnable(bool bEnable)
        {
            Util.SetActive(m_Obj, bEnable);
        }
    }
}
