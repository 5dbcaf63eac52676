// @file BattleUtility.cs
// @brief バトル用ユーティリティクラス
// @date 2014.07.08
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Ixrelin.Common;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Field;
using Ixrelin.App;
using static Ixrelin.App.Api;
using Ixrelin.Gui;
using Ixrelin.Sound;
using Ixrelin.Party;

namespace Ixrelin.Battle
{
	/// <summary>
	/// Stateless static helpers for battle code. Most results are built from resident tuning values
	/// (a key plus a default), data-sheet records and the shared battle data returned by
	/// Ixrelin.Db.Api.GetBattleData(). Several methods mutate that shared data, so callers in the
	/// same battle see each other's changes.
	/// </summary>
	public class BattleUtility
	{
		#region 難易度算出
		/// <summary>
		/// Compares the target's danger level with the deck's highest level and picks one of five
		/// bands. The gap is targetLv - maxLevel, and the band is the first threshold that is at
		/// least that gap. For example, with maxLevel 20 and targetLv 22 the gap is 2: it fails -7
		/// and -2, passes 3, and gives index 2 with the default thresholds.
		/// </summary>
		public static DiffLevel GetDiffLevel(string target, int deck, Ixrelin.App.Api.JobType specificJob)
		{
			// {超かんたん,かんたん,ふつー,むずかしい,ちょームズイ}
			int[] diffLevel = new int[] { Ixrelin.Field.Api.GetResidentInteger("diffLevel_IncrediblyEasyPlay", -7),
												Ixrelin.Field.Api.GetResidentInteger("diffLevel_EasyPlay", -2),
												Ixrelin.Field.Api.GetResidentInteger("diffLevel_DecentChallenge", 3),
												Ixrelin.Field.Api.GetResidentInteger("diffLevel_VeryTough", 8),
												Ixrelin.Field.Api.GetResidentInteger("diffLevel_IncrediblyTough", 13)};

			// プレイヤーのジョブのみ考慮する最高レベルを取得
			int maxLevel = Ixrelin.Db.Api.GetHighestDeckLevel(deck);

			// 指定のターゲットの危険度を取得
			int targetLv = Ixrelin.Field.Api.GetTargetDengerLevel(target, specificJob);

			// Fallback when the gap exceeds every threshold. For example, a gap of 20 with the
			// defaults passes none of them, so the result stays at the hardest band, index 4.
			int difficulty = diffLevel.Length - 1;
			for (int i = 0; i < diffLevel.Length; ++i)
			{
				// The thresholds are scanned in array order and the first match wins. The bands
				// only widen steadily if the resident values stay in ascending order, as the
				// defaults -7, -2, 3, 8, 13 are.
				if (targetLv - maxLevel <= diffLevel[i])
				{
					difficulty = i;
					break;
				}
			}

			// ステートプールのクリア情報を見て、クリアしていなかったら超かんたんを強制的に止める
			DbManager.StatePoolSaveData stateData = Ixrelin.Db.Api.GetStatePool(target);
			// A null state pool record leaves the band as computed. Only a record that exists and
			// is not cleared lifts the easiest band (index 0) to index 1, so an uncleared target
			// never reports the easiest level.
			if (stateData != null && !stateData.IsClear() &&
				difficulty <= 0)
			{
				difficulty = 1;
			}

			// The index 0 to 4 is cast straight to DiffLevel, so the enum's order must match the
			// threshold array's order.
			return (DiffLevel)difficulty;
		}
		#endregion

		#region ミッションカウント
		/// <summary>
		/// Mission counters live in the shared battle data's missionCount array, indexed by the
		/// enum value. A type at or beyond Num is ignored without any error. The count is added as
		/// given, so a negative count decreases the counter.
		/// </summary>
		public static void AddMissionCount(MissionCountType type, int count)
		{
			// Num acts as the element count of the counter array. The comparison keeps the index
			// below that bound before the array is touched.
			if (type < MissionCountType.Num)
			{
				DbManager.BattleData battleData = Ixrelin.Db.Api.GetBattleData();
				battleData.missionCount[(int)type] += count;
			}
		}

		/// <summary>
		/// Resets one counter to zero. Out-of-range types are skipped the same way as in
		/// AddMissionCount.
		/// </summary>
		public static void ClearMissionCount(MissionCountType type)
		{
			if (type < MissionCountType.Num)
			{
				DbManager.BattleData battleData = Ixrelin.Db.Api.GetBattleData();
				battleData.missionCount[(int)type] = 0;
			}
		}

		/// <summary>
		/// Reads a counter from the shared battle data. Returns 0 for out-of-range types, which
		/// callers cannot tell apart from a stored zero.
		/// </summary>
		public static int GetMissionCount(MissionCountType type)
		{
			if (type < MissionCountType.Num)
			{
				DbManager.BattleData battleData = Ixrelin.Db.Api.GetBattleData();
				return battleData.missionCount[(int)type];
			}
			// Reached only when the type is Num or beyond.
			return 0;
		}

		/// <summary>
		/// Has the same body as AddMissionCount; it adds to the same shared counter array with the
		/// same bound check.
		/// </summary>
		public static void AddDebugMissionCount(MissionCountType type, int add)
		{
			if (type < MissionCountType.Num)
			{
				DbManager.BattleData battleData = Ixrelin.Db.Api.GetBattleData();
				battleData.missionCount[(int)type] += add;
			}
		}
		#endregion

		#region バトルスコア
		/// <summary>
		/// The battle score is kept in three counter slots: the value, a random salt and a hash of
		/// both from the native plugin. Resetting writes all three together, so the hash check in
		/// AddBattleScore passes on the next call.
		/// </summary>
		public static void ClearBattleScore()
		{
			DbManager.BattleData battleData = Ixrelin.Db.Api.GetBattleData();
			battleData.missionCount[(int)MissionCountType.BattleScore] = 0;
			// The unsigned random value is stored through an int cast and may read as negative. It
			// is cast back to uint before hashing, which gives the same bits.
			battleData.missionCount[(int)MissionCountType.BattleScoreRand] = (int)Ixrelin.Common.Random.GetInstance().GetUnsignedInteger();
			// The hash is computed from the just-reset score of zero and the new salt.
			battleData.missionCount[(int)MissionCountType.BattleScoreHash] = (int)NativePlugin.getBattleScoreHash(battleData.missionCount[(int)MissionCountType.BattleScore], (uint)battleData.missionCount[(int)MissionCountType.BattleScoreRand]);
		}

		/// <summary>
		/// Adds to the battle score only when the stored hash still matches the score and salt. On
		/// success it clamps at zero and renews both salt and hash. For example, a score of 100
		/// plus -150 gives -50, which is stored as 0.
		/// </summary>
		public static void AddBattleScore(int score)
		{
			DbManager.BattleData battleData = Ixrelin.Db.Api.GetBattleData();
			// Recomputes the hash from the current score and salt so it can be compared with the
			// stored one.
			uint checkHash = NativePlugin.getBattleScoreHash(battleData.missionCount[(int)MissionCountType.BattleScore], (uint)battleData.missionCount[(int)MissionCountType.BattleScoreRand]);
			// On a mismatch nothing changes (score, salt and hash all keep their values) and the
			// added score is dropped without any report. Any direct write to the score slot that
			// skips the rehash therefore blocks all later additions until ClearBattleScore.
			if ((int)checkHash == battleData.missionCount[(int)MissionCountType.BattleScoreHash])
			{
				// Plain int addition of a signed delta.
				battleData.missionCount[(int)MissionCountType.BattleScore] += score;
				// Negative deltas may push the score below zero, so it is clamped to 0 before the
				// rehash.
				if (battleData.missionCount[(int)MissionCountType.BattleScore] < 0)
				{	// スコア調整
					battleData.missionCount[(int)MissionCountType.BattleScore] = 0;
				}
				// The salt is renewed on every successful add, so the stored hash changes even
				// when the score does not.
				battleData.missionCount[(int)MissionCountType.BattleScoreRand] = (int)Ixrelin.Common.Random.GetInstance().GetUnsignedInteger();
				// Rehashing must follow both the score and salt updates, or the next
				// AddBattleScore would see a mismatch.
				battleData.missionCount[(int)MissionCountType.BattleScoreHash] = (int)NativePlugin.getBattleScoreHash(battleData.missionCount[(int)MissionCountType.BattleScore], (uint)battleData.missionCount[(int)MissionCountType.BattleScoreRand]);
			}
		}
		#endregion

