/*
 * Swaps an enemy's element icon in two animated phases. ChangeElement stores the new type without
 * changing the sprite, then starts the inactivate tween group and a menu effect, and enters
 * UIPassive. Update waits for that group to stop before it applies the sprite through ElementType,
 * starts the activate group and a second effect, and then waits for that group to finish before
 * returning to Idle. Setting ElementType directly changes the sprite at once and skips both
 * phases.
 */
using UnityEngine;

using Ixrelin.Effect;

/// <summary>
/// 敵ゲージ属性のUI.
/// </summary>
public class GuiBattleEnemyElementIcon : MonoBehaviour
{

    /// <summary>
    /// 状態.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// 待機中.
        /// </summary>
        Idle,

        /// <summary>
        /// UIが縮小中.
        /// </summary>
        UIPassive,

        /// <summary>
        /// UIが不透明中.
        /// </summary>
        UIActive,
    }

    public UISprite iconSprite;

    private GuiBattleElementType elementType = GuiBattleElementType.None;
    private GuiBattleElementType lastElementType;

    /// <summary>
    /// Built in Awake from this object's tweens; when null, each phase ends on the next Update.
    /// </summary>
    private GuiBattleTweenList allTweeners;

    private State currentState = State.Idle;

    /// <summary>
    /// 状態を取得します。
    /// </summary>
    public State CurrentState
    {
        get { return currentState; }
    }

    /// <summary>
    /// The sprite name comes from GuiBattleMenu.GetElementIconName, so the setter updates both the
    /// stored type and the image.
    /// </summary>
    public GuiBattleElementType ElementType
    {
        get { return this.elementType; }
        set
        {
            this.elementType = value;
            if (this.iconSprite != null)
            {
                this.iconSprite.spriteName = GuiBattleMenu.GetElementIconName(this.elementType);
            }
        }
    }

    /// <summary>
    /// The field is assigned directly, not through ElementType, so the old sprite stays visible
    /// while it shrinks away.
    /// </summary>
    public void ChangeElement(GuiBattleElementType type)
    {
        // 消滅
        this.lastElementType = elementType;
        this.elementType = type;

        if (allTweeners != null)
        {
            allTweeners.PlayForward(GuiEnemyElementIconCtrl.INACTIVATE_GROUP, false, true);
        }
        // Takes the effect entry that lies ElementType positions after ui_binder_01, using the new
        // type's integer value.
        Ixrelin.Effect.Api.CreateMenuEffect((Ixrelin.Effect.Constants.MenuEffectResident)((int)Ixrelin.Effect.Constants.MenuEffectResident.ui_binder_01 + this.ElementType), this.gameObject);

        this.currentState = State.UIPassive;
    }

    void Awake()
    {
        allTweeners = new GuiBattleTweenList(this.gameObject, true, true);
    }

    void Update()
    {
        switch (currentState)
        {
            case State.Idle:
                break;

            // Once the shrink group stops, assigning elementType to itself through the property
            // finally loads the new sprite.
            case State.UIPassive:
                // 消滅待ち
                if (this.allTweeners == null || this.allTweeners.IsPlaying(GuiEnemyElementIconCtrl.INACTIVATE_GROUP) == false)
                {
                    // 新規画像セット
                    this.ElementType = this.elementType;
                    // アクティベート
                    if (this.allTweeners != null)
                    {
                        this.allTweeners.PlayForward(GuiEnemyElementIconCtrl.ACTIVATE_GROUP, false, true);
                    }
                    // Same offset rule as the first phase, starting from ui_binder_02.
                    Ixrelin.Effect.Api.CreateMenuEffect((Ixrelin.Effect.Constants.MenuEffectResident)((int)Ixrelin.Effect.Constants.MenuEffectResident.ui_binder_02 + this.ElementType), this.gameObject);

                    this.currentState = State.UIActive;
                }
                break;

            // Idle only returns after the activate group stops, so CurrentState tells callers
            // whether a swap is still running.
            case State.UIActive:
                // アクティベート待ち
                if (this.allTweeners == null || this.allTweeners.IsPlaying(GuiEnemyElementIconCtrl.ACTIVATE_GROUP) == false)
                {
                    this.currentState = State.Idle;
                }
                break;
        }
    }
}
