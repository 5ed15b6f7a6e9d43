// Stand-in for DG.Tweening core (DOTween is not on this machine): tweens, sequences and the DOTween runner over stand-in time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative, started, active = true;
        internal TweenCallback onComplete;

        internal float Full => loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1);
        // Ended at time e; the tolerance absorbs float drift from summing frame times.
        internal bool Done(float e) => loops >= 0 && e >= Full - 1e-4f;
        public float Duration(bool includeLoops = true) => !includeLoops ? duration : loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1);

        internal virtual void Startup() { }
        internal abstract void Apply(float f);

        internal float Eased(float f)
        {
            switch (ease)
            {
                case Ease.InQuad: return f * f;
                case Ease.OutQuad: return f * (2f - f);
                case Ease.InOutQuad: return f < 0.5f ? 2f * f * f : -1f + (4f - 2f * f) * f;
                default: return f;
            }
        }

        // Puts the tween at time e; f is the eased-from position within the current loop.
        internal void Goto(float e)
        {
            if (!started) { started = true; Startup(); }
            int n = Math.Max(loops, 1), loop; float f;
            if (Done(e)) { loop = n - 1; f = 1f; }
            else if (duration <= 0f) { loop = 0; f = 1f; }
            else { float p = e / duration; loop = (int)p; f = p - loop; }
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) f = 1f - f;
            Apply(f);
        }

        internal void Kill() { active = false; DOTween.tweens.Remove(this); }

        internal void Complete()
        {
            if (loops >= 0) Goto(Full);
            Kill();
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;
        internal override void Startup() => startup?.Invoke();
        internal override void Apply(float f) => apply(Eased(f));
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween t)> items = new List<(float, Tween)>();
        float last;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(last, t);
        public Sequence Insert(float atPosition, Tween t)
        {
            t.Kill(); t.active = true;
            items.Add((atPosition, t));
            last = atPosition;
            duration = Math.Max(duration, atPosition + t.Full);
            return this;
        }

        /// <summary>
        /// Children are only moved to a time here, so a nested tween's OnComplete never runs, while
        /// DOTween calls nested tweens' callbacks as the sequence passes them.
        /// </summary>
        internal override void Apply(float f)
        {
            float time = Eased(f) * duration;
            foreach (var (at, t) in items)
            {
                float lt = time - at;
                if (lt < 0f && !t.started) continue;
                t.Goto(Math.Min(Math.Max(lt, 0f), t.Full));
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static GameObject runner;

        /// <summary>
        /// All three settings are ignored and this only creates the runner object, while DOTween
        /// applies recycling, safe mode and the log level.
        /// </summary>
        public static void Init(bool recycleAllByDefault = false, bool useSafeMode = true, LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly) => Add<Tween>(null);

        internal static T Add<T>(T t) where T : Tween
        {
            if (runner == null)
            {
                tweens.Clear();
                runner = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(runner);
                runner.AddComponent<DOTweenRunner>();
            }
            if (t != null) tweens.Add(t);
            return t;
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Make(null, () => getter(), v => setter(v), endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b);

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && ReferenceEquals(t.target, targetOrId))
                {
                    n++;
                    if (complete) t.Complete(); else t.Kill();
                }
            return n;
        }

        // A tween from the current value (read when it starts) to end; exact at both ends.
        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var t = new Tweener { target = target, duration = duration };
            T a = default, b = end;
            t.startup = () => { a = get(); if (t.isRelative && add != null) b = add(a, end); };
            t.apply = f => set(f >= 1f ? b : f <= 0f ? a : lerp(a, b, f));
            return Add(t);
        }

        internal static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.Kill(); continue; }
                t.elapsed += Time.deltaTime;
                t.Goto(t.elapsed);
                if (!t.active) continue;
                if (t.Done(t.elapsed)) { t.Kill(); t.onComplete?.Invoke(); }
            }
        }
    }

    // Hidden object that advances every tween once a frame.
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        void Update() => DOTween.Update();
    }
}
