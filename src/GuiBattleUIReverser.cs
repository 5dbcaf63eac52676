/*
 * Mirrors the object horizontally each time the main-menu switch from the database API changes,
 * checking once per LateUpdate. It first re-anchors through the required GuiBattleUIAnchor. With
 * reverseRotation it turns the object 180 degrees about Y and gives listed children the same
 * rotation with their left and right pivots swapped. Without it, the object is moved so that its
 * widget bounds are mirrored around the parent's origin.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(GuiBattleUIAnchor))]
public class GuiBattleUIReverser : MonoBehaviour
{
    public bool reverseRotation;
    public List<GameObject> antiReverseObjectList = new List<GameObject>();

    private bool switched;

    private static Quaternion quatReverse = Quaternion.Euler(0f, 180f, 0f);


    void LateUpdate()
    {
        // switched starts false and only toggles, so each change of the switch is handled once.
        if (switched == Ixrelin.Db.Api.GetMainMenuSwitch())
        {
            return;
        }

        switched = !switched;
        // Resetting x from the anchor first keeps repeated toggles from stacking; when switching
        // back, this alone restores the position.
        GetComponent<GuiBattleUIAnchor>().CalculatePosition();

        if (reverseRotation)
        {
            if (switched)
            {
                UpdateAntiReverseObject(quatReverse);
                transform.localPosition = new Vector3(-transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
                transform.localRotation = quatReverse;
            }
            else
            {
                UpdateAntiReverseObject(Quaternion.identity);
                transform.localRotation = Quaternion.identity;
            }
        }
        else if (switched)
        {
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            // Inactive widgets are included, so hidden parts still count toward the mirrored
            // extent.
            UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
            for (int i = 0; i < widgets.Length; i++)
            {
                Bounds bounds = widgets[i].CalculateBounds(transform);
                if (minX > bounds.min.x)
                {
                    minX = bounds.min.x;
                }
                if (maxX < bounds.max.x)
                {
                    maxX = bounds.max.x;
                }
            }
            // Example: widgets spanning local x -50..150 give a shift of 100. An object at x 300
            // covers 250..450; it moves to -400 and now covers -450..-250, the mirror image.
            float shift = maxX + minX;
            transform.localPosition = new Vector3(-transform.localPosition.x - shift, transform.localPosition.y, transform.localPosition.z);
        }
    }


    private void UpdateAntiReverseObject(Quaternion rotation)
    {
        for (int i = 0; i < antiReverseObjectList.Count; i++)
        {
            GameObject obj = antiReverseObjectList[i];
            // Under a parent turned 180 degrees, a child also turned 180 ends up facing the
            // original way.
            obj.transform.localRotation = rotation;
            UIWidget widget = obj.GetComponent<UIWidget>();
            if (widget != null)
            {
                // Only left and right pivots are swapped; centre, top and bottom pivots fall to
                // default and stay as they are.
                switch (widget.pivot)
                {
                    case UIWidget.Pivot.Left:
                        widget.rawPivot = UIWidget.Pivot.Right;
                        break;
                    case UIWidget.Pivot.Right:
                        widget.rawPivot = UIWidget.Pivot.Left;
                        break;
                    case UIWidget.Pivot.BottomLeft:
                        widget.rawPivot = UIWidget.Pivot.BottomRight;
                        break;
                    case UIWidget.Pivot.BottomRight:
                        widget.rawPivot = UIWidget.Pivot.BottomLeft;
                        break;
                    case UIWidget.Pivot.TopLeft:
                        widget.rawPivot = UIWidget.Pivot.TopRight;
                        break;
                    case UIWidget.Pivot.TopRight:
                        widget.rawPivot = UIWidget.Pivot.TopLeft;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
