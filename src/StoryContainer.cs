/*
 * Shows a story screen one panel at a time. Each panel is a direct child of this object, and the
 * game state changes once the player has stepped past the last panel. Awake caches the panels in
 * hierarchy order. Next is then called once to show the first panel, and after that the UISubmit
 * input calls it again each time minDisplayTime has passed. Moving to a new panel fades the old
 * one out and the new one in at the same moment, using two independent coroutine slots. On
 * completion the story is marked as seen and saved. Leaving STORY_SCREEN by any route resets
 * everything and deactivates the container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evdarel;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class StoryContainer : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Panels are stored in child order, so reordering children in the hierarchy reorders the
	/// story. The list must be filled before Next runs.
	/// </summary>
	private void Awake()
	{
		this.panels = new List<Transform>();
		for (int i = 0; i < base.transform.childCount; i++)
		{
			this.panels.Add(base.transform.GetChild(i).transform);
		}
		this.player = ReInput.players.GetPlayer(this.PlayerID);
	}

	private void OnEnable()
	{
		GameModel.AddOnGameStateChanged(new EventHandler<EventArgs<GameModel.State>>(this.onGameStateChanged));
		// Starts the minDisplayTime wait at activation. Until this runs, the field holds positive
		// infinity, so submit presses cannot advance the story.
		this.timeStoryShown = Time.time;
		this.player.AddInputEventDelegate(new Action<InputActionEventData>(this.OnNext), UpdateLoopType.Update, RewiredConsts.Action.UISubmit);
	}

	private void OnDisable()
	{
		// Removing with a freshly built delegate works because delegates for the same method and
		// target compare equal.
		this.player.RemoveInputEventDelegate(new Action<InputActionEventData>(this.OnNext), UpdateLoopType.Update, RewiredConsts.Action.UISubmit);
		GameModel.RemoveOnGameStateChanged(new EventHandler<EventArgs<GameModel.State>>(this.onGameStateChanged));
	}

	private void onGameStateChanged(object sender, EventArgs<GameModel.State> e)
	{
		// Any state other than STORY_SCREEN tears the story down. The story panel is hidden only
		// if a panel was showing, and every panel is deactivated, so the next activation starts
		// again from panel 0.
		if (e.Value != GameModel.State.STORY_SCREEN)
		{
			if (this.currentPanel >= 0)
			{
				this.currentPanel = -1;
				StoryScreenPanel.Instance.HideStory();
			}
			for (int i = 0; i < this.panels.Count; i++)
			{
				this.panels[i].gameObject.SetActive(false);
			}
			base.gameObject.SetActive(false);
		}
	}

	private void OnNext(InputActionEventData data)
	{
		// Only the frame the button goes down counts, and only after the wait. For example, with
		// minDisplayTime 1 and a panel shown at t=10, presses before t=11 are ignored. Passing
		// NONE keeps the stored exit state.
		if (Time.time >= this.timeStoryShown + this.minDisplayTime && data.GetButtonDown())
		{
			this.Next(GameModel.State.NONE, this.fontColor);
		}
	}

	/// <summary>
	/// Starting from currentPanel -1, the first call shows panel 0. A non-NONE exitState replaces
	/// the stored one, so the first caller supplies it and later input-driven calls keep it.
	/// </summary>
	public void Next(GameModel.State exitState, Color _fontColor)
	{
		this.fontColor = _fontColor;
		this.timeStoryShown = Time.time;
		if (exitState != GameModel.State.NONE)
		{
			this.myExitState = exitState;
		}
		this.currentPanel++;
		// With 3 panels, the fourth call makes currentPanel 3. That fades out panel 2, stops its
		// audio, resets the index to -1 and leaves the story.
		if (this.currentPanel >= this.panels.Count)
		{
			this.panels[this.currentPanel - 1].GetComponent<AudioSource>().Stop();
			this.fadeScreenBefore(this.currentPanel - 1, 0.2f, 0f);
			this.fadeTextBefore(this.currentPanel - 1, 0.2f, 0f, this.fontColor);
			this.currentPanel = -1;
			StoryScreenPanel.Instance.HideStory();
			// The saved key is the PPKEY_STORY_SCREENS member whose value is StoryType minus one,
			// so the two enums must stay offset by exactly one.
			string storyKey = ((Evdarel.PlayerSettings.PPKEY_STORY_SCREENS)((int)this.StoryType - 1)).ToString();
			// The key is written and saved only on the first completion; replays skip the save.
			if (Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt(storyKey, 0) != 1)
			{
				Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt(storyKey, 1);
				Evdarel.SaveSystem.SingletonSaveSystem.Instance.SaveAll();
			}
			GameView.Instance.SetGameState(this.myExitState);
			return;
		}
		// From the second panel on, the previous panel's audio stops and it fades out quickly
		// while the new panel fades in.
		if (this.currentPanel >= 1)
		{
			this.panels[this.currentPanel - 1].GetComponent<AudioSource>().Stop();
			this.fadeScreenBefore(this.currentPanel - 1, 0.2f, 0f);
			this.fadeTextBefore(this.currentPanel - 1, 0.2f, 0f, this.fontColor);
		}
		// The panel is activated before fading because its fade-out routine deactivates it and the
		// fade-in needs it visible.
		this.panels[this.currentPanel].gameObject.SetActive(true);
		this.fadeScreen(this.currentPanel, 0.4f, 1f);
		this.fadeText(this.currentPanel, 1.5f, 1f, this.fontColor);
	}

	/// <summary>
	/// Keeping the routine in a field means a new fade-in stops any unfinished one. The Before
	/// variants use separate fields so a fade-out is never cancelled by a fade-in.
	/// </summary>
	private void fadeScreen(int screenIndex, float duration, float alphaTarg)
	{
		if (this.fadeImgCache != null)
		{
			base.StopCoroutine(this.fadeImgCache);
		}
		this.fadeImgCache = this.fadeScreenRoutine(screenIndex, duration, alphaTarg);
		base.StartCoroutine(this.fadeImgCache);
	}

	private void fadeScreenBefore(int screenIndex, float duration, float alphaTarg)
	{
		if (this.fadeImgCacheBefore != null)
		{
			base.StopCoroutine(this.fadeImgCacheBefore);
		}
		this.fadeImgCacheBefore = this.fadeScreenRoutine(screenIndex, duration, alphaTarg);
		base.StartCoroutine(this.fadeImgCacheBefore);
	}

	/// <summary>
	/// Blends every Image under the panel from white at the opposite alpha (0 when fading in, 1
	/// when fading out) to white at alphaTarg, then snaps to the end colour. A duration of 0 skips
	/// the loop entirely.
	/// </summary>
	private IEnumerator fadeScreenRoutine(int screenIndex, float duration, float alphaTarg)
	{
		Image[] imgs = this.panels[screenIndex].GetComponentsInChildren<Image>();
		Color startCol = Color.white;
		Color endCol = Color.white;
		if (alphaTarg > 0f)
		{
			startCol.a = 0f;
		}
		else
		{
			startCol.a = 1f;
		}
		endCol.a = alphaTarg;
		for (float f = 0f; f < duration; f += Time.deltaTime)
		{
			float l = Mathf.InverseLerp(0f, duration, f);
			for (int j = 0; j < imgs.Length; j++)
			{
				imgs[j].color = Color.Lerp(startCol, endCol, l);
			}
			yield return null;
		}
		for (int i = 0; i < imgs.Length; i++)
		{
			imgs[i].color = endCol;
		}
		yield break;
	}

	private void fadeTextBefore(int screenIndex, float duration, float alphaTarg, Color textCol)
	{
		if (this.fadeTxtCacheBefore != null)
		{
			base.StopCoroutine(this.fadeTxtCacheBefore);
		}
		this.fadeTxtCacheBefore = this.fadeTextRoutine(screenIndex, duration, alphaTarg, textCol);
		base.StartCoroutine(this.fadeTxtCacheBefore);
	}

	private void fadeText(int screenIndex, float duration, float alphaTarg, Color textCol)
	{
		if (this.fadeTxtCache != null)
		{
			base.StopCoroutine(this.fadeTxtCache);
		}
		this.fadeTxtCache = this.fadeTextRoutine(screenIndex, duration, alphaTarg, textCol);
		base.StartCoroutine(this.fadeTxtCache);
	}

	/// <summary>
	/// Works like the image fade but keeps textCol's RGB. After fading to alpha 0 or below it
	/// deactivates the panel, which is how the previous panel gets hidden.
	/// </summary>
	private IEnumerator fadeTextRoutine(int screenIndex, float duration, float alphaTarg, Color textCol)
	{
		Text[] txts = this.panels[screenIndex].GetComponentsInChildren<Text>();
		Color startCol = textCol;
		Color endCol = textCol;
		if (alphaTarg > 0f)
		{
			startCol.a = 0f;
		}
		else
		{
			startCol.a = 1f;
		}
		endCol.a = alphaTarg;
		for (float f = 0f; f < duration; f += Time.deltaTime)
		{
			float l = Mathf.InverseLerp(0f, duration, f);
			for (int j = 0; j < txts.Length; j++)
			{
				txts[j].color = Color.Lerp(startCol, endCol, l);
			}
			yield return null;
		}
		for (int i = 0; i < txts.Length; i++)
		{
			txts[i].color = endCol;
		}
		if (alphaTarg <= 0f)
		{
			this.panels[screenIndex].gameObject.SetActive(false);
		}
		yield break;
	}

	[SerializeField]
	private Color fontColor = Color.white;

	[SerializeField]
	private float minDisplayTime = 1f;

	private int PlayerID;

	private Player player;

	public StoryPanelTypeEnum StoryType;

	/// <summary>
	/// -1 means no panel is showing; Next increments it to 0 for the first panel.
	/// </summary>
	private int currentPanel = -1;

	private List<Transform> panels;

	private GameModel.State myExitState;

	private float timeStoryShown = float.PositiveInfinity;

	private IEnumerator fadeImgCache;

	private IEnumerator fadeTxtCache;

	private IEnumerator fadeImgCacheBefore;

	private IEnumerator fadeTxtCacheBefore;
}
