using System.Collections.Generic;
using System.Linq;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Xunit;
using DbApi = Ixrelin.Db.Api;

namespace Game.Tests.Jobs
{
	[Collection("DbManager statics")]
	public class ShopTests
	{
		static ShopSheet.ShopRecord Offer(string key, string term, int rotating, int limit, int order, int index)
		{
			return Sheets.Record<ShopSheet.ShopRecord>(("_key", key), ("_label", term), ("_firstValue", rotating), ("_secondValue", limit),
				("_thirdValue", order), ("_fourthValue", index), ("_firstText", "iGill"), ("_fifthValue", 1), ("_sixthValue", 100));
		}

		// The item shop shows three of the rotating offers whose term is on, shuffled by a generator
		// seeded with the server's day: the same three all day, others the next day. Each purchase
		// bit of a shown slot (five per slot in the shop mask) takes one from the offer's limit, and
		// a sold-out offer goes after the others. The fixed offers whose term is on join in their
		// order. Which offers a day shows follows from DbManager's generator (worked out by hand):
		// day 100 shows s0101, s0103, s0104; day 101 shows s0101, s0102, s0103 (s0102 in slot 1).
		[Fact]
		public void ItemShopRotatesThreeOffersADayAndCountsPurchases()
		{
			DbManager db = DbManager.Instance;
			ushort day = db._lastDay;
			ushort mask = db._shopMask;
			using (Sheets.Load<ShopSheet, ShopSheet.ShopRecord>(
				Offer("s0101", "on", 1, 3, 1, 10), Offer("s0102", "on", 1, 1, 2, 20), Offer("s0103", "on", 1, 2, 3, 30),
				Offer("s0104", "on", 1, 5, 4, 40), Offer("s0105", "off", 1, 5, 5, 50),
				Offer("s0001", "on", 0, 0, 0, 15), Offer("s0002", "off", 0, 0, 0, 16)))
			{
				try
				{
					db._shopMask = 0b100011;	// slot 0 bought twice, slot 1 once
					db._lastDay = 100;
					List<DbManager.MailItem> shop = DbApi.GetShopListItem(DbApi.ShopListType.ShopListType_MAGIC_CARD);
					Assert.Equal(new[] { "s0101", "s0001", "s0103", "s0104" }, shop.Select(o => o.sTitle));
					Assert.Equal(new[] { 1, 0, 1, 5 }, shop.Select(o => o.receivedItem));
					Assert.Equal(new[] { "s0101", "s0001", "s0103", "s0104" }, DbApi.GetShopListItem(DbApi.ShopListType.ShopListType_MAGIC_CARD).Select(o => o.sTitle));

					db._lastDay = 101;
					shop = DbApi.GetShopListItem(DbApi.ShopListType.ShopListType_MAGIC_CARD);
					Assert.Equal(new[] { "s0101", "s0001", "s0103", "s0102" }, shop.Select(o => o.sTitle));
					Assert.Equal(new[] { 1, 0, 2, 0 }, shop.Select(o => o.receivedItem));
					Assert.Equal(1020u, shop[3].index);
				}
				finally
				{
					db._lastDay = day;
					db._shopMask = mask;
				}
			}
		}

		static ShopSheet.ShopRecord Sale(string key, string item, int count, int price, int priceType, int index)
		{
			return Sheets.Record<ShopSheet.ShopRecord>(("_key", key), ("_label", "on"), ("_firstText", item), ("_fifthValue", count),
				("_sixthValue", price), ("_seventhValue", priceType), ("_fourthValue", index));
		}

		// Short of tickets, the shop asks for the stones the missing ones cost at the price of the
		// ticket's stone offer (100 for 2: 50 each), not its gil offer: need 3, held 1 asks 100. The
		// skill sheet's paid skip opens the list of panel tickets and crystal.
		[Fact]
		public void MissingTicketsAskStonesAtTheShopPriceAndSheetSkipListsPanelTickets()
		{
			DbManager db = DbManager.Instance;
			uint held = db._ticket[1], free = db._serviceMagicStone;
			uint[] paid = db._magicStone;
			using (Sheets.Load<ShopSheet, ShopSheet.ShopRecord>(Sale("s0201", "iStaminaTicket", 1, 900, 1, 1),
				Sale("s0202", "iStaminaTicket", 2, 100, 0, 2), Sale("s0203", "iPanelTicket2", 1, 30, 0, 3), Sale("s0204", "iCrystal", 1, 10, 0, 4)))
			{
				try
				{
					db._ticket[1] = 1;
					db._magicStone = new uint[] { 99, 0, 0, 0 };
					db._serviceMagicStone = 0;
					var param = new GuiPopUpItemShop.Param(null, DbApi.ShopListType.ShopListType_STAMINA_TICKET, 3);
					Assert.Equal(GuiPopUpItemShop.Result.BuyStone, GuiPopUpItemShop.CheckBuyFlow(param));
					Assert.Equal(100, param.m_iNeedStone);

					Assert.Equal(GuiPopUpItemShop.Result.BuyList, GuiPopUpItemShop.CheckBuyFlow(new GuiPopUpItemShop.Param(null, DbApi.ShopListType.SheetSkip)));
					Assert.Equal(new[] { "s0203", "s0204" }, DbApi.GetShopListItem(DbApi.ShopListType.SheetSkip).Select(o => o.sTitle));
				}
				finally
				{
					db._ticket[1] = held;
					db._magicStone = paid;
					db._serviceMagicStone = free;
				}
			}
		}
	}
}
