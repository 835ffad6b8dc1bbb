// Stand-in for Unity's UI event system: there is no UI focus, so nothing is ever selected.
namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; set; } = new EventSystem();

        public GameObject currentSelectedGameObject { get; set; }
    }
}
