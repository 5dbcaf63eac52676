// Stand-in for the NGUI UI library (the project's modified copy): UIToggle, an on/off switch.
// Toggles that share a non-zero group are exclusive: turning one on turns the others off, and
// setting value false does not turn off the one that is on. A change runs onChange with
// UIToggle.current set to the toggle.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static List<UIToggle> s_List = new List<UIToggle>();

	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	/// <summary>Toggles with the same non-zero group form a radio group.</summary>
	public int group = 0;
	/// <summary>The state the toggle starts in.</summary>
	public bool startsActive = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>Project addition: the toggle turns off when it is disabled.</summary>
	public bool GuiOnDisableFalse = false;

	bool mIsActive = true;
	bool mStarted = false;

	/// <summary>Project addition: whether Start has run (before it, value only sets startsActive).</summary>
	public bool GuiStarted
	{
		get { return mStarted; }
	}

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value) Set(value, true);
		}
	}

	void OnEnable()
	{
		if (!s_List.Contains(this)) s_List.Add(this);
	}

	void OnDisable()
	{
		s_List.Remove(this);
		if (GuiOnDisableFalse)
		{
			if (mStarted) mIsActive = false;
			else startsActive = false;
		}
	}

	void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive, true);
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}

	void Set(bool state, bool notify)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			return;
		}
		if (mIsActive == state) return;
		if (group != 0 && state)
		{
			foreach (UIToggle t in s_List.ToArray())
				if (t != this && t.group == group) t.Set(false, true);
		}
		mIsActive = state;
		if (notify && EventDelegate.IsValid(onChange))
		{
			UIToggle before = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = before;
			}
		}
	}
}
