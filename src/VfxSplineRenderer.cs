using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A coloured spline through the control points, in the order they were added. It keeps the
/// points and colour the renderer draws from.
/// </summary>
public class VfxSplineRenderer : MonoBehaviour
{
    public Color m_Color = Color.white;

    private List<Vector3> m_ControlPointList = new List<Vector3>();

    public void AddControlPoint(Vector3 vPoint)
    {
        m_ControlPointList.Add(vPoint);
    }
}
