// Stand-in for the NGUI UI library (the project's modified copy): UIWidget, the base of every
// drawn element. Keeps what the game reads (colour, alpha through the parents, depth, size,
// pivot, corners and bounds, box collider size); draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Material mMat;

	/// <summary>The box collider follows the widget's rectangle when set.</summary>
	public bool autoResizeBoxCollider = false;
	/// <summary>Project addition: extra size added to the box collider by ResizeCollider.</summary>
	public Vector3 boxColliderAddSize = Vector3.zero;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	protected bool mChanged = true;
	protected bool mGeometryChanged = true;


	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				MarkAsChanged();
			}
		}
	}

	public float alpha
	{
		get { return mColor.a; }
		set
		{
			if (mColor.a != value)
			{
				mColor.a = value;
				MarkAsChanged();
			}
		}
	}

	/// <summary>Alpha multiplied by the alpha of the nearest widget or panel above.</summary>
	public float finalAlpha
	{
		get { return mColor.a * ParentAlpha(transform.parent); }
	}

	/// <summary>The final alpha of the nearest widget or panel at or above t (1 when none).</summary>
	internal static float ParentAlpha(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			UIWidget w = t.GetComponent<UIWidget>();
			if (w != null) return w.finalAlpha;
			UIPanel p = t.GetComponent<UIPanel>();
			if (p != null) return p.finalAlpha;
		}
		return 1f;
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				MarkAsChanged();
			}
		}
	}

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, mHeight, true); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value, false); }
	}

	/// <summary>Sets the size (at least 2 each way), keeping the aspect ratio when asked to.</summary>
	void SetDimensions(int w, int h, bool widthGiven)
	{
		w = Mathf.Max(w, 2);
		h = Mathf.Max(h, 2);
		if (keepAspectRatio == AspectRatioSource.BasedOnWidth && widthGiven) h = Mathf.Max(Mathf.RoundToInt(w / aspectRatio), 2);
		else if (keepAspectRatio == AspectRatioSource.BasedOnHeight && !widthGiven) w = Mathf.Max(Mathf.RoundToInt(h * aspectRatio), 2);
		if (w == mWidth && h == mHeight) return;
		mWidth = w;
		mHeight = h;
		OnDimensionsChanged();
		MarkAsChanged();
		if (autoResizeBoxCollider) ResizeCollider();
	}

	/// <summary>Called after width or height changed.</summary>
	protected virtual void OnDimensionsChanged() { }

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	/// <summary>Sets the pivot and moves the transform so the rectangle stays where it was.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector2 before = pivotOffset;
			mPivot = value;
			Vector2 after = pivotOffset;
			Transform t = transform;
			Vector3 scale = t.localScale;
			Vector3 pos = t.localPosition;
			pos.x = Mathf.Round(pos.x + (after.x - before.x) * mWidth * scale.x);
			pos.y = Mathf.Round(pos.y + (after.y - before.y) * mHeight * scale.y);
			t.localPosition = pos;
			MarkAsChanged();
		}
	}

	/// <summary>Sets the pivot without moving anything.</summary>
	public Pivot rawPivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			mPivot = value;
			MarkAsChanged();
			if (autoResizeBoxCollider) ResizeCollider();
		}
	}

	/// <summary>Where the pivot sits in the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	internal Vector2 pivotOffset
	{
		get
		{
			float x = (mPivot == Pivot.TopLeft || mPivot == Pivot.Left || mPivot == Pivot.BottomLeft) ? 0f
				: (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) ? 1f : 0.5f;
			float y = (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) ? 0f
				: (mPivot == Pivot.TopLeft || mPivot == Pivot.Top || mPivot == Pivot.TopRight) ? 1f : 0.5f;
			return new Vector2(x, y);
		}
	}

	/// <summary>The rectangle in local space: left, bottom, right, top.</summary>
	internal Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public virtual Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public virtual void MarkAsChanged()
	{
		mChanged = true;
		mGeometryChanged = true;
	}

	/// <summary>The parent changed: the widget is marked as changed.</summary>
	internal void ParentHasChanged()
	{
		MarkAsChanged();
	}

	/// <summary>Clears the frame's change flags; called by UIPanel.LateUpdates.</summary>
	internal void ClearChanged()
	{
		mChanged = false;
		mGeometryChanged = false;
	}

	/// <summary>
	/// The four corners (bottom-left, top-left, top-right, bottom-right) in relativeTo's space,
	/// or in world space when relativeTo is null.
	/// </summary>
	internal void GetCorners(Vector3[] corners, Transform relativeTo)
	{
		Vector4 d = drawingDimensions;
		corners[0] = new Vector3(d.x, d.y, 0f);
		corners[1] = new Vector3(d.x, d.w, 0f);
		corners[2] = new Vector3(d.z, d.w, 0f);
		corners[3] = new Vector3(d.z, d.y, 0f);
		Transform t = transform;
		if (relativeTo == t) return;
		Matrix4x4 toWorld = t.localToWorldMatrix;
		for (int i = 0; i < 4; ++i) corners[i] = toWorld.MultiplyPoint3x4(corners[i]);
		if (relativeTo == null) return;
		Matrix4x4 toLocal = relativeTo.worldToLocalMatrix;
		for (int i = 0; i < 4; ++i) corners[i] = toLocal.MultiplyPoint3x4(corners[i]);
	}

	/// <summary>The rectangle's bounds in relativeParent's space (local space when null).</summary>
	public Bounds CalculateBounds(Transform relativeParent)
	{
		Vector3[] c = new Vector3[4];
		GetCorners(c, relativeParent == null ? transform : relativeParent);
		Vector3 min = Vector3.Min(Vector3.Min(c[0], c[1]), Vector3.Min(c[2], c[3]));
		Vector3 max = Vector3.Max(Vector3.Max(c[0], c[1]), Vector3.Max(c[2], c[3]));
		return new Bounds((min + max) * 0.5f, max - min);
	}

	/// <summary>Fits the box collider on this object to the rectangle, plus boxColliderAddSize.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector4 d = drawingDimensions;
		box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
		box.size = new Vector3(d.z - d.x, d.w - d.y, 0f) + boxColliderAddSize;
	}

	/// <summary>Anchors the widget to a target (null clears it). No anchor moves anything here.</summary>
	public void SetAnchor(GameObject go)
	{
	}

	/// <summary>Fills the geometry buffers; a plain widget has none.</summary>
	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
	}
}
