// Stand-in for the NGUI UI library (the project's modified copy): UIProgressBar, a value from 0
// to 1 (snapped to numberOfSteps when that is above 1) that runs onChange when it changes. The
// foreground widget is not resized (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection
	{
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom,
	}

	public delegate void OnDragFinished();

	static UIProgressBar current;

	public OnDragFinished onDragFinished;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	/// <summary>Number of values the bar can take (0 or 1: any value).</summary>
	public int numberOfSteps = 0;

	[SerializeField] UIWidget mFG;
	[SerializeField] UIWidget mBG;
	[SerializeField] FillDirection mFill = FillDirection.LeftToRight;
	[SerializeField] float mValue = 1f;

	public UIWidget foregroundWidget
	{
		get { return mFG; }
		set { mFG = value; }
	}

	public UIWidget backgroundWidget
	{
		get { return mBG; }
		set { mBG = value; }
	}

	public FillDirection fillDirection
	{
		get { return mFill; }
		set { mFill = value; }
	}

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			float before = this.value;
			mValue = val;
			if (before != this.value && current == null && EventDelegate.IsValid(onChange)) Notify();
		}
	}

	/// <summary>Runs onChange (once: a change made by a handler runs no nested onChange).</summary>
	void Notify()
	{
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
		}
		finally
		{
			current = null;
		}
	}
}
