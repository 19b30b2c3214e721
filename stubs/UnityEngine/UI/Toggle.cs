// Stand-in for the engine's Toggle and ToggleGroup: isOn with its event, and groups in which
// turning one toggle on turns the others off, as the engine does; a group that can't be switched
// off turns its first toggle on when it starts or is enabled and none is on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        // The enabled toggles; a group's members are those of them whose group it is, however
        // the group was set.
        internal static readonly List<Toggle> live = new List<Toggle>();

        bool on;
        ToggleGroup toggleGroup;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup = value;
                if (value != null && on && IsActive()) value.NotifyToggleOn(this);
            }
        }

        public bool isOn { get => on; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool sendCallback)
        {
            if (on == value) return;
            on = value;
            if (toggleGroup != null && toggleGroup.isActiveAndEnabled && IsActive())
            {
                if (on || (!toggleGroup.AnyTogglesOn() && !toggleGroup.allowSwitchOff))
                {
                    on = true;
                    toggleGroup.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(on);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        void OnEnable()
        {
            live.RemoveAll(t => t == null);
            if (!live.Contains(this)) live.Add(this);
            if (toggleGroup != null && on) toggleGroup.NotifyToggleOn(this);
        }

        void OnDisable() => live.Remove(this);
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }

        IEnumerable<Toggle> Members => Toggle.live.Where(t => t.group == this && t.IsActive());

        void Start() => EnsureValidState();
        void OnEnable() => EnsureValidState();

        void EnsureValidState()
        {
            Toggle first = Members.FirstOrDefault();
            if (!allowSwitchOff && first != null && !AnyTogglesOn()) first.isOn = true;
        }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle t in Members.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() => Members.Any(t => t.isOn);
    }
}
