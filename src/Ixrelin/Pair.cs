/*
 * Mutable key and value struct; a default Pair holds default Key and Value.
 */
using UnityEngine;

namespace Ixrelin
{
	namespace Gui
	{
		public struct Pair<K, V> {
			public K Key;
			public V Value;
		}
	}
}
