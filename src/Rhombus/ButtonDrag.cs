using UnityEngine;
using UnityEngine.EventSystems;

namespace Rhombus
{
    /// <summary>
    /// An inbox row: a drag to the left slides its content (child 1) aside by the width of the
    /// button holder (child 0), uncovering the info and remove buttons; a drag to the right slides
    /// it back. One row is open at a time.
    /// </summary>
    public class ButtonDrag : MonoBehaviour
    {
        public static GameObject openObject;

        void Awake()
        {
            // Needs an EventTrigger on the same GameObject.
            EventTrigger trigger = GetComponent<EventTrigger>();
            EventTrigger.Entry entry_endDrag = new EventTrigger.Entry();
            entry_endDrag.eventID = EventTriggerType.EndDrag;
            entry_endDrag.callback.AddListener((eventData) => { OnEndDrag((PointerEventData)eventData); });
            trigger.triggers.Add(entry_endDrag);
        }

        void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.position.x < eventData.pressPosition.x)
            {
                OpenButton();
            }
            else
            {
                CloseButton();
            }
        }

        void OpenButton()
        {
            if (openObject != null && openObject != gameObject)
            {
                openObject.GetComponent<ButtonDrag>().CloseButton();
            }

            SlideContent(-transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x);
            openObject = gameObject;
        }

        public void CloseButton()
        {
            SlideContent(0);
            if (openObject == gameObject)
            {
                openObject = null;
            }
        }

        void SlideContent(float x)
        {
            Transform content = transform.GetChild(1);
            Vector3 position = content.localPosition;
            position.x = x;
            content.localPosition = position;
        }
    }
}
