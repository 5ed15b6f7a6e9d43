/*
 * Gate trigger that scores a pass and advances the course; static current_waypoint, shared by all
 * gates, holds the last index passed, starting at -1 so gate 0 comes first.
 */
using UnityEngine;

public class WaypointUnit : MonoBehaviour {

	static public int current_waypoint = -1;

	void Start()
	{
	}

	void OnTriggerEnter(Collider coll)
	{
      	int waypoint = int.Parse (gameObject.name);
		// Gates at or below the last index are ignored; jumping ahead more than one ends the
		// flight as a skip.
		if (waypoint > current_waypoint) {
            if (waypoint - current_waypoint > 1)
            {
				g.flight_mgr.FlightFinish (FlightSimulator.FlightManager.ResultType.WAYPOINT_SKIP);
                return;
            }
            else
            {
                Vector3 plane_pos = g.plane_controller.TR.position + g.plane_controller.TR.TransformDirection(g.plane_controller.HeadPosition);
                Vector3 diff = plane_pos - transform.position;
                float distance = Mathf.Abs(Vector3.Dot(diff, transform.right));
                // 40 points per unit of sideways offset along the gate's right axis: 2.5 gives
                // 100.
                int score = (int)(distance * 40f);
                FlightSimulator.FlightManager.UpdateScore(FlightSimulator.FlightManager.ScoreType.Waypoint, score);
                Debug.Log(distance + " distance from waypoint");

                float diffHeading = Mathf.Abs(transform.eulerAngles.y - g.plane_controller.TR.eulerAngles.y);
                Debug.Log(diffHeading + " angle between plane and waypoint");
                // Yaw gap between 90 and 270 means flying through backwards; 10 versus 350 gives
                // 340 and passes.
                if (diffHeading > 90f && diffHeading < 270f)
                {
                    g.flight_mgr.FlightFinish(FlightSimulator.FlightManager.ResultType.WRONG_WAYPOINT_ANGLE);
                    return;
                }
                
                current_waypoint = waypoint;
                g.waypoint_mgr.IndicateWaypoint(current_waypoint);
				g.flight_mgr.PassWaypoint ();
                
		    }
        }
	}


}
