// Stand-in for UnityEngine.Component/Behaviour/MonoBehaviour (Unity is not on this machine): component access, enabled, coroutines, Invoke.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        internal override string GetName() => go != null ? go.name : base.GetName();
        internal override void SetName(string n) { if (go != null) go.name = n; else base.SetName(n); }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; if (this is MonoBehaviour mb) Life.EnabledChanged(mb); }
        }
        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started, startQueued;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var ms = Messages.Find(GetType(), methodName);
            if (ms.Length == 0) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var m = ms[0];
            var args = m.GetParameters().Length == 0 ? null : new[] { value };
            var r = m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null) as IEnumerator;
            return r == null ? null : Coroutines.Start(this, r, methodName);
        }
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.method == methodName);
        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

        public void Invoke(string methodName, float time) => Life.invokes.Add(new Life.Invocation { mb = this, method = methodName, due = Time.time + time });
    }
}
