// Stand-in for the engine's Sprite, Material and Mesh assets: plain holders of what they are
// given; nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; }

        // A blank placeholder: the whole of a blank placeholder texture.
        Sprite()
        {
            texture = (Texture2D)System.Activator.CreateInstance(typeof(Texture2D), true);
            rect = new Rect(0f, 0f, texture.width, texture.height);
        }

        Sprite(Texture2D texture, Rect rect, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite(texture, rect, pixelsPerUnit);
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }

        Material() { }
    }

    public class Mesh : Object
    {
        public Rendering.IndexFormat indexFormat { get; set; } = Rendering.IndexFormat.UInt16;
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}
