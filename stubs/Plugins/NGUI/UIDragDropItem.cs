// Stand-in for the NGUI UI library (the project's modified copy): UIDragDropItem, an item that
// follows drags and, when let go, goes into the drop container under it or back to its parent.
// It acts on the drag messages (OnDragStart, OnDrag, OnDragEnd, OnDragOver, OnDragOut); nothing
// here reads input, so they come only from whoever sends them.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	protected Transform mTrans;
	/// <summary>The parent the item had when the drag started.</summary>
	protected Transform mParent;
	protected Collider mCollider;
	protected bool mDragging = false;

	/// <summary>Project addition: the transform that moves with the drag (this one by default).</summary>
	public virtual Transform GuiTransform
	{
		get { return mTrans; }
	}

	protected virtual void Awake()
	{
		mTrans = transform;
		mCollider = GetComponent<Collider>();
	}

	void OnDragStart()
	{
		if (!enabled || mDragging) return;
		OnDragDropStart();
	}

	void OnDrag(Vector2 delta)
	{
		if (!enabled || !mDragging) return;
		OnDragDropMove((Vector3)delta * UIRoot.GetPixelSizeAdjustment(gameObject));
	}

	void OnDragEnd()
	{
		if (!enabled || !mDragging) return;
		UICamera.MouseOrTouch touch = UICamera.currentTouch;
		OnDragDropRelease(touch != null ? touch.current : null);
	}

	void OnDragOver(GameObject dragObj)
	{
		if (enabled) OnDragDropOver(dragObj);
	}

	void OnDragOut(GameObject dragObj)
	{
		if (enabled) OnDragDropOut(dragObj);
	}

	/// <summary>The drag starts: the item's collider is off until it is let go.</summary>
	protected virtual void OnDragDropStart()
	{
		if (mTrans == null) Awake();
		mDragging = true;
		mParent = mTrans.parent;
		if (mCollider != null) mCollider.enabled = false;
	}

	/// <summary>The drag moved by delta: GuiTransform moves with it.</summary>
	protected virtual void OnDragDropMove(Vector3 delta)
	{
		Transform t = GuiTransform;
		if (t != null) t.localPosition += delta;
	}

	/// <summary>
	/// The item is let go over surface: it goes into the drop container there, or back to the
	/// parent it had, and the grid it lands in is laid out again.
	/// </summary>
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (mTrans == null) Awake();
		mDragging = false;
		if (mCollider != null) mCollider.enabled = true;
		UIDragDropContainer container = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
		if (container != null) mTrans.parent = (container.reparentTarget != null) ? container.reparentTarget : container.transform;
		else mTrans.parent = mParent;
		Vector3 pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
		mParent = mTrans.parent;
		UIGrid grid = NGUITools.FindInParents<UIGrid>(mParent);
		if (grid != null) grid.Reposition();
		NGUITools.MarkParentAsChanged(gameObject);
	}

	/// <summary>Project addition: another dragged object came over this item.</summary>
	protected virtual void OnDragDropOver(GameObject dragObj)
	{
	}

	/// <summary>Project addition: another dragged object left this item.</summary>
	protected virtual void OnDragDropOut(GameObject dragObj)
	{
	}
}
