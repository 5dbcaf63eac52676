namespace Ixrelin.Network
{
	/// <summary>
	/// Rank, participation count and battle score of one entry, without any player data.
	/// </summary>
	public class RankingRecord
	{
		public int rank;		//順位
		public int count;		//参加数
		public int score;		//バトルスコア
	}
}
