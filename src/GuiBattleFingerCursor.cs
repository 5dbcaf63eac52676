/*
 * Draws a finger cursor under an enemy gauge that shows the target's break count. Each LateUpdate
 * it follows the owner gauge's cursorObject, and in the Move state it eases there over
 * moveInterpTime. Update runs the Show, Loop and Hide tween cycle, and in Loop it refreshes the
 * count label when the target's BreakCount changes. ShowBreakBonusEffect only raises a request.
 * UpdateBreakBonusEffect creates the effect while the cursor is visible, keeps it beside the count
 * label, and destroys it when the cursor is hidden.
 */
using UnityEngine;
using Ixrelin.Gui;

using Ixrelin.Effect;
using Util = Ixrelin.Gui.Util;

/// <summary>
/// 指カーソルUI(敵ゲージ直下: 攻撃番号)
/// </summary>
public class GuiBattleFingerCursor : MonoBehaviour
{
    public GameObject rootObject;
    public UILabel attackCountLabel;

    /// <summary>
    /// Gives both the cursor's target position and the actor whose BreakCount is shown; Move reads
    /// it without a null check.
    /// </summary>
    private GuiBattleEnemyGauge ownerObject;
    /// <summary>
    /// The count last shown, compared in Loop against BreakCount to detect changes.
    /// </summary>
    private int attackCount;

    private enum Status
    {
        Sleep,
        Show,
        Loop,
        Hide,
        Move,
    }

    private Status status = Status.Sleep;
    private float elapsedTime;
    /// <summary>
    /// Time in seconds for the Move glide.
    /// </summary>
    public float moveInterpTime = 0.1f;

    private GuiBattleTweenList attackCountAllTweeners;
    private GuiBattleTweenList allTweeners;
    private UIWidget[] allWidgets;

    private Ixrelin.Effect.Api.EffectHandle effectHandle;

    /// <summary>
    /// Set by ShowBreakBonusEffect and used up in UpdateBreakBonusEffect, so creation waits for a
    /// frame where the cursor is visible.
    /// </summary>
    private bool requestBreakBonusEffect;

    void Awake()
    {
        // Zero hides the count label by scaling it to zero.
        SetAttackCount(0);
        if (this.attackCountLabel != null)
        {
            // Tweens on the label alone are kept separate from the cursor's own, so the count can
            // pulse without restarting the cursor's animation.
            this.attackCountAllTweeners = new GuiBattleTweenList(this.attackCountLabel.gameObject, true, true);
        }
        allTweeners = new GuiBattleTweenList(this.gameObject, true, true);
        allWidgets = this.gameObject.GetComponentsInChildren<UIWidget>(true);
        status = Status.Sleep;
    }

