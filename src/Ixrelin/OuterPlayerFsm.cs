/*
 * Picks and plays motions for a visiting player character, and for its paired fairy, through a
 * small state machine. OnTrigger applies the transitions a caller may request, and each one is
 * allowed only from certain states. Update advances the states that end on their own: a talk loop
 * that alternates weighted random motions and may lapse into a bored sequence, and the goodbye
 * motion that ends in GoodbyEnd. Motion weights come from resident integers whose keys end in the
 * friend suffix, and each draw excludes the motion played last.
 */
using System;
using UnityEngine;
using Ixrelin.Common;

namespace Ixrelin{

public class OuterPlayerFsm
{
	public enum State : int
	{
		None,
		Idle,
		Walk,
		Run,
		Action,
		Talk,
		BoredStart,
		BoredIdle,
		BoredEnd,
		BoredFinish,
		Goodby,
		GoodbyEnd,
	};
	
	public enum Trigger : int
	{
		Idle,
		Walk,
		Run,
		MoveStop,
		Action,
		TalkStart,
		GoodbyStart,
		BoredStart,
	};
	
	public class MotionInfo
	{
		public MotionInfo(string name, int val) {
			motionName = name;
			ratio = val;
		}
		public string motionName;
		public int ratio;
	}

	public OuterPlayerFsm(Character character, string friendString, string fairyName) {
		 m_character= character;
		_friendString = friendString;
		_fairyName = fairyName;
	}
	
	static PreciseTime GetTalkTimer() {
		float timeBase   = Field.Api.GetResidentFloat("OuterPlayerIdleToTalkTimeBase",12.0f);
		float timeRand   = Field.Api.GetResidentFloat("OuterPlayerIdleToTalkTimeRand",15.0f);
		float dist = timeBase + timeRand * Ixrelin.Common.Random.GetInstance().GetSingleFloat();
		return new PreciseTime( dist );
	}
	
	/// <summary>
	/// Weighted draw in which the last motion's ratio is set to zero on the list passed in, so that
	/// motion cannot repeat. For example, ratios 1,1,1 with the second as last become 1,0,1 with
	/// sum 2. A random 1 skips the first (1 &lt; 1 fails, leaving 0), skips the second (0 &lt; 0
	/// fails) and returns the third. An empty list yields null.
	/// </summary>
	public static MotionInfo GetMotionInfo( MotionInfo[] list, string lastMotionName) {
		if(list.Length <= 0) {
			return null;
		}
		int sum = 0;
		foreach(var item in list) {
			if(item.motionName == lastMotionName) {
				item.ratio = 0;
			}
			sum += item.ratio;
		}
		int rand = (int)(Ixrelin.Common.Random.GetInstance().GetUnsignedInteger() % sum);
		
		for( var i=0; i < list.Length; ++i) {
			if( rand < list[i].ratio ) {
				return list[i];
			}
			rand -= list[i].ratio;
		}
		
		return null;
	}

	public State state {
		get => m_state;
		set => m_state = value;
	}



	public bool IsMotionContains(string motion) {
		return m_character.IsMotionContains(motion);
	}

	/// <summary>
	/// A motion counts as ended when layer 0 finishes or when the character's loop count differs
	/// from the one recorded at the end of the last Update, which also catches a looping motion
	/// completing a cycle.
	/// </summary>
	public bool IsPlayEnd()
	{
		bool ret = false;
		if(m_character != null) {
			if( m_character.IsMotionPlayEnd(0) ) {
				ret = true;
			}
			else if(m_character.GetLoopCount() != _loopCount) {
				ret = true;
			}
		}
		return ret;
	}
	
