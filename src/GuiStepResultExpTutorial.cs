/*
 * Runs a tutorial overlay on top of the step result screen as a small state machine stepped once
 * per frame in OnUpdateProduct. Three transitions wait for the step result's own status, cast to
 * int, to pass 18, 35 and then 50. Tap callbacks chain the message boxes, and the last one moves
 * on from WaitSelect. A TutorialUtil helper is created in the Init state and destroyed in Finish,
 * and it owns every box and the screen-tap hook. GuiManager's tutorialKind is set to StepResultExp
 * for the whole run and reset to None at the end.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiStepResultExpTutorial : GuiProduct
{
    /// <summary>
    /// States run in declaration order from Init to End. OnUpdateProduct and the click callbacks
    /// move between them. PreviewTitleWait has the same value as WaitSelect, so either name tests
    /// the same state.
    /// </summary>
    public enum Status
    {
        Init,
        StepResult_GillExpWait,
        StepResult_StoneCardWait,
        WaitSelect,
        EndRequestWait,
        Finish,
        End,
        // The step result holds its reward card until this box has been tapped.
        PreviewTitleWait = WaitSelect,
    }

    /// <summary>
    /// Starts at Init. End has no case in the switch, so once it is reached the update does nothing
    /// more for this product.
    /// </summary>
    public Status m_Status;
    /// <summary>
    /// Created as a child of this gameObject in the Init state. Every highlight box, tap callback
    /// and collision toggle goes through it, and Finish destroys it.
    /// </summary>
    public TutorialUtil m_TutorialUtil;
    private TutorialUtil.TitleMessage m_TitleMsg;
    private TutorialUtil.MessageBox m_MsgObj;
    private TutorialUtil.HighLightFrame m_HighLightFrame;
    private TutorialUtil.FingerCursor m_FingerCursor;
    private TutorialUtil.ImageMessageBox m_ImageMsgBox;

    /// <summary>
    /// Looked up once in the Init state and polled every frame, with its status compared against
    /// fixed thresholds.
    /// </summary>
    private GuiStepResult _stepResult;

    public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
    {
        base.Init(arg);
    }

    protected override void OnStartProduct()
    {
        // Set before the base call so the flag is already in place when base.OnStartProduct runs.
        m_bIsSkipShowAction = true;
        base.OnStartProduct();
    }

    protected override void OnDestroyProduct()
    {
        base.OnDestroyProduct();
    }

    /// <summary>
    /// Every position, size, fit and offset below is read through here by name. A box's layout is
    /// keyed by a prefix such as PlayerExp or CardOpen plus a suffix such as PosX or
    /// MessageOffsetY.
    /// </summary>
    private float _GetFloat(string str)
    {
        return Ixrelin.Field.Api.GetResidentFloat(str, 0.0f);
    }

    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();
        switch (m_Status)
        {
            case Status.Init:
                // Runs on the first update only. Screen collision stays off until the first box is
                // shown.
                _stepResult = GuiManager.Instance.GetProduct<GuiStepResult>();
                GuiManager.Instance.tutorialKind = Constants.TutorialKind.StepResultExp;
                m_TutorialUtil = TutorialUtil.Create(gameObject, "__TutorialUtil");
                m_TutorialUtil.SetEnableScreenCollision(false);
                m_Status = Status.StepResult_GillExpWait;
                break;

            case Status.StepResult_GillExpWait:
                // When the status passes 18, the first box is shown, screen taps are turned on and
                // the next tap goes to __OnClickMsg_01.
                if ((int)_stepResult.GetStatus() > 18)
                {
                    m_TutorialUtil.RepositionHighLightMessageBox("$tuto_06_000", _GetFloat("PlayerExpPosX"), _GetFloat("PlayerExpPosY"), _GetFloat("PlayerExpSizeX"), _GetFloat("PlayerExpSizeY"), _GetFloat("PlayerExpMessageFitX"), _GetFloat("PlayerExpMessageFitY"), _GetFloat("PlayerExpMessageOffsetX"), _GetFloat("PlayerExpMessageOffsetY"));
                    m_TutorialUtil.SetEnableScreenCollision(true);
                    m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_01);
                    m_Status = Status.StepResult_StoneCardWait;
                }
                break;

            case Status.StepResult_StoneCardWait:
                // This check reads only the step result's status, whatever has happened to the
                // earlier boxes.
                if ((int)_stepResult.GetStatus() > 35)
                {
                    m_TutorialUtil.RepositionHighLightMessageBox("$tuto_11_000", _GetFloat("CardOpenPosX"), _GetFloat("CardOpenPosY"), _GetFloat("CardOpenSizeX"), _GetFloat("CardOpenSizeY"), _GetFloat("CardOpenMessageFitX"), _GetFloat("CardOpenMessageFitY"), _GetFloat("CardOpenMessageOffsetX"), _GetFloat("CardOpenMessageOffsetY"));
                    m_TutorialUtil.SetEnableScreenCollision(true);
                    m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_04);
                    m_Status = Status.WaitSelect;
                }
                break;

            // Idle. Only __OnClickMsg_04 leaves this state, moving to EndRequestWait.
            case Status.WaitSelect:
                break;

            case Status.EndRequestWait:
                if ((int)_stepResult.GetStatus() > 50)
                {
                    m_Status = Status.Finish;
                }
                break;

            case Status.Finish:
                {
                    // Teardown order: hide the boxes, clear the click targets, turn screen taps
                    // off, then destroy the helper. Setting HideLoop with m_bHideDestroy and
                    // moving to End makes this block run once.
                    m_TutorialUtil.HideObjs();
                    m_TutorialUtil.SetClickObjList((GameObject)null, null);
                    m_TutorialUtil.SetEnableScreenCollision(false);
                    m_TutorialUtil.Destroy();

                    GuiManager.Instance.tutorialKind = Constants.TutorialKind.None;

                    m_BaseStatus = BaseStatus.HideLoop;
                    m_bHideDestroy = true;
                    m_Status = Status.End;
                }
                break;
        }
    }

    /// <summary>
    /// First tap on the experience box swaps it for $tuto_06_001 at the CardExp layout and sends
    /// the next screen tap to __OnClickMsg_03. Screen collision stays on from GillExpWait.
    /// </summary>
    void __OnClickMsg_01()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_01()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.RepositionHighLightMessageBox("$tuto_06_001", _GetFloat("CardExpPosX"), _GetFloat("CardExpPosY"), _GetFloat("CardExpSizeX"), _GetFloat("CardExpSizeY"), _GetFloat("CardExpMessageFitX"), _GetFloat("CardExpMessageFitY"), _GetFloat("CardExpMessageOffsetX"), _GetFloat("CardExpMessageOffsetY"));
        m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_03);
    }

    /// <summary>
    /// Closes the second box and turns screen taps off without changing m_Status.
    /// </summary>
    void __OnClickMsg_03()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_03()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.SetClickObjList((GameObject)null, null);
        m_TutorialUtil.SetEnableScreenCollision(false);
    }

    /// <summary>
    /// Tap on the card box clears the overlay and moves to EndRequestWait, which finishes once the
    /// step result's status passes 50.
    /// </summary>
    void __OnClickMsg_04()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_04()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.SetClickObjList((GameObject)null, null);
        m_TutorialUtil.SetEnableScreenCollision(false);
        m_Status = Status.EndRequestWait;
    }
}
