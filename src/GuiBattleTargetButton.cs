/*
 * A toggle button for the battle's target change mode. A click flips the mode through the battle
 * API. In the Idle state, Update also polls that API, so changes made elsewhere still recolour the
 * label and play the matching sound. UIActive and UIPassive play the PLAY4 and PLAY5 tweens. The
 * button's collider is off from UIPassive until UIActive's PLAY4 tween has finished.
 */
using UnityEngine;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;

public class GuiBattleTargetButton : MonoBehaviour {
    /// <summary>
    /// ボタンオブジェクト
    /// </summary>
    public GameObject buttonObject;
    /// <summary>
    /// ボタンのテキスト
    /// </summary>
    public string buttonText = "$bt_info_06";
    /// <summary>
    /// ボタンのラベル
    /// </summary>
    public UILabel buttonLabel;

    /// <summary>
    /// 立ち上げ時のアニメーション
    /// </summary>
    private GuiBattleTweenList allTweeners;

    /// <summary>
    /// ターゲットチェンジモードを使用しているかどうか
    /// </summary>
    /// <remarks>
    /// UIを表示する必要があるので、ここに保持している簡易的な状態を使用し、
    /// コール頻度を抑えるにする
    /// </remarks>
    private bool isTargetChangeMode;

    /// <summary>
    /// コントロールの状態
    /// </summary>
    private enum Status {
        /// <summary>
        /// 待機状態
        /// </summary>
        Idle,
        UIActive,
        UIPassive,
    };

    private Status status = Status.Idle;

    /// <summary>
    /// UIの活性状態
    /// </summary>
    public bool UIEnabled { get; set; }

    private void Awake() {
        if (buttonObject != null) {
            // OnClickTargetButton is private and reached only through this message name, so
            // renaming the method breaks the click.
            var buttonMessage = buttonObject.AddComponent<UIButtonMessage>();
            buttonMessage.target = gameObject;
            buttonMessage.functionName = "OnClickTargetButton";
            buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
        }

        // デフォルトで活性状態
        UIEnabled = true;

        // UIオフセットアニメーションの取得
        allTweeners = new GuiBattleTweenList(gameObject, true, false);
    }

    private void Start() {
        if (buttonLabel != null) {
            Ixrelin.Gui.Util.SetText(buttonLabel, Ixrelin.Gui.Util.GetGuiText(buttonText), true);
        }
    }

    private void Update() {
        switch (status) {
        case Status.Idle:
            // Polling runs only in Idle, so a mode change made during either tween is picked up
            // once that tween has ended.
            if (isTargetChangeMode != Ixrelin.Battle.Api.IsTargetChangeMode()) {
                isTargetChangeMode = !isTargetChangeMode;
                UpdateUI();
            }
            break;

        case Status.UIActive:
            if (!allTweeners.IsPlaying((int)GuiBattleTweenList.CommonCommand.PLAY4)) {
                if (buttonObject != null) {
                    // The collider is re-enabled only after the PLAY4 tween ends, so clicks during
                    // that animation have no effect.
                    Collider collider = buttonObject.GetComponent<Collider>();
                    if (collider != null) {
                        collider.enabled = true;
                    }
                }
                status = Status.Idle;
            }
            break;

        case Status.UIPassive:
            if (!allTweeners.IsPlaying((int)GuiBattleTweenList.CommonCommand.PLAY5)) {
                status = Status.Idle;
            }
            break;
        }
    }

    //////////////////////////////////////////////////
    // private

    private void OnClickTargetButton(GameObject target) {
        // Clicks are dropped while UIEnabled is false, even when the collider is on.
        if (!UIEnabled) { return; }
        // The cache is set before the API call. Once the API reports the new mode, the Idle poll
        // sees no difference and does not play the sound a second time.
        isTargetChangeMode = !Ixrelin.Battle.Api.IsTargetChangeMode();
        UpdateUI();

        if (isTargetChangeMode) {
            Ixrelin.Battle.Api.StartTargetChangeMode();
        } else {
            Ixrelin.Battle.Api.EndTargetChangeMode();
        }
    }

    /// <summary>
    /// UIを活性状態にする
    /// </summary>
    public void UIActive() {
        allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY4, true, true);
        status = Status.UIActive;
    }

    /// <summary>
    /// UIを非活性状態にする
    /// </summary>
    public void UIPassive() {
        allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY5, true, true);

        if (buttonObject != null) {
            Collider collider = buttonObject.GetComponent<Collider>();
            if (collider != null) {
                collider.enabled = false;
            }
        }

        status = Status.UIPassive;
    }

    /// <summary>
    /// UIの状態を更新する
    /// </summary>
    private void UpdateUI() {
        if (buttonLabel != null) {
            if (!isTargetChangeMode) {
                // Red marks the mode as on and white as off. The label's current alpha is kept so
                // that any fade on it is not undone.
                buttonLabel.color = new Color(1.0f, 1.0f, 1.0f, buttonLabel.color.a);
            } else {
                buttonLabel.color = new Color(1.0f, 0.0f, 0.0f, buttonLabel.color.a);
            }

            // Resets the colour of the button's tween target sprite to the button's default colour
            // after each state change.
            UIButton scriptButton = buttonObject.GetComponent<UIButton>();
            if (scriptButton != null) {
                UISprite sprite = scriptButton.tweenTarget.GetComponent<UISprite>();
                if (sprite != null) {
                    sprite.color = scriptButton.defaultColor;
                }
            }
        }

        if (isTargetChangeMode) {
			Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_targetview_on, false);
        } else {
			Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_targetview_off, false);
        }
    }
}
