/*
 * Base MonoBehaviour for a GUI element that plays show and hide tweens through a small status
 * machine and builds named child controls from an optional layout component. Awake records the
 * outermost enclosing UIPanel and instantiates each layout entry, moving anchored entries toward
 * the screen edges. Start then calls Show unless the skip flag is set. Show and Hide play a tween
 * group through UIPlayTween, and the finish callbacks, reached by the name "OnPlayActionFinished_"
 * plus the action, advance the status. Update turns PlayShowLoop into ShowLoop and, on HideLoop,
 * destroys or deactivates the object as configured. Child controls live in a name-keyed
 * dictionary, each carries its own GuiProduct flagged as a control, and all of them are destroyed
 * together with the owner.
 */
using UnityEngine;
using System;
using Ixrelin.Effect;
using System.Collections;
using System.Collections.Generic;
using Ixrelin.App;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using Ixrelin.Zone;
using Api = Ixrelin.Gui.Api;
using Util = Ixrelin.Gui.Util;
using Action = Ixrelin.Gui.Constants.Action;

public class GuiProduct : MonoBehaviour
{
    /// <summary>
    /// Lifecycle states. Show and Hide hold while their tween plays, PlayShowLoop is a one-frame
    /// handoff that Update consumes, and WaitDestroy makes IsPlayAction false so no further action
    /// starts.
    /// </summary>
    protected enum
        BaseStatus
    {
        Init,
        Show,
        PlayShowLoop,
        ShowLoop,
        Hide,
        HideLoop,
        WaitDestroy,
    };

    /// <summary>
    /// Called with the game object's name when a hide-to-destroy finishes; when set, it replaces
    /// the default Api.DestroyProduct call.
    /// </summary>
    protected delegate void OnFinishControlAction(string strName);

    /// <summary>
    /// Set in Init, which also registers this product on it; a hide-to-destroy passes it to
    /// Api.DestroyProduct.
    /// </summary>
    private Api.GuiHandle m_Handle;
    /// <summary>
    /// Attached in Awake; ShowHideLayoutControl reads its tweens on child products to jump them to
    /// their end.
    /// </summary>
    private UIPlayTween m_PlayTween;
    private Action m_CurrentAction;
    protected BaseStatus m_BaseStatus = BaseStatus.Init;

    /// <summary>
    /// Optional layout on the same object; when it is null no controls are built, and layout name
    /// lookups return empty strings.
    /// </summary>
    private GuiLayoutControl m_LayoutControl = null;
    protected string m_strBindElement = string.Empty;
    /// <summary>
    /// Base depth that CreateControl adds to each control's depth offset.
    /// </summary>
    protected SortId m_SortId = SortId.Default;
    /// <summary>
    /// When set, the first HideLoop frame destroys the product (or calls the finish delegate) and
    /// moves to WaitDestroy.
    /// </summary>
    protected bool m_bHideDestroy = false;
    protected bool m_bIsHideDeactive = false;
    protected bool m_bIsStart = false;
    protected bool m_bIsControl = false;
    protected bool m_bIsCanFocus = false;
    /// <summary>
    /// Makes CheckCloseMenu return true only once, until _SetCloseMenu(false) re-arms it.
    /// </summary>
    protected bool m_bCheckCloseMenu = false;
    protected bool m_bHideLayoutAutoDeActive = false;
    /// <summary>
    /// Set by ShowHideLayoutControl(false); together with the auto-deactive flag, Update
    /// deactivates this object once every layout control reaches HideLoop.
    /// </summary>
    protected bool m_bHideLayout = false;
    protected GameObject m_BindActor;
    protected Transform m_BindTransform2;
    protected Api.GuiHandle m_MsgHandle;
    protected Api.GuiHandle m_ErrorMsgHandle;
    protected uint m_TaskId = 0;
    protected GuiCollisionMask m_FallThroughCollisionMask;
    /// <summary>
    /// Controls from CreateControl, keyed by name; a name maps to at most one object, and the game
    /// object is named with its key.
    /// </summary>
    protected Dictionary<string, GameObject> m_ControlDict = new Dictionary<string, GameObject>();
    /// <summary>
    /// Outermost enclosing panel found in Awake; panels inside created controls are raised above
    /// its depth.
    /// </summary>
    protected UIPanel m_ParentPanel;

    /// <summary>
    /// Set once by either SetupShowHide variant so tweens are never added twice.
    /// </summary>
    private bool m_bIsCreateShowHideTween = false;

