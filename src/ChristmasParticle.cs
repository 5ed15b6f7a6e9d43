using UnityEngine;

/// <summary>
/// Advances the particles by real time so they keep moving when Time.timeScale is 0.
/// </summary>
public class ChristmasParticle : MonoBehaviour {

	double lastTime;

	ParticleSystem particle;
	void Awake()
	{
		particle = GetComponent<ParticleSystem>();
	}
	// Use this for initialization
	void Start () {
		lastTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update () 
	{
		float curTime = Time.realtimeSinceStartup;
		// The gap since the last frame measured in unscaled seconds.
		float deltaTime = curTime - (float)lastTime;

		particle.Simulate(deltaTime, true, false);
		lastTime = Time.realtimeSinceStartup;
	}
}
