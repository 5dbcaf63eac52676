/*
 * A popup whose per-frame update runs a small state machine: it waits for the show animation, then
 * waits in WaitSelect until SetHide is called, and flags itself for destruction once the hide
 * animation is done. While the popup is shown, the OK and Cancel handlers store the choice in
 * resultType for other code to read.
 */
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.Gui;

public class GuiOverDriveUpStatus : GuiProduct
{
    enum Status
    {
        Init,
        WaitShow,
        ShowTreasure,
        WaitSelect,
        Hide,
        WaitHide,
        End,
    }
    enum LayoutControl
    {
        Title = 0,
        GetItem,
        Card,
        Treasure,
        BattleCount,
       
        Max,
    }
    public enum ResultType
    {
        NONE,
        OK,
        CANCEL
    };
    /// <summary>
    /// Starts at 0, which is Init, the first Status member.
    /// </summary>
    private Status m_Status = 0;
    private UILabel m_labelResult;
    /// <summary>
    /// Stays NONE until a button handler sets OK or CANCEL. Nothing in this class resets it.
    /// </summary>
    public ResultType resultType = ResultType.NONE;
    
    protected override void OnStartProduct()
    {
        SetupFallThroughClick(false);
        m_FallThroughCollisionMask.SetDepth((int)m_SortId);
        base.OnStartProduct();
    }

    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();
        switch (m_Status)
        {
            case Status.Init:
                {
                    m_Status = Status.WaitShow;
                }
                break;

            case Status.WaitShow:
                {
                    // Selection is not allowed until the base product reports that it is in its
                    // show loop.
                    if (!IsShowLoop)
                        break;
                    m_Status = Status.WaitSelect;
                }
                break;

            // WaitSelect does nothing each frame. The only exit shown here is an outside call to
            // SetHide.
            case Status.WaitSelect:
                {
                }
                break;
            case Status.Hide:
                {
                    Hide();
                    m_Status = Status.WaitHide;
                }
                break;
            case Status.WaitHide:
                {
                    if (IsHideLoop)
                    {
                        // Set only after the hide animation is done. End has no case, so later
                        // updates do nothing.
                        m_bHideDestroy = true;
                        m_Status = Status.End; 
                    }
                }
                break;
        }
    }

    public void SetHide()
    {
        this.Hide();
        // The Hide status makes the next update call Hide() again and then move to WaitHide.
        this.m_Status = Status.Hide;
    }

    void __OnOkClick()
    {
        GuiProduct product = this.gameObject.GetComponent<GuiProduct>();
        // Clicks that arrive before the product is in its show loop are ignored, so resultType
        // stays unchanged.
        if (!product.IsShowLoop) return;
        resultType = ResultType.OK;
    }

    void __OnCancelClick()
    {
        GuiProduct product = this.gameObject.GetComponent<GuiProduct>();
        if (!product.IsShowLoop) return;
        resultType = ResultType.CANCEL;
    }

    protected override void OnFallThroughClick()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnFallThroughClick" : string.Empty);
        switch (m_Status)
        {
            case Status.WaitSelect:
             {
             }
             break;
        }
    }

 }
