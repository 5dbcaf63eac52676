using UnityEngine;

namespace Ixrelin.Debug
{
	/// <summary>
	/// A component type for preview position markers that declares no members.
	/// </summary>
	public class PreviewPositionMarker : MonoBehaviour {
	}
}
