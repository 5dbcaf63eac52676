using UnityEngine;
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.Db;


#region -
/**
﻿ * 所持・装備したスタンプのリスト
 */
public class GuiStampDragDropItem : GuiBaseDragDropItem
{
    public GuiStampList m_StampList;
    public GuiStampList.StampItem m_StampItem;

    protected override void OnDragDropStart()
    {
        if (!m_StampList.IsEnableStampDrag())
        {
            return;
        }

        if (_OnDragDropStart())
        {
            _ParentChange(true);
        }
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        if (_OnDragDropRelease(surface))
        {
            _ParentChange(false);
        }
    }

    public override Transform GuiTransform
    {
        get
        {
            if (m_DragTransform == null)
            {
                m_DragTransform = Ixrelin.Gui.Util.FindInParentsGameObject(gameObject, GuiManager.ResidentResource.g_StampEffectControl.ToString(), false).transform;
            }
            return m_DragTransform;
        }
    }

    protected override void OnDragDropOver(GameObject dragObj)
    {
        if (!_IsDragHover(dragObj))
        {
            return;
        }
        
        Ixrelin.Gui.Util.SetEnable(m_StampItem.m_TweenScaleHover, true);
    }

    protected override void OnDragDropOut(GameObject dragObj)
    {
        if (!_IsDragHover(dragObj))
        {
            return;
        }

        Ixrelin.Gui.Util.SetEnable(m_StampItem.m_TweenScaleHover, false);
        if (m_StampItem.m_TweenScaleHover)
        {
            m_StampItem.m_TweenScaleReset.tweenFactor = 0f;
            m_StampItem.m_TweenScaleReset.from = m_StampItem.m_TweenScaleHover.transform.localScale;
            m_StampItem.m_TweenScaleReset.enabled = true;
        }
    }

    private bool _IsDragHover(GameObject dragObj)
    {
        if (dragObj != GuiStampList.DragObj)
        {
            return false;
        }

        GuiStampDragDropItem dragItem = NGUITools.FindInParents<GuiStampDragDropItem>(dragObj);
        if (dragItem == null ||
            (m_StampList.kind == GuiStampList.Kind.Holding && dragItem.m_StampList.kind == GuiStampList.Kind.Holding))
        {
            return false;
        }

        return true;
    }
}
#endregion
