/*
 * Chooses a character's animation with a state machine. OnTrigger applies a request only if the
 * current state allows it, and Update, called each frame, moves timed states on when the current
 * motion finishes. State changes play a motion on the Character through PlayMotion, which returns
 * false when there is no character. Loop counts read from the Character let stop and smooth
 * transitions wait for a further loop instead of the motion's end.
 */
namespace Ixrelin {
	/**
	 * TalkActor が再生するアニメーションを状態遷移によって切り替える
	 */
	public class TalkActorFsm {

		public enum Trigger
		{
			Idle,	//アイドルへ移行
			WalkStart,	//歩き
			Walk,	//歩き
			WalkStop,	//止まる歩き
			WalkSlowStart,	//歩き
			WalkSlow,	//ゆっくり歩き
			WalkSlowStop,	//止まるゆっくり歩き
			Run,	//走る				
			MoveStop,	//移動終了:歩く・走る → 終了
			Jump,	//飛ぶ
			Land,	//着地
			Action,		//アクション再生
			Action_ToIdle,	//アクション再生してアイドルへ移行
			Action_Loop,	//アクション再生をループ
			Action_Smooth,	//現在のアニメーションが終了したら次を再生
			TurnLeft,
			TurnRight,
			WarnStart,
			WarnEnd,
		}

		public enum State
		{
			None,
			Idle,	//待機
			Walk,	//歩き
			Walk_In,
			Walk_Out,
			WalkSlow,
			WalkSlow_In,
			WalkSlow_Out,
			Run,	//走 り
			Jump,
			Action,	//動作再生(アイドルで終了しない)
			Action_ToIdle,	//動作再生(アイドルで終了する)
			Action_Loop,	//動作再生(ループ指定)
			Action_Smooth,	//現在のアニメーションが終了したら次を再生
			Turn,
			Warn,
			Warn_In,
			Warn_Out,
		}

		Character m_character;
		bool	m_toStop;
		State m_state;
		/// <summary>
		/// -1 means no loop count is being waited on.
		/// </summary>
		int		m_loopCount = -1;		// スムーズ再生に使う
		string	m_actionName = string.Empty; // スムーズ再生/ループ再生に使う

		public TalkActorFsm( Character character ) {
			m_character = character;
		}

		public State state {
			get { return m_state; }
			set { m_state = value; }
		}

		/// <summary>
		/// False when there is no character; otherwise asks the Character whether motion 0 has
		/// finished.
		/// </summary>
		public bool IsPlayEnd()
		{
			bool isPlayEnd = false;
			if( m_character != null) {
				if(m_character.IsMotionPlayEnd( 0 ))
				{
					isPlayEnd = true;
				}
			}
			return isPlayEnd;
		}

		public void Update()
		{
			switch( m_state ) {
			case State.Idle:
				// Replays the idle motion each time it ends, so idle keeps looping.
				if( m_character != null && IsPlayEnd()){
					SetIdle();
				}
				break;
			case State.Walk:
			case State.WalkSlow:
			case State.Run:
			case State.Jump: {
				break;
			}
			case State.Walk_In: {
				// The starting motion hands over to the looped walk once it ends.
				if(IsPlayEnd())
				{
					PlayMotion("z_walk1");
					m_state = State.Walk;
				}
				break;
			}
			case State.WalkSlow_In: {
				if(IsPlayEnd())
				{
					PlayMotion("z_walk2");
					m_state = State.WalkSlow;
				}
				break;
			}
			case State.Walk_Out:
			case State.WalkSlow_Out:
				// スムーズ再生指定時は任意の再生回数分再生
				if( m_loopCount >= 0 ) {
					// Ends once the Character's loop count passes the value stored at the stop
					// trigger, i.e. after one more loop.
					if( m_character.GetLoopCount() > m_loopCount ) {
						SetIdle();
						m_loopCount = -1;
					}
				}
				// そうでないときはモーションの再生時間が終わったら再生終了
				else {
					if( IsPlayEnd() == true ) {
						SetIdle();
					}
				}
				break;
			case State.Action_ToIdle:
				if( m_character != null && IsPlayEnd()){
					SetIdle();
				}
				break;
			case State.Action_Loop: {
				// Replays the stored action every time it ends.
				if(IsPlayEnd()){
					PlayMotion( m_actionName );
				}
				break;
			}
			case State.Action_Smooth:{ 
				// With a stored count, it waits for one more loop before starting the stored
				// action; without one, it starts at once. Either way it continues as Action_Loop.
				if( m_loopCount >= 0 ) {
					if( m_character.GetLoopCount() > m_loopCount ) {
						PlayMotion( m_actionName );
						m_state = State.Action_Loop;
						m_loopCount = -1;
					}	
				}
				else {
					PlayMotion( m_actionName );
					m_state = State.Action_Loop;
				}
				break;
			}
			case State.Warn_In: {
				if(IsPlayEnd())
				{
					PlayMotion("z_keikai1");
					m_state = State.Warn;
				}
				break;
			}
			case State.Warn: {
				if(IsPlayEnd())
				{
					PlayMotion("z_keikai1");
				}
				break;
			}
			case State.Warn_Out: {
				if(IsPlayEnd())
				{
					SetIdle();
				}
				break;
			}
			case State.Action: break;
			// None and Turn land here and return to Idle when the motion ends.
			default:
				UpdateSingle();
				break;
			}
		}

