using UnityEngine;

namespace FlightSimulator.Aeroplane
{
    /// <summary>
    /// Flies the aeroplane by device tilt, measured against the pose captured at calibration, and
    /// sets the starting throttle from the game mode.
    /// </summary>
    [RequireComponent(typeof(AeroplaneController))]
    public class AeroplaneUserControl2Axis : MonoBehaviour
    {
        public float maxRollAngle = 30f;
        public float maxPitchAngle = 30f;

        private AeroplaneController aeroplane; // The aeroplane controller that is used to move the aeroplane.
        public float Throttle;
        public float Brake;
        public float Flap;

        private Quaternion calibrationQuaternion;
        private Vector3 acceleration;


        private void Awake()
        {
            // get a reference to the AeroplaneController that will be controlled
            aeroplane = GetComponent<AeroplaneController>();

            // The device pose at load becomes neutral, so whatever angle it is held at means level
            // flight.
            CalibrateAcceleration();

            Throttle = 0.5f;
            if (g.gl.FreeFlight)
            {
                if (FlightManager.IsTakeOff())
                {
                    // Free-flight takeoff starts at zero throttle; other free flight starts at
                    // half.
                    Throttle = 0;
                }
            }
            else if (g.gl.CurrentSceneIdx == SceneIndex.MissionStage) 
            {
                Throttle = g.gl.MissionInfo[g.gl.SelectedMission].throttle;
            }
        }


        private void FixedUpdate()
        {
            // The calibration rotation maps the gravity vector at calibration onto (0, 0, -1), so
            // holding the device as it was calibrated gives zero roll and pitch.
            acceleration = calibrationQuaternion * Input.acceleration;

            float input_roll = acceleration.x;
            float input_pitch = acceleration.y;

            // pass the input to the aeroplane
    		aeroplane.Move (input_roll, input_pitch, 0, Throttle, Brake, Flap);
        }


        /// <summary>
        /// Turns tilt into a target attitude, then steers by how far the aeroplane's current angle
        /// is from it. Example: roll 0.5 × 30° ≈ 0.26 rad; at level flight the clamped input is
        /// 0.26.
        /// </summary>
        private void AdjustInputForMobileControls(ref float roll, ref float pitch, ref float throttle)
        {
            // because mobile tilt is used for roll and pitch, we help out by
            // assuming that a centered level device means the aeroplane should fly level.
            // The input is then adjusted to give a roll and pitch
            // relative to the aeroplane, because the aeroplane is not always level.
            var roll_angle = roll * maxRollAngle * Mathf.Deg2Rad;
            var pitch_angle = pitch * maxPitchAngle * Mathf.Deg2Rad;

            roll = Mathf.Clamp (roll_angle - aeroplane.RollAngle, -1, 1);
            pitch = Mathf.Clamp (pitch_angle - aeroplane.PitchAngle, -1, 1);
        }


        public void CalibrateAcceleration()
        {
            var accel = Input.acceleration;
            // (0, 0, -1) is the reading for a device lying flat with its screen up; the inverse of
            // this rotation undoes the user's held angle.
            var fromTo = Quaternion.FromToRotation(new Vector3(0, 0, -1), accel);
            calibrationQuaternion = Quaternion.Inverse(fromTo);
        }
    }
}
