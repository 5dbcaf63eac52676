/*
 * Drives one field NPC from a configuration string packed into its name. The constructor splits
 * that string into a motion mode, greet and outside flags, a talk variation and a motion suffix,
 * and for walkers it resolves a start and end route marker. Each frame, Update first advances the
 * FieldNpcFsm it owns, then sends it triggers for the chosen mode. Outside idlers and talkers get
 * a looping action, other idlers get a one-shot greeting or plain idle, and walkers get a walk or
 * run along the route with a possible walking greeting. Resume toggles the animator, controller
 * and character together depending on whether the character is bound.
 */
using UnityEngine;
using System;
using Ixrelin.App;
using UnitRecord = Ixrelin.DataSheet.UnitSheet2.UnitRecord;

namespace Ixrelin.Field {
  public class FieldNpcActor : IDisposable, IBaseActor {
    private string name;
    private GameObject instance;
    private Character chara;
    private CharacterController charaController;

    private FieldNpcFsm fsm;

    /// <summary>
    /// Ground hit from the last downward raycast in walk or run mode; it is only read back through
    /// Hit.
    /// </summary>
    private RaycastHit _hit;
    private Vector3 _start;
    private Vector3 _end;
    private bool _greet = false;
    private bool reverse = false;
    private bool _outside = false;
    /// <summary>
    /// Latches true after the first greeting or the first outside idle pick, so each of those
    /// happens at most once per actor.
    /// </summary>
    private bool _playMotion = false;
    /// <summary>
    /// Suffix appended to the outside talk loop motion name; it stays empty for idlers and walkers.
    /// </summary>
    private String _talkVariation = string.Empty;
    private motionType _motionType = motionType.Idle;
    private enum motionType{
      Walk = 0,
      Run,
      Idle,
      Listner,
      Speaker,
    }

    /// <summary>
    /// Defaults only; the constructor replaces both with values from the unit sheet record for the
    /// character's spec.
    /// </summary>
    float _walkSpeed = 1.5f;
    float _runSpeed = 7.5f;
    public FieldNpcActor(string name_, GameObject instance_){
      name = name_;
      instance = instance_;
      chara = instance_.GetComponent<Character>();
      charaController = instance_.GetComponent<CharacterController>();

      UnitRecord spec = Ixrelin.DataSheet.UnitSheet2.Find(Chara.spec);
      _walkSpeed = spec.GetValue05();
      _runSpeed = spec.GetValue14();

      // Slash form, which needs at least seven parts. For example "a/3/run/rev/Greet/-/_b" gives
      // route 3, run mode, reversed direction, greeting on, not outside, and the motion suffix
      // "_b" passed to the FSM.
      if (name.Contains("/")){
        // <action>/<route>/<run|walk>/<rev>/<Greet>/<Outside>/<variation>
        string[] p = name_.Split('/');
        fsm = new FieldNpcFsm(chara, p[6]);

        if (p[4] == "Greet"){
          _greet = true;
        }
        if (p[5] == "Outside"){
          _outside = true;
        }

        // Only walkers can greet, and they keep the flag only if "z_wk_hello1" plus the suffix
        // exists on the character. Run mode leaves the flag as parsed, but the run branch of
        // Update never reads it.
        if(p[2] == "run"){
          _motionType = motionType.Run;
        }else{
          _motionType = motionType.Walk;
          if(!fsm.IsMotionVariationContains("z_wk_hello1")){
            _greet = false;
          }
        }
        reverse = p[3] == "rev";
        // int.Parse throws when the route part is not a number. Both markers are looked up by
        // prefix plus the route name for that number, and reversing swaps them so the NPC walks
        // from end to start.
        int routeNo = int.Parse(p[1]);
        PositionMarkerManager.SRT start = Api.FindPositionMarker("MoveStartNpc"+ NpcManager.NpcPopMarker.GetNpcRouteName(routeNo));
        PositionMarkerManager.SRT end = Api.FindPositionMarker("MoveEndNpc"+ NpcManager.NpcPopMarker.GetNpcRouteName(routeNo));
        if(reverse){
          _start = end.position;
          _end = start.position;
        }
        else{
          _start = start.position;
          _end = end.position;
        }
      }
      else if (name.Contains("@")){
        // <action>@<Idle|talk>@<Greet|ls>@<Outside>@<talk variation>@<variation>
        string[] p = name_.Split('@');
        fsm = new FieldNpcFsm(chara, p[5]);

        if (p[2] == "Greet"){
          _greet = true;
        }
        if (p[3] == "Outside"){
          _outside = true;
        }
        if(!p[1].Contains("Idle")){
          if(p[2] == "ls"){
            _motionType = motionType.Listner;
          }
          else{
            _motionType = motionType.Speaker;
          }
          _talkVariation = p[4];
        }
        else{
          _motionType = motionType.Idle;
          // An idler keeps greet only if "z_hello1" plus the suffix exists; that motion is also
          // the fallback of the idle greeting in Update.
          if(!fsm.IsMotionVariationContains("z_hello1")){
            _greet = false;
          }
        }
      }

      //Initial Gaze setting
      if(_greet){
        // Greeting NPCs turn their head toward the player from the start, before any greeting
        // motion plays.
        chara.SetLookAtTarget(Ixrelin.Db.Api.GetPlayerName(), ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_HEAD));
      }
    }
    public Character Chara{get{ return chara; }}

