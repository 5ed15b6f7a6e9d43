using FlightSimulator;
using FlightSimulator.Aeroplane;
using UnityEngine;

namespace FlightSimulator.Aeroplane
{
	[RequireComponent(typeof (AeroplaneController))]
	public class AeroplaneAiControl : MonoBehaviour
	{
		private AeroplaneController plane_controller;  // The aeroplane controller that is used to move the aeroplane.
		private Transform tr;
        private const float throttleInput = 1f;        // The amount of throttle to be used


		private void Awake()
		{
			tr = transform;

			plane_controller = GetComponent<AeroplaneController>();
		}


		private void FixedUpdate()
		{
			// Inputs are the negated current pitch and roll, so the controller always steers back
			// toward level. Yaw is zero, throttle is full, and brakes and flaps keep their current
			// values.
			float pitch_input = -plane_controller.PitchAngle;
            float roll_input = -plane_controller.RollAngle;

            plane_controller.Move(roll_input, pitch_input, 0, 
                throttleInput, plane_controller.GearBrakes, plane_controller.FlapInput);
		}
	}
}
