/*
 * Shows a short-lived status popup over a battle GUI element. Init hides the root widget, label
 * and icon and stores where the popup should follow. SetMainText and SetSubText fill in the
 * content, and Show measures the visible parts and starts a countdown. Update then steps from
 * Delay to Show to Hide: it plays the PLAY1 tween once and hides the popup again as soon as that
 * tween ends. While in Show, LateUpdate keeps the popup on its bind target. Callers should call
 * Init, then the setters, then Show, because Update does nothing in the Init state.
 */
using UnityEngine;

public class GuiBattleStatusPopup : MonoBehaviour {
    /// <summary>
    /// 全体を管理するルートオブジェクト
    /// </summary>
    public GameObject rootObject;
    /// <summary>
    /// メインテキスト
    /// </summary>
    public UILabel mainLabel;
    /// <summary>
    /// サブテキスト
    /// </summary>
    public UILabel subLabel;
    /// <summary>
    /// メインアイコン
    /// </summary>
    public UISprite mainIcon;

    //////////////////////////////////////////////////
    // private

    /// <summary>
    /// 立ち上げ時のディレイ
    /// </summary>
    private float delayTime;

    /// <summary>
    /// 立ち上げ時のアニメーション
    /// </summary>
    private GuiBattleTweenList allTweeners;

    /// <summary>
    /// バインドしているオブジェクト
    /// </summary>
    private Transform bindTargetTransform;

    /// <summary>
    /// バインドしているオフセット位置
    /// </summary>
    private Vector2 bindOffset;

    /// <summary>
    /// バインドしているオブジェクトの位置更新を有効にするか
    /// </summary>
    private bool updateBindPosition;

    /// <summary>
    /// バインドしているオブジェクトの位置を初Update時に強制更新するか
    /// </summary>
    private bool firstUpdateBindPosition;

    /// <summary>
    /// 内部ステータス
    /// </summary>
    private Status status = Status.None;

    private enum Status {
        None,
        Init,
        Delay,
        Show,
        Hide,
    };

    /// <summary>
    /// True both when the object was never activated and once the PLAY1 tween has run to its end,
    /// so either case counts as hidden for the caller.
    /// </summary>
    public bool IsHide {
        get { return (!gameObject.activeSelf || status == Status.Hide); }
    }

    //////////////////////////////////////////////////
    // public

    void Awake() {
        allTweeners = new GuiBattleTweenList(gameObject, true, false);
    }

