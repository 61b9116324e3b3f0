// Stand-in for Unity's UI controls (UnityEngine.UI) and TextMesh Pro's text (TMPro): the state a
// player would see, with nothing drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public override string ToString() => $"Button interactable {interactable} enabled {enabled}";
    }

    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);

        public override string ToString() => $"Image color {color}";
    }

    public class Text : MonoBehaviour
    {
        /// <summary>
        /// Text starts black here; in Unity a Text added by AddComponent starts white, the default
        /// colour of its Graphic base.
        /// </summary>
        public Color color { get; set; } = new Color(0, 0, 0, 1);

        public override string ToString() => $"Text color {color}";
    }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;

        /// <summary>Raises onValueChanged when the value changes.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        public override string ToString() => $"Toggle isOn {isOn}";
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Color color { get; set; } = new UnityEngine.Color(0, 0, 0, 1);

        public override string ToString() => $"TextMeshProUGUI color {color}";
    }
}
