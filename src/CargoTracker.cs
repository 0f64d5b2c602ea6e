/*
 * Keeps a UI label over a world Transform, moving its anchored position to the target's screen
 * point every frame once SetUpTracker supplies the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class CargoTracker : MonoBehaviour {

    public Text ItemText;

    private Transform target;
    private RectTransform myRect;
    private Camera cam;

    private Vector2 screenPos;

    private void Awake() {
        myRect = GetComponent<RectTransform>();
        cam = Camera.main;
    }

    public void SetUpTracker(Transform _target, string cargoName) {
        target = _target;
        ItemText.text = cargoName;
    }

    private void Update() {
        // Needs SetUpTracker before the first Update. Raw pixel coordinates match the screen when
        // anchored bottom-left on an unscaled canvas.
        screenPos = cam.WorldToScreenPoint(target.position);
        myRect.anchoredPosition = screenPos;
    }
}
