// Stand-in for Unity UI Extensions' VRInputModule: passes the cursor's enter, exit and submit on to the UI objects.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class VRInputModule : MonoBehaviour
    {
        public static Vector3 cursorPosition;

        public static void PointerEnter(GameObject obj)
        {
            ExecuteEvents.Execute(obj, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        }

        public static void PointerExit(GameObject obj)
        {
            ExecuteEvents.Execute(obj, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
        }

        public static void PointerSubmit(GameObject obj)
        {
            ExecuteEvents.Execute(obj, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }
    }
}
