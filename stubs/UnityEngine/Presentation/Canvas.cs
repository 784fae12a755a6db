// Stand-in for the Unity engine's Canvas, CanvasGroup and CanvasRenderer: they hold what the game
// sets; ForceUpdateCanvases rebuilds the meshes of the UI graphics that changed.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor { get; } = 1f;
        public bool pixelPerfect { get; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; } = true;
    }

    public class CanvasRenderer : Component
    {
        public int VertexCount { get; internal set; }
        private float alpha = 1f;

        public void SetAlpha(float value) { alpha = value; }
    }
}
