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
        internal AnimationState Copy() => (AnimationState)MemberwiseClone();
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
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        Animation owner;
        // Instantiate copies fields shallowly; a copy gets its own states on first use.
        Dictionary<string, AnimationState> States
        {
            get
            {
                if (owner != this) { var old = states; states = new Dictionary<string, AnimationState>(); foreach (var kv in old) states[kv.Key] = kv.Value.Copy(); owner = this; }
                return states;
            }
        }
        // The model art is missing, so any clip asked for exists, one second long.
        public AnimationState this[string name]
        {
            get { if (!States.TryGetValue(name, out var s)) States[name] = s = new AnimationState(name, 1f); return s; }
        }
        public bool isPlaying { get { foreach (var s in States.Values) if (s.enabled) return true; return false; } }
        public bool Play() { foreach (var s in States.Values) return Play(s.name); return Play("Default"); }
        public bool Play(string name)
        {
            var target = this[name];
            foreach (var s in States.Values) if (s != target) s.enabled = false;
            target.enabled = true;
            return true;
        }
        public void Stop() { foreach (var s in States.Values) { s.enabled = false; s.time = 0f; } }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> flags = new Dictionary<string, bool>();
        Animator owner;
        Dictionary<string, bool> Flags { get { if (owner != this) { flags = new Dictionary<string, bool>(flags); owner = this; } return flags; } }
        public float speed { get; set; } = 1f;
        public void SetTrigger(string name) => Flags[name] = true;
        public void ResetTrigger(string name) => Flags[name] = false;
        public void SetBool(string name, bool value) => Flags[name] = value;
        public bool GetBool(string name) => Flags.TryGetValue(name, out var v) && v;
    }
}
