/*
 * Drives one visual effect instance. It inserts a generated root object above the effect and
 * places that root, follows a bound character transform, scales particles and can snap to the
 * ground. It also plays particle systems, spawns extra effects listed in a VfxLeafComponent, and
 * removes itself once nothing is animating. Awake caches every effect-related component in the
 * hierarchy, inactive ones included, and stops play-on-awake particle systems. Init, which Start
 * calls with default arguments when no handle is set, builds the root, places it and starts
 * playback. LateUpdate then updates the bind, prunes finished child effects and ends the effect
 * when IsAliveAnimation turns false. OnDestroy tears down children and the root.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Ixrelin.Effect;
using Ixrelin.Effect.Constants;
using EffectHandle = Ixrelin.Effect.Api.EffectHandle;
using CreateInstanceArg = Ixrelin.Effect.Api.CreateInstanceArg;
using GuiApi = Ixrelin.Gui.Api;

public class VfxEffectComponent : MonoBehaviour
{
    public string m_strBindElement = string.Empty;		// キャラにアタッチメントする際のエレメント指定
    public GameObject m_BindActor = null;				// 生成される時に関連付けられたキャラ
    public Transform m_BindTransform = null;			// 関連付けられたキャラの指定されたエレメント
    public bool m_IgnoreBindScale = false;				// 関連付けられたトランスフォームのスケールを無視するかどうか
    public bool m_IgnoreBindRot = false;				// 関連付けられたトランスフォームの角度を無視するかどうか

    /// <summary>
    /// Init raises m_CharaScaleMax to m_CharaScaleMin when the max is set lower, so CharaScale's
    /// clamp gets a valid range.
    /// </summary>
    [Range(0.01f, 10.0f)]
    public float m_CharaScaleMin = 1.0f;				// エフェクトがついているキャラの最小倍率(キャラの大きさを無視してエフェクトを表示するとき)
    [Range(0.01f, 10.0f)]
    public float m_CharaScaleMax = 1.0f;				// エフェクトがついているキャラの最大倍率(キャラの大きさを無視してエフェクトを表示するとき)
    /// <summary>
    /// Any value other than exactly -1 counts down by the engine delta time in LateUpdate, is
    /// clamped at 0, and binding stops when it reaches 0.
    /// </summary>
    public float m_BindTime = -1.0f;					// -1:BindTransformが無くなるまでバインド

    /// <summary>
    /// Handle from the effect API. When it is null, LateUpdate ends the effect through
    /// GuiApi.UnInstantiate instead of Api.DestroyEffect.
    /// </summary>
    private EffectHandle m_Handle = null;				// ハンドラ
    /// <summary>
    /// Object inserted between this object and its original parent. SetMatrix moves the root rather
    /// than this object, and OnDestroy destroys it.
    /// </summary>
    private GameObject m_Root = null;

    [Range(0.01f, 5.0f)]
    public float m_FitGroundOffset = 0.1f;				// 地形に合わせるオフセット
    public bool m_FitGround = false;					// 地形に合わせ
    /// <summary>
    /// Set once by SetLoopOff. Afterwards IsLoopEffect ignores this object's own components.
    /// </summary>
    private bool m_bSetLoopOff = false;
    /// <summary>
    /// Set when LateUpdate ends the effect. Later LateUpdates return early, and OnDestroy skips the
    /// manager's handle check.
    /// </summary>
    private bool m_bSetDestroy = false;
    /// <summary>
    /// True when Init ended with a bind target. This lets LateUpdate tell a target that was later
    /// destroyed from one that never existed.
    /// </summary>
    private bool m_bSetBind = false;
    private VfxMatrix m_OrigMatrix = new VfxMatrix(Vector3.zero, Quaternion.identity, Vector3.one); //! Prefabの初期値
    private VfxMatrix m_Matrix = new VfxMatrix(Vector3.zero, Quaternion.identity, Vector3.one); //! エフェクトの初期値
    private VfxMatrix m_MatrixUpdateBind = new VfxMatrix(Vector3.zero, Quaternion.identity, Vector3.one); //! バインド更新用
    private EffectLayer m_EffectLayer;
    /// <summary>
    /// Handles of effects spawned from the leaf list. LateUpdate removes them once the manager
    /// reports them not playing, and OnDestroy destroys the rest.
    /// </summary>
    private List<EffectHandle> m_ChildEffectList = new List<EffectHandle>();
    private VfxLeafComponent m_LeafComponent = null;
    private float m_fMatrixScale = 1.0f;				// マトリックスを更新する際のScaleのオリジナル(InitMatrix(), SetMatrix()で更新)
    private float m_fCharaScale = 1.0f;					// エフェクト生成時の関連付けられているキャラの倍率
    /// <summary>
    /// Last applied queue. SetRenderQueue returns early for the same value, and Init never forwards
    /// 0.
    /// </summary>
    private int m_iRenderQueue = 0;						// レンダーキューの値

    /// <summary>
    /// Child components added through AddChildEffect. IsAliveAnimation checks them recursively,
    /// UpdateParticleSpeed recurses into them, and OnDestroy uninstantiates their objects.
    /// </summary>
    private LinkedList<VfxEffectComponent> m_ChildEffectComponentList = new LinkedList<VfxEffectComponent>();
    public void AddChildEffect(VfxEffectComponent vfxEffectComponent)
    {
        m_ChildEffectComponentList.AddLast(vfxEffectComponent);
    }

    // ルートのゲームオブジェクトの取得
    public GameObject root { get { return m_Root; } }

    // エフェクトレイヤーの指定
    public EffectLayer EffectLayer { get { return m_EffectLayer; } }

    // OrigMatrixの参照
    public VfxMatrix OrigMatrix { get { return m_OrigMatrix; } }

    // 所属レイヤーのチェック
    public bool IsLayer(EffectLayerMask mask)
    {
        // The layer value is used as a bit position: layer 3 tests bit 8 (1 << 3) of the mask.
        return ((1 << (int)m_EffectLayer) & (int)mask) != 0;
    }

    // ループ解除設定済みで
    public bool IsSetLoopOff
    {
        get { return m_bSetLoopOff; }
    }

    // 破棄設定済みかどうか
    public bool IsSetDestroy
    {
        get { return m_bSetDestroy; }
    }

    // キャラクター倍率値の取得
    public float CharaScale { get { return Mathf.Clamp(m_fCharaScale, m_CharaScaleMin, m_CharaScaleMax); } }

    // エフェクトのスケール値の取得
    public float MatrixScale { get { return m_fMatrixScale * CharaScale; } }

    /// <summary>
    /// Resolves the bind target. A null actor gives null. Otherwise it tries the Character element
    /// lookup, then Ixrelin.Gui.Util.FindAllChildren with the same name, and falls back to the
    /// actor's own transform, so a non-null actor never yields null.
    /// </summary>
    public static Transform GetBindTransform(GameObject bindActor, string strBindElement)
    {
        if (bindActor == null)
        {
            return null;
        }

        Transform cnt = null;
        // With an empty element name both lookups are skipped and the actor's own transform is
        // used.
        if (! string.IsNullOrEmpty(strBindElement))
        {
            Character chr = bindActor.GetComponent<Character>();
            if (chr)
            {
                cnt = chr.GetElementIdTransform( strBindElement );
            }
            
            if (cnt == null)
            {
                cnt = Ixrelin.Gui.Util.FindAllChildren(bindActor, strBindElement);
            }
        }
        
        if (cnt == null)
        {
            cnt = bindActor.transform;
        }

        return cnt;
    }

    // 初期化
    public void Init(CreateInstanceArg arg)
    {
        m_Handle = arg.Handle;
        if(m_Handle != null)
        {
            m_Handle.SetEffectComponent(this);
        }

        m_BindActor = arg.m_BindActor;
        m_BindTransform = arg.m_BindTransform;
        m_Matrix = arg.m_Matrix;
        m_EffectLayer = arg.m_EffectLayer;
        // Captures the prefab's transform before this object is reparented and moved below.
        m_OrigMatrix = new VfxMatrix(this.gameObject.transform);

        // A queue of 0 in the argument leaves the prefab's render queue as it is.
        if (arg.m_iRenderQueue != 0)
        {
            SetRenderQueue(arg.m_iRenderQueue);
        }

        //キャラクターの大きさがあらかじめ設定されていた場合は、スケールを設定する。
        if (m_BindActor)
        {
            // Only the x component is read. CharaScale later clamps it: an actor scale of 2.5 with
            // min 1 and max 2 gives 2.
            m_fCharaScale = m_BindActor.transform.localScale.x;
        }
        if (m_CharaScaleMax < m_CharaScaleMin)
        {
            m_CharaScaleMax = m_CharaScaleMin;
        }

        // An element name in the argument overrides the inspector value; an empty one keeps the
        // inspector value.
        if (!string.IsNullOrEmpty(arg.m_strBindElement))
        {
            m_strBindElement = arg.m_strBindElement;
        }

        // A transform passed in the argument wins. Otherwise it is resolved from the actor and
        // element, and stays null only when the actor is null.
        if (m_BindTransform == null)
        {
            m_BindTransform = GetBindTransform(m_BindActor, m_strBindElement);
        }

        // The root is named after this object with a ":__Root" suffix and shares its layer.
        m_Root = EffectManager.Instance.CreateGameObject(this.gameObject.name + ":__Root");
        m_Root.layer = this.gameObject.layer;

        // 親との関連付け
        Transform parent = this.gameObject.transform.parent;
        // With no parent, the root stays at the top of the scene hierarchy.
        if (parent != null)
        {
            // The root takes this object's place under the original parent, and this object
            // becomes the root's child, so moving the root moves the whole effect.
            Ixrelin.Effect.Util.SetParent(m_Root, parent.gameObject, true);
        }

        Ixrelin.Effect.Util.SetParent(this.gameObject, m_Root, true);

        // マトリックスの設定
        SetMatrix(arg.m_Matrix, true);

        // Recorded before the first bind update so LateUpdate can later notice the target
        // disappearing and remove the effect.
        m_bSetBind = (m_BindTransform != null);
        // With a bind target, this replaces the placement just set from arg.m_Matrix with the
        // matrix combined from the target.
        _UpdateBind();

        // Uses the array cached in Awake. The systems Awake stopped are started here.
        var particleSystemArray = m_CheckParticleSystems;
        if
        (
            particleSystemArray != null && (0 < particleSystemArray.Length)
        )
        {

            for (int i = 0; i < particleSystemArray.Length; i++)
            {
                var particleSystem = particleSystemArray[i];

                // An optional mesh from the argument replaces each system's emitter shape before
                // it plays.
                if(arg.m_ParticleMesh)
                {
                    particleSystem.SetMeshEmitterShape(arg.m_ParticleMesh);
                }

                // パーティクルシステムの再生
                particleSystem.Play();
            }
        }
        // Each leaf entry with both a pack name and a prefab spawns a separate effect. It is bound
        // to the same actor and shares this effect's layer and initial active flag. Entries
        // missing either value are skipped.
        m_LeafComponent = this.gameObject.GetComponent<VfxLeafComponent>();
        if (m_LeafComponent)
        {
            for (int i = 0; i < m_LeafComponent.m_EffectList.Length; i++)
            {
                var effectInfo = m_LeafComponent.m_EffectList[i];
                if (string.IsNullOrEmpty(effectInfo.m_strPackName))
                {
                    continue;
                }
                if (effectInfo.m_Prefab == null)
                {
                    continue;
                }

                // The bind transform is searched by name under the actor directly, without the
                // Character element lookup used by GetBindTransform.
                Transform bindTransform = Ixrelin.Gui.Util.FindAllChildren(m_BindActor, effectInfo.m_strBindElement);
                var arg2 = new CreateInstanceArg(effectInfo.m_strPackName, effectInfo.m_Prefab.name, m_BindActor, bindTransform);
                // A zero scale becomes one and an all-zero quaternion becomes identity. The new
                // values are written back into the leaf entry itself.
                if (effectInfo.m_Matrix.m_vScale.magnitude == 0.0f)
                {
                    effectInfo.m_Matrix.m_vScale = Vector3.one;
                }
                if (((effectInfo.m_Matrix.m_Rotation.x == 0) && (effectInfo.m_Matrix.m_Rotation.y == 0) && (effectInfo.m_Matrix.m_Rotation.z == 0) && (effectInfo.m_Matrix.m_Rotation.w == 0)))
                {
                    effectInfo.m_Matrix.m_Rotation = Quaternion.identity;
                }
                arg2.m_Matrix = effectInfo.m_Matrix;
                arg2.m_EffectLayer = EffectLayer;

                arg2.m_initActive = arg.m_initActive;

                // Details are logged only when MainLoop.IsTTY() is true; otherwise an empty string
                // is passed.
                Ixrelin.Effect.Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : string.Format("effect:{0} leaf index:{1} pack:{2} prefab:{3} pos:{4} scale:{5} rot:{6}", this.gameObject.name, i, effectInfo.m_strPackName, effectInfo.m_Prefab.name, effectInfo.m_Matrix.m_vPos.ToString(), effectInfo.m_Matrix.m_vScale.ToString(), effectInfo.m_Matrix.m_Rotation.ToString()));

                EffectHandle chrEff = Ixrelin.Effect.Api.CreateInstance(arg2);
                // A null handle from CreateInstance is not tracked.
                if (chrEff != null)
                {
                    m_ChildEffectList.Add(chrEff);
                }
            }
        }

        // Applies the current engine time scale to this object's particle systems and to the
        // children spawned above.
        UpdateParticleSpeed();
    }

    /// <summary>
    /// Places the effect. It stores the x scale, writes the matrix into the root and pushes
    /// MatrixScale to every cached NcParticleSystem. When m_FitGround is set it also snaps the root
    /// to the ground.
    /// </summary>
    public void SetMatrix(VfxMatrix matrix, bool bIsFirstTime = false)
    {
        GameObject root = this.gameObject;

        // Only x is kept: a scale of (2,1,1) with CharaScale 1.5 gives a particle scale of 3.
        m_fMatrixScale = matrix.m_vScale.x;

        // Before Init creates m_Root, the transform is not written, but particle scaling and
        // ground fitting still act on this object.
        if (m_Root != null)
        {
            root = m_Root;
            matrix.Get(root.transform);
        }

        NcParticleSystem[] curveArrayVec = m_NcParticleSystemArray;
        if (curveArrayVec != null)
        {
            for (int i = 0; i < curveArrayVec.Length; i++)
            {
                NcParticleSystem curve = curveArrayVec[i];
                if (curve == null)
                {
                    continue;
                }

                curve.SetMatrixScale(this.MatrixScale);
            }
        }

        if (m_FitGround)
        {
            RaycastHit rayHit;
            float distanceLimit = 100.0f;
            int layerMask = EffectManager.Instance.GetCollisionLayerBg();
            // Casts a sphere of radius 0.2 downward from one unit above the root, up to 100 units,
            // against the manager's background collision layers. On a hit the root sits
            // m_FitGroundOffset above the hit point; on a miss it stays where the matrix put it.
            Vector3 rayStart = root.transform.position + Vector3.up;
            if (Physics.SphereCast(rayStart, 0.2f, Vector3.down, out rayHit, distanceLimit, layerMask))
            {
                root.transform.position = rayHit.point + Vector3.up * m_FitGroundOffset;
            }
        }
    }

    // バインド先に追従する
    private void _UpdateBind()
    {
        // Without a target there is nothing to follow; LateUpdate handles the lost-target case.
        if (m_BindTransform == null)
        {
            return;
        }

        VfxMatrix tempMatrix = m_MatrixUpdateBind;
        // Menu-layer effects project the target position through the GUI camera into viewport
        // space and back at depth 0. They keep m_Matrix's rotation and scale and ignore the
        // target's.
        if (m_EffectLayer == EffectLayer.Menu)
        {
            Vector3 pos = Ixrelin.Gui.GuiManager.Instance.GetCamera().WorldToViewportPoint(m_BindTransform.position);
            pos = Ixrelin.Gui.GuiManager.Instance.GetCamera().ViewportToWorldPoint(new Vector3(pos.x, pos.y, 0.0f));
            tempMatrix.m_vPos = pos;
            tempMatrix.m_Rotation = m_Matrix.m_Rotation;
            tempMatrix.m_vScale = m_Matrix.m_vScale;
        }
        else
        {
            // The ignore flags swap in identity rotation or unit scale for the target's values.
            tempMatrix.m_vPos = m_BindTransform.position;
            tempMatrix.m_Rotation = m_IgnoreBindRot ? Quaternion.identity : m_BindTransform.rotation;
            tempMatrix.m_vScale = m_IgnoreBindScale ? Vector3.one : m_BindTransform.lossyScale;

            // m_Matrix acts as an offset. Its position is added in world space without being
            // rotated by the target: an offset of (0,1,0) on a target at (5,0,0) gives (5,1,0).
            // Rotations are multiplied and scales are combined per component.
            tempMatrix.m_vPos = m_Matrix.m_vPos + tempMatrix.m_vPos;
            tempMatrix.m_Rotation = m_Matrix.m_Rotation * tempMatrix.m_Rotation;
            tempMatrix.m_vScale = Vector3.Scale(m_Matrix.m_vScale, tempMatrix.m_vScale);
        }
        // Each bind update also refreshes particle scale and ground fitting through SetMatrix.
        SetMatrix(tempMatrix);
    }

    /// <summary>
    /// These arrays are filled in Awake with inactive children included. Components added to the
    /// hierarchy later are not seen.
    /// </summary>
    private NcCurveAnimation[] m_CurveArray;
    private StandardEffect[] m_StandardEffects;
    private NcParticleSystem[] m_NcParticleSystemArray;

    /// <summary>
    /// These arrays are what IsAliveAnimation scans to decide whether the effect is still running.
    /// </summary>
    private VfxBaseControl[] m_CheckControls;
    private NcEffectBehaviour[] m_CheckEffectBehaviours;
    private ParticleSystem[] m_CheckParticleSystems;
    private ParticleEmitter[] m_CheckParticleEmitters;
    private Renderer[] m_CheckRenderers;

    void Awake()
    {
        m_CurveArray = this.gameObject.GetComponentsInChildren<NcCurveAnimation>(true);
        m_StandardEffects = this.gameObject.GetComponentsInChildren<StandardEffect>(true);
        m_NcParticleSystemArray = this.gameObject.GetComponentsInChildren<NcParticleSystem>(true);

        m_CheckControls = this.gameObject.GetComponentsInChildren<VfxBaseControl>(true);
        m_CheckEffectBehaviours = this.gameObject.GetComponentsInChildren<NcEffectBehaviour>(true);
        m_CheckParticleSystems = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);
        m_CheckParticleEmitters = this.gameObject.GetComponentsInChildren<ParticleEmitter>(true);
        m_CheckRenderers = this.gameObject.GetComponentsInChildren<Renderer>(true);

        if (m_NcParticleSystemArray != null)
        {
            foreach (var curve in m_NcParticleSystemArray)
            {
                var particleSystem = curve.GetComponent<ParticleSystem>();
                if (particleSystem == null)
                {
                    continue;
                }

                // Systems flagged m_bBurst start with emission off; all others have emission on.
                particleSystem.enableEmission = (! curve.m_bBurst);
            }
        }

        foreach (var ps in m_CheckParticleSystems)
        {
            if (ps == null)
            {
                continue;
            }
            // Play-on-awake systems are stopped so nothing plays until Init calls Play.
            if (ps.playOnAwake)
            {
                ps.Stop();
            }
        }
    }

    void Start()
    {
        // When no handle has been assigned by Start, the component initialises itself with a
        // default argument.
        if (m_Handle == null)
        {
            var arg = new CreateInstanceArg();
            Init(arg);
        }
    }

    void LateUpdate()
    {
        if (!Ixrelin.Effect.Util.IsActive(this.gameObject))
        {
            return;
        }
        // Once the effect has been ended, nothing more runs here.
        if (m_bSetDestroy)
        {
            return;
        }

        if (m_BindTransform)
        {
            // バインド更新
            bool bUpdate = false;
            // Exactly -1 means bind forever. Otherwise, with m_BindTime 0.5 and a delta of 0.2,
            // updates run at 0.3 and 0.1, then it clamps -0.1 to 0 and stops. After that the root
            // keeps its last placement.
            if( m_BindTime == -1.0f )
            {
                // ずっとバインド
                bUpdate = true;
            }
            else
            {
                // バインド時間が設定されているので、バインドを続けれる状態か判定
                m_BindTime -= EffectManager.GetEngineDeltaTime(this);
                m_BindTime = Mathf.Max( 0.0f, m_BindTime );
                bUpdate = ( 0.0f < m_BindTime );
            }

            if( bUpdate )
            {
                _UpdateBind();
            }
        }
        else if (m_bSetBind)
        {
            // Reached when the target existed at Init but is now gone, since destroyed Unity
            // objects compare as null. The effect is destroyed once and the flag is cleared.
            Api.DestroyEffect(m_Handle);
            m_bSetBind = false;
        }

        // 子エフェクトの側消監視
        for (int i = 0; i < m_ChildEffectList.Count; ++i)
        {
            EffectHandle Handle = m_ChildEffectList[i];
            if (!EffectManager.Instance.IsPlaying(Handle))
            {
                // Stepping i back after RemoveAt keeps the element that shifts into the freed slot
                // from being skipped.
                m_ChildEffectList.RemoveAt(i);
                --i;
            }
        }

        // アニメーションが終了しているもの破棄する
        if (!IsAliveAnimation())
        {
            // The effect ends through its handle when it has one, otherwise by uninstantiating
            // this object.
            if (m_Handle != null)
            {
                Api.DestroyEffect(m_Handle);
            }
            else
            {
                GuiApi.UnInstantiate(this.gameObject, false);
            }
            m_bSetDestroy = true;
        }
    }

    void OnDestroy()
    {
        // もしエフェクトマネージャーからハンドルが削除されていなかったら削除する
        if (!m_bSetDestroy)
        {
            // Reached when the object is destroyed without LateUpdate having ended it. The handle
            // is passed to the manager's _OnDestroyCheck.
            EffectManager.Instance._OnDestroyCheck(m_Handle);
        }

        // 子エフェクトの破棄
        for (int i = 0; i < m_ChildEffectList.Count; ++i)
        {
            EffectHandle Handle = m_ChildEffectList[i];
            Api.DestroyEffect(Handle);
        }
        m_ChildEffectList.Clear();

        for (var node = m_ChildEffectComponentList.First; node != null; node = node.Next)
        {
            var value = node.Value;
            if (value != null)
            {
                GuiApi.UnInstantiate(value.gameObject, false);
            }
        }
        m_ChildEffectComponentList.Clear();

        m_NcParticleSystemArray = null;

        m_CurveArray = null;
        m_StandardEffects = null;
        m_CheckControls = null;
        m_CheckEffectBehaviours = null;
        m_CheckParticleSystems = null;
        m_CheckParticleEmitters = null;
        m_CheckRenderers = null;

        // The root is destroyed after the child effects and components have been torn down.
        if (m_Root != null)
        {
            EffectManager.Instance.DestroyGameObject(m_Root);
            m_Root = null;
        }
    }

    // アニメーションが存在するか
    public bool IsAliveAnimation()
    {
        // Returns true at the first sign of activity, checked in order: tracked child handles,
        // registered child components (recursively), controls, particle systems, legacy emitters,
        // behaviours in state 1, then renderers. false makes LateUpdate end the effect this frame.
        if (m_ChildEffectList.Count > 0)
        {
            return true;
        }

        {
            // Destroyed components compare as null, so their nodes are dropped during the walk.
            // next is read before Remove because a removed node's Next becomes null.
            var node = m_ChildEffectComponentList.First;
            while (node != null)
            {
                var value = node.Value;
                if (value == null)
                {
                    var next = node.Next;
                    m_ChildEffectComponentList.Remove(node);
                    node = next;
                    continue;
                }

                if (value.IsAliveAnimation())
                {
                    return true;
                }

                node = node.Next;
            }
        }

        for (int i = 0; i < m_CheckControls.Length; i++)
        {
            var control = m_CheckControls[i];
            if (control == null)
            {
                continue;
            }

            if (control.IsPlaying())
            {
                return true;
            }
        }
        for (int i = 0; i < m_CheckParticleSystems.Length; i++)
        {
            var ps = m_CheckParticleSystems[i];
            if (ps == null)
            {
                continue;
            }

            if (Ixrelin.Effect.Util.IsActive(ps.gameObject))
            {
                // A system counts while it has live particles, or while emission is on and IsAlive
                // is true. A system with emission off and no particles is finished.
                if (0 < ps.particleCount || ps.enableEmission && ps.IsAlive())
                {
                    return true;
                }
            }
        }
        for (int i = 0; i < m_CheckParticleEmitters.Length; i++)
        {
            var em = m_CheckParticleEmitters[i];
            if (em == null)
            {
                continue;
            }

            if (Ixrelin.Effect.Util.IsActive(em.gameObject))
            {
                // A legacy emitter counts while it has particles or its emit flag is set.
                if (0 < em.particleCount || em.emit)
                {
                    return true;
                }
            }
        }
        for (int i = 0; i < m_CheckEffectBehaviours.Length; i++)
        {
            var bh = m_CheckEffectBehaviours[i];
            if (bh == null)
            {
                continue;
            }

            // 再生中
            if (bh.GetAnimationState() == 1)
            {
                return true;
            }
        }
        // An enabled renderer keeps the effect alive only on an active object that also has a
        // MeshFilter, TrailRenderer or LineRenderer.
        for (int i = 0; i < m_CheckRenderers.Length; i++)
        {
            var rd = m_CheckRenderers[i];
            if (rd == null)
            {
                continue;
            }
            if (rd.enabled)
            {
                var go = rd.gameObject;
                if (Ixrelin.Effect.Util.IsActive(go))
                {
                    // とくにこういうことをしないとTrailRendererが破棄されてしまう。。。
                    if
                    (
                        go.GetComponent<MeshFilter>() != null ||
                        go.GetComponent<TrailRenderer>() != null ||
                        go.GetComponent<LineRenderer>() != null
                    )
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    // ループエフェクトか
    public bool IsLoopEffect()
    {
        // Child handles are asked first. After SetLoopOff this object's own components are not
        // consulted, so only a child can still return true.
        for (int i = 0; i < m_ChildEffectList.Count; ++i)
        {
            EffectHandle Handle = m_ChildEffectList[i];
            if (Api.IsLoopEffect(Handle))
            {
                return true;
            }
        }

        if (m_bSetLoopOff)
        {
            return false;
        }

        NcCurveAnimation[] curveArrayVec = m_CurveArray;
        NcParticleSystem[] ncParticleSystemArray = m_NcParticleSystemArray;
        VfxBaseControl[] VfxBaseControlArray = m_CheckControls;

        for (int i = 0; i < curveArrayVec.Length; i++)
        {
            NcCurveAnimation curve = curveArrayVec[i];
            if (curve == null)
            {
                continue;
            }

            if (curve.m_VfxEnableLoop)
            {
                return true;
            }
        }

        if (ncParticleSystemArray != null)
        {
            for (int i = 0; i < ncParticleSystemArray.Length; i++)
            {
                NcParticleSystem curve = ncParticleSystemArray[i];
                if (curve == null)
                {
                    continue;
                }

                if (curve.IsLoop())
                {
                    return true;
                }
            }
        }

        // VFXコントロールの子がループ設定ならtrue
        for (int i = 0; i < VfxBaseControlArray.Length; i++)
        {
            VfxBaseControl curve = VfxBaseControlArray[i];
            if (curve == null)
            {
                continue;
            }

            if (curve.m_EnableLoop)
            {
                return true;
            }
        }

        return false;
    }

    public void SetLoopOff()
    {
        // Runs once; repeated calls return immediately.
        if (m_bSetLoopOff)
        {
            return;
        }
        m_bSetLoopOff = true;

        // Clears looping on curve animations, NcParticleSystems and controls, then asks the API to
        // stop looping on each child handle.
        NcCurveAnimation[] curveArrayVec = m_CurveArray;
        NcParticleSystem[] ncParticleSystemArray = m_NcParticleSystemArray;
        VfxBaseControl[] VfxBaseControlArray = m_CheckControls;

        for (int i = 0; i < curveArrayVec.Length; i++)
        {
            NcCurveAnimation curve = curveArrayVec[i];
            if (curve == null)
            {
                continue;
            }

            if (curve.m_VfxEnableLoop)
            {
                curve.m_VfxEnableLoop = false;
            }
        }

        if (ncParticleSystemArray != null)
        {
            for (int i = 0; i < ncParticleSystemArray.Length; i++)
            {
                NcParticleSystem ps = ncParticleSystemArray[i];
                if (ps == null)
                {
                    continue;
                }

                ps.SetLoopOff();
            }
        }

        // VFXコントロールの子もループ解除
        for (int i = 0; i < VfxBaseControlArray.Length; i++)
        {
            VfxBaseControl ctrl = VfxBaseControlArray[i];
            if (ctrl == null)
            {
                continue;
            }
            ctrl.SetLoopOff();
        }

        // 子エフェクトもループ解除
        for (int i = 0; i < m_ChildEffectList.Count; ++i)
        {
            EffectHandle Handle = m_ChildEffectList[i];
            Api.SetEffectLoopOff(Handle);
        }
    }

    public void UpdateParticleSpeed()
    {
        NcParticleSystem[] anmArray = m_NcParticleSystemArray;
        if (anmArray != null)
        {
            // One engine time scale value is read for this component and applied to every cached
            // NcParticleSystem, then passed down both child lists.
            var playSpeed = Ixrelin.Effect.EffectManager.GetEngineTimeScale(this);

            for (int idx = 0; idx < anmArray.Length; idx++)
            {
                NcParticleSystem par = anmArray[idx];
                if (par == null)
                {
                    continue;
                }

                par.SetPlaySpeed(playSpeed);
            }
        }

        // 子エフェクトの再生速度も更新
        for (int i = 0; i < m_ChildEffectList.Count; ++i)
        {
            EffectHandle Handle = m_ChildEffectList[i];

            // Handles whose component is missing or destroyed are skipped.
            if (Handle.EffectComponent)
            {
                Handle.EffectComponent.UpdateParticleSpeed();
            }
        }
        for (var node = m_ChildEffectComponentList.First; node != null; node = node.Next)
        {
            var value = node.Value;
            if (value != null)
            {
                value.UpdateParticleSpeed();
            }
        }
    }

    public void SetEffectActive(bool bActive)
    {
        // Only handle-based children are toggled along with this object.
        Ixrelin.Gui.Util.SetActive(this.gameObject, bActive);

        // 子エフェクトのアクティブ設定
        for (int i = 0; i < m_ChildEffectList.Count; ++i)
        {
            EffectHandle Handle = m_ChildEffectList[i];
            if (Handle.EffectComponent)
            {
                Handle.EffectComponent.SetEffectActive(bActive);
            }
        }
    }

    public void SetRenderQueue(int iRenderQueue)
    {
        // m_iRenderQueue starts at 0, so a request for 0 before any other value does nothing.
        if (m_iRenderQueue == iRenderQueue)
        {
            return;
        }
        m_iRenderQueue = iRenderQueue;

        // Applied to every cached StandardEffect, including those on inactive children.
        foreach (var Standard in m_StandardEffects)
        {
            if (Standard == null)
            {
                continue;
            }

            Standard.SetRenderQueue(iRenderQueue);
        }
    }
}
