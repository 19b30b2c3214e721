// Stand-in for the engine's Camera: an orthographic camera looking down +z on the Screen, doing
// the real screen/viewport/world maths from its position and orthographicSize (the visible world
// height is 2 * orthographicSize).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static Camera found;

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);

        float? aspectOverride;
        public float aspect { get => aspectOverride ?? (float)pixelWidth / pixelHeight; set => aspectOverride = value; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        /// <summary>The first active camera in the loaded scenes; one named "Main Camera" is made if there is none.</summary>
        public static Camera main
        {
            get
            {
                if (found != null && found.isActiveAndEnabled) return found;
                found = Object.FindFirstObjectByType<Camera>();
                if (found == null)
                {
                    var go = new GameObject("Main Camera");
                    go.transform.position = new Vector3(0f, 0f, -10f);
                    found = go.AddComponent<Camera>();
                }
                return found;
            }
        }

        float HalfHeight => orthographicSize;
        float HalfWidth => orthographicSize * aspect;

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * HalfWidth, p.y + (v.y - 0.5f) * 2f * HalfHeight, p.z + v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / (2f * HalfWidth) + 0.5f, (w.y - p.y) / (2f * HalfHeight) + 0.5f, w.z - p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);

        /// <summary>screen.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen) => ViewportToWorldPoint(ScreenToViewportPoint(screen));
        public Vector3 WorldToScreenPoint(Vector3 world) => ViewportToScreenPoint(WorldToViewportPoint(world));
    }
}
