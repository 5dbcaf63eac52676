// Stand-in for the NGUI UI library (the project's modified copy): UIDragDropRoot, the object
// that dragged items may be moved under while they are dragged.
using UnityEngine;

public class UIDragDropRoot : MonoBehaviour
{
	public static Transform root;

	void OnEnable()
	{
		root = transform;
	}

	void OnDisable()
	{
		if (root == transform) root = null;
	}
}
