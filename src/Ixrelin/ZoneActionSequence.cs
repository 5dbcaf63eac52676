/*
 * Builds a linked list of field actions for one action sequence and steps through it one action at
 * a time, starting a cinema, a battle task or a cutscene for each action and saving progress to
 * the database. The constructor copies the array into the list and lets UpdateActionInfoList
 * assign a gadget and player-icon position to every action. It then appends a closing action
 * chosen by what the list holds, splits the movement animation into equal ratios, and skips ahead
 * to the saved resume point. Update is called repeatedly and cycles Init, Ready, Exec and Exit for
 * each action, advancing _currentNode and sequenceIndex. A separate cameraSequenceIndex, moved
 * only by IncrementCameraSequecneIndex or by the cancel skip, drives the camera-side getters and
 * the battle and move queries.
 */
using System;
using System.Collections.Generic;
using Ixrelin.DataSheet;
using Ixrelin.Db;

/// <summary>
/// シーケンス実行クラス
/// </summary>
namespace Ixrelin
{
	namespace Zone
	{
		public class ZoneActionSequence
		{
			/// <summary>
			/// Both delegate types take no arguments; Update and IncrementCameraSequecneIndex
			/// invoke the callback fields below only when they are non-null.
			/// </summary>
			public delegate void ChangeActionCallback();
			public delegate void ChangeCameraCallback();

			/// <summary>
			/// The action start callback runs just before the Exit state advances _currentNode, and
			/// the action end callback runs after it, but only when a next node exists.
			/// </summary>
			public ChangeActionCallback changeActionStartCallback;
			public ChangeActionCallback changeActionEndCallback;
			public ChangeCameraCallback changeCameraStartCallback;
			public ChangeCameraCallback changeCameraEndCallback;

			/// <summary>
			/// Per-action phase: Init starts the work for the current action, Ready waits for that
			/// work to begin, Exec waits for it to finish and queues a save, and Exit waits for the
			/// save and moves to the next action.
			/// </summary>
			enum ActionStatus
			{
				ActionStatus_Init = 0,
				ActionStatus_Ready,
				ActionStatus_Exec,
				ActionStatus_Exit,
			}

			private ActionStatus status;
			/// <summary>
			/// Holds either the battle task id created in Init or the async save command id from
			/// Exec; zero is set for actions that have no task to wait on.
			/// </summary>
			private uint taskId;
			/// <summary>
			/// Set in Init when a start-type action runs, so that a later end action picks the end
			/// cinema and may finish the sequence.
			/// </summary>
			private bool existStartSequence;
			/// <summary>
			/// Set by the constructor when the field is in foothold use but the list has no
			/// FootHold_End action; an extra end action is then appended.
			/// </summary>
			private bool existFootHoldSequence;
			/// <summary>
			/// When set, the Exit state skips through the following actions without running them
			/// until it reaches an end-type action or the list end.
			/// </summary>
			private bool cancelSequence;
			private System.Collections.Generic.LinkedList<Ixrelin.Field.ActionInfo> _sequence = new System.Collections.Generic.LinkedList<Ixrelin.Field.ActionInfo>();
			/// <summary>
			/// Zero-based position of _currentNode in _sequence; the Exit state writes it to the
			/// saved server sequence index each time it advances.
			/// </summary>
			private int sequenceIndex;
			/// <summary>
			/// Position of the action the camera is showing; it starts at -1, before the first
			/// action, and moves separately from sequenceIndex.
			/// </summary>
			private int cameraSequenceIndex = -1;

			/// <summary>
			/// Reset to zero whenever the camera index advances.
			/// </summary>
			private uint cameraSequenceStep;

			/// <summary>
			/// Copied from the temporary save data at construction and exposed read-only.
			/// </summary>
			private uint _actionSequenceServerUniqueIndex;

