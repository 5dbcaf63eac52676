using System.Linq;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Gui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	[Collection("DbManager statics")]
	public class DailyMissionTests
	{
		static T[] Widgets<T>(int count) where T : Component
		{
			return Enumerable.Range(0, count).Select(i => new GameObject("dm" + i).AddComponent<T>()).ToArray();
		}

		static string Text(string id) => new GuiText(id).GetDisplayText();

		// The daily mission panel (main menu and the mission window) shows today's mission from the
		// server save: its text by mission type, progress as a bar capped at full and a count capped
		// at the target, "cleared" once the target is reached; the bonus keys owned plus those about
		// to be given light that many key slots (five by default, the sprites before them blanked),
		// the new ones flashing; once cleared with no key to add, the rewards are dimmed and marked
		// as received.
		[Fact]
		public void DailyMissionPanelShowsProgressClearAndBonusKeys()
		{
			DbManager db = DbManager.Instance;
			(int, uint, uint, int, int, uint) saved = (db.dailyMissionType, db.dailyMissionTargetValue, db.dailyMissionCurrentValue, db.dailyMissionItem[0], db.dailyMissionItemCount[0], db.bonusRegionKey);
			using (Sheets.Load<BasicRecordSheet, BasicRecordSheet.BasicRecord>(
				Sheets.Record<BasicRecordSheet.BasicRecord>(("id", "dm_win"), ("intValue", 3), ("stringValue1", "Win battles"))))
			using (Sheets.Load<StringRecordSheet, StringRecordSheet.StringRecord>(
				Sheets.Record<StringRecordSheet.StringRecord>(("m8e3edd1170ca12879d77f09bfa48ae3c", "iBonusKey"), ("m326d572de3bbde2e6c3c9af42f2671c0", "Bonus key")),
				Sheets.Record<StringRecordSheet.StringRecord>(("m8e3edd1170ca12879d77f09bfa48ae3c", "iGill"), ("md97ad485c1a154cb07e71cdc9a475725", 2), ("md0b0bafbbf2463b466fd5af290213e32", "icon_gill"))))
			{
				db.dailyMissionType = 3;
				db.dailyMissionTargetValue = 5;
				db.dailyMissionCurrentValue = 3;
				db.dailyMissionItem[0] = 2;
				db.dailyMissionItemCount[0] = 500;
				db.bonusRegionKey = 2;
				UILabel[] l = Widgets<UILabel>(9);
				UILabel[] rewardLabels = Widgets<UILabel>(db.dailyMissionItem.Length);
				UISprite[] rewards = Widgets<UISprite>(db.dailyMissionItem.Length);
				UISprite[] keys = Widgets<UISprite>(7), flashes = Widgets<UISprite>(7);
				UISlider bar = new GameObject("bar").AddComponent<UISlider>();
				void Show(uint addKey) => GuiMainMenu.SetupDailyMission(l[0], l[1], l[2], l[3], bar, l[4], keys, flashes, l[5], null, null, l[6], addKey, l[7], rewards, rewardLabels, l[8]);

				Show(1);
				Assert.Equal(("Win battles", "3", "5", 0.6f, ""), (l[1].text, l[2].text, l[3].text, bar.value, l[4].text));
				Assert.Equal(Text("$dm_mission_rw"), l[7].text);
				Assert.Equal("3", l[5].text);
				Assert.Equal(new[] { "icon_claer", "icon_claer", "icon_sekiban_on", "icon_sekiban_on", "icon_sekiban_on", "icon_sekiban_off", "icon_sekiban_off" }, keys.Select(s => s.spriteName));
				Assert.Equal(new[] { true, true, true, true, false, true, true }, flashes.Select(s => s.spriteName == "icon_claer"));
				Assert.Equal(("icon_gill", 1f), (rewards[0].spriteName, rewards[0].alpha));

				db.dailyMissionCurrentValue = 7;
				Show(1);
				Assert.Equal(("5", "5", 1f, Text("$dm_misson_cls")), (l[2].text, l[3].text, bar.value, l[4].text));
				Assert.Equal(Text("$dm_clear_rw"), l[7].text);
				Assert.Equal((1f, ""), (rewardLabels[0].alpha, l[8].text));

				db.dailyMissionCurrentValue = 5;
				Show(0);
				Assert.Equal(("5", Text("$dm_misson_cls"), Text("$dm_mission_rw")), (l[2].text, l[4].text, l[7].text));
				Assert.Equal((0.5f, 0.5f, Text("$dm_mission_fn")), (rewards[0].alpha, rewardLabels[0].alpha, l[8].text));
			}
			(db.dailyMissionType, db.dailyMissionTargetValue, db.dailyMissionCurrentValue, db.dailyMissionItem[0], db.dailyMissionItemCount[0], db.bonusRegionKey) = saved;
		}
	}
}
