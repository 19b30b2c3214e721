// Stand-in for small engine odds and ends: the clipboard, editor gizmos (nothing drawn) and
// the text anchor enum.
namespace UnityEngine
{
    public class GUIUtility
    {
        /// <summary>The system clipboard; copying writes it here.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public enum TextAnchor { UpperLeft, MiddleLeft, LowerLeft }
}
