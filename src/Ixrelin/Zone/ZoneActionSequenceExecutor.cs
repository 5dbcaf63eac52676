/*
 * Plays a ZoneActionSequence frame by frame. Each camera action's background is staged through a
 * BackgroundLoader chosen by action type, and a CameraSequenceStep state machine drives the work.
 * SetActionSequence installs a sequence only when none is running and hooks the sequence's action
 * and camera change events to three callback slots each. Update, called once per frame, advances
 * the sequence and picks loaders for the previous, current and next camera actions. It preloads
 * the next action, runs fades and mapset changes between actions, activates the next loader and
 * advances the camera index. The last-handled load, active, deactive and unload indices keep each
 * loader call to once per camera index, and all state resets when the sequence reports its end.
 */
using System;
using System.Collections.Generic;

namespace Ixrelin.Zone
{
    public class ZoneActionSequenceExecutor
	{
		/// <summary>
		/// Looks the loader up by the action type cast to int. Unregistered types get
		/// _defaultBackgroundLoader, which stays null until the first Update that has a sequence
		/// creates it.
		/// </summary>
		private BackgroundLoader _GetBackgroundLoader( Field.ActionInfo.Type actionInformationType )
		{
			BackgroundLoader backgroundLoader;
			if (!_backgroudLoader.TryGetValue( (int)actionInformationType, out backgroundLoader) )
			{
				return _defaultBackgroundLoader;
			}
			return backgroundLoader;
		}
		/// <summary>
		/// Maps a route's int value to a fade colour and duration. Even values and any value
		/// outside 0..9 give black, and odd values 1..9 give white. The duration goes by pairs: 0-1
		/// gives 0.7s, 2-3 gives 1.0s, 4-5 gives 1.5s, 6-7 gives 2.0s and 8-9 gives 3.0s, with
		/// anything else at 0.7s. For example, 5 gives white over 1.5s and 10 gives black over
		/// 0.7s.
		/// </summary>
		public static void GetChangeRouteMapsetWrapperParam( int type, out float r, out float g, out float b, out float time )
		{
			switch(type)
			{
			case 0:
			case 2:
			case 4:
			case 6:
			case 8:
			default:
				r = 0;
				g = 0;
				b = 0;
				break;
			case 1:
			case 3:
			case 5:
			case 7:
			case 9:
				r = 1;
				g = 1;
				b = 1;
				break;
			}
			switch(type)
			{
			case 0:
			case 1:
			default:
				time = 0.7f;
				break;
			case 2:
			case 3:
				time = 1.0f;
				break;
			case 4:
			case 5:
				time = 1.5f;
				break;
			case 6:
			case 7:
				time = 2.0f;
				break;
			case 8:
			case 9:
				time = 3.0f;
				break;
			}
		}

		public ZoneActionSequenceExecutor()
		{
		}
		public static ZoneActionSequenceExecutor Instance = new ZoneActionSequenceExecutor();


		/// <summary>
		///起動直後(アクションフェーズ開始時)呼ばれるコールバック.
		///	起動直後=常時とは限らない.
		///	例えばセーブデータからダンジョンに復帰した場合は
		///	起動直後はダンジョンないどのアクションフェーズではないので、
		///	起動直後は呼ばれない.
		///	起動直後(アクションフェーズ開始時)とは
		///	① 通常時......起動直後
		///	② テレポート先......テレポート先でのアクションフェーズ開始時
		///		（非常時と異なり、テレポート元で起動直後と同じ状態になっているため、と思われる）
		///	③ セーブからの復帰......呼ばれない
		/// </summary>
		public delegate void StartActionSequenceCallback();
		/// <summary>
		/// Single delegate fields, so assigning one replaces any earlier handler. The start
		/// callback fires from SetActionSequence and the end callback from Update when the sequence
		/// finishes, both only while FieldManager reports IsPlayActionSequence.
		/// </summary>
		public StartActionSequenceCallback startActionSequenceCallback;
		public StartActionSequenceCallback endActionSequenceCallback;



		public delegate void ChangeActionCallback();
		/// <summary>
		/// Three fixed slots per event. changeActionStart and changeActionEnd call slots 0, 1 and 2
		/// in that order and skip null ones. They run because SetActionSequence subscribes them to
		/// the sequence's own events.
		/// </summary>
		public ChangeActionCallback changeActionStartCallback0;
		public ChangeActionCallback changeActionStartCallback1;
		public ChangeActionCallback changeActionStartCallback2;
		public ChangeActionCallback changeActionEndCallback0;
		public ChangeActionCallback changeActionEndCallback1;
		public ChangeActionCallback changeActionEndCallback2;

