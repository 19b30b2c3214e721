// Stand-in for the engine's renderer, collider, animator and particle components: they keep what
// they are given and draw, collide or animate nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material ownMaterial;

        public bool enabled { get; set; } = true;
        /// <summary>The renderer's own material, a blank one until one is set.</summary>
        public Material material => ownMaterial ??= (Material)Activator.CreateInstance(typeof(Material), true);
    }

    public class SpriteRenderer : Renderer
    {
        // The prefab that held this renderer gave it a sprite; a blank one stands in.
        public Sprite sprite { get; set; } = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public void SetPositions(Vector3[] positions) { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public Color color { get; set; } = Color.white;
        public float characterSize { get; set; } = 1f;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }
}
