// Stand-in for the NGUI UI library (the project's modified copy): UICenterOnChild, which moves
// the scroll view above it so that one of its children (the nearest to the view's centre, or a
// given one) sits in the centre of the view.
using System.Collections.Generic;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	/// <summary>How fast the view springs to the child.</summary>
	const float springStrength = 8f;
	/// <summary>Distance a drag must pass to move on to the next page (no drags are read here).</summary>
	public float nextPageThreshold = 0f;
	/// <summary>Project addition: OnEnable does not recentre.</summary>
	public bool GuiSkipOnEnableRecenter = false;
	/// <summary>Project addition: run when the centred object changes.</summary>
	public List<EventDelegate> GuiOnChangeCurrentEvent = new List<EventDelegate>();

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	/// <summary>The child the view was last centred on.</summary>
	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	void OnEnable()
	{
		if (!GuiSkipOnEnableRecenter) Recenter();
	}

	/// <summary>Centres the view on the active child nearest to the view's centre.</summary>
	public void Recenter()
	{
		UIScrollView sv = FindScrollView();
		if (sv == null || sv.panel == null) return;
		Vector3 center = ViewCenter(sv);
		Transform trans = transform;
		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0; i < trans.childCount; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (PanelPosition(sv, t) - center).sqrMagnitude;
			if (d < min)
			{
				min = d;
				closest = t;
			}
		}
		CenterOn(closest, false);
	}

	public void CenterOn(Transform target)
	{
		CenterOn(target, false);
	}

	/// <summary>
	/// Project overload: centres the view on target, at once when instant is set, otherwise with a
	/// spring. A change of centred object runs GuiOnChangeCurrentEvent.
	/// </summary>
	public void CenterOn(Transform target, bool instant)
	{
		UIScrollView sv = FindScrollView();
		if (sv == null || sv.panel == null || target == null) return;
		Vector3 offset = PanelPosition(sv, target) - ViewCenter(sv);
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		if (instant) sv.MoveRelative(-offset);
		else SpringPanel.Begin(sv.panel.gameObject, sv.transform.localPosition - offset, springStrength);

		GameObject before = mCenteredObject;
		mCenteredObject = target.gameObject;
		if (before != mCenteredObject) EventDelegate.Execute(GuiOnChangeCurrentEvent);
	}

	UIScrollView FindScrollView()
	{
		if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(transform);
		return mScrollView;
	}

	static Vector3 ViewCenter(UIScrollView sv)
	{
		Vector4 clip = sv.panel.finalClipRegion;
		return new Vector3(clip.x, clip.y, 0f);
	}

	/// <summary>Where t is in the scroll view's (panel's) space.</summary>
	static Vector3 PanelPosition(UIScrollView sv, Transform t)
	{
		Vector3 p = sv.transform.worldToLocalMatrix.MultiplyPoint3x4(t.position);
		p.z = 0f;
		return p;
	}
}