		public void changeActionStart()
		{
			if( changeActionStartCallback0 != null )
			{
				changeActionStartCallback0();
			}
			if( changeActionStartCallback1 != null )
			{
				changeActionStartCallback1();
			}
			if( changeActionStartCallback2 != null )
			{
				changeActionStartCallback2();
			}
		}
		public void changeActionEnd()
		{
			if( changeActionEndCallback0 != null )
			{
				changeActionEndCallback0();
			}
			if( changeActionEndCallback1 != null )
			{
				changeActionEndCallback1();
			}
			if( changeActionEndCallback2 != null )
			{
				changeActionEndCallback2();
			}
		}
		
		
		public delegate void ChangeCameraCallback();
		/// <summary>
		/// Same three-slot scheme as the action callbacks, driven by the sequence's camera change
		/// events.
		/// </summary>
		public ChangeCameraCallback changeCameraStartCallback0;
		public ChangeCameraCallback changeCameraStartCallback1;
		public ChangeCameraCallback changeCameraStartCallback2;
		public ChangeCameraCallback changeCameraEndCallback0;
		public ChangeCameraCallback changeCameraEndCallback1;
		public ChangeCameraCallback changeCameraEndCallback2;
		public void changeCameraStart()
		{
			if( changeCameraStartCallback0 != null )
			{
				changeCameraStartCallback0();
			}
			if( changeCameraStartCallback1 != null )
			{
				changeCameraStartCallback1();
			}
			if( changeCameraStartCallback2 != null )
			{
				changeCameraStartCallback2();
			}
		}
		public void changeCameraEnd()
		{
			if( changeCameraEndCallback0 != null )
			{
				changeCameraEndCallback0();
			}
			if( changeCameraEndCallback1 != null )
			{
				changeCameraEndCallback1();
			}
			if( changeCameraEndCallback2 != null )
			{
				changeCameraEndCallback2();
			}
		}

		/// <summary>
		/// Uses Dictionary.Add, so registering the same type twice throws ArgumentException. The
		/// first Update with a sequence registers AutoClip, PreEndReward and DisplayText, so
		/// registering any of those types earlier makes that Update throw.
		/// </summary>
		public void AddBackgourdLoader( Field.ActionInfo.Type actionInformationType, BackgroundLoader backgroundLoader )
		{
			_backgroudLoader.Add( (int)actionInformationType, backgroundLoader );
		}
		/// <summary>
		/// Returns null while no sequence is installed, and otherwise defers to the sequence.
		/// </summary>
		public Field.ActionInfo GetAction( int index ){ if( _currentActionSequence == null ){ return null; } return _currentActionSequence.GetAction( index ); }

		/// <summary>
		/// Returns 0 while idle.
		/// </summary>
		public uint GetActionSequenceServerUniqueIndex() { if( _currentActionSequence == null ){ return 0; } return _currentActionSequence.ActionSequenceServerUniqueIndex; }

		/// <summary>
		/// Silently ignored while another sequence is still installed, so only one plays at a time.
		/// The sequence must be non-null because its events are dereferenced. The forwarders added
		/// here are removed in Update when the sequence ends.
		/// </summary>
		public void SetActionSequence( ZoneActionSequence sequence )
		{
			if( IsEnd() == false )
			{//同時に処理してはいけない.
				return;
			}
			_currentActionSequence = sequence;
			_currentActionSequence.changeActionStartCallback += changeActionStart;
			_currentActionSequence.changeActionEndCallback += changeActionEnd;
			_currentActionSequence.changeCameraStartCallback += changeCameraStart;
			_currentActionSequence.changeCameraEndCallback += changeCameraEnd;
			
			if( Field.FieldManager.Instance.IsPlayActionSequence() )
			{
				if( startActionSequenceCallback != null )
				{
					startActionSequenceCallback();
				}
			}
		}
		
