using System.Reflection;
using Ixrelin.Battle;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using UnityEngine;
using Xunit;

namespace Game.Tests.Battle
{
	public class BattleTurnTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		// A sheet record as the asset loader leaves it: serialized strings empty (never null), the
		// named serialized fields set.
		static T Record<T>(params (string field, object value)[] values) where T : new()
		{
			T record = new T();
			foreach (FieldInfo f in typeof(T).GetFields(Private))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
				if (f.FieldType == typeof(string) && f.GetValue(record) == null) f.SetValue(record, "");
				if (f.GetValue(record) is string[] strings) for (int i = 0; i < strings.Length; i++) strings[i] ??= "";
			}
			foreach ((string field, object value) in values) typeof(T).GetField(field, Private).SetValue(record, value);
			return record;
		}

		static S Sheet<S, R>(R record) where S : DatasheetBase
		{
			S sheet = ScriptableObject.CreateInstance<S>();
			typeof(S).GetField("dataLines").SetValue(sheet, new[] { record });
			sheet.Register();
			return sheet;
		}

		// A level-1 fire card ability (power 300, break power 100, level step 1.5) hits a water
		// enemy (HP from level 5000, BP from cost 200, defence 20) three times: each hit is
		// 300 x 1.5 x 2 (weakness) x 0.8 (defence) = 720, and its break damage 100 x 1.5 x 2 = 300
		// takes 300 x 0.5 (weakness rate) = 150 BP; BP clamps at 0 and the enemy breaks; on a broken
		// enemy the hit doubles again and defence no longer counts: 300 x 1.5 x 2 x 2 = 1800.
		[Fact]
		public void CardAbilityHitsWearDownEnemyHpAndBpUntilItBreaks()
		{
			int[] source = new int[95];
			source[0] = (int)BattleDamageSourceType.BAD_KIND_DAMAGE;
			source[1] = 300;	// power
			source[3] = 100;	// break power
			source[6] = 1;		// fire
			source[81] = 1;		// break damage wears down BP
			DatasheetBase[] sheets = {
				Sheet<ConfigSheet2, ConfigSheet2.Record>(Record<ConfigSheet2.Record>(("_id", "bt_enemy"), ("_level", 5000), ("_cost", 200), ("_tier", (byte)20), ("_param2", (sbyte)1))),
				Sheet<RecordSheet11, RecordSheet11.Record>(Record<RecordSheet11.Record>(("m2fdc5dfffb1b3d841ac3f8230f882c53", "bt_fire"), ("_intColumns", source))),
				Sheet<RecordSheet18, RecordSheet18.Record>(Record<RecordSheet18.Record>(("mea95f268a19fafbae355590c72e0af82", "bt_card"), ("m1ed26ba8a7567c4d412cddcb33a7c1b9", "bt_step"))),
				Sheet<ValueSheet, ValueSheet.ValueRecord>(Record<ValueSheet.ValueRecord>(("me88671433df880c421447702860b99c6", "bt_step"), ("m3f99b7defff5c53589b7140e79997ee6", 1.5f))),
			};
			try
			{
				GameObject playerObject = new GameObject("bt_player"), enemyObject = new GameObject("bt_enemy");
				playerObject.AddComponent<Character>();
				enemyObject.AddComponent<Character>();
				BattleActor player = new BattleActor("bt_player", playerObject, true, false, 3, string.Empty);
				BattleActor enemy = new BattleActor("bt_enemy", enemyObject, false, false, 3, "bt_enemy");
				enemy.Init("bt_enemy", 0, 0, -1);
				Assert.Equal((5000, 200), (enemy.HpMax, enemy.BpMax));

				// What UseAbility sets for the card before its motion, camera and sound (scene only).
				typeof(BattleActor).GetField("m_abilityId", Private).SetValue(player, "bt_card");
				typeof(BattleActor).GetProperty("m_abilityDamageCoef", Private).SetValue(player, BattleUtility.GetDamageCoef(RecordSheet18.Find("bt_card"), 1));

				(int hp, int bp, bool broken)[] expected = { (4280, 50, false), (3560, 0, true), (1760, 0, false) };
				foreach ((int hp, int bp, bool broken) in expected)
				{
					RecordSheet11.Record damageSource = RecordSheet11.Find("bt_fire");
					BattleDamage.DamageInfo info = null;
					BattleDamage.CalcDamage(ref info, player, enemy, damageSource, false, false, false);
					enemy.OnDamage(out bool dead, out bool isBreak, out bool _, info, damageSource);
					Assert.Equal((hp, bp, false, broken), (enemy.Hp, enemy.Bp, dead, isBreak));
				}
				Assert.True(enemy.IsBreak());
			}
			finally
			{
				foreach (DatasheetBase sheet in sheets) sheet.Unregister();
			}
		}

		// A level adjust row pairs each stat's percentage with its own base level: HP uses int and
		// short value 1 (here +100% and base 50), BP value 2, power value 3 (base 500). A level-50
		// enemy sits at HP's base, so half the percentage applies: HP 1000 x 1.5 = 1500.
		[Fact]
		public void EnemyHpIsAdjustedByTheHpBaseLevel()
		{
			DatasheetBase[] sheets = {
				Sheet<ConfigSheet2, ConfigSheet2.Record>(Record<ConfigSheet2.Record>(("_id", "bt_adjusted"), ("_level", 1000), ("_cost", 200), ("_label", "bt_adjust"))),
				Sheet<IntegerRecordSheet, IntegerRecordSheet.IntegerRecord>(Record<IntegerRecordSheet.IntegerRecord>(("m7c6486b8c3ec81137e79b92f87364c99", "bt_adjust"),
					("ma9f360f88af25a30fa1babde0e27e3ec", 100), ("m20493f5e45776ffeca80f6b9cb7000aa", (ushort)50), ("md970ed73bdbf1f555e28c09a3f676ae8", (ushort)500))),
			};
			int enemyLevel = BattleManager.Instance.EnemyLevel;
			try
			{
				BattleManager.Instance.EnemyLevel = 50;
				GameObject enemyObject = new GameObject("bt_adjusted");
				enemyObject.AddComponent<Character>();
				BattleActor enemy = new BattleActor("bt_adjusted", enemyObject, false, false, 3, "bt_adjusted");
				enemy.Init("bt_adjusted", 0, 0, -1);
				Assert.Equal((1500, 200), (enemy.HpMax, enemy.BpMax));
			}
			finally
			{
				BattleManager.Instance.EnemyLevel = enemyLevel;
				foreach (DatasheetBase sheet in sheets) sheet.Unregister();
			}
		}

		// A job deck of fire and water whose gauges sit 4 off balance (104 and 96): one player
		// action moves them by the smaller of the interval (7) and that 4, so both land on 100
		// instead of passing it to 97 and 103.
		[Fact]
		public void PlayerActionBringsGaugesToBalanceWithoutPassingIt()
		{
			const int slot = 7;
			DatasheetBase sheet = Sheet<RecordSheet9, RecordSheet9.Record>(Record<RecordSheet9.Record>(("id", "bt_gauge_job"), ("priority", (sbyte)1), ("flags", (sbyte)1)));
			DbManager.JobCardParameter param = ((DbManager.JobCardParameter[])typeof(DbManager).GetField("JobCardParameters", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))[slot];
			try
			{
				param._enable = true;
				param._job = "bt_gauge_job";
				GameObject playerObject = new GameObject("bt_gauge_player");
				playerObject.AddComponent<Character>();
				BattleActor player = new BattleActor("bt_gauge_player", playerObject, true, false, 3, string.Empty);
				typeof(BattleActor).GetField("m_deck", Private).SetValue(player, slot);
				BattleElementalGauge gauge = new BattleElementalGauge(player);
				gauge.Init(new[] { 104, 96, 100, 100, 100, 100, 100 });

				gauge.OnPlayerAction();
				Assert.Equal(new[] { 100, 100 }, gauge.GetOriginalValues()[..2]);
			}
			finally
			{
				DbManager.ClearJobCardParameters(slot);
				sheet.Unregister();
			}
		}

		// After a kill with no actions left, the back-input delay (0.2 s) runs out while the
		// attack motion still plays; the player must wait for the motion and then go to guard.
		[Fact]
		public void KillWaitGoesToGuardOnceTheMotionEndsAfterTheDelay()
		{
			GameObject playerObject = new GameObject("bt_kill_player");
			Character chara = playerObject.AddComponent<Character>();
			Animator animator = playerObject.AddComponent<Animator>();
			animator.runtimeAnimatorController = new RuntimeAnimatorController();
			typeof(Character).GetField("m_motionController", Private).SetValue(chara, new Ixrelin.Motion.MotionController("bt_kill_player", animator, (UnitSheet2.UnitRecord)null));
			BattleActor player = new BattleActor("bt_kill_player", playerObject, true, false, 3, string.Empty);
			FieldInfo subState = typeof(BattleActor).GetField("m_abilitySubState", Private);
			subState.SetValue(player, System.Enum.Parse(subState.FieldType, "KillWait"));
			typeof(BattleActor).GetField("m_breakWaitSec", Private).SetValue(player, 0.2f);
			MethodInfo update = typeof(BattleActor).GetMethod("UpdatePlayerAbility", Private);

			update.Invoke(player, new object[] { 0.3f });
			Assert.Equal("KillWait", subState.GetValue(player).ToString());

			animator.Play("None", 0);	// a zero-length clip: the motion has ended
			update.Invoke(player, new object[] { 0.1f });
			Assert.Equal("ToGuard", subState.GetValue(player).ToString());
		}

		// Rolling back to a party snapshot brings back the three random draw counters saved with
		// it (5, 6 and 7), as it does every other saved field.
		[Fact]
		public void SnapshotRestoreBringsBackTheRandomCounters()
		{
			DbManager db = DbManager.Instance;
			DbManager.MultiBattleData saved = db._multiBattleData;
			BattleManager manager = BattleManager.Instance;
			FieldInfo self = typeof(BattleManager).GetField("m_selfActor", Private), specs = typeof(BattleManager).GetField("_entryBattleCharaSpecList", Private);
			object specList = specs.GetValue(manager);
			try
			{
				db._multiBattleData = new DbManager.MultiBattleData();
				db._multiBattleData.playerActionType = new byte[] { 5, 6, 7 };
				GameObject playerObject = new GameObject("bt_snap_player");
				playerObject.AddComponent<Character>();
				self.SetValue(manager, new BattleActor("bt_snap_player", playerObject, true, false, 3, string.Empty));
				specs.SetValue(manager, new System.Collections.Generic.List<string>());

				manager.RestoreMultiData();
				Assert.Equal((5, 6, 7), (manager.RandCount, manager.DamageRandCount, manager.MovementRandCount));
			}
			finally
			{
				db._multiBattleData = saved;
				self.SetValue(manager, null);
				specs.SetValue(manager, specList);
			}
		}
	}
}
