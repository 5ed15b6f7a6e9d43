using UnityEngine;

/// <summary>
/// Logs the rigidbody's computed inertia tensor and center of mass at start.
/// </summary>
public class TestRigidBody : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Requires a Rigidbody on the same object; without one this throws.
		Rigidbody rb = GetComponent<Rigidbody> ();
		Debug.Log ("inertiaTensor - " + rb.inertiaTensor.x + "," + rb.inertiaTensor.y + "," + rb.inertiaTensor.z);
		Debug.Log ("com - " + rb.centerOfMass);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
