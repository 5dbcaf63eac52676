/*
 * An empty class with only a public parameterless constructor.
 */
using UnityEngine;

namespace Ixrelin.ScriptApi
{
	//	ゾーン設定
	public class ZoneInterface 
	{
		public ZoneInterface ()
		{
		}

	}
}
