// Stand-in for Unity's event system (UnityEngine.EventSystems): the active EventSystem, whether the
// pointer is over UI (as the host sets it), and EventTrigger entries that the host's pointer events reach.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        /// <summary>Whether the pointer is over a UI object, as the host sets it.</summary>
        public bool pointerOverGameObject;

        public static EventSystem current => FindObjectOfType<EventSystem>();

        public bool IsPointerOverGameObject() => pointerOverGameObject;
        public bool IsPointerOverGameObject(int pointerId) => pointerOverGameObject;
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }

    public enum EventTriggerType { PointerClick, Drag, BeginDrag, EndDrag }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        /// <summary>Delivers a pointer event to the entries for its type, as the event system would.</summary>
        public void Deliver(EventTriggerType type, BaseEventData data)
        {
            foreach (var entry in triggers.ToArray())
            {
                if (entry.eventID == type) entry.callback.Invoke(data);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // WebSupport.cs names this namespace and calls nothing in it; a type makes the namespace exist.
    public static class SceneManager { }
}
