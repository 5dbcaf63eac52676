using System.Collections.Generic;
using UnityEngine;
using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.DataSheet;
using Ixrelin.Field;
using Ixrelin.Motion;

/// <summary>
/// キャラクターのモーション再生などに関わるスクリプト.
/// The actor component every character instance carries (AppActorManager adds it and calls Init):
/// it plays motions through its MotionController, moves and turns the character by the directions
/// its actor sets, keeps it on the ground, resolves bones and element ids, holds the objects bound
/// to it, its alpha and visibility, and the overlap hits its colliders report.
/// </summary>
public class Character : MonoBehaviour
{
	/// <summary>
	/// 状態フラグ. Move while a move direction is set; Float while above the ground found below it
	/// (with Gravity it then falls), Land for the frame it comes down; GroundFit keeps it on the
	/// ground while it is not floating.
	/// </summary>
	public enum Flag
	{
		Move		= 1 << 0,
		Float		= 1 << 1,
		Land		= 1 << 2,
		Gravity		= 1 << 3,
		GroundFit	= 1 << 4,
	}

	public enum Trigger
	{
		Trigger_Aggressive,
	}

	/// <summary>
	/// 接触判定: a collider that entered one of this character's overlap receivers, and the
	/// character it belongs to (null for a collider of no character).
	/// </summary>
	public class OverlapHitInfo
	{
		public Character	srcCharacter;
		public Collider		srcCollider;
	}

	/// <summary>
	/// Height from which the ground is searched, and how far below.
	/// </summary>
	private const float GroundSearchHeight = 1.0f;
	private const float GroundSearchDistance = 50.0f;

	public string			spec = string.Empty;	// キャラクター仕様名 (UnitSheet2)
	public bool				bindObject;				// 他のオブジェクトに拘束されるキャラ
	public float			moveSpeed = 1.0f;		// 移動速度 (移動方向に掛ける)
	public float			rotAngle = 360.0f;		// 旋回速度 (度/秒)
	public float			gravity = 9.8f;			// 重力加速度
	public List<GameObject>	constrainedObjects = new List<GameObject>();	// 拘束しているオブジェクト
	public AlphaContainer	alphaContainer = new AlphaContainer();

	private string					m_name = string.Empty;
	private ActorMode				m_actorMode;
	private CinemaControllerType	m_cinemaType;
	private MotionController		m_motionController;
	private Animator				m_animator;
	private Animation				m_animation;
	private CharacterController		m_controller;
	private ExtensionModel			m_model;
	private Renderer[]				m_renderers = new Renderer[0];
	private Dictionary<string, Transform>	m_bones;
	private Dictionary<string, Transform>	m_elementIds = new Dictionary<string, Transform>();
	private List<OverlapHitInfo>	m_overlapHitInfoList = new List<OverlapHitInfo>();

	private Flag		m_flag;
	private bool		m_moveControl = true;
	private Vector3		m_moveDirection;
	private Vector3		m_stopDirection;
	private Vector3		m_rotDirection;
	private float		m_verticalSpeed;
	private bool		m_visible = true;
	private uint		m_visibleGroupNodeBits = uint.MaxValue;
	private string		m_eventMotionName;
	private Trigger		m_trigger;
	private int			m_triggerParam;

	public string Name { get { return m_name; } }

	public CinemaControllerType CinemaType { get { return m_cinemaType; } }

	/// <summary>
	/// ルートモーションの移動と回転の倍率.
	/// </summary>
	public float AnimTransScale { get; set; } = 1.0f;
	public float AnimRotScale { get; set; } = 1.0f;

	public GameObject GroundGameObject { get; private set; }
	public int GroundTriangleIndex { get; private set; } = -1;

	public List<OverlapHitInfo> OverlapHitInfoList { get { return m_overlapHitInfoList; } }

	public string MotionSkeletonName
	{
		get { return (m_motionController != null) ? m_motionController.SkeletonName : string.Empty; }
	}

