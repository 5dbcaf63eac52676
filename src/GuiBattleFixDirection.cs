/*
 * Mirrors this object horizontally while the main menu switch is on and restores it when the
 * switch is off. isLeftMode holds the last state applied, and Update acts only on the frame the
 * switch changes. The defaults are captured in Awake so they can be restored.
 */
using UnityEngine;

public class GuiBattleFixDirection : MonoBehaviour
{
    private Vector3 defaultPosition;
    private Quaternion defaultRotation;
    private bool isLeftMode;

    void Awake()
    {
        defaultPosition = this.transform.localPosition;
        defaultRotation = this.transform.localRotation;
    }

    void Update()
    {
        // No work is done while the applied mode already matches the switch.
        if (isLeftMode == Ixrelin.Db.Api.GetMainMenuSwitch())
        {
            return;
        }
        isLeftMode = !isLeftMode;
        if (!isLeftMode)
        {
            this.transform.localPosition = defaultPosition;
            this.transform.localRotation = defaultRotation;
        }
        else
        {
            // 左メニューモード.
            var guiAllWidgets = this.gameObject.GetComponentsInChildren<UIWidget>(true);
            if(0 < guiAllWidgets.Length)
            {
                var positionXMin = float.MaxValue;
                var positionXMax = float.MinValue;
                for (var gidx = 0; gidx < guiAllWidgets.Length; ++gidx)
                {
                    // Bounds are taken in this transform's space, including inactive children, to
                    // find the content's horizontal extent.
                    var bound = guiAllWidgets[gidx].CalculateBounds(this.transform);
                    if (positionXMin > bound.min.x)
                    {
                        positionXMin = bound.min.x;
                    }
                    if (positionXMax < bound.max.x)
                    {
                        positionXMax = bound.max.x;
                    }
                }
                // The 180° Y turn mirrors x, and shifting by the right edge moves the content back
                // to the positive side: with unit scale, widgets spanning 0 to 200 still span 0 to
                // 200, mirrored.
                this.transform.localPosition = new Vector3(positionXMax, 0.0f, 0.0f) + defaultPosition;
                this.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f) * defaultRotation;
            }
        }
    }
}
