// Stand-in for UnityEngine.Renderer and TrailRenderer (Unity is not on this machine): plain state; nothing draws.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        Renderer instancedBy;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => shared; set { shared = value; instancedBy = null; } }
        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get { if (instancedBy != this) { shared = shared != null ? new Material(shared) : new Material(); instancedBy = this; } return shared; }
            set => sharedMaterial = value;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public void Clear() { }
    }
}