		/// <summary>
		/// This getter and those below return null, -1 or false while idle, and otherwise pass
		/// straight through to the installed sequence.
		/// </summary>
		public Field.ActionInfo GetCurrentAction()
		{
			if( IsEnd() == true ){ return null; }
			return _currentActionSequence.GetCurrentAction();
		}
		public LinkedListNode<Field.ActionInfo> GetCurrentActionNode()
		{
			if( IsEnd() == true ){ return null; }
			return _currentActionSequence.GetCurrentActionNode();
		}
		public Field.ActionInfo GetNextAction()
		{
			if( IsEnd() == true ){ return null; }
			return _currentActionSequence.GetNextAction();
		}
		public Field.ActionInfo GetPrevAction()
		{
			if( IsEnd() == true ){ return null; }
			return _currentActionSequence.GetPrevAction();
		}
		/// <summary>
		/// Returns -1 when idle, unlike GetCameraSequenceIndex, which returns 0.
		/// </summary>
		public int GetActionIndex()
		{
			if( IsEnd() == true ){ return -1; }
			return _currentActionSequence.SequenceIndex;
		}
		public Field.ActionInfo GetCurrentActionCamera()
		{
			if( IsEnd() == true ){ return null; }
			return _currentActionSequence.GetCurrentActionCamera();
		}
		public LinkedListNode<Field.ActionInfo> GetCurrentActionCameraNode()
		{
			if( IsEnd() == true ){ return null; }
			return _currentActionSequence.GetCurrentActionCameraNode();
		}
		public Field.ActionInfo GetNextActionCamera()
		{
			if( IsEnd() == true ){ return null; }
			return _currentActionSequence.GetNextActionCamera();
		}
		public Field.ActionInfo GetPrevActionCamera()
		{
			if( IsEnd() == true ){ return null; }
			return _currentActionSequence.GetPrevActionCamera();
		}
		public Field.ActionInfo GetLastBattleAction()
		{
			if( IsEnd() == true ){ return null; }
			return _currentActionSequence.GetLastBattleAction();
		}
		public bool IsLastBattleCurrentActionCamera()
		{
			if( IsEnd() == true ){ return false; }
			return _currentActionSequence.IsLastBattleCurrentActionCamera();
		}
		
		/// <summary>
		/// Reads the fade layer, colour and duration from the current camera action, so it needs a
		/// running sequence with a current camera action. Passing force overrides the duration to 1
		/// second.
		/// </summary>
		public void StartActionEndFadeIn( bool force )
		{
			var actionInfo = GetCurrentActionCamera();
			Gui.FadeManager.FadeLayer layer = actionInfo.GetActionEndFadeLayer();
			UnityEngine.Color color = actionInfo.GetActionEndFadeColor();
			float time = actionInfo.GetActionEndFadeTime();
			if( force == true )
			{
				time = 1.0f;
			}
			
			AddActionFade( layer, color, time );
		}
		
		/// <summary>
		/// Setting _actionChangeFadeName marks that an action-change fade is up. That makes
		/// ActionEndFade skip its own fade and lets Active_ActionStartFade fade it back out. An
		/// existing instance is animated to alpha 1; otherwise a new one is created from alpha 0 to
		/// 1.
		/// </summary>
		public void AddActionFade( Gui.FadeManager.FadeLayer layer, UnityEngine.Color color, float time )
		{
			_actionChangeFadeName = sc_actionChangeFadeName;
			if( Gui.Api.IsExistFade( _actionChangeFadeName ) == true )
			{
				Gui.Api.ChangeFadeColorAlpha( _actionChangeFadeName, color, 1.0f, time, false );
			}
			else
			{
				Gui.Api.AddFadeInstance( _actionChangeFadeName, layer, color.r, color.g, color.b, 0.0f, 1.0f, time, false, 0 );
			}
		}
		
		/// <summary>
		/// Queries by the stored name, which is empty again after StartActionStartFadeOut runs.
		/// </summary>
		public bool IsFadingActionEndFade()
		{
			return Gui.Api.IsFadeing( _actionChangeFadeName );
		}
		
		/// <summary>
		/// Fades the named overlay back to alpha 0 with its current colour and does nothing for an
		/// empty name. A null action uses 1 second. Otherwise the start fade type, read from the
		/// element action's rarity value, picks a resident float, falling back to 0.5, 1.0 or 2.0
		/// seconds. For example, FadeOutShort with no resident value gives 0.5s. The None type
		/// leaves the overlay untouched.
		/// </summary>
		public static void StartActionStartFadeOut( string actionChangeFadeName, Field.ActionInfo action )
		{
			if( string.IsNullOrEmpty( actionChangeFadeName ) == false )
			{
				var time = 1.0f;
				var actionInfo = action;
				if( actionInfo != null )
				{
					var elementAction = actionInfo.GetElementAction();
					var actionStartFadeType = (Field.ActionInfo.ActionStartFadeType)elementAction.GetRarity();
					if( actionStartFadeType == Field.ActionInfo.ActionStartFadeType.None )
					{
					}
					else
					{
						switch( actionStartFadeType )
						{
						case Field.ActionInfo.ActionStartFadeType.FadeOutShort:
							time = Field.Api.GetResidentFloat( "FadeTimeShort", 0.5f );
							break;
						case Field.ActionInfo.ActionStartFadeType.FadeOutNormal:
							time = Field.Api.GetResidentFloat( "FadeTimeNormal", 1.0f );
							break;
						case Field.ActionInfo.ActionStartFadeType.FadeOutLong:
							time = Field.Api.GetResidentFloat( "FadeTimeLong", 2.0f );
							break;
						case Field.ActionInfo.ActionStartFadeType.FadeOutLong2:
							time = Field.Api.GetResidentFloat( "FadeTimeLong2", 2.0f );
							break;
						case Field.ActionInfo.ActionStartFadeType.FadeOutLong3:
							time = Field.Api.GetResidentFloat( "FadeTimeLong3", 2.0f );
							break;
						case Field.ActionInfo.ActionStartFadeType.FadeOutLong4:
							time = Field.Api.GetResidentFloat( "FadeTimeLong4", 2.0f );
							break;
						}
						Gui.Api.ChangeFadeColorAlpha( actionChangeFadeName, Gui.Api.GetFadeColor(actionChangeFadeName), 0.0f, time, true );
					}
				}
				else
				{
					Gui.Api.ChangeFadeColorAlpha( actionChangeFadeName, Gui.Api.GetFadeColor(actionChangeFadeName), 0.0f, time, true );
				}
			}
		}
		
