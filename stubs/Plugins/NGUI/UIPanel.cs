// Stand-in for the NGUI UI library (the project's modified copy): UIPanel, the widget container
// with its depth, alpha and clip region (base region, offset, softness). Builds no draw calls.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	/// <summary>The enabled panels.</summary>
	static List<UIPanel> list = new List<UIPanel>();

	[SerializeField] int mDepth = 0;
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);

	public bool widgetsAreStatic = false;
	public bool alwaysOnScreen = false;
	public bool generateNormals = false;

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>Alpha multiplied by the alpha of the nearest widget or panel above.</summary>
	internal float finalAlpha
	{
		get { return mAlpha * UIWidget.ParentAlpha(transform.parent); }
	}

	/// <summary>True when the panel clips: its base clip region has a size.</summary>
	internal bool hasClipping
	{
		get { return mClipRange.z > 0f && mClipRange.w > 0f; }
	}

	/// <summary>Clip region before the offset: centre x, y and size z, w.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>The base clip region moved by the clip offset.</summary>
	public Vector4 clipRange
	{
		get { return finalClipRegion; }
		set { mClipRange = new Vector4(value.x - mClipOffset.x, value.y - mClipOffset.y, value.z, value.w); }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// <summary>The region seen: the moved clip region, or the whole view when not clipping.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = GetViewSize();
			if (hasClipping) return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
			return new Vector4(0f, 0f, size.x, size.y);
		}
	}

	/// <summary>Size of the clip region, or of the screen in UI units when not clipping.</summary>
	public Vector2 GetViewSize()
	{
		if (hasClipping) return new Vector2(mClipRange.z, mClipRange.w);
		float adjust = UIRoot.GetPixelSizeAdjustment(gameObject);
		return new Vector2(Screen.width * adjust, Screen.height * adjust);
	}

	/// <summary>Project addition: the view size as two numbers.</summary>
	public void GetViewSize(out float width, out float height)
	{
		Vector2 size = GetViewSize();
		width = size.x;
		height = size.y;
	}

	/// <summary>Whether any part of the widget lies inside the region seen.</summary>
	public bool IsVisible(UIWidget w)
	{
		if (w == null) return false;
		Vector4 r = finalClipRegion;
		Vector3[] c = new Vector3[4];
		w.GetCorners(c, transform);
		float minX = Mathf.Min(c[0].x, c[2].x), maxX = Mathf.Max(c[0].x, c[2].x);
		float minY = Mathf.Min(c[0].y, c[2].y), maxY = Mathf.Max(c[0].y, c[2].y);
		return maxX >= r.x - r.z * 0.5f && minX <= r.x + r.z * 0.5f && maxY >= r.y - r.w * 0.5f && minY <= r.y + r.w * 0.5f;
	}

	/// <summary>
	/// How far content spanning min..max (panel space) must move to sit within the region seen:
	/// content larger than the region is aligned to its top-left.
	/// </summary>
	internal Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 r = finalClipRegion;
		float hx = r.z * 0.5f, hy = r.w * 0.5f;
		if (hasClipping)
		{
			hx -= mClipSoftness.x;
			hy -= mClipSoftness.y;
		}
		Vector2 viewMin = new Vector2(r.x - hx, r.y - hy);
		Vector2 viewMax = new Vector2(r.x + hx, r.y + hy);
		Vector3 offset = Vector3.zero;
		float cw = max.x - min.x, vw = viewMax.x - viewMin.x;
		if (cw > vw) offset.x = (min.x > viewMin.x) ? viewMin.x - min.x : (max.x < viewMax.x) ? viewMax.x - max.x : 0f;
		else offset.x = (min.x < viewMin.x) ? viewMin.x - min.x : (max.x > viewMax.x) ? viewMax.x - max.x : 0f;
		float ch = max.y - min.y, vh = viewMax.y - viewMin.y;
		if (ch > vh) offset.y = (max.y < viewMax.y) ? viewMax.y - max.y : (min.y > viewMin.y) ? viewMin.y - min.y : 0f;
		else offset.y = (max.y > viewMax.y) ? viewMax.y - max.y : (min.y < viewMin.y) ? viewMin.y - min.y : 0f;
		return offset;
	}

	/// <summary>Marks every widget of the panel as changed.</summary>
	public void Refresh()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.MarkAsChanged();
	}

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	/// <summary>
	/// Project addition, called by MainLoop once a frame: the end-of-frame work of every panel.
	/// With nothing to draw, it clears the change flags of their widgets.
	/// </summary>
	public static void LateUpdates()
	{
		foreach (UIPanel p in list.ToArray())
		{
			if (p == null) continue;
			foreach (UIWidget w in p.GetComponentsInChildren<UIWidget>()) w.ClearChanged();
		}
	}
}