    public bool m_bIsSkipShowAction = false;                    //初回のShow()呼び出しを無視するフラグ、ここから行うコントロールにも影響している
    public bool m_bIsSkipShowActionLayout = false;              //初回のShow()呼び出しを無視するフラグ、ここから行うコントロールにだけ影響している
    public bool m_bIsSkipShowActionShowLoopLayout = false;      //Show/Hideを呼ぶ時、現在之ShowLoop/HideLoop実行中だった場合、スルーするようにするフラグ
    public bool m_bIsSkipShowLoopColliderEnable = false;        //IDLEのShowLoopでBoxCollderを有効にするかどうかのフラグ(形が分からないボタン用)

    /// <summary>
    /// When true, entering ShowLoop changes the status without playing the ShowLoop tween group.
    /// </summary>
    protected bool skipShowLoopAction = false;
    OnFinishControlAction m_OnFinishControlActionHide = null;

    public GuiProduct()
    {
    }

    public Api.GuiHandle Handle { get { return m_Handle; } }
    public GameObject BindActor { get { return m_BindActor; } set { m_BindActor = value; } }
    public Transform BindTransform { get { return m_BindTransform2; } set { m_BindTransform2 = value; } }
    public bool SkipShowAction { get { return m_bIsSkipShowAction; } set { m_bIsSkipShowAction = value; } }
    public bool HideLayoutAutoDeActive { get { return m_bHideLayoutAutoDeActive; } set { m_bHideLayoutAutoDeActive = value; } }
    public bool IsStart { get { return m_bIsStart; } }
    public bool CanFocus { get { return m_bIsCanFocus; } }
    /// <summary>
    /// True only when this product can take focus and GuiManager reports it as the current focus
    /// product.
    /// </summary>
    public bool IsFocus
    {
        get
        {
            return this.CanFocus && GuiManager.Instance.FocusProduct == this;
        }
    }
    public bool IsShowLoop { get { return m_BaseStatus == BaseStatus.ShowLoop; } }
    public bool IsHideLoop { get { return m_BaseStatus == BaseStatus.HideLoop; } }

    void _DebugLog(string str)
    {
    }
    public bool IsCreateShowHideTween { get { return m_bIsCreateShowHideTween; } }



    /// <summary>
    /// Links the handle to this product in both directions, keeps the current bind element when the
    /// argument's is null or empty, and applies sorting with the given SortId.
    /// </summary>
    public virtual void Init(Api.CreateInstanceArg arg)
    {
        m_Handle = arg.Handle;
        m_Handle.SetProduct(this);
        m_BindActor = arg.m_BindActor;
        m_BindTransform2 = arg.m_BindTransform;
        m_SortId = arg.m_SortId;
        if (!string.IsNullOrEmpty(arg.m_strBindElement))
        {
            m_strBindElement = arg.m_strBindElement;
        }
        Api.SetupSort(this.gameObject, m_SortId);
    }

