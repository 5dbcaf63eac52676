/*
 * Drives one talk-scene character through timed waits, turns and straight-line walks between a
 * start and an end point. It feeds move and rotation vectors to the Character and triggers to a
 * TalkActorFsm that picks the animation. A caller sets up a move with SetStartEnd or SetTurn, then
 * calls Update each frame. Update first advances the FSM, then acts on this actor's own Status,
 * which is kept apart from the FSM state. Speeds and turn time keep the field defaults unless the
 * character's sheet entry is found.
 */
using UnityEngine;

namespace Ixrelin.Talk
{
	public class TalkActor : System.IDisposable, Ixrelin.App.IBaseActor {

		/// <summary>
		/// Movement phase owned by this actor; IsMoving is false only in Idle.
		/// </summary>
		enum Status {
			Idle,
			Timer,
			Turn,
			TurnWait,
			Walk,
			Warn,
		}
		Status m_status = Status.Idle;
		/// <summary>
		/// Status entered once a turn finishes: Walk after a leave-talk turn, Idle after SetTurn.
		/// </summary>
		Status m_statusAfterTurn = Status.Idle;

		string		name;
		GameObject	instance;
		Character	character;
		TalkActorFsm fsm;
		float _walkSpeed = 1.5f;
		float _walkStartSpeed = 1.5f;
		float _walkEndSpeed = 1.5f;
		float _walkSlowSpeed = 0.7f;
		float _walkSlowStartSpeed = 0.7f;
		float _walkSlowEndSpeed = 0.7f;
		float _runSpeed = 7.5f;
		float _turnSecond = 2f;	//1回転するのにかかる秒数。

		Vector3		m_start;
		Vector3		m_end;
		Vector3		m_targetDir;
		bool		m_run = false;
		bool		m_keepMoving = false;
		float		m_startTimer = 0f;
		bool		m_hideAfterMove = false;
		bool		m_joinTalk = false;
		bool		m_leaveTalk = false;
		float		m_timer = 0f;
		float		m_fieldRotSpeedMemo = 0f;

		public TalkActor( string name_, GameObject instance_)
		{
			name = name_;
			instance = instance_;
			character = instance.GetComponent<Character>();
			fsm = new TalkActorFsm(character);

			// When the lookup returns null, the default speeds above stay in effect.
			var charaSpec = Ixrelin.DataSheet.UnitSheet2.Find(character.spec);
			if(charaSpec != null) {
				this._walkSpeed = charaSpec.GetValue05();
				this._walkStartSpeed = charaSpec.GetValue04();
				this._walkEndSpeed = charaSpec.GetValue06();
				this._walkSlowSpeed = charaSpec.GetValue17();
				this._walkSlowStartSpeed = charaSpec.GetValue16();
				this._walkSlowEndSpeed = charaSpec.GetValue18();
				this._runSpeed = charaSpec.GetValue14();
				this._turnSecond = charaSpec.GetValue19();
				if(charaSpec.GetValue02() > 0.75f) {
					character.GetCharacterControllerComponent().radius = 0.75f;
				}
			}
		}

		public Character Chara {
			get { return character; }
		}

		public TalkActorFsm.State GetFsmState()
		{
			return this.fsm.state;
		}
		public bool IsLeavingTalk {
			get { return m_leaveTalk; }
		}

		public void Dispose() {}

		/// <summary>
		/// Only stores the move and picks a status; the character is not moved here, which is what
		/// SetStart does. A positive startTimer overrides the chosen status with Timer, and Update
		/// later chooses Turn or Walk from the same leave flag.
		/// </summary>
		public void SetStartEnd( Vector3 start, Vector3 end, bool run, bool loop, bool join, bool leave, float startTimer = 0f, bool hideAfterMove = false )
		{
			m_start = start;
			m_end = end;
			m_run = run;
			m_keepMoving = loop;
			m_joinTalk = join;
			m_leaveTalk = leave;
			m_startTimer = startTimer;
			m_hideAfterMove = hideAfterMove;

			if( m_leaveTalk == true ) {
				// Flattened to the horizontal plane so the turn only changes facing around the
				// vertical axis.
				Vector3 vec = m_end - m_start;
				vec.y = 0f;
				m_targetDir = vec.normalized;
				m_statusAfterTurn = Status.Walk;
				m_status = Status.Turn;
			} else {
				m_status = Status.Walk;	
			}

			if( m_startTimer > 0f ) {
				m_status = Status.Timer;
			}
		}

		public void SetTurn( Vector3 targetDir )
		{
			// A zero vector is skipped because it has no direction to normalise into.
			if( targetDir != Vector3.zero ) {
				targetDir.y = 0f;
				m_targetDir = targetDir.normalized;
				m_statusAfterTurn = Status.Idle;
				m_status = Status.Turn;
			}
		}

		public void SetStop()
		{
			m_status = Status.Idle;
		}

