// Stand-in for Unity's UnityEngine.EventSystems: the current EventSystem (made on demand) and pointer handler interfaces.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_Current;

        // Never null: a scene without one gets an "EventSystem" object at first use.
        public static EventSystem current
        {
            get
            {
                if (!s_Current)
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        void OnEnable()
        {
            s_Current = this;
        }

        // Nothing is selected unless the host selects a UI object.
        public GameObject currentSelectedGameObject { get; set; }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
