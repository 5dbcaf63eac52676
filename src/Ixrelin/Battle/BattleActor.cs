/*
 * Holds one battle participant's state and runs the player's close-range normal attack.
 * CloseAttack picks one of three openings: a back step to get distance, a run toward the target,
 * or an attack in place. It then sets State to CloseAttack. UpdatePlayerCloseAttack moves
 * m_closeAttackSubState forward each frame: TakeDistance or Run, then Attack, AttackWait, one of
 * the Back, break-wait or fairy-wait states, and finally ToIdle, which starts a guard or returns
 * to idle. prepareForAttack shares the destination (m_moveAttackStartPos/m_moveAttackPos) and the
 * camera flags (m_rayCast, m_cutChange) with both methods. OnTargetChange sets flags so the next
 * attack steps back and recomputes its destination.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.DataSheet;
using Ixrelin.Field;
using Ixrelin.Sound;
using Db = Ixrelin.Db;

namespace Ixrelin.Battle{
public partial class BattleActor:System.IDisposable,Ixrelin.App.IBaseActor {
  private static readonly float SafetyProcSec = 5.0f;
  /// <summary>
  /// Turn speed given to chara.rotAngle each time a back-step motion starts. It is twice the 360
  /// used while the Run sub-state turns toward the target.
  /// </summary>
  private static readonly int BackStepRotAngle = 720;
  private static readonly float ActionNumStatusEffectDirectSec = 0.7f;
  private static readonly float FarRunAreaDistanceEndAdjustScale = 1.5f;

  #region variable
  private int m_partyOrder = 0;

  /// <summary>
  /// Index of this member in Ixrelin.Party.Api.GetPartyType(), set only for players by the
  /// constructor. It stays 0 when no entry matches.
  /// </summary>
  private int m_partySlot = 0;
  
  private string m_partyMemberName;

  private bool m_forceSendSnap = false;

  private int m_commandNum = 0;

  private bool m_commandInputEnd = false;

  /// <summary>
  /// When true, prepareForAttack reconfigures the close-attack camera, and AttackWait
  /// re-initialises it once after the shortcut-in. AttackWait then clears the flag.
  /// </summary>
  private bool m_cutChange = false;

  /// <summary>
  /// Whether the last attack that started with a run was a long shot. A following long shot cuts
  /// the camera only when this is false.
  /// </summary>
  private bool m_prevLongShot = false;

  private int m_multiAiManaUseNum = 0;

  /// <summary>
  /// When true, prepareForAttack recomputes the destination through GetCloseAttackPos and then
  /// clears the flag. It is set again by OnTargetChange, by a dead target during AttackWait, and in
  /// ToIdle.
  /// </summary>
  private bool m_rayCast = true;

  /// <summary>
  /// Set by OnTargetChange. While it is set, the next CloseAttack outside the Close area begins
  /// with a back step. CloseAttack clears it.
  /// </summary>
  private bool m_targetChanged = false;

  /// <summary>
  /// Time accumulated in the Back sub-state while m_backInput is set. It is compared with
  /// m_backInputTime, 0.2 by default.
  /// </summary>
  private float m_backInputStartTimer = 0.0f;
  
  private bool m_backInput = false;

  private float m_backInputTime = 0.2f;

  /// <summary>
  /// Multiplier for the 0.7 camera interpolation time after every third normal attack against a
  /// non-boss target.
  /// </summary>
  private static float scaleTime;

  private float m_nonInputAfterBreakTimer = 0.0f;

  private GameObject instance;

  public Character chara;

  private bool m_playerFlag;

  private bool m_playerSub;

  private BattleActor.StateType m_state;
  
  private Ixrelin.Party.Api.PARTY_MEMBER_TYPE m_partyMemberType = Ixrelin.Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME;

  private List<MultiBattleCommand> m_multiBattleCmdList = new List<MultiBattleCommand>();

  private int m_guardianIndex = -1;

  /// <summary>
  /// Five entries, indexed elsewhere.
  /// </summary>
  private int[] m_multiAiCardChargeTurn = new int[5];

  private string _battleCharaSpecId = string.Empty;

  private int m_playMotionOrder = -1;

  private bool m_playMotionOrderReset = true;

  /// <summary>
  /// Each stat value with a trailing underscore is paired with an int _hash field. The constructors
  /// initialise the pairs through InitHash.
  /// </summary>
  private int m_power_ = 0;
  private int m_power_hash;
  
  private int m_hp_ = 0;
  private int m_hp_hash;
  private int m_hpMax_ = 0;
  private int m_hpMax_hash;
  private int m_bp_ = 0;
  private int m_bp_hash;
  private int m_bpMax_ = 0;
  private int m_bpMax_hash;
  private int m_bpArmorDamage_ = 0;
  private int m_bpArmorDamage_hash;
 
  private BreakStateType m_breakState_ = 0;
  private int m_breakState_hash;
  private int m_breakCount_ = 0;
  private int m_breakCount_hash;
  private float m_abilityDamageCoef_ = 0.0f;
  private int m_abilityDamageCoef_hash;
  private bool m_abilityJobMatch_ = false;
  private int m_abilityJobMatch_hash;

  private int m_manaUseNum_ = 0;
  private int m_manaUseNum_hash;

  private int m_jobAbilityUseManaUseNum_ = 0;
  private int m_jobAbilityUseManaUseNum_hash;

  private int m_actionNum_ = 0;
  private int m_actionNum_hash;
  private int m_actionNumMax_ = 0;
  private int m_actionNumMax_hash;

  private int m_enemyIndex = -1;
  private int m_defense = 0;

  private int m_debugAbilityIndex = -1;

  private bool m_breakJust = false;
  /// <summary>
  /// Countdown for the BreakTimeWait sub-state. AttackWait sets it to 1.0 second.
  /// </summary>
  private float m_breakWaitSec = 0.0f;
  
  private string m_idleMotionName;
  private string m_breakMotionName;

  private Db.Api.JOB_TYPE m_jobType;

  private int m_deck = -1;

  private BattleActor m_targetActor = null;
  private BattleActor m_abilityTargetActor = null;

  private GameObject m_damageSource = null;

  private string m_playMotionName;

  /// <summary>
  /// Position where the current approach began. The Run sub-state measures distance travelled from
  /// it.
  /// </summary>
  private Vector3 m_moveAttackStartPos;
  /// <summary>
  /// Destination of the approach. Its height is forced to the start height, so distances are
  /// measured on the start plane.
  /// </summary>
  private Vector3 m_moveAttackPos;

  /// <summary>
  /// Set to Close when an attack begins and back to Neutral or Interval when it ends. Back steps
  /// are only taken while it is not Close.
  /// </summary>
  private AreaStateType m_areaState;

  #region ability
  private bool m_actionPass = false;
  private bool m_multiTurnEnd = false;

  private List<RequestAbilityInfo> m_requestAbilitys = new List<RequestAbilityInfo>();

  private IdleSubStateType m_idleSubState;
  private RecastSubStateType m_recastSubState;
  private DeadSubStateType m_deadSubState;
  private GuardSubStateType m_guardSubState;
  private CloseAttackSubStateType m_closeAttackSubState;
  private AbilitySubStateType m_abilitySubState;
  private JobChangeSubStateType m_jobChangeSubState;
  private OptimaChangeSubStateType m_optimaChangeSubState;

  private Ixrelin.Common.PreciseTime m_abilityWaitTime = new Ixrelin.Common.PreciseTime();

  private int m_useCardAbilityIndex = -1;
  private ElementAttributeType m_prevUseCardAbilityAttribute = ElementAttributeType.None;

  private List<int> m_shortCutOutNumbers = new List<int>();
  private List<int> m_shortCutInNumbers = new List<int>();

  private string m_abilityId;

  private BattleAi m_ai;

  private int m_actionPriority;

  private Vector3 m_placementPos;

  private int m_enemyTargetIndexBit;

  /// <summary>
  /// Sixteen counters, one byte each.
  /// </summary>
  private byte[] m_debuffInvalidCounts = new byte[16];

  #region statusEffect
  private BattleStatusEffect m_statusEffect;
  private bool m_updateStatusEffectActionEnd;
  #endregion statusEffect

  private string m_jobAbilityId;

  private CardAbilityInfo[] m_cardAbilityInfos = null;
 
  private ushort m_elementAttributeBit = 0;
  private ushort m_changeElementAttributeBit = 0;
  private bool m_randomAttribute = false;
  private bool m_unknownAttribute = false;
  private bool m_bpSpecialCalc = false;
  private ushort m_absorbAttributeBit = 0;

  private string m_btCharaSpecId;
  private string m_changeBtCharaSpecId;

  private BattleManaManager m_manaManager;
  private BattleElementalGauge m_elementalGauge;

  private int[] m_revengeDamages;

  private Dictionary<int, Db.DbManager.AutoAbilityItem> m_autoAbilityDictionary = null;

  private string m_normalAttackAbilityId = null;

  private bool[] m_autoAbilityPinchFlags;
  #endregion ability

  private GameObject[] m_weaponGameObject;
  private Ixrelin.Effect.Api.EffectHandle[] m_weaponEffectHandle;
  private Mesh m_weaponEffectMesh = null;

  private bool m_abilityWeaponEffect = false;

  private Ixrelin.Effect.Api.EffectHandle m_absorbEffectHandle;
  private Ixrelin.Effect.Api.EffectHandle m_jobAbilityEffectHandle;

  private int m_abilityStateSoundLoopHandle;

  /// <summary>
  /// Position in the normal-attack combo. A value of 3 selects the "f" variant record. Counts above
  /// 1 with remainder 1 mod 3 (4, 7, ...) wrap back to 1 in CloseAttack.
  /// </summary>
  private int m_normalAttackNum = 0;

  private PlayerActionType m_playerActionType;

  private int m_recastManaNum = 0;
  private ElementAttributeType m_recastAttribute;

  private float m_actionEndWaitSec;
  private bool m_actionEndRequest;

  private bool m_weaponAttach = false;

  private bool m_dying = false;
  private bool m_processRecast = false;

  private bool m_breakDamage = false;

  private bool m_isFirstDamage = false;

  private bool m_battleBeginFlag = false;
  private bool m_readyAction = false;

  private bool m_padAbility = false;

  private ActionFlagBitType m_actionFlagBit = 0;
  private int m_actionManaNum = 0;
  private int m_actionDamageGroupParam = 0;
  private int m_actionTargetValidHitIndexBit = 0;

  private int m_abilityLevel = 0;

  private TurnFlagBitType m_turnFlagBit = 0;

  private ReserveActionType m_reserveAction = ReserveActionType.None;
  private int m_reserveActionParam = 0;

  private byte m_actionOrder = 0;

  private float m_delayRewardWaitSec = 0.0f;
  private List<uint> m_delayRewardItemIds;
  private List<uint> m_delayRewardRarityRanks;

  private float m_deadWaitSec = 0.0f;

  private float m_safetyProcSec = 0.0f;

  private float m_actionNumStatusEffectDirectWaitSec = 0.0f;

  private RecordSheet9.Record dsElementJob;
  private RecordSheet9.Record dsElementJobCard;

  /// <summary>
  /// Each auto-attack list is created with capacity 5.
  /// </summary>
  private List<int> m_autoAttackWeakIndex = new List<int>(5);
  private List<int> m_autoAttackResistIndex = new List<int>(5);
  private List<int> m_autoAttackRecoveryIndex = new List<int>(5);
  private List<int> m_autoAttackSupportIndex = new List<int>(5);
  private List<int> m_autoAttackShiftIndex = new List<int>(5);
  private List<int> m_autoAttackPreSupportIndex = new List<int>(5);
  private List<int> m_autoAttackDebuffIndex = new List<int>(5);
  private List<int> m_autoAttackNormalIndex = new List<int>(5);
  private List<ElementAttributeType> m_autoAttackCardElementType = new List<ElementAttributeType>(5);
  private List<RecordSheet11.Record> m_autoAttackDebuffEffect = new List<RecordSheet11.Record>(5);

  private uint m_visibleGroupNodeBits;

  #endregion variable
  #region function
  /// <summary>
  /// Creates an actor without a GameObject, so instance and chara stay null. Only the status effect
  /// and the hash pairs are initialised.
  /// </summary>
  public BattleActor() {
    m_statusEffect = new BattleStatusEffect(this);
    InitHash();
  }
  /// <summary>
  /// partyMemberType defaults to 3 and is cast directly to PARTY_MEMBER_TYPE. For players, the loop
  /// stores the first slot whose party type equals it. If none matches, m_partySlot keeps 0.
  /// </summary>
  public BattleActor(string name_, GameObject instance_, bool player,bool sub,int partyMemberType = 3, string battleCharaSpecId = "") {
    instance = instance_;
    chara = instance_.GetComponent<Character>();

    m_playerFlag = player;
    m_playerSub = sub;
    m_partyMemberType = (Ixrelin.Party.Api.PARTY_MEMBER_TYPE)partyMemberType;

    m_statusEffect = new BattleStatusEffect(this);
    
    _battleCharaSpecId = battleCharaSpecId;

    if (player) {
      var partyType = Ixrelin.Party.Api.GetPartyType();
      for (var i = 0; i < partyType.Length; ++i) {
        if ((int)m_partyMemberType == partyType[i]) {
          m_partySlot = i;
          break;
        }
      }
    }

    // Called after every field is assigned, as in the default constructor.
    InitHash();
  }

  /// <summary>
  /// Looks up the record for the current combo count, m_normalAttackNum.
  /// </summary>
  private RecordSheet18.Record getNormalAttackInfo() {
    return getNormalAttackInfo(m_normalAttackNum);
  }

  /// <summary>
  /// For the third attack, the record for the id plus "f" is tried first and the base id is the
  /// fallback. For example, id "x" looks up "xf" and then "x". Every other count uses the base id.
  /// The result is null if no record is found.
  /// </summary>
  private RecordSheet18.Record getNormalAttackInfo(int attackNum) {
    RecordSheet18.Record catchParam = null;
    if (attackNum == 3) {
      catchParam = RecordSheet18.Find(m_normalAttackAbilityId + "f");
      if (catchParam == null) {
        catchParam = RecordSheet18.Find(m_normalAttackAbilityId);
      }
    } else {
      catchParam = RecordSheet18.Find(m_normalAttackAbilityId);
    }
    return catchParam;
  }

  /// <summary>
  /// True when IsUseAbility accepts the record for the current combo step.
  /// </summary>
  public bool IsCloseAttackUsable() {
    return IsUseAbility(getNormalAttackInfo());
  }
  
  /// <summary>
  /// Starts one normal attack when the current record is usable and does nothing otherwise. All
  /// three branches end in State CloseAttack with m_areaState Close.
  /// </summary>
  public void CloseAttack(Vector3 dir) {
    var catchParam = getNormalAttackInfo();
    if (IsUseAbility(catchParam)) {
      var isReturnToGuard = false;
      // Wraps the combo. For example, a count of 4 gives 4 % 3 == 1, so the count resets to 1 and
      // the attack is treated as a return to guard.
      if (m_normalAttackNum > 1 && m_normalAttackNum % 3 == 1) {
        isReturnToGuard = true;
        m_normalAttackNum = 1;
      }
      // A back step is only taken from outside the Close area. The animation scale stretches the
      // back-step motion's root movement to the required distance. With a distance of 1.5 and the
      // default motion distance of 3.0, the scale is 0.5. TakeDistance finishes the approach once
      // the motion ends.
      if (isReturnToGuard && m_areaState != AreaStateType.Close) {
        m_cutChange = true;
        
        PlayMotion("b_back2");
        var backMoveDistance = GetConnectBackStepMoveDistance();
        chara.AnimTransScale = backMoveDistance / Ixrelin.Field.Api.GetResidentFloat("cBackstepMotionMoveDistance", 3.0f);
        chara.rotAngle = BackStepRotAngle;
        chara.OnSetRotDirection(-GetBackStepVector().normalized);
        m_closeAttackSubState = CloseAttackSubStateType.TakeDistance;
      } else if (m_targetChanged && m_areaState != AreaStateType.Close) {
        m_cutChange = true;
        
        PlayMotion("b_back2");
        var backMoveDistance = GetConnectBackStepMoveDistance();
        chara.AnimTransScale = backMoveDistance / Ixrelin.Field.Api.GetResidentFloat("cBackstepMotionMoveDistance", 3.0f);
        chara.rotAngle = BackStepRotAngle;
        chara.OnSetRotDirection(-GetBackStepVector().normalized);
        m_closeAttackSubState = CloseAttackSubStateType.TakeDistance;
      } else {
        // The first attack of a combo always cuts the camera. Later attacks do not, unless one of
        // the overrides below applies.
        if (m_normalAttackNum == 1) {
          m_cutChange = true;
        } else {
          m_cutChange = false;
        }
        // && binds tighter than ||. The attack is therefore a long shot on counts 3, 6, and so on,
        // or in a boss battle whose target is on its last break turn.
        var longShot = m_normalAttackNum % 3 == 0 || BattleManager.Instance.m_boss && m_targetActor.IsLastBreakTurn();
        if (longShot) {
          m_cutChange = !m_prevLongShot;
        }
        if (BattleManager.Instance.IsTargetChangeMode()) {
          m_cutChange = true;
        }
        // prepareForAttack returns true when the target is already within the record's approach
        // distance. The attack then starts in place, and the motion is scaled to the actual gap.
        // For example, a gap of 2 with an approach distance of 4 gives a scale of 0.5.
        if (prepareForAttack(catchParam.GetVerifiedFloatValue12(), longShot)) {
          var dist = m_moveAttackPos - m_moveAttackStartPos;
          var moveDistance = dist.magnitude;
          var approachDistance = catchParam.GetVerifiedFloatValue12();
          chara.OnSetStopDirection((m_targetActor.chara.transform.position - chara.transform.position).normalized);
          // Skips the scale when the approach distance is 0, to avoid dividing by zero.
          if (approachDistance != 0.0f) {
            chara.AnimTransScale = moveDistance / approachDistance;
          }
          m_closeAttackSubState = CloseAttackSubStateType.Attack;
        } else {
          // Out of range: the character runs along the start-to-destination direction, and the Run
          // sub-state decides each frame when to attack.
          var dist = m_moveAttackPos - m_moveAttackStartPos;
          chara.OnSetMoveDirection(dist.normalized);
          m_prevLongShot = longShot;
          PlayStateSound(StateSound.StateSoundType.Run);
          m_closeAttackSubState = CloseAttackSubStateType.Run;
        }
      }
      State = StateType.CloseAttack;
      m_areaState = AreaStateType.Close;
      // Cleared so the next CloseAttack steps back only if OnTargetChange is called again.
      m_targetChanged = false;
      
      ProcNormalAttackAutoAbility();

      BattleManager.Instance.EndSlow();

      Ixrelin.Gui.Api.SetBattleTargetButtonEnable(false);

      // The action name is shown only when no action is reserved and the game is not in party
      // mode.
      if (m_reserveAction == ReserveActionType.None && !Ixrelin.App.Api.IsPartyMode()) {
        Ixrelin.Gui.Api.SetBattlePlayerActionName((catchParam.GetTextValue08()));
      }
    }
  }

  /// <summary>
  /// Records the start position and works out the distance to cover. The first call after m_rayCast
  /// is set asks GetCloseAttackPos for a destination and measures it horizontally. If that call
  /// fails, the distance is to the target's centre and m_moveAttackPos keeps its old value. Later
  /// calls reuse the stored destination.
  /// </summary>
  private bool prepareForAttack(float approachDistance, bool longShot) {
    var ret = true;
    m_moveAttackStartPos = chara.transform.position;
    var moveDistance = 0.0f;
    if (m_rayCast) {
      var v = m_targetActor.chara.transform.position - chara.transform.position;
      moveDistance = v.magnitude;
      Vector3 returnRange;
      if (GetCloseAttackPos(out returnRange)) {
        var dist = returnRange - chara.transform.position;
        dist.y = 0;
        moveDistance = dist.magnitude;
        m_moveAttackPos = returnRange;
        m_moveAttackPos.y = m_moveAttackStartPos.y;
      }
      m_rayCast = false;
    } else {
      moveDistance = Vector3.Distance(m_moveAttackPos, m_moveAttackStartPos);
    }

    var cameraInterpolationTime = 0.0f;
    // Beyond the approach distance the character runs. The camera blend then lasts as long as the
    // run to the approach boundary, plus 0.1. For example, a distance of 10, an approach of 4 and
    // a speed of 12 give 0.6 seconds. The method returns false in this case.
    if (moveDistance > approachDistance) {
      PlayMotion("b_run1");
      chara.moveSpeed = Ixrelin.Field.Api.GetResidentFloat("closeAttackSpeedStart", 12.0f);
      cameraInterpolationTime = (moveDistance - approachDistance) / chara.moveSpeed + 0.1f;
      ret = false;
    }
    chara.rotAngle = Ixrelin.Field.Api.GetResidentFloat("closeAttackRotAngleSpeed", 360.0f);
    // A long shot cuts the camera instantly, whatever the run time.
    if (longShot) {
      cameraInterpolationTime = 0.0f;
    }
    // The camera is only touched when a cut is wanted. Otherwise the current camera continues.
    if (m_cutChange) {
      BattleManager.Instance.CameraManager.SetInterpolation(cameraInterpolationTime, CameraSequence.BlendType.Curve, true);
      BattleManager.Instance.CameraManager.InitCloseAttack(BattleManager.Instance.m_boss, this, TargetActor, false, longShot, JobType);
      BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.CloseAttack);
    }
    return ret;
  }

  /// <summary>
  /// Forces the next approach to recompute its destination and to begin with a back step.
  /// </summary>
  public void OnTargetChange() {
    m_rayCast = true;
    m_targetChanged = true;
  }

  /// <summary>
  /// Runs once per frame while State is CloseAttack. It advances m_closeAttackSubState and finally
  /// hands control to a guard or to idle.
  /// </summary>
  private void UpdatePlayerCloseAttack(float deltaTime) {
    var catchParam = getNormalAttackInfo();
    switch (m_closeAttackSubState) {
    // Waits for the back-step motion on layer 0 to end, then makes the same attack-or-run choice
    // as CloseAttack, never as a long shot.
    case CloseAttackSubStateType.TakeDistance:
      if (chara.IsMotionPlayEnd(0)) {
        if (prepareForAttack(catchParam.GetVerifiedFloatValue12(), false)) {
          var dist = m_moveAttackPos - m_moveAttackStartPos;
          var moveDistance = dist.magnitude;
          var approachDistance = catchParam.GetVerifiedFloatValue12();
          chara.OnSetStopDirection((m_targetActor.chara.transform.position - chara.transform.position).normalized);
          if (approachDistance != 0.0f) {
            chara.AnimTransScale = moveDistance / approachDistance;
          }
          m_closeAttackSubState = CloseAttackSubStateType.Attack;
        } else {
          PlayStateSound(StateSound.StateSoundType.Run);
          m_closeAttackSubState = CloseAttackSubStateType.Run;
        }
      }
      break;
    // The destination is refreshed every frame while GetCloseAttackPos succeeds, so a moving
    // target is followed.
    case CloseAttackSubStateType.Run:
      Vector3 returnRange;
      if (GetCloseAttackPos(out returnRange)) {
        m_moveAttackPos = returnRange;
        m_moveAttackPos.y = m_moveAttackStartPos.y;
      }
      var forward = chara.transform.rotation * Vector3.forward;
      var toTarget = (m_targetActor.chara.transform.position - chara.transform.position).normalized;
      // When facing away from the target, the character only turns that frame, at 360, before
      // moving on.
      if (Vector3.Dot(forward, toTarget) < 0.0f) {
        chara.OnSetRotDirection(toTarget);
        chara.rotAngle = 360.0f;
      } else {
        var mv = (m_moveAttackPos - m_moveAttackStartPos);
        var moveDistance = mv.magnitude;
        var approachDistance = catchParam.GetVerifiedFloatValue12();
        if (moveDistance > approachDistance) {
          var dist = (chara.transform.position - m_moveAttackStartPos);
          
          // Remaining distance is the total distance minus the distance travelled. For example, a
          // total of 10, 7 travelled and an approach of 4 leave 3, which is within 4, so the
          // attack starts with a scale of 0.75.
          if (moveDistance - dist.magnitude <= approachDistance) {
            chara.OnSetStopDirection((m_targetActor.chara.transform.position - chara.transform.position).normalized);
            chara.AnimTransScale = (moveDistance - dist.magnitude) / approachDistance;
            
            m_closeAttackSubState = CloseAttackSubStateType.Attack;
          } else {
            mv.Normalize();
            // The run motion and its sound restart only when the previous run motion has finished
            // playing.
            if (chara.IsMotionPlayEnd(0)) {
              PlayMotion("b_run1");
              chara.moveSpeed = Ixrelin.Field.Api.GetResidentFloat("closeAttackSpeedStart", 12.0f);
              PlayStateSound(StateSound.StateSoundType.Run);
            }
            chara.OnSetMoveDirection(mv);
            chara.AnimTransScale = 1.0f;
          }
        } else {
          chara.OnSetStopDirection((m_targetActor.chara.transform.position - chara.transform.position).normalized);
          chara.AnimTransScale = moveDistance / approachDistance;
          
          m_closeAttackSubState = CloseAttackSubStateType.Attack;
        }
      }
      break;
    // Uses the ability once, then waits in AttackWait. The back-input flag and the post-break
    // input timer are reset for the new action.
    case CloseAttackSubStateType.Attack:
      UseAbility(catchParam);
      m_backInput = false;
      m_nonInputAfterBreakTimer = 0.0f;
            
      m_closeAttackSubState = CloseAttackSubStateType.AttackWait;
      break;
    case CloseAttackSubStateType.AttackWait:
      // The camera is re-initialised once, after the shortcut-in, for attacks that cut the camera.
      // Clearing m_cutChange prevents a repeat.
      if (IsAfterShortCutIn() && m_cutChange) {
        BattleManager.Instance.CameraManager.SetInterpolation(Ixrelin.Field.Api.GetResidentFloat("closeAttackCameraInterpolationTime", 2.0f), 
                                                        CameraSequence.BlendType.Curve, true);
        var longShot = BattleManager.Instance.m_boss && m_targetActor.IsLastBreakTurn() || m_normalAttackNum % 3 == 0;
        BattleManager.Instance.CameraManager.InitCloseAttack(BattleManager.Instance.m_boss, this, TargetActor, true , longShot, JobType);
        m_cutChange = false;
      }
      // Nothing below runs until the record is usable again.
      if (IsUseAbility(catchParam)) {
        bool nextAction = false;
        bool backRequest = false;
        bool actionTargetClear = false;

        // With no actions left or a pass, the manager is told each frame that the player action
        // continues.
        if (m_actionNum == 0 || m_actionPass) {
          BattleManager.Instance.OnEnemyNoActionPlayerActionContinue();
        }

        if (m_actionNum == 0 || m_actionPass) {
          // Once the action or motion ends, a pad ability takes over if one is usable. Otherwise
          // the combo finishes. A just-broken target clears the action target. A dead target, or
          // party mode, ends with a full back step. Any other case moves back only to the Interval
          // area.
          if (IsActionEnd() || chara.IsMotionPlayEnd(0)) {
            UpdatePadComboTurn();
            if (IsUsePadAbility()) {
              UsePadAbility();
            } else {
              nextAction = true;
              if (m_targetActor.IsJustBreak()) {
                var enemySpec = UnitSheet2.Find(m_targetActor.chara.spec);
                if (enemySpec != null) {
                  actionTargetClear = true;
                  backRequest = true;
                }
              } else if (m_targetActor.IsDead()) {
                backRequest = true;
                BattleManager.Instance.UpdateSelectedTarget();
              } else if (Ixrelin.App.Api.IsPartyMode()) {
                backRequest = true;
              } else {
                m_areaState = AreaStateType.Interval;
              }
              m_normalAttackNum = 0;
            }
          }
        } else {
          // Actions remain. A dead target triggers a new target selection once the action or
          // motion ends. If the new target is also dead, the attack ends. Otherwise m_backInput
          // delays the Back sub-state. Until then, no further request is made.
          bool request = true;
          if (m_targetActor.IsDead()) {
            if (IsActionEnd() || chara.IsMotionPlayEnd(0)) {
                      
              BattleManager.Instance.UpdateSelectedTarget();
              m_rayCast = true;
              
              if ( m_targetActor.IsDead() ){
                request = false;
                nextAction = true;
                backRequest = true;
              } else {
                request = false;
                m_backInput = true;
                       
                nextAction = true;
                backRequest = true;
              }
            } else {
              request = false;
            }
          } else if (m_targetActor.IsJustBreak()) {
            request = false;
            var enemySpec = UnitSheet2.Find(m_targetActor.chara.spec);
            if (enemySpec != null) {
              m_backInput = true;
              nextAction = true;
              backRequest = true;
              actionTargetClear = true;
            }
          }
          // Otherwise the chain continues under slow motion, which starts if none is running. The
          // attack ends only when the slow reaches SlowEnd, which also resets the chain count.
          if (request) {
            if (BattleManager.Instance.GetSlowState() == BattleSlow.StateType.None) {
              BattleManager.Instance.StartSlow(false);
              UpdateStatusEffectActionEnd();
            }
            if (BattleManager.Instance.GetSlowState() == BattleSlow.StateType.SlowEnd) {
              BattleManager.Instance.ChainNum = 0;
              nextAction = true;
              backRequest = true;
              BattleManager.Instance.CheckPlayerTargetChange();
            }
          }
        }
        if (nextAction) {
          String motionName;
          float motionWorldDistance;
          float upperBodyRadian = 0.0f;
          // upperBodyRadian holds a distance on both paths. On the full return to Neutral it is
          // the back-step vector length, used to pick a to-idle motion. On a short hop to Interval
          // it is the connect distance, paired with b_back2.
          Vector3 v = GetBackStepVector();
          if (backRequest) {
            upperBodyRadian = v.magnitude;
            m_areaState = AreaStateType.Neutral;
            GetToIdleBackStepMotionInfo(out motionName, out motionWorldDistance, upperBodyRadian);
          } else {
            upperBodyRadian = GetConnectBackStepMoveDistance();
            motionName = "b_back2";
            motionWorldDistance = Ixrelin.Field.Api.GetResidentFloat("cBackstepMotionMoveDistance", 3.0f);
          }
          chara.rotAngle = BackStepRotAngle;
          chara.OnSetRotDirection(-v.normalized);
          PlayMotion(motionName);
          // Scales the motion's movement to the needed distance. A distance of 0 or less leaves
          // the scale at 1.
          if (0.0f < upperBodyRadian) {
            chara.AnimTransScale = upperBodyRadian / motionWorldDistance;
          } else {
            chara.AnimTransScale = 1.0f;
          }
          
          // After a break, a fairy action is tried first. Next comes an action camera named in the
          // enemy record's Text31 field. Otherwise there is a one-second wait with the
          // target-select camera.
          if (actionTargetClear) {
            if (BattleManager.Instance.ProcFairyEncourage()) {
              m_closeAttackSubState = CloseAttackSubStateType.FairyActionWait;
            } else {
              var enemySpec = UnitSheet2.Find(m_targetActor.chara.spec);
              if (enemySpec != null && !string.IsNullOrEmpty(enemySpec.GetText31())) {
                BattleManager.Instance.CameraManager.SetInterpolation(0.0f, CameraSequence.BlendType.Curve, true);
                BattleManager.Instance.CameraManager.InitAction(enemySpec.GetText31(), m_targetActor, false, true);
                BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.Action);
                m_closeAttackSubState = CloseAttackSubStateType.BreakCameraWait;
              } else {
                m_breakWaitSec = 1.0f;
                m_closeAttackSubState = CloseAttackSubStateType.BreakTimeWait;
                var interpolationTime = 0.7f;
                if (m_normalAttackNum > 0 && m_normalAttackNum % 3 == 0 && !BattleManager.Instance.m_boss) {
                  interpolationTime *= scaleTime;
                }
                BattleManager.Instance.CameraManager.SetInterpolation(interpolationTime, CameraSequence.BlendType.Curve, true);
                BattleManager.Instance.CameraManager.InitTargetSelect(BattleManager.Instance.m_boss, this, m_targetActor);
                BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
                BattleManager.Instance.CameraManager.SetTargetSelectTargetPos(m_targetActor.chara.transform.position, true);
              }
            }
          } else {
            // The camera returns to target select only when no actions remain, when target change
            // mode is off, or when passing. The blend is instant when no actions remain or when
            // passing.
            if (m_actionNum == 0 || !BattleManager.Instance.IsTargetChangeMode() || m_actionPass) {
              if (!Ixrelin.Battle.Api.IsMultiFinishCamera()) {
                var interpolationTime = 0.7f;
                if (m_normalAttackNum > 0 && m_normalAttackNum % 3 == 0 && !BattleManager.Instance.m_boss) {
                  interpolationTime *= scaleTime;
                }
                if (m_actionNum == 0 || m_actionPass) {
                  interpolationTime = 0.0f;
                }
                BattleManager.Instance.CameraManager.SetInterpolation(interpolationTime, CameraSequence.BlendType.Curve, true);
                BattleManager.Instance.CameraManager.InitTargetSelect(BattleManager.Instance.m_boss, this, m_targetActor);
                BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
                BattleManager.Instance.CameraManager.SetTargetSelectTargetPos(m_targetActor.chara.transform.position, true);
              }
              Ixrelin.Gui.Api.SetBattleTargetButtonEnable(false);
              BattleManager.Instance.EndTargetChangeMode(false);
            }

            m_closeAttackSubState = CloseAttackSubStateType.Back;
          }
          
          // Runs on every ending path: the fairy follows the player again, gravity returns, and
          // the action is reported as ended.
          BattleManager.Instance.SetFairyFollowPlayer(true);
          chara.SetFlag(Character.Flag.Gravity);
          OnActionEnd();
        }
      }
      break;
    case CloseAttackSubStateType.Back:
      // With m_backInput set, ToIdle is delayed by m_backInputTime. The delay uses deltaTime
      // divided by the battle time scale.
      if (m_backInput) {
        m_backInputStartTimer += deltaTime / Ixrelin.App.Api.GetTimeBattleScale();
        if (m_backInputStartTimer >= m_backInputTime) {
          if (BattleManager.Instance.GetSlowState() == BattleSlow.StateType.None) {
            BattleManager.Instance.StartSlow(false);
          }
          m_backInput = false;
          m_backInputStartTimer = 0.0f;
          m_closeAttackSubState = CloseAttackSubStateType.ToIdle;
        }
      } else {
        m_closeAttackSubState = CloseAttackSubStateType.ToIdle;
      }
      break;
    // Idle motion resumes while waiting. The state moves on once the manager has returned to the
    // target-select camera, or to the party attack camera in party mode.
    case CloseAttackSubStateType.BreakCameraWait:
      if (chara.IsMotionPlayEnd(0)) {
        PlayIdleMotion();
      }
      if (BattleManager.Instance.CameraManager.CurrentCameraType == BattleCameraManager.CameraType.TargetSelect ||
         (Ixrelin.App.Api.IsPartyMode() && BattleManager.Instance.CameraManager.CurrentCameraType == BattleCameraManager.CameraType.PartyAttack)) {
        if (BattleManager.Instance.GetSlowState() == BattleSlow.StateType.None && m_actionNum != 0) {
          BattleManager.Instance.StartSlow(false);
        }
        m_closeAttackSubState = CloseAttackSubStateType.ToIdle;
      }
      break;
    case CloseAttackSubStateType.BreakTimeWait:
      if (chara.IsMotionPlayEnd(0)) {
        PlayIdleMotion();
      }
      // This countdown uses raw deltaTime, unlike the Back delay. Slow motion is restarted only
      // for non-enemies that still have actions left.
      if (m_breakWaitSec > 0.0f) {
        m_breakWaitSec -= deltaTime;
        if (m_breakWaitSec <= 0.0f) {
          if (BattleManager.Instance.GetSlowState() == BattleSlow.StateType.None && m_actionNum != 0 && !IsEnemy()) {
            BattleManager.Instance.StartSlow(false);
          }
          m_closeAttackSubState = CloseAttackSubStateType.ToIdle;
        }
      }
      break;
    case CloseAttackSubStateType.FairyActionWait:
      if (chara.IsMotionPlayEnd(0)) {
        PlayIdleMotion();
      }
      // Waits until no fairy is present or its turn has ended, then restores the target-select
      // camera.
      if (BattleManager.Instance.FairyActor == null || BattleManager.Instance.FairyActor.TurnEnd) {
        Ixrelin.Gui.Api.HideBattleEnemyActionName();
        BattleManager.Instance.ChangeTargetSelectCamera(false);
        if (BattleManager.Instance.GetSlowState() == BattleSlow.StateType.None && m_actionNum != 0 && !IsEnemy()) {
          BattleManager.Instance.StartSlow(false);
        }
        m_closeAttackSubState = CloseAttackSubStateType.ToIdle;
      }
      break;
    case CloseAttackSubStateType.ToIdle:
      if (chara.IsMotionPlayEnd(0)) {
        PlayIdleMotion();
      }
      // Finishes only when the idle motion has ended or loops and the manager is not waiting for
      // input. It then resets the combo state and the close-attack camera. The actor guards if no
      // actions remain (or it passed) and enemies are left. Otherwise it saves and goes idle.
      if (chara.IsMotionPlayEnd(0) || chara.IsMotionLoop(0)) {
        if (!BattleManager.Instance.IsInputWaiting()) {
          chara.AnimTransScale = 1.0f;
          BattleManager.Instance.EndSlow();
          m_normalAttackNum = 0;
          m_rayCast = true;
          if (m_targetActor.IsDead()) {
            BattleManager.Instance.UpdateSelectedTarget();
          }
          BattleManager.Instance.CameraManager.ClearCloseAttackCam();
          BattleManager.Instance.CameraManager.SetTargetSelectUnfocus();
          m_closeAttackSubState = CloseAttackSubStateType.None;
          if ((m_actionNum == 0 || m_actionPass) && BattleManager.Instance.GetEnemyNum(true) > 0) {
            StartGuard();
          } else {
            BattleManager.Instance.SaveData();
            SetStateIdle();
          }
          BattleManager.Instance.OnTutorialTrigger(BattleTutorialManager.TriggerType.PlayerActionEnd);
        }
      }
      break;
    }
    // Draws the approach path from start to destination in yellow for the current frame.
    UnityEngine.Debug.DrawLine(m_moveAttackStartPos, m_moveAttackPos, Color.yellow);
  }
  #endregion function
}
}
