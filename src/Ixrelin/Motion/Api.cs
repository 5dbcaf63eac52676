using UnityEngine;
using System;
using Ixrelin.Loader;

namespace Ixrelin.Motion
{
	/// <summary>
	/// Static holders. Each value is null until set.
	/// </summary>
	public class Api {	// 現在、ファサード的なガワはこれだけ

		private static MotionGroupDefinition m_groupDefinition = null;

	
		private static MotionBlendDefinition m_blendDefinition = null;
		public  static void SetBlendDefinition(MotionBlendDefinition data)
		{
			m_blendDefinition = data;
		}
		public static void SetGroupDefinition(MotionGroupDefinition data)
		{
			m_groupDefinition = data;
		}
		public static MotionBlendDefinition GetBlendDefinition()
		{
			return m_blendDefinition;
		}
		public static MotionGroupDefinition GetGroupDefinition()
		{
			return m_groupDefinition;
		}

		/// <summary>
		/// Returns null when the skeleton or group is not registered.
		/// </summary>
		public static Ixrelin.Scheduler.CutSceneResourceData FindMccData(string skeletion, string motion)		// skeleton "Keitai", motion "TA/TA_XXXX"
		{
			return MccCollection.Instance.FindSheculeData (skeletion, motion);
		}
	}

	/// <summary>
	/// Per-frame blend data stored as raw bytes, laid out by the converter described below.
	/// </summary>
	[Serializable]
	public class MotionBlendDefinition : ScriptableObject
	{
		// ここに記録している物が本当にMotionBlendDefinitionだが
		// Dateconverは本当のMotionBlendDefinitionクラスに作るのでAutoBlendMotionControllerの実装の都合上このように。
		//名前はMotionBlendDefinitionでかまいません。
	    /// <summary>
	    /// animation name = "<layer>,<state>,<motion name>"
	    /// Fire listed information and Motion Blend Information in the animation name is converted to binary by using the Data Converter. Information is stored in an array in the order.
	    /// Motion Blend until the frame number and subsequent data to determine the size of the array. 
	    /// The array starts from 0 frames. The first bytes from the beginning is the number of the left state and right state enumeration.
	    /// When he/his is the specification, and low-res and high-res. As for when he/his invalid left state lc = 0, rc = 0,
	    /// While if his frame and specification invalid value is 0. if rc lacking or in the specification row 0 = Empty and animation name of 
	    /// If you receive a notification of the motion is excluded from the array.
	    /// </summary>
		public byte[] frame;										//バイナリデータ
	}

}
