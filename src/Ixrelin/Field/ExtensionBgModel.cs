/*
 * Component that links a background model to its ExtensionAttribute asset.
 */
using UnityEngine;

namespace Ixrelin.Field
{
	/// <summary>
	/// F独自のColorアトリビュート情報を保持しておくための場所
	/// </summary>
	public class ExtensionBgModel : MonoBehaviour {
		public ExtensionAttribute attribute;
	}

}
