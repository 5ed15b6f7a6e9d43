/*
 * Evaluates quadratic and cubic Bézier segments and their first derivatives in the static Bezier
 * helpers. The BezierCurve component stores four local-space control points, passes them to the
 * cubic helpers and converts the results to world space.
 */
using UnityEngine;

public static class Bezier
{
    #region 2차 함수
    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        return oneMinusT * oneMinusT * p0 + 2f * oneMinusT * t * p1 + t * t * p2;
    }

    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        return 2f * (1f - t) * (p1 - p0) + 2f * t * (p2 - p1);
    }
    #endregion

    #region 3차 베지어 곡선

    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        // Bernstein weights at t = 0.5 are 0.125, 0.375, 0.375 and 0.125, so the Reset points give
        // x = 0.125 + 0.75 + 1.125 + 0.5 = 2.5.
        return
            oneMinusT * oneMinusT * oneMinusT * p0 +
            3f * oneMinusT * oneMinusT * t * p1 +
            3f * oneMinusT * t * t * p2 +
            t * t * t * p3;
    }

    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        return
            3f * oneMinusT * oneMinusT * (p1 - p0) +
            6f * oneMinusT * t * (p2 - p1) +
            3f * t * t * (p3 - p2);
    }
    #endregion
}

public class BezierCurve : MonoBehaviour
{
    public Vector3[] points;

    public Vector3 GetPoint(float t)
    {
        // points needs at least four entries; entries beyond the fourth are ignored.
        return transform.TransformPoint(Bezier.GetPoint(points[0], points[1], points[2], points[3], t));
    }

    public Vector3 GetVelocity(float t)
    {
        // Transforming the derivative as a point and then subtracting the origin applies rotation
        // and scale but cancels translation. With the Reset points, the local derivative is (3, 0,
        // 0) for every t.
        return transform.TransformPoint(Bezier.GetFirstDerivative(points[0], points[1], points[2], points[3], t)) - transform.position;
    }

    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }

    public void Reset()
    {
        points = new Vector3[] {
            new Vector3(1f, 0f, 0f),
            new Vector3(2f, 0f, 0f),
            new Vector3(3f, 0f, 0f),
            new Vector3(4f, 0f, 0f)
        };
    }
}