		/// <summary>
		/// ジョブで使用可能な属性配列を取得
		/// </summary>
		/// <returns>ジョブで使用可能な属性配列</returns>
		/// <param name="deck">デッキ番号</param>
		public static ElementAttributeType[] GetJobUseAttributeArray(int deck, bool ignoreRecovery = false)
		{
			// The capacity is the attribute count, so the list does not grow even when every
			// attribute plus Recovery is added.
			List<ElementAttributeType> jobUseAttributeList = new List<ElementAttributeType>((int)ElementAttributeType.Num);
			// With no job card in this deck slot the job-based attributes are skipped. The result
			// is then only Recovery, or empty when ignoreRecovery is true.
			DbManager.JobCardInfo jobCardInfo = Ixrelin.Db.Api.GetJobCardInfoSlot(deck);
			if (jobCardInfo != null)
			{
				// Looks up the job record for the deck's job equipment. If the record is not
				// found, no job attributes are added.
				RecordSheet9.Record btCareerSpec = RecordSheet9.Find(Ixrelin.Db.Api.GetEquipment(deck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB));
				if (btCareerSpec != null)
				{
					// Each array position is treated as an attribute index, and any nonzero cost
					// marks that attribute as usable. For example, costs {0, 3, 0, 1} add the
					// attributes with indexes 1 and 3, in that order.
					int[] costElement = Ixrelin.Db.Api.GetCostElement(deck, btCareerSpec);
					for (int i = 0; i < costElement.Length; ++i)
					{
						if (costElement[i] != 0)
						{
							jobUseAttributeList.Add((ElementAttributeType)i);
						}
					}
				}
			}
			// Recovery is always appended last unless the caller opts out, so it follows every
			// cost-based attribute.
			if (!ignoreRecovery)
			{
				jobUseAttributeList.Add(ElementAttributeType.Recovery);
			}
			// Returns a new array on each call.
			return jobUseAttributeList.ToArray();
		}

		/// <summary>
		/// ステータス効果がBuff(GroupType)かどうか
		/// </summary>
		/// <returns><c>true</c> Buffである。 <c>false</c> Buff以外である。</returns>
		/// <param name="groupType">グループタイプ</param>
		public static bool IsStatusEffectGroupBuff(BattleStatusEffect.GroupType groupType)
		{
			// アクション効果(直ダメ)はBuffに含めない。
			return ((((BattleStatusEffect.GroupType.BuffStart <= groupType) && (groupType <= BattleStatusEffect.GroupType.BuffEnd)) ||
					((BattleStatusEffect.GroupType.ForceBuffStart <= groupType) && (groupType <= BattleStatusEffect.GroupType.ForceBuffEnd))) && !IsStatusEffectGroupElementDrive(groupType) && !IsStatusEffectGroupAction(groupType));
		}

		/// <summary>
		/// ステータス効果がDebuff(GroupType)かどうか
		/// </summary>
		/// <returns><c>true</c> Debuffである。 <c>false</c> Debuff以外である。</returns>
		/// <param name="groupType">グループタイプ</param>
		public static bool IsStatusEffectGroupDebuff(BattleStatusEffect.GroupType groupType)
		{
			// アクション効果はDebuffに含めない。
			return (((BattleStatusEffect.GroupType.DebuffStart <= groupType) && (groupType <= BattleStatusEffect.GroupType.DebuffEnd)) && !IsStatusEffectGroupAction(groupType) && ((groupType != BattleStatusEffect.GroupType.GimmickMr0901) && (groupType != BattleStatusEffect.GroupType.GimmickMr0301)));
		}

		/// <summary>
		/// ステータス効果がForce(GroupType)かどうか
		/// </summary>
		/// <returns><c>true</c> Forceである。 <c>false</c> Force以外である。</returns>
		/// <param name="groupType">グループタイプ</param>
		public static bool IsStatusEffectGroupForce(BattleStatusEffect.GroupType groupType)
		{
			// An inclusive range check on enum order, so every GroupType between Force and
			// ForceEnd must belong to this category.
			return ((BattleStatusEffect.GroupType.Force <= groupType) && (groupType <= BattleStatusEffect.GroupType.ForceEnd));
		}

		/// <summary>
		/// ステータス効果がDeforce(GroupType)かどうか
		/// </summary>
		/// <returns><c>true</c> Deforceである。 <c>false</c> Deforce以外である。</returns>
		/// <param name="groupType">グループタイプ</param>
		public static bool IsStatusEffectGroupDeforce(BattleStatusEffect.GroupType groupType)
		{
			// Inclusive range from Deforce to DeforceEnd, which relies on those values being
			// contiguous in GroupType.
			return ((BattleStatusEffect.GroupType.Deforce <= groupType) && (groupType <= BattleStatusEffect.GroupType.DeforceEnd));
		}

		/// <summary>
		/// ステータス効果がエレメンタルゲージ上げる下げるかどうか
		/// </summary>
		/// <returns><c>true</c> エレメンタルである。 <c>false</c> エレメンタル以外である。</returns>
		/// <param name="groupType">グループタイプ</param>
		public static bool IsStatusEffectGroupElementalGauge(BattleStatusEffect.GroupType groupType)
		{
			// True when the group falls in either the Force range or the Deforce range.
			return (IsStatusEffectGroupForce(groupType) || IsStatusEffectGroupDeforce(groupType));
		}

		/// <summary>
		/// ステータス効果がForce(ProcType)かどうか
		/// </summary>
		/// <returns><c>true</c> Forceである。 <c>false</c> Force以外である。</returns>
		/// <param name="procType">プロックタイプ</param>
		public static bool IsStatusEffectProcForce(BattleStatusEffect.ProcType procType)
		{
			// Checks the ProcType enum, which is separate from GroupType; these range bounds
			// belong to ProcType.
			return ((BattleStatusEffect.ProcType.Force <= procType) && (procType <= BattleStatusEffect.ProcType.ForceEnd));
		}

		/// <summary>
		/// ステータス効果がDeforce(ProcType)かどうか
		/// </summary>
		/// <returns><c>true</c> Deforceである。 <c>false</c> Deforce以外である。</returns>
		/// <param name="procType">プロックタイプ</param>
		public static bool IsStatusEffectProcDeforce(BattleStatusEffect.ProcType procType)
		{
			// Inclusive ProcType range from Deforce to DeforceEnd.
			return ((BattleStatusEffect.ProcType.Deforce <= procType) && (procType <= BattleStatusEffect.ProcType.DeforceEnd));
		}

		/// <summary>
		/// ステータス効果がエレメンタルゲージ上げる下げるかどうか
		/// </summary>
		/// <returns><c>true</c> エレメンタルである。 <c>false</c> エレメンタル以外である。</returns>
		/// <param name="procType">プロックタイプ</param>
		public static bool IsStatusEffectProcElementalGauge(BattleStatusEffect.ProcType procType)
		{
			// The ProcType counterpart of IsStatusEffectGroupElementalGauge.
			return ((IsStatusEffectProcForce(procType) || IsStatusEffectProcDeforce(procType)));
		}

		/// <summary>
		/// ステータス効果がエレメントドライブ(GroupType)かどうか
		/// </summary>
		/// <returns><c>true</c> エレメントドライブである。 <c>false</c> エレメントドライブ以外である。</returns>
		/// <param name="groupType">グループタイプ</param>
		public static bool IsStatusEffectGroupElementDrive(BattleStatusEffect.GroupType groupType)
		{
			// Inclusive range check. IsStatusEffectGroupBuff rejects these groups even when they
			// sit inside a buff range, and AddStatusEffect handles them in their own branch.
			return ((BattleStatusEffect.GroupType.ElementDriveStart <= groupType) && (groupType <= BattleStatusEffect.GroupType.ElementDriveEnd));
		}

		/// <summary>
		/// ステータス効果がワンタイム(GroupType)かどうか
		/// </summary>
		/// <returns><c>true</c> ワンタイムである。 <c>false</c> ワンタイム以外である。</returns>
		/// <param name="groupType">グループタイプ</param>
		public static bool IsStatusEffectGroupOneTime(BattleStatusEffect.GroupType groupType)
		{
			// All three one-time groups also appear in IsStatusEffectGroupAction, so any group
			// that passes here is also an action group.
			return ((groupType == BattleStatusEffect.GroupType.OneTimeBrave) ||
					(groupType == BattleStatusEffect.GroupType.OneTimeSyncle) ||
					(BattleStatusEffect.GroupType.OneTimeElementDriveUp == groupType));
		}

