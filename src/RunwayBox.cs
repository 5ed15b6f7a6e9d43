using UnityEngine;

public class RunwayBox : MonoBehaviour
{
    /// <summary>
    /// Any collider entering or leaving sets the shared flag, so it reflects only the latest event.
    /// </summary>
    void OnTriggerEnter(Collider coll)
    {
        WheelTrigger.in_runway_range = true;
    }

    void OnTriggerExit(Collider coll)
    {
        WheelTrigger.in_runway_range = false;
    }
}