			/// <summary>
			/// Node of the action being executed; it becomes null once the sequence has run past
			/// its last node, which is what IsEnd reports.
			/// </summary>
			private System.Collections.Generic.LinkedListNode<Ixrelin.Field.ActionInfo> _currentNode;
			public ZoneActionSequence(Ixrelin.Field.ActionInfo[] actionList, uint sequenceId)
			{
				// Order matters in this constructor: the list is filled before the closing action
				// is chosen, and the resume skip runs last so that both indices count the skipped
				// nodes. ActionInfo is a reference type, so the gadget and ratio writes made
				// through the array also reach the objects held in _sequence.
				DbManager.TemporarySaveData tempData = Ixrelin.Db.Api.GetTemporarySaveData();
				_actionSequenceServerUniqueIndex = tempData.actionSequenceServerId; // シリアルナンバー

				bool startFlag = false;
				bool visibleFlag = false;
				bool moveFlag = false;
				bool entryColosseumFlag = false;
				bool battleColosseumFlag = false;

				int moveActionNum = 0;
				// Copies every action into the list in order while recording which special action
				// types appear; each action can match only the first branch that fits.
				for(int i=0;i<actionList.Length;i++)
				{
					Ixrelin.Field.ActionInfo info = actionList[i];

					//配列リストからリンクリストにコピー
					_sequence.AddLast(info);
					if(info.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_FootHold_End)
					{
						// A FootHold_End action means the list closes the foothold use itself, so
						// the extra end action added further down is not needed.
						startFlag = true;
					}
					else
					if(info.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_Move)
					{
						moveActionNum++;
					}
					else
					if(info.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_RequestVisible)
					{
						visibleFlag = true; //召喚アクションの有無
					}
					else
					if (info.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumEntryStart)
					{ // コロシアム参加
						entryColosseumFlag = true;
					}
					else
					if (info.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumBattleStart)
					{ // コロシアム(バトル)
						battleColosseumFlag = true;
					}
				}

				//アクション情報リストの更新（ノードからノードへの移動を判定）
				//ノンバトル、バトルを合成して床を使用するかのシーケンス出力する。。
				//（実際の移動は、シーケンス上にないノードを実装とかで作らないといけない）
				Ixrelin.Zone.ZoneActionSequence.UpdateActionInfoList(ref actionList);

				//召喚アクションの場合は、
				if(visibleFlag){
					// The closing action follows the first flag found, in this order: visible
					// request, colosseum entry, colosseum battle, then the reward or normal end
					// for a non-foothold field. A foothold field with none of these flags gets no
					// closing action here.
					Ixrelin.Field.ActionInfo info = new Ixrelin.Field.ActionInfo("Sequence", "aVisibleEnd");
					_sequence.AddLast(info);
				}
				else
				if(entryColosseumFlag){ // コロシアム参加
					Ixrelin.Field.ActionInfo info = new Ixrelin.Field.ActionInfo("Sequence", "aColosseumEntryEnd");
					_sequence.AddLast(info);
				}
				else
				if(battleColosseumFlag){ // コロシアム(バトル)
					Ixrelin.Field.ActionInfo info = new Ixrelin.Field.ActionInfo("Sequence", "aColosseumBattleEnd");
					_sequence.AddLast(info);
				}
				else
				//床使用でない場合。
				if(!Ixrelin.Field.Api.IsFieldFootHold())
				{

					//Reward専用アクションを追加
					System.Collections.Generic.LinkedListNode<Ixrelin.Field.ActionInfo> node = _sequence.First;
					// Finds the first Reward action. A pre-end reward action is inserted just
					// before it, taking the icon position of the action before it, and an
					// end-reward action is appended at the tail with the Reward action's icon
					// position.
					while(node != null)
					{
						//通常のシーケンス終了（はじめの町へ戻る）
						if( node.Value.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_Reward )
						{
							Ixrelin.Field.ActionInfo info2 = new Ixrelin.Field.ActionInfo("Sequence", "aSequencePreEndReward");
							info2.PlayerIconPositionType = node.Previous.Value.PlayerIconPositionType;
							_sequence.AddBefore(node, info2); // 戦闘終了Aティックから戦闘終了Bティックへ遷移するタイミングを通知
							
							Ixrelin.Field.ActionInfo info = new Ixrelin.Field.ActionInfo("Sequence", "aSequenceEndReward");
							info.PlayerIconPositionType = node.Value.PlayerIconPositionType;
							_sequence.AddLast(info);	
							
							break;
						}
						node = node.Next;
					}

					//無かった場合は通常の終了アクションを追加
					if (node == null)
					{
						// node is null here only when the search ran off the list, so a plain end
						// action closes sequences that have no reward.
						Ixrelin.Field.ActionInfo info = new Ixrelin.Field.ActionInfo("Sequence", "aSequenceEnd");
						_sequence.AddLast(info);
					}
				}

				//移動アニメーションの割合配分を設定する
				if(moveActionNum > 0)
				{
					// Each move gets an equal slice of the whole movement animation. With 4 move
					// actions the ratio is 0.25, so in list order they get 0–0.25, 0.25–0.5,
					// 0.5–0.75 and 0.75–1.0.
					float ratio = 1.0f/moveActionNum;
					float index = 0.0f;
					for(int i=0;i<actionList.Length;i++)
					{
						Ixrelin.Field.ActionInfo info = actionList[i];
						if(info.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_Move)
						{
							info.MoveStartRatio = index;
							info.MoveEndRatio = index + ratio;
							index += ratio;
						}
					}
				}

				//リンクリストの先頭のノードを現在のノードに
				_currentNode = _sequence.First;

				// The fade is started for the list head before any resume skip below, so it uses
				// the first action even when the sequence resumes further on.
				if (_currentNode != null) { // 再シーケンス時の同期のカットイン再生設定
					string telepoChangeName = ZoneActionSequenceExecutor.sc_telepoRestartChangeFadeName;
					ZoneActionSequenceExecutor.StartActionStartFadeOut(telepoChangeName, _currentNode.Value);
				}

				existStartSequence = false;
				existFootHoldSequence = false;
				cancelSequence = false;
				
				//既存の床使用シーケンスがあるかどうか
				if(Ixrelin.Field.Api.IsFieldFootHold() && !startFlag)
				{
					existFootHoldSequence = true;
					// This plain end action closes the ongoing foothold use when the list has no
					// FootHold_End of its own.
					Ixrelin.Field.ActionInfo info = new Ixrelin.Field.ActionInfo("Sequence", "aSequenceEnd");
					_sequence.AddLast(info);
				}

				// Both indices are reset before the resume skip; the camera starts at -1, one step
				// behind the first action.
				sequenceIndex = 0;
				cameraSequenceIndex = -1;
				
				//シーケンスのIDを設定する
				Ixrelin.Db.Api.SetServerSequenceId(sequenceId);
				
				//シーケンスの再開位置
				if(Ixrelin.App.Api.IsPartyMode() && Ixrelin.Party.Api.IsCurrentPary())
				{
					// In party mode the skip applies only when the first node is a battle, and the
					// number of nodes to skip comes from the current party's command data. Each
					// skipped node advances both indices, so a skip of 3 gives sequenceIndex 3 and
					// cameraSequenceIndex 2.
					if(_currentNode.Value.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_Battle)
					{
						//バトルから開始の場合は、 再開ティックの位置を補正する(-2)
						uint partyServerIndex = Ixrelin.Party.PartyManager.Instance.current_party.commandData.sequenceIndex;
						for(uint i=0;i<partyServerIndex;i++)
						{
							if(_currentNode != null)
							{
								sequenceIndex++;
								cameraSequenceIndex++;
								_currentNode = _currentNode.Next;
							}
						}
					}
				}
				else
				if(Ixrelin.Db.Api.IsEnableClientSaveData())
				{
					// Without a party, the saved server sequence index gives the resume point. A
					// value larger than the list leaves _currentNode null and sequenceIndex equal
					// to the list length, because the guard stops advancing at the end.
					uint serverIndex = Ixrelin.Db.Api.GetServerSequenceIndex();
					for(uint i=0;i<serverIndex;i++)
					{
						if(_currentNode != null)
						{
							sequenceIndex++;
							cameraSequenceIndex++;
							_currentNode = _currentNode.Next;
						}
					}
				}

				//シーケンスのIndexをセーブデータに設定しておく
				Ixrelin.Db.Api.SetServerSequenceIndex((uint)sequenceIndex);
				
				Ixrelin.Loader.Api.SetActionSequence(actionList);
				// Starting at Init makes the first Update start the action at the resume point.
				status = ActionStatus.ActionStatus_Init;
			}

