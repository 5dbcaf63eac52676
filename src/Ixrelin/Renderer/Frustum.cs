/*
 * Holds the eight corner points of a view volume. They are built either from a projection matrix
 * plus near and far distances, or by unprojecting the normalized-device cube through an inverse
 * matrix. The corners can then be moved by a matrix, bounded as an axis-aligned box or measured by
 * their longest span, and drawn as debug lines. Two static helpers build a look-at view matrix and
 * an orthographic projection matrix.
 */
using UnityEngine;

namespace Ixrelin.Renderer {
  /// <summary>
  /// Being a struct, a Frustum is copied on assignment and when passed by value, so calling
  /// Transform on a copy leaves the original's corners unchanged.
  /// </summary>
  public struct Frustum {
    /// <summary>
    /// Corners 0 to 3 lie on the near plane and 4 to 7 on the far plane, each ring ordered
    /// top-left, bottom-left, bottom-right, top-right. Corner i and corner i+4 therefore form a
    /// side edge, and Draw relies on this order.
    /// </summary>
    private Vector3 positionContainer0;
    private Vector3 positionContainer1;
    private Vector3 positionContainer2;
    private Vector3 positionContainer3;
    private Vector3 positionContainer4;
    private Vector3 positionContainer5;
    private Vector3 positionContainer6;
    private Vector3 positionContainer7;

    /// <summary>
    /// Recovers field of view and aspect from the diagonal scale terms of a perspective projection
    /// and places the corners in view space along negative z. Since tan(90° − atan(my)) equals
    /// 1/my, the half height at distance d is d/my and the half width is d/mx. For example, my = 1,
    /// mx = 0.5625 and near 0.5 give near corners at (±0.889, ±0.5, −0.5).
    /// </summary>
    public Frustum(Matrix4x4 projectionMatrix, float nearDistance, float farDistance) {
      float mx = projectionMatrix[0, 0];
      float my = projectionMatrix[1, 1];

      float fov = 2.0f * ((90.0f * Mathf.Deg2Rad) - Mathf.Atan(my));
      float aspect = my / mx;

      float tanHalfFov = Mathf.Tan(fov / 2);
      float nearHeight = tanHalfFov * nearDistance;
      float farHeight = tanHalfFov * farDistance;

      positionContainer0 = new Vector3(-nearHeight * aspect, nearHeight, -nearDistance);
      positionContainer1 = new Vector3(-nearHeight * aspect, -nearHeight, -nearDistance);
      positionContainer2 = new Vector3(+nearHeight * aspect, -nearHeight, -nearDistance);
      positionContainer3 = new Vector3(+nearHeight * aspect, nearHeight, -nearDistance);

      positionContainer4 = new Vector3(-farHeight * aspect, farHeight, -farDistance);
      positionContainer5 = new Vector3(-farHeight * aspect, -farHeight, -farDistance);
      positionContainer6 = new Vector3(+farHeight * aspect, -farHeight, -farDistance);
      positionContainer7 = new Vector3(+farHeight * aspect, farHeight, -farDistance);
    }

    /// <summary>
    /// Unprojects the clip cube's corners, z = −1 for near and z = +1 for far, through the inverse
    /// of the given matrix. The corners therefore come out in whatever space the matrix maps from,
    /// such as world space for a projection-times-view matrix.
    /// </summary>
    public Frustum(Matrix4x4 worldProjectionMatrix) {
      Matrix4x4 invMatrix = worldProjectionMatrix.inverse;
      Vector4 v0 = invMatrix * new Vector4(-1.0f, +1.0f, -1.0f, +1.0f);
      Vector4 v1 = invMatrix * new Vector4(-1.0f, -1.0f, -1.0f, +1.0f);
      Vector4 v2 = invMatrix * new Vector4(+1.0f, -1.0f, -1.0f, +1.0f);
      Vector4 v3 = invMatrix * new Vector4(+1.0f, +1.0f, -1.0f, +1.0f);
      Vector4 v4 = invMatrix * new Vector4(-1.0f, +1.0f, +1.0f, +1.0f);
      Vector4 v5 = invMatrix * new Vector4(-1.0f, -1.0f, +1.0f, +1.0f);
      Vector4 v6 = invMatrix * new Vector4(+1.0f, -1.0f, +1.0f, +1.0f);
      Vector4 v7 = invMatrix * new Vector4(+1.0f, +1.0f, +1.0f, +1.0f);

      // Dividing by w undoes the perspective; a w of zero gives infinite or NaN components rather
      // than an exception.
      positionContainer0 = new Vector3(v0.x / v0.w, v0.y / v0.w, v0.z / v0.w);
      positionContainer1 = new Vector3(v1.x / v1.w, v1.y / v1.w, v1.z / v1.w);
      positionContainer2 = new Vector3(v2.x / v2.w, v2.y / v2.w, v2.z / v2.w);
      positionContainer3 = new Vector3(v3.x / v3.w, v3.y / v3.w, v3.z / v3.w);

      positionContainer4 = new Vector3(v4.x / v4.w, v4.y / v4.w, v4.z / v4.w);
      positionContainer5 = new Vector3(v5.x / v5.w, v5.y / v5.w, v5.z / v5.w);
      positionContainer6 = new Vector3(v6.x / v6.w, v6.y / v6.w, v6.z / v6.w);
      positionContainer7 = new Vector3(v7.x / v7.w, v7.y / v7.w, v7.z / v7.w);
    }

