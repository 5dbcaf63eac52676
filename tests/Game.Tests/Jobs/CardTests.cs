using System;
using System.Linq;
using System.Reflection;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Xunit;
using DbApi = Ixrelin.Db.Api;

namespace Game.Tests.Jobs
{
	// The card menu's sale, fusion and class change, on the player's cards as the server save
	// leaves them, with the prices of the resident sheet.
	[Collection("DbManager statics")]
	public class CardTests : IDisposable
	{
		readonly DbManager db = DbManager.Instance;
		readonly DbManager.CardInfo[] cards, wareHouse;
		readonly ushort[] sale, fusion;
		readonly int chapter;
		readonly IDisposable resident;

		public CardTests()
		{
			cards = db._cardInfo;
			wareHouse = db._wareHouseCardInfo;
			chapter = db._clearStoryRegion;
			sale = (ushort[])db._saleCard.Clone();
			fusion = (ushort[])db._compCard.Clone();
			db._cardInfo = Enumerable.Range(0, 8).Select(i => new DbManager.CardInfo()).ToArray();
			db._wareHouseCardInfo = Enumerable.Range(0, 8).Select(i => new DbManager.CardInfo()).ToArray();
			ForgetPriceTables();
			resident = Sheets.Resident(
				("salePriceR1", 400, 0), ("salePriceR3", 1000, 0), ("salePriceGachaR2", 3000, 0), ("expcomp010", 0, 1.5f), ("supportScale", 0, 0.5f),
				("composePriceR1", 100, 0), ("composePriceR2", 200, 0), ("composeExpR1", 10, 0), ("composeExpR2", 20, 0),
				("evolveLevelR3", 40, 0), ("evolvePriceR3", 5000, 0));
		}

