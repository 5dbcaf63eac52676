/*
 * Runs a per-frame tutorial state machine that guides the player to tap one gadget on the region
 * map. It waits until the field menu shows the map in MapAdvantage mode and its show animation has
 * ended. It then scrolls the map toward the target gadget and, once the scroll settles, places a
 * highlight frame, message and finger cursor using resident floats whose key names come from
 * subclass overrides. Tapping the frame presses the gadget through the field menu. The next update
 * then tears down the tutorial helper, hides and destroys this product, and creates the tutorial
 * kind the subclass names.
 */
using UnityEngine;
using Ixrelin.Field;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using Api = Ixrelin.Field.Api;

public class GuiFieldMenuBaseTutorial : GuiProduct
{
    enum Status
    {
        Init,
        RegionMapStableWait,
        MoveRegionWait,
        WaitSelect,
        Finish,
        End
    };
    /// <summary>
    /// The state only moves forward: Init, RegionMapStableWait, MoveRegionWait, WaitSelect, then
    /// Finish and End.
    /// </summary>
    Status m_Status = Status.Init;
    TutorialUtil m_TutorialUtil;
    TutorialUtil.TitleMessage m_TitleMsg;
    TutorialUtil.MessageBox m_MsgObj;
    TutorialUtil.HighLightFrame m_HighLightFrame;
    TutorialUtil.FingerCursor m_FingerCursor;
    TutorialUtil.ImageMessageBox m_ImageMsgBox;
    /// <summary>
    /// _move is created in RegionMapStableWait and advanced in MoveRegionWait.
    /// </summary>
    MoveRegionMap _move;



    public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
    {
        base.Init(arg);
    }   

    protected override void OnStartProduct()
    {
        // The flag is set before calling the base, so it is already in place when the base start
        // logic runs.
        m_bIsSkipShowAction = true;
        base.OnStartProduct();
    }

    protected override void OnDestroyProduct()
    {
        base.OnDestroyProduct();
    }

    /// <summary>
    /// Falls back to 0.0f when the resident table has no value for the key.
    /// </summary>
    float _GetFloat(string str)
    {
        return Api.GetResidentFloat(str, 0.0f);
    }

    protected virtual string GetStartGadget()
    {
        return string.Empty;
    }

    protected virtual string GetTargetGadget()
    {
        return string.Empty;
    }

    protected virtual string GetTextId()
    {
        return string.Empty;
    }

    protected virtual string GetFingerXName()
    {
        return string.Empty;
    }

    protected virtual string GetFingerYName()
    {
        return string.Empty;
    }

    protected virtual string GetParam0Name()
    {
        return string.Empty;
    }

    protected virtual string GetParam1Name()
    {
        return string.Empty;
    }

    protected virtual string GetParam2Name()
    {
        return string.Empty;
    }

    protected virtual string GetParam3Name()
    {
        return string.Empty;
    }

    protected virtual string GetParam4Name()
    {
        return string.Empty;
    }

    protected virtual string GetParam5Name()
    {
        return string.Empty;
    }

    protected virtual string GetParam6Name()
    {
        return string.Empty;
    }

    protected virtual string GetParam7Name()
    {
        return string.Empty;
    }

    /// <summary>
    /// The default matches the stage-0 subclass, so a subclass that does not override this also
    /// chains to SelectBattle0.
    /// </summary>
    protected virtual TutorialKind _GetNextTutorialKind()
    {
        return TutorialKind.SelectBattle0;
    }

    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();