			//シーケンスがキャンセルされたかどうかのフラグ
			public bool CancelSequence{
				get{ return cancelSequence; }
				set{ cancelSequence = value; }
			}
			//シーケンスのサーバーIndex
			public int SequenceIndex{
				// Equals the number of nodes passed since the list head.
				get{ return sequenceIndex; }
			}
			//シーケンスのカメラIndex
			public int CameraSequenceIndex{
				get{ return cameraSequenceIndex; }
			}

			//シーケンスのユニークナンバーを取得する
			public uint ActionSequenceServerUniqueIndex{
				get{ return _actionSequenceServerUniqueIndex; }
			}

			//アクション情報リストの更新（start:trueはスタートする地点、end:falseはゴールの地点、gadgetStart:スタート地点の拠点、gadgetEND:ゴール地点）
			static void _UpdateGadget(ref Ixrelin.Field.ActionInfo[] actionList, bool start, string gadgetStart, string gadgetEnd)
			{
				// Assigns each action a gadget on one side of a battle. With start true the walk
				// goes forward: actions up to and including the first battle get gadgetStart, and
				// all later ones get gadgetEnd. With start false the walk goes backward: actions
				// after the last battle get gadgetEnd, and the last battle and everything before
				// it get gadgetStart. For [battle, move, battle, move], forward gives start, end,
				// end, end and backward gives start, start, start, end.
				if(start)
				{
					string gadget = gadgetStart;
					for(int i=0;i<actionList.Length;i++)
					{
						Ixrelin.Field.ActionInfo info = actionList[i];
						info.Gadget = gadget;
						if(info.IsBattle())
						{
							gadget = gadgetEnd;
						}
					}
				}
				else
				{
					string gadget = gadgetEnd;
					for(int i=actionList.Length-1;i>=0;i--)
					{
						Ixrelin.Field.ActionInfo info = actionList[i];
						if(info.IsBattle())
						{
							gadget = gadgetStart;
						}
						info.Gadget = gadget;
					}
				}
			}