    void Awake()
    {
        //親の一番上の親からパネルを探す
        GameObject go = this.gameObject;
        UIPanel panel = null;
        // Each pass searches upward from go and, on a hit, continues from that panel's parent, so
        // m_ParentPanel ends as the topmost panel; the loop stops when no further panel is found
        // or the panel has no parent.
        do
        {
            panel = NGUITools.FindInParents<UIPanel>(go);
            if (panel != null)
            {
                m_ParentPanel = panel;
                if (panel.transform.parent == null) break;
                go = panel.transform.parent.gameObject;
            }
        } while (panel != null);
        m_PlayTween = Util.ExAttachComponent<UIPlayTween>(this.gameObject);
        m_LayoutControl = this.gameObject.GetComponent<GuiLayoutControl>();
        if (m_LayoutControl)
        {
            // Layout positions are authored in full-HD space centred on the origin; anchored
            // controls keep their authored distance from the chosen edge of the real screen.
            Vector3 screenSize = Util.GetScreenSize() * 0.5f;
            Vector2 fullHDSize = Util.GetFullHDSize () * 0.5f;
            bool _isMainMenuLeft = GuiManager.Instance.IsMainMenuLeft;
            // Controls on the same side as the main menu are pushed 150 units away from that side.
            float _isLeftOffsetX = _isMainMenuLeft == true ? 150f : 0f;
            float _isRihgtOffsetX = _isMainMenuLeft == true ? 0f : 150f;
            for (int ii = 0; ii < m_LayoutControl.m_ControlArray.Length; ii++)
            {
                GuiLayoutControl.ControlInfo controlInfo = m_LayoutControl.m_ControlArray[ii];
                if (controlInfo.m_Control == null)
                {
                    continue;
                }
                // A zero scale is treated as unset and replaced by one.
                if (controlInfo.m_Matrix.m_vScale == Vector3.zero)
                {
                    controlInfo.m_Matrix.m_vScale = Vector3.one;
                }
                string strControlName = GetLayoutControlName(ii);
                // Controls sit 10 above their layout depth offset within this product.
                CreateControlInstanceArg argControl = new CreateControlInstanceArg(this.gameObject, controlInfo.m_DepthOffset + 10);
                argControl.m_Matrix = controlInfo.m_Matrix;
                if (controlInfo.m_Anchor != GuiLayoutControl.Anchor.None)
                {
                    float offsetX = -1f;
                    float offsetY = -1f;

                    float matrixX = 0f;
                    float matrixY = 0f;

                    switch (controlInfo.m_Anchor)
                    {
                        // 左
                        case GuiLayoutControl.Anchor.TopLeft:
                        case GuiLayoutControl.Anchor.Left:
                        case GuiLayoutControl.Anchor.BottomLeft:
                            // For example, with half sizes 960 (full HD) and 640 (screen) and an
                            // authored x of -900: offsetX = -960 + 900 = -60 and matrixX = -640 +
                            // 60 = -580, so the control stays 60 units from the left edge, plus
                            // 150 if the menu is on the left.
                            offsetX = -fullHDSize.x - controlInfo.m_Matrix.m_vPos.x;
                            matrixX = -screenSize.x - offsetX;
                            if (!controlInfo.m_IgnoreTabButtonOffset)
                            {
                                matrixX += _isLeftOffsetX;
                            }
                            break;
                        // 右
                        case GuiLayoutControl.Anchor.TopRight:
                        case GuiLayoutControl.Anchor.Right:
                        case GuiLayoutControl.Anchor.BottomRight:
                            offsetX = fullHDSize.x - controlInfo.m_Matrix.m_vPos.x;
                            matrixX = screenSize.x - offsetX;
                            if (!controlInfo.m_IgnoreTabButtonOffset)
                            {
                                matrixX -= _isRihgtOffsetX;
                            }
                            break;
                        case GuiLayoutControl.Anchor.Top:
                        case GuiLayoutControl.Anchor.Bottom:
                            if (!controlInfo.m_IgnoreTabButtonOffset)
                            {
                                // Top and bottom anchors keep the authored x but shift it 150
                                // units away from the menu side, unless the control ignores the
                                // tab offset.
                                matrixX = controlInfo.m_Matrix.m_vPos.x + (_isMainMenuLeft == true ? 150f : -150f);
                            }
                            break;
                    }

                    switch (controlInfo.m_Anchor)
                    {
                        // 上
                        case GuiLayoutControl.Anchor.TopLeft:
                        case GuiLayoutControl.Anchor.Top:
                        case GuiLayoutControl.Anchor.TopRight:
                            offsetY = fullHDSize.y - controlInfo.m_Matrix.m_vPos.y;
                            matrixY = screenSize.y - offsetY;
                            break;
                        // 下
                        case GuiLayoutControl.Anchor.BottomLeft:
                        case GuiLayoutControl.Anchor.Bottom:
                        case GuiLayoutControl.Anchor.BottomRight:
                            offsetY = -fullHDSize.y - controlInfo.m_Matrix.m_vPos.y;
                            matrixY = -screenSize.y - offsetY;
                            break;
                    }

                    // A computed 0 means the axis was not anchored, so the authored coordinate is
                    // kept; this also applies when an anchored result lands exactly on 0. Z is
                    // always forced to 0.
                    argControl.m_Matrix.m_vPos = new Vector3(matrixX != 0f ? matrixX : argControl.m_Matrix.m_vPos.x, matrixY != 0f ? matrixY : argControl.m_Matrix.m_vPos.y, 0f);
                }

                GameObject control = CreateControl(controlInfo.m_ResourcePack, controlInfo.m_Control.name, strControlName, argControl);
                // Sorting is applied again here with the raw layout depth offset, after
                // CreateControl's own setup that included the sort id.
                Api.SetupSort(control, controlInfo.m_DepthOffset);
                GuiLayoutControl.ApplyWidget(control, controlInfo);
            }
        }

        // BindActorが指定されていれば、その情報を使ってレイアウトを補正する。
        if (m_BindActor && m_BindTransform2 == null)
            this.m_BindTransform2 = m_BindActor.transform;

        Util.DisableTweens(this.gameObject, false);

        // Subclass hook runs last, after controls exist and the bind transform is resolved.
        OnAwakeProduct();
    }
    void Start()
    {
        m_bIsStart = true;
        OnStartProduct();
    }
    void Update()
    {
        // The per-frame hooks are skipped while the object is inactive in the hierarchy.
        if (gameObject.activeInHierarchy == false) return;
        OnUpdateProduct();
    }

