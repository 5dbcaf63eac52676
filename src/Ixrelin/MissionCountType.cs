namespace Ixrelin
{
	namespace Battle
	{
		public enum MissionCountType
		{
			None = 0,				/// 未初期化値
			CreateManaTotal,		/// マナ作成数
			UseManaTotal,			/// マナ消費数
			ScoreTotal,				/// スコア
			AbilityPoint,			/// アビリティポイント

			/// <summary>
			/// Attribute digits 0 to 6 map to CreateManaAttribute 5 to 11 and UseManaAttribute 12
			/// to 18.
			/// </summary>
			CreateManaAttribute0,	/// マナ作成数(火)
			CreateManaAttribute1,	/// マナ作成数(水)
			CreateManaAttribute2,	/// マナ作成数(風)
			CreateManaAttribute3,	/// マナ作成数(土)
			CreateManaAttribute4,	/// マナ作成数(光)
			CreateManaAttribute5,	/// マナ作成数(闇)
			CreateManaAttribute6,	/// マナ作成数(時)

			UseManaAttribute0,		/// マナ消費数(火)
			UseManaAttribute1,		/// マナ消費数(水)
			UseManaAttribute2,		/// マナ消費数(風)
			UseManaAttribute3,		/// マナ消費数(土)
			UseManaAttribute4,		/// マナ消費数(光)
			UseManaAttribute5,		/// マナ消費数(闇)
			UseManaAttribute6,		/// マナ消費数(時)
			
			DamageTotal,			/// ダメージ数
			ScoreSalt,				/// チェック用ソルト
			ScoreHash,				/// チェック用ハッシュ

			KillCountMain,			/// 討伐数(メイン)
			KillCountSub,			/// 討伐数(サブ)
			NoneDead,				/// 誰も死なないで終わった
			UseEnd,					/// 特殊アビリティ終了
			
			/// <summary>
			/// Max is fixed at 128, well above UseEnd at 25.
			/// </summary>
			Max = 128,

			/// <summary>
			/// Names the battle code uses for the slots above: the score with its salt and hash, the
			/// first per-element create and use counters, and Num, the size of the counter array.
			/// </summary>
			BattleScore = ScoreTotal,
			BattleScoreRand = ScoreSalt,
			BattleScoreHash = ScoreHash,
			CreateManaBegin = CreateManaAttribute0,
			UseManaCount1 = UseManaAttribute0,
			Num = Max,
		};
	}
}
