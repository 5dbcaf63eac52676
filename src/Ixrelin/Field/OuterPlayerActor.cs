/*
 * Controls one spawned visitor actor. The constructor parses its '@'-separated name to learn
 * whether it is the fairy, its route index and the suffix used for motion weights, and hands these
 * to an OuterPlayerFsm. Each Update ticks the FSM. The non-fairy actor then walks toward the idle
 * marker of its route, stands still through the goodbye motion once SetMoveStepEnd is called, and
 * then walks to the end marker. Resume and Suspend attach and detach the background callback that
 * snaps the character onto the idle marker.
 */
using System;
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.Db;

namespace Ixrelin.Field {
public class OuterPlayerActor : IDisposable, IBaseActor
{
	public OuterPlayerActor(string name_, GameObject instance_) {
		{
			name = name_;
			instance = instance_;
			chara = instance_.GetComponent<Character>();
			charaController = instance_.GetComponent<CharacterController>();

			//親アクターの名前が必要
			string[] spl = name.Split('@');

			string otherActorTop = string.Empty;

			if(spl[0].Contains( Db.Api.GetPlayerFairyName() )) {
				_fairy = true;
				_parentActorName = Db.Api.GetPlayerName() + "_";
				// Rejoining the parts after the first with '@' rebuilds the shared suffix: for
				// "X_@A@B@C" the suffix is "@A@B@C".
				for(int index=1;index<spl.Length; ++index) {
					_parentActorName += "@" + spl[index];
				}
			}
			else {
				// A non-fairy actor gets the name of its paired fairy actor so the FSM can mirror
				// motions onto it; a fairy passes an empty name instead.
				otherActorTop = Db.Api.GetPlayerFairyName() + "_";
				for(int index=1;index<spl.Length; ++index) {
					otherActorTop += "@" + spl[index];
				}
			}

			// The name needs at least four '@'-separated parts: the fourth is the motion-weight
			// suffix and the third must parse as the integer route index.
			fsm = new OuterPlayerFsm(chara, spl[3], otherActorTop);
			_routeIndex = int.Parse( spl[2]);
		}
	}
	
	public Character Chara{
		get => chara;
	}
	
	public RaycastHit Hit{
		get => _hit;
	}

	public void Dispose() {
		;
	}
	
	public void OnOpenGui() {
		fsm.skipBorde = true;
	}
	
	public OuterPlayerFsm.State GetFsmState() {
		return fsm.state;
	}
	
	public bool IsMotionContains(string motion) {
		return fsm.IsMotionContains(motion);
	}

	public bool LookAt{
		get => _lookAt;
	}
	
	public void SetMoveStepEnd() {
		_moveStep = MoveStep.GoodbyWait;
		fsm.OnTrigger(OuterPlayerFsm.Trigger.GoodbyStart);
	}

	public int RouteIndex {
		get => _routeIndex;
	}
	
	/// <summary>
	/// Runs only while _reposition is set (from construction or Resume), and clears it only once
	/// both markers are found, so a missing marker keeps the retry pending for the next callback.
	/// </summary>
	public void ChangeActiveCallback(GameObject obj) {
		if(_reposition) {
			var startMarker = Api.FindPositionMarker("MoveStartOuterPlayer" + _routeIndex );
			var idleMarker = Api.FindPositionMarker("MoveIdleOuterPlayer" + _routeIndex );
			if(startMarker != null && idleMarker != null) {
				Vector3 forward = idleMarker.position - startMarker.position;
				forward.y = 0.0f;
				forward.Normalize();

				// Vector3.Angle is unsigned, so the sign comes from the cross product's y. For a
				// direction along +x the angle is 90 and cross.y is +1, which gives a yaw of +90.
				float degree = Vector3.Angle( Vector3.forward, forward);
				Vector3 cross = Vector3.Cross(Vector3.forward, forward );
				if(cross[1] < 0.0f) {
					degree = -degree;
				}

				chara.gameObject.transform.position = idleMarker.position;
				chara.gameObject.transform.localEulerAngles = new Vector3( 0.0f, degree, 0.0f);
				Api.ResetPhysics(instance);
				_reposition = false;
			}
			
		}
	}
	
