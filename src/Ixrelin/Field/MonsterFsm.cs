/*
 * Keeps a monster character in an idle motion and lets it play one requested motion. The
 * constructor starts idle, and an Action trigger plays its first string argument. Update, called
 * once per frame, stores the character's loop count so IsPlayEnd can compare against the previous
 * frame. PlayMotion ignores a name equal to the last one it started, so repeated triggers do not
 * restart a running motion.
 */
using UnityEngine;

namespace Ixrelin.Field {
	using Ixrelin;
	using Ixrelin.Common;
	
	public class MonsterFsm {
	
		public enum State {
			None = 0,
			Idle,
		}
		public enum Trigger {
			Idle,
			Action,
		}
		
		Character m_character;
		State m_state;
		string _oldPlayMotion = string.Empty;
		int _loopCount = 0;
		
		public MonsterFsm(Character character) {
			m_character = character;
			
			SetIdle();
		}
		
		public State state {
			get {
				return m_state;
			}
			set {
				m_state = value;
			}
		}
		
		public bool IsMotionContains( string motion ) {
			return m_character.IsMotionContains( motion );
		}

		public bool IsPlayEnd ()
		{
			bool ret = false;
			
			if( m_character != null ) {
			
				// A loop count that differs from the one stored at the last Update means a looping
				// motion wrapped around. This counts as an end even when layer 0 does not report
				// one.
				if( m_character.IsMotionPlayEnd(0) ) {
					ret = true;
				} else if ( m_character.GetLoopCount() != _loopCount ) {
					ret = true;
				}
			}
			
			return ret;
		}

		public void Update() {
			switch (m_state) {
				case State.Idle:
					break;
				default:
					UpdateSingle();
					break;
			}
			
			if( m_character != null ) {
				_loopCount = m_character.GetLoopCount();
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
		/// <summary>
		/// Returns true only when the trigger moved the machine to a different state.
		/// </summary>
		public bool OnTrigger(Trigger trigger, int[] argi, string[] args) {
			State oldState = m_state;
			
			switch (trigger) {
				case Trigger.Idle:
					if (m_state != State.Idle) {
						SetIdle();
					}
					break;
				case Trigger.Action:
					// Action needs a string argument, and OnTrigger(Trigger.Action) with no
					// arguments throws here. Action leaves m_state unchanged, so it reports false.
					PlayMotion( args[0] );
					break;
			}
			return (oldState != m_state);
		}
		
		private void UpdateSingle() {
			if (m_character != null && m_character.IsMotionPlayEnd(0) ) {
				SetIdle();
			}
		}
		
		private void SetIdle() {
			string name = "b_idle1";
			
			PlayMotion( name );
			
			m_state = State.Idle;
		}
		
		void PlayMotion(string name)
		{
			if ( _oldPlayMotion == name ) {
				return;
			}
			
			if (m_character)
			{
				// The loop count is reset together with the new motion, so IsPlayEnd starts
				// comparing from zero.
				_loopCount = 0;
				m_character.PlayMotion(name);
				_oldPlayMotion = name;
			}
		}

	}
}