	public void Update()
	{
		//状態別
		switch(m_state)
		{
		case State.Idle:
		case State.Walk:
		case State.Run:
		break;
		case State.Talk:
			if(m_character != null) {
				// The talk timer runs from TalkStart across every talk motion, not per motion.
				_talkTimer += App.Api.GetPreciseTime();
				if( IsPlayEnd()) {
					float sec = Ixrelin.Field.Api.GetResidentFloat("OuterPlayerTalk2BoredTime",10.0f);
					// A resident value of 0.1 or less turns boredom off. With the 10-second
					// default, the first talk motion to end after 10 s starts the bored sequence,
					// and earlier ones chain into another talk motion.
					if(sec > 0.1f && _talkTimer.GetSecond() > sec ) {
						OnTrigger(Trigger.BoredStart);
					}
					else {
						SetTalk();
					}
				}
			}
		break;
		case State.Goodby:
			if(m_character != null) {
				if( IsPlayEnd() ) {
					m_state = State.GoodbyEnd;
				}
			}
			break;
		case State.BoredStart:
			if(m_character != null) {
				if( IsPlayEnd() ) {
					_boredTimer = new PreciseTime(0);
					PlayMotion("z_at_idle1");
					m_state = State.BoredIdle;
				}
			}
			break;
			
		case State.BoredIdle:
			_boredTimer += App.Api.GetPreciseTime();
			// By operator precedence, skipBorde ends boredom at once without waiting for the idle
			// motion; otherwise both the timer and the motion end are needed.
			if(skipBorde || _boredTimer.GetSecond() > Ixrelin.Field.Api.GetResidentFloat("OuterPlayerBored2TalkTime",10.0f) && IsPlayEnd()) {
				PlayMotion("z_at_idle1_out");
				m_state = State.BoredEnd;
			}
			break;
		case State.BoredEnd:
			if(m_character != null) {
				if( IsPlayEnd() ) {
					skipBorde = false;
					// BoredFinish is set before the trigger because TalkStart is refused in the
					// bored states; the trigger then plays a greeting and restarts the talk timer.
					m_state = State.BoredFinish;
					OnTrigger(Trigger.TalkStart);
				}
			}
			break;	
		// None, Action, BoredFinish and GoodbyEnd return to Idle when their motion ends, so
		// GoodbyEnd can last a single Update; OuterPlayerActor reads it right after calling
		// Update.
		default:
			UpdateSingle();
			break;
		}
		
		// Recorded after the state logic so that the next IsPlayEnd can detect a new loop.
		if(m_character != null) {
			_loopCount = m_character.GetLoopCount();
		}
		
	}

	public bool OnTrigger(Trigger trigger)
	{
		return OnTrigger(trigger, null, null);
	}

