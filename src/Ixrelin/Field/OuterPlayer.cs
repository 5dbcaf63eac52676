/*
 * Drives one visiting player's appearance in the field as a state machine advanced by Update over
 * a resource slot. It loads the character spec into the slot, waits for Show to pick a route,
 * creates the actors and fades them in, then waits for a timeout or an end request. After that it
 * sends the actors off, fades them out, and removes and unloads the slot. Each stage that calls
 * into Db.Api is followed by a wait stage that polls IsFriendPlayerStatusNone for that slot.
 * Callers steer it through Show, End and SkipReserve and read progress through IsEnd, IsEndRequest
 * and IsDepop.
 */
using System;
using UnityEngine;
using Ixrelin.Common;
using Ixrelin.Db;

namespace Ixrelin.Field
{
public class OuterPlayer {
	
	/// <summary>
	/// The declaration order matters: IsEndRequest and IsDepop treat every step from EndTimerWait
	/// onward as departing, so a new step must be placed with that comparison in mind.
	/// </summary>
	public enum Step {
		None,
		LoadSpec,
		LoadSpecWait,
		ShowWait,
		CreateActor,
		CreateActorWait,
		FadeIn,
		FadeInWait,
		
		EndRequestWait,
		EndTimerWait,
		
		
		FadeOut,
		FadeOutWait,
		RemoveActor,
		RemoveActorWait,

		UnloadSpec,
		UnloadSpecWait,

		End
	}
	
	public OuterPlayer(Ixrelin.Db.DbManager.OuterPlayer outerPlayer, string actorName, int index, int friendIndex, int slot, string addCharaSpec) {
		_outerPlayer = outerPlayer;
		_baseActorName = actorName;
		_index = index;
		_friendIndex = friendIndex;
		_slot = slot;
		_addCharaSpec = addCharaSpec; 
	}
	
	/// <summary>
	/// Builds the names of the player, both weapon and fairy actors for this visitor; until
	/// CreateActor runs, the shared suffix is still empty.
	/// </summary>
	public string[] GetActorNames() {
		string[] ret = {
			Db.Api.GetPlayerName() + "_" + _createActorName,
			Db.Api.GetPlayerWeaponName() + "_" + _createActorName,
			Db.Api.GetPlayerWeaponName() + "2_"  + _createActorName,
			Db.Api.GetPlayerFairyName()+ "_"  + _createActorName
		};
		return ret;
	}
		
	public string GetDebugString() {
		return _createActorName + "/" + _step.ToString() + "/End[" + _end.ToString() + "]" +
		"/EndRequest[" + IsEndRequest().ToString() + "]/Depop[" + IsDepop().ToString() + "]";
	}
	
