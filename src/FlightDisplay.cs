/*
 * Draws flight instruments in a GUI or a HUD layout, chosen by ui_type: speed and altitude tapes,
 * an attitude display, a vertical speed marker and a heading display. Awake sets the scale
 * constants for the chosen layout. OnEnable, or ReinitDisplay, lays the tapes out around the
 * current values. Each unpaused frame, Update reads the aeroplane and moves every element by the
 * change since the last frame. Each tape recycles line panels in a loop: an index list keeps their
 * order, and when the middle panel drifts past half a panel, the far panel jumps to the other end
 * and gets new labels.
 */
using UnityEngine;
using FlightSimulator.Aeroplane;
using UnityEngine.UI;
using System.Collections.Generic;

public class FlightDisplay : MonoBehaviour {
	public enum UItype { _GUI, _HUD };
	[SerializeField] private UItype ui_type;

	public AeroplaneController aeroplane;
	public Transform trDirection;
	public Transform trTargetDirection;
	public RectTransform rectTrAttitude;
	public RectTransform rectTrVerticalSpeed;
	// Speed
	public RectTransform[] rectTrSpeedLines;
	public Text[] textSmallSpeed;
	public Text textCurrentSpeed;
	// Altitude
	public RectTransform[] rectTrAltitudeLines;
	public Text[] textSmallAltitude;
	public Text textCurrentAltitude;
	public Text textAbsoluteAltitude;
	// Direction
	public RectTransform[] rectTrDirectionLines;
	public Text[] textDirection;

	private float plane_speed = 0;
	private float plane_speed_prev = 0;
	private float plane_altitude = 0;
	private float plane_altitude_prev = 0;
	private float plane_direction = 0;
	private float plane_direction_prev = 0;
	/// <summary>
	/// Normal colour of the vertical speed marker in the HUD layout; it turns red when descending
	/// faster than 5.
	/// </summary>
	private Color hud_color = new Color(18f / 255f, 255f / 255f, 95f / 255f, 1f);

	private float speed_line_height;
	/// <summary>
	/// Tape units moved per knot. In the GUI layout, 8 labels × 20 knots × 1.0 = 160, which equals
	/// one panel height, so a full panel scrolls past per 160 knots.
	/// </summary>
	private float speed_line_change_ratio;
	private int speed_text_num;

	private float altitude_line_height;
	private float altitude_line_change_ratio;
	private int altitude_text_num;

	private float direction_line_width;
	private float direction_line_change_ratio;
	private int direction_text_num;

	/// <summary>
	/// Display units of attitude offset per unit of PitchAngle.
	/// </summary>
	private float pitch_angle_line_ratio;

	/// <summary>
	/// Panel indices in display order: element 0 is the panel at +height (top, or right for
	/// heading), element 1 is the centre, element 2 is the far end. Labels of panel p sit at text
	/// index p * text_num + i.
	/// </summary>
	private List<int> list_rectTr_speed;
	private List<int> list_rectTr_altitude;
	private List<int> list_rectTr_direction;

	private bool direction_initialized = false;
	private Transform tr_runway;
	private Image image_vertical_speed;

	/// <summary>
	/// Awake runs before OnEnable, so the lists and constants exist when ReinitDisplay first lays
	/// out the tapes.
	/// </summary>
	private void Awake() {
		list_rectTr_speed = new List<int>();
		list_rectTr_altitude = new List<int>();

		image_vertical_speed = rectTrVerticalSpeed.GetComponent<Image>();

		if(ui_type == UItype._GUI) {
			speed_text_num = 8;
			altitude_text_num = 8;

			speed_line_height = 160;
			altitude_line_height = 160;

			// GUI altitude: 8 labels × 200 ft × 0.1 = 160, again one panel height.
			speed_line_change_ratio = 1.0f;     // change speed/altitude
			altitude_line_change_ratio = 0.1f;

			pitch_angle_line_ratio = 131.78029f;

			// rotation of direction is determined by aeroplane rotation.y

			// direction of runway in gui
			if(g.tr_runway_landing == null) {
				// With no landing runway there is nothing to point at, so the marker is hidden and
				// tr_runway stays null, which skips the runway code in updateDirectionInfoGUI.
				trTargetDirection.gameObject.SetActive(false);
			}
			else {
				tr_runway = g.tr_runway_landing;
			}
		}

		else {
			speed_text_num = 6;
			altitude_text_num = 7;
			speed_line_height = 291;
			altitude_line_height = 274;
			speed_line_change_ratio = 2.45f;
			altitude_line_change_ratio = 0.195f;

			// direction in hud
			direction_text_num = 7;
			direction_line_width = 546;
			// 7 labels × 10° × 7.8 = 546, one panel width, so one panel covers 70° of heading.
			direction_line_change_ratio = 7.8f;

			pitch_angle_line_ratio = 183.3465f;

			// Only the HUD layout creates this list; the GUI layout never uses it.
			list_rectTr_direction = new List<int>();
		}
	}

