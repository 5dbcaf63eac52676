/*
 * Drives a field character's motions as a state machine. OnTrigger acts only from the states each
 * trigger allows, and Update runs every frame. Once the current motion ends or loops, Update
 * chains multi-part motions (walk start, telepo, treasure opening, motion sequences) or returns
 * the character to idle, and it stores the loop count that IsPlayEnd compares against. Every
 * motion played is also forwarded by name to the fairy actor named at construction. While idle, a
 * second idle motion is swapped in after a randomized wait.
 */
using UnityEngine;
using Ixrelin.Common;
using Ixrelin.Motion;
using Ixrelin.DataSheet;
using Ixrelin.App;

namespace Ixrelin
{
	public class FieldActorFsm
	{
		public enum State
		{
			None,
			Idle = 1,
			WalkStart,
			Walk,
			Run,
			Action,
			BattleResult,
			BattleResultEnd,
			Reward,
			
			Hello,		// 話しかけられた時の挨拶用
			Relax,		// 書類を見る系のモーションで
			RelaxEnd,	// 書類を見る系のモーションが終わったので書類をしまう
			Caution,	// 警告という意味での埃を払うのでは無い系
			CautionEnd,	// 警告という前の

			Telepo,
			TelepoIdle,
			TelepoEndToIdle,
			TelepoEndToExec,

			TresureOpenIdle2Sit,
			TresureOpenSit2Open,
			TresureOpenIdle,
			
			IgnoreBattleIn,
			IgnoreBattleOut,
			Sequence,
		}

		public enum Trigger
		{
			Idle,
			Walk,
			Run,
			MoveStop,
			Action,
			BattleResult,
			BattleResultEnd,
			Reward,

			Hello,		// 話しかけられた時の挨拶用
			Relax,		// 書類を見る系のモーションで
			RelaxEnd,	// 書類を見る系のモーションが終わったので書類をしまう
			Caution,	// 警告という意味での埃を払うのでは無い系
			CautionEnd,	// 警告という前の

			Telepo,
			TelepoEndToIdle,
			TelepoEndToExec,

			TresureOpen,
			TresureOpenEnd,

			IgnoreBattle,
			Sequence,
		}
		
		public FieldActorFsm( Character character, string fairyName )
		{
			m_character = character;
			_fairyName = fairyName;
			// Only motion sequences use the facial controller. GetComponent yields null when the
			// object has none.
			_facialController = ((Component)m_character).gameObject.GetComponent<FacialController>();
		}