	#region 初期化
	/// <summary>
	/// 初期化. The bone table is built before the model, physics and facial set-up, which look
	/// bones up through it.
	/// </summary>
	public void Init(string name, string spec, UnitSheet2.UnitRecord entity, ActorMode mode, Animator animator, ExtensionModel model, CharacterController controller, Animation animation, CinemaControllerType cinemaType)
	{
		m_name = name;
		this.spec = spec;
		m_actorMode = mode;
		m_cinemaType = cinemaType;
		m_animator = animator;
		m_animation = animation;
		m_controller = controller;
		m_model = model;
		m_motionController = new MotionController(name, animator, entity);

		m_bones = null;
		BuildBoneTable();
		m_renderers = GetComponentsInChildren<Renderer>(true);

		if (m_model != null)
		{
			m_model.Init(entity, mode);
		}
		PhysicsController physics = GetComponent<PhysicsController>();
		if (physics != null)
		{
			physics.Init(mode, cinemaType);
		}
		FacialController facial = GetComponent<FacialController>();
		if (facial != null)
		{
			facial.Init();
		}
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public void UnInit()
	{
		ClearEventMotion();
		if (m_motionController != null)
		{
			m_motionController.UnInit();
		}
		if (m_model != null)
		{
			m_model.UnInit();
		}
		constrainedObjects.Clear();
		m_overlapHitInfoList.Clear();
	}

	/// <summary>
	/// Sets the starting alpha of one layer; None leaves every layer opaque.
	/// </summary>
	public void InitAlpha(AlphaContainer.AlphaLayer layer, float alpha)
	{
		if (layer < AlphaContainer.AlphaLayer.Max)
		{
			alphaContainer.SetBlendAlpha(layer, alpha, new PreciseTime(0L));
		}
		ApplyVisible();
	}
	#endregion

	#region 更新
	void Update()
	{
		float deltaTime = (m_actorMode == ActorMode.ActorMode_BATTLE) ? Ixrelin.App.Api.GetDeltaTimeForBattle() : Ixrelin.App.Api.GetDeltaTime();

		if (m_motionController != null)
		{
			m_motionController.Update();
		}

		// The landing flag lasts one frame.
		ClearFlag(Flag.Land);
		if (m_moveControl)
		{
			UpdateMove(deltaTime);
			UpdateRotation(deltaTime);
		}

		alphaContainer.Update(Ixrelin.App.Api.GetPreciseTime());
		ApplyVisible();
	}

	void LateUpdate()
	{
		if (m_motionController != null)
		{
			m_motionController.LateUpdate();
		}
		// Overlap hits are read by the actor during Update; the next physics step reports them
		// again while the contact lasts.
		m_overlapHitInfoList.Clear();
	}

	private void UpdateMove(float deltaTime)
	{
		Vector3 position = transform.position;
		position += m_moveDirection * (moveSpeed * deltaTime);

		RaycastHit hit;
		bool found = Physics.Raycast(position + Vector3.up * GroundSearchHeight, Vector3.down, out hit, GroundSearchDistance, 1 << LayerMask.NameToLayer("Phy Bg"));
		if (found)
		{
			GroundGameObject = hit.collider.gameObject;
			GroundTriangleIndex = hit.triangleIndex;
		}
		else
		{
			GroundGameObject = null;
			GroundTriangleIndex = -1;
		}

		if (CheckFlag(Flag.Float))
		{
			if (CheckFlag(Flag.Gravity))
			{
				m_verticalSpeed -= gravity * deltaTime;
				position.y += m_verticalSpeed * deltaTime;
			}
			if (!found || position.y <= hit.point.y)
			{
				if (found)
				{
					position.y = hit.point.y;
				}
				m_verticalSpeed = 0.0f;
				ClearFlag(Flag.Float);
				SetFlag(Flag.Land);
			}
		}
		else if (found)
		{
			if (position.y > hit.point.y + 0.01f && !CheckFlag(Flag.GroundFit))
			{
				SetFlag(Flag.Float);
			}
			else
			{
				position.y = hit.point.y;
			}
		}

		transform.position = position;
	}

	/// <summary>
	/// Turns toward the rot direction, else the move direction, else the stop direction, at
	/// rotAngle degrees a second on the horizontal plane.
	/// </summary>
	private void UpdateRotation(float deltaTime)
	{
		Vector3 dir = m_rotDirection;
		if (dir == Vector3.zero)
		{
			dir = m_moveDirection;
		}
		if (dir == Vector3.zero)
		{
			dir = m_stopDirection;
		}
		dir.y = 0.0f;
		if (dir == Vector3.zero)
		{
			return;
		}

		Vector3 forward = transform.forward;
		forward.y = 0.0f;
		float angle = Vector3.Angle(forward, dir);
		if (angle <= 0.0f)
		{
			return;
		}
		Quaternion target = Quaternion.LookRotation(dir);
		float rate = (rotAngle > 0.0f) ? Mathf.Min(1.0f, rotAngle * deltaTime / angle) : 1.0f;
		transform.rotation = Quaternion.Slerp(transform.rotation, target, rate);
	}
	#endregion

	#region 移動
	public void SetFlag(Flag flag)
	{
		m_flag |= flag;
	}

	public void ClearFlag(Flag flag)
	{
		m_flag &= ~flag;
	}

	public bool CheckFlag(Flag flag)
	{
		return (m_flag & flag) != 0;
	}

	public void OnSendTrigger(Trigger trigger, int param)
	{
		m_trigger = trigger;
		m_triggerParam = param;
	}

	/// <summary>
	/// 移動方向. The length scales moveSpeed; zero stops.
	/// </summary>
	public void OnSetMoveDirection(Vector3 dir)
	{
		m_moveDirection = dir;
		if (dir == Vector3.zero)
		{
			ClearFlag(Flag.Move);
		}
		else
		{
			SetFlag(Flag.Move);
		}
	}

	/// <summary>
	/// 停止: stops moving and turns to dir (zero keeps the current facing).
	/// </summary>
	public void OnSetStopDirection(Vector3 dir)
	{
		OnSetMoveDirection(Vector3.zero);
		m_stopDirection = dir;
	}

	/// <summary>
	/// 旋回方向. It takes precedence over the move direction; zero clears it.
	/// </summary>
	public void OnSetRotDirection(Vector3 dir)
	{
		m_rotDirection = dir;
	}

	public void OnSetMoveRotDirection(Vector3 moveDir, Vector3 rotDir)
	{
		OnSetMoveDirection(moveDir);
		OnSetRotDirection(rotDir);
	}

	public Vector3 GetRotDirection()
	{
		return m_rotDirection;
	}

	/// <summary>
	/// While disabled the character is neither moved nor turned.
	/// </summary>
	public void EnableMoveControl(bool enable)
	{
		m_moveControl = enable;
	}

	/// <summary>
	/// 縦方向の速度をリセット.
	/// </summary>
	public void ResetMoveVer()
	{
		m_verticalSpeed = 0.0f;
	}

	public void SetPosition(Vector3 position)
	{
		transform.position = position;
		m_verticalSpeed = 0.0f;
	}

	public void SetTransform(Vector3 position, Quaternion rotation, Vector3 scale)
	{
		transform.position = position;
		transform.rotation = rotation;
		transform.localScale = scale;
	}

	/// <summary>
	/// The new facing also becomes the stop direction, so the character is not turned back.
	/// </summary>
	public void SetRotationLocalEulerAngles(Vector3 angles)
	{
		transform.localEulerAngles = angles;
		m_rotDirection = Vector3.zero;
		m_stopDirection = transform.forward;
	}
	#endregion

	#region モーション
	public bool PlayMotion(string name)
	{
		MotionController.PlayArg arg = new MotionController.PlayArg();
		arg.name = name;
		return PlayMotion(arg);
	}

	public bool PlayMotion(MotionController.PlayArg arg)
	{
		return (m_motionController != null) && m_motionController.Play(arg);
	}

	/// <summary>
	/// 補間なしで再生.
	/// </summary>
	public bool PlayMotionNoBlend(string name)
	{
		MotionController.PlayArg arg = new MotionController.PlayArg();
		arg.name = name;
		arg.interpFrame = 0;
		return PlayMotion(arg);
	}

	public bool IsMotionPlayEnd(int layer = MotionController.LayerBase)
	{
		return (m_motionController == null) || m_motionController.IsPlayEnd(layer);
	}

	public bool IsMotionLoop(int layer)
	{
		return (m_motionController != null) && m_motionController.IsLoop(layer);
	}

	public bool IsMotionContains(string name)
	{
		return (m_motionController != null) && m_motionController.Contains(name);
	}

	public int GetLoopCount()
	{
		return (m_motionController != null) ? m_motionController.GetLoopCount() : 0;
	}

	public int GetMotionPlayFrame()
	{
		return (m_motionController != null) ? m_motionController.GetPlayFrame() : 0;
	}

	public string GetMotionPlayName(int layer)
	{
		return (m_motionController != null) ? m_motionController.GetPlayName(layer) : MotionController.DefaultStateName;
	}

	public float GetMotionPlaySecond()
	{
		return (m_motionController != null) ? m_motionController.GetPlaySecond() : 0.0f;
	}

	public IEnumerable<T> GetMotionClips<T>(MccController.MccLayer layer) where T : Ixrelin.Scheduler.ClipBase
	{
		return (m_motionController != null) ? m_motionController.GetClips<T>(layer) : new List<T>();
	}

	public void SetTransLayerPrecede(bool precede)
	{
		if (m_motionController != null)
		{
			m_motionController.TransLayerPrecede = precede;
		}
	}

	public void SetupBind()
	{
		if (m_motionController != null)
		{
			m_motionController.SetupBind();
		}
	}

	public void UnBind()
	{
		if (m_motionController != null)
		{
			m_motionController.UnBind();
		}
	}

	public void OnSetActive(bool active)
	{
		if (m_motionController != null)
		{
			m_motionController.OnSetActive(active);
		}
	}

	/// <summary>
	/// イベントモーション: plays a cut scene clip on the legacy Animation in place of the previous one.
	/// </summary>
	public void OnEventMotion(AnimationClip clip)
	{
		ClearEventMotion();
		Animation animation = GetEventAnimation();
		if (animation == null || clip == null)
		{
			return;
		}
		m_eventMotionName = clip.name;
		animation.AddClip(clip, m_eventMotionName);
		animation.PlayQueued(m_eventMotionName);
	}

	public void ClearEventMotion()
	{
		Animation animation = GetEventAnimation();
		if (animation != null && !string.IsNullOrEmpty(m_eventMotionName))
		{
			animation.Stop(m_eventMotionName);
			animation.RemoveClip(m_eventMotionName);
		}
		m_eventMotionName = null;
	}

	private Animation GetEventAnimation()
	{
		if (m_animation == null)
		{
			m_animation = GetComponent<Animation>();
		}
		return m_animation;
	}
	#endregion

	#region ボーン・エレメント
	/// <summary>
	/// The first transform below the character with the given name, or null.
	/// </summary>
	public Transform GetBoneTransform(string name)
	{
		if (m_bones == null)
		{
			BuildBoneTable();
		}
		Transform bone;
		if (name != null && m_bones.TryGetValue(name, out bone))
		{
			return bone;
		}
		return null;
	}

	public Transform GetBoneTransformRoot()
	{
		Transform root = GetBoneTransform("root");
		return (root != null) ? root : transform;
	}

	/// <summary>
	/// Element ids come from the model's extension data (ExtensionModel.Init).
	/// </summary>
	public void SetElementIdHash(Dictionary<string, Transform> elementIds)
	{
		m_elementIds = elementIds ?? new Dictionary<string, Transform>();
	}

	public Transform GetElementIdTransform(string name)
	{
		Transform element;
		if (name != null && m_elementIds.TryGetValue(name, out element))
		{
			return element;
		}
		return null;
	}

	private void BuildBoneTable()
	{
		m_bones = new Dictionary<string, Transform>();
		Transform[] transforms = GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transforms.Length; i++)
		{
			if (!m_bones.ContainsKey(transforms[i].name))
			{
				m_bones.Add(transforms[i].name, transforms[i]);
			}
		}
	}

