/*
 * Serialized lists of motion names that group motions, matched in transition lookups by index.
 */
using UnityEngine;

namespace Ixrelin.Motion
{
	//	モーションのグループ化データ.
	
	[System.Serializable]
	public class MotionGroupDefinition : ScriptableObject
	{
		public Element[] elements;

		[System.Serializable]
		public class Element
		{
			public string[] names;
		}
	}
}
