using UnityEngine;

/// <summary>
///name:(ID接尾語) "bone_core", "trail_l_hand", "trans_r_finger_c", etc.
///target:対象となるボーン名
///offset:ターゲットからの相対座標
/// </summary>
namespace Ixrelin.Field
{
	/// <summary>
	/// The version field changes how idIndex maps to a name: ExtensionModel adds one to idIndex
	/// when version is 1, so index 0 points at BODY_BELLY rather than NONE.
	/// </summary>
	[System.Serializable]
	public class ExtensionElementId : ScriptableObject {

		/// <summary>
		/// バージョン　仕様変更された際にインクリメントする
		/// </summary>
		public int version;

		/// <summary>
		/// エディタで定義している名前の数
		/// </summary>
		public int definitionNum;

		/// <summary>
		/// 要素の定義
		/// </summary>
		[System.Serializable]
		public class Element
		{
			/// <summary>
			/// Index into ExtensionElementIdDefinition names, shifted by one when the asset version
			/// is 1.
			/// </summary>
			public int idIndex;
			public string target;
			public Vector3 offset;
			public Vector3 rotEuler;
		}

		/// <summary>
		/// 要素数
		/// </summary>
		public Element[] elements;
	}
}
