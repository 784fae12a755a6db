// Stand-in for the Unity engine's Canvas, CanvasGroup and CanvasRenderer: they hold what the game
// sets; ForceUpdateCanvases rebuilds the meshes of the UI graphics that changed.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public float planeDistance { get; set; } = 100f;

        public static event System.Action willRenderCanvases;

        public static void ForceUpdateCanvases()
        {
            if (willRenderCanvases != null)
                willRenderCanvases();
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class CanvasRenderer : Component
    {
        public bool cullTransparentMesh { get; set; }
        public int VertexCount { get; internal set; }
        private float alpha = 1f;
        private Color color = Color.white;

        public float GetAlpha() { return alpha; }
        public void SetAlpha(float value) { alpha = value; }
        public Color GetColor() { return color; }
        public void SetColor(Color value) { color = value; }

        public void Clear()
        {
            VertexCount = 0;
        }
    }
}