			//アクション情報リストの更新（ノードからノードへの移動を判定） //ノンバトル、バトルを合成して床を使用するかのシーケンス出力する。。
			public static void UpdateActionInfoList(ref Ixrelin.Field.ActionInfo[] actionList)
			{

				// Sets Gadget and PlayerIconPositionType on the actions in the array in place; the
				// ref parameter itself is never reassigned. The start gadget is the current field
				// gadget and the end gadget is the target one, both looked up in RecordSheet10.
				DbManager.TemporarySaveData tempData = Ixrelin.Db.Api.GetTemporarySaveData();
				DbManager.RegionSaveData regionData = Ixrelin.Db.Api.GetRegionSaveData();


				//開始ノードのデータを参照
				//取得
				string startGadgetName = Ixrelin.Field.Api.GetCurrentGadgetName();
				Ixrelin.DataSheet.RecordSheet10.DataRecord startGadget = Ixrelin.DataSheet.RecordSheet10.Find(startGadgetName);

				//終了ノードのデータを参照
				//取得
				string endGadgetName = Ixrelin.Field.Api.GetTargetGadgetName();
				Ixrelin.DataSheet.RecordSheet10.DataRecord endGadget = Ixrelin.DataSheet.RecordSheet10.Find(endGadgetName);

				// For a move-type sequence with a route record, each action gets a gadget chosen
				// by the route. A move sequence without a route record leaves Gadget untouched,
				// and every other sequence type places all actions on the start gadget.
				switch(tempData.type)
				{
				//移動系のシーケンスの場合
				case DbManager.ActionSequenceType.Move:
				{
					//開始、終了ノードから、ルートを検索
					string routeId = Ixrelin.Field.FieldManager.FindRoute(startGadgetName,endGadgetName);
					
					//ルートのデータを参照
					Ixrelin.DataSheet.FullRecordSheet.FullRecord route = Ixrelin.DataSheet.FullRecordSheet.Find(routeId);
					
					//存在しない場合は戦闘しない、ノンバトル
					if(route != null)
					{
						//Valueから何を使用するのかを選択する
						switch(route.GetIntValue06())
						{
						// The route's integer value selects the layout: 0 places all actions on
						// the start gadget, 1 to 3 split the actions around a battle, and 4 and 5
						// place every action on a gadget named by the route. Any other value
						// leaves Gadget unchanged.
						case 0:
							//誘導路なし
							for(int i=0;i<actionList.Length;i++)
							{
								Ixrelin.Field.ActionInfo info = actionList[i];
								info.Gadget = startGadget.GetId();
							}
							break;
						case 1:
							//戦闘
							{
								// This matches _UpdateGadget with start true: the switch to the
								// end gadget happens right after the first battle.
								string gadgetName = startGadget.GetId();
								for(int i=0;i<actionList.Length;i++)
								{
									Ixrelin.Field.ActionInfo info = actionList[i];
									info.Gadget = gadgetName;
									if(info.IsBattle())
									{
										gadgetName = endGadget.GetId();
									}
								}
							}
							break;
						// When the route's text value 03 names the start gadget, the split is made
						// forward from the first battle; otherwise it is made backward from the
						// last battle.
						case 2:
							//開始ノードより終了ノードに
							_UpdateGadget(ref actionList,(route.GetTextValue03() == startGadgetName), startGadget.GetId(), endGadget.GetId());
							break;
						// Same split as case 2, but the direction is decided by the route's text
						// value 04.
						case 3:
							//ベースよりモザイクへ
							_UpdateGadget(ref actionList,(route.GetTextValue04() == startGadgetName), startGadget.GetId(), endGadget.GetId());
							break;
						case 4:
							//モザイク上で実行
							for(int i=0;i<actionList.Length;i++)
							{
								Ixrelin.Field.ActionInfo info = actionList[i];
								info.Gadget = route.GetTextValue04();
							}
							break;
						case 5:
							//ベース上で実行
							for(int i=0;i<actionList.Length;i++)
							{
								Ixrelin.Field.ActionInfo info = actionList[i];
								info.Gadget = route.GetTextValue03();
							}
							break;
						}
					}
				}
					break;
					
				//移動系以外の場合
				default:
					//開始ノード上で実行
					for(int i=0;i<actionList.Length;i++)
					{
						Ixrelin.Field.ActionInfo info = actionList[i];
						info.Gadget = startGadget.GetId();
					}
					break;
				}

				#region アバター移動先の変更

				// 「移動系の移動先が終了地点じゃない場合（戦闘を挟んで移動する場合など）」
				bool isHaveMoveAction = false;
				// Holds the index of the last Sequence_Reward action, or -1 when the array has
				// none.
				int lastMoveActionIndex = -1;
				for ( int i = 0; i < actionList.Length; i++ )
				{
					Ixrelin.Field.ActionInfo info = actionList[i];
					if ( info.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_Move )
					{
						isHaveMoveAction = true;
					}
					else if ( info.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_Reward )
					{
						lastMoveActionIndex = i;
					}
				}

				// When the array has both a move and a reward, actions before the last reward keep
				// Path, and the reward and every later action get MoveEndGadgetTop; otherwise
				// every action gets MoveEndGadgetTop. For example, [move, battle, reward] gives
				// Path, Path, MoveEndGadgetTop, while [move, battle] gives MoveEndGadgetTop for
				// all.
				for ( int i = 0; i < actionList.Length; i++ )
				{
					Ixrelin.Field.ActionInfo info = actionList[i];
					Field.ActionInfo.PlayerIconMovePositionType type = Field.ActionInfo.PlayerIconMovePositionType.Path;
					if ( isHaveMoveAction && lastMoveActionIndex != -1 )
					{
						if ( i >= lastMoveActionIndex )
						{
							type = Field.ActionInfo.PlayerIconMovePositionType.MoveEndGadgetTop;
						}
						else
						{
							type = Field.ActionInfo.PlayerIconMovePositionType.Path;
						}
					}
					else// 「移動系の移動先が終了地点の場合」
					{
						type = Field.ActionInfo.PlayerIconMovePositionType.MoveEndGadgetTop;
					}

					info.PlayerIconPositionType = type;
				}

				#endregion
			}

			//シーケンスが終了しているかどうか
			public bool IsEnd()
			{
				// True once the Exit state has stepped past the last node, or when the
				// constructor's resume skip ran past the list end.
				return _currentNode == null;
			}

			//戦闘が存在するかどうか
			public bool IsExistBattle()
			{
				// Scans the whole list, including the closing actions added by the constructor.
				System.Collections.Generic.LinkedListNode<Ixrelin.Field.ActionInfo> node = _sequence.First;
				while(node != null)
				{
					if(node.Value.IsBattle())
					{
						return true;
					}
					node = node.Next;
				}

				return false;
			}

			/// <summary>
			/// 現在の戦闘のステップ数取得
			/// </summary>
			public int GetBattleCurrentStep()
			{
				// Counts battle actions in the first cameraSequenceIndex + 1 nodes, so the camera
				// node itself is included; at camera index -1 the loop does not run and the result
				// is 0. For [start, battle, move, battle] with camera index 2, the count is 1.
				int battleStep = 0;

				System.Collections.Generic.LinkedListNode<Ixrelin.Field.ActionInfo> node = _sequence.First;
				for ( int i = 0; i < CameraSequenceIndex + 1; i++ )
				{
					if ( node.Value.IsBattle() )
					{
						battleStep++;
					}

					node = node.Next;

					if ( node == null ) break;
				}

				return battleStep;
			}

			/// <summary>
			/// 戦闘数取得
			/// </summary>
			public int GetBattleMaxStep()
			{
				// Counts the battle actions across the list, but stops at an AppearBoss action
				// named HideOnwardBattle while that node lies after the camera, meaning its
				// position nextStep is greater than cameraSequenceIndex. For such a node at index
				// 4 and camera index 2, 2 + 1 <= 4 holds, so battles past it are left out. Once
				// the camera reaches index 4 the full count is returned.
				int attackListCount = 0;
				System.Collections.Generic.LinkedListNode<Ixrelin.Field.ActionInfo> node = _sequence.First;
				int nextStep = 0;
				while ( node != null )
				{
					// 戦闘アクションならば
					if(node.Value.IsBattle())
					{
						attackListCount++;
					}

					// ラスボスフラグ時
					// 次の戦闘カウントか無くなった
					if ( node.Value.ActionType == Field.ActionInfo.Type.Sequence_AppearBoss &&
					     node.Value.GetElementAction().GetName() == "HideOnwardBattle" &&
					     CameraSequenceIndex + 1 <= nextStep )
					{
						break;
					}

					node = node.Next;
					nextStep++;
				}


				return attackListCount;
			}

