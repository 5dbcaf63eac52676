// Stand-in for the NGUI UI library (the project's modified copy): UIButtonColor, which colours
// its target widget by state (normal, hover, pressed) when it gets the OnHover and OnPress
// messages. The colour is set at once (no tween); disabledColor is only kept.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	protected enum State
	{
		Normal,
		Hover,
		Pressed,
	}

	/// <summary>The object whose widget is coloured (this object when not set).</summary>
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	protected Color mDefaultColor;
	protected bool mInitDone = false;
	protected UIWidget mWidget;
	protected State mState = State.Normal;

	/// <summary>The colour of the normal state: the target widget's colour when first seen.</summary>
	public Color defaultColor
	{
		get
		{
			if (!mInitDone) OnInit();
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone) OnInit();
			mDefaultColor = value;
			if (mState == State.Normal) ApplyColor(mDefaultColor);
		}
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = (mWidget != null) ? mWidget.color : Color.white;
	}

	protected virtual void Awake()
	{
		if (!mInitDone) OnInit();
	}

	protected virtual void OnDisable()
	{
		if (mInitDone) SetState(State.Normal);
	}

	protected virtual void OnHover(bool isOver)
	{
		if (!enabled) return;
		if (!mInitDone) OnInit();
		if (mState != State.Pressed) SetState(isOver ? State.Hover : State.Normal);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (!mInitDone) OnInit();
		SetState(isPressed ? State.Pressed : State.Normal);
	}

	protected virtual void SetState(State state)
	{
		mState = state;
		ApplyColor(ColorOf(state));
	}

	Color ColorOf(State state)
	{
		switch (state)
		{
			case State.Hover: return hover;
			case State.Pressed: return pressed;
			default: return mDefaultColor;
		}
	}

	protected void ApplyColor(Color c)
	{
		if (mWidget == null && tweenTarget != null) mWidget = tweenTarget.GetComponent<UIWidget>();
		if (mWidget != null) mWidget.color = c;
	}
}
