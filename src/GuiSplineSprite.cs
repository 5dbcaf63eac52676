/*
 * Builds a textured ribbon along a list of control points. OnFill works out the vertex colour and
 * the sprite's V range in the atlas, storing the range in UISprite's static bounds, then passes
 * the points and settings to GetCurve. GetCurve trims the polyline to the arc-length window
 * between startRatio and endRatio and offsets each point sideways by half the line width. It emits
 * one four-vertex quad per segment, with U running along the arc length. Divide mode also splits
 * each interior corner into three points, using the line helpers so that offset edges of
 * neighbouring quads meet at one intersection point.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiSplineSprite : UISprite
{
    /// <summary>
    /// Middle gives each point one offset, taken from the average of its neighbouring segment
    /// directions. Divide gives each segment its own perpendicular offset and adds corner points
    /// between segments.
    /// </summary>
    public enum PositionBlendType
    {
        Middle,
        Divide
    }

    public PositionBlendType positionBlendType;
    public bool m_bIsReverseU;
    /// <summary>
    /// Added to every U; a negative value has 1 added once, so -0.25 becomes 0.75 but -1.5 becomes
    /// -0.5.
    /// </summary>
    public float m_fOffsetU;
    /// <summary>
    /// m_vMin and m_vMax are overwritten on each OnFill with the trimmed points' bounds, or with
    /// zero and one when there are fewer than two control points.
    /// </summary>
    private Vector3 m_vMin;
    private Vector3 m_vMax;
    [Range(1, 10000)]
    public float m_LineWidth = 100.0f;
    [Range(50, 10000)]
    public float m_LengthPerU = 100.0f;
    public List<Vector3> m_ControlPointList = new List<Vector3>();
    /// <summary>
    /// Fractions of the total polyline length that bound the drawn part; GetCurve swaps them if
    /// startRatio is larger.
    /// </summary>
    public float startRatio = 0.25f;
    public float endRatio = 0.75f;

    #region SplineFunction

    public static Vector2 GetLerpLength(Vector2 from, Vector2 to, float length)
    {
        // The point lies length units from 'from' toward 'to'. When from and to are equal there is
        // no direction, so 'from' is returned.
        float dist = (to - from).magnitude;
        if (dist == 0f)
        {
            return from;
        }
        // Unity's Vector2.Lerp clamps t, so the point never passes 'to': from (0,0) to (10,0)
        // gives (4,0) for length 4 and (10,0) for length 15. The Vector2 parameters drop z.
        return Vector2.Lerp(from, to, length / dist);
    }

    /// <summary>  
    /// 线段求交点坐标  
    /// </summary>  
    /// <param name="ps1">线段1的起始坐标</param>  
    /// <param name="pe1">线段1的结束坐标</param>  
    /// <param name="ps2">线段2的起始坐标</param>  
    /// <param name="pe2">线段2的结束坐标</param>  
    /// <returns>返回坐标点</returns>  
    public static Vector2 LineIntersectionPoint(Vector2 ps1, Vector2 pe1, Vector2 ps2, Vector2 pe2)
    {
        // Get A,B,C of first line - points : ps1 to pe1
        float A1 = pe1.y - ps1.y;
        float B1 = ps1.x - pe1.x;
        // Each line is written as A*x + B*y = C and solved with Cramer's rule as infinite lines,
        // not segments. For example, (0,0)-(2,2) and (0,2)-(2,0) give delta -8 and the point
        // (1,1).
        float C1 = A1 * ps1.x + B1 * ps1.y;

        // Get A,B,C of second line - points : ps2 to pe2  
        float A2 = pe2.y - ps2.y;
        float B2 = ps2.x - pe2.x;
        float C2 = A2 * ps2.x + B2 * ps2.y;

        // Get delta and check if the lines are parallel  
        float delta = A1 * B2 - A2 * B1;
        // Near-parallel lines have no usable intersection, so the end of the first line is
        // returned instead.
        if (Mathf.Abs(delta) < 0.001f)
        {
            return pe1;
        }

        // now return the Vector2 intersection point  
        return new Vector2(
            (B2 * C1 - B1 * C2) / delta,
            (A1 * C2 - A2 * C1) / delta
      );
    }

    /// <summary>
    /// 判断点相对 线的方向 叉积算法
    /// p在（ls -> le）的方向
    /// </summary>    
    public static int GetLinePointSide(Vector2 p, Vector2 ls, Vector2 le)
    {
        Vector3 pv = p;
        Vector3 lsv = ls;
        Vector3 lev = le;

        // This is twice the signed area of the triangle (p, ls, le). With y up, a positive value
        // means p lies to the left of the direction ls to le.
        float ret = pv.x * (lsv.y - lev.y) + lsv.x * (lev.y - pv.y) + lev.x * (pv.y - lsv.y);
        if (ret > 0)
        {
            return 1;
        }
        else if (ret < 0)
        {
            return -1;
        }
        return 0;
    }

    #endregion

    #region GetCurvePoint

    public static void GetCurve(
        BetterList<Vector3> verts,
        BetterList<Vector2> uvs,
        BetterList<Color32> cols,
        Vector3[] vPosArray,
        float startRatio,
        float endRatio,
        out Vector3 m_vMax,
        out Vector3 m_vMin,
        out int mWidth,
        out int mHeight,
        Color col,
        float m_LineWidth,
        float m_fOffsetU,
        PositionBlendType positionBlendType,
        float m_LengthPerU,
        bool m_bIsReverseU
    )
    {
        mWidth = 1;
        mHeight = 1;
        m_vMin = Vector3.zero;
        m_vMax = Vector3.one;
        // With fewer than two points, one transparent quad with all four vertices at zero is still
        // emitted.
        if (vPosArray.Length < 2)
        {
            Color32 gray = new Color(0, 0, 0, 0);
            for (int i = 0; i < 4; ++i)
            {
                verts.Add(Vector3.zero);
                uvs.Add(Vector2.zero);
                cols.Add(gray);
            }
            return;
        }

        float startOffset = 0f;

        // 总长度处理
        float start = startRatio;
        float end = endRatio;
        if (start > end)
        {
            float temp = start;
            start = end;
            end = temp;
        }

        float arrayTotalLength = 0;
        float[] lenArray = new float[vPosArray.Length];
        for (int i = 0; i < vPosArray.Length - 1; i++)
        {
            lenArray[i] = (vPosArray[i + 1] - vPosArray[i]).magnitude;
            arrayTotalLength += lenArray[i];
        }
        // The zero length for the last point lets the trimming loop visit that point without
        // reading past the array.
        lenArray[vPosArray.Length - 1] = 0;

        float[] delta = { arrayTotalLength * start, arrayTotalLength * end };

        // With points (0,0),(100,0),(100,100) and ratios 0.25/0.75, the window is 50..150, and the
        // kept points are (50,0), (100,0) and (100,50).
        List<Vector3> posList = new List<Vector3>();
        float combine = 0f;
        for (int i = 0; i < vPosArray.Length; i++)
        {
            float len = lenArray[i];
            if (combine + len > delta[0])
            {
                if (combine <= delta[0])
                {
                    float ratio = (delta[0] - combine) / len;
                    Vector3 p = Vector3.Lerp(vPosArray[i], vPosArray[i + 1], ratio);
                    posList.Add(p);
                    // Arc length from the original first point to the trimmed start, so that U
                    // continues from where the full curve would be.
                    startOffset = combine + (p - vPosArray[i]).magnitude;
                }
                else
                {
                    // A point inside the window is kept as is.
                    posList.Add(vPosArray[i]);
                }

                if (combine <= delta[1] && combine + len > delta[1])
                {
                    float ratio = (delta[1] - combine) / len;
                    Vector3 p = Vector3.Lerp(vPosArray[i], vPosArray[i + 1], ratio);
                    posList.Add(p);
                    // The end point is interpolated inside the segment that crosses delta[1], and
                    // nothing after it is kept.
                    break;
                }
            }

            combine += len;
        }

        vPosArray = posList.ToArray();

        // If the window keeps fewer than two points, the method returns without adding vertices,
        // and the outputs keep their defaults.
        if (vPosArray.Length <= 1)
        {
            return;
        }
      
        // These starting bounds assume the coordinates lie within ±100000.
        Vector3 posMin = new Vector3(100000, 100000, 100000);
        Vector3 posMax = new Vector3(-100000, -100000, -100000);
        foreach (Vector3 p in vPosArray)
        {
            posMin = Vector3.Min(p, posMin);
            posMax = Vector3.Max(p, posMax);
        }
        m_vMax = posMax;
        m_vMin = posMin;

        Vector3 size = m_vMax - m_vMin;
        mWidth = Mathf.RoundToInt(size.x);
        mHeight = Mathf.RoundToInt(size.y);

        float halfWidth = m_LineWidth * 0.5f;
        float curTime = 0f;
        float deltaTime = m_fOffsetU;
        float totalLength = 0f;

        if (deltaTime < 0f)
        {
            deltaTime += 1;
        }

        Vector3[] vDirArray = new Vector3[vPosArray.Length];
        float[] lenArray2 = new float[vPosArray.Length];

        // orientation vector
        for (int i = 0; i < vPosArray.Length - 1; ++i)
        {
            vDirArray[i] = vPosArray[i + 1] - vPosArray[i];
        }

        // The last point has no outgoing segment, so it reuses the previous direction; this also
        // needs at least two points.
        vDirArray[vPosArray.Length - 1] = vDirArray[vPosArray.Length - 2];
        for (int i = 0; i < vPosArray.Length - 1; ++i)
        {
            lenArray2[i] = vDirArray[i].magnitude;
        }
        lenArray2[vPosArray.Length - 1] = 0;

        Vector3 v = new Vector3(0.5f, 0.5f, 0.5f);
        Vector3[] v2Array = new Vector3[vPosArray.Length];
        // Each interior point takes half the sum of its incoming and outgoing directions. The
        // endpoints below keep their own segment direction.
        for (int i = 0; i < vPosArray.Length - 2; ++i)
        {
            Vector3 vectVo = vDirArray[i] + vDirArray[i + 1];
            vectVo.Scale(v);
            v2Array[i + 1] = vectVo;
        }

        v2Array[0] = vDirArray[0];
        v2Array[vPosArray.Length - 1] = vDirArray[vPosArray.Length - 1];

        // A 90° turn about z maps a direction in the XY plane to its perpendicular, which becomes
        // the sideways offset.
        Quaternion rotation = Quaternion.Euler(0f, 0f, 90f);

        // Each point has two slots: index 2i is the offset on the incoming side and 2i+1 the
        // offset on the outgoing side.
        Vector3[] negOffsetArray = new Vector3[vPosArray.Length * 2];
        negOffsetArray[0] = rotation * vDirArray[0].normalized * halfWidth;
        negOffsetArray[vPosArray.Length * 2 - 1] = rotation * vDirArray[vPosArray.Length - 1].normalized * halfWidth;

        for (int i = 0; i < vPosArray.Length; ++i)
        {
            //Middle 累计方向算法 会拉大至本来两倍 效果比较机械死板
            //Divide 区分方向算法 会分离每一段 并均匀化距离 效果比较柔韧
            Vector3 v2 = (positionBlendType == PositionBlendType.Divide) ? vDirArray[i] : v2Array[i];
            v2 = rotation * v2.normalized * halfWidth;
            if (positionBlendType == PositionBlendType.Middle)
            {
                negOffsetArray[i * 2] = v2;
                negOffsetArray[i * 2 + 1] = v2;
            }
            else
            {
                // In Divide mode, segment i writes its perpendicular both to its start point's
                // outgoing slot and to the next point's incoming slot.
                negOffsetArray[i * 2 + 1] = v2;
                if (i < vPosArray.Length - 1)
                {
                    negOffsetArray[(i + 1) * 2] = v2;
                }
            }
        }

        if (positionBlendType == PositionBlendType.Divide)
        {
            int tail = 0;
            // The first and last points stay single, and each interior point becomes three, so n
            // points become 3(n-2)+2, with two offset slots each.
            Vector3[] addedPosArray = new Vector3[(vPosArray.Length - 2) * 3 + 2];
            int offsetTail = 0;
            Vector3[] addedOffsetArray = new Vector3[((vPosArray.Length - 2) * 3 + 2) * 2];
            for (int i = 0; i < vPosArray.Length - 1; ++i)
            {
                if (i > 0)
                {
                    float tempLength = 1f;
                    // The ±1 side on which the next point lies relative to the previous segment.
                    // It flips both offset lines to the same side of the turn.
                    tempLength = GetLinePointSide(vPosArray[i] + vDirArray[i], vPosArray[i - 1], vPosArray[i - 1] + vDirArray[i - 1]) > 0 ? 1 : -1;

                    Vector3 preP1 = vPosArray[i - 1] + negOffsetArray[i * 2] * tempLength;
                    Vector3 preP2 = preP1 + vDirArray[i - 1];
                    Vector3 curP1 = vPosArray[i] + negOffsetArray[i * 2 + 1] * tempLength;
                    Vector3 curP2 = curP1 + vDirArray[i];

                    // The two offset lines meet here. The distances from the end of the previous
                    // offset line and the start of the current one place the extra points.
                    Vector3 cross = LineIntersectionPoint(preP1, preP2, curP1, curP2);
                    float crossLen1 = 0;
                    float crossLen2 = 0;

                    crossLen1 = (preP2 - cross).magnitude;
                    crossLen2 = (curP1 - cross).magnitude;

                    // Steps back from the corner along the previous segment by crossLen1, clamped
                    // to that segment. The result has z = 0.
                    Vector3 pos = GetLerpLength(vPosArray[i - 1] + vDirArray[i - 1], vPosArray[i - 1], crossLen1);

                    addedPosArray[tail] = pos; tail++;
                    // Multiplying by the ±1 sign again undoes the flip used to build the lines.
                    // The final loop's +/- pairs then produce both edges, and this side lands on
                    // the intersection.
                    addedOffsetArray[offsetTail] = (cross - pos) * tempLength; offsetTail++;
                    addedOffsetArray[offsetTail] = (cross - pos) * tempLength; offsetTail++;

                    addedPosArray[tail] = vPosArray[i]; tail++;
                    addedOffsetArray[offsetTail] = (cross - vPosArray[i]) * tempLength; offsetTail++;
                    addedOffsetArray[offsetTail] = (cross - vPosArray[i]) * tempLength; offsetTail++;

                    // Steps forward from the corner along the current segment by crossLen2.
                    Vector3 pos2 = GetLerpLength(vPosArray[i], vPosArray[i] + vDirArray[i], crossLen2);
                    addedPosArray[tail] = pos2; tail++;
                    addedOffsetArray[offsetTail] = (cross - pos2) * tempLength; offsetTail++;
                    addedOffsetArray[offsetTail] = (cross - pos2) * tempLength; offsetTail++;
                }
                else
                {
                    addedPosArray[tail] = vPosArray[i];
                    tail++;

                    addedOffsetArray[offsetTail] = negOffsetArray[i * 2];
                    offsetTail++;
                    addedOffsetArray[offsetTail] = negOffsetArray[i * 2 + 1];
                    offsetTail++;
                }
            }

            addedPosArray[tail] = vPosArray[vPosArray.Length - 1];
            tail++;

            addedOffsetArray[offsetTail] = negOffsetArray[(vPosArray.Length - 1) * 2];
            offsetTail++;
            addedOffsetArray[offsetTail] = negOffsetArray[(vPosArray.Length - 1) * 2 + 1];
            offsetTail++;
            // Distances between the expanded points replace the segment lengths, so that U follows
            // the new points.
            float[] addedLengthArray = new float[addedPosArray.Length];
            for (int i = 0; i < addedPosArray.Length - 1; ++i)
            {
                addedLengthArray[i] = (addedPosArray[i] - addedPosArray[i + 1]).magnitude;
            }

            addedLengthArray[addedLengthArray.Length - 1] = 0;

            vPosArray = addedPosArray;
            negOffsetArray = addedOffsetArray;
            lenArray2 = addedLengthArray;
        }

        for (int i = 0; i < vPosArray.Length; i++)
        {
            Vector3 cur = vPosArray[i];
            float len2 = lenArray2[i];
            // U uses the arc length before this point. For example, with startOffset 50,
            // m_LengthPerU 100 and offset 0, the first point gets 50/800 = 0.0625.
            curTime = (totalLength + startOffset) / (m_LengthPerU * 8.0f) + deltaTime;
            totalLength += len2;
            float u = m_bIsReverseU ? -curTime : curTime;

            // Closes the previous segment's quad. Its vertex order (+,-) follows the (-,+) pair
            // emitted at the segment's start, so each segment forms a ring of four vertices.
            if (i > 0)
            {
                verts.Add(cur + negOffsetArray[i * 2]);
                verts.Add(cur - negOffsetArray[i * 2]);
                uvs.Add(new Vector2(u, s_OuterB));
                uvs.Add(new Vector2(u, s_OuterT));
                cols.Add(col, 2);

            }
            // Opens this point's outgoing quad. The last point has none, so n points produce
            // 4(n-1) vertices.
            if (i < vPosArray.Length - 1)
            {
                verts.Add(cur - negOffsetArray[i * 2 + 1]);
                verts.Add(cur + negOffsetArray[i * 2 + 1]);
                uvs.Add(new Vector2(u, s_OuterT));
                uvs.Add(new Vector2(u, s_OuterB));
                cols.Add(col, 2);
            }
        }
    }

    #endregion

    public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {

        Color c = color;
        c.a = finalAlpha;
        Color32 col = atlas.premultipliedAlpha ? NGUITools.ApplyPMA(c) : c;

        // The V bounds used by GetCurve come from these statics. Without a main texture they are
        // not updated here.
        Texture tex = material.mainTexture;
        if (tex != null)
        {
            if (mSprite == null) mSprite = atlas.GetSprite(spriteName);
            // If the sprite name is not in the atlas, nothing is filled.
            if (mSprite == null) return;

            float texelSizeX = 1.0f / tex.width;
            float texelSizeY = 1.0f / tex.height;

            UISprite.s_OuterL = mSprite.x * texelSizeX;
            UISprite.s_OuterT = 1.0f - (mSprite.y + mSprite.height) * texelSizeY;
            UISprite.s_OuterR = (mSprite.x + mSprite.width) * texelSizeX;
            UISprite.s_OuterB = 1.0f - mSprite.y * texelSizeY;
        }

        // Bounds and size are written straight into the sprite's own fields.
        GetCurve(verts, uvs, cols, m_ControlPointList.ToArray(), startRatio, endRatio, out m_vMax, out m_vMin, out mWidth, out mHeight, col, m_LineWidth, m_fOffsetU, positionBlendType, m_LengthPerU, m_bIsReverseU);
    }
}
