using System;
using System.Reflection;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using UnityEngine;
using Xunit;
using JOB_TYPE = Ixrelin.Db.Api.JOB_TYPE;
using CARD_ATTRIBUTE_TYPE = Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE;
using SortKind = GuiSortCardWindow.SortKind;

namespace Game.Tests.Menu
{
	[Collection("DbManager statics")]
	public class MenuRulesTests
	{
		// A card record as a data sheet gives it: job in the eighth and attribute in the ninth
		// byte column.
		static ItemSheet12.ItemRecord Card(JOB_TYPE job, CARD_ATTRIBUTE_TYPE attribute)
		{
			var record = new ItemSheet12.ItemRecord();
			const BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
			typeof(ItemSheet12.ItemRecord).GetField("valueSbyte8", field).SetValue(record, (sbyte)job);
			typeof(ItemSheet12.ItemRecord).GetField("valueSbyte9", field).SetValue(record, (sbyte)attribute);
			return record;
		}

		// Sorting by job puts the two late jobs after every other; sorting by attribute puts the
		// all-element cards and then the element-less ones after the six elements and support.
		[Fact]
		public void JobAndAttributeSortKeysPutTheSpecialValuesLast()
		{
			long Job(JOB_TYPE job) => GuiCardThumbnailList.ItemInfo.GetSortValue(SortKind.Job, Card(job, CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FIRE));
			long Attribute(CARD_ATTRIBUTE_TYPE a) => GuiCardThumbnailList.ItemInfo.GetSortValue(SortKind.Attribute, Card(JOB_TYPE.JOB_TYPE_FORCE, a));

			Assert.True(Job(JOB_TYPE.JOB_TYPE_FORCE) < Job(JOB_TYPE.JOB_TYPE_KNIGHT));
			Assert.True(Job(JOB_TYPE.JOB_TYPE_KNIGHT) < Job(JOB_TYPE.JOB_TYPE_MOTION));
			Assert.True(Job(JOB_TYPE.JOB_TYPE_WEST) < Job(JOB_TYPE.JOB_TYPE_EXPLOSION));
			Assert.True(Attribute(CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_SUPPORT) < Attribute(CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FULL));
			Assert.True(Attribute(CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FULL) < Attribute(CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_NONE));
			Assert.Equal(-1, GuiCardThumbnailList.ItemInfo.GetSortValue(SortKind.Job, null));
		}

		// The filter hides a card whose job or attribute is not among the chosen ones, and a locked
		// card unless the lock filter is chosen; unlocked cards pass the lock filter.
		[Fact]
		public void FilterHidesOtherJobsAttributesAndUnchosenLockedCards()
		{
			GuiCardThumbnailList list = new GameObject("CardList").AddComponent<GuiCardThumbnailList>();
			GuiCardThumbnailList.s_DeckStatusInfo.Set(-1, null);
			ItemSheet12.ItemRecord knightWater = Card(JOB_TYPE.JOB_TYPE_KNIGHT, CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_WATER);

			list.m_FilterJobList.Add(JOB_TYPE.JOB_TYPE_KNIGHT);
			Assert.False(list.IsFilterCard(null, knightWater));
			Assert.True(list.IsFilterCard(null, Card(JOB_TYPE.JOB_TYPE_FORCE, CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_WATER)));
			list.m_FilterAttrList.Add(CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FIRE);
			Assert.True(list.IsFilterCard(null, knightWater));

			var locked = new DbManager.CardInfo { favorite_flag = true };
			Assert.True(list.IsFilterCard(locked, null));
			Assert.False(list.IsFilterCard(new DbManager.CardInfo(), null));
			list.m_FilterOtherList.Add(GuiSortCardWindow.OtherFilterKind.Lock);
			Assert.False(list.IsFilterCard(locked, null));
		}

