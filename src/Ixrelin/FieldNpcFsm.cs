/*
 * A small motion state machine for one field NPC: OnTrigger requests a transition and plays the
 * entry motion, while Update, called each frame, checks whether the current motion has finished
 * and chains to the next one. Idle, walk, run and greet-idle motion names get the variation suffix
 * given to the constructor; jump, action, action-loop and walking-greeting names are played as
 * given. The state can also be set from outside through the public property.
 */
using System;
using Ixrelin;
using Ixrelin.Field;

namespace Ixrelin {
  public class FieldNpcFsm {
    public enum State {
      None = 0,

      Idle,
      Walk,
      Run,
      Jump,
      Action,

      BattleResult,
      BattleResultEnd,
      Reward,

      GreetIdlePlayWait,
      GreetIdle,
      GreetWalkPlayWait,
      GreetWalk,
      ActionLoop,
    }
    private Character m_character;
    private string _variation;

    private State m_state;
    public State state{
      get{return m_state;}
      set{m_state = value;}
    }

    public enum Trigger {
      Idle,
      Walk,
      Run,
      MoveStop,
      Jump,
      Land,
      Action,

      BattleResult,
      BattleResultEnd,
      Reward,

      GreetIdle,
      GreetWalk,
      ActionLoop,
    }
    public FieldNpcFsm(Character character, string variation){
      m_character = character;
      _variation = variation;
    }

    /// <summary>
    /// True once layer 0 has finished or the motion has looped at least once, so looping motions
    /// also count as done after their first pass; false when there is no character.
    /// </summary>
    public bool IsPlayEnd(){
      bool output = false;
      if (m_character != null){
        if (m_character.IsMotionPlayEnd(0)){
          output = true;
        }
        if (m_character.GetLoopCount() > 0){
          output = true;
        }
      }
      return output;
    }
    public bool IsMotionContains(string name){
      return m_character.IsMotionContains(name);
    }
    /// <summary>
    /// Appends the constructor's suffix before asking the character, matching how SetIdle, SetRun
    /// and the walk and greet-idle triggers build names.
    /// </summary>
    public bool IsMotionVariationContains(string name){
      return m_character.IsMotionContains(name + _variation);
    }
    /// <summary>
    /// Set by the GreetWalk trigger and played once the walk motion finishes.
    /// </summary>
    private String _greetWalkMotionName;
    public void Update(){
      switch (m_state){
        case State.Idle:
          if (m_character != null){
            if (IsPlayEnd()){
              SetIdle();
            }
          }
          break;
        // Waits for the current walk cycle to end, so the greeting starts on a cycle boundary.
        case State.GreetWalkPlayWait:
          if (m_character != null){
            if (IsPlayEnd()){
              PlayMotion(_greetWalkMotionName);
              m_state = State.GreetWalk;
            }
          }
          break;
        // These states last until a trigger moves them; ActionLoop in particular never ends on its
        // own.
        case State.Walk:
        case State.Run:
        case State.Jump:
        case State.ActionLoop:
          break;
        case State.GreetIdle:
          if (m_character != null){
            if (IsPlayEnd()){
              SetIdle();
            }
          }
          break;
        case State.GreetWalk:
          if (m_character != null){
            if (IsPlayEnd()){
              // A greeting whose name contains "kaiwa" repeats while the player is still within
              // the walk greeting radius; any other greeting plays once and the NPC goes back to
              // walking.
              if(_greetWalkMotionName.Contains("kaiwa") && Field.FieldNpcActor.IsNearPlayerGreetWalk(m_character.gameObject.transform.position)){
                PlayMotion(_greetWalkMotionName);
              }else{
                PlayMotion("z_walk1"+_variation);
                m_state = State.Walk;
              }
            }
          }
          break;
        default:
          // The remaining states, including the initial None and Action, fall back to Idle when
          // layer 0 finishes.
          UpdateSingle();
          break;
      }
    }

