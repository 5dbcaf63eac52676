/// <summary>
/// Tween groups of the battle screens played through GuiBattleTweenList.
/// </summary>
public static class GuiBattleTweeners
{
	/// <summary>
	/// A card ability panel, numbered as Ixrelin.Gui.Constants.Action.
	/// </summary>
	public enum CardAbilityTween
	{
		Show = (int)Ixrelin.Gui.Constants.Action.Show,
		Hide = (int)Ixrelin.Gui.Constants.Action.Hide,
		Loop = (int)Ixrelin.Gui.Constants.Action.ShowLoop,
		ToActive = (int)Ixrelin.Gui.Constants.Action.UIActive,
		ToPassive = (int)Ixrelin.Gui.Constants.Action.UIPassive,
	}
}