    /// <summary>
    /// Moves all corners in place. MultiplyPoint includes the projective divide, so a projection
    /// matrix can be applied as well as rigid transforms.
    /// </summary>
    public void Transform(Matrix4x4 matrix) {
      positionContainer0 = matrix.MultiplyPoint(positionContainer0);
      positionContainer1 = matrix.MultiplyPoint(positionContainer1);
      positionContainer2 = matrix.MultiplyPoint(positionContainer2);
      positionContainer3 = matrix.MultiplyPoint(positionContainer3);
      positionContainer4 = matrix.MultiplyPoint(positionContainer4);
      positionContainer5 = matrix.MultiplyPoint(positionContainer5);
      positionContainer6 = matrix.MultiplyPoint(positionContainer6);
      positionContainer7 = matrix.MultiplyPoint(positionContainer7);
    }

    /// <summary>
    /// Returns the center of the axis-aligned bounding box, not the mean of the corners. For a near
    /// face spanning x ±1 and a far face spanning x ±4, the center x is 0 and the center z is
    /// halfway between the plane depths.
    /// </summary>
    public Vector3 GetCenter() {
      return (GetMaximum() + GetMinimum()) * 0.5f;
    }

    /// <summary>
    /// Takes the component-wise maximum over all eight corners, so x, y and z may come from
    /// different corners.
    /// </summary>
    public Vector3 GetMaximum() {
      Vector3 result = positionContainer0;

      result = Vector3.Max(result, positionContainer1);
      result = Vector3.Max(result, positionContainer2);
      result = Vector3.Max(result, positionContainer3);
      result = Vector3.Max(result, positionContainer4);
      result = Vector3.Max(result, positionContainer5);
      result = Vector3.Max(result, positionContainer6);
      result = Vector3.Max(result, positionContainer7);

      return result;
    }

    /// <summary>
    /// Mirrors GetMaximum with component-wise minima; together they bound the corners in their
    /// current space, so a rotated frustum gets a larger box.
    /// </summary>
    public Vector3 GetMinimum() {
      Vector3 result = positionContainer0;

      result = Vector3.Min(result, positionContainer1);
      result = Vector3.Min(result, positionContainer2);
      result = Vector3.Min(result, positionContainer3);
      result = Vector3.Min(result, positionContainer4);
      result = Vector3.Min(result, positionContainer5);
      result = Vector3.Min(result, positionContainer6);
      result = Vector3.Min(result, positionContainer7);

      return result;
    }

    /// <summary>
    /// Longest distance between any two corners, found by checking all 28 pairs; starting at zero
    /// keeps the result non-negative. Take near corners at x, y = ±1, z = −1 and far corners at ±4,
    /// z = −4. The far diagonal, about 11.31, then beats the near-to-far diagonal, about 7.68.
    /// </summary>
    public float GetMagnitude() {
      float result = 0.0f;

      result = Mathf.Max(result, (positionContainer0 - positionContainer1).magnitude);
      result = Mathf.Max(result, (positionContainer0 - positionContainer2).magnitude);
      result = Mathf.Max(result, (positionContainer0 - positionContainer3).magnitude);
      result = Mathf.Max(result, (positionContainer0 - positionContainer4).magnitude);
      result = Mathf.Max(result, (positionContainer0 - positionContainer5).magnitude);
      result = Mathf.Max(result, (positionContainer0 - positionContainer6).magnitude);
      result = Mathf.Max(result, (positionContainer0 - positionContainer7).magnitude);

      result = Mathf.Max(result, (positionContainer1 - positionContainer2).magnitude);
      result = Mathf.Max(result, (positionContainer1 - positionContainer3).magnitude);
      result = Mathf.Max(result, (positionContainer1 - positionContainer4).magnitude);
      result = Mathf.Max(result, (positionContainer1 - positionContainer5).magnitude);
      result = Mathf.Max(result, (positionContainer1 - positionContainer6).magnitude);
      result = Mathf.Max(result, (positionContainer1 - positionContainer7).magnitude);

      result = Mathf.Max(result, (positionContainer2 - positionContainer3).magnitude);
      result = Mathf.Max(result, (positionContainer2 - positionContainer4).magnitude);
      result = Mathf.Max(result, (positionContainer2 - positionContainer5).magnitude);
      result = Mathf.Max(result, (positionContainer2 - positionContainer6).magnitude);
      result = Mathf.Max(result, (positionContainer2 - positionContainer7).magnitude);

      result = Mathf.Max(result, (positionContainer3 - positionContainer4).magnitude);
      result = Mathf.Max(result, (positionContainer3 - positionContainer5).magnitude);
      result = Mathf.Max(result, (positionContainer3 - positionContainer6).magnitude);
      result = Mathf.Max(result, (positionContainer3 - positionContainer7).magnitude);

      result = Mathf.Max(result, (positionContainer4 - positionContainer5).magnitude);
      result = Mathf.Max(result, (positionContainer4 - positionContainer6).magnitude);
      result = Mathf.Max(result, (positionContainer4 - positionContainer7).magnitude);

      result = Mathf.Max(result, (positionContainer5 - positionContainer6).magnitude);
      result = Mathf.Max(result, (positionContainer5 - positionContainer7).magnitude);

      result = Mathf.Max(result, (positionContainer6 - positionContainer7).magnitude);

      return result;
    }

