using UnityEngine;
using Rewired;

/// <summary>
/// Setzt ein GameObject je nach Anzahl der verbundenen Joysticks aktiv oder inaktiv
/// </summary>
public class ControllerCountDependentGameObject : MonoBehaviour {
    /// <summary>
    /// Mindestanzahl der Joysticks, damit das GameObject aktiv ist
    /// </summary>
    [SerializeField] int minControllerCount = 0;

    /// <summary>
    /// Das GameObject, das aktiv oder inaktiv gesetzt wird
    /// </summary>
    public GameObject Target;

    /// <summary>
    /// Maximale Anzahl der Joysticks, für eine absolute Obergrenze einfach 99 lassen
    /// </summary>
    [SerializeField] int maxControllerCount = 99;

    /// <summary>
    /// Subscribing in Awake rather than OnEnable keeps the handlers attached while the component is
    /// disabled. OnDestroy removes them so the static Rewired events never call back into a
    /// destroyed object.
    /// </summary>
    void Awake() {
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
    }

    /// <summary>
    /// No event fires for joysticks that were already connected, so the state is set once here when
    /// the component is enabled.
    /// </summary>
    void OnEnable() {
        check();
    }


    /// <summary>
    /// Für Event handling ist die Methode zwingend notwending
    /// </summary>
    void OnDestroy() {
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
    }


    void OnControllerConnected(ControllerStatusChangedEventArgs args) {
        check();
    }

    void OnControllerDisconnected(ControllerStatusChangedEventArgs args) {
        check();
    }

    void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args) {
    }



    /// <summary>
    /// Dies setzt aktiv oder inaktiv
    /// </summary>
    void check() {
        if(Target == null)return;

        // Only joysticks are counted. Keyboard and mouse never change the result.
        int nrOfControllers = ReInput.controllers.joystickCount;
        // Both bounds are inclusive. With min 1 and max 2, one or two joysticks show Target, while
        // zero or three hide it.
        if(nrOfControllers >= minControllerCount && nrOfControllers <= maxControllerCount) {
            Target.SetActive(true);
        }else {
            Target.SetActive(false);
        }
    }
}
