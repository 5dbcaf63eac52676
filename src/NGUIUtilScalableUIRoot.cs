/*
 * Keeps an NGUI UIRoot's manual height matched to the screen so the design width fits: each frame,
 * edit mode included, it raises the height when the screen is taller than the design aspect.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NGUIUtilScalableUIRoot : MonoBehaviour {
    UIRoot mRoot;
    bool mRootEnabled;

    public float ratio {
        get {
            // Screen pixels per UI unit after Setup, e.g. 2436 / 2338 ≈ 1.04; 1 when there is no
            // UIRoot.
            return mRootEnabled ? 
                (float)Screen.height / (float)(mRoot.manualHeight) 
                : 1.0f;
        }
    }

    public int manualWidth = 1080;
    public int manualHeight = 1920;
	
	void Awake () {
        // The design size comes from GetFullHDSize, overriding the inspector values.
        Vector2 vec2 = Ixrelin.Gui.Util.GetFullHDSize();
        manualWidth = (int)vec2.x;
        manualHeight = (int)vec2.y;
        mRoot = GetComponent<UIRoot>();
        mRootEnabled = (mRoot != null);

        Setup();
	}

    void Update()
    {
        Setup();
    }

    void Setup() {
        if (mRootEnabled == false) { return; }
        if (manualWidth <= 0 || manualHeight <= 0) { return; }

        int height = manualHeight;
        // Compares aspects with one division: e.g. design 1080x1920 on 1125x2436 gives 2630880 /
        // 2160000 = 1.218, so height becomes (int)(1920 × 1.218) = 2338; wider screens keep 1920.
        float manualRatio = (float)(Screen.height * manualWidth) / (Screen.width * manualHeight);
        if (manualRatio > 1.0f) {
            height = (int)(height * manualRatio);
        }

        mRoot.manualHeight = height;
        UIRoot.SetGlobalManualHeight(height);
    }
}