	public bool OnTrigger(Trigger trigger, string args)
	{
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
	/// Returns whether the state changed; Action needs at least one string argument, which is the
	/// motion name.
	/// </summary>
	public bool OnTrigger(Trigger trigger, int[] argi, string[] args)
	{	
		var beforeState = m_state;
		switch(trigger)
		{
		case Trigger.Action:
			if(m_state == State.Idle || m_state == State.Walk || m_state == State.Run || m_state == State.Action ) {
				if(args != null) {
					PlayMotion(args[0]);
					m_state = State.Action;
				}
			}
			break;
			
		case Trigger.Idle:
			if(m_state != State.Idle ) {
				SetIdle();
			}
			break;
			
		case Trigger.Walk:
			if(m_state == State.Idle || m_state == State.Talk ) {
				PlayMotion("z_walk1");
				m_state = State.Walk;
			}
			break;
			
		case Trigger.Run:
			if(m_state == State.Idle || m_state == State.Walk ) {
				SetRun();
			}
			break;
			
		case Trigger.MoveStop:
			if(m_state == State.Walk || m_state == State.Run ) {
				SetIdle();
			}
			break;

		case Trigger.TalkStart:
			// Ignored while already talking or bored, so a caller can repeat it freely.
			if( m_state != State.Talk && m_state != State.BoredStart && m_state != State.BoredIdle && m_state != State.BoredEnd ) {
				_talkTimer = new PreciseTime(0);
				SetHello();
			}
			break;

		case Trigger.GoodbyStart:
			// Goodbye is accepted only from talk or bored states, so an actor that is still
			// walking ignores it.
			if( m_state == State.Talk || m_state == State.BoredStart || m_state == State.BoredIdle || m_state == State.BoredEnd ) {
				SetGoodby();
			}
			break;

		case Trigger.BoredStart:
			if( m_state == State.Talk ) {
				SetBored();
			}
			break;
		}
		return ( beforeState != m_state );
	}
			
	void UpdateSingle()
	{
		if(m_character != null && m_character.IsMotionPlayEnd(0) )
		{
			SetIdle();
		}
	}
	
	void SetIdle() {
		string motionName = "z_idle1";
		PlayMotion(motionName);
		m_state = State.Idle;
	}

	void SetRun() {
		PlayMotion("z_run1");
		m_state = State.Run;

	}

	void SetTalk() {
		MotionInfo[] list = {
			new MotionInfo("z_at_action1", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_action1"+ _friendString , 1 ) ),
			new MotionInfo("z_at_action2", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_action2"+ _friendString , 1 ) ),
			new MotionInfo("z_at_action3", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_action3"+ _friendString , 1 ) ),
			new MotionInfo("z_at_action4", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_action4"+ _friendString , 1 ) ),
			new MotionInfo("z_at_action5", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_action5"+ _friendString , 1 ) ),
			new MotionInfo("z_at_action6", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_action6"+ _friendString , 1 ) ),
			new MotionInfo("z_at_action7", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_action7"+ _friendString , 1 ) ),
			new MotionInfo("z_at_action8", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_action8"+ _friendString , 1 ) ),
			new MotionInfo("z_at_action9", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_action9"+ _friendString , 1 ) ),
			new MotionInfo("z_at_kaiwa1", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_kaiwa1"+ _friendString , 1 ) ),
			new MotionInfo("z_at_kaiwa2", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_kaiwa2"+ _friendString , 1 ) ),
		};
		MotionInfo info = GetMotionInfo(list, _lastMotion);
		PlayMotion( info.motionName );
		m_state = State.Talk;
	}
	
	void SetHello() {
		MotionInfo[] list = {
			new MotionInfo("z_at_hello1", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_hello1"+ _friendString , 1 ) ),
			new MotionInfo("z_at_hello2", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_hello2"+ _friendString , 1 ) ),
		};
		MotionInfo info = GetMotionInfo(list, _lastMotion);
		PlayMotion( info.motionName );
		m_state = State.Talk;
	}
	
	void SetGoodby() {
		MotionInfo[] list = {
			new MotionInfo("z_at_bye1", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_bye1"+ _friendString , 1 ) ),
			new MotionInfo("z_at_bye2", Field.Api.GetResidentInteger("OuterPlayerMotion_z_at_bye2"+ _friendString , 1 ) ),
		};
		MotionInfo info = GetMotionInfo(list, _lastMotion);
		PlayMotion( info.motionName );
		m_state = State.Goodby;
	}
	
	void SetBored() {
		PlayMotion("z_at_idle1_in");
		m_state = State.BoredStart;
	}
	
	
	void PlayMotion(string name)
	{
		// Unity's object check skips a missing character. Resetting the loop count feeds
		// IsPlayEnd, and recording the motion feeds the next weighted draw.
		if(m_character) {
			_loopCount = 0;
			m_character.PlayMotion(name);
			FieldActorFsm.PlayMotionFairy(_fairyName, name);
			_lastMotion = name;
		}
	}
	
	private State m_state;
	private Character m_character;
	private PreciseTime _timer;
	private PreciseTime _talkTimer;
	
	private string _friendString = "_01";
	private string _fairyName = string.Empty;
	private PreciseTime _boredTimer;
	private string _lastMotion = string.Empty;
	/// <summary>
	/// Set by OuterPlayerActor when the GUI opens, and cleared once the bored sequence ends.
	/// </summary>
	public bool skipBorde;
	
	int _loopCount = 0;
}
}
