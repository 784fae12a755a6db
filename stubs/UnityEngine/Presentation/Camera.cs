// Stand-in for the Unity engine's Camera: a perspective camera that converts world points to screen
// points from its transform and field of view (nothing is rendered).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public static Camera main
        {
            get
            {
                return Engine.FindObjects(typeof(Camera)).Cast<Camera>()
                    .FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera"));
            }
        }

        private int pixelWidth { get { return Screen.width; } }
        private int pixelHeight { get { return Screen.height; } }

        private float HalfHeightAt(float distance)
        {
            return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
        }

        internal Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeightAt(local.z);
            if (Mathf.Abs(half) < 1e-6f)
                half = 1e-6f;
            float x = pixelWidth * 0.5f + local.x / half * pixelHeight * 0.5f;
            float y = pixelHeight * 0.5f + local.y / half * pixelHeight * 0.5f;
            return new Vector3(x, y, local.z);
        }
    }
}
