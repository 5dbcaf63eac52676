/*
 * Runs the battle tutorial as a linear state machine over Step. Each step shows some mix of title
 * banner, message box, highlight frames and finger cursors, limits which battle menu inputs work,
 * and waits for a condition before moving on. SetStep is the only way into a step, and it resets
 * every widget and input first. Update checks some conditions itself, while OnUpdate, OnTrigger
 * and OnBattleResult only raise a flag that Update applies on its next run. A full-screen
 * BoxCollider catches touches, and OnClick and OnPress pass them to the real controls only when
 * they fall inside the highlight frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.Battle;
using Ixrelin.Gui;
using Ixrelin.Renderer;
using Ixrelin.Field;

/// <summary>
/// Create instantiates this component from a prefab. Awake then builds the helper widgets, which
/// all draw through one shared TutorialUtil child, and Destroy tears that child down again.
/// </summary>
public class GuiBattleTutorial : MonoBehaviour
{
    /// <summary>
    /// Cached result of the ScreenSize property; while it is still zero, the next read computes it.
    /// </summary>
    private static Vector2 screenSize = Vector2.zero;
    /// <summary>
    /// Each *_DEFAULT_ELEMENT array is copied by SetDefaultElement into the start of the battle
    /// data's manaElements when OnInit receives the matching intermission step. Slots past the
    /// array's length become -1, so the lengths (6, 7, 2, 5 and 9) decide how many slots stay
    /// filled. The values are written exactly as they stand here.
    /// </summary>
    private static int[] ABILITY_DEFAULT_ELEMENT       =
        new int[] { 1, 1, 1, 3, 3, 3 };
    private static int[] BREAK_DEFAULT_ELEMENT         =
        new int[] { 1, 1, 1, 1, 3, 3, 3 };
    private static int[] SUPPORT_DEFAULT_ELEMENT       =
        new int[] { 6, 6 };
    private static int[] ELEMENT_DEFAULT_ELEMENT       =
        new int[] { 1, 1, 1, 1, 1 };
    private static int[] JOBABILITY_DEFAULT_ELEMENT    =
        new int[] { 0, 0, 1, 1, 1, 1, 1, 2, 2 };

    /// <summary>
    /// Shared drawing helper for every widget below. It is created in Awake and released only by
    /// Destroy.
    /// </summary>
    private TutorialUtil tutorialUtil;
    /// <summary>
    /// Title banner for the *_Title steps; Update advances those steps once its Hidden turns true.
    /// </summary>
    private GuiBattleTutorialTitle titleMessage;
    /// <summary>
    /// Main highlight frame. Besides drawing, its FrameRect is the area that OnClick and OnPress
    /// test each touch against before passing it on.
    /// </summary>
    private GuiBattleHighLightFrame highLightFrame;
    /// <summary>
    /// Second frame for steps that point at two things at once. It is drawn only and never used to
    /// filter touches.
    /// </summary>
    private GuiBattleHighLightFrame subHighLightFrame;
    /// <summary>
    /// Mutable struct kept in a field; because every call goes through this field, state changes
    /// such as status and the pending position persist between frames.
    /// </summary>
    private GuiBattleMessageBox messageBox;
    /// <summary>
    /// Static finger cursor, either placed once or following its target each frame.
    /// </summary>
    private GuiBattleTutorialCursor tutorialCursor;
    /// <summary>
    /// Finger that slides repeatedly from the element ring to one of its entries; used by the ring
    /// steps.
    /// </summary>
    private GuiBattleTutorialMoveCursor moveCursor;
    /// <summary>
    /// Enemy picked in Target_Title and again in Target_ChangeTargetFirst; Update waits until the
    /// battle's current target equals it. The field is never cleared, so a search that finds no
    /// enemy keeps the earlier pick.
    /// </summary>
    private BattleActor targetActor;
    /// <summary>
    /// Set by RequestStepNext and consumed at the top of Update. Because it is a bool, several
    /// requests raised before that moment move only one step.
    /// </summary>
    private bool requestStepNext = false;
    /// <summary>
    /// The current step. Everything but OnInit changes it through SetStep; OnInit assigns it
    /// directly and shows none of the step's UI.
    /// </summary>
    private Step step;

    /// <summary>
    /// StepNext and StepBack add or subtract one, so declaration order is the tutorial's running
    /// order. Inserting, removing or reordering members changes which step follows which, and which
    /// step a back-step returns to. Each Intermission_* member marks where one battle's share of
    /// the tutorial starts. The loop step that ends a battle steps into the next intermission, and
    /// GetDesiredStep returns that same member for the next battle.
    /// </summary>
    public enum Step
    {
        Intermission_Battle1,

        Attack_Title,
        Attack_Title2,
        Attack_FirstAttack,
        Attack_AttackCount,
        Attack_PlayerAttackLoop,

        Intermission_AttackToTarget,

        Target_Title,
        Target_StartTargetView,
        Target_ChangeTargetFirst,
        Target_EndTargetView,

        Ability_Title,
        Ability_Attack,
        Ability_AddElement,
        Ability_UsableAbility,
        Ability_UnusableAbility,
        Ability_UseAbility,
        Ability_UseAbilityWait,
        Ability_AttackFlow,
        Ability_ChargeElement,
        Ability_UseAbilityForWeakened,
        Ability_UseAbilityForWeakenedWait,
        Ability_ElementDiagram,

        Intermission_AbilityToPractice1,

        Practice1_BattleLoop,

        Intermission_Practice1ToBreak,

        Break_Title,
        Break_Introduction,
        Break_PlayerAttackLoop,
        Break_EnemyTurnWait,
        Break_AttackBPDamage,
        Break_UseAbilityForBreak,
        Break_UseAbilityForBreakWait,
        Break_AbilityBPDamage,
        Break_PlayerAttackForBreak,
        Break_EnemyBroken,
        Break_UseAbilityForDamage,
        Break_UseAbilityForDamageWait,

        Intermission_BreakToPractice2,

        Practice2_BattleLoop,
        Practice2_BattleResultWait,

        Intermission_SupportToElement,

        Support_Title,
        Support_Attack,
        Support_PopLifeElement,
        Support_Attack2,
        Support_UseAbility,
        Support_UseAbilityWait,
        Support_UseAbilityWait2,
        Support_ChargeTurn,
        Support_PlayerAttackLoop,

        Intermission_RecoverToSupport,

        Recover_Title,
        Recover_Introduction,
        Recover_PressElementDrive,
        Recover_UseRecovery,
        Recover_UseRecoveryWait,
        Recover_Recovered,
        Recover_AttackLoop2,

        Intermission_Battle2,

        Element_Title,
        Element_PressElementDrive,
        Element_UseElement,
        Element_UseElementWait,
        Element_AffectState,
        Element_ResistElement,
        Element_ElementGauge,
        Element_PlayerAttackLoop,
        Element_PlayerAttackLoop2,

        Intermission_ElementToPractice3,

        Practice3_BattleLoop,

        Intermission_Battle3,

        Auto_Title,
        Auto_ClickButton,
        Auto_AutoAttackLoop,

        Intermission_AutoToPractice4,

        Practice4_BattleLoop,

        Intermission_Battle4,

        JobAbility_Title,
        JobAbility_Gauge,
        JobAbility_UseAbility,
        JobAbility_UseAbilityWait,
        JobAbility_FullGauge,
        JobAbility_PressElementDrive,
        JobAbility_UseJobAbility,
        JobAbility_UseJobAbilityWait,

        Intermission_JobAbilityToPractice5,

        Practice5_BattleLoop,

        /// <summary>
        /// Final state. SetStep and Update both deactivate the game object here, and GetDesiredStep
        /// returns it for any stage or battle number it doesn't list.
        /// </summary>
        End,
    }

    /// <summary>
    /// Maps a tutorial stage and a battle number within it to the intermission step where that
    /// battle's part of the sequence begins. For example, TUTORIAL_STEP_BATTLE2 with battleStep 3
    /// gives Intermission_Battle2, which OnInit also uses to load ELEMENT_DEFAULT_ELEMENT. Any
    /// stage or number not listed, such as battleStep 0 or 6, gives End, and Update deactivates the
    /// tutorial if that becomes the step.
    /// </summary>
    public static Step GetDesiredStep(DbManager.TUTORIAL_STEP tutorialStep, int battleStep)
    {
        Step desiredStep = Step.End;
        switch(tutorialStep)
        {
            // Stage one has five battles. For example, battle 1 ends when Attack_PlayerAttackLoop
            // sees ResultReady and steps into Intermission_AttackToTarget, which is the value
            // returned here for battle 2.
            case DbManager.TUTORIAL_STEP.TUTORIAL_STEP_BATTLE1:
                switch(battleStep)
                {
                    case 1:
                        desiredStep = Step.Intermission_Battle1;
                        break;
                    case 2:
                        desiredStep = Step.Intermission_AttackToTarget;
                        break;
                    case 3:
                        desiredStep = Step.Intermission_AbilityToPractice1;
                        break;
                    case 4:
                        desiredStep = Step.Intermission_Practice1ToBreak;
                        break;
                    case 5:
                        desiredStep = Step.Intermission_BreakToPractice2;
                        break;
                }
                break;
            // Stage two starts its battles at the support, recovery, element and element-practice
            // intermissions, in enum order.
            case DbManager.TUTORIAL_STEP.TUTORIAL_STEP_BATTLE2:
                switch(battleStep)
                {
                    case 1:
                        desiredStep = Step.Intermission_SupportToElement;
                        break;
                    case 2:
                        desiredStep = Step.Intermission_RecoverToSupport;
                        break;
                    case 3:
                        desiredStep = Step.Intermission_Battle2;
                        break;
                    case 4:
                        desiredStep = Step.Intermission_ElementToPractice3;
                        break;
                }
                break;
            // Stages three and four have two battles each: a lesson and then a practice battle.
            case DbManager.TUTORIAL_STEP.TUTORIAL_STEP_BATTLE3:
                switch(battleStep)
                {
                    case 1:
                        desiredStep = Step.Intermission_Battle3;
                        break;
                    case 2:
                        desiredStep = Step.Intermission_AutoToPractice4;
                        break;
                }
                break;
            case DbManager.TUTORIAL_STEP.TUTORIAL_STEP_BATTLE4:
                switch(battleStep)
                {
                    case 1:
                        desiredStep = Step.Intermission_Battle4;
                        break;
                    case 2:
                        desiredStep = Step.Intermission_JobAbilityToPractice5;
                        break;
                }
                break;
        }
        return desiredStep;
    }

    /// <summary>
    /// Builds the TutorialUtil child with its own screen collision switched off, then every widget
    /// on top of it. It then sizes this object's BoxCollider to the whole scaled screen, centred on
    /// the origin, so by default every touch reaches OnClick and OnPress here rather than the
    /// battle menu.
    /// </summary>
    void Awake()
    {
        tutorialUtil = TutorialUtil.Create(gameObject, "__TutorialUtil");
        tutorialUtil.SetEnableScreenCollision(false);

        titleMessage = new GuiBattleTutorialTitle(tutorialUtil);
        highLightFrame = new GuiBattleHighLightFrame(tutorialUtil);
        subHighLightFrame = new GuiBattleHighLightFrame(tutorialUtil);
        messageBox = new GuiBattleMessageBox(tutorialUtil);
        tutorialCursor = new GuiBattleTutorialCursor(tutorialUtil);
        moveCursor = new GuiBattleTutorialMoveCursor(tutorialUtil);

        // The collider size is in the same local units as FrameRect and GetTouchPos, so it covers
        // the whole visible screen.
        SetBoxCollider(new Vector3(0.0f, 0.0f, 0.0f), ScreenSize);
    }

    /// <summary>
    /// OnEnable and OnDisable tie the blocking collider to the object's active state; SetStep still
    /// switches it off in steps where the player works the battle menu directly.
    /// </summary>
    void OnEnable()
    {
        GetComponent<BoxCollider>().enabled = true;
    }

    void OnDisable()
    {
        GetComponent<BoxCollider>().enabled = false;
    }

    /// <summary>
    /// Applies any deferred step first, then lets every widget animate or follow its target, then
    /// checks the steps that are watched here rather than in OnUpdate. Title steps advance once the
    /// banner has played out. Target steps follow the battle's target-change mode and current
    /// target. Ring steps move forward when the ring opens or the player enters recast, and move
    /// back when the ring closes too early.
    /// </summary>
    void Update()
    {
        // A deferred request moves exactly one step, however many hooks asked for it since the
        // last frame.
        if(requestStepNext)
        {
            StepNext();
            requestStepNext = false;
        }

        // Widgets update after any step change, so a frame or cursor just created in SetStep gets
        // its first per-frame placement in this same call.
        titleMessage.Update();
        highLightFrame.Update();
        subHighLightFrame.Update();
        messageBox.Update();

        tutorialCursor.Update();
        moveCursor.Update();

        switch(step)
        {
            case Step.Recover_Title:
            case Step.Element_Title:
            case Step.Attack_Title2:
            case Step.Target_Title:
            case Step.Ability_Title:
            case Step.Break_Title:
            case Step.Support_Title:
            case Step.Auto_Title:
            case Step.JobAbility_Title:
                // GuiBattleTutorialTitle.Update drops the banner once it reaches its hide loop,
                // which makes Hidden true, so title steps advance with no input.
                if(titleMessage.Hidden)
                    StepNext();
                break;
            case Step.Target_StartTargetView:
                // Advances when the target button has put the battle into target-change mode,
                // whether the button was pressed directly or reached through OnClick.
                if(BattleManager.Instance.IsTargetChangeMode())
                    StepNext();
                break;
            case Step.Target_ChangeTargetFirst:
                // targetActor was chosen in SetStep as an enemy other than the target at that
                // moment, so this waits until the player has really switched to it.
                if(targetActor != null && targetActor == BattleManager.Instance.GetTargetActor())
                    StepNext();
                break;
            case Step.Target_EndTargetView:
                // Advances once target-change mode has been left again.
                if(!BattleManager.Instance.IsTargetChangeMode())
                    StepNext();
                break;
            case Step.Recover_PressElementDrive:
                // The ring menu is open, so the next step can point at the entry to choose.
                if(GuiBattleMenu.Instance.ElementRing.MenuOpened)
                    StepNext();
                break;
            case Step.Recover_UseRecovery:
                // Recast state means the drive was used, so move on. If the ring closes without
                // that, StepBack returns to Recover_PressElementDrive and the player is asked to
                // open it again.
                if(BattleManager.Instance.GetPlayerActor() != null && BattleManager.Instance.GetPlayerActor().State == BattleActor.StateType.Recast)
                    StepNext();
                else if(!GuiBattleMenu.Instance.ElementRing.MenuOpened)
                    StepBack();
                break;
            case Step.Element_PressElementDrive:
                if(GuiBattleMenu.Instance.ElementRing.MenuOpened)
                    StepNext();
                break;
            case Step.Element_UseElement:
                // Same rule as the recovery lesson: forward on Recast, back to
                // Element_PressElementDrive if the ring closes.
                if(BattleManager.Instance.GetPlayerActor() != null && BattleManager.Instance.GetPlayerActor().State == BattleActor.StateType.Recast)
                    StepNext();
                else if(!GuiBattleMenu.Instance.ElementRing.MenuOpened)
                    StepBack();
                break;
            case Step.JobAbility_PressElementDrive:
                if(GuiBattleMenu.Instance.ElementRing.MenuOpened)
                    StepNext();
                break;
            case Step.JobAbility_UseJobAbility:
                // This step only ever goes back from here; it moves forward through OnTrigger when
                // the player starts the job ability.
                if(!GuiBattleMenu.Instance.ElementRing.MenuOpened)
                    StepBack();
                break;
            case Step.End:
                // Deactivating also switches off the collider, through OnDisable.
                gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Screen size rescaled so its height equals the full-HD height while keeping the device's
    /// aspect ratio. For example, with a full-HD height of 1080, a 1280x720 screen gives 1920x1080
    /// and a 2400x1080 screen stays 2400x1080. It is computed on first read and kept in a static
    /// field from then on.
    /// </summary>
    internal static Vector2 ScreenSize
    {
        get
        {
            if(screenSize == Vector2.zero)
            {
                Vector2 fullHDSize = Util.GetFullHDSize();
                screenSize = new Vector2(Screen.width, Screen.height) * fullHDSize.y / Screen.height;
            }
            return screenSize;
        }
    }

    /// <summary>
    /// Overwrites the battle data's manaElements array in place. The first elements.Length slots
    /// take the given values and every later slot becomes -1. For example, SUPPORT_DEFAULT_ELEMENT
    /// fills slots 0 and 1 and sets slot 2 onward to -1. The target array must be at least as long
    /// as the given one, or the first loop runs past its end.
    /// </summary>
    private void SetDefaultElement(int[] elements)
    {
        int[] currentElements = Ixrelin.Db.Api.GetBattleData().manaElements;
        for(int i = 0; i < elements.Length; i++)
        {
            currentElements[i] = elements[i];
        }
        for(int i = elements.Length; i < currentElements.Length; i++)
        {
            currentElements[i] = -1;
        }
    }

    //バトル開始時、処理
    public void OnInit(Step tutorialStep)
    {
        // Activates the tutorial and clears every widget, then stores the step as is. No text or
        // highlight appears and no menu input changes until the intermission's OnUpdate case sees
        // the player turn and moves on.
        gameObject.SetActive(true);

        titleMessage.Hide();
        highLightFrame.Hide();
        subHighLightFrame.Hide();
        messageBox.Hide();

        tutorialCursor.Hide();
        moveCursor.Hide();

        step = tutorialStep;
        // Only these intermission cases touch mana elements; any other step passed in is stored
        // without further setup.
        switch(step)
        {
            case Step.Intermission_AttackToTarget:
                SetDefaultElement(ABILITY_DEFAULT_ELEMENT);
                break;
            case Step.Intermission_Practice1ToBreak:
                SetDefaultElement(BREAK_DEFAULT_ELEMENT);
                break;
            case Step.Intermission_RecoverToSupport:
                SetDefaultElement(SUPPORT_DEFAULT_ELEMENT);
                break;
            // The element lesson's battle and its practice battle both start from the same
            // five-entry list.
            case Step.Intermission_Battle2:
            case Step.Intermission_ElementToPractice3:
                SetDefaultElement(ELEMENT_DEFAULT_ELEMENT);
                break;
            // The job-ability lesson's list; its practice intermission doesn't reload it.
            case Step.Intermission_Battle4:
                SetDefaultElement(JOBABILITY_DEFAULT_ELEMENT);
                break;
        }
    }

    //毎フレーム、前処理
    public bool OnUpdate()
    {
        // While the battle manager is at its default BattleStep value, the tutorial hides itself
        // and reports false. It comes back only through OnInit or SetStep, which reactivate the
        // object.
        if(BattleManager.Instance.GetStep() == default(BattleManager.BattleStep))
        {
            if(gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
            return false;
        }

        // Returns true on the frame a step change is requested in most cases, and on every frame
        // of Ability_ElementDiagram. Steps that advance silently (Break_PlayerAttackLoop,
        // Break_EnemyTurnWait, Support_UseAbilityWait and the two wait-for-Idle steps) return
        // false.
        bool messageBoxShow = false;
        switch(step)
        {
            // Every intermission except the job-ability ones waits for the new battle's first
            // player turn, then moves into the lesson's first step.
            case Step.Intermission_Battle1:
            case Step.Intermission_AttackToTarget:
            case Step.Intermission_AbilityToPractice1:
            case Step.Intermission_Practice1ToBreak:
            case Step.Intermission_BreakToPractice2:
            case Step.Intermission_SupportToElement:
            case Step.Intermission_RecoverToSupport:
            case Step.Intermission_Battle2:
            case Step.Intermission_ElementToPractice3:
            case Step.Intermission_Battle3:
            case Step.Intermission_AutoToPractice4:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.PlayerTurn)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Attack_PlayerAttackLoop:
                // The first lesson's attack loop runs until the battle has a result, then moves to
                // Intermission_AttackToTarget.
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Ability_ChargeElement:
                // Advances once GetManaElementNums()[1] is at least 5. SetStep queued two Water
                // entries of reserved mana for this step.
                if(Ixrelin.Battle.Api.GetManaElementNums()[1] >= 5)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Ability_UseAbilityForWeakenedWait:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Ability_ElementDiagram:
                // Always reports true while the diagram is up; the step itself moves on only
                // through OnClick.
                messageBoxShow = true;
                break;
            case Step.Practice1_BattleLoop:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Break_PlayerAttackLoop:
                // Moves on as soon as the enemy's turn begins; Break_EnemyTurnWait then waits for
                // the player's turn to come back before showing the gauge damage.
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.EnemyTurn)
                    RequestStepNext();
                break;
            case Step.Break_EnemyTurnWait:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.PlayerTurn)
                    RequestStepNext();
                break;
            case Step.Break_UseAbilityForDamageWait:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Practice2_BattleLoop:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Recover_UseRecoveryWait:
                // After the recovery drive, Update moved here on Recast; once the player actor is
                // back to Idle, the recovered-HP explanation follows.
                if(BattleManager.Instance.GetPlayerActor() != null && BattleManager.Instance.GetPlayerActor().State == BattleActor.StateType.Idle)
                {
                    RequestStepNext();
                }
                break;
            case Step.Recover_AttackLoop2:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Support_UseAbilityWait:
                // OnTrigger can also advance this step; if both ask in the same frame, the shared
                // flag still moves it only once.
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.EnemyTurn)
                    RequestStepNext();
                break;
            case Step.Support_PlayerAttackLoop:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Element_UseElementWait:
                if(BattleManager.Instance.GetPlayerActor() != null && BattleManager.Instance.GetPlayerActor().State == BattleActor.StateType.Idle)
                {
                    RequestStepNext();
                }
                break;
            // Both loop steps advance on ResultReady; the step after Element_PlayerAttackLoop2 is
            // Intermission_ElementToPractice3.
            case Step.Element_PlayerAttackLoop:
            case Step.Element_PlayerAttackLoop2:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Practice3_BattleLoop:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Auto_ClickButton:
                // Waits until auto attack is switched on, which only the auto button can do here
                // because SetStep disabled every other input for this step.
                if(Ixrelin.Battle.Api.IsAutoAttack())
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Auto_AutoAttackLoop:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Practice4_BattleLoop:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Intermission_Battle4:
            case Step.Intermission_JobAbilityToPractice5:
                // While the battle menu is being built, sets the player's ManaUseNum every frame
                // to one below that actor's JobAbilityUseManaUseNum, for both the lesson battle
                // and its practice battle. The step advances at the player turn as the other
                // intermissions do.
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.MenuCreateWait)
                {
                    if(BattleManager.Instance.GetPlayerActor() != null)
                        BattleManager.Instance.GetPlayerActor().ManaUseNum = BattleManager.Instance.GetPlayerActor().JobAbilityUseManaUseNum - 1;
                }
                else if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.PlayerTurn)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.JobAbility_UseJobAbilityWait:
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
            case Step.Practice5_BattleLoop:
                // The last practice battle's result leads to End, after which Update deactivates
                // the tutorial.
                if(BattleManager.Instance.GetStep() == BattleManager.BattleStep.ResultReady)
                {
                    RequestStepNext();
                    messageBoxShow = true;
                }
                break;
        }
        return messageBoxShow;
    }

    //毎フレーム、後処理
    public void OnTrigger(BattleTutorialManager.TriggerType trigger)
    {
        // Reacts to battle events of BattleTutorialManager.TriggerType. Ability steps wait for
        // PlayerStartAbility, attack steps and post-ability wait steps for PlayerActionHit, and
        // the break step for EnemyBroken. A match only requests the next step; other triggers, and
        // any trigger in steps not listed, are ignored.
        switch(step)
        {
            // The click that OnClick passes to the card doesn't advance these steps; they move
            // only once the battle reports that the player's ability has started.
            case Step.Break_UseAbilityForBreak:
            case Step.Break_UseAbilityForDamage:
            case Step.Ability_UseAbility:
            case Step.Ability_UseAbilityForWeakened:
            case Step.Support_UseAbility:
            case Step.JobAbility_UseAbility:
            case Step.JobAbility_UseJobAbility:
                if(trigger == BattleTutorialManager.TriggerType.PlayerStartAbility)
                    RequestStepNext();
                break;
            case Step.Break_UseAbilityForBreakWait:
            case Step.Ability_UseAbilityWait:
            case Step.Support_Attack:
            case Step.Support_Attack2:
            case Step.JobAbility_UseAbilityWait:
            case Step.Attack_FirstAttack:
            case Step.Ability_Attack:
                // These steps advance on the first PlayerActionHit, not on the touch passed on by
                // OnPress.
                if(trigger == BattleTutorialManager.TriggerType.PlayerActionHit)
                    RequestStepNext();
                break;
            case Step.Break_PlayerAttackForBreak:
                // The break attack loop ends only when the enemy is actually broken, however many
                // attacks that takes.
                if(trigger == BattleTutorialManager.TriggerType.EnemyBroken)
                    RequestStepNext();
                break;
            case Step.Support_UseAbilityWait:
                // Matches the enum's default value rather than a named trigger; OnUpdate can also
                // move this step on at the enemy turn.
                if(trigger == default(BattleTutorialManager.TriggerType))
                    RequestStepNext();
                break;
        }
    }

    //バトル終了時、処理
    public bool OnBattleResult()
    {
        // Only Practice2_BattleResultWait reacts to the result, moving on to
        // Intermission_SupportToElement, where the next stage's first battle starts. The return
        // value is true only in that case.
        bool messageBoxShow = false;
        switch(step)
        {
            case Step.Practice2_BattleResultWait:
                RequestStepNext();
                messageBoxShow = true;
                break;
        }
        return messageBoxShow;
    }

    /// <summary>
    /// Setting goes through SetStep, so the new step's UI appears and inputs are reset, unlike
    /// OnInit, which only stores the value.
    /// </summary>
    public Step CurrentStep
    {
        set { SetStep(value); }
        get { return step; }
    }

    /// <summary>
    /// Moves to the member declared right after the current one, for example from
    /// Recover_PressElementDrive to Recover_UseRecovery.
    /// </summary>
    public void StepNext()
    {
        SetStep(step + 1);
    }

    /// <summary>
    /// Only records the request; the change happens at the start of the next Update, never inside
    /// the OnUpdate, OnTrigger or OnBattleResult call that asked for it.
    /// </summary>
    private void RequestStepNext()
    {
        requestStepNext = true;
    }

    /// <summary>
    /// Goes back one declared member. In this class it is called only by the three element-ring
    /// steps in Update, and each of them returns to its PressElementDrive step.
    /// </summary>
    public void StepBack()
    {
        SetStep(step - 1);
    }

    /// <summary>
    /// Enters a step: activates the object, hides every widget, turns every battle menu input and
    /// the blocking collider back on, then runs the step's own setup. Because of that reset, each
    /// case only states what differs. A case that shows nothing leaves the screen clear and the
    /// menu usable, but touches still stop at the collider unless the case turns it off.
    /// </summary>
    private void SetStep(Step nextStep)
    {
        // コレクション開放や非表示にした後、Mono～系のメソッドが
        // 動かないように必ずメソッドの最後でオブジェクトを非表示にしてください。
        // 処理順によってどのステップでゲームオブジェクトが表示されるか
        // 判定の調整を行いたい場合は最初に行なってください。
        gameObject.SetActive(true);

        titleMessage.Hide();
        highLightFrame.Hide();
        subHighLightFrame.Hide();
        messageBox.Hide();

        tutorialCursor.Hide();
        moveCursor.Hide();

        // Defaults for every step; the cases below disable only what their lesson needs closed.
        GuiBattleMenu.Instance.EnableAttackCollider = true;
        GuiBattleMenu.Instance.EnableTouchCollider = true;
        GuiBattleMenu.Instance.EnableElementDrive = true;
        GuiBattleMenu.Instance.EnableTargetButton = true;
        GuiBattleMenu.Instance.EnableAutoButton = true;
        for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
        {
            GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = true;
        }
        for(int i = 0; i < GuiBattleMenu.Instance.GetElementDriveButtonCount(); ++i)
        {
            GuiBattleMenu.Instance.GetElementDriveButton(i).UIEnabled = true;
        }

        // With the collider on, touches are filtered through OnClick and OnPress. Practice, ring
        // and button steps switch it off below so input goes straight to the battle menu.
        GetComponent<BoxCollider>().enabled = true;

        step = nextStep;

        // Inset in local units from the screen edge, passed as the x offset of the bottom-left and
        // top-right message boxes.
        float marginY = 10.0f;

        switch(step)
        {
            case Step.Attack_Title:
                // A non-negative second argument is an image id loaded through TutorialUtil, so
                // the box may appear some frames later from GuiBattleMessageBox.Update.
                messageBox.Show("$tuto_50_002", 8015);
                break;
            case Step.Attack_Title2:
                titleMessage.Show("$tuto_50_001", "$tuto_01_000");
                break;
            case Step.Attack_FirstAttack:
                messageBox.Show("$tuto_50_003");
                // Places the box's bottom-left corner 10 units right of the left screen edge and
                // 564 below centre. With swap requested and GetMainMenuSwitch true, it mirrors to
                // the right edge and grows leftward.
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                // Frames the whole touch area with the default updateOnce, so it is placed once.
                // Its rect is what OnPress tests taps against.
                highLightFrame.Show(GuiBattleMenu.Instance.TouchArea.transform, Vector2.zero, new Vector2(GuiBattleMenu.Instance.TouchArea.Width, GuiBattleMenu.Instance.TouchArea.Height));
                // The finger offset is the world vector (-0.15, -0.53) from the right screen edge.
                // It is converted to local units here because the Right anchor adds half the
                // ScreenSize width in local units.
                tutorialCursor.Show(WorldToLocalPos(new Vector2(-0.15f, -0.53f)), UIPositionAnchor.Right, true);
                // Every AddReservedMana batch in this method starts with ClearReservedMana, so
                // each step's queue holds only what that step adds.
                BattleManager.Instance.ClearReservedMana();
                BattleManager.Instance.AddReservedMana(ElementAttributeType.None);
                break;
            case Step.Attack_AttackCount:
                messageBox.Show("$tuto_50_006");
                // Box placed against the player-turn counter's transform, 10 units left and 70 up
                // in local units, with its bottom edge on that point.
                messageBox.SetPosition(GuiBattleMenu.Instance.PlayerTurnObject.transform, new Vector2(-marginY, 70), GuiBattleTutorial.UIPositionType.Bottom);
                highLightFrame.Show(GuiBattleMenu.Instance.PlayerTurnObject.transform, Vector2.zero, new Vector2(150, 60));
                break;
            case Step.Attack_PlayerAttackLoop:
                messageBox.Show("$tuto_50_009");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                highLightFrame.Show(GuiBattleMenu.Instance.TouchArea.transform, Vector2.zero, new Vector2(GuiBattleMenu.Instance.TouchArea.Width, GuiBattleMenu.Instance.TouchArea.Height));
                // Second frame on the turn counter while the main frame keeps the touch area for
                // OnPress.
                subHighLightFrame.Show(GuiBattleMenu.Instance.PlayerTurnObject.transform, Vector2.zero, new Vector2(150, 60));
                tutorialCursor.Show(WorldToLocalPos(new Vector2(-0.15f, -0.53f)), UIPositionAnchor.Right, true);
                BattleManager.Instance.ClearReservedMana();
                BattleManager.Instance.AddReservedMana(ElementAttributeType.None);
                // Five None entries here, against one in Attack_FirstAttack; the loop lasts until
                // OnUpdate sees ResultReady.
                BattleManager.Instance.AddReservedMana(ElementAttributeType.None);
                BattleManager.Instance.AddReservedMana(ElementAttributeType.None);
                BattleManager.Instance.AddReservedMana(ElementAttributeType.None);
                BattleManager.Instance.AddReservedMana(ElementAttributeType.None);
                break;
            case Step.Intermission_AttackToTarget:
                break;
            case Step.Target_Title:
                // Picks the first listed enemy that is non-null, active and not already targeted,
                // and makes it the current target before the title plays.
                List<BattleActor> actorList = BattleManager.Instance.GetActorList();
                for(int i = 0; i < actorList.Count; i++)
                {
                    BattleActor actor = actorList[i];
                    if(actor != null && actor.IsEnemy() && actor.IsActive() && actor != BattleManager.Instance.GetTargetActor())
                    {
                        targetActor = actor;
                        break;
                    }
                }
                // With no such enemy, the current target stays as it was and targetActor keeps
                // whatever it held before.
                if(targetActor != null)
                    BattleManager.Instance.SetCurrentTarget(targetActor);
                titleMessage.Show("$tuto_51_001", "$tuto_01_000");
                BattleManager.Instance.ClearReservedMana();
                break;
            case Step.Target_StartTargetView:
                messageBox.Show("$tuto_51_003");
                messageBox.SetPosition(GuiBattleMenu.Instance.TargetButtonObject.transform, new Vector2(0.0f, 150.0f), GuiBattleTutorial.UIPositionType.Bottom);
                // Frame with swap on and updateOnce false, so it mirrors when GetMainMenuSwitch is
                // true and is re-placed every frame. OnClick passes a tap inside it to the target
                // button.
                highLightFrame.Show(GuiBattleMenu.Instance.TargetButtonObject.transform, Vector3.zero, new Vector2(190, 76), false, true);
                // Finger at (71.5, 18) local units from the button's position, mirrored in the
                // same way.
                tutorialCursor.Show(GuiBattleMenu.Instance.TargetButtonObject.transform, new Vector2(71.5f, 18.0f), true);
                break;
            case Step.Target_ChangeTargetFirst:
                messageBox.Show("$tuto_51_004");
                messageBox.SetPosition(new Vector2(0.0f, -300.0f), UIPositionType.Top);
                // Searches again. Since Target_Title just made its pick the current target, this
                // finds a different enemy, and that is the one Update waits for.
                actorList = BattleManager.Instance.GetActorList();
                for(int i = 0; i < actorList.Count; i++)
                {
                    BattleActor actor = actorList[i];
                    if(actor != null && actor.IsEnemy() && actor.IsActive()  && actor != BattleManager.Instance.GetTargetActor())
                    {
                        targetActor = actor;
                        break;
                    }
                }
                if(targetActor != null)
                    highLightFrame.Show(targetActor, false);
                // The cursor sits at the frame's bottom-right corner plus (-32, 24) local units
                // and follows the frame each frame. If no enemy was found, the frame's rect is
                // still the full screen left by Hide.
                tutorialCursor.Show(highLightFrame, new Vector2(-32.0f, 24.0f), UIPositionAnchor.Bottom | UIPositionAnchor.Right, true, false);
                break;
            case Step.Target_EndTargetView:
                messageBox.Show("$tuto_51_005");
                messageBox.SetPosition(GuiBattleMenu.Instance.TargetButtonObject.transform, new Vector2(0.0f, 150.0f), GuiBattleTutorial.UIPositionType.Bottom);
                highLightFrame.Show(GuiBattleMenu.Instance.TargetButtonObject.transform, Vector2.zero, new Vector2(190, 76));
                tutorialCursor.Show(GuiBattleMenu.Instance.TargetButtonObject.transform, new Vector2(71.5f, 18.0f), true);
                break;
            case Step.Ability_Title:
                titleMessage.Show("$tuto_52_001", "$tuto_01_000");
                break;
            case Step.Ability_Attack:
                messageBox.Show("$tuto_52_003");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                highLightFrame.Show(GuiBattleMenu.Instance.TouchArea.transform, Vector2.zero, new Vector2(GuiBattleMenu.Instance.TouchArea.Width, GuiBattleMenu.Instance.TouchArea.Height));
                BattleManager.Instance.ClearReservedMana();
                // A single Earth entry for the attack that introduces element gain.
                BattleManager.Instance.AddReservedMana(ElementAttributeType.Earth);
                tutorialCursor.Show(WorldToLocalPos(new Vector2(-0.15f, -0.53f)), UIPositionAnchor.Right, true);
                break;
            case Step.Ability_AddElement:
                messageBox.Show("$tuto_52_004");
                messageBox.SetPosition(GuiBattleMenu.Instance.ElementListObject.transform, new Vector2(0.0f, 750.0f), GuiBattleTutorial.UIPositionType.Top);
                // Frame offset and size in local units from the element list's transform, 1050
                // wide by 90 high, raised 810 above it.
                highLightFrame.Show(GuiBattleMenu.Instance.ElementListObject.transform, new Vector2(-2.0f, 810.0f), new Vector2(1050.0f, 90.0f));
                break;
            case Step.Ability_UsableAbility:
                messageBox.Show("$tuto_52_005");
                messageBox.SetPosition(new Vector2(-210.0f, 450.0f), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                highLightFrame.Show(GuiBattleMenu.Instance.ElementListObject.transform, new Vector2(-180.0f, 810.0f), new Vector2(260.0f, 90.0f));
                // Card 0 is the usable example and card 2 the unusable one in the next step; these
                // small frames mirror with swap and are placed once.
                subHighLightFrame.Show(GuiBattleMenu.Instance.GetCardAbility(0).transform, new Vector2(-72.0f, -34.0f), new Vector2(62.4f, 125.0f), true, false);
                break;
            case Step.Ability_UnusableAbility:
                messageBox.Show("$tuto_52_006");
                messageBox.SetPosition(new Vector2(-100.0f, 50.0f), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                highLightFrame.Show(GuiBattleMenu.Instance.ElementListObject.transform, new Vector2(-390.0f, 810.0f), new Vector2(200.0f, 90.0f));
                subHighLightFrame.Show(GuiBattleMenu.Instance.GetCardAbility(2).transform, new Vector2(-72.0f, -34.0f), new Vector2(62.4f, 125.0f), true, false);
                break;
            case Step.Ability_UseAbility:
                messageBox.Show("$tuto_52_007");
                // Top-right anchored box, 10 units in from the right edge and 245 above centre.
                messageBox.SetPosition(new Vector2(-marginY, 245), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                // updateOnce false on both the frame and the cursor keeps them on card 0 each
                // frame; OnClick passes a tap inside this frame to that card.
                highLightFrame.Show(GuiBattleMenu.Instance.GetCardAbility(0).transform, Vector2.zero, new Vector2(200.0f, 200.0f), false, false);
                // The world vector (-0.02, 0.06) is turned into local units here and back into
                // world units by the cursor before being added, so the net offset is that world
                // vector.
                tutorialCursor.Show(GuiBattleMenu.Instance.GetCardAbility(0).transform, WorldToLocalPos(new Vector2(-0.02f, 0.06f)), true, false);
                break;
            case Step.Ability_UseAbilityWait:
                break;
            case Step.Ability_AttackFlow:
                messageBox.Show("$tuto_52_008", 8000);
                break;
            case Step.Ability_ChargeElement:
                messageBox.Show("$tuto_52_009");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                highLightFrame.Show(GuiBattleMenu.Instance.TouchArea.transform, Vector2.zero, new Vector2(GuiBattleMenu.Instance.TouchArea.Width, GuiBattleMenu.Instance.TouchArea.Height));
                tutorialCursor.Show(WorldToLocalPos(new Vector2(-0.15f, -0.53f)), UIPositionAnchor.Right, true);
                BattleManager.Instance.ClearReservedMana();
                // Two Water entries queued for the charging attacks; OnUpdate advances once
                // GetManaElementNums()[1] reaches 5.
                BattleManager.Instance.AddReservedMana(ElementAttributeType.Water);
                BattleManager.Instance.AddReservedMana(ElementAttributeType.Water);
                break;
            case Step.Ability_UseAbilityForWeakened:
                messageBox.Show("$tuto_52_010");
                messageBox.SetPosition(new Vector2(-marginY, -165), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                // Card 2 this time, with the same frame size and cursor offset as the card 0 step.
                highLightFrame.Show(GuiBattleMenu.Instance.GetCardAbility(2).transform, Vector2.zero, new Vector2(200.0f, 200.0f), false, false);
                tutorialCursor.Show(GuiBattleMenu.Instance.GetCardAbility(2).transform, WorldToLocalPos(new Vector2(-0.02f, 0.06f)), true, false);
                break;
            case Step.Ability_UseAbilityForWeakenedWait:
                break;
            case Step.Ability_ElementDiagram:
                // Ability_ElementDiagram shows an image box and is left with a tap through
                // OnClick.
                messageBox.Show("$tuto_52_011", 8001);
                break;
            case Step.Intermission_AbilityToPractice1:
                break;
            case Step.Practice1_BattleLoop:
                messageBox.Show("$tuto_53_003");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                // Practice input setup: attacks, touches, target button and all cards on, element
                // drive and auto off, and the collider off so the battle menu gets touches
                // directly.
                GuiBattleMenu.Instance.EnableAttackCollider = true;
                GuiBattleMenu.Instance.EnableTouchCollider = true;
                GuiBattleMenu.Instance.EnableElementDrive = false;
                GuiBattleMenu.Instance.EnableTargetButton = true;
                GuiBattleMenu.Instance.EnableAutoButton = false;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = true;
                }
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.Intermission_Practice1ToBreak:
                break;
            case Step.Break_Title:
                titleMessage.Show("$tuto_54_001", "$tuto_01_000");
                break;
            case Step.Break_Introduction:
                messageBox.Show("$tuto_54_003");
                messageBox.SetPosition(new Vector2(0.0f, 480.0f), GuiBattleTutorial.UIPositionType.Top);
                // Frames enemy gauge 0 and then squashes the new frame to 60% height. AddSizeScale
                // has to come after Show, because Show builds a fresh frame.
                highLightFrame.Show(GuiBattleMenu.Instance.GetBattleEnemyGauge(0).transform, new Vector2(-12.0f, -17.0f), new Vector2(250.0f, 60.0f), false, false);
                highLightFrame.AddSizeScale(new Vector2(1.0f, 0.6f));
                break;
            case Step.Break_PlayerAttackLoop:
                messageBox.Show("$tuto_54_004");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                highLightFrame.Show(GuiBattleMenu.Instance.TouchArea.transform, Vector2.zero, new Vector2(GuiBattleMenu.Instance.TouchArea.Width, GuiBattleMenu.Instance.TouchArea.Height));
                tutorialCursor.Show(WorldToLocalPos(new Vector2(-0.15f, -0.53f)), UIPositionAnchor.Right, true);
                BattleManager.Instance.ClearReservedMana();
                // One Earth entry for the gauge-damage attack.
                BattleManager.Instance.AddReservedMana(ElementAttributeType.Earth);
                break;
            case Step.Break_EnemyTurnWait:
                break;
            case Step.Break_AttackBPDamage:
                messageBox.Show("$tuto_54_005");
                messageBox.SetPosition(new Vector2(0.0f, 480.0f), GuiBattleTutorial.UIPositionType.Top);
                highLightFrame.Show(GuiBattleMenu.Instance.GetBattleEnemyGauge(0).transform, new Vector2(-12.0f, -17.0f), new Vector2(250.0f, 60.0f), false, false);
                highLightFrame.AddSizeScale(new Vector2(1.0f, 0.6f));
                break;
            case Step.Break_UseAbilityForBreak:
                messageBox.Show("$tuto_54_006");
                messageBox.SetPosition(new Vector2(-marginY, 245), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                highLightFrame.Show(GuiBattleMenu.Instance.GetCardAbility(0).transform, Vector2.zero, new Vector2(200.0f, 200.0f), false, false);
                tutorialCursor.Show(GuiBattleMenu.Instance.GetCardAbility(0).transform, WorldToLocalPos(new Vector2(-0.02f, 0.06f)), true, false);
                break;
            case Step.Break_UseAbilityForBreakWait:
                break;
            case Step.Break_AbilityBPDamage:
                messageBox.Show("$tuto_54_007", 8002);
                // Same gauge frame as Break_Introduction but 12 units higher and without the
                // height scaling.
                highLightFrame.Show(GuiBattleMenu.Instance.GetBattleEnemyGauge(0).transform, new Vector2(-12.0f, -5.0f), new Vector2(250.0f, 60.0f), false, false);
                break;
            case Step.Break_PlayerAttackForBreak:
                messageBox.Show("$tuto_54_008");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                highLightFrame.Show(GuiBattleMenu.Instance.TouchArea.transform, Vector2.zero, new Vector2(GuiBattleMenu.Instance.TouchArea.Width, GuiBattleMenu.Instance.TouchArea.Height));
                // The gauge stays framed by the second frame, while the touch area keeps the main
                // frame that OnPress tests.
                subHighLightFrame.Show(GuiBattleMenu.Instance.GetBattleEnemyGauge(0).transform, new Vector2(-12.0f, -17.0f), new Vector2(250.0f, 60.0f), false, false);
                subHighLightFrame.AddSizeScale(new Vector2(1.0f, 0.6f));
                tutorialCursor.Show(WorldToLocalPos(new Vector2(-0.15f, -0.53f)), UIPositionAnchor.Right, true);
                BattleManager.Instance.ClearReservedMana();
                // One Water entry for the attack loop that lasts until OnTrigger reports
                // EnemyBroken.
                BattleManager.Instance.AddReservedMana(ElementAttributeType.Water);
                break;
            case Step.Break_EnemyBroken:
                messageBox.Show("$tuto_54_010");
                messageBox.SetPosition(new Vector2(0.0f, 480.0f), GuiBattleTutorial.UIPositionType.Top);
                // Frames the battle menu's finger cursor object, 120 by 100 local units, placed
                // once.
                highLightFrame.Show(GuiBattleMenu.Instance.FingerCursorObject.transform, Vector3.zero, new Vector2(120, 100), false, false);
                break;
            case Step.Break_UseAbilityForDamage:
                messageBox.Show("$tuto_54_011");
                messageBox.SetPosition(new Vector2(-marginY, -165), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                highLightFrame.Show(GuiBattleMenu.Instance.GetCardAbility(2).transform, Vector2.zero, new Vector2(200.0f, 200.0f), false, false);
                tutorialCursor.Show(GuiBattleMenu.Instance.GetCardAbility(2).transform, WorldToLocalPos(new Vector2(-0.02f, 0.06f)), true, false);
                break;
            case Step.Break_UseAbilityForDamageWait:
                break;
            case Step.Intermission_BreakToPractice2:
                break;
            case Step.Practice2_BattleLoop:
                messageBox.Show("$tuto_55_003");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                // Same input setup as Practice1_BattleLoop.
                GuiBattleMenu.Instance.EnableAttackCollider = true;
                GuiBattleMenu.Instance.EnableTouchCollider = true;
                GuiBattleMenu.Instance.EnableElementDrive = false;
                GuiBattleMenu.Instance.EnableTargetButton = true;
                GuiBattleMenu.Instance.EnableAutoButton = false;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = true;
                }
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.Practice2_BattleResultWait:
                break;
            case Step.Intermission_SupportToElement:
                break;
            case Step.Support_Title:
                titleMessage.Show("$tuto_56_001", "$tuto_01_000");
                break;
            case Step.Support_Attack:
            case Step.Support_Attack2:
                messageBox.Show("$tuto_56_003");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                highLightFrame.Show(GuiBattleMenu.Instance.TouchArea.transform, Vector2.zero, new Vector2(GuiBattleMenu.Instance.TouchArea.Width, GuiBattleMenu.Instance.TouchArea.Height));
                tutorialCursor.Show(WorldToLocalPos(new Vector2(-0.15f, -0.53f)), UIPositionAnchor.Right, true);
                BattleManager.Instance.ClearReservedMana();
                // Support_Attack and Support_Attack2 share this setup; OnTrigger advances each one
                // on PlayerActionHit.
                BattleManager.Instance.AddReservedMana(ElementAttributeType.Recovery);
                break;
            case Step.Support_PopLifeElement:
                messageBox.Show("$tuto_56_004");
                messageBox.SetPosition(GuiBattleMenu.Instance.ElementListObject.transform, new Vector2(0.0f, 750.0f), GuiBattleTutorial.UIPositionType.Top);
                highLightFrame.Show(GuiBattleMenu.Instance.ElementListObject.transform, new Vector2(-2.0f, 810.0f), new Vector2(1050.0f, 90.0f));
                break;
            case Step.Support_UseAbility:
                messageBox.Show("$tuto_56_005");
                messageBox.SetPosition(new Vector2(-marginY, -575), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                // Card 4 is the ability this lesson uses; OnClick passes a tap inside this frame
                // to it.
                highLightFrame.Show(GuiBattleMenu.Instance.GetCardAbility(4).transform, Vector2.zero, new Vector2(200.0f, 200.0f), false, false);
                tutorialCursor.Show(GuiBattleMenu.Instance.GetCardAbility(4).transform, WorldToLocalPos(new Vector2(-0.02f, 0.06f)), true, false);
                break;
            case Step.Support_UseAbilityWait:
                break;
            case Step.Support_UseAbilityWait2:
                messageBox.Show("$tuto_56_005a");
                messageBox.SetPosition(new Vector2(-80.0f, -550.0f), UIPositionType.Bottom | UIPositionType.Right, UIPositionAnchor.Right, true);
                // Second frame on the player's first state icon, 75 by 75 local units.
                subHighLightFrame.Show(GuiBattleMenu.Instance.PlayerState.GetStateIconObject(0).transform, Vector3.zero, new Vector2(75.0f, 75.0f));
                break;
            case Step.Support_ChargeTurn:
                messageBox.Show("$tuto_56_006");
                // Small 72 by 72 frame on the card's corner at (-58, 58), mirrored with swap.
                highLightFrame.Show(GuiBattleMenu.Instance.GetCardAbility(4).transform, new Vector2(-58.0f, 58.0f), new Vector2(72.0f, 72.0f), true, false);
                messageBox.SetPosition(new Vector2(-80.0f, -600.0f), UIPositionType.Bottom | UIPositionType.Right, UIPositionAnchor.Right, true);
                break;
            case Step.Support_PlayerAttackLoop:
                messageBox.Show("$tuto_56_007");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                GuiBattleMenu.Instance.EnableAttackCollider = true;
                GuiBattleMenu.Instance.EnableTouchCollider = true;
                GuiBattleMenu.Instance.EnableElementDrive = true;
                GuiBattleMenu.Instance.EnableTargetButton = false;
                GuiBattleMenu.Instance.EnableAutoButton = false;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = true;
                }
                // Only Recovery element drive buttons stay usable; every other drive button is
                // disabled for this loop.
                for(int i = 0; i < GuiBattleMenu.Instance.GetElementDriveButtonCount(); ++i)
                {
                    GuiBattleRecastElement recastElement = GuiBattleMenu.Instance.GetElementDriveButton(i);
                    if(recastElement.ElementType != ElementAttributeType.Recovery)
                        recastElement.UIEnabled = false;
                }
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.Intermission_RecoverToSupport:
                break;
            case Step.Recover_Title:
                titleMessage.Show("$tuto_57_001", "$tuto_01_000");
                break;
            case Step.Recover_Introduction:
                messageBox.Show("$tuto_57_002");
                break;
            case Step.Recover_PressElementDrive:
                messageBox.Show("$tuto_57_003");
                // Only the element ring and its Recovery buttons respond. Attack, touch, target,
                // auto and all cards are off, and the collider is off so the ring gets the press.
                // Update advances once the ring menu opens.
                messageBox.SetPosition(new Vector2(-320.0f, -680.0f), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                highLightFrame.Show(GuiBattleMenu.Instance.ElementRing.transform, Vector2.zero, new Vector2(208.0f, 208.0f));
                GuiBattleMenu.Instance.EnableAttackCollider = false;
                GuiBattleMenu.Instance.EnableTouchCollider = false;
                GuiBattleMenu.Instance.EnableElementDrive = true;
                GuiBattleMenu.Instance.EnableTargetButton = false;
                GuiBattleMenu.Instance.EnableAutoButton = false;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = false;
                }
                for(int i = 0; i < GuiBattleMenu.Instance.GetElementDriveButtonCount(); ++i)
                {
                    GuiBattleRecastElement recastElement = GuiBattleMenu.Instance.GetElementDriveButton(i);
                    if(recastElement.ElementType != ElementAttributeType.Recovery)
                        recastElement.UIEnabled = false;
                }
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.Recover_UseRecovery:
                messageBox.Show("$tuto_57_004");
                messageBox.SetPosition(new Vector2(-420.0f, -680.0f), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                // Sliding finger from the ring's centre to element drive button 3. Both are world
                // positions sent through WorldToLocalPos because Show converts them back with
                // LocalToWorldPos.
                moveCursor.Show(WorldToLocalPos(GuiBattleMenu.Instance.ElementRing.transform.position), WorldToLocalPos(GuiBattleMenu.Instance.GetElementDriveButton(3).buttonSprite.transform.position), 1.0f, 0.5f);
                GuiBattleMenu.Instance.EnableAttackCollider = false;
                GuiBattleMenu.Instance.EnableTouchCollider = false;
                GuiBattleMenu.Instance.EnableElementDrive = true;
                GuiBattleMenu.Instance.EnableTargetButton = false;
                GuiBattleMenu.Instance.EnableAutoButton = false;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = false;
                }
                for(int i = 0; i < GuiBattleMenu.Instance.GetElementDriveButtonCount(); ++i)
                {
                    GuiBattleRecastElement recastElement = GuiBattleMenu.Instance.GetElementDriveButton(i);
                    if(recastElement.ElementType != ElementAttributeType.Recovery)
                        recastElement.UIEnabled = false;
                }
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.Recover_UseRecoveryWait:
                break;
            case Step.Recover_Recovered:
                messageBox.Show("$tuto_57_005");
                // Bottom-anchored box 50 right and 250 up from the bottom edge, with its bottom
                // edge on that point.
                messageBox.SetPosition(new Vector2(50.0f, 250.0f), GuiBattleTutorial.UIPositionType.Bottom, GuiBattleTutorial.UIPositionAnchor.Bottom, true);
                // Frames the HP gauge so the player sees the recovered amount.
                highLightFrame.Show(GuiBattleMenu.Instance.HpGauge.transform, new Vector2(0.0f, 10.0f), new Vector2(550.0f, 80.0f));
                break;
            case Step.Recover_AttackLoop2:
                messageBox.Show("$tuto_57_006");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                GuiBattleMenu.Instance.EnableAttackCollider = true;
                GuiBattleMenu.Instance.EnableTouchCollider = true;
                GuiBattleMenu.Instance.EnableElementDrive = true;
                GuiBattleMenu.Instance.EnableTargetButton = false;
                GuiBattleMenu.Instance.EnableAutoButton = false;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = true;
                }
                for(int i = 0; i < GuiBattleMenu.Instance.GetElementDriveButtonCount(); ++i)
                {
                    GuiBattleRecastElement recastElement = GuiBattleMenu.Instance.GetElementDriveButton(i);
                    if(recastElement.ElementType != ElementAttributeType.Recovery)
                        recastElement.UIEnabled = false;
                }
                GetComponent<BoxCollider>().enabled = false;
                BattleManager.Instance.ClearReservedMana();
                // One Recovery entry for the closing attack loop of this battle.
                BattleManager.Instance.AddReservedMana(ElementAttributeType.Recovery);
                break;
            case Step.Intermission_Battle2:
                break;
            case Step.Element_Title:
                titleMessage.Show("$tuto_58_001", "$tuto_01_000");
                break;
            case Step.Element_PressElementDrive:
                messageBox.Show("$tuto_58_003");
                messageBox.SetPosition(new Vector2(-320.0f, -680.0f), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                highLightFrame.Show(GuiBattleMenu.Instance.ElementRing.transform, Vector2.zero, new Vector2(208.0f, 208.0f));
                GuiBattleMenu.Instance.EnableAttackCollider = false;
                GuiBattleMenu.Instance.EnableTouchCollider = false;
                GuiBattleMenu.Instance.EnableElementDrive = true;
                GuiBattleMenu.Instance.EnableTargetButton = false;
                GuiBattleMenu.Instance.EnableAutoButton = false;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = false;
                }
                for(int i = 0; i < GuiBattleMenu.Instance.GetElementDriveButtonCount(); ++i)
                {
                    GuiBattleRecastElement recastElement = GuiBattleMenu.Instance.GetElementDriveButton(i);
                    // Sets UIEnabled both ways, so only Water drive buttons are usable.
                    if(recastElement.ElementType != ElementAttributeType.Water)
                        recastElement.UIEnabled = false;
                    else
                        recastElement.UIEnabled = true;
                }
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.Element_UseElement:
                messageBox.Show("$tuto_58_004");
                messageBox.SetPosition(new Vector2(-420.0f, -680.0f), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                // Finger slides to drive button 1 instead of button 3 in the recovery lesson.
                moveCursor.Show(WorldToLocalPos(GuiBattleMenu.Instance.ElementRing.transform.position), WorldToLocalPos(GuiBattleMenu.Instance.GetElementDriveButton(1).buttonSprite.transform.position), 1.0f, 0.5f);
                GuiBattleMenu.Instance.EnableAttackCollider = false;
                GuiBattleMenu.Instance.EnableTouchCollider = false;
                GuiBattleMenu.Instance.EnableElementDrive = true;
                GuiBattleMenu.Instance.EnableTargetButton = false;
                GuiBattleMenu.Instance.EnableAutoButton = false;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = false;
                }
                for(int i = 0; i < GuiBattleMenu.Instance.GetElementDriveButtonCount(); ++i)
                {
                    GuiBattleRecastElement recastElement = GuiBattleMenu.Instance.GetElementDriveButton(i);
                    if(recastElement.ElementType != ElementAttributeType.Water)
                        recastElement.UIEnabled = false;
                    else
                        recastElement.UIEnabled = true;
                }
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.Element_UseElementWait:
                break;
            case Step.Element_AffectState:
                messageBox.Show("$tuto_58_005");
                messageBox.SetPosition(new Vector2(-80.0f, -500.0f), UIPositionType.Bottom | UIPositionType.Right, UIPositionAnchor.Right, true);
                // After the drive was used and the actor returned to Idle, the player's first
                // state icon is framed.
                subHighLightFrame.Show(GuiBattleMenu.Instance.PlayerState.GetStateIconObject(0).transform, Vector3.zero, new Vector2(75.0f, 75.0f));
                break;
            case Step.Element_ResistElement:
                messageBox.Show("$tuto_58_006");
                messageBox.SetPosition(new Vector2(-80.0f, -550.0f), UIPositionType.Bottom | UIPositionType.Right, UIPositionAnchor.Right, true);
                subHighLightFrame.Show(GuiBattleMenu.Instance.PlayerState.GetStateIconObject(0).transform, Vector3.zero, new Vector2(75.0f, 75.0f));
                break;
            case Step.Element_ElementGauge:
                messageBox.Show("$tuto_58_007");
                messageBox.SetPosition(new Vector2(-80.0f, -550.0f), UIPositionType.Bottom | UIPositionType.Right, UIPositionAnchor.Right, true);
                // Frames the ring once more, 208 by 208 local units, for the gauge explanation.
                highLightFrame.Show(GuiBattleMenu.Instance.ElementRing.transform, Vector3.zero, new Vector2(208.0f, 208.0f));
                break;
            case Step.Element_PlayerAttackLoop:
                messageBox.Show("$tuto_58_011");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                // Only auto is turned off here; every other input keeps the defaults from the top
                // of SetStep.
                GuiBattleMenu.Instance.EnableAutoButton = false;
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.Element_PlayerAttackLoop2:
                // No new UI. The reset hid the previous box, so this loop runs with a clear screen
                // until the next ResultReady.
                break;
            case Step.Intermission_ElementToPractice3:
                break;
            case Step.Practice3_BattleLoop:
                messageBox.Show("$tuto_59_003");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                GuiBattleMenu.Instance.EnableAutoButton = false;
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.Intermission_Battle3:
                break;
            case Step.Auto_Title:
                titleMessage.Show("$tuto_60_001", "$tuto_01_000");
                break;
            case Step.Auto_ClickButton:
                messageBox.Show("$tuto_60_003");
                messageBox.SetPosition(GuiBattleMenu.Instance.AutoButtonObject.transform, new Vector2(0.0f, 100.0f), GuiBattleTutorial.UIPositionType.Bottom);
                tutorialCursor.Show(GuiBattleMenu.Instance.AutoButtonObject.transform, new Vector2(71.5f, 18.0f), true);
                GuiBattleMenu.Instance.EnableAttackCollider = false;
                GuiBattleMenu.Instance.EnableTouchCollider = false;
                GuiBattleMenu.Instance.EnableElementDrive = false;
                GuiBattleMenu.Instance.EnableTargetButton = false;
                // Auto is the only input left on, so OnUpdate's IsAutoAttack check can only be
                // satisfied by this button.
                GuiBattleMenu.Instance.EnableAutoButton = true;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = false;
                }
                GetComponent<BoxCollider>().enabled = false;
                // Frame around the auto button, re-placed each frame and mirrored like the
                // target-button frame.
                highLightFrame.Show(GuiBattleMenu.Instance.AutoButtonObject.transform, Vector2.zero, new Vector2(190, 76), false, true);
                break;
            case Step.Auto_AutoAttackLoop:
                messageBox.Show("$tuto_60_008");
                messageBox.SetPosition(new Vector2(marginY, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.Intermission_AutoToPractice4:
                break;
            case Step.Practice4_BattleLoop:
                // No Show comes before this and the reset left the box in status None, so this
                // call only stores the position in the box's pending fields.
                messageBox.SetPosition(new Vector2(20.0f, -564), UIPositionType.Bottom | UIPositionType.Left, GuiBattleTutorial.UIPositionAnchor.Left, true);
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.Intermission_Battle4:
                break;
            case Step.JobAbility_Title:
                titleMessage.Show("$tuto_62_001", "$tuto_01_000");
                break;
            case Step.JobAbility_Gauge:
                messageBox.Show("$tuto_62_003");
                // Box and frame sit 300 units left of the ring's transform, and both mirror when
                // GetMainMenuSwitch is true.
                messageBox.SetPosition(GuiBattleMenu.Instance.ElementRing.transform, new Vector2(-300.0f, 81.0f), GuiBattleTutorial.UIPositionType.Bottom, true);
                highLightFrame.Show(GuiBattleMenu.Instance.ElementRing.transform, new Vector2(-300.0f, -19.0f), new Vector2(360.0f, 26.0f), true);
                break;
            case Step.JobAbility_UseAbility:
                messageBox.Show("$tuto_62_005");
                messageBox.SetPosition(new Vector2(-8.0f, 245.0f), UIPositionType.Top | UIPositionType.Right, UIPositionAnchor.Right, true);
                highLightFrame.Show(GuiBattleMenu.Instance.GetCardAbility(0).transform, Vector2.zero, new Vector2(200.0f, 200.0f), false, false);
                tutorialCursor.Show(GuiBattleMenu.Instance.GetCardAbility(0).transform, WorldToLocalPos(new Vector2(-0.02f, 0.06f)), true, false);
                GuiBattleMenu.Instance.EnableAttackCollider = false;
                GuiBattleMenu.Instance.EnableTouchCollider = false;
                GuiBattleMenu.Instance.EnableElementDrive = false;
                GuiBattleMenu.Instance.EnableTargetButton = false;
                GuiBattleMenu.Instance.EnableAutoButton = false;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    // Card 0 keeps the enabled state set at the top of SetStep; every other card
                    // is disabled.
                    if(i == 0)
                        continue;
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = false;
                }
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.JobAbility_UseAbilityWait:
                break;
            case Step.JobAbility_FullGauge:
                messageBox.Show("$tuto_62_006");
                messageBox.SetPosition(GuiBattleMenu.Instance.ElementRing.transform, new Vector2(-300.0f, 81.0f), GuiBattleTutorial.UIPositionType.Bottom, true);
                highLightFrame.Show(GuiBattleMenu.Instance.ElementRing.transform, new Vector2(-300.0f, -19.0f), new Vector2(360.0f, 26.0f), true);
                break;
            case Step.JobAbility_PressElementDrive:
                messageBox.Show("$tuto_62_007");
                messageBox.SetPosition(new Vector2(-420.0f, -764.0f), UIPositionType.Bottom | UIPositionType.Right, UIPositionAnchor.Right, true);
                GuiBattleMenu.Instance.EnableAttackCollider = false;
                GuiBattleMenu.Instance.EnableTouchCollider = false;
                GuiBattleMenu.Instance.EnableElementDrive = true;
                GuiBattleMenu.Instance.EnableTargetButton = false;
                GuiBattleMenu.Instance.EnableAutoButton = false;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = false;
                }
                for(int i = 0; i < GuiBattleMenu.Instance.GetElementDriveButtonCount(); ++i)
                {
                    // Every drive button is off while the drive itself stays enabled, so the ring
                    // can still open.
                    GuiBattleMenu.Instance.GetElementDriveButton(i).UIEnabled = false;
                }
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.JobAbility_UseJobAbility:
                messageBox.Show("$tuto_62_009");
                messageBox.SetPosition(new Vector2(-420.0f, -764.0f), UIPositionType.Bottom | UIPositionType.Right, UIPositionAnchor.Right, true);
                // Finger slides from the ring's centre to the job-ability entry held by the ring's
                // recast element manager.
                moveCursor.Show(WorldToLocalPos(GuiBattleMenu.Instance.ElementRing.transform.position), WorldToLocalPos(GuiBattleMenu.Instance.ElementRing.recastElementManager.jobAbility.transform.position), 1.0f, 0.5f);
                GuiBattleMenu.Instance.EnableAttackCollider = false;
                GuiBattleMenu.Instance.EnableTouchCollider = false;
                GuiBattleMenu.Instance.EnableElementDrive = true;
                GuiBattleMenu.Instance.EnableTargetButton = false;
                GuiBattleMenu.Instance.EnableAutoButton = false;
                for(int i = 0; i < GuiBattleMenu.Instance.CardAbilityCount; ++i)
                {
                    GuiBattleMenu.Instance.GetCardAbility(i).UIEnabled = false;
                }
                for(int i = 0; i < GuiBattleMenu.Instance.GetElementDriveButtonCount(); ++i)
                {
                    GuiBattleMenu.Instance.GetElementDriveButton(i).UIEnabled = false;
                }
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.JobAbility_UseJobAbilityWait:
                break;
            case Step.Intermission_JobAbilityToPractice5:
                break;
            case Step.Practice5_BattleLoop:
                // The last practice battle only turns the collider off, so the whole menu works
                // directly; OnUpdate moves to End on ResultReady.
                GetComponent<BoxCollider>().enabled = false;
                break;
            case Step.End:
                gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Converts the current UICamera touch from screen pixels into the GUI camera's world space,
    /// then multiplies by half the full-HD height. This gives the same local units that FrameRect
    /// uses. For a full-HD height of 1080, a touch at world point (0.5, -0.25) becomes (270, -135).
    /// </summary>
    private Vector3 GetTouchPos()
    {
        float fullHDHeightHalf = Util.GetFullHDSize().y / 2.0f;
        Vector3 touchPos = (Vector3)Ixrelin.Gui.GuiManager.Instance.GetCamera().ScreenToWorldPoint(UICamera.currentTouch.pos) * fullHDHeightHalf;
        return touchPos;
    }

    /// <summary>
    /// Centre and size are in the collider's local space; the zero depth makes it a flat rectangle.
    /// </summary>
    private void SetBoxCollider(Vector3 center, Vector2 size)
    {
        BoxCollider boxcollider = gameObject.GetComponent<BoxCollider>();
        boxcollider.center = center;
        boxcollider.size = new Vector3(size.x, size.y, 0.0f);
    }

    /// <summary>
    /// Handles the UICamera click on this object's collider. Explanation steps move on with a tap
    /// anywhere. Steps that ask for a specific button pass the click on to that control with
    /// SendMessage, but only when the touch is inside highLightFrame's rect; taps elsewhere are
    /// swallowed. The passed-on click doesn't advance these steps itself; Update or OnTrigger does
    /// that once the battle reacts.
    /// </summary>
    private void OnClick()
    {
        switch(step)
        {
            case Step.Ability_AddElement:
            case Step.Ability_UsableAbility:
            case Step.Ability_UnusableAbility:
            case Step.Ability_AttackFlow:
            case Step.Ability_ElementDiagram:
            case Step.Break_Introduction:
            case Step.Break_AttackBPDamage:
            case Step.Break_AbilityBPDamage:
            case Step.Break_EnemyBroken:
            case Step.Support_PopLifeElement:
            case Step.Support_UseAbilityWait2:
            case Step.Support_ChargeTurn:
            case Step.Recover_Introduction:
            case Step.Attack_Title:
            case Step.Attack_AttackCount:
            case Step.JobAbility_Gauge:
            case Step.JobAbility_FullGauge:
            case Step.Element_AffectState:
            case Step.Element_ResistElement:
            case Step.Element_ElementGauge:
            case Step.Recover_Recovered:
                StepNext();
                break;
            case Step.Target_StartTargetView:
            case Step.Target_EndTargetView:
                if(highLightFrame.FrameRect.Contains(GetTouchPos()))
                    GuiBattleMenu.Instance.TargetButtonObject.gameObject.SendMessage("OnClickTargetButton", GuiBattleMenu.Instance.TargetButtonObject.gameObject, SendMessageOptions.DontRequireReceiver);
                break;
            case Step.Ability_UseAbility:
                // Card indices match those framed in SetStep: 0 for Ability_UseAbility and
                // Break_UseAbilityForBreak, 2 for the two weak-point steps, 4 for the support
                // step.
                if(highLightFrame.FrameRect.Contains(GetTouchPos()))
                    GuiBattleMenu.Instance.GetCardAbility(0).gameObject.SendMessage("OnClickAbility", GuiBattleMenu.Instance.GetCardAbility(0).cardButtonObject, SendMessageOptions.DontRequireReceiver);
                break;
            case Step.Ability_UseAbilityForWeakened:
                if(highLightFrame.FrameRect.Contains(GetTouchPos()))
                    GuiBattleMenu.Instance.GetCardAbility(2).gameObject.SendMessage("OnClickAbility", GuiBattleMenu.Instance.GetCardAbility(2).cardButtonObject, SendMessageOptions.DontRequireReceiver);
                break;
            case Step.Break_UseAbilityForBreak:
                if(highLightFrame.FrameRect.Contains(GetTouchPos()))
                    GuiBattleMenu.Instance.GetCardAbility(0).gameObject.SendMessage("OnClickAbility", GuiBattleMenu.Instance.GetCardAbility(0).cardButtonObject, SendMessageOptions.DontRequireReceiver);
                break;
            case Step.Break_UseAbilityForDamage:
                if(highLightFrame.FrameRect.Contains(GetTouchPos()))
                    GuiBattleMenu.Instance.GetCardAbility(2).gameObject.SendMessage("OnClickAbility", GuiBattleMenu.Instance.GetCardAbility(2).cardButtonObject, SendMessageOptions.DontRequireReceiver);
                break;
            case Step.Support_UseAbility:
                if(highLightFrame.FrameRect.Contains(GetTouchPos()))
                    GuiBattleMenu.Instance.GetCardAbility(4).gameObject.SendMessage("OnClickAbility", GuiBattleMenu.Instance.GetCardAbility(4).cardButtonObject, SendMessageOptions.DontRequireReceiver);
                break;
        }
    }

    /// <summary>
    /// Passes press and release to the battle's touch area only when the touch is inside the
    /// highlight frame, so the player can attack only where the tutorial points. The two
    /// tap-to-attack intro steps also refuse while the player actor is in CloseAttack. The
    /// target-change step sends to TouchAreaWithoutAttack instead of TouchArea.
    /// </summary>
    private void OnPress(bool press)
    {
        switch(step)
        {
            case Step.Ability_Attack:
            case Step.Attack_FirstAttack:
                if(highLightFrame.FrameRect.Contains(GetTouchPos()) && BattleManager.Instance != null && BattleManager.Instance.GetPlayerActor() != null && BattleManager.Instance.GetPlayerActor().State != BattleActor.StateType.CloseAttack)
                {
                    GuiBattleMenu.Instance.TouchArea.gameObject.SendMessage("OnPress", press, SendMessageOptions.DontRequireReceiver);
                }
                break;
            case Step.Attack_PlayerAttackLoop:
            case Step.Support_Attack:
            case Step.Support_Attack2:
            case Step.Ability_ChargeElement:
            case Step.Break_PlayerAttackLoop:
            case Step.Break_PlayerAttackForBreak:
            case Step.Support_PlayerAttackLoop:
            case Step.Element_PlayerAttackLoop:
                if(highLightFrame.FrameRect.Contains(GetTouchPos()))
                {
                    GuiBattleMenu.Instance.TouchArea.gameObject.SendMessage("OnPress", press, SendMessageOptions.DontRequireReceiver);
                }
                break;
            case Step.Target_ChangeTargetFirst:
                if(highLightFrame.FrameRect.Contains(GetTouchPos()))
                    GuiBattleMenu.Instance.TouchAreaWithoutAttack.gameObject.SendMessage("OnPress", press, SendMessageOptions.DontRequireReceiver);
                break;
        }
    }

    /// <summary>
    /// Local units are scaled so that half the full-HD height equals one world unit, by multiplying
    /// by 2 / height. With a height of 1080, (540, -564) becomes (1.0, about -1.044).
    /// </summary>
    public static Vector2 LocalToWorldPos(Vector2 localPos)
    {
        Vector2 fullHDSize = Util.GetFullHDSize();
        return new Vector2(localPos.x, localPos.y) * 2 / fullHDSize.y;
    }

    /// <summary>
    /// Exact inverse of LocalToWorldPos; with a height of 1080, world (-0.15, -0.53) becomes (-81,
    /// -286.2).
    /// </summary>
    public static Vector2 WorldToLocalPos(Vector2 worldPos)
    {
        Vector2 fullHDSize = Util.GetFullHDSize();
        return new Vector2(worldPos.x, worldPos.y) * fullHDSize.y / 2;
    }

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Loads the resident tutorial prefab, instantiates it under the given name, registers it as a
    /// panel at the MainMenu sort order and returns its GuiBattleTutorial component. Returns null
    /// if the resource is missing or instantiation gives nothing.
    /// </summary>
    public static GuiBattleTutorial Create(string name)
    {
        GameObject obj = Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_BattleTutorial.ToString());
        if(obj == null)
        {
            return null;
        }
        GameObject work = Ixrelin.Gui.Api.Instantiate(obj);
        if(work == null)
        {
            return null;
        }
        work.name = name;
        GuiManager.Instance.RegisterPanel(work, Ixrelin.Gui.Constants.SortId.MainMenu);
        return work.GetComponent<GuiBattleTutorial>();
    }

    /// <summary>
    /// Releases only the TutorialUtil object the widgets draw through; this component's own game
    /// object is not destroyed here.
    /// </summary>
    public void Destroy()
    {
        tutorialUtil.Destroy();
    }

    /// <summary>
    /// Bit flags naming which edge of the message box sits on the target point. Top puts the box's
    /// top edge there, Bottom its bottom edge, and Left or Right a side edge; with no flag on an
    /// axis, the box is centred on that axis.
    /// </summary>
    private enum UIPositionType
    {
        None = 0x00,
        Top = 0x01,
        Bottom = 0x02,
        Left = 0x04,
        Right = 0x08,
    }

    /// <summary>
    /// Bit flags choosing which screen edge, or for the cursor which highlight-frame edge, a
    /// position is measured from. An axis with no flag measures from the centre; Left is checked
    /// before Right and Top before Bottom, so the first wins when both are set.
    /// </summary>
    private enum UIPositionAnchor
    {
        None = 0x00,
        Top = 0x01,
        Bottom = 0x02,
        Left = 0x04,
        Right = 0x08,
    }

    /// <summary>
    /// Draws one highlight rectangle through TutorialUtil and keeps FrameRect, its bounds in local
    /// units, for hit tests. It either sits on a GUI transform plus an offset or tracks an actor on
    /// screen. It is placed at Show and, when updateOnce is false, again on every Update.
    /// </summary>
    class GuiBattleHighLightFrame
    {
        private TutorialUtil tutorialUtil;
        private TutorialUtil.HighLightFrame highLightFrame;
        /// <summary>
        /// None after Hide makes UpdatePosition return early.
        /// </summary>
        private Type type;
        private Transform transform;
        /// <summary>
        /// Kept in world units, converted from local at Show.
        /// </summary>
        private Vector2 offset;
        /// <summary>
        /// Local units for GUI frames; for actor frames, the side of a square in the view camera's
        /// space.
        /// </summary>
        private Vector2 size;
        /// <summary>
        /// Hit-test bounds in local units. Hide resets them to the whole ScreenSize, so while no
        /// frame is shown every touch counts as inside.
        /// </summary>
        private Rect rect;
        private bool swapCoordIfLeftHand;
        /// <summary>
        /// True places the frame once at Show; false re-places it every Update to follow a moving
        /// target.
        /// </summary>
        private bool updateOnce;

        private enum Type
        {
            None,
            GUI,
            Actor,
        }

        public GuiBattleHighLightFrame(TutorialUtil tutorialUtil)
        {
            this.tutorialUtil = tutorialUtil;
        }

        /// <summary>
        /// Frame placed at an offset from the world origin rather than from a transform.
        /// </summary>
        public void Show(Vector2 offset, Vector2 size, bool swapCoordIfLeftHand = false, bool updateOnce = true)
        {
            Show(null, offset, size, swapCoordIfLeftHand, updateOnce);
        }

        public void Show(Transform transform, Vector2 offset, Vector2 size, bool swapCoordIfLeftHand = false, bool updateOnce = true)
        {
            this.type = Type.GUI;
            this.transform = transform;
            this.offset = LocalToWorldPos(offset);
            this.size = size;
            this.swapCoordIfLeftHand = swapCoordIfLeftHand;
            this.updateOnce = updateOnce;
            Create();
        }

        public void Show(BattleActor battleActor, bool updateOnce = true)
        {
            // Uses the body-centre element transform of the actor's chara, falling back to the
            // chara's root transform when there is none.
            string body_center = ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_CENTER);
            Transform entityIdTransform = battleActor.chara.GetElementIdTransform(body_center);
            if(entityIdTransform == null)
                entityIdTransform = battleActor.chara.transform;

            // Square side of 0.5 unless master data for the chara's spec is found, in which case
            // it is the product of the record's two values.
            float squareSize = 0.5f;

            Ixrelin.DataSheet.UnitSheet2.UnitRecord charaMasterData = Ixrelin.DataSheet.UnitSheet2.Find(battleActor.chara.spec);
            if(charaMasterData != null)
            {
                squareSize = charaMasterData.GetValue02() * charaMasterData.GetValue01();
            }

            this.type = Type.Actor;
            this.transform = entityIdTransform;
            this.offset = Vector3.zero;
            this.size = new Vector2(squareSize, squareSize);
            this.updateOnce = updateOnce;
            Create();
        }

        /// <summary>
        /// Sets the created frame's local scale. It does nothing before Show, and each Show builds
        /// a new frame, so callers apply it right after Show.
        /// </summary>
        public void AddSizeScale(Vector2 vSize)
        {
            if(highLightFrame != null)
            {
                highLightFrame.SetLocalScale(vSize);
            }
        }

        /// <summary>
        /// Releases the drawn frame and widens the hit rect to the whole screen; for example, a
        /// ScreenSize of 1920x1080 gives a rect from (-960, -540) that is 1920 by 1080.
        /// </summary>
        public void Hide()
        {
            if(highLightFrame != null)
            {
                highLightFrame.Hide();
                highLightFrame = null;
            }
            type = Type.None;
            rect.Set(-ScreenSize.x / 2, -ScreenSize.y / 2, ScreenSize.x, ScreenSize.y);
        }

        public void Update()
        {
            if(!updateOnce)
                UpdatePosition();
        }

        public Rect FrameRect
        {
            get { return rect; }
        }

        /// <summary>
        /// Show doesn't release a frame already drawn; SetStep calls Hide before any Show.
        /// </summary>
        private void Create()
        {
            highLightFrame = tutorialUtil.CreateHighLightFrame();
            UpdatePosition();
        }

        /// <summary>
        /// Works out the world position and size for the frame's type, hands them to the
        /// TutorialUtil frame and stores the matching local-unit rect for hit tests.
        /// </summary>
        private void UpdatePosition()
        {
            if(highLightFrame == null)
                return;

            Vector3 worldPos;
            Vector2 worldSize;
            switch(type)
            {
                case Type.GUI:
                    worldPos = transform != null ? transform.position : Vector3.zero;
                    // When swap is requested and GetMainMenuSwitch is true, the x offset is
                    // mirrored about the transform; the transform's own position is left as is.
                    worldPos.x += swapCoordIfLeftHand && Ixrelin.Db.Api.GetMainMenuSwitch() ? -offset.x : offset.x;
                    worldPos.y += offset.y;
                    worldSize = size;
                    break;
                case Type.Actor:
                    Camera vcamera = CameraManager.GetInstance().GetViewCameraGameObject().GetComponent<Camera>();
                    Camera gcamera = Ixrelin.Gui.GuiManager.Instance.GetCamera();        // GuiCameraを使うとうまくいかないのでGuiManagerから引っ張ってきてる

                    // Projects the actor's point into the view camera's viewport, then back out
                    // through the GUI camera, so the frame lands over the actor on screen.
                    worldPos = vcamera.WorldToViewportPoint(transform.position);
                    worldPos = gcamera.ViewportToWorldPoint(worldPos);

                    // Keeps the actor's depth in camera space, swaps in the square's side as x and
                    // y, projects that point and scales the result by ScreenSize. With a
                    // perspective camera, a nearer actor therefore gets a larger frame.
                    Vector3 scaledPos = vcamera.worldToCameraMatrix.MultiplyPoint(transform.position);
                    scaledPos.x = size.x;
                    scaledPos.y = size.y;
                    worldSize = vcamera.projectionMatrix.MultiplyPoint(scaledPos);
                    worldSize.x *= ScreenSize.x;
                    worldSize.y *= ScreenSize.y;
                    break;
                default:
                    return;
            }
            // Flattens the position onto the GUI plane before handing it over.
            worldPos.z = 0;
            highLightFrame.Set(worldPos, worldSize);

            // The rect's centre is the world position scaled by half the full-HD height, the same
            // local units GetTouchPos returns; width and height take worldSize directly.
            float fullHDHeightHalf = Util.GetFullHDSize().y / 2.0f;
            rect.width = worldSize.x;
            rect.height = worldSize.y;
            rect.center = worldPos * fullHDHeightHalf;
        }
    }

    /// <summary>
    /// Message box that can wait for an image to load. Show either builds the box at once or
    /// records the request and sets status Init, and Update finishes it when the atlas is ready.
    /// SetPosition places a shown box at once and otherwise stores its arguments for Update to
    /// replay. As a struct, it works only when used through its owning field; a copy would keep its
    /// own status and box.
    /// </summary>
    struct GuiBattleMessageBox
    {
        private TutorialUtil tutorialUtil;
        private TutorialUtil.MessageBox messageBox;
        private string title;
        private string text;
        private int imageId;
        private Transform transform;
        private Vector2 offset;
        private UIPositionType type;
        private UIPositionAnchor anchor;
        private bool swapCoordIfLeftHand;
        /// <summary>
        /// None means no box exists, Init means an image is still loading, and Show means the box
        /// exists and can be positioned.
        /// </summary>
        private Status status;

        private enum Status
        {
            None,
            Init,
            Show,
        }

        /// <summary>
        /// Chaining to this() assigns every field first, as C# requires of struct constructors.
        /// </summary>
        public GuiBattleMessageBox(TutorialUtil tutorialUtil) : this()
        {
            this.tutorialUtil = tutorialUtil;
            status = Status.None;
        }

        public void Show(string text, int imageId = -1)
        {
            Show(string.Empty, text, imageId);
        }

        /// <summary>
        /// A negative imageId gives a plain text box at once. Otherwise the atlas is used if it is
        /// already loaded; if not, loading starts and the title, text and id are kept for Update,
        /// which builds the box once GetAtlas stops returning null.
        /// </summary>
        public void Show(string title, string text, int imageId = -1)
        {
            if(imageId >= 0)
            {
                UIAtlas atlas = tutorialUtil.GetAtlas(imageId);
                if(atlas != null)
                {
                    Show(title, text, atlas);
                }
                else
                {
                    tutorialUtil.LoadResource(imageId);
                    this.title = title;
                    this.text = text;
                    this.imageId = imageId;
                    status = Status.Init;
                }
            }
            else
            {
                messageBox = tutorialUtil.CreateMessageBox(title, text);
                status = Status.Show;
            }
        }

        /// <summary>
        /// Image box with an image width of 700; it replaces the messageBox reference without
        /// releasing an earlier box.
        /// </summary>
        public void Show(string title, string text, UIAtlas atlas)
        {
            TutorialUtil.ImageMessageBox messageBox = tutorialUtil.CreateImageMessageBox(atlas);
            messageBox.SetImageWidth(700);
            messageBox.Set(title, text);
            this.messageBox = messageBox;
            status = Status.Show;
        }

        /// <summary>
        /// Places the box relative to a screen edge. The anchor picks a start point in world units
        /// (x at plus or minus the menu camera's aspect, y at plus or minus 1), the local position
        /// is added in world units, and UIPositionType then decides which edge of the box sits
        /// there. With a full-HD height of 1080 and a 16:9 aspect, anchor Left and position (10,
        /// -564) give about (-1.759, -1.044).
        /// </summary>
        public void SetPosition(Vector2 position, UIPositionType type = UIPositionType.None, UIPositionAnchor anchor = UIPositionAnchor.None, bool swapCoordIfLeftHand = false)
        {
            if(status == Status.Show)
            {
                Vector2 worldPos = Vector2.zero;
                Camera cam = CameraManager.GetInstance().GetMenuCameraGameObject().GetComponent<Camera>();
                if((anchor & UIPositionAnchor.Left) == UIPositionAnchor.Left)
                    worldPos.x = -cam.aspect;
                else if((anchor & UIPositionAnchor.Right) == UIPositionAnchor.Right)
                    worldPos.x = cam.aspect;
                if((anchor & UIPositionAnchor.Top) == UIPositionAnchor.Top)
                    worldPos.y = 1;
                else if((anchor & UIPositionAnchor.Bottom) == UIPositionAnchor.Bottom)
                    worldPos.y = -1;
                if(position != Vector2.zero) worldPos += LocalToWorldPos(position);
                // Mirroring flips the point's x and swaps Left and Right in the type, so the box
                // grows away from the mirrored edge. If both flags are set, the result keeps Left
                // only.
                if(swapCoordIfLeftHand && Ixrelin.Db.Api.GetMainMenuSwitch())
                {
                    worldPos.x = -worldPos.x;
                    if((type & UIPositionType.Right) == UIPositionType.Right)
                    {
                        type &= ~UIPositionType.Right;
                        type |= UIPositionType.Left;
                    }
                    else if((type & UIPositionType.Left) == UIPositionType.Left)
                    {
                        type &= ~UIPositionType.Left;
                        type |= UIPositionType.Right;
                    }
                }
                UpdatePosition(worldPos, type);
            }
            else
            {
                // Not shown yet (status None or Init): keep the arguments so Update can replay
                // them once the image box exists.
                this.transform = null;
                this.offset = position;
                this.type = type;
                this.anchor = anchor;
                this.swapCoordIfLeftHand = swapCoordIfLeftHand;
            }
        }

        /// <summary>
        /// Like the other overload but starting from a transform's world position. The offset is
        /// converted from local units, and the stored anchor is cleared because this form doesn't
        /// use one.
        /// </summary>
        public void SetPosition(Transform transform, Vector2 offset, UIPositionType type = UIPositionType.None, bool swapCoordIfLeftHand = false)
        {
            if(status == Status.Show)
            {
                Vector2 worldPos = transform != null ? transform.position : Vector3.zero;
                if(offset != Vector2.zero) offset = LocalToWorldPos(offset);
                if(swapCoordIfLeftHand && Ixrelin.Db.Api.GetMainMenuSwitch())
                {
                    offset.x = -offset.x;
                    if((type & UIPositionType.Right) == UIPositionType.Right)
                    {
                        type &= ~UIPositionType.Right;
                        type |= UIPositionType.Left;
                    }
                    else if((type & UIPositionType.Left) == UIPositionType.Left)
                    {
                        type &= ~UIPositionType.Left;
                        type |= UIPositionType.Right;
                    }
                }
                worldPos += offset;
                UpdatePosition(worldPos, type);
            }
            else
            {
                this.transform = transform;
                // The offset is stored unconverted, so the replay from Update converts it exactly
                // once.
                this.offset = offset;
                this.type = type;
                this.anchor = UIPositionAnchor.None;
                this.swapCoordIfLeftHand = swapCoordIfLeftHand;
            }
        }

        /// <summary>
        /// Does work only in Init. It polls the atlas each frame and, once it is available, builds
        /// the image box and replays the stored SetPosition form, chosen by whether a transform was
        /// kept.
        /// </summary>
        public void Update()
        {
            switch(status)
            {
                case Status.None:
                default:
                    break;
                case Status.Init:
                    UIAtlas atlas = tutorialUtil.GetAtlas(imageId);
                    if(atlas != null)
                    {
                        Show(title, text, atlas);
                        if(transform != null)
                        {
                            SetPosition(transform, offset, type, swapCoordIfLeftHand);
                        }
                        else
                        {
                            SetPosition(offset, type, anchor, swapCoordIfLeftHand);
                        }
                    }
                    break;
                case Status.Show:
                    break;
            }
        }

        public void Hide()
        {
            if(messageBox != null)
            {
                messageBox.Hide();
                messageBox = null;
            }
            // Back to None, so a later SetPosition call only stores its arguments until the next
            // Show.
            status = Status.None;
        }

        /// <summary>
        /// Converts the box's window size to world units, builds its rect around the point
        /// according to the type flags and clamps the rect to the visible area (y from -1 to 1, x
        /// within plus or minus aspect). It then moves the box object to the rect's centre.
        /// Clamping moves an edge, not the whole rect: a bottom edge at -1.044 is raised to -1, so
        /// the height shrinks by 0.044 and the centre rises 0.022.
        /// </summary>
        private void UpdatePosition(Vector2 worldPos, UIPositionType type)
        {
            if(messageBox == null)
                return;

            Vector2 fullhd = Util.GetFullHDSize();
            float messageBoxWidth = messageBox.WindowWidth * 2 / fullhd.y;
            float messageBoxHeight = messageBox.WindowHeight * 2 / fullhd.y;

            Rect messageBoxRect = new Rect();
            messageBoxRect.width = messageBoxWidth;
            messageBoxRect.height = messageBoxHeight;

            // With Top the box's top edge is on the point, so the box extends downward; with
            // Bottom its bottom edge is there and it extends upward.
            if((type & UIPositionType.Top) == UIPositionType.Top)
                messageBoxRect.y = worldPos.y - messageBoxHeight;
            else if((type & UIPositionType.Bottom) == UIPositionType.Bottom)
                messageBoxRect.y = worldPos.y;
            else
                messageBoxRect.y = worldPos.y - messageBoxHeight / 2.0f;

            if((type & UIPositionType.Left) == UIPositionType.Left)
                messageBoxRect.x = worldPos.x;
            else if((type & UIPositionType.Right) == UIPositionType.Right)
                messageBoxRect.x = worldPos.x - messageBoxWidth;
            else
                messageBoxRect.x = worldPos.x - messageBoxWidth / 2.0f;

            Camera cam = CameraManager.GetInstance().GetMenuCameraGameObject().GetComponent<Camera>();
            float aspect = cam.aspect;

            const float height = 1.0f;
            if(messageBoxRect.yMin < -height)
                messageBoxRect.yMin = -height;
            if(messageBoxRect.yMax > height)
                messageBoxRect.yMax = height;
            if(messageBoxRect.xMin < -aspect)
                messageBoxRect.xMin = -aspect;
            if(messageBoxRect.xMax > aspect)
                messageBoxRect.xMax = aspect;

            messageBox.m_Obj.transform.position = messageBoxRect.center;
        }
    }

    /// <summary>
    /// Title banner that plays itself out: once its show loop starts, Update asks it to hide, and
    /// once the hide loop is running the reference is dropped so Hidden turns true. Like the
    /// message box, it is a struct used only through its field.
    /// </summary>
    struct GuiBattleTutorialTitle
    {
        private TutorialUtil tutorialUtil;
        private TutorialUtil.TitleMessage titleMessage;

        public GuiBattleTutorialTitle(TutorialUtil tutorialUtil) : this()
        {
            this.tutorialUtil = tutorialUtil;
        }

        public void Show(string mainTitle, string subTitle)
        {
            titleMessage = tutorialUtil.CreateTitleMessage(mainTitle, subTitle);
        }

        public void Update()
        {
            if(titleMessage != null)
            {
                if(titleMessage.IsHideLoop)
                {
                    titleMessage = null;
                }
                else
                {
                    if(titleMessage.IsShowLoop)
                        titleMessage.Hide();
                }
            }
        }

        /// <summary>
        /// Ends the banner at once, for example when SetStep leaves a title step before it has
        /// finished.
        /// </summary>
        public void Hide()
        {
            if(titleMessage != null)
            {
                titleMessage.Hide();
                titleMessage = null;
            }
        }

        public bool Hidden
        {
            get { return titleMessage == null; }
        }
    }

    /// <summary>
    /// Finger cursor placed at a screen-anchored point, on a transform plus an offset, or relative
    /// to a highlight frame's rect. With updateOnce false it is re-placed every Update to follow a
    /// moving target.
    /// </summary>
    class GuiBattleTutorialCursor
    {
        private TutorialUtil tutorialUtil;
        private TutorialUtil.FingerCursor fingerCursor;
        private Transform transform;
        private Vector2 offset;
        private bool swapCoordIfLeftHand;
        private bool updateOnce;
        private GuiBattleHighLightFrame highLightFrame;
        private UIPositionAnchor anchor;

        public GuiBattleTutorialCursor(TutorialUtil tutorialUtil)
        {
            this.tutorialUtil = tutorialUtil;
        }

        /// <summary>
        /// Anchors are applied here in local units: Left or Right shifts by half the ScreenSize
        /// width, Top or Bottom by half its height. The result is then placed relative to the world
        /// origin.
        /// </summary>
        public void Show(Vector2 position, UIPositionAnchor anchor = UIPositionAnchor.None, bool swapCoordIfLeftHand = false, bool updateOnce = true)
        {
            Vector2 pos = position;
            if((anchor & UIPositionAnchor.Left) == UIPositionAnchor.Left)
                pos.x += -ScreenSize.x / 2.0f;
            else if((anchor & UIPositionAnchor.Right) == UIPositionAnchor.Right)
                pos.x += ScreenSize.x / 2.0f;
            if((anchor & UIPositionAnchor.Top) == UIPositionAnchor.Top)
                pos.y += ScreenSize.y / 2.0f;
            else if((anchor & UIPositionAnchor.Bottom) == UIPositionAnchor.Bottom)
                pos.y += -ScreenSize.y / 2.0f;
            Show(null, pos, swapCoordIfLeftHand, updateOnce);
        }

        public void Show(Transform transform, Vector2 offset, bool swapCoordIfLeftHand = false, bool updateOnce = true)
        {
            // Each Show creates a new finger cursor without releasing the old one; SetStep hides
            // the cursor before any Show.
            fingerCursor = tutorialUtil.CreateFingerCursor(tutorialUtil.gameObject, Vector3.zero);
            this.transform = transform;
            this.highLightFrame = null;
            this.offset = offset;
            this.swapCoordIfLeftHand = swapCoordIfLeftHand;
            this.updateOnce = updateOnce;
            UpdatePosition();
        }

        /// <summary>
        /// Keeps a reference to the frame rather than its rect, so a later change in the frame's
        /// rect moves the cursor too when updateOnce is false.
        /// </summary>
        public void Show(GuiBattleHighLightFrame highLightFrame, Vector2 position, UIPositionAnchor anchor = UIPositionAnchor.None, bool swapCoordIfLeftHand = false, bool updateOnce = true)
        {
            fingerCursor = tutorialUtil.CreateFingerCursor(tutorialUtil.gameObject, Vector3.zero);
            this.transform = null;
            this.highLightFrame = highLightFrame;
            this.offset = position;
            this.anchor = anchor;
            this.swapCoordIfLeftHand = swapCoordIfLeftHand;
            this.updateOnce = updateOnce;
            UpdatePosition();
        }

        public void Hide()
        {
            if(fingerCursor != null)
            {
                fingerCursor.Hide();
                fingerCursor = null;
            }
        }

        public void Update()
        {
            if(!updateOnce)
                UpdatePosition();
        }

        /// <summary>
        /// In the frame case, the offset is measured from the frame's centre and shifted by half
        /// the frame's width or height along the anchored edges; both are then converted from local
        /// to world units. Mirroring flips only the offset's x, so the cursor mirrors about the
        /// frame centre or the transform position (the screen centre when there is none).
        /// </summary>
        private void UpdatePosition()
        {
            if(fingerCursor == null)
                return;

            if(highLightFrame != null)
            {
                Rect frameRect = highLightFrame.FrameRect;
                Vector2 pos = offset;
                if((anchor & UIPositionAnchor.Left) == UIPositionAnchor.Left)
                    pos.x += -frameRect.width / 2.0f;
                else if((anchor & UIPositionAnchor.Right) == UIPositionAnchor.Right)
                    pos.x += frameRect.width / 2.0f;
                if((anchor & UIPositionAnchor.Top) == UIPositionAnchor.Top)
                    pos.y += frameRect.height / 2.0f;
                else if((anchor & UIPositionAnchor.Bottom) == UIPositionAnchor.Bottom)
                    pos.y += -frameRect.height / 2.0f;
                Vector3 worldPos = LocalToWorldPos(frameRect.center);
                Vector3 worldOffset = LocalToWorldPos(pos);
                if(swapCoordIfLeftHand && Ixrelin.Db.Api.GetMainMenuSwitch())
                {
                    worldOffset.x = -worldOffset.x;
                }
                fingerCursor.m_Obj.transform.position = worldPos + worldOffset;
            }
            else
            {
                Vector3 worldPos = transform != null ? transform.position : Vector3.zero;
                Vector3 worldOffset = LocalToWorldPos(offset);
                if(swapCoordIfLeftHand && Ixrelin.Db.Api.GetMainMenuSwitch())
                {
                    worldOffset.x = -worldOffset.x;
                }
                fingerCursor.m_Obj.transform.position = worldPos + worldOffset;
            }
        }
    }

    /// <summary>
    /// Repeatedly moves a finger from one point to another over moveDuration, rests at the end for
    /// fadeDuration, then restarts. Show takes local positions, so callers pass world points
    /// through WorldToLocalPos first.
    /// </summary>
    class GuiBattleTutorialMoveCursor
    {
        private TutorialUtil tutorialUtil;
        private TutorialUtil.FingerCursor fingerCursor;
        private Vector2 from;
        private Vector2 to;
        private float moveDuration;
        private float fadeDuration;
        /// <summary>
        /// Seconds into the current cycle, reset to zero by Show.
        /// </summary>
        private float current;

        public GuiBattleTutorialMoveCursor(TutorialUtil tutorialUtil)
        {
            this.tutorialUtil = tutorialUtil;
        }

        public void Show(Vector2 from, Vector2 to, float moveDuration, float fadeDuration)
        {
            this.from = LocalToWorldPos(from);
            this.to = LocalToWorldPos(to);
            this.moveDuration = moveDuration;
            this.fadeDuration = fadeDuration;
            current = 0.0f;
            // The cursor is created at the start point; Update moves it from the next frame on.
            fingerCursor = tutorialUtil.CreateFingerCursor(tutorialUtil.gameObject, (Vector3)this.from);
        }

        public void Update()
        {
            if(fingerCursor != null)
            {
                // Time wraps by subtracting whole cycles. With move 1.0 and fade 0.5, 0.5 s is
                // halfway, 1.2 s is at the end point and 1.6 s wraps to 0.1, which is 10% of the
                // way along.
                current += Ixrelin.App.Api.GetDeltaTime();
                float duration = moveDuration + fadeDuration;
                while(current > duration)
                    current = current - duration;
                // Clamping holds the cursor at the end point for the rest of the cycle after
                // moveDuration.
                Vector2 worldPos = Vector2.Lerp(from, to, Mathf.Clamp01(current / moveDuration));
                fingerCursor.m_Obj.transform.position = worldPos;
            }
        }

        public void Hide()
        {
            if(fingerCursor != null)
            {
                fingerCursor.Hide();
                fingerCursor = null;
            }
        }
    }
}
