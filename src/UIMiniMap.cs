/*
 * Shows a minimap drawn by a camera into a render texture, and registers the first instance as the
 * static Instance. OnEnable and OnDisable subscribe and unsubscribe the game-state handler. While
 * the state is LEVEL_RISE, Update widens the camera view as the player climbs between layers.
 * GetRTPixels copies a render texture into a new Texture2D, which CaptureMap shows after the frame
 * ends.
 */
using System;
using System.Collections;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;

public class UIMiniMap : MonoBehaviour
{
	private void Awake()
	{
		// Only the first instance is stored; later instances still run but Instance keeps pointing
		// at the first.
		if (UIMiniMap.Instance == null)
		{
			UIMiniMap.Instance = this;
		}
		this.MiniMapCamera.targetTexture = this.MiniMapRenderTex;
	}

	public void Enable()
	{
		base.transform.GetChild(0).gameObject.SetActive(true);
	}

	public void Disable()
	{
		base.transform.GetChild(0).gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		GameModel.AddOnGameStateChanged(new EventHandler<EventArgs<GameModel.State>>(this.onGameStateChange));
	}

	private void OnDisable()
	{
		GameModel.RemoveOnGameStateChanged(new EventHandler<EventArgs<GameModel.State>>(this.onGameStateChange));
	}

	private void Update()
	{
		if (this.rising)
		{
			// The layer counter already names the layer risen to, so l runs from 0 at the height of
			// the layer below to 1 at the new layer's height (layer times Level_Y_Interval).
			this.l = Mathf.InverseLerp((GameView.Instance.LevelView.CurrentLayer - 1) * PlayerSettings.Level_Y_Interval, GameView.Instance.LevelView.CurrentLayer * PlayerSettings.Level_Y_Interval, GameView.Instance.LevelView.PlayerTransform.position.y);
			// Example: at layer 2 with l at 0.5, Lerp(425, 500, 0.5) gives 462.5, which RoundToInt
			// rounds to even, giving 462.
			this.MiniMapCamera.orthographicSize = Mathf.RoundToInt(Mathf.Lerp(this.getOrthoSize(GameView.Instance.LevelView.CurrentLayer), this.getOrthoSize(GameView.Instance.LevelView.CurrentLayer + 1), this.l));
		}
	}

	private int getOrthoSize(int layer)
	{
		// Layer 0 gives 275 and each further layer adds 75, so layer 3 gives 500.
		return 275 + layer * 75;
	}

	public void SetFullTransparency()
	{
		this.RenderTarget.color = new Color(255f, 255f, 255f, this.FullAlpha);
	}

	public void SetMinimumTransparency()
	{
		this.RenderTarget.color = new Color(255f, 255f, 255f, this.MinAlpha);
	}

	public void onGameStateChange(object sender, EventArgs<GameModel.State> e)
	{
		// Any other state stops the resizing, so the camera keeps its last size.
		this.rising = e.Value == GameModel.State.LEVEL_RISE;
	}

	private IEnumerator CaptureMap()
	{
		// The camera must finish rendering into the texture before it is read back.
		yield return new WaitForEndOfFrame();
		this.RenderTarget.texture = UIMiniMap.GetRTPixels(this.MiniMapRenderTex);
		yield break;
	}

	public static Texture2D GetRTPixels(RenderTexture rt)
	{
		RenderTexture active = RenderTexture.active;
		// ReadPixels reads from the active render texture, so rt is made active here and the
		// earlier one is restored afterwards.
		RenderTexture.active = rt;
		Texture2D texture2D = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
		texture2D.ReadPixels(new Rect(0f, 0f, rt.width, rt.height), 0, 0);
		RenderTexture.active = active;
		return texture2D;
	}

	public static UIMiniMap Instance;

	public Camera MiniMapCamera;

	public RawImage RenderTarget;

	public RenderTexture MiniMapRenderTex;

	public float FullAlpha = 1f;

	public float MinAlpha = 0.3f;

	private bool rising;

	private Vector3 newPos;

	private float l;
}
