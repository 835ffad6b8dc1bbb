// Stand-in for Unity's UI event system: there is no UI focus, so nothing is ever selected.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        /// <summary>The scene's event system: the one added last.</summary>
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; set; }

        public EventSystem()
        {
            current = this;
        }
    }
}
