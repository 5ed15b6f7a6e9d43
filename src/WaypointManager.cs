/*
 * Builds the course a flight must follow and tracks progress along it. Awake registers the
 * instance in g.waypoint_mgr, then, unless in free flight, makes one indicator and a path: a
 * loaded spline prefab sampled at even fractions for flight-only missions, otherwise a generated
 * landing line or a straight or curved takeoff line. Each sampled Waypoint gets a spawned gate
 * named by its index; WaypointUnit reports passes through IndicateWaypoint, which advances
 * next_waypoint_idx and moves the indicator. ChangeFlightPath discards the course and replaces it
 * with a landing line.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointManager : MonoBehaviour {

	public enum PathType
	{
        Takeoff=0,
        Landing
    }

    /// <summary>
    /// Set once the last waypoint is passed; cleared by ChangeFlightPath.
    /// </summary>
    public bool WaypointEnd { get; private set; }
    /// <summary>
    /// True after ChangeFlightPath swapped in a landing line; alters how IndicateWaypoint finishes
    /// while circling.
    /// </summary>
    public bool PathChanged { get; private set; }

	public class Waypoint
	{
		public float time;
		public Vector3 position;
		public Vector3 direction;
	}

	/// <summary>
	/// Waypoint count for spline missions; tutorial and alpine missions overwrite it, and zero or
	/// less skips path creation.
	/// </summary>
	public int frequency;
	public Transform items;

	private BezierSpline spline;

	private Transform waypoint_indicator;
	private List<Waypoint> waypoint_list;
	private List<Transform> waypoint_obj_list;

	/// <summary>
	/// Index of the waypoint to fly through next; equals the list count once the course is done.
	/// </summary>
	private int next_waypoint_idx;



    public int WaypointNum
	{
        get { return waypoint_list.Count; }
	}


	void Awake()
	{
		g.waypoint_mgr = this;

		waypoint_list = new List<Waypoint> ();
		waypoint_obj_list = new List<Transform> ();

		// Lists exist before this check, so count and lookup methods work on an empty course.
		if (frequency <= 0 || items == null || g.gl == null || g.gl.FreeFlight)
			return;
		
		CreateWaypointIndicator ();
		InitPath ();
	}


	// waypoint 표시
	public void IndicateWaypoint(int current_waypoint)
	{
		// Only the expected index advances the course; earlier or later indices do nothing here.
		if (next_waypoint_idx < waypoint_list.Count && 
            next_waypoint_idx == current_waypoint)
		{
            next_waypoint_idx++;

			if (next_waypoint_idx >= waypoint_list.Count) {
				WaypointEnd = true;
				// While circling on the original path the indicator stays visible with its
				// collider off; otherwise it is hidden.
				if (FlightSimulator.FlightManager.IsFlightCircling()) {
					if (PathChanged) {
						waypoint_indicator.gameObject.SetActive (false);
					} else {
						EnableWaypointIndicatorCollider (false);
					}
				}
				else
					waypoint_indicator.gameObject.SetActive (false);
			} else {
				waypoint_indicator.position = waypoint_list [next_waypoint_idx].position;
				waypoint_indicator.rotation = Quaternion.LookRotation (waypoint_list [next_waypoint_idx].direction);
			}
		}
	}

	public Vector3 GetNextWaypointRelativePosition(Vector3 plane_pos)
	{
		return GetWaypointRelativePosition (plane_pos, next_waypoint_idx);
	}

	/// <summary>
	/// Horizontal offset with y forced to 0; an index past the end yields (0, -1, 0), the only case
	/// with nonzero y.
	/// </summary>
	public Vector3 GetWaypointRelativePosition(Vector3 plane_pos, int idx)
	{
		Vector3 pos = Vector3.zero;
		if (idx < waypoint_list.Count) {
			pos = waypoint_list [idx].position - plane_pos;
			pos.y = 0f;
		} else
			pos.y = -1f;;
		
		return pos;
	}

	public Vector3 GetNextWaypointDirection(Vector3 plane_pos)
	{
		// Unit vector including height difference, or zero once every waypoint is passed.
		if (next_waypoint_idx < waypoint_list.Count) {
			Vector3 vec = waypoint_list [next_waypoint_idx].position - plane_pos;
			vec.Normalize ();
			return vec;
		}
		return Vector3.zero;
	}

	void CreateWaypointIndicator()
	{
		if (waypoint_indicator == null)
			waypoint_indicator = Instantiate (Resources.Load<Transform> ("FlightSimulator/WaypointIndicator"));
	}


    void InitPath()
    {
        if (FlightSimulator.FlightManager.IsOnlyFlight())
        {
            // E.g. mission 3 loads Spline_Mission3; if no such prefab exists the course stays
            // empty.
            string path = string.Format("Missions/Spline_Mission{0}", g.gl.SelectedMission);
            GameObject obj = Resources.Load<GameObject>(path);

            if (obj != null)
            {
                GameObject s = Instantiate(Resources.Load<GameObject>(path)) as GameObject;
                spline = s.GetComponent<BezierSpline>();
                if (g.gl.MissionInfo[g.gl.SelectedMission].type == Global.mission_info.MissionType.Tutorial)
			    {
				    if(g.gl.SelectedMission == GameConstants.Mission.TutorialFlight1)
					    frequency = 6;
				    else if(g.gl.SelectedMission == GameConstants.Mission.TutorialFlight2)
					    frequency = 5;
				    else if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight3)
					    frequency = 6;

				    // With frequency 6 the times are 1/6, 2/6 … 5/6 and 1 - 0.005 = 0.995, keeping
				    // the last sample just short of the spline's end.
				    float time = 1f / frequency;

				    for (int idx = 0; idx < frequency; ++idx) {
					    Waypoint waypoint = new Waypoint ();
					    waypoint.time = (idx + 1) * time;
					    if (idx == frequency - 1)
						    waypoint.time -= 0.005f;
					    waypoint.position = spline.GetPoint (waypoint.time);
					    waypoint.direction = spline.GetDirection (waypoint.time);
					    waypoint_list.Add (waypoint);
				    }
			    } 
			    else if (FlightSimulator.FlightManager.IsAlpineFlight())
			    {
                    if (g.gl.MissionInfo[g.gl.SelectedMission].scene_name0.Equals("Himalaya"))
                        frequency = 10;
                    else if (g.gl.MissionInfo[g.gl.SelectedMission].scene_name0.Equals("GrandCanyon"))
                        frequency = 10;
                    else
                        frequency = 10;

                    float time = 1f / frequency;

				    for (int idx = 0; idx < frequency; ++idx) {
					    Waypoint waypoint = new Waypoint ();
					    waypoint.time = (idx + 1) * time;
					    if (idx == frequency - 1)
						    waypoint.time -= 0.005f;
					    waypoint.position = spline.GetPoint (waypoint.time);
					    waypoint.direction = spline.GetDirection (waypoint.time);
					    waypoint_list.Add (waypoint);
				    }
			    }

			    // Gates are named 0, 1, 2 … so WaypointUnit can parse their order.
			    for (int idx = 0; idx < waypoint_list.Count; ++idx)
				    CreateWaypointObject (waypoint_list [idx].position, waypoint_list [idx].direction, idx.ToString ());
            }
        }
        else
        {
            if (FlightSimulator.FlightManager.IsLanding())
                CreateLandingLine();
            else
                CreateTakeoffLine();
        }
	    
	    ResetIndicator ();
    }

	void CreateLandingLine()
	{
		spline = gameObject.AddComponent<BezierSpline> ();
		spline.Reset ();

        Vector3 pos2, pos1;
        if (g.gl.MissionInfo[g.gl.SelectedMission].scene_name0.Equals("Lukla"))
        {
            pos1 = g.tr_runway_landing.position;
            // Approach start lies 2800 units back along the runway axis, raised by 500 divided by
            // Meter2Feet; other scenes use 5700 and 1000.
            pos2 = g.tr_runway_landing.position - g.tr_runway_landing.forward * 2800f + Vector3.up * 500f / GameConstants.Unit.Meter2Feet;// 피트 -> 미터
        }
        else
        {
            pos1 = g.tr_runway_landing.position;
            pos2 = g.tr_runway_landing.position - g.tr_runway_landing.forward * 5700f + Vector3.up * 1000f / GameConstants.Unit.Meter2Feet;// 피트 -> 미터
        }

        Vector3[] points = new Vector3[4];

		// Control points at fractions 0, 1/3, 2/3 and 1 make the curve a straight line.
		for (int idx = 0; idx < 4; ++idx)
			points [idx] = Vector3.Lerp (pos2, pos1, idx / 3f);

		spline.Points = points;

		// A landing course has a single waypoint at t = 0, the approach start, which
		// CurrentPathType relies on.
		float[] times = {0f};

        for (int idx = 0; idx < times.Length; ++idx)
        {
            Waypoint waypoint = new Waypoint();
            waypoint.time = times[idx];
            waypoint.position = spline.GetPoint(waypoint.time);
            waypoint.direction = spline.GetDirection(waypoint.time);
            waypoint_list.Add(waypoint);
        }

        // Flattening the heading keeps the gate upright despite the descent slope.
        Vector3 heading = waypoint_list [0].direction;
		heading.y = 0f;
		CreateWaypointObject (pos2, heading, "0");
	}

    void CreateTakeoffLine()
    {
        spline = gameObject.AddComponent<BezierSpline>();
        spline.Reset();

        Vector3 pos0, pos1;
		float angle = 0f;
		// Defaults give a 9000-unit climb at 10 degrees; missions below shorten or tilt it.
		float climb_angle = 10f;
		float dist = 9000f;
        Vector3 dir = g.tr_runway_landing.forward;

		if (g.gl.SelectedMission == GameConstants.Mission.BasicTOL || g.gl.SelectedMission == GameConstants.Mission.EmergencyPatient) {
			dist = 6000f;
		} 
		else if (FlightSimulator.FlightManager.IsCurvedTakeoff()) 
		{
            switch(g.gl.SelectedMission)
            {
                case GameConstants.Mission.Takeoff2: angle = -8f; break;
                case GameConstants.Mission.RegularFlight2:
                    angle = 10f;
                    climb_angle = 14f;
                    dist = 7000f;
                    break;

                case GameConstants.Mission.RegularFlight3:
                    angle = -10f;
                    climb_angle = 14f;
                    dist = 7000f;
                    break;

                case GameConstants.Mission.RegularFlight4:
                    angle = -14f;
                    climb_angle = 14f;
                    dist = 7000f;
                    break;

                case GameConstants.Mission.RegularFlight5:
                    angle = 17f;
                    climb_angle = 14f;
                    dist = 7000f;
                    break;

                case GameConstants.Mission.RegularFlight6:
                    angle = 20f;
                    climb_angle = 14f;
                    dist = 7000f;
                    break;
            }

			dir = Quaternion.Euler (0, angle, 0) * dir;
		}
		pos0 = g.tr_runway_landing.position;
		// End point is dist back along dir, raised by dist·tan(climb_angle): 9000 at 10 degrees
		// gives about 1587 up.
		pos1 = g.tr_runway_landing.position - dir * dist + Vector3.up * dist* Mathf.Tan (climb_angle * Mathf.Deg2Rad);

        Vector3[] points = new Vector3[spline.ControlPointCount];
        if (FlightSimulator.FlightManager.IsCurvedTakeoff())
        {
            // Inner handles: one a third of the distance from the start along the reversed runway
            // axis pitched by climb_angle, the other a sixth from the end toward the start, swung
            // by four times angle.
            points[0] = pos0;	    				// start point
            points[3] = pos1;				        // end point

            float dist1 = Vector3.Distance(pos0, pos1);
            points[1] = points[0] - Quaternion.AngleAxis(climb_angle, g.tr_runway_landing.right) * g.tr_runway_landing.forward * (dist1 / 3f);
            Vector3 dir2 = (pos0 - pos1).normalized;
            points[2] = points[3] + Quaternion.Euler(0, angle * 4f, 0) * dir2 * (dist1 / 6f);
        }
        else
        {
            // Evenly spaced control points give a straight line.
            for (int idx = 0; idx < spline.ControlPointCount; ++idx)
                points[idx] = Vector3.Lerp(pos0, pos1, (float)idx / (spline.ControlPointCount - 1));
        }
        
		spline.Points = points;

		float[] times;
		// Short takeoff missions get waypoints at t 0.5 and 0.95; others at 0.30, 0.61 and 0.95.
		if (g.gl.SelectedMission == GameConstants.Mission.BasicTOL || g.gl.SelectedMission == GameConstants.Mission.EmergencyPatient) {
			times = new float[] { 0.5f, 0.95f };
		} else {
			times = new float[] { 0.30f, 0.61f, 0.95f };
		}
		for (int idx = 0; idx < times.Length; ++idx)
		{
			Waypoint waypoint = new Waypoint ();
			waypoint.time = times [idx];
			waypoint.position = spline.GetPoint (waypoint.time);
			waypoint.direction = spline.GetDirection (waypoint.time);
			waypoint_list.Add (waypoint);
		}

		for (int i = 0; i < times.Length; i++) {
			Vector3 heading = waypoint_list [i].direction;
			heading.y = 0f;
			CreateWaypointObject (waypoint_list [i].position, heading, i.ToString ());
		}
    }


	public void ChangeFlightPath()
    {
		// Teardown first, so the new line starts empty and the indicator resumes at index 0.
		if (spline != null)
			Destroy (spline);

        for (int idx = waypoint_obj_list.Count - 1; idx >= 0; --idx)
            Destroy(waypoint_obj_list[idx].gameObject);

        waypoint_obj_list.Clear();
        waypoint_list.Clear();
		WaypointEnd = false;
        PathChanged = true;
        next_waypoint_idx = 0;

        // The runway is switched before CreateLandingLine, which reads g.tr_runway_landing.
        if (g.gl.SelectedMission == GameConstants.Mission.ObstacleOnRunway)
        {
            g.tr_runway_landing = g.tr_runway_landing1;
        }
        else if (g.gl.SelectedMission == GameConstants.Mission.ReLandingCuzOfGust)
        {
            g.tr_runway_landing = g.tr_runway_takeoff;
        }
        else if (g.gl.SelectedMission == GameConstants.Mission.BasicTOL || g.gl.SelectedMission == GameConstants.Mission.EmergencyPatient)
        {
            g.tr_runway_landing = g.tr_runway_takeoff;
        }
            
        CreateLandingLine();
        ResetIndicator();

        // Needs a DrawSplinePath component on this object.
        DrawSplinePath drawsplinepath = GetComponent<DrawSplinePath>();
        drawsplinepath.DrawNewLine();
    }

	void ResetIndicator()
	{
		// Places the indicator at the first waypoint, facing its direction, with its collider on.
		if (waypoint_indicator != null && waypoint_list.Count > 0) {
			waypoint_indicator.gameObject.SetActive (true);
			waypoint_indicator.position = waypoint_list [0].position;
			waypoint_indicator.rotation = Quaternion.LookRotation (waypoint_list [0].direction);
			EnableWaypointIndicatorCollider (true);
		} else
			waypoint_indicator.gameObject.SetActive (false);
	}


	void CreateWaypointObject(Vector3 position, Vector3 direction, string name)
	{
        // Gates are parented here and listed so ChangeFlightPath and ShowWaypointObject can reach
        // them.
        Transform item = Instantiate(this.items) as Transform;
        item.position = position;
		item.rotation = Quaternion.LookRotation (direction);
        item.SetParent(transform);
        item.gameObject.name = name;
        waypoint_obj_list.Add(item);
	}

	public void SetReplayMode()
	{
		if (waypoint_indicator != null)
			waypoint_indicator.gameObject.SetActive (false);

	}

	void EnableWaypointIndicatorCollider(bool enable)
	{
		if (waypoint_indicator != null)
			waypoint_indicator.GetComponent<WaypointIndicator> ().EnableCollider (enable);
	}

    /// <summary>
    /// Toggles every gate, the indicator and the drawn spline line together.
    /// </summary>
    public void ShowWaypointObject(bool show)
    {
        for (int idx = 0; idx < waypoint_obj_list.Count; ++idx)
            waypoint_obj_list[idx].gameObject.SetActive(show);

        if (waypoint_indicator != null)
            waypoint_indicator.gameObject.SetActive(show);

        DrawSplinePath drawsplinepath = GetComponent<DrawSplinePath>();
        drawsplinepath.SetLineActive(show);
    }


    public PathType CurrentPathType()
    {
        // Landing lines hold one waypoint and takeoff lines two or three; spline courses also
        // report Takeoff, an empty course Landing.
        if (waypoint_list.Count > 1)
            return PathType.Takeoff;
        else
            return PathType.Landing; 
    }
}
