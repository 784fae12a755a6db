// Stand-in for the Unity engine's Screen, Cursor and Handheld: a 1920x1080 phone screen whose
// resolution the game may change, a cursor that holds its settings, and a vibration that nothing feels.
namespace UnityEngine
{
    public enum CursorLockMode { None }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get; } = 420f;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
        }
    }
}
