// Stand-in for the NGUI UI library (the project's modified copy): the Trigger enum of
// AnimationOrTween (the rest of that namespace is in src/AnimationOrTween).
namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
		None,
	}
}
