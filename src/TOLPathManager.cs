/*
 * Builds a straight reference line from the runway landing transform for takeoff or landing
 * missions, and spawns waypoint markers along it. Awake sets start, end, length and Direction
 * once. GetPoint samples the line by fraction, and ClosestPoint projects a position onto it. If
 * Awake returns early, these values stay zero, so GetPoint returns the origin.
 */
using UnityEngine;

public class TOLPathManager : MonoBehaviour
{
    public GameObject prefabWaypoint;

    Vector3 start;
    Vector3 end;
    float distance;

    public Vector3 Direction { get; private set; }

    enum Type
    {
        TakeOff,
        Landing
    }
    Type line_type;

    void Awake()
    {
        if (g.tr_runway_landing == null)
        {
            return;
        }

        if (! FlightSimulator.FlightManager.IsTakeOffOrLanding())
        {
            return;
        }

        line_type = FlightSimulator.FlightManager.IsTakeOff() ? Type.TakeOff : Type.Landing;

        if (line_type == Type.Landing)
        {
            var distance = 5700f;
            var altitude = 1000f;

            end = g.tr_runway_landing.position;
            // The start lies 5700 units behind the landing point, against its forward axis, and
            // 1000 / Meter2Feet above it; the single waypoint marks this start.
            start = g.tr_runway_landing.position - g.tr_runway_landing.forward * distance + Vector3.up * altitude / GameConstants.Unit.Meter2Feet;

            var ins = Instantiate(prefabWaypoint);
            ins.transform.position = start;
            ins.transform.rotation = g.tr_runway_landing.rotation;
            ins.transform.localScale = Vector3.one * 70;
        }
        else
        {
            start = g.tr_runway_landing.position;
            // The takeoff line climbs at 12 degrees: it runs 12000 back and 12000 × tan 12° ≈ 2551
            // up. The waypoints at 4000, 8000 and 12000 lie on the same slope, so the last one
            // equals end.
            end = g.tr_runway_landing.position - g.tr_runway_landing.forward * 12000f + Vector3.up * 12000f * Mathf.Tan(12f * Mathf.Deg2Rad);

            for (int i = 0; i < 3; i++)
            {
                var distance = 4000f * (i+1);
                var point = g.tr_runway_landing.position - g.tr_runway_landing.forward * distance + Vector3.up * distance * Mathf.Tan(12f * Mathf.Deg2Rad);

                var ins = Instantiate(prefabWaypoint);
                ins.transform.position = point;
                ins.transform.rotation = g.tr_runway_landing.rotation;
                ins.transform.localScale = Vector3.one * 70;
            }
        }
        
        distance = Vector3.Distance(start, end);
        Direction = (end - start).normalized;
    }

    public Vector3 GetPoint(float t)
    {
        // A value of t = 1 gives end. The clamp lets t reach 1.2, 20% past end, and turns a
        // negative t into start.
        t = Mathf.Clamp(t, 0, 1.2f);

        Vector3 p = start + Direction * distance * t;
        return p;
    }

    public Vector3 ClosestPoint(Vector3 p)
    {
        Vector3 v = p - start;

        float d = Vector3.Dot(Direction, v);

        if (d <= 0)
            return start;
        else if (d >= distance)
            return end;

        Vector3 q = start + Direction * d;

        return q;
    }

    public static Vector3 ClosestPointOnLine(Vector3 a, Vector3 b, Vector3 p)
    {
        Vector3 v = p - a;
        // If a equals b, the direction is the zero vector, so d is 0 and a is returned.
        Vector3 vDir = (b - a).normalized;
        float distance = Vector3.Distance(a, b);

        float d = Vector3.Dot(vDir, v);

        if (d <= 0)
            return a;
        else if (d >= distance)
            return b;

        Vector3 q = a + vDir * d;

        return q;
    }
}