    void Update() {
        switch (status) {
        case Status.Delay:
            // The countdown uses the app's delta time. With a delay of 0.5 and frames of about
            // 0.016 seconds, the popup appears after roughly 32 frames. A delay of zero or less
            // makes it appear on the first Update.
            delayTime -= Ixrelin.App.Api.GetDeltaTime();
            if (delayTime <= 0.0f) {
                // Init collapses the scale to zero when there is no root object, so the scale is
                // restored before the tween plays.
                transform.localScale = Vector3.one;
                allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY1, true, true);
                status = Status.Show;
            }
            break;

        case Status.Show:
            // PLAY1 covers the popup's whole visible lifetime: once it stops, the popup is hidden
            // without any separate hide call.
            if (!allTweeners.IsPlaying((int)GuiBattleTweenList.CommonCommand.PLAY1)) {
                // Showアニメ→Hideへ移行しても完全にHide状態にならず、Showしているようにみえてしまう際があるため、
                // UIWidgetがある場合はαを調整してからHideに移行するように。。。
                if (rootObject != null) {
					UIWidget widget = rootObject.GetComponent<UIWidget>();
					if (widget != null) {
						widget.alpha = 0.0f;
					} else {
						// When the root has no UIWidget there is no alpha to lower, so collapsing
						// the scale hides the popup instead.
						transform.localScale = Vector3.zero;
					}
                }
                status = Status.Hide;
            }
            break;
        default:
            break;
        }
    }
    
    void LateUpdate() {
        switch (status) {
        case Status.Show:
            // Placed in LateUpdate so the position is read after every Update call of the frame
            // has had the chance to move the bind target.
            if (rootObject != null && rootObject.activeSelf) {
                // With updatePosition false, the popup is placed once, on the first Show frame,
                // and then stays put. With it true, the popup tracks the target every frame.
                if (firstUpdateBindPosition || updateBindPosition) {
                    if (bindTargetTransform != null) {
                        Ixrelin.Gui.Util.SetTransformGuiPos(gameObject, bindTargetTransform, Vector3.zero, bindOffset);
                    } else {
                        // どこにもバインドしていない場合はシーン上の中央にする。
                        transform.localPosition = bindOffset;
                    }
                    firstUpdateBindPosition = false;
                }
            }
            break;
        default:
            break;
        }
    }

    // パラメータの最初のセット
    public void Init(Transform bindTarget, Vector2 offset, bool updatePosition, float delay) {
        bindTargetTransform = bindTarget;
        bindOffset = offset;
        updateBindPosition = updatePosition;
        firstUpdateBindPosition = true;

        gameObject.SetActive(true);

        // Showアニメ→Hideへ移行しても完全にHide状態にならず、Showしているようにみえてしまう際があるため、
        // UIWidgetがある場合はαを調整してからHideに移行するように。。。
        if (rootObject != null) {
            UIWidget widget = rootObject.GetComponent<UIWidget>();
            if (widget != null) {
                widget.alpha = 0;
            }
        } else {
            transform.localScale = Vector3.zero;
        }

        // Each part starts invisible. SetMainText can show the icon and SetSubText shows the sub
        // label, and UpdateWidgetRect measures only parts whose alpha is above zero.
        if (mainLabel != null) {
            mainLabel.alpha = 0;
        }
        if (mainIcon != null) {
            mainIcon.alpha = 0;
        }
        if (subLabel != null) {
            subLabel.alpha = 0;
        }

        delayTime = delay;

        // Init only parks the popup; Update ignores this state until Show moves it to Delay.
        status = Status.Init;
    }
		
    /// <summary>
    /// ステータス表示をセットする
    /// </summary>
    /// <param name="text">ステータスの文字テキスト</param>
    /// <param name="icon">ステータスのアイコン名</param>
    /// <param name="color">文字本体の色</param>
    /// <param name="effectColor">文字本体のエフェクト色</param>
    /// <param name="gradientBottom">文字本体のグラデーション色(下)</param>
    /// <param name="gradientTop">文字本体のグラデーション色(上)</param>
    public void SetMainText(string text, string icon, Color color, Color effectColor, Color gradientBottom, Color gradientTop) {
        if (mainLabel != null) {
            if (!string.IsNullOrEmpty(text)) {
                Ixrelin.Gui.Util.SetText(mainLabel, Ixrelin.Gui.Util.GetGuiText(text), true);
                mainLabel.color = color;
                mainLabel.effectColor = effectColor;
                // A gradient is applied only when the two colours differ, so passing the same
                // colour twice gives flat text.
                mainLabel.applyGradient = (gradientBottom != gradientTop);
                mainLabel.gradientBottom = gradientBottom;
                mainLabel.gradientTop = gradientTop;

                if (mainIcon != null) {
                    // icon must not be null here whenever a main icon is assigned. An empty string
                    // hides the icon.
                    if (icon.Length > 0) {
                        // With an icon, the label moves left of the icon's x by the icon's width:
                        // an icon at x 100 with width 40 puts the label at x 60. Without an icon,
                        // the label takes the icon's x.
                        mainLabel.transform.localPosition = new Vector3(
                            mainIcon.transform.localPosition.x - mainIcon.width,
                            mainLabel.transform.localPosition.y,
                            mainLabel.transform.localPosition.z
                        );
                        mainIcon.spriteName = icon;
                        mainIcon.alpha = 1.0f;
                    } else {
                        mainLabel.transform.localPosition = new Vector3(
                            mainIcon.transform.localPosition.x,
                            mainLabel.transform.localPosition.y,
                            mainLabel.transform.localPosition.z
                        );
                        mainIcon.alpha = 0.0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// ステータス表示をセットする
    /// </summary>
    /// <param name="text">ステータスの補足テキスト</param>
    public void SetSubText(string text) {
        if (subLabel != null) {
            // Null or empty text leaves the sub label untouched, including the zero alpha it got
            // from Init.
            if (!string.IsNullOrEmpty(text)) {
				Ixrelin.Gui.Util.SetText(subLabel, Ixrelin.Gui.Util.GetGuiText(text), true);
                subLabel.alpha = 1.0f;
            }
        }
    }

    /// <summary>
    /// 表示を開始する
    /// </summary>
    public void Show() {
        // The rect is measured before the countdown starts, so the text and icon must already be
        // set by this point.
        UpdateWidgetRect();
        status = Status.Delay;
    }

    /// <summary>
    /// Rect更新
    /// </summary>
    private void UpdateWidgetRect() {
        // Merges the bounds of every visible part, in this transform's space, into one rect and
        // hands its center and size to GuiAdjustPositionInScreen. The first visible part seeds the
        // rect and later parts only widen it. For example, a label spanning x -50..50 and an icon
        // spanning -80..-40 give xMin -80 and xMax 50, a width of 130 centred at -15. With no
        // visible part, the rect stays empty at the origin.
        var widgetRect = new Rect();
        bool valid = false;

        if (mainLabel != null && mainLabel.alpha > 0.0f) {
            Bounds bounds = mainLabel.CalculateBounds(this.transform);
            if (valid) {
                if (bounds.min.x < widgetRect.xMin) {
                    widgetRect.xMin = bounds.min.x;
                }
                if (bounds.max.x > widgetRect.xMax) {
                    widgetRect.xMax = bounds.max.x;
                }
                if (bounds.min.y < widgetRect.yMin) {
                    widgetRect.yMin = bounds.min.y;
                }
                if (bounds.max.y > widgetRect.yMax) {
                    widgetRect.yMax = bounds.max.y;
                }
            } else {
                widgetRect.size = bounds.size;
                widgetRect.center = bounds.center;
                valid = true;
            }
        }
        if (mainIcon != null && mainIcon.alpha > 0.0f) {
            Bounds bounds = mainIcon.CalculateBounds(this.transform);
            if (valid) {
                if (bounds.min.x < widgetRect.xMin) {
                    widgetRect.xMin = bounds.min.x;
                }
                if (bounds.max.x > widgetRect.xMax) {
                    widgetRect.xMax = bounds.max.x;
                }
                if (bounds.min.y < widgetRect.yMin) {
                    widgetRect.yMin = bounds.min.y;
                }
                if (bounds.max.y > widgetRect.yMax) {
                    widgetRect.yMax = bounds.max.y;
                }
            } else {
                widgetRect.size = bounds.size;
                widgetRect.center = bounds.center;
                valid = true;
            }
        }
        if (subLabel != null && subLabel.alpha > 0.0f) {
            Bounds bounds = subLabel.CalculateBounds(this.transform);
            if (valid) {
                if (bounds.min.x < widgetRect.xMin) {
                    widgetRect.xMin = bounds.min.x;
                }
                if (bounds.max.x > widgetRect.xMax) {
                    widgetRect.xMax = bounds.max.x;
                }
                if (bounds.min.y < widgetRect.yMin) {
                    widgetRect.yMin = bounds.min.y;
                }
                if (bounds.max.y > widgetRect.yMax) {
                    widgetRect.yMax = bounds.max.y;
                }
            } else {
                widgetRect.size = bounds.size;
                widgetRect.center = bounds.center;
                valid = true;
            }
        }

        // GuiAdjustPositionInScreen must be present on this same object, because its result is
        // used without a null check.
        var adjustScript = GetComponent<GuiAdjustPositionInScreen>();
        adjustScript.WidgetCenter = widgetRect.center;
        adjustScript.WidgetSize = widgetRect.size;
    }
}
