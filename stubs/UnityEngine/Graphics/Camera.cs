// Stand-in for the engine's Camera: an orthographic camera looking down +z on the Screen, doing
// the real screen/world maths from its position and orthographicSize (the visible world
// height is 2 * orthographicSize).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static Camera found;

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        public float aspect => (float)pixelWidth / pixelHeight;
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

        /// <summary>screen.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (screen.x / pixelWidth - 0.5f) * 2f * orthographicSize * aspect,
                p.y + (screen.y / pixelHeight - 0.5f) * 2f * orthographicSize, p.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            return new Vector3(((world.x - p.x) / (2f * orthographicSize * aspect) + 0.5f) * pixelWidth,
                ((world.y - p.y) / (2f * orthographicSize) + 0.5f) * pixelHeight, world.z - p.z);
        }
    }
}
