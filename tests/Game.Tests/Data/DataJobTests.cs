using System.Linq;
using Game.Tests.Jobs;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using DsApi = Ixrelin.DataSheet.Api;
using Ixrelin.Loader;
using UnityEngine;
using Xunit;

namespace Game.Tests.Data
{
	[Collection("DbManager statics")]
	public class DataJobTests
	{
		// Loading a sheet pack registers its sheets: their records are found by id, and a record
		// reference looks again once the pack changes. Unloading the pack removes them.
		[Fact]
		public void PackRegistersItsSheetsAndUnloadingRemovesThem()
		{
			var record = new BasicRecordSheet.BasicRecord();
			record.setId("dsTestRecord");
			BasicRecordSheet sheet = ScriptableObject.CreateInstance<BasicRecordSheet>();
			sheet.dataLines = new BasicRecordSheet.BasicRecord[] { record };
			var pack = new GameObject("DsPack");
			pack.AddComponent<ScriptableResourceComponent>().scriptableData = new ScriptableObject[] { sheet };
			int index = DsApi.GetDsPackIndex();

			DsApi.RegisterDsPackCallBack("DsPack", pack, null);
			Assert.True(DsApi.IsExistResidentDatasheet());
			Assert.NotEqual(index, DsApi.GetDsPackIndex());
			Assert.Same(record, BasicRecordSheet.Find("dsTestRecord"));
			Assert.Null(BasicRecordSheet.Find("dsOtherRecord"));

			DsApi.UnregisterDsPackCallBack("DsPack", pack, null);
			Assert.False(DsApi.IsExistResidentDatasheet());
			Assert.Null(BasicRecordSheet.Find("dsTestRecord"));
		}

		// A deck edit can be taken back: PopCardDeck restores the deck PushCardDeck saved, which
		// the deck fingerprint sent to the server shows, and a second pop changes nothing.
		[Fact]
		public void PushedDeckComesBackOnPopOnce()
		{
			DbManager db = DbManager.Instance;
			Ixrelin.Db.Api.PushCardDeck();
			ushort saved = db._mainCardDeck[3];
			string fingerprint = db.GetCardDeckMd5();

			db._mainCardDeck[3] = (ushort)(saved + 1);
			Assert.NotEqual(fingerprint, db.GetCardDeckMd5());
			Ixrelin.Db.Api.PopCardDeck();
			Assert.Equal(saved, db._mainCardDeck[3]);
			Assert.Equal(fingerprint, db.GetCardDeckMd5());

			db._mainCardDeck[3] = (ushort)(saved + 2);
			Ixrelin.Db.Api.PopCardDeck();
			Assert.Equal((ushort)(saved + 2), db._mainCardDeck[3]);
			db._mainCardDeck[3] = saved;
		}

		// The client save holds the battle in progress: what is written is read back, and a save
		// of another client version is not read at all.
		[Fact]
		public void ClientSaveReadsBackAndIgnoresOtherVersions()
		{
			DbManager db = DbManager.Instance;
			db._current_hp = 321;
			db._battleData.turnNum = 7;
			db._battleData.enemyHps[3] = 4500;
			byte[] save = db.SaveClientSaveData();

			db._current_hp = 1;
			db._battleData.turnNum = 0;
			db._battleData.enemyHps[3] = 0;
			db.LoadClientSaveData(save);
			Assert.Equal(321u, db._current_hp);
			Assert.Equal(7, db._battleData.turnNum);
			Assert.Equal(4500, db._battleData.enemyHps[3]);

			save[0] ^= 0xff;
			db._current_hp = 1;
			db.LoadClientSaveData(save);
			Assert.Equal(1u, db._current_hp);
		}

		// Fusing several materials at once previews the card with the experience of all of them:
		// here 30 and 50 of the 1000 it still needs for its next level.
		[Fact]
		public void FusionPreviewCountsEveryMaterialsExperience()
		{
			DbManager db = DbManager.Instance;
			DbManager.CardInfo[] cards = db._cardInfo, wareHouse = db._wareHouseCardInfo;
			ushort[] fusion = (ushort[])db._compCard.Clone();
			db._cardInfo = Enumerable.Range(0, 8).Select(i => new DbManager.CardInfo()).ToArray();
			db._wareHouseCardInfo = Enumerable.Range(0, 8).Select(i => new DbManager.CardInfo()).ToArray();
			try
			{
				using (Sheets.Load<ItemSheet12, ItemSheet12.ItemRecord>(
					Sheets.Record<ItemSheet12.ItemRecord>(("recordKey", "c9301"), ("valueSbyte6", (sbyte)3)),
					Sheets.Record<ItemSheet12.ItemRecord>(("recordKey", "c9302"), ("valueSbyte6", (sbyte)1), ("valueInt4", 30)),
					Sheets.Record<ItemSheet12.ItemRecord>(("recordKey", "c9303"), ("valueSbyte6", (sbyte)1), ("valueInt4", 50))))
				{
					db._cardInfo[0] = new DbManager.CardInfo { local_index = 0, card_name = "c9301", level = 5, experience_reserve = 1000 };
					db._cardInfo[1] = new DbManager.CardInfo { local_index = 1, card_name = "c9302", level = 1 };
					db._cardInfo[2] = new DbManager.CardInfo { local_index = 2, card_name = "c9303", level = 1 };

					DbManager.CardInfo preview = Ixrelin.Db.Api.SetCompCardList(0, new[] { 1, 2 });
					Assert.Equal(5, preview.level);
					Assert.Equal(1000 - 30 - 50, preview.experience_reserve);
				}
			}
			finally
			{
				db._cardInfo = cards;
				db._wareHouseCardInfo = wareHouse;
				fusion.CopyTo(db._compCard, 0);
			}
		}

		// A deck slot without a job card shows no character: its job and weapon are empty.
		[Fact]
		public void DeckSlotWithoutJobCardHasNoEquipment()
		{
			DbManager db = DbManager.Instance;
			ushort deck = db._mainCardDeck[5];
			DbManager.JobCardInfo job = db._jobCardInfo[deck];
			db._jobCardInfo[deck] = new DbManager.JobCardInfo();
			try
			{
				Assert.Equal(string.Empty, Ixrelin.Db.Api.GetEquipment(5, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB));
				Assert.Equal(string.Empty, Ixrelin.Db.Api.GetEquipment(5, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON));
			}
			finally
			{
				db._jobCardInfo[deck] = job;
			}
		}
	}
}
