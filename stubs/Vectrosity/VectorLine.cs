// Stand-in for Vectrosity.VectorLine (Vectrosity is not on this machine): lines as plain data on a canvas object; nothing renders.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete, Points }
    public enum Joins { Fill, Weld, None }

    public class VectorLine
    {
        static Canvas s_canvas;
        static Camera s_camera3D;
        List<Color32> colors = new List<Color32>();

        public string name;
        public List<Vector2> points2;
        public List<Vector3> points3;
        public Texture texture;
        public Material material;
        public float lineWidth, textureScale;
        public LineType lineType;
        public Joins joins;
        public Color color = Color.white;
        public bool smoothColor;
        public RectTransform rectTransform { get; private set; }

        // The canvas every line object lives under, made on first use.
        public static Canvas canvas
        {
            get
            {
                if (s_canvas == null) s_canvas = new GameObject("VectorCanvas", typeof(RectTransform)).AddComponent<Canvas>();
                return s_canvas;
            }
        }

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
            : this(name, texture, width, lineType, joins) { points2 = points; }

        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
            : this(name, texture, width, lineType, joins) { points3 = points; }

        VectorLine(string name, Texture texture, float width, LineType lineType, Joins joins)
        {
            this.name = name; this.texture = texture; lineWidth = width; this.lineType = lineType; this.joins = joins;
            rectTransform = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rectTransform.SetParent(canvas.transform, false);
        }

        public int layer { get => rectTransform.gameObject.layer; set => rectTransform.gameObject.layer = value; }

        public static void SetCamera3D(Camera camera = null) { s_camera3D = camera != null ? camera : Camera.main; }

        /// <summary>
        /// Both draw calls are empty here, so nothing appears on screen, unlike Vectrosity, whose
        /// Draw and Draw3D build and show the line's mesh from its points.
        /// </summary>
        public void Draw() { }
        public void Draw3D() { }

        int Segments => lineType == LineType.Continuous ? Count - 1 : Count / 2;
        int Count => points3 != null ? points3.Count : points2.Count;
        Vector3 P(int i) => points3 != null ? points3[i] : (Vector3)points2[i];

        public void SetColor(Color c)
        {
            color = c;
            colors.Clear();
            for (int i = 0; i < Segments; i++) colors.Add(c);
        }

        public void SetColors(List<Color32> lineColors) { colors = new List<Color32>(lineColors); }

        // Cubic Bezier from anchor1 (leaving towards control1) to anchor2 (arriving from control2), segments+1 points.
        public void MakeCurve(Vector3 anchor1, Vector3 control1, Vector3 anchor2, Vector3 control2, int segments)
        {
            var pts = new List<Vector3>();
            for (int i = 0; i <= segments; i++)
            {
                float t = (float)i / segments, u = 1f - t;
                pts.Add(anchor1 * (u * u * u) + control1 * (3f * u * u * t) + control2 * (3f * u * t * t) + anchor2 * (t * t * t));
            }
            if (points3 != null) { points3.Clear(); points3.AddRange(pts); }
            else { points2.Clear(); foreach (var p in pts) points2.Add(p); }
        }

        public float GetLength()
        {
            float len = 0f;
            for (int i = 1; i < Count; i++) len += Vector3.Distance(P(i - 1), P(i));
            return len;
        }

        // The point that lies the given distance along the line.
        public Vector3 GetPoint3D(float distance)
        {
            for (int i = 1; i < Count; i++)
            {
                float d = Vector3.Distance(P(i - 1), P(i));
                if (distance <= d) return d > 0f ? Vector3.Lerp(P(i - 1), P(i), distance / d) : P(i);
                distance -= d;
            }
            return Count > 0 ? P(Count - 1) : Vector3.zero;
        }

        public static void Destroy(ref VectorLine line)
        {
            if (line == null) return;
            if (line.rectTransform != null) Object.Destroy(line.rectTransform.gameObject);
            line = null;
        }
    }
}