		public bool OnTrigger( Trigger trigger )
		{
			return OnTrigger( trigger, (int[])null, (string[])null );
		}

		public bool OnTrigger( Trigger trigger, string args )
		{
			return OnTrigger( trigger, (int[])null, new string[]{ args } );
		}

		public bool OnTrigger( Trigger trigger, int[] argi )
		{
			return OnTrigger( trigger, argi, (string[])null );
		}

		public bool OnTrigger( Trigger trigger, string[] args )
		{
			return OnTrigger( trigger, (int[])null, args );
		}

		/// <summary>
		/// Returns whether m_state differs from before the call. Most triggers do nothing unless
		/// the current state is on their list. For the Action triggers only args[0] is read, and
		/// only when args is not null.
		/// </summary>
		public bool OnTrigger( Trigger trigger, int[] argi, string[] args )
		{
			State memo = m_state;
			switch( trigger )
			{
			case Trigger.Action: {
				if( m_state == State.Idle ||
					m_state == State.Walk ||
					m_state == State.WalkSlow ||
					m_state == State.Run ||
					m_state == State.Action ||
					m_state == State.Action_Loop ||
					m_state == State.Action_Smooth) {
					if( args != null ) {
						// The state changes only if the motion actually started.
						if( PlayMotion( args[0] ) ) {
							m_state = State.Action;
						}
					}
				}
				break;
			}
			case Trigger.Action_ToIdle: {
				if( m_state == State.Idle ||
						 m_state == State.Walk ||
						 m_state == State.WalkSlow ||
						 m_state == State.Run ||
						 m_state == State.Action ||
						 m_state == State.Action_Loop ||
						 m_state == State.Action_Smooth) {
					if( args != null ) {
						if( PlayMotion( args[0] ) ) {
							m_state = State.Action_ToIdle;
						}
					}
				}
				break;
			}
			case Trigger.Action_Loop: {
				if( m_state == State.Idle ||
						 m_state == State.Walk ||
						 m_state == State.WalkSlow ||
						 m_state == State.Run ||
						 m_state == State.Action ||
						 m_state == State.Action_Loop ||
						 m_state == State.Action_Smooth) {
					if( args != null ) {
						m_actionName = args[0];
						if( PlayMotion( m_actionName ) ) {
							m_state = State.Action_Loop;
						}
					}
				}
				break;
			}
			case Trigger.Action_Smooth: {
				if( m_state == State.Idle ||
						 m_state == State.Walk ||
						 m_state == State.WalkSlow ||
						 m_state == State.Run ||
						 m_state == State.Action ||
						 m_state == State.Action_Loop ||
						 m_state == State.Action_Smooth) {
					if( args != null ) {
						m_actionName = args[0];
						// Nothing plays yet; Update starts the action after the current motion
						// completes another loop.
						m_loopCount = m_character.GetLoopCount();
						m_state = State.Action_Smooth;
					}
				}
				break;
			}

			case Trigger.Idle: {
				if( m_state != State.Idle ) {
					SetIdle();
				}
				break;
			}
			case Trigger.WalkStart:{
				if( m_state == State.Idle ) {
					PlayMotion("z_walk1_in");
					m_state = State.Walk_In;
				}
				break;
			}
			case Trigger.Walk:{
				if( m_state == State.Idle ) {
					PlayMotion("z_walk1");
					m_state = State.Walk;
				}
				break;
			}
			case Trigger.WalkStop:{
				if( m_state == State.Walk ) {
					// Without an out motion the walk keeps looping, and Update ends it after the
					// next loop.
					if(this.m_character.IsMotionContains("z_walk1_out")) {
						PlayMotion("z_walk1_out");
						m_state = State.Walk_Out;
					}
					else {
						this.m_loopCount = m_character.GetLoopCount();
						m_state = State.Walk_Out;
					}
				}
				break;
			}
			case Trigger.WalkSlowStart:{
				if( m_state == State.Idle ) {
					PlayMotion("z_walk2_in");
					m_state = State.WalkSlow_In;
				}
				break;
			}
			case Trigger.WalkSlow:{
				if( m_state == State.Idle ) {
					PlayMotion("z_walk2");
					m_state = State.WalkSlow;
				}
				break;
			}
			case Trigger.WalkSlowStop:{
				if( m_state == State.WalkSlow ) {
					if(this.m_character.IsMotionContains("z_walk2_out")) {
						PlayMotion("z_walk2_out");
						m_state = State.WalkSlow_Out;
					}
					else {
						this.m_loopCount = m_character.GetLoopCount();
						m_state = State.WalkSlow_Out;
					}
				}
				break;
			}
			case Trigger.Run:{
				if( m_state == State.Idle || m_state == State.Walk || m_state == State.WalkSlow ) {
					SetRun();
				}
				break;
			}
			case Trigger.MoveStop:{
				if( m_state == State.Walk || m_state == State.WalkSlow || m_state == State.Run ) {
					SetIdle();
				}
				break;
			}
			case Trigger.Jump:{
				if( m_state == State.Idle || m_state == State.Walk || m_state == State.WalkSlow || m_state == State.Run ) {
					PlayMotion( "z_jump1_1" );
					m_state = State.Jump;
				}
				break;
			}
			case Trigger.Land:{
				if( m_state == State.Jump ) {
					SetIdle();
				}
				break;
			}
			case Trigger.TurnLeft:{
				if( m_state == State.Idle ) {
					PlayMotion("z_turn2_l");
					m_state = State.Turn;
				}
				break;
			}
			case Trigger.TurnRight:{
				if( m_state == State.Idle ) {
					PlayMotion("z_turn2_r");
					m_state = State.Turn;
				}
				break;
			}
			case Trigger.WarnStart:{
				if( m_state == State.Idle ) {
					PlayMotion("z_keikai1_in");
					m_state = State.Warn_In;
				}
				break;
			}
			case Trigger.WarnEnd:{
				if( m_state == State.Warn ) {
					PlayMotion("z_keikai1_out");
					m_state = State.Warn_Out;
				}
				else {
					SetIdle();
				}
				break;
			}
			}
			return memo != m_state;
		}

		/**
		 * モーション指定で状態遷移する場合、モーション再生時間で状態遷移を行う
		 */
		void UpdateSingle()
		{
			if( m_character != null ) {
				if(m_character.IsMotionPlayEnd( 0 ))
				{
					State memo = m_state;
					SetIdle();
				}
			}

		}

		void SetIdle()
		{
			string animName = "z_idle1";
			PlayMotion( animName );
			m_state = State.Idle;
		}

		void SetRun()
		{
			PlayMotion("z_run1");
			m_state = State.Run;
		}

		/// <summary>
		/// Returns the Character's result, which the Action triggers use to decide whether to
		/// change state.
		/// </summary>
		bool PlayMotion( string name, int startFrame = 0 )
		{
			if( m_character ) {
				Ixrelin.Motion.MotionController.PlayArg arg = new Ixrelin.Motion.MotionController.PlayArg();
				arg.name = name;
				arg.startFrame = startFrame;
				return m_character.PlayMotion( arg );
			}
			return false;
		}
	}
}
