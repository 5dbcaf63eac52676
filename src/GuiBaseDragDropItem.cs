/*
 * Drag-and-drop item base that lets only one single-touch drag run at a time and lifts the item's
 * sort depth while it is dragged. On release it checks whether the item moved between two slot
 * containers whose names are a prefix plus a number. Subclasses call _OnDragDropStart from their
 * start override and _OnDragDropRelease from their release override. The m_bDragStart flag links
 * these two calls, and moves outside that window are ignored. On a swap, the zero-based slot
 * indices and both containers are stored and the m_OnSwapItem listeners run; the listeners can
 * read them back through GetSwapInfo and GetSwapObj.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuiBaseDragDropItem : UIDragDropItem
{
    public static string PREFIX_STR = "Container_";
    /// <summary>
    /// Added to the sort at start and subtracted in _DropEnd, so the item draws above its
    /// neighbours only while it is dragged.
    /// </summary>
    protected const int DEPTH_OFFSET = 100;

    public List<EventDelegate> m_OnSwapItem = new List<EventDelegate>();
    public List<EventDelegate> m_OnDragDropBegin = new List<EventDelegate>();
    public List<EventDelegate> m_OnDragDropEnd = new List<EventDelegate>();

    protected int m_BeforeIndex;
    protected int m_AfterIndex;
    protected GameObject m_BeforeContainerObj;
    protected GameObject m_AfterContainerObj;


    protected Transform m_DragTransform;
    protected bool m_bDragStart;
    private GameObject m_SurfaceObj;


    protected bool _OnDragDropStart()
    {
        if (m_bDragStart)
        {
            return false;
        }
        // With more than one touch, no drag starts and the flag stays false, so the matching
        // release and move calls do nothing.
        if (UICamera.touchCount != 1) {
            return false;
        }
        
        m_bDragStart = true;
        base.OnDragDropStart();
        Ixrelin.Gui.Api.SetupSort(GuiTransform.gameObject, DEPTH_OFFSET);
        if (EventDelegate.IsValid(m_OnDragDropBegin))
        {
            EventDelegate.Execute(m_OnDragDropBegin);
        }
        return true;
    }


    protected bool _OnDragDropRelease(GameObject surface)
    {
        if (!m_bDragStart)
        {
            return false;
        }

        // Cleared on every release, so a drop that is not a swap makes GetSwapInfo and GetSwapObj
        // return false instead of reporting the previous swap.
        m_BeforeIndex = -1;
        m_AfterIndex = -1;
        m_BeforeContainerObj = null;
        m_AfterContainerObj = null;
        
        // The container is found by walking up from the surface, so dropping on any child of a
        // slot counts as dropping on that slot.
        UIDragDropContainer container = surface ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
        if (container != null && container.gameObject.name.StartsWith(GuiBaseDragDropItem.PREFIX_STR))
        {
            surface = container.gameObject;
            UIGrid grid = container.gameObject.GetComponentInChildren<UIGrid>();
            // It is a swap only when the target slot's grid already has a child; a drop on an
            // empty slot keeps the container as the surface.
            if (grid && 0 < grid.transform.childCount)
            {
                // mParent, kept by the base item, gives the container the drag began in.
                UIDragDropContainer oldContainer = NGUITools.FindInParents<UIDragDropContainer>(mParent);
                if (oldContainer != null && oldContainer.gameObject.name.StartsWith(GuiBaseDragDropItem.PREFIX_STR))
                {
                    m_BeforeContainerObj = oldContainer.gameObject;
                    m_AfterContainerObj = container.gameObject;
                    // Example: "Container_3" minus the 10-character prefix is "3", giving index 2;
                    // a suffix that is not an integer makes int.Parse throw.
                    m_BeforeIndex = int.Parse(oldContainer.gameObject.name.Remove(0, GuiBaseDragDropItem.PREFIX_STR.Length)) - 1;
                    m_AfterIndex = int.Parse(container.gameObject.name.Remove(0, GuiBaseDragDropItem.PREFIX_STR.Length)) - 1;
                    // On a swap the base release receives null instead of the target container.
                    surface = null;
                    if (EventDelegate.IsValid(m_OnSwapItem))
                    {
                        EventDelegate.Execute(m_OnSwapItem);
                    }
                }
            }
        }
        m_SurfaceObj = surface;
        _DropEnd();
        UICamera.currentTouch.totalDelta = Vector2.zero;
        return true;
    }    

    
    private void _DropEnd()
    {
        // The negative offset undoes the raise made in _OnDragDropStart.
        Ixrelin.Gui.Api.SetupSort(GuiTransform.gameObject, -DEPTH_OFFSET);
        base.OnDragDropRelease(m_SurfaceObj);
        if (EventDelegate.IsValid(m_OnDragDropEnd))
        {
            EventDelegate.Execute(m_OnDragDropEnd);
        }
        // Clearing the flag re-arms _OnDragDropStart for the next drag.
        m_bDragStart = false;
    }

    protected override void OnDragDropMove(Vector3 delta)
    {
        if (!m_bDragStart)
        {
            return;
        }
        base.OnDragDropMove(delta);
    }

    public bool GetSwapInfo(out int idxBefore, out int idxAfter)
    {
        idxBefore = m_BeforeIndex;
        idxAfter = m_AfterIndex;
        // -1 is the "no swap" sentinel set at the start of each release.
        return idxBefore != -1 && idxAfter != -1;
    }

    public bool GetSwapObj(out GameObject before, out GameObject after)
    {
        before = m_BeforeContainerObj;
        after = m_AfterContainerObj;
        return before != null && after != null;
    }

    public override Transform GuiTransform
    {
        get 
        {
            if(m_DragTransform == null)
            {
                m_DragTransform = Ixrelin.Gui.Util.FindInParentsGameObject(gameObject, Ixrelin.Gui.GuiManager.ResidentResource.g_CardFrameThumbnail.ToString(), false).transform;
            }
            return m_DragTransform;
        }
    }


    protected void _ParentChange(bool bIsChange)
    {
        if(bIsChange)
        {
            if (UIDragDropRoot.root != null)
            {
                mTrans.parent = UIDragDropRoot.root;
            }
            
            Vector3 pos = mTrans.localPosition;
            pos.z = 0f;
            mTrans.localPosition = pos;
            NGUITools.MarkParentAsChanged(mTrans.gameObject);
        }
        else
        {
            NGUITools.MarkParentAsChanged(mTrans.gameObject);
        }
    }
}
