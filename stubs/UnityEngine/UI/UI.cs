// Stand-in for UnityEngine.UI (Unity is not on this machine): components as plain state with real events; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public static class RectTransformUtility
    {
        // Offset of the screen point from the rect's pivot on screen (overlay canvas: world units are pixels).
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = cam == null ? rect.position : cam.WorldToScreenPoint(rect.position);
            localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
            // Always true here, and the offset ignores the rect's rotation and scale; Unity
            // returns false when the point's ray misses the rect's plane and maps the point into
            // rect-local space.
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform ?? GetComponent<RectTransform>(); } }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.textureRect.width, sprite.textureRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;

        // No glyph metrics here: half the font size per character, 1.15 font sizes per line.
        public float preferredWidth
        {
            get { int w = 0; foreach (var l in m_Text.Split('\n')) w = Math.Max(w, l.Length); return w * fontSize * 0.5f; }
        }
        public float preferredHeight { get { return m_Text.Split('\n').Length * fontSize * 1.15f * lineSpacing; } }
    }

    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        Image m_Image;
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
        public Image image { get { return m_Image ?? GetComponent<Image>(); } set { m_Image = value; } }
        public virtual bool IsInteractable() { return interactable; }

        // A press selects the object, as Unity's Selectable does.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Any pointer counts here, whereas Unity's Selectable reacts only to the left button.
            EventSystem.current.SetPressed(eventData.pointerId, true);
            if (IsActive() && IsInteractable()) EventSystem.current.SetSelectedGameObject(gameObject);
        }
        public virtual void OnPointerUp(PointerEventData eventData) { EventSystem.current.SetPressed(eventData.pointerId, false); }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float m_Min = 0f, m_Max = 1f, m_Value;
        bool m_Whole;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get { return m_Min; } set { m_Min = value; Set(m_Value); } }
        public float maxValue { get { return m_Max; } set { m_Max = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_Whole; } set { m_Whole = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }

        void Set(float v)
        {
            v = Mathf.Clamp(v, m_Min, m_Max);
            if (m_Whole) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    // Dragging moves the content by the pointer delta on the enabled axes and reports the move.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            Vector3 p = content.localPosition;
            content.localPosition = new Vector3(horizontal ? p.x + eventData.delta.x : p.x, vertical ? p.y + eventData.delta.y : p.y, p.z);
            // Reports the content's local position, whereas Unity's ScrollRect passes its
            // normalized position (0 to 1 per axis).
            onValueChanged.Invoke(new Vector2(content.localPosition.x, content.localPosition.y));
        }
    }
}
