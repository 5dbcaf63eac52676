/*
 * One border position of a ranking, with its rank, participant count, score and rewards.
 */
using System.Collections.Generic;

namespace Ixrelin.Network
{
	public class RankingBorderInfo
	{
		public int rank;		//順位
		public int count;		//参加数
		public int score;		//バトルスコア
		public List<RankingRewardInfo> rewards = new List<RankingRewardInfo>();
	}
}