		// アイドルモーションをどのくらい休んで再生すればいいか
		private static PreciseTime	GetIdleTimer()
		{
			// 乱数で抽出
			float	timer = Field.Api.GetResidentFloat( "VariationIdleLookTimeBase", 12.0f ) + Field.Api.GetResidentFloat( "VariationIdleLookTimeRand", 15.0f ) * Common.Random.GetInstance().GetSingleFloat();
			// Seconds of idle before the alternate idle plays: the base plus the random spread
			// times a random factor. With the defaults and a factor of 0.5 this is 12 + 15 × 0.5 =
			// 19.5 s. Resident values can replace both defaults.
			return new PreciseTime( timer );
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

		/// <summary>
		/// _loopCount holds the loop count Update saw on the previous frame, so a difference means
		/// a looping motion wrapped since then.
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

		public bool IsMotionContains( string motion )
		{
			return m_character.IsMotionContains( motion );
		}

		public void Update()
		{
			switch( m_state )
			{
			case State.Idle:
				// The countdown uses the battle delta time and runs while the idle motion plays,
				// but it is checked only when that motion ends or loops.
				_timer -= new PreciseTime( App.Api.GetDeltaTimeForBattle());
				if( ( ( m_character != null ) && IsPlayEnd() ) )
				{
					// If the wait has expired, z_idle2 plays once and the wait restarts.
					// Otherwise, including right after z_idle2 ends, SetIdle restarts z_idle1;
					// PlayMotion here does not skip a repeated name.
					if( _timer.Get() < 0 )
					{
						_timer = GetIdleTimer();
						PlayMotion( "z_idle2" );
					}
					else
					{
						SetIdle();
					}
				}
				break;
			case State.Walk:
			// Walk and Run skip UpdateSingle, so their looping motions continue until MoveStop or
			// another trigger arrives.
			case State.Run:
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
			return	OnTrigger( trigger, null, null );
		}

		public bool OnTrigger( Trigger trigger, string args )
		{
			return	OnTrigger( trigger, null, new string[] { args } );
		}

		public bool OnTrigger( Trigger trigger, int[] argi )
		{
			return	OnTrigger( trigger, argi, null );
		}

		public bool OnTrigger( Trigger trigger, string[] args )
		{
			return	OnTrigger( trigger, null, args );
		}

		/// <summary>
		/// Returns whether the state changed, so a motion replayed within the same state returns
		/// false. Hello and Sequence read argi[0], and Action reads args[0].
		/// </summary>
		public bool OnTrigger( Trigger trigger, int[] argi, string[] args )
		{
			State	oldState = m_state;
			switch( trigger )
			{
			case Trigger.Action:
				if
				(
					( m_state == State.Idle ) ||
					( m_state == State.Walk ) ||
					( m_state == State.WalkStart ) ||
					( m_state == State.Run ) ||
					( m_state == State.Action )
				)
				{
					if( ( args != null ) && IsMotionContains( args[ 0 ] ) )
					{
						PlayMotion( args[ 0 ] );
						m_state = State.Action;
					}
				}
				break;
			case Trigger.Idle:
				if( m_state == State.Relax )
				{
					OnTrigger( Trigger.RelaxEnd );
				}
				// The listed states either return to idle by themselves when their motion ends or
				// are held until a matching trigger ends them. Any other state, such as Caution,
				// Sequence, Reward or BattleResult, is cut off at once with a fresh idle wait.
				if
				(
					( m_state != State.Idle ) &&
					( m_state != State.Hello ) &&
					( m_state != State.RelaxEnd ) &&
					( m_state != State.Action ) &&
					( m_state != State.Telepo ) && ( m_state != State.TelepoIdle ) && ( m_state != State.TelepoEndToIdle ) && ( m_state != State.TelepoEndToExec ) &&
					( m_state != State.TresureOpenIdle2Sit ) && ( m_state != State.TresureOpenSit2Open ) && ( m_state != State.TresureOpenIdle ) &&
					( m_state != State.IgnoreBattleIn ) && ( m_state != State.IgnoreBattleOut )
				)
				{
					_timer = GetIdleTimer();
					SetIdle();
				}
				break;
			case Trigger.Walk:
				if
				(
					( m_state == State.Idle ) ||
					( m_state == State.Hello ) ||
					( m_state == State.Relax ) ||
					( m_state == State.RelaxEnd )
				)
				{
					// z_walk1_in plays first. UpdateSingle switches to z_walk1 and the Walk state
					// when it ends.
					PlayMotion( "z_walk1_in" );
					m_state = State.WalkStart;
				}
				break;
			case Trigger.Run:
				if
				(
					( m_state == State.Idle ) ||
					( m_state == State.Walk ) ||
					( m_state == State.WalkStart ) ||
					( m_state == State.Hello ) ||
					( m_state == State.Relax ) ||
					( m_state == State.RelaxEnd )
				)
				{
					SetRun();
				}
				break;
			case Trigger.MoveStop:
				if
				(
					( m_state == State.Walk ) ||
					( m_state == State.WalkStart ) ||
					( m_state == State.Run )
				)
				{
					SetIdle();
				}
				break;
			case Trigger.BattleResult:
				if( ! string.IsNullOrEmpty( _fairyName ) )
				{
					App.AppActor	fairyActor = App.Api.FindAppActor( _fairyName );
					if( fairyActor != null )
					{
						Ixrelin.Field.FairyActor		fa = ( Ixrelin.Field.FairyActor )( ( fairyActor.actors[ 0 ] as Ixrelin.Field.FairyActor ) );
						if( fa != null )
						{
							fa.ResetOldPlayMotion();
						}
					}
				}
				PlayMotion( "b_win1_0" );
				m_state = State.BattleResult;
				break;
			case Trigger.BattleResultEnd:
				PlayMotion( "b_win1_2" );
				m_state = State.BattleResultEnd;
				break;
			case Trigger.Reward:
				PlayMotionNoBlend( "z_win1" );
				m_state = State.Reward;
				break;
			case Trigger.Hello:
				if( m_state == State.Idle )
				{
					// The index is clamped to the last entry, so argi[0] = 5 becomes 1 and plays
					// z_at_hello2. Hello is allowed only from Idle.
					int	no = argi[ 0 ];
					string[]	motionName =
					{
						"z_at_hello1",					
						"z_at_hello2",					
					};
					if( no >= motionName.Length )
					{
						no = motionName.Length - 1;
					}
					PlayMotion( motionName[ no ] );
					m_state = State.Hello;
				}
				break;
			case Trigger.Relax:
				if
				(
					( m_state == State.Idle ) ||
					( m_state == State.Hello )
				)
				{
					PlayMotion( "z_at_udekumu1_in" );
					m_state = State.Relax;
				}
				break;
			case Trigger.RelaxEnd:
				if( m_state == State.Relax )
				{
					PlayMotion( "z_at_udekumu1_out" );
					m_state = State.RelaxEnd;
				}
				break;
			case Trigger.Caution:
				PlayMotion( "z_keikai1_in" );
				m_state = State.Caution;
				break;
			case Trigger.CautionEnd:
				PlayMotion( "z_keikai1_out" );
				m_state = State.CautionEnd;
				break;
			case Trigger.Telepo:
				PlayMotion( "z_telepo1_in" );
				m_state = State.Telepo;
				break;
			case Trigger.TelepoEndToIdle:
				PlayMotion( "z_telepo1_out" );
				m_state = State.TelepoEndToIdle;
				break;
			case Trigger.TelepoEndToExec:
				PlayMotion( "z_telepo1_out2" );
				m_state = State.TelepoEndToExec;
				break;
			case Trigger.TresureOpen:
				PlayMotion( "z_open1_0" );
				m_state = State.TresureOpenIdle2Sit;
				break;
			case Trigger.TresureOpenEnd:
				PlayMotionNoBlend( "z_idle1" );
				m_state = State.Idle;
				break;
			case Trigger.IgnoreBattle:
				PlayMotionNoBlend( "z_telepo1_in" );
				m_state = State.IgnoreBattleIn;
				break;

			case Trigger.Sequence:
				if( m_state != State.Sequence )
				{
					// Ignored while a sequence is already running. argi[0] is converted to a
					// sequence id, and PlayMotionSequence, which also receives the facial
					// controller and the character, returns the first step's motion name.
					_motionSequenceId = MotionSequenceFsm.GetMotionSequenceId( argi[ 0 ] );
					_motionSequenceIndex = 0;
					string	motionName =( MotionSequenceFsm.PlayMotionSequence( _motionSequenceId, _motionSequenceIndex, _facialController, m_character ) );
					PlayMotion( motionName );
					m_state = State.Sequence;
				}
				break;
			}
			return	oldState != m_state;
		}
		
		private	void	UpdateSingle()
		{
			// Each case runs only after the current motion has finished or looped. The default
			// case sends one-shot states such as Hello, Action, RelaxEnd, CautionEnd, Reward,
			// BattleResultEnd, the telepo ends and IgnoreBattleOut back to idle.
			if( ( m_character != null ) && IsPlayEnd() )
			{
				switch( m_state )
				{
				case State.BattleResult:
					// The state stays BattleResult, so b_win1_1 replays each time it ends until
					// BattleResultEnd arrives.
					PlayMotion( "b_win1_1" );
					break;
				case State.Relax:
					PlayMotion( "z_at_udekumu1" );
					break;
				case State.WalkStart:
					PlayMotion( "z_walk1" );
					m_state = State.Walk;
					break;
				case State.Caution:
					PlayMotion( "z_keikai1" );
					break;
				case State.Telepo:
					PlayMotion( "z_telepo1" );
					m_state = State.TelepoIdle;
					break;
				case State.TelepoIdle:
					// 何もしない無限ループさせたいので
					break;
				case State.TresureOpenIdle2Sit:
					PlayMotion( "z_open1_1" );
					m_state = State.TresureOpenSit2Open;
					break;
				case State.TresureOpenSit2Open:
					PlayMotion( "z_open1_2" );
					m_state = State.TresureOpenIdle;
					break;
				case State.TresureOpenIdle:
					// 何もしない無限ループさせたいので
					break;

				case State.IgnoreBattleIn:
					PlayMotion( "z_telepo1_out" );
					m_state = State.IgnoreBattleOut;
					break;

				case State.Sequence:
					{
						// Advances to the next step. An empty motion name at that index ends the
						// record, and GetNumberC gives the number of the sequence to chain into,
						// starting again at step 0. Only a trigger ends the sequence.
						++_motionSequenceIndex;
						RecordSheet17.SheetRecord	motionSequence = RecordSheet17.Find(_motionSequenceId);
						if( string.IsNullOrEmpty(motionSequence.motionName(_motionSequenceIndex)) )
						{
							// 次のシーケンスへ
							_motionSequenceId = MotionSequenceFsm.GetMotionSequenceId(motionSequence.GetNumberC());
							_motionSequenceIndex = 0;
						}
						string	motionName =( MotionSequenceFsm.PlayMotionSequence( _motionSequenceId, _motionSequenceIndex, _facialController, m_character ) );
						PlayMotion( motionName );
					}
					break;

				default:
					SetIdle();
					break;
				}
			}
		}
		
		private	void	SetIdle()
		{
			string	motion = "z_idle1";
			PlayMotion( motion );
			m_state = State.Idle;
		}
		private	void	SetRun()
		{
			string	motion = "z_run1";
			PlayMotion( motion );

			m_state = State.Run;
		}


		/// <summary>
		/// Finds the app actor by the fairy's name and forwards the motion to its first actor when
		/// that is a FairyActor. An empty name or a missing actor does nothing.
		/// </summary>
		public static void	PlayMotionFairy( string fairyName, string motionName )
		{
			if( ! string.IsNullOrEmpty( fairyName ) )
			{
				App.AppActor	fairyActor = App.Api.FindAppActor( fairyName );
				if( fairyActor != null )
				{
					Ixrelin.Field.FairyActor		fa = ( Ixrelin.Field.FairyActor )( ( fairyActor.actors[ 0 ] as Ixrelin.Field.FairyActor ) );
					if( fa != null )
					{
						fa.OnPlayMotion( motionName );
					}

				}
			}
		}
		/// <summary>
		/// Unlike the fairy's version there is no repeated-name check, so every call restarts the
		/// motion. Without a character, nothing is sent to the fairy either.
		/// </summary>
		private void	PlayMotion( string name )
		{
			if( m_character )
			{
				_loopCount = 0;
				m_character.PlayMotion( name );
				PlayMotionFairy( _fairyName, name );
			}
		}
		private void	PlayMotionNoBlend( string name )
		{
			if( m_character )
			{
				_loopCount = 0;
				m_character.PlayMotionNoBlend( name );
				PlayMotionFairy( _fairyName, name );
			}
		}
		
#region member variable

		private Character			m_character = null;
		private State				m_state = State.None;
		private PreciseTime 		_timer;
		private string				_fairyName = string.Empty;
		private int					_loopCount = 0;

		private string				_motionSequenceId = string.Empty;
		private int					_motionSequenceIndex = 0;
		private FacialController	_facialController = null;

#endregion // member variable
	}
}
