using UnityEngine;

namespace Ixrelin.Field
{
	/// <summary>
	/// オーバーラップ受取データ
	/// </summary>
	[System.Serializable]
	public class ExtensionOverlapReceiveEx : ScriptableObject {
        /// <summary>
        /// 対象ボーンの名前
        /// </summary>
        public string target;
        /// <summary>
        /// 対象ボーンからのオフセット
        /// </summary>
        public Vector3 center;
        /// <summary>
        /// 半径
        /// </summary>
        public float radius;
		/// <summary>
		/// 動作タイプ
		/// 	0:アタックが当たった事を検知するためだけの物
		/// 	1:アタックから当たり判定計算される物
		/// </summary>
		public int type;
        /// <summary>
        /// 部位別の受けダメージ相関
        /// </summary>
        public int partIndex;
	}

	/**
	 *　判定を付ける魔法のオブジェクトに関連するクラス
	 */
	/// <summary>
	/// アタックオーバーラップ受取データ
	/// </summary>
	[System.Serializable]
	public class ExtensionOverlapCastEx : ScriptableObject{
		/// <summary>
		/// 対象ボーンの名前
		/// </summary>
		public string target;
		/// <summary>
		/// 対象ボーンからのオフセット
		/// </summary>
		public Vector3 center;
		/// <summary>
		/// 半径
		/// </summary>
		public float radius;
		/// <summary>
		/// テスト用
		/// </summary>
		public int test1;
		/// <summary>
		/// テスト用
		/// </summary>
		public float test2;
	}

	/// <summary>
	/// オーバーラップ情報
	/// </summary>
	[System.Serializable]
	public class ExtensionOverlap : ScriptableObject {
		/// <summary>
		/// オーバーラップ受取を行う情報
		/// </summary>
		public ExtensionOverlapReceiveEx[] OverlapReceivesEx;
		/// <summary>
		/// オーバーラップキャストを行う情報
		/// </summary>
		public ExtensionOverlapCastEx[] OverlapCastsEx;
	}
}
