/*
 * Everything one ranking answer holds: ranking ids, the player's own records and the one above,
 * border scores per ranking type, the top and nearby lists, and border infos.
 */
using System.Collections.Generic;

namespace Ixrelin.Network
{
	public class RankingData
	{
		public List<long> rankingIdList = new List<long>();						//ランキングのIDリスト
		public List<RankingRecord> myRecords = new List<RankingRecord>();			//自分の記録
		public RankingRecord aboveRecord;											//自分の上の順位の記録 (無ければnull)
		public Dictionary<int, int> borderScores = new Dictionary<int, int>();		//ランキング種別ごとのボーダースコア
		public List<RankingRecordDetail> topRanking = new List<RankingRecordDetail>();	//トップランキング
		public List<RankingRecordDetail> myRanking = new List<RankingRecordDetail>();	//自分周辺のランキング
		public List<RankingBorderInfo> borderInfoList = new List<RankingBorderInfo>();	//ボーダー情報
	}
}
