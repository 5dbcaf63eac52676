/*
 * A rectangular touch area whose collider follows its widget's size. It raises onPresse on press
 * and onRelease on release unless UIEnabled is false. Center converts between its world position
 * and pixel coordinates.
 */
using UnityEngine;
using Ixrelin.Gui;

[RequireComponent(typeof(UIWidget))]
[RequireComponent(typeof(BoxCollider))]
public class GuiBattleTouchArea : MonoBehaviour {
    public delegate void TouchAreaEventHandler(GuiBattleTouchArea touch);
    public event TouchAreaEventHandler onPresse;
    public event TouchAreaEventHandler onRelease;

    private UIWidget widget;
    private bool uiEnabled = true;

    void Awake() {
        widget = GetComponent<UIWidget>();
        // Keeps the BoxCollider sized to the widget, so changing Width or Height also changes the
        // touchable region.
        widget.autoResizeBoxCollider = true;
    }

    /// <summary>
    /// 中心の座標
    /// </summary>
    public Vector2 Center {
        get {
			// World units are scaled by half the screen height: with a height of 1080, a world x
			// of 0.5 gives a Center x of 270. The setter divides back and resets z to 0.
			float screenSizeY = Util.GetScreenSize().y / 2.0f;
			return new Vector2(transform.position.x * screenSizeY, transform.position.y * screenSizeY);
        }
        set {
			float screenSizeY = Util.GetScreenSize().y / 2.0f;
			transform.position = new Vector3(value.x / screenSizeY, value.y / screenSizeY, 0.0f);
        }
    }

    /// <summary>
    /// 横サイズ
    /// </summary>
    public int Width {
        get { return widget.width; }
        set { widget.width = value; }
    }

    /// <summary>
    /// 縦サイズ
    /// </summary>
    public int Height {
        get { return widget.height; }
        set { widget.height = value; }
    }

    /// <summary>
    /// 深度
    /// </summary>
	public int Depth {
		get { return widget.depth; }
		set { widget.depth = value; }
	}

    private void OnPress(bool isPressed) {
        // Releases are suppressed too, so disabling the area between a press and its release
        // leaves onRelease unfired for that touch.
        if (!UIEnabled) { return; }
        if (isPressed) {
            if (onPresse != null) { onPresse(this); }
        } else {
            if (onRelease != null) { onRelease(this); }
        }
    }

    /// <summary>
    /// UIコントロールを活性状態にする
    /// </summary>
    public bool UIEnabled {
        get { return uiEnabled; }
        set { uiEnabled = value;}
    }
}
