using UnityEngine;

namespace Ixrelin.Debug
{
	/// <summary>
	/// A preview component for NPC routes with one flag, previewOutside, off by default.
	/// </summary>
	public class PreviewNpcRoute : MonoBehaviour {
		public bool previewOutside = false;
	}
}
