// Stand-in for Unity's UI: Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar and InputField, keeping their state.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    /// <summary>
    /// Declares no onClick event, unlike Unity's Button.
    /// </summary>
    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        bool on;
        ToggleGroup toggleGroup;
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                value?.toggles.Add(this);
                if (on) value?.NotifyToggleOn(this);
            }
        }

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value || (!value && toggleGroup != null && !toggleGroup.allowSwitchOff && !toggleGroup.AnyTogglesOn(this)))
                    return;
                on = value;
                if (on) toggleGroup?.NotifyToggleOn(this);
                onValueChanged.Invoke(on);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        internal bool AnyTogglesOn(Toggle except) => toggles.Exists(t => t != except && t.isOn);
        public void NotifyToggleOn(Toggle toggle) { foreach (var t in toggles.ToArray()) if (t != toggle) t.isOn = false; }
    }

    public class Slider : Selectable
    {
        float min, max = 1f, current;
        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();
        public float maxValue { get => max; set { max = value; this.value = current; } }

        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, min, max);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        float current;
        /// <summary>
        /// Clamps into 0..1 but raises no event, unlike Unity's Scrollbar, which invokes its
        /// onValueChanged when a set changes the value.
        /// </summary>
        public float value { get => current; set => current = Mathf.Clamp01(value); }
    }

    public class InputField : Selectable
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }
}