	/// <summary>
	/// 拘束: binds obj to an element id (or bone) of this character at the given offset.
	/// </summary>
	public void OnConstrain(GameObject obj, string bindElement)
	{
		OnConstrain(obj, bindElement, Vector3.zero, Vector3.zero);
	}

	public void OnConstrain(GameObject obj, string bindElement, Vector3 offsetPosition, Vector3 offsetRotation)
	{
		if (obj == null)
		{
			return;
		}
		Transform parent = GetElementIdTransform(bindElement);
		if (parent == null)
		{
			parent = GetBoneTransform(bindElement);
		}
		if (parent == null)
		{
			parent = transform;
		}
		obj.transform.SetParent(parent, false);
		obj.transform.localPosition = offsetPosition;
		obj.transform.localEulerAngles = offsetRotation;
		if (!constrainedObjects.Contains(obj))
		{
			constrainedObjects.Add(obj);
		}
	}

	/// <summary>
	/// 注視: the element of the named actor, or the actor itself when it has no such element.
	/// </summary>
	public void SetLookAtTarget(string actorName, string elementName)
	{
		GameObject target = Ixrelin.App.Api.FindChrGameObject(actorName);
		if (target == null)
		{
			ClearLookAtTarget();
			return;
		}
		Transform targetTransform = null;
		Character targetCharacter = target.GetComponent<Character>();
		if (targetCharacter != null)
		{
			targetTransform = targetCharacter.GetElementIdTransform(elementName);
		}
		SetLookAtTarget((targetTransform != null) ? targetTransform : target.transform);
	}