	public void Update( int threadIndex) {
		fsm.Update();
		if(_fairy) {
		}
		else {
			// Casts downward from one unit above the actor's position; the result is exposed
			// through Hit.
			Physics.Raycast( instance.transform.position + Vector3.up, -Vector3.up * 50.0f , out _hit);
			bool marker = true;
			Vector3 markerPos = Vector3.zero;
			_lookAt = false;
			
			if(_moveStep == MoveStep.ToIdlePos) {
				var markerSrt = Api.FindPositionMarker("MoveIdleOuterPlayer" + _routeIndex );
				if(markerSrt != null) {
					markerPos = markerSrt.position;		
					var toTarget = markerPos - chara.transform.position;
					float dist = toTarget.magnitude;
					// Within 2 units of the idle marker, the actor turns its look target to the
					// player's head.
					if(dist < 2.0f) {
						_lookAt = true;
					}
				}
				else {
					marker = false;
				}
				
				if(!Gui.Api.IsOuterPlayerInfoFinish()) {
					FieldManager.Instance.fieldCameraController.SetupOuterPlayerBustup();
				}
			}
			else if(_moveStep == MoveStep.ToEndPos) {
				var markerSrt = Api.FindPositionMarker("MoveEndOuterPlayer" + _routeIndex );
				if(markerSrt != null) {
					markerPos = markerSrt.position;		
				}
				else {
					marker = false;
				}
			}
			else if( _moveStep == MoveStep.GoodbyWait ) {
				// While the goodbye motion plays the actor stands still; once the FSM reports
				// GoodbyEnd, it starts walking to the end marker.
				marker = false;
				if( fsm.state == OuterPlayerFsm.State.GoodbyEnd ) {
					_moveStep = MoveStep.ToEndPos;
				}
			}

			if(marker) {
				Vector3 dir = markerPos - chara.transform.position;
				dir.Set( dir.x, 0.0f, dir.z);
				float dist = dir.magnitude;
				// Within 0.3 units horizontally, the actor stops facing the marker and asks to
				// talk. The FSM ignores TalkStart while already talking or bored, so repeating it
				// every frame does not restart the greeting.
				if(dist < 0.3f ) {
					chara.OnSetStopDirection(dir);
					fsm.OnTrigger(OuterPlayerFsm.Trigger.TalkStart);
				}
				else {
					// Otherwise the move direction is a horizontal vector of length 0.05 pointing
					// toward the marker.
					dir.Normalize();
					OuterPlayerFsm.Trigger trigger = OuterPlayerFsm.Trigger.Walk;
					float scale = 0.05f;
				    dir.Scale( new Vector3(scale,scale,scale) );
				    chara.OnSetMoveDirection(dir);
					fsm.OnTrigger(trigger);
				}
				
				if(_lookAt) {
					chara.SetLookAtTarget(  Db.Api.GetPlayerName(), ExtensionElementIdDefinition.GetName( ExtensionElementIdDefinition.Index.BODY_HEAD) );
				}
				else {
					chara.ClearLookAtTarget();
				}
			}
		}
	}
	
	public void UpdateEnd( int threadIndex) {
	}
	
	public void LateUpdate( int threadIndex) {
	}
	
	public void LateUpdateEnd( int threadIndex) {
	}
	
	public void Suspend() {
		BgManager.Instance.changeActiveCallback -= ChangeActiveCallback;
	}

	public void Resume() {
		// A bound character has its animator, controller and Character component switched off
		// instead of being returned to idle.
		if(chara.bindObject) {
			var animator = instance.GetComponent<Animator>();
			animator.enabled = false;
			var collider = instance.GetComponent<CharacterController>();
			collider.enabled = false;
			chara.enabled = false;
		}
		else {
			var animator = instance.GetComponent<Animator>();
			animator.enabled = true;
			var collider = instance.GetComponent<CharacterController>();
			collider.enabled = true;
			chara.EnableMoveControl(true);
			fsm.OnTrigger( OuterPlayerFsm.Trigger.Idle );
		}
		
		// Every resume repositions the actor onto the idle marker at the next background change
		// callback; Suspend removes that same handler.
		_reposition = true;

		BgManager.Instance.changeActiveCallback += ChangeActiveCallback;
	}
	

	public bool IsValidActor() {
		return true;
	}

	
	string name;
	
	GameObject instance;
	Character chara;
	CharacterController charaController;
	OuterPlayerFsm fsm;
	RaycastHit _hit;	
	bool _fairy = false;
	string _parentActorName = string.Empty;
	
	bool _lookAt;

	enum MoveStep {
		ToIdlePos,
		GoodbyWait,
		ToEndPos,
	};
	
	MoveStep _moveStep = MoveStep.ToIdlePos;

	int _routeIndex;
	
	bool _reposition = true;
}
}