        switch (m_Status)
        {
            case Status.Init:
                {
                    // The global tutorial kind is set to FieldMenu0 for every subclass; Finish
                    // sets it back to None.
                    GuiManager.Instance.tutorialKind = TutorialKind.FieldMenu0;
                    m_TutorialUtil = TutorialUtil.Create(gameObject, "__TutorialUtil");
                    m_TutorialUtil.SetEnableScreenCollision(true);
                    m_Status = Status.RegionMapStableWait;
                }
                break;
            case Status.RegionMapStableWait:
                {
                    // Both checks repeat every frame, and the state stays the same until the map
                    // is in MapAdvantage mode and its show action has ended.
                    if (Ixrelin.Gui.Api.GetFieldMenu().RegionMapMode == GuiFieldMenu.Mode.MapAdvantage)
                    {
                        if (Ixrelin.Gui.Api.GetFieldMenu().IsEndShowMapAction == true)
                        {
                            // The target gadget must exist, because its object is dereferenced
                            // with no null check.
                            GuiFieldMenu.GadgetInfo info = Ixrelin.Gui.Api.GetFieldMenu().FindGadgetInfo(GetTargetGadget());
                            Vector3 pos = info.m_Obj.transform.localPosition;

                            Vector3 scale = Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale();
                            // Dividing by the base scale undoes it on each axis. For example, a
                            // position of (300, -100, 0) with scale (2, 2, 1) becomes (150, -50,
                            // 0).
                            Vector3 rscale = new Vector3(1.0f / scale.x, 1.0f / scale.y, 1.0f / scale.z);
                            pos.Scale(rscale);
                            _move = new MoveRegionMap(pos, 0.1f, Ixrelin.Gui.Api.GetFieldMenu().MapScale);

                            m_Status = Status.MoveRegionWait;
                        }
                    }

                }
                break;
            case Status.MoveRegionWait:
                {
                    // The scroll is driven by precise time, and the highlight is built only after
                    // it ends, so the frame uses the final scroll position.
                    _move.Update(Ixrelin.App.Api.GetPreciseTime());
                    if (_move.IsEnd())
                    {
                        GuiFieldMenu.GadgetInfo info = Ixrelin.Gui.Api.GetFieldMenu().FindGadgetInfo(GetTargetGadget());
                        float MapScale = Ixrelin.Gui.Api.GetFieldMenu().MapScale;
                        // The gadget's offset from screen centre is added to the resident X and Y,
                        // and the sizes are multiplied by MapScale. For example, a SizeX of 100 at
                        // scale 1.5 gives 150. The fit and offset values are not scaled.
                        Vector3 pos = Ixrelin.Gui.Api.GetFieldMenu().GetScreenCenterOffsetFromScrollViewPosition(info.m_Obj.transform.localPosition);

                        m_HighLightFrame = m_TutorialUtil.RepositionHighLightMessageBox(
                            GetTextId(),
                            _GetFloat(GetParam0Name()) + pos.x,
                            _GetFloat(GetParam1Name()) + pos.y,
                            _GetFloat(GetParam2Name()) * MapScale,
                            _GetFloat(GetParam3Name()) * MapScale,
                            _GetFloat(GetParam4Name()),
                            _GetFloat(GetParam5Name()),
                            _GetFloat(GetParam6Name()),
                            _GetFloat(GetParam7Name()));
                        m_FingerCursor =
                            m_TutorialUtil.CreateFingerCursor(m_HighLightFrame.m_Obj,
                                new Vector3(_GetFloat(GetFingerXName()), _GetFloat(GetFingerYName()), 0));
                        // Only a tap on the highlight frame advances the tutorial, through
                        // __OnClickGadget.
                        m_TutorialUtil.SetClickObjList(m_HighLightFrame.m_Obj, __OnClickGadget);
                        m_Status = Status.WaitSelect;
                    }
                }
                break;
            // This state does nothing on its own; only the click callback moves it to Finish.
            case Status.WaitSelect:
                break;
            case Status.Finish:
                // The click target is cleared and screen collision switched off before the helper
                // is destroyed.
                m_TutorialUtil.SetClickObjList((GameObject)null, null);
                m_TutorialUtil.SetEnableScreenCollision(false);
                m_TutorialUtil.Destroy();
                GuiManager.Instance.tutorialKind = TutorialKind.None;

                // These two fields hand this product to the base hide loop with destruction
                // requested.
                m_BaseStatus = BaseStatus.HideLoop;
                m_bHideDestroy = true;

                // End has no case, so later updates do nothing here.
                m_Status = Status.End;

                // The next tutorial is created only after tutorialKind has been reset to None.
                Ixrelin.Gui.Api.CreateTutorial(_GetNextTutorialKind());
                break;
        }
    }

    void __OnClickGadget()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickGadget" : string.Empty);
        // The field menu presses the gadget on the tutorial's behalf; Finish runs on the next
        // update.
        Ixrelin.Gui.Api.GetFieldMenu().PressGadgetTutorial(GetTargetGadget());
        m_TutorialUtil.HideObjs();
        m_Status = Status.Finish;
    }

}
