// Stand-in for the NGUI UI library (the project's modified copy): UIPlayTween, which plays the
// tweens of one group on a target (and its children) and runs onFinished once all of them
// have finished.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	static UIPlayTween current;

	/// <summary>The object whose tweens play (this object when not set).</summary>
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public Trigger trigger = Trigger.OnClick;
	/// <summary>Tweens are set back to their start before playing.</summary>
	public bool resetOnPlay = false;
	/// <summary>Disabled tweens are set back to their start before playing.</summary>
	public bool resetIfDisabled = false;
	/// <summary>The tweens of the target's children play too.</summary>
	public bool includeChildren = false;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	UITweener[] mTweens = new UITweener[0];
	int mActive = 0;

	/// <summary>Project addition: the tweens found by the last Play.</summary>
	public UITweener[] GuiPlayTweens
	{
		get { return mTweens; }
	}

	/// <summary>Project addition: how many tweens of the last Play are still playing.</summary>
	public int GetActiveTweenCount()
	{
		int count = 0;
		foreach (UITweener tw in mTweens)
			if (tw != null && tw.tweenGroup == tweenGroup && tw.enabled) ++count;
		return count;
	}

	/// <summary>
	/// Project addition: stops every tween on the target and its children, except the tweens
	/// marked GuiSkipDisableTween.
	/// </summary>
	public void DisableTweens()
	{
		GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;
		foreach (UITweener tw in go.GetComponentsInChildren<UITweener>(true))
		{
			if (tw.GuiSkipDisableTween) continue;
			EventDelegate.Remove(tw.onFinished, OnFinished);
			tw.enabled = false;
		}
		mActive = 0;
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Play(true);
	}

	/// <summary>Plays the group's tweens forward (or backward); an inactive target plays nothing.</summary>
	public void Play(bool forward)
	{
		mActive = 0;
		GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;
		if (!go.activeInHierarchy) return;
		mTweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		foreach (UITweener tw in mTweens)
		{
			if (tw.tweenGroup != tweenGroup) continue;
			++mActive;
			EventDelegate.Add(tw.onFinished, OnFinished, true);
			if (resetOnPlay || (resetIfDisabled && !tw.enabled))
			{
				tw.Play(forward);
				tw.ResetToBeginning();
			}
			tw.Play(forward);
		}
	}

	/// <summary>One tween finished; the last one runs onFinished.</summary>
	void OnFinished()
	{
		if (--mActive != 0 || current != null) return;
		current = this;
		try
		{
			EventDelegate.Execute(onFinished);
		}
		finally
		{
			current = null;
		}
	}
}