	void OnEnable() {
		ReinitDisplay();
	}

	// Update is called once per frame
	void Update() {
		// While paused, the previous values are not shifted, so on resume the change is measured
		// from the last unpaused frame.
		if(Time.timeScale == 0)
			return;

		// The previous value must be saved before the new one is read, because the tape updates
		// move by the difference between the two.
		plane_speed_prev = plane_speed;
		plane_speed = aeroplane.ForwardSpeed * GameConstants.Unit.Ms2Knot;   // m/s to knots

		plane_altitude_prev = plane_altitude;
		plane_altitude = aeroplane.Altitude * GameConstants.Unit.Meter2Feet;     // m to feet

		updateSpeedInfo();
		updateAltitudeInfo();
		updatePitchAndRollInfo();
		updateVerticalSpeedInfo();

		if(ui_type == UItype._GUI) {
			updateDirectionInfoGUI();
		}
		else {
			// The GUI layout sets its heading rotation directly from yaw, so only the HUD needs
			// the previous heading.
			plane_direction_prev = plane_direction;
			plane_direction = aeroplane.TR.eulerAngles.y;
			updateDirectionInfoHUD();
		}
	}

	void initSpeedInfo() {
		plane_speed = plane_speed_prev = aeroplane.ForwardSpeed * GameConstants.Unit.Ms2Knot;
		int temp = (int) plane_speed;

		// Rounds to the nearest 20 knots: 137 has remainder 17, so it becomes 140; 123 has
		// remainder 3, so it becomes 120.
		if((temp % 20) < 10) {
			temp -= temp % 20;
		}
		else {
			temp += 20 - temp % 20;
		}

		list_rectTr_speed.Clear();
		for(int i = 0; i < rectTrSpeedLines.Length; i++) {
			list_rectTr_speed.Add(i);
			// Panel i is placed at height × (1 − i), so panel 0 is at +height, panel 1 at 0 and
			// panel 2 at −height.
			rectTrSpeedLines[i].anchoredPosition = new Vector2(rectTrSpeedLines[i].anchoredPosition.x, speed_line_height * (1 - i));
		}
		int number = textSmallSpeed.Length / 2;
		for(int i = 0; i < textSmallSpeed.Length; i++) {
			// Labels count down by 20 from the top. The middle label index shows the rounded
			// speed.
			textSmallSpeed[i].text = (temp + (number - i) * 20).ToString();
		}
	}

	void updateSpeedInfo() {
		textCurrentSpeed.text = ((int) plane_speed).ToString();

		float diff = plane_speed - plane_speed_prev;
		for(int i = 0; i < rectTrSpeedLines.Length; i++) {
			// Positions move by the change in speed, not by the absolute speed. This assumes the
			// last init left the tape centred on the speed at that moment.
			rectTrSpeedLines[i].anchoredPosition -= new Vector2(0, diff * speed_line_change_ratio);
		}
		// Speed is falling and the centre panel has passed half a height upward. The top panel is
		// moved three heights down to the bottom and relabelled below the lowest label of the old
		// bottom panel, which is its last label.
		if(rectTrSpeedLines[list_rectTr_speed[1]].anchoredPosition.y > speed_line_height / 2) {
			rectTrSpeedLines[list_rectTr_speed[0]].anchoredPosition -= new Vector2(0, speed_line_height * 3);
			int before = int.Parse(textSmallSpeed[list_rectTr_speed[2] * speed_text_num + speed_text_num - 1].text);
			for(int i = 0; i < textSmallSpeed.Length / 3; i++) {
				textSmallSpeed[list_rectTr_speed[0] * speed_text_num + i].text = (before - 20 * (i + 1)).ToString();
			}
			list_rectTr_speed.Add(list_rectTr_speed[0]);
			list_rectTr_speed.RemoveAt(0);
		}
		else if(rectTrSpeedLines[list_rectTr_speed[1]].anchoredPosition.y < -speed_line_height / 2) {
			rectTrSpeedLines[list_rectTr_speed[2]].anchoredPosition += new Vector2(0, speed_line_height * 3);
			int after = int.Parse(textSmallSpeed[list_rectTr_speed[0] * speed_text_num + 0].text);
			for(int i = 0; i < textSmallSpeed.Length / 3; i++) {
				textSmallSpeed[list_rectTr_speed[2] * speed_text_num + i].text = (after + 20 * (speed_text_num - i)).ToString();
			}
			list_rectTr_speed.Insert(0, list_rectTr_speed[2]);
			list_rectTr_speed.RemoveAt(list_rectTr_speed.Count - 1);
		}
	}

