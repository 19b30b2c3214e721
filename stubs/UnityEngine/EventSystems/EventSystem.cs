// Stand-in for the engine's UnityEngine.EventSystems: the event system (selection only; nothing is
// drawn, so the pointer is never over UI), event data and the handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1 }

        public InputButton button;
        public Vector2 position;
        public GameObject pointerEnter;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem active;
        GameObject selected;

        // The scene's event system; one is made when the scene has none.
        public static EventSystem current
        {
            get
            {
                // Unlike this stub, Unity's EventSystem.current is null when no event system is
                // enabled.
                if (active == null) active = FindFirstObjectByType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return active;
            }
        }


        public bool IsPointerOverGameObject() => false;

        public void SetSelectedGameObject(GameObject go)
        {
            if (go == selected) return;
            var data = new BaseEventData(this);
            // Here handlers on disabled components run too, and a handler may change the selection
            // again; Unity skips inactive behaviours and rejects a selection made during a
            // selection change.
            if (selected != null) foreach (IDeselectHandler h in selected.GetComponents<IDeselectHandler>()) h.OnDeselect(data);
            selected = go;
            if (go != null) foreach (ISelectHandler h in go.GetComponents<ISelectHandler>()) h.OnSelect(data);
        }
    }
}