			//次の演出を攻撃単位にする
			public void IncrementCameraSequecneIndex()
			{
				// The camera advance is wrapped in the camera start and end callbacks, so
				// listeners run once before and once after the index changes.
				if(changeCameraStartCallback != null)
				{
					changeCameraStartCallback();
				}

				cameraSequenceIndex++;

				//演出中の間で行動が行われる場合があるので、カメラデータに行動数を記憶しておく
				cameraSequenceStep = 0;

				if(changeCameraEndCallback != null)
				{
					changeCameraEndCallback();
				}
			}

			//アクションを取得する
			public Ixrelin.Field.ActionInfo GetAction(int index)
			{
				// Walks index nodes from the head and returns null if a null node is met during
				// the walk.
				Ixrelin.Field.ActionInfo retInfo = null;

				System.Collections.Generic.LinkedListNode<Ixrelin.Field.ActionInfo> node = _sequence.First;
				for(int i=0;i<index;i++)
				{
					if(node == null)
					{
						return null;
					}
					node = node.Next;
				}
				retInfo = node.Value;

				return retInfo;
			}

			//シーケンス実行
			public void Update()
			{
				// Each call handles one step of the current phase, so an action takes at least
				// four calls to complete; once the sequence has ended, the call returns at once.
				if(IsEnd())
				{
					return;
				}

				//行動前情報
				Ixrelin.Field.ActionInfo prevCamInfo = GetPrevActionCamera();
				//行動中
				Ixrelin.Field.ActionInfo curCamInfo = GetCurrentActionCamera();
				//次情報
				Ixrelin.Field.ActionInfo nextCamInfo = GetNextActionCamera();

				//行動前情報
				Ixrelin.Field.ActionInfo prevInfo = GetPrevAction();
				//行動中
				Ixrelin.Field.ActionInfo curInfo = GetCurrentAction();
				//次情報
				Ixrelin.Field.ActionInfo nextInfo = GetNextAction();

				switch(status)
				{
				// While any cinema is running, Init waits. Otherwise it starts the work for the
				// current action and moves to Ready whatever the action type.
				case ActionStatus.ActionStatus_Init:
					{
						//シーネンスタスク中
						if(Cinema.Api.GetCinemaCount() > 0){
							break;
						}

						switch(curInfo.ActionType)
						{
						case Ixrelin.Field.ActionInfo.Type.Sequence_RequestVisible_Start:
						case Ixrelin.Field.ActionInfo.Type.Sequence_Telepo_Start:
						case Ixrelin.Field.ActionInfo.Type.Sequence_Start:
						case Ixrelin.Field.ActionInfo.Type.Sequence_RouteUnlock_Start:
						case Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumEntryStart: // コロシアム参加
						case Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumBattleStart: // コロシアム戦闘
							{
								// Recording existStartSequence lets the later end action know that
								// a start cinema ran.
								taskId = 0;
								existStartSequence = true;
								Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema",null,"Resident.SequenceStart",null,"suc_EventOnField_Fldd", curInfo.ActionType.ToString());
							}
							break;

						case Ixrelin.Field.ActionInfo.Type.Sequence_End:
						case Ixrelin.Field.ActionInfo.Type.Sequence_PreEndReward: // コロシアム以外の場合の戦闘終了の前にRewardまでの準備終了
						case Ixrelin.Field.ActionInfo.Type.Sequence_EndReward: // コロシアム以外の場合の戦闘終了
							{
								// End actions pick their cinema by precedence: return to title
								// first, then a sequence that began with a start action, then an
								// added foothold end, then the action type itself. Only the start
								// and foothold branches call FinishActionSequence, and the start
								// branch does so only when the save data holds no further action
								// sequence.
								if(Api.IsReturnToTitle())
								{
									Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema",null,"Resident.EndCinema",null,"suc_EventOnField_Flda", null);
								}
								else
                                {
                                        taskId = 0;
                                        if (existStartSequence)
                                        {
                                            if (!Ixrelin.Field.Api.IsExistActionSequenceFromSaveData(true))
                                            {
                                                    Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema", null, "Resident.EndCinema", null, "suc_EventOnField_Flda", null);
                                                    Ixrelin.Script.Resident.FinishActionSequence();
                                            }
                                            else
                                            {
                                                Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema", null, "Resident.EndCinema", null, "suc_EventOnField_Fldd", null);
                                            }
                                        }
                                        else if (existFootHoldSequence)
                                        {
                                                Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema", null, "Resident.EndCinema", null, "suc_EventOnField_Flda", null);
                                                Ixrelin.Script.Resident.FinishActionSequence();
                                        }
                                        else if (curInfo.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_End)
                                        {
                                                Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema", null, "Resident.SequenceEnd", null, "suc_EventOnField_Fldd", null);
                                        }
                                        else if (curInfo.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_PreEndReward) // コロシアム以外の場合の戦闘終了の前にRewardまでの準備終了
                                        {
                                            Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema", null, "Resident.SequencePreEndReward", null, "suc_EventOnField_Fldd", null);
                                        }
                                        else if (curInfo.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_EndReward) // コロシアム以外の場合の戦闘終了
                                        {
                                            Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema", null, "Resident.SequenceEndReward", null, "suc_EventOnField_Fldd", null);
                                        }
                                }
							}
							break;

						case Ixrelin.Field.ActionInfo.Type.Sequence_RequestVisible_End:
						case Ixrelin.Field.ActionInfo.Type.Sequence_RouteUnlock_End:
						case Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumEntryEnd: // コロシアム参加
						case Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumBattleEnd: // コロシアム戦闘
							{
								// These end actions finish the sequence before starting the end
								// cinema.
								Ixrelin.Script.Resident.FinishActionSequence();
								Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema",null,"Resident.EndCinema",null,"suc_EventOnField_Flda", null);

							}
							break;

						case Ixrelin.Field.ActionInfo.Type.Sequence_Telepo_End:
							{
								//任意関数呼出(終了通知)
								Ixrelin.Script.Resident.FinishActionSequence();
								//テレポートの直前で読み込んだマップセットをアンロードする
								Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema",null,"Resident.EndCinemaWithChangeMapset",null,"suc_EventOnField_Flda", null);
							}
							break;

						case Ixrelin.Field.ActionInfo.Type.Sequence_Battle:
						case Ixrelin.Field.ActionInfo.Type.Sequence_BossBattle:
							{
								//バトルを作成
								taskId = Ixrelin.App.Api.CreateTaskId();
							}
							break;

						case Ixrelin.Field.ActionInfo.Type.Sequence_CutScene:
						case Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumCutScene: // コロシアム演出カットシーン
						{
								// The camera parameters are reset before the cutscene loads, and
								// the cinema gets load and unload hooks around a scene named after
								// the element action.
								taskId = 0;
								
								//カットシーン前のカメラ情報を取っておく
								Ixrelin.Field.FieldManager.Instance.cameraSequencePrevParameter.Initialize();
								
								//起動しているシーケンスのカットシーンを読み込む
								string actionName = curInfo.GetElementAction().GetName();

								Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema","Resident.LoadCutScene","CutScene." + actionName, "Resident.UnLoadCutScene","suc_EventOnField_Fldd",actionName);
							}
							break;

						case Ixrelin.Field.ActionInfo.Type.Sequence_Move:
							//移動演出(セット)
							taskId = 0;
							Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema",null,"Resident.SequenceAction",null,"suc_EventOnField_Fldd", null);
							break;
						case Ixrelin.Field.ActionInfo.Type.Sequence_TalkEvent:
							{
								taskId = 0;

								Ixrelin.Field.FieldManager.Instance.cameraSequencePrevParameter.Initialize();

								string actionName = curInfo.GetElementAction().GetName();
								Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema",null,"Resident.TalkEvent",null,"suc_EventOnField_Fldd", actionName);
							}
							break;

						case Ixrelin.Field.ActionInfo.Type.Sequence_FootHold_End:
							//床使用終了
							{
								taskId = 0;
								Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema",null,"Resident.SequenceEnd",null,"suc_EventOnField_Fldd","FootHold");
							}
							break;

						//移動系
						default:
							// Any other action type runs the generic sequence action cinema, the
							// same one used for a move.
							taskId = 0;
							Ixrelin.ScriptApi.CinemaInterface.CreateCinema("SequenceCinema",null,"Resident.SequenceAction",null,"suc_EventOnField_Fldd", null);
							break;

						}
						status = ActionStatus.ActionStatus_Ready;
					}
					break;


				case ActionStatus.ActionStatus_Ready:
					{


						// Ready waits for the started work to begin. Cinema-based actions wait
						// until the SequenceCinema task is executing, and battles wait until the
						// battle task id no longer exists.
						switch(curInfo.ActionType)
						{
						case Ixrelin.Field.ActionInfo.Type.Sequence_RequestVisible_Start:
						case Ixrelin.Field.ActionInfo.Type.Sequence_Telepo_Start:
						case Ixrelin.Field.ActionInfo.Type.Sequence_Telepo_End:
						case Ixrelin.Field.ActionInfo.Type.Sequence_FootHold_End:
						case Ixrelin.Field.ActionInfo.Type.Sequence_Start:
						case Ixrelin.Field.ActionInfo.Type.Sequence_End:
						case Ixrelin.Field.ActionInfo.Type.Sequence_RequestVisible_End:
						case Ixrelin.Field.ActionInfo.Type.Sequence_RouteUnlock_Start:
						case Ixrelin.Field.ActionInfo.Type.Sequence_RouteUnlock_End:
						case Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumEntryStart: // コロシアム参加
						case Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumEntryEnd: // コロシアム参加
						case Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumBattleStart: // コロシアム戦闘
						case Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumBattleEnd: // コロシアム戦闘
						case Ixrelin.Field.ActionInfo.Type.Sequence_PreEndReward: // コロシアム以外の場合の戦闘終了の前にRewardまでの準備終了
						case Ixrelin.Field.ActionInfo.Type.Sequence_EndReward: // コロシアム以外の場合の戦闘終了
							//タスクが実行されたかどうか
							if(Cinema.Api.IsTaskExecute("SequenceCinema"))
							{
								status = ActionStatus.ActionStatus_Exec;
							}
							break;
						case Ixrelin.Field.ActionInfo.Type.Sequence_Battle:
						case Ixrelin.Field.ActionInfo.Type.Sequence_BossBattle:
							//バトルに入ったかどうか
							if(Ixrelin.App.Api.IsExistTaskId(taskId))
							{
								// While the battle task still exists, the battle entry trigger is
								// sent on every call; Exec is reached only after the task is gone.
								Ixrelin.Zone.Api.SendZoneTrigger(Ixrelin.Zone.ZoneStateMachine.ZoneTrigger.ZoneTrigger_BATTLE_IN_REQ,"suc_Default",taskId);
							}
							else
							{
								status = ActionStatus.ActionStatus_Exec;
							}
							break;

						case Ixrelin.Field.ActionInfo.Type.Sequence_CutScene:
						case Ixrelin.Field.ActionInfo.Type.Sequence_TalkEvent:
						case Ixrelin.Field.ActionInfo.Type.Sequence_ColosseumCutScene: // コロシアム演出カットシーン
							//シネマを呼びたい
							//シネマのタスクが実行されたかどうか
							if(Cinema.Api.IsTaskExecute("SequenceCinema"))
							{
								status = ActionStatus.ActionStatus_Exec;
							}
							break;
						default:
							//シネマのタスクが実行されたかどうか
							if(Cinema.Api.IsTaskExecute("SequenceCinema"))
							{
								status = ActionStatus.ActionStatus_Exec;
							}
							break;
						}
					}
					break;


				case ActionStatus.ActionStatus_Exec:
					{
						// Exec waits until the zone is back in field idle and the sequence cinema
						// has stopped, then queues a client save and moves to Exit in the same
						// call.
						if(Zone.Api.GetZoneState() == Ixrelin.Zone.ZoneStateMachine.ZoneState.ZoneState_FIELD_IDLE && !Cinema.Api.IsTaskExecute("SequenceCinema"))
						{
							// On the last node, the saved sequence id is set to 0 and cleared, the
							// foothold index is set to -1, and the battle-data flag is dropped
							// before the save is queued.
							if(_currentNode.Next == null)
							{
								//戦闘シーケンスから戻ってきた場合はActionIndexをセーブする
								Ixrelin.Db.Api.SetServerSequenceId(0);
								Db.Api.ClearServerSequenceId();
								Db.Api.SetFootHoldServerSequenceIndex(-1);
								Db.Api.SetHasBattleData(false);
								taskId = App.Api.AddAsyncCommand(new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(DbManager.execClientSaveData),false);
							}
							else
							{
								if(!cancelSequence)
								{
									Db.Api.SetHasBattleData(false);
									// The saved index points at the next action plus the back
									// index from the database: for example, sequenceIndex 2 with a
									// back index of 0 saves 3. With cancel set no save is queued,
									// and taskId keeps whatever value it already had.
									Db.Api.SetServerSequenceIndex((uint)(sequenceIndex + 1) + Db.Api.GetBackSequenceIndex());
									taskId = App.Api.AddAsyncCommand(new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(DbManager.execClientSaveData),false);
								}
							}

							//シーケンスの終了
							status = ActionStatus.ActionStatus_Exit;
						}

						// Elapsed time builds up on the current action on every Exec call,
						// including the call that moves to Exit.
						_currentNode.Value.DeltaTime += Ixrelin.App.Api.GetDeltaTime();
					}
					break;

				case ActionStatus.ActionStatus_Exit:
					{
						// Exit waits for the task in taskId to disappear before advancing one
						// node.
						if(!App.Api.IsExistTaskId(taskId))
						{
							//シーケンスのActionIndexを進める
							Db.Api.SetServerSequenceIndex((uint)sequenceIndex);

							//行動前処理
							if(changeActionStartCallback != null)
							{
								changeActionStartCallback();
							}

							//シーケンスのActionIndexを進める
							sequenceIndex++;
							Db.Api.SetServerSequenceIndex((uint)sequenceIndex);

							_currentNode = _currentNode.Next;

							//シーケンスが終了しているかどうか
							if(_currentNode != null)
							{
								//行動後処理
								if(changeActionEndCallback != null)
								{
									changeActionEndCallback();
								}

							}

							//キャンセル時の演出カットのためのシーケンスをスキップする為のキャンセルフラグ
							if(cancelSequence)
							{
								// With cancel set, the following nodes are passed without running
								// until an end, pre-end reward, end reward or foothold end action
								// is reached; that node stays current so it still runs. The camera
								// index is advanced whenever it is not ahead of sequenceIndex, and
								// each skipped node fires the same callbacks as a normal advance
								// plus the camera ones.
								while(_currentNode != null)
								{
									//カメラIndexが行動より低ければ進める		//戦闘と遷移を通すために==から>=としました
									if(sequenceIndex >= cameraSequenceIndex)
									{
										IncrementCameraSequecneIndex();
									}

									//終了アクションであればアクションを行わない
									if( _currentNode.Value.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_End ||
									    _currentNode.Value.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_PreEndReward ||
									    _currentNode.Value.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_EndReward ||
										_currentNode.Value.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_FootHold_End )
									{
										break;
									}

									//行動前処理
									if(changeActionStartCallback != null)
									{
										changeActionStartCallback();
									}

									//カメラ前処理
									if(changeCameraStartCallback != null)
									{
										changeCameraStartCallback();
									}

									//シーケンスのActionIndexを進める
									sequenceIndex++;
									Db.Api.SetServerSequenceIndex((uint)sequenceIndex);

									_currentNode = _currentNode.Next;

									//シーケンスが終了しているかどうか
									if(_currentNode != null)
									{
										//行動後処理
										if(changeActionEndCallback != null)
										{
											changeActionEndCallback();
										}

										//カメラ後処理
										if(changeCameraEndCallback != null)
										{
											changeCameraEndCallback();
										}
									}
								}
							}
						
							//シーケンスが終了しているかどうか
							if(_currentNode != null)
							{
								// Status returns to Init only while nodes remain; at the end it
								// stays at Exit and IsEnd makes later calls return at once.
								status = ActionStatus.ActionStatus_Init;
							}

						}
					}
					break;
				}
			}

