/*
 * Produces the wind on the plane. Awake takes speed and direction from free-flight settings, the
 * selected mission, or random values without g.gl, derives a steady WindForce, and when noise
 * strength is positive starts an endless coroutine that repeatedly pushes a random force at a
 * random point on plane_controller, then clears it.
 */
using UnityEngine;
using System.Collections;
using FlightSimulator.Aeroplane;

public static class WindNoise
{

    public static Vector3 CreateNoise(float strength)
    {
        Vector3 noise = Vector3.zero;

        for (int i = 0; i < 3; ++i)
            noise[i] = NormalDistributionVariable() * strength;

        return noise;
    }

    public static float NormalDistributionVariable()
    {
        int variable = 0;

        for (int i = 0; i < 6; ++i)
        {
            // Each draw lies in -8192..8192; six summed stay within ±49152, so the result falls in
            // [-1, 1], clustered near 0.
            int rand = UnityEngine.Random.Range(0, 16385);
            rand -= 8192;
            variable += rand;
        }

        return (float)variable / 49152f;
    }
}

public class WeatherManager : MonoBehaviour {

    public AeroplaneController plane_controller;

	public Vector3 WindSpeed { get; private set; }
	public Vector3 WindForce { get; private set; }

    private float wind_noise_strength;
    private float wind_noise_delay;


	void Awake()
	{
        if (g.gl == null)
        {
           WindSpeed = new Vector3(Random.Range(-4f, 4f), 0, Random.Range(-4f, 4f));
        }
        else
        {
            float speed, direction;
            if (g.gl.FreeFlight)
            {
                Global.weather_setting weather = g.gl.WeatherSetting;
                speed = weather.wind_velocity;
                direction = weather.wind_direction;
                // Gust 0–20 maps to 0–50 for both strength and delay; gust 10 gives 25.
                wind_noise_strength = wind_noise_delay = Mathf.InverseLerp(0f, 20f, weather.gust) * 50f;
            }
            else
            {
                Global.mission_info mission_info = g.gl.MissionInfo[g.gl.SelectedMission];
                speed = mission_info.wind_speed;
                direction = mission_info.wind_direction;
                wind_noise_strength = mission_info.wind_noise_strength;
                wind_noise_delay = mission_info.wind_noise_delay;
            }

			// Degrees in the x–z plane: speed 10 at 90 degrees gives about (0, 0, 10).
			WindSpeed = new Vector3 (speed * Mathf.Cos (direction * Mathf.Deg2Rad), 0f, speed * Mathf.Sin (direction * Mathf.Deg2Rad));
        }


		float rh = 1, facing_area = 2f;
		// Pressure 0.00256·V² with V in mph, times area 2, converted by lbs2kg, along the wind.
		WindForce = WindSpeed.normalized * rh * 0.00256f * Mathf.Pow (WindSpeed.magnitude* GameConstants.Unit.Ms2MPH, 2f) * facing_area * GameConstants.Unit.lbs2kg;

		if (wind_noise_strength > float.Epsilon)
			StartCoroutine(StartTurbulence());
	}

    /// <summary>
    /// Waits |N·delay| frame lengths: delay 25 and a draw of 0.4 give 10 frames before the force
    /// resets.
    /// </summary>
    public IEnumerator CreateWindNoise(float strength, float delay)
    {
        // 바람세기 random
        Vector3 windNoise = WindNoise.CreateNoise(strength);

        // update 노이줄 주는 시간 간격 random
        int frame = (int)Mathf.Abs(WindNoise.NormalDistributionVariable() * delay);
        {
            // 회전력 주는 위치 random
            Vector3 noisePos = WindNoise.CreateNoise(4f);

            // 바람&회전력 주기
            plane_controller.ApplyExternalForce(windNoise, noisePos);

            // 다음 위치 갈 때 까지 시간 지연
            yield return new WaitForSeconds(Time.deltaTime * frame);
        }

        plane_controller.ApplyExternalForce(Vector3.zero, Vector3.zero);

    }

    public IEnumerator StartTurbulence()
    {
        while(true)
        {
            yield return StartCoroutine(CreateWindNoise(wind_noise_strength, wind_noise_delay));
        }
    }
}
