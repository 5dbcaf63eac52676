using System;
using Ixrelin.Db;
using Xunit;

namespace Game.Tests.Menu
{
	[Collection("MainLoop statics")]
	public class StoneShopLimitTests
	{
		// In Japan a player under 16 may spend 5000 a month: a purchase past that is refused with a
		// notice, one within it asks for confirmation first; from 20 on nothing is asked.
		[Fact]
		public void PurchaseLimitFollowsAgeAndThisMonthsSpending()
		{
			DbManager db = DbManager.Instance;
			db._birthday_year = (uint)DateTime.Now.Year - 10;
			db._birthday_month = 1;
			db._payMoney[0] = 4000;
			db._payMoney[1] = db._payMoney[2] = db._payMoney[3] = 0;

			Ixrelin.Gui.Api.GuiHandle box = null;
			Assert.Equal(1, GuiFairyStoneShop.IsBuy(ref box, 1200));
			Assert.NotNull(box);

			box = null;
			Assert.Equal(-1, GuiFairyStoneShop.IsBuy(ref box, 900));
			Assert.NotNull(box);

			db._birthday_year = (uint)DateTime.Now.Year - 30;
			box = null;
			Assert.Equal(0, GuiFairyStoneShop.IsBuy(ref box, 100000));
			Assert.Null(box);
		}
	}
}