    /// <summary>
    /// Restarts the RESTING loop whenever the object is re-enabled; OnDisable stops every tween.
    /// </summary>
    void OnEnable()
    {
        if (this.allTweeners != null)
        {
            this.allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.RESTING, true, true);
        }
    }

    void OnDisable()
    {
        if (this.allTweeners != null)
        {
            this.allTweeners.StopAll();
        }
    }

    void Update()
    {
        switch (status)
        {
            case Status.Sleep:
                // スルー.
                break;

            case Status.Show:
                if (!allTweeners.IsPlaying((int)Ixrelin.Gui.Constants.GroupId.START))
                {
                    allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.RESTING, true, true);
                    status = Status.Loop;
                }
                break;

            case Status.Loop:
                // The label is updated only when BreakCount differs from the cached count: a
                // positive count plays the ENHANCEMENT pulse, and zero stops the label's tweens.
                if (this.ownerObject != null && this.ownerObject.TargetActor != null && this.ownerObject.TargetActor.BreakCount != this.attackCount)
                {
                    SetAttackCount(this.ownerObject.TargetActor.BreakCount);

                    if (0 < this.attackCount)
                    {
                        this.attackCountAllTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.ENHANCEMENT, true, true);
                    }
                    else
                    {
                        this.attackCountAllTweeners.StopAll();
                    }
                }
                break;

            case Status.Hide:
                if (!allTweeners.IsPlaying((int)Ixrelin.Gui.Constants.GroupId.END))
                {
                    // 処理はここで完成しなければならない.
                    this.gameObject.SetActive(false);
                    status = Status.Sleep;
                }
                break;

            case Status.Move:
                // 位置は LateUpdate() で更新するのでスルー.
                break;
        }
    }

    void LateUpdate()
    {
        switch (this.status)
        {
            // Each frame the cursor covers the fraction elapsedTime / moveInterpTime of the
            // remaining gap: with 0.1 s and 0.05 s elapsed, it moves half of it. The glide ends
            // when time runs out, when the gap's squared length is 0.01 or less, or when there is
            // no owner cursor; then it snaps into place and returns to the RESTING loop.
            case Status.Move:
                var moveEnd = true;
                if (this.ownerObject != null && this.ownerObject.cursorObject != null)
                {
                    elapsedTime += Ixrelin.App.Api.GetDeltaTime();
                    if (elapsedTime < moveInterpTime)
                    {
                        var delta = this.ownerObject.cursorObject.transform.position - this.transform.position;
                        if (0.01f < delta.sqrMagnitude)
                        {
                            this.transform.position += delta * elapsedTime / moveInterpTime;
                            moveEnd = false;
                        }
                    }
                }
                if (moveEnd)
                {
                    if (this.ownerObject != null && this.ownerObject.cursorObject != null)
                    {
                        this.transform.position = this.ownerObject.cursorObject.transform.position;
                    }

                    allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.RESTING, true, true);
                    status = Status.Loop;
                }
                // false destroys any break-bonus effect while moving, and a pending request waits
                // until the glide is over.
                UpdateBreakBonusEffect(false);
                break;

            default:
                if (this.ownerObject != null && this.ownerObject.cursorObject != null)
                {
                    // カメラ更新時は、ゲージを再描画したフレームと違うフレーム座標を使用し表示がズレてしまう.
                    if (this.transform.position != this.ownerObject.cursorObject.transform.position)
                    {
                        this.transform.position = this.ownerObject.cursorObject.transform.position;
                    }
                    // The effect is shown or hidden to match the cursor's alpha.
                    UpdateBreakBonusEffect(this.Visible);
                }
                break;
        }
    }

    #region Control

    /// <summary>
    /// 指カーソルを表示。
    /// </summary>
    public void Show()
    {
        this.gameObject.SetActive(true);
        allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.START, true, true);

        // Clears the count so a newly shown cursor starts without a number until Loop reads
        // BreakCount.
        SetAttackCount(0);
        status = Status.Show;
    }

    /// <summary>
    /// 指カーソルを移動。
    /// </summary>
    public void Move()
    {
        // An inactive cursor is activated and its START group sampled at 1.0, which places it in
        // the entrance's final pose without playing it; an active one has its tweens stopped so
        // the glide is not disturbed.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
            this.allTweeners.Sample((int)Ixrelin.Gui.Constants.GroupId.START, 1.0f);
        }
        else
        {
            this.allTweeners.StopAll();
        }

        // 攻撃番号をキャッシュ更新.
        if (this.ownerObject.TargetActor != null)
        {
            SetAttackCount(this.ownerObject.TargetActor.BreakCount);
        }

        this.Visible = true;
        elapsedTime = 0.0f;
        status = Status.Move;
    }

    /// <summary>
    /// 指カーソルを隠す。
    /// </summary>
    public void Hide()
    {
        // An inactive cursor cannot play END, so it goes to Sleep at once.
        if (this.gameObject.activeInHierarchy)
        {
            allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.END, true, true);
            status = Status.Hide;
        }
        else
        {
            status = Status.Sleep;
        }
    }
    #endregion

    /// <summary>
    /// オーナー.
    /// </summary>
    public GuiBattleEnemyGauge OwnerObject
    {
        get { return ownerObject; }
        set { ownerObject = value; }
    }

    /// <summary>
    /// Counts of zero or less hide the label by zero scale; a positive count sets its text (3 shows
    /// "3"), enables it and restores full scale.
    /// </summary>
    private void SetAttackCount(int count)
    {
        attackCount = count;
        if (attackCount > 0)
        {
            if (this.attackCountLabel != null)
            {
                Util.SetText(this.attackCountLabel, Util.GetGuiText(attackCount.ToString()), true);
                this.attackCountLabel.enabled = true;
                this.attackCountLabel.transform.localScale = Vector3.one;
            }
        }
        else
        {
            if (this.attackCountLabel != null)
            {
                this.attackCountLabel.transform.localScale = Vector3.zero;
            }
        }
    }

    public bool Shown
    {
        // True only while the object is active and the cursor is neither hiding nor asleep.
        get { return (this.gameObject.activeInHierarchy && (this.status != Status.Hide) && (this.status != Status.Sleep)); }
    }


    /// <summary>
    /// 必要位置更新で画面外に出した場合ブレイクボーナスけむりがiOSやAndroidで
    /// 描画されないので、showとhideにデータを保存し、それをもとにLateUPdateで
    /// 描画制御する。
    /// </summary>
    public void ShowBreakBonusEffect()
    {
        // 強制削除
        if (!Ixrelin.Effect.Api.IsFinishEffect(this.effectHandle))
        {
            Ixrelin.Effect.Api.DestroyEffect(this.effectHandle);
            this.effectHandle = null;
        }

        // Any effect still running was destroyed above, so the next visible frame creates a fresh
        // one.
        requestBreakBonusEffect = true;
    }

    /// <summary>
    /// With a pending request the effect is created; otherwise a running effect is moved to the
    /// label each frame, and a finished one has its handle cleared. When not visible, any effect is
    /// destroyed.
    /// </summary>
    void UpdateBreakBonusEffect(bool visible)
    {
        if (visible)
        {
            if (requestBreakBonusEffect)
            {
                this.effectHandle = Ixrelin.Effect.Api.CreateMenuEffect(Ixrelin.Effect.Constants.MenuEffectResident.m_break_002, Vector2.zero);
                this.requestBreakBonusEffect = false;
            }
            else if (this.effectHandle != null)
            {
                if (!Ixrelin.Effect.Api.IsFinishEffect(this.effectHandle))
                {
                    // Divides the label's printed size by half the full-HD height to get world
                    // units; if that height is 1080, the divisor is 540 and a label 108 wide moves
                    // the effect 0.1 to the left.
                    float CanvasCameraAspect = Util.GetFullHDSize().y / 2.0f;
                    
                    // Shifted left by half the printed width and up by half the printed height
                    // from the label's position.
                    Vector3 pos = this.attackCountLabel.transform.position 
                                + new Vector3(  -this.attackCountLabel.printedSize.x / CanvasCameraAspect / 2.0f, 
                                                 this.attackCountLabel.printedSize.y / CanvasCameraAspect / 2.0f, 
                                                 0.0f);

                   Ixrelin.Effect.Api.SetEffectMatrix(this.effectHandle, pos, Quaternion.identity, Vector3.one);
                }
                else
                {
                    this.effectHandle = null;
                }
            }
        }
        else if (this.effectHandle != null)
        {
            Ixrelin.Effect.Api.DestroyEffect(this.effectHandle);
            this.effectHandle = null;
        }
    }

    /// <summary>
    /// Reads and writes the root UIWidget's alpha; with no widget, the getter reports hidden and
    /// the setter does nothing.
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
