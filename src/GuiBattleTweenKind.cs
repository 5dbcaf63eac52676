/// <summary>
/// Tween groups of the battle screens played through GuiBattleTweenList (Ixrelin.Gui.Constants.Action
/// numbers: forward is Show, backward Hide, loop ShowLoop).
/// </summary>
public static class GuiBattleTweenKind
{
	public const int PlayerTurnForward = (int)Ixrelin.Gui.Constants.Action.Show;
	public const int PlayerActionForward = (int)Ixrelin.Gui.Constants.Action.Show;
	public const int PlayerActionBackward = (int)Ixrelin.Gui.Constants.Action.Hide;
	public const int PauseForward = (int)Ixrelin.Gui.Constants.Action.Show;
	public const int PauseBackward = (int)Ixrelin.Gui.Constants.Action.Hide;
	public const int PauseLoop = (int)Ixrelin.Gui.Constants.Action.ShowLoop;
}