    void LateUpdate()
    {
        if (gameObject.activeInHierarchy == false) return;
        OnLateUpdateProduct();
    }

    void OnDestroy()
    {
        _DebugLog(MainLoop.IsTTY() ? ("OnDestroy() name:" + this.gameObject.name) : string.Empty);
        OnDestroyProduct();
        //コントロールを破棄
        List<string> controlName = new List<string>();
        controlName.AddRange(m_ControlDict.Keys);
        for (int ii = 0; ii < controlName.Count; ii++)
        {
            DestroyControl(controlName[ii]);
        }
        m_ControlDict.Clear();
    }

    protected virtual void OnAwakeProduct()
    {
    }

    protected virtual void OnStartProduct()
    {
        // Default start behaviour shows the product; SetupShowHide sets the skip flag to stop
        // this.
        if (m_bIsSkipShowAction == false)
        {
            Show();
        }
    }

    protected virtual void OnUpdateProduct()
    {
        switch (m_BaseStatus)
        {
            case BaseStatus.Init:
                break;
            case BaseStatus.PlayShowLoop:
                // Runs once: the status becomes ShowLoop below, so colliders are enabled and the
                // loop tween is started a single time.
                if (!skipShowLoopAction) { PlayAction(Action.ShowLoop); }
                if (m_bIsSkipShowLoopColliderEnable == false)
                {
                    Util.SetColliderEnable(this.gameObject, true);
                }
                m_BaseStatus = BaseStatus.ShowLoop;
                break;
            case BaseStatus.HideLoop:
                // Destruction is requested on the first HideLoop frame only, since the status then
                // moves to WaitDestroy.
                if (m_bHideDestroy)
                {
                    if( m_OnFinishControlActionHide != null )
                    {
                        m_OnFinishControlActionHide( this.gameObject.name );
                    }
                    else
                    {
                    Api.DestroyProduct(m_Handle);
                    }
                    m_BaseStatus = BaseStatus.WaitDestroy;
                }
                // Without hide-destroy the status stays HideLoop; deactivating stops Update, so
                // this runs once per hide.
                if (m_bIsHideDeactive && gameObject.activeInHierarchy)
                {
                    Util.SetActive(this.gameObject, false);
                }
                break;
            case BaseStatus.WaitDestroy:
                break;
        }

        if ((m_bHideLayout == true) && (m_bHideLayoutAutoDeActive == true))
        {
            // Passing false checks that every layout control is in HideLoop; with no qualifying
            // controls this is true at once.
            if (IsShowHideLoopLayoutControl(false) == true)
            {
                m_bHideLayout = false;
                Util.SetActive(this.gameObject, false);
            }
        }
    }

    protected virtual void OnLateUpdateProduct()
    {
    }

    protected virtual void OnDestroyProduct()
    {
    }

    /// <summary>
    /// The six transition actions that play once, as opposed to looping actions such as ShowLoop.
    /// </summary>
    public static bool IsPlayOnce(Action act)
    {
        switch (act)
        {
            case Action.Show:
            case Action.Hide:
            case Action.FieldIn:
            case Action.FieldOut:
            case Action.BattleIn:
            case Action.BattleOut:
                return true;
            default:
                return false;
        }
    }

    protected bool IsPlayAction()
    {
        return m_BaseStatus != BaseStatus.WaitDestroy;
    }

    /// <summary>
    /// Only Show and Hide restart their tweens from the beginning when played.
    /// </summary>
    bool _IsResetPlay(Action act)
    {
        switch (act)
        {
            case Action.Show:
            case Action.Hide:
                return true;
            default:
                return false;
        }
    }
    public bool PlayAction(Action act)
    {
        // The callback name is derived from the action, e.g. Action.Show gives
        // "OnPlayActionFinished_Show", matching the handlers below.
        return PlayAction(act, "OnPlayActionFinished_" + act.ToString());
    }

