/*
 * Shows an enemy's HP, BP, element icon and name above the battle actor it is bound to. Assigning
 * TargetActor finds the actor's icon attach point and fills the gauges at once. Show, Update and
 * Hide then run a tween-driven cycle: an entrance, a Loop state that copies HP, BP and element
 * into the gauges each frame, and an exit that deactivates the object. LateUpdate places the gauge
 * on screen over the attach point and turns screen clamping on only for the player's current
 * target. Widget depths are cached in Awake so ApplyDepthOffset can shift them from their original
 * values.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Battle;
using Ixrelin.Field;
using Ixrelin.Db;

/// <summary>
/// AddDepthOffset reads GuiBattleStateIconManager from this object, and this attribute keeps that
/// component present.
/// </summary>
[RequireComponent(typeof(GuiBattleStateIconManager))]
public class GuiBattleEnemyGauge : MonoBehaviour
{
    public GuiBattleHpGauge hpGauge;
    public GuiBattleBpGauge bpGauge;
    public GameObject cursorObject;
    public GuiBattleEnemyElementIcon elementIcon;
    public UILabel nameLabel;

    private BattleActor targetActor;
    /// <summary>
    /// Null when there is no actor or the actor has no chara; LateUpdate skips positioning then.
    /// </summary>
    private Transform attachTransform;
    private bool isPlayerTarget;
    /// <summary>
    /// Raised when a new actor is bound and cleared in LateUpdate after the screen-position
    /// component's last position has been reset.
    /// </summary>
    private bool resetLastPosition;

    public enum Status
    {
        None,
        Show,
        Loop,
        Hide,
    }

    private GuiBattleTweenList allTweeners;
    private Status status = Status.None;

    /// <summary>
    /// 状態を取得します。
    /// </summary>
    public Status CurrentStatus
    {
        get { return status; }
    }

    /// <summary>
    /// A null actor, or one without chara, only clears the attach point; the gauges and icon keep
    /// their previous contents.
    /// </summary>
    public BattleActor TargetActor
    {
        set
        {
            targetActor = value;
            if ((targetActor != null) && (targetActor.chara != null))
            {
                attachTransform = targetActor.chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.ICON_NAME));
                if (hpGauge != null)
                {
                    hpGauge.Init(targetActor.Hp, targetActor.HpMax);
                }
                if (bpGauge != null)
                {
                    bpGauge.Init(targetActor.Bp, targetActor.BpArmorDamage, targetActor.BpMax);
                }
                // true skips the swap animation, so a newly bound gauge shows the right element at
                // once.
                UpdateElementIcon(true);
                resetLastPosition = true;
            }
            else
            {
                attachTransform = null;
            }
        }
        get { return targetActor; }
    }

    /// <summary>
    /// Depths recorded in Awake; null when the object has no UIWidget at all.
    /// </summary>
    private WidgetDepthCache[] widgetDepthCacheList;
    private int depthOffset;

    /// <summary>
    /// Keeps a widget together with its depth at Awake time, so offsets are added to that base and
    /// never stack.
    /// </summary>
    struct WidgetDepthCache
    {
        public UIWidget widget;
        public int depth;
        public void Init(UIWidget widget)
        {
            this.widget = widget;
            this.depth = (widget != null) ? widget.depth : 0;
        }
        public void ApplyDepthOffset(int offset)
        {
            if (widget != null)
            {
                widget.depth = this.depth + offset;
            }
        }
    }

    void Awake()
    {
        allTweeners = new GuiBattleTweenList(this.gameObject, true, false);

        // バッファ作成
        UIWidget[] buffer = this.GetComponentsInChildren<UIWidget>(true);
        if(0 < buffer.Length)
        {
            this.widgetDepthCacheList = new WidgetDepthCache[buffer.Length];
            for (int i = 0; i < this.widgetDepthCacheList.Length; ++i)
            {
                this.widgetDepthCacheList[i].Init(buffer[i]);
            }
        }
    }

    void Update()
    {
        switch (this.status)
        {
            case Status.None:
                // スルー.
                break;

            // Show starts the START group, and this state waits for BATTLE_GAUGE_IN to stop before
            // starting the RESTING loop.
            case Status.Show:
                if (!allTweeners.IsPlaying(GuiDefines.BATTLE_GAUGE_IN))
                {
                    allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.RESTING, true, true);
                    status = Status.Loop;
                }
                break;

            // Values are pushed every frame; the gauges take the current and max values, and the
            // element icon animates only when the type changes.
            case Status.Loop:
                if (this.targetActor != null)
                {
                    if (this.hpGauge != null)
                    {
                        this.hpGauge.ChangeHp(this.targetActor.Hp, this.targetActor.HpMax);
                    }
                    if (this.bpGauge != null)
                    {
                        this.bpGauge.ChangeBp(this.targetActor.Bp, this.targetActor.BpArmorDamage, this.targetActor.BpMax);
                    }
                    UpdateElementIcon(false);
                }
                break;

            // The actor reference is dropped only after the exit tween finishes, so the gauge
            // keeps showing data while it fades out.
            case Status.Hide:
                if (!allTweeners.IsPlaying(GuiDefines.BATTLE_GAUGE_OUT))
                {
                    this.gameObject.SetActive(false);
                    this.targetActor = null;
                    this.status = Status.None;
                }
                break;
        }
    }

    void LateUpdate()
    {
        var isPrevTarget = this.isPlayerTarget;
        // Compared by reference with the battle's player target, which decides screen clamping
        // below.
        this.isPlayerTarget = (Ixrelin.Battle.Api.GetPlayerTargetActor() == this.targetActor);

        if (this.attachTransform != null)
        {
            // 位置更新.
            if (UpdateAttachTransform())
            {
                var guiAdjusPosInScreen = this.gameObject.GetComponent<GuiAdjustPositionInScreen>();
                if (guiAdjusPosInScreen != null)
                {
                    guiAdjusPosInScreen.enabled = this.isPlayerTarget;
                }
            }
            else
            {
                var guiAdjusPosInScreen = this.gameObject.GetComponent<GuiAdjustPositionInScreen>();
                if ((guiAdjusPosInScreen != null) && guiAdjusPosInScreen.enabled)
                {
                    guiAdjusPosInScreen.enabled = false;
                }
            }
        }

        if (this.resetLastPosition)
        {
            // Runs after the position update in the same frame, so the reset uses the new actor's
            // position.
            this.gameObject.GetComponent<GuiAdjustPositionInScreen>().ResetLastPosition();
            this.resetLastPosition = false;
        }
    }

    #region Control

    /// <summary>
    /// ゲージを表示。
    /// </summary>
    public void Show()
    {
        // The object is activated first so its tweens can play, and alpha is forced to 1 in case
        // Visible was cleared.
        this.gameObject.SetActive(true);
        allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.START, true, true);
        this.Visible = true;

        status = Status.Show;
    }

    /// <summary>
    /// ゲージを隠す。
    /// </summary>
    public void Hide()
    {
        // An inactive gauge cannot play its exit tween, so it goes straight to None.
        if (this.gameObject.activeInHierarchy)
        {
            allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.END, true, true);
            status = Status.Hide;
        }
        else
        {
            status = Status.None;
        }
    }

    /// <summary>
    /// ゲージのデプス値にオフセットを足し込みます
    /// </summary>
    /// <param name="offset"></param>
    public void AddDepthOffset(int offset)
    {
        var guiAllWidgets = this.gameObject.GetComponentsInChildren<UIWidget>(true);
        for (int gidx = 0; gidx < guiAllWidgets.Length; ++gidx)
        {
            guiAllWidgets[gidx].depth += offset;
        }

        // ステート用のアイコンも対応させる.
        var iconManager = this.gameObject.GetComponent<GuiBattleStateIconManager>();
        for (int grefIdx = 0; grefIdx < iconManager.stateReferences.Length; ++grefIdx)
        {
            iconManager.stateReferences[grefIdx].DepthOffset = offset;

            if (iconManager.stateReferences[grefIdx].Instance != null)
            {
                guiAllWidgets = iconManager.stateReferences[grefIdx].GetComponentsInChildren<UIWidget>(true);
                for (int gidx = 0; gidx < guiAllWidgets.Length; ++gidx)
                {
                    guiAllWidgets[gidx].depth += offset;
                }
            }
        }
    }

    /// <summary>
    /// デプスオフセットの適用
    /// </summary>
    /// <param name="offset"></param>
    public void ApplyDepthOffset(int offset)
    {
        if (widgetDepthCacheList == null) return;
        if (this.depthOffset == offset) return;
        this.depthOffset = offset;
        for (int i = 0; i < this.widgetDepthCacheList.Length; ++i)
        {
            this.widgetDepthCacheList[i].ApplyDepthOffset(offset);
        }
    }
    #endregion

    public bool IsDead
    {
        get 
        {
            // With no HP gauge the enemy counts as dead; otherwise the displayed HP must be 0 and
            // equal to the gauge's LastHp.
            return (hpGauge == null) || (hpGauge.CurrentHp == 0 && hpGauge.CurrentHp == hpGauge.LastHp);
        }
    }

    /// <summary>
    /// Returns false when there is no attach point or Util.GetWorldGuiPos cannot give a GUI
    /// position, and moves the gauge only on success.
    /// </summary>
    private bool UpdateAttachTransform()
    {
        Vector3 pos;
        if ((attachTransform != null) && Util.GetWorldGuiPos(out pos, attachTransform, Vector3.zero, Vector2.zero))
        {
            this.gameObject.transform.position = pos;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 属性アイコン更新.
    /// </summary>
    /// <param name="immediate">経過を飛ばして即完成させるか？</param>
    private void UpdateElementIcon(bool immediate)
    {
        GuiBattleElementType newElementType = GuiBattleElementType.None;

        // 不明属性
        if (!this.targetActor.UnknownAttribute)
        {
            int attributeBits = this.targetActor.GetElementAttributeBit();
            for (int i = 0; i < 8; ++i)
            {
                if ((attributeBits & (1 << i)) != 0)
                {
                    newElementType = (GuiBattleElementType)(i + 2);
                    break;
                }
            }
        }
        else
        {
            newElementType = GuiBattleElementType.Unknown;
        }

        if (this.elementIcon != null)
        {
            if (immediate)
            {
                this.elementIcon.ElementType = newElementType;
            }
            else if (this.elementIcon.ElementType != newElementType)
            {
                this.elementIcon.ChangeElement(newElementType);
            }
        }
    }

    /// <summary>
    /// Reads and writes the alpha of the root UIWidget; with no widget, the getter reports hidden
    /// and the setter does nothing.
    /// </summary>
    public bool Visible
    {
        get
        {
            var widget = GetComponent<UIWidget>();
            return (widget != null ? widget.alpha : 0f) != 0.0f;
        }
        set
        {
            var widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.alpha = value ? 1 : 0;
            }
        }
    }
}
