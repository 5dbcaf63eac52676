/*
 * Runs a battle as one stage of a zone action sequence. A single shared instance registers with
 * ZoneActionSequenceExecutor as the background loader for normal and boss battle actions, and
 * subscribes to its action-change and camera-change callbacks. The executor calls Load, IsLoaded,
 * Active, Deactive, Unload and IsUnloaded, which move two state fields: _resourceStep for
 * resources and _step for the battle flow. The camera-change callbacks set the enemy level, pick
 * and play battle music, and copy the battle camera into the field camera; the action-change
 * callback resets _step. A win either goes through SetBattleWin, which only moves to the
 * result-ready step, or through SetBattleWinImmediate, which kills or records escaping enemies,
 * switches music and ends the battle at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin;
using Ixrelin.Db;
using Ixrelin.Common;
using Ixrelin.Sound;
using Ixrelin.Field;
using Ixrelin.Renderer;
using Ixrelin.Party;
using Ixrelin.Effect;
using Ixrelin.DataSheet;
using Ixrelin.Gui;
using Ixrelin.App;
using Ixrelin.Zone;

namespace Ixrelin.Battle
{
	public partial class BattleManager : Ixrelin.Zone.BackgroundLoader, System.IDisposable, IManager
	{

		/// <summary>
		/// Created when the type is initialized, so the constructor's executor registration runs
		/// once for this shared instance.
		/// </summary>
		public static BattleManager Instance = new BattleManager();

		#region Constants

		/// <summary>
		/// データバージョン
		/// </summary>
		static private readonly byte SaveDataVersion = 2;
		static private readonly byte MultiSaveDataVersion = 0;

		const float DirectTargetSelectCheckDist = 0.125f;
		const float DirectTargetSelectCheckDistTargetView = 0.25f;

		// parameters
		private static float TargetSelectHrzAngleAdjust = 55;
		private static float TargetSelectVrtAngleAdjust = 85;

		// masks
		const float InputViewportMax = 0.9375f;
		const float InputViewportMin = 0.171875f;

		public static string c_BattleEscapeFade = "BattleEscapeFade";
		#endregion

		#region Methods
		/// <summary>
		/// 初期化
		/// </summary>
		/// <returns></returns>
		public BattleManager() : base()
		{
			// Stores the object's hash code once, giving this instance a fixed integer identity
			// for its whole lifetime.
			BattleHash = this.GetHashCode();

			// Registering for both Sequence_Battle and Sequence_BossBattle makes the executor
			// drive the loader overrides below for either kind of battle action.
			ZoneActionSequenceExecutor.Instance.AddBackgourdLoader(Field.ActionInfo.Type.Sequence_Battle, this);
			ZoneActionSequenceExecutor.Instance.AddBackgourdLoader(Field.ActionInfo.Type.Sequence_BossBattle, this);
			// Dispose removes these four callbacks again. C# delegate removal matches by target
			// and method, so the new delegate instances there unhook the ones added here.
			ZoneActionSequenceExecutor.Instance.changeActionStartCallback2 += new ZoneActionSequenceExecutor.ChangeActionCallback(ChangeActionStart);
			ZoneActionSequenceExecutor.Instance.changeActionEndCallback2 += new ZoneActionSequenceExecutor.ChangeActionCallback(ChangeActionEnd);
			ZoneActionSequenceExecutor.Instance.changeCameraStartCallback2 += new ZoneActionSequenceExecutor.ChangeCameraCallback(ChangeActionCameraStart);
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback2 += new ZoneActionSequenceExecutor.ChangeCameraCallback(ChangeActionCameraEnd);

		}
		public string Name() { return "BattleManager"; }

		/// <summary>
		/// リソースロード状態を取得
		/// </summary>
		/// <returns>リソースロード状態</returns>
		public ResourceStep GetResourceStep()
		{
			return _resourceStep;
		}

		/// <summary>
		/// マルチバトル選択状態を取得
		/// </summary>
		/// <returns>コマンドステップ</returns>
		public MultiBattleCmdStep GetMultiBattleCmdStep()
		{
			return m_multiBattleCmdStep;
		}

		/// <summary>
		/// アクター数のみ取得
		/// </summary>
		/// <returns>アクター数</returns>
		public int GetActorCount()
		{
			// 最新の状態のアクター数を取得
			return _actorNameList.Count;
		}
		#endregion


		#region Fields
		/// <summary>
		/// バトル開始位置
		/// </summary>
		private Vector3 _basePosition = Vector3.zero;

		/// <summary>
		/// バトル開始位置
		/// </summary>
		public Vector3 BasePosition {
			get { return _basePosition; }
			set { _basePosition = value; }
		}


		private uint charaspecUnloadTaskId;
		private uint resourceUnloadTaskId;
		private BattleManager.BattleStep _step;
		private uint connectTask;
		private BattleManager.ResourceStep _resourceStep;
		private List<BattleActor> m_multiBattleActorList = new List<BattleActor>();
		private List<int> m_multiBattleSlotList = new List<int>();
		private bool m_partyMemberTurn;
		private BattleManager.MultiBattleCmdStep m_multiBattleCmdStep;
		private BattleManager.MultiBattleCmdStep m_multiBattleCmdStepAfterSync;

		private BattleManager.BattleStep m_stepAfterSync;
		private Ixrelin.Party.Api.SnapStepType m_snapType;
		private List<BattleActor> m_updateReadyActionList = new List<BattleActor>(4);
		private List<BattleActor> m_updatedList = new List<BattleActor>(4);
		private int m_multiBattleCurrentOrder;
		private Ixrelin.Effect.Api.EffectHandle m_multiBattleActorCursorHandle;
		private ulong m_multiBattleStartTime;
		private ulong m_multiBattleTurnStartTime;
		private ulong m_multiBattleTurnLimitTime;
		private bool m_multiBattleIgnoreMemberActionCamera;

		private BattleCameraManager m_cameraManager;

		private Vector2 m_touchDownPos;
		private bool m_inputCheck;
		private bool m_inputTouch;
		private bool m_stayMove;
		private bool m_inputAccepted;
		private Vector2 m_lastTouchPos;		// 最後にタッチした地点
		private bool m_lasTouchPosInited;	// m_lastTouchPosのタッチ地点が有効かどうかのフラグ

		private int m_breakNum;

		private int m_chainNum;

		private int m_turnNum;

		private Vector2[] m_touchPos = new Vector2[2];

		private BattleManager.AutoAttackType m_autoAttack;
		private float m_autoAttackTimer;

		private GameObject m_rootObject;

		private Ixrelin.Gui.Api.GuiHandle m_MsgHandle;

		private int m_deadNum;

		private float m_placementPlayerDistanceStart;
		private float m_placementPlayerDistanceEnd;
		private string m_placementEnemyId;

		private float m_actionStepWait;
		public bool m_lastBattle;
		public bool m_lastBgmVolumeChanged = false;

		public bool m_boss = false;

		private bool m_chaosBattle = false;
		private bool m_shadowBlankBattle;
		private bool m_forceAllCameraBattle;

		private BattleTutorialManager m_tutorialManager;

		private Ixrelin.Renderer.SurfaceBlend m_surfaceBlend;
		private float m_surfaceBlendAlpha;

		public string currentBattleScene;

		private bool m_bMultiBattleTest = false;
		public bool m_ignoreAttack = false;

		private int m_enemyLevel = 0;
		private BattleManager.FairyEffectType m_fairyEffectType;
		private bool m_presetFairyEffect;

		/// <summary>
		/// A set, so each actor name counts once; GetActorCount reports its Count directly.
		/// </summary>
		private HashSet<string> _actorNameList;

		private bool m_lastEnemyEscape;

		private BattleActor m_playerActor;

		private BattleActor m_playerActorSub;

		private BattleActor m_selfActor;

		private BattleActor m_targetActor;

		private BattleFairyActor m_fairyActor;

		private BattleDamageSourceManager m_damageSourceManager =
			new BattleDamageSourceManager();

		private BattleManaObjectManager m_manaObjectManager =
			new BattleManaObjectManager();

		private List<string> _entryBattleCharaSpecList;
		private HashSet<string> _loadCharaSpecList;

		/// <summary>
		/// Three separate generators. Their counters are exposed read-only through RandCount,
		/// DamageRandCount and MovementRandCount.
		/// </summary>
		private Common.Random m_rand = new Common.Random();
		private int m_randCount;
		public int RandCount
		{
			get
			{
				return m_randCount;
			}
		}

		private Common.Random m_playerDamageRand = new Common.Random();
		private int m_damageRandCount;

		public int DamageRandCount
		{
			get
			{
				return m_damageRandCount;
			}
		}

		private Common.Random m_playerMovementRand = new Common.Random();
		private int m_movementRandCount;

		public int MovementRandCount
		{
			get
			{
				return m_movementRandCount;
			}
		}

		public int BattleHash;

		private byte m_playerJobChangeChargeTurn;
		private byte m_playerJobChangeThroughTurn;

		private Common.PreciseTime m_preciseTime = new PreciseTime();

		private BattleSlow m_battleSlow = new BattleSlow();

		private BattleDebugParameter m_debugParameter = new BattleDebugParameter();

		// 敵N体の共通ソフト側ステートマシンカウンタ
		private short[] m_enemyAiCommonCounters = new short[4];

		private bool m_fairyHour;

        private bool m_isJobBgm;
        private bool m_isBgmRandSet;
        private uint m_bgmRandValue;

		private Ixrelin.Effect.Api.EffectHandle m_breakEffectHandle;

		List<BattleActor> m_actorList = new List<BattleActor>();

		private bool m_isMultiFinishCamera;

		List<BattleActor> m_actionPriorityEnemyActorList = new List<BattleActor>();

		bool _active;

		bool _enableUnloadRequest;

		bool requestStartBattle;

		public bool PvpTest { get; set; }

		uint taskid;

		/// <summary>
		/// Persisted as a ushort in DbManager's _battle_auto_type. With no DbManager, the getter
		/// returns DefensiveType and the setter drops the value.
		/// </summary>
		public BattleManager.AutoAttackStrategyType AutoAttackStrategy
		{
			get
			{
				if (Ixrelin.Db.DbManager.Instance != null)
				{
					return (AutoAttackStrategyType)Ixrelin.Db.DbManager.Instance._battle_auto_type;
				}
				return AutoAttackStrategyType.DefensiveType;
			}
			set
			{
				if (Ixrelin.Db.DbManager.Instance != null)
				{
					Ixrelin.Db.DbManager.Instance._battle_auto_type = (ushort)value;
				}
			}
		}

		/// <summary>
		/// パーティーメンバーのターンか
		/// </summary>
		public bool PartyMemberTurn
		{
			get
			{
				return m_partyMemberTurn;
			}
		}

		public bool IsMultiBattleTest
		{
			get
			{
				return m_bMultiBattleTest;
			}
			set
			{
				m_bMultiBattleTest = value;
			}
		}

		public bool MultiBattleIgnoreMemberActionCamera
		{
			get
			{
				return m_multiBattleIgnoreMemberActionCamera;
			}
			set
			{
				m_multiBattleIgnoreMemberActionCamera = value;
			}
		}

		public void TouchAreaEvent(bool isPressed, bool ignoreAttack)
		{
			if (isPressed)
			{
				// A press ORs 3 into the mask and keeps any bits already set. A release overwrites
				// the whole mask with 4, which clears the bits a press set.
				m_guiTouchComponent.m_stateBit |= 3u;
			}
			else
			{
				m_guiTouchComponent.m_stateBit = 4u;
			}
			// Updated on both press and release, so the last touch event decides whether attacks
			// are ignored.
			m_ignoreAttack = ignoreAttack;
		}

		private BattleManager.BattleGuiTouchComponent m_guiTouchComponent =
			new BattleManager.BattleGuiTouchComponent();

		#endregion

		#region Loader
		public void Dispose()
		{
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback2 -= new ZoneActionSequenceExecutor.ChangeCameraCallback(ChangeActionCameraEnd);
			ZoneActionSequenceExecutor.Instance.changeCameraStartCallback2 -= new ZoneActionSequenceExecutor.ChangeCameraCallback(ChangeActionCameraStart);
			ZoneActionSequenceExecutor.Instance.changeActionEndCallback2 -= new ZoneActionSequenceExecutor.ChangeActionCallback(ChangeActionEnd);
			ZoneActionSequenceExecutor.Instance.changeActionStartCallback2 -= new ZoneActionSequenceExecutor.ChangeActionCallback(ChangeActionStart);
		}

		/// <summary>
		/// Takes the battle scene name from the action's first element parameter. It moves
		/// _resourceStep only from None to Init, so a Load during a load already running does not
		/// restart it. It also clears _enableUnloadRequest, which IsEndResource requires.
		/// </summary>
		public override void Load(int actionIndex)
		{
			ActionInfo action = ZoneActionSequenceExecutor.Instance.GetAction(actionIndex);
			if (action != null)
			{
				currentBattleScene = action.GetElementAction().GetParameter1();
			}
			if (_resourceStep == ResourceStep.None)
			{
				_resourceStep = ResourceStep.Init;
			}
			_enableUnloadRequest = false;
		}

		public override bool IsLoaded(int actionIndex)
		{
			// True once resource loading has reached EndRequestWait; the action index is not
			// consulted.
			return _resourceStep == ResourceStep.EndRequestWait;
		}

		public override void Active(int actionIndex)
		{
			_active = true;
			// Sets _active first because IsEndActionCamera returns false while it is unset.
			StartBattle();
		}

		public override void Deactive(int actionIndex)
		{
			// Points the battle flow at its unload step and clears _active, so IsEndActionCamera
			// reports false from here on.
			_step = BattleStep.ResourceStepUnload;
			_active = false;
		}

		public override void Unload(int actionIndex)
		{
			// Reset first so the task id stays 0 when resources never finished loading. Only a
			// fully loaded state, EndRequestWait, starts removal at RemoveActor with a new task
			// id.
			resourceUnloadTaskId = 0;
			if (_resourceStep == ResourceStep.EndRequestWait)
			{
				resourceUnloadTaskId = Ixrelin.App.Api.CreateTaskId();
				_resourceStep = ResourceStep.RemoveActor;
			}
		}

		public override void End(int actionIndex)
		{
		}

		public override bool IsUnloaded(int actionIndex)
		{
			// Unloading counts as finished only when _resourceStep is back at None.
			return _resourceStep == ResourceStep.None;
		}

		public override bool IsEndActionCamera(int actionIndex)
		{
			if (!_active)
			{
				return false;
			}
			return _step == BattleStep.ActionCameraEndWait;
		}

		public override bool IsEndResource(int actionIndex)
		{
			if (!_enableUnloadRequest)
			{
				return false;
			}
			// Compares the enum's underlying integer values, so the result depends on the declared
			// order of BattleStep. It returns true only with the unload flag set and an ordinal of
			// at least 34. For example, ordinal 20 gives false.
			if ((int)_step <= 10)
			{
				return false;
			}
			return (int)_step >= 34;
		}

		public override bool IsUnloadable(int actionIndex, string resourceName)
		{
			return true;
		}

		public override bool IsRequestNext(int actionIndex)
		{
			// Also compares ordinals: any step declared at position 40 or later asks the executor
			// to move on.
			return (int)_step >= 40;
		}

		public void StartBattle()
		{
			// Starts immediately only from None. Otherwise it leaves _step alone and sets
			// requestStartBattle to record that a start was asked for while a battle was still in
			// progress.
			if (_step == BattleStep.None)
			{
				requestStartBattle = false;
				_step = BattleStep.Init;
			}
			else
			{
				requestStartBattle = true;
			}
		}

		public bool IsLoadResource()
		{
			return _resourceStep != ResourceStep.None;
		}
		#endregion

		#region Actor
		/// <summary>
		/// 対象のバトル敵アクター名を返す
		/// </summary>
		/// <param name="c">ID番目のアクターを返す</param>
		/// <returns>バトル敵アクター名</returns>
		public static string GetEnemyActorName(int c)
		{
			// Builds names from the index, for example 2 gives "enemy_2". SetBattleWinImmediate
			// looks up enemies by the names for indices 0 up to the entry count minus one.
			return "enemy_" + c.ToString();
		}

		/// <summary>
		/// バトルプレイヤーアクターアクター名を返す
		/// </summary>
		/// <returns>バトルプレイヤーアクターアクター名</returns>
		public static string GetBattlePlayerName()
		{
			return Ixrelin.Db.Api.GetPlayerName() + "_battle";
		}

		/// <summary>
		/// バトルプレイヤーサブアクターアクター名を返す
		/// </summary>
		/// <returns>バトルプレイヤーアクターアクター名</returns>
		public static string GetBattlePlayerSubName()
		{
			return Ixrelin.Db.Api.GetPlayerName() + "_battle_sub";
		}

		/// <summary>
		/// マルチバトルプレイヤーアクターアクター名を返す
		/// </summary>
		/// <returns>バトルプレイヤーアクターアクター名</returns>
		public static string GetMultiMemberPlayerName(Ixrelin.Party.Api.PARTY_MEMBER_TYPE type)
		{
			// Any member type not listed below yields an empty string.
			string name = string.Empty;
			switch(type)
			{
				case Ixrelin.Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC1:
					// NPC slots 1 to 3 get suffixes battle2 to battle4. For a player name X, NPC2
					// gives "X_battle3", and ME gives the same name as GetBattlePlayerName.
					name = Ixrelin.Db.Api.GetPlayerName() + "_" + "battle2";
					break;
				case Ixrelin.Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC2:
					name = Ixrelin.Db.Api.GetPlayerName() + "_" + "battle3";
					break;
				case Ixrelin.Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC3:
					name = Ixrelin.Db.Api.GetPlayerName() + "_" + "battle4";
					break;
				case Ixrelin.Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME:
						name = GetBattlePlayerName();
					break;

			}

			return name;
		}
		#endregion

		#region Battle Methods
		public BattleStep GetStep()
		{
			return _step;
		}

		/// <summary>
		/// バトルステップ（クエストイベント判定用）
		/// </summary>
		public void InitStep()
		{
			_step = BattleStep.None;
		}
		#endregion

		public void ChangeActionStart()
		{
			if (ZoneActionSequenceExecutor.Instance.GetCurrentAction().IsBattle())
			{
			}
		}

		public void ChangeActionEnd()
		{
			ActionInfo prevAction = ZoneActionSequenceExecutor.Instance.GetPrevAction();
			ActionInfo currentAction = ZoneActionSequenceExecutor.Instance.GetCurrentAction();
			// Resets _step to None when leaving a battle action or entering the sequence end. That
			// lets the next StartBattle begin at Init instead of only setting requestStartBattle.
			if ((prevAction != null && prevAction.IsBattle()) ||
				(currentAction != null && currentAction.ActionType == Field.ActionInfo.Type.Sequence_End))
			{
				InitStep();
			}
		}

		/// <summary>
		/// 終了したか
		/// </summary>
		/// <returns>終了したか</returns>
		public bool IsBattleEnd()
		{
			return _step == BattleStep.Exit;
		}

		/// <summary>
		/// カメラ開始
		/// </summary>
		public void ChangeActionCameraStart()
		{
			ActionInfo currentAction = Ixrelin.Zone.Api.GetCurrentActionCamera();
			ActionInfo nextAction = Ixrelin.Zone.Api.GetNextActionCamera();

			// Copies eye, aim, roll and field of view from the battle camera sequence into the
			// field camera. It keeps the field camera's own clip planes and f-number and fixes the
			// up vector. It is skipped when no camera manager exists.
			if(currentAction != null && currentAction.IsBattle() && m_cameraManager != null)
			{
				Ixrelin.Field.FieldManager.Instance.fieldCameraController.fieldCamera.SetCamera(
					m_cameraManager.CameraSequence.Eye,
					m_cameraManager.CameraSequence.Aim,
					m_cameraManager.CameraSequence.Roll,
					Vector3.up,
					Ixrelin.Field.FieldManager.Instance.fieldCameraController.fieldCamera.nearClipPlane,
					Ixrelin.Field.FieldManager.Instance.fieldCameraController.fieldCamera.farClipPlane,
					m_cameraManager.CameraSequence.Fov,
					Ixrelin.Field.FieldManager.Instance.fieldCameraController.fieldCamera.fNumber );
			}
		}

		/// <summary>
		/// カメラ終了
		/// </summary>
		public void ChangeActionCameraEnd()
		{
			ActionInfo currentAction = Ixrelin.Zone.Api.GetCurrentActionCamera();
			if(null != currentAction)
			{
				// バトル行動要素は敵レベルを取る
				if (currentAction.IsBattle())
				{
					// The level is looked up as a boss level either when the element parameter is
					// "bosslevel" or when the action type is Sequence_BossBattle.
					bool is_boss = false;
					if (currentAction.GetElementAction().GetParameter() == "bosslevel" || currentAction.ActionType == Field.ActionInfo.Type.Sequence_BossBattle)
					{
						is_boss = true;
					}
					string gadgetName = Ixrelin.Field.Api.GetTargetGadgetName();
					int enemyLevel = Ixrelin.Field.Api.GetTargetLevel(gadgetName, is_boss, false, -1, Ixrelin.App.Api.GetMainJobTypeCurrentDeck());// デバッグボタンでのレベル指定が反映されるようにgadgetを指定
					Api.SetBattleEnemyLevel(enemyLevel);
				}

				// Starts as the current camera action and is replaced by the last battle action
				// when a forced start is detected below; the choice decides which action's music
				// plays.
				ActionInfo battleAction = currentAction;
				// 探索中にジュエルを発見した際もジュエル獲得パネルが出ている状態で
				// バトル前のカメラになるため、currentActionがbattle判定出ないので
				// その場合はバトルからの再開を振る
				if (currentAction.IsBattle() ||
					battleAction.ActionType == Field.ActionInfo.Type.Sequence_HitBossVisibleModel ||
					battleAction.ActionType == ActionInfo.Type.Sequence_AppearBoss)
				{
					// ビューモード解除
					Ixrelin.Gui.Api.SetFieldMenuMode(GuiFieldMenu.Mode.ViewFull, false);

					// セーブ中のデータは無視
					if (!Ixrelin.Zone.Api.IsCancelZoneActionSequence())
					{
						// バトル開始
						Ixrelin.Db.DbManager.TemporarySaveData saveWork = Ixrelin.Db.Api.GetTemporarySaveData();
						// Re-read inside this block, and used below to find the area-battle
						// sequence and the boss for the resume checks.
						string gadgetName = Ixrelin.Field.Api.GetTargetGadgetName();
						string stateChangeName = Ixrelin.Field.Api.GetStateChangeName(gadgetName);
						RecordSheet21.Record ssc = RecordSheet21.Find(stateChangeName);

						// Set only for a temporary save of type Search that has an area-battle
						// sequence or a boss, or for the two boss-model action types.
						bool bForceBattleStart = false;
						// 探索からの再開の場合は、エリア戦闘かストーリーバトルの場合のみ再開。
						if (saveWork.type == Ixrelin.Db.DbManager.ActionSequenceType.Search)
						{
							string sequenceName = Ixrelin.Field.Api.GetActionSequenceAreaBattle(gadgetName);
							if (!string.IsNullOrEmpty(sequenceName))
							{
								bForceBattleStart = true;
							}

							bool bBoss;
							string bossName = Ixrelin.Field.Api.GetBossName(gadgetName, out bBoss);
							if (!string.IsNullOrEmpty(bossName) && bBoss)
							{
								bForceBattleStart = true;
							}
						}
						// The two boss-model action types always force the start and skip the
						// encounter sound effect. Every other action plays that sound from the
						// resident sound set.
						if (battleAction.ActionType == Field.ActionInfo.Type.Sequence_HitBossVisibleModel ||
							battleAction.ActionType == ActionInfo.Type.Sequence_AppearBoss)
						{
							bForceBattleStart = true;
						}
						else
						{
							string nameSong = Ixrelin.Sound.Api.GetSoundResourceName("Resident");
							Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Field, nameSong, Ixrelin.Field.Api.GetResidentString("EncountSe", "system_se_encount_in"), 1.0f, 0, 0, false, -1, 1.0f);
						}

						if (bForceBattleStart)
						{
							// When forced, music comes from the last battle action, which gives
							// resumed and boss-model starts the battle's own track.
							battleAction = Ixrelin.Zone.Api.GetLastBattleAction();
						}

						// On the first battle of the sequence the flag is cleared so a new random
						// value is drawn. Later battles reuse the value, so job music stays the
						// same across consecutive battles.
						if (BattleManager.Instance.IsFirstBattle())
						{
							m_isBgmRandSet = false;
						}

                        if (!m_isBgmRandSet)
                        {
                            m_isBgmRandSet = true;
                        
                            m_bgmRandValue = Common.Random.GetInstance().GetUnsignedInteger();
                        }

						PlayBattleBgm(battleAction);
					}
				}
			}
		}

		public void PlayBattleBgm(ActionInfo action)
		{
			// Picks music in this order: the action's top BGM, then the resident accent track when
			// the parameter is "accent", then the job track. m_isJobBgm records whether the last
			// branch was taken.
			string nameBgm = string.Empty;
            m_isJobBgm = false;

			if (null != action)
			{
				// Checks Length, so the element action must return a non-null top BGM string.
				if (action.GetElementAction().GetTopBgm().Length > 0)
				{
					nameBgm = action.GetElementAction().GetTopBgm();
				}
				else if (action.GetElementAction().GetParameter() == "accent")
				{
					nameBgm = Ixrelin.Field.Api.GetResidentString("bgmBattleAccent", string.Empty);
				}
			}

			if (string.IsNullOrEmpty(nameBgm))
			{
                m_isJobBgm = true;

                int deckNum = Ixrelin.Db.Api.GetCurrentCardDeck();
                if (Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.Current_Job) != 0)
                {
                    // A nonzero Current_Job parameter shifts the deck number by 12 before the name
                    // lookup. For example, deck 3 becomes 15. SetBattleWinImmediate applies the
                    // same shift for the result track.
                    deckNum += 12;
                }
                nameBgm = BattleUtility.GetBgmName(deckNum, m_bgmRandValue);
			}
			Ixrelin.Sound.Api.PlayBgm(Ixrelin.Sound.BgmManager.BgmLayer.Bgm_Battle, nameBgm, 0, 1.0f);
		}

		public void CreateCameraManager()
		{
			m_cameraManager = new BattleCameraManager();
		}

		public void RemoveCameraManager()
		{
			// Disposes the manager and nulls it. After that, ChangeActionCameraStart and
			// UpdateCamera skip their camera work, and a second call does nothing.
			if (m_cameraManager != null)
			{
				m_cameraManager.Dispose();
				m_cameraManager = null;
			}
		}

		/// <summary>
		/// Walks the camera action list backwards. A null current node gives true. A current node
		/// that is not a battle gives false. Otherwise it gives true only when no earlier node is a
		/// battle. For example, [Move, Battle*] gives true and [Battle, Move, Battle*] gives false.
		/// </summary>
		public bool IsFirstBattle()
		{
			// カレント取得
			var currentNode = Ixrelin.Zone.Api.GetCurrentActionCameraNode();
			LinkedListNode<ActionInfo> prevNode = null;

			if (null != currentNode)
			{
				if (!currentNode.Value.IsBattle())
				{
					// 現在実行中のカメラ行動がバトルじゃない場合は初戦じゃない
					return false;
				}
				else
				{
					// カレントがバトルだった場合は一つ前のカメラ行動のバトル判定を見る
					prevNode = currentNode.Previous;
				}
			}

			// カレントの前のカメラ行動がバトルかどうか
			for (; prevNode != null; prevNode = prevNode.Previous)
			{
				if (prevNode.Value.IsBattle())
				{
					// バトルだった場合は初戦じゃない
					return false;
				}
			}

			// バトルがなかった場合は初戦
			return true;
		}

		/// <summary>
		/// Uses the action node rather than the camera node. It gives true when there is no current
		/// node, no next node, or a next node of type Sequence_Move. Otherwise it gives false as
		/// soon as any later node is a battle.
		/// </summary>
		public bool IsLastBattle()
		{
			// カレント取得
			var currentNode = Ixrelin.Zone.Api.GetCurrentActionNode();
			LinkedListNode<ActionInfo> nextNode = null;

			if (null != currentNode)
			{
				// 一つ次のカメラ行動のバトル判定を見る
				nextNode = currentNode.Next;

				// 次がなければ移動・デバッグ等で出す演出の場合があるので念の為Nullチェック
				if (null == nextNode || nextNode.Value.ActionType == Field.ActionInfo.Type.Sequence_Move)
				{
					// 現在実行中がラスト
					return true;
				}
			}

			// 現在実行中の行動以外にバトルがあるかを見る
			for (; nextNode != null; nextNode = nextNode.Next)
			{
				if (nextNode.Value.IsBattle())
				{
					// バトルだった場合はラスト戦じゃない
					return false;
				}
			}

			// バトルがなかった場合はラスト戦
			return true;
		}

		/// <summary>
		/// プレイヤー死亡、もしくは、バトル開始剣閃を撃たれたケースの中で、評価を下げたくないケースへ移行する用の処理
		/// </summary>
		public void SetBattleWin(float startWait = 0.0f)
		{
			// マルチの場合そのままボリューム操作をすると他にも影響が出てしまうので分岐　trac2975対処
			if (!m_lastBgmVolumeChanged && m_lastBattle && !Ixrelin.App.Api.IsPartyMode())
			{
				// The flag limits the volume fade to once per battle. It applies only to the last
				// battle and only outside party mode.
				m_lastBgmVolumeChanged = true;
				Ixrelin.Sound.BgmManager.Instance.ChangeCurrentBgmVolume(Ixrelin.Field.Api.GetResidentFloat("bgmBattleVolumeOnWinning", 1.0f), 500);
			}

			// Stores the delay for the result-ready step, then moves straight to ResultReady
			// without touching enemies or music.
			m_actionStepWait = startWait;
			// 戦闘に勝った感を出すため、リザルトへ移行
			_step = BattleStep.ResultReady;
		}

		public void SetBattleWinImmediate()
		{
			// Adds a blend component to the main loop object at full alpha. UpdateSurfaceBlend
			// then lowers the alpha each frame until it destroys the component.
			m_surfaceBlendAlpha = 1.0f;
			m_surfaceBlend = MainLoop.Instance.gameObject.AddComponent<SurfaceBlend>();
			m_surfaceBlend.SetAlpha(m_surfaceBlendAlpha);
			Ixrelin.Renderer.RenderUtility.GetInstance().SetViewCloneEnabled(true);

			// アクション脱出を管理する
			int currentIndex = Ixrelin.Zone.Api.GetActionIndex();
			// -1 means no escape slot has been chosen yet. A slot is searched for once per call,
			// and every escaping enemy in this call is recorded in that same slot.
			int emptyMaxIndex = -1;
			if (Ixrelin.App.Api.IsPartyMode())
			{
				Ixrelin.Db.DbManager.MultiBattleData multiBattleData = Ixrelin.Db.Api.GetMultiBattleData();
				if (multiBattleData != null)
				{
					// Visits enemies by the names enemy_0 up to the entry count minus one. Missing
					// and inactive actors are skipped.
					for (int enemyIndex = 0; enemyIndex < _entryBattleCharaSpecList.Count; ++enemyIndex)
					{
						string enemyName = GetEnemyActorName(enemyIndex);
						BattleActor enemy = FindActor(enemyName);
						if (enemy != null && enemy.IsActive())
						{
							if (enemy.IsNeedNotKill())
							{
								// 初回なら行動回数を探す
								if (emptyMaxIndex == -1)
								{
									// Takes the first slot that already holds the current action
									// index or is empty (-1). For example, with {5, -1, -1} and
									// current index 7, slot 1 is chosen and set to 7. If no slot
									// qualifies, escaping enemies are neither recorded nor killed.
									for (int actionIndex = 0; actionIndex < multiBattleData.enemyEscapeActionIndex.Length; ++actionIndex)
									{
										if (multiBattleData.enemyEscapeActionIndex[actionIndex] == currentIndex || multiBattleData.enemyEscapeActionIndex[actionIndex] == -1)
										{
											emptyMaxIndex = actionIndex;
											break;
										}
									}
								}

								// 残り行動回数に登録
								if (emptyMaxIndex != -1)
								{
									multiBattleData.enemyEscapeActionIndex[emptyMaxIndex] = currentIndex;

									// The enemy's index is bounds-checked against the flag table's
									// second dimension before its escape flag is set.
									if (0 <= enemy.EnemyIndex && enemy.EnemyIndex < multiBattleData.enemyEscapeCharaFlags.GetLength(1))
									{
										multiBattleData.enemyEscapeCharaFlags[emptyMaxIndex, enemy.EnemyIndex] = true;
									}
								}
							}
							else
							{
								// Enemies that are not marked for escape are killed outright:
								// their HP is set to 0 and OnDead is called.
								enemy.SetHp(0, false, false);
								enemy.OnDead();
							}
						}
					}
				}
			}
			else
			{
				// Single-player mode follows the same slot and kill rules, but uses the solo
				// battle data.
				Ixrelin.Db.DbManager.BattleData battleData = Ixrelin.Db.Api.GetBattleData();
				for (int enemyIndex = 0; enemyIndex < _entryBattleCharaSpecList.Count; ++enemyIndex)
				{
					string enemyName = GetEnemyActorName(enemyIndex);
					BattleActor enemy = FindActor(enemyName);
					if (enemy != null && enemy.IsActive())
					{
						if (enemy.IsNeedNotKill())
						{
							// 初回なら行動回数を探す
							if (emptyMaxIndex == -1)
							{
								for (int actionIndex = 0; actionIndex < battleData.enemyEscapeActionIndex.Length; ++actionIndex)
								{
									if (battleData.enemyEscapeActionIndex[actionIndex] == currentIndex || battleData.enemyEscapeActionIndex[actionIndex] == -1)
									{
										emptyMaxIndex = actionIndex;
										break;
									}
								}
							}

							// 残り行動回数に登録
							if (emptyMaxIndex != -1)
							{
								battleData.enemyEscapeActionIndex[emptyMaxIndex] = currentIndex;

								if (0 <= enemy.EnemyIndex && enemy.EnemyIndex < battleData.enemyEscapeCharaFlags.GetLength(1))
								{
									battleData.enemyEscapeCharaFlags[emptyMaxIndex, enemy.EnemyIndex] = true;
								}
							}
						}
						else
						{
							enemy.SetHp(0, false, false);
							enemy.OnDead();
						}
					}
				}
			}

			// m_playerActor is dereferenced without a check, so a player actor must exist. The sub
			// actor is optional.
			m_playerActor.OnBattleWin();
			if (m_playerActorSub != null)
			{
				m_playerActorSub.OnBattleWin();
			}

			// 戦闘に勝った感を出すため、リザルトへ移行
			int deckNum = Ixrelin.Db.Api.GetCurrentCardDeck();
			if (Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.Current_Job) != 0)
			{
				deckNum += 12;
			}
			string nameResultBgm = BattleUtility.GetResultBgmName(deckNum);
			float volume = 1.0f;
			if (m_lastBattle)
				volume = Ixrelin.Field.Api.GetResidentFloat("bgmBattleVolumeOnWinning", 1.0f);

			// A bottom BGM on the current camera action takes priority on its own layer. Otherwise
			// the result track plays only on the last battle. Both use the winning volume on the
			// last battle and 1.0 otherwise.
			Field.ActionInfo action = Zone.Api.GetCurrentActionCamera();
			if (null != action && action.GetElementAction().GetBottomBgm().Length > 0)
			{
				Sound.Api.PlayBgm(Sound.BgmManager.BgmLayer.Bgm_ActionBottom, action.GetElementAction().GetBottomBgm(), 0, volume);
			}
			else if (!string.IsNullOrEmpty(nameResultBgm) && m_lastBattle)
			{
				Ixrelin.Sound.Api.PlayBgm(Ixrelin.Sound.BgmManager.BgmLayer.Bgm_Battle, nameResultBgm, 0, volume);
			}
			EndBattle();
			// Set after EndBattle, so the step ends at Result.
			_step = BattleStep.Result;
		}

		/// <summary>
		/// バトルレジェンド取得
		/// </summary>
		/// <param name="cameraType">レジェンド取得のカメラ</param>
		public void OnLastBattleWin(LastBattleWinCameraType cameraType)
		{
			// バトルの途中で撤退は遷移してこないようにはしてあるが、念の為もう一度レジェンド取得出来てよいかチェック
			if ( Ixrelin.Db.Api.GetBattleActionSequenceCurrentStep() == Ixrelin.Db.Api.GetBattleActionSequenceMaxStep() && !Api.IsLastEnemyEscape() )
			{
				// Everything below runs only when the sequence's current battle step equals its
				// maximum step and the last enemy has not escaped.
				bool bStateSoundPlay = false;

				// プレイヤーキャラのセリフ再生
				if (cameraType == LastBattleWinCameraType.Player)
				{
					Ixrelin.App.AppActor actor = Ixrelin.App.Api.FindAppActor(Db.Api.GetPlayerName());
					if( null != actor )
					{
						// キャラ情報取得
						string nameChara = actor.getSpec();
						UnitSheet2.UnitRecord specChara = UnitSheet2.Find(nameChara);
						if( null != specChara )
						{
							// レジェンド取得ステートサウンド取得
							if( Ixrelin.Sound.Api.IsPlayStateSound(Ixrelin.Sound.StateSound.StateSoundType.BattleWin0, "player", specChara))
							{
								// ステートサウンド再生
								int soundPlayID = Ixrelin.Sound.Api.PlayStateSound(Ixrelin.Sound.StateSound.StateSoundType.BattleWin0, "player", specChara, null, false);
								// Set before the lip sync setup, so the fairy line is skipped once
								// the player line has started, even if the method returns early
								// below.
								bStateSoundPlay = true;

								// リップシンク
								GameObject gameObject = actor.getGameObject();
								if (gameObject)
								{
									// With no FacialController the method returns here. The sound
									// has already started; only lip sync is skipped.
									Ixrelin.Motion.FacialController facialController = gameObject.GetComponent<Ixrelin.Motion.FacialController>();
									if( null == facialController)
										return;

									int soundPlayTime = Ixrelin.Sound.Api.GetPlayTime(soundPlayID);
									if( soundPlayTime > 0 )
									{
										// Lip sync runs for 90% of the sound length. For example,
										// 2000 ms of audio gives 1.8 seconds.
										PreciseTime playTime = new PreciseTime(((float)soundPlayTime / 1000.0f)*0.9f);
										facialController.EnableLipsync = true;
										facialController.StartLipsync( playTime.GetSecond() );
									}
								}
							}
						}
					}
				}

				// フェアリーのセリフ再生
				if( bStateSoundPlay == false && m_fairyActor != null )
				{
					// The fairy line plays only when the player line did not play and a fairy
					// actor exists. It looks up the equipped fairy's record, then its unit record
					// by that name.
					string nameEquip = Ixrelin.Db.Api.GetEquipment(Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, false, false);
					HashedSheet.HashedRecord specFairy = HashedSheet.Find(nameEquip);
					if( null != specFairy)
					{
						UnitSheet2.UnitRecord specChara = UnitSheet2.Find( specFairy.GetName() );
						if( null != specChara )
						{
							Ixrelin.Sound.Api.PlayStateSound(Ixrelin.Sound.StateSound.StateSoundType.BattleWin0, specFairy.GetName(), specChara, null, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// プレイヤー死亡してもレジェンドが取れる設定なら戦闘継続させ、ゲームは終了させるためにプレイヤー死亡させる
		/// </summary>
		public void DeadPlayer()
		{
			// Only sets the player's HP to 0; the battle step is left unchanged.
			m_playerActor.SetHp(0, false, true);
		}

		private void UpdateCamera()
		{
			if (m_cameraManager != null)
			{
				m_cameraManager.Update();
				if (this.IsMultiFinishCamera())
				{
					// In the multi-battle finish state, the manager waits for the action camera to
					// end and then cuts to the party-attack camera with zero interpolation. If the
					// camera is not the action camera, the flag is just cleared.
					if (m_cameraManager.CurrentCameraType == BattleCameraManager.CameraType.Action)
					{
						if (m_cameraManager.IsActionEnd())
						{
							// EndMultiBattleのタイミングでは全滅チェックできていないのでここに入れる
							this.m_isMultiFinishCamera = false;

							this.CameraManager.ChangeCamera(BattleCameraManager.CameraType.PartyAttack);
							this.CameraManager.SetInterpolation(0, Field.CameraSequence.BlendType.Curve, true);
							this.CameraManager.InitPartyAttack(this.m_boss, GetSelfActor(), this.m_actorList, true);
						}
					}
					else
					{
						// EndMultiBattleのタイミングでは全滅チェックできていないのでここに入れる
						this.m_isMultiFinishCamera = false;
					}
				}
			}
		}

		private void UpdateTime()
		{
			// Accumulates battle time before updating damage sources and mana objects.
			m_preciseTime += Ixrelin.App.Api.GetPreciseTimeForBattle();
			m_damageSourceManager.Update();
			m_manaObjectManager.Update();
			this.UpdateActionGuiActive();
		}

		private void UpdateSurfaceBlend()
		{
			if (m_surfaceBlend != null)
			{
				// Alpha drops by the frame's delta time, so a blend that starts at 1.0 fades out
				// in about one second.
				m_surfaceBlendAlpha -= Ixrelin.App.Api.GetDeltaTime();
				if (m_surfaceBlendAlpha < 0.0f)
				{
					// After Destroy, Unity's overloaded null check treats the destroyed component
					// as null on later frames, which ends the fade.
					GameObject.Destroy(m_surfaceBlend);
				}
				else
				{
					m_surfaceBlend.SetAlpha(m_surfaceBlendAlpha);
				}
			}
		}

		public void StartSlow(bool impactSE = false)
		{
			m_battleSlow.Start(impactSE);

			// trac1017: スロー常時のターゲット可能対応
			if(false == Ixrelin.App.Api.IsPartyMode())
			{
				// Outside party mode, starting slow motion also turns the target button on.
				Ixrelin.Gui.Api.SetBattleTargetButtonEnable(true);
			}
		}

		public void EndSlow()
		{
			m_battleSlow.End();
		}

		public BattleSlow.StateType GetSlowState()
		{
			return m_battleSlow.State;
		}

		/// <summary>
		/// 戦闘結果画面に移行
		/// </summary>
		/// <returns>チュートリアル中に時限画面に移行した場合はtrue</returns>
		public bool OnBattleResult()
		{
			bool ret = false;
			// Returns false when there is no tutorial manager.
			if (m_tutorialManager != null)
			{
				ret = m_tutorialManager.OnBattleResult();
			}
			return ret;
		}

		public void BattleResultEnd()
		{
		}

		/// <summary>
		/// リザルトを抜ける
		/// </summary>
		public void ExitBattleResult()
		{
			// Ignored unless the flow is waiting in ResultWait.
			if (_step == BattleStep.ResultWait)
			{
				_step = BattleStep.ResultIdleWait;
			}
		}

		public EncountType GetEncountType()
		{
			// Every call returns Normal.
			EncountType encountType = EncountType.Normal;

			return encountType;
		}


		/// <summary>
		/// 自動攻撃が設定されているか
		/// </summary>
		/// <returns>自動攻撃が設定されているか</returns>
		public bool IsAutoAttack()
		{
			// Any value other than Off counts, including values set through the AutoAttack
			// property.
			return m_autoAttack != AutoAttackType.Off;
		}

		/// <summary>
		/// 自動攻撃を設定する
		/// </summary>
		public void SetAutoAttack(bool bAuto)
		{
			if (bAuto)
			{
				// Turning auto attack on always picks NormalAutoAttack.
				m_autoAttack = AutoAttackType.NormalAutoAttack;
			}
			else
			{
				m_autoAttack = AutoAttackType.Off;
			}
		}

		/// <summary>
		/// 自動攻撃
		/// </summary>
		public AutoAttackType AutoAttack
		{
			get
			{
				return m_autoAttack;
			}
			set
			{
				m_autoAttack = value;
			}
		}

		/// <summary>
		/// ターゲット変更モードの開始
		/// </summary>
		public void StartTargetChangeMode()
		{
			// Party mode needs the MultiBattleInput step; solo mode needs PlayerTurn. Both do
			// nothing when target-change mode is already active.
			if (Ixrelin.App.Api.IsPartyMode())
			{
				// 共闘かつ全滅していない場合
				if (this.IsTargetChangeMode() == false && _step == BattleStep.MultiBattleInput)
				{
					// The interpolation is set before the camera is initialized and switched, so
					// the move to the target-change camera blends over 0.8 along a curve.
					Instance.CameraManager.SetInterpolation(0.8f, Field.CameraSequence.BlendType.Curve, false);
					Instance.CameraManager.InitTargetChange(m_boss, m_playerActor, m_actorList);
					Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetChange);
				}
			}
			else
			{
				if (this.IsTargetChangeMode() == false && _step == BattleStep.PlayerTurn)
				{
					Instance.CameraManager.SetInterpolation(0.8f, Field.CameraSequence.BlendType.Curve, false);
					Instance.CameraManager.InitTargetChange(m_boss, m_playerActor, m_actorList);
					Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetChange);
				}
			}
		}
	}
}
