// Stand-in for Unity's UI: UnityEngine.EventSystems (the base of UI components, the data event triggers pass).
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
}
