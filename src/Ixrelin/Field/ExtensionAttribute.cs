using UnityEngine;

namespace Ixrelin.Field
{
	/// <summary>
	/// 武器エディタのポリゴン属性
	/// </summary>
	[System.Serializable]
	public class ExtensionAttributePolygon : ScriptableObject
	{
		/// <summary>
		/// 属性ID
		/// </summary>
		public int id;
		/// <summary>
		/// 対応するポリゴン頂点インデックスの配列
		/// </summary>
		public int[] values;
	}

	/// <summary>
	/// 武器エディタ用のアセット
	/// </summary>
	[System.Serializable]
	public class ExtensionAttribute : ScriptableObject {

		/// <summary>
		/// ポリゴン属性の配列
		/// </summary>
		public System.Collections.Generic.List<ExtensionAttributePolygon> polygonAttributes = new System.Collections.Generic.List<ExtensionAttributePolygon>();
	}

}