	public void SetLookAtTarget(Transform target)
	{
		PhysicsController physics = GetPhysicsControllerComponent();
		if (physics != null && physics.LookAtTarget != target)
		{
			physics.LookAtTarget = target;
		}
	}

	public void ClearLookAtTarget()
	{
		SetLookAtTarget((Transform)null);
	}
	#endregion

	#region コンポーネント
	public Animator GetAnimatorComponent()
	{
		return m_animator;
	}

	public CharacterController GetCharacterControllerComponent()
	{
		return m_controller;
	}

	public PhysicsController GetPhysicsControllerComponent()
	{
		return GetComponent<PhysicsController>();
	}

	public Rigidbody GetRigidbodyComponent()
	{
		return GetComponent<Rigidbody>();
	}

	public Rigidbody AddRigidbodyComponent()
	{
		Rigidbody rigidbody = GetRigidbodyComponent();
		return (rigidbody != null) ? rigidbody : gameObject.AddComponent<Rigidbody>();
	}
	#endregion

	#region 接触判定
	/// <summary>
	/// Called by an ExtensionOverlapCollider of this character for a collider touching it.
	/// </summary>
	public void HitOverlap(GameObject receiver, Collider collider)
	{
		OverlapHitInfo info = new OverlapHitInfo();
		info.srcCollider = collider;
		for (Transform t = collider.transform; t != null && info.srcCharacter == null; t = t.parent)
		{
			info.srcCharacter = t.GetComponent<Character>();
		}
		m_overlapHitInfoList.Add(info);
	}
	#endregion

