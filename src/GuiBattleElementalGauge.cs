/*
 * Draws a stacked fill gauge showing how three element values share their total. SetGaugeValues
 * looks up each displayed element's value, divides it by the sum, and stores the shares of the
 * first two elements in desiredElementRatio. Update then moves each of the first two sprites'
 * fillAmount toward its running total of those shares, at a speed limited by gaugeMoveSpeed. The
 * last sprite stays fully filled from Awake, so it shows the remaining share behind the others.
 * GaugeElements picks which element value each sprite reads and colours it, so it must be set
 * before values are pushed.
 */
using UnityEngine;
using Ixrelin.Battle;

/// <summary>
/// 属性ゲージUI.
/// </summary>
public class GuiBattleElementalGauge : MonoBehaviour
{
    /// <summary>
    /// Also sets the size of the sprite, element and value arrays; the ratio arrays hold one slot
    /// fewer because the last share is whatever the first two leave.
    /// </summary>
    public const int MAX_ELEMENT_COUNT = 3;
    public UISprite[] gaugeSprites = new UISprite[MAX_ELEMENT_COUNT];
    /// <summary>
    /// Indexed by the integer value of ElementAttributeType in the GaugeElements setter.
    /// </summary>
    public Color[] elementColors = new Color[7];
    private ElementAttributeType[] gaugeElements = new ElementAttributeType[MAX_ELEMENT_COUNT];

    public float gaugeMoveSpeed = 1f;
    /// <summary>
    /// Share of the total for each animated sprite, in 0 to 1, read every frame by Update as the
    /// target.
    /// </summary>
    private float[] desiredElementRatio = new float[MAX_ELEMENT_COUNT - 1];
    private bool[] dirtyElementRatio = new bool[MAX_ELEMENT_COUNT - 1];

    void Awake()
    {
        // Starts with even thirds, so until values arrive the sprites target fills of 1/3 and 2/3.
        for (int i = 0; i < desiredElementRatio.Length; ++i)
        {
            desiredElementRatio[i] = 1f / 3f;
        }

        // The last sprite is never touched by Update, so it is filled once here and acts as the
        // remainder band.
        gaugeSprites[gaugeSprites.Length - 1].fillAmount = 1f;
    }

    void Update()
    {
        float beginAmount = 0f;
        // Each sprite's fill is cumulative: with shares 0.5 and 0.25 (values 2, 1, 1), sprite 0
        // ends at 0.5 and sprite 1 at 0.75, and the full last sprite shows the final 0.25.
        for (int i = 0; i < desiredElementRatio.Length; ++i)
        {
            float endAmount = Mathf.Min(beginAmount + desiredElementRatio[i], 1f);
            // Within 0.001 of the target counts as arrived, so a sprite stops moving instead of
            // jittering around it.
            if (Mathf.Abs(gaugeSprites[i].fillAmount - endAmount) > 0.001f)
            {
                float desiredAmount;
                if (gaugeSprites[i].fillAmount < endAmount)
                {
                    // Moves at most deltaTime × gaugeMoveSpeed per frame; at speed 1 and 0.016 s
                    // per frame that is 0.016 of fill, then clamped so it never overshoots the
                    // target.
                    desiredAmount = gaugeSprites[i].fillAmount + Ixrelin.App.Api.GetDeltaTime() * gaugeMoveSpeed;
                    if (desiredAmount >= endAmount)
                    {
                        desiredAmount = endAmount;
                        dirtyElementRatio[i] = false;
                    }
                }
                else
                {
                    desiredAmount = gaugeSprites[i].fillAmount - Ixrelin.App.Api.GetDeltaTime() * gaugeMoveSpeed;
                    if (desiredAmount <= endAmount)
                    {
                        desiredAmount = endAmount;
                        dirtyElementRatio[i] = false;
                    }
                }
                gaugeSprites[i].fillAmount = desiredAmount;
            }

            beginAmount = endAmount;
        }
    }

    /// <summary>
    /// A static scratch buffer, so it is one array for every instance of the gauge rather than one
    /// per object.
    /// </summary>
    private static int[] workElementValues = new int[MAX_ELEMENT_COUNT];

    public ElementAttributeType[] GaugeElements
    {
        get { return gaugeElements; }
        // value needs at least as many entries as gaugeSprites; each entry's integer value indexes
        // elementColors, and a missing sprite still gets its element stored.
        set
        {
            for (int i = 0; i < gaugeSprites.Length; ++i)
            {
                if (gaugeSprites[i] != null)
                {
                    gaugeSprites[i].color = elementColors[(int)value[i]];
                }
                gaugeElements[i] = value[i];
            }
        }
    }

    /// <summary>
    /// elementValues is indexed by element enum value, so it must be long enough for every element
    /// in GaugeElements.
    /// </summary>
    public void SetGaugeValues(int[] elementValues, bool immediate)
    {
        int totalValue = 0;
        for (int i = 0; i < workElementValues.Length; ++i)
        {
            workElementValues[i] = elementValues[(int)gaugeElements[i]];
            totalValue += workElementValues[i];
        }
        // An all-zero total leaves the previous shares in place, which also avoids dividing by
        // zero.
        if (totalValue == 0)
        {
            return;
        }
        if (immediate)
        {
            float beginAmount = 0f;
            for (int i = 0; i < desiredElementRatio.Length; ++i)
            {
                // Sets the target and the fill together, so there is no animation for this call.
                desiredElementRatio[i] = (float)workElementValues[i] / (float)totalValue;
                float endAmount = Mathf.Min(beginAmount + desiredElementRatio[i], 1f);
                gaugeSprites[i].fillAmount = endAmount;
                beginAmount += endAmount;
            }
        }
        else
        {
            // Only the targets change here; Update animates the sprites toward them over the next
            // frames.
            for (int i = 0; i < desiredElementRatio.Length; ++i)
            {
                float newRatio = (float)workElementValues[i] / (float)totalValue;
                if (newRatio != desiredElementRatio[i])
                {
                    desiredElementRatio[i] = newRatio;
                    dirtyElementRatio[i] = true;
                }
            }
        }
    }
}
