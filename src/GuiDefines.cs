/// <summary>
/// Tween groups shared by the battle screens (Ixrelin.Gui.Constants.Action numbers).
/// </summary>
public static class GuiDefines
{
	public const int BATTLE_GAUGE_IN = (int)Ixrelin.Gui.Constants.Action.BattleIn;
	public const int BATTLE_GAUGE_OUT = (int)Ixrelin.Gui.Constants.Action.BattleOut;
}
