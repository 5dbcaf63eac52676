/*
 * Walks the player through the teleport button and then a teleport gadget, as a per-frame state
 * machine plus click callbacks. SetupInit creates the tutorial helper, and the update then waits
 * for the field action sequence step to reach 0 before showing a title. A tap anywhere after the
 * title leads to __OnClickMsg_01, which highlights the teleport button area. Tapping the tutorial
 * button leads to __OnClickMsg_02, which scrolls the map to the target gadget; once the scroll
 * ends, the gadget is highlighted. Tapping the gadget presses it, and Finish tears everything down
 * and creates the Telepo tutorial.
 */
using UnityEngine;
using Ixrelin.Field;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using Api = Ixrelin.Field.Api;

public class GuiFieldMenuTelepoTutorial : GuiProduct
{
    enum Status
    {
        PlayerFreeWait,
        Init, 
        GuiFieldMenuWait_WaitSelect,
        WaitShowTitle,
        TelepoButtonTapWait,
        MoveRegionMapWait,
        WaitSelect,
        Finish,
        End
    };
    /// <summary>
    /// The tutorial starts in PlayerFreeWait and leaves it only through SetupInit.
    /// </summary>
    Status m_Status = Status.PlayerFreeWait;
    TutorialUtil m_TutorialUtil;    
    TutorialUtil.TitleMessage m_TitleMsg;
    TutorialUtil.MessageBox m_MsgObj;
    TutorialUtil.HighLightFrame m_HighLightFrame;
    TutorialUtil.FingerCursor m_FingerCursor;
    TutorialUtil.ImageMessageBox m_ImageMsgBox;
    MoveRegionMap _move;   

    public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
    {
        base.Init(arg);
    }

    protected override void OnStartProduct()
    {
        m_bIsSkipShowAction = true;
        base.OnStartProduct();
    }

    protected override void OnDestroyProduct()
    {
        base.OnDestroyProduct();
    }

    float _GetFloat(string str)
    {
        return Api.GetResidentFloat(str, 0.0f);
    }

    /// <summary>
    /// The guard means only the first call creates the helper, whether the call comes from outside
    /// or from the update loop; later calls do nothing.
    /// </summary>
    public void SetupInit()
    {
        if (m_Status == Status.PlayerFreeWait)
        {
            m_TutorialUtil = TutorialUtil.Create(gameObject, "__TutorialUtil");
            m_Status = Status.Init;
        }
    }

    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();

        switch (m_Status)
        {
            case Status.PlayerFreeWait:
                SetupInit();

                break;
            case Status.Init:
                {
                    m_TutorialUtil.SetEnableScreenCollision(true);                   
                    m_Status = Status.GuiFieldMenuWait_WaitSelect;
                }
                break;

            case Status.GuiFieldMenuWait_WaitSelect:
                {
                    GuiFieldMenu Obj = Ixrelin.Gui.Api.GetFieldMenu();
                    // The title appears only once the field's action sequence step is 0.
                    if (FieldManager.Instance.PlayActionSequenceStep == 0)
                    {                       
                        m_TitleMsg = m_TutorialUtil.CreateTitleMessage("$tuto_12_000", "$tuto_01_000");
                        m_Status = Status.WaitShowTitle;
                    }
                }
                break;
            case Status.WaitShowTitle:
                // Returns each frame until the title reaches its show loop; nothing after the
                // switch is skipped.
                if (m_TitleMsg.IsShowLoop == false)
                {
                    return;
                }
                m_TutorialUtil.HideObjs();

                m_HighLightFrame = m_TutorialUtil.RepositionHighLightMessageBox(
                   "$tuto_12_001",
                   _GetFloat("Telepo0PosX"),
                   _GetFloat("Telepo0PosY"),
                   _GetFloat("Telepo0SizeX"),
                   _GetFloat("Telepo0SizeY"),
                   _GetFloat("Telepo0MessageFitX"),
                   _GetFloat("Telepo0MessageFitY"),
                   _GetFloat("Telepo0MessageOffsetX"),
                   _GetFloat("Telepo0MessageOffsetY"));
                // A tap anywhere on the screen advances the tutorial. The TelepoButtonTapWait
                // state itself does nothing.
                m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_01);

