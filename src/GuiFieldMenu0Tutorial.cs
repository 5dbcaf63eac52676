/*
 * Configures the shared field-menu tutorial for its first stage. The start and target gadget names
 * come from resident strings with built-in fallbacks, and the text id is fixed. The geometry key
 * names all carry the FieldMenu0 prefix. When the player taps the target gadget, the base class
 * tears down this tutorial and creates the SelectBattle0 tutorial.
 */
using UnityEngine;
using Field = Ixrelin.Field;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using Api = Ixrelin.Field.Api;

public class GuiFieldMenu0Tutorial : GuiFieldMenuBaseTutorial
{
    protected override string GetStartGadget()
    {
        return Field.Api.GetResidentString("FieldMenu0StartGadgetName", "g2_101_start");
    }

    protected override string GetTargetGadget()
    {
        // The target gadget is the one the base scrolls to, highlights and presses when it is
        // tapped.
        return Field.Api.GetResidentString("FieldMenu0TargetGadgetName", "g2_101_kemono");
    }

    protected override string GetTextId()
    {
        return "$tuto_08_000";
    }

    protected override string GetFingerXName()
    {
        return "FieldMenu0FingerOffsetX";
    }

    protected override string GetFingerYName()
    {
        return "FieldMenu0FingerOffsetY";
    }

    /// <summary>
    /// Param0 to Param7 name, in order: position X and Y, size X and Y (the base multiplies these
    /// by the map scale), message fit X and Y, and message offset X and Y.
    /// </summary>
    protected override string GetParam0Name()
    {
        return "FieldMenu0PosX";
    }

    protected override string GetParam1Name()
    {
        return "FieldMenu0PosY";
    }

    protected override string GetParam2Name()
    {
        return "FieldMenu0SizeX";
    }

    protected override string GetParam3Name()
    {
        return "FieldMenu0SizeY";
    }

    protected override string GetParam4Name()
    {
        return "FieldMenu0MessageFitX";
    }

    protected override string GetParam5Name()
    {
        return "FieldMenu0MessageFitY";
    }

    protected override string GetParam6Name()
    {
        return "FieldMenu0MessageOffsetX";
    }

    protected override string GetParam7Name()
    {
        return "FieldMenu0MessageOffsetY";
    }

    /// <summary>
    /// The next kind happens to equal the base default.
    /// </summary>
    protected override TutorialKind _GetNextTutorialKind()
    {
        return TutorialKind.SelectBattle0;
    }
}