		/// <summary>
		/// Uses the current camera action for the duration. It clears the name even when no
		/// sequence is installed, so later steps see no action-change fade.
		/// </summary>
		public void StartActionStartFadeOut()
		{
			if( _currentActionSequence != null )
			{
				var actionInfo = _currentActionSequence.GetCurrentActionCamera();
				StartActionStartFadeOut( _actionChangeFadeName, actionInfo );
			}
			_actionChangeFadeName = string.Empty;
		}

		/// <summary>
		/// Returns -1 while idle.
		/// </summary>
		public int GetActionCameraIndex() 
		{
			if( IsEnd() == true ){ return -1; } 
			return _currentActionSequence.CameraSequenceIndex; 
		}
		
		/// <summary>
		/// These return 0 while no sequence is installed.
		/// </summary>
		public float GetMoveEndRatio() { if( _currentActionSequence == null ){ return 0.0f; } return _currentActionSequence.GetMoveEndRatio(); }
		public float GetMoveStartRatio() { if( _currentActionSequence == null ){ return 0.0f; } return _currentActionSequence.GetMoveStartRatio(); }

		public int GetMoveEndCount() { if( _currentActionSequence == null ){ return 0; } return _currentActionSequence.GetMoveEndCount(); }

		public CameraSequenceStep GetCameraSequenceStep(){ return _cameraSequenceStep; }

		public bool Last
		{
			get { return _last; }
			set { _last = value; }
		}

		/// <summary>
		/// A null value means idle, which is what IsEnd tests.
		/// </summary>
		private ZoneActionSequence		_currentActionSequence = null;
		/// <summary>
		/// Highest camera index whose next loader has had Load requested. All four index fields
		/// start at -1 and go back to -1 when a sequence ends, so index 0 can be handled.
		/// </summary>
		private int						_loadActionCameraSequenceIndex = -1;
		private int						_unloadActionCameraSequenceIndex = -1;
		/// <summary>
		/// The state machine starts in LoadWait and returns to it after each camera action and at
		/// the sequence's end.
		/// </summary>
		private CameraSequenceStep		_cameraSequenceStep = CameraSequenceStep.LoadWait;
		/// <summary>
		/// Set when the next loader first reports loaded, so the hand-off starts once per index.
		/// </summary>
		private int						_activeActionCameraSequenceIndex = -1;
		private int						_deactiveActionCameraSequenceIndex = -1;
		/// <summary>
		/// Keyed by the int value of Field.ActionInfo.Type.
		/// </summary>
		private Dictionary<int,BackgroundLoader> _backgroudLoader = new Dictionary<int, BackgroundLoader>();
		private DefaultBackgroundLoader	_defaultBackgroundLoader = null;
		private bool					_last = false;
		/// <summary>
		/// True while the loading icon is shown, so it is removed exactly once.
		/// </summary>
		private bool					_loadingGui = false;
		/// <summary>
		/// Accumulates in LoadWait to decide when to show the loading icon, and is reset to zero
		/// when the icon is removed.
		/// </summary>
		private Common.PreciseTime		_loadingGuiTimer = new Common.PreciseTime(0);


		/// <summary>
		/// Empty unless AddActionFade has raised the action-change fade.
		/// </summary>
		private string	_actionChangeFadeName = string.Empty;
		public static string sc_actionChangeFadeName = "actionChangeFade";
		public static string sc_telepoRestartChangeFadeName = "telepoRestartChangeFade";
		public static string c_ChangeMapsetFadeInstanceName = "ChangeMapsetFade";

