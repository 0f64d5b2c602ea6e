/*
 * At startup, fills a text field by replacing defaultText's placeholders with the version, build
 * and patch numbers from the app version file.
 */
using UnityEngine;
using UnityEngine.UI;
using CydaNix.Util;

public class VersionNumber : MonoBehaviour
{
	public Text textField;

	[Tooltip("Replaced variables: %version% -> version, %buildnr% -> build number, %patchnr% -> patch number")]
	public string defaultText;

	void Awake()
	{
		VersionObject vo = AppVersion.ReadVersionFile();
		string ver = vo.Version;
		// A single leading zero is dropped, so 01.2 is shown as 1.2.
		if (ver.Substring(0, 1) == "0")
			ver = ver.Substring(1);

		string text = defaultText;
		text = text.Replace("%version%", ver);
		text = text.Replace("%buildnr%", vo.BuildNumber.ToString());
		text = text.Replace("%patchnr%", vo.PatchNumber.ToString());

		textField.text = text;
	}
}
