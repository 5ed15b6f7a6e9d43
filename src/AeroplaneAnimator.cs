/*
 * Drives the aeroplane's visual side: landing-gear animations and colliders, breakaway copies of
 * the gear meshes, and altitude-dependent trails. Start links the gear's WheelColliders into the
 * AeroplaneController and plays each gear clip in the direction the flight needs.
 * ChangeLandingGear and the CompleteChangeLandingGear coroutine then switch the gear objects on or
 * off once the motion allows. BreakLandingGear swaps gear meshes for hidden physics copies that
 * CreateBreakLandingGear builds in Awake. SetReplayMode destroys and rebuilds those copies.
 */
using FlightSimulator;
using FlightSimulator.Aeroplane;
using System.Collections;
using UnityEngine;

public class AeroplaneAnimator : MonoBehaviour
{
	public Transform[] LandingGearTr;
	public Animation[] LandingGearAni;

	public Transform FrontLandingGearMesh;
	public Transform LeftBackLandingGearMesh;
	public Transform RightBackLandingGearMesh;

	AeroplaneController aeroplane;
	AnimationState[] landing_gear_ani_state;
	TrailRenderer[] trails;

	Transform[][] landing_gear_mesh;
	Transform[][] broken_landing_gear;

	/// <summary>
	/// Reads the first clip while it plays. Otherwise it reports 0 when the gear objects are active
	/// (down) and 1 when they are hidden (up), matching the ends where lowering and raising stop.
	/// The setter writes every clip's state.
	/// </summary>
	public float LandingGearAniNormalizedTime
	{
		get
		{
			if (LandingGearAni[0].isPlaying)
				return landing_gear_ani_state[0].normalizedTime;
			else
				return LandingGearTr[0].gameObject.activeSelf ? 0.0f : 1.0f;
		}
		set
		{	
			for (int i = 0; i < landing_gear_ani_state.Length; i++)
			{
				landing_gear_ani_state[i].normalizedTime = value;
			}
		}
	}

	void Awake()
	{
		landing_gear_ani_state = new AnimationState[LandingGearAni.Length];

		landing_gear_mesh		= new Transform[3][];
		// GetComponentsInChildren also returns the root transform, so each of the three arrays
		// holds the gear root followed by its descendants.
		landing_gear_mesh[0]	= FrontLandingGearMesh.GetComponentsInChildren<Transform>();
		landing_gear_mesh[1]	= LeftBackLandingGearMesh.GetComponentsInChildren<Transform>();
		landing_gear_mesh[2]	= RightBackLandingGearMesh.GetComponentsInChildren<Transform>();

		for (int i = 0; i < LandingGearTr.Length; i++)
		{
			// Each gear transform gets a box collider centred one unit below it and 2.64 units
			// tall.
			BoxCollider collider = LandingGearTr[i].gameObject.AddComponent<BoxCollider>();
			collider.center		= new Vector3(0.0f, -1f, 0.0f);
			collider.size		= new Vector3(1f, 2.64f, 1f);
		}

		CreateBreakLandingGear();
	}

	void Start()
	{
		aeroplane = transform.parent.GetComponent<AeroplaneController>();
		trails = transform.parent.GetComponentsInChildren<TrailRenderer>();

		for (int i = 0; i < LandingGearTr.Length; i++)
		{
			WheelCollider wheel		= LandingGearTr[i].GetComponentInChildren<WheelCollider>();

			if (wheel != null)
			{
				wheel.enabled		= true;
				wheel.tag			= "Wheel";
			}

			// Wheels is indexed like LandingGearTr, so a gear without a WheelCollider leaves a
			// null slot.
			aeroplane.Wheels[i]		= wheel;
		}

		bool takeOff = FlightManager.IsTakeOff();

		// Lowering plays the clip backwards (speed -1) from 1 towards 0, and raising plays it
		// forwards from 0. On take-off the clip already starts at 0, so the gear stays down.
		float speed = takeOff ? -1f : 1f;

		for (int i = 0; i < LandingGearAni.Length; i++)
		{
			landing_gear_ani_state[i]				= LandingGearAni[i]["Take 001"];
			landing_gear_ani_state[i].normalizedTime= takeOff ? 0.0f : 1.0f;
			landing_gear_ani_state[i].wrapMode		= WrapMode.Once;
			landing_gear_ani_state[i].speed			= speed;
			LandingGearAni[i].Play();
		}

		StartCoroutine(CompleteChangeLandingGear(takeOff, true));
	}