			//現在のアクションを取得する
			public Ixrelin.Field.ActionInfo GetCurrentAction()
			{
				if(_currentNode == null)
				{
					return null;
				}

				return _currentNode.Value;
			}

			public System.Collections.Generic.LinkedListNode<Ixrelin.Field.ActionInfo> GetCurrentActionNode()
			{
				if(_currentNode == null)
				{
					return null;
				}

				return _currentNode;
			}

			//次のアクションを取得する
			public Ixrelin.Field.ActionInfo GetNextAction()
			{
				if(_currentNode == null)
				{
					return null;
				}

				if(_currentNode.Next == null)
				{
					return null;
				}

				return _currentNode.Next.Value;
			}
			
			//一つ前のアクションを取得する
			public Ixrelin.Field.ActionInfo GetPrevAction()
			{
				if(_currentNode == null)
				{
					return null;
				}

				if(_currentNode.Previous == null)
				{
					return null;
				}

				return _currentNode.Previous.Value;
			}

			//連続戦闘用 

			//カメラシーケンス用リンクリストのノードの取得方法
			private System.Collections.Generic.LinkedListNode<Ixrelin.Field.ActionInfo> _GetActionCameraNode( int index)
			{
				// A negative index gives null; an index at or past the list length also gives
				// null, because the walk stops advancing at the end.
				if ( index < 0 )
				{
					return null;
				}

				System.Collections.Generic.LinkedListNode<Field.ActionInfo> node = _sequence.First;
				for ( int i = 0; i < index; i++ )
				{
					if ( node != null )
					{
						node = node.Next;
					}
				}

				return node;
			}

