/// <summary>
/// Tween groups of the enemy gauge's element icon (Ixrelin.Gui.Constants.Action numbers).
/// </summary>
public static class GuiEnemyElementIconCtrl
{
	public const int ACTIVATE_GROUP = (int)Ixrelin.Gui.Constants.Action.UIActive;
	public const int INACTIVATE_GROUP = (int)Ixrelin.Gui.Constants.Action.UIPassive;
}
