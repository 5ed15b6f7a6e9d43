// Stand-in for UnityEngine.Animation, AnimationState and Animator (Unity is not on this machine): clip time runs on Time.time; nothing is posed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public class AnimationState
    {
        float baseTime, stamp, spd = 1f;
        bool on;
        internal AnimationState(string name, float length) { this.name = name; this.length = length; }
        public string name { get; }
        public float length { get; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float weight { get; set; }

        // Time evaluated lazily: base time plus elapsed Time.time times speed, wrapped as the clip's wrap mode says.
        public float time
        {
            get
            {
                float t = on ? baseTime + (Time.time - stamp) * spd : baseTime;
                switch (wrapMode)
                {
                    case WrapMode.Loop: return length > 0f ? Mathf.Repeat(t, length) : 0f;
                    case WrapMode.PingPong: return length > 0f ? Mathf.PingPong(t, length) : 0f;
                    case WrapMode.ClampForever: return Mathf.Clamp(t, 0f, length);
                    default:
                        if (on && (t > length || t < 0f)) { on = false; baseTime = 0f; return 0f; } // a played-out clip stops and rewinds
                        return t;
                }
            }
            set { baseTime = value; stamp = Time.time; }
        }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        public float speed { get => spd; set { time = time; spd = value; } }
        public bool enabled { get { _ = time; return on; } set { time = time; on = value; } }
    }

    public class Animation : Behaviour
    {
        // A List, so Instantiate gives the copy its own states.
        List<AnimationState> states = new List<AnimationState>();
        // The model art is missing, so any clip asked for exists, one second long.
        public AnimationState this[string name]
        {
            get { var s = states.Find(x => x.name == name); if (s == null) states.Add(s = new AnimationState(name, 1f)); return s; }
        }
        public bool isPlaying => states.Exists(s => s.enabled);
        public bool Play() => Play(states.Count > 0 ? states[0].name : "Default");
        public bool Play(string name)
        {
            var target = this[name];
            foreach (var s in states) if (s != target) s.enabled = false;
            target.enabled = true;
            return true;
        }
        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0f; } }
    }

    public class Animator : Behaviour
    {
        List<string> set = new List<string>();
        public void SetTrigger(string name) => SetBool(name, true);
        public void SetBool(string name, bool value) { set.Remove(name); if (value) set.Add(name); }
    }
}
