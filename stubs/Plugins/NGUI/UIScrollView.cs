// Stand-in for the NGUI UI library (the project's modified copy): UIScrollView, which scrolls
// its panel's content by moving the panel and shifting its clip offset the other way. Position
// follows the scroll bars and the scroll bars follow the position. No touch input is read, so
// content moves only through the calls below (and SpringPanel).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
		/// <summary>Project addition.</summary>
		MomentumFixAndSpring,
	}

	public enum ShowCondition
	{
		Always,
		OnlyIfNeeded,
		WhenDragging,
		Never,
	}

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public bool smoothDragStart = true;
	public float scrollWheelFactor = 0.25f;
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	/// <summary>Project addition: inactive widgets count in the content bounds.</summary>
	public bool GuiConsiderInactive = false;
	/// <summary>Project addition: the bounds are measured once and then kept.</summary>
	public bool GuiConsiderInactiveOnce = false;
	/// <summary>Project addition: a drag with more than one touch does not scroll.</summary>
	public bool GuiIgnoreMultiTouchScroll = false;
	/// <summary>Project addition: the view is the region map, which the player can also zoom.</summary>
	public bool IsRegionMap = false;
	/// <summary>Project addition: how fast the region map zooms.</summary>
	public float ScaleSpeed = 0f;

	UIPanel mPanel;
	Bounds mBounds;
	bool mCalculatedBounds = false;
	bool mBoundsMeasuredOnce = false;
	bool mIgnoreCallbacks = false;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>Project addition: the spring that is moving the view, if any.</summary>
	public SpringPanel GuiSpringPanel
	{
		get { return GetComponent<SpringPanel>(); }
	}

	/// <summary>Bounds of the content in panel space.</summary>
	internal Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds && !(GuiConsiderInactiveOnce && mBoundsMeasuredOnce))
			{
				mCalculatedBounds = true;
				mBoundsMeasuredOnce = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform, GuiConsiderInactive);
			}
			return mBounds;
		}
	}

	internal bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
	}

	internal bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
	}

	internal bool shouldMoveHorizontally
	{
		get
		{
			if (!canMoveHorizontally) return false;
			float size = bounds.size.x;
			if (panel != null && panel.hasClipping) size += panel.clipSoftness.x * 2f;
			return size > ViewSize().x + 0.0001f;
		}
	}

	public bool shouldMoveVertically
	{
		get
		{
			if (!canMoveVertically) return false;
			float size = bounds.size.y;
			if (panel != null && panel.hasClipping) size += panel.clipSoftness.y * 2f;
			return size > ViewSize().y + 0.0001f;
		}
	}

	Vector2 ViewSize()
	{
		return panel != null ? panel.GetViewSize() : Vector2.zero;
	}

	void Awake()
	{
		mPanel = GetComponent<UIPanel>();
	}

	void Start()
	{
		if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
	}

	/// <summary>A scroll bar moved: the content follows it.</summary>
	void OnScrollBar()
	{
		if (mIgnoreCallbacks) return;
		mIgnoreCallbacks = true;
		float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
		SetDragAmount(x, y, false);
		mIgnoreCallbacks = false;
	}

	/// <summary>Moves the content by relative (panel space).</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			panel.clipOffset = co;
		}
		UpdateScrollbars(false);
	}

	/// <summary>
	/// Moves the content so that x, y (0 to 1: left to right, top to bottom) of its overflow is
	/// scrolled past. With updateScrollbars only the clip offset moves and the bars follow.
	/// </summary>
	internal void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (panel == null) return;
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx, bottom = b.min.y + hy, top = b.max.y - hy;
		if (panel.hasClipping)
		{
			left -= panel.clipSoftness.x;
			right += panel.clipSoftness.x;
			bottom -= panel.clipSoftness.y;
			top += panel.clipSoftness.y;
		}
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			transform.localPosition = pos;
		}
		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;
		Vector4 cr = panel.baseClipRegion;
		panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>Back to the top-left of the content.</summary>
	public void ResetPosition()
	{
		if (!gameObject.activeInHierarchy) return;
		mCalculatedBounds = false;
		SetDragAmount(0f, 0f, false);
		SetDragAmount(0f, 0f, true);
	}

	/// <summary>Moves the content back inside the view; instantly, or with a spring.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		if (panel == null) return false;
		Bounds b = bounds;
		Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
		if (constraint.sqrMagnitude <= 0.1f) return false;
		if (!instant && dragEffect != DragEffect.None && dragEffect != DragEffect.Momentum)
		{
			SpringPanel.Begin(panel.gameObject, transform.localPosition + constraint, 13f).strength = 8f;
		}
		else
		{
			MoveRelative(constraint);
		}
		return true;
	}

	/// <summary>Sets the scroll bars from the position (without moving the content back).</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (panel == null) return;
		if (recalculateBounds) mCalculatedBounds = false;
		if (horizontalScrollBar == null && verticalScrollBar == null) return;
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		if (panel.hasClipping)
		{
			hx -= panel.clipSoftness.x;
			hy -= panel.clipSoftness.y;
		}
		bool before = mIgnoreCallbacks;
		mIgnoreCallbacks = true;
		if (horizontalScrollBar != null)
		{
			float hidLeft = (clip.x - hx) - b.min.x;
			float hidRight = b.max.x - (clip.x + hx);
			float total = hidLeft + hidRight;
			horizontalScrollBar.value = total > 0.001f ? hidLeft / total : 0f;
		}
		if (verticalScrollBar != null)
		{
			float hidTop = b.max.y - (clip.y + hy);
			float hidBottom = (clip.y - hy) - b.min.y;
			float total = hidTop + hidBottom;
			verticalScrollBar.value = total > 0.001f ? hidTop / total : 0f;
		}
		mIgnoreCallbacks = before;
	}

	/// <summary>
	/// Scroll-wheel input: stops any spring and moves the content by delta times
	/// scrollWheelFactor (in hundreds of units) along its axis.
	/// </summary>
	public void Scroll(float delta)
	{
		if (!enabled) return;
		DisableSpring();
		if (delta == 0f || scrollWheelFactor == 0f) return;
		float move = delta * scrollWheelFactor * 100f;
		MoveRelative(canMoveVertically ? new Vector3(0f, -move, 0f) : new Vector3(move, 0f, 0f));
		if (restrictWithinPanel) RestrictWithinBounds(true);
	}

	/// <summary>Project addition: an object in the view was clicked, so the view stops moving.</summary>
	public void ClickObject()
	{
		DisableSpring();
	}

	/// <summary>
	/// Project addition: the scroll bars' colliders are on only while the content can scroll
	/// along their axis.
	/// </summary>
	public void GuiUpdateScrollBarCollisition()
	{
		mCalculatedBounds = false;
		SetBarColliders(horizontalScrollBar, shouldMoveHorizontally);
		SetBarColliders(verticalScrollBar, shouldMoveVertically);
	}

	static void SetBarColliders(UIProgressBar bar, bool on)
	{
		if (bar == null) return;
		foreach (Collider c in bar.GetComponentsInChildren<Collider>(true)) c.enabled = on;
	}

	void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	/// <summary>
	/// End of frame. NGUI carries drag momentum on here; with no input there is none, so nothing
	/// moves.
	/// </summary>
	public void LateUpdate()
	{
	}
}
