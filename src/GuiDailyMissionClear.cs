/*
 * Cleared variant of the daily-mission window: plays the clear sound, shows the clear effect and
 * grants rewards.
 */
using Ixrelin.Gui;
using Ixrelin.Sound;
using static Ixrelin.Gui.Constants;
using Ixrelin;
using Ixrelin.Field;
using Ixrelin.Db;

public class GuiDailyMissionClear : GuiDailyMission
{
	protected override string _GetShowSeResourceName()	{	return "system_se_dailymission_clear";	}
	protected override bool _IsClear()					{	return true;	}
}