	public void Update( PreciseTime delta ) {
		switch(_step)
		{
		// If End is set before loading begins, Update stays here, and IsEnd already reports that
		// as finished.
		case Step.None:
			if( !_end ) {
				_step = Step.LoadSpec;
			}
			break;
		case Step.LoadSpec:
			if(_end) {
				_step = Step.None;
			}
			else {
				Db.Api.RefreshFriendResource(_slot, _outerPlayer, _addCharaSpec  );
				Db.Api.ReloadFriendPlayerResource(_slot);
				_step = Step.LoadSpecWait;
			}
			break;
		case Step.LoadSpecWait:
			if ( Db.Api.IsFriendPlayerStatusNone(_slot) ) {
				_step = Step.ShowWait;
			}
			break;

		// Ending, or a reserved skip once the info GUI has finished, goes straight to unloading
		// because no actor exists yet.
		case Step.ShowWait:
			if ( _end || (_skipReserve && Gui.Api.IsOuterPlayerInfoFinish()) ) {
				_step = Step.UnloadSpec;
			}
			else if(_show) {
				_step = Step.CreateActor;
			}
			break;
		case Step.CreateActor:
			// With route 1 and friend index 0 the name is "@", the base name, "1", then "@_01";
			// OuterPlayerActor later splits this name on '@' to get its route and suffix.
			_createActorName = "@" + _baseActorName + _routeIndex.ToString()  +"@_" + (_friendIndex+1).ToString("D2");
			if(_routeIndex == 0) {
				FieldManager.Instance.fieldCameraController.SetupOuterPlayer0Camera();
			}
			else {
				FieldManager.Instance.fieldCameraController.SetupOuterPlayer1Camera();
			}
			Db.Api.CreateFriendPlayerResource(_slot, _createActorName);
			_step = Step.CreateActorWait;
			break;
		case Step.CreateActorWait:
			if( Db.Api.IsFriendPlayerStatusNone(_slot) ) {
				// Idle time before the visitor leaves, read from a resident value with a 5-second
				// default; EndRequestWait counts it down.
				_timer = new PreciseTime(Api.GetResidentFloat("OuterPlayerIdleTime", 5.0f ) );
				_step = Step.FadeIn;
			}
			break;

		case Step.FadeIn:
			_fadeTimer = new PreciseTime(1.0f);
			_step = Step.FadeInWait;
			break;
		case Step.FadeInWait:
			if(_end) {
				_step = Step.FadeOut;
			}
			else {
				// The timer counts down from one second and the alpha is its complement. After
				// 0.25 s the timer holds 0.75 and the alpha is 0.25. Once the timer drops below
				// zero, the alpha is clamped to 1 and the next step begins.
				_fadeTimer -= delta;
				float value = _fadeTimer.GetSecond();
				if(value > 1.0f) {
					value = 1.0f;
				}
				if(value < 0.0f) {
					value = 0.0f;
					_step = Step.EndRequestWait;
				}
				value /= 1.0f;
				value = 1.0f-value;
				
				var api = GetActorNames();
				foreach(var item in api) {
					Ixrelin.App.AppActor ap = Ixrelin.App.Api.FindAppActor(item);
					if( ap != null ) {
						// Each found actor is tested against all three actor types, so whichever
						// type the name resolves to receives the alpha.
						OuterPlayerActor playerActor = ap.actors[0] as OuterPlayerActor;
						if(playerActor != null) {
							Character chara = playerActor.Chara;
							chara.alphaContainer.SetBlendAlpha( AlphaContainer.AlphaLayer.Application, value, new PreciseTime( 1.0f ));
						}
						FieldActor fieldActor = ap.actors[0] as FieldActor;
						if(fieldActor != null) {
							Character chara = fieldActor.Chara;
							chara.alphaContainer.SetBlendAlpha( AlphaContainer.AlphaLayer.Application, value, new PreciseTime( 1.0f ));
						}
						FairyActor fairyActor = ap.actors[0] as FairyActor;
						if(fairyActor != null) {
							Character chara = fairyActor.Chara;
							chara.alphaContainer.SetBlendAlpha( AlphaContainer.AlphaLayer.Application, value, new PreciseTime( 1.0f ));
						}
					}
				}
			}
			break;
		case Step.EndRequestWait:
			_timer -= delta;
			bool skip = false;
			// While the info GUI is open for this same visitor index, the countdown keeps running
			// but departure is held back.
			if( !Gui.Api.IsOuterPlayerInfoFinish() ) {
				var guiInfo = Gui.GuiManager.Instance.GetProduct<GuiOuterPlayerInfo>();
				if( guiInfo.Index == _index) {
					skip = true;
				}
			}
			if( !skip) {
				// A negative idle timer, End or a reserved skip starts departure, and the
				// 3.5-second timer then bounds EndTimerWait before the fade-out.
				if(_timer.Get() < 0 || _end || _skipReserve) {
					var api = GetActorNames();
					foreach(var item in api) {
						Ixrelin.App.AppActor ap = Ixrelin.App.Api.FindAppActor(item);
						if( ap != null ) {
							OuterPlayerActor playerActor = ap.actors[0] as OuterPlayerActor;
							if(playerActor != null) {
								playerActor.SetMoveStepEnd();
							}
						}
						_timer = new PreciseTime( 3.5f );
						if(_end) {
							_step = Step.FadeOut;
						}
						else {
							_step = Step.EndTimerWait;
						}
					}
				}
			}
			break;
		case Step.EndTimerWait:
			_timer -= delta;
			if(_timer.Get() < 0) {
				_step = Step.FadeOut;
			}
			// This is checked after the timer, so End wins and skips the fade-out.
			if(_end) {
				_step = Step.RemoveActor;
			}
			break;
		case Step.FadeOut:
			_fadeTimer = new PreciseTime(1.0f);
			_step = Step.FadeOutWait;
			break;
		case Step.FadeOutWait:
			_fadeTimer -= delta;
			// Here the remaining time itself is the alpha, so it falls from 1 to 0 over one
			// second.
			float value2 = _fadeTimer.GetSecond();
			if(value2 > 1.0f) {
				value2 = 1.0f;
			}
			if(value2 < 0.0f) {
				_step = Step.RemoveActor;
				value2 = 0.0f;
			}
			value2 /= 1.0f;
			
			var api2 = GetActorNames();
			foreach(var item in api2) {
				Ixrelin.App.AppActor ap = Ixrelin.App.Api.FindAppActor(item);
				if( ap != null ) {
					OuterPlayerActor playerActor = ap.actors[0] as OuterPlayerActor;
					if(playerActor != null) {
						Character chara = playerActor.Chara;
						chara.alphaContainer.SetBlendAlpha( AlphaContainer.AlphaLayer.Application, value2, new PreciseTime( 0L ));
					}
					FairyActor fairyActor = ap.actors[0] as FairyActor;
					if(fairyActor != null) {
						Character chara = fairyActor.Chara;
						chara.alphaContainer.SetBlendAlpha( AlphaContainer.AlphaLayer.Application, value2, new PreciseTime( 0L ));
					}
				}
			}
			
			if(_end) {
				_step = Step.RemoveActor;
			}
			break;
		case Step.RemoveActor:
			Db.Api.RemoveFriendPlayerResource(_slot);
			_step = Step.RemoveActorWait;
			break;
		case Step.RemoveActorWait:
			if( Db.Api.IsFriendPlayerStatusNone(_slot) ) {
				_step = Step.UnloadSpec;
			}
			break;
		case Step.UnloadSpec:
			// Refreshing the slot with no player and an empty extra spec, then reloading it,
			// mirrors LoadSpec for the unload.
			Db.Api.RefreshFriendResource(_slot, null, string.Empty);
			Db.Api.ReloadFriendPlayerResource(_slot);
			_step = Step.UnloadSpecWait;
			break;
		case Step.UnloadSpecWait:
			if ( Db.Api.IsFriendPlayerStatusNone(_slot) ) {
				_step = Step.End;
			}
			break;
		case Step.End:
			break;
		}
	}
	
