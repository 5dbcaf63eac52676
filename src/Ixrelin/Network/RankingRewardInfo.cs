/*
 * A ranking reward, given as a reward mail id and count.
 */
namespace Ixrelin.Network
{
	public class RankingRewardInfo
	{
		public int trigerMailId;		//報酬メールのid
		public int trigerMailCount;		//報酬メールのカウント
	}
}
