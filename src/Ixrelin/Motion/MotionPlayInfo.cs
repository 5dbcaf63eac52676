/*
 * Serialized table that gives, for each target motion, the transitions from earlier motions or
 * motion groups and how long each blend lasts.
 */
using UnityEngine;

namespace Ixrelin.Motion
{
	//	モーション再生情報.
	
	public class MotionPlayInfo : ScriptableObject
	{
		/// <summary>
		/// Searched by name for the motion about to play. Each TranslateInfo.motionIndex can also
		/// point back into this array.
		/// </summary>
		public Element[] elements;

		[System.Serializable]
		public class Element
		{
			public string name;
			public TranslateInfo[] transInfos;

			[System.Serializable]
			public class TranslateInfo
			{
				/// <summary>
				/// A value of 0 makes motionIndex an index into elements. Any other value makes it
				/// an index into the group definition's elements.
				/// </summary>
				public byte motionType;
				public int motionIndex;
				/// <summary>
				/// A value of 0 makes blendIndex a frame count. Any other value makes it an index
				/// into the blend definition's frame table.
				/// </summary>
				public byte blendType;
				public int blendIndex;
			}
		}

	}
}
