/*
 * Per-wheel gear trigger: contact outside runway range is a crash, runway contact is checked for a
 * nose-first landing and passed to the gear check; static helpers measure horizontal distance from
 * the landing runway point.
 */
using UnityEngine;

public class WheelTrigger : MonoBehaviour
{
    public static bool in_runway_range = false;

    public enum Type
    {
        Front=0,
        LeftBack,
        RightBack
    };

    public Type type;

    void Awake()
    {
        // Shifts the trigger 0.1 units down locally on creation.
        Vector3 pos = transform.localPosition;
        pos.y -= 0.1f;
        transform.localPosition = pos;
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.tag.Equals("Waypoint") || coll.gameObject.name.Equals("WaypointIndicator"))
            return;

        if (!in_runway_range)
        {
			g.flight_mgr.FlightFinish (FlightSimulator.FlightManager.ResultType.CRASH);
            return;
        }

        int temp;
        // Runway surfaces carry an integer tag equal to RunwayTag; other tags are ignored.
        bool isInt = int.TryParse(coll.gameObject.tag, out temp);
        if (isInt && temp == g.flight_mgr.RunwayTag)
        { 
            if (type == Type.Front && !g.flight_mgr.LandingChecked && FlightSimulator.FlightManager.IsLandingPath())
            {
                // Nose wheel first on a landing path ends the flight only in free flight or from
                // mission 25.
                if (g.gl.FreeFlight || g.gl.SelectedMission >= 25)
                {
                    g.flight_mgr.FlightFinish(FlightSimulator.FlightManager.ResultType.FRONT_GEAR_LANDING);
                }
            }

            g.flight_mgr.CheckBreakLandingGear((int)type);

            if (g.flight_mgr.MissionEnd)
            {
                gameObject.SetActive(false);
            }
        }
    }
	public static float GetDistanceFromLandingLine(Vector3 pos)
	{
		Vector3 diff = pos - g.tr_runway_landing.position;
		diff.y = 0f;
		// Distance along the runway axis: 30 ahead and 4 aside gives 30; GetDistanceFromCenter
		// gives 4.
		float result = Mathf.Abs( Vector3.Dot (diff, g.tr_runway_landing.forward));


		return result;
	}


	public static float GetDistanceFromCenter(Vector3 target_pos)
	{
		Vector3 diff = target_pos - g.tr_runway_landing.position;
		diff.y = 0f;
		float distance = Mathf.Abs(Vector3.Dot (diff, g.tr_runway_landing.right));


		return distance;
	}
}