	void initAltitudeInfo() {
		plane_altitude = plane_altitude_prev = aeroplane.Altitude * GameConstants.Unit.Meter2Feet;
		int temp = (int) plane_altitude;

		// Rounds to the nearest 200 ft: 1350 has remainder 150, so it becomes 1400; 1250 becomes
		// 1200.
		if((temp % 200) < 100) {
			temp -= temp % 200;
		}
		else {
			temp += 200 - temp % 200;
		}

		list_rectTr_altitude.Clear();
		for(int i = 0; i < rectTrAltitudeLines.Length; i++) {
			list_rectTr_altitude.Add(i);
			rectTrAltitudeLines[i].anchoredPosition = new Vector2(rectTrAltitudeLines[i].anchoredPosition.x, altitude_line_height * (1 - i));
		}
		int number = textSmallAltitude.Length / 2;
		for(int i = 0; i < textSmallAltitude.Length; i++) {
			textSmallAltitude[i].text = (temp + (number - i) * 200).ToString();
		}
	}

	void updateAltitudeInfo() {
		textCurrentAltitude.text = ((int) plane_altitude).ToString();

		float diff = plane_altitude - plane_altitude_prev;
		for(int i = 0; i < rectTrAltitudeLines.Length; i++) {
			rectTrAltitudeLines[i].anchoredPosition -= new Vector2(0, diff * altitude_line_change_ratio);
		}
		// Same panel rotation as the speed tape, with a step of 200 ft per label.
		if(rectTrAltitudeLines[list_rectTr_altitude[1]].anchoredPosition.y > altitude_line_height / 2) {
			rectTrAltitudeLines[list_rectTr_altitude[0]].anchoredPosition -= new Vector2(0, altitude_line_height * 3);
			int before = int.Parse(textSmallAltitude[list_rectTr_altitude[2] * altitude_text_num + altitude_text_num - 1].text);
			for(int i = 0; i < textSmallAltitude.Length / 3; i++) {
				textSmallAltitude[list_rectTr_altitude[0] * altitude_text_num + i].text = (before - 200 * (i + 1)).ToString();
			}
			list_rectTr_altitude.Add(list_rectTr_altitude[0]);
			list_rectTr_altitude.RemoveAt(0);
		}
		else if(rectTrAltitudeLines[list_rectTr_altitude[1]].anchoredPosition.y < -altitude_line_height / 2) {
			rectTrAltitudeLines[list_rectTr_altitude[2]].anchoredPosition += new Vector2(0, altitude_line_height * 3);
			int after = int.Parse(textSmallAltitude[list_rectTr_altitude[0] * altitude_text_num + 0].text);
			for(int i = 0; i < textSmallAltitude.Length / 3; i++) {
				textSmallAltitude[list_rectTr_altitude[2] * altitude_text_num + i].text = (after + 200 * (altitude_text_num - i)).ToString();
			}
			list_rectTr_altitude.Insert(0, list_rectTr_altitude[2]);
			list_rectTr_altitude.RemoveAt(list_rectTr_altitude.Count - 1);
		}

		textAbsoluteAltitude.text = ((int) (aeroplane.AbsoluteAltitude * GameConstants.Unit.Meter2Feet)).ToString();
	}