                m_Status = Status.TelepoButtonTapWait;
                break;

            case Status.TelepoButtonTapWait:
                break;

            // This state is entered only from __OnClickMsg_02, which assigns _move first.
            case Status.MoveRegionMapWait:
                _move.Update(Ixrelin.App.Api.GetPreciseTime());
                if (_move.IsEnd())
                {
                    GuiFieldMenu.GadgetInfo info = Ixrelin.Gui.Api.GetFieldMenu().FindGadgetInfo(_GetTargetGadget());
                    float MapScale = Ixrelin.Gui.Api.GetFieldMenu().MapScale;
                    // As in the base tutorial, the gadget's offset from screen centre is added to
                    // the resident X and Y, while only the sizes follow MapScale.
                    Vector3 pos = Ixrelin.Gui.Api.GetFieldMenu().GetScreenCenterOffsetFromScrollViewPosition(info.m_Obj.transform.localPosition);                   
                    m_HighLightFrame = m_TutorialUtil.RepositionHighLightMessageBox(
                        "$tuto_12_003",
                        _GetFloat("Telepo2PosX") + pos.x,
                        _GetFloat("Telepo2PosY") + pos.y,
                        _GetFloat("Telepo2SizeX") * MapScale,
                        _GetFloat("Telepo2SizeY") * MapScale,
                        _GetFloat("Telepo2MessageFitX"),
                        _GetFloat("Telepo2MessageFitY"),
                        _GetFloat("Telepo2MessageOffsetX"),
                        _GetFloat("Telepo2MessageOffsetY"));
                    m_FingerCursor =
                        m_TutorialUtil.CreateFingerCursor(m_HighLightFrame.m_Obj,
                            new Vector3(_GetFloat("Telepo2FingerOffsetX"), _GetFloat("Telepo2FingerOffsetY"), 0));
                    // Only a tap on this frame leads to __OnClickGadget and Finish.
                    m_TutorialUtil.SetClickObjList(m_HighLightFrame.m_Obj, __OnClickGadget);
                    m_Status = Status.WaitSelect;
                }
                break;
            case Status.WaitSelect:
                break;
            case Status.Finish:
                m_TutorialUtil.SetClickObjList((GameObject)null, null);
                m_TutorialUtil.SetEnableScreenCollision(false);
                m_TutorialUtil.Destroy();
                GuiManager.Instance.tutorialKind = TutorialKind.None;

                m_BaseStatus = BaseStatus.HideLoop;
                m_bHideDestroy = true;

                m_Status = Status.End;

