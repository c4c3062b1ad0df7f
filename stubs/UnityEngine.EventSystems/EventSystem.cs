// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI is not rebuilt): the object gamepad navigation has selected, kept as set.
namespace UnityEngine.EventSystems
{
    public partial class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }
    }
}
