/*
 * Runs a tutorial overlay over the step result screen, stepped once per frame in OnUpdateProduct.
 * Three boxes appear as the step result's status, cast to int, passes 2, 35 and 67. Tapping the
 * seed box is what lets the follow box appear. Tapping the follow box shows a last box with a
 * finger cursor, and tapping that box's object calls GuiStepResult.__FollowNo and finishes. A
 * TutorialUtil helper, created in Init and destroyed in Finish, owns every box and tap hook.
 * tutorialKind stays StepResultSeed until teardown resets it to None.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiStepResultSeedTutorial : GuiProduct
{
    /// <summary>
    /// States run from Init to End in declaration order. PreviewTitleWait has the same value as
    /// StepResultSeedTapWait, so either name tests the same state.
    /// </summary>
    public enum Status
    {
        Init,
        StepResultRankingWait,
        StepResultSeedCreate,
        StepResultSeedTapWait,
        StepResultFollowWait,
        WaitSelect,
        Finish,
        End,
        // The step result holds its reward card until the seed box has been tapped.
        PreviewTitleWait = StepResultSeedTapWait,
    }

    /// <summary>
    /// Starts at Init. End has no case in the switch, so the update goes quiet once it is reached.
    /// </summary>
    public Status m_Status;
    /// <summary>
    /// Created in the Init state as a child of this gameObject and destroyed in Finish.
    /// </summary>
    public TutorialUtil m_TutorialUtil;
    private TutorialUtil.TitleMessage m_TitleMsg;
    private TutorialUtil.MessageBox m_MsgObj;
    /// <summary>
    /// Holds the frame returned for the last box, so that its m_Obj can anchor the finger cursor
    /// and be registered as the tap target.
    /// </summary>
    private TutorialUtil.HighLightFrame m_HighLightFrame;
    private TutorialUtil.FingerCursor m_FingerCursor;
    private TutorialUtil.ImageMessageBox m_ImageMsgBox;

    /// <summary>
    /// Looked up once in the Init state and polled every frame against fixed status thresholds.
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
    /// Each box's layout comes from named floats with a prefix such as Ranking, Seed, Follow or
    /// FollowNoButton and a suffix such as PosX or MessageFitY.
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
            // Runs on the first update only. Screen taps stay off until the ranking box is shown.
            case Status.Init:
                _stepResult = GuiManager.Instance.GetProduct<GuiStepResult>();
                GuiManager.Instance.tutorialKind = Constants.TutorialKind.StepResultSeed;
                m_TutorialUtil = TutorialUtil.Create(gameObject, "__TutorialUtil");
                m_TutorialUtil.SetEnableScreenCollision(false);
                m_Status = Status.StepResultRankingWait;
                break;

            case Status.StepResultRankingWait:
                // Once the status passes 2, the ranking box is shown. Its tap handler,
                // __OnClickMsg_01, only closes it, and the state moves on at once to wait for the
                // seed threshold.
                if ((int)_stepResult.GetStatus() > 2)
                {
                    m_TutorialUtil.RepositionHighLightMessageBox("$tuto_07_000", _GetFloat("RankingPosX"), _GetFloat("RankingPosY"), _GetFloat("RankingSizeX"), _GetFloat("RankingSizeY"), _GetFloat("RankingMessageFitX"), _GetFloat("RankingMessageFitY"), _GetFloat("RankingMessageOffsetX"), _GetFloat("RankingMessageOffsetY"));
                    m_TutorialUtil.SetEnableScreenCollision(true);
                    m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_01);
                    m_Status = Status.StepResultSeedCreate;
                }
                break;

            case Status.StepResultSeedCreate:
                // Once the status passes 35, the seed box is shown. Closing it through
                // __OnClickMsg_02 is the only way on to StepResultFollowWait.
                if ((int)_stepResult.GetStatus() > 35)
                {
                    m_TutorialUtil.RepositionHighLightMessageBox("$tuto_07_001", _GetFloat("SeedPosX"), _GetFloat("SeedPosY"), _GetFloat("SeedSizeX"), _GetFloat("SeedSizeY"), _GetFloat("SeedMessageFitX"), _GetFloat("SeedMessageFitY"), _GetFloat("SeedMessageOffsetX"), _GetFloat("SeedMessageOffsetY"));
                    m_TutorialUtil.SetEnableScreenCollision(true);
                    m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_02);
                    m_Status = Status.StepResultSeedTapWait;
                }
                break;

            // Idle until __OnClickMsg_02 moves to StepResultFollowWait.
            case Status.StepResultSeedTapWait:
                break;

            case Status.StepResultFollowWait:
                // Once the status passes 67, the follow box is shown and its tap goes to
                // __OnClickMsg_03.
                if ((int)_stepResult.GetStatus() > 67)
                {
                    m_TutorialUtil.RepositionHighLightMessageBox("$tuto_07_002", _GetFloat("FollowPosX"), _GetFloat("FollowPosY"), _GetFloat("FollowSizeX"), _GetFloat("FollowSizeY"), _GetFloat("FollowMessageFitX"), _GetFloat("FollowMessageFitY"), _GetFloat("FollowMessageOffsetX"), _GetFloat("FollowMessageOffsetY"));
                    m_TutorialUtil.SetEnableScreenCollision(true);
                    m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_03);
                    m_Status = Status.WaitSelect;
                }
                break;

            // Idle. __OnClickMsg_03 shows the last box while in this state, and __OnClickMsg_04
            // moves to Finish.
            case Status.WaitSelect:
                break;

            case Status.Finish:
                {
                    // Teardown order: hide the boxes, clear the click targets, turn screen taps
                    // off, then destroy the helper. HideLoop and m_bHideDestroy are set before
                    // moving to End, so this block runs once.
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
    /// Closes the ranking box and clears the screen-tap callback and collision. It does not change
    /// m_Status.
    /// </summary>
    void __OnClickMsg_01()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_01()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.SetClickScreenCallBack(null);
        m_TutorialUtil.SetClickObjList((GameObject)null, null);
        m_TutorialUtil.SetEnableScreenCollision(false);
    }


    /// <summary>
    /// Closes the seed box, clears the tap hooks, and lets the update wait for the follow
    /// threshold.
    /// </summary>
    void __OnClickMsg_02()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_02()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.SetClickScreenCallBack(null);
        m_TutorialUtil.SetClickObjList((GameObject)null, null);
        m_TutorialUtil.SetEnableScreenCollision(false);
        m_Status = Status.StepResultFollowWait;
    }

    /// <summary>
    /// Clears the follow box, then shows $tuto_07_003 at the FollowNoButton layout. A finger cursor
    /// is placed at an offset from the frame's object. Screen collision is left off, and that
    /// object is registered through SetClickObjList with __OnClickMsg_04, so the next step is tied
    /// to tapping it.
    /// </summary>
    void __OnClickMsg_03()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_03()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.SetClickScreenCallBack(null);
        m_TutorialUtil.SetClickObjList((GameObject)null, null);
        m_TutorialUtil.SetEnableScreenCollision(false);

        m_HighLightFrame = m_TutorialUtil.RepositionHighLightMessageBox("$tuto_07_003", _GetFloat("FollowNoButtonPosX"), _GetFloat("FollowNoButtonPosY"), _GetFloat("FollowNoButtonSizeX"), _GetFloat("FollowNoButtonSizeY"), _GetFloat("FollowNoButtonMessageFitX"), _GetFloat("FollowNoButtonMessageFitY"), _GetFloat("FollowNoButtonMessageOffsetX"), _GetFloat("FollowNoButtonMessageOffsetY"));
        // The finger offset is read from the same resident floats, with z fixed at 0.
        m_FingerCursor = m_TutorialUtil.CreateFingerCursor(m_HighLightFrame.m_Obj, new Vector3(_GetFloat("FollowNoButtonFingerOffsetX"), _GetFloat("FollowNoButtonFingerOffsetY"), 0));
        m_TutorialUtil.SetClickObjList(m_HighLightFrame.m_Obj, __OnClickMsg_04);
    }

    /// <summary>
    /// Final tap: clears every hook, then calls __FollowNo on GuiStepResult fetched from GuiManager
    /// again. It plays the decide sound and sets Finish, so the next update tears the overlay down.
    /// </summary>
    void __OnClickMsg_04()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_04()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.SetClickScreenCallBack(null);
        m_TutorialUtil.SetClickObjList((GameObject)null, null);
        m_TutorialUtil.SetEnableScreenCollision(false);

        GuiStepResult stepResult = GuiManager.Instance.GetProduct<GuiStepResult>();
        stepResult.__FollowNo();
        Ixrelin.Gui.Util.PlayDecideSE(false);

        m_Status = Status.Finish;
    }
}
