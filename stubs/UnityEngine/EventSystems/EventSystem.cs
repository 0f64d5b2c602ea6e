// Stand-in for Unity's EventSystem, UIBehaviour, event data and input modules (UnityEngine.EventSystems).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;
        bool selecting;

        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        public GameObject currentSelectedGameObject { get { return selected; } }
        public bool alreadySelecting { get { return selecting; } }

        protected override void OnEnable() { systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == this.selected)
                return;
            selecting = true;
            ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
            this.selected = selected;
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            selecting = false;
        }
    }

    public abstract class BaseInputModule : UIBehaviour { }

    public class StandaloneInputModule : BaseInputModule { }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored and nothing is stored, whereas Unity's
        /// BaseEventData keeps it and exposes currentInputModule and selectedObject through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public InputButton button;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public enum MoveDirection { Left, Up, Right, Down, None }

    public class AxisEventData : BaseEventData
    {
        public MoveDirection moveDir;

        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