    public RaycastHit Hit {get { return _hit; }}

    public void Dispose(){
    }

    public void SetPosition(Vector3 pos){
      chara.SetPosition(pos);
    }
    public void ResetPosition(){
    }

    /// <summary>
    /// Also called by FieldNpcFsm to decide whether a walking conversation motion repeats. The
    /// radius is the resident float NpcGreetWalkLength (default 25), compared against the
    /// straight-line distance to the player actor.
    /// </summary>
    public static bool IsNearPlayerGreetWalk(Vector3 pos){
      AppActor a1 = Ixrelin.App.Api.FindAppActor(Ixrelin.Db.Api.GetPlayerName());
      float radius = Api.GetResidentFloat("NpcGreetWalkLength", 25);
      if((a1.getGameObject().transform.position - pos).magnitude < radius){
        return true;
      }
      return false;
    }

    public void Update(int threadIndex){
      // The FSM advances first, so a motion that ended this frame moves its state (for example
      // back to Idle) before the triggers below are judged against it.
      fsm.Update();

      // Idle greeting radius, default 5, which is much shorter than the walking one.
      float radius = Api.GetResidentFloat("NpcGreetIdleLength", 5);
      AppActor a = Ixrelin.App.Api.FindAppActor(Ixrelin.Db.Api.GetPlayerName());
      if(_motionType == motionType.Idle){
        if(_outside){
          //外用。待機モーションを再生する（乱数でモーションを選ぶ）
          if(!_playMotion){
            _playMotion = true;

            OuterPlayerFsm.MotionInfo info;
            // The spec string picks which set of resident keys supplies the integers paired with
            // the same six candidates: "_normal" first, then "_danger", and every other spec uses
            // the tired keys. Each key defaults to 1.
            if(chara.spec.Contains("_normal")){
              OuterPlayerFsm.MotionInfo[] infos = new OuterPlayerFsm.MotionInfo[] {
                new OuterPlayerFsm.MotionInfo("z_ex_stand1", Api.GetResidentInteger("NpcOutsideIdle_normal_z_ex_stand1", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_stand2", Api.GetResidentInteger("NpcOutsideIdle_normal_z_ex_stand2", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_stand3", Api.GetResidentInteger("NpcOutsideIdle_normal_z_ex_stand3", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_sit1", Api.GetResidentInteger("NpcOutsideIdle_normal_z_ex_sit1", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_sit2", Api.GetResidentInteger("NpcOutsideIdle_normal_z_ex_sit2", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_sit3", Api.GetResidentInteger("NpcOutsideIdle_normal_z_ex_sit3", 1)),
              };
              info = OuterPlayerFsm.GetMotionInfo(infos, string.Empty);
            }else if(chara.spec.Contains("_danger")){
              OuterPlayerFsm.MotionInfo[] infos = new OuterPlayerFsm.MotionInfo[] {
                new OuterPlayerFsm.MotionInfo("z_ex_stand1", Api.GetResidentInteger("NpcOutsideIdle_danger_z_ex_stand1", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_stand2", Api.GetResidentInteger("NpcOutsideIdle_danger_z_ex_stand2", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_stand3", Api.GetResidentInteger("NpcOutsideIdle_danger_z_ex_stand3", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_sit1", Api.GetResidentInteger("NpcOutsideIdle_danger_z_ex_sit1", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_sit2", Api.GetResidentInteger("NpcOutsideIdle_danger_z_ex_sit2", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_sit3", Api.GetResidentInteger("NpcOutsideIdle_danger_z_ex_sit3", 1)),
              };
              info = OuterPlayerFsm.GetMotionInfo(infos, string.Empty);
            }else{
              OuterPlayerFsm.MotionInfo[] infos = new OuterPlayerFsm.MotionInfo[] {
                new OuterPlayerFsm.MotionInfo("z_ex_stand1", Api.GetResidentInteger("NpcOutsideIdle_tired_z_ex_stand1", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_stand2", Api.GetResidentInteger("NpcOutsideIdle_tired_z_ex_stand2", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_stand3", Api.GetResidentInteger("NpcOutsideIdle_tired_z_ex_stand3", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_sit1", Api.GetResidentInteger("NpcOutsideIdle_tired_z_ex_sit1", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_sit2", Api.GetResidentInteger("NpcOutsideIdle_tired_z_ex_sit2", 1)),
                new OuterPlayerFsm.MotionInfo("z_ex_sit3", Api.GetResidentInteger("NpcOutsideIdle_tired_z_ex_sit3", 1)),
              };
              info = OuterPlayerFsm.GetMotionInfo(infos, string.Empty);
            }
            string motionName = info.motionName;
            // Checked without the variation suffix because ActionLoop plays the name exactly as
            // given.
            if(!chara.IsMotionContains(motionName)){
              motionName = "z_ex_stand1";
            }
            fsm.OnTrigger(FieldNpcFsm.Trigger.ActionLoop, motionName);
          }
        }else{
          // The NPC greets once, when the player first comes within radius; GreetIdle appends the
          // suffix, and the FSM returns itself to Idle when the motion ends. Before and after
          // that, Idle is sent every frame, and the FSM ignores it while already idle or greeting,
          // so the idle motion is not restarted.
          if(_greet && !_playMotion){
            if(((a.getGameObject().transform.position - instance.gameObject.transform.position).magnitude < radius)){
              //Greet the player. Random select greet motion.
              OuterPlayerFsm.MotionInfo[] infos = new OuterPlayerFsm.MotionInfo[] {
                new OuterPlayerFsm.MotionInfo("z_hello1", Api.GetResidentInteger("NpcGreetIdle_z_hello1", 1)),
                new OuterPlayerFsm.MotionInfo("z_hello2", Api.GetResidentInteger("NpcGreetIdle_z_hello2", 1)),
                new OuterPlayerFsm.MotionInfo("e_sk_kaiwa1", Api.GetResidentInteger("NpcGreetIdle_e_sk_kaiwa1", 1)),
                new OuterPlayerFsm.MotionInfo("e_sk_kaiwa2", Api.GetResidentInteger("NpcGreetIdle_e_sk_kaiwa2", 1)),
              };
              OuterPlayerFsm.MotionInfo info = OuterPlayerFsm.GetMotionInfo(infos, string.Empty);
              _playMotion = true;
              string motionName = info.motionName;
              // The candidate is checked with the suffix, matching how GreetIdle plays it;
              // z_hello1 is the fallback the constructor already verified.
              if(!fsm.IsMotionVariationContains(info.motionName)){
                motionName = "z_hello1";
              }
              fsm.OnTrigger(FieldNpcFsm.Trigger.GreetIdle, motionName);
            }
            else{
              fsm.OnTrigger(FieldNpcFsm.Trigger.Idle);
            }
          }else{
            fsm.OnTrigger(FieldNpcFsm.Trigger.Idle);
          }
        }
        // Stationary modes clear the move direction every frame.
        chara.OnSetMoveDirection(Vector3.zero);
      }
      else if(_motionType == motionType.Listner){
        // Outside, the talk variation is appended, so a variation of "2" gives "z_ex_kaiwa_ls2",
        // falling back to ls1 if the character lacks it. The trigger is sent every frame, but
        // ActionLoop only plays on entering the state.
        string motionHeader = "z_ex_kaiwa_ls1";
        if (_outside) {
          motionHeader = "z_ex_kaiwa_ls"+(_talkVariation);
          if(!chara.IsMotionContains(motionHeader)){
            motionHeader = "z_ex_kaiwa_ls1";
          }
        }
        fsm.OnTrigger(FieldNpcFsm.Trigger.ActionLoop, motionHeader);
        chara.OnSetMoveDirection(Vector3.zero);
      }
      else if(_motionType == motionType.Speaker){
        // Same as the listener case, using the sk motion names.
        string motionHeader = "z_ex_kaiwa_sk1";
        if (_outside) {
          motionHeader = "z_ex_kaiwa_sk"+(_talkVariation);
          if(!chara.IsMotionContains(motionHeader)){
            motionHeader = "z_ex_kaiwa_sk1";
          }
        }
        fsm.OnTrigger(FieldNpcFsm.Trigger.ActionLoop, motionHeader);
        chara.OnSetMoveDirection(Vector3.zero);
      }else{
        // 地形の検出
        Physics.Raycast(instance.transform.position + Vector3.up,  -Vector3.up*50, out _hit);

        Vector3 e = (_end - _start);
        float length = e.magnitude;
        Vector3 s = chara.transform.position - _start;
        // The route loops: once the character is farther from the start than the route is long, it
        // snaps back to the start. With start at the origin and end at (10,0,0), a position of
        // (10.5,0,0) is 10.5 from start, which is over 10, so it resets. The distance is measured
        // in a straight line from start, not along the route.
        if(length < s.magnitude){
          chara.SetPosition(_start);
        }

        // The unit direction is scaled by the configured speed divided by the character's
        // moveSpeed; a walk speed of 1.5 with moveSpeed 3 gives a vector of length 0.5.
        e.Normalize();

        String greetMotionName = string.Empty;
        FieldNpcFsm.Trigger trigger = FieldNpcFsm.Trigger.Walk;
        if(_motionType == motionType.Run){
          float speed = _runSpeed;
          speed /= Chara.moveSpeed;
          trigger = FieldNpcFsm.Trigger.Run;
          e.Scale(new Vector3(speed,speed,speed));
        }else{
          // The walking greeting fires once, when the player is within the walk radius; the FSM
          // plays it after the current walk cycle ends.
          if(_greet && !_playMotion && IsNearPlayerGreetWalk(instance.gameObject.transform.position)){
            _playMotion = true;
            OuterPlayerFsm.MotionInfo[] infos = new OuterPlayerFsm.MotionInfo[] {
              new OuterPlayerFsm.MotionInfo("z_wk_hello1", Api.GetResidentInteger("NpcGreetWalk_z_wk_hello1", 1)),
              new OuterPlayerFsm.MotionInfo("z_wk_hello2", Api.GetResidentInteger("NpcGreetWalk_z_wk_hello2", 1)),
              new OuterPlayerFsm.MotionInfo("z_wk_kaiwa1", Api.GetResidentInteger("NpcGreetWalk_z_wk_kaiwa1", 1)),
              new OuterPlayerFsm.MotionInfo("z_wk_kaiwa2", Api.GetResidentInteger("NpcGreetWalk_z_wk_kaiwa2", 1)),
            };
            OuterPlayerFsm.MotionInfo info = OuterPlayerFsm.GetMotionInfo(infos, string.Empty);
            greetMotionName = info.motionName;
            trigger = FieldNpcFsm.Trigger.GreetWalk;
          }
          float speed = _walkSpeed;
          speed /= Chara.moveSpeed;
          e.Scale(new Vector3(speed,speed,speed));
        }
        chara.OnSetMoveDirection(e);
        // Frames without a new greeting send plain Walk or Run. Walk only acts from Idle, so it
        // does not interrupt a greeting in progress, and a walker still in None waits until the
        // FSM reaches Idle.
        if(string.IsNullOrEmpty(greetMotionName)){
          fsm.OnTrigger(trigger);
        }else{
          fsm.OnTrigger(trigger, greetMotionName);
        }
      }
    }
    public void UpdateEnd(int threadIndex){
    }
    public void LateUpdate(int threadIndex){
    }
    public void LateUpdateEnd(int threadIndex){
    }
    public void Suspend(){
    }
    public void Resume(){
      // A bound character has its animator, controller and component disabled together. Unbinding
      // re-enables them, restores move control and sends Idle, after which the next walk-mode
      // Update can send Walk again.
      if(chara.bindObject) {
        // ベースモーションをブロックするためEvent時一時停止しておく
        Animator animator = instance.GetComponent<Animator>();
        animator.enabled = false;
        CharacterController charaController = instance.GetComponent<CharacterController>();
        charaController.enabled = false;
        chara.enabled = false;
      } else {
        Animator animator = instance.GetComponent<Animator>();
        animator.enabled = true;
        CharacterController charaController = instance.GetComponent<CharacterController>();
        charaController.enabled = true;
        chara.EnableMoveControl(true);
        fsm.OnTrigger(FieldNpcFsm.Trigger.Idle);
      }
    }

    // IBaseActor
    public bool IsValidActor() {
      return true;
    }
  }
}
