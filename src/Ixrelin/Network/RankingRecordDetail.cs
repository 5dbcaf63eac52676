namespace Ixrelin.Network
{
	/// <summary>
	/// A ranking entry that also carries the user id and the encoded player data.
	/// </summary>
	public class RankingRecordDetail
	{
		public int rank;		//順位
		public int count;		//参加数
		public int score;		//バトルスコア
		public string userId;	//ユーザーID
		public byte[] data;		//プレイヤー情報 (IxrelinDecoderで読む)
	}
}