	void updatePitchAndRollInfo() {
		// Rolls the whole attitude display by the roll angle, converted from radians to degrees.
		rectTrAttitude.eulerAngles = new Vector3(0, 0, aeroplane.RollAngle * Mathf.Rad2Deg);

		// Offsets the display by pitch × ratio along the rolled vertical axis (−sin r, cos r), so
		// the horizon shifts perpendicular to its own tilt. With zero roll, x is 0 and y is pitch
		// × ratio.
		float x = -aeroplane.PitchAngle * pitch_angle_line_ratio * Mathf.Sin(aeroplane.RollAngle);
		float y = aeroplane.PitchAngle * pitch_angle_line_ratio * Mathf.Cos(aeroplane.RollAngle);

		rectTrAttitude.anchoredPosition = new Vector2(x, y);
	}

	void updateDirectionInfoGUI() {
		trDirection.eulerAngles = new Vector3(0, 0, aeroplane.TR.eulerAngles.y);

		if(tr_runway != null) {
			Vector3 plane_to_target = tr_runway.position - aeroplane.TR.position;
			// Flattening both vectors measures only the horizontal bearing to the runway, ignoring
			// height.
			plane_to_target.y = 0;
			Vector3 plane_forward = aeroplane.TR.forward;
			plane_forward.y = 0;
			float angle_between = Vector3.Angle(plane_to_target, plane_forward);
			// Caps the marker at 54° so it stays on the dial.
			if(angle_between > 54) {
				angle_between = 54;
			}
			// In Unity's axes, a positive y of Cross(forward, target) means the runway is to the
			// right. An angle of 30° to the right becomes a rotation of 330.
			float dir = Vector3.Cross(plane_forward, plane_to_target).y;
			if(dir > 0) {
				angle_between = 360 - angle_between;
			}
			trTargetDirection.eulerAngles = new Vector3(0, 0, angle_between);
		}
	}

	void updateVerticalSpeedInfo() {
		// The marker position is piecewise linear in |VerticalSpeed| and is then given the sign of
		// the vertical speed.
		float vs = Mathf.Abs(aeroplane.VerticalSpeed);
		float y = 0;
		if(ui_type == UItype._GUI) {
			if(vs < 2) {
				y = vs * 21.3f;
			}
			else if(vs < 6) {
				// At vs = 4: 42.7 + 2/4 × 21.3 = 53.35. From 6 upward the marker is pinned at 64.
				y = 42.7f + (vs - 2) / 4 * 21.3f;
			}
			else {
				y = 64;
			}
			if(aeroplane.VerticalSpeed < 0) {
				y *= -1;
			}
			// The GUI marker is shifted 1 unit down in every case.
			y -= 1;

			if(aeroplane.VerticalSpeed < -5) {
				image_vertical_speed.color = Color.red;
			}
			else {
				image_vertical_speed.color = Color.green;
			}
        }
		else {
			if(vs < 2) {
				y = vs * 25;
			}
			else if(vs < 6) {
				// At vs = 4: 50 + 2/4 × 25 = 62.5, or −62.5 when descending. From 6 upward it is
				// pinned at 75.
				y = 50 + (vs - 2) / 4 * 25;
			}
			else {
				y = 75;
			}

			if(aeroplane.VerticalSpeed < 0) {
				y *= -1;
			}

			if(aeroplane.VerticalSpeed < -5) {
				image_vertical_speed.color = Color.red;
			}
			else {
				image_vertical_speed.color = hud_color;
			}
		}

		rectTrVerticalSpeed.anchoredPosition = new Vector2(rectTrVerticalSpeed.anchoredPosition.x, y);
	}

