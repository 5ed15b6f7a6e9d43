using UnityEngine;

namespace FlightSimulator.Aeroplane
{
    /// <summary>
    /// The plane's sounds: the engine pitched and sounded by throttle, wind by speed, a tyre skid when a
    /// wheel meets the ground, and the flap and landing gear motors. Disabling it (pause, mission end)
    /// silences the loops. Volumes follow the game's sound volume.
    /// </summary>
    public class AeroplaneAudio : MonoBehaviour
    {
        [SerializeField] private AudioClip engineSound;
        [SerializeField] private AudioClip windSound;
        [SerializeField] private AudioClip tireSkidSound;
        [SerializeField] private AudioClip flapSound;
        [SerializeField] private AudioClip landingGearSound;
        [SerializeField] private float engineMinPitch = 0.5f;
        [SerializeField] private float engineMaxPitch = 1.2f;
        [SerializeField] private float windMaxSpeed = 150f;     // m/s where the wind is loudest

        /// <summary>
        /// Set while the wheels are on the ground from the start (take-off), so they make no skid.
        /// </summary>
        public bool TireSkidMute { get; set; }

        private AeroplaneController plane;
        private AudioSource engine_source, wind_source, effect_source, flap_source;
        private float engine_pitch_scale = 1f, engine_volume_scale = 1f;
        private bool[] wheel_grounded = new bool[3];


        private void Awake()
        {
            plane = GetComponent<AeroplaneController>();
            engine_source = AddSource(engineSound, true);
            wind_source = AddSource(windSound, true);
            effect_source = AddSource(null, false);
            flap_source = AddSource(flapSound, false);
        }

        private AudioSource AddSource(AudioClip clip, bool loop)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = loop;
            return source;
        }

        private void OnEnable()
        {
            engine_source.Play();
            wind_source.Play();
        }

        private void OnDisable()
        {
            engine_source.Stop();
            wind_source.Stop();
        }

        private void Update()
        {
            float volume = SoundVolume();
            engine_source.pitch = Mathf.Lerp(engineMinPitch, engineMaxPitch, plane.Throttle) * engine_pitch_scale;
            engine_source.volume = Mathf.Lerp(0.3f, 1f, plane.Throttle) * engine_volume_scale * volume;
            wind_source.volume = Mathf.InverseLerp(0f, windMaxSpeed, plane.ForwardSpeed) * volume;

            for (int i = 0; i < wheel_grounded.Length; i++)
            {
                bool grounded = plane.Wheels[i] != null && plane.Wheels[i].enabled && plane.Wheels[i].isGrounded;
                if (grounded && !wheel_grounded[i] && !TireSkidMute)
                {
                    effect_source.PlayOneShot(tireSkidSound, volume);
                }
                wheel_grounded[i] = grounded;
            }
        }

        /// <summary>
        /// Scales the engine sound, e.g. (1.2, 0.7) for a failing engine.
        /// </summary>
        public void ChangeEngineAudioPitchAndVolume(float pitch, float volume)
        {
            engine_pitch_scale = pitch;
            engine_volume_scale = volume;
        }

        /// <summary>
        /// Called on every flap slider step while dragging; a running flap sound is not restarted.
        /// </summary>
        public void PlayFlapSound()
        {
            if (!flap_source.isPlaying)
            {
                flap_source.volume = SoundVolume();
                flap_source.Play();
            }
        }

        public void PlayLandingGearSound()
        {
            effect_source.PlayOneShot(landingGearSound, SoundVolume());
        }

        private float SoundVolume()
        {
            return g.gl != null ? g.gl.SoundVolume : 1f;
        }
    }
}
