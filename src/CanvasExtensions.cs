/*
 * Maps a world point to coordinates centred on the canvas, using Camera.main when no camera is
 * given; viewport x 0.75 on an 800-wide canvas gives 200.
 */
using UnityEngine;

public static class CanvasExtensions {
	public static Vector2 WorldToCanvas (this Canvas canvas, Vector3 world_position, Camera camera = null) {
		if (camera == null) {
			camera = Camera.main;
		}

		var viewport_position = camera.WorldToViewportPoint (world_position);
		var canvas_rect = canvas.GetComponent<RectTransform> ();

		return new Vector2 (
				(viewport_position.x * canvas_rect.sizeDelta.x) - (canvas_rect.sizeDelta.x * 0.5f),
				(viewport_position.y * canvas_rect.sizeDelta.y) - (canvas_rect.sizeDelta.y * 0.5f)
		);
	}
}