	System.Collections.IEnumerator initDirectionInfoHUD() {
		// Waits one frame before reading the heading. Until this finishes, direction_initialized
		// is false and updateDirectionInfoHUD returns at once.
		yield return null;
		plane_direction = plane_direction_prev = aeroplane.TR.eulerAngles.y;
		// Labels are tens of degrees. A heading of 123.4 gives centre 12, and ofs_x = 123.4 − 120
		// + 5 = 8.4, so every panel is shifted left by 8.4 × 7.8 ≈ 65.5 units.
		int center_direction = (int) plane_direction / 10;
		float ofs_x = plane_direction - center_direction * 10 + 5;

		list_rectTr_direction.Clear();
		for(int i = 0; i < rectTrDirectionLines.Length; i++) {
			list_rectTr_direction.Add(i);
			rectTrDirectionLines[i].anchoredPosition = new Vector2(direction_line_width * (1 - i) - ofs_x * direction_line_change_ratio, rectTrDirectionLines[i].anchoredPosition.y);
		}

		int center_idx = textDirection.Length / 2;
		for(int i = 0; i < textDirection.Length; i++) {
			int direction = center_direction + center_idx - i;
			textDirection[i].text = ClampDirection(direction).ToString();
		}
		direction_initialized = true;
	}

	void updateDirectionInfoHUD() {
		if(!direction_initialized) {
			return;
		}

		float diff = plane_direction - plane_direction_prev;
		// A jump over 180° means the heading crossed 0/360. The step is rebuilt from each
		// heading's distance to 0. From 359 to 1: 1 + 1 = 2. From 1 to 359: (1 + 1) × −1 = −2.
		if(Mathf.Abs(diff) > 180) {
			diff = 0;
			float sign = 1;
			if(plane_direction > 180) {
				diff += 360 - plane_direction;
				sign = -1;
			}
			else {
				diff += plane_direction;
			}
			if(plane_direction_prev > 180) {
				diff += 360 - plane_direction_prev;
			}
			else {
				diff += plane_direction_prev;
			}
			diff *= sign;
		}
		for(int i = 0; i < rectTrDirectionLines.Length; i++) {
			rectTrDirectionLines[i].anchoredPosition -= new Vector2(diff * direction_line_change_ratio, 0);
		}

		// Same three-panel rotation as the tapes, along x, with labels stepping by one ten-degree
		// unit and wrapped by ClampDirection.
		if(rectTrDirectionLines[list_rectTr_direction[1]].anchoredPosition.x > direction_line_width / 2) {
			rectTrDirectionLines[list_rectTr_direction[0]].anchoredPosition -= new Vector2(direction_line_width * 3, 0);
			int before = int.Parse(textDirection[list_rectTr_direction[2] * direction_text_num + direction_text_num - 1].text);
			for(int i = 0; i < textDirection.Length / 3; i++) {
				textDirection[list_rectTr_direction[0] * direction_text_num + i].text = ClampDirection(before - (i + 1)).ToString();
			}
			list_rectTr_direction.Add(list_rectTr_direction[0]);
			list_rectTr_direction.RemoveAt(0);
		}
		else if(rectTrDirectionLines[list_rectTr_direction[1]].anchoredPosition.x < -direction_line_width / 2) {
			rectTrDirectionLines[list_rectTr_direction[2]].anchoredPosition += new Vector2(direction_line_width * 3, 0);
			int after = int.Parse(textDirection[list_rectTr_direction[0] * direction_text_num + 0].text);
			for(int i = 0; i < textDirection.Length / 3; i++) {
				textDirection[list_rectTr_direction[2] * direction_text_num + i].text = ClampDirection(after + (direction_text_num - i)).ToString();
			}

			list_rectTr_direction.Insert(0, list_rectTr_direction[2]);
			list_rectTr_direction.RemoveAt(list_rectTr_direction.Count - 1);
		}
	}

	/// <summary>
	/// Re-centres the tapes on the current values and, for the HUD, restarts the delayed heading
	/// layout. Call it after the aeroplane's values jump, so that the per-frame differences do not
	/// carry the jump.
	/// </summary>
	public void ReinitDisplay() {
		initSpeedInfo();
		initAltitudeInfo();
		if(ui_type == UItype._HUD) {
			direction_initialized = false;
			StartCoroutine(initDirectionInfoHUD());
		}
	}

	public void SetTargetDirectionActive(bool active) {
		if(trTargetDirection != null) trTargetDirection.gameObject.SetActive(active);
	}

	/// <summary>
	/// Wraps only one turn of 36 units: −1 becomes 35 and 37 becomes 1. Inputs outside −36..71 stay
	/// out of range.
	/// </summary>
	static int ClampDirection(int direction) {
		if(direction < 0) {
			direction += 36;
		}
		else if(direction >= 36) {
			direction -= 36;
		}
		return direction;
	}
}