		public void SetStart()
		{
			character.SetPosition( m_start );
		}

		public void SetEnd()
		{
			// While a stop motion plays, the snap to the end is skipped so the motion can finish;
			// the FSM then reaches Idle by itself.
			if (this.fsm.state != TalkActorFsm.State.Walk_Out && this.fsm.state != TalkActorFsm.State.WalkSlow_Out) {
				character.SetPosition( m_end );
				this.fsm.OnTrigger( TalkActorFsm.Trigger.Idle );
				m_status = Status.Idle;
			}
		}

		public void ClearGravity()
		{
			character.gravity = 0f;
		}

		public void RecoverGravity()
		{
			character.gravity = 9.8f;
		}

		public bool IsMoving()
		{
			return m_status != Status.Idle;
		}

		/**
		 * スタートポイントへ戻りそうなときは StartWaitへ移行したい
		 */
		public bool IsToReturnStartPoint()
		{
			//スタートとエンドの差
			var totalDifference = ( m_end - m_start).magnitude;
			//キャラとスタートの現在の差
			var currentDifference = ( character.transform.position - m_start ).magnitude;
			// Example: on a 10-unit path, a character 8 units from start gives a rate of 0.8 and
			// returns true. A zero-length path returns false instead of dividing by zero.
			if( totalDifference > 0f ) {
				var rate = (currentDifference / totalDifference);
				return rate > 0.7f;//最後の30%に達していたら、スタート地点に戻ってしまう可能性があるから止めたい。
			}
			else {
				return false;
			}
		}

		public void StartWarn()
		{
			this.fsm.OnTrigger( TalkActorFsm.Trigger.WarnStart );
			m_status = Status.Warn;
		}

		public void EndWarn()
		{
			this.fsm.OnTrigger( TalkActorFsm.Trigger.WarnEnd );
		}

