// Stand-in for UnityEngine.Transform/RectTransform (Unity is not on this machine): hierarchy with real local/world maths; rect state.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lpos = Vector3.zero, lscale = Vector3.one;
        Quaternion lrot = Quaternion.identity;

        public Vector3 localPosition { get => lpos; set => lpos = value; }
        public Quaternion localRotation { get => lrot; set => lrot = value; }
        public Vector3 localScale { get => lscale; set => lscale = value; }
        public Vector3 localEulerAngles { get => lrot.eulerAngles; set => lrot = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentTr is null ? lpos : parentTr.TransformPoint(lpos);
            set => lpos = parentTr is null ? value : parentTr.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTr is null ? lrot : parentTr.rotation * lrot;
            set => lrot = parentTr is null ? value : Quaternion.Inverse(parentTr.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTr is null ? lscale : Vector3.Scale(parentTr.lossyScale, lscale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lpos + lrot * Vector3.Scale(lscale, p);
            return parentTr is null ? v : parentTr.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = parentTr is null ? p : parentTr.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lrot) * (v - lpos), lscale);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) lrot = lrot * q; else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == (object)parentTr) return;
            for (var t = p; t != null; t = t.parentTr) if (t == (object)this) return;
            var wp = position; var wr = rotation; var ws = lossyScale;
            bool was = go.activeInHierarchy;
            int scene = root.go.sceneHandle;
            parentTr?.children.Remove(this);
            parentTr = p;
            p?.children.Add(this);
            if (p is null) go.sceneHandle = scene;
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                if (p != null) { var ps = p.lossyScale; lscale = Div(ws, ps); } else lscale = ws;
            }
            Life.HierarchyChanged(go, was);
        }
        public Transform root { get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// When the owning object's autoChildren flag is set, an index at or past the end makes
        /// this stub add blank children until that index exists, for indexes below 64. Each new
        /// child is named Child followed by the child count at that moment (Child0, Child1, ...).
        /// Unity does not add children and throws for an index out of range.
        /// </summary>
        public Transform GetChild(int index)
        {
            while (go.autoChildren && index >= children.Count && index < 64) Filler.BlankChild(go, "Child" + children.Count);
            return children[index];
        }
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = t.children.Find(c => c.name == part);
                // With autoChildren set, a path part that matches no child makes this stub create
                // a blank child of that name and carry on, so the lookup succeeds. Unity's Find
                // returns null when no child matches.
                if (next is null && t.go.autoChildren) next = Filler.BlankChild(t.go, part).transform;
                if (next is null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);
        public int GetSiblingIndex() => parentTr is null ? 0 : parentTr.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parentTr is null) return;
            var l = parentTr.children; l.Remove(this);
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal virtual void CopyFrom(Transform o) { lpos = o.lpos; lrot = o.lrot; lscale = o.lscale; }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// This stub reads and writes the x and y of localPosition directly and ignores anchors and
        /// pivot. In Unity, anchoredPosition is the pivot's offset from the anchor reference point,
        /// so it matches localPosition only when that reference point coincides with the parent's
        /// pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { var p = localPosition; return new Vector2(p.x, p.y); }
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Rect rect
        {
            get
            {
                var ps = parentTr is RectTransform pr ? pr.rect.size : new Vector2(Screen.width, Screen.height);
                float w = sizeDelta.x + ps.x * (anchorMax.x - anchorMin.x), h = sizeDelta.y + ps.y * (anchorMax.y - anchorMin.y);
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
        internal override void CopyFrom(Transform o)
        {
            base.CopyFrom(o);
            if (o is RectTransform r) { anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta; }
        }
    }
}
