using UnityEngine;

/// <summary>
/// Cubic Bezier curves joined end to end: points 0-3 are the first curve, 3-6 the next, and so on.
/// Points are kept in local space; t runs 0..1 over the whole spline and results are in world space.
/// The spline that woke last is the flight path (g.spline).
/// </summary>
public class BezierSpline : MonoBehaviour
{
    [SerializeField]
    private Vector3[] points;

    void Awake()
    {
        g.spline = this;
    }

    void OnDestroy()
    {
        if (g.spline == this)
            g.spline = null;
    }

    public int ControlPointCount
    {
        get { return points.Length; }
    }

    int CurveCount
    {
        get { return (points.Length - 1) / 3; }
    }

    /// <summary>
    /// Takes world positions, 3n+1 of them.
    /// </summary>
    public Vector3[] Points
    {
        set
        {
            points = new Vector3[value.Length];
            for (int i = 0; i < value.Length; i++)
                points[i] = transform.InverseTransformPoint(value[i]);
        }
    }

    public Vector3 GetPoint(float t)
    {
        int i = CurveIndex(ref t);
        return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
    }

    public Vector3 GetDirection(float t)
    {
        int i = CurveIndex(ref t);
        Vector3 velocity = transform.TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
        return velocity.normalized;
    }

    /// <summary>
    /// Spline time 0..1 of the point nearest to pos: the nearest of 100 samples per curve, then narrowed
    /// down between its neighbours.
    /// </summary>
    public float ClosestTimeOnBezier(Vector3 pos)
    {
        int steps = 100 * CurveCount;
        float best = 0f, best_dist = float.MaxValue;
        for (int i = 0; i <= steps; i++)
        {
            float t = (float)i / steps;
            float dist = (GetPoint(t) - pos).sqrMagnitude;
            if (dist < best_dist)
            {
                best_dist = dist;
                best = t;
            }
        }

        float lo = Mathf.Max(0f, best - 1f / steps), hi = Mathf.Min(1f, best + 1f / steps);
        for (int i = 0; i < 20; i++)
        {
            float a = Mathf.Lerp(lo, hi, 1f / 3f), b = Mathf.Lerp(lo, hi, 2f / 3f);
            if ((GetPoint(a) - pos).sqrMagnitude < (GetPoint(b) - pos).sqrMagnitude)
                hi = b;
            else
                lo = a;
        }
        return (lo + hi) * 0.5f;
    }

    public Vector3 ClosestPointOnBezier(Vector3 pos)
    {
        return GetPoint(ClosestTimeOnBezier(pos));
    }

    /// <summary>
    /// A straight line of four points along x, as BezierCurve.Reset.
    /// </summary>
    public void Reset()
    {
        points = new Vector3[] {
            new Vector3(1f, 0f, 0f),
            new Vector3(2f, 0f, 0f),
            new Vector3(3f, 0f, 0f),
            new Vector3(4f, 0f, 0f)
        };
    }

    /// <summary>
    /// Turns spline time into the first point of its curve and the time within that curve.
    /// </summary>
    int CurveIndex(ref float t)
    {
        if (t >= 1f)
        {
            t = 1f;
            return points.Length - 4;
        }
        t = Mathf.Clamp01(t) * CurveCount;
        int i = (int)t;
        t -= i;
        return i * 3;
    }
}
