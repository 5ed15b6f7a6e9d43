// Stand-in for Unity coroutines (Unity is not on this machine): Coroutine, yield instructions, AsyncOperation, and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done = true;
        internal float prog = 1f;
        public bool isDone => done;
        public float progress => done ? 1f : prog;
        public bool allowSceneActivation { get; set; } = true;
        internal void Complete() { done = true; prog = 1f; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutines.Wait wait;
        internal object on;
        internal int frame;
        internal float until;
        internal bool done;
    }

    internal static class Coroutines
    {
        internal enum Wait { Frame, Fixed, EndOfFrame }
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        static readonly Dictionary<Type, PropertyInfo> isDoneProps = new Dictionary<Type, PropertyInfo>();

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (mb.go == null || !mb.go.activeInHierarchy || mb.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, method = method };
            co.stack.Push(routine);
            all.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (var c in all) if (c.owner == (object)mb && !c.done && which(c)) c.done = true;
        }

        internal static void Resume(Wait phase)
        {
            foreach (var co in all.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (co.wait != phase) continue;
                if (phase == Wait.Frame && (co.frame >= Time.frameCount || !Ready(co))) continue;
                Step(co);
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.on)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time + 1e-4f >= co.until;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                // Unity treats a yielded object of any other type like null and resumes the
                // coroutine on the next frame; here, if the type has a public bool isDone
                // property, the coroutine keeps waiting each frame until that property reads true.
                default:
                    var p = IsDone(co.on.GetType());
                    return p == null || (bool)p.GetValue(co.on);
            }
        }
        static PropertyInfo IsDone(Type t)
        {
            if (!isDoneProps.TryGetValue(t, out var p))
            {
                p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                isDoneProps[t] = p = p != null && p.PropertyType == typeof(bool) ? p : null;
            }
            return p;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner.destroyed) { co.done = true; return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { co.done = true; Host.Report(e); break; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                co.on = y; co.wait = Wait.Frame; co.frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds ws: co.until = Time.time + ws.seconds; return;
                    case WaitForEndOfFrame _: co.wait = Wait.EndOfFrame; co.on = null; return;
                    case Coroutine c: if (c.done) continue; return;
                    case CustomYieldInstruction cy: if (!cy.keepWaiting) continue; return;
                    case IEnumerator e: co.stack.Push(e); continue;
                    default: return;
                }
            }
            // a finished coroutine wakes those waiting on it at once
            foreach (var w in all.ToArray())
                if (!w.done && w.on == (object)co && w.owner != null && !w.owner.destroyed) { w.on = null; w.frame = -1; Step(w); }
        }
    }
}