			//現在のアクションをカメラ情報から取得する
			public Ixrelin.Field.ActionInfo GetCurrentActionCamera()
			{
				// This uses the camera index, so it can differ from GetCurrentAction while the
				// camera is behind or ahead of the executed action; it returns null at the
				// starting index of -1.
				System.Collections.Generic.LinkedListNode<Field.ActionInfo> node = _GetActionCameraNode( cameraSequenceIndex );
				if ( node == null )
				{
					return null;
				}
				
				return node.Value;
			}

			public System.Collections.Generic.LinkedListNode<Ixrelin.Field.ActionInfo> GetCurrentActionCameraNode()
			{
				System.Collections.Generic.LinkedListNode<Field.ActionInfo> node = _GetActionCameraNode( cameraSequenceIndex );
				if ( node == null )
				{
					return null;
				}

				return node;
			}

			//次のアクションをカメラ情報から取得する
			public Ixrelin.Field.ActionInfo GetNextActionCamera()
			{
				// At the starting camera index of -1 this returns the list head.
				System.Collections.Generic.LinkedListNode<Field.ActionInfo> node = _GetActionCameraNode( cameraSequenceIndex + 1 );
				if ( node == null )
				{
					return null;
				}
				
				return node.Value;
			}
			
			//一つ前のアクションをカメラ情報から取得する
			public Ixrelin.Field.ActionInfo GetPrevActionCamera()
			{
				// At camera index 0 or -1 the index passed is negative, so the result is null.
				System.Collections.Generic.LinkedListNode<Field.ActionInfo> node = _GetActionCameraNode( cameraSequenceIndex - 1 );
				if ( node == null )
				{
					return null;
				}
				
				return node.Value;
			}

