/*
 * Drives the networked party battle through a per-frame command state machine.
 * UpdateMultiBattleCmd walks m_multiBattleCmdStep from CurrentPlayer through SendSnap or SnapSync
 * to SnapSyncWait. At CurrentPlayer it saves the battle into the shared multi-battle data with
 * SaveMultiData. Once the party snapshot wait ends, it applies that data with RestoreMultiData and
 * picks the next BattleStep from the snapshot step type. MultiInputWait handles revivals, auto
 * commands and action order. The two time-left properties count down from server realtime, and the
 * index helpers map actors to and from positions in m_actorList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Battle
{
	using App = Ixrelin.App.Api;
	using Db = Ixrelin.Db.Api;
	using DebugOutput = Ixrelin.Debug.DebugOutput;
	using Field = Ixrelin.Field.Api;
	using Gui = Ixrelin.Gui.Api;
	using Party = Ixrelin.Party.Api;
	using PartyCommonSaveData = Ixrelin.Party.PartyCommonSaveData;
	using Sound = Ixrelin.Sound.Api;

	/// <summary>
	/// バトルマネージャ.
	/// </summary>
	public partial class BattleManager : Zone.BackgroundLoader
	{
		/// <summary>
		/// Runs only in party mode and checks its cases in priority order. An exited player escapes
		/// first. Next, a forced snapshot skips straight to SnapSyncWait from whatever sub-step is
		/// current. Only otherwise does the sub-step switch run.
		/// </summary>
		void UpdateMultiBattleCmd()
		{
			// パーティモード以外なら処理をスキップ
			if (!App.IsPartyMode())
			{
				return;
			}

			// 通信バトルから脱出していたら
			if (App.IsPartyMode() && Party.IsExitPlayer())
			{
				// Writes the Step property, whereas every other branch in this method writes the
				// _step field directly.
				Step = BattleStep.Escape;
			}
			else if (Party.IsExistForceSnap())
			{
				// The forced snapshot clears the command stock and captures enemy HP. It then
				// enters SnapSyncWait the same way SnapSync does.
				Party.ClearCommandStock();
				// Indexed by enemy entry order. An entry whose actor FindActor cannot find keeps 0
				// in its position.
				int[] enemyHpArray = new int[8];
				for (int i = 0; i < _entryBattleCharaSpecList.Count; i++)
				{
					string actorName = GetEnemyActorName(i);
					BattleActor actor = FindActor(actorName);
					if (actor != null)
					{
						enemyHpArray[i] = actor.Hp;
					}
				}

				Party.SetUpSnap(true, true, m_selfActor.Hp, m_selfActor.ManaElements, enemyHpArray);
				// Holds the battle step at CheckMultiBattleCmd while the sub-step waits for the
				// snapshot to settle.
				_step = BattleStep.CheckMultiBattleCmd;
				m_multiBattleCmdStep = MultiBattleCmdStep.SnapSyncWait;
			}
			else
			{
				// The snapshot step type is fetched only while it is still INIT. After that, only
				// SnapSyncWait refreshes it.
				if (m_snapType == Party.SnapStepType.SnapStepType_INIT)
				{
					m_snapType = Party.GetSnapStepType();
				}

				switch (m_multiBattleCmdStep)
				{
					case MultiBattleCmdStep.CurrentPlayer :
						// Decides whether this client must send the snapshot. SaveMultiData then
						// stores the current _step and actor state, which RestoreMultiData later
						// reapplies in SnapSyncWait.
						if(Party.IsNeedSendSnap(true))
							m_multiBattleCmdStep = MultiBattleCmdStep.SendSnap;
						else
							m_multiBattleCmdStep = MultiBattleCmdStep.SnapSync;
						SaveMultiData();
						break;
					
					case MultiBattleCmdStep.SendSnap :
						// サーバーからの応答は待たない
						if(!Party.IsWaitSendSnap())
						{
							// Sends only once IsWaitSendSnap reports false, so a send never
							// overlaps a pending one.
							Party.SendSnap();
							m_multiBattleCmdStep = MultiBattleCmdStep.SnapSync;
						}
						break;
					
					case MultiBattleCmdStep.SnapSync :
						// When a next snapshot exists, enemy HP is captured and the snapshot is
						// set up just as in the forced path. Otherwise the sub-step can fall back
						// to SendSnap if sending has become necessary while waiting.
						if (Party.IsExistNextSnap())
						{
							int[] enemyHpArray = new int[8];
							for (int i = 0; i < _entryBattleCharaSpecList.Count; i++)
							{
								string actorName = GetEnemyActorName(i);
								BattleActor actor = FindActor(actorName);
								if (actor != null)
								{
									enemyHpArray[i] = actor.Hp;
								}
							}

							Party.SetUpSnap(true, true, m_selfActor.Hp, m_selfActor.ManaElements, enemyHpArray);
							_step = BattleStep.CheckMultiBattleCmd;
							m_multiBattleCmdStep = MultiBattleCmdStep.SnapSyncWait;
						}
						else
						{
							if (Party.IsNeedSendSnap(true))
								m_multiBattleCmdStep = MultiBattleCmdStep.SendSnap;
						}
						break;

					case MultiBattleCmdStep.SnapSyncWait :
					
						// When WaitPartySnap(true) returns false, snapshot HP is applied and then
						// RestoreMultiData overwrites _step from the saved data. The switch below
						// may replace _step again, so this order matters.
						if (!Party.WaitPartySnap(true))
						{
							Party.SetUpSnapHp();

							// ステップ戻し
							RestoreMultiData();

							m_snapType = Party.GetSnapStepType();
							
							switch (m_snapType)
							{
								case Party.SnapStepType.SnapStepType_INIT :
									m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
									break;
							
								case Party.SnapStepType.SnapStepType_INPUT : // プレイヤーのアクション選択に移行
									SetCurrentTarget(m_selfActor.TargetActor);
									m_partyMemberTurn = false;
									Gui.HideBattleEnemyActionName();
									_step = BattleStep.MultiBattleInputStart;
									break;
								
								case Party.SnapStepType.SnapStepType_PARTY : // 味方のアクションに移行
									// The three random draw counters restart at zero at the start
									// of both the party and enemy phases. SaveMultiData stores
									// them in playerActionType.
									m_randCount = 0;
									m_damageRandCount = 0;
									m_movementRandCount = 0;

									// Rebuilds the turn queue of party slots in ascending command
									// time. Empty slots and slots with command time 0 are skipped.
									// A slot whose command stock has no row with a first column in
									// 1..4 passes its action and is not queued.
									m_multiBattleSlotList.Clear();
									int[] partyTypeArray = Party.GetPartyType();
									for (int i = 0; i < partyTypeArray.Length; i++)
									{
										if (partyTypeArray[i] == (int)Party.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_EMPTY)
										{
											continue;
										}
										
										int slot = i;
										ulong playerCommandTime = Party.GetPartyCommandTime(slot);
										if (playerCommandTime == 0)
										{
											continue;
										}
										
										int[,] commandStockList = Party.GetCommandStock(slot, true);
										// A slot counts as a pass unless at least one stocked
										// command row has a first value from 1 to 4.
										bool bPass = true;
										for (int j = 0; j < commandStockList.GetLength(0); j++)
										{
											if(1 <= commandStockList[j,0] && commandStockList[j,0] <= 4)
											{
												bPass = false;
												break;
											}
										}
										
										if (bPass)
										{
											// Only the first active player actor with the matching
											// PartySlot receives the pass.
											for (int j = 0; j < m_multiBattleActorList.Count; j++)
											{
												BattleActor actor = m_multiBattleActorList[j];
												if (actor.PartySlot == slot && actor.IsPlayer() && actor.IsActive())
												{
													actor.UseActionPass(bPass, false);
													break;
												}
											}
											continue;
										}
										
										// スタック作成
										int entryIndex = 0;
										bool bAdd = false;
										// Inserts before the first queued slot with a strictly
										// later command time, so equal times keep arrival order.
										// Example: slot 0 at 300, slot 1 at 100 and slot 2 at 300
										// give [0], then [1,0], then [1,0,2].
										for (int j = 0; j < m_multiBattleSlotList.Count; j++)
										{
											if (playerCommandTime < Party.GetPartyCommandTime(m_multiBattleSlotList[j]))
											{
												bAdd = true;
												entryIndex = j;
												break;
											}
										}

										if (bAdd)
										{
											m_multiBattleSlotList.Insert(entryIndex, slot);
										}
										else
										{
											m_multiBattleSlotList.Add(slot);
										}
									}
									Gui.OnFinishCommand();
									Gui.HideBattleEnemyActionName();
									_step = BattleStep.PlayerTurnStart;
									break;
								
								case Party.SnapStepType.SnapStepType_ENEMY :
									m_randCount = 0;
									m_damageRandCount = 0;
									m_movementRandCount = 0;

									SetCurrentTarget(m_selfActor.TargetActor);
									Gui.HideBattleEnemyActionName();
									_step = BattleStep.EnemyTurnStart;
									break;
								
								case Party.SnapStepType.SnapStepType_UNINIT :
									// On the last battle the BGM volume is changed only once,
									// guarded by m_lastBgmVolumeChanged. The volume comes from the
									// resident float bgmBattleVolumeOnWinning, defaulting to 1.
									if (m_lastBattle && !m_lastBgmVolumeChanged)
									{
										m_lastBgmVolumeChanged = true;
										Ixrelin.Sound.BgmManager.Instance.ChangeCurrentBgmVolume(Field.GetResidentFloat("bgmBattleVolumeOnWinning", 1f), 500);
									}
									Party.ClearCommandStock();
									SetBattleWinImmediate(); // 試合終了
									break;
							}
							// Turn and battle timers are refreshed after every completed sync,
							// whichever step type was chosen.
							m_multiBattleTurnStartTime = Party.GetBeginLimitTime();
							m_multiBattleTurnLimitTime = Party.GetBaseLimitTime();
							m_multiBattleStartTime = Party.GetBeginBattleTime();
						}
						else
						{
						
							// While the wait is still running, a newer snapshot restarts the setup
							// with fresh enemy HP, and the sub-step stays in SnapSyncWait.
							if (Party.IsExistNextSnap())
							{
								int[] enemyHpArray = new int[8];
								for (int i = 0; i < _entryBattleCharaSpecList.Count; i++)
								{
									string actorName = GetEnemyActorName(i);
									BattleActor actor = FindActor(actorName);
									if (actor != null)
									{
										enemyHpArray[i] = actor.Hp;
									}
								}

								Party.SetUpSnap(true, true, m_selfActor.Hp, m_selfActor.ManaElements, enemyHpArray);
								_step = BattleStep.CheckMultiBattleCmd;
								m_multiBattleCmdStep = MultiBattleCmdStep.SnapSyncWait;
							}
						}
						break;

					// Runs three phases in order: revivals, auto command selection, then the
					// finish check that assigns action order.
					case MultiBattleCmdStep.MultiInputWait :
						// 復帰が有るか
						if (Party.IsNeedRevivalStep())
						{
							for (int i = 0; i < m_multiBattleActorList.Count; i++)
							{
								// Only dead actors whose slot reports a revival other than NONE
								// are revived and started on their turn. The ReadyAction result is
								// ignored. The local player's dead timer is hidden.
								if (Party.ExecRevivalSlot(m_multiBattleActorList[i].PartySlot) != Party.ExecRevival.ExecRevival_NONE)
								{
									if (m_multiBattleActorList[i].IsDead())
									{
										m_multiBattleActorList[i].OnRevive();
										m_multiBattleActorList[i].OnTurnBegin(); // 復帰してきた人のターンを開始させる
										if (m_multiBattleActorList[i].ReadyAction()) {}
										if (m_multiBattleActorList[i].PartyMemberType == Party.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME)
										{
											Gui.HidePlayerDeadTimer();
										}
									}
								}
							}
							// Timers are re-read after revivals because the revival step can move
							// the turn window.
							m_multiBattleTurnStartTime = Party.GetBeginLimitTime();
							m_multiBattleTurnLimitTime = Party.GetBaseLimitTime();
							m_multiBattleStartTime = Party.GetBeginBattleTime();
						}
						
						// オートコマンド指定
						if (Party.IsNeedSendSnap(true))
						{
							// Auto commands are chosen only on the client that must send the
							// snapshot. Self and empty slots are skipped, as are dead actors. Only
							// auto-AI slots that have not finished input are included.
							for (int i = 0; i < m_multiBattleActorList.Count; i++)
							{
								BattleActor actor = m_multiBattleActorList[i];
								if (actor.PartyMemberType == Party.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_EMPTY ||
								 	actor.PartyMemberType == Party.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME)
								{
									continue;
								}	
								if (actor.IsDead())
								{
									continue;
								}
								
								if (Party.IsAutoAiStatus(actor.PartySlot) && !actor.CommandInputEnd)
								{
									actor.AutoAbilityAttackMulti(); // オート指定（アビリティをセットして終わる）
								}
							}
						}
						
						// 終了か
						if (Party.IsFinishCommand())
						{
							// コマンド指定終了
							for (int i = 0; i < m_multiBattleActorList.Count; i++)
							{
								BattleActor actor = m_multiBattleActorList[i];
								if (actor.PartyMemberType == Party.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_EMPTY	||
								 	actor.PartyMemberType == Party.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME)
								{
									continue;
								}
								
								// Auto-AI teammates finish their input here, unlike in the earlier
								// loop, whether or not they are dead.
								if (Party.IsAutoAiStatus(actor.PartySlot))
								{
									actor.EndMultiBattleInput(); // 行動開始処理実行
								}
							}

							// Every actor in m_multiBattleActorList, including the local player,
							// gets an ActionOrder from its decided command.
							for (int i = 0; i < m_multiBattleActorList.Count; i++)
							{
								PartyCommonSaveData.PartyCommandType commandIndex = Party.GetCommandDecideIndex(m_multiBattleActorList[i].PartySlot);
								// ActionOrder maps DECIDE1..DECIDE4 to 1..4, and any other
								// decided command maps to 0. IsActionOrder relies on this
								// numbering.
								if (
									(int)PartyCommonSaveData.PartyCommandType.DECIDE1 <= (int)commandIndex &&
									(int)commandIndex <= (int)PartyCommonSaveData.PartyCommandType.DECIDE4
								)
								{
									m_multiBattleActorList[i].ActionOrder = (byte)((int)commandIndex - (int)PartyCommonSaveData.PartyCommandType.DECIDE1 + 1);
								}
								else
								{
									m_multiBattleActorList[i].ActionOrder = 0;
								}
							}

							// Returning to CurrentPlayer makes the next update save state and
							// start a new snapshot round.
							m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
						}
						break;
				}
			}
		}
		
		public BattleManaObjectManager BattleManaObjectManager{ get { return m_manaObjectManager; } }

#region マルチバトルのコマンド
		/// <summary>
		/// Returns without writing when Db has no multi-battle data. Player values are stored by
		/// PartySlot, and enemy values by entry index.
		/// </summary>
		public void SaveMultiData()
		{
			var multiData = Db.GetMultiBattleData();
			if ( null == multiData ) {
				return;
			}

			SetRandomSeed(false);
			
			// Records MultiSaveDataVersion with each save.
			multiData.version = MultiSaveDataVersion;

			multiData.step = (int)_step;
			multiData.turnNum = m_turnNum;
			multiData.chainNum = m_chainNum;
			multiData.breakNum = m_breakNum;
			multiData.deadNum = m_deadNum;

			// Player status arrays are cleared before filling. A slot with fewer effects than
			// before then keeps no stale entries, and RestoreMultiData reads id 0 as an empty
			// entry.
			Array.Clear(multiData.statusEffectIds, 0, multiData.statusEffectIds.Length);
			Array.Clear(multiData.statusEffectTurns, 0, multiData.statusEffectTurns.Length);
			Array.Clear(multiData.statusEffectStates, 0, multiData.statusEffectStates.Length);
			Array.Clear(multiData.statusEffectParams, 0, multiData.statusEffectParams.Length);

			for (int i = 0; i < m_multiBattleActorList.Count; i++)
			{
				BattleActor actor = m_multiBattleActorList[i];
				int slot = actor.PartySlot;
				
				multiData.playerHp[slot] = actor.Hp;
				multiData.playerActionNum[slot] = (byte)actor.ActionNum;
				multiData.playerNormalAttackNum[slot] = (byte)actor.NormalAttackNum;
				if (actor.PrevUseCardAbilityAttribute != ElementAttributeType.None)
				{
					// The previous card attribute is stored as a single bit, 1 << value, and None
					// is stored as 0. For example, value 3 is stored as 8. RestoreMultiData
					// decodes it by scanning bits.
					multiData.prevUseCardAbilityAttributeBit[slot] = (ushort)(1 << (int)actor.PrevUseCardAbilityAttribute);
				}
				else
				{
					multiData.prevUseCardAbilityAttributeBit[slot] = 0;
				}
				multiData.playerActionOrder[slot] = actor.ActionOrder;
				for (int j = 0; j < actor.PinchAutoAbilityFlags.Length; j++)
				{
					multiData.autoAbilityPinchFlags[slot, j] = actor.PinchAutoAbilityFlags[j];
				}
				
				int[,] statusEffectList = actor.GetStatusEffectEntries();
				for (int j = 0; j < statusEffectList.GetLength(0); j++)
				{
					multiData.statusEffectIds[slot, j] = statusEffectList[j, 0];
					// Turns are narrowed to sbyte and states to byte, so they must fit -128..127
					// and 0..255 to restore as written.
					multiData.statusEffectTurns[slot, j] = (sbyte)statusEffectList[j, 1];
					multiData.statusEffectStates[slot, j] = (byte)statusEffectList[j, 2];
					multiData.statusEffectParams[slot, j] = statusEffectList[j, 3];
				}
				
				var cardAbilityInfos = actor.CardAbilityInfos;
				for (int j = 0; j < cardAbilityInfos.Length; j++)
				{
					multiData.cardAbilityChargeTurns[slot, j] = (sbyte)cardAbilityInfos[j].chargeTurn;
					multiData.cardAbilityUseCounts[slot, j] = (ushort)cardAbilityInfos[j].useCount;
				}
				
				multiData.unRecoveryNum[slot] = (byte)actor.GetManaUnRecoveryNum();
				
				ElementAttributeType[] elementList = actor.ManaElements;
				// Each mana row is filled to its full width. Positions past the actor's element
				// count are written as None, and elements beyond the row width are not stored.
				for (int j = 0; j < multiData.manaElements.GetLength(1); j++)
				{
					if (j < elementList.Length)
					{
						multiData.manaElements[slot, j] = (int)elementList[j];
					}
					else
					{
						multiData.manaElements[slot, j] = (int)ElementAttributeType.None;
					}
				}
				
				int[] elementalGuageList = actor.ElementalGauge.GetOriginalValues();
				for (int j = 0; j < elementalGuageList.Length; j++)
				{
					multiData.elementalGauge[slot, j] = elementalGuageList[j];
				}
				
				multiData.manaUseNum[slot] = actor.ManaUseNum;
				
				for (int j = 0; j < actor.RevengeDamages.Length; j++)
				{
					multiData.playerRevengeDamages[slot, j] = actor.RevengeDamages[j];
				}
			}

			// The three random draw counts share playerActionType as bytes, at indices 0
			// (general), 1 (damage) and 2 (movement).
			multiData.playerActionType[0] = (byte)m_randCount;
			multiData.playerActionType[1] = (byte)m_damageRandCount;
			multiData.playerActionType[2] = (byte)m_movementRandCount;

			Array.Clear(multiData.enemyStatusEffectIds, 0, multiData.enemyStatusEffectIds.Length);
			Array.Clear(multiData.enemyStatusEffectTurns, 0, multiData.enemyStatusEffectIds.Length);
			Array.Clear(multiData.enemyStatusEffectStates, 0, multiData.enemyStatusEffectIds.Length);
			Array.Clear(multiData.enemyStatusEffectParams, 0, multiData.enemyStatusEffectIds.Length);
			
			// Enemies are stored by entry index. A missing actor is skipped, so its non-cleared
			// fields such as enemyHps keep their earlier values.
			for (int i = 0; i < _entryBattleCharaSpecList.Count; i++)
			{
				string		actorName = GetEnemyActorName( i );
				BattleActor actor	  = FindActor( actorName );
				if ( null == actor ) {
					continue;
				}

				multiData.enemyHps[i] = actor.Hp;
				multiData.enemyBps[i] = actor.Bp;
				multiData.enemyBpArmorDamages[i] = actor.BpArmorDamage;
				multiData.enemyBreakCounts[i] = (byte)actor.BreakCount;
				if (actor.Ai != null)
				{
					// The AI's counters 0..7 go to enemyAiCounters and 8..15 to enemyAiCounters2.
					for (int j = 0; j < 8; j++)
					{
						multiData.enemyAiCounters[i, j] = actor.Ai.Counters[j];
					}
					for (int j = 0; j < 8; j++)
					{
						multiData.enemyAiCounters2[i, j] = actor.Ai.Counters[8 + j];
					}
					multiData.enemyAiFlags[i] = actor.Ai.Flag;
					multiData.enemyAiSpCounters[i] = actor.Ai.SpCounter;
					multiData.enemyAiTakeDamageBit[i] = actor.Ai.TakeDamageBit;
					multiData.enemyAiTakeDamageAttributeBit[i] = actor.Ai.TakeDamageAttributeBit;
				}
				// The attribute bit is saved only for random-attribute enemies; otherwise 0 is
				// stored. Because RestoreMultiData applies only nonzero bits, a 0 leaves the
				// enemy's own attribute alone.
				if (actor.RandomAttribute)
				{
					multiData.enemyAttributeBit[i] = actor.ElementAttributeBit;
				}
				else
				{
					multiData.enemyAttributeBit[i] = 0;
				}
				multiData.enemyUnknownAttribute[i] = actor.UnknownAttribute;
				multiData.enemyAbsorbAttributeBit[i] = actor.AbsorbAttributeBit;
				multiData.enemyChangeAttributeBit[i] = actor.ChangeElementAttributeBit;
				multiData.enemyChangeBtCharaSpecId[i] = actor.ChangeBtCharaSpecId;
				
				int[,] enemyStatusList = actor.GetStatusEffectEntries();
				// Copies at most as many status entries as a storage row holds, whichever of the
				// two lengths is smaller.
				for (int j = Math.Min(enemyStatusList.GetLength(0), multiData.enemyStatusEffectIds.GetLength(1)), k = 0; k < j; k++)
				{
					multiData.enemyStatusEffectIds[i, k] = enemyStatusList[k, 0];
					multiData.enemyStatusEffectTurns[i, k] = (sbyte)enemyStatusList[k, 1];
					multiData.enemyStatusEffectStates[i, k] = (byte)enemyStatusList[k, 2];
					multiData.enemyStatusEffectParams[i, k] = enemyStatusList[k, 3];
				}
				
				byte[] debuffInvalidCountList = actor.DebuffInvalidCounts;
				for (int j = 0; j < debuffInvalidCountList.Length; j++)
				{
					multiData.enemyDebuffInvalidCounts[i, j] = debuffInvalidCountList[j];
				}
				// Stores 0 when IsNeedNotKill is true and 1 otherwise.
				multiData.enemyBoss[i] = (byte)(actor.IsNeedNotKill() ? 0 : 1);
			}

			m_enemyAiCommonCounters.CopyTo(multiData.enemyAiCommonCounters, 0);
		}
		/// <summary>
		/// Applies saved multi-battle data back onto the manager and actors. When bInit is true,
		/// every found actor gets OnRestore even without an HP or BP change. Change logs are
		/// written only while a DebugOutput instance exists.
		/// </summary>
		public void RestoreMultiData(bool bInit = false)
		{
			var multiData = Db.GetMultiBattleData();
			if ( null == multiData ) {
				return;
			}
			
			bool bDebug = false;
			if (DebugOutput.Instance != null) 
			{
				bDebug = true;
			}
						
			// The saved step replaces the current one. It is also the step passed to each
			// OnRestore call below.
			_step = (BattleStep)multiData.step;
			// All three generators are seeded from the same saved seed. The draw counts are
			// restored further down.
			m_rand.SetSeed(multiData.randSeed);
			m_playerDamageRand.SetSeed(multiData.randSeed);
			m_playerMovementRand.SetSeed(multiData.randSeed);
			m_turnNum = multiData.turnNum;
			m_chainNum = multiData.chainNum;
			m_breakNum = multiData.breakNum;
			m_deadNum = multiData.deadNum;

			for (int i = 0; i < m_multiBattleActorList.Count; i++)
			{
				BattleActor actor = m_multiBattleActorList[i];
				int slot = actor.PartySlot;

				int oldHp = actor.Hp;
				// OnRestore runs at most once per actor: when HP crosses from dead to alive or
				// alive to dead, or when bInit is set. For example, oldHp 0 and a saved 120
				// trigger it.
				actor.SetHp(multiData.playerHp[slot], true, true);
				if (oldHp <= 0 && multiData.playerHp[slot] > 0)
				{
					actor.OnRestore(_step, false, true);
				}
				else if (oldHp > 0 && multiData.playerHp[slot] <= 0)
				{
					actor.OnRestore(_step, false, true);
				}
				else if (bInit)
				{
					actor.OnRestore(_step, false, true);
				}
				if (bDebug && oldHp != multiData.playerHp[slot])
				{
					string strHpChangeLog = "Hp [" + oldHp + "] -> [" + multiData.playerHp[slot] + "] : Slot[" + slot + "]";
					DebugOutput.Instance.ErrorLogList.Add(strHpChangeLog);
				}
				if (bDebug && actor.ActionNum != multiData.playerActionNum[slot])
				{
					string strActionNumChangeLog = "ActionNum [" + actor.ActionNum + "] -> [" + multiData.playerActionNum[slot] + "] : Slot[" + slot + "]";
					DebugOutput.Instance.ErrorLogList.Add(strActionNumChangeLog);
				}
				actor.ActionNum = multiData.playerActionNum[slot];
				actor.NormalAttackNum = multiData.playerNormalAttackNum[slot];
				actor.PrevUseCardAbilityAttribute = ElementAttributeType.None;
				// Scans bits 0..Max-1 and keeps the highest set one. SaveMultiData writes at most
				// one bit, so this returns that attribute, or None when no bit in range is set.
				for (int j = 0; j < (int)ElementAttributeType.Max; j++)
				{
					if ((multiData.prevUseCardAbilityAttributeBit[slot] & (1 << j)) != 0)
					{
						actor.PrevUseCardAbilityAttribute = (ElementAttributeType)j;
					}
				}
				actor.ActionOrder = multiData.playerActionOrder[slot];
				bool[] pinchFlags = new bool[multiData.autoAbilityPinchFlags.GetLength(1)];
				for (int j = 0; j < pinchFlags.Length; j++)
				{
					pinchFlags[j] = multiData.autoAbilityPinchFlags[slot, j];
				}
				actor.SetPinchAutoAbilityFlags(pinchFlags);
				
				int sCount = multiData.statusEffectIds.GetLength(1);
				// Keeps slot positions: entries with id 0 stay null in the jagged array. The enemy
				// path below instead builds a compacted list.
				int[][] statusList = new int[sCount][];
				for (int j = 0; j < sCount; j++)
				{
					if (multiData.statusEffectIds[slot, j] != 0)
					{
						statusList[j] = new int[4];
						statusList[j][0] = multiData.statusEffectIds[slot, j];
						statusList[j][1] = multiData.statusEffectTurns[slot, j];
						statusList[j][2] = multiData.statusEffectStates[slot, j];
						statusList[j][3] = multiData.statusEffectParams[slot, j];
					}
				}
				actor.SetStatusEffectEntries(statusList);
				
				var cardAbilityInfos = actor.CardAbilityInfos;
				for (int j = 0; j < cardAbilityInfos.Length; j++)
				{
					cardAbilityInfos[j].chargeTurn = multiData.cardAbilityChargeTurns[slot, j];
					cardAbilityInfos[j].useCount = multiData.cardAbilityUseCounts[slot, j];
				}
				
				actor.SetManaUnRecoveryNum(multiData.unRecoveryNum[slot]);
				
				int[] elementList = new int[multiData.manaElements.GetLength(1)];
				for (int j = 0; j < elementList.Length; j++)
				{
					elementList[j] = multiData.manaElements[slot, j];
				}
				if (bDebug)
				{
					bool bChange = false;
					ElementAttributeType[] beforeElementList = actor.GetManaElements();
					for (int j = 0; j < beforeElementList.Length; j++)
					{
						if ((int)beforeElementList[j] != elementList[j])
						{
							bChange = true;
							break;
						}
					}
					
					if (bChange)
					{
						// Builds a 16-digit decimal log value with one digit per position,
						// element+1, and 0 past the end. For example, elements [2,0] give
						// 3100000000000000.
						long beforeHash = 0;
						for (int j = 0; j < 16; j++)
						{
							long data = (j < beforeElementList.Length) ? ((int)beforeElementList[j]) + 1: 0;
							beforeHash = beforeHash * 10 + data;	// 存在しにくいハッシュにするために*10をしている
						}
						
						long afterHash = 0;
						for (int j = 0; j < 16; j++)
						{
							long data = (j < elementList.Length) ? ((int)elementList[j]) + 1: 0;
							afterHash = afterHash * 10 + data;	// 存在しにくいハッシュにするために*10をしている
						}
						
						string strLog = "Element [" + beforeHash + "] -> [" + afterHash + "] : Slot[" + slot + "]";
						DebugOutput.Instance.ErrorLogList.Add(strLog);
					}
				}
				actor.SetManaElement(elementList);
				
				int[] elementalGuageList = new int[multiData.elementalGauge.GetLength(1)];
				for (int j = 0; j < elementalGuageList.Length; j++)
				{
					elementalGuageList[j] = multiData.elementalGauge[slot, j];
				}
				actor.ElementalGauge.Init(elementalGuageList);
				
				actor.ManaUseNum = multiData.manaUseNum[slot];
				
				for (int j = 0; j < actor.RevengeDamages.Length; j++)
				{
					actor.RevengeDamages[j] = multiData.playerRevengeDamages[slot, j];
				}
			}
			
			int restoredRandCount = multiData.playerActionType[0];
			int restoredDamageRandCount = multiData.playerActionType[1];
			int restoredMovementRandCount = multiData.playerActionType[2];
			if (bDebug)
			{
				if (restoredRandCount != m_randCount)
				{
					string strRandCountChangeLog = "RandCount [" + m_randCount + "] -> [" + restoredRandCount + "]";
					DebugOutput.Instance.ErrorLogList.Add(strRandCountChangeLog);
				}
				if (restoredDamageRandCount != m_damageRandCount)
				{
					string strDamageRandCountChangeLog = "damageRandCount [" + m_damageRandCount + "] -> [" + restoredDamageRandCount + "]";
					DebugOutput.Instance.ErrorLogList.Add(strDamageRandCountChangeLog);
				}
				if (restoredMovementRandCount != m_movementRandCount)
				{
					string strMovementRandCountChangeLog = "movementRandCount [" + m_movementRandCount + "] -> [" + restoredMovementRandCount + "]";
					DebugOutput.Instance.ErrorLogList.Add(strMovementRandCountChangeLog);
				}
			}
			m_randCount = restoredRandCount;
			m_damageRandCount = restoredDamageRandCount;
			m_movementRandCount = restoredMovementRandCount;
			// GUI refreshes run after all player state is applied. They cover only the local
			// player's mana, job gauge, card turns and status effects.
			UpdateManaGui();
			UpdateJobAbilityGauge();
			m_selfActor.UpdateCardAbilityTurnCountGui();
			m_selfActor.UpdateStatusEffectGui(false);

			// 敵の状態
			for (int i = 0; i < _entryBattleCharaSpecList.Count; i++)
			{
				string		actorName = GetEnemyActorName( i );
				BattleActor actor	  = FindActor( actorName );
				if ( null == actor ) {
					continue;
				}

				// For enemies, an HP crossing in either direction, a BP change or bInit leads to
				// at most one OnRestore call.
				int oldHp = actor.Hp;
				actor.SetHp(multiData.enemyHps[i], false, false);
				int oldBp = actor.Bp;
				actor.Bp = multiData.enemyBps[i];
				if (oldHp <= 0 && multiData.enemyHps[i] > 0)
				{
					// A revived enemy is reactivated, rebound and set idle before OnRestore, and
					// then gets a new HP bar.
					actor.chara.gameObject.SetActive(true);
					actor.chara.SetupBind();
					actor.SetStateIdle(true, -1, 0);
					actor.OnRestore(_step, false, true);
					Gui.CreateBattleEnemyHpBar(actor);
				}
				else if (oldHp > 0 && multiData.enemyHps[i] <= 0)
				{
					actor.OnRestore(_step, false, true);
				}
				else if (oldBp != multiData.enemyBps[i])
				{
					actor.OnRestore(_step, false, true);
				}
				else if (bInit)
				{
					actor.OnRestore(_step, false, true);
				}
				if (bDebug && oldHp != multiData.enemyHps[i])
				{
					string strHpChangeLog = "Hp [" + oldHp + "] -> [" + multiData.enemyHps[i] + "] : Enemy[" + i + "]";
					DebugOutput.Instance.ErrorLogList.Add(strHpChangeLog);
				}
				if (bDebug && oldBp != multiData.enemyBps[i])
				{
					string strBpChangeLog = "Bp [" + oldBp + "] -> [" + multiData.enemyBps[i] + "] : Enemy[" + i + "]";
					DebugOutput.Instance.ErrorLogList.Add(strBpChangeLog);
				}
				actor.BreakCount = multiData.enemyBreakCounts[i];
				actor.BpArmorDamage = multiData.enemyBpArmorDamages[i];
				if (actor.Ai != null)
				{
					for (int j = 0; j < 8; j++)
					{
						actor.Ai.Counters[j] = multiData.enemyAiCounters[i, j];
					}
					for (int j = 0; j < 8; j++)
					{
						actor.Ai.Counters[8 + j] = multiData.enemyAiCounters2[i, j];
					}
					actor.Ai.Flag = multiData.enemyAiFlags[i];
					actor.Ai.SpCounter = multiData.enemyAiSpCounters[i];
					actor.Ai.TakeDamageBit = multiData.enemyAiTakeDamageBit[i];
					actor.Ai.TakeDamageAttributeBit = multiData.enemyAiTakeDamageAttributeBit[i];
				}
				// Zero saved attribute or absorb bits leave the actor's current bits unchanged.
				// The other attribute fields are overwritten unconditionally.
				if (multiData.enemyAttributeBit[i] != 0)
				{
					actor.ElementAttributeBit = multiData.enemyAttributeBit[i];
				}
				if (multiData.enemyAbsorbAttributeBit[i] != 0)
				{
					actor.AbsorbAttributeBit = multiData.enemyAbsorbAttributeBit[i];
				}
				actor.UnknownAttribute = multiData.enemyUnknownAttribute[i];
				actor.SetChangeBtCharaSpecId(multiData.enemyChangeBtCharaSpecId[i]);
				actor.ChangeElementAttributeBit = multiData.enemyChangeAttributeBit[i];
				
				var statusList = new System.Collections.Generic.List<int[]>();
				for (int j = 0; j < multiData.enemyStatusEffectIds.GetLength(1); j++)
				{
					if (multiData.enemyStatusEffectIds[i, j] != 0)
					{
						statusList.Add(new int[]
							{
								multiData.enemyStatusEffectIds[i, j],
								multiData.enemyStatusEffectTurns[i, j],
								multiData.enemyStatusEffectStates[i, j],
								multiData.enemyStatusEffectParams[i, j]
							});
					}
				}
				actor.SetStatusEffectEntries(statusList.ToArray());
				
				for (int j = 0; j < multiData.enemyDebuffInvalidCounts.GetLength(1); j++)
				{
					actor.SetDebuffInvalidCount(j, multiData.enemyDebuffInvalidCounts[i, j]);
				}
			}
			
			// Restores the shared enemy AI counters saved by SaveMultiData.
			multiData.enemyAiCommonCounters.CopyTo(m_enemyAiCommonCounters, 0);
		}

		/// <summary>
		/// Remaining turn time is the limit minus the time elapsed since the turn start, floored at
		/// 0. Example: start 1000, limit 30000 and now 21000 give 10000. If server time is still
		/// before the start, the full limit is returned.
		/// </summary>
		public int MultiBattleTimeLeftOfTurn
		{
			get
			{
				ulong currentRealtime = Db.GetRealtimeFromServer();
				if (currentRealtime >= m_multiBattleTurnStartTime)
				{
					ulong elapsedTime = currentRealtime - m_multiBattleTurnStartTime;
					ulong remainTime = (elapsedTime <= m_multiBattleTurnLimitTime) ? (m_multiBattleTurnLimitTime - elapsedTime) : 0;
					return (int)remainTime;
				}
				return (int)m_multiBattleTurnLimitTime;
			}
		}

		/// <summary>
		/// Same countdown for the whole battle, measured from m_multiBattleStartTime against
		/// Party.GetBaseBattleTime.
		/// </summary>
		public int MultiBattleTimeLeft
		{
			get
			{
				ulong currentRealtime = Db.GetRealtimeFromServer();
				if (currentRealtime >= m_multiBattleStartTime)
				{
					ulong elapsedTime = currentRealtime - m_multiBattleStartTime;
					ulong remainTime = (elapsedTime <= Party.GetBaseBattleTime()) ? (Party.GetBaseBattleTime() - elapsedTime) : 0;
					return (int)remainTime;
				}
				return (int)Party.GetBaseBattleTime();
			}
		}

		public string GetPlayerCommandStr()
		{
			return GetSelfActor().CommandStr;
		}

		public void CancelMultiBattleCommand()
		{
			if (m_selfActor != null)
			{
				m_selfActor.CancelMultiBattleCommand();
			}
		}
#endregion

		/// <summary>
		/// Returns the actor's position in m_actorList, or -1 if it is absent.
		/// GetTargetByGlobalIndex reverses this and returns null for any out-of-range index.
		/// </summary>
		public int GetTargetGlobalIndex(BattleActor actor)
		{
			if (m_actorList.Contains(actor))
			{
				return m_actorList.IndexOf(actor);
			}
			return -1;
		}

		public BattleActor GetTargetByGlobalIndex(int globalIndex)
		{
			if (globalIndex < 0 || globalIndex >= m_actorList.Count)
			{
				return null;
			}
			return m_actorList[globalIndex];
		}
		
		/// <summary>
		/// 死亡通知
		/// </summary> 
		public void OnDead( BattleActor actor ) 
		{
			// 味方を挑発状態から外す
			if (App.IsPartyMode() && GetEnemyNum(true) == 0 && !actor.IsNeedNotKill())
			{
				// The finish camera plays only in party mode, once no enemies remain by
				// GetEnemyNum(true) and the dead actor is not IsNeedNotKill. It sets the flag read
				// by IsMultiFinishCamera.
				m_cameraManager.SetInterpolation(0f, Ixrelin.Field.CameraSequence.BlendType.Curve, true);
				m_cameraManager.InitAction("a_samon_Death1", actor, false, true);
				m_cameraManager.ChangeCamera(BattleCameraManager.CameraType.Action);
				m_isMultiFinishCamera = true;
				
				// The win sound name comes from the resident string multi_battleWinSe, defaulting
				// to empty.
				string actionName = Field.GetResidentString("multi_battleWinSe", string.Empty);
				string resourceName = Sound.GetSoundResourceName("Resident");
				Sound.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Field, resourceName, actionName, 1.0f, 0, 0, false, -1, 1f);
			}
			
			// Every active actor outside the dead actor's side drops any provoke status keyed to
			// the dead actor's index.
			for (int i = 0; i < m_actorList.Count; i++)
			{
				if (m_actorList[i].IsActive() && !m_actorList[i].IsParty(actor))
				{
					m_actorList[i].RemoveStatusEffectProvoke(actor.GetActorIndex());
				}
			}
		}

		public bool IsMultiFinishCamera()
		{
			return m_isMultiFinishCamera;
		}
		
		/// <summary>
		/// Returns the first active actor in m_actorList that is on baseActor's side and is not
		/// baseActor itself, or null if there is none.
		/// </summary>
		public BattleActor GetMultiRangeAttackEnemyActor(BattleActor baseActor)
		{
			BattleActor rangeActor = null;
			for (int i = 0; i < m_actorList.Count; i++)
			{
				BattleActor actor = m_actorList[i];
				if (actor != null)
				{
					if (actor.IsActive() && actor.IsParty(baseActor) && actor != baseActor)
					{
						rangeActor = actor;
						break;
					}
				}
			}
			return rangeActor;
		}
		
		/// <summary>
		/// Only player actors can match. An order above the actor count is clamped to that count;
		/// for example, with 2 actors, order 4 matches ActionOrder 2. An ActionOrder of 0 never
		/// matches any order from 1 up.
		/// </summary>
		public bool IsActionOrder(BattleActor actor, int order)
		{
			bool bRet = false;
			if (actor.IsPlayer())
			{
				if (order > m_multiBattleActorList.Count)
				{
					order = m_multiBattleActorList.Count;
				}
				if (actor.ActionOrder == order)
				{
					bRet = true;
				}
			}
			return bRet;
		}
	}
}
