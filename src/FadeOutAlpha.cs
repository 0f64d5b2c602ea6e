/*
 * Fades an Image's color from startColor to endColor over fadeOutTime after waiting delay seconds,
 * then sets endColor exactly and removes only this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeOutAlpha : MonoBehaviour {
	public Image theGraphic;
	public float fadeOutTime = 0.5f;
	public Color endColor = new Color(1, 1, 1, 1);
	public Color startColor = new Color(1, 1, 1, 0);
	public float delay;

	private float timer;
	private Color currentFadingColor;
	private bool running = true;

	void Start() {
		// Mathf.Max in Update holds startColor while timer is negative, so delay 1 with
		// fadeOutTime 0.5 ends after about 1.5 s.
		timer = -delay;
		theGraphic.color = startColor;
	}

	void Update() {
		if (running) {
			if (timer < fadeOutTime) {
				currentFadingColor = Color.Lerp(startColor, endColor, 1f / fadeOutTime * Mathf.Max(timer, 0f));
				theGraphic.color = currentFadingColor;
				timer += Time.deltaTime;
			}
			else {
				EndThis();
			}
		}
	}

	void EndThis() {
		theGraphic.color = endColor;
		running = false;
		Destroy(this);
	}
}
