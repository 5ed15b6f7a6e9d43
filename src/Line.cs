using UnityEngine;

/* Use as simple line */
public class Line : MonoBehaviour {
	
	/// <summary>
	/// Endpoints of the line, set in the inspector.
	/// </summary>
	public Vector3 p0;
	public Vector3 p1; 
}
