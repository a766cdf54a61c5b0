// Stand-in for the Unity engine (not Unity): UI controls and events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listeners added while a scene is built stand for the ones wired in Unity's inspector: they
    /// stay through RemoveAllListeners and run first.
    /// </summary>
    public abstract class UnityEventBase
    {
        private readonly List<(Delegate call, bool persistent)> calls = new List<(Delegate, bool)>();

        protected void Add(Delegate call) => calls.Add((call, Engine.Building));
        protected void Remove(Delegate call) => calls.RemoveAll(c => !c.persistent && Equals(c.call, call));
        public void RemoveAllListeners() => calls.RemoveAll(c => !c.persistent);
        protected IEnumerable<Delegate> Calls() => calls.OrderBy(c => !c.persistent).Select(c => c.call).ToList();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in Calls())
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls())
                call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier;
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Starts as an all-zero block here, unlike Unity's non-zero default colours and multiplier
        /// of 1.
        /// </summary>
        public ColorBlock colors;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>
    /// No isOn and no events in this stub, unlike Unity's Toggle.
    /// </summary>
    public class Toggle : Selectable
    {
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text = "";
        public bool readOnly;
        /// <summary>
        /// A settable field in this stub; in Unity isFocused is read-only.
        /// </summary>
        public bool isFocused;
        public SubmitEvent onEndEdit = new SubmitEvent();
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int current;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        /// <summary>
        /// Kept within the options; a change raises onValueChanged.
        /// </summary>
        public int value
        {
            get => current;
            set
            {
                var clamped = System.Math.Max(0, System.Math.Min(value, options.Count - 1));
                if (clamped == current)
                    return;
                current = clamped;
                onValueChanged.Invoke(current);
            }
        }

        public void AddOptions(List<string> texts) => options.AddRange(texts.Select(t => new OptionData(t)));

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }

        public void RefreshShownValue()
        {
            value = current;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float min, max = 1, current;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get => min;
            set
            {
                min = value;
                this.value = current;
            }
        }

        public float maxValue
        {
            get => max;
            set
            {
                max = value;
                this.value = current;
            }
        }

        /// <summary>
        /// Kept between minValue and maxValue; a change raises onValueChanged.
        /// </summary>
        public float value
        {
            get => current;
            set
            {
                var clamped = value < min ? min : value > max ? max : value;
                if (clamped == current)
                    return;
                current = clamped;
                onValueChanged.Invoke(current);
            }
        }
    }
}
