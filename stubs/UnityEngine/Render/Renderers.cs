// Stand-in for UnityEngine.Renderer and TrailRenderer (Unity is not on this machine): plain state; nothing draws.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }
}
