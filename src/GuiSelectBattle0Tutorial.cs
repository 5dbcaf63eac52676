/*
 * Three tutorial variants that configure the shared select-battle tutorial through its three
 * hooks: the status it starts in, the status entered after the deck-select highlight, and the
 * tutorial kind published to GuiManager.
 */
using UnityEngine;
using Ixrelin.Gui;


class GuiSelectBattle0Tutorial : GuiSelectBattleBaseTutorial
{
	protected override Status _GetFirstStatus()
	{
		return Status.FirstWindowTutorial;
	}
	
	protected override Status _GetNextStatus()
	{
		return Status.SelectBattle_SelectRental;
	}
	
	protected override Ixrelin.Gui.Constants.TutorialKind _GetTutorialKind()
	{
		return Constants.TutorialKind.FieldMenu0;
	}
}

/// <summary>
/// Variants 1 and 2 skip the opening message chain; after the deck highlight they wait in
/// CheckCancelClick, where the next deck tap clears the tutorial's click routing and screen
/// collision.
/// </summary>
class GuiSelectBattle1Tutorial : GuiSelectBattleBaseTutorial
{
	protected override Status _GetFirstStatus()
	{
		return Status.SelectBattle_SelectDeckWait;
	}
	
	protected override Status _GetNextStatus()
	{
		return Status.CheckCancelClick;
	}
	
	protected override Ixrelin.Gui.Constants.TutorialKind _GetTutorialKind()
	{
		return Constants.TutorialKind.FieldMenu1;
	}
}

class GuiSelectBattle2Tutorial : GuiSelectBattleBaseTutorial
{
	protected override Status _GetFirstStatus()
	{
		return Status.SelectBattle_SelectDeckWait;
	}
	
	protected override Status _GetNextStatus()
	{
		return Status.CheckCancelClick;
	}
	
	protected override Ixrelin.Gui.Constants.TutorialKind _GetTutorialKind()
	{
		return Constants.TutorialKind.FieldMenu2;
	}
}
