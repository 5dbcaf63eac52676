/*
 * Drives a fairy character's motions as a small state machine. Callers ask for motions through
 * OnTrigger, passing a motion name for Action, and call Update every frame. When a motion
 * finishes, Update either picks another random action or returns the fairy to idle, then stores
 * the character's loop count so IsPlayEnd can tell whether a loop wrapped since the previous
 * frame. PlayMotion remembers the last motion name and ignores a request for the same name, so
 * ResetOldPlayMotion has to be called before that motion can restart.
 */
using UnityEngine;
using Ixrelin.DataSheet;
using Ixrelin.Motion;

namespace Ixrelin.Field
{
	public class FairyFsm
	{
		public enum State
		{
			None,
			Idle,
			Action,
			ActionRandom,
		}

		public enum Trigger
		{
			Idle,
			Action,
		}

		public FairyFsm( Character character )
		{
			m_character = character;
			// The name is checked only once, here, and it selects the outer-player branch that
			// OnTrigger takes for action names other than hello and bye.
			if( character.name.Contains( "OuterPlayer" ) )
			{
				outerPlayer = true;
			}
		}

		public State state
		{
			get
			{
				return	m_state;
			}
			set
			{
				m_state = value;
			}
		}

		public bool IsMotionContains( string motion )
		{
			return m_character.IsMotionContains( motion );
		}

		public enum AttachPosition
		{
			Normal,
			Left,
			Right,
		}

		public void SetAttachPosition( AttachPosition ap )
		{
			_attachPosition = ap;
		}
		
#region member variable

		private Character	m_character = null;
		private State		m_state = FairyFsm.State.None;

		private int			_loopCount = 0;
		private string		_oldPlayMotion = string.Empty;
		private bool		outerPlayer = false;

		private AttachPosition _attachPosition = AttachPosition.Normal;

#endregion // member variable

		/// <summary>
		/// True when the current motion has finished, or when the character's loop count differs
		/// from the value Update stored on the previous frame, which means a looping motion wrapped
		/// in between.
		/// </summary>
		public bool IsPlayEnd()
		{
			bool	ret = false;
			if( m_character != null )
			{
				if( m_character.IsMotionPlayEnd() )
				{
					ret = true;
				}
				else if( m_character.GetLoopCount() != _loopCount )
				{
					ret = true;
				}
			}
			return ret;
		}

		public void Update()
		{
			switch( m_state )
			{
			case State.Idle:
				break;
			default:
				UpdateSingle();
				break;
			}

			if( m_character != null )
			{
				_loopCount = m_character.GetLoopCount();
			}
		}
		
		public bool OnTrigger( Trigger trigger )
		{
			return OnTrigger( trigger, ( int[] )null, ( string[] )null );
		}
		
		public bool OnTrigger( Trigger trigger, string args )
		{
			return OnTrigger( trigger, ( int[] )null, new string[] { args } );
		}
		
		public bool OnTrigger( Trigger trigger, int[] argi )
		{
			return OnTrigger( trigger, argi, ( string[] )null );
		}
		
		public bool OnTrigger( Trigger trigger, string[] args )
		{
			return OnTrigger( trigger, ( int[] )null, args );
		}
		
