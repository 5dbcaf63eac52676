/*
 * Runs the whole battle as a state machine, one frame per call: it first handles a pending start
 * request, updates resources and lets an active tutorial manager take the frame, then does one
 * frame of work for the current _step. Init sets up actors, placement, camera and save state, and
 * the following steps move through the encounter camera, menu creation and opening effects into
 * the turn loop: fairy turn, player turn and enemy turn in single play, or CheckMultiBattleCmd and
 * MultiBattleInput in party mode. The battle leaves through the win and result steps, the escape
 * steps or the continue flow, and ends idling at Exit. Steps share m_playerActor, m_targetActor,
 * the touch-input flags and the m_actionStepWait timer, which is used as both a countdown and a
 * count-up. m_guiTouchComponent.Update runs at the end of each frame that no case returns from
 * early.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Common;
using Ixrelin.Debug;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Gui;
using Ixrelin.Script;
using Ixrelin.App;
using Ixrelin.Sound;
using Ixrelin.Effect;
using Ixrelin.Party;

namespace Ixrelin.Battle
{
	public partial class BattleManager : Zone.BackgroundLoader, IDisposable, IManager
	{
		//============================================================
		// INTERFACE
		//------------------------------------------------------------
		// Methods
		//------------------------------------------------------------
		public void Update()
		{
			// A pending start request is handled before resources are updated and before the step
			// switch runs in the same frame.
			if ( requestStartBattle ) {
				StartBattle();
			}

			_UpdateResource();

			// While a tutorial manager exists and its Update returns true, the rest of the frame
			// is skipped, including the step switch and the touch component update, so the battle
			// holds on its current step.
			if ( m_tutorialManager != null ) {
				if ( m_tutorialManager.Update() ) {
					return;
				}
			}

			// Each case does one frame of work and most only advance when a wait condition holds,
			// so the same case runs again next frame otherwise. A few transitions go through the
			// Step property instead of the _step field.
			switch ( _step ) {
			case BattleStep.None:
				break;
			case BattleStep.Init:
				{
					// ダメージ乱数計算回数をリセット
					m_randCount = 0;
					m_damageRandCount = 0;
					m_movementRandCount = 0;
					// The debug error log list is emptied at the start of every battle, but only
					// when a debug output instance exists.
					if ( DebugOutput.Instance != null ) {
						DebugOutput.Instance.ErrorLogList.Clear();
					}

					// The resident value defaults to 1, so any positive value, including the
					// default, turns the flag on.
					m_multiBattleIgnoreMemberActionCamera = Field.Api.GetResidentInteger("multi_ignoreOtherActionCamera", 1) > 0;
					// 協力プレイの場合はロードの待ち前にスタンプを表示
					if( Field.Api.IsCoop() ) {
						// 誰かの戦闘開始演出フェード中にバトルループにならないようにフェードを削除
						if( Gui.Api.IsExistFade(Resident.sc_CoopBattleStartFade) ) {
							Gui.Api.RemoveFadeInstance(Resident.sc_CoopBattleStartFade);
						}
						// In coop play the stamp buttons of the action-sequence layer are shown
						// and the menu layer is hidden; EscapeWait hides the action-sequence layer
						// again.
						Gui.Api.ShowHideStampButtonLayer( Gui.Api.StampLayer.ActionSequence, true );
						Gui.Api.ShowHideStampButtonLayer( Gui.Api.StampLayer.Menu, false );
					}
					Db.DbManager.TemporarySaveData temporarySaveData = Db.Api.GetTemporarySaveData();
					// The index is unsigned, so any nonzero value removes the "CoopBattleStart"
					// delayed loading icon from the Resource layer.
					if ( temporarySaveData.partyQuestServerUniqueIndex > 0u ) {
						Gui.Api.RemoveDelayLoadingIcon( NowLoadingManager.Layer.Resource, "CoopBattleStart" );
					}

					// マルチバトルの場合はスナップ送信して序盤情報を更新
					if( App.Api.IsPartyMode() ) {
						Party.Api.SetUpSnap(true, false);
						Party.Api.SetBattleReady( true );
						Party.Api.SetForceBattleStep( false, null, 0 );
					}
					// BattleTutorialManager を生成
					if ( Db.Api.IsTutorial() &&
							Db.Api.GetTutorialStep() >= Db.DbManager.TutorialStep.Tutorial_004 &&
							Db.Api.GetTutorialStep() <= Db.DbManager.TutorialStep.Tutorial_013 ) {

						// A tutorial manager exists only for tutorial steps 004 through 013
						// inclusive. An existing manager is reused and re-initialized. Outside
						// that range it is destroyed and nulled, which also turns off the early
						// return at the top of Update.
						if ( m_tutorialManager == null ) {
							m_tutorialManager = new BattleTutorialManager();
						}
						m_tutorialManager.Init();
					} else {
						if ( m_tutorialManager != null ) {
							m_tutorialManager.Destroy();
							m_tutorialManager = null;
						}
					}

					// From here on, the background physics layer and the character physics layer
					// no longer collide with each other.
					Physics.IgnoreLayerCollision( LayerMask.NameToLayer("Phy Bg"), LayerMask.NameToLayer("Phy Character"), true );

					// The seed is only reset when there is no battle to resume, that is when
					// client save data is disabled or holds no battle data.
					if ( !Db.Api.IsEnableClientSaveData() || Db.Api.HasBattleData() == false ) {
						SetRandomSeed(true);
					}

					// バトルカメラマネージャ作成
					CreateCameraManager();

					// Per-battle counters are reset here. The turn count starts at 1 and is
					// incremented at the end of an enemy turn in EnemyTurnStartWait. The
					// job-change charge turn comes from the saved battle data, not from a
					// constant.
					_enableUnloadRequest = true;
					m_turnNum = 1;
					m_chainNum = 0;
					m_breakNum = 0;
					m_deadNum = 0;
					m_preciseTime = new Ixrelin.Common.PreciseTime();
					m_lastEnemyEscape = false;
					Array.Clear(m_enemyAiCommonCounters, 0, m_enemyAiCommonCounters.Length);
					m_playerJobChangeChargeTurn = Db.Api.GetBattleData().playerJobChangeChargeTurn;
					m_playerJobChangeThroughTurn = 0;
					m_fairyHour = Db.Api.IsFariyHour();
					Gui.Api.EndEncountFilter();

					m_boss = false;
					// A scene missing from LevelSheet gets none of the flags read from its row below.
					LevelSheet.LevelRecord row = LevelSheet.Find( currentBattleScene );
					if ( row != null ) {
						// Any nonzero rank marks a boss battle. The boss flag picks the longer
						// shadow length below and changes how the camera frames acting enemies
						// later in the battle.
						m_boss = (row.GetRank() != 0 );
					}
					// The shadow length is a resident float, 50 by default for boss battles and 25
					// otherwise.
					Field.Api.SetupDynamicShadow(	Field.Api.FieldDynamicShadowLayer.Field, 
													true, 
													m_boss ? Field.Api.GetResidentFloat("DynamicShadow_BattleBossLength", 50.0f) : Field.Api.GetResidentFloat("DynamicShadow_BattleNormalLength", 25.0f));
					// Field actors and field effects are deactivated and battle actors activated,
					// so only the battle set is live while the battle runs.
					App.Api.SetActiveFieldActors(App.Api.ActiveFieldActorsLayer.Application, false );
					Effect.Api.SetEffectActive(Effect.Constants.EffectLayer.Field, false);
					App.Api.SetActiveBattleActors(true);

					// One root object is shared by the damage source manager and the mana object
					// manager. It is assigned before the mana manager's Init, and the debug PvP
					// card planes are parented under it as well.
					m_rootObject = new GameObject("Battle");
					m_damageSourceManager.RootObject = m_rootObject;
					m_manaObjectManager.RootObject = m_rootObject;
					m_manaObjectManager.Init();

					// Chaos battles are the single scene named in the literal or any scene whose
					// row has grade 1. In a chaos battle the player's z offset is reversed and
					// enemies take their height from the sheet instead of a ground raycast. Grade
					// 2 gives the shadow-blank flag and any nonzero tier the force-all-camera
					// flag.
					m_chaosBattle = ( currentBattleScene == "btsc_03032" || (row != null && row.GetGrade() == 1) );
					m_shadowBlankBattle = ( row != null && row.GetGrade() == 2 );
					m_forceAllCameraBattle = ( row != null && row.GetTier() != 0 );

					// When the Current_Job parameter is nonzero, the main and sub actors are
					// looked up by each other's names. CheckChara resets the parameter to 0 after
					// an escape.
					if( Db.Api.GetParameter(DbManager.ParameterType.Current_Job) != 0 ) {
						m_playerActor = FindActor(GetBattlePlayerSubName());
						m_playerActorSub = FindActor(GetBattlePlayerName());
					} else {
						m_playerActor = FindActor(GetBattlePlayerName());
						m_playerActorSub = FindActor(GetBattlePlayerSubName());
					}

					// placementEnemyRow may be null; enemy placement below checks for that, and
					// the party branch then uses zero icon angles.
					FloatRecordSheet.FloatRecord placementEnemyRow = FloatRecordSheet.Find(m_placementEnemyId);

					// Solo placement only: party mode places the player in the member loop below.
					// The player starts at the base position, moved along z by a random distance,
					// backward in chaos battles and forward otherwise.
					if ( m_playerActor != null && !App.Api.IsPartyMode() ) {
						Animator animator = m_playerActor.chara.GetAnimatorComponent();
						animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
						m_playerActor.Init(string.Empty, 0, -1, -1);
						Vector3 playerPosition = _basePosition;
						float value = GetPlayerAreaRandomDistance();
						if ( m_chaosBattle ) {
							playerPosition.z -= value;
						} else {
							playerPosition.z += value;
						}

						RaycastHit hit;
						float characterHeight = ( m_playerActor.chara.GetCharacterControllerComponent() != null ) ? m_playerActor.chara.GetCharacterControllerComponent().height : 2.0f;
						// The ray starts half a character height above the position and is one
						// height long, so ground up to half a height below the base point is
						// found. For example, with the 2.0 fallback the ray starts 1.0 above and
						// reaches 1.0 below. With no hit the y of the base position is kept.
						if ( Physics.Raycast(playerPosition + Vector3.up * characterHeight * 0.5f, Vector3.down, out hit, characterHeight, 1 << LayerMask.NameToLayer("Phy Bg")) ) {
							playerPosition.y = hit.point.y;
						}
						m_playerActor.chara.SetPosition(playerPosition);
					}
					
					// The sub actor is initialized like the main actor but hidden, both through
					// the character's OnSetActive and by deactivating its GameObject.
					if ( m_playerActorSub != null ) {
						Animator animator = m_playerActorSub.chara.GetAnimatorComponent();
						animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

						m_playerActorSub.Init(string.Empty, 0, -1, -1);
						m_playerActorSub.chara.OnSetActive(false);
						m_playerActorSub.chara.gameObject.SetActive(false);
					}

					// In party mode the local player's actor is kept as m_selfActor and gets a
					// cursor effect bound to it. MultiBattleInputStartWait restores m_playerActor
					// from m_selfActor after the player turns have moved it to other members.
					if( App.Api.IsPartyMode() ){
						m_selfActor = m_playerActor;

						Effect.Api.CreateInstanceArg createKeyArg = new Effect.Api.CreateInstanceArg();
						createKeyArg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident,string.Empty);
						createKeyArg.m_strSubResource = "m_cursor_001";
						createKeyArg.m_BindActor = m_selfActor.chara.gameObject;
						m_multiBattleActorCursorHandle = Effect.Api.CreateInstance(createKeyArg);

						Db.Api.CalcPartyPlayerStatus();

						// Float values 33 to 36 give a Y angle for each party slot 0 to 3. Without
						// a placement row all four angles are zero.
						float[] iconAngleY = ( placementEnemyRow != null ) ? new float[] { placementEnemyRow.GetFloatValue33(), placementEnemyRow.GetFloatValue34(), placementEnemyRow.GetFloatValue35(), placementEnemyRow.GetFloatValue36() } : new float[4];
						int[] partyTypeArray = Party.Api.GetPartyType();
						int partyCount = 0;
						// Slots of the empty type are skipped. The ME type maps to m_playerActor
						// and the other types are found by member name. Found members are appended
						// in party-type order, and each one's party order is its index in
						// m_multiBattleActorList.
						for( int cnt = 0; cnt < partyTypeArray.Length; ++cnt ) {
							Party.Api.PARTY_MEMBER_TYPE type = (Party.Api.PARTY_MEMBER_TYPE)partyTypeArray[cnt];
							if(type == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_EMPTY ) {
								continue;
							}
							BattleActor member = null;
							if( type == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME ) {
								member = m_playerActor;
							} else {
								member = FindActor(GetMultiMemberPlayerName(type));
							}

							if ( member != null ) {
								Animator animator = member.chara.GetAnimatorComponent();
								animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
								member.Init(string.Empty, 0, -1, -1);
								Vector3 playerPosition = _basePosition;
								float value = GetPlayerAreaRandomDistance();
								playerPosition.z += value;

								float angleY = iconAngleY[member.PartySlot];
								// The rotation is applied to the whole position vector, so the
								// member is rotated about the world origin, not about the base
								// position. For example, a position of (0, 0, 5) rotated by 90
								// degrees becomes (5, 0, 0).
								playerPosition = Quaternion.Euler(0f, angleY, 0f) * playerPosition;

								RaycastHit hit;
								float characterHeight = ( member.chara.GetCharacterControllerComponent() != null ) ? member.chara.GetCharacterControllerComponent().height : 2.0f;
								if ( Physics.Raycast(playerPosition + Vector3.up * characterHeight * 0.5f, Vector3.down, out hit, characterHeight, 1 << LayerMask.NameToLayer("Phy Bg")) ) {
									playerPosition.y = hit.point.y;
								}
								member.chara.SetPosition(playerPosition);
								m_multiBattleActorList.Add(member);

								member.SetPartyOrder(m_multiBattleActorList.Count - 1);

								partyCount++;
							}
						}
					}

					System.Func<float>[] enemyPositionX = null;
					System.Func<float>[] enemyPositionY = null;
					System.Func<float>[] enemyPositionZ = null;
					System.Func<float>[] enemyAngleY = null;

					// Each enemy slot 0 to 7 uses four consecutive sheet values: X, Y, Z and the Y
					// angle, so slot i reads values 4i+1 to 4i+4. The Y getters are only bound in
					// chaos battles. The getters are stored as delegates and called per enemy
					// below.
					if( placementEnemyRow != null ) {
						enemyPositionX = new System.Func<float>[] { placementEnemyRow.GetFloatValue1,
																	placementEnemyRow.GetFloatValue5,
																	placementEnemyRow.GetFloatValue9,
																	placementEnemyRow.GetFloatValue13,
																	placementEnemyRow.GetFloatValue17,
																	placementEnemyRow.GetFloatValue21,
																	placementEnemyRow.GetFloatValue25,
																	placementEnemyRow.GetFloatValue29 };
						
						if(m_chaosBattle) {
							enemyPositionY = new System.Func<float>[] { placementEnemyRow.GetFloatValue2,
																		placementEnemyRow.GetFloatValue6,
																		placementEnemyRow.GetFloatValue10,
																		placementEnemyRow.GetFloatValue14,
																		placementEnemyRow.GetFloatValue18,
																		placementEnemyRow.GetFloatValue22,
																		placementEnemyRow.GetFloatValue26,
																		placementEnemyRow.GetFloatValue30 };
						}

						enemyPositionZ = new System.Func<float>[] { placementEnemyRow.GetFloatValue3,
																	placementEnemyRow.GetFloatValue7,
																	placementEnemyRow.GetFloatValue11,
																	placementEnemyRow.GetFloatValue15,
																	placementEnemyRow.GetFloatValue19,
																	placementEnemyRow.GetFloatValue23,
																	placementEnemyRow.GetFloatValue27,
																	placementEnemyRow.GetFloatValue31 };

						enemyAngleY = new System.Func<float>[] { placementEnemyRow.GetFloatValue4, 
																 placementEnemyRow.GetFloatValue8, 
																 placementEnemyRow.GetFloatValue12,
															 	 placementEnemyRow.GetFloatValue16, 
																 placementEnemyRow.GetFloatValue20,
																 placementEnemyRow.GetFloatValue24,
																 placementEnemyRow.GetFloatValue28,
																 placementEnemyRow.GetFloatValue32 };
					}

					RaycastHit hitInfo = new RaycastHit();
					int layerMask = 1 << LayerMask.NameToLayer("Phy Bg");

					// deckIndex counts enemies whose ConfigSheet2 row has a nonzero exciting
					// value. It is incremented before Init, so the first such enemy gets 0 and
					// enemies without the flag get the current count, or -1 before any flagged
					// enemy. For example, specs flagged, unflagged, flagged get 0, 0 and 1.
					int deckIndex = -1;
					for ( int i = 0; i < _entryBattleCharaSpecList.Count; ++i ) {
						string name = GetEnemyActorName(i);
						BattleActor actor = FindActor(name);
						if ( actor != null ) {
							if( placementEnemyRow != null ) {
								if( enemyPositionX[i] != null && enemyPositionZ[i] != null ) {
									// Enemies start at height 5.0 and are dropped onto the
									// background with an unbounded downward ray. If the ray
									// misses, the height stays at 5.0. Chaos battles use the sheet
									// Y instead.
									Vector3 position = new Vector3(enemyPositionX[i](), 5.0f, enemyPositionZ[i]());
									if(m_chaosBattle && enemyPositionY != null) {
										position.y = enemyPositionY[i]();
									} else if(Physics.Raycast(position, Vector3.down, out hitInfo, float.PositiveInfinity, layerMask) == true) {
										position.y = hitInfo.point.y;
									}
									actor.SetPlacementPos( position );
								}
								if( enemyAngleY[i] != null ) {
									actor.chara.transform.localEulerAngles = new Vector3( 0, enemyAngleY[i](), 0 );
								}
							}

							Animator animator = actor.chara.GetAnimatorComponent();
							animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
							ConfigSheet2.Record enemyRow = ConfigSheet2.Find(this._entryBattleCharaSpecList[i]);
							if ( enemyRow != null && enemyRow.GetExciting() != 0 ) {
								deckIndex++;
							}

							actor.Init(_entryBattleCharaSpecList[i], m_enemyLevel, i, deckIndex);
							// Every enemy starts out targeting the player actor found above.
							actor.TargetActor = m_playerActor;
							actor.SetStateIdle(true);
							Motion.PhysicsController physicsController = actor.chara.GetPhysicsControllerComponent();
							if ( physicsController ) {
								physicsController.Reset(1.0f);
							}
						}
					}

					// プレイヤーＰｖＰモード(debug)
					if ( PvpTest ) {
						int i = 0;
						string name = GetEnemyActorName(i);
						BattleActor actor = FindActor(name);
						if ( actor != null ) {
							if( placementEnemyRow != null ) {
								if( enemyPositionX[i] != null && enemyPositionZ[i] != null ) {
									Vector3 position = new Vector3(enemyPositionX[i](), 5.0f, enemyPositionZ[i]());
									if(m_chaosBattle && enemyPositionY != null) {
										position.y = enemyPositionY[i]();
									} else if(Physics.Raycast(position, Vector3.down, out hitInfo, float.PositiveInfinity, layerMask) == true) {
										position.y = hitInfo.point.y;
									}
									actor.SetPlacementPos( position );
								}
								if( enemyAngleY[i] != null ) {
									actor.chara.transform.localEulerAngles = new Vector3( 0, enemyAngleY[i](), 0 );
								}
							}
							Animator animator = actor.chara.GetAnimatorComponent();
							animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

							actor.Init(string.Empty, m_enemyLevel, i, -1);
							actor.TargetActor = m_playerActor;
							actor.SetStateIdle(true);
							Motion.PhysicsController physicsController = actor.chara.GetPhysicsControllerComponent();
							if ( physicsController ) {
								physicsController.Reset(1.0f);
							}
						}
					}
					m_lastBattle = IsLastBattle();
					m_lastBgmVolumeChanged = false;

					// Trial mode forces full auto attack and tutorials force it off. Otherwise
					// m_autoAttack keeps whatever value it already had.
					if ( App.Api.IsTrialMode() == true ) {
						m_autoAttack = AutoAttackType.FullAutoAttack;
					} else if ( Db.Api.IsTutorial() ) {
						m_autoAttack = AutoAttackType.Off;
					}
					bool useBattleState = true;

					// A solo battle with saved battle data resumes. The encounter path runs only
					// if the saved step was still Init, and nothing is saved here. Party battles
					// and fresh battles initialize element influence and save at once.
					if ( !App.Api.IsPartyMode() && Db.Api.IsEnableClientSaveData() && Db.Api.HasBattleData() == true ) {
						Db.DbManager.BattleData battleData = Db.Api.GetBattleData();
						useBattleState = (battleData.step == (int)BattleStep.Init);
					} else {
						InitElementInfluence();
						SaveData();
					}

					// The previous multi-battle data is saved only on the first snap.
					if( Party.Api.IsFirstSnap() ) SaveMultiData();	//マルチバトル前回データ保存
					
					Gui.Api.ShowHideBillboard(false);

					Vector3 lookAtDirection;

					// Fresh start: the first active enemy in m_actorList becomes the player's
					// target. At least one active enemy must exist, because the target is
					// dereferenced below. Party mode copies that target into m_targetActor, while
					// solo play picks one through UpdateSelectedTarget.
					if ( useBattleState ) {
						// 初遭遇演出
						Gui.Api.RemoveDelayLoadingIcon(NowLoadingManager.Layer.TopLevel, "TopLevel");
						m_playerActor.onEncount();
						for ( int i = 0; i < m_actorList.Count; ++i ) {
							BattleActor actor = m_actorList[i];
							if(actor != null && actor.IsEnemy() && actor.IsActive()) {
								m_playerActor.TargetActor = actor;
								break;
							}
						}
						if( App.Api.IsPartyMode() ) {
							m_targetActor = m_playerActor.TargetActor;
						} else {
							// 初期対象決定
							UpdateSelectedTarget();
						}

						// プレイヤーの向きを設定
						lookAtDirection = m_playerActor.TargetActor.chara.transform.position - m_playerActor.chara.transform.position;
						// The height difference is zeroed so that LookRotation only turns the
						// actor about the vertical axis and it stays upright.
						lookAtDirection.y = 0.0f;
						m_playerActor.chara.transform.rotation = Quaternion.LookRotation( lookAtDirection );

						// パーティメンバーの向きを設定
						for(int cnt =0; cnt < m_multiBattleActorList.Count; ++cnt ) {
							BattleActor member =m_multiBattleActorList[cnt];

							if(member.IsMultiMember()) {
								lookAtDirection = m_playerActor.TargetActor.chara.transform.position - member.chara.transform.position;
								lookAtDirection.y = 0.0f;
								member.chara.transform.rotation = Quaternion.LookRotation( lookAtDirection );

								member.onEncount();
								member.TargetActor = m_playerActor.TargetActor;
							}
						}

						// フェアリーバディ生成
						InitFairyActor();

						// Boss and non-boss battles both set up target select and then switch to
						// the Sequence camera. EncountCameraWait waits for that camera to end.
						if ( m_boss ) {
							m_cameraManager.InitTargetSelect(m_boss, m_playerActor, m_playerActor.TargetActor);
							m_cameraManager.CameraSequence.Charactor = m_playerActor.chara;
							m_cameraManager.ChangeCamera(BattleCameraManager.CameraType.Sequence);
						} else {
							m_cameraManager.InitTargetSelect(m_boss, m_playerActor, m_playerActor.TargetActor);
							m_cameraManager.CameraSequence.Charactor = m_playerActor.chara;
							m_cameraManager.ChangeCamera(BattleCameraManager.CameraType.Sequence);
						}
						_step = BattleStep.EncountCameraWait;

					// バトル中断時の復帰
					} else {
						// A battle resumed mid-fight skips the encounter camera and goes straight
						// to menu creation.
						Gui.Api.CreateBattleMenu();
						LoadPlayerCardResources();
						_step = BattleStep.MenuCreateWait;
					}

					// Touch state bits are cleared before the first camera update of the battle.
					m_guiTouchComponent.m_stateBit = 0;
					UpdateCamera();
				}
				break;
			case BattleStep.EncountCameraWait:
				UpdateCamera();
				if ( m_cameraManager.IsEnd() ) {
					// The debug skip flag jumps straight from the encounter to Result, bypassing
					// the whole fight.
					if ( DebugParameter.skip ) {
						_step = BattleStep.Result;
					} else {
						Gui.Api.CreateBattleMenu();
						LoadPlayerCardResources();
						_step = BattleStep.MenuCreateWait;
					}
				}
				break;
			case BattleStep.MenuCreateWait:
				// バトルメニューとカード２Ｄ表示の準備開始待ち
				if ( Gui.Api.IsBattleMenuCreated() && GuiManager.Instance.cardManager.IsLoaded() && GuiManager.Instance.cardManager.IsCreated() ) {
					Gui.Api.ShowBattleMenu(m_playerActor.JobType, m_playerActor.GetAbilityButtonInfo(), m_playerActor.GetJobAbilityTextResourceId(), BattleUtility.GetJobUseAttributeArray(m_playerActor.Deck, false),
											m_playerActor.Hp, m_playerActor.HpMax, m_playerActor.ManaUseNum, m_playerActor.JobAbilityUseManaUseNum, false);
					GuiBattleMenu.Instance.SetJobChangeChargeTurn( m_playerJobChangeChargeTurn, true );
					UpdateSubJobElementRing();
					_step = BattleStep.MenuShowWait;
				}
				break;
			case BattleStep.MenuShowWait:
				if(Gui.Api.IsBattleMenuShown()) {
					Gui.Api.RemoveDelayLoadingIcon( NowLoadingManager.Layer.TopLevel, "TopLevel" );
					if( m_manaObjectManager.IsDraw() ) {
						string resident = Sound.Api.GetSoundResourceName( "Resident" );
						Sound.Api.CreateSound( SoundManager.SoundCategory.Gui, resident, "system_se_ce_battle_in", 1.0f,0,0,Vector3.zero,null,false,-1,0);
					}
					Gui.Api.AddBattleTouchAreaEvent(new GuiBattleMenu.TouchAreaEventHandler(TouchAreaEvent));
					// Resuming a solo battle saved past Init: LoadData restores the state, HP bars
					// and status icons are made only for active enemies, and the fairy is created
					// here because Init skipped InitFairyActor on this path.
					if ( !App.Api.IsPartyMode() && Db.Api.IsEnableClientSaveData() && Db.Api.HasBattleData() == true && Db.Api.GetBattleData().step != (int)BattleStep.Init ) {
						LoadData();

						for ( int i = 0; i < m_actorList.Count; ++i ) {
							BattleActor actor = m_actorList[i];
							if(actor.IsEnemy() && actor.IsActive()) {
								Gui.Api.CreateBattleEnemyHpBar(actor);
								actor.UpdateStatusEffectGui(true);
							}
						}
						InitFairyActor();
					} else {

						// Party mode restores the previous multi data and then clears the enemy AI
						// counters again.
						if( App.Api.IsPartyMode() ) {
							RestoreMultiData(true);
							Array.Clear(m_enemyAiCommonCounters, 0, m_enemyAiCommonCounters.Length);
						}

						// 敵ＨＰバーを作成
						for ( int i = 0; i < m_actorList.Count; ++i ) {
							BattleActor actor = m_actorList[i];
							if(actor.IsEnemy()) {
								Gui.Api.CreateBattleEnemyHpBar(actor);
								actor.InitDebuffInvalid(true);
							}
						}

						// 演出フローの処理
						LevelSheet.LevelRecord battleSceneRow = LevelSheet.Find(currentBattleScene);
						// A scene with a non-empty description always moves to AutoClipWait, but
						// the clip is only created when StringValueSheet has a row for that
						// description. Other scenes run the opening status effects at once and
						// save.
						if ( battleSceneRow != null && !String.IsNullOrEmpty(battleSceneRow.GetDescription()) ) {
							StringValueSheet.StringValueRecord autoClipRow = StringValueSheet.Find(battleSceneRow.GetDescription());
							if ( autoClipRow != null ) {
								Gui.Api.CreateAutoClip(autoClipRow.GetText1(), autoClipRow.GetText2());
							}
							_step = BattleStep.AutoClipWait;
						} else {
							ProcStepBattleStatusEffect();
							_step = BattleStep.StepBattleEffect;
							SaveData();
						}
					}

					m_playerActor.UpdateStatusEffectGui(true);
					m_playerActor.UpdateJobAbilityGauge();
					m_playerActor.UpdateElementalGaugeGui();
					UpdateManaGui();

					if ( GuiBattleMenu.Instance != null ) {
						GuiBattleMenu.Instance.UpdateSelectedEnemyGauge();
					}

					if ( BattleUtility.GetElementInfluenceType() != DbManager.BattleElementInfluenceType.None ) {
						ShowElementInfluence();
					}

					// パッドコンボ表示
					if ( Db.Api.GetBattleData().padCombo > 0 ){
						// The displayed rate is the pad combo rate times the pad damage rate. The
						// last argument flags that the pad damage type is Item.
						Gui.Api.ShowPadCombo( Db.Api.GetBattleData().padCombo, BattleUtility.GetPadComboRate() * BattleUtility.GetPadDamageRate(), Db.Api.GetBattleData().padDamageType == (int)Db.DbManager.PadDamageType.Item );
						Gui.Api.ShowPadTurnCount( Db.Api.GetBattleData().padComboTurn );
					}

					// Debug PvP only: a built-in plane, parented under the battle root, is used as
					// a template that is cloned for each card the player has set. The template
					// itself stays under the root with no renderer.
					if ( PvpTest ) {
						GameObject go = new GameObject();
						go.layer = LayerMask.NameToLayer("ViewNear");
						MeshFilter filter = go.AddComponent< MeshFilter >();
						filter.mesh = Resources.GetBuiltinResource< Mesh >("Plane.fbx");
						go.transform.localRotation *= Quaternion.Euler(90.0f, 0.0f, 0.0f);
						go.transform.parent = m_rootObject.transform;

						// プレイヤーのセットしてるカード
						for ( int i = 0; i < 4; ++i ) {
							if ( m_playerActor.CardAbilityInfos[i] != null && !String.IsNullOrEmpty(m_playerActor.CardAbilityInfos[i].cardIconName) ) {
								// The atlas id is everything after the first three characters of
								// the icon name, and it must parse as an integer or int.Parse
								// throws.
								int cardBaseAtlasId = int.Parse( m_playerActor.CardAbilityInfos[i].cardIconName.Substring( 3 ) );
								UIAtlas atlas = GuiManager.Instance.cardManager.GetAtlas( cardBaseAtlasId );
								if ( atlas ) {
									GameObject temp = GameObject.Instantiate(go) as GameObject;
									temp.transform.parent = m_rootObject.transform;

									MeshRenderer renderer = temp.AddComponent< MeshRenderer >();
									renderer.material = atlas.spriteMaterial;
									float x = 0.0f;
									// Cards are laid out along x: slot 0 at 4, slot 1 at 2, slot 2
									// at -2 and slot 3 at -4.
									if ( i < 2 ) {
										x = 4 - i * 2;
									} else {
										x = -2 - (i - 2) * 2;
									}
									temp.transform.localPosition += new Vector3( x, 1.0f, 0.0f );
								}
							}
						}
					}
				}
				break;
			case BattleStep.AutoClipWait:
				// 演出フローの処理
				if ( Gui.Api.IsAutoClipFinish() ) {
					ProcStepBattleStatusEffect();
					_step = BattleStep.StepBattleEffect;
					SaveData();
				}
				break;
			case BattleStep.StepBattleEffect:
				// ステップ開始時スキルの待ち
				m_actionStepWait -= App.Api.GetDeltaTimeForBattle();
				if( m_actionStepWait <= 0.0f ) {
					m_actionStepWait = 0.0f;
					_step = BattleStep.BattleStart;
					SaveData();
				}
				break;
			case BattleStep.BattleStart:
				// The player's OnBattleBegin is called on every frame this step runs, not just
				// once.
				if ( m_playerActor != null ) {
					m_playerActor.OnBattleBegin();
				}

				bool endBattleStart = true;
				for ( int i = 0; i < m_actorList.Count; ++i ) {
					BattleActor actor = m_actorList[i];
					if(actor != null && actor.IsEnemy() && actor.IsActive()) {
						// An enemy that starts an ability at battle begin puts the player on
						// guard, unless the player is dead or already guarding, and holds this
						// step. Only one such enemy is handled per frame because of the break.
						if ( actor.OnBattleBegin() ) {
							if ( actor.State == BattleActor.StateType.Ability ) {
								if ( !m_playerActor.IsDead() && m_playerActor.State != BattleActor.StateType.Guard ) {
									m_playerActor.StartGuard();
								}

								if ( m_boss ) {
									// In boss battles the camera switches to target select on the
									// acting enemy unless an action camera already belongs to that
									// enemy.
									if ( CameraManager.CurrentCameraType != BattleCameraManager.CameraType.Action || !CameraManager.IsActionOwner( actor ) ) {
										CameraManager.SetInterpolation( 0.5f, Ixrelin.Field.CameraSequence.BlendType.Curve, true );
										CameraManager.InitTargetSelect(m_boss, m_playerActor, actor);
										CameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
									}
								} else {
									if ( CameraManager.CurrentCameraType != BattleCameraManager.CameraType.Action ) {
										string elementId = Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.BODY_CENTER);
										Vector3 worldPos = actor.chara.GetElementIdTransform(elementId).position;
										Camera cam = Renderer.CameraManager.GetInstance().GetViewCameraGameObject().GetComponent<Camera>();
										Vector3 viewportPoint = cam.WorldToViewportPoint(worldPos);

										// A viewport point outside 0 to 1 on either axis, or with
										// z at or below 0 (behind the camera), means the enemy's
										// body center is off screen. For example (1.2, 0.5, 3) is
										// off screen to the right, and that triggers the two-shot
										// camera.
										if ( viewportPoint.x < 0.0f || viewportPoint.x > 1.0f || viewportPoint.y < 0.0f || viewportPoint.y > 1.0f || viewportPoint.z <= 0.0f ) {
											CameraManager.SetInterpolation(1.0f, Ixrelin.Field.CameraSequence.BlendType.Curve, true);
											CameraManager.InitTwoShot( actor, m_playerActor, 0, false );
											CameraManager.ChangeCamera( BattleCameraManager.CameraType.TwoShot );
										}
									} else {
										if ( !CameraManager.IsActionOwner( actor) ) {
											CameraManager.SetInterpolation(1.0f, Ixrelin.Field.CameraSequence.BlendType.Curve, true);
											CameraManager.InitTwoShot( actor, m_playerActor, 0, false );
											CameraManager.ChangeCamera( BattleCameraManager.CameraType.TwoShot );
										}
									}
								}

								endBattleStart = false;
								break;
							}
						}

						// Any active enemy that is neither idle nor finished with its action holds
						// this step.
						if ( actor.State != BattleActor.StateType.Idle && !actor.IsActionEnd() ) {
							endBattleStart = false;
							break;
						}
					}
				}

				UpdateCamera();
				UpdateTime();

				// Nothing moves on while damage sources remain. A player at 0 HP or less waits for
				// the dead-idle state and is then revived in tutorial or trial mode, sent to the
				// multi command check in party mode, or sent to ContinueCheck otherwise.
				bool isEmpty = !m_damageSourceManager.IsExist();
				if ( isEmpty ) {
					if ( m_playerActor.Hp <= 0 ) {
						if ( m_playerActor.IsDeadIdle() ) {
							if ( Db.Api.IsTutorial() || App.Api.IsTrialMode() ) {
								m_playerActor.OnRevive();
								_step = BattleStep.PlayerTurnStart;
							} else if( App.Api.IsPartyMode() ) {
								_step = BattleStep.CheckMultiBattleCmd;
								m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
							} else {
								_step = BattleStep.ContinueCheck;
							}
						}
					} else if ( endBattleStart ) {
						// Once every enemy's opening action is done, the enemies get their
						// turn-end callback and the battle moves to the multi command check or the
						// fairy turn, and the state is saved.
						Gui.Api.HideBattleEnemyActionName();

						// バトル開始時のアクターの行動終了コールバック
						for ( int i = 0; i < m_actorList.Count; ++i ) {
							BattleActor actor = m_actorList[i];
							if(actor != null && actor.IsEnemy() && actor.IsActive()) {
								actor.OnTurnEnd();
							}
						}

						if( App.Api.IsPartyMode() ) {
							_step = BattleStep.CheckMultiBattleCmd;
							m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
						} else {
							_step = BattleStep.FairyTurnStart;
						}

						SaveData();
					}
				}
				break;
			case BattleStep.FairyTurnStart:
				// A fairy effect is chosen only if none was preset, and the preset flag is
				// consumed here on every pass. With no effect, goto runs PlayerTurnStart in the
				// same frame.
				if ( m_fairyActor != null && !m_presetFairyEffect ) {
					// 発生エフェクト決定
					ProcFairyEffectType(false);
				}
				m_presetFairyEffect = false;

				if ( m_fairyEffectType == FairyEffectType.None ) {
					_step = BattleStep.PlayerTurnStart;
					goto case BattleStep.PlayerTurnStart;
				}

				UpdateCamera();
				UpdateTime();
				// The fairy acts under the "fairy1" action camera with zero interpolation, that is
				// a cut. FairyTurn then waits for the fairy's TurnEnd.
				m_fairyActor.Action(m_fairyEffectType);
				Instance.CameraManager.SetInterpolation(0.0f, Ixrelin.Field.CameraSequence.BlendType.Curve, true);
				Instance.CameraManager.InitAction("fairy1", m_playerActor, false, false);
				Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.Action);

				Step = BattleStep.FairyTurn;
				break;
			case BattleStep.FairyTurn:
				UpdateCamera();
				UpdateTime();
				if ( m_fairyActor.TurnEnd ) {
					Gui.Api.HideBattleEnemyActionName();
					Step = BattleStep.PlayerTurnStart;
				}
				break;
			case BattleStep.CheckMultiBattleCmd:
				UpdateCamera();
				UpdateTime();
				// In party mode the step logic is in UpdateMultiBattleCmd; this case only adds the
				// camera and time updates around it.
				UpdateMultiBattleCmd();
				break;
			case BattleStep.PlayerTurnStart:
				UpdateCamera();
				UpdateTime();
				if( App.Api.IsPartyMode() ) {
					// m_multiBattleSlotList is the queue of party slots still to act this round.
					// When it is empty, control goes back to the multi command check. The head
					// slot is matched to its index in m_multiBattleActorList, and without a match
					// the previous m_multiBattleCurrentOrder is kept.
					if( m_multiBattleSlotList.Count == 0 ) {
						EndSlow();
						m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
						_step = BattleStep.CheckMultiBattleCmd;
						break;
					}

					int slot = m_multiBattleSlotList[0];
					for( int cnt = 0; cnt < m_multiBattleActorList.Count; ++cnt ) {
						if( slot == m_multiBattleActorList[cnt].PartySlot ) {
							m_multiBattleCurrentOrder = cnt;
							break;
						}
					}

					BattleActor member = m_multiBattleActorList[m_multiBattleCurrentOrder];
					if ( member.IsMultiMember() ) {
						m_partyMemberTurn = true;
					} else {
						m_partyMemberTurn = false;
					}

					// カメラ操作
					if( !m_playerActor.IsMultiMember() && member.IsMultiMember() ) {
						CameraManager.ChangeCamera( BattleCameraManager.CameraType.PartyAttack );
						CameraManager.SetInterpolation(0f, Ixrelin.Field.CameraSequence.BlendType.Curve, true);
						CameraManager.InitPartyAttack( m_boss, member, m_actorList, true );
					}
					if( m_playerActor.IsMultiMember() && !member.IsMultiMember() ) {
						CameraManager.SetInterpolation(0.5f, Ixrelin.Field.CameraSequence.BlendType.Curve, true);
						CameraManager.InitTargetSelect( m_boss, member, member.TargetActor );
						CameraManager.ChangeCamera( BattleCameraManager.CameraType.TargetSelect );
					}
					// From here on, m_playerActor refers to the member taking this slot's turn,
					// not necessarily the local player.
					m_playerActor = member;

					if(!m_playerActor.IsDead()) {
						if(m_targetActor == null || !m_targetActor.IsActive()) {
							UpdateSelectedTarget();
						}
					}
					ChangeTargetSelectCamera(false);

					if ( GuiBattleMenu.Instance != null ) {
						GuiBattleMenu.Instance.EnableMenuButton = true;
					}
					Gui.Api.OnStartPlayerTurn( m_playerActor );
					_step = BattleStep.PlayerTurn;

				} else {
					// Debug PvP: during the player turn the player side is light and may move
					// horizontally, while enemies are heavy and fully frozen. EnemyTurnStart
					// reverses these settings.
					if ( PvpTest ) {
						for ( int i = 0; i < m_actorList.Count; ++i ) {
							if ( m_actorList[i].IsActive() && m_actorList[i].chara.GetRigidbodyComponent() ) {
								if ( m_actorList[i].IsEnemy() ) {
									m_actorList[i].chara.GetRigidbodyComponent().mass = 100.0f;
									m_actorList[i].chara.GetRigidbodyComponent().constraints = RigidbodyConstraints.FreezeAll;
								} else {
									m_actorList[i].chara.GetRigidbodyComponent().mass = 1.0f;
									m_actorList[i].chara.GetRigidbodyComponent().constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
								}
							}
						}
					}

					UpdateElementInfluence();
					if ( m_playerActor != null ) {
						// 初期対象決定
						if ( m_targetActor == null || !m_targetActor.IsActive() ) {
							UpdateSelectedTarget();
						}

						ChangeTargetSelectCamera(true);

						m_playerActor.OnTurnBegin();
						// When ReadyAction returns true, PlayerTurnStartWait waits for
						// UpdateReadyAction to finish before input opens. Otherwise the menu and
						// target button are enabled at once.
						if ( m_playerActor.ReadyAction() ) {
							_step = BattleStep.PlayerTurnStartWait;
						} else {
							if ( GuiBattleMenu.Instance != null ) {
								GuiBattleMenu.Instance.EnableMenuButton = true;
							}
							Gui.Api.SetBattleTargetButtonEnable(true);
							Gui.Api.OnStartPlayerTurn(m_playerActor);
							_step = BattleStep.PlayerTurn;
						}
					}
				}
				break;
			case BattleStep.PlayerTurnStartWait:
				UpdateCamera();
				UpdateTime();
				if ( m_playerActor != null && m_playerActor.UpdateReadyAction() ) {
					if ( GuiBattleMenu.Instance != null ) {
						GuiBattleMenu.Instance.EnableMenuButton = true;
					}
					Gui.Api.SetBattleTargetButtonEnable(true);
					_step = BattleStep.PlayerTurn;
				}
				break;
			case BattleStep.PlayerTurn:
				// This return, like the others in this switch, also skips the touch component
				// update at the bottom.
				if( App.Api.IsPartyMode() && Party.Api.IsExitPlayer() ) { // 退室から抜けてきた場合はタイムテーブルの更新を行わない
					Step = BattleStep.Escape;
					return;
				}

				// プレイヤーが死んだ
				if ( m_playerActor != null && m_playerActor.IsDead() ) {
					// While dead, the player turn does nothing but wait for the dead-idle state.
					// Damage sources are then cleared, and in party mode this slot is dequeued and
					// the next slot acts, or control goes back to the command check when the queue
					// is empty.
					if( m_playerActor.IsDeadIdle() ) {
						m_damageSourceManager.Clear();
						if ( Db.Api.IsTutorial() || App.Api.IsTrialMode() ) {
							m_playerActor.OnRevive();
							_step = BattleStep.PlayerTurnStart;
						// 本番バトル、マルチプレイ時は敵のアクション不要
						} else if( App.Api.IsPartyMode() ) {
							m_multiBattleSlotList.RemoveAt(0);
							if( m_multiBattleSlotList.Count > 0) {
								_step = BattleStep.PlayerTurnStart;
							} else {
								m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
								_step = BattleStep.CheckMultiBattleCmd;
							}
						} else {
							_step = BattleStep.ContinueCheck;
						}
					}
					return;
				}

				UpdateCamera();
				UpdateTime();

				// The slow-motion timer is advanced with the raw delta time, not the battle delta.
				m_battleSlow.Update( App.Api.GetDeltaTime() );

				if ( m_playerActor == null ) {
					break;
				}

				// Enemies that don't need to be killed are ignored. The battle is won when no
				// other enemy is active. If a defeated enemy still waits on a reward, SetBattleWin
				// is deferred and this step keeps running.
				bool isBattleWin = true;
				bool isRewardBattle = false;
				for ( int i = 0; i < m_actorList.Count; ++i ) {
					if( m_actorList[i].IsEnemy() && !m_actorList[i].IsNeedNotKill() ) {
						if ( m_actorList[i].IsActive() ) {
							isBattleWin = false;
							break;
						} else {
							if( m_actorList[i].IsRewardWait() ) {
								isRewardBattle = true;
							}
						}
					}
				}

				if ( isBattleWin ) {
					// 全アクターのアクションが終わっている
					if ( CameraManager.IsActionEnd() ) {
						ChangeTargetSelectCamera(false);
					}

					if ( isRewardBattle == false ) {
						SetBattleWin(0.0f);
					}
				} else if ( IsPlayerActionEnd() ) {
					// 全アクターのアクションが終わっている
					m_lasTouchPosInited = false;

					// プレイヤーのターンの判定が終了している場合
					if ( m_playerActor.IsTurnEnd() ) {
						// プレイヤーのターン終了
						m_actionStepWait += App.Api.GetDeltaTimeForBattle();
						if ( m_actionStepWait > Field.Api.GetResidentFloat("playerTurnEndWaitSec", 0.5f)) {
							m_actionStepWait = 0.0f;
							App.Api.SetTimeScale(1.0f);
							// プレイヤーのアクション終了待ち
							m_playerActor.OnTurnEnd();
							_step = BattleStep.EnemyTurnStart;
							// The debug always-player-turn option loops back to PlayerTurnStart
							// without an enemy turn and without saving. In party mode the enemy
							// turn is skipped: the slot is dequeued and the next slot or the
							// command check follows.
							if ( m_debugParameter.alwaysPlayerTurn ) {
								_step = BattleStep.PlayerTurnStart;
								OnEnemyTurnEnd();
							} else {
								SaveData();
								if( App.Api.IsPartyMode() ) {
									m_multiBattleSlotList.RemoveAt(0);
									if( m_multiBattleSlotList.Count > 0) {
										_step = BattleStep.PlayerTurnStart;
									} else {
										m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
										_step = BattleStep.CheckMultiBattleCmd;
									}
								}
							}
						}
					} else {
						// 全員待機状態ならカメラを戦闘時固定に戻す
						if ( CameraManager.IsActionEnd() || m_playerActor.State == BattleActor.StateType.Idle ) {
							if ( m_playerActor.State != BattleActor.StateType.Ability
								 && m_playerActor.State != BattleActor.StateType.CloseAttack
								 && m_playerActor.TargetActor != null && !m_playerActor.TargetActor.IsActive() ) {
								// ターゲットにしてるアクターが死んでいたら他のアクターに切り替える
								m_playerActor.TargetActor = GetEnemyActor( m_playerActor.TargetActor );
							}

							ChangeTargetSelectCamera(false);
						}
					}
				} else {
					// 待機状態ならカメラを戦闘時固定に戻す
					if ( CameraManager.IsActionEnd() && !m_playerActor.IsFairyActionWait() ) {
						ChangeTargetSelectCamera(false);
					}

					Renderer.CameraManager cameraManager = Renderer.CameraManager.GetInstance();
					if ( cameraManager != null ) {
						// A press starts a gesture: the down position and both trailing positions
						// are set to the current touch.
						if ( m_guiTouchComponent.IsPress() && m_playerActor.IsPlayerInputAccept()) {
							// プレイヤーのアクション入力開始判定
							// 最初にタッチした時にタッチ入力開始
							Vector2 touchPos = App.Api.GetTouchEmulatePosition();
							m_inputCheck = true;
							m_inputTouch = true;
							m_touchDownPos = touchPos;
							m_touchPos[0] = touchPos;
							m_touchPos[1] = touchPos;
						}

						bool autoAttackCheck = false;
						// AUTO
						if ( m_autoAttack != AutoAttackType.Off || App.Api.IsPartyMode() ) {
							// プレイヤーのコマンド入力締め切り処理
							if ( m_playerActor.IsPlayerInputAccept() ) {
								autoAttackCheck = true;
							}

							// 行動回数を使い切った
							if ( m_playerActor.ActionNum == 0 ) {
								autoAttackCheck = true;
							}
						} else {
							// ドラッグで対象選択
							if ( m_inputTouch ) {
								if ( m_guiTouchComponent.IsDown() ) {
									m_touchPos[0] = m_touchPos[1];
									m_touchPos[1] = App.Api.GetTouchEmulatePosition();

									Vector2 p1 = cameraManager.GetPresentationPosition(m_touchDownPos);
									Vector2 p2 = cameraManager.GetPresentationPosition(m_touchPos[0]);
									Vector2 p3 = cameraManager.GetPresentationPosition(m_touchPos[1]);
									// Dividing y by the presentation aspect puts both axes on the
									// same scale. A total drag from the down point over 0.1 in
									// these units marks the gesture as a move, which stops the
									// release from selecting a target.
									p1.y /= cameraManager.GetPresentationAspect();
									p2.y /= cameraManager.GetPresentationAspect();
									p3.y /= cameraManager.GetPresentationAspect();
									Vector2 delta = p3 - p1;
									float length = delta.magnitude;
									if ( length > 0.1f ) {
										m_stayMove = true;
									}
								}

								if ( m_guiTouchComponent.IsUp() ) {
									if ( !m_inputAccepted && m_playerActor.IsPlayerInputAccept() && !m_stayMove) {
										// ターゲット選択(距離で判定)
										BattleActor nextTargetActor = null;
										// Tap selection only happens in target-change mode. Each
										// active enemy in front of the camera is tested. It counts
										// as hit when its body center is within a radius of the
										// touch point projected to the enemy's depth (0.5, or the
										// product of two UnitSheet2 values), or when its screen
										// distance to the touch is under the check distance. The
										// hit with the smallest screen distance wins; the 1024
										// start lets any hit qualify. For example, hits at 0.05
										// and 0.02 select the second.
										if ( IsTargetChangeMode() ) {
											GameObject cameraGameObject = cameraManager.GetViewCameraGameObject();
											if ( cameraGameObject && cameraGameObject.GetComponent<Camera>() ) {
												Vector2 touchPos = cameraManager.GetPresentationPosition(m_touchPos[1]);
												Vector2 touchPos2 = touchPos;
												touchPos2.y /= cameraManager.GetPresentationAspect();

												float length = 0;
												float checkTargetDistance = 1024.0f;
												string elementId = Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.BODY_CENTER);

												for(int cnt =0; cnt < m_actorList.Count; ++cnt ) {
													BattleActor member = m_actorList[cnt];
													if ( member.IsEnemy() && member.IsActive() ) {
														Transform elementIdTransform = member.chara.GetElementIdTransform(elementId);
														if ( elementIdTransform ) {
															Vector3 viewportPoint = cameraGameObject.GetComponent<Camera>().WorldToViewportPoint(elementIdTransform.position);
															if ( viewportPoint.z > 0.0f ) {
																Vector3 viewportPoint2 = viewportPoint;
																viewportPoint2.y /= cameraManager.GetPresentationAspect();
																length = Vector2.Distance(touchPos2, viewportPoint2);
																bool ignoreSelect = false;
																Vector3 targetSelectPoint = new Vector3(touchPos.x, touchPos.y, viewportPoint.z);

																Vector3 targetSelectPointWorld = cameraGameObject.GetComponent<Camera>().ViewportToWorldPoint(targetSelectPoint);
																float checkRadius = 0.5f;
																UnitSheet2.UnitRecord battleActorRow = UnitSheet2.Find(member.chara.spec);
																if(battleActorRow != null) {
																	checkRadius = battleActorRow.GetValue02() * battleActorRow.GetValue01();
																}
																if (Vector3.Distance(elementIdTransform.position, targetSelectPointWorld) < checkRadius) {
																	ignoreSelect = true;
																} else {
																	float checkDist = IsTargetChangeMode() ? DirectTargetSelectCheckDistTargetView : DirectTargetSelectCheckDist;
																	if (length < checkDist) {
																		ignoreSelect = true;
																	}
																}

																if (ignoreSelect && length < checkTargetDistance) {
																	nextTargetActor = member;
																	checkTargetDistance = length;
																}
															}
														}
													}
												}
											}
										}

										bool updateTargetSelect = false;
										// Tapping a different enemy only changes the target and
										// plays the cursor sound. Tapping again while an active
										// target is kept, with attacks not suppressed, accepts
										// input, so the second tap on the same enemy attacks.
										if ( nextTargetActor != null && nextTargetActor != m_targetActor ) {
											updateTargetSelect = true;
											m_targetActor = nextTargetActor;
											m_inputCheck = false;

											string resident = Sound.Api.GetSoundResourceName( "Resident" );
											Sound.Api.CreateSound( SoundManager.SoundCategory.Gui, resident, "system_se_cursor_01", 1.0f,0,0,Vector3.zero,null,false,-1,0);
										}

										if ( !updateTargetSelect && m_targetActor != null && m_targetActor.IsActive() && !m_ignoreAttack ) {
											CheckPlayerTargetChange();
											m_inputAccepted = true;
											m_inputCheck = false;
										}
									}

									// Any release ends the gesture, whether or not it selected a
									// target.
									m_inputTouch = false;
									m_inputCheck = false;
									m_stayMove = false;
								}
							}
						}

						if ( autoAttackCheck ) {
							// The timer runs on raw delta time while an automatic action is due.
							// With the default wait of 0, the first frame with a positive delta
							// fires it. The timer is reset only when the action runs or at the end
							// of an enemy turn.
							m_autoAttackTimer += App.Api.GetDeltaTime();
							float autoAttackWaitTime = Field.Api.GetResidentFloat("autoAttackWaitSec", 0.0f);
							if ( m_autoAttackTimer > autoAttackWaitTime ) {
								CheckPlayerTargetChange();
								m_inputAccepted = true;
							}
							m_inputCheck = false;
						}
					}

					// ターゲット選択
					if ( IsBattleCameraDragging() ) {
						// The last touch position is set on the first drag frame, so the first
						// delta is zero. Screen deltas become viewport deltas scaled by the adjust
						// constants. Horizontal rotation is negated unless the reverse setting is
						// on, and vertical rotation only when its reverse setting is on.
						if ( !m_lasTouchPosInited ) {
							m_lasTouchPosInited = true;
							m_lastTouchPos = App.Api.GetTouchEmulatePosition();
						}

						Vector2 delta = (App.Api.GetTouchEmulatePosition() - m_lastTouchPos);
						Camera caera = Renderer.CameraManager.GetInstance().GetViewCameraGameObject().GetComponent<Camera>();
						if ( Mathf.Abs(delta.x) >= float.Epsilon ) {
							Vector3 viewportDelta = caera.ScreenToViewportPoint(delta);
							float angleX = viewportDelta.x * TargetSelectHrzAngleAdjust;
							if ( !Db.Api.GetBattleCameraHrzRotReverse() ) {
								angleX *= -1.0f;
							}
							CameraManager.AddTargetSelectHrzAngle(angleX);
						}

						if ( Mathf.Abs(delta.y) >= float.Epsilon ) {
							Vector3 viewportDelta = caera.ScreenToViewportPoint(delta);
							float angleY = viewportDelta.y * TargetSelectVrtAngleAdjust;
							if ( Db.Api.GetBattleCameraVrtRotReverse() ) {
								angleY *= -1.0f;
							}
							CameraManager.AddTargetSelectVrtAngle(angleY);
						}

						m_lastTouchPos = App.Api.GetTouchEmulatePosition();
					} else {
						// Without a camera drag, a dead target is replaced, the target-select
						// camera is restored unless an action camera is running, and the player is
						// told about the new target.
						if ( m_playerActor.State != BattleActor.StateType.Ability
							 && m_playerActor.State != BattleActor.StateType.CloseAttack
							 && m_playerActor.TargetActor != null && !m_playerActor.TargetActor.IsActive() ) {
							// ターゲットにしてるアクターが死んでいたら他のアクターに切り替える
							m_playerActor.TargetActor = GetEnemyActor( m_playerActor.TargetActor );
							if ( CameraManager.CurrentCameraType != BattleCameraManager.CameraType.Action ) {
								Instance.ChangeTargetSelectCamera(false);
							}
							m_playerActor.OnTurnTarget();
						}

						m_lasTouchPosInited = false;
					}

					// プレイヤーのアクションが選択 => 入力受付終了状態になったら
					if ( m_inputAccepted ) {
						// Accepted input is only consumed once the player accepts input. Party
						// battles hand it to ProcMultiBattleAcion. In solo play, full auto first
						// tries an ability and falls back to a normal attack. A party player with
						// no actions left passes instead.
						if ( m_playerActor.IsPlayerInputAccept() ) {
							if( App.Api.IsPartyMode() ) {
								m_playerActor.ProcMultiBattleAcion();
							} else {
								bool attacked = false;
								// アビリティがAUTOだったならアビリティを使う
								if ( m_autoAttack == AutoAttackType.FullAutoAttack ) {
									attacked = m_playerActor.AutoAbilityAttack();
								}

								// アビリティが無い場合または、使用できない場合は通常攻撃
								if ( !attacked ) {
									m_playerActor.NormalAttack(Vector3.forward);
								}
							}

							m_inputAccepted = false;
							m_autoAttackTimer = 0.0f;


						} else if ( App.Api.IsPartyMode() && m_playerActor.ActionNum == 0 ) {
							// 入力受付終了したが攻撃実行できない場合はパスする
							m_playerActor.ProcMultiBattleAcion();

							m_inputAccepted = false;
							m_autoAttackTimer = 0.0f;
						}
					}
				}
				// UpdateTest only runs on frames that reach the end of this case, not after the
				// early returns or the break for a missing player.
				UpdateTest();
				break;
			case BattleStep.MultiBattleInputStart:
				{
					// Every active party member begins its turn, and those whose ReadyAction
					// starts are tracked in m_updateReadyActionList. Inactive members only refresh
					// their card ability turn-count display.
					m_updateReadyActionList.Clear();
					for( int cnt = 0; cnt < m_multiBattleActorList.Count; ++cnt ) {
						BattleActor actor = m_multiBattleActorList[cnt];
						if ( actor.IsActive() ) {
							actor.OnTurnBegin();
							if ( actor.ReadyAction() ) {
								// 起動に成功したキャラは、アビリティ更新リストに入れておく
								m_updateReadyActionList.Add(actor);
							}
						} else {
							// シールドの残カウントが減らないように！
							actor.UpdateCardAbilityTurnCountGui();
						}
					}

					_step = BattleStep.MultiBattleInputStartWait;
				}
				break;
			case BattleStep.MultiBattleInputStartWait:
				{
					bool waitReadyAction = false;
					m_updatedList.Clear();
					// This step waits until every tracked member has finished its ready action.
					// Members that finish early are removed, so UpdateReadyAction is not called on
					// them again.
					for( int cnt = 0; cnt < m_updateReadyActionList.Count; ++cnt ) {
						BattleActor actor = m_updateReadyActionList[cnt];
						if ( actor.UpdateReadyAction() ) {
							// 起動終了したキャラは、アビリティ更新リストから抜いておく
							m_updatedList.Add(actor);
						} else {
							waitReadyAction = true;
						}
					}

					// （foreachの中でリストの要素削減は危険だからバックアップに入れておいた物を対象に削減）
					for ( int cnt = 0; cnt < m_updatedList.Count; ++ cnt ) {
						m_updateReadyActionList.Remove(m_updatedList[cnt]);
					}

					if ( waitReadyAction ) {
						break;
					}

					// m_playerActor goes back to the local player's actor. A dead local player
					// gets the dead timer and a disabled target button; otherwise the turn timer
					// and decide button are shown. Stored and current party commands are cleared
					// before input opens.
					m_playerActor = m_selfActor;

					if(!m_playerActor.IsDead()) {
						if(m_targetActor == null || !m_targetActor.IsActive()) {
							UpdateSelectedTarget();
						}
					}
					ChangeTargetSelectCamera(true);

					if ( GuiBattleMenu.Instance != null ) {
						GuiBattleMenu.Instance.EnableMenuButton = true;
					}

					Gui.Api.OnStartInput();
					if( m_playerActor.IsDead() ) {
						Gui.Api.ShowPlayerDeadTimer();
						Gui.Api.SetBattleTargetButtonEnable(false);
					} else {
						Gui.Api.ShowPlayerTurnTimer();
						Gui.Api.ShowDecideButton();
						Gui.Api.SetBattleTargetButtonEnable(true);
					}
					Party.Api.ClearCommandStock();
					Party.Api.ClearCommand();
					_step = BattleStep.MultiBattleInput;
				}
				break;
			case BattleStep.MultiBattleInput:
				if( App.Api.IsPartyMode() && Party.Api.IsExitPlayer() ) { // 退室から抜けてきた場合はタイムテーブルの更新を行わない
					Step = BattleStep.Escape;
					return;
				}

				// 蘇生タイミング
				if( Party.Api.IsNeedRevivalStep() ) {
					// Dead members with a pending revival for their slot are revived and given a
					// fresh turn and ready action. The local player's input UI is restored. The
					// turn time limits are then reloaded from the party state.
					for( int loop = 0; loop < m_multiBattleActorList.Count; ++loop ) {
						BattleActor actor = m_multiBattleActorList[loop];
						if( Party.Api.ExecRevivalSlot(actor.PartySlot) != Party.Api.ExecRevival.ExecRevival_NONE && actor.IsDead() ) {
							actor.OnRevive();
							actor.OnTurnBegin();
							actor.ReadyAction();
							if( actor.PartyMemberType == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME ) {
								Gui.Api.HidePlayerDeadTimer();
								Gui.Api.ShowPlayerTurnTimer();
								Gui.Api.ShowDecideButton();
								Gui.Api.SetBattleTargetButtonEnable( true );
							}
						}
					}

					// 時間加算
					// マルチバトルタイムの加算値
					m_multiBattleTurnStartTime = Party.Api.GetBeginLimitTime();	// サーバーの持ち時間をセット（蘇生演出中にターンが回ったときは、蘇生演出分の時間が減っているのを再加算）
					m_multiBattleTurnLimitTime = Party.Api.GetBaseLimitTime();
					m_multiBattleStartTime = Party.Api.GetBeginBattleTime();
				}

				// 全員のスナップが完成した
				if( Party.Api.IsExistForceSnap() ) { // 強制送信されてきたら演算を切り上げてコマンドチェックへ
					App.Api.SetTimeScale( 1.0f );
					EndSlow();
					m_playerActor.EndMultiBattleInput();
					m_playerActor.SendMultiBattleCommand(false);
					m_multiBattleCmdStep = MultiBattleCmdStep.MultiInputWait;
					_step = BattleStep.CheckMultiBattleCmd;
				} else {
					UpdateCamera();
					UpdateTime();

					m_battleSlow.Update( App.Api.GetDeltaTime() );	// プレイヤーのタイムテーブルを動かしているので他者のコマンドインプットが終わっていなくても進む

					// isBattleWin and isRewardBattle are the locals declared in the PlayerTurn
					// case. C# scopes them to the whole switch, so each case assigns them before
					// use. The win rules are the same as in PlayerTurn.
					isBattleWin = true;
					isRewardBattle = false;
					for ( int i = 0; i < m_actorList.Count; ++i ) {
						if( m_actorList[i].IsEnemy() && !m_actorList[i].IsNeedNotKill() ) {
							if ( m_actorList[i].IsActive() ) {
								isBattleWin = false;
								break;	// 敵が生存していたらループ終了
							} else {
								if( m_actorList[i].IsRewardWait() ) {
									isRewardBattle = true;
								}
							}
						}
					}
					if ( isBattleWin ) {
						// 全アクターのアクションが終わっている
						if ( isRewardBattle == false ) {
							SetBattleWin(0.0f);
						}
					} else {

						// インプット待ちのCPUプレイヤーに対して、ある程度のアクションが決まっていたら一先ず送信して他のプレイヤーの情報は読み込んでおく
						if( Party.Api.IsNeedSendSnap(true) == true ) {
							for( int cnt = 0; cnt < m_multiBattleActorList.Count; ++cnt ) {
								BattleActor member = m_multiBattleActorList[cnt];
								if(member.PartyMemberType == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_EMPTY ||
									member.PartyMemberType == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME) {
									continue;
								}
								if( member.IsDead() == true ) { // 蘇生もあり
									continue;
								}
								if( Party.Api.IsAutoAiStatus(member.PartySlot) == true && member.CommandInputEnd == false ) {
									member.AutoAbilityAttackMulti();
								}
							}
						}

						// プレイヤーが死んだ
						if ( m_playerActor != null && m_playerActor.IsDead() ) {
							//無料メモリ復帰の可能性があるので自動送信だけにする
							bool allAiStatus = Party.Api.IsDestroyParty();
							if( allAiStatus == false ) { // AI思考以外がいるかチェック
								allAiStatus = true;
								for( int cnt = 0; cnt < m_multiBattleActorList.Count; ++cnt ) {
									BattleActor member = m_multiBattleActorList[cnt];
									if( member.PartyMemberType == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_EMPTY ||
										 member.PartyMemberType == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME) {
										continue;
									}
									if( Party.Api.IsAutoAiStatus(member.PartySlot) == false && !member.IsDead()) {
										allAiStatus = false;
										break;
									}
								}
							}

							if( ( allAiStatus == false && MultiBattleTimeLeftOfTurn <= 0 ) || Party.Api.IsFinishCommand()) { // 時間切れならプレイヤーが死んでいてもAI思考に切り替える
								EndSlow();
								// JOB_HUGE_HEALのためCPUにコマンドを入力
								for( int cnt = 0; cnt < m_multiBattleActorList.Count; ++cnt ) {
									BattleActor member = m_multiBattleActorList[cnt];
									// プレイヤーが制御されているスロットにプレイヤーがいることは無い
									if(member.PartyMemberType == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_EMPTY ||
										 member.PartyMemberType == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME) {
										continue;
									}
									if( Party.Api.IsAutoAiStatus(member.PartySlot) == true ) { // AIが思考するキャラはアクション無し
										member.UseActionPass(false, true);
										member.SendMultiBattleCommand(true);
									}
								}
								m_multiBattleCmdStep = MultiBattleCmdStep.MultiInputWait;
								_step = BattleStep.CheckMultiBattleCmd;
							}
							return; // プレイヤーが死んでいたら入力フェイズを回さない
						}
						// プレイヤーのフェイズ移行
						if( IsPlayerInputEnd() == false && Party.Api.IsFinishMyCommand() ) {
							SetPlayerActionPass();
						} else if ( IsPlayerInputEnd() == true ) {
							// プレイヤーのコマンド入力終了？
							m_lasTouchPosInited = false;
							if ( m_playerActor.IsTurnEnd() ) {
								App.Api.SetTimeScale(1.0f);
								EndSlow();	// タイムテーブルの動作終了
								m_playerActor.EndMultiBattleInput();
								m_playerActor.SendMultiBattleCommand(false);
								m_multiBattleCmdStep = MultiBattleCmdStep.MultiInputWait;
								_step = BattleStep.CheckMultiBattleCmd;
							}
						} else {
							// 待機状態ならカメラを戦闘時固定に戻す
							if ( CameraManager.IsActionEnd() && !m_playerActor.IsFairyActionWait() ) {
								ChangeTargetSelectCamera(false);
							}

							// プレイヤーのコマンド入力
							Renderer.CameraManager cameraManager = Renderer.CameraManager.GetInstance();
							if ( cameraManager != null ) {
								if ( m_guiTouchComponent.IsPress() && m_playerActor.IsPlayerInputAccept()) {
									// プレイヤーのアクション入力開始判定
									// 最初にタッチした時にタッチ入力開始
									Vector2 touchPos = App.Api.GetTouchEmulatePosition();
									m_inputCheck = true;
									m_inputTouch = true;
									m_touchDownPos = touchPos;
									m_touchPos[0] = touchPos;
									m_touchPos[1] = touchPos;
								}

								// ドラッグで対象選択
								if ( m_inputTouch ) {
									if ( m_guiTouchComponent.IsDown() ) {
										m_touchPos[0] = m_touchPos[1];
										m_touchPos[1] = App.Api.GetTouchEmulatePosition();

										Vector2 p1 = cameraManager.GetPresentationPosition(m_touchDownPos);
										Vector2 p2 = cameraManager.GetPresentationPosition(m_touchPos[0]);
										Vector2 p3 = cameraManager.GetPresentationPosition(m_touchPos[1]);
										p1.y /= cameraManager.GetPresentationAspect();
										p2.y /= cameraManager.GetPresentationAspect();
										p3.y /= cameraManager.GetPresentationAspect();
										Vector2 delta = p3 - p1;
										float length = delta.magnitude;
										if ( length > 0.1f ) {
											m_stayMove = true;
										}
									}

									if ( m_guiTouchComponent.IsUp() ) {
										if ( !m_inputAccepted && m_playerActor.IsPlayerInputAccept() && !m_stayMove) {
											// ターゲット選択(距離で判定)
											BattleActor nextTargetActor = null;
											if ( IsTargetChangeMode() ) {
												GameObject cameraGameObject = cameraManager.GetViewCameraGameObject();
												if ( cameraGameObject && cameraGameObject.GetComponent<Camera>() ) {
													Vector2 touchPos = cameraManager.GetPresentationPosition(m_touchPos[1]);
													Vector2 touchPos2 = touchPos;
													touchPos2.y /= cameraManager.GetPresentationAspect();

													float length = 0;
													float checkTargetDistance = 1024.0f;
													string elementId = Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.BODY_CENTER);

													for(int cnt =0; cnt < m_actorList.Count; ++cnt ) {
														BattleActor member = m_actorList[cnt];
														if ( member.IsEnemy() && member.IsActive() ) {
															Transform elementIdTransform = member.chara.GetElementIdTransform(elementId);
															if ( elementIdTransform ) {
																Vector3 viewportPoint = cameraGameObject.GetComponent<Camera>().WorldToViewportPoint(elementIdTransform.position);
																if ( viewportPoint.z > 0.0f ) {
																	Vector3 viewportPoint2 = viewportPoint;
																	viewportPoint2.y /= cameraManager.GetPresentationAspect();
																	length = Vector2.Distance(touchPos2, viewportPoint2);
																	bool ignoreSelect = false;
																	Vector3 targetSelectPoint = new Vector3(touchPos.x, touchPos.y, viewportPoint.z);

																	Vector3 targetSelectPointWorld = cameraGameObject.GetComponent<Camera>().ViewportToWorldPoint(targetSelectPoint);
																	float checkRadius = 0.5f;
																	UnitSheet2.UnitRecord battleActorRow = UnitSheet2.Find(member.chara.spec);
																	if(battleActorRow != null) {
																		checkRadius = battleActorRow.GetValue02() * battleActorRow.GetValue01();
																	}
																	if (Vector3.Distance(elementIdTransform.position, targetSelectPointWorld) < checkRadius) {
																		ignoreSelect = true;
																	} else {
																		float checkDist = IsTargetChangeMode() ? DirectTargetSelectCheckDistTargetView : DirectTargetSelectCheckDist;
																		if (length < checkDist) {
																			ignoreSelect = true;
																		}
																	}

																	if (ignoreSelect && length < checkTargetDistance) {
																		nextTargetActor = member;
																		checkTargetDistance = length;
																	}
																}
															}
														}
													}
												}
											}

											bool updateTargetSelect = false;
											if ( nextTargetActor != null && nextTargetActor != m_targetActor ) {
												updateTargetSelect = true;
												m_targetActor = nextTargetActor;
												m_inputCheck = false;

												string resident = Sound.Api.GetSoundResourceName( "Resident" );
												Sound.Api.CreateSound( SoundManager.SoundCategory.Gui, resident, "system_se_cursor_01", 1.0f,0,0,Vector3.zero,null,false,-1,0);
											}

											if ( !updateTargetSelect && m_targetActor != null && m_targetActor.IsActive() && !m_ignoreAttack ) {
												CheckPlayerTargetChange();
												m_inputAccepted = true;
												m_inputCheck = false;
											}
										}

										m_inputTouch = false;
										m_inputCheck = false;
										m_stayMove = false;
									}
								}
							}

							bool targetDragged = false;
							// The camera is dragged only while a press is still unresolved, the
							// player is idle or guarding, and the finger is down. targetDragged
							// then skips the dead-target replacement for that frame.
							if ( m_inputCheck ) {
								// ターゲット選択
								// 敵対象を決める入力か、カメラを動かす入力か分からないんで指が移動してたらカメラ優先
								if ( m_playerActor.State == BattleActor.StateType.Idle || m_playerActor.State == BattleActor.StateType.Guard ) {
									if( m_guiTouchComponent.IsDown() ) { // ドラッグ中はターゲット動かす
										if ( !m_lasTouchPosInited ) {
											m_lasTouchPosInited = true;
											m_lastTouchPos = App.Api.GetTouchEmulatePosition();
										}

										Vector2 delta = (App.Api.GetTouchEmulatePosition() - m_lastTouchPos);
										Camera caera = Renderer.CameraManager.GetInstance().GetViewCameraGameObject().GetComponent<Camera>();
										if ( Mathf.Abs(delta.x) >= float.Epsilon ) {
											Vector3 viewportDelta = caera.ScreenToViewportPoint(delta);
											float angleX = viewportDelta.x * TargetSelectHrzAngleAdjust;
											if ( !Db.Api.GetBattleCameraHrzRotReverse() ) {
												angleX *= -1.0f;
											}
											CameraManager.AddTargetSelectHrzAngle(angleX);
										}

										if ( Mathf.Abs(delta.y) >= float.Epsilon ) {
											Vector3 viewportDelta = caera.ScreenToViewportPoint(delta);
											float angleY = viewportDelta.y * TargetSelectVrtAngleAdjust;
											if ( Db.Api.GetBattleCameraVrtRotReverse() ) {
												angleY *= -1.0f;
											}
											CameraManager.AddTargetSelectVrtAngle(angleY);
										}

										m_lastTouchPos = App.Api.GetTouchEmulatePosition();
										targetDragged = true;
									} 
								} 
							}

							if ( !targetDragged ) {
								if ( m_playerActor.State != BattleActor.StateType.Ability
									 && m_playerActor.State != BattleActor.StateType.CloseAttack
									 && m_playerActor.TargetActor != null && !m_playerActor.TargetActor.IsActive() ) {
									// ターゲットにしてるアクターが死んでいたら他のアクターに切り替える
									m_playerActor.TargetActor = GetEnemyActor( m_playerActor.TargetActor );
									if ( CameraManager.CurrentCameraType != BattleCameraManager.CameraType.Action ) {
										Instance.ChangeTargetSelectCamera(false);
									}
									m_playerActor.OnTurnTarget();
								}

								m_lasTouchPosInited = false;
							}

							// プレイヤーのアクションが選択 => 入力受付終了状態になったら
							if ( m_inputAccepted ) {
								if ( m_playerActor.IsPlayerInputAccept() ) {
									// プレイヤーのアクションが選択 => 入力受付終了状態になったら
									m_playerActor.NormalAttack(Vector3.forward);

									m_inputAccepted = false;
									m_autoAttackTimer = 0.0f;
								}
							} else {
								// 入力受付終了状態のまま全体待てる限界時間を超えたらパスする
								if( m_playerActor.PartyMemberType == Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME && MultiBattleTimeLeftOfTurn <= 0 ) {
									// タイマーダイレクトUI（TIME OVER）
									Gui.Api.OnEndInput( Gui.Api.EndInputType.TimeOver );
									m_playerActor.UseActionPass(false, false);
								}
							}
						}
					}
				}
				break;
			case BattleStep.EnemyTurnStart:
				UpdateTime();
				m_partyMemberTurn = false;
				// Debug PvP: during the enemy turn the player side is frozen and heavy while
				// enemies may move.
				if ( PvpTest ) {
					for ( int i = 0; i < m_actorList.Count; ++i ) {
						if ( m_actorList[i].IsActive() && m_actorList[i].chara.GetRigidbodyComponent() ) {
							if ( m_actorList[i].IsEnemy() ) {
								m_actorList[i].chara.GetRigidbodyComponent().mass = 1.0f;
								m_actorList[i].chara.GetRigidbodyComponent().constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
							} else {
								m_actorList[i].chara.GetRigidbodyComponent().mass = 100.0f;
								m_actorList[i].chara.GetRigidbodyComponent().constraints = RigidbodyConstraints.FreezeAll;
							}
						}
					}
				}

				// Enemies, inactive ones included, are sorted by descending ActionPriority. Each
				// is inserted before the first entry with strictly lower priority, so equal
				// priorities keep their m_actorList order. For example, priorities 2, 5, 2 become
				// 5, then the first 2, then the second 2. Only active enemies begin their turn.
				m_actionPriorityEnemyActorList.Clear();
				for ( int i = 0; i < m_actorList.Count; ++i ) {
					BattleActor actor = m_actorList[i];
					if ( actor != null && actor.IsEnemy() ) {
						if ( actor.IsActive() ) {
							actor.OnTurnBegin();
						}
						bool regist = false;
						for ( int j = 0; j < m_actionPriorityEnemyActorList.Count; ++j ) {
							if ( actor.ActionPriority > m_actionPriorityEnemyActorList[j].ActionPriority ) {
								m_actionPriorityEnemyActorList.Insert(j, actor);
								regist = true;
								break;
							}
						}

						if ( !regist ) {
							m_actionPriorityEnemyActorList.Add(m_actorList[i]);
						}
					}
				}

				Gui.Api.SetBattleTargetButtonEnable(false);
				Gui.Api.OnStartEnemyTurn();
				Party.Api.ClearCommandStock();
				_step = BattleStep.EnemyTurnStartWait;
				break;
			case BattleStep.EnemyTurnStartWait:
				UpdateCamera();
				UpdateTime();
				bool allReadyActionNow = false;
				bool doneAction = false;

				// In party mode, any enemy in break recovery freezes this step until the recovery
				// is over.
				if ( App.Api.IsPartyMode() ) {
					for ( int i = 0; i < m_actionPriorityEnemyActorList.Count; ++i ) {
						BattleActor actor = m_actionPriorityEnemyActorList[i];
						if ( actor.BreakState == BattleActor.BreakStateType.Recover ) {
							return; // ブレイク係数回復演出中は入力無し
						}
					}
				}

				// At most one enemy starts per frame. The first active enemy with actions left
				// either acts, once its ready action is done (a player-controlled actor uses an
				// auto ability or a normal attack, an AI actor uses OnAiBehavior), or holds the
				// step while its ready action runs. The camera frames each enemy only once per
				// turn, guarded by the UpdateTurnBegin flag.
				for ( int i = 0; i < m_actionPriorityEnemyActorList.Count; ++i ) {
					BattleActor actor = m_actionPriorityEnemyActorList[i];
					if ( actor.IsActive() ) {
						if ( !actor.IsReadyAction() ) {
							// アクションの使用可能状態を設定
							actor.ReadyAction();
						}

						if ( actor.ActionNum > 0 ) {
							if ( actor.UpdateReadyAction() ) {
								if ( actor.IsPlayer() ) {
									if ( !actor.AutoAbilityAttack() ) {
										actor.NormalAttack(Vector3.forward);
									}
									doneAction = true;
								} else {
									if ( actor.OnAiBehavior() ) {
										doneAction = true;
									}
								}
							} else {
								allReadyActionNow = true;
							}

							// 敵アクターのアクション開始
							if ( doneAction || allReadyActionNow ) {
								if ( !actor.IsTurnFlag(BattleActor.TurnFlagBitType.UpdateTurnBegin) ) {
									if ( CameraManager.CurrentCameraType != BattleCameraManager.CameraType.Action || allReadyActionNow) {
										if ( m_boss ) {
											CameraManager.SetInterpolation( 0.5f, Ixrelin.Field.CameraSequence.BlendType.Curve, true );
											CameraManager.InitTargetSelect(m_boss, m_playerActor, actor);
											CameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
										} else {
											string elementId = Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.BODY_CENTER);
											Vector3 worldPos = actor.chara.GetElementIdTransform(elementId).position;
											Camera cam = Renderer.CameraManager.GetInstance().GetViewCameraGameObject().GetComponent<Camera>();
											Vector3 viewportPoint = cam.WorldToViewportPoint(worldPos);

											if ( viewportPoint.x < 0.0f || viewportPoint.x > 1.0f || viewportPoint.y < 0.0f || viewportPoint.y > 1.0f || viewportPoint.z <= 0.0f ) {
												CameraManager.SetInterpolation(1.0f, Ixrelin.Field.CameraSequence.BlendType.Curve, true);
												CameraManager.InitTwoShot( actor, m_playerActor, 0, false );
												CameraManager.ChangeCamera( BattleCameraManager.CameraType.TwoShot );
											}
										}
									}

									actor.SetTurnFlag(BattleActor.TurnFlagBitType.UpdateTurnBegin);
								}
								break;

							}
						}
					}
				}

				// プレイヤーのアクションを全て使用可能かでチェック
				if ( !allReadyActionNow ) {
					if ( doneAction ) {
						if ( m_playerActor != null ) {
							m_playerActor.UpdateActionGuiActive(false);
						}
						_step = BattleStep.EnemyTurn;
					} else {
						isBattleWin = true;
						isRewardBattle = false;
						for ( int i = 0; i < m_actionPriorityEnemyActorList.Count; ++i ) {
							if(m_actionPriorityEnemyActorList[i].IsActive() && !m_actionPriorityEnemyActorList[i].IsNeedNotKill() ) {
								isBattleWin = false;
								break;
							} else {
								if( m_actionPriorityEnemyActorList[i].IsRewardWait() ) {
									isRewardBattle = true;
								}
							}
						}
						if ( isBattleWin ) {
							if ( isRewardBattle == false ) {
								SetBattleWin(0.0f);
							}
						} else {
							if( App.Api.IsPartyMode() ) {
								_step = BattleStep.CheckMultiBattleCmd;
								m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
							} else {
								_step = BattleStep.FairyTurnStart;
							}

							// フェアリーリカバー渡す
							OnEnemyTurnEnd();

							m_turnNum++;
							SaveData();
						}
					}
				}
				break;
			case BattleStep.EnemyTurn:
				UpdateCamera();
				UpdateTime();
				BattleActor waitActor = null;
				bool isTurnEnd = true;
				bool noneActivedActor = true;
				// The first active enemy still acting holds the turn: a player-controlled actor
				// until its action ends or it accepts input, an AI actor until it is idle or its
				// action ends. Enemies in the dead-wait state also hold the turn end, but without
				// stopping the scan. noneActivedActor stays true only if no active enemy has
				// actions left or an unready action.
				for ( int i = 0; i < m_actionPriorityEnemyActorList.Count; ++i ) {
					BattleActor actor = m_actionPriorityEnemyActorList[i];
					if ( actor.IsActive() ) {
						if ( actor.IsPlayer() ) {
							// プレイヤーのコマンド入力終了待ち
							if ( !actor.IsActionEnd() && !actor.IsPlayerInputAccept() ) {
								waitActor = actor;
								isTurnEnd = false;
								break;
							}
						} else {
							if ( actor.State != BattleActor.StateType.Idle && !actor.IsActionEnd() ) {
								waitActor = actor;
								isTurnEnd = false;
								break;
							}
						}
						if ( actor.ActionNum > 0 || !actor.IsReadyAction() ) {
							noneActivedActor = false;
						}
					} else if ( actor.IsDeadWait() ) {
						isTurnEnd = false;
					}
				}

				// 全アクターのアクションが終わっている
				if ( CameraManager.IsActionEnd() ) {
					// マルチターゲットになってたらシングルターゲットにする
					if ( waitActor != null && m_cameraManager.CurrentCameraType != BattleCameraManager.CameraType.TargetSelect ) {
						float interpolationTime;
						Ixrelin.Field.CameraSequence.BlendType blendType;
						// The waiting actor gets the target-select camera with the interpolation
						// the action asks for next, or 0.5 seconds on a curve by default.
						if ( !m_cameraManager.GetActionNextInterpInfo(out interpolationTime, out blendType)) {
							interpolationTime = 0.5f;
							blendType = Ixrelin.Field.CameraSequence.BlendType.Curve;
						}
						if ( m_playerActor.TargetActor.IsUsePlayerMotion() && _step == BattleStep.PlayerTurnStart ) {
							interpolationTime = 0.0f;
						}
						m_cameraManager.SetInterpolation(interpolationTime, blendType, true);
						m_cameraManager.InitTargetSelect(m_boss, m_playerActor, waitActor);
						m_cameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
					} else {
						ChangeTargetSelectCamera(false);
					}
				}

				// PvPモード
				if ( PvpTest ) {
					// Debug PvP holds the turn end until the timer reaches 1.5 times
					// autoAttackWaitSec.
					if ( isTurnEnd ) {
						m_autoAttackTimer += App.Api.GetDeltaTime();
						if ( m_autoAttackTimer < (Field.Api.GetResidentFloat("autoAttackWaitSec", 0.0f) * 1.5f) ) {
							isTurnEnd = false;
						}
					}
				}

				if ( isTurnEnd ) {
					isEmpty = !m_damageSourceManager.IsExist();
					if ( isEmpty ) {
						bool isBattleEnd = false;
						// プレイヤーが死んだ
						if ( m_playerActor.Hp <= 0 && !App.Api.IsPartyMode() ) {
							if ( m_playerActor.IsDeadIdle() ) {
								if ( Db.Api.IsTutorial() || App.Api.IsTrialMode() ) {
									m_playerActor.OnRevive();
									_step = BattleStep.PlayerTurnStart;
								} else {
									_step = BattleStep.ContinueCheck;
								}
								OnEnemyTurnEnd();
							}
							isBattleEnd = true;
						}

						// In party mode the turn ends here only when every party member has 0 HP
						// or less, and it moves to the command check once all of them are
						// dead-idle.
						if ( App.Api.IsPartyMode() ) {
							// 複数メンバーが全員死んだころにこの判定を通る
							isBattleEnd = true;
							bool finishDeadWait = true;
							// プレイヤーと味方全員が死亡待機中かチェック
							for( int loop = 0; loop < m_multiBattleActorList.Count; ++loop ) {
								if(m_multiBattleActorList[loop].Hp > 0) {
									isBattleEnd = false;
									break;
								} else {
									if(!m_multiBattleActorList[loop].IsDeadIdle()) {
										finishDeadWait = false;
										break;
									}
								}
							}

							if( isBattleEnd && finishDeadWait) {
								_step = BattleStep.CheckMultiBattleCmd;
								m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
								OnEnemyTurnEnd();
							}
						}

						// Enemies with actions left start one per frame, as in EnemyTurnStartWait,
						// except that an action camera owned by another actor is replaced by a
						// two-shot with 0.5 interpolation.
						if ( !isBattleEnd ) {
							if(!noneActivedActor) {
								for ( int i = 0; i < m_actionPriorityEnemyActorList.Count; ++i ) {
									BattleActor actor = m_actionPriorityEnemyActorList[i];
									if ( actor.IsActive() ) {
										if ( !actor.IsReadyAction() ) {
											// アクションの使用可能状態を設定
											actor.ReadyAction();
										}

										if ( actor.ActionNum > 0 ) {
											doneAction = false;
											bool doStartActor = false;

											if ( actor.UpdateReadyAction() ) {
												if ( actor.IsPlayer() ) {
													// 必要の無いAUTOの場合はアビリティを使わずに通常攻撃をかける
													if ( !actor.AutoAbilityAttack() ) {
														actor.NormalAttack(Vector3.forward);
													}
													doneAction = true;
												} else {
													if ( actor.OnAiBehavior() ) {
														doneAction = true;
													}
												}
											} else {
												doStartActor = true;
											}

											if ( doStartActor || doneAction ) {
												if ( !actor.IsTurnFlag(BattleActor.TurnFlagBitType.UpdateTurnBegin) ) {
													if ( m_boss ) {
														if ( CameraManager.CurrentCameraType != BattleCameraManager.CameraType.Action || !CameraManager.IsActionOwner( actor ) ) {
															CameraManager.SetInterpolation( 0.5f, Ixrelin.Field.CameraSequence.BlendType.Curve, true );
															CameraManager.InitTargetSelect(m_boss, m_playerActor, actor);
															CameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
														}
													} else {
														if ( CameraManager.CurrentCameraType != BattleCameraManager.CameraType.Action ) {
															string elementId = Field.ExtensionElementIdDefinition.GetName(Field.ExtensionElementIdDefinition.Index.BODY_CENTER);
															Vector3 worldPos = actor.chara.GetElementIdTransform(elementId).position;
															Camera cam = Renderer.CameraManager.GetInstance().GetViewCameraGameObject().GetComponent<Camera>();
															Vector3 viewportPoint = cam.WorldToViewportPoint(worldPos);

															if ( viewportPoint.x < 0.0f || viewportPoint.x > 1.0f || viewportPoint.y < 0.0f || viewportPoint.y > 1.0f || viewportPoint.z <= 0.0f ) {
																CameraManager.SetInterpolation(1.0f, Ixrelin.Field.CameraSequence.BlendType.Curve, true);
																CameraManager.InitTwoShot( actor, m_playerActor, 0, false );
																CameraManager.ChangeCamera( BattleCameraManager.CameraType.TwoShot );
															}
														} else {
															if ( !CameraManager.IsActionOwner( actor) ) {
																CameraManager.SetInterpolation(0.5f, Ixrelin.Field.CameraSequence.BlendType.Curve, true);
																CameraManager.InitTwoShot( actor, m_playerActor, 0, false );
																CameraManager.ChangeCamera( BattleCameraManager.CameraType.TwoShot );
															}
														}
													}

													// 敵アクターのアクション開始
													actor.SetTurnFlag(BattleActor.TurnFlagBitType.UpdateTurnBegin);
												}
												break;

											}
										}
									}
								}
							} else {
								// When no enemy has anything left to do, the win check runs or the
								// next round begins. The debug always-enemy-turn option runs an
								// empty player turn and goes back to EnemyTurnStart.
								isBattleWin = true;
								isRewardBattle = false;	// 上で定義済みなので、ここでは値のみ更新
								for ( int i = 0; i < m_actionPriorityEnemyActorList.Count; ++i ) {
									if(m_actionPriorityEnemyActorList[i].IsActive() && !m_actionPriorityEnemyActorList[i].IsNeedNotKill() ) {
										isBattleWin = false;
										break;
									} else {
										if( m_actionPriorityEnemyActorList[i].IsRewardWait() ) {
											isRewardBattle = true;
										}
									}
								}
								if ( isBattleWin ) {
									// 全アクターのアクションが終わっている
									if ( isRewardBattle == false ) {
										SetBattleWin(0.0f);
									}
								} else {
									if( App.Api.IsPartyMode() ) {
										_step = BattleStep.CheckMultiBattleCmd;
										m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
									} else {
										_step = BattleStep.FairyTurnStart;
									}

									// フェアリーリカバー渡す
									OnEnemyTurnEnd();
									if ( m_debugParameter.alwaysEnemyTurn ) {
										m_playerActor.OnTurnBegin();
										m_playerActor.ReadyAction();
										m_playerActor.OnTurnEnd();
										_step = BattleStep.EnemyTurnStart;
									}
								}
							}
						}

						// The auto-attack timer is reset on every frame the turn-end checks run
						// with no damage sources left.
						m_autoAttackTimer = 0.0f;
					}
				}
				UpdateTest();
				break;
			case BattleStep.EscapeCheck:
				// The escape check is held while the battle menu is paused.
				if ( GuiBattleMenu.Instance != null && GuiBattleMenu.Instance.Pausing ) {
					break;
				}

				UpdateEscapeCheck();
				break;
			case BattleStep.Escape:
				if ( GuiBattleMenu.Instance != null ) {
					GuiBattleMenu.Instance.EnableMenuButton = false;
				}
				if ( m_playerActor != null ) {
					m_playerActor.OnBattleEscape();
				}
				// バトル終了処理
				{
					// The field player actor is looked up by the player name, and its first actor
					// is set idle when it is a FieldPlayerActor.
					AppActor fieldAppActor = App.Api.FindAppActor(Db.Api.GetPlayerName());
					if(fieldAppActor != null) {
						Field.FieldPlayerActor fpa = fieldAppActor.actors[0] as Field.FieldPlayerActor;
						if (fpa != null) {
							fpa.OnIdle();
						}
					}
				}

				Gui.Api.AddFadeInstance( c_BattleEscapeFade, Gui.FadeManager.FadeLayer.FadeLayer_Default, 0.0f, 0.0f, 0.0f, 0f, 1.0f, 1.0f, false);
				if( Field.Api.IsCoop() ) {
					Gui.Api.AddFadeInstance( Resident.sc_CoopBattleEscapeFade, Gui.FadeManager.FadeLayer.FadeLayer_3D, 0.0f, 0.0f, 0.0f, 0f, 1.0f, 1.0f, false);
				}

				// 逃げられた時、カマセアクションの演出開始時間がちょうど重なると演出が再生されないので必ず演出キャンセルを呼ぶ
				Zone.Api.CancelZoneActionSequence();

				// A wait task with a 1.0 argument is queued. EscapeWait waits for that task and
				// the escape fade before tearing down.
				connectTask = App.Api.AddAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(MainLoop.waitTimeTask), 1.0f);
				_step = BattleStep.EscapeWait;
				break;
			case BattleStep.EscapeWait:
				// Teardown order: camera manager, EndBattle, the coop stamp layer, the menu, then
				// the switch of actors back to the field. The tutorial manager reference is
				// dropped without calling Destroy.
				if ( !App.Api.IsExistTaskId(connectTask) ) {
					if ( !Gui.Api.IsFadeing( c_BattleEscapeFade )) {
						RemoveCameraManager();
						EndBattle();
						if( Field.Api.IsCoop() ) {
							Gui.Api.ShowHideStampButtonLayer( Gui.Api.StampLayer.ActionSequence, false );
						}
						Gui.Api.HideBattleMenu();
						_ChangeActorBattle2Field();

						m_tutorialManager = null;

						_step = BattleStep.CheckChara;
					}
				}
				break;
			case BattleStep.CheckChara:
				// Current_Job is reset on every frame of this step. After a job change refresh,
				// field party resources are removed and then recreated, waiting each time for the
				// party status to be none; otherwise the step goes straight to waiting for the
				// resource unload.
				Db.Api.SetParameter(DbManager.ParameterType.Current_Job, 0);
				if ( Db.Api.IsRefreshJobChange() ) {
					if ( Db.Api.IsPartyStatusNone() ) {
						Db.Api.RemovePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_FIELD );
						_step = BattleStep.CharaDeleteWait;
					}
				} else {
					_step = BattleStep.ResourceStepUnloadWait;
				}
				break;
			case BattleStep.CharaDeleteWait:
				if ( Db.Api.IsPartyStatusNone() ) {
					Db.Api.CreatePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_FIELD );
					_step = BattleStep.CharaCreateWait;
				}
				break;
			case BattleStep.CharaCreateWait:
				if ( Db.Api.IsPartyStatusNone() ) {
					_step = BattleStep.ResourceStepUnloadWait;
				}
				break;
			case BattleStep.ContinueCheck:
				if ( GuiBattleMenu.Instance != null && GuiBattleMenu.Instance.Pausing ) {
					break;
				}

				// 他人のコンティニュー処理が反映され独自タイミングだと過去のコンティニューIDによりバトル継続になってしまう可能性がある
				if ( Db.Api.GetClientContinueIdentifier() != 0 && Db.Api.GetClientContinueIdentifier() == Db.Api.GetServerConnectIdentifier() ) {
					Db.Api.SetClientContinueIdentifier(0);
					m_playerActor.OnRevive();
					if( App.Api.IsPartyMode() ) {
						_step = BattleStep.CheckMultiBattleCmd;
						m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
					} else {
						_step = BattleStep.FairyTurnStart;
					}
				} else {
					if ( GuiBattleMenu.Instance != null ) {
						GuiBattleMenu.Instance.EnableMenuButton = false;
					}

					// Otherwise a new random id is drawn whose low bit records whether a raise
					// ticket is available: cleared with a ticket, set without one. For example 7
					// becomes 6 with a ticket and 6 becomes 7 without. The id is saved before the
					// dialog opens.
					uint clientContinueIdentifier = Ixrelin.Common.Random.GetInstance().GetUnsignedInteger();
					// コンティニューチケットを使う処理の場合は、コンティニュー済み継続する
					if ( Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_RAISE) > 0 ) {
						clientContinueIdentifier &= ~1u;
					} else {
						clientContinueIdentifier |= 1u;
					}
					Db.Api.SetClientContinueIdentifier(clientContinueIdentifier);
					SaveData();

					// 意図せずにフェアリーストーン購入があった時に他の処理がブロックされるのを解消するために非同期でコンティニュー演出確認を入れ込む
					_step = BattleStep.ContinueCheckWait;
					break;
				}
				break;
			case BattleStep.ContinueCheckWait:
				{
					string text = Gui.Util.GetBattleContinueStr();

					// The message box is polled every frame, and -1 means no choice has been made
					// yet. When continuing is possible, 0 goes to the stone check, 1 escapes and
					// anything else keeps waiting. Otherwise any choice escapes.
					int msgSelectIndex = Gui.Util.CheckMessageBox(
						ref m_MsgHandle,
						"$msg_title_010",
						text,
						GuiMessageBox.Buttons.FromText,
						GuiMessageBox.Skin.Default,
						false,
						null,
						Gui.Constants.SoundEffectKind.system_se_window_in
					);

					if ( Field.Api.IsContinueable() ) {
						switch ( msgSelectIndex ) {
						case 0:
							_step = BattleStep.MagicStoneCheck;
							break;
						case 1:
							_step = BattleStep.Escape;
							break;
						default:
							break;
						}
					} else {
						if ( msgSelectIndex == -1 ) {
							return;
						}
						_step = BattleStep.Escape;
					}
				}
				break;
			case BattleStep.MagicStoneCheck:
				int cost = Db.Api.GetBattleContinueCost();
				// With no raise tickets, the stone check flow is started, and purchase is waited
				// on if the flow was created; otherwise the continue request is sent straight
				// away.
				if ( Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_RAISE) <= 0 && Gui.Api.CreateFairyStoneCheckFlow(cost) ) {
					_step = BattleStep.WaitBuyMagicStone;
				} else {
					_step = BattleStep.Continue;
				}
				break;
			case BattleStep.WaitBuyMagicStone:
				if ( Gui.Api.IsFinishFairyStoneCheckFlow() ) {
					// After the purchase flow the continue check runs again, unless the flow ended
					// in a return to title, which escapes.
					_step = BattleStep.ContinueCheck;
					// 購入確認でリターン選択後の終了状態
					if ( Zone.Api.IsReturnToTitle() ) {
						_step = BattleStep.Escape;
					}
				}
				break;
			case BattleStep.Continue:
				{
					// A network coordination command named "BattleContinue" is queued, and
					// ContinueWait polls its task id.
					connectTask = App.Api.AddMainAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(Network.NetworkManager.execCommandCoordinateWithIdentifier), "BattleContinue");
					_step = BattleStep.ContinueWait;
					break;
				}
			case BattleStep.ContinueWait:
				if ( !App.Api.IsExistTaskId(connectTask) ) {
					// Once the command is done: a return to title clears the id and escapes, an id
					// that still differs from the server's repeats the check, and a match revives
					// the player, through the fairy's revive action when a fairy exists.
					if ( Zone.Api.IsReturnToTitle() ) {
						Db.Api.SetClientContinueIdentifier(0);
						_step = BattleStep.Escape;
					} else if ( Db.Api.GetClientContinueIdentifier() != Db.Api.GetServerConnectIdentifier() ) {
						_step = BattleStep.ContinueCheck;
					} else {
						if ( m_fairyActor != null ) {
							m_fairyEffectType = FairyEffectType.Revive;
							m_fairyActor.Action(m_fairyEffectType);
							Instance.CameraManager.SetInterpolation(0.0f, Ixrelin.Field.CameraSequence.BlendType.Curve, true);
							Instance.CameraManager.InitAction("fairy1", m_playerActor, false, false);
							Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.Action);
							_step = BattleStep.ContinueDirection;
						} else {
							m_playerActor.OnRevive();
							Db.Api.SetClientContinueIdentifier(0);
							_step = BattleStep.PlayerTurnStart;
						}
					}
				}
				break;
			case BattleStep.ContinueDirection:
				UpdateCamera();
				// The player is revived and the id cleared when the fairy's action ends, or at
				// once if the fairy is gone.
				if ( m_fairyActor == null || m_fairyActor.TurnEnd ) {
					m_playerActor.OnRevive();
					Gui.Api.HideBattleEnemyActionName();

					Db.Api.SetClientContinueIdentifier(0);
					_step = BattleStep.PlayerTurnStart;
				}
				break;
			case BattleStep.ResultReady:
				UpdateCamera();
				UpdateTime();

				if( App.Api.IsPartyMode() ) {
					// In party mode, if the final multi camera has not played, control returns to
					// the command check.
					if( IsMultiFinishCamera() == false ) { // 強制敵撤退などがあった場合はここを通るので、最後の格好良いアクションが出来ていない場合は強制的に終わらせる
						m_multiBattleCmdStep = MultiBattleCmdStep.CurrentPlayer;
						_step = BattleStep.CheckMultiBattleCmd;
					}
				} else {
					if ( CameraManager.IsActionEnd() ) {
						ChangeTargetSelectCamera(false);
					}

					// In solo play, the win is finalized after battleEndWaitSec (1.5 by default)
					// counted up with battle time, once the menu exists, is not paused and the
					// player is not in an action step. The count keeps running while paused.
					m_actionStepWait += App.Api.GetDeltaTimeForBattle();
					if ( m_actionStepWait > Field.Api.GetResidentFloat("battleEndWaitSec", 1.5f) && GuiBattleMenu.Instance != null && !GuiBattleMenu.Instance.Pausing && !m_playerActor.IsActionStep() ) {
						m_actionStepWait = 0.0f;
						SetBattleWinImmediate();
					}
				}
				
				break;
			case BattleStep.Result:
				// Same job change resource reload as CheckChara, but leading to Result2.
				if ( Db.Api.IsRefreshJobChange() ) {
					if ( Db.Api.IsPartyStatusNone() ) {
						Db.Api.RemovePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_FIELD );
						_step = BattleStep.PreResultWait;
					}
				} else {
					_step = BattleStep.Result2;
				}
				break;
			case BattleStep.PreResultWait:
				if ( Db.Api.IsPartyStatusNone() ) {
					Db.Api.CreatePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_FIELD );
					_step = BattleStep.PreResultWait2;
				}
				break;
			case BattleStep.PreResultWait2:
				if ( Db.Api.IsPartyStatusNone() ) {
					_step = BattleStep.Result2;
				}
				break;
			case BattleStep.Result2:
				Gui.Api.CreateBattleResult();
				Gui.Api.HideBattleMenu();
				RemoveCameraManager();

				Field.FieldManager.Instance.fieldCameraController.SetupBattleResultCamera();

				// A nonzero cost in the RecordSheet12 row for the current field camera sequence
				// selects the event action camera for the last-win sequence; otherwise the battle
				// camera is used.
				RecordSheet12.SheetRecord data = RecordSheet12.Find(Field.FieldManager.Instance.fieldCameraController.MainCameraSequence.CurrentSequence);
				OnLastBattleWin(data.GetCost() != 0 ? LastBattleWinCameraType.EventScreenActionCamera : LastBattleWinCameraType.BattleCamera);

				// フィールドアクターに切り替え
				_ChangeActorBattle2Field();

				// フィールドアクター表示
				AppActor appActor = App.Api.FindAppActor(Db.Api.GetPlayerName());
				Field.FieldPlayerActor player = appActor.actors[0] as Field.FieldPlayerActor;

				// ゾーンアクションがバトルだった場合はカメラサイズの都合上、ゾーンアクション終了の判定をする
				Field.ActionInfo info = Zone.ZoneActionSequenceExecutor.Instance.GetNextAction();
				// If the next zone action is a battle, the field player gets OnBattleResult;
				// otherwise it gets OnBattleResultEnd.
				if ( info == null || !info.IsBattle() ) {
					player.OnBattleResultEnd();
				} else {
					player.OnBattleResult();
				}

				_step = BattleStep.ResultWait;
				break;
			case BattleStep.ResultWait:
				// This case only updates the surface blend and camera; it sets no next step.
				UpdateSurfaceBlend();
				UpdateCamera();
				break;
			case BattleStep.ResultIdleWait:
				UpdateSurfaceBlend();
				Field.ActionInfo info2 = Zone.ZoneActionSequenceExecutor.Instance.GetNextAction();
				UpdateCamera();

				AppActor fieldActor = App.Api.FindAppActor(Db.Api.GetPlayerName());
				Field.FieldPlayerActor fieldPlayerActor = fieldActor.actors[0] as Field.FieldPlayerActor;

				// The result ends once the field player is idle or the next zone action is a
				// battle.
				if ( fieldPlayerActor.IsIdle() || (info2 != null && info2.IsBattle()) ) {
					_step = BattleStep.ResultEnd;
				}
				break;
			case BattleStep.ResultEnd:
				if ( m_surfaceBlend ) {
					GameObject.Destroy(m_surfaceBlend);
				}

				_step = BattleStep.ActionCameraEndWait;
				break;
			case BattleStep.ActionCameraEndWait:
				// This method only leaves ActionCameraEndWait in battle-test play mode.
				if ( Zone.Api.GetPlayMode() == Zone.ZoneStateMachine.PlayMode.PlayMode_BATTLE_TEST ) {
					_step = BattleStep.ResourceStepUnload;
				}
				break;
			case BattleStep.ResourceStepUnload:
				_step = BattleStep.ResourceStepUnloadWait;
				break;
			case BattleStep.ResourceStepUnloadWait:
				// The step waits for the unload task to finish before End clears the damage
				// sources and drops the player actor.
				if ( !App.Api.IsExistTaskId(resourceUnloadTaskId) ) {
					_step = BattleStep.End;
				}
				break;
			case BattleStep.End:
				m_damageSourceManager.Clear();
				m_playerActor = null;
				_step = BattleStep.Exit;
				break;
			case BattleStep.Exit:
				break;
			}

			// The touch component updates after the step logic, so the cases above read touch
			// state from before this call. Cases that return early skip it.
			m_guiTouchComponent.Update();
		}
	}
}