		/// <summary>
		/// ステータス効果がアクション効果(GroupType)かどうか
		/// </summary>
		/// <returns><c>true</c> アクション効果である。 <c>false</c> アクション効果以外である。</returns>
		/// <param name="groupType">グループタイプ</param>
		public static bool IsStatusEffectGroupAction(BattleStatusEffect.GroupType groupType)
		{
			// Eight groups count as action effects, and both the buff and debuff checks reject
			// them. Because Provoke is among them, IsStatusEffectGroupDebuff is false for Provoke,
			// and AddStatusEffect tests Provoke explicitly.
			return ((groupType == BattleStatusEffect.GroupType.OneTimeBrave) ||
					(groupType == BattleStatusEffect.GroupType.OneTimeSyncle) ||
					(groupType == BattleStatusEffect.GroupType.OneTimeElementDriveUp) ||
					(groupType == BattleStatusEffect.GroupType.Provoke) ||
					(groupType == BattleStatusEffect.GroupType.MartialArts) ||
					(groupType == BattleStatusEffect.GroupType.MartialCombat) ||
					(groupType == BattleStatusEffect.GroupType.NormalAttackHitAll) ||
					(BattleStatusEffect.GroupType.Charge == groupType));
		}

		/// <summary>
		/// ステータス効果が属性耐性(ProcType)かどうか
		/// </summary>
		/// <returns><c>true</c> 属性耐性である。 <c>false</c> 属性耐性以外である。</returns>
		/// <param name="procType">プロックタイプ</param>
		public static bool IsStatusEffectProcReductionDamageAttribute(BattleStatusEffect.ProcType procType)
		{
			// Inclusive ProcType range running from ReductionDamageFire to ReductionDamageAll.
			return ((BattleStatusEffect.ProcType.ReductionDamageFire <= procType) && (procType <= BattleStatusEffect.ProcType.ReductionDamageAll));
		}
		
		/// <summary>
		/// ステータス効果が属性付与(GroupType)かどうか
		/// </summary>
		/// <returns><c>true</c> 属性付与である。 <c>false</c> 属性付与以外である。</returns>
		/// <param name="groupType">グループタイプ</param>
		public static bool IsStatusEffectGroupAttributeEnchant(BattleStatusEffect.GroupType groupType)
		{
			// Inclusive GroupType range from AttributeEnchantWhite to AttributeEnchantNone.
			return ((BattleStatusEffect.GroupType.AttributeEnchantWhite <= groupType) && (groupType <= BattleStatusEffect.GroupType.AttributeEnchantNone));
		}

		/// <summary>
		/// ステータス効果が属性付与(ProdType)かどうか
		/// </summary>
		/// <returns><c>true</c> 属性付与である。 <c>false</c> 属性付与以外である。</returns>
		/// <param name="procType">プロックタイプ</param>
		public static bool IsStatusEffectProcAttributeEnchant(BattleStatusEffect.ProcType procType)
		{
			// The ProcType counterpart of IsStatusEffectGroupAttributeEnchant, using the
			// ChangeAttribute range.
			return ((BattleStatusEffect.ProcType.ChangeAttributeWhite <= procType) && (procType <= BattleStatusEffect.ProcType.ChangeAttributeNone));
		}

		/// <summary>
		/// ステータス効果がパラメータ倍率(GroupType)かどうか
		/// </summary>
		/// <returns><c>true</c> パラメータ倍率である。 <c>false</c> パラメータ倍率以外である。</returns>
		/// <param name="groupType">グループタイプ</param>
		public static bool IsStatusEffectGroupParamScale(BattleStatusEffect.GroupType groupType)
		{
			// Covers the range MaxhpRatio through Avoid plus two one-time groups.
			// OneTimeElementDriveUp is not included even though it is one-time.
			return (((BattleStatusEffect.GroupType.MaxhpRatio <= groupType) && (groupType <= BattleStatusEffect.GroupType.Avoid)) ||
					(groupType == BattleStatusEffect.GroupType.OneTimeBrave) ||
					(groupType == BattleStatusEffect.GroupType.OneTimeSyncle));
		}

		/// <summary>
		/// ステートサウンドタイプ取得
		/// </summary>
		public static StateSound.StateSoundType GetStateSoundType(int index)
		{
			// Maps a sound index from data to a StateSoundType. Only 1 through 21 map to a sound;
			// 0, negatives and anything above 21 give None.
			StateSound.StateSoundType type;
			switch(index)
			{
				// Putting default first does not change matching; it only catches values that no
				// case lists.
				default:
				{
					type = StateSound.StateSoundType.None;
				}
				break;
				// Index 1 is the only normal-attack mapping.
				case 1:					// 通常攻撃
				{
					type = StateSound.StateSoundType.NormalAttack;
				}
				break;
				// Indexes 2 to 4 map in order to the three physical card-ability sounds, 0 to 2.
				case 2:					// カードアビリティ物理
				{
					type = StateSound.StateSoundType.CardAbilityPhy0;
				}
				break;
				case 3:					// カードアビリティ物理
				{
					type = StateSound.StateSoundType.CardAbilityPhy1;
				}
				break;
				case 4:					// カードアビリティ物理
				{
					type = StateSound.StateSoundType.CardAbilityPhy2;
				}
				break;
				// Indexes 5 to 7 map to magic sounds 0 to 2.
				case 5:					// カードアビリティ魔法
				{
					type = StateSound.StateSoundType.CardAbilityMagic0;
				}
				break;
				case 6:					// カードアビリティ魔法
				{
					type = StateSound.StateSoundType.CardAbilityMagic1;
				}
				break;
				case 7:					// カードアビリティ魔法
				{
					type = StateSound.StateSoundType.CardAbilityMagic2;
				}
				break;
				// Indexes 8 to 11 map to the four attribute sounds 0 to 3.
				case 8:					// カードアビリティ属性
				{
					type = StateSound.StateSoundType.CardAbilityAttribute0;
				}
				break;
				case 9:					// カードアビリティ属性
				{
					type = StateSound.StateSoundType.CardAbilityAttribute1;
				}
				break;
				case 10:					// カードアビリティ属性
				{
					type = StateSound.StateSoundType.CardAbilityAttribute2;
				}
				break;
				case 11:					// カードアビリティ属性
				{
					type = StateSound.StateSoundType.CardAbilityAttribute3;
				}
				break;
				// Indexes 12 and 13 map to the two support sounds.
				case 12:				// カードアビリティ補助
				{
					type = StateSound.StateSoundType.CardAbilitySupport0;
				}
				break;
				case 13:				// カードアビリティ補助
				{
					type = StateSound.StateSoundType.CardAbilitySupport1;
				}
				break;
				// Indexes 14 to 21 map to Ability0 to Ability7, so the ability number is the index
				// minus 14.
				case 14:					// ジョブアビリティ
				{
					type = StateSound.StateSoundType.Ability0;
				}
				break;
				case 15:					// ジョブアビリティ
				{
					type = StateSound.StateSoundType.Ability1;
				}
				break;
				case 16:					// ジョブアビリティ
				{
					type = StateSound.StateSoundType.Ability2;
				}
				break;
				case 17:					// ジョブアビリティ
				{
					type = StateSound.StateSoundType.Ability3;
				}
				break;
				case 18:					// ジョブアビリティ
				{
					type = StateSound.StateSoundType.Ability4;
				}
				break;
				case 19:					// ジョブアビリティ
				{
					type = StateSound.StateSoundType.Ability5;
				}
				break;
				case 20:					// ジョブアビリティ
				{
					type = StateSound.StateSoundType.Ability6;
				}
				break;
				case 21:					// ジョブアビリティ
				{
					type = StateSound.StateSoundType.Ability7;
				}
				break;
			}
			return type;
		}

		/// <summary>
		/// チャージターン数取得
		/// </summary>
		public static int GetChargeTurnNum(RecordSheet18.Record abilityElement, int lv)
		{
			// Stays 0 unless the record exists, its flag field is nonzero and lv is 1 to 12, so 0
			// means no charge wait.
			int chargeTurn = 0;
			// A null record or a zero flag skips the level lookup entirely.
			if ((abilityElement != null) && (abilityElement.GetVerifiedSbyteValue46() != 0))
			{
				// Each level reads its own resident value. The defaults fall from 8 turns at level
				// 1 to 2 turns from level 7 on; for example, lv 3 gives 6 by default.
				switch (lv)
				{
					case 1:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv1", 8);
						break;
					case 2:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv2", 7);
						break;
					case 3:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv3", 6);
						break;
					case 4:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv4", 5);
						break;
					case 5:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv5", 4);
						break;
					case 6:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv6", 3);
						break;
					case 7:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv7", 2);
						break;
					case 8:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv8", 2);
						break;
					case 9:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv9", 2);
						break;
					case 10:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv10", 2);
						break;
					case 11:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv11", 2);
						break;
					case 12:
						chargeTurn = Field.Api.GetResidentInteger("abilityChargeTurnLv12", 2);
						break;
				}
			}
			return chargeTurn;
		}

