/*
 * ColorValues lists the channels R, G, B and A, followed by Hue, Saturation and Value.
 */
namespace UnityEngine.UI.Extensions.ColorPicker
{
	public enum ColorValues
	{
		R,
		G,
		B,
		A,
		Hue,
		Saturation,
		Value
	}
}