		/// <summary>
		/// Order per frame: set up loaders lazily, advance the sequence, pick loaders, handle the
		/// end, preload the next action, step the state machine, then unload finished resources.
		/// </summary>
		public void Update()
		{
			var currentTime = App.Api.GetPreciseTime();
			if( _currentActionSequence != null )
			{
				// Runs once, on the first frame with a sequence, before any loader lookup.
				if( _defaultBackgroundLoader == null )
				{
					_defaultBackgroundLoader = new DefaultBackgroundLoader();

					AddBackgourdLoader( Field.ActionInfo.Type.Sequence_AutoClip, new AutoClipBackgroundLoader() );
					AddBackgourdLoader( Field.ActionInfo.Type.Sequence_PreEndReward, new PreEndRewardBackgroundLoader() );
					AddBackgourdLoader( Field.ActionInfo.Type.Sequence_DisplayText, new Field.DisplayTextBackgroundLoader() );
				}
				// The sequence is advanced before its index is read, so loaders match this frame's
				// camera index.
				_currentActionSequence.Update();
				int cameraSequenceIndex = _currentActionSequence.CameraSequenceIndex;

				var prevActionCamera = _currentActionSequence.GetPrevActionCamera();
				var currentActionCamera = _currentActionSequence.GetCurrentActionCamera();
				var nextActionCamera = _currentActionSequence.GetNextActionCamera();
				
				BackgroundLoader currentBackgroundLoader = null;
				if( currentActionCamera != null )
				{
					currentBackgroundLoader = _GetBackgroundLoader( currentActionCamera.ActionType );
				}
				BackgroundLoader nextBackgroundLoader = null;
				if( nextActionCamera != null )
				{
					nextBackgroundLoader = _GetBackgroundLoader( nextActionCamera.ActionType );
				}
				BackgroundLoader prevBackgroundLoader = null;
				if( prevActionCamera != null )
				{
					prevBackgroundLoader = _GetBackgroundLoader( prevActionCamera.ActionType );
				}
				
				// On end, the current loader is ended and the event forwarders are removed.
				// Indices and step are reset, the icon is cleared and the end callback fires, and
				// the frame returns before the state machine.
				if( _currentActionSequence.IsEnd() == true )
				{
					if( currentBackgroundLoader != null )
					{
						currentBackgroundLoader.End( cameraSequenceIndex );
					}
					
					_currentActionSequence.changeActionStartCallback -= changeActionStart;
					_currentActionSequence.changeActionEndCallback -= changeActionEnd;
					_currentActionSequence.changeCameraStartCallback -= changeCameraStart;
					_currentActionSequence.changeCameraEndCallback -= changeCameraEnd;
					_currentActionSequence = null;
					
					_cameraSequenceStep = CameraSequenceStep.LoadWait;
					_loadActionCameraSequenceIndex = -1;
					_unloadActionCameraSequenceIndex = -1;
					_activeActionCameraSequenceIndex = -1;
					_deactiveActionCameraSequenceIndex = -1;
					if( _loadingGui == true )
					{
						Gui.Api.RemoveLoadingIcon( Gui.NowLoadingManager.Layer.Scene, "ZoneActionSequence" );
						_loadingGui = false;
					}
					_loadingGuiTimer = new Common.PreciseTime(0);
					
					if( Field.FieldManager.Instance.IsPlayActionSequence() )
					{
						if( endActionSequenceCallback != null )
						{
							endActionSequenceCallback();
						}
					}
					
					return;
				}
				// Requests the next load once per index and only when the sequence isn't
				// cancelled. Both the previous loader must report index-1 unloaded and the current
				// loader its own index unloaded. For example, at index 2, loading 3 waits for
				// loaders 1 and 2, and _loadActionCameraSequenceIndex then becomes 3.
				if( nextBackgroundLoader != null )
				{
					if( _loadActionCameraSequenceIndex < (cameraSequenceIndex+1) )
					{
						if( _currentActionSequence.CancelSequence == false )
						{
							bool loadNext = true;
							if( prevBackgroundLoader != null )
							{
								if( prevBackgroundLoader.IsUnloaded( cameraSequenceIndex-1 ) == false )
								{
									loadNext = false;
								}
							}
							if( currentBackgroundLoader != null )
							{
								if( currentBackgroundLoader.IsUnloaded( cameraSequenceIndex ) == false )
								{
									loadNext = false;
								}
							}
							
							if( loadNext == true )
							{
								nextBackgroundLoader.Load( cameraSequenceIndex+1 );
								_loadActionCameraSequenceIndex = cameraSequenceIndex+1;
							}
						}
					}
					
				}

				// Save data and gadget records are fetched every frame for the mapset steps below.
				// A missing gadget record gives null, which those steps check.
				Db.DbManager.TemporarySaveData temporarySaveData = Db.Api.GetTemporarySaveData();
				Db.DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
				var currentGadgetName = Field.Api.GetCurrentGadgetName();
				var currentGadgetData = DataSheet.RecordSheet10.Find( currentGadgetName );
				var targetGadgetName = Field.Api.GetTargetGadgetName();
				var targetGadgetData = DataSheet.RecordSheet10.Find( targetGadgetName );
				
				
				
				switch( _cameraSequenceStep )
				{
				// The icon appears on the single frame the timer crosses 0.3 seconds: the previous
				// value is below 0.3 and the new one is at or above it.
				case CameraSequenceStep.LoadWait:
					if( currentBackgroundLoader != null )
					{
						if( currentBackgroundLoader.IsRequestNext( cameraSequenceIndex ) )
						{
							Common.PreciseTime prev = _loadingGuiTimer;

							_loadingGuiTimer += currentTime;
							if( _loadingGuiTimer.GetSecond() >= 0.3f && prev.GetSecond() < 0.3f )
							{
								Gui.Api.AddLoadingIcon( Gui.NowLoadingManager.Layer.Scene, "ZoneActionSequence" );
								_loadingGui = true;
							}
						}
					}
					// Once the next action is loaded, the hand-off begins. The rebuild and unload
					// of the next action spec run only while the field manager is playing or
					// waiting on the sequence.
					if( nextBackgroundLoader != null )
					{
						if( nextBackgroundLoader.IsLoaded( cameraSequenceIndex+1 ) )
						{
							if( _activeActionCameraSequenceIndex < (cameraSequenceIndex+1) )
							{
								_cameraSequenceStep = CameraSequenceStep.ActionEndFade;
								_activeActionCameraSequenceIndex = cameraSequenceIndex+1;
								
								if( Field.FieldManager.Instance.PlayActionSequenceStep == Field.FieldManager.PLAY_ACTIONSEQUENCE_STEP.PLAY_ACTION_SEQUENCE
									|| Field.FieldManager.Instance.PlayActionSequenceStep == Field.FieldManager.PLAY_ACTIONSEQUENCE_STEP.ACTION_SEQUECNE_WAIT )
								{//アクションシーケンス再生中ならのみ.
									Loader.Api.SetRebuild();
									ZoneStateMachine.execUnLoadNextActionSpec();
								}
							}
						}
					}
					break;
				// Without a current camera action, the end fade is skipped.
				case CameraSequenceStep.ActionEndFade:
				{
					if( currentActionCamera == null )
					{
						_cameraSequenceStep = CameraSequenceStep.ChangeMapsetStart;
					}
					else
					{
						var elementAction = currentActionCamera.GetElementAction();
						// The end fade type is read from the element action's stars value.
						var actionEndFadeType = (Field.ActionInfo.ActionEndFadeType)elementAction.GetStars();

						if( actionEndFadeType == Field.ActionInfo.ActionEndFadeType.None
							|| string.IsNullOrEmpty(_actionChangeFadeName)==false
							)
						{//フェードをしない. もしくはアクション開始時にはフェードしない.
							_cameraSequenceStep = CameraSequenceStep.ChangeMapsetStart;
						}
						else if( actionEndFadeType != Field.ActionInfo.ActionEndFadeType.None )
						{
							StartActionEndFadeIn(false);
							_cameraSequenceStep = CameraSequenceStep.ActionEndFadeWait;
						}
					}
					break;
				}
				case CameraSequenceStep.ActionEndFadeWait:
					if( IsFadingActionEndFade() == false )
					{
						_cameraSequenceStep = CameraSequenceStep.ChangeMapsetStart;
					}
					break;
				// The mapset change is skipped when there is no next action, the mapset is already
				// active or empty, a teleport is in progress, or either gadget record is missing.
				// Otherwise it waits for any running mapset fade, then fades to opaque. The colour
				// and duration come from the route's value, defaulting to black over 0.7s with no
				// route.
				case CameraSequenceStep.ChangeMapsetStart:
					var nextAction = Zone.Api.GetNextActionCamera();
					if( nextAction == null
						 || Field.Api.GetActiveMapsetField() == nextAction.Mapset
						 || string.IsNullOrEmpty(nextAction.Mapset)
						 || Field.FieldManager.Instance.TelepoTargetId > 0  //テレポ中
						 || targetGadgetData == null
						 || currentGadgetData == null
					)
					{
						_cameraSequenceStep = CameraSequenceStep.Active_ActionStartFade;
					}
					else if( Gui.Api.IsFadeing( c_ChangeMapsetFadeInstanceName ) == false )
					{
						float r = 0.0f;
						float g = 0.0f;
						float b = 0.0f;
						float time = 0.7f;
						
						string routeName = String.Empty;
						if( currentGadgetData != null && targetGadgetData != null )
						{
							routeName = Field.Api.FindRoute( currentGadgetData.GetId(), targetGadgetData.GetId() );
						}
						if( string.IsNullOrEmpty( routeName ) == false )
						{
							var routeData = DataSheet.FullRecordSheet.Find( routeName );
							// This branch assumes the route name resolves to a record, since
							// routeData is dereferenced.
							Script.Resident.UpdateSeDungeonInOut( routeData );
							
							GetChangeRouteMapsetWrapperParam( routeData.GetIntValue07(), out r, out g, out b, out time );
						}

						Gui.Api.AddFadeInstance( c_ChangeMapsetFadeInstanceName, Gui.FadeManager.FadeLayer.FadeLayer_3D, r, g, b, 0.0f, 1.0f, time, false, 0 );
						_cameraSequenceStep = CameraSequenceStep.ChangeMapset;
					}
					break;
				// After the fade-in completes, the next mapset is loaded from the target gadget
				// unless it already exists. The swap happens behind the opaque overlay.
				case CameraSequenceStep.ChangeMapset:
					var actionNext = Zone.Api.GetNextActionCamera();
					if( Gui.Api.IsFadeing( c_ChangeMapsetFadeInstanceName ) == false )
					{
						if( Field.Api.IsExistMapsetField( actionNext.Mapset ) == false )
						{
							var actionNextMapset = Field.Api.GetGadgetMapset( targetGadgetData, actionNext.GetElementAction() );
							Field.Api.ChangeMapsetField( actionNextMapset, Field.Api.GetActiveMapsetField() );
						}
						_cameraSequenceStep = CameraSequenceStep.ChangeMapsetEnd;
					}
					break;
				// Waits for the background manager to be stable, switches the active field and
				// fades back to alpha 0. Only the route's duration is used, because the fade keeps
				// its current colour.
				case CameraSequenceStep.ChangeMapsetEnd:
					var action = Zone.Api.GetNextActionCamera();
					if( Field.Api.IsStableBgManager() == true )
					{
						Field.Api.SetActiveField( action.Mapset );
						
						float r = 0.0f;
						float g = 0.0f;
						float b = 0.0f;
						float time = 0.7f;
						
						string routeName = String.Empty;
						if( currentGadgetData != null && targetGadgetData != null )
						{
							routeName = Field.Api.FindRoute( currentGadgetData.GetId(), targetGadgetData.GetId() );
						}
						if( string.IsNullOrEmpty( routeName ) == false )
						{
							var routeData = DataSheet.FullRecordSheet.Find( routeName );
							GetChangeRouteMapsetWrapperParam( routeData.GetIntValue07(), out r, out g, out b, out time );
						}
						Gui.Api.ChangeFadeColorAlpha( c_ChangeMapsetFadeInstanceName, Gui.Api.GetFadeColor(c_ChangeMapsetFadeInstanceName), 0.0f, time, true );


						_cameraSequenceStep = CameraSequenceStep.Active_ActionStartFade;
					}
					break;
				case CameraSequenceStep.Active_ActionStartFade:
					// The hand-off order matters here. The current loader is ended, the next is
					// activated with index+1, and only then is the sequence's camera index
					// incremented. From the next frame on, "current" refers to the new action.
					if( nextBackgroundLoader != null )//次のロード要求が終わり.
					{
						if( currentBackgroundLoader != null )
						{//動作停止.
							currentBackgroundLoader.End( cameraSequenceIndex );
						}
						if( _loadingGui == true )
						{
							Gui.Api.RemoveLoadingIcon( Gui.NowLoadingManager.Layer.Scene, "ZoneActionSequence" );
							_loadingGui = false;
						}
						_loadingGuiTimer = new Common.PreciseTime(0);
						nextBackgroundLoader.Active( cameraSequenceIndex+1 );

						_currentActionSequence.IncrementCameraSequecneIndex();
						var changeAction = _currentActionSequence.GetCurrentActionCamera();
						if( changeAction != null )
						{
							var elementAction = changeAction.GetElementAction();
							var actionStartFadeType = (Field.ActionInfo.ActionStartFadeType)elementAction.GetRarity();

							// The action-change fade is faded out when the new action has a start
							// fade type and the fade is up. Cutscene actions leave it in place.
							if( actionStartFadeType != Field.ActionInfo.ActionStartFadeType.None
								&& string.IsNullOrEmpty(_actionChangeFadeName) == false
								&& changeAction.ActionType != Field.ActionInfo.Type.Sequence_CutScene
							)
							{//フェードを止める.フェードを戻す.
								StartActionStartFadeOut();
							}
							else if( actionStartFadeType == Field.ActionInfo.ActionStartFadeType.None
									)
							{
							}
						}
						
						_cameraSequenceStep = CameraSequenceStep.EndRequestWait;
					}
					break;
				// Runs on frames after the increment, so the current loader is the newly activated
				// one. When it reports its camera ended, it is deactivated once and the machine
				// returns to LoadWait.
				case CameraSequenceStep.EndRequestWait:
					if( currentBackgroundLoader != null )//次のロード要求が終わり.
					{
						if( currentBackgroundLoader.IsEndActionCamera( cameraSequenceIndex ) == true )
						{
							if( _deactiveActionCameraSequenceIndex < cameraSequenceIndex )
							{//終了のみ制御する.
								currentBackgroundLoader.Deactive( cameraSequenceIndex );
								_deactiveActionCameraSequenceIndex = cameraSequenceIndex;
								
								_cameraSequenceStep = CameraSequenceStep.LoadWait;
							}
						}
						if( targetGadgetData != null && currentGadgetData != null )
						{
							if( _currentActionSequence.GetCurrentActionCamera() != null )
							{
								// While a battle camera action runs with the battle at Init or
								// later in a Move sequence, this check runs every frame. If the
								// two gadgets resolve to different mapsets, ChangeMapsetField is
								// called with the current gadget's mapset first and the target's
								// second.
								if( _currentActionSequence.GetCurrentActionCamera().IsBattle() == true
										&& Battle.Api.GetBattleStep() >= Battle.BattleManager.BattleStep.Init
										&& temporarySaveData.type == Db.DbManager.ActionSequenceType.Move
										&& Field.Api.GetGadgetMapset( targetGadgetData, _currentActionSequence.GetCurrentAction().GetElementAction() ) != Field.Api.GetGadgetMapset( currentGadgetData, _currentActionSequence.GetCurrentAction().GetElementAction() )
									)
								{//バトル移行中に変更する. Gadgetが同じなら変更しない. Gadgetが違う場合の演出もなく、Gadget違いで別マップ配置はおかしい.
									Field.Api.ChangeMapsetField( Field.Api.GetGadgetMapset( currentGadgetData, _currentActionSequence.GetCurrentAction().GetElementAction() ), Field.Api.GetGadgetMapset( targetGadgetData, _currentActionSequence.GetCurrentAction().GetElementAction() ) );
								}
							}
						}
					}
					break;
				}
				
				// Runs in every step. When the current loader reports its resources finished,
				// SetPreEndAction is called and the loader is unloaded, once per camera index.
				if( currentBackgroundLoader != null )
				{
					if( currentBackgroundLoader.IsEndResource( cameraSequenceIndex ) == true )
					{
						if( _unloadActionCameraSequenceIndex < cameraSequenceIndex )
						{
							Loader.Api.SetPreEndAction();
							
							currentBackgroundLoader.Unload( cameraSequenceIndex );
							_unloadActionCameraSequenceIndex = cameraSequenceIndex;
						}
					}
				}
			}
		}

