/*
 * Stores a circle colour and a radius, 100 by default, as component settings.
 */
using UnityEngine;

public class DrawEditorCircle : MonoBehaviour
{
	public Color32 circlecolor;
	public float radius = 100;


}