	#region 表示
	public void SetVisible(bool visible)
	{
		m_visible = visible;
		ApplyVisible();
	}

	/// <summary>
	/// Bits of the model's group nodes to show, one a renderer in model order (BattleActor keeps
	/// them per enemy); renderers past the 32nd always show.
	/// </summary>
	public void SetVisibleGroupNode(uint bits)
	{
		m_visibleGroupNodeBits = bits;
		ApplyVisible();
	}

	/// <summary>
	/// 常駐エフェクト: the effects placed on the character's model.
	/// </summary>
	public void SetResidentEffectVisible(bool visible)
	{
		VfxEffectComponent[] effects = GetComponentsInChildren<VfxEffectComponent>(true);
		for (int i = 0; i < effects.Length; i++)
		{
			effects[i].SetEffectActive(visible);
		}
	}

	public void SetResidentEffectTurnOff()
	{
		VfxEffectComponent[] effects = GetComponentsInChildren<VfxEffectComponent>(true);
		for (int i = 0; i < effects.Length; i++)
		{
			effects[i].SetLoopOff();
		}
	}

	/// <summary>
	/// Ends every effect on the character, the constrained objects' included.
	/// </summary>
	public void EffectTurnOff()
	{
		SetResidentEffectTurnOff();
		for (int i = 0; i < constrainedObjects.Count; i++)
		{
			if (constrainedObjects[i] == null)
			{
				continue;
			}
			VfxEffectComponent[] effects = constrainedObjects[i].GetComponentsInChildren<VfxEffectComponent>(true);
			for (int j = 0; j < effects.Length; j++)
			{
				effects[j].SetLoopOff();
			}
		}
	}

	/// <summary>
	/// Renderers are shown while visible, not faded out and their group node bit is set.
	/// </summary>
	private void ApplyVisible()
	{
		bool show = m_visible && alphaContainer.GetCurrentAlpha() >= AlphaContainer.AlphaBlender.s_alphaDiff;
		for (int i = 0; i < m_renderers.Length; i++)
		{
			bool nodeShow = show && (i >= 32 || (m_visibleGroupNodeBits & (1u << i)) != 0);
			if (m_renderers[i] != null && m_renderers[i].enabled != nodeShow)
			{
				m_renderers[i].enabled = nodeShow;
			}
		}
	}
	#endregion
}
