using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rhombus
{
    /// <summary>
    /// Beside a ScrollRect: when enabled it centres the scroll on the middle item of the content,
    /// and at the end of a drag it snaps to the nearest item.
    /// </summary>
    public class ScrollSnapRect : MonoBehaviour
    {
        ScrollRect scrollRect;

        void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();

            // Needs an EventTrigger on the same GameObject.
            EventTrigger trigger = GetComponent<EventTrigger>();
            EventTrigger.Entry entry_endDrag = new EventTrigger.Entry();
            entry_endDrag.eventID = EventTriggerType.EndDrag;
            entry_endDrag.callback.AddListener((eventData) =>
            {
                SnapToItem(Mathf.RoundToInt(scrollRect.horizontalNormalizedPosition * (scrollRect.content.childCount - 1)));
            });
            trigger.triggers.Add(entry_endDrag);
        }

        void OnEnable()
        {
            SnapToItem(scrollRect.content.childCount / 2);
        }

        // 0 is the first item, childCount - 1 the last.
        void SnapToItem(int index)
        {
            int count = scrollRect.content.childCount;
            scrollRect.horizontalNormalizedPosition = count > 1 ? (float)index / (count - 1) : 0f;
        }
    }
}
