/*
 * Debug record of a named span from a start to an end value.
 */
using UnityEngine;

namespace Ixrelin
{
	namespace Debug
	{
		public struct CostInfo
		{
			public float start;
			public float end;
			public string name;
		}
	}
}
