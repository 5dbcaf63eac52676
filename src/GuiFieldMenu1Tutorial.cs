/*
 * Configures the shared field-menu tutorial for its second stage, using $tuto_09_000 and resident
 * keys with the FieldMenu1 prefix for the gadget names, highlight geometry and finger offset. Its
 * fallback start gadget is the stage-0 target, which chains the two stages when no resident value
 * exists. After the player taps the target, the base chains to SelectBattle1.
 */
using UnityEngine;
using Field = Ixrelin.Field;
using Api = Ixrelin.Field.Api;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;

public class GuiFieldMenu1Tutorial : GuiFieldMenuBaseTutorial
{
    protected override string GetStartGadget()
    {
        return Field.Api.GetResidentString("FieldMenu1StartGadgetName", "g2_101_kemono");
    }

    protected override string GetTargetGadget()
    {
        // The fallback name matches the stage-2 fallback, but the resident keys differ, so data
        // can give each stage its own target.
        return Field.Api.GetResidentString("FieldMenu1TargetGadgetName", "g2_101_inutsu");
    }

    protected override string GetTextId()
    {
        return "$tuto_09_000";
    }

    protected override string GetFingerXName()
    {
        return "FieldMenu1FingerOffsetX";
    }

    protected override string GetFingerYName()
    {
        return "FieldMenu1FingerOffsetY";
    }

    /// <summary>
    /// These keys feed position X and Y. The base adds the gadget's offset from screen centre to
    /// them, so they act as offsets from the gadget.
    /// </summary>
    protected override string GetParam0Name()
    {
        return "FieldMenu1PosX";
    }

    protected override string GetParam1Name()
    {
        return "FieldMenu1PosY";
    }

    protected override string GetParam2Name()
    {
        return "FieldMenu1SizeX";
    }

    protected override string GetParam3Name()
    {
        return "FieldMenu1SizeY";
    }

    protected override string GetParam4Name()
    {
        return "FieldMenu1MessageFitX";
    }

    protected override string GetParam5Name()
    {
        return "FieldMenu1MessageFitY";
    }

    protected override string GetParam6Name()
    {
        return "FieldMenu1MessageOffsetX";
    }

    protected override string GetParam7Name()
    {
        return "FieldMenu1MessageOffsetY";
    }

    /// <summary>
    /// The base creates this tutorial kind during its Finish step.
    /// </summary>
    protected override TutorialKind _GetNextTutorialKind()
    {
        return TutorialKind.SelectBattle1;
    }
}
