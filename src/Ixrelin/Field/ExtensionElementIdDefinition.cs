using UnityEngine;

namespace Ixrelin.Field
{
	/// <summary>
	/// IDの定義
	/// "-----" 表示で”エディタ情報”として扱われるものは表示されない
	/// </summary>
	[System.Serializable]
	public class ExtensionElementIdDefinition : ScriptableObject
	{
		/// <summary>
		/// 定義ID
		/// </summary>
		public enum Index : int
		{
			/// <summary>
			/// 定義ID
			/// </summary>
			NONE = 0,
			/// <summary>
			/// 腹
			/// </summary>
			BODY_BELLY,
			/// <summary>
			/// 中心
			/// </summary>
			BODY_CENTER,
			/// <summary>
			/// 胸
			/// </summary>
			BODY_CHEST,
			/// <summary>
			/// 足 左
			/// </summary>
			BODY_FOOT_LEFT,
			/// <summary>
			/// 足 右
			/// </summary>
			BODY_FOOT_RIGHT,
			/// <summary>
			/// 手 左
			/// </summary>
			BODY_HAND_LEFT,
			/// <summary>
			/// 手 右
			/// </summary>
			BODY_HAND_RIGHT,
			/// <summary>
			/// 頭
			/// </summary>
			BODY_HEAD,
			/// <summary>
			/// 腰
			/// </summary>
			BODY_HIP,
			/// <summary>
			/// 膝 左
			/// </summary>
			BODY_KNEE_LEFT,
			/// <summary>
			/// 膝 右
			/// </summary>
			BODY_KNEE_RIGHT,
			/// <summary>
			/// 首
			/// </summary>
			BODY_NECK,
			/// <summary>
			/// 尻尾
			/// </summary>
			BODY_TAIL,
			/// <summary>
			/// VFX用
			/// </summary>
			FOR_VFX_01,
			/// <summary>
			/// VFX用
			/// </summary>
			FOR_VFX_02,
			/// <summary>
			/// VFX用
			/// </summary>
			FOR_VFX_03,
			/// <summary>
			/// VFX用
			/// </summary>
			FOR_VFX_04,
			/// <summary>
			/// VFX用
			/// </summary>
			FOR_VFX_05,
			/// <summary>
			/// VFX用
			/// </summary>
			FOR_VFX_06,
			/// <summary>
			/// VFX用
			/// </summary>
			FOR_VFX_07,
			/// <summary>
			/// VFX用
			/// </summary>
			FOR_VFX_08,
			/// <summary>
			/// VFX用
			/// </summary>
			FOR_VFX_09,
			/// <summary>
			/// VFX用
			/// </summary>
			FOR_VFX_10,
			/// <summary>
			/// かくれ位置
			/// </summary>
			FAIRY_GUARD,
			/// <summary>
			/// マジック発生位置 1
			/// </summary>
			GENERATE_MAGIC_1,
			/// <summary>
			/// マジック発生位置 2
			/// </summary>
			GENERATE_MAGIC_2,
			/// <summary>
			/// アイコン指定
			/// </summary>
			ICON_NAME,
			/// <summary>
			/// アイコン発生位置
			/// </summary>
			ICON_TARGET,
			/// <summary>
			/// WEP ACTIVE LEFT
			/// </summary>
			WEP_ACTIVE_LEFT,
			/// <summary>
			/// WEP ACTIVE RIGHT
			/// </summary>
			WEP_ACTIVE_RIGHT,
			/// <summary>
			/// WEP デアクティブ位置 左
			/// </summary>
			WEP_DEACTIVE_LEFT,
			/// <summary>
			/// WEP デアクティブ位置 右
			/// </summary>
			WEP_DEACTIVE_RIGHT,
			/// <summary>
			/// 武器を背負う位置
			/// </summary>
			WEP_DEACTIVE_BACK,
			/// <summary>
			/// カメラ用領域データ
			/// </summary>
			CAMERA_REGION,
			/// <summary>
			/// ガードボタン
			/// </summary>
			GDAN_BATTLE,
			/// <summary>
			/// 攻撃判定
			/// </summary>
			MAGIC_ATTACK,
			/// <summary>
			/// 攻撃判定
			/// </summary>
			MAGIC_ATTACK_SUB,
			/// <summary>
			/// ヒット判定
			/// </summary>
			MAGIC_HIT,
			/// <summary>
			/// ガード判定
			/// </summary>
			MAGIC_GUARD,
			/// <summary>
			/// 武器
			/// </summary>
			MAGIC_WEP,
			/// <summary>
			/// レベルアップゲージ
			/// </summary>
			GDAN_LEVEL,
			/// <summary>
			/// 武器を背負う位置(サブ武器)
			/// </summary>
			WEP_DEACTIVE_BACK_SUB,
			/// <summary>
			/// カメラ用領域データ(予約領域)
			/// </summary>
			CAMERA_REGION02,
			/// <summary>
			/// フェアリー用当たり判定領域左
			/// </summary>
			FAIRY_REGION_LEFT,
			/// <summary>
			/// フェアリー用当たり判定領域右
			/// </summary>
			FAIRY_REGION_RIGHT,
			/// <summary>
			/// 弱点BP 1 (BattleActor は BP の区切り i に WEAK_BP01 + i を使う)
			/// </summary>
			WEAK_BP01,
			/// <summary>
			/// MAX
			/// </summary>
			MAX
		}

		/// <summary>
		/// エディタに表示する名前のリスト
		/// </summary>
		public string[] elements;

		/// <summary>
		/// 外部からアクセスするためのインスタンス
		/// </summary>
		private static ExtensionElementIdDefinition instance;
		/// <summary>
		/// Nothing here assigns the instance; until something sets it, every GetName call yields an
		/// empty string.
		/// </summary>
		public static ExtensionElementIdDefinition Instance
		{
			get
				{
					return instance;
				}
			set
				{
					instance = value;
				}
		}
		/// <summary>
		/// 指定された定義名を取得する
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public static string GetName(Index index)
		{
			return GetName((int)index);
		}
		/// <summary>
		/// 指定された定義名を取得する
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public static string GetName(int index)
		{
			// Returns an empty string when no instance is assigned, when index is outside
			// 0..MAX-1, or when the elements list is shorter than the enum, so callers test with
			// IsNullOrEmpty rather than null.
			if(ExtensionElementIdDefinition.instance)
			{
				// Both the enum range and the elements array length bound the index; an entry past
				// MAX is never returned even if the list is longer.
				if(0 <= index && index < (int)ExtensionElementIdDefinition.Index.MAX)
				{
					if(0 <= index && index < ExtensionElementIdDefinition.instance.elements.Length)
					{
						return ExtensionElementIdDefinition.instance.elements[index];
					}
					return string.Empty;
				}
				return string.Empty;
			}
			return string.Empty;
		}
	}

}