		/// <summary>
		/// ダメージ補正係数
		/// </summary>
		public static float GetDamageCoef(RecordSheet18.Record abilityElement, int lv)
		{
			// A coefficient of 1.0 is returned when the record is missing, its step record is not
			// found or lv is outside 1 to 12.
			float damageCoef = 1.0f;
			if (abilityElement != null)
			{
				// The step record is found through a text key held in the ability record.
				ValueSheet.ValueRecord abilityStep = ValueSheet.Find(abilityElement.GetVerifiedTextValue35());
				if (abilityStep != null)
				{
					// Levels 1 to 12 each read one of twelve getters on the step record in a fixed
					// order. For example, lv 5 returns its GetCritical value.
					switch (lv)
					{
						case 1:
							damageCoef = abilityStep.GetStrength();
							break;
						case 2:
							damageCoef = abilityStep.GetAgility();
							break;
						case 3:
							damageCoef = abilityStep.GetIntellect();
							break;
						case 4:
							damageCoef = abilityStep.GetStamina();
							break;
						case 5:
							damageCoef = abilityStep.GetCritical();
							break;
						case 6:
							damageCoef = abilityStep.GetHaste();
							break;
						case 7:
							damageCoef = abilityStep.GetMastery();
							break;
						case 8:
							damageCoef = abilityStep.GetArmor();
							break;
						case 9:
							damageCoef = abilityStep.GetDodge();
							break;
						case 10:
							damageCoef = abilityStep.GetParry();
							break;
						case 11:
							damageCoef = abilityStep.GetBlock();
							break;
						case 12:
							damageCoef = abilityStep.GetLeech();
							break;
					}
				}
			}
			return damageCoef;
		}

		/// <summary>
		/// Returns the first element whose field has bit 0 set, checking in the order Fire, Water,
		/// Wind, Soil, Holy, Dark. If Water and Dark are both set, the result is Water.
		/// </summary>
		public static ElementAttributeType GetElementAttributeType(ConfigSheet2.Record elemBattleCharaSpec)
		{
			// Only bit 0 counts here. Bit 1 of the same fields feeds the absorb mask in
			// GetAttributeBit. The record is used without a null check.
			if ((elemBattleCharaSpec.GetAttributeFire()&1) != 0)
			{
				return ElementAttributeType.Fire;
			}
			else if ((elemBattleCharaSpec.GetAttributeWater()&1) != 0)
			{
				return ElementAttributeType.Water;
			}
			else if ((elemBattleCharaSpec.GetAttributeWind()&1) != 0)
			{
				return ElementAttributeType.Wind;
			}
			else if ((elemBattleCharaSpec.GetAttributeSoil()&1) != 0)
			{
				return ElementAttributeType.Earth;
			}
			else if ((elemBattleCharaSpec.GetAttributeHoly()&1) != 0)
			{
				return ElementAttributeType.Light;
			}
			else if ((elemBattleCharaSpec.GetAttributeDark()&1) != 0)
			{
				return ElementAttributeType.Dark;
			}
			// Returned when no field has bit 0 set.
			return ElementAttributeType.None;
		}

		/// <summary>
		/// ビット取得
		/// </summary>
		public static void GetAttributeBit(ConfigSheet2.Record btCharaSpecElement, out ushort resistAttributeBit, out ushort absorbAttributeBit)
		{
			// Both masks start empty. Each field adds one weight (1, 2, 4, 8, 16, 32 for Fire
			// through Dark) to the resist mask for bit 0 and to the absorb mask for bit 1.
			resistAttributeBit = 0;
			absorbAttributeBit = 0;

			if ((btCharaSpecElement.GetAttributeFire() & 1) != 0)
			{
				// Each weight is added at most once per mask, so the sums are the same as OR-ing
				// the bits. For example, Fire = 1 and Water = 3 give resist 3 and absorb 2.
				resistAttributeBit = (ushort)((int)resistAttributeBit+1);
			}
			if ((btCharaSpecElement.GetAttributeFire() & 2) != 0)
			{
				absorbAttributeBit = (ushort)((int)absorbAttributeBit + 1);
			}
			if ((btCharaSpecElement.GetAttributeWater() & 1) != 0)
			{
				resistAttributeBit = (ushort)((int)resistAttributeBit + 2);
			}
			if ((btCharaSpecElement.GetAttributeWater() & 2) != 0)
			{
				absorbAttributeBit = (ushort)((int)absorbAttributeBit + 2);
			}
			if ((btCharaSpecElement.GetAttributeWind() & 1) != 0)
			{
				resistAttributeBit = (ushort)((int)resistAttributeBit + 4);
			}
			if ((btCharaSpecElement.GetAttributeWind() & 2) != 0)
			{
				absorbAttributeBit = (ushort)((int)absorbAttributeBit + 4);
			}
			if ((btCharaSpecElement.GetAttributeSoil() & 1) != 0)
			{
				resistAttributeBit = (ushort)((int)resistAttributeBit + 8);
			}
			if ((btCharaSpecElement.GetAttributeSoil() & 2) != 0)
			{
				absorbAttributeBit = (ushort)((int)absorbAttributeBit + 8);
			}
			if ((btCharaSpecElement.GetAttributeHoly() & 1) != 0)
			{
				resistAttributeBit = (ushort)((int)resistAttributeBit + 16);
			}
			if ((btCharaSpecElement.GetAttributeHoly() & 2) != 0)
			{
				absorbAttributeBit = (ushort)((int)absorbAttributeBit + 16);
			}
			if ((btCharaSpecElement.GetAttributeDark() & 1) != 0)
			{
				resistAttributeBit = (ushort)((int)resistAttributeBit + 32);
			}
			if ((btCharaSpecElement.GetAttributeDark() & 2) != 0)
			{
				absorbAttributeBit = (ushort)((int)absorbAttributeBit + 32);
			}
		}

		/// <summary>
		/// ジョブアビリティID取得
		/// </summary>
		public static string GetAbilityId(int index, ConfigSheet2.Record btCharaSpecElement)
		{
			// Maps the zero-based index to the one-based getters GetJobAbility1 to
			// GetJobAbility32. Any index outside 0 to 31 returns null without reading the record.
			string abilityId = null;
			switch(index)
			{
				// Index 0 reads the first ability column, and each later case reads the next
				// column.
				case 0:
				{
					abilityId = btCharaSpecElement.GetJobAbility1();
				}
				break;
				case 1:
				{
					abilityId = btCharaSpecElement.GetJobAbility2();
				}
				break;
				case 2:
				{
					abilityId = btCharaSpecElement.GetJobAbility3();
				}
				break;
				case 3:
				{
					abilityId = btCharaSpecElement.GetJobAbility4();
				}
				break;
				case 4:
				{
					abilityId = btCharaSpecElement.GetJobAbility5();
				}
				break;
				case 5:
				{
					abilityId = btCharaSpecElement.GetJobAbility6();
				}
				break;
				case 6:
				{
					abilityId = btCharaSpecElement.GetJobAbility7();
				}
				break;
				case 7:
				{
					abilityId = btCharaSpecElement.GetJobAbility8();
				}
				break;
				case 8:
				{
					abilityId = btCharaSpecElement.GetJobAbility9();
				}
				break;
				case 9:
				{
					abilityId = btCharaSpecElement.GetJobAbility10();
				}
				break;
				case 10:
				{
					abilityId = btCharaSpecElement.GetJobAbility11();
				}
				break;
				case 11:
				{
					abilityId = btCharaSpecElement.GetJobAbility12();
				}
				break;
				case 12:
				{
					abilityId = btCharaSpecElement.GetJobAbility13();
				}
				break;
				case 13:
				{
					abilityId = btCharaSpecElement.GetJobAbility14();
				}
				break;
				case 14:
				{
					abilityId = btCharaSpecElement.GetJobAbility15();
				}
				break;
				case 15:
				{
					abilityId = btCharaSpecElement.GetJobAbility16();
				}
				break;
				case 16:
				{
					abilityId = btCharaSpecElement.GetJobAbility17();
				}
				break;
				case 17:
				{
					abilityId = btCharaSpecElement.GetJobAbility18();
				}
				break;
				case 18:
				{
					abilityId = btCharaSpecElement.GetJobAbility19();
				}
				break;
				case 19:
				{
					abilityId = btCharaSpecElement.GetJobAbility20();
				}
				break;
				case 20:
				{
					abilityId = btCharaSpecElement.GetJobAbility21();
				}
				break;
				case 21:
				{
					abilityId = btCharaSpecElement.GetJobAbility22();
				}
				break;
				case 22:
				{
					abilityId = btCharaSpecElement.GetJobAbility23();
				}
				break;
				case 23:
				{
					abilityId = btCharaSpecElement.GetJobAbility24();
				}
				break;
				case 24:
				{
					abilityId = btCharaSpecElement.GetJobAbility25();
				}
				break;
				case 25:
				{
					abilityId = btCharaSpecElement.GetJobAbility26();
				}
				break;
				case 26:
				{
					abilityId = btCharaSpecElement.GetJobAbility27();
				}
				break;
				case 27:
				{
					abilityId = btCharaSpecElement.GetJobAbility28();
				}
				break;
				case 28:
				{
					abilityId = btCharaSpecElement.GetJobAbility29();
				}
				break;
				case 29:
				{
					abilityId = btCharaSpecElement.GetJobAbility30();
				}
				break;
				case 30:
				{
					abilityId = btCharaSpecElement.GetJobAbility31();
				}
				break;
				// The last valid index, 31, maps to the 32nd column.
				case 31:
				{
					abilityId = btCharaSpecElement.GetJobAbility32();
				}
				break;
			}
			return abilityId;
		}

