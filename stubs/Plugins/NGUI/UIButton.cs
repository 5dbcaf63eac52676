// Stand-in for the NGUI UI library (the project's modified copy): UIButton, a coloured button
// that runs its onClick delegates when it gets the OnClick message while enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Project addition: hovering leaves the colour as it is.</summary>
	public bool GuiIgnoreHoverColor = false;
	/// <summary>Project addition: pressing leaves the colour as it is.</summary>
	public bool GuiIgnorePressColor = false;
	/// <summary>Project addition: state changes never recolour the target.</summary>
	public bool GuiSkipUpdateColor = false;

	/// <summary>Enabled when its collider is (a button with no collider counts as enabled).</summary>
	bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
	}

	protected override void SetState(State state)
	{
		if (state == State.Hover && GuiIgnoreHoverColor) state = State.Normal;
		if (state == State.Pressed && GuiIgnorePressColor) state = State.Normal;
		if (GuiSkipUpdateColor)
		{
			mState = state;
			return;
		}
		base.SetState(state);
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
