/*
 * Turns the preview aircraft by pointer drag and otherwise lets it turn on its own with a slow
 * automatic spin. setModelling has to be called first: it takes the model transform for yaw and
 * its parent for pitch, and until then Update and the pointer handlers do nothing. While a finger
 * or the left mouse button is held, the pointer's movement since the last frame changes yaw and
 * pitch. Otherwise touch_vec is applied each frame, eased by the reduce_vec that SetNormalSpeed
 * sets for about a second.
 */
using UnityEngine;
using System.Collections;

public class PlaneRotate : MonoBehaviour {
	
	private Transform planeModel = null;
	private Transform modelling = null;

	private float sensitivity = 4f;
	/// <summary>
	/// Resting pitch in degrees; rot_min_ang and rot_max_ang bound the pitch.
	/// </summary>
	public float rot_ang = 10f;
	public float rot_min_ang =- 10f;
	public float rot_max_ang = 25f;

	private bool isHandle = false;
	private int touch_cnt = 0;
	/// <summary>
	/// Idle yaw step in degrees per frame.
	/// </summary>
	private float rot_speed = 0.75f;
	private Vector2 past_touch_pos;
	private Vector2 touch_pos;
	private Vector2 touch_vec;
	private Vector2 reduce_vec;
	
	private float rotate_x;
	private float rotate_y;
	private float axis_x;

	/// <summary>
	/// Starts at yaw 180, with pitch rot_ang and the idle spin at rot_speed.
	/// </summary>
	void Awake() {
		rotate_x = 180;
		rotate_y = rot_ang;
		axis_x = rot_speed;
		
		touch_vec = new Vector2(rot_speed, 0f);
	}

	public void setModelling(Transform tr) {
		modelling = tr;
		planeModel = modelling.parent;
		
		modelling.localEulerAngles = new Vector3(0, rotate_x, 0);
		planeModel.localEulerAngles = new Vector3(-rotate_y, 0, 0);
		axis_x = rot_speed;
		
		StartCoroutine("SetNormalSpeed");
	}

	void Update () {
		if(planeModel == null || modelling == null)
			return;

		if(isHandle) {
			
            if (Input.touchCount <= 0 && !Input.GetMouseButton(0))
            {
                OnPointerUp();
                return;
            }

            touch_pos = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
			rotatePlane(past_touch_pos - touch_pos);
			
		}else{
            // When released, touch_vec.x shrinks by reduce_vec.x each frame and the pitch step
            // equals reduce_vec.y; once reduce_vec is zero, only the remaining spin is left.
            touch_vec = new Vector2(touch_vec.x -= reduce_vec.x, reduce_vec.y);
			rotatePlane(touch_vec);
		}
	}

	void rotatePlane(Vector2 touch_vec) {
		
		if(planeModel == null || modelling == null)
			return;

		if(isHandle) {
			
			// Dragging scales the pointer delta by sensitivity and frame time; idle steps are
			// applied as they are.
			rotate_x += touch_vec.x * sensitivity * Time.deltaTime;
			rotate_y += touch_vec.y * sensitivity * Time.deltaTime;
			
		}else{
			
			rotate_x += touch_vec.x;
			rotate_y += touch_vec.y;
		}
		
		rotate_x %= 360;
		rotate_y %= 360;
		
		// Pitch stays between rot_min_ang and rot_max_ang, -10 to 25 by default; the parent's x
		// angle is its negative.
		rotate_y = Mathf.Clamp(rotate_y, rot_min_ang, rot_max_ang);
		
		modelling.localEulerAngles = new Vector3(0, rotate_x, 0);
		planeModel.localEulerAngles = new Vector3(-rotate_y, 0, 0);
		
		if(isHandle) {
			past_touch_pos = touch_pos;
		}
	}

	IEnumerator SetNormalSpeed() {
		
		float gap_x = 0f;
		float gap_y = 0f;
		
		if(touch_vec.x >= 0f)
			gap_x = touch_vec.x - rot_speed;
		
		if(touch_vec.x < 0f)
			gap_x = touch_vec.x + rot_speed;
		
		// Pitch correction toward rot_ang: a parent x angle of 5 means pitch -5 and gives gap_y
		// 15, while an angle of 345 means pitch 15 and gives -5.
		if((planeModel.localEulerAngles.x%360) >= 0f && (planeModel.localEulerAngles.x%360) <= (rot_min_ang*-1f+1)) {
			gap_y = rot_ang + planeModel.localEulerAngles.x;
			
		}else if((planeModel.localEulerAngles.x%360) <= 360f && (planeModel.localEulerAngles.x%360) >= (360f-rot_max_ang)) {
			gap_y = planeModel.localEulerAngles.x - 360f + rot_ang;
		}
		
		float loop_cnt = 50f;
		
		// reduce_vec holds one fiftieth of each gap for 50 waits of 0.02 s, then returns to zero.
		for(int i=0; i<loop_cnt; i++) {
			reduce_vec = new Vector2(gap_x/loop_cnt, gap_y/loop_cnt);
			yield return new WaitForSeconds(0.02f);
		}
		
		reduce_vec = Vector2.zero;
		
		StopCoroutine("SetNormalSpeed");
	}

	public void OnPointerDown() {

		if(planeModel == null || modelling == null)
			return;

		// Only the first of overlapping presses starts a drag.
		if(++touch_cnt > 1)
			return;
		
		isHandle = true;
        past_touch_pos = Input.touchCount > 0 ? new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y) : (Vector2)Input.mousePosition;
	}

	public void OnPointerUp()
    {
        Debug.Log("OnPointerUp");


        if (planeModel == null || modelling == null)
			return;

		// The drag ends when the press count drops back to zero; Update also calls this when no
		// touch or mouse button remains.
		if(--touch_cnt > 0)
			return;

		touch_cnt = 0;

		isHandle = false;
	}
}