		/// <summary>
		/// デバフ無効カウント取得
		/// </summary>
		public static int GetDebuffInvalidIndex(BattleStatusEffect.GroupType groupType)
		{
			// Maps each of 14 debuff groups to a slot 0 to 13. Every other group also returns 0,
			// the same slot as DebuffStart.
			int index = 0;
			switch (groupType)
			{
				// These slot numbers match the byte offsets that GetDebuffInvalidTurn reads for
				// the same groups, so both switches must change together.
				case BattleStatusEffect.GroupType.DebuffStart:
				{
					index = 0;
				}
				break;
				case BattleStatusEffect.GroupType.Stun:
				{
					index = 1;
				}
				break;
				case BattleStatusEffect.GroupType.Debarrier:
				{
					index = 2;
				}
				break;
				case BattleStatusEffect.GroupType.Debrave:
				{
					index = 3;
				}
				break;
				case BattleStatusEffect.GroupType.Slow:
				{
					index = 4;
				}
				break;
				case BattleStatusEffect.GroupType.Desyncle:
				{
					index = 5;
				}
				break;
				case BattleStatusEffect.GroupType.Desence:
				{
					index = 6;
				}
				break;
				case BattleStatusEffect.GroupType.Deshield:
				{
					index = 7;
				}
				break;
				case BattleStatusEffect.GroupType.Declit:
				{
					index = 8;
				}
				break;
				case BattleStatusEffect.GroupType.Weak:
				{
					index = 9;
				}
				break;
				case BattleStatusEffect.GroupType.BreakDefenseDown:
				{
					index = 10;
				}
				break;
				case BattleStatusEffect.GroupType.CriticalDefenseDown:
				{
					index = 11;
				}
				break;
				// Provoke has a slot even though IsStatusEffectGroupDebuff excludes it.
				case BattleStatusEffect.GroupType.Provoke:
				{
					index = 12;
				}
				break;
				case BattleStatusEffect.GroupType.Sleep:
				{
					index = 13;
				}
				break;
			}
			return index;
		}

		/// <summary>
		/// デバフ無効ターン取得, 敵アビリティデバフ無効カウントによってターン加算
		/// </summary>
		public static int GetDebuffInvalidTurn(BattleStatusEffect.GroupType groupType, ConfigSheet2.Record btCharaSpecElement, int invalidCount)
		{
			// The turn is the group's base invalid turn from the record plus invalidCount times a
			// per-group byte. For example, a Stun base of 2 with byte 1 equal to 3 and
			// invalidCount 2 gives 2 + 2 * 3 = 8.
			int turn = 0;
			switch (groupType)
			{
				// Each case reads the byte at the same offset that GetDebuffInvalidIndex gives for
				// that group.
				case BattleStatusEffect.GroupType.DebuffStart:
				{
					turn = btCharaSpecElement.GetDebuffInvalidTurn();
					// An invalidCount of 0 leaves only the base turn.
					turn += invalidCount * btCharaSpecElement.GetByteAt(0);
				}
				break;
				case BattleStatusEffect.GroupType.Stun:
				{
					turn = btCharaSpecElement.GetStunInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(1);
				}
				break;
				case BattleStatusEffect.GroupType.Debarrier:
				{
					turn = btCharaSpecElement.GetDebarrierInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(2);
				}
				break;
				case BattleStatusEffect.GroupType.Debrave:
				{
					turn = btCharaSpecElement.GetDebraveInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(3);
				}
				break;
				case BattleStatusEffect.GroupType.Slow:
				{
					turn = btCharaSpecElement.GetSlowInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(4);
				}
				break;
				case BattleStatusEffect.GroupType.Desyncle:
				{
					turn = btCharaSpecElement.GetDesyncleInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(5);
				}
				break;
				case BattleStatusEffect.GroupType.Desence:
				{
					turn = btCharaSpecElement.GetDesenceInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(6);
				}
				break;
				case BattleStatusEffect.GroupType.Deshield:
				{
					turn = btCharaSpecElement.GetDeshieldInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(7);
				}
				break;
				case BattleStatusEffect.GroupType.Declit:
				{
					turn = btCharaSpecElement.GetDeclitInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(8);
				}
				break;
				case BattleStatusEffect.GroupType.Weak:
				{
					turn = btCharaSpecElement.GetWeakInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(9);
				}
				break;
				case BattleStatusEffect.GroupType.BreakDefenseDown:
				{
					turn = btCharaSpecElement.GetBreakDefenseDownInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(10);
				}
				break;
				case BattleStatusEffect.GroupType.CriticalDefenseDown:
				{
					turn = btCharaSpecElement.GetCriticalDefenseDownInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(11);
				}
				break;
				case BattleStatusEffect.GroupType.Provoke:
				{
					turn = btCharaSpecElement.GetProvokeInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(12);
				}
				break;
				case BattleStatusEffect.GroupType.Sleep:
				{
					turn = btCharaSpecElement.GetSleepInvalidTurn();
					turn += invalidCount * btCharaSpecElement.GetByteAt(13);
				}
				break;
			}
			// Groups with no case return 0 without reading the record.
			return turn;
		}

		/// <summary>
		/// モーション名取得
		/// </summary>
		public static string GetMotionName(int index, RecordSheet18.Record abilityElement)
		{
			// Index 0 to 3 selects one of four text columns in order. Any other index returns
			// null.
			string motName = null;
			switch(index)
			{
				case 0:
				{
					motName = abilityElement.GetVerifiedTextValue16();
				}
				break;
				case 1:
				{
					motName = abilityElement.GetVerifiedTextValue17();
				}
				break;
				case 2:
				{
					motName = abilityElement.GetVerifiedTextValue18();
				}
				break;
				case 3:
				{
					motName = abilityElement.GetVerifiedTextValue19();
				}
				break;
			}
			return motName;
		}

		/// <summary>
		/// All three rates start at 1.0 and stay there when the record has no label or no matching
		/// adjust record. Each rate then adds a percentage scaled by how far the enemy level sits
		/// along a curve that is piecewise linear.
		/// </summary>
		public static void GetLvAdjusts(ConfigSheet2.Record btCharaSpecElem, out float hpAdjustRate, out float bpAdjustRate, out float powerAdjustRate)
		{
			hpAdjustRate = 1.0f;
			powerAdjustRate = 1.0f;
			bpAdjustRate = 1.0f;

			// The enemy level comes from the BattleManager singleton, so that instance must exist
			// when this runs.
			int enemyLevel = BattleManager.Instance.EnemyLevel;
			string lvAdjustName = btCharaSpecElem.GetLabel();

			if(!String.IsNullOrEmpty(lvAdjustName))
			{
				IntegerRecordSheet.IntegerRecord btLVAdjust = IntegerRecordSheet.Find(lvAdjustName);
				if (btLVAdjust != null)
				{
					// When the enemy level equals the base level, neither branch runs and the rate
					// stays 0.5.
					float rate = 0.5f;
					// lvMax is the level that maps to 1.0. Levels above it give rates above 1.0.
					int lvMax = Field.Api.GetResidentInteger("lvAdjustLvMax", 1000);
					int lvBase = btLVAdjust.GetShortValue1();
					// A base of zero switches to a single straight line from level 0 to lvMax. For
					// example, level 250 with lvMax 1000 gives 0.25.
					if (lvBase == 0)
					{
						rate = (float)enemyLevel/(float)lvMax;
					}
					else
					{
						if (enemyLevel < lvBase)
						{
							// Below the base the rate runs from 0 to 0.5. For example, base 50 and
							// level 25 give 0.25.
							rate = (0.5f * enemyLevel) / lvBase;
						}
						else if (enemyLevel > lvBase)
						{
							// Above the base the rate runs from 0.5 toward 1.0 at lvMax. For
							// example, base 50, level 525 and lvMax 1000 give 0.5 + 0.5 * 475 /
							// 950 = 0.75.
							rate = (0.5f * (enemyLevel - lvBase)) / (lvMax - lvBase) + 0.5f;
						}
					}
					// The int value is a percentage at full rate. For example, 40 at rate 0.25
					// adds 0.1, giving 1.1.
					hpAdjustRate += (btLVAdjust.GetIntValue1() * rate) / 100.0f;

					// Power repeats the same curve with the third short and int values.
					float powerRate = 0.5f;
					lvBase = btLVAdjust.GetShortValue3();
					if (lvBase == 0)
					{
						powerRate = (float)enemyLevel/(float)lvMax;
					}
					else
					{
						if (enemyLevel < lvBase)
						{
							powerRate = (0.5f * enemyLevel) / lvBase;
						}
						else if (enemyLevel > lvBase)
						{
							powerRate = (0.5f * (enemyLevel - lvBase)) / (lvMax - lvBase) + 0.5f;
						}
					}
					// Same percentage scaling as HP, using the third int value.
					powerAdjustRate += (btLVAdjust.GetIntValue3() * powerRate) / 100.0f;

					float bpRate = 0.5f;
					// HP and power use short values 1 and 3, and BP takes its base level from
					// short value 2.
					lvBase = btLVAdjust.GetShortValue2();
					if (lvBase == 0)
					{
						bpRate = (float)enemyLevel/(float)lvMax;
					}
					else
					{
						if (enemyLevel < lvBase)
						{
							bpRate = (0.5f * enemyLevel) / lvBase;
						}
						else if (enemyLevel > lvBase)
						{
							bpRate = (0.5f * (enemyLevel - lvBase)) / (lvMax - lvBase) + 0.5f;
						}
					}
					// BP's percentage comes from the second int value.
					bpAdjustRate += (btLVAdjust.GetIntValue2() * bpRate) / 100.0f;
				}
			}
		}

