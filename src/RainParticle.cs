/*
 * Keeps a rain emitter on the player's aircraft, following its position and yaw each frame and
 * tilting with forward speed. SetStrength sets the emission rate, and the replay methods rebuild
 * the effect at the recorded time.
 */
using FlightSimulator.Aeroplane;

using UnityEngine;



public class RainParticle : MonoBehaviour 
{
	Transform tr;
	Transform tr_target;
	Transform tr_particle;
	
	ParticleSystem _particle;
	AeroplaneController plane_controller;

	float original_rot_x;

	void Awake () 
	{
		tr = transform;
		_particle = tr.GetComponentInChildren<ParticleSystem>();
		tr_particle = _particle.transform;

		original_rot_x = tr_particle.localEulerAngles.x;

		if (g.flight_mgr == null)
		{
			enabled = false;
			return;
		}
		
		tr_target = g.flight_mgr.plane_tr;
		plane_controller = tr_target.GetComponent<AeroplaneController>();
	}

	void Update () 
	{
		tr.position = tr_target.position;

		tr.rotation = Quaternion.Euler(0f, tr_target.eulerAngles.y, 0f);

		//-------------------------------
		
		float t = Mathf.InverseLerp(0f, 70f, plane_controller.ForwardSpeed);

		// At speed 0 the emitter tilts to 275 degrees, and it reaches its authored angle at 70 or
		// more. A speed of 35 lands halfway.
		float rot_x = Mathf.Lerp(275f, original_rot_x, t);
		tr_particle.localRotation = Quaternion.Euler(rot_x, 0f, 0f);
	}

	public void PlayReplay()
	{
		_particle.Clear();
		_particle.Simulate(RecordGameplay.SP.GetReplayTime());
		_particle.Play();
	}
	public void PauseReplay()
	{
		_particle.Pause();
	}


	public void SetStrength(float strength)
	{
		strength = Mathf.Clamp01(strength);
		var emission = _particle.emission;
		// Strength is clamped to 0–1 and mapped to 100–1000 particles per second, so 0.5 gives
		// 550.
		emission.rateOverTime = Mathf.Lerp(100, 1000, strength);
	}



	public void PauseParticle()
	{
		_particle.Simulate(1f);
	}
	public void PlayParticle()
	{
		_particle.Play();
	}
}
