/*
 * Lays out text labels along g.spline under trCanvas at evenly spaced parameter values, each
 * showing its parameter to three decimals; when no spline is set, it only logs a message.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestSplineTime : MonoBehaviour {

	public Transform trCanvas;
	public GameObject prefabTextTime;

	public int frequency = 120;

	// Use this for initialization
	void Start () {

		BezierSpline spline = g.spline;
		if (spline == null) {
			Debug.Log ("TestSplineTime: spline is null");
		} else {


			// With frequency 120 the step is 1/120 and the loop runs 121 times, so both ends, 0
			// and 1, get a label.
			float stepSize = 1 / (float)frequency;
			for (int i = 0; i <= frequency; i++) {
				GameObject objTextTime = Instantiate (prefabTextTime);
				objTextTime.transform.SetParent (trCanvas, false);
				objTextTime.transform.position = spline.GetPoint (stepSize * i);
				// The label faces along the spline's direction, and is then turned 180° to face back.
				objTextTime.transform.rotation = Quaternion.LookRotation (spline.GetDirection (stepSize * i));
				objTextTime.transform.Rotate (0, 180f, 0, Space.Self);
				// 500/800 gives each label a scale of 0.625.
				objTextTime.transform.localScale = Vector3.one * 500.0f/800.0f;
				objTextTime.GetComponent<Text> ().text = string.Format ("{0:0.000}", (stepSize * i));
			}

		}
	}
}
