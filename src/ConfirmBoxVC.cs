using UnityEngine;

/// <summary>
/// This component holds no logic of its own.
/// </summary>
public class ConfirmBoxVC : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
