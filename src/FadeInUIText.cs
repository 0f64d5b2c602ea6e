/*
 * Reveals a Text's string one character at a time. The string is split into a finished part, one
 * fading character and a hidden part, each wrapped in its own rich-text color tag. The fading
 * character is lerped from startColor to endColor over fadeInTime. Once nothing is hidden, rich
 * text is turned off and the plain string and endColor are written back.
 */
using System.Text;
using Evdarel;
using Evdarel.Localization;
using UnityEngine;
using UnityEngine.UI;

public class FadeInUIText : MonoBehaviour {
	public Text theTextComponent;
	public float fadeInTime = 0.5f;
	public Color endColor = new Color(1, 1, 1, 1);
	public Color startColor = new Color(1, 1, 1, 0);


	private string theFadedInPart;
	private string theFadingPart;
	private Color currentFadingColor;
	private string theHiddenPart;
	private float timer;
	private GUIStyle style = new GUIStyle();
	private string startHex;
	private string endHex;
	StringBuilder sBuilder;

	private bool running = true;

	/// <summary>
	/// Read afresh on each access: the localized value for this object's ILocalizable key if one
	/// exists, otherwise the Text's current text.
	/// </summary>
	string myoriginalString {
		get {
			ILocalizable l = GetComponent<ILocalizable>();
			if (l != null)
				return GameView.Instance.LanguageManager.Get(l.GetLanguageKey());
			return theTextComponent.text;
		}
	}

	void Start() {
		theHiddenPart = myoriginalString;
		theFadedInPart = string.Empty;
		theFadingPart = string.Empty;
		theTextComponent.supportRichText = true;
		style.richText = true;
		var endColor32 = (Color32) endColor;
		var startColor32 = (Color32) startColor;
		// Written as RRGGBBAA hex for the color tags, so start (1,1,1,0) gives FFFFFF00.
		startHex = startColor32.r.ToString("X2") +
		           startColor32.g.ToString("X2") +
		           startColor32.b.ToString("X2") +
		           startColor32.a.ToString("X2");
		endHex = endColor32.r.ToString("X2") +
		         endColor32.g.ToString("X2") +
		         endColor32.b.ToString("X2") +
		         endColor32.a.ToString("X2");
	}

	void Update() {
		if (running) {
			if (timer < fadeInTime) {
				// The fraction is timer over fadeInTime, so timer 0.25 with 0.5 s is halfway. The
				// fading part starts empty, so the first character begins after one full
				// fadeInTime.
				currentFadingColor = Color.Lerp(startColor, endColor, 1f / fadeInTime * timer);
			}
			else {
				if (theHiddenPart.Length > 0) {
					takeNextCharacter();
				}
				else {
					EndThis();
					// Returning here skips the rebuild below, which would put the tags back over
					// the restored plain text.
					return;
				}
			}

			timer += Time.deltaTime;

			// create a rich text with alpha glowing symbols

			var color32 = (Color32) currentFadingColor;
			string fadeColorToHex = color32.r.ToString("X2") +
			                        color32.g.ToString("X2") +
			                        color32.b.ToString("X2") +
			                        color32.a.ToString("X2");

			string text = "<color=#" + endHex + ">" + theFadedInPart + "</color>" +
			              "<color=#" + fadeColorToHex + ">" + theFadingPart + "</color>" +
			              "<color=#" + startHex + ">" + theHiddenPart + "</color>";

			theTextComponent.supportRichText = true;
			theTextComponent.text = text;
		}
	}

	/// <summary>
	/// Substring(0, 1) throws on an empty string, so this is only called while theHiddenPart has
	/// characters.
	/// </summary>
	private void takeNextCharacter() {
		theFadedInPart += theFadingPart;
		var newCharacter = theHiddenPart.Substring(0, 1);
		theFadingPart = newCharacter;
		if (theHiddenPart.Length > 0) {
			theHiddenPart = theHiddenPart.Substring(1, theHiddenPart.Length - 1);
		}

		timer = 0f;
	}

	void EndThis() {
		theTextComponent.supportRichText = false;
		theTextComponent.text = myoriginalString;
		theTextComponent.color = endColor;
		running = false;
	}
}
