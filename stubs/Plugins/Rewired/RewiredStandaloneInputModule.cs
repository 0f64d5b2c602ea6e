// Stand-in for Rewired's RewiredStandaloneInputModule (Rewired plug-in stand-in): sends move, submit
// and cancel from the Rewired player's UI actions to the selected object.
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
        public string cancelButton = "UICancel";
        public float repeatDelay = 0.5f;
        public float inputActionsPerSecond = 10f;
        public bool allowMouseInput = true;

        float nextMoveTime;

        public override void Process()
        {
            var selected = eventSystem.currentSelectedGameObject;
            if (selected == null) return;
            var player = ReInput.players.GetPlayer(rewiredPlayerId);
            var move = new Vector2(player.GetAxis(horizontalAxis), player.GetAxis(verticalAxis));
            if (move.sqrMagnitude < 0.25f) nextMoveTime = 0f;
            else if (Time.unscaledTime >= nextMoveTime)
            {
                ExecuteEvents.Execute(selected, GetAxisEventData(move.x, move.y, 0.5f), ExecuteEvents.moveHandler);
                nextMoveTime = Time.unscaledTime + (nextMoveTime == 0f ? repeatDelay : 1f / inputActionsPerSecond);
            }
            if (player.GetButtonDown(submitButton)) ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.submitHandler);
            if (player.GetButtonDown(cancelButton)) ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.cancelHandler);
        }
    }
}
