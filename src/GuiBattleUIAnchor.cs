/*
 * Places the object's x at the left edge, centre or right edge of a screen width scaled to a fixed
 * height, plus an offset, and recalculates only when that width changes.
 */
using UnityEngine;

public class GuiBattleUIAnchor : MonoBehaviour
{
    public enum Anchor { Left = -1, Center = 0, Right = 1 }
    public Anchor anchor;
    public Vector2 offset;

    private float lastHalfWidth;


    void Awake()
    {
        lastHalfWidth = -1f;
    }


    void LateUpdate()
    {
        float halfWidth = Screen.width * Ixrelin.Gui.Util.GetFullHDSize().y / Screen.height * 0.5f;

        if (lastHalfWidth != halfWidth)
        {
            lastHalfWidth = halfWidth;
            CalculatePosition();
        }
    }


    public void CalculatePosition()
    {
        // The enum values -1, 0 and 1 pick the left edge, centre or right edge.
        transform.localPosition = new Vector3(lastHalfWidth * (int)anchor + offset.x, transform.localPosition.y, transform.localPosition.z);
    }
}
