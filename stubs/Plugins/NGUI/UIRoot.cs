// Stand-in for the NGUI UI library (the project's modified copy): UIRoot, the top of the UI
// tree, scaled so that its height in UI units is the manual height.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	static List<UIRoot> list = new List<UIRoot>();

	/// <summary>Project addition: the height given to every root by SetGlobalManualHeight (0 when never set).</summary>
	static int s_GlobalManualHeight = 0;

	public int manualHeight = 720;

	/// <summary>Project addition: sets the manual height of every root, and of roots made later.</summary>
	public static void SetGlobalManualHeight(int height)
	{
		s_GlobalManualHeight = height;
		foreach (UIRoot r in list) r.manualHeight = height;
	}

	/// <summary>UI units per screen pixel for the root above go (1 when none).</summary>
	internal static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = go != null ? NGUITools.FindInParents<UIRoot>(go) : null;
		if (root == null || root.manualHeight <= 0 || Screen.height <= 0) return 1f;
		return (float)root.manualHeight / Screen.height;
	}

	void Awake()
	{
		if (s_GlobalManualHeight > 0) manualHeight = s_GlobalManualHeight;
	}

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Update()
	{
		if (manualHeight <= 0) return;
		float size = 2f / manualHeight;
		transform.localScale = new Vector3(size, size, size);
	}
}
