/*
 * Scales an engine fire particle effect with the root aircraft's forward speed. Start caches the
 * main module and the AeroplaneController, Update passes the speed into ChangeParticleProperty
 * every frame, and PlayReplay rebuilds the effect at the recorded replay time.
 */
using UnityEngine;

using FlightSimulator.Aeroplane;

/// <summary>
/// 벨리 랜딩, 등 모든 유사 이펙트는 이 스크립트를 사용할 수 있고, 값만 바꾸면 됨
/// 이펙트 진행 속도에 따라 lifetime과 start speed를 다룰 수 있도록 설계
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class EngineFireParticle : MonoBehaviour 
{
	AeroplaneController plane_controller;
	
	ParticleSystem _particle;
	ParticleSystem.MainModule _main_module;
	float original_start_lifetime;
	float original_start_speed;

	void Start () 
	{
		_particle = GetComponent<ParticleSystem>();
		_main_module = _particle.main;
		plane_controller = transform.root.GetComponent<AeroplaneController>();

		// Storing one less than the authored value lets 1 + t * stored reach the authored value at
		// full speed. An authored lifetime of 3 is stored as 2, so a speed of 25 (t = 0.5) gives a
		// lifetime of 2.
		original_start_lifetime = _main_module.startLifetime.constant - 1f;
		original_start_speed = _main_module.startSpeed.constant - 1f;

		if (plane_controller == null)
		{
			enabled = false;
		}
	}
	void Update () 
	{
		ChangeParticleProperty(plane_controller.ForwardSpeed, plane_controller.isOnRunway);
	}

	public void PlayReplay()
	{
		_particle.Clear();
		ChangeParticleProperty(plane_controller.ForwardSpeed, plane_controller.isOnRunway);
		_particle.Simulate(RecordGameplay.SP.GetReplayTime());
		_particle.Play();
	}
	public void PauseReplay()
	{
		_particle.Pause();
	}
	public void ChangeParticleProperty(float forwardSpeed, bool isOnRunway)
	{
		float t = Mathf.InverseLerp(0f, 50f, forwardSpeed);

		float startLifetime = 1f + t * original_start_lifetime;
		float startSpeed = 1f + t * original_start_speed;
		_main_module.startLifetime = startLifetime;
		_main_module.startSpeed = startSpeed;
	}

}
