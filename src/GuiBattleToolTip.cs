/*
 * Drives a skill tooltip made of a window and a body, both created from control references in
 * Awake, through a Show, Loop and Hide cycle. Show plays PLAY1, and when PLAY1 ends Update moves
 * to Loop and its PLAY3 tween. In Loop, the tooltip hides itself once its owner object is no
 * longer active in the hierarchy. Hide plays PLAY2, and Update deactivates the whole object when
 * that tween ends. SetPosition keeps the window on screen. The text and icon properties forward to
 * the GuiBattleWindowControl and GuiBattleSkillInfomation components on the created instances.
 */
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Renderer;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;

public class GuiBattleToolTip : MonoBehaviour {
    public GuiBattleControlReference windowReference;
    public GuiBattleControlReference bodyReference;

    private GuiBattleTweenList allTweeners;
    private UIWidget[] allWidgets;
    private GameObject ownerObject;

    /// <summary>
    /// 状態
    /// </summary>
    public enum Status {
        None,
        Show,
        Loop,
        Hide,
        /// <summary>
        /// Hidden is another name for None, so the two compare equal when checking CurrentStatus.
        /// </summary>
        Hidden = None,
    }
    
    /// <summary>
    /// 現在の状態
    /// </summary>
    private Status status = Status.None;
    public Status CurrentStatus { get { return status; } }

    /// <summary>
    /// このツールチップを所有しているオブジェクト
    /// </summary>
    public GameObject OwnerObject { get { return ownerObject; } set { ownerObject = value; } }

    void Awake() {
        // The instances must exist before anything reads Instance, which the window setup below,
        // SetPosition and every property do.
        windowReference.CreateInstance();
        bodyReference.CreateInstance();

        allTweeners = new GuiBattleTweenList(gameObject, true, true);
        allWidgets = gameObject.GetComponentsInChildren<UIWidget>(true);
        GuiBattleWindowControl window = windowReference.Instance.GetComponent<GuiBattleWindowControl>();
        // The window size is fixed here; SetPosition later reads the resulting bounds to keep the
        // window on screen.
        window.WindowWidth = 560;
        window.WindowHeight = 290;
    }

    void Update() {
        switch (status) {
        case Status.Show:
            if (!allTweeners.IsPlaying((int)GuiBattleTweenList.CommonCommand.PLAY1)) {
                Loop();
            }
            break;
        
        case Status.Loop:
            // Without an owner, the tooltip stays in Loop until Hide is called directly.
            if (ownerObject != null && !ownerObject.activeInHierarchy) {
                Hide();
            }
            break;

        case Status.Hide:
            if (!allTweeners.IsPlaying((int)GuiBattleTweenList.CommonCommand.PLAY2)) {
                status = Status.None;
                // The object is switched off only after PLAY2 has ended, so the hide tween can
                // play out fully.
                gameObject.SetActive(false);
            }
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// ツールチップを出現させる
    /// </summary>
    public void Show() {
        gameObject.SetActive(true);

        // Hide switches the body off, so Show and Loop both switch it back on.
        bodyReference.gameObject.SetActive(true);
		
        allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY1, true, true);
        status = Status.Show;
    }
    
    /// <summary>
    /// ツールチップをループさせる
    /// </summary>
    public void Loop() {
        gameObject.SetActive(true);

        bodyReference.gameObject.SetActive(true);

        allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY3, true, true);
        status = Status.Loop;
    }

