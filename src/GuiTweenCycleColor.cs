/*
 * Tweens a widget through a list of fixed colours, moving to the next entry each time the tween
 * loop restarts. Alpha is either kept from the widget or driven by the tween factor.
 */
using UnityEngine;
using Ixrelin.Gui;

[AddComponentMenu ("NGUI/Tween/GuiCycleColor")]
public class GuiTweenCycleColor : UITweener {
    public Color[] cycleColor;
    public bool syncAlpha = false;
    private int _cycleColorIndex = 0;

    bool mCached = false;
	UIWidget mWidget;

    void Cache()
	{
		mCached = true;
		mWidget = GetComponent<UIWidget>();
	}
    
    /// <summary>
    /// Advances cyclically: with three colours the index goes 0, 1, 2, 0. An empty list pins the
    /// index at 0.
    /// </summary>
    override protected void OnChangeLoop()
    {
        if (cycleColor.Length <= 0) 
        {
            _cycleColorIndex = 0;
            return;
        }
        _cycleColorIndex++;
        _cycleColorIndex %= cycleColor.Length;
    }

    /// <summary>
    /// Tween's current value.
    /// </summary>
    override protected void OnUpdate(float factor, bool isFinished)
    {
        if (cycleColor.Length <= 0) 
        {
            return;
        }
        // The UIWidget on the same object is looked up once, on the first update, and reused
        // afterwards.
        if (!mCached) Cache();
        
        Color color = cycleColor[_cycleColorIndex];
        if (!syncAlpha)
        {
            // Without syncAlpha the widget's existing alpha is kept. With it, alpha follows the
            // factor, so the colour fades in over each cycle.
            color.a = mWidget.color.a;
        }
        else 
        {
            color.a = factor;
        }
        mWidget.color = color;
    }
}
