using System.Collections.Generic;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Xunit;
using DbApi = Ixrelin.Db.Api;

namespace Game.Tests.Jobs
{
	[Collection("DbManager statics")]
	public class PresentBoxTests
	{
		// The present box lists the mails of the server save newest first: an event mail (bit 28)
		// is described by record "e<number>" of the event sheet, a present (bit 29) by "t<number>";
		// received mails (bit 31) are marked and not counted as waiting. What the box sends back is
		// the mail's index: as is to receive it, with bit 30 when received mails are deleted
		// automatically (a setting), with bit 31 to delete it, or one of the whole-box codes.
		[Fact]
		public void PresentBoxListsMailsNewestFirstAndSendsTheChosenAction()
		{
			DbManager db = DbManager.Instance;
			bool autoDelete = DbApi.GetAutoMailDelete();
			using (Sheets.Load<RecordSheet8, RecordSheet8.SheetRecord>(Sheets.Record<RecordSheet8.SheetRecord>(
				("recordId", "e00042"), ("title", "Event reward"), ("description", "Thanks"), ("iconPath", "iGill"), ("sequence", 500))))
			using (Sheets.Load<BetaSheet, BetaSheet.BetaRecord>(Sheets.Record<BetaSheet.BetaRecord>(
				("m_key", "t00007"), ("m_name", "Login gift"), ("m_title", "Welcome"), ("m_description", "iStaminaTicket"), ("m_sortOrder", 3))))
			{
				db._mailCount = 3;
				db._mailItem[0] = (1u << 28) | 42;
				db._mailTime[0] = 1000;
				db._mailItem[1] = (1u << 31) | (1u << 29) | 7;
				db._mailTime[1] = 2000;
				db._mailItem[2] = (1u << 29) | 9;		// no such present record
				db._mailTime[2] = 3000;

				List<DbManager.MailItem> box = DbApi.GetMailListItem();
				Assert.Equal(3, box.Count);
				Assert.Equal(((1u << 29) | 9, false, null), (box[0].index, box[0].received, box[0].sTitle));
				Assert.Equal(((1u << 29) | 7, true, "Login gift", "Welcome", "iStaminaTicket", 3, 2000UL),
					(box[1].index, box[1].received, box[1].sTitle, box[1].sSentence, box[1].sItem, box[1].itemCount, box[1].receiveTime));
				Assert.Equal(((1u << 28) | 42, false, "Event reward", "Thanks", "iGill", 500, 1000UL),
					(box[2].index, box[2].received, box[2].sTitle, box[2].sSentence, box[2].sItem, box[2].itemCount, box[2].receiveTime));
				Assert.Equal(2, DbApi.GetNoneReceivedMail());

				DbApi.SetAutoMailDelete(false);
				DbApi.ConnectSendMailBoxMessage(box[2].index);
				Assert.Equal(0x1000002Au, DbApi.GetConnectMailBoxMessage());
				DbApi.ConnectAllReceiveMailBoxMessage();
				Assert.Equal(0xFFFFFFFEu, DbApi.GetConnectMailBoxMessage());

				DbApi.SetAutoMailDelete(true);
				DbApi.ConnectSendMailBoxMessage(box[2].index);
				Assert.Equal(0x5000002Au, DbApi.GetConnectMailBoxMessage());
				DbApi.ConnectAllReceiveMailBoxMessage();
				Assert.Equal(0xFFFFFFFCu, DbApi.GetConnectMailBoxMessage());

				DbApi.ConnectSendDeleteMailBoxMessage(box[1].index);
				Assert.Equal(0xA0000007u, DbApi.GetConnectMailBoxMessage());
				DbApi.ConnectAllDeleteMailBoxMessage();
				Assert.Equal(0xFFFFFFFFu, DbApi.GetConnectMailBoxMessage());
			}
			DbApi.SetAutoMailDelete(autoDelete);
			db._mailCount = 0;
		}
	}
}
