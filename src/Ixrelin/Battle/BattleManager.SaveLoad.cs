/*
 * Saves and restores a single-player battle through the shared battle record, and also holds the
 * actor list, command gating, mana creation, camera aiming and random-number accessors used by the
 * rest of the battle code. SaveSingleData copies counters, player state, enemy state, status
 * effects and AI counters into the BattleData object, then queues an asynchronous client save.
 * LoadData reads that object back: it first remaps the step value of older saves, then reseeds the
 * generators, restores the player and each enemy, and finally the camera and the player's restore.
 * Both methods walk enemies by spec-list index and find them by name through FindActor, so slot i
 * of every enemy array refers to the same enemy on both sides.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Battle
{
	/// <summary>
	/// バトルマネージャ
	/// </summary>
	public partial class BattleManager : Ixrelin.Zone.BackgroundLoader, IDisposable, IManager
	{
		/// <summary>
		/// シングルプレイの場合プレイヤーのデータをセーブする
		/// </summary>
		private void SaveSingleData()
		{
			// The flag is raised and the record fetched before any field is written, so everything
			// below fills the object that execClientSaveData later stores.
			Ixrelin.Db.Api.SetHasBattleData(true);
			Ixrelin.Db.DbManager.BattleData saveData = Ixrelin.Db.Api.GetBattleData();

			SetRandomSeed(false);

			// プレイヤーの情報
			saveData.version			= SaveDataVersion;
			// The step is stored as its enum integer, which is why LoadData must remap older
			// values when enum members have shifted.
			saveData.step				= (int)_step;
			saveData.turnNum			= m_turnNum;
			saveData.chainNum			= m_chainNum;
			saveData.breakNum			= m_breakNum;
			saveData.deadNum			= m_deadNum;
			saveData.playerHp			= m_playerActor.Hp;
			saveData.playerActionNum	= (byte)m_playerActor.ActionNum;
			saveData.playerActionType	= (byte)m_playerActor.PlayerActionType;
			saveData.playerNormalAttackNum = (byte)m_playerActor.NormalAttackNum;
			saveData.playerAreaState	= (byte)m_playerActor.AreaState;
			// Only X and Z are stored; LoadData rebuilds the position with Y set to 0, and stores
			// only the Y Euler angle for facing.
			saveData.playerPosX			= m_playerActor.chara.transform.position.x;
			saveData.playerPosZ			= m_playerActor.chara.transform.position.z;
			saveData.playerRot			= m_playerActor.chara.transform.localEulerAngles.y;
			
			// インデックスからビットに変換
			if (m_playerActor.PrevUseCardAbilityAttribute != ElementAttributeType.None)
			{
				// An attribute index becomes a single set bit, e.g. index 3 gives 1 << 3 = 8.
				// LoadData scans bits 0 to 6 and takes the lowest set bit, turning 8 back into
				// index 3.
				saveData.prevUseCardAbilityAttributeBit = (ushort)(1 << (int)m_playerActor.PrevUseCardAbilityAttribute);
			}
			else
			{
				saveData.prevUseCardAbilityAttributeBit = 0;
			}

			if (m_playerActor.TargetActor != null)
			{
				// The target's enemy index is narrowed to sbyte; -1 below marks no target. The
				// pinch flags are copied only on this branch, so with no target the record keeps
				// whatever flags it already held.
				saveData.playerTargetIndex = (sbyte)m_playerActor.TargetActor.EnemyIndex;
				m_playerActor.PinchAutoAbilityFlags.CopyTo(saveData.autoAbilityPinchFlags, 0);
			}
			else
			{
				saveData.playerTargetIndex = -1;
			}

			// プレイヤーのステータス変化情報
			Array.Clear(saveData.statusEffectIds, 0, saveData.statusEffectIds.Length);
			// All eight arrays are cleared first, so a shorter effect list than in a previous save
			// leaves zeros, not stale entries, in the unused slots.
			Array.Clear(saveData.statusEffectTurns, 0, saveData.statusEffectTurns.Length);
			Array.Clear(saveData.statusEffectStates, 0, saveData.statusEffectStates.Length);
			Array.Clear(saveData.statusEffectParams, 0, saveData.statusEffectParams.Length);
			Array.Clear(saveData.statusEffectIds2, 0, saveData.statusEffectIds2.Length);
			Array.Clear(saveData.statusEffectTurns2, 0, saveData.statusEffectTurns2.Length);
			Array.Clear(saveData.statusEffectStates2, 0, saveData.statusEffectStates2.Length);
			Array.Clear(saveData.statusEffectParams2, 0, saveData.statusEffectParams2.Length);

			// Each row is one effect, with columns 0 id, 1 remaining turns, 2 state and 3
			// parameter; turns and state are narrowed to sbyte and byte.
			int[,] statusEffectEntries = m_playerActor.GetStatusEffectEntries();
			int maxLength = statusEffectEntries.GetLength(0);
			// 最大16まで
			int seMaxLength = Math.Min(maxLength, 16);
			// The first 16 rows go to the primary arrays. With 20 rows, rows 0 to 15 land here and
			// rows 16 to 19 go to the second arrays at indices 0 to 3.
			for (int i = 0; i < seMaxLength; i++)
			{
				saveData.statusEffectIds[i] = statusEffectEntries[i, 0];
				saveData.statusEffectTurns[i] = (sbyte)statusEffectEntries[i, 1];
				saveData.statusEffectStates[i] = (byte)statusEffectEntries[i, 2];
				saveData.statusEffectParams[i] = statusEffectEntries[i, 3];
			}
			if (16 < maxLength)
			{
				// 16より多い分
				seMaxLength = maxLength - 16;
				for (int i = 0; i < seMaxLength; i++)
				{
					int index = 16 + i;
					saveData.statusEffectIds2[i] = statusEffectEntries[index, 0];
					saveData.statusEffectTurns2[i] = (sbyte)statusEffectEntries[index, 1];
					saveData.statusEffectStates2[i] = (byte)statusEffectEntries[index, 2];
					saveData.statusEffectParams2[i] = statusEffectEntries[index, 3];
				}
			}

			// The gauge's original values are copied rather than any current adjusted value.
			m_playerActor.ElementalGauge.GetOriginalValues().CopyTo(saveData.elementalGauge, 0);

			// プレイヤーアビリティ情報
			BattleActor _actor = FindActor(GetBattlePlayerName());

			// Charge turns and use counts are cleared even when the player actor is not found by
			// name, so no stale ability data survives in that case.
			Array.Clear(saveData.cardAbilityChargeTurns, 0, saveData.cardAbilityChargeTurns.Length);
			Array.Clear(saveData.cardAbilityUseCounts, 0, saveData.cardAbilityUseCounts.Length);
			if (_actor != null)
			{
				BattleActor.CardAbilityInfo[] infos = _actor.CardAbilityInfos;
				// Slot i of the saved arrays matches slot i of CardAbilityInfos; the save arrays
				// must be at least as long as the ability list.
				for (int i = 0; i < infos.Length; i++)
				{
					saveData.cardAbilityChargeTurns[i] = (sbyte)infos[i].chargeTurn;
					saveData.cardAbilityUseCounts[i] = (ushort)infos[i].useCount;
				}

				// The mana-use count goes to a separate persistent parameter rather than into the
				// battle record.
				Ixrelin.Db.Api.SetParameter(Ixrelin.Db.DbManager.ParameterType.Current_Ability_Point, _actor.ManaUseNum);
			}

			// 敵に与えたダメージ(リベンジ用)
			for (int i = 0; i < m_playerActor.RevengeDamages.Length; i++)
			{
				// Each entry is copied one by one, so the saved array must be at least as long as
				// RevengeDamages.
				saveData.playerRevengeDamages[i] = m_playerActor.RevengeDamages[i];
			}

			// 敵の情報
			Array.Clear(saveData.enemyStatusEffectIds, 0, saveData.enemyStatusEffectIds.Length);
			// Only the enemy status-effect arrays are cleared; other per-enemy slots keep old
			// values for enemies that are not found below.
			Array.Clear(saveData.enemyStatusEffectTurns, 0, saveData.enemyStatusEffectTurns.Length);
			Array.Clear(saveData.enemyStatusEffectStates, 0, saveData.enemyStatusEffectStates.Length);
			Array.Clear(saveData.enemyStatusEffectParams, 0, saveData.enemyStatusEffectParams.Length);

			// Enemies are addressed by their index in the spec list and found by name; an index
			// with no live actor leaves its slots untouched.
			for (int i = 0; i < _entryBattleCharaSpecList.Count; ++i)
			{
				string actorName = GetEnemyActorName(i);
				BattleActor actor = FindActor(actorName);
				if (actor != null)
				{
					saveData.enemyYRots[i] = actor.chara.transform.localEulerAngles.y;

					saveData.enemyHps[i] = actor.Hp;
					saveData.enemyBps[i] = actor.Bp;
					saveData.enemyBpArmorDamages[i] = actor.BpArmorDamage;
					saveData.enemyBreakCounts[i] = (byte)actor.BreakCount;

					// AI カウンタ
					if (actor.Ai != null)
					{
						// The AI holds 16 counters, stored as two 8-wide rows: counters 0 to 7
						// here and 8 to 15 in the second array.
						for (int j = 0; j < 8; j++)
						{
							saveData.enemyAiCounters[i, j] = actor.Ai.Counters[j];
						}
						for (int j = 0; j < 8; j++)
						{
							saveData.enemyAiCounters2[i, j] = actor.Ai.Counters[8 + j];
						}

						saveData.enemyAiFlags[i] = actor.Ai.Flag;
						saveData.enemyAiSpCounters[i] = actor.Ai.SpCounter;
						saveData.enemyAiTakeDamageBit[i] = actor.Ai.TakeDamageBit;
						saveData.enemyAiTakeDamageAttributeBit[i] = actor.Ai.TakeDamageAttributeBit;
					}

					// ランダム属性
					if (actor.RandomAttribute)
					{
						// A non-random enemy saves 0, and on load a 0 leaves the actor's own
						// attribute in place, so only rolled attributes are restored.
						saveData.enemyAttributeBit[i] = actor.ElementAttributeBit;
					}
					else
					{
						saveData.enemyAttributeBit[i] = 0;
					}

					saveData.enemyUnknownAttribute[i] = actor.UnknownAttribute;
					// アブソーブ&反射の属性
					saveData.enemyAbsorbAttributeBit[i] = actor.AbsorbAttributeBit;
					// 属性変化
					saveData.enemyChangeAttributeBit[i] = actor.ChangeElementAttributeBit;
					// ステージフェーズ変化
					saveData.enemyChangeBtCharaSpecId[i] = actor.ChangeBtCharaSpecId;

					// ステータス変化情報
					int[,] enemyStatusEffectEntries = actor.GetStatusEffectEntries();
					// Enemy effects are not split at 16; every row must fit in the second
					// dimension of the enemy arrays.
					for (int j = 0; j < enemyStatusEffectEntries.GetLength(0); j++)
					{
						saveData.enemyStatusEffectIds[i, j] = enemyStatusEffectEntries[j, 0];
						saveData.enemyStatusEffectTurns[i, j] = (sbyte)enemyStatusEffectEntries[j, 1];
						saveData.enemyStatusEffectStates[i, j] = (byte)enemyStatusEffectEntries[j, 2];
						saveData.enemyStatusEffectParams[i, j] = enemyStatusEffectEntries[j, 3];
					}

					// デバフ無効ターン
					byte[] debuffInvalidCounts = actor.DebuffInvalidCounts;
					for (int j = 0; j < debuffInvalidCounts.Length; j++)
					{
						saveData.enemyDebuffInvalidCounts[i, j] = debuffInvalidCounts[j];
					}

					saveData.enemyVisibleGroupNodeBits[i] = actor.VisibleGroupNodeBits;
				}
			}

			// Every slot is first set to -1, so slots past the length of the player's mana list
			// read as -1 rather than an old value.
			for (int i = 0; i < saveData.manaElements.Length; i++)
			{
				saveData.manaElements[i] = -1;
			}
			m_playerActor.ManaElements.CopyTo(saveData.manaElements, 0);

			// 戦闘中の敵のAIタイマー
			m_enemyAiCommonCounters.CopyTo(saveData.enemyAiCommonCounters, 0);

			// ジョブチェンジ ターン制限
			saveData.playerJobChangeChargeTurn = m_playerJobChangeChargeTurn;
			saveData.playerJobChangeThroughTurn = m_playerJobChangeThroughTurn;

			// サブプレイヤーアビリティ情報
			BattleActor _subActor = FindActor(GetBattlePlayerSubName());
			// The sub-player's abilities are saved only when an actor with the sub name exists;
			// the sub arrays are not cleared beforehand.
			if (_subActor != null)
			{
				BattleActor.CardAbilityInfo[] infos = _subActor.CardAbilityInfos;
				for (int i = 0; i < infos.Length; i++)
				{
					saveData.subCardAbilityChargeTurns[i] = (sbyte)infos[i].chargeTurn;
					saveData.subCardAbilityUseCounts[i] = (ushort)infos[i].useCount;
				}

				Ixrelin.Db.Api.SetParameter(Ixrelin.Db.DbManager.ParameterType.Current_Ability_Point_Sub, _subActor.ManaUseNum);
			}

			// 妖精の時間剣王
			saveData.fairyHour = m_fairyHour;

			// The record is only filled in memory up to here; writing it out is queued as an
			// asynchronous command.
			Ixrelin.App.Api.AddAsyncCommand(Ixrelin.Db.DbManager.execClientSaveData, false);
		}

		/// <summary>
		/// Restores a battle from the stored record, mutating that record in place when it converts
		/// old formats. Enemy actors must already exist under the names from GetEnemyActorName,
		/// since state is written onto them rather than creating them.
		/// </summary>
		public void LoadData()
		{
			Ixrelin.Db.DbManager.BattleData saveData = Ixrelin.Db.Api.GetBattleData();

			// Step remapping depends on the stored version; version is never changed here, so a
			// version 0 record goes through only this block and not the version 1 block. E.g.
			// version 0 with step 13 becomes 15, step 12 becomes 13, and step 40 becomes 14.
			if (saveData.version == 0)
			{
				// バージョン更新対応
				if (saveData.step == 40)
				{
					// V2.3.0では、GiveUp= 40 から 14 に変更。
					saveData.step = 14;
				}
				else if (saveData.step >= 13)
				{
					// V2.3.0では、MultiBattleWin=13 が追加。GetItem以降のstepが2つ繰り下がっている。
					saveData.step += 2;
				}
				else if (saveData.step >= 12)
				{
					// V2.7.0では、MultiBattleStartDemo が追加。Result以降のstepが1つ繰り下がっている。
					saveData.step += 1;
				}
			}

			// For version 1 every step from 6 up moves up by one, e.g. 6 becomes 7; steps below 6
			// are left as stored.
			if (saveData.version == 1)
			{
				// mod1.1対応
				if (6 <= saveData.step)
				{
					// BpStart が追加
					saveData.step++;
				}
			}


			// プレイヤーの情報
			_step = (BattleStep)saveData.step;
			// All three generators share one saved seed, so each stream restarts from the same
			// value after loading.
			m_rand.SetSeed(saveData.randSeed);							// 乱数生成機のシードを戦闘開始時に保存したものに
			m_playerDamageRand.SetSeed(saveData.randSeed);				// プレイヤーダメージ用の乱数生成機のシードも同じく
			m_playerMovementRand.SetSeed(saveData.randSeed);			// プレイヤー移動用の乱数生成機のシードも同じく
			m_turnNum						= saveData.turnNum;
			m_chainNum						= saveData.chainNum;
			m_breakNum						= saveData.breakNum;
			m_deadNum						= saveData.deadNum;

			// ジョブチェンジ ターン制限
			m_playerJobChangeChargeTurn = saveData.playerJobChangeChargeTurn;
			m_playerJobChangeThroughTurn = saveData.playerJobChangeThroughTurn;

			// 妖精の時間剣王
			m_fairyHour = saveData.fairyHour;

			// ジョブチェンジを行っていた場合、ジョブチェンジ済み状態にする
			if (Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.Current_Job) != 0)
			{
				// Job-change state is restored from a persistent parameter rather than from the
				// battle record.
				ProcChangeJob(true);
			}

			// 自動スキルのピンチフラグ
			m_playerActor.SetPinchAutoAbilityFlags(saveData.autoAbilityPinchFlags);

			m_playerActor.SetHp(saveData.playerHp, false, false);						// プレイヤーの体力　ダメージ表示しない、破壊演出しない
			m_playerActor.ActionNum							= saveData.playerActionNum; //主人公の残りアタックカウント
			m_playerActor.NormalAttackNum					= saveData.playerNormalAttackNum;
			m_playerActor.AreaState							= (Ixrelin.Battle.BattleActor.AreaStateType)saveData.playerAreaState;
			//主人公の残りアタックカウントをGUIに反映
			Gui.Api.SetBattlePlayerAttackCount(saveData.playerActionNum, GuiBattlePlayerTurnEffect.None);
			m_playerActor.PlayerActionType					= (PlayerActionType)saveData.playerActionType;
			// 旧セーブ対応
			if (saveData.prevUseCardAbilityIndex != -1)
			{
				// An older record holds a card ability index instead of an attribute bit; the
				// first display cost of that card becomes the bit, and the index is reset to -1 so
				// this conversion runs once.
				saveData.prevUseCardAbilityAttributeBit = (ushort)(1 << m_playerActor.CardAbilityInfos[saveData.prevUseCardAbilityIndex].displayCosts[0]);
				saveData.prevUseCardAbilityIndex = -1;
			}
			// Only bits 0 to 6 are checked and the lowest set bit wins; if no bit is set, the
			// player's previous attribute is left as it was.
			for (int i = 0; i < 7; i++)
			{
				if ((saveData.prevUseCardAbilityAttributeBit & (1 << i)) != 0)
				{
					m_playerActor.PrevUseCardAbilityAttribute = (ElementAttributeType)i;
					break;
				}
			}

			// プレイヤーのターゲット情報
			string targetName = GetEnemyActorName(saveData.playerTargetIndex);
			// The saved target index is turned back into an actor by name; both the manager's
			// target and the player's target get the same result, which may be null.
			BattleActor targetActor = FindActor(targetName);
			m_targetActor = targetActor;
			m_playerActor.TargetActor = targetActor;
			bool moveAfterTreasure = false;
			Vector3 savePos = new Vector3(saveData.playerPosX, 0f, saveData.playerPosZ);
			if (ChaosBattle == true)
			{
				RaycastHit hitInfo;
				// Without a CharacterController the height defaults to 2.
				float playerHeight = (m_playerActor.chara.GetCharacterControllerComponent() != null) ? m_playerActor.chara.GetCharacterControllerComponent().height : 2f;
				// The ray starts half the height above the saved point and travels the full height
				// down on the background physics layer; with height 2 it runs from Y 1 to Y -1. No
				// hit means the saved spot has no ground under it.
				if(Physics.Raycast(savePos + Vector3.up * playerHeight * 0.5f, Vector3.down, out hitInfo, playerHeight, 1<<LayerMask.NameToLayer("Phy Bg")) == false)
				{
					moveAfterTreasure = true;
				}
			}
			// When there is no ground, the player keeps its current position and facing, and enemy
			// facings are not restored either.
			if(moveAfterTreasure == false)
			{
				m_playerActor.chara.transform.position = savePos;
				m_playerActor.chara.transform.localEulerAngles = new Vector3(0, saveData.playerRot, 0); // プレイヤー向き
			}

			// プレイヤー(敵) 積算ダメージ
			for (int i = 0; i < m_playerActor.RevengeDamages.Length; i++)
			{
				m_playerActor.RevengeDamages[i] = saveData.playerRevengeDamages[i];
			}

			int escapeActionIndex = -1;
			int currentActionIndex = Ixrelin.Zone.Api.GetActionIndex();
			// Finds which escape row matches the current zone action; -1 means none, and then no
			// enemy is treated as escaped.
			for (int i = 0; i < saveData.enemyEscapeActionIndex.Length; i++)
			{
				if (saveData.enemyEscapeActionIndex[i] == currentActionIndex)
				{
					escapeActionIndex = i;
					break;
				}
			}

			// 敵情報
			for (int i = 0; i < _entryBattleCharaSpecList.Count; ++i)
			{
				string actorName = GetEnemyActorName(i);
				BattleActor actor = FindActor(actorName);
				if (actor != null)
				{
					if (moveAfterTreasure == false)
					{
						actor.chara.transform.localEulerAngles = new Vector3(0, saveData.enemyYRots[i], 0); // BTC向き
					}

					// HP is set through SetHp rather than assigned, while barrier, break count and
					// armor damage are plain assignments.
					actor.SetHp(saveData.enemyHps[i], false, false);								// BTC体力　ダメージ表示しない、破壊演出しない
					actor.Bp		  = saveData.enemyBps[i];										// BTCバリア
					actor.BreakCount  = saveData.enemyBreakCounts[i];								// BTCブレイク回数
					actor.BpArmorDamage = saveData.enemyBpArmorDamages[i];							// バリア耐性ダメージ

					// BTC AIカウンタ
					if (actor.Ai != null)
					{
						for (int j = 0; j < 8; j++)
						{
							actor.Ai.Counters[j] = saveData.enemyAiCounters[i, j];
						}
						for (int j = 0; j < 8; j++)
						{
							actor.Ai.Counters[8 + j] = saveData.enemyAiCounters2[i, j];
						}
						actor.Ai.Flag = saveData.enemyAiFlags[i];
						actor.Ai.SpCounter = saveData.enemyAiSpCounters[i];
						actor.Ai.TakeDamageBit = saveData.enemyAiTakeDamageBit[i];
						actor.Ai.TakeDamageAttributeBit = saveData.enemyAiTakeDamageAttributeBit[i];
					}

					// BTC 付与属性の上書き
					if (saveData.enemyAttributeBit[i] != 0)
					{
						actor.ElementAttributeBit = saveData.enemyAttributeBit[i];
					}

					// BTC アブソーブ&反射の属性の上書き
					if (saveData.enemyAbsorbAttributeBit[i] != 0)
					{
						actor.AbsorbAttributeBit = saveData.enemyAbsorbAttributeBit[i];
					}

					actor.UnknownAttribute = saveData.enemyUnknownAttribute[i];

					// ステージフェーズ変化の適用
					actor.SetChangeBtCharaSpecId(saveData.enemyChangeBtCharaSpecId[i]);

					// BTC 属性変化
					actor.ChangeElementAttributeBit = saveData.enemyChangeAttributeBit[i];

					// ステータス変化情報
					List<int[]> seEntryList = new List<int[]>();
					// Empty slots hold id 0, as the save clears these arrays, so only non-zero ids
					// become entries; the list is rebuilt in the same four-column layout the save
					// used.
					for (int j = 0; j < saveData.enemyStatusEffectIds.GetLength(1); j++)
					{
						if (saveData.enemyStatusEffectIds[i, j] != 0)
						{
							int[] entries = new int[4];
							entries[0] = saveData.enemyStatusEffectIds[i, j];
							entries[1] = saveData.enemyStatusEffectTurns[i, j];
							entries[2] = saveData.enemyStatusEffectStates[i, j];
							entries[3] = saveData.enemyStatusEffectParams[i, j];
							seEntryList.Add(entries);
						}
					}
					actor.SetStatusEffectEntries(seEntryList.ToArray());

					// デバフ無効ターン
					for (int j = 0; j < saveData.enemyDebuffInvalidCounts.GetLength(1); j++)
					{
						// Every stored slot is applied, including zero counts, so the actor's
						// counts match the record exactly.
						actor.SetDebuffInvalidCount(j, saveData.enemyDebuffInvalidCounts[i, j]);
					}

					// 部位破壊
					if (actor.IsVisibleGroupNodeBp() == true)
					{
						// Visible group node bits are applied only when the actor reports it uses
						// them, both to the actor and to the character's node visibility.
						actor.VisibleGroupNodeBits = saveData.enemyVisibleGroupNodeBits[i];
						actor.chara.SetVisibleGroupNode(actor.VisibleGroupNodeBits);
					}

					bool isEscape = false;
					// The escape flag is indexed by the matching action row and then by enemy
					// index.
					if (escapeActionIndex != -1 && saveData.enemyEscapeCharaFlags[escapeActionIndex, i] == true)
					{
						// 逃走した敵AI
						isEscape = true;
					}
					// Each enemy gets OnRestore only after all its saved state is set, with the
					// already remapped step.
					actor.OnRestore(_step, isEscape, true);
				}
			}

			// Copied back into the existing array, so its length must cover the saved array.
			saveData.enemyAiCommonCounters.CopyTo(m_enemyAiCommonCounters, 0);

			//	戦闘カメラは復帰時のターゲット座標からデフォルトの座標まで戻ろうとするので、
			//	復帰時のターゲット座標を復帰時のターゲットでセットする
			m_cameraManager.InitTargetSelect(m_boss, m_playerActor, m_playerActor.TargetActor);
			m_cameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
			UpdateCamera();

			// プレイヤーの情報 アクターのカメラを使うので後
			m_playerActor.OnRestore(_step, false, true);
		}

		/// <summary>
		/// バトルアクターの追加<br />
		/// 戦場に突如現れた時に呼ばれる
		/// </summary>
		/// <param name="btActor"></param>
		public void AddActor(BattleActor btActor)
		{
			// In party mode the list keeps every enemy ahead of every player, and players in
			// rising PartySlot order.
			if (Ixrelin.App.Api.IsPartyMode())
			{
				// -------------------
				// パーティ戦の場合、プレイヤーは配置順を守る必要あり
				// -------------------
				int[] partyTypes = Ixrelin.Party.Api.GetPartyType();		// パーティ数

				// The loop bound is the count at entry; each insert returns at once, so the loop
				// never sees the grown list.
				for (int i = m_actorList.Count, j = 0; j < i; j++)
				{
					if (btActor.IsPlayer())
					{
						// 挿入するBTCがプレイヤーの場合 - プレイヤーチェック
						if (m_actorList[j].IsPlayer())
						{
							// プレイヤー同士なら、パーティ挿入箇所チェック
							if (btActor.PartySlot < m_actorList[j].PartySlot)
							{
								// Strict less-than puts a new player after any player with an
								// equal slot. E.g. with slots 0 and 2 listed, slot 1 goes in
								// before slot 2.
								m_actorList.Insert(j, btActor);
								return;
							}
						}
					}
					else
					{
						// 挿入するBTCが敵の場合
						if (m_actorList[j].IsPlayer())
						{
							// An enemy goes in front of the first player, so it follows the
							// enemies already listed.
							m_actorList.Insert(j, btActor);
							return;
						}
					}

				}

				// Reached when no earlier position fits, e.g. a player with the highest slot or an
				// enemy when no player is listed yet.
				m_actorList.Add(btActor);
			}
			else
			{
				// -------------------
				// 1Pの場合
				// -------------------
				m_actorList.Add(btActor);

			}

		}

		/// <summary>
		/// バトルアクターの除去
		/// </summary>
		/// <param name="btActor"></param>
		public void RemoveActor(BattleActor btActor)
		{
			// Removes the first matching entry; an actor not in the list leaves it unchanged.
			m_actorList.Remove(btActor);
		}

		/// <summary>
		/// バトルアクターのサーチ
		/// </summary>
		/// <param name="name">キャラクター名</param>
		/// <returns></returns>
		public BattleActor FindActor(string name)
		{
			// A linear search by character name; the first match is returned, so duplicate names
			// make later actors unreachable here.
			for (int i = 0; i < m_actorList.Count; i++)
			{
				if (m_actorList[i].chara.Name == name)
				{
					return m_actorList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// プレイヤー取得
		/// </summary>
		/// <returns>プレイヤー</returns>
		public BattleActor GetPlayerActor()
		{
			return m_playerActor;
		}

		/// <summary>
		/// プレイヤーHP取得
		/// </summary>
		/// <returns>取得に成功したかどうか</returns>
		public bool GetPlayerHp(out int hp, out int maxHp)
		{
			// Both outputs are zero whenever false is returned.
			hp = 0;
			maxHp = 0;

			if (m_playerActor != null)
			{
				hp = m_playerActor.Hp;
				maxHp = m_playerActor.HpMax;
				return true;
			}

			return false;
		}

		public void UseJobAbility()
		{
			if (m_playerActor != null)
			{
				// Commands are accepted only in the input step of the current mode:
				// MultiBattleInput in party play, PlayerTurn otherwise. In any other step the call
				// is silently ignored, as in the two methods below.
				if (Ixrelin.App.Api.IsPartyMode())
				{
					if (_step == BattleStep.MultiBattleInput)
					{
						m_playerActor.UseJobAbility(true, false);
					}
				}
				else
				{
					if (_step == BattleStep.PlayerTurn)
					{
						m_playerActor.UseJobAbility(true, false);
					}
				}
			}
		}

		public void UseCardAbility(int index)
		{
			if (m_playerActor != null)
			{
				if (Ixrelin.App.Api.IsPartyMode())
				{
					if (_step == BattleStep.MultiBattleInput)
					{
						m_playerActor.UseCardAbility(index, true, false);
					}
				}
				else
				{
					if (_step == BattleStep.PlayerTurn)
					{
						m_playerActor.UseCardAbility(index, true, false);
					}
				}
			}
		}

		public void UseRecast(ElementAttributeType elementAttr)
		{
			if (m_playerActor != null)
			{
				if (Ixrelin.App.Api.IsPartyMode())
				{
					if (_step == BattleStep.MultiBattleInput)
					{
						m_playerActor.UseRecast(elementAttr, true, false);
					}
				}
				else
				{
					if (_step == BattleStep.PlayerTurn)
					{
						m_playerActor.UseRecast(elementAttr, true, false);
					}
				}
			}
		}

		public void UseJobChange()
		{
			if (m_playerActor != null)
			{
				// Unlike the commands above there is no party branch; this works only in the
				// single-player PlayerTurn step.
				if (_step == BattleStep.PlayerTurn)
				{
					m_playerActor.UseJobChange();

					// コマンド文字列 ジョブチェンジ
					Ixrelin.Gui.Api.SetBattlePlayerActionName("$bt_info_25");
				}
			}
		}

		public bool EnableJobChange()
		{
			// All three conditions must hold: the player turn, an existing player, and the player
			// currently accepting input.
			if (_step == BattleStep.PlayerTurn && m_playerActor != null && m_playerActor.IsPlayerInput() == true)
			{
				// Availability needs the charge turn to have counted down to 0, unless the debug
				// flag for free job change is on; both are read through the shared Instance.
				if (BattleManager.Instance.PlayerJobChangeChargeTurn == 0 || BattleManager.Instance.DebugParameter.freeJobChange)
				{
					return true;
				}
			}

			return false;
		}

		public void UseOptimaChange(int optimaType)
		{
			if (m_playerActor != null)
			{
				if (_step == BattleStep.PlayerTurn)
				{
					m_playerActor.UseOptimaChange(optimaType);
				}
			}
		}

		/// <summary>
		/// カメラアクセサ
		/// </summary>
		public BattleCameraManager CameraManager { get { return m_cameraManager; } }

		#region -- ダメージソース --
		/// <summary>
		/// ダメージソースの生成
		/// </summary>
		/// <param name="id">ダメージソースID</param>
		/// <param name="owner">ダメージソース所有者</param>
		/// <param name="target">ダメージソース対象先</param>
		/// <param name="parentDamageSourcePos">親ダメージソース位置</param>
		/// <param name="parentDamageSource">親ダメージソース</param>
		/// <param name="bind">付属するかどうか</param>
		/// <param name="multi">マルチに伝播するかどうか</param>
		public void CreateDamageSource(string id, BattleActor owner, BattleActor target, Vector3 parentDamageSourcePos, BattleDamageSource parentDamageSource = null, bool bind = false, bool multi = false)
		{
			if (owner != null)
			{
				// The owner's absorb effect loop is turned off before the source is created; a
				// null owner is passed through unchanged.
				owner.SetAbsorbEffectLoopOff();
			}
			m_damageSourceManager.CreateDamageSource(id, owner, target, parentDamageSourcePos, parentDamageSource, bind, multi);
		}
		#endregion

		#region -- マナオブジェクトの生成 --
		/// <summary>
		/// マナの生成
		/// </summary>
		/// <param name="actor">マナ生成を行うアクター</param>
		/// <param name="pos">座標</param>
		/// <param name="num">生成数</param>
		/// <param name="hitMove">当たり判定があるか</param>
		/// <param name="almightyProb">万能マナの発生確率</param>
		/// <param name="multiNum">パーティ全員に生成する数</param>
		public void CreateMana(BattleActor actor, Vector3 pos, int num = 1, bool hitMove = false, int almightyProb = 0, int multiNum = 0)
		{
			// None means no specific attribute, so the main overload uses the actor's plain mana
			// creation for every mana.
			CreateMana(actor, pos, ElementAttributeType.None, num, hitMove, almightyProb, multiNum);
		}

		/// <summary>
		/// マナの生成
		/// </summary>
		/// <param name="actor">マナ生成を行うアクター</param>
		/// <param name="pos">座標</param>
		/// <param name="num">生成数</param>
		/// <param name="hitMove">当たり判定があるか</param>
		/// <param name="almightyProb">万能マナの発生確率</param>
		/// <param name="multiNum">パーティ全員に生成する数</param>
		public void CreateMana(BattleActor actor, Vector3 pos, ElementAttributeType attribute, int num = 1, bool hitMove = false, int almightyProb = 0, int multiNum = 0)
		{
			// ミッション用生成数
			int missionCount = 0;

			// Counts manas made for the local player, so the total mission count is added once at
			// the end.
			if (Ixrelin.App.Api.IsPartyMode())
			{
				BattleActor selfActor = GetSelfActor();
				// With multiNum set every party member gets mana. The creator gets num manas with
				// the given almighty chance; everyone else gets multiNum with chance 0. E.g. num 3
				// and multiNum 1 in a party of four give the creator 3 and each other member 1.
				if (multiNum != 0)
				{
					// パーティ全員に対して生成
					for (int i = 0; i < m_multiBattleActorList.Count; ++i)
					{
						bool havingAttribute = false;

						if (attribute != ElementAttributeType.None)
						{
							// OriginalMax is always accepted; any other attribute is used only
							// when that member's deck can use it, else that member gets plain
							// mana.
							if (attribute == ElementAttributeType.OriginalMax)
							{
								// オリジナル固定
								havingAttribute = true;
							}
							else
							{
								// マルチアクターのデッキから使用可能属性
								ElementAttributeType[] settingAttributes = BattleUtility.GetJobUseAttributeArray(m_multiBattleActorList[i].Deck, false);
								for (int j = 0; j < settingAttributes.Length; j++)
								{
									if (attribute == settingAttributes[j])
									{
										havingAttribute = true;
										break;
									}
								}
							}
						}

						int setAlmightyProb = 0;
						int setNum = multiNum;

						if (actor == m_multiBattleActorList[i])
						{
							setAlmightyProb = almightyProb; // マナを発生させた人は万能確立を反映
							setNum = num;
						}

						for (int j = 0; j < setNum; ++j)
						{
							ElementAttributeType elemType;

							if (havingAttribute)
							{
								elemType = m_multiBattleActorList[i].CreateMana(pos, attribute, hitMove, setAlmightyProb);
							}
							else
							{
								elemType = m_multiBattleActorList[i].CreateMana(pos, hitMove, setAlmightyProb);
							}

							// Mission counts rise only when the local player is both the creator
							// and the receiver, and only for a mana that was actually made.
							if (actor == selfActor && m_multiBattleActorList[i] == selfActor && elemType != ElementAttributeType.None)
							{
								++missionCount;
								if (elemType != ElementAttributeType.OriginalMax)
								{
									// Per-attribute mission types are laid out from
									// CreateManaBegin, offset by the attribute's integer value;
									// OriginalMax manas add only to the total.
									Ixrelin.Battle.BattleUtility.AddMissionCount((Ixrelin.Battle.MissionCountType)((int)Ixrelin.Battle.MissionCountType.CreateManaBegin + (int)elemType), 1);
								}
							}
						}
					}
				}
				else
				{
					// Without multiNum only one actor gets mana; a null actor falls back to the
					// local player.
					BattleActor createManaActor = actor;
					if (createManaActor == null)
					{
						createManaActor = selfActor;
					}
					if (createManaActor != null)
					{
						if (attribute != ElementAttributeType.None
							&& attribute != ElementAttributeType.OriginalMax)
						{
							// オリジナルでも無い場合
							// アクターのデッキから使用可能属性
							bool havingAttribute = false;
							ElementAttributeType[] settingAttributes = BattleUtility.GetJobUseAttributeArray(createManaActor.Deck, false);
							for (int i = 0; i < settingAttributes.Length; i++)
							{
								if (attribute == settingAttributes[i])
								{
									havingAttribute = true;
									break;
								}
							}
							// An attribute the deck cannot use falls back to None, so plain mana
							// is made instead.
							if (!havingAttribute)
							{
								attribute = ElementAttributeType.None;
							}
						}

						for (int i = 0; i < num; ++i)
						{
							ElementAttributeType elemType;

							if (attribute == ElementAttributeType.None)
							{
								elemType = createManaActor.CreateMana(pos, hitMove, almightyProb);
							}
							else
							{
								elemType = createManaActor.CreateMana(pos, attribute, hitMove, almightyProb);
							}

							// Missions compare the passed actor, not the fallback, so a null actor
							// never counts toward missions.
							if (elemType != ElementAttributeType.None && actor == selfActor)
							{
								++missionCount;
								if (elemType != ElementAttributeType.OriginalMax)
								{
									Ixrelin.Battle.BattleUtility.AddMissionCount((Ixrelin.Battle.MissionCountType)((int)Ixrelin.Battle.MissionCountType.CreateManaBegin + (int)elemType), 1);
								}
							}
						}
					}
				}
			}
			else
			{
				// The single-player path repeats the same deck check, with the player actor as the
				// fallback.
				BattleActor createManaActor = actor;
				if (createManaActor == null)
				{
					createManaActor = m_playerActor;
				}
				if (attribute != ElementAttributeType.None
					&& attribute != ElementAttributeType.OriginalMax
					&& createManaActor != null)
				{
					// オリジナルでも無い場合
					// アクターのデッキから使用可能属性
					bool havingAttribute = false;
					ElementAttributeType[] settingAttributes = BattleUtility.GetJobUseAttributeArray(createManaActor.Deck, false);
					for (int i = 0; i < settingAttributes.Length; i++)
					{
						if (attribute == settingAttributes[i])
						{
							havingAttribute = true;
							break;
						}
					}
					if (!havingAttribute)
					{
						attribute = ElementAttributeType.None;
					}
				}

				for (int i = 0; i < num; ++i)
				{
					ElementAttributeType elemType;

					if (attribute == ElementAttributeType.None)
					{
						elemType = createManaActor.CreateMana(pos, hitMove, almightyProb);
					}
					else
					{
						elemType = createManaActor.CreateMana(pos, attribute, hitMove, almightyProb);
					}

					// Counting again uses the passed actor, so only manas created explicitly for
					// the player count.
					if (elemType != ElementAttributeType.None && actor == m_playerActor)
					{
						++missionCount;
						if (elemType != ElementAttributeType.OriginalMax)
						{
							Ixrelin.Battle.BattleUtility.AddMissionCount((Ixrelin.Battle.MissionCountType)((int)Ixrelin.Battle.MissionCountType.CreateManaBegin + (int)elemType), 1);
						}
					}
				}
			}

			// ミッション用カウント
			if (missionCount != 0)
			{
				// The total is added once with the summed count; nothing is added when no mana was
				// counted.
				Ixrelin.Battle.BattleUtility.AddMissionCount(Ixrelin.Battle.MissionCountType.CreateManaTotal, missionCount);
			}

			// Called on every path, including when no mana was made.
			UpdateManaGui();//マナ獲得エフェクトを一番上のレイヤに表示するためにマナ獲得時にもマナGUIを更新する
		}

		/// <summary>
		/// マナの生成(近隣)
		/// </summary>
		/// <param name="actor">マナ生成を行うアクター</param>
		/// <param name="pos">座標</param>
		/// <param name="targetPos">目標座標</param>
		/// <param name="multiAll">パーティ全員にマナ生成するかどうか</param>
		public void CreateMana(BattleActor actor, Vector3 pos, Vector3 targetPos, bool multiAll = false)
		{
			if (Ixrelin.App.Api.IsPartyMode())
			{
				BattleActor selfActor = GetSelfActor();
				// Each mana here counts toward the total immediately, one at a time, rather than
				// being summed as in the overload above.
				if (multiAll)
				{
					// パーティ全員に対して生成
					for (int i = 0; i < m_multiBattleActorList.Count; ++i)
					{
						ElementAttributeType elemType = m_multiBattleActorList[i].CreateMana(pos, targetPos);
						if (actor == selfActor && m_multiBattleActorList[i] == selfActor && elemType != ElementAttributeType.None)
						{
							if (elemType != ElementAttributeType.OriginalMax)
							{
								Ixrelin.Battle.BattleUtility.AddMissionCount((Ixrelin.Battle.MissionCountType)((int)Ixrelin.Battle.MissionCountType.CreateManaBegin + (int)elemType), 1);
							}
							Ixrelin.Battle.BattleUtility.AddMissionCount(Ixrelin.Battle.MissionCountType.CreateManaTotal, 1);
						}
					}
				}
				else
				{
					// A null actor makes no mana in this branch, unlike the overload above, which
					// falls back to the local player.
					if (actor != null)
					{
						ElementAttributeType elemType = actor.CreateMana(pos, targetPos);
						if (elemType != ElementAttributeType.None && actor == selfActor)
						{
							if (elemType != ElementAttributeType.OriginalMax)
							{
								Ixrelin.Battle.BattleUtility.AddMissionCount((Ixrelin.Battle.MissionCountType)((int)Ixrelin.Battle.MissionCountType.CreateManaBegin + (int)elemType), 1);
							}
							Ixrelin.Battle.BattleUtility.AddMissionCount(Ixrelin.Battle.MissionCountType.CreateManaTotal, 1);
						}
					}
				}
			}
			else
			{
				// In single player the mana always comes from the player actor, whoever is passed;
				// missions count only when the passed actor is the player.
				ElementAttributeType elemType = m_playerActor.CreateMana(pos, targetPos);
				if (elemType != ElementAttributeType.None && actor == m_playerActor)
				{
					if (elemType != ElementAttributeType.OriginalMax)
					{
						Ixrelin.Battle.BattleUtility.AddMissionCount((Ixrelin.Battle.MissionCountType)((int)Ixrelin.Battle.MissionCountType.CreateManaBegin + (int)elemType), 1);
					}
					Ixrelin.Battle.BattleUtility.AddMissionCount(Ixrelin.Battle.MissionCountType.CreateManaTotal, 1);
				}
			}

			UpdateManaGui();//マナ獲得エフェクトを一番上のレイヤに表示するためにマナ獲得時にもマナGUIを更新する
		}

		/// <summary>
		/// マナを描画中かどうか
		/// </summary>
		/// <returns>描画中かどうか</returns>
		public bool IsDrawingMana()
		{
			return m_manaObjectManager.IsDrawing();
		}

		/// <summary>
		/// 生成されたマナの除去(即)
		/// </summary>
		public void ClearMana()
		{
			m_manaObjectManager.Clear();
		}

		/// <summary>
		/// 生成されたマナの除去(遅延)<br />
		/// マナを除去する前に終了フレームをマナに通知し、マナの除去が遅延できるようにします
		/// </summary>
		public void RequestRemoveMana()
		{
			m_manaObjectManager.RequestRemove();
		}

		public void AddReservedMana(ElementAttributeType type)
		{
			// Both reserved-mana calls go straight to the player actor.
			m_playerActor.AddReservedMana(type);
		}

		public void ClearReservedMana()
		{
			m_playerActor.ClearReservedMana();
		}

		/// <summary>
		/// 総ダメージの取得
		/// </summary>
		/// <param name="actor">ダメージ値の取得を行うアクター</param>
		/// <param name="value">取得するダメージ値</param>
		public void AddTotalTakeDamage(BattleActor actor, int value)
		{
			// Only damage involving the local player's actor is counted; other actors are ignored.
			if (actor == GetSelfActor())
			{
				Ixrelin.Battle.BattleUtility.AddMissionCount(Ixrelin.Battle.MissionCountType.DamageTotal, value);
			}
		}
		#endregion

		/// <summary>
		/// チェインの回数取得
		/// </summary>
		/// <returns>チェインの回数</returns>
		public int ChainNum
		{
			get { return m_chainNum; }
			set { m_chainNum = value; }
		}

		/// <summary>
		/// 総ターン数取得
		/// </summary>
		/// <returns>総ターン数</returns>
		public int TurnNum
		{
			get { return m_turnNum; }
		}

		/// <summary>
		/// バトルの撮影位置座標を計算する
		/// </summary>
		/// <returns>撮影位置座標(XとZ)</returns>
		private Vector3 GetCameraAimPos(bool checkActor = true)
		{
			// Builds the XZ bounding box of every player and every active enemy, with min.y and
			// max.y holding Z, then returns its centre with Y at 0.
			bool bInitMinMax = false;
			Vector2 min;
			Vector2 max;
			min = new Vector2();
			max = new Vector2();

			if (checkActor == true)
			{
				foreach (BattleActor actor in m_actorList)
				{
					if (actor != null)
					{
						if ((actor.IsPlayer() == true) ||
							(actor.IsEnemy() == true && actor.IsActive() == true))
						{
							if (bInitMinMax == true)
							{
								if (actor.chara.transform.position.x < min.x)
								{
									min.x = actor.chara.transform.position.x;
								}
								if (max.x < actor.chara.transform.position.x)
								{
									max.x = actor.chara.transform.position.x;
								}
								if (actor.chara.transform.position.z < min.y)
								{
									min.y = actor.chara.transform.position.z;
								}
								if (max.y < actor.chara.transform.position.z)
								{
									max.y = actor.chara.transform.position.z;
								}
							}
							else
							{
								// The first qualifying actor sets both corners, so a lone actor at
								// (3, 7) gives (3, 0, 7).
								min.Set(actor.chara.transform.position.x, actor.chara.transform.position.z);
								max = min;
								bInitMinMax = true;
							}
						}
					}
				}
			}

			// With checkActor false or no qualifying actor, both corners stay zero and the origin
			// is returned. With actors at X -2 and 4 and Z 1 and 5, the result is (1, 0, 3).
			Vector3 aimPos = Vector3.zero;
			aimPos.x = (min.x + max.x) / 2.0f;
			aimPos.z = (min.y + max.y) / 2.0f;
			return aimPos;
		}

		/// <summary>
		/// 敵の強さ基準レベル取得
		/// </summary>
		public int EnemyLevel
		{
			get { return m_enemyLevel; }
			set { m_enemyLevel = value; }
		}

		/// <summary>
		/// 指定したバトルアクターから一番近い敵取得
		/// </summary>
		/// <param name="targetActor">対象となるアクター</param>
		/// <returns>指定したアクターから一番近い敵</returns>
		public BattleActor GetEnemyActor(BattleActor targetActor)
		{
			BattleActor retEnemy = null;

			// Chooses by angle, not distance: the active enemy whose direction from the player is
			// closest to the direction toward targetActor. The target itself, if it is an active
			// enemy, scores 0.
			Vector3 targetDir = (targetActor.chara.transform.position - m_playerActor.chara.transform.position).normalized;
			float minAngle = 180f;

			for (int i = 0; i < m_actorList.Count; ++i)
			{
				BattleActor actor = m_actorList[i];
				if (actor != null && actor.IsEnemy() && actor.IsActive())
				{
					Vector3 actorDir = (actor.chara.transform.position - m_playerActor.chara.transform.position).normalized;
					float angle = Vector3.Angle(targetDir, actorDir);
					// Strict less-than keeps the first of equally close enemies, and an enemy at
					// exactly 180 degrees is never picked. Null is returned when no active enemy
					// exists.
					if (angle < minAngle)
					{
						minAngle = angle;
						retEnemy = actor;
					}
				}
			}

			return retEnemy;
		}

		public bool IsPlayerActionEnd()
		{
			// In party mode the turn ends only once the player is flagged as done and has settled
			// in Idle or Guard.
			if (Ixrelin.App.Api.IsPartyMode())
			{
				// パーティ戦の場合
				if (m_playerActor.MultiTurnEnd == true)
				{
					// マルチコマンド入力終了、1人だけ追加ターンで動いていて入力フェーズが来ていない場合もあるので、終わったら次へ送る
					if (m_playerActor.State == BattleActor.StateType.Idle || m_playerActor.State == BattleActor.StateType.Guard)
					{
						return true;
					}
				}
			}
			else
			{
				// PvP
				if (PvpTest && m_playerActor.ActionPass && !m_playerActor.IsActionStep())
				{
					return true;
				}

				// 行動回数が 0 ならアクション終了
				if (m_playerActor.ActionNum == 0)
				{
					return true;
				}
			}


			return false;
		}

		/// <summary>
		/// プレイヤーのコマンド入力が完了しているか
		/// </summary>
		/// <returns>コマンド入力を完了しているか</returns>
		public bool IsPlayerInputEnd()
		{
			if (m_playerActor.CommandInputEnd == true)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 正の整数値乱数取得
		/// </summary>
		/// <returns>正の整数値</returns>
		public uint GetRandomUnsignedInteger()
		{
			// Each getter raises the counter of its own stream, so the count tracks how many
			// values were drawn from that generator.
			++m_randCount;
			return m_rand.GetUnsignedInteger();
		}

		/// <summary>
		/// 32ビット浮動小数点数乱数取得
		/// </summary>
		/// <returns>32ビット浮動小数点数</returns>
		public float GetRandomSingleFloat()
		{
			++m_randCount;
			return m_rand.GetSingleFloat();
		}

		/// <summary>
		/// ダメージ計算用正の整数値乱数取得
		/// </summary>
		/// <returns>正の整数値</returns>
		public uint GetPlayerDamageRandomUnsignedInteger()
		{
			// Damage and movement draws use separate generators, so drawing from them never
			// advances the main sequence.
			++m_damageRandCount;
			return m_playerDamageRand.GetUnsignedInteger();
		}

		/// <summary>
		/// ダメージ計算用32ビット浮動小数点数乱数取得
		/// </summary>
		/// <returns>32ビット浮動小数点数</returns>
		public float GetPlayerDamageRandomSingleFloat()
		{
			++m_damageRandCount;
			return m_playerDamageRand.GetSingleFloat();
		}

		/// <summary>
		/// 移動用正の整数値乱数取得
		/// </summary>
		/// <returns>正の整数値</returns>
		public uint GetPlayerMovementRandomUnsignedInteger()
		{
			++m_movementRandCount;
			return m_playerMovementRand.GetUnsignedInteger();
		}

		/// <summary>
		/// 移動用32ビット浮動小数点数乱数取得
		/// </summary>
		/// <returns>32ビット浮動小数点数</returns>
		public float GetPlayerMovementRandomSingleFloat()
		{
			++m_movementRandCount;
			return m_playerMovementRand.GetSingleFloat();
		}

		/// <summary>
		/// 高精度タイマー取得
		/// </summary>
		/// <returns>高精度タイマー</returns>
		public Ixrelin.Common.PreciseTime GetPreciseTime()
		{
			return m_preciseTime;
		}

		/// <summary>
		/// アクターリスト取得
		/// </summary>
		/// <returns>アクターリスト</returns>
		public List<BattleActor> GetActorList()
		{
			// Returns the live list, not a copy, so changes by callers affect the manager.
			return m_actorList;
		}

		/// <summary>
		/// プレイヤーのターゲット変更
		/// </summary>
		/// <param name="enemyIndex">敵のエネミーインデックス</param>
		public void SetPlayerTargetActor(int enemyIndex)
		{
			// An index that maps to no live actor leaves the current target unchanged.
			string actorName = GetEnemyActorName(enemyIndex);
			BattleActor actor = FindActor(actorName);
			if (actor != null)
			{
				SetTargetActor(actor);
				// The player is told about the new target only after SetTargetActor has set it.
				m_playerActor.OnTurnTarget();
			}
		}
	}
}
