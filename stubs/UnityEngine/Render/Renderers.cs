// Stand-in for UnityEngine.Renderer and TrailRenderer (Unity is not on this machine): plain state; nothing draws.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        int instancedFor; // instance id, so a clone of this renderer makes its own copy
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => shared; set { shared = value; instancedFor = 0; } }
        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get { if (instancedFor != id) { shared = shared != null ? new Material(shared) : new Material(); instancedFor = id; } return shared; }
            set => sharedMaterial = value;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public void Clear() { }
    }
}