		// The login bonus board counts the days left of its 18-day term from the day it started,
		// across a year end too, and never below zero.
		[Fact]
		public void LoginBonusDaysLeftCountFromTheStartDay()
		{
			DbManager db = DbManager.Instance;
			ulong Seconds(int year, int month, int day) => (ulong)(new DateTime(year, month, day, 3, 0, 0, DateTimeKind.Utc) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			void Now(ulong seconds) { db._updateDecTime = seconds; db._realtimeSinceStartup = (ulong)DateTime.Now.Ticks; }

			db._loginBonusTime = Seconds(2021, 6, 10);
			Now(Seconds(2021, 6, 15));
			Assert.Equal(13, Ixrelin.Db.Api.GetLoginBonusReserveDay());
			Now(Seconds(2021, 7, 10));
			Assert.Equal(0, Ixrelin.Db.Api.GetLoginBonusReserveDay());

			db._loginBonusTime = Seconds(2020, 12, 30);
			Now(Seconds(2021, 1, 4));
			Assert.Equal(13, Ixrelin.Db.Api.GetLoginBonusReserveDay());
		}

		// The skill sheet list has a page for every four sheets up to the last visible one: one
		// visible sheet makes one page, and a visible fifth sheet makes a second page.
		[Fact]
		public void SkillSheetPagesReachTheLastVisibleSheet()
		{
			GuiSkillSheetList list = new GameObject("SkillSheetList").AddComponent<GuiSkillSheetList>();
			const BindingFlags member = BindingFlags.NonPublic | BindingFlags.Instance;
			int Pages(params bool[] visible)
			{
				var sheets = new System.Collections.Generic.List<DbManager.ElementSheet>();
				foreach (bool v in visible) sheets.Add(new DbManager.ElementSheet { visible = v });
				typeof(GuiSkillSheetList).GetField("m_ElementSheetList", member).SetValue(list, sheets);
				typeof(GuiSkillSheetList).GetMethod("_UpdateVisibleItemCount", member).Invoke(list, null);
				return (int)typeof(GuiSkillSheetList).GetProperty("_VisibleItemCount", member).GetValue(list);
			}

			Assert.Equal(1, Pages(true));
			Assert.Equal(2, Pages(true, false, true, false, true));
		}

		// The result screen counts colour stones down as well as up: from 10 to 4, halfway shows 7
		// with a change of -3, and the end shows 4 with a change of -6.
		[Fact]
		public void ResultStoneCountdownShowsTheLossAsNegative()
		{
			GuiStepResult result = new GameObject("StepResult").AddComponent<GuiStepResult>();
			const BindingFlags member = BindingFlags.NonPublic | BindingFlags.Instance;
			void Set(string name, object value) => typeof(GuiStepResult).GetField(name, member).SetValue(result, value);
			UILabel current = new GameObject("Stone").AddComponent<UILabel>();
			UILabel reward = new GameObject("Reward").AddComponent<UILabel>();
			Set("_startStones", new[] { 10 });
			Set("_endStones", new[] { 4 });
			Set("_endTimer", new[] { new Ixrelin.Common.PreciseTime(2f) });
			Set("_currentStoneLabels", new[] { current });
			Set("_rewardStoneLabels", new[] { reward });
			Set("_stoneExpList", Array.CreateInstance(typeof(GuiStepResult).GetField("_stoneExpList", member).FieldType.GetElementType(), 1));

			Set("_currentTimer", new[] { new Ixrelin.Common.PreciseTime(1f) });
			typeof(GuiStepResult).GetMethod("_updateStoneInfo", member).Invoke(result, null);
			Assert.Equal("7", current.text);
			Assert.Equal("-3", reward.text);

			Set("_currentTimer", new[] { new Ixrelin.Common.PreciseTime(2f) });
			typeof(GuiStepResult).GetMethod("_updateStoneInfo", member).Invoke(result, null);
			Assert.Equal("4", current.text);
			Assert.Equal("-6", reward.text);
		}
	}
}
