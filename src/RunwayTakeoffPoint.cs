/*
 * Publishes this transform as g.tr_runway_takeoff and clears it on destroy.
 */
using UnityEngine;

public class RunwayTakeoffPoint : MonoBehaviour
{
    void Awake()
    {
        g.tr_runway_takeoff = transform;
    }

    void OnDestroy()
    {
        g.tr_runway_takeoff = null;
    }
}
