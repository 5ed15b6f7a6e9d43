using UnityEngine;

using FlightSimulator.Aeroplane;

/// <summary>
/// 벨리 랜딩, 등 모든 유사 이펙트는 이 스크립트를 사용할 수 있고, 값만 바꾸면 됨
/// 이펙트 진행 속도에 따라 lifetime과 start speed를 다룰 수 있도록 설계
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class BellyLandingParticle : MonoBehaviour 
{
	/// <summary>
	/// Belly-landing dust scaled to wing span; lifetime and speed grow with forward speed and are
	/// cut to zero off the runway.
	/// </summary>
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

		if (g.gl != null)
		{
			//wing span 비례해서 크기 변환
			float scale = g.gl.PlaneInfo[g.gl.SelectedPlaneModel].wing_span / 28.5f;
			// Scale factor is wing_span / 28.5, so a 57 m span doubles size and speed; lifetime is
			// capped at 5 seconds.
			_main_module.startSize = _main_module.startSize.constant * scale;
			_main_module.startSpeed = _main_module.startSpeed.constant * scale;
			_main_module.startLifetime = Mathf.Min(_main_module.startLifetime.constant * scale, 5f);
		}

		original_start_lifetime = _main_module.startLifetime.constant;
		// The minus 1 offsets the 1f floor added in ChangeParticleProperty, so full speed gives
		// exactly the scaled start speed.
		original_start_speed = _main_module.startSpeed.constant - 1f;

		transform.localPosition = new Vector3(0f, -0.64f, 9f);

		if (plane_controller == null)
		{
			enabled = false;
		}
	}
	void Update () 
	{

		// After the mission ends, forward speed is refreshed here so the dust keeps following the
		// plane.
		if (g.flight_mgr.MissionEnd)
		{
			plane_controller.CalculateForwardSpeed();
		}
		
		//land시 범위 체크, land상태 체크
		ChangeParticleProperty(plane_controller.ForwardSpeed, plane_controller.isOnRunway);
	}

	public void PlayReplay()
	{
		_particle.gameObject.SetActive(false);
	}
	public void PauseReplay()
	{
		_particle.Pause();
	}
	public void ChangeParticleProperty(float forwardSpeed, bool isOnRunway)
	{
		if (isOnRunway)
		{

			// Ground speed 0..50 maps to t 0..1; at 25, lifetime is 1 + 0.5 * original.
			float t = Mathf.InverseLerp(0f, 50f, forwardSpeed);

			float startLifetime = 1f + t * original_start_lifetime;
			float startSpeed = 1f + t * original_start_speed;
			_main_module.startLifetime = startLifetime;
			_main_module.startSpeed = startSpeed;
		}
		else
		{
			// Zero lifetime stops new dust showing while airborne without stopping the system.
			_main_module.startLifetime = 0f;
		}
	}

}
