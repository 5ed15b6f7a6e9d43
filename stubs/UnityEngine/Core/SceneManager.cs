// Stand-in for UnityEngine.SceneManagement (Unity is not on this machine): scenes built from Host.Scenes, loaded at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int handle;
        internal string sceneName;
        public string name => sceneName;
        public GameObject[] GetRootGameObjects() { var h = handle; return GameObject.Live().Where(g => g.tr.parentTr is null && g.sceneHandle == h).ToArray(); }
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal const int ddolHandle = -1;
        internal static readonly List<Scene> loaded = new List<Scene>();
        static Scene active, building;
        static int nextHandle = 1;
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> queue = new List<(string, LoadSceneMode, AsyncOperation)>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() => Clear();
        internal static void Clear()
        {
            loaded.Clear(); queue.Clear(); sceneLoaded = null;
            // Unity loads the first scene of the build at startup. Here play begins in an unnamed,
            // empty scene that holds everything created before the first queued load.
            active = new Scene { handle = nextHandle++, sceneName = "" };
            loaded.Add(active);
            building = default;
        }
        internal static int CreationHandle() => building.handle != 0 ? building.handle : active.handle;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode, null);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation { done = false, prog = 0f };
            Queue(sceneName, mode, op);
            return op;
        }

        static void Queue(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (name == null || !Host.Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                op?.Complete();
                return;
            }
            queue.Add((name, mode, op));
        }

        internal static void ProcessLoads()
        {
            var batch = queue.ToList();
            queue.Clear();
            foreach (var (name, mode, op) in batch)
            {
                if (op != null && !op.allowSceneActivation) { op.prog = 0.9f; queue.Add((name, mode, op)); continue; }
                Load(name, mode);
                op?.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in GameObject.Live().Where(g => g.tr.parentTr is null && g.sceneHandle != ddolHandle).ToList()) Life.DestroyNow(go);
                loaded.Clear();
            }
            var scene = new Scene { handle = nextHandle++, sceneName = Host.Scenes.Keys.First(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase)) };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single) active = scene;
            building = scene;
            Life.building = true;
            try { Host.Scenes[name](); }
            catch (Exception e) { Host.Report(e); }
            finally { Life.building = false; building = default; }
            var made = Life.built.ToList();
            Life.built.Clear();
            foreach (var go in made) if (!go.destroyed) Filler.FillObject(go, 0);
            foreach (var go in scene.GetRootGameObjects()) Life.Activate(go);
            foreach (var go in made) if (!go.destroyed && go.tr.root.go.sceneHandle != scene.handle) Life.Activate(go.tr.root.go);
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
