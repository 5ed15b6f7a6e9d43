// Stand-in for UnityEngine.Camera (Unity is not on this machine): plain state plus real perspective/orthographic point maths; nothing renders.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        // The first enabled camera tagged "MainCamera" among active objects.
        public static Camera main
        {
            get { foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c; return null; }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                var r = rect; return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }
        public float aspect { get { var r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

        /// <summary>
        /// Render does nothing in this stub, whereas Unity's Camera.Render draws the camera's view
        /// into its target.
        /// </summary>
        public void Render() { }

        // Half-height of the view at camera-space depth z.
        float HalfHeight(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float hy = HalfHeight(l.z), hx = hy * aspect;
            return new Vector3(0.5f + 0.5f * l.x / hx, 0.5f + 0.5f * l.y / hy, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hy = HalfHeight(v.z), hx = hy * aspect;
            return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * hx, (v.y * 2f - 1f) * hy, v.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Ray ViewportPointToRay(Vector3 v)
        {
            var o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.forward : o - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }
}