    /// <summary>
    /// The overloads pass null for missing arrays; the string form wraps its one argument as
    /// args[0].
    /// </summary>
    public bool OnTrigger(Trigger trigger) {
      return OnTrigger(trigger, null, null);
    }
    public bool OnTrigger(Trigger trigger, string args) {
      return OnTrigger(trigger, null, new string[] { args });
    }
    public bool OnTrigger(Trigger trigger, int[] argi) {
      return OnTrigger(trigger, argi, null);
    }
    public bool OnTrigger(Trigger trigger, string[] args) {
      return OnTrigger(trigger, null, args);
    }

    /// <summary>
    /// Returns true only when the state changed, so a trigger re-sent every frame returns false
    /// after its first effect. GreetIdle, GreetWalk and ActionLoop read args[0] and need a string
    /// argument; Action does nothing without args.
    /// </summary>
    public bool OnTrigger(Trigger trigger, int[] argi, string[] args){
      State cs = m_state;
      switch(trigger){
        case Trigger.Action:
          if (m_state == State.Idle ||
              m_state == State.Walk ||
              m_state == State.Run ||
              m_state == State.Action) {
            if(args != null){
              PlayMotion(args[0]);
              m_state = State.Action;
            }
          }
          break;
        // Idle is ignored while idling or greeting, so an actor sending it every frame neither
        // restarts the idle motion nor cuts a greeting short.
        case Trigger.Idle:
          if (m_state != State.Idle &&
              m_state != State.GreetIdlePlayWait &&
              m_state != State.GreetIdle) {
            SetIdle();
          }
          break;
        case Trigger.Walk:
          if (m_state == State.Idle) {
            PlayMotion("z_walk1"+_variation);
            m_state = State.Walk;
          }
          break;
        case Trigger.Run:
          if (m_state == State.Idle ||
              m_state == State.Walk) {
            SetRun();
          }
          break;
        case Trigger.MoveStop:
          if (m_state == State.Walk ||
              m_state == State.Run) {
            SetIdle();
          }
          break;
        case Trigger.Jump:
          if (m_state == State.Idle ||
            m_state == State.Walk ||
            m_state == State.Run) {
            PlayMotion("z_jump1_1");
            m_state = State.Jump;
          }
          break;
        case Trigger.Land:
          if (m_state == State.Jump) {
            SetIdle();
          }
          break;
        case Trigger.GreetIdle:
          if (m_state != State.GreetIdle &&
              m_state != State.GreetIdlePlayWait) {
            PlayMotion(args[0]+_variation);
            m_state = State.GreetIdle;
          }
          break;
        case Trigger.GreetWalk:
          if (m_state != State.GreetWalk &&
              m_state != State.GreetWalkPlayWait) {
            // Starts the walk motion only if the NPC is not already walking, so the wait state
            // measures the end of a walk cycle.
            if(m_state != State.Walk){
              PlayMotion("z_walk1"+_variation);
            }
            _greetWalkMotionName = args[0];
            m_state = State.GreetWalkPlayWait;
          }
          break;
        case Trigger.ActionLoop:
          if (m_state != State.ActionLoop) {
            PlayMotion(args[0]);
            m_state = State.ActionLoop;
          }
          break;
      }
      return cs != m_state;
    }

    private void UpdateSingle(){
      if (m_character != null && m_character.IsMotionPlayEnd(0)){
        SetIdle();
      }
    }

    private void SetIdle(){
      String name = "z_idle1"+_variation;
      PlayMotion(name);
      m_state = State.Idle;
    }
    private void SetRun(){
      String name = "z_run1"+_variation;
      PlayMotion(name);
      m_state = State.Run;
    }
    /// <summary>
    /// Unity's object test skips playback when the character is missing or destroyed.
    /// </summary>
    private void PlayMotion(String name){
      if(m_character){
        m_character.PlayMotion(name);
      }
    }
  }
}