		/// <summary>
		/// ステータス効果付与
		/// </summary>
		public static void AddStatusEffect(out Gui.Constants.PopupStatusKind popupKind, out Gui.Constants.PopupStatusEffect popupEffect, out string popupValue, BattleActor owner, BattleActor target, int index, int turn, BattleStatusEffect.StateType state)
		{
			// The popup outputs start as Full, None and empty, and the caller gets them back
			// unchanged when nothing is applied. A zero index or turn does nothing, and so does a
			// group that is not a buff, debuff, Provoke or element drive.
			popupKind = Gui.Constants.PopupStatusKind.Full;
			popupEffect = Gui.Constants.PopupStatusEffect.None;
			popupValue = string.Empty;
			if((index != 0) &&
				(turn != 0))
			{
				// The status effect record is found by the decimal text of index.
				UnitSheet.UnitRecord statusEffect = UnitSheet.Find(index.ToString());
				// The record's strength field holds the effect's GroupType, and that group picks
				// the branch below.
				BattleStatusEffect.GroupType groupType = (BattleStatusEffect.GroupType)statusEffect.GetStrength();
				if (IsStatusEffectGroupBuff(groupType))
				{
					// Either a card skill or an enemy skill of 5201 forces the Strong state for
					// buffs.
					if (owner.IsUseCardAbilitySkill(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5201) ||
						owner.IsUseEnemyAbilitySkill(EnemyAbilitySkillType.Id5201))
					{
						state = BattleStatusEffect.StateType.Strong;
					}
					// Card and enemy counts for 5202 are summed. Each skill adds abilitySkill10
					// turns (default 1), so two skills extend a 3-turn buff to 5.
					int abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5202);
					abilitySkillNum += owner.GetUseEnemyAbilitySkillNum(EnemyAbilitySkillType.Id5202);
					if (abilitySkillNum > 0)
					{
						turn += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill10", 1)*abilitySkillNum);
					}
					// Popup text and the Buff effect are set only when the target accepts the
					// effect. A refused buff leaves the popup at None.
					if(target.AddStatusEffect(statusEffect, turn, state, 0, true, true))
					{
						popupValue = statusEffect.GetCategory();
						popupEffect = Gui.Constants.PopupStatusEffect.Buff;
					}
				}
				else if((IsStatusEffectGroupDebuff(groupType)) || (groupType == BattleStatusEffect.GroupType.Provoke))
				{
					// Provoke keeps resist at 0, so the roll below always passes for it.
					int resist = 0;
					if (groupType != BattleStatusEffect.GroupType.Provoke)
					{
						// The base resistance is the target's DebuffResist proc value. Players
						// then add a per-debuff auto ability.
						resist = target.GetStatusEffectValue(BattleStatusEffect.ProcType.DebuffResist);
						if(target.IsPlayer())
						{
							// The auto ability id is offset by the group's distance from
							// DebuffStart, so each debuff group reads its own resist ability.
							int offset = ((int)groupType-(int)BattleStatusEffect.GroupType.DebuffStart);
							int add;
							if (target.GetAutoAbilityParam((Ixrelin.Db.DbManager.AutoAbilityType)(350+offset), out add))
							{
								resist += add;
							}
						}
					}

					// The roll is 0 to 99 and the effect proceeds when resist is not above it. For
					// example, resist 30 lets rolls 30 to 99 through, a 70% chance. A resist of
					// 100 or more always gives Guard.
					if(resist <= (Api.GetRandomUnsignedInteger()%100))
					{
						// Strong is forced by skill 5251 from the card or enemy side.
						if (owner.IsUseCardAbilitySkill(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5251) ||
							owner.IsUseEnemyAbilitySkill(EnemyAbilitySkillType.Id5251))
						{
							state = BattleStatusEffect.StateType.Strong;
						}
						{
							// Skill 5252 extends the debuff by abilitySkill11 turns per skill.
							// This happens before the halving roll, so the added turns can also be
							// halved.
							int abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5252);
							abilitySkillNum += owner.GetUseEnemyAbilitySkillNum(EnemyAbilitySkillType.Id5252);
							if (abilitySkillNum > 0)
							{
								turn += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill11", 1) * abilitySkillNum);
							}
						}

						// A second, independent roll decides whether the target halves the
						// duration.
						uint rand = Api.GetRandomUnsignedInteger()%100;
						// The chance of halving is debuffTurnResistProb percent, 50 by default.
						int halfProb = Ixrelin.Field.Api.GetResidentInteger("debuffTurnResistProb", 50);

						{
							int abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5253);
							abilitySkillNum += owner.GetUseEnemyAbilitySkillNum(EnemyAbilitySkillType.Id5253);
							if (abilitySkillNum > 0)
							{
								// Each 5253 skill lowers the halving chance by abilitySkill17. A
								// value at or below zero means no roll halves the turn.
								halfProb -= (Ixrelin.Field.Api.GetResidentInteger("abilitySkill17", 1)*abilitySkillNum);
							}
						}

						Gui.Constants.PopupStatusKind kind = Gui.Constants.PopupStatusKind.Full;
						// The uint roll and int chance are compared as long values, so a negative
						// chance never matches.
						if(rand < halfProb)
						{
							// The right shift halves the turn and rounds down: 5 becomes 2, and 1
							// becomes 0.
							turn >>= 1;
							// The Resist popup kind records that the duration was halved.
							kind = Gui.Constants.PopupStatusKind.Resist;
						}

						popupValue = statusEffect.GetCategory();
						int targetIndex = 0;
						// Provoke passes the owner's actor index to the target. Every other debuff
						// passes 0.
						if(groupType == BattleStatusEffect.GroupType.Provoke)
						{
							targetIndex = owner.GetActorIndex();
						}
						// The popup kind is committed only after the target accepts. A refusal
						// shows Guard even after a successful roll.
						if(target.AddStatusEffect(statusEffect, turn, state, targetIndex, true, true))
						{
							popupKind = kind;
						}
						else
						{
							popupKind = Gui.Constants.PopupStatusKind.Guard;
						}
					}
					else
					{
						// A failed resist roll still names the effect in the popup, shown as
						// Guard.
						popupValue = statusEffect.GetCategory();
						popupKind = Gui.Constants.PopupStatusKind.Guard;
					}
					// Debuff is the popup effect whenever this branch runs, whether the effect was
					// applied, halved or guarded.
					popupEffect = Gui.Constants.PopupStatusEffect.Debuff;
				}
				else if(IsStatusEffectGroupElementDrive(groupType))
				{
					// The element drive branch passes a second value next to the duration.
					int oneTurn = 0;
					if (IsStatusEffectGroupElementDrive(groupType))
					{
						// The doubled turn is passed in the fourth argument slot. For example,
						// turn 3 passes 6.
						oneTurn = (turn << 1);
					}

					// As with buffs, the popup is filled only when the target accepts.
					if(target.AddStatusEffect(statusEffect, turn, state, oneTurn, true, true))
					{
						popupValue = statusEffect.GetCategory();
						popupEffect = Gui.Constants.PopupStatusEffect.Buff;
					}
				}
			}
		}

		/// <summary>
		/// BGM名を取得する
		/// </summary>
		public static string GetBgmName(int deck, uint randValue)
		{
			// Chooses battle music from the deck's job record (found through GetEquipment2). A
			// missing record gives an empty name.
			string bgmName;
			RecordSheet9.Record btCareerSpec = RecordSheet9.Find(Ixrelin.Db.Api.GetEquipment2(deck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB));
			if (btCareerSpec != null)
			{
				// A job with its own alternate name uses it. When a title is also set, the two
				// alternate at random.
				if (!String.IsNullOrEmpty(btCareerSpec.GetAltName()))
				{
					if (!String.IsNullOrEmpty(btCareerSpec.GetTitle()))
					{
						// An even randValue picks the alternate name and an odd one picks the
						// title. Only the lowest bit matters.
						if ((randValue&0x00000001) != 1)
						{
							bgmName = btCareerSpec.GetAltName();
						}
						else
						{
							bgmName = btCareerSpec.GetTitle();
						}
					}
					else
					{
						bgmName = btCareerSpec.GetAltName();
					}
				}
				else
				{
					// Without job-specific music, the job group picks a resident BGM key.
					switch ((Ixrelin.Db.Api.JOB_TYPE)btCareerSpec.GetGroup())
					{
						case Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_FORCE:
						// Any group not listed falls through to the Force music, as does Force
						// itself.
						default:
							{
								// The resident string defaults to empty, so a missing key yields
								// an empty name.
								bgmName = Field.Api.GetResidentString("bgmBattleForce", string.Empty);
							}
							break;
						case Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT:
							{
								bgmName = Field.Api.GetResidentString("bgmBattleIntellect", string.Empty);
							}
							break;
						case Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE:
							{
								bgmName = Field.Api.GetResidentString("bgmBattleTechnique", string.Empty);
							}
							break;
						case Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL:
							{
								bgmName = Field.Api.GetResidentString("bgmBattleMartial", string.Empty);
							}
							break;
					}
				}
			}
			else
			{
				bgmName = string.Empty;
			}
			return bgmName;
		}

		/// <summary>
		/// リザルトBGM名を取得する
		/// </summary>
		public static string GetResultBgmNamePure(int deck)
		{
			// Only the job record's subtitle is used. An empty name means there is no job-specific
			// result music, with no fallback.
			string bgmName = string.Empty;
			RecordSheet9.Record btCareerSpec = RecordSheet9.Find(Ixrelin.Db.Api.GetEquipment2(deck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB));
			if (btCareerSpec != null)
			{
				if (!String.IsNullOrEmpty(btCareerSpec.GetSubtitle()))
				{
					bgmName = btCareerSpec.GetSubtitle();
				}
			}
			return bgmName;
		}

		public static string GetResultBgmName(int deck)
		{
			// Tries the job-specific result music first.
			string bgmName = GetResultBgmNamePure(deck);
			if (string.IsNullOrEmpty(bgmName))
			{
				// Falls back to the shared resident result BGM, which is itself empty when the key
				// is missing.
				bgmName = Field.Api.GetResidentString("bgmBattleResult", string.Empty);
			}
			return bgmName;
		}

		/// <summary>
		/// スレイヤー系アビリティスキル取得
		/// </summary>
		public static int GetAbilitySkillEnemySlayer(BattleActor owner, BattleActor target)
		{
			// Slayer bonuses apply only against enemies. A non-enemy target, or an enemy without a
			// character spec, gives 0.
			if (!target.IsEnemy())
			{
				return 0;
			}

			ConfigSheet2.Record btCharaSpecElem = target.GetBattleCharaSpecElem();
			if(btCharaSpecElem == null)
			{
				return 0;
			}

			int abilitySkillSum = 0;
			// An enemy has two type slots, and each one is scored on its own. A type that appears
			// in both slots is counted twice.
			EnemyType[] enemyTypeArray = new EnemyType[]
			{
				(EnemyType)btCharaSpecElem.GetEnemyType0(),
				(EnemyType)btCharaSpecElem.GetEnemyType1()
			};

			int abilitySkillNum;
			// Only the owner's card skills are counted here; enemy-side skills are not.
			foreach (EnemyType enemyType in enemyTypeArray)
			{
				// Undefined slots add nothing. So do types with no branch below.
				if (enemyType == EnemyType.Undefined)
				{
					continue;
				}
				// Each enemy type has three tiers of skills with default weights 50, 100 and 150
				// per skill held. For example, a Demon and Machine target with one 5810 and one
				// 5821 gives 50 + 150 = 200.
				if (enemyType == EnemyType.AttendantAttack)
				{
					// 眷族・攻撃スレイヤー
					{
						abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5801);
						// Each weight is multiplied by the number of that skill the owner uses, so
						// stacking the same skill scales linearly.
						abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5801", 50) * abilitySkillNum);
					}

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5802);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5802", 100) * abilitySkillNum);

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5803);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5803", 150) * abilitySkillNum);
				}
				else if (enemyType == EnemyType.AttendantSupport)
				{
					// 眷族・補助スレイヤー
					{
						abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5804);
						abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5804", 50) * abilitySkillNum);
					}

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5805);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5805", 100) * abilitySkillNum);

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5806);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5806", 150) * abilitySkillNum);
				}
				else if (enemyType == EnemyType.AttendantAlmighty)
				{
					// 眷族・万能スレイヤー
					{
						abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5807);
						abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5807", 50) * abilitySkillNum);
					}

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5808);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5808", 100) * abilitySkillNum);

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5809);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5809", 150) * abilitySkillNum);
				}
				else if (enemyType == EnemyType.Demon)
				{
					// 悪魔スレイヤー
					{
						abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5810);
						abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5810", 50) * abilitySkillNum);
					}

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5811);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5811", 100) * abilitySkillNum);

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5812);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5812", 150) * abilitySkillNum);
				}
				else if (enemyType == EnemyType.God)
				{
					// 神スレイヤー
					{
						abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5813);
						abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5813", 50) * abilitySkillNum);
					}

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5814);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5814", 100) * abilitySkillNum);

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5815);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5815", 150) * abilitySkillNum);
				}
				else if (enemyType == EnemyType.Cryptid)
				{
					// 未確認生物スレイヤー
					{
						abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5816);
						abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5816", 50) * abilitySkillNum);
					}

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5817);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5817", 100) * abilitySkillNum);

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5818);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5818", 150) * abilitySkillNum);
				}
				else if (enemyType == EnemyType.Machine)
				{
					// 機械スレイヤー
					{
						abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5819);
						abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5819", 50) * abilitySkillNum);
					}

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5820);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5820", 100) * abilitySkillNum);

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5821);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5821", 150) * abilitySkillNum);
				}
				else if (enemyType == EnemyType.PadGod)
				{
					// 課題神スレイヤー
					{
						abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5822);
						abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5822", 50) * abilitySkillNum);
					}

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5823);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5823", 100) * abilitySkillNum);

					abilitySkillNum = owner.GetUseCardAbilitySkillNum(Ixrelin.Db.DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5824);
					abilitySkillSum += (Ixrelin.Field.Api.GetResidentInteger("abilitySkill5824", 150) * abilitySkillNum);
				}
			}
			// The sum is a raw total of the weighted values. Any cap or percentage use is left to
			// the caller.
			return abilitySkillSum;
		}

		/// <summary>
		/// 敵自動アビリティ耐性取得
		/// </summary>
		public static int GetAutoAbilityEnemyResist(BattleActor owner, BattleActor target)
		{
			// The roles are reversed compared with the slayer method: the owner must be the enemy,
			// and the resistance comes from the target's auto abilities.
			if (!owner.IsEnemy())
			{
				return 0;
			}

			ConfigSheet2.Record btCharaSpecElem = owner.GetBattleCharaSpecElem();
			if (btCharaSpecElem == null)
			{
				return 0;
			}

			// Like the slayer sum, both type slots are checked, so a repeated type is added twice.
			int autoAbilityResistSum = 0;
			EnemyType[] enemyTypeArray = new EnemyType[]
			{
				(EnemyType)btCharaSpecElem.GetEnemyType0(),
				(EnemyType)btCharaSpecElem.GetEnemyType1()
			};

			int autoAbilityResist;
			foreach (EnemyType enemyType in enemyTypeArray)
			{
				if (enemyType == EnemyType.Undefined)
				{
					continue;
				}
				// Five enemy types each map to one auto ability. The three attendant types and any
				// others contribute nothing.
				if (enemyType == EnemyType.Demon)
				{
					// The value written to the out parameter is added for each matching slot.
					target.GetAutoAbilityParam(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1550, out autoAbilityResist);
					autoAbilityResistSum += autoAbilityResist;
				}
				else if (enemyType == EnemyType.God)
				{
					target.GetAutoAbilityParam(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1551, out autoAbilityResist);
					autoAbilityResistSum += autoAbilityResist;
				}
				else if (enemyType == EnemyType.Cryptid)
				{
					target.GetAutoAbilityParam(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1552, out autoAbilityResist);
					autoAbilityResistSum += autoAbilityResist;
				}
				else if (enemyType == EnemyType.Machine)
				{
					target.GetAutoAbilityParam(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1553, out autoAbilityResist);
					autoAbilityResistSum += autoAbilityResist;
				}
				else if (enemyType == EnemyType.PadGod)
				{
					target.GetAutoAbilityParam(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1554, out autoAbilityResist);
					autoAbilityResistSum += autoAbilityResist;
				}
			}
			return autoAbilityResistSum;
		}

		/// <summary>
		/// スコア倍率取得
		/// </summary>
		public static float GetScoreRate()
		{
			// Scales the score by the number of turns taken. It is 1.0 up to a start turn, then
			// drops by a fixed step per turn, and becomes 0 at the cutoff turn.
			float rate = 1.0f;
			int turnNum = BattleManager.Instance.GetScoreTurnNum();
			// At or beyond scoreRateZeroTurn (50 by default) the rate is 0.
			if(turnNum < Ixrelin.Field.Api.GetResidentInteger("scoreRateZeroTurn", 50))
			{
				int start = Ixrelin.Field.Api.GetResidentInteger("scoreMinusTurnStart", 4);
				if(turnNum >= start)
				{
					// With the defaults (start 4, step 0.1), turn 3 gives 1.0, turn 4 gives 0.9
					// and turn 8 gives 0.5.
					int num = turnNum - start + 1;
					float val = Ixrelin.Field.Api.GetResidentFloat("scoreMinusTurnRate", 0.1f);
					rate -= (num * val);
					// The floor is the step value itself, not zero. For example, turn 20 computes
					// -0.7 and is raised to 0.1, until the cutoff turn forces 0.
					if(rate < val)
					{
						rate = val;
					}
				}
			}
			else
			{
				rate = 0.0f;
			}
			return rate;
		}

		/// <summary>
		/// 属性ビット反転
		/// </summary>
		public static int GetInverseAttributeBit(int attributeBit)
		{
			// Swaps adjacent bit pairs 0 and 1, 2 and 3, and 4 and 5, keeps bits 6 and 7 as they
			// are, and drops any bit above 7. For example, 0x05 becomes 0x0A and 0x41 becomes
			// 0x42.
			int inverseAttributeBit = 0;
			if((attributeBit & 0x01) != 0)
			{
				inverseAttributeBit += 2;
			}
			if((attributeBit & 0x02) != 0)
			{
				inverseAttributeBit += 1;
			}
			if ((attributeBit & 0x04) != 0)
			{
				inverseAttributeBit += 8;
			}
			if ((attributeBit & 0x08) != 0)
			{
				inverseAttributeBit += 4;
			}
			if ((attributeBit & 0x10) != 0)
			{
				inverseAttributeBit += 32;
			}
			if ((attributeBit & 0x20) != 0)
			{
				inverseAttributeBit += 16;
			}
			if ((attributeBit & 0x40) != 0)
			{
				// Bits 6 and 7 map to themselves.
				inverseAttributeBit += 64;
			}	
			if ((attributeBit & 0x80) != 0)
			{
				inverseAttributeBit += 128;
			}
			return inverseAttributeBit;
		}

		/// <summary>
		/// ビットから属性取得
		/// </summary>
		public static ElementAttributeType GetAttributeTypeFromBit(int attributeBit)
		{
			// Returns the type whose number equals the lowest set bit among bits 0 to 7. For
			// example, 0x0C gives type 2. Bits above 7 are ignored.
			for (int i = 0; i < 8; ++i )
			{
				if ((attributeBit & (1 << i)) != 0)
				{
					return (ElementAttributeType)i;
				}
			}
			// Returned when none of the low eight bits is set.
			return ElementAttributeType.None;
		}

		/// <summary>
		/// パッドアタック時ダメージ値
		/// </summary>
		public static int GetPadAttackDamage(BattleActor actor)
		{
			// The index offsets which parameter block is read. Party mode uses the parameter type
			// for the actor's party slot, a sub player uses offset 1000, and the main player uses
			// 0.
			int index = 0;
			if (App.Api.IsPartyMode())
			{
				int[] paramType = Party.Api.GetPartyParameterType();
				// PartySlot indexes the array returned by Party.Api.GetPartyParameterType.
				index = paramType[actor.PartySlot];
			}
			else if (actor.IsPlayerSub())
			{
				index = 1000;
			}
			// Both multipliers read the shared battle data at call time.
			float comboRate = GetPadComboRate();
			float damageRate = GetPadDamageRate();
			// Damage is ATK times (bonus + 100), times both rates, divided by 100, then +0.5 and
			// truncated, which rounds positive values half up. For example, ATK 200, bonus 20,
			// rate 1 and combo 1.5 give 360.
			int damageValue = (int)(Ixrelin.Db.Api.GetParameter((Ixrelin.Db.DbManager.ParameterType)((int)Ixrelin.Db.DbManager.ParameterType.ATK_BUFF_STR + index)) * (Ixrelin.Db.Api.GetParameter((Ixrelin.Db.DbManager.ParameterType)((int)Ixrelin.Db.DbManager.ParameterType.DMG_BONUS_STR + index)) + 100) * damageRate * comboRate / 100.0f+0.5f);
			// The damage is capped at padDamageLimit (9999999 by default). The cap is applied only
			// after rounding.
			int damageLimit = Ixrelin.Field.Api.GetResidentInteger("padDamageLimit", 9999999);
			if(damageValue > damageLimit)
			{
				damageValue = damageLimit;
			}
			return damageValue;
		}

		/// <summary>
		/// パッドコンボ倍率取得
		/// </summary>
		public static float GetPadComboRate()
		{
			// Each combo past the first adds padComboRate (0.25 by default). A combo of 0
			// therefore gives 0.75.
			float comboRate = 1.0f + (Ixrelin.Db.Api.GetBattleData().padCombo - 1) * Ixrelin.Field.Api.GetResidentFloat("padComboRate", 0.25f);
			// Each element bonus adds 0.05 by default. For example, combo 3 with 2 bonuses gives 1
			// + 0.5 + 0.1 = 1.6.
			comboRate += Ixrelin.Db.Api.GetBattleData().padUseElementBonusCount * Ixrelin.Field.Api.GetResidentFloat("autoAbility1820", 0.05f);
			return comboRate;
		}

		/// <summary>
		/// パッドダメージ倍率取得
		/// </summary>
		public static float GetPadDamageRate()
		{
			// Starts from the stored pad damage rate in the shared battle data.
			float damageRate = Ixrelin.Db.Api.GetBattleData().padDamageRate;
			// Each combo bonus raises the multiplier by 0.5 by default. For example, rate 1.2 with
			// 2 bonuses gives 1.2 * 2 = 2.4.
			damageRate *= 1.0f + Ixrelin.Field.Api.GetResidentFloat("autoAbility1822", 0.5f) * Ixrelin.Db.Api.GetBattleData().padComboBonusCount;
			return damageRate;
		}

		/// <summary>
		/// DB情報から属性影響タイプ取得
		/// </summary>
		public static int GetElementInfluenceType()
		{
			// The type starts at Default. The region record's delay field may replace it, and the
			// current step battle's sound index may replace it again.
			int type = (int)Gui.Constants.ElementInfluenceType.Default;
			SheetData2.DataRecord region = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
			if(region != null)
			{
				type = region.GetDelay();
			}

			RecordSheet13.RecordEntry btStepBattle = Ixrelin.Field.Api.GetTargetStepBattle(Ixrelin.Field.Api.GetTargetGadgetName(), Ixrelin.App.Api.GetMainJobTypeCurrentDeck());
			// The step battle value wins only when it is not Default. For example, region 2 with a
			// step value of Default gives 2.
			if(btStepBattle != null && btStepBattle.GetSoundIndex() != (int)Gui.Constants.ElementInfluenceType.Default)
			{
				type = btStepBattle.GetSoundIndex();
			}

			return type;
		}

		/// <summary>
		/// オプティマか取得
		/// </summary>
		public static bool IsOptima()
		{
			// Looks up the current region's record. A missing record gives false.
			bool ret = false;
			SheetData2.DataRecord btRegion = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
			if (btRegion != null)
			{
				// Any nonzero duration field counts as true.
				ret = btRegion.GetDuration()!=0;
			}
			return ret;
		}
	}

}
