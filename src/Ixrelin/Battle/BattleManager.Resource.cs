/*
 * Runs the battle's resource lifecycle and end-of-battle bookkeeping. `_UpdateResource` is a step
 * machine that moves `_resourceStep` at most one case per call, so it must be called repeatedly.
 * The setup path loads the chara specs named by the level sheet's eight tags, creates party
 * resources and one actor per entry, then waits for all of them. The teardown path removes actors
 * and party resources, unloads the specs and clears the lists. `EndBattle` writes the player's
 * state back into battle data (single mode) or copies escape and card-use data from multi battle
 * data (party mode), then resets per-battle fields. The seed methods give three RNGs one shared
 * seed and store it so the damage RNG can be replayed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.App;
using Ixrelin.Debug;
using Ixrelin.Sound;
using Ixrelin.Gui;
using Ixrelin.Party;

namespace Ixrelin.Battle {
	/// <summary>
	/// バトル管理クラス
	/// </summary>
	public partial class BattleManager : Ixrelin.Zone.BackgroundLoader,System.IDisposable,IManager {
		
		public void UpdateEnd() {
		}



		public void LateUpdate() {}
		public void LateUpdateEnd() {}


		/// <summary>
		/// When a `BattleTest` instance exists and reports an exit, the battle step is forced to
		/// `Escape`. The null check lets this run when no test instance exists.
		/// </summary>
		private void UpdateTest() {
			if(BattleTest.Instance != null && BattleTest.Instance.IsExitBattle()) {
				_step = BattleStep.Escape;
			}
		}


		/// <summary>
		/// 指定バトルシーンに必要なAPDB一覧を取得
		/// </summary>
		public static HashSet<string> GetLoadCharaSpecList(string battleSceneName) {
			// Looks up the level row for the scene and passes its eight tags to the array
			// overload. An unknown scene gives an empty set, not null.
			var chr = Ixrelin.DataSheet.LevelSheet.Find(battleSceneName);
			if (chr != null) {
				var array = new String[] { chr.GetTag0(),chr.GetTag1(),chr.GetTag2(),chr.GetTag3(),chr.GetTag4(),chr.GetTag5(),chr.GetTag6(),chr.GetTag7() };
				return GetLoadCharaSpecList(array);

			} else {
				return new HashSet<string>();
			}
		}
		/// <summary>
		/// 配列からAPDB一覧を取得
		/// </summary>
		public static HashSet<string> GetLoadCharaSpecList(string[] entryBtChSpecIds) {
			// Empty tags are skipped and tags with no config entry are dropped. The set stores
			// config keys, not tag ids, so duplicates collapse: tags "A","A","","B" whose keys are
			// kA and kB yield {kA, kB}, and each is loaded once.
			var charaSpecSet = new HashSet<string>();
			
			foreach (var v in entryBtChSpecIds) {
				if (v.Length > 0) {
					var a = ConfigSheet2.Find(v);
					if (a != null) {
						charaSpecSet.Add(a.GetKey());
					} else {
					}
				}
			}
			return charaSpecSet;
		}
		/// <summary>
		/// リソース制御
		/// </summary>
		private void _UpdateResource() {
			// Each call handles only the current case, and most cases either advance one step or
			// break to retry on the next call.
			switch(_resourceStep) {
					case ResourceStep.None:
					break;

				// Hides battle actors and allocates fresh lists before any loading starts.
				// `CreateActor` and the wait cases index into `_entryBattleCharaSpecList`.
				case ResourceStep.Init:
				//リソース読み込み
				App.Api.SetActiveBattleActors(false);
				_entryBattleCharaSpecList = new List<string>();
				_actorNameList = new HashSet<string>();
				_resourceStep = ResourceStep.LoadCharaSpec;
				break;

				case ResourceStep.LoadCharaSpec:
				// If the level row is missing, the machine jumps straight to `End`, which nulls
				// the lists and returns to `None` without loading anything.
				var battleChr = LevelSheet.Find(currentBattleScene);
					if (battleChr != null) {
						string[] entryBtChSpecIds = {	battleChr.GetTag0(),battleChr.GetTag1(),battleChr.GetTag2(),battleChr.GetTag3(),
																battleChr.GetTag4(),battleChr.GetTag5(),battleChr.GetTag6(),battleChr.GetTag7()};
					// 交換戦の場合は、使用するデーターが違うので、戦略データから取得しない
					if (!PvpTest) {
						// Keeps the raw tag ids, not config keys, and only those with a config
						// entry. An entry's position in this list is the index passed to
						// `GetEnemyActorName`. In PvP the list stays empty, so the enemy loops
						// later run zero times.
						foreach (var v in entryBtChSpecIds) {
							if (v.Length > 0 && ConfigSheet2.Find(v) != null) {
								_entryBattleCharaSpecList.Add(v);
							}
						}
					}

					_loadCharaSpecList = GetLoadCharaSpecList(entryBtChSpecIds);

						// `taskid` is overwritten on each call, so it holds only the id from the
						// last load request, and `LoadCharaSpecWait` polls that one id.
						foreach (var v in _loadCharaSpecList) {
							taskid = Loader.Api.LoadCharaSpec(v);
						}
						m_placementPlayerDistanceStart = battleChr.GetScale();
						m_placementPlayerDistanceEnd = battleChr.GetRatio();
						m_placementEnemyId = battleChr.GetSummary();

						if (App.Api.IsPartyMode()) {
							Party.Api.RefreshResource();
						}


						_resourceStep = ResourceStep.LoadCharaSpecWait;
					} else {
						_resourceStep = ResourceStep.End;
					}

				break;
				case ResourceStep.LoadCharaSpecWait:
					// Waits until the tracked load task no longer exists. In party mode it also
					// breaks and retries while party status is not none, and ends the loading icon
					// only once that clears.
					if (!App.Api.IsExistTaskId(taskid)) {
						if (App.Api.IsPartyMode()) {
							if (!Db.Api.IsPartyStatusNone()) {
								break;
							}
							Ixrelin.Gui.Api.EndLoadingIcon();
						}

						_resourceStep = ResourceStep.CreateActor;
					}
				break;


				case ResourceStep.CreateActor: {
					// Actor creation is held back, and retried on later calls, until party status
					// is none.
					if (!Db.Api.IsPartyStatusNone()) {
						break;
					}
					if (App.Api.IsPartyMode()) {

						// Empty formation slots are skipped. The ME slot uses the overload without
						// a member argument, and the other members pass their type.
						int[] formation = Party.Api.GetPartyType();
						for (int i = 0; i < formation.Length; i++) {
							Party.Api.PARTY_MEMBER_TYPE member = (Party.Api.PARTY_MEMBER_TYPE)formation[i];
							if (member == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_EMPTY) {
								continue;
							}
							if (member == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME) {
								Db.Api.CreatePartyResource(DbPartyManager.DbPartyTypes.DbPartyTypes_BATTLE);
							} else {
								Db.Api.CreatePartyResource(member, DbPartyManager.DbPartyTypes.DbPartyTypes_BATTLE);
							}

						}
					} else {
						Db.Api.CreatePartyResource(DbPartyManager.DbPartyTypes.DbPartyTypes_BATTLE);
						Db.Api.CreateSubPartyResource(DbPartyManager.DbPartyTypes.DbPartyTypes_BATTLE);
					}

					// PvP creates the player-controlled actor from the equipped job's chara spec
					// under the name for index 0. The entry list is empty in PvP, so the enemy
					// loop below does not reuse that name.
					if (PvpTest) {
						// プレイヤーのアクターを生成
						GameInstanceManager.CreateInstanceArg resource = new GameInstanceManager.CreateInstanceArg();
						resource.resource = Db.DbManager.Instance.partyManager.GetEquipmentJobCharaSpec();
						resource.callback = new GameInstanceManager.CreateInstanceCallBack(AppManager._i.appActorManager.delegateCreateActor);
						delegateCreateActorArg tag = new delegateCreateActorArg();
						tag.spec = Db.DbManager.Instance.partyManager.GetEquipmentJobCharaSpec();
						tag.mode = ActorMode.ActorMode_BATTLE;
						tag.fieldType = FieldControllerType.FieldControllerType_NONE;
						tag.cinemaType = CinemaControllerType.CinemaControllerType_NONE;
						tag.battleType = BattleControllerType.BattleControllerType_PLAYER;
						tag.talkType = TalkControllerType.TalkControllerType_NONE;
						tag.battleCharaSpec = "";
						resource.callbacktag = tag;
						string name = GetEnemyActorName(0);
						App.Api.CreateCharaInstanceCommand(name, resource);
						_actorNameList.Add(name);

					}

					// Each entry is created under the name for its index. The resource and spec
					// come from the config key, while `battleCharaSpec` carries the config id.
					for (int i = 0; i < _entryBattleCharaSpecList.Count; i++) {
						// Entries come only from non-empty tags that have a config entry, so the
						// lookup result is used without a null check.
						var data = ConfigSheet2.Find(_entryBattleCharaSpecList[i]);
						GameInstanceManager.CreateInstanceArg resource = new GameInstanceManager.CreateInstanceArg();
						resource.resource = data.GetKey();
						resource.callback = new GameInstanceManager.CreateInstanceCallBack(AppManager._i.appActorManager.delegateCreateActor);
						delegateCreateActorArg tag = new delegateCreateActorArg();
						tag.spec = data.GetKey();
						tag.mode = ActorMode.ActorMode_BATTLE;
						tag.fieldType = FieldControllerType.FieldControllerType_NONE;
						tag.cinemaType = CinemaControllerType.CinemaControllerType_NONE;
						tag.battleType = BattleControllerType.BattleControllerType_DEFAULT;
						tag.talkType = TalkControllerType.TalkControllerType_NONE;
						tag.battleCharaSpec = data.GetId();
						resource.callbacktag = tag;

						string name = GetEnemyActorName(i);
						App.Api.CreateCharaInstanceCommand(name, resource);
						_actorNameList.Add(name);
					}
					_resourceStep = ResourceStep.CreateActorWait;
					break;
				}


				case ResourceStep.CreateActorWait: {
					// Completion requires every enemy actor name to be found, main party status
					// none, and in party mode NPC1 to NPC3 statuses none. Any failure keeps the
					// step here for the next call.
					bool isComplete = true;
					for (int i = 0; i < _entryBattleCharaSpecList.Count; i++) {
						string name = GetEnemyActorName(i);
						if(App.Api.FindAppActor(name) == null) {
							isComplete = false;
							break;
						}
					}

					if (!Db.Api.IsPartyStatusNone()) {
						isComplete = false;
					}

					if (App.Api.IsPartyMode()) {
						if (!Db.Api.IsPartyStatusNone(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC1) ||
							!Db.Api.IsPartyStatusNone(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC2)||
							!Db.Api.IsPartyStatusNone(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC3)) {
							isComplete = false;
						}
					}

					if (isComplete) {
						_resourceStep = ResourceStep.EndRequestWait;
					}
				break;
				}

				// This case never changes the step, so the machine idles here until
				// `_resourceStep` is set to another value, such as `RemoveActor`, to begin
				// teardown.
				case ResourceStep.EndRequestWait:
				break;




				// Mirrors `CreateActor` in reverse. It removes the PvP actor at index 0, then the
				// enemy actors, then the sub and main party resources, then the party members
				// other than ME and EMPTY.
				case ResourceStep.RemoveActor: {
					if (PvpTest) {
						string name = GetEnemyActorName(0);
						GameInstanceManager.RemoveInstanceArg typedata = new GameInstanceManager.RemoveInstanceArg();
						typedata.callback = new GameInstanceManager.CreateInstanceCallBack(AppManager._i.appActorManager.delegateRemoveActor);
						typedata.callbacktag = null;
						App.Api.RemoveCharaInstanceCommand(name, typedata);
					}
					for (int i = 0; i < _entryBattleCharaSpecList.Count; i++) {
						string name = GetEnemyActorName(i);
						GameInstanceManager.RemoveInstanceArg typedata = new GameInstanceManager.RemoveInstanceArg();
						typedata.callback = new GameInstanceManager.CreateInstanceCallBack(AppManager._i.appActorManager.delegateRemoveActor);
						typedata.callbacktag = null;
						App.Api.RemoveCharaInstanceCommand(name, typedata);
					}
					Db.Api.RemoveSubPartyResource(DbPartyManager.DbPartyTypes.DbPartyTypes_BATTLE);
					Db.Api.RemovePartyResource(DbPartyManager.DbPartyTypes.DbPartyTypes_BATTLE);

					if (App.Api.IsPartyMode()) {
						int[] formation = Party.Api.GetPartyType();
						for (int i = 0; i < formation.Length; i++) {
							Party.Api.PARTY_MEMBER_TYPE member = (Party.Api.PARTY_MEMBER_TYPE)formation[i];
							if(member == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME || member == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_EMPTY) {
								continue;
							}
							Db.Api.RemovePartyResource(member, DbPartyManager.DbPartyTypes.DbPartyTypes_BATTLE);
						}
					}

					_resourceStep = ResourceStep.RemoveActorWait;
				break;
				}

				case ResourceStep.RemoveActorWait: {
					// Teardown is complete only when no enemy game object is still found and all
					// checked party statuses are none.
					bool isComplete = true;
					for (int i = 0; i < _entryBattleCharaSpecList.Count; i++) {
						string name = GetEnemyActorName(i);
						GameObject ob = App.Api.FindChrGameObject(name);
						if(ob) {
							isComplete = false;
						}
					}

					if (!Db.Api.IsPartyStatusNone()) {
						isComplete = false;
					}
					if (App.Api.IsPartyMode()) {
						if (!Db.Api.IsPartyStatusNone(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC1) ||
							!Db.Api.IsPartyStatusNone(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC2) ||
							!Db.Api.IsPartyStatusNone(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC3)) {
							isComplete = false;
						}
					}

					if (isComplete) {
						_resourceStep = ResourceStep.UnloadCharaSpec;
					}
				break;
				}
				case ResourceStep.UnloadCharaSpec:
					// The null check covers a list that `End` has already cleared. As with
					// loading, `charaspecUnloadTaskId` keeps only the last unload task id, and the
					// next step polls that id.
					if (_loadCharaSpecList != null) {
						foreach (var v in _loadCharaSpecList) {
							charaspecUnloadTaskId = Loader.Api.UnLoadCharaSpec(v);
						}
					}
				if (App.Api.IsPartyMode()) {
				}
				_resourceStep = ResourceStep.UnloadCharaSpecWait;
				break;

				case ResourceStep.UnloadCharaSpecWait:
				if (!Ixrelin.App.Api.IsExistTaskId(charaspecUnloadTaskId)) {
					_resourceStep = ResourceStep.End;
				}
				break;

				case ResourceStep.End: {
					// Drops all per-battle lists and removes and zeroes `resourceUnloadTaskId`
					// before returning to `None`, so a later `Init` starts clean.
					_entryBattleCharaSpecList = null;
					_loadCharaSpecList = null;
					_actorNameList = null;
					Ixrelin.App.Api.RemoveTaskId(resourceUnloadTaskId);
					resourceUnloadTaskId = 0;
					_resourceStep = ResourceStep.None;
				break;
				}
			}
		}



		/// <summary>
		/// In party mode, exiting goes through the party API rather than setting `_step` directly.
		/// </summary>
		public void RequestEscape() {
			if (App.Api.IsPartyMode()) {
				Party.Api.SetExitBattle();
			} else {
				_step = BattleStep.Escape;
			}
		}

		public void UpdateEscapeCheck() {

			// `m_MsgHandle` is passed by ref so the same box persists across calls. A result of -1
			// means no choice yet, so the method returns and is checked again later. 0 is yes and
			// 1 is no.
			int result = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle, "$msg_title_017", "$btl_msg_01", GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, GuiMessageBox.DefaultFromTextButtonSE, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
			if (result == -1) {
				return;
			}
			switch(result) {
				//はい
			case 0:
				// Choosing yes in party mode flags the exit through the party API and returns to
				// `PlayerTurn` instead of `Escape`.
				if (App.Api.IsPartyMode()) {
					Party.Api.SetExitBattle();
					_step = BattleStep.PlayerTurn;
				}else {
					_step = BattleStep.Escape;
				}
				break;

				//いいえ
			case 1:
				_step = BattleStep.PlayerTurn;
				break;
			}
		}


		public void EndBattle() {
			// Unhooks the touch-area handler and clears targeting and slow motion before any state
			// is copied out.
			Ixrelin.Gui.Api.RemoveBattleTouchAreaEvent( new GuiBattleMenu.TouchAreaEventHandler(TouchAreaEvent) );
			ClearCurrentTarget();
			m_battleSlow.End();
			var battleData = Db.Api.GetBattleData();

			if (!App.Api.IsPartyMode()) {
				

				//マナ色の保存を消す
				for (int i = 0; i < battleData.manaElements.Length; i++) {
					// Mana colours are reset to -1 first. They stay -1 when there is no player
					// actor; otherwise the copy below overwrites them.
					battleData.manaElements[i] = -1;
				}
				if (m_playerActor != null) {
					// 現在の状態より修正
					m_playerActor.OnBattleEnd();
					Db.Api.SetParameter(DbManager.ParameterType.Current_Hp, m_playerActor.Hp);

					// ステータス状態異常エフェクトと効果値一時保存
					// 一回クリア
					Array.Clear(battleData.statusEffectIds, 0, battleData.statusEffectIds.Length);
					Array.Clear(battleData.statusEffectTurns, 0, battleData.statusEffectTurns.Length);
					Array.Clear(battleData.statusEffectStates, 0, battleData.statusEffectStates.Length);
					Array.Clear(battleData.statusEffectParams, 0, battleData.statusEffectParams.Length);
					Array.Clear(battleData.statusEffectIds2, 0, battleData.statusEffectIds2.Length);
					Array.Clear(battleData.statusEffectTurns2, 0, battleData.statusEffectTurns2.Length);
					Array.Clear(battleData.statusEffectStates2, 0, battleData.statusEffectStates2.Length);
					Array.Clear(battleData.statusEffectParams2, 0, battleData.statusEffectParams2.Length);

					int[,] statusEntries = m_playerActor.GetStatusEffectEntries();
					int entryCount = statusEntries.GetLength(0);
					// The first 16 entries go to the primary arrays and the rest to the second
					// set. For example, 20 entries fill primary 0 to 15 and second 0 to 3. Turns
					// are narrowed to sbyte and states to byte.
					int max = Math.Min(entryCount, 16);
					for (int i = 0;i<max;++i) {
						battleData.statusEffectIds[i] = statusEntries[i, 0];
						battleData.statusEffectTurns[i] = (sbyte)statusEntries[i, 1];
						battleData.statusEffectStates[i] = (byte)statusEntries[i, 2];
						battleData.statusEffectParams[i] = statusEntries[i, 3];
					}
					if (16 < entryCount) {
						max = entryCount - 16;
						for (int i = 0; i < max; ++i) {
							int index = 16 + i;
							battleData.statusEffectIds2[i] = statusEntries[index, 0];
							battleData.statusEffectTurns2[i] = (sbyte)statusEntries[index, 1];
							battleData.statusEffectStates2[i] = (byte)statusEntries[index, 2];
							battleData.statusEffectParams2[i] = statusEntries[index, 3];
						}
					}


					// 元素ゲージを一時保存
					m_playerActor.ElementalGauge.GetOriginalValues().CopyTo(battleData.elementalGauge, 0);
					//マナ色の保存
					m_playerActor.ManaElements.CopyTo(battleData.manaElements, 0);
					//元素リベンジの保存
					m_playerActor.RevengeDamages.CopyTo(battleData.playerRevengeDamages, 0);
				}

				// 現在の状態より設定を行う
				BattleActor.CardAbilityInfo[] infos;
				// Ability points and per-card charge turns and use counts are copied for the main
				// and sub actor. The battle data arrays must be at least as long as
				// `CardAbilityInfos`.
				BattleActor player = FindActor(GetBattlePlayerName());
				if (player != null) {
					Db.Api.SetParameter(DbManager.ParameterType.Current_Ability_Point, player.ManaUseNum);
					infos = player.CardAbilityInfos;
					for (int i = 0; i < infos.Length; ++i) {
						battleData.cardAbilityChargeTurns[i] = (sbyte)infos[i].chargeTurn;
						battleData.cardAbilityUseCounts[i] = (ushort)infos[i].useCount;
					}
				}
				BattleActor sub = FindActor(GetBattlePlayerSubName());
				if (sub != null) {
					Db.Api.SetParameter(DbManager.ParameterType.Current_Ability_Point_Sub, sub.ManaUseNum);
					infos = sub.CardAbilityInfos;
					for (int i = 0; i < infos.Length; ++i) {
						battleData.subCardAbilityChargeTurns[i] = (sbyte)infos[i].chargeTurn;
						battleData.subCardAbilityUseCounts[i] = (ushort)infos[i].useCount;
					}
				}

				// Syncs mana between the two actors by fill ratio. If `Current_Job` is non-zero,
				// the player follows the sub; otherwise the sub follows the player. For example,
				// sub 30 of 60 gives 0.5, and a player max of 45 gives (int)(22.5 + 0.5) = 23. The
				// +0.5 rounds to nearest.
				if (player != null && sub != null) {
					if (Db.Api.GetParameter(DbManager.ParameterType.Current_Job) != 0) {
						float radio = (float)sub.ManaUseNum / (float)sub.JobAbilityUseManaUseNum;
						player.ManaUseNum = (int)(player.JobAbilityUseManaUseNum * radio + 0.5f);
						Db.Api.SetParameter(DbManager.ParameterType.Current_Ability_Point, player.ManaUseNum);
					} else {
						float radio = (float)player.ManaUseNum / (float)player.JobAbilityUseManaUseNum;
						sub.ManaUseNum = (int)(sub.JobAbilityUseManaUseNum * radio + 0.5f);
						Db.Api.SetParameter(DbManager.ParameterType.Current_Ability_Point_Sub, sub.ManaUseNum);
					}
				}
				battleData.playerJobChangeChargeTurn = m_playerJobChangeChargeTurn;
			} else {
				// Escape data is copied into both the battle data and the party manager's current
				// data. Card use counts are copied only for the first actor of type ME, using its
				// party slot.
				var multidata = Db.Api.GetMultiBattleData();
				if (multidata != null) {
					//逃げた敵を保存
					multidata.enemyEscapeActionIndex.CopyTo(battleData.enemyEscapeActionIndex, 0);
					multidata.enemyEscapeActionIndex.CopyTo(Party.PartyManager.Instance.current_data.battle_data.enemyEscapeActionIndex, 0);

					for (int i = 0; i < multidata.enemyEscapeCharaFlags.GetLength(0); i++) {
						for (int j = 0; j < multidata.enemyEscapeCharaFlags.GetLength(1); j++) {
							battleData.enemyEscapeCharaFlags[i, j] = multidata.enemyEscapeCharaFlags[i, j];
							Party.PartyManager.Instance.current_data.battle_data.enemyEscapeCharaFlags[i, j] = multidata.enemyEscapeCharaFlags[i, j];
						}
					}

					for (int i = 0; i < m_multiBattleActorList.Count; i++) {
						if (m_multiBattleActorList[i].PartyMemberType == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME) {
							int slot = m_multiBattleActorList[i].PartySlot;
							for (int j = 0; j < battleData.cardAbilityUseCounts.Length; ++j) {
								battleData.cardAbilityUseCounts[j] = multidata.cardAbilityUseCounts[slot, j];
								Party.PartyManager.Instance.current_data.battle_data.cardAbilityUseCounts[slot, j] = multidata.cardAbilityUseCounts[slot, j];
							}
							break;
						}
					}
				}
			}


			// Resets per-battle state: turn tracking, RNG counters and time scale. It also
			// destroys the root object and turns collision back on between the "Phy Bg" and "Phy
			// Character" layers.
			m_actionPriorityEnemyActorList.Clear();
			m_partyMemberTurn = false;
			m_selfActor = null;
			m_multiBattleActorList.Clear();
			m_multiBattleCurrentOrder = 0;
			m_multiBattleTurnLimitTime = 0;
			m_multiBattleTurnStartTime = 0;
			if (m_multiBattleActorCursorHandle != null) {
				Ixrelin.Effect.Api.SetEffectLoopOff(m_multiBattleActorCursorHandle);
			}

			m_randCount = 0;
			m_damageRandCount = 0;
			m_movementRandCount = 0;
			App.Api.SetTimeScale(1.0f);
			m_damageSourceManager.Clear();
			m_manaObjectManager.Clear();
			GameObject.Destroy(m_rootObject);
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Phy Bg"), LayerMask.NameToLayer("Phy Character"), false);
			m_isMultiFinishCamera = false;
			if (BgmManager.Instance.BgmEffectOn) {
				BgmManager.Instance.SetBgmEffect(false, 1000);
			}
		}
		

		/// <summary>
		/// BattleStepのセット用
		/// </summary>
		public BattleStep Step {
			// Write-only access to the battle step.
			set {
				_step = value;
			}
		}

		/// <summary>
		/// 擬似乱数の初期化
		/// </summary>
		/// <param name="init">初期化(連携戦ではここでの初期化のみ受け付ける)</param>
		private void SetRandomSeed(bool init = false) {
			// A party battle with `init` set uses the shared initial seed. Every other call seeds
			// from the clock ticks plus the tick count, truncated to uint with wraparound.
			uint _seed = 0;
			if (App.Api.IsPartyMode() && init) {
				_seed = Party.Api.GetInitSeed();

			} else {
				_seed = (System.UInt32)DateTime.Now.Ticks + (UInt32)Environment.TickCount;
			}

			// All three generators get the same seed, and it is stored in the mode's battle data
			// so that `ResetPlayerDamageRandomSeed` can restore it.
			m_rand.SetSeed(_seed);
			m_playerDamageRand.SetSeed(_seed);
			m_playerMovementRand.SetSeed(_seed);

			if (App.Api.IsPartyMode()) {
				var battleData = Db.Api.GetMultiBattleData();
				battleData.randSeed = _seed;
			} else {
				var battleData = Db.Api.GetBattleData();
				battleData.randSeed = _seed;
			}
		}

		/// <summary>
		/// プレイヤーのダメージ乱数を戦闘開始時点で戻す
		/// ※リトライ用
		/// </summary>
		public void ResetPlayerDamageRandomSeed() {
			// Single mode only. It re-seeds the damage RNG from the stored seed and zeroes its
			// counter, so damage rolls repeat from the start of the battle.
			if (!App.Api.IsPartyMode()) {
				var battleData = Db.Api.GetBattleData();
				m_playerDamageRand.SetSeed(battleData.randSeed);
				m_damageRandCount = 0;
			}
		}

		public void SaveData() {
			// Nothing is saved in the tutorial or once the step has reached `Result_Check` or any
			// later enum value. In party mode nothing is saved either.
			if (Db.Api.IsTutorial() || _step >= BattleStep.Result_Check) {
				return;
			}

			if (App.Api.IsPartyMode()) {
			} else {
				SaveSingleData();
			}
		}

	}
}
