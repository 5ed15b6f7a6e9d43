/*
 * Calls flight_info.OnLandingGear when a drag ends more than 15 screen units from where it
 * started.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LandingGearTouch : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public FlightInfo flight_info;

    Vector2 touch_pos_pre;

    public void OnBeginDrag(PointerEventData ev)
    {
        touch_pos_pre = ev.position;
    }

    public void OnEndDrag(PointerEventData ev)
    {
        // Shorter drags are ignored: a drag from (0,0) to (10,10) covers about 14.1 units and
        // triggers nothing.
        if ( Vector2.Distance( touch_pos_pre, ev.position ) > 15f )
        {
            flight_info.OnLandingGear();
        }
    }
}
