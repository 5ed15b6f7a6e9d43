/*
 * Drives a chase camera around a plane target in two modes. In Follow mode, LateUpdate either pins
 * the camera behind and above the target each frame or, once a single touch starts, hands it to
 * cameraPivot so drags can orbit it with inertia and pinches can change the field of view. In
 * Front mode the camera is a child of the target at a head position, and LateUpdate returns at
 * once. Setting the Fixed property switches between pinned and orbit handling by re-parenting the
 * camera. Follow handling keeps the camera above limit_height, which is recomputed each frame from
 * the target's ground clearance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class CameraManager : MonoBehaviour {

	[SerializeField] private Transform target;
	/// <summary>
	/// Orbit parent. When Fixed is false the camera is its child, and cameraRotate turns this pivot
	/// through localEulerAngles.
	/// </summary>
	[SerializeField] private Transform cameraPivot;

	private Vector3 lookUp;
	private Transform tr;
	private FlightSimulator.Aeroplane.AeroplaneController plane_controller;
	/// <summary>
	/// Lowest y the camera may take. Each Follow-mode frame sets it to the target's y minus
	/// plane_controller.AboveGroundLevel, plus height.
	/// </summary>
	private float limit_height;
	//-------------------------------------------

	//マルチタッチ対応（カメラのスマート移動<-全然スマートではない！！）
	private bool _fixed;
	/// <summary>
	/// The setter re-parents at once through changeCameraProperty, so assigning the same value
	/// again still resets orbit angles or the camera's rotation.
	/// </summary>
	public bool Fixed {
		get { return _fixed; }
		set {
			_fixed = value;
			changeCameraProperty (value);
		}
	}
	private Camera _camera;
	private Ray _ray;
	private RaycastHit _hit;
	private Vector2 touch_pos = new Vector2 (0.0f, 0.0f);
	private Vector2 past_touch_pos = new Vector2 (0.0f, 0.0f);
	private Vector2 touch_vec = new Vector2 (0.0f, 0.0f);
	/// <summary>
	/// True while a finger drag owns the camera; it blocks both inertia and the below-limit
	/// correction in LateUpdate.
	/// </summary>
	private bool is_camera_move;
	//-------------------------------------------

	//ズーム（カメラ用）
	private float sensitivity;
	/// <summary>
	/// Awake sets this to 6. It multiplies the per-frame change in finger spacing before that
	/// change becomes a field-of-view step.
	/// </summary>
	private float pinchRatio;
	private float pinchDistance;
	private float pinchDistanceDelta;
	private bool is_start_zoom_touch;
	const float minPinchDistance = 0.0f;
	const float MinZoom = 18.0f;
	const float MaxZoom = 76.0f;
	const float perspectiveZoomSpeed = 0.15f;
	//-------------------------------------------

	//カメラ回転処理
	[SerializeField] private float distance = 80.0f;
	[SerializeField] private float height = 10.0f;
	[SerializeField] private float heightDamping = 0.5f;
	[SerializeField] private float rotationDamping = 0.4f;
	[SerializeField] private bool smooth = true;
	/// <summary>
	/// Orbit degrees per pixel per second at a 60-degree field of view. Awake overwrites the
	/// initializer with 2.0.
	/// </summary>
	private float SENSI_VALUE = 2.5f;
	private float start_fov = 76.0f;
	private float past_fov = 76.0f;
	/// <summary>
	/// Accumulated pivot pitch and yaw in degrees. Both return to zero whenever Fixed becomes
	/// false.
	/// </summary>
	private float rotate_X, rotate_Y;
	//-------------------------------------------

	//カメラターゲット移動処理
	private Vector3 past_target_forward;
	private Vector3 past_target_up;
	private bool is_auto_rotate;
	/// <summary>
	/// Fallback used for sensitivity when Time.deltaTime is zero, as it is while Time.timeScale is
	/// 0.
	/// </summary>
	private float default_delta_time;
    
	//-------------------------------------------


	//------ Camera Mode ------//
	public enum mode
	{
		Follow = 0,
		Front
	}
	public mode Mode {
		get;
		private set;
	}

	void Awake () {
		tr = transform;

		_fixed = true;
		_camera = GetComponent<Camera> ();
		if (target != null) {
			plane_controller = target.GetComponent<FlightSimulator.Aeroplane.AeroplaneController> ();
		} else {
			enabled = false;
		}

		// When g.gl is non-null, distance and height come from its PlaneInfo entry for
		// SelectedPlaneModel, replacing the serialized values.
		if (g.gl != null) {
			distance = g.gl.PlaneInfo [g.gl.SelectedPlaneModel].camera_distance;
			height = g.gl.PlaneInfo [g.gl.SelectedPlaneModel].camera_height;
		}

		// The stored mode is inverted here because ChangeCameraMode flips it back. A stored 0
		// gives tmp 1, so Mode becomes Front and then toggles to Follow; a stored 1 ends in Front.
		// The toggle also applies parenting, the field of view and the initial placement.
		int tmp = 1 - PlayerPrefs.GetInt ("FLIGHT_CAMERA_MODE", 0);
		Mode = (mode)(tmp == 0 ? 0 : 1);
		ChangeCameraMode ();

		past_target_forward = target.forward;
		past_target_up = target.up;
		default_delta_time = Time.fixedDeltaTime;


		SENSI_VALUE = 2.0f;

        pinchRatio = 6.0f;
	}

	void LateUpdate () {
		if (Mode == mode.Front) {
			return;
		}
		limit_height = target.position.y - plane_controller.AboveGroundLevel + height;


		// Orbit speed per pixel scales with frame time and field of view, so it is frame-rate
		// independent and slower when zoomed in. At 60 fps and fov 60, 2.0*0.0167*1 ≈ 0.033
		// degrees per pixel, so a 30-pixel drag turns 1 degree; at fov 30 that halves.
		if (Time.deltaTime > float.Epsilon) {
			sensitivity = SENSI_VALUE * Time.deltaTime * (_camera.fieldOfView / 60.0f);
		} else {
			sensitivity = SENSI_VALUE * default_delta_time * (_camera.fieldOfView / 60.0f);
		}


		if (is_auto_rotate) {
			AutoRotate ();
		} else {

			if (Fixed) {
				followTarget ();
			}

			// followTarget has already run this frame before touchBegan can clear Fixed.
			touchBegan ();
			touchMoved ();
			touchEnded ();
			multiTouch ();
			// Inertia after release: touch_vec shrinks by 0.91 each frame and is reapplied until
			// both components drop below one pixel. A 10-pixel flick stops after about 25 frames,
			// since 0.91^25 ≈ 0.095.
			if (!is_camera_move && isCameraRotating () && touch_vec.sqrMagnitude > 0) {
				touch_vec *= 0.91f;
				cameraRotate (touch_vec);
			}
		}
		// In orbit mode with no drag active, a camera below limit_height gets a fixed downward
		// input every frame until it is back at the limit.
		if (!Fixed && !is_camera_move) {
			if (tr.position.y < limit_height) {
				cameraRotate (Vector2.down * 5.0f);
			}
		}
	}

	// リスタート処理
	void ReinitTransform () {
		// Follow snaps the camera straight behind and above the target, with no smoothing or
		// height clamp. Front passes g.plane_controller.HeadPosition, or a zero vector when
		// g.plane_controller is unset.
		if (Mode == mode.Follow) {
			tr.position = target.position + target.up * height;
			tr.position -= target.forward * distance;
			lookUp = target.TransformDirection (Vector3.up);
			tr.LookAt (target, lookUp);
		} else {
			Vector3 headPosition = Vector3.zero;
			if (g.plane_controller != null)
				headPosition = g.plane_controller.HeadPosition;
			SetFrontModePosition (headPosition);
		}
	}

	/// <summary>
	/// Acts only in Front mode, where the camera is the target's child, so the position is
	/// target-local. A head position of near-zero length falls back to (0, 4, front_camera_z) from
	/// g.gl's PlaneInfo.
	/// </summary>
	public void SetFrontModePosition (Vector3 plane_head_pos) {
		if (Mode == mode.Front) {
			Vector3 front_pos = Vector3.zero;
			if (plane_head_pos.sqrMagnitude > float.Epsilon) {
				front_pos = plane_head_pos;
			} else {
				front_pos = new Vector3 (0.0f, 4.0f, g.gl.PlaneInfo [g.gl.SelectedPlaneModel].front_camera_z);
			}
			tr.localPosition = front_pos;
			tr.localRotation = Quaternion.identity;
		}
	}

	public void SetReplayMode () {
		enabled = true;
		RenderAirplane (true);
		tr.DOKill ();

		// Outside free flight, with SelectedMission at most 5, replay uses Follow with the camera
		// pinned. Otherwise the saved FLIGHT_CAMERA_MODE applies (0 is Follow, any other value
		// Front); the mode toggles only when it differs, and a matching Follow still re-pins.
		if (!g.gl.FreeFlight && g.gl.SelectedMission <= 5) {
			if (Mode == mode.Front) {
				ChangeCameraMode ();
			} else {
				Fixed = true;
			}
		} else {
			mode m = (mode)(PlayerPrefs.GetInt ("FLIGHT_CAMERA_MODE", 0) == 0 ? 0 : 1);
			if (m != Mode) {
				ChangeCameraMode ();
			} else if (m == mode.Follow) {
				Fixed = true;
			}
		}


		is_auto_rotate = false;
		touch_vec = Vector2.zero;
	}



	//---------------------------------------------------------------------
	//Updateで回転処理
	///Userを追従する
	private void followTarget () {
		// The camera sits height along the target's up axis and distance behind its forward axis,
		// so it banks and pitches with the plane; only y is clamped.
		tr.position = target.position + target.up * height;
		tr.position -= target.forward * distance;
		if (tr.position.y < limit_height) {
			tr.position = new Vector3 (tr.position.x, limit_height, tr.position.z);
		}

		if (smooth) {
			// Only the up vector is smoothed, moving rotationDamping*deltaTime of the way each
			// frame (about 0.0067 at 60 fps). Rolls are followed with lag while the aim at the
			// target stays exact.
			lookUp = Vector3.Slerp (tr.TransformDirection (Vector3.up), target.TransformDirection (Vector3.up), rotationDamping * Time.deltaTime);
		} else {
			lookUp = target.TransformDirection (Vector3.up);
		}
		tr.LookAt (target, lookUp);
	}

	///Userを追従する(高さを徐々に合わせる)
	private void followTarget2 () {
		float currentPosY = tr.position.y;
		Vector3 wantedPos = target.position + target.up * height;
		wantedPos -= target.forward * distance;

		if (wantedPos.y < limit_height) {
			wantedPos.y = limit_height;
		}
		// The step limit is a fraction of the remaining gap: a gap of 10, heightDamping 0.5 and
		// smoothDeltaTime 0.0167 move about 0.083 this frame. x and z still jump straight to the
		// wanted spot.
		wantedPos.y = Mathf.MoveTowards (currentPosY, wantedPos.y, Mathf.Abs (wantedPos.y - currentPosY) * heightDamping * Time.smoothDeltaTime);
		tr.position = wantedPos;

		lookUp = Vector3.Slerp (tr.TransformDirection (Vector3.up), target.TransformDirection (Vector3.up), rotationDamping * Time.deltaTime);
		tr.LookAt (target, lookUp);

	}

	///Userを追従する(向きを補間するバージョン)
	private void followTarget3 () {
		// Blends from last frame's raw directions rather than from a smoothed value, so the lag
		// never grows beyond part of one frame's change.
		Vector3 target_forward = Vector3.Slerp (past_target_forward, target.forward, heightDamping * Time.deltaTime);
		Vector3 target_up = Vector3.Slerp (past_target_up, target.up, heightDamping * Time.deltaTime);

		tr.position = target.position + target_up * height;
		tr.position -= target_forward * distance;
		if (tr.position.y < limit_height) {
			tr.position = new Vector3 (tr.position.x, limit_height, tr.position.z);
		}

		lookUp = Vector3.Slerp (tr.TransformDirection (Vector3.up), target.TransformDirection (Vector3.up), rotationDamping * Time.deltaTime);
		tr.LookAt (target, lookUp);

		past_target_forward = target.forward;
		past_target_up = target.up;
	}

	///Userを追従する(平行移動したくないので使わない)
	private void followTarget4 () {
		// Tracks only the target's yaw and eases both angle and height toward it, so the plane's
		// pitch and roll do not move the camera.
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;

		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);

		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		transform.position = target.position + Vector3.up * height;
		transform.position -= currentRotation * Vector3.forward * distance;

		transform.position = new Vector3 (transform.position.x, currentHeight, transform.position.z);

		lookUp = Vector3.Slerp (transform.TransformDirection (Vector3.up), target.TransformDirection (Vector3.up), rotationDamping * Time.deltaTime);
		transform.LookAt (target, lookUp);
	}

	///<summary>アセット屋サンプル（回転しない，高さの挙動に癖あり）</summary>
	private void followTargetSample () {
		// Same yaw-and-height easing as followTarget4, but it starts from the target position
		// without the height offset and aims with LookAt's default world up, so the camera never
		// rolls.
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;
		float currentRotationAngle = tr.eulerAngles.y;
		float currentHeight = tr.position.y;

		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);

		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		tr.position = target.position;
		tr.position -= currentRotation * Vector3.forward * distance;

		tr.position = new Vector3 (tr.position.x, currentHeight, tr.position.z);
		tr.LookAt (target);
	}
	//---------------------------------------------------------------------
	private void changeCameraProperty (bool _fixed) {
		// SetParent keeps the world pose here. Pinning copies the target's rotation before
		// followTarget overwrites the position. Unpinning resets the orbit state and pivot first,
		// so the first drag starts from zero angles.
		if (_fixed) {
			tr.SetParent (null);
			tr.rotation = target.rotation;
		} else {
			touch_vec = Vector2.zero;
			rotate_X = 0;
			rotate_Y = 0;
			cameraPivot.localRotation = Quaternion.identity;
			tr.SetParent (cameraPivot);
		}
	}
	//---------------------------------------------------------------------
	private void touchBegan () {
		bool isTouchedPauseButton = false;

		// Only a lone finger starting this frame counts, and a touch that starts over a UI element
		// is ignored.
		if (Input.touchCount != 1)
			return;

		if (Input.GetTouch (0).phase != TouchPhase.Began)
			return;


		_ray = _camera.ScreenPointToRay (Input.GetTouch (0).position);
		touch_pos = Input.GetTouch (0).position;

		if (EventSystem.current.IsPointerOverGameObject (Input.GetTouch (0).fingerId)) {
			isTouchedPauseButton = true;
		}

		if (isTouchedPauseButton)
			return;

		// Clearing touch_vec stops any earlier inertia, and the first drag unpins the camera into
		// orbit mode.
		touch_vec = Vector2.zero;
		past_touch_pos = touch_pos;
		is_camera_move = true;

		if (Fixed) {
			Fixed = false;
		}
	}

	private void touchMoved () {
		if (Input.touchCount != 1)
			return;

		if (Input.GetTouch (0).phase != TouchPhase.Moved)
			return;

		touch_pos = Input.GetTouch (0).position;
		if (is_camera_move) {
			touch_vec = touch_pos - past_touch_pos;
			if (touch_vec.sqrMagnitude == 0) {
				return;
			}
			cameraRotate (touch_vec);
			past_touch_pos = touch_pos;
		}
	}

	private void touchEnded () {
		bool isTouchedPauseButton = false;

		if (Input.touchCount != 1)
			return;
		if (Input.GetTouch (0).phase != TouchPhase.Ended)
			return;

		is_camera_move = false;
		touch_pos = Input.GetTouch (0).position;
		if (EventSystem.current.IsPointerOverGameObject (Input.GetTouch (0).fingerId)) {
			isTouchedPauseButton = true;
		}

		if (isTouchedPauseButton)
			return;

	}

	private void multiTouch () {
		if (Input. touchCount < 2) {
			return;
		}
		// Only the first two touches are used. If either is over a UI element, the whole gesture
		// is skipped for this frame.
		Touch touch_1 = Input.touches [0];
		Touch touch_2 = Input.touches [1];

		//main,menuボタンタップは無視
		if (EventSystem.current.IsPointerOverGameObject (touch_1.fingerId) || EventSystem.current.IsPointerOverGameObject (touch_2.fingerId)) {
			return;
		}

		if (touch_1.phase == TouchPhase.Began || touch_2.phase == TouchPhase.Began) {
			touch_vec = Vector2.zero;
			past_touch_pos = (touch_1.position + touch_2.position) / 2;
			start_fov = _camera.fieldOfView;
			is_start_zoom_touch = true;
		}
		if (touch_1.phase == TouchPhase.Moved || touch_2.phase == TouchPhase.Moved) {
			pinchDistance = Vector2.Distance (touch_1.position, touch_2.position);
			// Spacing before this frame is rebuilt from each touch's deltaPosition, so the result
			// is this frame's change in spacing.
			float beforeTouchDist = Vector2.Distance (touch_1.position - touch_1.deltaPosition, touch_2.position - touch_2.deltaPosition);
			pinchDistanceDelta = pinchDistance - beforeTouchDist;

			if (Mathf.Abs (pinchDistanceDelta) > 0) {
				pinchDistanceDelta *= pinchRatio;
			} else {
				pinchDistance = pinchDistanceDelta = 0;
			}

			if (Mathf.Abs (pinchDistanceDelta) > 0) {
				// The step scales with sin(fov). Spreading the fingers 10 px gives 10*6*0.15 = 9,
				// times sin 60° ≈ 0.866, so fov 60 drops to about 52.2, then is clamped to 18–76.
				_camera.fieldOfView -= pinchDistanceDelta * perspectiveZoomSpeed * Mathf.Sin (Mathf.Deg2Rad * _camera.fieldOfView);
				_camera.fieldOfView = Mathf.Clamp (_camera.fieldOfView, MinZoom, MaxZoom);
			}

			touch_vec = (touch_1.position + touch_2.position) / 2 - past_touch_pos;
			if (touch_vec.sqrMagnitude > 0) {
				cameraRotate (touch_vec);
				past_touch_pos = (touch_1.position + touch_2.position) / 2;
			}
		}
		if (touch_1.phase == TouchPhase.Ended || touch_2.phase == TouchPhase.Ended) {
			is_camera_move = false;
			// When one finger lifts, the pan origin moves to the remaining finger rather than
			// staying at the old midpoint.
			if (touch_1.phase == TouchPhase.Ended) {
				past_touch_pos = Input.GetTouch (1).position;
			} else if (touch_2.phase == TouchPhase.Ended) {
				past_touch_pos = Input.GetTouch (0).position;
			}
			if (touch_1.phase == TouchPhase.Ended && touch_2.phase == TouchPhase.Ended) {
				is_start_zoom_touch = false;
			}
		}
	}
	//---------------------------------------------------------------------
	//カメラ回転処理
	private void cameraRotate (Vector2 v) {
		// Vertical pixel motion drives pitch and horizontal motion drives yaw. Only positive yaw
		// is capped, at 25 degrees per call.
		float rotX = v.y * sensitivity;
		float rotY = v.x * sensitivity;

		//iPhone4でベタ打ちの場合
		if (rotY >= 25.0f) {
			rotY = 25.0f;
		}

		float temp_rot_x = rotate_X;

		rotate_X += rotX;
		rotate_Y += rotY;

		rotate_X %= 360.0f;
		rotate_Y %= 360.0f;

		// For example, rotate_X of 60 plus 10 becomes 65.
		rotate_X = Mathf.Clamp (rotate_X, -65.0f, 65.0f);
		// While the camera is lower than limit_height plus height, positive pitch input is refused
		// and its inertia cleared.
		if (tr.position.y - height < limit_height && rotX > 0) {
			rotate_X = temp_rot_x;
			touch_vec.y = 0;
		}
		//回転させる
		cameraPivot.localEulerAngles = new Vector3 (-rotate_X, rotate_Y, 0.0f);
	}

	//---------------------------------------------------------------------
	private bool isCameraRotating () {
		// Truncating to int treats components under one pixel as stopped, which ends the 0.91
		// decay.
		if ((int)Mathf.Abs (touch_vec.x) > 0 || (int)Mathf.Abs (touch_vec.y) > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Front is switched to Follow first so the camera can move onto the pivot. is_camera_move
	/// stays true, which suppresses the height correction.
	/// </summary>
	public void SetAutoRotate () {
		is_auto_rotate = true;
		is_camera_move = true;
		_camera.fieldOfView = 60.0f;
		if (Mode == mode.Front) {
			ChangeCameraMode ();
		}
		Fixed = false;
	}
	private void AutoRotate () {
		// A constant negative yaw input of 4 pixels per frame, so spin speed follows frame time
		// and field of view as a drag does.
		cameraRotate (new Vector2 (-4.0f, 0));
	}

	public void ChangeCameraMode () {
		// Front parents the camera to target so the local coordinates in SetFrontModePosition move
		// with the plane. ReinitTransform then places the camera for the new mode.
		Mode = Mode == mode.Follow ? mode.Front : mode.Follow;
		if (Mode == mode.Follow) {
			Fixed = true;
		} else {
			tr.SetParent (target);
		}
		_camera.fieldOfView = 60.0f;


		ReinitTransform ();
	}


	public void Shake () {
		// Disabling stops LateUpdate from overwriting the 2-second shake. DelayEnable restores it
		// when the tween completes.
		enabled = false;
		tr.DOShakePosition (2.0f, 1.0f, 10, 90.0f, false).OnComplete (DelayEnable);
	}

	private void DelayEnable () {
		enabled = true;
	}

	public void RenderAirplane (bool isRender) {
		if (isRender) {
			// The | 1 adds layer 0 (Default) to the named layers; leaving Airplane out hides the
			// plane.
			_camera.cullingMask = LayerMask.GetMask ("Water", "Airplane", "Trigger") | 1;
		} else {
			_camera.cullingMask = LayerMask.GetMask ("Water", "Trigger") | 1;
		}
	}

}
