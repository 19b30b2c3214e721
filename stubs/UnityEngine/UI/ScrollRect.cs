// Stand-in for the engine's ScrollRect: its content and scroll position; nothing scrolls on screen.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        RectTransform contentRect;
        Vector2 position = Vector2.one;

        // The view's content; the scene would hold it as a child, so one is made when there is none.
        public RectTransform content
        {
            get
            {
                if (contentRect == null)
                {
                    contentRect = (RectTransform)new GameObject("Content").transform;
                    contentRect.SetParent(transform, false);
                }
                return contentRect;
            }
        }

        public float verticalNormalizedPosition { get => position.y; set => position.y = Mathf.Clamp01(value); }
    }
}