	public int Index {
		get => _index;
	}
	
	public int RouteIndex {
		get => _routeIndex;
	}

	public bool End {
		set => _end = value;
	}
	
	public bool IsEnd() {
		// None also counts as finished, so a player that never started, or was ended before
		// loading, reads as done.
		return _step == Step.End || _step == Step.None ;
	}
	
	public bool IsEndRequest() {
		// True from EndTimerWait onward by enum order, or as soon as a skip is reserved.
		bool depopStart = ( _step >= Step.EndTimerWait );
		return ( depopStart || _skipReserve == true );
	}

	public bool IsDepop() {
		return ( _step >= Step.EndTimerWait );
	}


	public bool SkipReserve {
		set => _skipReserve = value;
	}
	
	public bool IsShow() {
		return _show;
	}
	
	/// <summary>
	/// ShowWait moves on only after this call; the route index selects the camera setup and ends up
	/// in the actor name that OuterPlayerActor parses.
	/// </summary>
	public void Show(int routeIndex) {
		_show = true;
		_routeIndex = routeIndex;
	}
	
	public Step GetStep() {
		return _step;
	}
	
	string _addCharaSpec = string.Empty;
	int _index = -1;
	int _routeIndex;
	int _friendIndex;
	int _slot;
	
	uint _taskid;
	bool _end;
	bool _skipReserve = false;
	bool _show = false;
	Step _step = Step.None;
	Ixrelin.Db.DbManager.OuterPlayer _outerPlayer;
	PreciseTime _timer;
	PreciseTime _fadeTimer;
	
	string _baseActorName = string.Empty;
	string _createActorName = string.Empty;
	
	public string ActorName {
		get => Db.Api.GetPlayerName() + "_" + _createActorName; 
	}
}


}
