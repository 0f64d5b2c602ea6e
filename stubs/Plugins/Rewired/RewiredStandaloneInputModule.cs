// Stand-in for Rewired's RewiredStandaloneInputModule (Rewired plug-in stand-in): while its EventSystem
// is on, the Rewired player's submit action submits the selected object. Pointer input stays with the
// start's input script; allowMouseInput is held.
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : BaseInputModule
    {
        public int rewiredPlayerId = 0;
        public string submitButton = "UISubmit";
        public bool allowMouseInput = true;

        void Update()
        {
            var eventSystem = GetComponent<EventSystem>();
            if (eventSystem == null || !eventSystem.isActiveAndEnabled || eventSystem.currentSelectedGameObject == null) return;
            if (ReInput.players.GetPlayer(rewiredPlayerId).GetButtonDown(submitButton))
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
        }
    }
}
