/*
 * Runs the per-mission guidance during a flight. Awake reads the selected mission, or free flight,
 * from g.gl, loads the localized guide strings, and creates only the helpers that mission uses:
 * the guide panel, a runway obstacle, a 3D phone model with two gyro arrows, a blinking highlight
 * frame and a bouncing arrow over the slider buttons. Progress lives in guide_idx, which also
 * picks the "guide_N" string to show. Update (flight attitude or slider states), the ProcessGuide
 * and ProcessTutorial coroutines, taps in TouchMissionGuide and the skip confirmation in
 * closeMessageYes all move it forward. Update runs only after Awake or a later step sets enabled
 * to true, and SetReplayMode destroys the helpers and stops the coroutines.
 */
using UnityEngine;
using System.Collections;
using Etc.Classes.Lang;
using DG.Tweening;
using FlightSimulator;
using FlightSimulator.Aeroplane;
using Etc.Classes;
using static FlightSimulator.Aeroplane.RecordGameplay;

public class MissionManger : BaseObject
{
    /// <summary>
    /// Poses the phone model is tilted into to show the player which way to tilt the device.
    /// AnimatePhoneModel maps each pose to a rotation and to which gyro arrow is shown; Identity
    /// lays the phone flat and hides both arrows.
    /// </summary>
    private enum PhoneDirection
    {
        ToUp,
        ToDown,
        ToLeft,
        ToRight,
        Identity,
    }

    /// <summary>
    /// Indices into imageSliderBtn and sprite_highlight, and the values stored in arrow_type. The
    /// Takeoff1 briefing walks guide_idx 0 to 3 through these same indices in order, so the values
    /// must stay 0..3 in this order.
    /// </summary>
    private class SliderBtn
    {
        public const int Throttle       = 0;
        public const int LandingGear    = 1;
        public const int Brake          = 2;
        public const int Flap           = 3;  
    }
        
    private AeroplaneController plane_controller = null;
    private FlightInfo flight_info = null;
    private Lang lang                       = null;
    private MissionGuide    mission_guide   = null;
    private RectTransform rectTr_highlight  = null;
    private RectTransform rectTr_tutorial_arrow = null;
    /// <summary>
    /// SliderBtn index whose button is currently swapped to its highlight sprite under the bouncing
    /// arrow, or -1 for none. UpdateArrow compares against it so the sprite swap happens only when
    /// the hinted control changes, not on every frame.
    /// </summary>
    private int arrow_type = -1;
    /// <summary>
    /// Current guide step, also the N of the "guide_N" string shown. -1 means no message has been
    /// shown yet, as at the start of free flight and TutorialFlight1.
    /// </summary>
    private int guide_idx = 0;

    private RunwayObstacle  runway_obstacle     = null;

    private GameObject      obj_phone           = null;
    private Transform       tr_phone_pivot      = null;
    private RectTransform[] tr_gyro_arrows      = null;
    private UnityEngine.UI.Image[] imageSliderBtn = null;
    /// <summary>
    /// Original sprite of the one button that currently shows its highlight sprite; it is restored
    /// when the highlight moves on. Only one button is highlighted at a time, so one slot is
    /// enough. null means there is nothing to restore.
    /// </summary>
    private Sprite          sprite_cache        = null;
    private Sprite[]        sprite_highlight    = null;
    /// <summary>
    /// true for the takeoff missions and false for BasicLanding1. It decides whether AnimateArrow
    /// bounces the arrow upward or downward and which landing-gear position it points at.
    /// </summary>
    private bool            arrow_up            = false;
    /// <summary>
    /// Set once the player confirms the skip box, so ProcessTutorial drops its 2.5 s pause before
    /// the transition.
    /// </summary>
    private bool            mission_skipped     = false;

    /// <summary>
    /// Seconds each timed guide message stays up in ProcessGuide. Update also compares the
    /// aircraft's altitude against this value in the takeoff missions.
    /// </summary>
    private const float     Guide_Show_Time     = 10.0f;
    /// <summary>
    /// Largest tilt of the phone model, in degrees, about x (pitch, toward up or down) and about z
    /// (roll, toward left or right).
    /// </summary>
    private const float     phone_x_angle       = 30.0f;
    private const float     phone_z_angle       = 14.0f;
    /// <summary>
    /// Input range of UpdateGuideDirection: values from -100 to 100 map onto the full tilt, and
    /// anything beyond is clamped.
    /// </summary>
    private const float     Max_Guide_Distance  = 100.0f;

    public int GuideIdx { get { return guide_idx; } }
    private PhoneDirection  phone_direction;

