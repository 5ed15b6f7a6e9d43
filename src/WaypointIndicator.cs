using UnityEngine;

public class WaypointIndicator : MonoBehaviour {
	public Transform tr_mesh;
	private Transform tr;
	private Transform plane_tr;
	float trigger_time;

	// Use this for initialization
	void Awake () {
		name = "WaypointIndicator";
		tr = transform;
		trigger_time = 0;
		plane_tr = g.plane_controller.transform;
	}
	
	// Update is called once per frame
	void Update () {
		float dst = Vector3.Distance (plane_tr.position, tr.position);
		dst = dst / 250f;
		// For example, 2000 units away gives scale 8.
		dst = Mathf.Clamp (dst, 5f, 20f);
		tr_mesh.localScale = Vector3.one * dst;
	}

	public void EnableCollider(bool enable) {
		GetComponent<BoxCollider>().enabled = enable;
	}
	
	void OnTriggerEnter(Collider coll) {
		float now_time = Time.time;
		// Triggers within 2 seconds of the last one are ignored.
		if(now_time - trigger_time > 2f) {
			trigger_time = now_time;
			// 分析已经穿过的indicator
			float way_eulerangle_y = Mathf.Abs(transform.eulerAngles.y - g.plane_controller.TR.eulerAngles.y);
			Debug.Log(way_eulerangle_y + " angle between plane and waypoint indicator");
			// Differences between 90 and 270 degrees mean the marker was flown through the
			// opposite way; e.g. 350 and 10 give 340, which counts as the same way.
			if(way_eulerangle_y > 90f && way_eulerangle_y < 270f) {
				//已经过了。忽略
			}
			else {
				g.flight_mgr.FlightFinish(FlightSimulator.FlightManager.ResultType.WAYPOINT_SKIP);
			}
		}
	}
}
