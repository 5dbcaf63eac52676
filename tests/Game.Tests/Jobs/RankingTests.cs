using System.Linq;
using Ixrelin.Db;
using Xunit;
using Net = Ixrelin.Network;

namespace Game.Tests.Jobs
{
	[Collection("DbManager statics")]
	public class RankingTests
	{
		// A ranked player as the server sends it (version 7): user id bytes 01 23 45 67 89 ab, name
		// "Ria", job level 42, one deck (job card 12 of symbol 1, class-changed; support card 7 at
		// level 50; weapon "w1", job "j1"), rental card 9, last weekly/event ranking results 2 and 1.
		static readonly byte[] Player = {
			7,
			0x01, 0x23, 0x45, 0x67, 0x89, 0xab, 0, 0,
			3, (byte)'R', (byte)'i', (byte)'a',
			2, (byte)'h', (byte)'i',
			0xc8, 0x01,			// last login 100, zigzag
			42, 0,				// job level, current deck
			1,					// decks
			12, 1, 3, 8, 1, 2,	// job card: number, symbol, ability level, sheets, flags, added job type
			1, 7, 0, 50, 2, 5,	// one support card: number, factor, level, ability level, skill level
			2, (byte)'w', (byte)'1', 2, (byte)'j', (byte)'1',
			9, 0, 1, 0, 0,		// rental card
			0, 3, 4,			// fairy, region, gadget
			2, 1,				// last weekly / event ranking result
		};

		static Net.RankingRecordDetail Detail(int rank, int count, int score, byte[] data)
		{
			return new Net.RankingRecordDetail { rank = rank, count = count, score = score, data = data };
		}

		// The weekly ranking screen reads what the network brings through DbManager: the player's
		// own record, the record above and the borders with their reward mails are copied; each
		// ranked player is decoded from its bytes, and one that does not decode stays in the list
		// with its rank and score but an empty player. The event ranking is kept apart.
		[Fact]
		public void RankingFromTheNetworkIsWhatTheRankingScreensRead()
		{
			var weekly = new Net.RankingData();
			weekly.myRecords.Add(new Net.RankingRecord { rank = 15, count = 3, score = 9000 });
			weekly.aboveRecord = new Net.RankingRecord { rank = 14, score = 9100 };
			weekly.borderScores.Add(1, 5000);
			weekly.topRanking.Add(Detail(1, 9, 20000, Player));
			weekly.topRanking.Add(Detail(2, 8, 19000, Player.Take(16).ToArray()));
			byte[] newer = (byte[])Player.Clone();
			newer[0] = 8;
			weekly.topRanking.Add(Detail(3, 7, 18000, newer));
			var border = new Net.RankingBorderInfo { rank = 10, count = 5, score = 10000 };
			border.rewards.Add(new Net.RankingRewardInfo { trigerMailId = 42, trigerMailCount = 1 });
			weekly.borderInfoList.Add(border);
			Ixrelin.Db.Api.SetWeeklyRanking(weekly);

			var evt = new Net.RankingData();
			evt.myRecords.Add(new Net.RankingRecord { rank = 300, count = 1, score = 10 });
			Ixrelin.Db.Api.SetEventRanking(evt);

			DbManager.RankingData ranking = DbManager.Instance.WeeklyRanking;
			Assert.Equal((15, 3, 9000), (ranking.myRecords[0].rank, ranking.myRecords[0].count, ranking.myRecords[0].score));
			Assert.Equal((14, 9100), (ranking.aboveRecord.rank, ranking.aboveRecord.score));
			Assert.Equal(5000, ranking.borderScores[1]);
			Assert.Equal((10, 5, 10000), (ranking.borderInfoList[0].rank, ranking.borderInfoList[0].count, ranking.borderInfoList[0].score));
			Assert.Equal((42, 1), (ranking.borderInfoList[0].rewards[0].trigerMailId, ranking.borderInfoList[0].rewards[0].trigerMailCount));

			DbManager.RankingRecordDetail top = ranking.topRanking[0];
			Assert.Equal((1, 9, 20000), (top.rank, top.count, top.score));
			DbManager.OuterPlayer p = top.player;
			Assert.Equal(("0123456789ab", "Ria", "hi", 100L, (ushort)42), (p.userId, p.playerName, p.comment, p.lastLoginTime, p.jobLevel));
			DbManager.OuterPlayerDeck deck = p.decks[0];
			Assert.Equal(("js0012", (byte)3, (byte)8, true, (byte)2), (deck.jobCard.cardName, deck.jobCard.ability_level, deck.jobCard.complete_sheet_count, deck.jobCard.classChange, deck.jobCard.add_job_type));
			Assert.Equal(("c0007", (byte)50, (byte)2, (ushort)5), (deck.supportCards[0].cardName, deck.supportCards[0].level, deck.supportCards[0].ability_level, deck.supportCards[0].skill_level));
			Assert.Equal(string.Empty, deck.supportCards[1].cardName);
			Assert.Equal(("w1", "j1"), (deck.weaponId, deck.jobId));
			Assert.Equal(("c0009", (byte)1), (p.rentalCard.cardName, p.rentalCard.level));
			Assert.Equal(((ushort)3, (ushort)4, (byte)2, (byte)1), (p.currentRegion, p.currentGadget, p.lastWeeklyRankingRankIndex, p.lastEventRankingRankIndex));

			foreach (DbManager.RankingRecordDetail broken in ranking.topRanking.Skip(1))
			{
				Assert.Equal(string.Empty, broken.player.playerName);
				Assert.Equal(string.Empty, broken.player.userId);
			}
			Assert.Equal(new[] { 2, 3 }, ranking.topRanking.Skip(1).Select(d => d.rank));
			Assert.Equal(new[] { 19000, 18000 }, ranking.topRanking.Skip(1).Select(d => d.score));

			Assert.Equal(300, DbManager.Instance.EventRanking.myRecords[0].rank);
			Assert.Same(ranking, DbManager.Instance.WeeklyRanking);
		}
	}
}
