// Stand-in for the engine's Selectable, Navigation and Button: interactability, selection through
// the EventSystem, and the click event.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public Selectable selectOnDown { get; set; }
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        bool interactableFlag = true;

        public Navigation navigation { get; set; }
        public bool interactable { get => interactableFlag; set => interactableFlag = value; }

        public virtual bool IsInteractable() => interactableFlag;

        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        // Events are get-only: a copy made by Instantiate gets its own, without the runtime
        // listeners, as in the engine.
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }
}
