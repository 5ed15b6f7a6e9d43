/*
 * Captures the aeroplane's state once per physics step while a flight is recorded, then plays
 * those snapshots back frame by frame. StartRecording creates the snapshot list and enables the
 * component, so FixedUpdate appends one RecordedEvent per step, stamped with
 * FlightManager.left_time. OnTouchReplay sizes the replay slider to the list and calls
 * StartReplay. StartReplay starts the RunReplay coroutine once, and that coroutine applies each
 * snapshot to the aeroplane and updates the time text, score text and slider. The status field
 * picks the branch each loop takes, and Time.timeScale is 1 while replaying and 0 when paused or
 * stopped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using FlightSimulator;
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;
using Input = UnityEngine.Input;

namespace FlightSimulator.Aeroplane
{
    public class RecordGameplay : BaseObject
    {
        /// <summary>
        /// It records value which very oftenly called, 
        /// "Update" and "FixedUpdate" used in "RecordGameplay"
        /// </summary>

        public static RecordGameplay SP;

        public ReplayUI replay_ui;
        public FlightManager flight_mgr;
        public FlightInfo flight_info;

        AeroplaneController plane_controller;

        /// <summary>
        /// Current mode, read by FixedUpdate, RunReplay and UpdateView to decide what runs and
        /// which replay controls show.
        /// </summary>
        Status status;

        /// <summary>
        /// Snapshots in recording order; null until StartRecording runs, which is what IsRecorded
        /// checks.
        /// </summary>
        List<RecordedEvent> actions;
        float paused_at, stopped_at_length;
        /// <summary>
        /// record_time follows FlightManager.left_time while recording; replay_time holds the time
        /// stamp of the snapshot RunReplay is waiting to apply.
        /// </summary>
        float record_time, replay_time;
        float started_recording, started_replaying;

        RecordedEvent startStatus;

        public GameObject aeroplane;
        AeroplaneControlSurfaceAnimator surface_animator;
        AeroplaneAnimator aeroplane_animator;
        AeroplaneAudio aeroplane_audio;

        /// <summary>
        /// Index of the next snapshot to apply; RunReplay keeps the replay slider value equal to
        /// it.
        /// </summary>
        int current_list_idx;

        /// <summary>
        /// Makes StartReplay start RunReplay and look up the particle object only on its first
        /// call.
        /// </summary>
        bool is_init_complete;

        GameObject particle;

        /// <summary>
        /// True while the slider is held: RunReplay stops advancing and HandleSliderTouch seeks to
        /// the slider value every frame.
        /// </summary>
        bool on_touch_slider;

        public int time_limit;

        /// <summary>
        /// Index 1 is shown on the play button while replaying, index 0 otherwise.
        /// </summary>
        public Sprite[] sprite_play = new Sprite[2];

        // Use this for initialization
        void Start()
        {
            // Static handle to this instance; whichever instance runs Start last is the one kept.
            SP = this;

            surface_animator = aeroplane.transform.GetComponentInChildren<AeroplaneControlSurfaceAnimator>();
            aeroplane_animator = aeroplane.transform.GetComponentInChildren<AeroplaneAnimator>();
            plane_controller = aeroplane.GetComponent<AeroplaneController>();
            aeroplane_audio = aeroplane.GetComponent<AeroplaneAudio>();

            status = Status.stopped;

            // Disabled so FixedUpdate does nothing until StartRecording enables the component.
            enabled = false;

            // Status is stopped at this point, so this hides the replay controls.
            UpdateView();

            time_limit = FlightManager.left_time;
        }

        void FixedUpdate()
        {
            // FixedUpdate is not called while Time.timeScale is 0, so nothing is recorded or
            // re-synced while paused or stopped.
            if (IsRecording())
            {
                record_time = FlightManager.left_time;
                AddAeroplaneAction();
            }
            else if (IsReplaying())
            {
                // Keeps replay_time equal to the pending snapshot's time, so the comparison in
                // RunReplay passes and that snapshot is applied on the next frame.
                replay_time = actions[current_list_idx].time;
            }
        }

        public float GetRecordTime()
        {
            return record_time;
        }

        public int GetCurrentListCount()
        {
            return actions.Count;
        }

        public int GetCurrentListIdx()
        {
            return current_list_idx;
        }

        public void StartRecording()
        {
            // Each call discards any earlier recording.
            actions = new List<RecordedEvent>();
            status = Status.recording;
            enabled = true;
        }

        public bool IsRecording()
        {
            return status == Status.recording;
        }

        public bool IsReplaying()
        {
            return status == Status.replaying;
        }

        public bool IsPaused()
        {
            return status == Status.paused;
        }

        public bool IsStopped()
        {
            return status == Status.stopped;
        }

        /// <summary>
        /// Copies the transform, score, time, four control-surface animation times, landing gear,
        /// speeds and runway flag into one snapshot. surface_animator.controlSurfaces must hold at
        /// least four entries, in the order left aileron, right aileron, elevator, flap.
        /// </summary>
        public void AddAeroplaneAction()
        {
            RecordedEvent action;

            action = new RecordedEvent();

            action.position = aeroplane.transform.position;
            action.rotation = aeroplane.transform.eulerAngles;
            action.score = FlightManager.Score.Total;
            action.time = GetRecordTime();

            action.leftAileron = surface_animator.controlSurfaces[0].state.normalizedTime;
            action.rightAileron = surface_animator.controlSurfaces[1].state.normalizedTime;
            action.elevator = surface_animator.controlSurfaces[2].state.normalizedTime;
            action.flap = surface_animator.controlSurfaces[3].state.normalizedTime;

            action.gear = aeroplane_animator.LandingGearAniNormalizedTime;

            action.forward_speed = plane_controller.ForwardSpeed;
            action.vertical_speed = plane_controller.VerticalSpeed;
            action.is_on_runway = plane_controller.isOnRunway;

            actions.Add(action);
        }

        /// <summary>
        /// Returns paused_at while paused, the live record time while recording or replaying, and
        /// stopped_at_length while stopped.
        /// </summary>
        public float LastRecordLength()
        {
            if (IsPaused())
            {
                return paused_at;
            }
            if (!IsStopped())
            {
                return GetRecordTime();
            }
            return stopped_at_length;
        }

        /* 리플레이를 실행한다 */
        public void StartReplay()
        {
            // Reaching the end resets the index to 0 rather than leaving RunReplay's loop, so the
            // coroutine runs for the component's lifetime and must be started only once.
            if (!is_init_complete)
            {
                StartCoroutine(RunReplay());
                is_init_complete = true;

                particle = GameObject.FindGameObjectWithTag("Particle");
                if (particle != null)
                {
                    particle.SendMessage("PlayReplay", SendMessageOptions.DontRequireReceiver);
                }
            }

            status = Status.replaying;
            // Restores time after PauseReplay or StopReplay set it to 0.
            Time.timeScale = 1.0f;

            // Engine audio is switched on only when the global sound volume is above zero.
            if (g.gl.SoundVolume > 0)
            {
                aeroplane_audio.enabled = true;
            }

            UpdateView();
        }

        /* 리플레이를 정지한다 */
        void StopReplay()
        {
            // Rewinds to the first snapshot, freezes time and silences the engine.
            current_list_idx = 0;
            status = Status.stopped;
            Time.timeScale = 0;
            aeroplane_audio.enabled = false;

            UpdateView();
        }

        /* 리플레이를 일시정지한다 */
        public void PauseReplay()
        {
            // Time is frozen but RunReplay keeps going, because yielding 0 resumes on the next
            // frame regardless of Time.timeScale; this lets slider input still seek while paused.
            status = Status.paused;
            Time.timeScale = 0;
            aeroplane_audio.enabled = false;

            UpdateView();
        }

        public float GetReplayTime()
        {
            return replay_time;
        }

        IEnumerator RunReplay()
        {
            while (current_list_idx < actions.Count)
            {
                yield return 0; // 한 프레임 쉰다.

                // Recomputes roll, pitch and altitude from the pose that the previous ApplyAction
                // set, so the instruments follow the replay.
                plane_controller.CalculateRollAndPitchAngles();
                plane_controller.CalculateAltitude();

                HandleSliderTouch();

                if (IsReplaying())
                {
                    if (actions[current_list_idx].time >= replay_time)
                    {
                        ApplyAction(actions[current_list_idx]);

                        // Example: a time of 125.7 shows as "02 : 05", since 125.7 / 60 truncates
                        // to 2 and 125.7 % 60 truncates to 5.
                        flight_info.textLeftTime.text = string.Format("{0:00} : {1:00}",
                            (int)(actions[current_list_idx].time / 60), (int)(actions[current_list_idx].time % 60));

                        replay_ui.slider.value = current_list_idx;

                        // While the slider is held, the same index is reapplied each frame, so the
                        // aeroplane follows the slider without running ahead.
                        if (!on_touch_slider)
                        {
                            ++current_list_idx;
                        }

                        // At the end the replay rewinds to the first snapshot and pauses.
                        if (current_list_idx == actions.Count)
                        {
                            current_list_idx = 0;
                            PauseReplay();
                        }
                    }
                }
            }
        }

        /* 슬라이더를 터치한 경우 */
        void HandleSliderTouch()
        {
            // && binds tighter than ||, so this branch is either a held mouse button with no
            // horizontal motion or a single touch that has just begun. A press or drag counts only
            // when the slider is the selected object, while any release clears the hold.
            if (Input.GetMouseButton(0) && Input.GetAxis("Mouse X") == 0 ||/* PC환경*/
                Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began) /* 모바일 환경*/
            {
                // Relies on the EventSystem having selected the slider when it was pressed.
                GameObject onTouchObj = EventSystem.current.currentSelectedGameObject;
                if (onTouchObj != null && onTouchObj.Equals(replay_ui.slider.gameObject)) // 슬라이더를 터치했다면
                {
                    on_touch_slider = true;
                    if (particle != null)
                    {
                        // A fresh press pauses the particle effect; dragging or releasing resumes
                        // it.
                        particle.SendMessage("PauseReplay", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            else if (Input.GetMouseButton(0) && Input.GetAxis("Mouse X") != 0 ||
                Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                GameObject onTouchObj = EventSystem.current.currentSelectedGameObject;
                if (onTouchObj != null && onTouchObj.Equals(replay_ui.slider.gameObject)) // 슬라이더를 터치했다면
                {
                    on_touch_slider = true;
                    if (particle != null)
                    {
                        particle.SendMessage("PlayReplay", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0) ||
                Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                on_touch_slider = false;
                if (particle != null)
                {
                    particle.SendMessage("PlayReplay", SendMessageOptions.DontRequireReceiver);
                }
            }

            if (on_touch_slider)
            {
                // Seeks to the slider's index, syncs replay_time to that snapshot and calls
                // StartReplay, which also sets Time.timeScale back to 1 if the replay was paused.
                current_list_idx = (int)replay_ui.slider.value; // 슬라이더 해당 지점으로 이동
                replay_time = actions[current_list_idx].time;
                StartReplay();
                flight_info.ResetFlightDisplay();
            }
        }

        /// <summary>
        /// Writes one snapshot back onto the aeroplane: pose, control-surface animation times,
        /// speeds, runway flag and gear. The stored score is passed through Global.DecodeScore
        /// before it is shown.
        /// </summary>
        void ApplyAction(RecordedEvent action)
        {
            aeroplane.transform.position = action.position;
            aeroplane.transform.localEulerAngles = action.rotation;

            surface_animator.SetAniNormalizedTime(
                action.leftAileron, action.rightAileron, action.elevator, action.flap);
            plane_controller.ForwardSpeed = action.forward_speed;
            plane_controller.VerticalSpeed = action.vertical_speed;
            plane_controller.isOnRunway = action.is_on_runway;
            aeroplane_animator.LandingGearAniNormalizedTime = action.gear;

            flight_info.textScore.text = Global.DecodeScore(action.score).ToString();
        }

        /// <summary>
        /// Replay controls are visible only while paused or replaying.
        /// </summary>
        void UpdateView()
        {
            if (IsRecording() || IsStopped())
            {
                replay_ui.gameObject.SetActive(false);
            }
            else
            {
                replay_ui.gameObject.SetActive(true);
            }

            if (IsReplaying())
            {
                replay_ui.image_play.sprite = sprite_play[1];
            }
            else
            {
                replay_ui.image_play.sprite = sprite_play[0];
            }
        }

        /// <summary>
        /// Reads actions[0], so it needs at least one snapshot; a slider range of 0 to Count - 1
        /// makes every slider value a valid index.
        /// </summary>
        public void OnTouchReplay()
        {
            g.gl.PlaySound_next_button();

            Stopwatch stopwatch = Stopwatch.StartNew();

            Time.timeScale = 1;
            current_list_idx = 0;
            replay_time = actions[current_list_idx].time;

            replay_ui.slider.minValue = 0;
            replay_ui.slider.maxValue = actions.Count - 1;

            // Estimates memory use as the marshalled size of one snapshot times the snapshot
            // count, and also logs it in megabytes.
            long temp = System.Runtime.InteropServices.Marshal.SizeOf((object)actions[0]) * actions.Count;
            Debug.Log("Size of actions = " + temp + "(" + (float)temp / 1024 / 1024 + "MB)");

            StartReplay();

            Debug.Log("StartReplay Time : " + stopwatch.Elapsed);
        }

        /// <summary>
        /// Toggles between replaying and paused; from paused or stopped it calls StartReplay.
        /// </summary>
        public void OnTouchPlay()
        {
            g.gl.PlaySound_button();

            if (IsReplaying())
                PauseReplay();
            else
                StartReplay();
        }

        /// <summary>
        /// Only plays a sound and refreshes the replay controls.
        /// </summary>
        public void OnCameraChange()
        {
            g.gl.PlaySound_button();

            UpdateView();
        }

        /*리플레이 가능 여부를 반환함*/
        public bool IsRecorded()
        {
            // True as soon as StartRecording has created the list, even if no snapshot has been
            // added yet.
            bool temp = true;

            if (actions == null)
            {
                temp = false;
            }

            return temp;
        }
    }
}