    public bool PlayAction(Action act, string strCallWhenFinished, GameObject tweenTarget = null)
    {
        // None returns false and leaves m_CurrentAction unchanged.
        if (act == Action.None)
            return false;
        bool ret = PlayAction(this.gameObject, act, strCallWhenFinished, tweenTarget);
        m_CurrentAction = act;
        return ret;
    }

    protected bool PlayAction(GameObject go, Action act, string strCallWhenFinished = null, GameObject tweenTarget = null)
    {
        if (go == null)
            return false;
        // Tweens play on tweenTarget when it is given, otherwise on go; UIPlayTween is attached
        // there if missing.
        UIPlayTween playTween = Util.ExAttachComponent<UIPlayTween>(tweenTarget ?? go);
        _DebugLog(MainLoop.IsTTY() ? string.Format("PlayAction() name: {0} act: {1}", playTween.gameObject.name, act.ToString()) : string.Empty);
        playTween.DisableTweens();
        if (string.IsNullOrEmpty(strCallWhenFinished) == false)
        {
            playTween.onFinished.Add(new EventDelegate(this, strCallWhenFinished, true));
        }
        playTween.resetOnPlay = _IsResetPlay(act);
        playTween.resetIfDisabled = false;
        playTween.tweenTarget = tweenTarget ?? go;
        playTween.includeChildren = true;
        playTween.trigger = AnimationOrTween.Trigger.None;
        // The group number is the action's enum value, so only tweens tagged with that value play.
        playTween.tweenGroup = (int)(act);
        playTween.Play(true);

        // With no active tween the finish message is sent at once, so the status machine still
        // advances; this can happen before PlayAction returns.
        if (playTween.GetActiveTweenCount() == 0)
        {
            //tweenが無い場合は直後に終了処理
            if (playTween.tweenTarget != null && string.IsNullOrEmpty(strCallWhenFinished) == false)
            {
                // The message goes to the tween target, which is this object only when no other
                // target was given.
                playTween.tweenTarget.SendMessage(strCallWhenFinished, SendMessageOptions.DontRequireReceiver);
            }
            return true;
        }
        return true;
    }


    protected virtual void OnPlayActionFinished_Show()
    {
        _DebugLog(MainLoop.IsTTY() ? string.Format("OnPlayActionFinished_Show() {0}", this.name) : string.Empty);
        // Update then plays ShowLoop and enables colliders on the next frame.
        m_BaseStatus = BaseStatus.PlayShowLoop;
    }

    protected virtual void OnPlayActionFinished_ShowLoop()
    {
        _DebugLog(MainLoop.IsTTY() ? string.Format("OnPlayActionFinished_ShowLoop() {0}", this.name) : string.Empty);
        m_BaseStatus = BaseStatus.ShowLoop;
    }

    protected virtual void OnPlayActionFinished_Hide()
    {
        _DebugLog(MainLoop.IsTTY() ? string.Format("OnPlayActionFinished_Hide() {0}", this.name) : string.Empty);
        // Update reacts to this on its next frame with destroy or deactivate.
        m_BaseStatus = BaseStatus.HideLoop;
    }

