// Stand-in for UnityEngine.GameObject (Unity is not on this machine): components, activation, tags, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeSelfFlag = true;
        internal bool asset;        // prefab template: not in a scene, no lifecycle
        internal bool autoChildren; // made by prefab/scene/filling: Find answers a missing child with a blank one
        internal bool placeholder;  // blank stand-in object: GetComponent answers a missing component with a blank one
        internal int sceneHandle;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset || Life.assetSetup > 0;
            sceneHandle = SceneManagement.SceneManager.CreationHandle();
            // Every GameObject here starts with a RectTransform, even one outside any UI; in Unity
            // a new GameObject gets a plain Transform.
            tr = new RectTransform();
            tr.go = this;
            comps.Add(tr);
            all.Add(this);
        }

        internal static IEnumerable<GameObject> Live() { foreach (var go in all.ToArray()) if (!go.destroyed && !go.IsAsset) yield return go; }
        internal bool IsAsset => tr.root.go.asset;

        public Transform transform => tr;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag, and null or empty becomes Untagged; Unity throws for a
        /// tag that is not defined in the project's tag list.
        /// </summary>
        public string tag { get => tagName; set => tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string tag) => tagName == tag;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (tr.parent is null ? !asset : tr.parent.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            Life.HierarchyChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => AddComponentInternal(type, true);
        internal Component AddComponentInternal(Type type, bool life)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            // Only the first type named by each RequireComponent is added; Unity also adds the
            // second and third types the attribute can name.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) is null) AddComponentInternal(rc.m_Type0, life);
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (life) Life.ComponentAdded(c);
            return c;
        }
        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb) Life.behaviours.Add(mb);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // Unity returns null when no component matches; here a placeholder object instead adds
            // a component of the concrete type Filler.Concrete gives, with lifecycle messages
            // unless the object belongs to an asset, and returns null only if that type is not a
            // Component.
            return placeholder && !destroyed ? Blank(type) : null;
        }
        internal Component Blank(Type type)
        {
            var t = Filler.Concrete(type);
            return t != null && typeof(Component).IsAssignableFrom(t) ? AddComponentInternal(t, !IsAsset) : null;
        }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var go in Walk(includeInactive))
                foreach (var c in go.comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return placeholder && !destroyed ? Blank(type) : null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
            => Walk(includeInactive).SelectMany(go => go.comps).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !IsAsset) yield break;
            if (!includeInactive && !activeSelfFlag) yield break;
            yield return this;
            foreach (var ch in tr.children.ToArray())
                foreach (var g in ch.go.Walk(includeInactive)) yield return g;
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var path = name.TrimStart('/').Split('/');
            foreach (var go in Live())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                var t = go.tr; bool ok = true;
                for (int i = path.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == path[i]; }
                if (ok && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }
        /// <summary>
        /// An unknown tag just gives null here; Unity throws for a tag that is not defined in the
        /// project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Live().FirstOrDefault(g => g.activeInHierarchy && g.tagName == tag);

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        internal static MethodInfo[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsAbstract && !list.Any(x => x.GetBaseDefinition() == mi.GetBaseDefinition())) list.Add(mi);
            return cache[(type, name)] = list.ToArray();
        }
        internal static bool Send(GameObject go, string name, object value)
        {
            if (go.destroyed || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.comps.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                var ms = Find(c.GetType(), name);
                var m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (value == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                        ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms.FirstOrDefault();
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                if (args != null && args[0] != null && !ps[0].ParameterType.IsInstanceOfType(args[0])) args[0] = Convert.ChangeType(args[0], ps[0].ParameterType);
                try
                {
                    var r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                    if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                }
                catch (Exception e) { Host.Report(e); }
            }
            return any;
        }
    }
}
