using System.Linq;
using Ixrelin.Db;
using Xunit;
using DbApi = Ixrelin.Db.Api;

namespace Game.Tests.Jobs
{
	[Collection("DbManager statics")]
	public class GachaTests
	{
		// A friend-ticket draw costs the resident price of the next draw in the series (the server's
		// draw count plus one, the fourth price from then on). The scratch screen reads the draw's
		// results from the server save: 65535 first means the draw failed; a result with bit 15 is a
		// job card, others an ability card, each the player's card at its number minus one; bit 14
		// marks a class-changed card.
		[Fact]
		public void GachaTicketCostAndDrawResults()
		{
			DbManager db = DbManager.Instance;
			uint count = db._sabo_count;
			ushort[] results = (ushort[])db._gachaResult.Clone();
			DbManager.CardInfo[] cards = db._cardInfo;
			DbManager.JobCardInfo job = db._jobCardInfo[4];
			try
			{
				using (Sheets.Resident(("gachaSaboTicket1", 3, 0), ("gachaSaboTicket2", 5, 0), ("gachaSaboTicket4", 9, 0)))
				{
					int Cost(uint draws) { db._sabo_count = draws; return DbApi.GetGachaSaboTicketCount(); }
					Assert.Equal(new[] { 3, 5, 10, 9, 9, 9 }, new uint[] { 0, 1, 2, 3, 4, 7 }.Select(Cost));
				}

				db._cardInfo = Enumerable.Range(0, 4).Select(i => new DbManager.CardInfo { local_index = (short)i, card_name = "c930" + i }).ToArray();
				db._jobCardInfo[4] = new DbManager.JobCardInfo();
				db._gachaResult[0] = 3;
				db._gachaResult[1] = 0x8000 | 5;
				db._gachaResult[2] = 0x4000 | 2;
				Assert.True(DbApi.IsGachaSuccess());
				Assert.Equal((DbApi.GachaCardResultType.GachaCardResultType_ABILITY, "c9302", false), (DbApi.GetGachaResultType(0), DbApi.GetGachaAbilityCardResultInfo(0).card_name, DbApi.IsClassChangeCard(0)));
				Assert.Equal(DbApi.GachaCardResultType.GachaCardResultType_JOB, DbApi.GetGachaResultType(1));
				Assert.Same(db._jobCardInfo[4], DbApi.GetGachaJobCardResultInfo(1));
				Assert.Equal((DbApi.GachaCardResultType.GachaCardResultType_ABILITY, "c9301", true), (DbApi.GetGachaResultType(2), DbApi.GetGachaAbilityCardResultInfo(2).card_name, DbApi.IsClassChangeCard(2)));
				db._gachaResult[0] = 65535;
				Assert.False(DbApi.IsGachaSuccess());
			}
			finally
			{
				db._sabo_count = count;
				results.CopyTo(db._gachaResult, 0);
				db._cardInfo = cards;
				db._jobCardInfo[4] = job;
			}
		}
	}
}
