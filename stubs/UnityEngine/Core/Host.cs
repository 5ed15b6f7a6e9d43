// Stand-in for the Unity player loop (not Unity API): Host drives frames; Life runs MonoBehaviour messages in Unity's order; Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 0.02f;
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        public static Dictionary<string, Action<GameObject>> Prefabs = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase);
        public static List<string> Log = new List<string>();
        public static List<Exception> Exceptions = new List<Exception>();
        public static bool Echo;
        public static bool QuitRequested;
        public static string DataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("FLIGHTGAME_DATA") ?? "data");
        public static IReadOnlyList<GameObject> Objects => GameObject.Live().ToList();

        public static void Reset(string persistentDataPath)
        {
            PlayerPrefs.Flush();
            foreach (var go in GameObject.all) { go.destroyed = true; foreach (var c in go.comps) c.destroyed = true; }
            GameObject.all.Clear();
            Life.Clear();
            Coroutines.all.Clear();
            Resources.cache.Clear();
            SceneManagement.SceneManager.Clear();
            Time.Clear();
            Input.Clear();
            Screen.SetResolution(1280, 720, true);
            Log.Clear(); Exceptions.Clear(); QuitRequested = false;
            DataPath = Path.GetFullPath(persistentDataPath ?? Environment.GetEnvironmentVariable("FLIGHTGAME_DATA") ?? "data");
            PlayerPrefs.Load();
        }

        public static void Frame() => Life.Frame();

        public static GameObject Create(string name, params Type[] components)
        {
            var go = new GameObject(name, false) { autoChildren = true };
            foreach (var t in components) go.AddComponentInternal(t, false);
            if (Life.building) Life.built.Add(go);
            else { Filler.FillObject(go, 0); Life.Activate(go); }
            return go;
        }

        public static void Touch(float x, float y, TouchPhase phase = TouchPhase.Began, int fingerId = 0, float dx = 0, float dy = 0)
            => Input.pendingTouches.Add(new Touch { fingerId = fingerId, position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy), phase = phase });
        public static void Tilt(float x, float y) => Input.acceleration = new Vector3(x, y, -(float)Math.Sqrt(Math.Max(0, 1 - x * x - y * y)));
        public static void Key(KeyCode key) => Input.pendingKeys.Add(key);

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }
    }

    internal static class Life
    {
        internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy }
        static readonly Dictionary<Type, MethodInfo[]> methods = new Dictionary<Type, MethodInfo[]>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        internal class Invocation { public MonoBehaviour mb; public string method; public float due; }
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static bool building;
        internal static int assetSetup;
        internal static readonly List<GameObject> built = new List<GameObject>();

        internal static void Clear() { behaviours.Clear(); startQueue.Clear(); pendingDestroys.Clear(); invokes.Clear(); building = false; built.Clear(); }

        static MethodInfo Method(MonoBehaviour mb, Msg msg)
        {
            var type = mb.GetType();
            if (!methods.TryGetValue(type, out var ms))
            {
                ms = new MethodInfo[8];
                foreach (Msg m in Enum.GetValues(typeof(Msg)))
                    for (var t = type; t != null && t != typeof(MonoBehaviour) && ms[(int)m] == null; t = t.BaseType)
                        ms[(int)m] = t.GetMethod(m.ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[type] = ms;
            }
            return ms[(int)msg];
        }
        internal static bool Has(MonoBehaviour mb, Msg msg) => Method(mb, msg) != null;
        internal static void Call(MonoBehaviour mb, Msg msg)
        {
            var m = Method(mb, msg);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (msg == Msg.Start && r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (Exception e) { Host.Report(e); }
        }

        // Awake/OnEnable for every behaviour now active in the hierarchy under root that has not had them.
        internal static void Activate(GameObject root)
        {
            if (building || root.destroyed || !root.activeInHierarchy) return;
            foreach (var c in root.comps.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (!root.activeInHierarchy) return;
                if (!mb.awoken) { mb.awoken = true; Call(mb, Msg.Awake); }
                if (mb.enabledFlag && !mb.onEnabled && !mb.destroyed && root.activeInHierarchy) { mb.onEnabled = true; Call(mb, Msg.OnEnable); }
                if (mb.enabledFlag && !mb.started && !mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); }
            }
            foreach (var ch in root.tr.children.ToArray()) Activate(ch.go);
        }
        // OnDisable for behaviours under root that are no longer active; their coroutines stop.
        internal static void Deactivate(GameObject root)
        {
            foreach (var c in root.comps.ToArray())
                if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; Coroutines.Stop(mb, x => true); Call(mb, Msg.OnDisable); }
            foreach (var ch in root.tr.children.ToArray()) Deactivate(ch.go);
        }
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }
        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour && c.go.activeInHierarchy) Activate1(c.go, (MonoBehaviour)c);
        }
        static void Activate1(GameObject go, MonoBehaviour mb)
        {
            if (building) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, Msg.Awake); }
            if (mb.enabledFlag && !mb.onEnabled && !mb.destroyed && go.activeInHierarchy) { mb.onEnabled = true; Call(mb, Msg.OnEnable); }
            if (mb.enabledFlag && !mb.started && !mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); }
        }
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.go == null || mb.destroyed || !mb.go.activeInHierarchy || building) return;
            if (mb.enabledFlag) Activate1(mb.go, mb);
            else if (mb.onEnabled) { mb.onEnabled = false; Call(mb, Msg.OnDisable); }
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (var mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started) continue;
                    if (!mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Call(mb, Msg.Start);
                }
            }
        }
        static void RunAll(Msg msg)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.enabledFlag && mb.go.activeInHierarchy && Has(mb, msg)) Call(mb, msg);
        }

        internal static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            RunStarts();
            while (Time.NeedFixed)
            {
                Time.BeginFixed();
                RunAll(Msg.FixedUpdate);
                try { Physics.Simulate(Time.fixedDeltaTime); } catch (Exception e) { Host.Report(e); }
                Coroutines.Resume(Coroutines.Wait.Fixed);
                Time.EndFixed();
            }
            RunStarts();
            RunAll(Msg.Update);
            RunInvokes();
            Coroutines.Resume(Coroutines.Wait.Frame);
            RunAll(Msg.LateUpdate);
            Coroutines.Resume(Coroutines.Wait.EndOfFrame);
            RunDestroys();
            SceneManagement.SceneManager.ProcessLoads();
            RunDestroys();
            Coroutines.all.RemoveAll(c => c.done);
            behaviours.RemoveAll(b => b.destroyed);
            GameObject.all.RemoveAll(g => g.destroyed);
            PlayerPrefs.Flush();
            Input.EndFrame();
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.mb.destroyed) { invokes.Remove(inv); continue; }
                if (inv.due > Time.time + 1e-4f) continue;
                invokes.Remove(inv);
                var m = Messages.Find(inv.mb.GetType(), inv.method).FirstOrDefault(x => x.GetParameters().Length == 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + inv.mb.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
                try { m.Invoke(inv.mb, BindingFlags.DoNotWrapExceptions, null, null, null); } catch (Exception e) { Host.Report(e); }
            }
        }

        static void RunDestroys()
        {
            var due = pendingDestroys.Where(p => p.due <= Time.time + 1e-4f).ToList();
            pendingDestroys.RemoveAll(p => p.due <= Time.time + 1e-4f);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.tr.parentTr?.children.Remove(go.tr);
                go.tr.parentTr = null;
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Kill(mb);
                c.destroyed = true;
                c.go?.comps.Remove(c);
            }
            else obj.destroyed = true;
        }
        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour mb) Kill(mb);
            foreach (var ch in go.tr.children.ToArray()) DestroyTree(ch.go);
            go.destroyed = true;
            foreach (var c in go.comps) c.destroyed = true;
        }
        static void Kill(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (mb.onEnabled) { mb.onEnabled = false; Call(mb, Msg.OnDisable); }
            Coroutines.Stop(mb, x => true);
            invokes.RemoveAll(i => i.mb == (object)mb);
            if (mb.awoken) Call(mb, Msg.OnDestroy);
            mb.destroyed = true;
        }
    }

    public static class Time
    {
        static double t, ut, ft;
        static bool inFixed;
        static float dt, udt, sdt = Host.FrameTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = Host.FrameTime;
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float smoothDeltaTime => sdt;
        public static float time => inFixed ? (float)ft : (float)t;
        public static float unscaledTime => (float)ut;
        /// <summary>
        /// realtimeSinceStartup is the same simulated clock as unscaledTime and moves only when a
        /// frame begins; Unity reads real elapsed time, which also advances within a frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)ut;
        public static int frameCount { get; private set; }

        internal static void Clear() { t = ut = ft = 0; dt = udt = 0; sdt = Host.FrameTime; timeScale = 1; fixedDeltaTime = Host.FrameTime; frameCount = 0; inFixed = false; }
        internal static void BeginFrame()
        {
            frameCount++;
            // Each frame adds exactly FrameTime of unscaled time, however long it really took, so
            // at timeScale 0.5 deltaTime is 0.01; Unity measures the real time between frames.
            udt = Host.FrameTime; dt = udt * timeScale;
            ut += udt; t += dt;
            sdt = sdt * 0.8f + dt * 0.2f;
        }
        /// <summary>
        /// Game time is never clamped, so a frame runs as many fixed steps as it takes to catch up:
        /// at timeScale 20 a frame adds 0.4 s and runs twenty FixedUpdate steps, while Unity caps a
        /// frame's deltaTime at Time.maximumDeltaTime.
        /// </summary>
        internal static bool NeedFixed => fixedDeltaTime > 0 && ft + fixedDeltaTime <= t + 1e-6;
        internal static void BeginFixed() { ft += fixedDeltaTime; inFixed = true; }
        internal static void EndFixed() => inFixed = false;
    }
}