    protected void Awake()
    {
        // Caches the shared flight-info UI and aircraft controller; every later method reaches
        // them through these fields.
        flight_info = g.flight_info;
        plane_controller = g.plane_controller;
        // Update stays off unless the selected mission needs per-frame checks; the blocks below
        // and the tutorial steps switch it on.
        enabled = false;

        #region Load

        // In free flight the guide is loaded but hidden, with guide_idx at -1, until UpdateGuide
        // shows it.
        if (g.gl.FreeFlight) {
            guide_idx = -1;
            LoadGuide();
        } else {
            // The mission's guide flag decides whether mission_guide and lang exist. The tutorial
            // and takeoff blocks below call mission_guide directly, so those missions depend on
            // this flag being set.
            if (g.gl.MissionInfo[g.gl.SelectedMission].guide) {
                LoadGuide();

                // The bomb-in-plane mission shows its guide at once on load.
                if (g.gl.SelectedMission == GameConstants.Mission.BombInPlane) {
                    UpdateGuide();
                }
            }

            if (g.gl.SelectedMission == GameConstants.Mission.ObstacleOnRunway) {
                // The obstacle exists only in this mission; MoveObstacle and SetReplayMode check
                // runway_obstacle for null for that reason.
                Transform tr_obstacle = Instantiate(Resources.Load<Transform>("FlightSimulator/RunwayObstacle"));
                runway_obstacle = tr_obstacle.GetComponent<RunwayObstacle>();
            }
                  
            // The phone model and gyro arrows exist only for these four missions, and Update
            // reaches UpdateGuideDirection, UpdatePhoneModel and DeactivatePhoneModel only for
            // these same missions.
            if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight1 || 
                g.gl.SelectedMission == GameConstants.Mission.TutorialFlight2 ||
                g.gl.SelectedMission == GameConstants.Mission.Takeoff1 ||
                g.gl.SelectedMission == GameConstants.Mission.Takeoff2)

            {
                obj_phone = Instantiate(Resources.Load<GameObject>("FlightSimulator/Phone"));
                tr_phone_pivot = obj_phone.transform.FindChild("PhonePivot");
                GameObject canvasGO = GameObject.Find("FlightInfo3D");
                // Passing false keeps the prefab's local layout when it is placed under the
                // "FlightInfo3D" canvas; the phone then stays hidden until a guide method
                // activates it.
                obj_phone.transform.SetParent(canvasGO.transform, false);
                obj_phone.SetActive(false);

                // Index 0 is the left/right (roll) arrow and index 1 the up/down (pitch) arrow, as
                // UpdateGuideDirection and AnimatePhoneModel use them.
                tr_gyro_arrows = new RectTransform[2];
                tr_gyro_arrows[0] = Instantiate(Resources.Load<RectTransform>("FlightSimulator/GyroArrow1"));
                tr_gyro_arrows[1] = Instantiate(Resources.Load<RectTransform>("FlightSimulator/GyroArrow2"));
                tr_gyro_arrows[0].transform.SetParent(canvasGO.transform, false);
                tr_gyro_arrows[1].transform.SetParent(canvasGO.transform, false);
                tr_gyro_arrows[0].gameObject.SetActive(false);
                tr_gyro_arrows[1].gameObject.SetActive(false);
            }

            if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight1 ||
                g.gl.SelectedMission == GameConstants.Mission.TutorialFlight2 ||
                g.gl.SelectedMission == GameConstants.Mission.TutorialFlight3)
            {
                // These tutorials need Update: TutorialFlight1 checks attitude thresholds, and
                // TutorialFlight2 and TutorialFlight3 steer the phone toward the waypoint.
                enabled = true;

                if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight1) {
                    guide_idx = -1;
                    g.waypoint_mgr.ShowWaypointObject(false);
                    // Started by name so that closeMessageYes can stop it with
                    // StopCoroutine("ProcessTutorial"); Unity stops a string-started coroutine
                    // only by its name.
                    StartCoroutine("ProcessTutorial");
                }
            }

            if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight2 ||
                g.gl.SelectedMission == GameConstants.Mission.TutorialFlight3 ||
                g.gl.SelectedMission == GameConstants.Mission.Takeoff1)
            {
                // Creates a blinking frame that is laid over whichever UI element the current step
                // explains.
                rectTr_highlight = Instantiate(Resources.Load<RectTransform>("FlightSimulator/UI/ImageHighlight"));
                rectTr_highlight.transform.SetParent(flight_info.transform, false);
                BlinkImage(rectTr_highlight.GetComponent<UnityEngine.UI.Image>());

                if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight2) {
                    CopyRectTransform("ImageNavigationDisplay", rectTr_highlight);
                } 
                else if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight3) {
                    CopyRectTransform("ImagePrimaryFlightDisplayGUI", rectTr_highlight);
                    // TutorialFlight3 creates its pointer arrow here; it stays hidden until the
                    // first tap in TouchMissionGuide moves it onto a display element.
                    rectTr_tutorial_arrow = Instantiate(Resources.Load<RectTransform>("FlightSimulator/UI/RectTrTutorialArrow"));
                    rectTr_tutorial_arrow.transform.SetParent(flight_info.transform, false);
                    rectTr_tutorial_arrow.gameObject.SetActive(false);
                } 
                else if (g.gl.SelectedMission == GameConstants.Mission.Takeoff1) {
                    // Takeoff1 starts by framing the throttle and locking all three sliders.
                    // TouchMissionGuide unlocks them only when the briefing ends.
                    CopyRectTransform("SliderThrottle/ImageBackground", rectTr_highlight);

                    flight_info.sliderThrottle.interactable = false;
                    flight_info.sliderBrake.interactable = false;
                    flight_info.sliderFlaps.interactable = false;
                }
                // Shows the panel with step 0; later steps in these missions advance by taps in
                // TouchMissionGuide.
                mission_guide.gameObject.SetActive(true);
                mission_guide.AnimateNextSign();
                guide_idx = 0;
                UpdateGuideText(true);
            }

            if (g.gl.SelectedMission == GameConstants.Mission.Takeoff1 ||
                g.gl.SelectedMission == GameConstants.Mission.Takeoff2 ||
                g.gl.SelectedMission == GameConstants.Mission.BasicLanding1)
            {
                // Creates the slider arrow that Update uses to point at the next control the
                // player should operate in these three missions.
                rectTr_tutorial_arrow = Instantiate(Resources.Load<RectTransform>("FlightSimulator/UI/RectTrTutorialArrow"));
                rectTr_tutorial_arrow.transform.SetParent(flight_info.transform, false);
                // Moves the arrow two places earlier among its siblings, so the two UI elements
                // that were drawn after it still draw over it.
                rectTr_tutorial_arrow.transform.SetSiblingIndex(rectTr_tutorial_arrow.transform.GetSiblingIndex()-2);
                // Anchored to the bottom-right corner, so the negative-x, positive-y positions in
                // AnimateArrow are offsets from that corner.
                rectTr_tutorial_arrow.anchorMax = rectTr_tutorial_arrow.anchorMin = new Vector2(1.0f, 0.0f);
                rectTr_tutorial_arrow.gameObject.SetActive(false);

                if (g.gl.SelectedMission == GameConstants.Mission.BasicLanding1) {
                    // The landing arrow is turned the opposite way to the takeoff arrow, matching
                    // the bounce direction set by arrow_up.
                    rectTr_tutorial_arrow.localRotation = Quaternion.Euler(0, 0, 270);
                    arrow_up = false;
                } else {
                    rectTr_tutorial_arrow.localRotation = Quaternion.Euler(0, 0, 90);
                    arrow_up = true;
                }

                imageSliderBtn = new UnityEngine.UI.Image[4];
                imageSliderBtn[SliderBtn.Throttle] = flight_info.imageThrottleBtn;
                imageSliderBtn[SliderBtn.LandingGear] = flight_info.imageLandingGear;
                imageSliderBtn[SliderBtn.Brake] = flight_info.imageBrakeBtn;
                imageSliderBtn[SliderBtn.Flap] = flight_info.imageFlapsBtn;

                sprite_highlight = new Sprite[4];
                sprite_highlight[SliderBtn.Throttle]    = Resources.Load<Sprite>("FlightSimulator/Tutorial/ui_tuto_04");
                sprite_highlight[SliderBtn.LandingGear] = Resources.Load<Sprite>("FlightSimulator/Tutorial/ui_tuto_02");
                sprite_highlight[SliderBtn.Brake]       = Resources.Load<Sprite>("FlightSimulator/Tutorial/ui_tuto_05");
                sprite_highlight[SliderBtn.Flap]        = Resources.Load<Sprite>("FlightSimulator/Tutorial/ui_tuto_03");

                // Takeoff1 highlights the throttle button first and caches its normal sprite;
                // TouchMissionGuide then hands the highlight to each following button. Takeoff2
                // goes straight to Update, and BasicLanding1 turns Update on at the end of
                // ProcessTutorial.
                if (g.gl.SelectedMission == GameConstants.Mission.Takeoff1) {
                    sprite_cache = imageSliderBtn[SliderBtn.Throttle].sprite;
                    imageSliderBtn[SliderBtn.Throttle].sprite = sprite_highlight[SliderBtn.Throttle];
                    imageSliderBtn[SliderBtn.Throttle].SetNativeSize();
                    BlinkImage(imageSliderBtn[SliderBtn.Throttle]);
                } 
                else if (g.gl.SelectedMission == GameConstants.Mission.Takeoff2) {
                    enabled = true;
                } 
                else if (g.gl.SelectedMission == GameConstants.Mission.BasicLanding1) {
                    StartCoroutine("ProcessTutorial");
                }
            }
        }

        #endregion
    }

    private void Update()
    {
        // TutorialFlight1 steps 1 to 4 each wait for one manoeuvre: roll below -20°, then above
        // 20°, then pitch below -10°, then above 10°. Each pass shows the next text and phone
        // pose. The else-if chain advances at most one step per frame. Because the phone is
        // already visible, UpdatePhoneModel only records the new pose, and the running animation
        // loop picks it up.
        if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight1) {
            if (guide_idx == 1 && plane_controller.RollAngle * Mathf.Rad2Deg < -20) {
                guide_idx = 2;
                UpdateGuideText(true);
                UpdatePhoneModel(PhoneDirection.ToRight);
            }
            else if (guide_idx == 2 && plane_controller.RollAngle * Mathf.Rad2Deg > 20) {
                guide_idx = 3;
                UpdateGuideText(true);
                UpdatePhoneModel(PhoneDirection.ToUp);
            }
            else if (guide_idx == 3 && plane_controller.PitchAngle * Mathf.Rad2Deg < -10) {
                guide_idx = 4;
                UpdateGuideText(true);
                UpdatePhoneModel(PhoneDirection.ToDown);
            }
            else if (guide_idx == 4 && plane_controller.PitchAngle * Mathf.Rad2Deg > 10) {
                guide_idx = 5;
                UpdateGuideText(true);
                StartCoroutine("ProcessTutorial");                  
            }

            // Step 6 is set by ProcessTutorial after the transition; from then on the phone steers
            // toward the next waypoint.
            if (guide_idx >= 6) {
                UpdateFlightDirection();
            }
        } 
        else if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight2) {
            UpdateFlightDirection();
        }
        else if (g.gl.SelectedMission == GameConstants.Mission.Takeoff1 ||
                 g.gl.SelectedMission == GameConstants.Mission.Takeoff2) {

            // Points at only the first unmet step, in priority order: release the brake, push the
            // throttle to at least 0.99, raise the gear once off the runway, then retract the
            // flaps. When all are done the arrow is removed.
            if (flight_info.sliderBrake.value > float.Epsilon) {
                UpdateArrow(SliderBtn.Brake);
            } 
            else if(flight_info.sliderThrottle.value < 0.99f) {
                UpdateArrow(SliderBtn.Throttle);
            }
            else if (!plane_controller.isOnRunway && plane_controller.IsLandingGearDown()) {
                UpdateArrow(SliderBtn.LandingGear);
            } 
            else if (!plane_controller.isOnRunway && !plane_controller.IsLandingGearDown() && flight_info.sliderFlaps.value > float.Epsilon) {
                UpdateArrow(SliderBtn.Flap);
            }
            else {
                DeactivateArrow();
            }

            // Phone hints appear only while AbsoluteAltitude is below 10 (the value of
            // Guide_Show_Time); above that the phone and gyro arrows are hidden.
            if (plane_controller.AbsoluteAltitude < Guide_Show_Time) {
                // Above 120 knots the phone is told to tilt fully on its pitch axis (input 100),
                // the same side as the ToUp pose.
                if (plane_controller.ForwardSpeed * GameConstants.Unit.Ms2Knot > 120.0f) {
                    UpdateGuideDirection(0, Max_Guide_Distance);
                } else if (plane_controller.isOnRunway) {
                    // 활주로 위에서 이륙을 위해 활주로 중앙선을 유지할 수 있도록 방향 제시.
                    Vector3 localPos = (plane_controller.TR.position - g.tr_runway_takeoff.position);
                    localPos.y = 0;
                    // Lateral distance of the aircraft from the takeoff point along the runway's
                    // right axis, with height ignored. For example 4 units to the right gives
                    // relative_x = -20, then x = 0.4, a roll tilt of 2.8°, and the left-pointing
                    // gyro arrow because |-20| > 5. At 20 units or more the input saturates at
                    // ±100.
                    float proj_normal = Vector3.Dot(localPos, g.tr_runway_takeoff.right);
                    float relative_x = -proj_normal * 5.0f;
                    UpdateGuideDirection(relative_x, 0);
                } else {
                    // Airborne but still low and slow: the phone eases back to level.
                    UpdateGuideDirection(0, 0);
                }
            } else {
                DeactivatePhoneModel();
            }
        }
        else if (g.gl.SelectedMission == GameConstants.Mission.BasicLanding1) {
            // Step 2 of BasicLanding1, the flaps instruction, ends as soon as the flaps slider is
            // full: the step moves to 3 and the panel is hidden.
            if (guide_idx == 2 && flight_info.sliderFlaps.value >= 0.99f) {
                guide_idx++;
                mission_guide.gameObject.SetActive(false);
            }

            // Landing priority: extend the flaps fully, lower the gear while
            // WaypointUnit.current_waypoint is 0, cut the throttle to zero once on the runway,
            // then apply full brake. The arrow is removed once none of these applies.
            if (flight_info.sliderFlaps.value < 0.99f) {
                UpdateArrow(SliderBtn.Flap);
            } else if (WaypointUnit.current_waypoint == 0 && !plane_controller.IsLandingGearDown()) {
                UpdateArrow(SliderBtn.LandingGear);
            } else if (plane_controller.isOnRunway && flight_info.sliderThrottle.value > float.Epsilon) {
                UpdateArrow(SliderBtn.Throttle);
            } else if (plane_controller.isOnRunway && flight_info.sliderThrottle.value <= float.Epsilon && flight_info.sliderBrake.value < 0.99f) {
                UpdateArrow(SliderBtn.Brake);
            } else {
                DeactivateArrow();
            }
        }
    }


    private void LoadGuide()
    {
        #region Load

        // 미션시에 보여지는 지시사항 동적 로딩.
        Transform tr = Instantiate(Resources.Load<Transform>("FlightSimulator/UI/ImageGuide"));

        tr.SetParent(g.flight_info.transform, false);
        // Moves the panel one place earlier among its siblings, so the element drawn last in
        // flight_info still draws on top of it.
        tr.SetSiblingIndex(tr.GetSiblingIndex()-1);

        mission_guide = tr.GetComponent<MissionGuide>();
        bool bLocalCommandAvailable = true;
        if(bLocalCommandAvailable) {
            mission_guide.InitType(MissionGuide.Type.Captain);
        } else {
            mission_guide.InitType(MissionGuide.Type.ControlTower);
        }

        // Kept hidden until a step shows it.
        mission_guide.gameObject.SetActive(false);

        // Chooses the string table by mode: free flight, regular flight, or one table per mission
        // id, each in the current language. UpdateMissionEndMessage always shows the table's last
        // entry.
        if (g.gl.FreeFlight) {
            lang = new Lang("Language/guide", string.Format("free_flight_{0}", g.gl.Language));
        } else if (FlightManager.IsRegularFlight()) {
            lang = new Lang("Language/guide", string.Format("mission_regular_flight_{0}", g.gl.Language));
        } else {
            lang = new Lang("Language/guide", string.Format("mission_{0}_{1}", g.gl.SelectedMission, g.gl.Language));
        }
        #endregion
    }

    public void UpdateGuideText(bool animation=false, string message_add=null) {
        // Steps at or beyond the table's string count are ignored silently, so guide_idx can move
        // past the last message without effect. message_add fills the {0} placeholder of the
        // localized text. The pilot-message sound plays every time a text is shown.
        if(guide_idx < lang.getStringNum()) {
            string message = null;
            if(message_add == null) {
                message = lang.getString(string.Format("guide_{0}", guide_idx));
            } else {
                message = string.Format(lang.getString(string.Format("guide_{0}", guide_idx)), message_add);
            }
            mission_guide.UpdateContent(message, animation);
            g.gl.PlaySound_pilot_message();
        }    
    }

    public void UpdateGuide()
    {
        // Shows the panel and starts the timed sequence; this is the only entry to ProcessGuide
        // and is used for non-tutorial missions and free flight.
        mission_guide.gameObject.SetActive(true);
        StartCoroutine("ProcessGuide");
    }

    private IEnumerator ProcessGuide()
    {          
        // This first branch also catches ObstacleOnRunway, so the later ObstacleOnRunway branch is
        // never reached.
        if (g.gl.SelectedMission == GameConstants.Mission.EmergencyPatient || g.gl.SelectedMission == GameConstants.Mission.ObstacleOnRunway) {
            if (g.gl.SelectedMission == GameConstants.Mission.EmergencyPatient) {
                // Turns on the fuel-dumping button at the start of the EmergencyPatient guide.
                flight_info.SetFuelDumpingButtonActive(true);
            }

            guide_idx = 0;
            UpdateGuideText();
            yield return new WaitForSeconds(Guide_Show_Time);
            guide_idx = 1;
            UpdateGuideText();
            yield return new WaitForSeconds(Guide_Show_Time);
            mission_guide.gameObject.SetActive(false);
        } else if (g.gl.SelectedMission == GameConstants.Mission.BombInPlane) {
            guide_idx = 0;
            // Converts the height limit from metres to feet and truncates it for the {0} slot of
            // guide_0.
            string flight_height_limit = ((int)(g.flight_mgr.FlightHeightLimit * GameConstants.Unit.Meter2Feet)).ToString();
            UpdateGuideText(false, flight_height_limit);
            yield return new WaitForSeconds(12.0f);
            guide_idx = 1;
            UpdateGuideText();
            yield return new WaitForSeconds(Guide_Show_Time);
            mission_guide.gameObject.SetActive(false);
        }   
        else if (FlightManager.IsRegularFlight() || g.gl.FreeFlight) {
            guide_idx = 0;
            // Converts the altitude to feet and rounds it down to the hundred. For example 4921.3
            // ft divided by 100 is 49.2, truncated to 49, giving "4900".
            string next_scene_altitude = (((int)(g.flight_mgr.NextSceneAltitude * GameConstants.Unit.Meter2Feet / 100.0f))*100).ToString();
            UpdateGuideText(false, next_scene_altitude);
            yield return new WaitForSeconds(Guide_Show_Time);
            mission_guide.gameObject.SetActive(false);
        }
        else if (g.gl.SelectedMission == GameConstants.Mission.ObstacleOnRunway) {
            guide_idx = 0;
            UpdateGuideText();
            yield return new WaitForSeconds(Guide_Show_Time);
            guide_idx = 1;
            UpdateGuideText();
            yield return new WaitForSeconds(Guide_Show_Time);
            mission_guide.gameObject.SetActive(false);
        }
        else {                                 
            // Any other mission shows guide_0 for Guide_Show_Time seconds, then hides the panel.
            guide_idx = 0;
            UpdateGuideText();                

            yield return new WaitForSeconds(Guide_Show_Time);
            mission_guide.gameObject.SetActive(false);
        }                      
    }

    private void UpdateTutorialText()
    {
        // Moves to the next step and shows its text without animation.
        guide_idx++;
        UpdateGuideText();
    }

    private IEnumerator ProcessTutorial()
    {          
        #region Process

        // TutorialFlight1 enters this coroutine twice: at -1 from Awake for the intro, and at 5
        // from Update or from a confirmed skip for the wrap-up.
        if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight1) {
            if (guide_idx == -1) {
                mission_guide.gameObject.SetActive(true);
                guide_idx = 0;
                UpdateGuideText(true);
                yield return new WaitForSeconds(5.0f);
                guide_idx = 1;
                UpdateGuideText(true);
                // Step 1 starts the phone loop in the ToLeft pose; Update handles steps 1 to 4
                // from here.
                UpdatePhoneModel(PhoneDirection.ToLeft);
            }
            else if (guide_idx == 5) {
                // Ends the attitude drills: hides the skip button and any open skip box, lays the
                // phone flat, and kills the rotate tween whose OnComplete would restart the loop.
                // Both gyro arrows are hidden as well.
                mission_guide.SetSkipButtonActive(false);
                CloseMessageBoxInstant();

                tr_phone_pivot.localRotation = Quaternion.identity;
                DOTween.Kill(tr_phone_pivot);
                tr_gyro_arrows[0].gameObject.SetActive(false);
                tr_gyro_arrows[1].gameObject.SetActive(false);

                if (!mission_skipped) {
                    yield return new WaitForSeconds(2.5f);
                }

                // Clears the text before the transition view plays; 2.1 s later step 6 appears for
                // 6 s while Update steers toward waypoints.
                mission_guide.UpdateContent(string.Empty);

                // Transition
                GameObject obj = Instantiate(Resources.Load<GameObject>("FlightSimulator/UI/TransitionVC"));
                TransitionVC transitionVC = obj.GetComponent<TransitionVC>();
                transitionVC.InitView(false);
                yield return new WaitForSeconds(2.1f);

                guide_idx = 6;
                UpdateGuideText(true);
                yield return new WaitForSeconds(6.0f);
                mission_guide.gameObject.SetActive(false);
            }
        }
        else if (g.gl.SelectedMission == GameConstants.Mission.BasicLanding1) {
            mission_guide.gameObject.SetActive(true);

            // 1st
            guide_idx = 0;
            UpdateGuideText(true);
            yield return new WaitForSeconds(6.0f);

            // 2nd
            guide_idx = 1;
            // Landing speed for the chosen aircraft model, rounded to a whole number by "{0:0}",
            // fills the {0} slot of guide_1.
            string landing_speed = string.Format("{0:0}", g.gl.GetLandingSpeed(g.gl.SelectedPlaneModel));
            UpdateGuideText(true, landing_speed);
            yield return new WaitForSeconds(6.0f);

            // 3rd
            guide_idx = 2;
            UpdateGuideText(true);
            // Step 2 is the last timed message. Update is switched on only now, so the slider
            // arrow appears after about 12 s; a confirmed skip switches it on earlier.
            mission_guide.SetSkipButtonActive(false);
            CloseMessageBoxInstant();
            enabled = true;
        }

        #endregion 
    }

    public void StartRealFlight()
    {
        #region Process

        // Moves the aircraft to the spline start while it is frozen, then releases it.
        plane_controller.Freeze(true);
        plane_controller.TR.GetComponent<AeroplaneManager>().InitSplineStartPosition();
        plane_controller.Freeze(false);

        // Sets the start speed to 255 knots along the nose. Dividing by Ms2Knot undoes the factor
        // that Update multiplies by when it compares speeds in knots.
        plane_controller.Rigid_Body.velocity = 255.0f * plane_controller.TR.forward / GameConstants.Unit.Ms2Knot;
        g.waypoint_mgr.ShowWaypointObject(true);
        g.flight_mgr.StartTimer();
        SP.StartRecording();
        #endregion
    }

    public void MoveObstacle()
    {
        // Only ObstacleOnRunway creates runway_obstacle; in any other mission this call does
        // nothing.
        if (runway_obstacle != null) {
            runway_obstacle.Move(0);
        }
    }

    #region MissionEnd Message
    public void UpdateMissionEndMessage(Transform parent)
    {
        #region Process

        // Moves the guide panel under the given parent and shows the last string of the loaded
        // table as the closing message; the skip button is hidden.
        mission_guide.gameObject.SetActive(true);
        mission_guide.transform.SetParent(parent, false);
        mission_guide.SetSkipButtonActive(false);
        guide_idx = lang.getStringNum() - 1;
        UpdateGuideText(true);
        #endregion
    }
    #endregion

    public void SetReplayMode() {
        // Each helper exists only in some missions, so each is checked first. Helpers destroyed
        // earlier in a tutorial still compare equal to null under Unity's object equality, so
        // their checks are skipped.
        if (mission_guide != null) {
            mission_guide.gameObject.SetActive(false);
        }
        if (obj_phone != null) {
            Destroy(obj_phone);
        }
        if (rectTr_highlight != null) {
            Destroy(rectTr_highlight.gameObject);
        }
        if (rectTr_tutorial_arrow != null) {
            Destroy(rectTr_tutorial_arrow.gameObject);
        }
        if (tr_gyro_arrows != null) {
            for(int i=0; i<2; i++) {
                Destroy(tr_gyro_arrows[i].gameObject);
            }
        }
        if (runway_obstacle != null) {
            Destroy(runway_obstacle.gameObject);
        }

        // Stops the guide and tutorial coroutines and turns off Update, so the replay is not
        // driven by tutorial logic.
        StopAllCoroutines();
        enabled = false;        
    }

    private void UpdateFlightDirection()
    {
        // Direction to the next waypoint, rotated into the aircraft's local frame by the inverse
        // of its rotation; local x is right of the nose and y is above it.
        Vector3 relative  = g.waypoint_mgr.GetNextWaypointDirection(plane_controller.TR.position);
        if(relative.sqrMagnitude > float.Epsilon) {
            Quaternion r = Quaternion.Inverse(plane_controller.TR.rotation);

            // 비행 방향에 대한 Vector Local 화.
            Vector3 localPoint = r * relative;
            // Scaled by 1000 before UpdateGuideDirection clamps to ±100, so any local component
            // beyond 0.1 gives full tilt. For example x = 0.05 becomes 50, then 0.75, for a roll
            // tilt of -7°.
            UpdateGuideDirection(localPoint.x * 1000, localPoint.y * 1000);
        } 
        else {
            // A near-zero direction, as when no waypoint is ahead, returns the phone toward level.
            UpdateGuideDirection(0.0f, 0.0f);
        }
    }

    public void TouchMissionGuide() {
        // Set when the tap closes the briefing; the block at the end then starts the real flight.
        bool bNextTutorial = false;

        if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight2) {

            // TutorialFlight2 has two messages: the first tap shows guide_1, the second starts the
            // flight.
            if (guide_idx == 0) {
                guide_idx = 1;
                UpdateGuideText(true);
                mission_guide.SetSkipButtonActive(false);
            } else if (guide_idx == 1) {
                bNextTutorial = true;
            }
        } else if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight3) {
            // Taps 1 to 5 of TutorialFlight3 show the next text and move the arrow to the matching
            // display element. Offsets are for a 1280-wide screen and IndicateTutorialUI scales
            // them. Tap 6 removes the frame and arrow, and the next tap starts the flight.
            if (guide_idx < 6) {
                guide_idx++;
                UpdateGuideText(true);
                if (guide_idx == 1) {
                    rectTr_tutorial_arrow.gameObject.SetActive(true);
                    IndicateTutorialUI("ImagePrimaryFlightDisplayGUI/ImageCurrentSpeed", new Vector3(57, 29, 0), 200.0f);
                } else if (guide_idx == 2) {
                    IndicateTutorialUI("ImagePrimaryFlightDisplayGUI/ImageCurrentAltitude", new Vector3(64, 29, 0), 200.0f);
                } else if (guide_idx == 3) {
                    IndicateTutorialUI("ImagePrimaryFlightDisplayGUI/ImageAttitudeIndicatorMask/ImageAbsoluteAltitudeBg", new Vector3(64, 29, 0), 200.0f);
                } else if (guide_idx == 4) {                  
                    IndicateTutorialUI("ImagePrimaryFlightDisplayGUI/ImageVerticalSpeed", new Vector3(57, 16, 0), 200.0f);        
                } else if (guide_idx == 5) {                    
                    IndicateTutorialUI("ImagePrimaryFlightDisplayGUI/ImageDirectionMask", new Vector3(84, -16, 0), 200.0f);        
                } else if (guide_idx == 6) {
                    mission_guide.SetSkipButtonActive(false);

                    if (rectTr_highlight != null) {
                        Destroy(rectTr_highlight.gameObject);
                    }
                    if (rectTr_tutorial_arrow != null) {
                        Destroy(rectTr_tutorial_arrow.gameObject);
                    }
                }
            }
            else if (guide_idx == 6) {
                bNextTutorial = true;
            }
        } 
        else if (g.gl.SelectedMission == GameConstants.Mission.Takeoff1) {
            // Each Takeoff1 tap moves the highlight from button guide_idx-1 to button guide_idx,
            // in SliderBtn order, and moves the frame onto the matching slider. The tap that
            // reaches step 4 clears the highlight, and the next tap starts the flight.
            if (guide_idx < 4) {
                guide_idx++;
                UpdateGuideText(true);

                imageSliderBtn[guide_idx-1].sprite = sprite_cache;
                imageSliderBtn[guide_idx-1].SetNativeSize();

                // Stops that button's looping fade; the colour is set back to white because the
                // fade leaves alpha partway.
                DOTween.Kill(imageSliderBtn[guide_idx-1]);
                imageSliderBtn[guide_idx-1].color = Color.white;

                if (guide_idx < 4) {
                    sprite_cache = imageSliderBtn[guide_idx].sprite;
                    imageSliderBtn[guide_idx].sprite = sprite_highlight[guide_idx];
                    imageSliderBtn[guide_idx].SetNativeSize();

                    BlinkImage(imageSliderBtn[guide_idx]);

                    // Restarts the frame's fade so it begins together with the new button's fade.
                    DOTween.Kill(rectTr_highlight.GetComponent<UnityEngine.UI.Image>());
                    BlinkImage(rectTr_highlight.GetComponent<UnityEngine.UI.Image>());
                }

                if (guide_idx == 1) {
                    // From step 1 the frame sits under the sliders' background, as its first child
                    // so it draws behind them, and is anchored bottom-right. Later steps only
                    // resize and move it within that parent.
                    rectTr_highlight.transform.SetParent(flight_info.transform.FindChild("ImageSlidersBg"), false);
                    rectTr_highlight.transform.SetAsFirstSibling();
                    rectTr_highlight.anchorMin = rectTr_highlight.anchorMax = new Vector2(1, 0);
                    rectTr_highlight.sizeDelta = new Vector2(16.6f, 135.6f);
                    rectTr_highlight.anchoredPosition = new Vector2(-42.3f, 126.3f);
                } else if (guide_idx == 2) {
                    rectTr_highlight.sizeDelta = new Vector2(16.6f, 154.5f);
                    rectTr_highlight.anchoredPosition = new Vector2(-96.8f, 126.3f);
                } else if (guide_idx == 3) {
                    rectTr_highlight.sizeDelta = new Vector2(16.6f, 154.5f);
                    rectTr_highlight.anchoredPosition = new Vector2(-166.6f, 126.3f);
                } else if (guide_idx == 4) {
                    // The throttle was restored above and no button is highlighted any more, so
                    // nothing is cached. UpdateArrow's null check on sprite_cache depends on this.
                    sprite_cache = null;
                    mission_guide.SetSkipButtonActive(false);

                    if (rectTr_highlight != null) {
                        Destroy(rectTr_highlight.gameObject);
                    }
                }
            }
            else if (guide_idx == 4) {
                bNextTutorial = true;
            }
        }

        if (bNextTutorial) {
            // Moves guide_idx past the last briefing step, so repeated taps or skips do nothing.
            // It then unfreezes the aircraft, gives it its start velocity, enables user input and
            // audio, and starts the timer and recording.
            guide_idx++;
            mission_guide.SetSkipButtonActive(false);
            mission_guide.SetNextSignActive(false);
            mission_guide.gameObject.SetActive(false);

            plane_controller.Freeze(false);
            plane_controller.SetStartVelocity();
            plane_controller.GetComponent<AeroplaneUserControl2Axis>().enabled = true;
            plane_controller.GetComponent<AeroplaneAudio>().enabled = true;
            g.flight_mgr.StartTimer();
            SP.StartRecording();

            // Takeoff1 keeps its arrow, because Update now uses it for slider hints, and unlocks
            // the sliders; the other tutorials have no further use for their arrow.
            if (g.gl.SelectedMission == GameConstants.Mission.Takeoff1) {
                enabled = true;
                flight_info.sliderThrottle.interactable = true;
                flight_info.sliderBrake.interactable = true;
                flight_info.sliderFlaps.interactable = true;
            } else if (rectTr_tutorial_arrow != null) {
                Destroy(rectTr_tutorial_arrow.gameObject);
            }

            if (rectTr_highlight != null) {
                Destroy(rectTr_highlight.gameObject);
            }    
        } 
    }

    public void SkipTutorial() {
        g.gl.PlaySound_message_box();

        // This local table, the subview strings, hides the guide-table field for the skip question
        // only.
        Lang lang = new Lang("Language/subview", "flight_simulator_" + g.gl.Language.ToString());
        // Index 0 marks this box as the skip confirmation that closeMessageYes acts on.
        message_index = 0;
        showMessageBox(MessageBox.MessageBoxBtnType.yesno, lang.getString("skip_tutorial"));
    }

    private void CopyRectTransform(string target_name, RectTransform rectTrDst) {
        // If the element is not found, the frame is left where it is.
        Transform target = flight_info.transform.Find(target_name);
        if(target != null) {
            RectTransform other = target.GetComponent<RectTransform>();
            rectTrDst.position = other.position;
            // Copies the world position and enlarges the size by 2% so the frame overlaps the
            // edges; a 300×200 element gives a 306×204 frame.
            rectTrDst.sizeDelta = other.sizeDelta * 1.02f;
        }
    }

    private void IndicateTutorialUI(string target_name, Vector3 offset, float rot_z) {
        Transform target = flight_info.transform.Find(target_name);
        if(target != null && rectTr_tutorial_arrow != null) {
            RectTransform other = target.GetComponent<RectTransform>();
            // Offsets are given for a 1280-pixel-wide screen; at 1920 wide, (57, 29) becomes
            // (85.5, 43.5).
            Vector3 pos = other.position + offset * Screen.width/1280.0f;

            // Kills the previous step's loop before starting a new one on the same arrow.
            DOTween.Kill(rectTr_tutorial_arrow);
            float radian = (rot_z - 180) * Mathf.Deg2Rad;
            // The arrow starts 20 scaled units away in the direction rot_z − 180°. For 200° that
            // is 20°, about (18.8, 6.8) away. It then moves onto the element every second,
            // restarting each loop.
            rectTr_tutorial_arrow.position = pos + new Vector3(Mathf.Cos(radian), Mathf.Sin(radian), 0)*20 *Screen.width/1280;
            rectTr_tutorial_arrow.DOMove(pos, 1.0f).SetLoops(-1); 
            rectTr_tutorial_arrow.localRotation = Quaternion.Euler(0, 0, rot_z);
        }
    }

    private void UpdateArrow(int _arrow_type)
    {
        // The sprite swap runs only when the hinted control changes. The previous button is
        // restored only when one is recorded and its sprite is cached. If the arrow is already
        // showing, its bounce is restarted at the new slider.
        if (_arrow_type != arrow_type) {
            if (arrow_type >= 0 && sprite_cache != null) {
                imageSliderBtn[arrow_type].sprite = sprite_cache;
                imageSliderBtn[arrow_type].SetNativeSize();

                DOTween.Kill(imageSliderBtn[arrow_type]);
                imageSliderBtn[arrow_type].color = Color.white;
            }

            sprite_cache = imageSliderBtn[_arrow_type].sprite;
            imageSliderBtn[_arrow_type].sprite = sprite_highlight[_arrow_type];
            imageSliderBtn[_arrow_type].SetNativeSize();
            BlinkImage(imageSliderBtn[_arrow_type]);

            // arrow_type is set before the arrow can be activated below, so DeactivateArrow always
            // finds a valid index while the arrow is visible.
            arrow_type = _arrow_type;
           
            if (rectTr_tutorial_arrow.gameObject.activeSelf) {
                DOTween.Kill(rectTr_tutorial_arrow);
                AnimateArrow();
            }
        }

        if (!rectTr_tutorial_arrow.gameObject.activeSelf) {
            rectTr_tutorial_arrow.gameObject.SetActive(true);
            AnimateArrow();
        }
    }

    private void AnimateArrow()
    {
        Vector2 pos_max = Vector2.zero;
        Vector2 pos_min = Vector2.zero;
        float per_offset_y = 0.0f;

        // Brake and flaps move y from 245.8 down to 126.3 as the slider goes from 0 to 1, and
        // throttle from 117 up to 404, so the arrow follows the handle. For example throttle 0.5
        // gives 260.5. The gear arrow uses one of two fixed spots chosen by arrow_up.
        switch (arrow_type) {
        case SliderBtn.Brake:    
            per_offset_y = Mathf.Lerp(245.8f, 126.3f, flight_info.sliderBrake.value);
            pos_min = new Vector2(-223, per_offset_y);
            break;
        case SliderBtn.Throttle:      
            per_offset_y = Mathf.Lerp(117.0f, 404, flight_info.sliderThrottle.value);
            pos_min = new Vector2(-58, per_offset_y);
            break;
        case SliderBtn.LandingGear:
            if (arrow_up) {
                pos_min = new Vector2(-167.8f, 139.6f);
            } else {
                pos_min = new Vector2(-167.8f, 237.0f);
            }
            break;
        case SliderBtn.Flap:
            per_offset_y = Mathf.Lerp(245.8f, 126.3f, flight_info.sliderFlaps.value);
            pos_min = new Vector2(-292.6f, per_offset_y);
            break;
        }

        // The bounce covers 100 units, upward when arrow_up is true and downward otherwise.
        if (arrow_up) {
            pos_max = pos_min + new Vector2(0, 100);
        } else {
            pos_max = pos_min;
            pos_min = pos_min + new Vector2(0, 100);
        }

        rectTr_tutorial_arrow.anchoredPosition = pos_min;
        // Each finished bounce calls this method again and reads the slider afresh, so the arrow
        // follows a moving handle once per second. The loop ends only when a DOTween.Kill on the
        // arrow stops it.
        rectTr_tutorial_arrow.DOAnchorPos(pos_max, 1f).OnComplete(AnimateArrow);  
    }

    private void DeactivateArrow()
    {
        // Acts only while the arrow is visible. It stops the bounce, restores the hinted button's
        // sprite and colour, and resets arrow_type to -1 so the next UpdateArrow takes the change
        // path.
        if (rectTr_tutorial_arrow.gameObject.activeSelf) {
            DOTween.Kill(rectTr_tutorial_arrow);
            rectTr_tutorial_arrow.gameObject.SetActive(false);
            imageSliderBtn[arrow_type].sprite = sprite_cache;
            imageSliderBtn[arrow_type].SetNativeSize();

            DOTween.Kill(imageSliderBtn[arrow_type]);
            imageSliderBtn[arrow_type].color = Color.white;
            arrow_type = -1;
        }
    }
        
    // -100 ~ 100
    private void UpdateGuideDirection(float relative_x, float relative_y)
    {
        // InverseLerp clamps each input to 0..1 over ±100, and Lerp turns that into a tilt:
        // relative_y = 100 gives -30° about x, and relative_x = 0 gives no roll. The Slerp with
        // deltaTime closes only a small share of the gap each frame, so the phone eases toward the
        // target.
        obj_phone.SetActive(true);

        float x = Mathf.InverseLerp(-Max_Guide_Distance, Max_Guide_Distance, relative_x);
        float y = Mathf.InverseLerp(-Max_Guide_Distance, Max_Guide_Distance, relative_y);

        float z_angle = Mathf.Lerp(phone_z_angle, -phone_z_angle, x);
        float x_angle = Mathf.Lerp(phone_x_angle, -phone_x_angle, y); 

        Quaternion r = Quaternion.Euler(x_angle, 0, z_angle);
        tr_phone_pivot.localRotation = Quaternion.Slerp(tr_phone_pivot.localRotation, r, Time.deltaTime*1.0f);

        // Arrows turn on above 5 and off below 2; between those values they keep their state,
        // which stops flicker near zero. Scale grows from 0.4 to 1.0 with the size of the input,
        // so 50 gives 0.7.
        if (Mathf.Abs(relative_x) > 5.0f) {
            tr_gyro_arrows[0].gameObject.SetActive(true);
            tr_gyro_arrows[0].localScale = Vector3.one * Mathf.Lerp(0.4f, 1.0f, Mathf.Abs(relative_x/Max_Guide_Distance));
            if (relative_x < 0) {
                tr_gyro_arrows[0].localRotation = Quaternion.identity;
                tr_gyro_arrows[0].anchoredPosition = new Vector2(-439, -287);
            } else {
                tr_gyro_arrows[0].localRotation = Quaternion.Euler(0, 180, 0);
                tr_gyro_arrows[0].anchoredPosition = new Vector2(-199, -287);
            }
        } else if (Mathf.Abs(relative_x) < 2.0f) {
            tr_gyro_arrows[0].gameObject.SetActive(false);
        }

        if (Mathf.Abs(relative_y) > 5.0f) {
            tr_gyro_arrows[1].gameObject.SetActive(true);
            tr_gyro_arrows[1].localScale = Vector3.one * Mathf.Lerp(0.4f, 1.0f, Mathf.Abs(relative_y/Max_Guide_Distance));
            if (relative_y < 0) {
                tr_gyro_arrows[1].localRotation = Quaternion.Euler(0, -45, 180);
                tr_gyro_arrows[1].anchoredPosition = new Vector2(-319, -368);
            } else {
                tr_gyro_arrows[1].localRotation = Quaternion.identity;
                tr_gyro_arrows[1].anchoredPosition = new Vector2(-319, -206);
            }
        } else if (Mathf.Abs(relative_y) < 2.0f) {
            tr_gyro_arrows[1].gameObject.SetActive(false);
        }
    }


    private void UpdatePhoneModel(PhoneDirection _phone_direction)
    {            
        // Only records the pose. A loop that is already running picks it up when its current tween
        // completes; a new loop starts only when the phone was hidden.
        phone_direction = _phone_direction;

        if (!obj_phone.activeSelf) {
            obj_phone.SetActive(true);
            AnimatePhoneModel(_phone_direction);
        }
    }

    private void AnimatePhoneModel(PhoneDirection _phone_direction)
    {
        Vector3 v = Vector3.zero;
        // Switches on the field rather than the argument. The argument is the pose the previous
        // tween ran, so the two differ only when the pose has just changed.
        switch (phone_direction) {
        case PhoneDirection.ToUp:   
            v = new Vector3(-phone_x_angle, 0, 0);
            tr_gyro_arrows[0].gameObject.SetActive(false);
            tr_gyro_arrows[1].gameObject.SetActive(true);
            tr_gyro_arrows[1].localRotation = Quaternion.identity;
            tr_gyro_arrows[1].anchoredPosition = new Vector2(-319, -206);
            break;
        case PhoneDirection.ToDown: 
            v = new Vector3(phone_x_angle, 0, 0);
            tr_gyro_arrows[0].gameObject.SetActive(false);
            tr_gyro_arrows[1].gameObject.SetActive(true);
            tr_gyro_arrows[1].localRotation = Quaternion.Euler(0, -45, 180);
            tr_gyro_arrows[1].anchoredPosition = new Vector2(-319, -368);
            break;
        case PhoneDirection.ToLeft: 
            v = new Vector3(0, 0, phone_z_angle);
            tr_gyro_arrows[0].gameObject.SetActive(true);
            tr_gyro_arrows[0].localRotation = Quaternion.identity;
            tr_gyro_arrows[0].anchoredPosition = new Vector2(-439, -287);
            tr_gyro_arrows[1].gameObject.SetActive(false);
            break;
        case PhoneDirection.ToRight:
            v = new Vector3(0, 0, -phone_z_angle);
            tr_gyro_arrows[0].gameObject.SetActive(true);
            tr_gyro_arrows[0].localRotation = Quaternion.Euler(0, 180, 0);
            tr_gyro_arrows[0].anchoredPosition = new Vector2(-199, -287);
            tr_gyro_arrows[1].gameObject.SetActive(false);
            break;
        case PhoneDirection.Identity: 
            v = Vector3.zero; 
            for (int i = 0; i<2; ++i) {
                tr_gyro_arrows[i].gameObject.SetActive(false);
            }
            break;
        }

        // On a change of pose the phone snaps flat before it rotates into the new pose. Otherwise
        // each repeat tweens to the pose it already holds, so the phone stays still.
        if (phone_direction != _phone_direction) {
            tr_phone_pivot.localRotation = Quaternion.identity;
        }

        // Captures this tween's pose so the callback passes it, and not whatever the field holds
        // later, into the next comparison.
        PhoneDirection tweened_direction = phone_direction;
        tr_phone_pivot.DOLocalRotate(v, 1.0f, RotateMode.Fast).OnComplete(delegate() {
            AnimatePhoneModel(tweened_direction);
        });
    }

    private void DeactivatePhoneModel()
    {
        // Only when the phone is visible: kills the rotate tween, which also stops the OnComplete
        // loop, then hides the phone and both arrows.
        if (obj_phone.activeSelf) {
            DOTween.Kill(tr_phone_pivot);
            obj_phone.SetActive(false);

            for (int i = 0; i < 2; ++i) {
                tr_gyro_arrows[i].gameObject.SetActive(false);
            }
        }
    }

    private void BlinkImage(UnityEngine.UI.Image image)
    {
        // Fades alpha to 0.4 over one second and repeats forever. The tween's target is the image,
        // so DOTween.Kill(image) stops it; callers then reset the colour to white.
        image.DOFade(0.4f, 1f).SetLoops(-1);
    }

    protected override void closeMessageYes()
    {
        g.gl.PlaySound_button();

        base.closeMessageYes();

        // Index 0 is the skip confirmation set by SkipTutorial. Each mission jumps to the point
        // where its briefing ends, and only if that point has not been passed yet.
        if (message_index == 0) {
            mission_skipped = true;
            if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight1) {
                if (guide_idx < 5) {
                    // Stops the intro by the name it was started with and re-enters the coroutine
                    // at step 5; mission_skipped removes the 2.5 s pause there.
                    StopCoroutine("ProcessTutorial");
                    mission_guide.ClearText();
                    guide_idx = 5;
                    StartCoroutine("ProcessTutorial");
                }                 
            }
            else if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight2) {
                if (guide_idx < 1) {
                    // Setting the last briefing step makes the TouchMissionGuide call take its
                    // flight-start path.
                    guide_idx = 1;
                    TouchMissionGuide();  
                }                 
            }
            else if (g.gl.SelectedMission == GameConstants.Mission.TutorialFlight3) {
                if (guide_idx < 6) {
                    guide_idx = 6;
                    TouchMissionGuide();
                }                 
            }
            else if (g.gl.SelectedMission == GameConstants.Mission.Takeoff1) {
                if (guide_idx < 4) {
                    if (sprite_cache != null) {
                        // The highlight for step n sits on button n, so that button gets its
                        // normal sprite and colour back before the flight starts.
                        imageSliderBtn[guide_idx].sprite = sprite_cache;
                        imageSliderBtn[guide_idx].SetNativeSize();

                        DOTween.Kill(imageSliderBtn[guide_idx]);
                        imageSliderBtn[guide_idx].color = Color.white;

                        sprite_cache = null;
                    }

                    guide_idx = 4;
                    TouchMissionGuide();
                }
            }
            else if (g.gl.SelectedMission == GameConstants.Mission.BasicLanding1) {
                if (guide_idx < 2) {
                    StopCoroutine("ProcessTutorial");
                    // Jumps past the flaps step to 3, since step 2 can only advance from Update,
                    // and turns on Update itself because the stopped coroutine would have done so.
                    guide_idx = 3;
                    mission_guide.gameObject.SetActive(false);
                    enabled = true;
                }
            }
        }
    }
}
