/*
 * Shows the weather setup screen for a trip between two selected airports, filling localized
 * labels, restoring the cloud, wind and gust sliders from PlayerPrefs and fading out a cover
 * image. After a delay the Init coroutine places both airport icons on the map, zooms and clamps
 * it, then starts DrawCurve, which grows a colored arc between the icons and restarts it
 * endlessly. The back and go handlers stop those coroutines and destroy both VectorLines before
 * leaving; go first copies the controls into g.gl.WeatherSetting and PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Etc.Classes.Lang;
using DG.Tweening;
using UnityStandardAssets.CrossPlatformInput;
using System.Collections.Generic;
using Vectrosity;

public class WeatherSettingVC : MonoBehaviour
{
    private Lang lang_mgr;

    // 타이탈 문구
    public Text text_title;
    public Text text_sub_title;

	public Text text_sky_coverage;
	public Text text_wind_direction;
	public Text text_wind_velocity;
	public Text text_gust_intention;

	public Text text_wind_value;
	public Text text_gust_value;

	public Text text_back;
	public Text text_go;

    public WeatherSettingJoystick joystick_wind;
    public Text[] text_airport = new Text[2];
    public GameObject[] button_icon_airport = new GameObject[2];

	public RectTransform image_map_mask;
    public RectTransform image_map;
    public Image image_bg;
	public Image image_cloud_icon;
	public Slider slide_cloud;
	public Slider slider_wind;
	public Slider slider_gust;

    // 에어포트 위치
    private const int ORIGIN_MAP_WIDTH = 2093;
	/// <summary>
	/// Size of the space that airport_pos values are given in; Init rescales from it to the mask
	/// size.
	/// </summary>
	private const int ORIGIN_MAP_HEIGHT = 1327;

    private VectorLine line;
    private VectorLine path_line;
    public Material line_material;

    private List<Color32> colors;
    private List<Vector3> points;
    /// <summary>
    /// Bezier inputs for MakeCurve: [0] first airport, [1] its control point, [2] second airport,
    /// [3] its control point.
    /// </summary>
    private Vector2[] curve_points = new Vector2[4];
    private int segments = 60;
    /// <summary>
    /// World distance between the two icons, set in Init and reused by DrawCurve as the
    /// control-point radius.
    /// </summary>
    private float dist;
    /// <summary>
    /// Stays 1 unless Init finds the airports close together.
    /// </summary>
    private float map_scale = 1.0f;

    void Start () {

        // GLOBAL
        if (g.gl == null) {
            // Without the global state there are no airports or language to show, so the screen
            // stays unconfigured.
            return;
        }

        lang_mgr = new Lang ("Language/subview", "weather_setting_" + g.gl.Language.ToString());
        text_title.text = lang_mgr.getString("title");
        text_sub_title.text = lang_mgr.getString("sub_title");
        text_sky_coverage.text = lang_mgr.getString("sky_coverage");
        text_wind_direction.text = lang_mgr.getString("wind_direction");
        text_wind_velocity.text = lang_mgr.getString("wind_velocity");
        text_gust_intention.text = lang_mgr.getString("gust_intention");
        text_back.text = lang_mgr.getString("back");
        text_go.text = lang_mgr.getString("go");

		g.gl.LoadImageUserInfo (transform.FindChild ("ImageFrame").FindChild ("ImageTopBg").transform);

        image_bg.color = new Color(1, 1, 1, 1);
        image_bg.DOFade(0, 0.5f).OnComplete(OnFadeComplete);

		// GetInt returns 0 for a key never saved, so a first visit starts each slider at 0,
		// clamped to the slider's minimum.
		slide_cloud.value = PlayerPrefs.GetInt ("WEATHER_CLOUD");
        slider_wind.value = PlayerPrefs.GetInt("WEATHER_WIND_VELOCITY");
        slider_gust.value = PlayerPrefs.GetInt("WEATHER_GUST");

        Init();

		SendMessage ("SetFont");
		UpdateView ();   

        // Init waits Global.DelayInitSeconds before reading icon and mask sizes.
        StartCoroutine(Init());
	}

	void OnFadeComplete()
	{
		image_bg.gameObject.SetActive (false);
	}
    
    /// <summary>
    /// Keeps the scaled map covering the mask. With a 2000-wide map (half 1000), scale 1, a
    /// 1000-wide mask (half 500) and pos_x 600, the left edge at -400 is inside -500, so pos_x
    /// becomes 1000 - 500 + 20 = 520. The right-edge and Y checks work the same way.
    /// </summary>
    void UpdateMapPosition() {

        float pos_x = image_map.localPosition.x;
        float pos_y = image_map.localPosition.y;

        float width = image_map.sizeDelta.x * 0.5f;
        float height = image_map.sizeDelta.y * 0.5f;

        float screen_width = image_map_mask.sizeDelta.x * 0.5f;
        float screen_height = image_map_mask.sizeDelta.y * 0.5f;

        int offset = 20;

        if(pos_x - (width * map_scale) >= -screen_width) {
            pos_x = (width * map_scale) - screen_width + offset;
        }
        else if(pos_x + (width * map_scale) <= screen_width) {
            pos_x = -(width * map_scale) + screen_width - offset;
        }

        if(pos_y - (height * map_scale) >= -screen_height) {
            pos_y = (height * map_scale) - screen_height + offset;
        }
        else if(pos_y + (height * map_scale) <= screen_height) {
            pos_y = -(height * map_scale) + screen_height - offset;
        }

        image_map.localPosition = new Vector3(pos_x, pos_y, 0);
    }

    IEnumerator Init() {
        yield return new WaitForSeconds(Global.DelayInitSeconds);

        RectTransform[] rt_icon_airport = new RectTransform[2];

        for (int i = 0; i < 2; i++) {
            rt_icon_airport [i] = button_icon_airport[i].GetComponent<RectTransform>();
            rt_icon_airport [i].localPosition = new Vector3 (g.gl.AirportInfo [g.gl.SelectedAirport[i]].airport_pos [0], g.gl.AirportInfo [g.gl.SelectedAirport[i]].airport_pos [1], 0);

            // Maps source x to mask-centred x; with a 1000-wide mask, x 2093 gives 2093 *
            // (1000/2093) - 500 = 500, the right edge.
            float pos_x = (rt_icon_airport [i].localPosition.x * (image_map_mask.sizeDelta.x / ORIGIN_MAP_WIDTH)) - (image_map_mask.sizeDelta.x / 2);
            // Source y counts down from the top, so it is subtracted from ORIGIN_MAP_HEIGHT before
            // scaling to an upward, centred y.
            float pos_y = ((ORIGIN_MAP_HEIGHT - rt_icon_airport [i].localPosition.y) * (image_map_mask.sizeDelta.y / ORIGIN_MAP_HEIGHT)) - (image_map_mask.sizeDelta.y / 2);

            rt_icon_airport [i].localPosition = new Vector3 (pos_x, pos_y, 0);
        }

        dist = Vector3.Distance (button_icon_airport[0].transform.position, button_icon_airport[1].transform.position);

        // Closer airports get more zoom: dist 1.0 gives scale 4, dist 0.2 gives 4.8; other
        // distances keep scale 1.
        if (dist > 0 && dist < 1.2f) {
            map_scale = 5.0f - dist;
        }

        image_map.localScale = new Vector3 (map_scale, map_scale, map_scale);

        // Moves the map back by the icons' midpoint as it lands after scaling.
        image_map.localPosition -= ((rt_icon_airport [0].localPosition + rt_icon_airport [1].localPosition) / 2) * map_scale;

        // Inverse of the map scale, e.g. 0.25 at scale 4.
        rt_icon_airport [0].localScale = new Vector3 (1.0f / map_scale, 1.0f / map_scale, 1.0f / map_scale);
        rt_icon_airport [1].localScale = new Vector3 (1.0f / map_scale, 1.0f / map_scale, 1.0f / map_scale);

        UpdateMapPosition();

        StartCoroutine(DrawCurve());
    }

	IEnumerator DrawCurve() {
        
        VectorLine.canvas.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, -1);

        // Direction from the first icon to the second in degrees, from -180 to 180.
        float angle = Mathf.Atan2(button_icon_airport[1].transform.position.y - button_icon_airport[0].transform.position.y, button_icon_airport[1].transform.position.x - button_icon_airport[0].transform.position.x) * 180 / Mathf.PI;

        Vector3 center = Vector3.Lerp(button_icon_airport[0].transform.position, button_icon_airport[1].transform.position, 0.5f);

        points = new List<Vector3>();
        curve_points[0] = (Vector2)button_icon_airport[0].transform.position;
        curve_points[2] = (Vector2)button_icon_airport[1].transform.position;

        // Both controls sit on a circle of radius dist/2 around the midpoint. For angle 0 they
        // land at 140° and 40°, and for angle 180 at 40° and 140°, so either way the arc bows
        // upward.
        if(Mathf.Abs(angle) < 90) {
            curve_points[1] = (Vector2)new Vector3(center.x + dist / 2 * Mathf.Cos((angle + 140) * Mathf.PI / 180), center.y + dist / 2 * Mathf.Sin((angle + 140) * Mathf.PI / 180), 0);
            curve_points[3] = (Vector2)new Vector3(center.x + dist / 2 * Mathf.Cos((angle + 40) * Mathf.PI / 180), center.y + dist / 2 * Mathf.Sin((angle + 40) * Mathf.PI / 180), 0);
        }
        else {
            curve_points[1] = (Vector2)new Vector3(center.x + dist / 2 * Mathf.Cos((angle - 140) * Mathf.PI / 180), center.y + dist / 2 * Mathf.Sin((angle - 140) * Mathf.PI / 180), 0);
            curve_points[3] = (Vector2)new Vector3(center.x + dist / 2 * Mathf.Cos((angle - 40) * Mathf.PI / 180), center.y + dist / 2 * Mathf.Sin((angle - 40) * Mathf.PI / 180), 0);
        }

        // Holds 61 points for 60 segments; this line is only sampled for positions and never
        // drawn.
        line = new VectorLine("Curve", new List<Vector3>(segments + 1), line_material.mainTexture, 5, LineType.Continuous, Joins.Fill);
        line.MakeCurve((Vector3)curve_points[0], (Vector3)curve_points[1], (Vector3)curve_points[2], (Vector3)curve_points[3], segments);
        
        // Integer arithmetic: a 1920-wide screen gives 36, a 1000-wide screen gives 24000/1280 =
        // 18.
        float line_width = 24 * Screen.width / 1280;
        path_line = new VectorLine("Path", new List<Vector3>(), line_material.mainTexture, line_width, LineType.Continuous);
        path_line.textureScale = 1.0f;

        colors = new List<Color32>();

        Color start_color = g.gl.Yellow;
        Color end_color = g.gl.Cyan;

        path_line.smoothColor = true;

        int time_unit = 30;

        // Per-step distance along the curve and per-step color change over 30 steps.
        float delta_l = line.GetLength() / time_unit;
        float delta_r = (start_color.r - end_color.r) / time_unit;
        float delta_g = (start_color.g - end_color.g) / time_unit;
        float delta_b = (start_color.b - end_color.b) / time_unit;
        
        for (int i = 0; i < time_unit; i++) {

            // Yields once each step, so one point is added per frame.
            yield return new WaitForSeconds(0.0f);

            // Samples at 0, 1/30, … 29/30 of the curve length.
            Vector3 point = line.GetPoint3D (delta_l * i);
            path_line.points3.Add (point);
            path_line.Draw ();

            // Colors go on segments, and a continuous line has one fewer segment than points, so
            // the first point adds no color.
            if (i > 0) {
                // The alpha of 255 is clamped to fully opaque when converted to Color32.
                Color32 color = new Color (start_color.r - delta_r * i, start_color.g - delta_g * i, start_color.b - delta_b * i, 255f);
                colors.Add (color);
                path_line.SetColors (colors);
            }
        }

        // Lines are rebuilt on each pass, so the arc is recomputed from the icons' current
        // positions.
        VectorLine.Destroy (ref line);
        VectorLine.Destroy (ref path_line);

        // Ends this run and starts a fresh one, replaying the growing arc indefinitely.
        StopAllCoroutines();
        StartCoroutine(DrawCurve());
    }

    public void UpdateView() {
		// Sprite is chosen by the cloud slider's integer value.
		image_cloud_icon.sprite = Resources.Load ("Image/WeatherSetting/icon_weather_" + (int)slide_cloud.value, typeof(Sprite)) as Sprite;

        text_wind_value.text = ((int)slider_wind.value).ToString();
        text_gust_value.text = ((int)slider_gust.value).ToString();

        for (int i = 0; i < 2; i++) {
            text_airport [i].text = g.gl.AirportInfo [g.gl.SelectedAirport [i]].airport_name;
            button_icon_airport [i].transform.FindChild("ImageInfo").FindChild("TextCode").GetComponent<Text> ().text = g.gl.AirportInfo [g.gl.SelectedAirport [i]].code + ".";
        }
	}


	public void OnTouchBack(){   
        // The lines sit on VectorLine.canvas rather than under this view, so they are destroyed
        // explicitly before the view goes.
        StopAllCoroutines ();
        VectorLine.Destroy (ref line);
        VectorLine.Destroy (ref path_line);

        Destroy (this.gameObject);
		Instantiate (Resources.Load ("SubView/AirportSelection/AirportSelectionVC"));
	}

	public void OnTouchGo(){
		g.gl.PlaySound_next_button ();

        StopAllCoroutines ();
        VectorLine.Destroy (ref line);
        VectorLine.Destroy (ref path_line);

        SaveWeatherSetting ();

        StopAllCoroutines ();
        Destroy (this.gameObject);

		// Records this screen's resource path before opening the airplane screen.
		g.gl.SubViewList.Add ("SubView/WeatherSetting/WeatherSettingVC");
		Instantiate (Resources.Load ("SubView/AirplaneSelection/AirplaneSelectionVC"));
	}

	private void SaveWeatherSetting(){
		if (g.gl != null) {
			g.gl.WeatherSetting.cloud = (int)slide_cloud.value;
			// Wind direction is the arrow's world Z rotation in degrees, from 0 to 360.
			g.gl.WeatherSetting.wind_direction = joystick_wind.image_arrow.transform.eulerAngles.z;
			g.gl.WeatherSetting.wind_velocity = (int)slider_wind.value;
            g.gl.WeatherSetting.gust = (int)slider_gust.value;

			PlayerPrefs.SetInt ("WEATHER_CLOUD", g.gl.WeatherSetting.cloud);
			PlayerPrefs.SetFloat ("WEATHER_WIND_DIRECTION", g.gl.WeatherSetting.wind_direction);
			PlayerPrefs.SetInt ("WEATHER_WIND_VELOCITY", (int)g.gl.WeatherSetting.wind_velocity); 
            PlayerPrefs.SetInt("WEATHER_GUST", (int)g.gl.WeatherSetting.gust); 
        }
	}
}
