/*
 * Poses an aeroplane's control-surface animations from the AeroplaneController's inputs by
 * scrubbing frozen animation clips rather than playing them. Start must run first: it finds the
 * controller on the parent and sets up each surface's AnimationState. Update then moves each
 * state's normalizedTime a smoothed step toward a target built from the roll, pitch or flap input.
 * GetAniNormalizedTime and SetAniNormalizedTime let other code read or overwrite those same states
 * directly.
 */
using System;
using FlightSimulator.Aeroplane;
using UnityEngine;

namespace FlightSimulator.Aeroplane
{
    public class AeroplaneControlSurfaceAnimator : MonoBehaviour
    {
        /// <summary>
        /// Looked up on the parent transform in Start; if it is missing, Update fails when it reads
        /// the inputs.
        /// </summary>
        private AeroplaneController plane;           // Reference to the aeroplane controller, so we can get input values


        /// <summary>
        /// Multiplied by Time.deltaTime, this is the share of the remaining gap closed each frame:
        /// at 60 fps, 5 gives about 0.083.
        /// </summary>
        [SerializeField] private float smoothing = 5f;     // How smoothly the control surfaces react to changes in input


        /// <summary>
        /// SetAniNormalizedTime assumes the first four entries are left aileron, right aileron,
        /// elevator and flap, in that order.
        /// </summary>
        public ControlSurface[] controlSurfaces;


        [Serializable]
        public class ControlSurface
        {
            public Animation ani;
            public enum Type
            {
                LeftAileron = 0,
                RightAileron = 1,
                Elevator = 2,
                Flap = 3,
                Rudder = 4,
                EngineFan = 5
            }

            public Type type;
            /// <summary>
            /// Taken in Start from the clip named "Take 001"; normalizedTime 0 and 1 are the clip's
            /// two ends, with 0.5 as the middle pose.
            /// </summary>
            public AnimationState state;
        }



        private void Start()
        {
            // Get the aeroplane component
            plane = transform.parent.GetComponent<AeroplaneController>();


            //Control surfaces start from 'neutral' state where we can lerp to max amounts without issue
            for (int i = 0; i < controlSurfaces.Length; i++)
            {
                controlSurfaces[i].state = controlSurfaces[i].ani["Take 001"];
                            
                controlSurfaces[i].state.blendMode = AnimationBlendMode.Blend;

                // The fan plays on a loop at triple speed, while every other surface is frozen at
                // speed 0 and posed only through normalizedTime.
                if (controlSurfaces[i].type == ControlSurface.Type.EngineFan)
                {
                    controlSurfaces[i].state.wrapMode = WrapMode.Loop;
                    controlSurfaces[i].state.speed = 3;
                }
                else
                {
                    
                    // ClampForever holds the end pose when normalizedTime reaches 0 or 1, instead
                    // of the state stopping.
                    controlSurfaces[i].state.wrapMode = WrapMode.ClampForever;
                    controlSurfaces[i].state.speed = 0f;

                    if (controlSurfaces[i].type == ControlSurface.Type.Flap)
                    {
                        // Flaps start from the user control's current Flap value on the aeroplane
                        // object, not from mid-clip.
                        controlSurfaces[i].state.normalizedTime = plane.transform.GetComponent<AeroplaneUserControl2Axis>().Flap;
                    }
                    else
                    {
                        controlSurfaces[i].state.normalizedTime = 0.5f;    // All surfaces but flap should start at neutral
                    }
                }

                // The state is enabled at full weight so that its frozen pose is sampled and fully
                // applied.
                controlSurfaces[i].state.enabled = true;
                controlSurfaces[i].state.weight = 1;
            }
        }


        private void Update()
        {
            // decide angle for each control surface based on their type:
            for (int i = 0; i < controlSurfaces.Length; i++)
            {
                // Rudder and EngineFan have no case here, so this loop leaves them as Start set
                // them.
                switch (controlSurfaces[i].type)
                {
                    case ControlSurface.Type.LeftAileron:

                        // On the runway the aileron snaps straight to neutral, with no smoothing.
                        if (plane.isOnRunway) { controlSurfaces[i].state.normalizedTime = 0.5f; }
                        else
                        {
                            // ailerons follow the roll input, moving opposite to each other
                            controlSurfaces[i].state.normalizedTime = Mathf.Lerp(controlSurfaces[i].state.normalizedTime, (plane.RollInput +1) / 2f, Time.deltaTime * smoothing);
                        }

                        break;

                    // With roll 0.6 the left aileron targets (0.6+1)/2 = 0.8 and this one targets
                    // (1-0.6)/2 = 0.2.
                    case ControlSurface.Type.RightAileron:

                        if (plane.isOnRunway) { controlSurfaces[i].state.normalizedTime = 0.5f; }
                        else
                        {
                            // ailerons follow the roll input, moving opposite to each other
                            controlSurfaces[i].state.normalizedTime = Mathf.Lerp(controlSurfaces[i].state.normalizedTime, (1 - plane.RollInput) / 2f, Time.deltaTime * smoothing);
                        }
                        break;

                    case ControlSurface.Type.Elevator:
                        // The elevator ignores the runway flag; pitch -0.5 targets 0.25.
                        controlSurfaces[i].state.normalizedTime = Mathf.Lerp(controlSurfaces[i].state.normalizedTime, (plane.PitchInput + 1) / 2f, Time.deltaTime * smoothing);
                        break;

                    // The flap eases at a tenth of the normal rate, about 0.0083 of the gap per
                    // frame at 60 fps.
                    case ControlSurface.Type.Flap:
                        // 0 is no flap, 1 is 100% flap
                        controlSurfaces[i].state.normalizedTime = Mathf.Lerp(controlSurfaces[i].state.normalizedTime, plane.FlapInput, Time.deltaTime * smoothing * 0.1f);
                        break;

                }
            }
        }

        /// <summary>
        /// The index follows the controlSurfaces order; an out-of-range index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public float GetAniNormalizedTime(int index)
        {
            return controlSurfaces[index].state.normalizedTime;
        }

        /// <summary>
        /// Writes poses directly, without smoothing; for the types it drives, Update then eases
        /// onward from these values. The array needs at least four entries.
        /// </summary>
        public void SetAniNormalizedTime(float leftAileron, float rightAileron, float elevator, float flap)
        {
            controlSurfaces[0].state.normalizedTime = leftAileron;
            controlSurfaces[1].state.normalizedTime = rightAileron;
            controlSurfaces[2].state.normalizedTime = elevator;
            controlSurfaces[3].state.normalizedTime = flap;

            // Surfaces from index 5 on are matched by type, so extra ailerons, elevators or flaps
            // copy the same four values.
            for (int i = 5; i < controlSurfaces.Length; i++)
            {
                switch (controlSurfaces[i].type)
                {
                    case ControlSurface.Type.LeftAileron:
                        controlSurfaces[i].state.normalizedTime = leftAileron;
                        break;
                    case ControlSurface.Type.RightAileron:
                        controlSurfaces[i].state.normalizedTime = rightAileron;
                        break;
                    case ControlSurface.Type.Elevator:
                        controlSurfaces[i].state.normalizedTime = elevator;
                        break;
                    case ControlSurface.Type.Flap:
                        controlSurfaces[i].state.normalizedTime = flap;
                        break;
                }
            }
        }
    }
}