    /// <summary>
    /// Status is set to Show before PlayAction because a Show group with no tweens finishes
    /// synchronously and sets PlayShowLoop; setting Show afterwards would overwrite that and stall
    /// the machine. Colliders stay off until ShowLoop. Returns false only in WaitDestroy.
    /// </summary>
    public bool Show()
    {
        if (!gameObject.activeInHierarchy)
            Util.SetActive(this.gameObject, true);

        if (IsPlayAction())
        {
            //タッチ出来なくする
            Util.SetColliderEnable(this.gameObject, false);
            m_BaseStatus = BaseStatus.Show;
            OnShow();
            PlayAction(Action.Show);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Status is written after PlayAction, so it is guarded: an immediate finish may already have
    /// set HideLoop, which must not be replaced by Hide.
    /// </summary>
    public bool Hide()
    {
        if (IsPlayAction())
        {
            _DebugLog(MainLoop.IsTTY() ? ("call Hide()" + this.gameObject.name) : string.Empty);
            //タッチ出来なくする
            Util.SetColliderEnable(this.gameObject, false);
            OnHide();
            if (PlayAction(Action.Hide))
            {
                if (m_BaseStatus != BaseStatus.HideLoop) {
                    m_BaseStatus = BaseStatus.Hide;
                }
                return true;
            }
        }
        return false;
    }
    protected virtual void OnShow()
    {

    }
    protected virtual void OnHide()
    {

    }

    public void SetHideDestroy(bool bEnable)
    {
        m_bHideDestroy = bEnable;
    }

    public void SetHideDeactive(bool bEnable)
    {
        m_bIsHideDeactive = bEnable;
    }

    /// <summary>
    /// Creates a collision mask through GuiManager and forwards its clicks to OnFallThroughClick on
    /// this object by method name.
    /// </summary>
    protected void SetupFallThroughClick(bool bIsHightestDepth = false)
    {
        GuiCollisionMask fallThroughCollisionMask = GuiManager.Instance.CreateCollisionMask(this.gameObject, bIsHightestDepth);
        UIButtonMessage btnMessage = fallThroughCollisionMask.gameObject.AddComponent<UIButtonMessage>();
        btnMessage.target = this.gameObject;
        btnMessage.functionName = "OnFallThroughClick";
        m_FallThroughCollisionMask = fallThroughCollisionMask;
    }

    protected virtual void OnFallThroughClick()
    {
    }

    protected bool _IsExistTaskId(ref uint taskId)
    {
        return Util.IsExistTaskId(ref taskId);
    }

    /// <summary>
    /// Returns false and runs the error hook, which hides by default, when the zone API reports a
    /// return to title.
    /// </summary>
    protected bool _CheckNetworkConnection()
    {
        if (Ixrelin.Zone.Api.IsReturnToTitle())
        {
            _OnNetworkConnectionError();
            return false;
        }
        return true;
    }

    protected virtual void _OnNetworkConnectionError()
    {
        Hide();
    }

    public virtual bool IsEnableTabButton(ref bool bEnableCollision)
    {
        return true;
    }

    public virtual bool OnBackButtonClick()
    {
        return false;
    }

    public virtual bool OnAndroidBackButtonClick()
    {
        return false;
    }

    public virtual bool CheckCloseMenu()
    {
        if (m_bCheckCloseMenu)
            return false;
        m_bCheckCloseMenu = true;
        return true;
    }

    /// <summary>
    /// On success GuiManager tears the menu down; on failure it records a previous-menu failure and
    /// re-arms CheckCloseMenu.
    /// </summary>
    protected void _SetCloseMenu(bool bIsOk)
    {
        if (bIsOk)
        {
            GuiManager.Instance._OnZoneStateDestroyMenu();
        }
        else
        {
            GuiManager.Instance.SetPrevMenuFail(true);
            m_bCheckCloseMenu = false;
        }
    }

    /// <summary>
    /// Remove then Add moves this product to the end of the focus list without duplicating it.
    /// </summary>
    protected void _WakeUpProduct()
    {
        Util.SetActive(this.gameObject, true);
        if (m_bIsCanFocus)
        {
            GuiManager.Instance.FocusList.Remove(this);
            GuiManager.Instance.FocusList.Add(this);
        }
        if (m_FallThroughCollisionMask)
        {
            m_FallThroughCollisionMask.SetEnable(true);
        }
    }
    protected void _SleepProduct()
    {
        Util.SetActive(this.gameObject, false);
        GuiManager.Instance.FocusList.Remove(this);
        GuiManager.Instance.SetPrevMenuFinish();
    }

    /// <summary>
    /// In large mode the product is only put to sleep; otherwise it is marked to be destroyed at
    /// its next HideLoop.
    /// </summary>
    protected void _SleepProductCheckCache()
    {
        if( Ixrelin.App.Api.IsLargeModeEx() )
            _SleepProduct();
        else
            this.m_bHideDestroy = true;
    }

    public virtual void OnChangeSlideSide(bool bIsLeft)
    {
    }

    protected string GetLayoutControlName(int idx)
    {
        return m_LayoutControl != null ? m_LayoutControl.GetName(idx) : string.Empty;
    }

    protected string GetLayoutControlName(string strName)
    {
        return m_LayoutControl != null ? m_LayoutControl.GetName(strName) : string.Empty;
    }

    /// <summary>
    /// Returns null for unknown names.
    /// </summary>
    protected GameObject GetControl(string strName)
    {
        GameObject go;
        m_ControlDict.TryGetValue(strName, out go);
        return go;
    }

    public GameObject GetLayoutControl(int idx)
    {
        return GetControl(GetLayoutControlName(idx));
    }

    public GameObject GetLayoutControl(string strName)
    {
        return GetControl(GetLayoutControlName(strName));
    }

    public class CreateControlInstanceArg
    {
        public GameObject m_Parent;
        public int m_iDepthOffset;
        /// <summary>
        /// Defaults to the identity transform: zero position, no rotation, unit scale.
        /// </summary>
        public VfxMatrix m_Matrix = new VfxMatrix(Vector3.zero, Quaternion.identity, Vector3.one);

        public CreateControlInstanceArg(GameObject parent, int iDepthOffset = 0)
        {
            m_Parent = parent;
            m_iDepthOffset = iDepthOffset;
        }
    }

    public GameObject CreateControl(GuiManager.ResourcePack pack, GuiManager.ResidentResource res, string strName, CreateControlInstanceArg arg)
    {
        // An empty name is generated from the resource and the current control count, e.g. with
        // two controls already created a resource X becomes "__X_02".
        return CreateControl(pack, res.ToString(), string.IsNullOrEmpty(strName) ? "__" + res.ToString() + "_" + m_ControlDict.Keys.Count.ToString("D2") : strName, arg);
    }

    public GameObject CreateControl(GuiManager.ResourcePack res, string subRes, string strName, CreateControlInstanceArg arg)
    {
        GameObject go;
        // A duplicate name logs an error and returns the existing object; the new arguments are
        // ignored.
        if (m_ControlDict.TryGetValue(strName, out go))
        {
            Util.ConsoleLogError(MainLoop.IsTTY() ? ("CreateControl error!: already exists same name control found! name: " + strName) : string.Empty);
            return go;
        }
        GameObject goRes = Api.GetResource(res, subRes);
        // A missing resource returns null and registers nothing.
        if (goRes == null)
        {
            Util.ConsoleLogError(MainLoop.IsTTY() ? string.Format("control not found! pack:{0} res name:{1}", res.ToString(), subRes) : string.Empty);
            return null;
        }
        go = Api.Instantiate(goRes);
        go.name = strName;
        Ixrelin.Effect.Util.SetParent(go, arg.m_Parent, true);
        arg.m_Matrix.Get(go.transform);
        int depth = arg.m_iDepthOffset + (int)m_SortId;
        Api.SetupSort(go, depth);
        if (m_ParentPanel)
        {
            UIPanel[] panels = go.GetComponentsInChildren<UIPanel>();
            for (int ii = 0 ; ii < panels.Length ; ++ii)
            {
                // Each nested panel is raised by the parent panel's depth plus one, e.g. parent
                // depth 5 turns a child depth of 2 into 8.
                int parent_depth = m_ParentPanel.depth + 1;
                panels[ii].depth += parent_depth;
            }
            
        }

        // Every control gets a GuiProduct, attached if missing and flagged as a control; that
        // component runs its own Awake and layout.
        GuiProduct product = Util.ExAttachComponent<GuiProduct>(go);
        product.m_bIsControl = true;
        m_ControlDict.Add(strName, go);

        return go;
    }

    public void DestroyControl(string strName)
    {
        GameObject go;
        if (m_ControlDict.TryGetValue(strName, out go))
        {
            Api.UnInstantiate(go,false);
            m_ControlDict.Remove(strName);
        }
    }

    /// <summary>
    /// The child is marked to destroy on hide and given a callback, so at its HideLoop it calls
    /// back into this owner's DestroyControl with its own name, which is its dictionary key.
    /// </summary>
    public void SetHideDestroyControl( string strName )
    {
        GameObject go = GetControl(strName);
        if (go == null) { return; }
        GuiProduct cmp = go.GetComponent<GuiProduct>();
        if (cmp == null) { return; }
        cmp.SetHideDestroy( true );
        cmp.m_OnFinishControlActionHide = _OnFinishHideActionDestroy;
        cmp.Hide();
    }
    void _OnFinishHideActionDestroy(string strName)
    {
        DestroyControl( strName );
    }

    /// <summary>
    /// Yields the products of layout controls that have a template, are active in the hierarchy,
    /// and do not have the skip-layout flag set.
    /// </summary>
    public IEnumerable<GuiProduct> GetLayoutControls()
    {
        if (m_LayoutControl != null)
        {
            for (int ii = 0; ii < m_LayoutControl.m_ControlArray.Length; ii++)
            {
                GuiLayoutControl.ControlInfo info = m_LayoutControl.m_ControlArray[ii];
                if (info.m_Control == null) continue;
                GameObject go = GetLayoutControl(ii);
                if (go.activeInHierarchy == false) continue;
                GuiProduct cmp = go.GetComponent<GuiProduct>();
                if (cmp.m_bIsSkipShowActionLayout) continue;
                yield return cmp;
            }
        }
    }

    /// <summary>
    /// Runs once per object; it sets SkipShowAction so Start does not auto-show, and adds alpha
    /// tweens plus, optionally, position tweens.
    /// </summary>
    public void SetupShowHide(bool bAddTweenPos = true, float fTweenPosTime =0.25f,float fTweenAlphaTime =0.25f )
    {
        if (this.IsCreateShowHideTween)
            return;

        m_bIsCreateShowHideTween = true;

        Util.CreateDummyWidget(this.gameObject);

        this.SkipShowAction = true;

        if( bAddTweenPos )
            Util.AddShowHideTweenPosition(this.gameObject, fTweenPosTime );
        Util.AddShowHideTweenAlpha(this.gameObject, fTweenAlphaTime);
        Util.SetActive(this.gameObject, false);
        Util.SetActive(this.gameObject, true);
    }

    /// <summary>
    /// Sets this object's guard, then applies SetupShowHide to each qualifying layout control, each
    /// of which has its own guard.
    /// </summary>
    public void SetupShowHideLayoutControl(bool bAddTweenPos = true, float fTweenPosTime = 0.25f, float fTweenAlphaTime = 0.25f)
    {
        if (this.IsCreateShowHideTween)
            return;

        m_bIsCreateShowHideTween = true;
        foreach (GuiProduct product in GetLayoutControls())
        {
            product.SetupShowHide(bAddTweenPos, fTweenPosTime, fTweenAlphaTime);
        }
    }

    public void ShowHide( bool bIsShow )
    {
        if( bIsShow )
        { Show(); }
        else
        { Hide(); }
    }

    /// <summary>
    /// Records the hide request for Update's auto-deactivate and activates this object before
    /// showing.
    /// </summary>
    public void ShowHideLayoutControl(bool bIsShow, bool bIsSkipLayout = false)
    {
        m_bHideLayout = !bIsShow;
        if (bIsShow)
        {
            if (!this.gameObject.activeInHierarchy)
                Util.SetActive(this.gameObject, true);
        }

        foreach (GuiProduct product in GetLayoutControls())
        {
            // With the skip-loop flag set, controls already in the requested loop state are left
            // alone.
            if ( m_bIsSkipShowActionShowLoopLayout )
            {
                if (bIsShow)
                {
                    if (product.IsShowLoop) { continue; }
                }
                else
                {
                    if (product.IsHideLoop) { continue; }
                }
            }

            product.ShowHide(bIsShow);
            // Skipping moves each tween's factor to 1 right after it starts, so the control jumps
            // to its end state.
            if ( bIsSkipLayout )
            {
                UITweener[] tweenArray = product.m_PlayTween.GuiPlayTweens;
                for (int ii = 0; ii < tweenArray.Length; ii++)
                {
                    if (tweenArray[ii] == null)
                    {
                        continue;
                    }
                    tweenArray[ii].tweenFactor = 1f;
                }
            }
        }
    }

    /// <summary>
    /// True when every listed layout control is in ShowLoop (true) or HideLoop (false); with no
    /// qualifying controls the result is true.
    /// </summary>
    public bool IsShowHideLoopLayoutControl(bool bIsShow)
    {
        foreach (GuiProduct product in GetLayoutControls())
        {

            if (bIsShow)
            {
                if (!product.IsShowLoop)
                {
                    return false;
                }
            }
            else
            {
                if (!product.IsHideLoop)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the first layout entry whose m_Name matches, or null if none does.
    /// </summary>
    public GuiLayoutControl.ControlInfo GetControlInfo(string strName)
    {

        for (int ii = 0; ii < m_LayoutControl.m_ControlArray.Length; ii++)
        {
            GuiLayoutControl.ControlInfo info = m_LayoutControl.m_ControlArray[ii];
            if (strName == info.m_Name)
            {
                return info;
            }
        }
        return null;
    }
}
