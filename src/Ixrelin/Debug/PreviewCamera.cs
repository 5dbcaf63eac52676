using UnityEngine;

namespace Ixrelin.Debug
{
	/// <summary>
	/// A component type for preview cameras that declares no fields or methods.
	/// </summary>
	public class PreviewCamera : MonoBehaviour {
	}
}
