/*
 * Configures the shared field-menu tutorial for its third stage, using text $tuto_10_000 and
 * resident keys with the FieldMenu2 prefix for the gadget names, highlight geometry, message
 * placement and finger offset. The fallback gadget names are the same as stage 1's, so separate
 * targets depend on resident data. Finishing this stage creates the SelectBattle2 tutorial.
 */
using UnityEngine;
using Field = Ixrelin.Field;
using Api = Ixrelin.Field.Api;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;

public class GuiFieldMenu2Tutorial : GuiFieldMenuBaseTutorial
{
    protected override string GetStartGadget()
    {
        return Field.Api.GetResidentString("FieldMenu2StartGadgetName", "g2_101_kemono");
    }

    protected override string GetTargetGadget()
    {
        return Field.Api.GetResidentString("FieldMenu2TargetGadgetName", "g2_101_inutsu");
    }

    protected override string GetTextId()
    {
        return "$tuto_10_000";
    }

    /// <summary>
    /// The finger X and Y keys give the cursor's offset from the highlight frame object, and they
    /// are not scaled by the map scale.
    /// </summary>
    protected override string GetFingerXName()
    {
        return "FieldMenu2FingerOffsetX";
    }

    protected override string GetFingerYName()
    {
        return "FieldMenu2FingerOffsetY";
    }

    protected override string GetParam0Name()
    {
        return "FieldMenu2PosX";
    }

    protected override string GetParam1Name()
    {
        return "FieldMenu2PosY";
    }

    /// <summary>
    /// The size keys are multiplied by the current MapScale in the base, so the frame grows with
    /// zoom.
    /// </summary>
    protected override string GetParam2Name()
    {
        return "FieldMenu2SizeX";
    }

    protected override string GetParam3Name()
    {
        return "FieldMenu2SizeY";
    }

    protected override string GetParam4Name()
    {
        return "FieldMenu2MessageFitX";
    }

    protected override string GetParam5Name()
    {
        return "FieldMenu2MessageFitY";
    }

    protected override string GetParam6Name()
    {
        return "FieldMenu2MessageOffsetX";
    }

    protected override string GetParam7Name()
    {
        return "FieldMenu2MessageOffsetY";
    }

    /// <summary>
    /// The base creates this tutorial kind when the stage finishes.
    /// </summary>
    protected override TutorialKind _GetNextTutorialKind()
    {
        return TutorialKind.SelectBattle2;
    }
}