		/// <summary>
		/// Returns whether the state changed, so replaying a motion within the same state returns
		/// false. Action reads only args[0], and Action with null args does nothing.
		/// </summary>
		public bool OnTrigger( Trigger trigger, int[] argi, string[] args )
		{
			State	oldState = m_state;
			switch( trigger )
			{
			case Trigger.Action:
				if( args != null )
				{
					string motion = args[ 0 ];
					// Both hello variants play z_at_hello1 and enter ActionRandom, so later motion
					// ends keep choosing random actions instead of returning to idle.
					if( ( motion == "z_at_hello1" ) || ( motion == "z_at_hello2" ) )
					{
						PlayMotion( "z_at_hello1" );
						m_state = FairyFsm.State.ActionRandom;
					}
					else if( ( motion == "z_at_bye1" ) || ( motion == "z_at_bye2" ) )
					{
						PlayMotion( "z_at_bye1" );
						m_state = FairyFsm.State.Action;
					}
					else if( outerPlayer == false )
					{
						if( IsMotionContains( motion ) )
						{
							PlayMotion( motion );
							m_state = State.Action;
						}
						else
						{
							// For an unknown motion the idle motion starts, but the state is then
							// forced to Action, so the next motion end in UpdateSingle runs
							// SetIdle and the state becomes Idle.
							OnTrigger( Trigger.Idle );
							m_state = State.Action;
						}
					}
					else
					{
						// An outer player already in ActionRandom stays in that state. A talk
						// request or z_at_action9 plays directly, with z_at_action1 as fallback,
						// and anything else picks a random action.
						if( m_state == FairyFsm.State.ActionRandom )
						{
							if( ( motion == "z_at_action9" ) || ( motion == "z_at_kaiwa1" ) || ( motion == "z_at_kaiwa2" ) )
							{
								if( IsMotionContains( motion ) == false )
								{
									motion = "z_at_action1";
								}
								if( _oldPlayMotion != motion )
								{
									if( motion == "z_at_action9" )
									{
										switch( _attachPosition )
										{
										case AttachPosition.Left:
											motion = "z_at_action9_l";
											break;
										case AttachPosition.Right:
											motion = "z_at_action9_r";
											break;
										}
									}
									PlayMotion( motion );
								}
							}
							else
							{
								_UpdateActionRandom();
							}
						}
						else
						{
							if( IsMotionContains( motion ) )
							{
								PlayMotion( motion );
								m_state = State.Action;
							}
							else
							{
								OnTrigger( Trigger.Idle );
								m_state = State.Action;
							}
						}
					}
				}
				break;
			case Trigger.Idle:
				if( m_state != FairyFsm.State.Idle )
				{
					SetIdle();
				}
				break;
			}
			return	oldState != m_state;
		}
		/// <summary>
		/// Passes three equally weighted actions and the last played motion to
		/// OuterPlayerFsm.GetMotionInfo, and falls back to z_at_action1 when the character lacks
		/// the chosen motion.
		/// </summary>
		private void _UpdateActionRandom()
		{
			OuterPlayerFsm.MotionInfo[]	motionInfoArray =
			{
				new OuterPlayerFsm.MotionInfo( "z_at_action1", 1 ),
				new OuterPlayerFsm.MotionInfo( "z_at_action2", 1 ),
				new OuterPlayerFsm.MotionInfo( "z_at_action3", 1 ),
			};
			OuterPlayerFsm.MotionInfo motionInfo = OuterPlayerFsm.GetMotionInfo( motionInfoArray, _oldPlayMotion );
			string	motion = motionInfo.motionName;
			if( IsMotionContains( motion ) == false )
			{
				motion = "z_at_action1";
			}
			PlayMotion( motion );
		}
		private void UpdateSingle()
		{
			if( ( m_character != null ) && m_character.IsMotionPlayEnd() )
			{
				switch( m_state )
				{
				case State.ActionRandom:
					_UpdateActionRandom();
					break;
				default:
					SetIdle();
					break;
				}
			}
		}

		private void SetIdle()
		{
			string	motion = "z_idle1";

			PlayMotion( motion );
			m_state = State.Idle;
		}


		public void ResetOldPlayMotion()
		{
			_oldPlayMotion = string.Empty;
		}

		/// <summary>
		/// A name equal to the last played one is ignored. Without a character nothing plays and
		/// _oldPlayMotion keeps its old value, so the same name is tried again on the next call.
		/// </summary>
		private void PlayMotion( string name )
		{
			if( _oldPlayMotion != name )
			{
				if( m_character )
				{
					_loopCount = 0;
					m_character.PlayMotion( name );
					_oldPlayMotion = name;
				}
			}
		}
	}
}
