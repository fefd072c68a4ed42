// Stand-in for the Unity engine's UI, events and event system (not the real engine): the
// components keep their state and call their listeners; nothing is drawn. The host delivers
// pointer events through EventTrigger and Button.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
                listener();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
                listener(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        BeginDrag = 13,
        EndDrag = 14
    }

    public class EventTrigger : Behaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
                if (entry.eventID == id)
                    entry.callback.Invoke(eventData);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        private string content = "";

        /// <summary>
        /// The shown text; null is kept as an empty text, as the engine does.
        /// </summary>
        public string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Mask : Behaviour
    {
    }

    /// <summary>
    /// horizontalNormalizedPosition is a plain field here: setting it moves no content, and reading
    /// it gives only what was last set. In Unity it is a property that scrolls content and reads
    /// back content's actual place.
    /// </summary>
    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        /// <summary>
        /// 0 shows the first item at the left edge, 1 the last one.
        /// </summary>
        public float horizontalNormalizedPosition;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// A click reaches the listeners only on an active, enabled, interactable button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // eventData is not looked at, so any pointer button clicks the button. Unity's Button
            // acts only on the left button, and its interactable check also asks enclosing
            // CanvasGroups.
            if (gameObject.activeInHierarchy && enabled && interactable)
                onClick.Invoke();
        }
    }
}
