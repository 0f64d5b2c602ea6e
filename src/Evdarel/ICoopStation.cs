/*
 * Coop station contract: an owner view, the current and last CoopPlayer set through RegisterPlayer
 * and UnregisterPlayer, a name and a visual. Input arrives as interact, submit and cancel
 * callbacks with a pressed flag plus a stick axis, and a gizmo color and gizmo drawing hook serve
 * the editor.
 */
using UnityEngine;

namespace Evdarel
{
    public interface ICoopStation {
   
        PlayerCoopView Owner { get; }
        CoopPlayer CurrentPlayer { get; }
        CoopPlayer LastPlayer { get; }
        string StationName { get; }
        GameObject Visual { get; }

        void RegisterPlayer(CoopPlayer p);
        void UnregisterPlayer();

        void OnInterAction(bool pressed);
        void OnSubmitAction(bool pressed);
        void OnCancelAction(bool pressed);
        void OnStick(Vector2 axis);
        Color GizmoColor { get; }
        void OnDrawGizmos();
    }
}
