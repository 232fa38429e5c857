// Stand-in for Unity's UI and TextMeshPro packages (not the packages themselves): controls that
// hold their values and call the listeners wired to them, as the editor's persistent calls do.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        List<(Object target, string method)> calls = new List<(Object, string)>();

        // As the editor wires an event: the target object and the name of its public method.
        public void AddPersistentListener(Object target, string methodName) => calls.Add((target, methodName));

        public void Invoke(object argument = null)
        {
            foreach (var (target, method) in calls.ToList())
                if (target) Engine.Send(target, method, argument);
        }

        internal UnityEvent Copy(Dictionary<Object, Object> map) =>
            new UnityEvent { calls = calls.Select(c => (map.TryGetValue(c.target, out var t) ? t : c.target, c.method)).ToList() };
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        float current;
        public float minValue, maxValue = 1;
        public UnityEvent onValueChanged = new UnityEvent();
        public float value
        {
            get => current;
            set { var v = Mathf.Clamp(value, minValue, maxValue); if (v != current) { current = v; onValueChanged.Invoke(v); } }
        }
    }

    public class Toggle : Behaviour
    {
        bool on;
        public UnityEvent onValueChanged = new UnityEvent();
        public bool isOn { get => on; set { if (value != on) { on = value; onValueChanged.Invoke(value); } } }
    }

    public class ScrollRect : Behaviour
    {
        public Transform content;
    }

    public class RawImage : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TMP_InputField : Behaviour
    {
        string current = "";
        public UnityEvent onValueChanged = new UnityEvent();
        public string text { get => current; set { if (value != current) { current = value; onValueChanged.Invoke(value); } } }
    }

    public class TMP_Dropdown : Behaviour
    {
        int current;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent onValueChanged = new UnityEvent();
        /// <summary>
        /// Takes any index without checking it against the options, while the TextMeshPro dropdown
        /// clamps the value to the range of its option list.
        /// </summary>
        public int value { get => current; set { if (value != current) { current = value; onValueChanged.Invoke(value); } } }
        public void ClearOptions() => options = new List<OptionData>();
        public void AddOptions(List<string> texts) => options.AddRange(texts.Select(t => new OptionData { text = t }));
        public void RefreshShownValue() { }

        public class OptionData
        {
            public string text;
        }
    }
}