    /// <summary>
    /// Draws the twelve edges as one-frame debug lines, so near and far can be told apart: the near
    /// ring in full color, the far ring at half, and the side edges divided by 1.5. Dividing a
    /// Color scales alpha too.
    /// </summary>
    public void Draw(Color color) {
      UnityEngine.Debug.DrawLine(positionContainer0, positionContainer1, color / 1.0f);
      UnityEngine.Debug.DrawLine(positionContainer1, positionContainer2, color / 1.0f);
      UnityEngine.Debug.DrawLine(positionContainer2, positionContainer3, color / 1.0f);
      UnityEngine.Debug.DrawLine(positionContainer3, positionContainer0, color / 1.0f);

      UnityEngine.Debug.DrawLine(positionContainer4, positionContainer5, color / 2.0f);
      UnityEngine.Debug.DrawLine(positionContainer5, positionContainer6, color / 2.0f);
      UnityEngine.Debug.DrawLine(positionContainer6, positionContainer7, color / 2.0f);
      UnityEngine.Debug.DrawLine(positionContainer7, positionContainer4, color / 2.0f);

      UnityEngine.Debug.DrawLine(positionContainer0, positionContainer4, color / 1.5f);
      UnityEngine.Debug.DrawLine(positionContainer1, positionContainer5, color / 1.5f);
      UnityEngine.Debug.DrawLine(positionContainer2, positionContainer6, color / 1.5f);
      UnityEngine.Debug.DrawLine(positionContainer3, positionContainer7, color / 1.5f);
    }

    /// <summary>
    /// Builds a world-to-view matrix whose rows are the axes l, s and f, with translations −dot(e,
    /// axis), so the eye e maps to the origin and the target lies on positive z. For e = (0, 0,
    /// −10), target at the origin and up = (0, 1, 0): f = (0, 0, 1), l = (−1, 0, 0), s = (0, 1, 0),
    /// and the origin maps to (0, 0, 10).
    /// </summary>
    public static Matrix4x4 GetLookAt(Vector3 e, Vector3 a, Vector3 u) {
      // When a equals u, the fixed axes up, forward and right are used instead of being derived
      // from the eye.
      Vector3 f = a == u ? Vector3.up : (a - e).normalized;
      Vector3 l = a == u ? Vector3.forward : Vector3.Cross(f, u).normalized;
      // Unity's normalized returns zero for a near-zero vector, so this catches f parallel to u.
      // The fallback then crosses f with the right axis, or with forward when f lies nearly along
      // x, to get a perpendicular l.
      if (l == Vector3.zero) {
        l = Vector3.Cross(f, Mathf.Abs(f.x) < 0.9f ? Vector3.right : Vector3.forward).normalized;
      }
      Vector3 s = a == u ? Vector3.right : Vector3.Cross(l, f).normalized;

      Matrix4x4 result = Matrix4x4.identity;

      result.SetRow(0, new Vector4(l.x, l.y, l.z, -Vector3.Dot(e, l)));
      result.SetRow(1, new Vector4(s.x, s.y, s.z, -Vector3.Dot(e, s)));
      result.SetRow(2, new Vector4(f.x, f.y, f.z, -Vector3.Dot(e, f)));
      result.SetRow(3, new Vector4(0f, 0f, 0f, 1f));

      return result;
    }

    /// <summary>
    /// Maps x from [l, r], y from [b, t] and z from [n, f] linearly onto [−1, 1], with n going to
    /// −1 and f to +1 and no z flip. For l = −2 and r = 2, the x row is x/2, so x = 2 maps to 1.
    /// Equal bounds on any axis divide by zero and give infinite entries.
    /// </summary>
    public static Matrix4x4 GetOrtho(float l, float r, float b, float t, float n, float f) {
      float width = r - l;
      float height = t - b;
      float depth = f - n;

      Matrix4x4 result = Matrix4x4.identity;

      result.SetRow(0, new Vector4(2f / width, 0f, 0f, -(r + l) / width));
      result.SetRow(1, new Vector4(0f, 2f / height, 0f, -(t + b) / height));

      result.SetRow(2, new Vector4(0f, 0f, 2f / depth, -(f + n) / depth));
      result.SetRow(3, new Vector4(0f, 0f, 0f, 1f));

      return result;
    }
  }
}
