/*
 * Sweeps a widget's colour once around the hue circle over the tween's duration, using the fixed
 * saturation and value fields. The colour is written through a cached UIWidget lookup.
 */
using System;
using UnityEngine;
using Ixrelin.Gui;

[AddComponentMenu("NGUI/Tween/HsvColor")]
public class GuiTweenHsvColor : UITweener
{
    public float m_Hue = 0.0f;
    public float m_Saturate = 1.0f;
    public float m_Value = 1.0f;

    bool mCached = false;
	UIWidget mWidget;

    void Cache()
	{
		mCached = true;
		mWidget = GetComponent<UIWidget>();
	}

    /// <summary>
    /// Active tween's color value.
    /// </summary>

    [System.Obsolete("Use 'value' instead")]
    public Color color { get { return this.value; } set { this.value = value; } }

    /// <summary>
    /// Active tween's color value.
    /// </summary>

    public Color value
    {
        get
        {
            if (!mCached) Cache();
            // With no UIWidget on the object, reads give black and writes do nothing.
            return (mWidget != null) ? mWidget.color : Color.black;
        }
        set
        {
            if (!mCached) Cache();
            if (mWidget != null) mWidget.color = value;
        }
    }

    /// <summary>
    /// Tween's current value.
    /// </summary>
    override protected void OnUpdate(float factor, bool isFinished)
    {
        // Hue is recomputed from the factor on every update, so any m_Hue set in advance is
        // overwritten. For example, a factor of 0.5 gives hue 180.
        m_Hue = factor * 360;
        value = ColorHSV.FromHsv(m_Hue, m_Saturate, m_Value);
    }
}
