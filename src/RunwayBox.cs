using UnityEngine;
using System.Collections.Generic;

public class RunwayBox : MonoBehaviour
{
    HashSet<Collider> inside = new HashSet<Collider>();

    /// <summary>
    /// The shared flag stays set while any collider that entered is still inside; a collider that
    /// was deactivated inside sends no exit, so it no longer counts.
    /// </summary>
    void OnTriggerEnter(Collider coll)
    {
        inside.Add(coll);
        WheelTrigger.in_runway_range = true;
    }

    void OnTriggerExit(Collider coll)
    {
        inside.Remove(coll);
        inside.RemoveWhere(c => c == null || !c.gameObject.activeInHierarchy);
        WheelTrigger.in_runway_range = inside.Count > 0;
    }
}
