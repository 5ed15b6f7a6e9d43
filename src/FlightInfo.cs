/*
 * Drives the flight scene's on-screen cockpit for a Unity flight game: throttle, flap, brake and
 * landing-gear controls, the rotating navigation display, caution panels, score and timer,
 * direction hints, the score list, the map, and the pause and quit dialogs. Awake registers the
 * component in g.flight_info. Start then sets up the language, runway, camera mode, the GUI or HUD
 * skin and the waypoint markers, in that order. Each unpaused frame, Update refreshes the
 * navigation display, the cautions, the brake availability and the score. Slider and button
 * callbacks write into the user-control component, and the pause and quit paths share
 * Time.timeScale as the single paused flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using FlightSimulator;
using FlightSimulator.Aeroplane;
using Etc.Classes.Lang;
using Vectrosity;
using DG.Tweening;
using System.Collections.Generic;

public class FlightInfo : BaseObject {
    /// <summary>
    /// Request identifiers kept by the class in request_idx.
    /// </summary>
    private enum REQUEST {
        LANDING_END,
    }

    /// <summary>
    /// Hint directions for the indicator arrows; AnimateIndicateDirection maps each one to an arrow
    /// rotation and a slide path.
    /// </summary>
    public enum Direction {
        Right,
        Up,
        Left,
        Down,
    }

    private Lang lang_mgr;

    [Header("Aeroplane")]
    public AeroplaneController aeroplane;
    public AeroplaneUserControl2Axis user_control;
    public AeroplaneAudio plane_audio;

    [Header("Flight")]
    public FlightManager flight_mgr;
    public WeatherManager weather_manager;
    public GameObject flight_info_3d;

    [Header("Camera")]
    public CameraManager camera_mgr;

    [Header("HUD")]
    public Text textScoreText;
    public Text textScore;
    public Text textLeftTime;
    public Text textAdditionalMissionInfo;
    public Button buttonUIchange;
    public Button buttonCameraChange;
    public Sprite[] spriteCameraChange;
    public FlightDisplay[] flightDisplays;
    public Button buttonCalibration;
    public Button buttonPause;
    public RectTransform[] rectTrIndicateDirection;
    public GameObject objCenterPoint;

    [Header("GUI")]
    public GameObject objGUI;
    public GameObject objHUD;
    public Image imageNavigationDisplayBg;
    public Image imageNavPlane;
    public RectTransform rectTrNavMask;
    public RectTransform rectTrNavPivot;
    public RectTransform rectTrNavRunway;
    public Text[] textNavCircleDistance;
    public Text textWaypointDistance;
    public Text textTrackDirection;
    public GameObject prefabNavWaypoint;
    public Material materialDashLine;
    public RectTransform rectTrLandingGear;
    public Slider sliderThrottle;
    public Slider sliderFlaps;
    public Slider sliderBrake;
    public RectTransform[] rectTrLandingGearUpDown;
    public Image imageThrottleBg;
    public Image imageThrottleBtn;
    public Image imageSlidersBg;
    public Image imageFlapsBtn;
    public Image imageBrakeBtn;
    public Image imageLandingGear;

    [Header("Pause")]
    public GameObject panelPause;
    public Text textCalibration;
    public Text textRetry;
    public Text textQuit;

    [Header("Mission")]
    public GameObject objMissionDescriptionBg;
    public Text textMissionNumber;
    public Text textMissionName;
    public Text textMissionDescription;
    public Text textAirportName;
    public Text textAirplaneName;
    public Text textLandingSpeed;
    public Text textWindSpeed;

    [Header("Caution")]
    public GameObject LandingGearCaution;
    public GameObject FailureCaution;
    public GameObject StallCaution;
    public GameObject VerticalSpeedCaution;
    public Text textLandingGearCaution;
    public Text textFailureCaution;
    public Text textStallCaution;
    public Text textVerticalSpeedCaution;

    [Header("Score List")]
    public RectTransform rectTrScoreList;
    public Image imageShowScoreList;
    public Sprite[] spriteShowScoreListBtn;

    [Header("Map")]
    public GameObject panelMap;
    public Image imageMap;

    [Header("Special Mission")]
    public Button buttonFuelDumping;
    Transform prefab_fuel_dumping;

    /// <summary>
    /// Radius of the first navigation range ring, in nautical miles; both the map scale and the
    /// ring labels are derived from it.
    /// </summary>
    float nav_range_nm = 2f;
    AeroplaneAnimator plane_animator;
    WaypointManager waypoint_mgr;

    /// <summary>
    /// Two fuel-dumping emitters, one per wing, created on the first fuel-dump press.
    /// </summary>
    ParticleSystem[] fuel_dumping;
    /// <summary>
    /// Gear state as shown by the UI; it also gates whether the brake slider can be enabled on the
    /// runway.
    /// </summary>
    bool landing_gear_down = false;
    /// <summary>
    /// Blocks gear toggling while the four-second gear movement runs.
    /// </summary>
    bool is_landing_gear_moving = false;

    Transform tr_runway;
    /// <summary>
    /// One marker per waypoint, parented under the navigation pivot so that they rotate with it.
    /// </summary>
    List<RectTransform> rectTrNavWaypointList;
    VectorLine track_line;

    /// <summary>
    /// The HUD tint applied to the navigation display, RGB 18, 255, 95 out of 255.
    /// </summary>
    Color Mint = new Color(18f / 255f, 1f, 95f / 255f);
    /// <summary>
    /// World-to-display scale, recomputed every frame from nav_range_nm.
    /// </summary>
    float nav_range_ratio;
    float wind_speed;

    int success = 0;

    float init_distance;

    /// <summary>
    /// Index of the active cockpit style in Global.FLIGHT_UI; it also selects the entry in
    /// flightDisplays.
    /// </summary>
    int current_ui = 0;
    /// <summary>
    /// True only while the player drags the flap slider, so that flap sounds play only for drags.
    /// </summary>
    bool is_flap_slider_drag = false;
    bool show_score_list = false;
    /// <summary>
    /// Blocks score-list toggles until the slide tween has finished.
    /// </summary>
    bool score_list_moving = false;
    /// <summary>
    /// Current hint direction for each indicator arrow, indexed by the same type used for
    /// rectTrIndicateDirection.
    /// </summary>
    Direction[] indicate_direction;

    private REQUEST request_idx;

    void Awake() {
        // Publishes this instance globally so that other scene objects can reach the cockpit UI.
        g.flight_info = this;
        sliderThrottle.enabled = true;

        // Locks auto-rotation between the two landscape orientations during flight; Pause and
        // OnDestroy release it.
        LockAutoRotation(true);
    }

    void Start() {
        // Starts unfrozen, because a previous scene or a quit dialog may have left the time scale
        // at 0.
        Time.timeScale = 1f;
        plane_animator = aeroplane.transform.GetComponentInChildren<AeroplaneAnimator>();
        waypoint_mgr = g.waypoint_mgr;
        fuel_dumping = new ParticleSystem[2];
        indicate_direction = new Direction[2];
        rectTrNavWaypointList = new List<RectTransform>();

        // Without global settings, the language file with suffix 0 is used.
        if (g.gl == null)
            lang_mgr = new Lang(@"Language/subview", @"flight_simulator_0");
        else
            lang_mgr = new Lang(@"Language/subview", @"flight_simulator_" + g.gl.Language);

        // Runs after waypoint_mgr is assigned, because circling flights read its PathChanged flag.
        ResetRunwayInfo();

        // Restores the last chosen cockpit style, defaulting to index 0.
        current_ui = PlayerPrefs.GetInt("FLIGHT_UI_MODE", 0);
        // Non-free-flight missions numbered 5 or lower switch away from the front camera. The HUD
        // style switches away from the follow camera, because that style disables the camera
        // button.
        if (camera_mgr.Mode == CameraManager.mode.Front && !g.gl.FreeFlight && g.gl.SelectedMission <= 5) {
            camera_mgr.ChangeCameraMode();
        } else if (camera_mgr.Mode == CameraManager.mode.Follow && current_ui == (int)Global.FLIGHT_UI.HUD) {
            camera_mgr.ChangeCameraMode();
        }
        // initView builds the track line before changeUItype recolours it, and updateView then
        // syncs the camera button sprite.
        initView();
        updateView();
        ResetNavWaypoint();

        // Every mission except Takeoff1 starts with the throttle locked for one second.
        if (g.gl.SelectedMission != GameConstants.Mission.Takeoff1) {
            StartCoroutine("ResetThrottleTouch");
        }
    }

    /// <summary>
    /// Releases the rotation lock and unfreezes time, so that a scene loaded while paused does not
    /// start frozen.
    /// </summary>
    void OnDestroy() {
        LockAutoRotation(false);
        Time.timeScale = 1f;
    }

    void Update() {
        // While paused, the whole per-frame refresh is skipped.
        if (Time.timeScale == 0f)
            return;

        updateNavigationDisplay();
        updateCaution();

        // Brake with if landing gear down and in runway collider.
        if (WheelTrigger.in_runway_range && landing_gear_down && !sliderBrake.interactable) {
            sliderBrake.interactable = true;
        } else if (!WheelTrigger.in_runway_range && sliderBrake.interactable) {
            sliderBrake.value = 0;
            sliderBrake.interactable = false;
        }

        // Free flight has no score, so the score text is left as initView set it.
        if (g.gl != null && !g.gl.FreeFlight) {
            updateScore();
        }
    }

    /// <summary>
    /// Unity calls this with false when the app returns to the foreground, so a resumed game opens
    /// the pause menu, except during replays.
    /// </summary>
    void OnApplicationPause(bool pause) {
        if (!pause && !flight_mgr.IsReplayMode) {
            Pause();
        }
    }

    /// <summary>
    /// Sets the starting controls. A takeoff starts on the ground with the gear down, full flaps,
    /// full brake and zero throttle. Otherwise the flight starts airborne with gear up, no flaps
    /// and no brake. The throttle is then 0.5, or the mission's preset throttle when the flight is
    /// on the mission's first scene.
    /// </summary>
    public void InitFlightInfo(bool takeoff) {
        if (takeoff) {
            landing_gear_down = true;
            user_control.Flap = sliderFlaps.value = 1f;
            user_control.Brake = sliderBrake.value = 1f;
            sliderThrottle.value = 0f;
        } else {
            landing_gear_down = false;
            user_control.Flap = sliderFlaps.value = 0f;
            user_control.Brake = sliderBrake.value = 0f;
            if (g.gl.FreeFlight) {
                sliderThrottle.value = 0.5f;
            } else {
                if (g.gl.CurrentSceneIdx == 0) {
                    sliderThrottle.value = g.gl.MissionInfo[g.gl.SelectedMission].throttle;
                } else {
                    sliderThrottle.value = 0.5f;
                }
            }
        }
    }

    /// <summary>
    /// Sets fonts, localised texts, the mission or airport briefing, the navigation display, the
    /// score list and the cockpit style, once at Start.
    /// </summary>
    void initView() {
        textScoreText.font = Global.GetCurrentFont();
        textLandingGearCaution.font = Global.GetCurrentFont();
        textFailureCaution.font = Global.GetCurrentFont();
        textStallCaution.font = Global.GetCurrentFont();
        textVerticalSpeedCaution.font = Global.GetCurrentFont();
        textCalibration.font = Global.GetCurrentFont();
        textRetry.font = Global.GetCurrentFont();
        textQuit.font = Global.GetCurrentFont();
        textMissionName.font = Global.GetCurrentFont();

        textLeftTime.text = string.Empty;
        textLandingGearCaution.text = lang_mgr.getString("check_landing_gear");
        textVerticalSpeedCaution.text = lang_mgr.getString("vertical_speed_caution");

        // Wind speed is the magnitude of the wind vector, shown with one decimal, so a magnitude
        // of 12.34 reads "12.3 knots".
        wind_speed = weather_manager.WindSpeed.magnitude;
        textWindSpeed.text = string.Format("{0:0.0} knots", wind_speed);

        buttonFuelDumping.gameObject.SetActive(false);
        if (g.gl != null) {
            lang_mgr = new Lang(@"Language/subview", string.Format("flight_simulator_{0}", g.gl.Language));
            if (g.gl.FreeFlight) {
                textScoreText.text = lang_mgr.getString("free_flight");
                textScore.text = string.Empty;
            } else {
                textScoreText.text = lang_mgr.getString("score");
                // Only the emergency-patient mission loads the smoke prefab; without it,
                // OnFuelDumping creates no emitters.
                if (g.gl.SelectedMission == GameConstants.Mission.EmergencyPatient) {
                    prefab_fuel_dumping = Resources.Load<Transform>("Particle/Smoke/Smoke");
                }
            }

            // for Korean
            if (g.gl.Language == (int)Global.LANGUAGE.KOREAN) {
                // Korean text sits 4 units higher, achieved by shifting the score label's anchored
                // position.
                Vector2 pos = textScoreText.GetComponent<RectTransform>().anchoredPosition;
                pos.y += 4.0f;
                textScoreText.GetComponent<RectTransform>().anchoredPosition = pos;
            }
        }

        // With the gear down, the gear indicator is placed at the height of the second anchor in
        // rectTrLandingGearUpDown; otherwise it keeps its scene position.
        if (landing_gear_down) {
            int idx = (landing_gear_down) ? 1 : 0;
            float y = rectTrLandingGearUpDown[idx].anchoredPosition.y;
            rectTrLandingGear.anchoredPosition = new Vector2(rectTrLandingGear.anchoredPosition.x, y);
        }

        sliderBrake.interactable = landing_gear_down;

        // Tutorial flights hide the slider panel and the throttle; alpine flights hide only the
        // panel background.
        if (FlightManager.IsTutorialFlight()) {
            imageSlidersBg.gameObject.SetActive(false);
            sliderThrottle.gameObject.SetActive(false);
        }
        if (FlightManager.IsAlpineFlight()) {
            imageSlidersBg.gameObject.SetActive(false);
        }

        textCalibration.text = lang_mgr.getString("calibration");
        textRetry.text = lang_mgr.getString("retry");
        textQuit.text = lang_mgr.getString("quit");

        textAirplaneName.text = string.Format("{0} - {1}", lang_mgr.getString("model"), g.gl.PlaneInfo[g.gl.SelectedPlaneModel].name);
        // The normal landing speed shown is the plane's control-fail speed times
        // GameConstants.Unit.Ms2Knot, plus 25, rounded to a whole number; a product of 100 shows
        // "125 KNOTS".
        textLandingSpeed.text = string.Format("{0} - {1:0} KNOTS", lang_mgr.getString("normal_landing_speed"), g.gl.PlaneInfo[g.gl.SelectedPlaneModel].controlFailSpeed * GameConstants.Unit.Ms2Knot + 25f);

        if (g.gl.FreeFlight) {
            objMissionDescriptionBg.SetActive(false);
            textAirportName.text = g.gl.AirportInfo[g.gl.SelectedAirport[g.gl.CurrentSceneIdx]].airport_name;
        } else {
            Lang lang_report = new Lang(@"Language/subview", string.Format("report_{0}", g.gl.Language));
            // Missions are shown from 1 with two digits, so SelectedMission 0 reads "NO. 01".
            textMissionNumber.text = string.Format("NO. {0:00}", g.gl.SelectedMission + 1);
            textMissionName.text = g.gl.MissionInfo[g.gl.SelectedMission].name;
            textMissionDescription.text = lang_report.getString("description_" + g.gl.SelectedMission);
            // The Himalaya and GrandCanyon scenes show the scene name instead of an airport. Other
            // missions show the airport of the scene currently loaded: airport0 for scene index 0,
            // airport1 otherwise.
            if (g.gl.MissionInfo[g.gl.SelectedMission].scene_name0.Equals("Himalaya") ||
                g.gl.MissionInfo[g.gl.SelectedMission].scene_name0.Equals("GrandCanyon")) {
                textAirportName.text = g.gl.MissionInfo[g.gl.SelectedMission].scene_name0;
            } else {
                if (g.gl.CurrentSceneIdx == 0) {
                    textAirportName.text = g.gl.AirportInfo[g.gl.MissionInfo[g.gl.SelectedMission].airport0].airport_name;
                } else {
                    textAirportName.text = g.gl.AirportInfo[g.gl.MissionInfo[g.gl.SelectedMission].airport1].airport_name;
                }
            }
        }

        // The track line must exist before changeUItype, further down, sets its colour.
        initNavigationDisplay();
        updateNavCircleDistance();

        if (g.gl.FreeFlight) {
            rectTrScoreList.gameObject.SetActive(false);
        } else {
            // Grows the score list into the gap above the navigation display. The height is 80% of
            // the gap minus 100, clamped between the current height and 146. For a gap of 250 and
            // a height of 80, (250 − 100) × 0.8 = 120, so the list, its toggle's parent and its
            // scroll rect each grow by 40.
            float dist = rectTrScoreList.transform.localPosition.y - imageNavigationDisplayBg.transform.localPosition.y - 100f;
            dist = Mathf.Clamp(dist * 0.8f, rectTrScoreList.sizeDelta.y, 146f);
            float diff = dist - rectTrScoreList.sizeDelta.y;
            rectTrScoreList.sizeDelta = new Vector2(rectTrScoreList.sizeDelta.x, dist);
            imageShowScoreList.transform.parent.GetComponent<RectTransform>().sizeDelta += Vector2.up * diff;
            Transform tr_scroll_rect = rectTrScoreList.transform.FindChild("ScrollRectScore");
            tr_scroll_rect.GetComponent<RectTransform>().sizeDelta += Vector2.up * diff;
            tr_scroll_rect.GetComponent<ScoreListScroll>().InitScrollList();
            // Restores the saved list visibility, defaulting to shown, and places the list without
            // animating it.
            show_score_list = PlayerPrefs.GetInt("SHOW_SCORE_LIST", (int)Global.TRUTH.TRUE) == (int)Global.TRUTH.TRUE;
            ShowScoreList(false);
        }

        // Missions numbered 5 or lower lock the player to the default view, hiding the camera and
        // style buttons and the HUD.
        if (!g.gl.FreeFlight && g.gl.SelectedMission <= 5) {
            buttonCameraChange.gameObject.SetActive(false);
            buttonUIchange.gameObject.SetActive(false);
            objHUD.SetActive(false);
        } else {
            changeUItype();
        }
    }

    /// <summary>
    /// Syncs the camera button sprite with the mode: index 1 for Front, 0 otherwise. The centre
    /// point is shown only for the front camera in the GUI style.
    /// </summary>
    void updateView() {
        if (camera_mgr.Mode == CameraManager.mode.Front) {
            buttonCameraChange.image.sprite = spriteCameraChange[1];
            if (current_ui == (int)Global.FLIGHT_UI.GUI) {
                objCenterPoint.SetActive(true);
            } else {
                objCenterPoint.SetActive(false);
            }
        } else {
            buttonCameraChange.image.sprite = spriteCameraChange[0];
            objCenterPoint.SetActive(false);
        }
    }

    /// <summary>
    /// Switches between the GUI and HUD skins. Each branch loads a matching sprite set from
    /// Resources, moves and resizes the navigation background, and sets the camera button's
    /// interactability. The branch's tint (white or mint) is then applied to the navigation plane,
    /// the mask images, the range labels and the track line. Waypoint markers stay white in both
    /// styles.
    /// </summary>
    void changeUItype() {
        Color navigation_display_color;
        if (current_ui == (int)Global.FLIGHT_UI.GUI) {
            objGUI.SetActive(true);
            objHUD.SetActive(false);
            imageSlidersBg.sprite = Resources.Load<Sprite>("FlightSimulator/GUI/ui_gui_gearbg");
            imageThrottleBg.sprite = Resources.Load<Sprite>("FlightSimulator/GUI/ui_gui_throttlebg");
            imageThrottleBtn.sprite = Resources.Load<Sprite>("FlightSimulator/GUI/ui_gui_throttlebt");
            imageFlapsBtn.sprite = Resources.Load<Sprite>("FlightSimulator/GUI/ui_gui_flapbt");
            imageBrakeBtn.sprite = Resources.Load<Sprite>("FlightSimulator/GUI/ui_gui_breakbt");
            imageLandingGear.sprite = Resources.Load<Sprite>("FlightSimulator/GUI/ui_gui_gearbt");
            buttonFuelDumping.image.sprite = Resources.Load<Sprite>("FlightSimulator/GUI/ui_gui_fueldump");
            SpriteState sprite_state = new SpriteState();
            sprite_state.pressedSprite = Resources.Load<Sprite>("FlightSimulator/GUI/ui_gui_fueldumppush");
            buttonFuelDumping.spriteState = sprite_state;
            imageNavigationDisplayBg.sprite = Resources.Load<Sprite>("FlightSimulator/GUI/ui_gui_navibg");
            // The GUI and HUD backgrounds use different sprites and anchor positions, so
            // SetNativeSize resizes the background to the new sprite.
            imageNavigationDisplayBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(101f, 376.7f);
            imageNavigationDisplayBg.SetNativeSize();
            buttonCameraChange.interactable = true;
            navigation_display_color = Color.white;
        } else {
            objGUI.SetActive(false);
            objHUD.SetActive(true);
            imageSlidersBg.sprite = Resources.Load<Sprite>("FlightSimulator/HUD/ui_gui_hud_gearbg");
            imageThrottleBg.sprite = Resources.Load<Sprite>("FlightSimulator/HUD/ui_gui_hud_throttlebg");
            imageThrottleBtn.sprite = Resources.Load<Sprite>("FlightSimulator/HUD/ui_gui_hud_throttlebt");
            imageFlapsBtn.sprite = Resources.Load<Sprite>("FlightSimulator/HUD/ui_gui_hud_flapbt");
            imageBrakeBtn.sprite = Resources.Load<Sprite>("FlightSimulator/HUD/ui_gui_hud_breakbt");
            imageLandingGear.sprite = Resources.Load<Sprite>("FlightSimulator/HUD/ui_gui_hud_gearbt");
            buttonFuelDumping.image.sprite = Resources.Load<Sprite>("FlightSimulator/HUD/ui_gui_hud_fueldump");
            SpriteState sprite_state = new SpriteState();
            sprite_state.pressedSprite = Resources.Load<Sprite>("FlightSimulator/HUD/ui_gui_hud_fueldumppush");
            buttonFuelDumping.spriteState = sprite_state;
            imageNavigationDisplayBg.sprite = Resources.Load<Sprite>("FlightSimulator/HUD/ui_gui_hud_navibg");
            imageNavigationDisplayBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(87f, 87f);
            imageNavigationDisplayBg.SetNativeSize();
            // The HUD style disables camera switching; Start and OnChangeUI move the camera off
            // Follow when entering it.
            buttonCameraChange.interactable = false;
            navigation_display_color = Mint;
        }
        imageNavPlane.color = navigation_display_color;
        Image[] navigation_display_masks = rectTrNavMask.GetComponentsInChildren<Image>();
        for (int i = 0; i < navigation_display_masks.Length; i++) {
            navigation_display_masks[i].color = navigation_display_color;
        }

        for (int i = 0; i < textNavCircleDistance.Length; i++) {
            textNavCircleDistance[i].color = navigation_display_color;
        }
        track_line.color = navigation_display_color;
        for (int i = 0; i < rectTrNavWaypointList.Count; i++) {
            rectTrNavWaypointList[i].GetComponent<Image>().color = Color.white;
        }
        updateView();
    }

    /// <summary>
    /// Shows or hides each caution panel only when its state differs from the flight manager's
    /// flags, so SetActive and the text lookups do not run every frame.
    /// </summary>
    void updateCaution() {
        // Stall and over-speed share one panel. Its text is chosen only when the panel appears,
        // and stall wins if both flags are set. A switch from one to the other without both
        // clearing keeps the first message.
        if (flight_mgr.Caution.Stall || flight_mgr.Caution.ExceedSpeed) {
            if (!StallCaution.activeSelf) {
                StallCaution.SetActive(true);
                if (flight_mgr.Caution.Stall) {
                    textStallCaution.text = lang_mgr.getString("stall");
                } else if (flight_mgr.Caution.ExceedSpeed) {
                    textStallCaution.text = lang_mgr.getString("exceed_speed");
                }
            }
        } else {
            if (!flight_mgr.Caution.Stall && !flight_mgr.Caution.ExceedSpeed) {
                if (StallCaution.activeSelf) {
                    StallCaution.SetActive(false);
                }
            }
        }

        if (flight_mgr.Caution.VerticalSpeed && !VerticalSpeedCaution.activeSelf) {
            VerticalSpeedCaution.SetActive(true);
        } else if (!flight_mgr.Caution.VerticalSpeed && VerticalSpeedCaution.activeSelf) {
            VerticalSpeedCaution.SetActive(false);
        }

        if (flight_mgr.Caution.CheckLandingGear && !LandingGearCaution.activeSelf) {
            LandingGearCaution.SetActive(true);
        } else if (!flight_mgr.Caution.CheckLandingGear && LandingGearCaution.activeSelf) {
            LandingGearCaution.SetActive(false);
        }

        // One failure panel serves four causes. The first true check in the order engine, landing
        // gear, aileron, low fuel sets its text, and later causes cannot replace it while it is
        // shown. Nothing in this class hides it except SetReplayMode.
        if (flight_mgr.Caution.EngineFailure && !FailureCaution.activeSelf) {
            FailureCaution.SetActive(true);
            textFailureCaution.text = lang_mgr.getString("engine_failure");
        }

        if (flight_mgr.Caution.LandingGearFailure && !FailureCaution.activeSelf) {
            FailureCaution.SetActive(true);
            textFailureCaution.text = lang_mgr.getString("landing_gear_failure");
        }

        if (flight_mgr.Caution.AileronFailure && !FailureCaution.activeSelf) {
            FailureCaution.SetActive(true);
            textFailureCaution.text = lang_mgr.getString("aileron_failure");
        }

        if (flight_mgr.Caution.LowFuel && !FailureCaution.activeSelf) {
            FailureCaution.SetActive(true);
            textFailureCaution.text = lang_mgr.getString("low_fuel");
        }
    }

    /// <summary>
    /// Creates a dashed line, 6 units wide, from y 8 to y 158. It is anchored at the bottom centre
    /// of the navigation mask and moved to first sibling so that it draws behind the mask's other
    /// children.
    /// </summary>
    void initNavigationDisplay() {
        Vector2[] tmp = new Vector2[2];
        tmp[0] = new Vector2(0f, 8f);
        tmp[1] = new Vector2(0f, 158f);
        track_line = new VectorLine("TrackLine", new List<Vector2>(tmp), materialDashLine.mainTexture, 6.0f);
        track_line.textureScale = 1f;
        track_line.rectTransform.SetParent(rectTrNavMask.transform, false);
        track_line.rectTransform.anchorMin = track_line.rectTransform.anchorMax = new Vector2(0.5f, 0f);
        track_line.rectTransform.pivot = new Vector2(0.5f, 0f);
        track_line.rectTransform.gameObject.layer = LayerMask.NameToLayer("UI");
        track_line.rectTransform.SetAsFirstSibling();
        track_line.Draw();
    }

    void updateNavigationDisplay() {
        // A larger range shrinks the map: with nav_range_nm at 2 the ratio is 0.015118796 / 2 ≈
        // 0.00756 display units per world unit.
        nav_range_ratio = 0.015118796f / nav_range_nm;

        updateNavWaypoint();
        updateNavRunway();
        updateNavTrackDirection();
        // Rotates the pivot by the plane's yaw. The waypoint markers are its children, so their
        // plane-relative positions turn with the plane's heading.
        rectTrNavPivot.localRotation = Quaternion.Euler(0f, 0f, aeroplane.TR.eulerAngles.y);
    }

    void updateNavWaypoint() {
        if (waypoint_mgr != null) {
            // A y of −1 in the returned offset means there is no next waypoint, and the distance
            // text is cleared.
            Vector3 dist = waypoint_mgr.GetNextWaypointRelativePosition(aeroplane.TR.position);
            if (dist.y == -1f) {
                textWaypointDistance.text = string.Empty;
            } else {
                // Converts metres to nautical miles and rounds to a whole number: an offset of
                // 3704 m gives 2.0, shown as "2 NM".
                textWaypointDistance.text = string.Format("{0:0.} NM", dist.magnitude * 0.000539957f);
            }
            for (int i = 0; i < rectTrNavWaypointList.Count; i++) {
                dist = waypoint_mgr.GetWaypointRelativePosition(aeroplane.TR.position, i);
                // Each marker is placed from the waypoint's horizontal world offset (x, z), scaled
                // by the current ratio.
                rectTrNavWaypointList[i].anchoredPosition = new Vector2(dist.x, dist.z) * nav_range_ratio;
            }
        }
    }

    void updateNavRunway() {
        if (tr_runway != null) {
            // The runway marker uses the same horizontal offset and scale as the waypoints;
            // altitude (y) is dropped.
            Vector3 dist = tr_runway.position - aeroplane.TR.position;
            dist *= nav_range_ratio;
            rectTrNavRunway.anchoredPosition = new Vector2(dist.x, dist.z);
        }
    }

    void updateNavTrackDirection() {
        if (tr_runway != null) {
            // The bearing to the runway is the yaw of a look rotation toward it, truncated to
            // whole degrees in the range 0 to 359.
            Vector3 v_dir = tr_runway.position - aeroplane.TR.position;
            Quaternion q_dir = Quaternion.LookRotation(v_dir);
            textTrackDirection.text = ((int)q_dir.eulerAngles.y).ToString();
        }
    }

    /// <summary>
    /// Labels ring i with the range times (i + 1), truncated to an integer; a 2 NM range gives "2",
    /// "4", "6" for the first three rings.
    /// </summary>
    void updateNavCircleDistance() {
        for (int i = 0; i < textNavCircleDistance.Length; i++) {
            textNavCircleDistance[i].text = ((int)(nav_range_nm * (i + 1f))).ToString();
        }
    }

    void updateScore() {
        // The flight manager keeps the total in encoded form; Global.DecodeScore turns it into the
        // displayed number.
        textScore.text = Global.DecodeScore(FlightManager.Score.Total).ToString();
    }

    /// <summary>
    /// Formats the remaining seconds as minutes and seconds: 125 shows "02 : 05". Negative time is
    /// shown as overtime with a leading minus, so −75 shows "-01 : 15".
    /// </summary>
    public void UpdateLeftTime() {
        if (FlightManager.left_time >= 0) {
            textLeftTime.text = string.Format("{0:00} : {1:00}", FlightManager.left_time / 60, FlightManager.left_time % 60);
        } else {
            int app_left_time = -FlightManager.left_time;
            textLeftTime.text = string.Format("-{0:00} : {1:00}", app_left_time / 60, app_left_time % 60);
        }
    }

    /// <summary>
    /// type selects one of the two arrows. The direction is stored every call, but the looping
    /// animation starts only when the arrow was hidden; a running loop picks up the new direction
    /// on its next cycle.
    /// </summary>
    public void UpdateIndicateDirection(int type, Direction direction) {
        indicate_direction[type] = direction;
        if (!rectTrIndicateDirection[type].gameObject.activeSelf) {
            rectTrIndicateDirection[type].gameObject.SetActive(true);
            AnimateIndicateDirection(type);
        }
    }

    /// <summary>
    /// Rotates the arrow and slides it 100 units toward the screen centre over one second, then
    /// calls itself from OnComplete. The loop runs until DOKill stops the tween. For Right, the
    /// arrow turns 180° and moves from (−300, 0) to (−200, 0).
    /// </summary>
    void AnimateIndicateDirection(int type) {
        Vector2 init_pos = Vector2.zero;
        Vector2 end_pos = Vector2.zero;
        float angle = 0f;
        switch (indicate_direction[type]) {
            case Direction.Right:
                angle = 180f;
                init_pos = new Vector2(-300f, 0f);
                end_pos = init_pos + Vector2.right * 100f;
                break;
            case Direction.Up:
                angle = 270f;
                init_pos = new Vector2(0f, -160f);
                end_pos = init_pos + Vector2.up * 100f;
                break;
            case Direction.Left:
                angle = 0f;
                init_pos = new Vector2(300f, 0f);
                end_pos = init_pos + Vector2.left * 100f;
                break;
            case Direction.Down:
                angle = 90f;
                init_pos = new Vector2(0f, 160f);
                end_pos = init_pos + Vector2.down * 100f;
                break;
            default:
                break;
        }
        rectTrIndicateDirection[type].localRotation = Quaternion.Euler(0f, 0f, angle);
        rectTrIndicateDirection[type].anchoredPosition = init_pos;
        rectTrIndicateDirection[type].DOAnchorPos(end_pos, 1f).OnComplete(() => AnimateIndicateDirection(type));
    }

    public void TurnoffIndicateDirection(int type) {
        if (rectTrIndicateDirection[type].gameObject.activeSelf) {
            // Killing the tween stops the OnComplete chain, so the arrow stops re-animating once
            // hidden.
            rectTrIndicateDirection[type].DOKill();
            rectTrIndicateDirection[type].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns the cockpit into a replay viewer. It leaves the front camera and hides the navigation
    /// display, controls, cautions, calibrate and pause buttons, and arrows. It shows the 3D flight
    /// info, moves the score list under this object, and disables this component so that Update
    /// stops.
    /// </summary>
    public void SetReplayMode() {
        if (camera_mgr.Mode == CameraManager.mode.Front) {
            camera_mgr.ChangeCameraMode();
            updateView();
        }

        imageNavigationDisplayBg.gameObject.SetActive(false);
        imageSlidersBg.gameObject.SetActive(false);
        sliderThrottle.gameObject.SetActive(false);
        StallCaution.SetActive(false);
        VerticalSpeedCaution.SetActive(false);
        LandingGearCaution.SetActive(false);
        FailureCaution.SetActive(false);
        buttonCalibration.gameObject.SetActive(false);
        buttonPause.gameObject.SetActive(false);
        flight_info_3d.SetActive(true);
        for (int i = 0; i < rectTrIndicateDirection.Length; i++) {
            rectTrIndicateDirection[i].DOKill();
            rectTrIndicateDirection[i].gameObject.SetActive(false);
        }
        if (!g.gl.FreeFlight)
            SetParentOfScoreList(transform);
        // Engine audio runs during the replay only when the game volume is above zero.
        if (g.gl.SoundVolume > 0f)
            plane_audio.enabled = true;
        this.enabled = false;
    }

    public void ResetFlightDisplay() {
        // flightDisplays is indexed by the current cockpit style, so its order must match
        // Global.FLIGHT_UI.
        flightDisplays[current_ui].ReinitDisplay();
    }

    /// <summary>
    /// Rebuilds the markers to match the waypoint count. Old markers are destroyed from the end,
    /// the list is cleared, and one prefab instance per waypoint is parented to the pivot, keeping
    /// its local layout.
    /// </summary>
    public void ResetNavWaypoint() {
        for (int i = rectTrNavWaypointList.Count - 1; i >= 0; i--) {
            Destroy(rectTrNavWaypointList[i].gameObject);
        }
        rectTrNavWaypointList.Clear();

        for (int i = 0; i < waypoint_mgr.WaypointNum; i++) {
            GameObject gobj_wp = GameObject.Instantiate(prefabNavWaypoint);
            gobj_wp.transform.SetParent(rectTrNavPivot, false);
            rectTrNavWaypointList.Add(gobj_wp.GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Picks the runway the navigation display points at. Circling flights use the landing runway
    /// until the waypoint path changes, then the takeoff runway. The runway height is passed to the
    /// aeroplane and the starting distance is recorded.
    /// </summary>
    public void ResetRunwayInfo() {
        if (g.tr_runway_landing != null) {
            if (FlightManager.IsFlightCircling()) {
                if (!waypoint_mgr.PathChanged) {
                    tr_runway = g.tr_runway_landing;
                } else {
                    tr_runway = g.tr_runway_takeoff;
                }
            } else {
                tr_runway = g.tr_runway_landing;
            }
            // The marker is counter-rotated by the runway's yaw to set its drawn orientation on
            // the display.
            rectTrNavRunway.localRotation = Quaternion.Euler(0f, 0f, -tr_runway.eulerAngles.y);
            aeroplane.RunwayPosY = tr_runway.position.y;
            init_distance = Vector3.Distance(aeroplane.transform.position, tr_runway.position);
        } else {
            rectTrNavRunway.gameObject.SetActive(false);
            aeroplane.RunwayPosY = 0f;
            init_distance = Vector3.Distance(aeroplane.transform.position, Vector3.zero);
        }
    }

    public void UpdateAdditionalMissionInfo(string content, bool instant = false) {
        textAdditionalMissionInfo.text = content;
        // A new message cancels the earlier 5-second timer, so only the newest instant message is
        // cleared.
        StopCoroutine("ResetTextAdditionalMissionInfo");
        if (instant) {
            StartCoroutine("ResetTextAdditionalMissionInfo");
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the five seconds do not elapse while the game is paused.
    /// </summary>
    IEnumerator ResetTextAdditionalMissionInfo() {
        yield return new WaitForSeconds(5f);
        textAdditionalMissionInfo.text = string.Empty;
    }

    /// <summary>
    /// Ignores throttle touches for one second after the scene starts.
    /// </summary>
    IEnumerator ResetThrottleTouch() {
        sliderThrottle.interactable = false;
        yield return new WaitForSeconds(1f);
        sliderThrottle.interactable = true;
    }

    public void OnThrottleChanged() {
        // Each slider callback copies its value straight into the user control, which is what the
        // aeroplane reads.
        user_control.Throttle = sliderThrottle.value;
    }

    public void OnFlapChanged() {
        user_control.Flap = sliderFlaps.value;
        // Value changes made outside a drag, such as those from InitFlightInfo, play no flap
        // sound.
        if (is_flap_slider_drag) {
            plane_audio.PlayFlapSound();
        }
    }

    public void OnFlapBeginDrag() {
        is_flap_slider_drag = true;
    }

    public void OnFlapEndDrag() {
        is_flap_slider_drag = false;
    }

    public void OnLandingGear() {
        // In the landing-gear-trouble mission, pressing the gear button triggers the failure and
        // the gear does not move.
        if (g.gl.SelectedMission == GameConstants.Mission.LandingGearTrouble) {
            flight_mgr.GenerateLandingGearFailure();
        } else {
            // Toggles are ignored while the gear is still moving or while the plane is on the
            // runway. The four-second lock comes from WaitMovingLandingGear.
            if (!is_landing_gear_moving && !aeroplane.isOnRunway) {
                plane_audio.PlayLandingGearSound();
                is_landing_gear_moving = true;
                landing_gear_down = !landing_gear_down;
                StartCoroutine(WaitMovingLandingGear());
                int idx = (landing_gear_down) ? 1 : 0;
                // Unlike initView, this reads the anchor's world position and tweens the indicator
                // in world space over 0.2 seconds.
                float y = rectTrLandingGearUpDown[idx].position.y;
                rectTrLandingGear.DOMoveY(y, 0.2f);
                plane_animator.ChangeLandingGear(landing_gear_down);
            }
        }
    }

    IEnumerator WaitMovingLandingGear() {
        yield return new WaitForSeconds(4f);
        is_landing_gear_moving = false;
    }

    public void OnBrakeChanged() {
        user_control.Brake = sliderBrake.value;
    }

    public void OnCameraChange() {
        g.gl.PlaySound_button();
        camera_mgr.ChangeCameraMode();
        updateView();
        // Persists Follow as Follow and every other mode as Front.
        int to_write_camera_mode = camera_mgr.Mode == CameraManager.mode.Follow ? (int)CameraManager.mode.Follow : (int)CameraManager.mode.Front;
        PlayerPrefs.SetInt("FLIGHT_CAMERA_MODE", to_write_camera_mode);
    }

    public void OnCameraReset() {
        g.gl.PlaySound_button();
        // Resetting the view applies only to the follow camera.
        if (camera_mgr.Mode == CameraManager.mode.Follow)
            camera_mgr.Fixed = true;
    }

    public void OnFuelDumping() {
        g.gl.PlaySound_button();
        // The first press creates the two emitters, and later presses replay them. If no prefab
        // was loaded, the array stays empty, and each press takes this branch again with nothing
        // created.
        if (fuel_dumping[0] == null) {
            Vector3 fuel_nozzle_pos;
            if (g.gl == null) {
                // Nozzle offset used when no global settings exist.
                fuel_nozzle_pos = new Vector3(-14.08f, 0.46f, -2.58f);
            } else {
                fuel_nozzle_pos = g.gl.PlaneInfo[g.gl.SelectedPlaneModel].fuel_nozzle_pos;
            }
            if (prefab_fuel_dumping != null) {
                for (int i = 0; i < 2; i++) {
                    Transform tr = Instantiate(prefab_fuel_dumping);
                    tr.SetParent(aeroplane.TR);
                    if (i == 0) {
                        tr.localPosition = fuel_nozzle_pos;
                    } else {
                        // The second emitter mirrors the first across the plane's x axis, one per
                        // wing; both face backward through the 180° yaw.
                        tr.localPosition = new Vector3(-fuel_nozzle_pos.x, fuel_nozzle_pos.y, fuel_nozzle_pos.z);
                    }
                    tr.localRotation = Quaternion.Euler(0, 180f, 0);
                    fuel_dumping[i] = tr.GetComponent<ParticleSystem>();
                }
            }
        } else {
            for (int i = 0; i < 2; i++) {
                fuel_dumping[i].Play();
            }
        }
        flight_mgr.CheckFuelDumping();
        // The button hides after each press; the flight manager can show it again through
        // SetFuelDumpingButtonActive.
        buttonFuelDumping.gameObject.SetActive(false);
    }

    public void SetFuelDumpingButtonActive(bool active) {
        buttonFuelDumping.gameObject.SetActive(active);
    }

    public void OnShowMap(bool show) {
        g.gl.PlaySound_button();
        panelMap.SetActive(show);
        // The waypoint spline is drawn only while the map panel is open.
        waypoint_mgr.GetComponent<DrawSplinePath>().SetLineActive(show);
    }

    public void OnShowScoreList() {
        // Presses during the 0.2-second slide are ignored; OnScoreListAnimationEnd clears the
        // flag.
        if (!score_list_moving) {
            score_list_moving = true;
            show_score_list = !show_score_list;
            int to_write_show_score_list = show_score_list ? (int)Global.TRUTH.TRUE : (int)Global.TRUTH.FALSE;
            PlayerPrefs.SetInt("SHOW_SCORE_LIST", to_write_show_score_list);
            ShowScoreList(true);
        }
    }

    /// <summary>
    /// The shown and hidden positions differ only in x. Showing also resets the scroll position.
    /// Only animated calls reach OnScoreListAnimationEnd, so only they clear the moving flag.
    /// </summary>
    void ShowScoreList(bool animated) {
        Vector2 pos;
        if (show_score_list) {
            pos = new Vector2(120.58f, -149.2f);
            imageShowScoreList.sprite = spriteShowScoreListBtn[0];
            rectTrScoreList.GetComponentInChildren<ScoreListScroll>().ResetScrollListPosition();
        } else {
            pos = new Vector2(-82.5f, -149.2f);
            imageShowScoreList.sprite = spriteShowScoreListBtn[1];
        }
        if (animated) {
            rectTrScoreList.DOAnchorPos(pos, 0.2f).OnComplete(OnScoreListAnimationEnd);
        } else {
            rectTrScoreList.anchoredPosition = pos;
        }
    }

    void OnScoreListAnimationEnd() {
        score_list_moving = false;
    }

    public void SetParentOfScoreList(Transform parent) {
        rectTrScoreList.transform.SetParent(parent, false);
    }

    /// <summary>
    /// Cycles to the next cockpit style, wrapping to 0 at COUNT. Entering GUI restores the camera
    /// mode saved for it, toggling once if the mode differs. Entering HUD saves the current mode
    /// for GUI and leaves Follow, because the HUD disables the camera button.
    /// </summary>
    public void OnChangeUI() {
        g.gl.PlaySound_button();
        current_ui++;
        if (current_ui >= (int)Global.FLIGHT_UI.COUNT) {
            current_ui = 0;
        }
        changeUItype();
        // Read before any toggle, so it records the mode in use before the style change.
        int to_write_camera_mode = camera_mgr.Mode == CameraManager.mode.Follow ? (int)CameraManager.mode.Follow : (int)CameraManager.mode.Front;
        if (current_ui == (int)Global.FLIGHT_UI.GUI) {
            int read_camera_mode = PlayerPrefs.GetInt("GUI_CAMERA_MODE", (int)CameraManager.mode.Follow);
            if (read_camera_mode != to_write_camera_mode) {
                OnCameraChange();
            }
        } else if (current_ui == (int)Global.FLIGHT_UI.HUD) {
            PlayerPrefs.SetInt("GUI_CAMERA_MODE", to_write_camera_mode);
            if (camera_mgr.Mode == CameraManager.mode.Follow) {
                OnCameraChange();
            }
        }
        PlayerPrefs.SetInt("FLIGHT_UI_MODE", current_ui);
    }

    public void OnCalibrateAcceleration() {
        g.gl.PlaySound_calibration();
        user_control.CalibrateAcceleration();
    }

    public void OnPause() {
        g.gl.PlaySound_pause_button();
        Pause();
    }

    /// <summary>
    /// The time scale doubles as the paused flag: only an unfrozen game can pause. Pausing mutes
    /// the plane audio when sound is on and allows screen rotation while the menu is open.
    /// </summary>
    public void Pause() {
        if (Time.timeScale == 1f) {
            Time.timeScale = 0f;
            panelPause.SetActive(true);
            if (g.gl != null && g.gl.SoundVolume > float.Epsilon)
                plane_audio.enabled = false;
            LockAutoRotation(false);
        }
    }

    public void OnResume() {
        Resume();
    }

    /// <summary>
    /// Resuming is a no-op unless the game is frozen. Audio returns only while the user control is
    /// enabled. Rotation is locked again, and the accelerometer is recalibrated as the calibration
    /// button does.
    /// </summary>
    public void Resume() {
        if (Time.timeScale == 0f) {
            Time.timeScale = 1f;
            panelPause.SetActive(false);
            if (g.gl != null && g.gl.SoundVolume > float.Epsilon && user_control.enabled)
                plane_audio.enabled = true;
            LockAutoRotation(true);
            user_control.CalibrateAcceleration();
        }
    }

    public void OnRetry() {
        g.gl.PlaySound_next_button();
        if (g.flight_mgr != null) {
            // The flight manager is disabled before the scene reloads.
            g.flight_mgr.enabled = false;
        }
        GameManager.LoadFlightScene();
    }

    public void OnQuit() {
        if (g.gl != null && g.gl.SoundVolume > 0f)
            plane_audio.enabled = false;

        // message_index records which quit flow opened the dialog: 1 pauses a replay, 0 freezes a
        // live flight. closeMessageYes and closeMessageNo use it to leave or to restore the
        // matching state.
        if (flight_mgr.IsReplayMode) {
            g.gl.PlaySound_message_box();
            RecordGameplay.SP.PauseReplay();
            message_index = 1;
        } else {
            g.gl.PlaySound_message_box();
            Time.timeScale = 0;
            message_index = 0;
        }
        if (!g.gl.FreeFlight) {
            showMessageBox(MessageBox.MessageBoxBtnType.yesno, lang_mgr.getString("confirm_mission_quit"));
        } else {
            showMessageBox(MessageBox.MessageBoxBtnType.yesno, lang_mgr.getString("confirm_free_flight_quit"));
        }
    }

    void LockAutoRotation(bool _lock) {
        // Locking disables auto-rotation to both landscape orientations, so the screen stays in
        // its current landscape side.
        Screen.autorotateToLandscapeLeft = !_lock;
        Screen.autorotateToLandscapeRight = !_lock;
    }

    /// <summary>
    /// Both quit flows return to the Center scene; mission quits also set CenterVC.mission_quit.
    /// Other message indices go to the base handler.
    /// </summary>
    protected override void closeMessageYes() {
        if (message_index == 0 || message_index == 1) {
            g.gl.PlaySound_next_button();
            if (!g.gl.FreeFlight) {
                CenterVC.mission_quit = true;
            }
            SceneManager.LoadScene("Center");
        } else {
            base.closeMessageYes();
        }
    }

    protected override void closeMessageNo() {
        base.closeMessageNo();
        // A live-flight quit that was cancelled unfreezes time only when the pause menu is closed,
        // so cancelling from the pause menu leaves the game paused. A cancelled replay quit
        // restarts the replay.
        if (message_index == 0) {
            if (!panelPause.activeSelf) {
                Time.timeScale = 1f;
                if (g.gl != null && g.gl.SoundVolume > 0f)
                    plane_audio.enabled = true;
            }
        } else if (message_index == 1) {
            RecordGameplay.SP.StartReplay();
            if (g.gl != null && g.gl.SoundVolume > 0f)
                plane_audio.enabled = true;
        }
    }
}