	void Update()
	{
		// Hysteresis: trails switch on above 168 and off below 137, so between those heights they
		// keep their state. A time of -1 serves as the off marker, and only the first trail is
		// checked.
		if (aeroplane.AbsoluteAltitude > 168.0f && trails[0].time == -1.0f)
		{
			for (int i = 0; i < trails.Length; i++)
				trails[i].time = 1.0f;
		}
		else if (aeroplane.AbsoluteAltitude < 137.0f && trails[0].time == 1.0f)
		{
			for (int i = 0; i < trails.Length; i++)
				trails[i].time = -1.0f;
		}
	}

	public void ChangeLandingGear(bool down)
	{
		float speed = down ? -1f : 1f;
		for (int i = 0; i < LandingGearAni.Length; i++)
		{
			landing_gear_ani_state[i].speed = speed;
			landing_gear_ani_state[i].normalizedTime = speed > 0f ? 0.0f : 1.0f;
			LandingGearAni[i].Play();
		}

		// Stopping pending coroutines keeps an earlier completion from firing after a reversed
		// request.
		StopAllCoroutines();
		StartCoroutine(CompleteChangeLandingGear(down));	
	}

	IEnumerator CompleteChangeLandingGear(bool down, bool instant = false)
	{
		if (down)
		{
			// Waits for the clip's length before showing the gear. The instant form shows it in
			// the same frame.
			if(!instant) yield return new WaitForSeconds(landing_gear_ani_state[0].length);

			// Velocities are captured and restored around SetActive so that activating the gear
			// and its colliders leaves the aeroplane's motion unchanged.
			Vector3 linearVelocity		= aeroplane.Rigid_Body.velocity;
			Vector3 angularVelocity		= aeroplane.Rigid_Body.angularVelocity;

			for (int i = 0; i < LandingGearTr.Length; i++)
				LandingGearTr[i].gameObject.SetActive(down);

			aeroplane.Rigid_Body.velocity				= linearVelocity;
			aeroplane.Rigid_Body.angularVelocity		= angularVelocity;
		}
		else
		{
			// When raising, the gear objects are hidden one frame later, while the clip keeps
			// playing.
			yield return null;

			for (int i = 0; i < LandingGearTr.Length; i++)
				LandingGearTr[i].gameObject.SetActive(down);
		}
	}

	public void SetReplayMode()
	{
		bool takeOff = false;

		if (g.gl != null && !g.gl.FreeFlight)
			takeOff = g.gl.MissionInfo[g.gl.SelectedMission].takeoff;

		//Landing Gear
		for (int i = 0; i < LandingGearAni.Length; i++)
		{
			// With the clip stopped but its state enabled at full weight and ClampForever, the
			// pose follows whatever normalizedTime is set rather than advancing on its own.
			LandingGearAni[i].Stop();
			landing_gear_ani_state[i].blendMode	= AnimationBlendMode.Blend;
			landing_gear_ani_state[i].wrapMode	= WrapMode.ClampForever;
			landing_gear_ani_state[i].enabled	= true;
			landing_gear_ani_state[i].weight		= 1.0f;
		}

		// Landing Gear Mesh
		for (int i = 0; i < broken_landing_gear.Length; i++)
		{
			for (int j = 0; j < broken_landing_gear[i].Length; j++)
			{
				if (broken_landing_gear[i][j] != null)
				{
					// Thrown-off copies from earlier breaks are destroyed. CreateBreakLandingGear
					// then builds fresh hidden ones from the re-shown meshes.
					Destroy(broken_landing_gear[i][j].gameObject);
				}
			}
		}

		for (int a = 0; a < 3; a++)
		{
			if (a < landing_gear_mesh.Length && landing_gear_mesh[a] != null)
			{
				for (int b = 0; b < landing_gear_mesh[a].Length; b++)
				{
					if (landing_gear_mesh[a][b] != null)
					{
						landing_gear_mesh[a][b].gameObject.SetActive(true);
					}
				}
			}
		}
		CreateBreakLandingGear();

		// Trails
		SetTrailsActive(true);

		StartCoroutine(CompleteChangeLandingGear(takeOff, true));
	}

