// Stand-in for Rewired's RewiredStandaloneInputModule (Rewired plug-in stand-in): while its EventSystem
// is on, the Rewired player's UI actions move the selection (on a push, then repeating while held) and
// submit the selected object. Pointer input stays with the start's input script; allowMouseInput is held.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : BaseInputModule
    {
        public int rewiredPlayerId = 0;
        public string horizontalAxis = "UIHorizontal";
        public string verticalAxis = "UIVertical";
        public string submitButton = "UISubmit";
        public float repeatDelay = 0.5f;
        public float inputActionsPerSecond = 10f;
        public bool allowMouseInput = true;

        float nextMoveTime = -1f;

        void Update()
        {
            var eventSystem = GetComponent<EventSystem>();
            if (eventSystem == null || !eventSystem.isActiveAndEnabled || eventSystem.currentSelectedGameObject == null) return;
            var player = ReInput.players.GetPlayer(rewiredPlayerId);
            float x = player.GetAxis(horizontalAxis), y = player.GetAxis(verticalAxis);
            if (Mathf.Max(Mathf.Abs(x), Mathf.Abs(y)) < 0.5f) nextMoveTime = -1f;
            else if (Time.unscaledTime >= nextMoveTime)
            {
                var move = new AxisEventData(eventSystem)
                {
                    moveDir = Mathf.Abs(x) > Mathf.Abs(y) ? (x > 0f ? MoveDirection.Right : MoveDirection.Left) : (y > 0f ? MoveDirection.Up : MoveDirection.Down)
                };
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, move, ExecuteEvents.moveHandler);
                nextMoveTime = Time.unscaledTime + (nextMoveTime < 0f ? repeatDelay : 1f / inputActionsPerSecond);
            }
            if (eventSystem.currentSelectedGameObject != null && player.GetButtonDown(submitButton))
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
        }
    }
}
