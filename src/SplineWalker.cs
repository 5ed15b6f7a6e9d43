/*
 * Moves this object along a BezierSpline each frame, advancing a 0–1 progress by
 * deltaTime/duration so one pass takes duration seconds. Once clamps at the end, Loop wraps to the
 * start, and any other mode bounces between the ends.
 */
using UnityEngine;


// Move the focuse through spline line.
public class SplineWalker : MonoBehaviour {
	
	public BezierSpline spline;

	public float duration;
	private float progress;
	
	public bool lookForward;
	
	public SplineWalkerMode mode;
	
	private bool goingForward = true;
	
	private void Update () 
	{
		if (goingForward) 
		{
			progress += Time.deltaTime / duration;
			if (progress > 1f) 
			{
				if (mode == SplineWalkerMode.Once) 
				{
					progress = 1f;
				}
				else if (mode == SplineWalkerMode.Loop) 
				{
					progress -= 1f;
				}
				else 
				{
					// Reflects the overshoot, so progress 1.1 becomes 0.9.
					progress = 2f - progress;
					goingForward = false;
				}
			}
		}
		else 
		{
			progress -= Time.deltaTime / duration;
			if (progress < 0f) 
			{
				progress = -progress;
				goingForward = true;
			}
		}
		
		Vector3 position = spline.GetPoint(progress);
		transform.localPosition = position;

		if (lookForward) 
		{
			transform.LookAt(position + spline.GetDirection(progress));
		}
	}
}
