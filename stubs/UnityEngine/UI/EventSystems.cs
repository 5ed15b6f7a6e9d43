// Stand-in for UnityEngine.EventSystems (Unity is not on this machine): selection, pressed pointers and handler dispatch, no raycasting.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId;
        public Vector2 position, delta, pressPosition;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        readonly HashSet<int> pressed = new HashSet<int>();

        // Unity sets this from the scene's EventSystem; a scene without one gets one on first use.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = Object.FindObjectOfType(typeof(EventSystem)) as EventSystem;
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        // A pointer counts as over the UI while it presses a UI element (pointer down delivered, not yet up).
        public bool IsPointerOverGameObject(int pointerId) { return pressed.Contains(pointerId); }
        internal void SetPressed(int pointerId, bool down) { if (down) pressed.Add(pointerId); else pressed.Remove(pointerId); }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);

        // Calls the handler on every enabled component of target that implements it; true if any did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool handled = false;
            foreach (var c in target.transform.GetComponentsInChildren<Component>())
            {
                if (c.gameObject != target || !(c is T h) || (c is Behaviour b && !b.enabled)) continue;
                functor(h, eventData);
                handled = true;
            }
            return handled;
        }

        // Calls the handler on root or, where it has none, on its nearest parent that has one; the object that handled it, or null.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            for (var t = root?.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, functor)) return t.gameObject;
            return null;
        }
    }
}
