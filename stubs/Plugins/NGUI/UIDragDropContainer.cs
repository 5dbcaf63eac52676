// Stand-in for the NGUI UI library (the project's modified copy): UIDragDropContainer, a place
// that dragged items can be dropped into.
using UnityEngine;

public class UIDragDropContainer : MonoBehaviour
{
	/// <summary>Where dropped items go (this object when not set).</summary>
	public Transform reparentTarget;
}