                // The next tutorial is created only after the helper has been destroyed and
                // tutorialKind reset.
                Ixrelin.Gui.Api.CreateTutorial(TutorialKind.Telepo);
                break;
        }
    }

    string _GetTargetGadget()
    {
        // The resident key overrides the fallback gadget name.
        return Api.GetResidentString("Telepo2TargetGadget", "g2_101_rune");
    }

    void __OnClickMsg_01()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_01" : string.Empty);

        m_TutorialUtil.HideObjs();
        float baseX = Util.GetFullHDSize().x;
        float screenX = Util.GetScreenSize().x;

        // dx is half of the width by which the real screen exceeds the Full HD base. For example,
        // a 2400-wide screen gives (2400 - 1920) * 0.5 = 240.
        float dx = (screenX - baseX) * 0.5f;

        // The sign mirrors the X offset when the main menu is on the left. With dx 240 and a
        // backdrop X of 100, the term is +340, or -340 when the menu is on the left.
        float addDx = GuiManager.Instance.IsMainMenuLeft ? -1.0f : 1.0f ;
        GameObject tObj = Ixrelin.Gui.Api.GetFieldMenu().TelepoObject;
        Vector3 tLocalPosition = tObj.transform.localPosition;
        var product = Util.GetProduct<GuiProduct>(tObj);
        // The product that owns the teleport object must provide a layout control named
        // FieldBlackbg, because its transform is read with no null check.
        GameObject blackbg =  product.GetLayoutControl("FieldBlackbg"); 
        
        m_HighLightFrame = m_TutorialUtil.RepositionHighLightMessageBox(string.Empty,
            _GetFloat("Telepo1_HighLightPosX") + (dx + blackbg.transform.localPosition.x) * addDx,
            _GetFloat("Telepo1_HighLightPosY") + tLocalPosition.y + blackbg.transform.localPosition.y,
            _GetFloat("Telepo1_HighLightSizeX"),
            _GetFloat("Telepo1_HighLightSizeY"),
            _GetFloat("Telepo1_HighLightMessageFitX"),
            _GetFloat("Telepo1_HighLightMessageFitY"),
            _GetFloat("Telepo1_HighLightMessageOffsetX"),
            _GetFloat("Telepo1_HighLightMessageOffsetY"));

        m_FingerCursor = m_TutorialUtil.CreateFingerCursor(m_HighLightFrame.m_Obj,
            (new Vector3(_GetFloat("Telepo1_HighLightFingerOffsetX"), _GetFloat("Telepo1_HighLightFingerOffsetY"),0.0f)));
        
        // From this point only a tap on the field menu's tutorial button advances the tutorial,
        // and not a tap on the highlight.
        m_TutorialUtil.SetClickObjList(Ixrelin.Gui.Api.GetFieldMenu().TutorialButtonObject, __OnClickMsg_02);
        // A second box shows the message text; its return value is discarded, so m_HighLightFrame
        // keeps the first frame.
        m_TutorialUtil.RepositionHighLightMessageBox("$tuto_12_002",
            _GetFloat("Telepo1_MessagePosX"),
            _GetFloat("Telepo1_MessagePosY"),
            _GetFloat("Telepo1_MessageSizeX"),
            _GetFloat("Telepo1_MessageSizeY"),
            _GetFloat("Telepo1_MessageMessageFitX"),
            _GetFloat("Telepo1_MessageMessageFitY"),
            _GetFloat("Telepo1_MessageMessageOffsetX"),
            _GetFloat("Telepo1_MessageMessageOffsetY"));        
    }

    void __OnClickMsg_02()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_02" : string.Empty);
        m_TutorialUtil.HideObjs();
        // The click target is cleared so the button no longer calls back, and screen collision
        // stays on during the scroll.
        m_TutorialUtil.SetClickObjList((GameObject)null, null);
        m_TutorialUtil.SetEnableScreenCollision(true);
        GuiFieldMenu.GadgetInfo info = Ixrelin.Gui.Api.GetFieldMenu().FindGadgetInfo(_GetTargetGadget());
        Vector3 pos = info.m_Obj.transform.localPosition;

        // The base scale is divided out on each axis before the move starts, in the same way the
        // base tutorial does it.
        Vector3 scale = Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale();
        Vector3 rscale = new Vector3(1.0f / scale.x, 1.0f / scale.y, 1.0f / scale.z);
        pos.Scale(rscale);
        // MoveRegionMapWait advances this scroll every frame and builds the gadget highlight once
        // it ends.
        _move = new MoveRegionMap(pos, 1.0f, Ixrelin.Gui.Api.GetFieldMenu().MapScale);
        m_Status = Status.MoveRegionMapWait;
    }

    void __OnClickGadget()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickGadget" : string.Empty);
        Ixrelin.Gui.Api.GetFieldMenu().PressGadgetTutorial(_GetTargetGadget());
        m_TutorialUtil.HideObjs();
        // Finish is processed on the next update.
        m_Status = Status.Finish;        
    }
   
}
