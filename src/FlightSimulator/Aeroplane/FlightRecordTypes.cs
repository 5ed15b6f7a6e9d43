/*
 * One sampled frame of a recorded flight (time, pose, score, control positions, speeds and runway
 * contact), and a four-value status: stopped, paused, recording or replaying.
 */
using UnityEngine;

namespace FlightSimulator.Aeroplane {
	internal struct RecordedEvent {
		public float time;
		public Vector3 position;
		public Vector3 rotation;
		public int score;
		public float leftAileron;
		public float rightAileron;
		public float elevator;
		public float flap;
		public float gear;
		public float forward_speed;
		public float vertical_speed;
		public bool is_on_runway;
	}

	public enum Status {
		stopped,
		paused,
		recording,
		replaying
	}
}