		public void Update( int threadIndex )
		{
			// Inactive objects skip everything, so neither the FSM nor the start timer advances
			// while hidden.
			if(!this.instance.activeInHierarchy) {
				return;
			}
			fsm.Update();

			switch( m_status ) {
			case Status.Warn:
				// Warn ends only when the FSM has played its closing motion after EndWarn and come
				// back to Idle.
				if( this.fsm.state == TalkActorFsm.State.Idle ) {
					m_status = Status.Idle;
				}
				break;
			case Status.Idle:
				character.OnSetMoveDirection( Vector3.zero );
				// Sent every frame; the FSM ignores Idle when it is already Idle.
				fsm.OnTrigger( TalkActorFsm.Trigger.Idle );
				break;
			case Status.Timer:
				if( m_startTimer > 0f ) {
					// Counts down by frame time; the status switch happens on the first Update
					// after the timer reaches zero or below.
					m_startTimer -= App.Api.GetDeltaTime();
				} else {
					m_status = (m_leaveTalk == true ) ? Status.Turn : Status.Walk;
				}
				break;
			case Status.Turn: {
					Vector3 dir = character.transform.forward;
					dir.y = 0f;
					dir.Normalize();
					m_fieldRotSpeedMemo = character.rotAngle;
					character.OnSetMoveRotDirection(Vector3.zero, m_targetDir);
					// Turns over 30 degrees play a turn motion, with the rate set so the angle
					// takes _turnSecond; e.g. 90 degrees with _turnSecond 2 gives 45. Smaller
					// turns use rate 180 and no turn motion.
					if( Vector3.Angle( m_targetDir.normalized, dir ) > 30f ) {
						character.rotAngle = Vector3.Angle( dir, m_targetDir ) / _turnSecond;
						// In Unity's axes a negative y means the target is to the left: forward
						// (0,0,1) and target (-1,0,0) give y = -1.
						if( Vector3.Cross( dir, m_targetDir ).y < 0f ) {
							fsm.OnTrigger( TalkActorFsm.Trigger.TurnLeft );
						} else {
							fsm.OnTrigger( TalkActorFsm.Trigger.TurnRight );
						}
					} else {
						character.rotAngle = 180f;
					}
					m_status = Status.TurnWait;
					break;
				}
			case Status.TurnWait: {
					Vector3 dir = character.transform.forward;
					dir.y = 0f;
					character.OnSetMoveRotDirection(Vector3.zero, m_targetDir.normalized);
					// The turn counts as done within 0.5 degrees; the rotation rate then returns
					// to the resident FieldRotAngleSpeed value, 1080 if unset.
					if( Vector3.Angle( m_targetDir.normalized, dir.normalized ) < 0.5f ) {
						if( m_statusAfterTurn == Status.Walk ) {
							fsm.OnTrigger( TalkActorFsm.Trigger.WalkStart );
						}
					    character.rotAngle = Field.Api.GetResidentFloat("FieldRotAngleSpeed",1080f);
						m_status = m_statusAfterTurn;
					}
					break;
				}
			case Status.Walk: {
					var dir = m_end - m_start;
					var endLength = dir.magnitude;
					if( m_joinTalk ) {
						// Example: with _walkEndSpeed 1.5, a 10-unit join path stops triggering at
						// 10 - 3.06 = 6.94, leaving room for the stop motion.
						endLength -= ( ( _walkEndSpeed * 1f ) * 2f ) + 0.06f;//キャラが止まる距離 + 誤差。
					}
					bool end = false;
					var charaVec = character.transform.position - m_start;
					// Distance is measured straight from start; reaching the threshold either
					// loops back to start or marks arrival.
					if( endLength <= charaVec.magnitude ) {
						if( m_keepMoving ) {
							character.SetPosition( m_start );
						} else {
							end = true;
						}
					}
					dir.Normalize();
					// Priority is arrival, then run, loop, join, leave. The FSM accepts the walk
					// and run triggers only from a few states, so they act as start requests.
					var trigger = TalkActorFsm.Trigger.Walk;
					if(end) {
						if(m_joinTalk) {
							trigger = TalkActorFsm.Trigger.WalkStop;
						}
						else {
							trigger = TalkActorFsm.Trigger.Idle;
						}
					}
					else 
					if( m_run ) {
						trigger = TalkActorFsm.Trigger.Run;
					} else if( m_keepMoving ) {
						trigger = TalkActorFsm.Trigger.WalkSlow;
					} else if( m_joinTalk ) {
						trigger = TalkActorFsm.Trigger.Walk;
					} else if( m_leaveTalk ) {
						trigger = TalkActorFsm.Trigger.WalkStart;
					}

					// Speed follows the FSM state, not the trigger, so the In and Out phases use
					// their own speeds and Turn or Idle stand still.
					float moveSpeed = _walkSpeed;
					switch(this.fsm.state) {
					case TalkActorFsm.State.Walk_In: moveSpeed = _walkStartSpeed; break;
					case TalkActorFsm.State.Walk_Out: moveSpeed = _walkEndSpeed; break;
					case TalkActorFsm.State.Walk: this.m_timer = 0f; moveSpeed = _walkSpeed; break;
					case TalkActorFsm.State.WalkSlow: moveSpeed = _walkSlowSpeed; break;
					case TalkActorFsm.State.WalkSlow_In: moveSpeed = _walkSlowStartSpeed; break;
					case TalkActorFsm.State.WalkSlow_Out: moveSpeed = _walkSlowEndSpeed; break;
					case TalkActorFsm.State.Run: moveSpeed = _runSpeed; break;
					case TalkActorFsm.State.Turn: moveSpeed = 0f; break;
					// The move finishes only when the FSM is Idle on an arrival frame; hiding
					// clears gravity and drops the character 10 units.
					case TalkActorFsm.State.Idle: {
						moveSpeed = 0f;
						if(end)
						{
							if( m_hideAfterMove == true ) {
								ClearGravity();
								character.transform.position += new Vector3( 0, -10, 0 );
							}
							m_status = Status.Idle;
						}
					}
						break;
					}

					//ぷよんキープ対策
					if((charaVec.magnitude - (m_end - m_start).magnitude >= 0.1f) && (moveSpeed > 0f))
					{
						moveSpeed = 0f;
						character.SetPosition( m_end );
						if( m_hideAfterMove == true ) {
							ClearGravity();
							character.transform.position += new Vector3( 0, -10, 0 );
						}
						trigger = TalkActorFsm.Trigger.Idle;
						m_status = Status.Idle;
					}

					// Dividing by the character's own moveSpeed turns the wanted speed into a
					// scale for the unit direction.
					moveSpeed /= character.moveSpeed;
					dir.Scale( new Vector3( moveSpeed, moveSpeed, moveSpeed ) );
					character.OnSetMoveDirection(dir);
					fsm.OnTrigger( trigger );
					break;
				}
			}
		}

		public void UpdateEnd( int threadIndex )
		{}


		public void LateUpdate( int threadIndex )
		{}

		public void LateUpdateEnd( int threadIndex )
		{}


		public void Suspend()
		{}


		public void Resume()
		{
			// Bound characters get the animator, controller and Character switched off. Others get
			// them switched back on, with move control enabled and Idle triggered.
			if(character.bindObject) {
				var animator = instance.GetComponent<Animator>();
				animator.enabled = false;
				var controller = instance.GetComponent<CharacterController>();
				if(controller) {
					controller.enabled = false;
				}
				character.enabled = false;
			
			}
			else {
				var animator = instance.GetComponent<Animator>();
				animator.enabled = true;
				var controller = instance.GetComponent<CharacterController>();
				if(controller) {
					controller.enabled = true;
				}
				character.EnableMoveControl( true );
				fsm.OnTrigger( TalkActorFsm.Trigger.Idle );
			}
		}


		public bool IsValidActor()
		{
			return true;
		}
	}
}