		// Api reads its price tables from the resident sheet on first use and keeps them: each test
		// starts from the sheet it loads and leaves none of it behind.
		static void ForgetPriceTables()
		{
			foreach (string table in new[] { "SalePriceByLevel", "SaleCardPriceList", "SaleGachaCardPriceList", "compCardPriceList", "compCardExpList", "evolveLevelList", "evolvePriceList" })
			{
				typeof(DbApi).GetField(table, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			}
			typeof(DbApi).GetField("supportCardScale", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
		}

		public void Dispose()
		{
			resident.Dispose();
			ForgetPriceTables();
			db._cardInfo = cards;
			db._wareHouseCardInfo = wareHouse;
			db._clearStoryRegion = chapter;
			sale.CopyTo(db._saleCard, 0);
			fusion.CopyTo(db._compCard, 0);
		}

		static ItemSheet12.ItemRecord Card(string key, sbyte rarity, params (string field, object value)[] values)
		{
			return Sheets.Record<ItemSheet12.ItemRecord>(values.Prepend(("valueSbyte6", (object)rarity)).Prepend(("recordKey", key)).ToArray());
		}

		DbManager.CardInfo Own(DbManager.CardInfo[] list, int index, string name, int level, uint experience = 0)
		{
			list[index] = new DbManager.CardInfo { local_index = (short)index, card_name = name, level = level, experience = experience };
			return list[index];
		}

		// Selling offers the sum of each card's price, which the SaleCard command sends: a card's
		// own fixed price if the sheet gives one, else the price of its rank (ticket cards from the
		// gacha table) times the factor of its level, halved here for a support card; a card in the
		// warehouse counts the same; the unused slots add nothing.
		[Fact]
		public void SellingOffersTheSumOfTheCardsPrices()
		{
			using (Sheets.Load<ItemSheet12, ItemSheet12.ItemRecord>(
				Card("c9001", 3, ("valueSbyte8", (sbyte)1)),
				Card("c9002", 2, ("valueSbyte3", (sbyte)1)),
				Card("c9003", 5, ("valueInt5", 777)),
				Card("c9004", 1, ("valueSbyte8", (sbyte)3))))
			{
				Own(db._cardInfo, 0, "c9001", 10);
				Own(db._cardInfo, 1, "c9002", 1);
				Own(db._wareHouseCardInfo, 5, "c9003", 1);
				Own(db._cardInfo, 3, "c9004", 1);
				Assert.Equal(new[] { 1500, 3000, 777, 200 }, new[] { db._cardInfo[0], db._cardInfo[1], db._wareHouseCardInfo[5], db._cardInfo[3] }.Select(c => c.GetSalePrice()));

				DbApi.SetSaleCardList(0, 1, 0x4005, 3, 65535, 65535, 65535, 65535, 65535, 65535);
				Assert.True(DbApi.HasSaleWareHouseCardList());
				Assert.Equal(1500 + 3000 + 777 + 200, DbApi.GetSaleCardCost());
				DbApi.SetSaleCardList(0);
				Assert.Equal(1500, DbApi.GetSaleCardCost());
			}
		}

		// Fusing materials into a card costs the fusion price of each material (its rank's price
		// or its own) and gives each material's experience: the experience of its rank plus its own
		// experience, all of it from a card of the same family, 0.3 of it otherwise, or the sheet's
		// fixed value.
		[Fact]
		public void FusionCostsAndGivesWhatEachMaterialIsWorth()
		{
			using (Sheets.Load<ItemSheet12, ItemSheet12.ItemRecord>(
				Card("c9101", 3, ("valueShort3", (short)11)),
				Card("c9102", 2, ("valueShort3", (short)11)),
				Card("c9103", 1, ("valueShort3", (short)12)),
				Card("c9104", 1, ("valueShort3", (short)13), ("valueInt6", 50), ("valueInt4", 999))))
			{
				Own(db._cardInfo, 0, "c9101", 5);
				Own(db._cardInfo, 1, "c9102", 1, 200);
				Own(db._cardInfo, 2, "c9103", 1, 100);
				Own(db._cardInfo, 3, "c9104", 1);

				DbApi.SetCompCardList(0, new[] { 1, 2, 3 });
				Assert.Equal(new[] { 0, 1, 2, 3, 65535, 65535 }, DbApi.GetCompCardList());
				Assert.Equal(200 + 100 + 50, DbApi.GetCompCardPrice());
				Assert.Equal((20 + 200) + (10 + 30) + 999, DbApi.GetCompSuccessTotalForExp());

				DbApi.SetCompCardList(0, new[] { 2 });
				Assert.Equal(100, DbApi.GetCompCardPrice());
				Assert.Equal(40, DbApi.GetCompSuccessTotalForExp());
			}
		}

		// A card can change class into the card its sheet names while its rank is below the class
		// the story has opened (here: none before chapter 1, up to 4 from chapter 1, 5 from chapter
		// 4), but never an equipment card or one with nothing to become; it needs the level of its
		// rank and costs that rank's price unless the sheet fixes one. The new card keeps the level.
		[Fact]
		public void ClassChangeFollowsStoryRankLevelAndPrice()
		{
			using (Sheets.Load<ItemSheet12, ItemSheet12.ItemRecord>(
				Card("c9201", 3, ("valueString12", "c9202")),
				Card("c9202", 4),
				Card("c9203", 4, ("valueString12", "c9204"), ("valueInt7", 1234)),
				Card("c9204", 5),
				Card("c9205", 3, ("valueString12", "c9202"), ("valueSbyte8", (sbyte)4))))
			{
				DbManager.CardInfo rank3 = Own(db._cardInfo, 0, "c9201", 30);
				DbManager.CardInfo rank4 = Own(db._cardInfo, 1, "c9203", 1);
				DbManager.CardInfo top = Own(db._cardInfo, 2, "c9202", 99);
				DbManager.CardInfo equipment = Own(db._cardInfo, 3, "c9205", 99);

				db._clearStoryRegion = 0;
				Assert.False(rank3.IsEnableClassChange());
				db._clearStoryRegion = 1;
				Assert.Equal((true, false, false, false), (rank3.IsEnableClassChange(), rank4.IsEnableClassChange(), top.IsEnableClassChange(), equipment.IsEnableClassChange()));
				db._clearStoryRegion = 4;
				Assert.True(rank4.IsEnableClassChange());

				Assert.Equal((40, false), (rank3.GetClassChangeLevel(), rank3.IsClassChangeLevel()));
				rank3.level = 40;
				Assert.True(rank3.IsClassChangeLevel());
				Assert.Equal((5000, 1234), (rank3.GetClassChangeCost(), rank4.GetClassChangeCost()));

				DbManager.CardInfo evolved = rank3.GetEvolveCardInfo();
				Assert.Equal(("c9202", 40, (short)-1), (evolved.card_name, evolved.level, evolved.local_index));
			}
		}
	}
}
