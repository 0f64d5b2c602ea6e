/*
 * Plays story screens by fading a black overlay in, then, after the fade plus a short wait,
 * activating the StoryContainer of the requested type and switching the game to STORY_SCREEN.
 * Awake must run first: it gathers every StoryContainer below this object, inactive ones included,
 * and claims the static Instance if none is set. Next and NextAndSave advance the current story;
 * NextAndSave also records a seen flag in player prefs.
 */
using Evdarel;
using Evdarel.AbstractPlayerPrefs;
using static Evdarel.GameModel;
using Evdarel.SaveSystem;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class StoryScreenPanel : MonoBehaviour
{

    private Canvas myCanvas;
    public static StoryScreenPanel Instance;

    private List<StoryContainer> stories;
    private StoryContainer currentStory;

    [SerializeField] private AnimationCurve FadeToBlackEasing;
    [SerializeField] private Color BlackScreenColor;
    [SerializeField] private Color FontColor;
    public Image BlackScreen;

    [SerializeField] private float FadeToBlackDuration = 1.0f;
    [SerializeField] private float WaitBeforeStoryDuration = 0.5f;

    private void Awake()
    {
        myCanvas = GetComponentInParent<Canvas>();
        stories = GetComponentsInChildren<StoryContainer>(true).ToList();

        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void ShowStory(StoryPanelTypeEnum typeEnum, State exitState, float blackFadeDuration = -1f)
    {
        float _fadeDuration = FadeToBlackDuration;
        // -1 means use FadeToBlackDuration; the chosen duration also delays the story, so it
        // appears only once the screen is black.
        if (blackFadeDuration != -1f)
        {
            _fadeDuration = blackFadeDuration;
        }
        FadeToBlack(_fadeDuration);
        showDelayedStory(typeEnum, exitState, _fadeDuration);
    }

    public void HideStory()
    {
        BlackScreen.transform.parent.gameObject.SetActive(false);
        Color c = BlackScreenColor;
        c.a = 0f;
        BlackScreen.color = c;
    }

    /// <summary>
    /// Needs a story to have been shown first, since currentStory is set only in
    /// showDelayedStoryRoutine.
    /// </summary>
    public void Next()
    {
        currentStory.Next(State.NONE, Color.white);
    }

    public void NextAndSave()
    {
        // The prefs key enum is offset by one from StoryPanelTypeEnum: a story type with value 3
        // reads the key at index 2.
        int i = (int)currentStory.StoryType;
        i--;

        PlayerSettings.PPKEY_STORY_SCREENS e = (PlayerSettings.PPKEY_STORY_SCREENS)i;
        string key = e.ToString();
        int value = SingletonPlayerPrefs.Instance.GetInt(key, 0);
        // Saves only the first time, so repeat views don't call SaveAll.
        if (value != 1)
        {
            SingletonPlayerPrefs.Instance.SetInt(key, 1);
            SingletonSaveSystem.Instance.SaveAll();
        }

        currentStory.Next(State.NONE, Color.white);
    }

    private void showDelayedStory(StoryPanelTypeEnum typeEnum, State exitState, float delay)
    {
        StartCoroutine(showDelayedStoryRoutine(typeEnum, exitState, delay));
    }


    // ======= Coroutines =========

    private IEnumerator showDelayedStoryRoutine(StoryPanelTypeEnum typeEnum, State exitState, float delay)
    {
        // An unknown type shows nothing here, but the fade ShowStory started still runs and leaves
        // the screen black.
        StoryContainer sc = stories.Find(s => s.StoryType.Equals(typeEnum));
        if (sc != null)
        {
            myCanvas.enabled = true;
            this.currentStory = sc;
            yield return new WaitForSeconds(delay + WaitBeforeStoryDuration);
            currentStory.gameObject.SetActive(true);
            currentStory.Next(exitState, FontColor);
            GameView.Instance.SetGameState(State.STORY_SCREEN);
        }
    }

    public void FadeToBlack(float duration = -1f)
    {
        if (duration == -1f)
        {
            duration = FadeToBlackDuration;
        }
        StartCoroutine(fadeToBlackRoutine(duration));
    }


    private IEnumerator fadeToBlackRoutine(float duration)
    {
        float frac = 0f;
        float easedFrac = 0f;
        Color target = BlackScreenColor;
        Color start = target;
        start.a = 0f;
        BlackScreen.transform.parent.gameObject.SetActive(true);
        BlackScreen.color = start;
        myCanvas.enabled = true;
        // Time.deltaTime follows timeScale, so with time stopped the fade never advances.
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            frac = Mathf.InverseLerp(0, duration, t);
            easedFrac = FadeToBlackEasing.Evaluate(frac);
            BlackScreen.color = Color.Lerp(start, target, easedFrac);
            yield return null;
        }
        // Sets the exact target after the loop, since t stops short of duration and the last eased
        // step may not reach 1.
        BlackScreen.color = target;
    }
}
