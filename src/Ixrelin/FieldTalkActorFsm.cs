/*
 * Drives a talking actor's motions from named triggers through a small state machine. Callers fire
 * OnTrigger to move between idle, walk, run, jump and action states, and each accepted move plays
 * the matching motion on the character. Update must be called each frame: it loops the idle motion
 * and returns one-shot states to idle once their motion finishes.
 */
using UnityEngine;

namespace Ixrelin
{
	public class FieldTalkActorFsm
	{
		private Character m_character;
		/// <summary>
		/// Starts as None, the enum default, so the first Update falls to UpdateSingle and enters
		/// Idle once the current motion ends.
		/// </summary>
		private State		m_state;
		
		public enum State
		{
			None,
			Idle,
			Walk,
			Run,
			Jump,
			Action,
			Turn
		}

		public enum Trigger
		{
			Idle,
			Walk,
			Run,
			MoveStop,
			Jump,
			Land,
			Action,
			Turn
		}

		public FieldTalkActorFsm(Character character)
		{
			m_character = character;
		}

		public State	state
		{
			get
			{
				return m_state;
			}

			set
			{
				m_state = value;
			}
		}

		public bool IsPlayEnd()
		{
			bool isEnd = false;

			if(m_character != null)
			{
				if(m_character.IsMotionPlayEnd(0) == true)
				{
					isEnd = true;
				}
			}

			return isEnd;
		}

		public void Update()
		{
			// Walk, Run and Jump hold their motion until a trigger such as MoveStop or Land
			// arrives.
			switch(m_state)
			{
			case State.Idle:
				if(m_character != null)
				{
					if(IsPlayEnd() == true)
					{
						SetIdle();
					}
				}
				break;
			case State.Walk:
				break;
			case State.Run:
				break;
			case State.Jump:
				break;
			// None, Action and Turn are treated as one-shot states that settle into Idle.
			default:
				UpdateSingle();
				break;
			}
		}

		public bool OnTrigger(Trigger trigger)
		{
			return OnTrigger(trigger, null, null);
		}

		public bool OnTrigger(Trigger trigger, string args)
		{
			// Wraps the single string so Action can read it as args[0].
			return OnTrigger(trigger, null, new string[]{args});
		}
		
		public bool OnTrigger(Trigger trigger, int[] argi)
		{
			return OnTrigger(trigger, argi, null);
		}
		
		public bool OnTrigger(Trigger trigger, string[] args)
		{
			return OnTrigger(trigger, null, args);
		}

		/// <summary>
		/// Returns true only when the state changes. An Action trigger while already in Action
		/// replays args[0] but returns false.
		/// </summary>
		public bool OnTrigger(Trigger trigger, int[] argi, string[] args)
		{
			State prevStatus = m_state;

			switch(trigger)
			{
			case Trigger.Action:
				if( m_state == State.Idle   ||
					m_state == State.Walk   ||
					m_state == State.Run    ||
					m_state == State.Action   )
				{
					if(args != null)
					{
						PlayMotion(args[0]);
						m_state = State.Action;
					}
				}
				break;

			case Trigger.Idle:
				if(m_state != State.Idle)
				{
					SetIdle();
				}
				break;

			case Trigger.Walk:
				if(m_state == State.Idle)
				{
					PlayMotion("z_walk1");
					m_state = State.Walk;
				}
				break;

			case Trigger.Run:
				if(m_state == State.Idle || m_state == State.Walk)
				{
					SetRun();
				}
				break;

			case Trigger.MoveStop:
				if(m_state == State.Walk || m_state == State.Run)
				{
					SetIdle();
				}
				break;

			case Trigger.Jump:
				if( m_state == State.Idle	||
					m_state == State.Walk	||
					m_state == State.Run	 )
				{
					PlayMotion("z_jump1_1");
					m_state = State.Jump;
				}
				break;

			case Trigger.Land:
				if(m_state == State.Jump)
				{
					SetIdle();
				}
				break;

			// Turn is accepted but never changes state, so it always returns false.
			case Trigger.Turn:
				break;
			}

			return (prevStatus != m_state) ? true : false;
		}

		private void UpdateSingle()
		{
			if(m_character != null)
			{
				if(m_character.IsMotionPlayEnd(0) == true)
				{
					SetIdle();
				}
			}
		}

		private void SetIdle()
		{
			string motionName = "z_idle1";

			PlayMotion(motionName);
			m_state = State.Idle;
		}

		private void SetRun()
		{
			PlayMotion("z_run1");
			m_state = State.Run;
		}

		private void PlayMotion(string name)
		{
			// With no character the state still changes, but no motion plays.
			if(m_character)
			{
				m_character.PlayMotion(name);
			}
		}
	}
}