			//最後の戦闘データを取得
			public Ixrelin.Field.ActionInfo GetLastBattleAction()
			{
				Ixrelin.Field.ActionInfo info = null;

				// Scans backward from the tail, so the closing actions added by the constructor
				// are passed first; returns null when the list holds no battle.
				System.Collections.Generic.LinkedListNode<Field.ActionInfo> node = _sequence.Last;
				while ( node != null )
				{
					if( node.Value.IsBattle() )
					{
						info = node.Value;
						break;
					}

					node = node.Previous;
				}

				return info;
			}

			//現在の行動とカメラ進めのアクションが最後の戦闘か確認
			public bool IsLastBattleCurrentActionCamera()
			{
				// Each battle overwrites the flag, so only the final battle in the list decides
				// the result: it is true when that battle's position equals cameraSequenceIndex.
				// With battles at indices 1 and 4, the result is true only at camera index 4.
				bool isLast = false;

				System.Collections.Generic.LinkedListNode<Field.ActionInfo> node = _sequence.First;
				int index = 0;
				while ( node != null )
				{
					if( node.Value.IsBattle() )
					{
						if( index == cameraSequenceIndex )
						{
							isLast = true;
						}
						else
						{
							isLast = false;
						}
					}

					index++;
					node = node.Next;
				}

				return isLast;
			}
			
			//移動の終了割合を取得
			public float GetMoveEndRatio()
			{
				float ratio = 0;
				
				// Searches backward from the camera node, including it, for the nearest move
				// action and returns its end ratio; the result is 0 when no move is found or the
				// camera index is out of range.
				System.Collections.Generic.LinkedListNode<Field.ActionInfo> node = _GetActionCameraNode( cameraSequenceIndex );
				while ( node != null )
				{
					
					Field.ActionInfo info = node.Value;
					
					if ( info.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_Move )
					{
						ratio = info.MoveEndRatio;
						break;
					}
					
					node = node.Previous;
				}

				return ratio;
			}

			//移動の開始割合を取得
			public float GetMoveStartRatio()
			{
				float ratio = 0;
				
				// Same backward search as GetMoveEndRatio, but it returns the start ratio of the
				// nearest move at or before the camera node.
				System.Collections.Generic.LinkedListNode<Field.ActionInfo> node = _GetActionCameraNode( cameraSequenceIndex );
				while ( node != null )
				{
					
					Field.ActionInfo info = node.Value;
					
					if ( info.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_Move )
					{
						ratio = info.MoveStartRatio;
						break;
					}
					
					node = node.Previous;
				}
				
				return ratio;
			}

			//現在の演出より後に、いくつ移動のアクションが存在するか取得
			public int GetMoveEndCount()
			{
				int endCount = 0;
				
				
				// The search starts one node before the camera node and stops at the first move
				// found, so the result is 1 when any move comes before the camera node and 0
				// otherwise.
				System.Collections.Generic.LinkedListNode<Field.ActionInfo> node = _GetActionCameraNode( cameraSequenceIndex );
				if ( node != null )
				{
					node = node.Previous;
				}
				while ( node != null )
				{
					Field.ActionInfo info = node.Value;
					
					if ( info.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_Move )
					{
						endCount++;
						break;
					}
					
					node = node.Previous;
				}
				
				return endCount;
			}
		}
	}
}