	public void BreakLandingGear(int landingGearType)
	{
		// -1 breaks all three gears in turn.
		if (landingGearType == -1)
		{
			for (int i = 0; i < landing_gear_mesh.Length; i++)
				BreakLandingGear(i);
		}
		else
		{
			if (g.plane_controller.Wheels[landingGearType] != null)
				g.plane_controller.Wheels[landingGearType].enabled = false;

			if (landingGearType < landing_gear_mesh.Length && landing_gear_mesh[landingGearType] != null)
			{
				for (int i = 0; i < landing_gear_mesh[landingGearType].Length; i++)
				{
					if (landing_gear_mesh[landingGearType][i] != null)
					{
						broken_landing_gear[landingGearType][i].gameObject.SetActive(true);
						broken_landing_gear[landingGearType][i].position		= landing_gear_mesh[landingGearType][i].position;
						broken_landing_gear[landingGearType][i].rotation		= landing_gear_mesh[landingGearType][i].rotation;

						// The impulse is applied at a point shifted up to 5 units sideways, which
						// adds spin. For example, ForwardSpeed 50 gives an impulse of 5 along the
						// plane's forward axis.
						Vector3 shiftedPos										= broken_landing_gear[landingGearType][i].position + g.plane_controller.TR.right * Random.Range(-5f, 5f);
						broken_landing_gear[landingGearType][i].GetComponent<Rigidbody>().AddForceAtPosition(g.plane_controller.ForwardSpeed * g.plane_controller.TR.forward * 0.1f, shiftedPos, ForceMode.Impulse);

						landing_gear_mesh[landingGearType][i].gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds an unparented, hidden copy of every gear transform, each with a Rigidbody and
	/// BoxCollider, at the same indices as landing_gear_mesh.
	/// </summary>
	void CreateBreakLandingGear()
	{
		broken_landing_gear			= new Transform[3][];
		broken_landing_gear[0]		= new Transform[landing_gear_mesh[0].Length];
		broken_landing_gear[1]		= new Transform[landing_gear_mesh[1].Length];
		broken_landing_gear[2]		= new Transform[landing_gear_mesh[2].Length];

		for (int i = 0; i < 3; i++)
		{
			if (i < landing_gear_mesh.Length && landing_gear_mesh[i] != null)
			{
				for (int j = 0; j < landing_gear_mesh[i].Length; j++)
				{
					if (landing_gear_mesh[i][j] != null)
					{
						broken_landing_gear[i][j]		= Instantiate(landing_gear_mesh[i][j]);
						broken_landing_gear[i][j].gameObject.AddComponent<Rigidbody>();
						broken_landing_gear[i][j].gameObject.AddComponent<BoxCollider>();
						broken_landing_gear[i][j].gameObject.SetActive(false);
					}
				}
			}
		}
	}

	public void SetTrailsActive(bool active)
	{
		// Enabling is deferred one second through Invoke, while disabling happens at once. The -1
		// time matches Update's off marker.
		if (active) Invoke("ResetTrails", 1.0f);
		else
		{
			for (int i = 0; i < trails.Length; i++)
			{
				trails[i].time = -1.0f;
				trails[i].enabled = false;

			}
		}
	}

	void ResetTrails()
	{
		for (int i = 0; i < trails.Length; i++)
		{
			trails[i].time = 1.0f;
			trails[i].enabled = true;

		}
	}
}
