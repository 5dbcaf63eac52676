// Stand-in for the NGUI UI library (the project's modified copy): NGUIMath, the bounds of the
// widgets under a transform, measured from their rectangles.
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return Calculate(null, trans, false);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return Calculate(trans, trans, false);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		return Calculate(relativeTo, content, false);
	}

	internal static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		return Calculate(relativeTo, content, considerInactive);
	}

	/// <summary>
	/// Bounds of the widgets under content, in relativeTo's local space (world space when
	/// relativeTo is null). Disabled widgets count only when considerInactive is set. No widget
	/// gives empty bounds at the origin of that space.
	/// </summary>
	static Bounds Calculate(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (content == null) return new Bounds(Vector3.zero, Vector3.zero);
		bool found = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		Vector3[] corners = new Vector3[4];
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !w.enabled) continue;
			w.GetCorners(corners, relativeTo);
			for (int i = 0; i < 4; ++i)
			{
				Vector3 v = corners[i];
				if (!found)
				{
					min = max = v;
					found = true;
					continue;
				}
				if (v.x < min.x) min.x = v.x;
				if (v.y < min.y) min.y = v.y;
				if (v.z < min.z) min.z = v.z;
				if (v.x > max.x) max.x = v.x;
				if (v.y > max.y) max.y = v.y;
				if (v.z > max.z) max.z = v.z;
			}
		}
		if (!found)
		{
			Vector3 origin = (relativeTo == null) ? content.position : Vector3.zero;
			return new Bounds(origin, Vector3.zero);
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
