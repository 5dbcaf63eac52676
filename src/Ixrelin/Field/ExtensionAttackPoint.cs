/*
 * Serialized asset with a version number and a list of elements, each a target name, a Vector3
 * offset and groups of index arrays.
 */
using UnityEngine;

namespace Ixrelin.Field
{
	[System.Serializable]
	public class ExtensionAttackPoint : ScriptableObject {

		public int version;
		[System.Serializable]
		public class Element
		{
			public string target;
			public Vector3 offset;

			[System.Serializable]
			public class Connect
			{
				public int[] index = null;
			}
			public Connect[] connects = null;
		}
		/// <summary>
		/// 要素数
		/// </summary>
		public Element[] elements;
	}

}
