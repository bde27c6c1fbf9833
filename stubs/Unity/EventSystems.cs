// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces and their event data. There
// is no input module; a host raises pointer events by calling the handlers, and EventSystem.current
// answers whether the pointer is over a UI object from what the host says.

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem currentSystem;

        /// <summary>The object under the pointer, as the host says; null when the pointer is over no UI.</summary>
        public static GameObject PointerOverObject { get; set; }

        public static EventSystem current
        {
            get => currentSystem ? currentSystem : currentSystem = FindObjectOfType<EventSystem>();
            set => currentSystem = value;
        }

        public bool IsPointerOverGameObject() => PointerOverObject != null && PointerOverObject.activeInHierarchy;
    }
}