    /// <summary>
    /// ツールチップを非表示にする
    /// </summary>
    public void Hide() {
        // An inactive object gets no Update, so a PLAY2 tween started now would never reach the
        // step that finishes the hide. Instead, the tween is sampled at its end so the widgets
        // take their hidden pose at once.
        if (gameObject.activeInHierarchy) {
            bodyReference.gameObject.SetActive(false);

            allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY2, true, true);
            status = Status.Hide;
        } else {
            allTweeners.Sample((int)GuiBattleTweenList.CommonCommand.PLAY2, 1.0f);
            status = Status.None;
        }
    }

    /// <summary>
    /// ツールチップを指定位置に移動する
    /// </summary>
    /// <param name="position">移動位置</param>
    public void SetPosition(Vector3 position) {

        // Skips the camera and bounds work when the requested position is already the applied one.
        if (transform.position == position) { return; }

        Camera cameraComponent = CameraManager.GetInstance().GetMenuCameraGameObject().GetComponent<Camera>();

        // 表示画面端からの余白
        const float margin = 32.0f;

        GuiBattleWindowControl windowScript = windowReference.Instance.GetComponent<GuiBattleWindowControl>();
        Bounds windowBounds = windowScript.CalculateBounds();
        float screenSizeY = Ixrelin.Gui.Util.GetFullHDSize().y;
        // The clamp works in the menu camera's world units, where the code treats the visible
        // height as -1 to 1 and the width as -aspect to aspect, making one pixel 2 / screenSizeY
        // units. Dividing size plus margin by screenSizeY therefore gives half of it: the distance
        // from the window's centre to its padded edge. The centre offset is doubled to get its
        // full value in units.
        float windowWidth = (windowBounds.size.x + margin) / screenSizeY;           // FullHD換算表示幅
        float windowHeight = (windowBounds.size.y + margin) / screenSizeY;          // FullHD換算表示高さ
        float windowAdjustX = windowBounds.center.x * 2.0f / screenSizeY;           // FullHD換算表示位置X補正
        float windowAdjustY = windowBounds.center.y * 2.0f / screenSizeY;           // FullHD換算表示位置Y補正

        // For example, with a screen height of 1080, a window 560 wide centred at 0 and an aspect
        // of about 1.778, the half width is (560 + 32) / 1080, about 0.548. Any x below about
        // -1.230 is therefore moved to -1.230.
        if (position.x < -cameraComponent.aspect + windowWidth - windowAdjustX) {
            position.x = -cameraComponent.aspect + windowWidth - windowAdjustX;
        } else if (position.x > cameraComponent.aspect - windowWidth - windowAdjustX) {
            position.x = cameraComponent.aspect - windowWidth - windowAdjustX;
        }
        // Only the top edge is clamped; the bottom is left as requested.
        if (position.y > 1.0f - windowHeight - windowAdjustY) {
            position.y = 1.0f - windowHeight - windowAdjustY;
        }

        transform.position = position;
    }

    /// <summary>
    /// ヘッダーテキスト
    /// </summary>
    public string HeaderText {
        // Each property checks only that its reference field is set. Without a reference, the
        // getter returns an empty value and the setter does nothing.
        get { return (windowReference != null) ? windowReference.Instance.GetComponent<GuiBattleWindowControl>().HeaderText : string.Empty; }
        set { if (windowReference != null) { windowReference.Instance.GetComponent<GuiBattleWindowControl>().HeaderText = value; } }
    }

    /// <summary>
    /// アイコンアトラス
    /// </summary>
    public UIAtlas IconAtlas {
        get { return (bodyReference != null) ? bodyReference.Instance.GetComponent<GuiBattleSkillInfomation>().IconAtlas : null; }
        set { if (bodyReference != null) { bodyReference.Instance.GetComponent<GuiBattleSkillInfomation>().IconAtlas = value; } }
    }

    /// <summary>
    /// アイコンスプライト
    /// </summary>
    public string IconSpriteName {
        get { return (bodyReference != null) ? bodyReference.Instance.GetComponent<GuiBattleSkillInfomation>().IconSpriteName : string.Empty; }
        set { if (bodyReference != null) { bodyReference.Instance.GetComponent<GuiBattleSkillInfomation>().IconSpriteName = value; } }
    }

    /// <summary>
    /// スキル名テキスト
    /// </summary>
    public string SkillName {
        get { return (bodyReference != null) ? bodyReference.Instance.GetComponent<GuiBattleSkillInfomation>().SkillName : string.Empty; }
        set { if (bodyReference != null) { bodyReference.Instance.GetComponent<GuiBattleSkillInfomation>().SkillName = value; } }
    }

    /// <summary>
    /// メインテキスト
    /// </summary>
    public string MainText {
        get { return (bodyReference != null) ? bodyReference.Instance.GetComponent<GuiBattleSkillInfomation>().MainText : string.Empty; }
        set { if (bodyReference != null) { bodyReference.Instance.GetComponent<GuiBattleSkillInfomation>().MainText = value; } }
    }

    /// <summary>
    /// サブテキスト
    /// </summary>
    public string SubText {
        get { return (bodyReference != null) ? bodyReference.Instance.GetComponent<GuiBattleSkillInfomation>().SubText : string.Empty; }
        set { if (bodyReference != null) { bodyReference.Instance.GetComponent<GuiBattleSkillInfomation>().SubText = value; } }
    }
}