		/// <summary>
		/// States run in declared order from LoadWait to EndRequestWait and then cycle back. None
		/// is never assigned here.
		/// </summary>
		public enum CameraSequenceStep
		{
			LoadWait,
			ActionEndFade,
			ActionEndFadeWait,
			ChangeMapsetStart,
			ChangeMapset,
			ChangeMapsetEnd,
			Active_ActionStartFade,
			EndRequestWait,
			
			None,
		}
		
		public bool IsEnd(){ return _currentActionSequence == null; }

		/// <summary>
		/// Only sets the flag on the sequence. Here it stops further next-action loads and does
		/// nothing while idle.
		/// </summary>
		public void CancelSequence()
		{
			if( _currentActionSequence != null )
			{
				_currentActionSequence.CancelSequence = true;
			}
		}
		
		public bool IsCancelSequence()
		{
			bool ret = false;
			if( _currentActionSequence != null )
			{
				if( _currentActionSequence.CancelSequence == true )
				{
					ret = true;
				}
			}
			return ret;
		}
		
		public bool IsExistBattle()
		{
			bool ret = false;
			if( _currentActionSequence != null )
			{
				if( _currentActionSequence.IsExistBattle() )
				{
					ret = true;
				}
			}
			return ret;
		}
		
		public int GetBattleCurrentStep()
		{
			int ret = 0;
			if( _currentActionSequence != null )
			{
				ret = _currentActionSequence.GetBattleCurrentStep();
			}
			return ret;
		}
		
		public int GetBattleMaxStep()
		{
			int ret = 0;
			if( _currentActionSequence != null )
			{
				ret = _currentActionSequence.GetBattleMaxStep();
			}
			return ret;
		}
		
		/// <summary>
		/// Returns 0 when idle, whereas GetActionCameraIndex returns -1 for the same state.
		/// </summary>
		public int GetCameraSequenceIndex()
		{
			int ret = 0;
			if( _currentActionSequence != null )
			{
				ret = _currentActionSequence.CameraSequenceIndex;
			}
			return ret;
		}
	}
}
