/*
 * Plays a data-driven chain of motions on a character. The chain is drawn by weight from the
 * RecordSheet17 rows whose NumberA matches a situation number. Each step of a row can also make
 * the player act, change the character's face, switch the main camera, and set or clear the
 * character looking at the player's head. Update moves to the next step when the current motion
 * ends or loops. When a row runs out of motions, that row's NumberC chooses the next situation.
 * The Idle trigger leaves the chain for a repeating idle motion.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin {
	using Ixrelin;
	using Ixrelin.Common;
	using Ixrelin.Motion;
	
	using ElemSeq = Ixrelin.DataSheet.RecordSheet17.SheetRecord;
	
	public class MotionSequenceFsm {
	
		public enum State {
			None = 0,
			Idle,
			Sequence,
		}
		public enum Trigger {
			Idle,
		}
		
		class Frequency {
			public uint frequency;
			public string id;
		}
		
		Character m_character;
		State m_state = State.Idle;
		string _sequenceId = string.Empty;
		int _sequenceIndex;
		/// <summary>
		/// Can be null when the character has no FacialController, in which case face changes are
		/// skipped.
		/// </summary>
		FacialController _facialController;
		
		public MotionSequenceFsm(Character character, int motionSituation ) {
			this.m_character = character;
            this._facialController = character.gameObject.GetComponent<FacialController>();

			SetupSequence( motionSituation );
			
		}
		
		public State state {
			get {
				return m_state;
			}
			set {
				m_state = value;
			}
		}

		public static string GetMotionSequenceId( int motionSituation ) {

			List<Frequency> freqList = new List<Frequency>();
			foreach(ElemSeq elemSeq in Ixrelin.DataSheet.RecordSheet17.GetRecords()) {
				if (elemSeq.GetNumberA() == motionSituation)
				{
					Frequency frequency = new Frequency();
					frequency.frequency = (uint)elemSeq.GetNumberB();
					frequency.id = elemSeq.GetRecordId();
					freqList.Add( frequency );
				}
			}
			
			if (freqList.Count > 0)
			{
				uint total = 0;
				for(int i = 0; i < freqList.Count; i++) {
					total += freqList[i].frequency;
				}
				
				// Weighted draw. With weights 2 and 3 the total is 5 and r is 0 to 4. r of 0 or 1
				// picks the first row; r of 3 becomes 1 after subtracting 2 and picks the second.
				// If all matching weights are 0, total is 0 and the modulo throws.
				uint r = Random.GetInstance().GetUnsignedInteger() % total;
				for(int i = 0; i < freqList.Count; i++) {
					if (r < freqList[i].frequency) {
						return freqList[i].id;
					}
					r -= freqList[i].frequency;
				}
			}
			
			return string.Empty;
		}


		/// <summary>
		/// Applies every side effect of one step and returns that step's motion name; the caller
		/// plays the motion itself.
		/// </summary>
		public static string PlayMotionSequence( string motionSequenceId, int sequenceIndex, FacialController facialController, Character character ) {
			string motionName = string.Empty;

			ElemSeq elemCategory = Ixrelin.DataSheet.RecordSheet17.Find( motionSequenceId );
			string motion = elemCategory.GetMotion( sequenceIndex );
			
			Ixrelin.App.AppActor playerActor = Ixrelin.App.Api.FindAppActor(Ixrelin.Db.Api.GetPlayerName());
			
			// A nonzero player-action flag makes the player actor play the same motion name. This
			// is skipped when no player actor is found.
			if( elemCategory.GetPlayerAction( sequenceIndex ) != 0 ) {
				if( playerActor != null ) {
					Ixrelin.Field.FieldPlayerActor player = playerActor.actors[0] as Ixrelin.Field.FieldPlayerActor;
					player.OnAction( motion );
				}
			}
			
			if( facialController != null ) {
				FacialExpressionType facialType = (FacialExpressionType) elemCategory.GetFacialType( sequenceIndex );
				facialController.ChangeFacialExpression( facialType );
			}
			
			motionName = motion;
			
			{
				int typeCamera = elemCategory.GetCameraType( sequenceIndex );
				// Camera type 0 leaves the camera alone; any other value is cast directly to a
				// camera situation.
				if( typeCamera > 0 ) {
					Ixrelin.Field.FieldManager.Instance.fieldCameraController.SetupMainCamera( (Ixrelin.Field.CameraSequence.SituationType)typeCamera );
				}
				
				// Look-at type 0 makes the character look at the player's head; any other value
				// clears the target.
				bool lookAt = (elemCategory.GetLookAtType( sequenceIndex ) == 0)? true : false;
				if( lookAt ) {
					character.SetLookAtTarget( Ixrelin.Db.Api.GetPlayerName(), Ixrelin.Field.ExtensionElementIdDefinition.GetName(Ixrelin.Field.ExtensionElementIdDefinition.Index.BODY_HEAD) );
				} else {
					character.ClearLookAtTarget();
				}
			}
			
			return motionName;
		}

		private void SetupSequence( int motionSituation ) {
			_sequenceId = GetMotionSequenceId( motionSituation );
			_sequenceIndex = 0;
			// The first step plays at once, and the state becomes Sequence even when no row
			// matched.
			PlaySequence();
			m_state = State.Sequence;
		}
		
		public bool IsPlayEnd() {
			bool ret = false;
			
			if( m_character != null ) {
			
				if( m_character.IsMotionPlayEnd(0) ) {
					ret = true;
				}
				
				// A loop count above zero also counts as ended, so looping motions still move the
				// chain forward or replay idle.
				if( m_character.GetLoopCount() > 0 ) {
					ret = true;
				}
			}
			
			return ret;
		}
		
		public bool IsMotionContains( string name ) {
			return m_character.IsMotionContains( name );
		}

		public void Update() {
			switch (m_state) {
				case State.Idle:
					// While idle, the idle motion is started again each time it ends or has
					// looped.
					if( m_character != null && IsPlayEnd() ) {
						SetIdle();
					}
					break;
				default:
					UpdateSingle();
					break;
			}
		}
		
		public bool OnTrigger(Trigger trigger) {
			return OnTrigger(trigger, null, null);
		}
		public bool OnTrigger(Trigger trigger, string args) {
			return OnTrigger(trigger, null, new string[]{ args });
		}
		public bool OnTrigger(Trigger trigger, int[] argi) {
			return OnTrigger(trigger, argi, null);
		}
		public bool OnTrigger(Trigger trigger, string[] args) {
			return OnTrigger(trigger, null, args);
		}
		public bool OnTrigger(Trigger trigger, int[] argi, string[] args) {
			State oldState = m_state;
			
			switch (trigger) {
				case Trigger.Idle:
					if (m_state != State.Idle) {
						SetIdle();
					}
					break;
			}
			
			return (oldState != m_state);
		}
		
		private void UpdateSingle() {
			if (m_character != null && IsPlayEnd() ) {
				
				switch( m_state ) {
					case State.Sequence: {
						// Stepping past the row's last motion yields an empty name, which ends the
						// row. NumberC then picks the next situation; for example, NumberC 2 draws
						// a new row among those with NumberA 2.
						_sequenceIndex++;
						
						ElemSeq elemSeq = Ixrelin.DataSheet.RecordSheet17.Find( _sequenceId );
						string motion = elemSeq.GetMotion( _sequenceIndex );
						
						if( string.IsNullOrEmpty( motion ) ) {
							SetupSequence( elemSeq.GetNumberC() );
						} else {
							PlaySequence();
						}
					} break;
					// Any other non-idle state, None included, falls back to idle once its motion
					// ends.
					default: {
						SetIdle();
					} break;
				}
			}
		}
		
		private void SetIdle() {
			string name = "z_idle1";
			
			PlayMotion( name );
			
			m_state = State.Idle;
		}
		
		private void PlaySequence() {
			string motionName = PlayMotionSequence( _sequenceId, _sequenceIndex, _facialController, m_character );
			// An empty motion for a step keeps the current motion playing, while the step's other
			// effects still apply.
			if( string.IsNullOrEmpty( motionName ) == false ) {
				PlayMotion( motionName );
			}
		}
		
		void PlayMotion(string name)
		{
			if (m_character)
			{
				m_character.PlayMotion(name);
			}
		}
		
	}
}
