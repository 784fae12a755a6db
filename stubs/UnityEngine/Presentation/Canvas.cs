// Stand-in for the Unity engine's Canvas, CanvasGroup and CanvasRenderer: they hold what the game
// sets; ForceUpdateCanvases rebuilds the meshes of the UI graphics that changed.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        internal float scaleFactor { get; } = 1f;
        internal bool pixelPerfect { get; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; } = true;
    }

    public class CanvasRenderer : Component
    {
        private float alpha = 1f;

        internal void SetAlpha(float value) { alpha = value; }
    }
}
