// Stand-in for the NGUI UI library (the project's modified copy): UIDragScrollView, which passes
// drags on its object to a scroll view. No input is read, so it only marks the object.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
