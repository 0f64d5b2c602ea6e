/*
 * Runs the launch sequence. StartAnimation switches to the launch camera, hides the player and
 * plays the single-player or coop launch animation. It also starts two coroutines: one swings the
 * door open and one eases the plane rotator back to zero. StopAnimation poses both animations back
 * at their first frame, restores the player, the cameras and Amelia, and sets the game state to
 * LEVEL. During a single-player launch, FixedUpdate shows at most one story screen once the
 * animation passes halfway and records it in player prefs. Entering customisation clears
 * storyTriggered so the check can run again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evdarel;
using Evdarel.AbstractPlayerPrefs;
using UnityEngine;

namespace Evdarel
{

    public class LaunchAnimationManager : MonoBehaviour
    {
        /// <summary>
        /// The first instance to wake sets this. Later instances leave it unchanged.
        /// </summary>
        public static LaunchAnimationManager Instance;
        public Animation startAnim;
        public Animation startAnimCoop;

        public GameObject animatedCube;
        public GameObject animatedCubeCoop;


        public GameObject hinge;

        private GameObject theCurrentPlayer;

        public GameObject particleEffectParent;
        public GameObject getInEffect;
        public GameObject getOutEffect;

        public GameObject theLaunchCamera;
        public GameObject theRealCamera;
        public GameObject Amelia;


        public GameObject Door;
        public GameObject PlaneRotator;

        public float fromDegrees;
        public float toDegrees;
        public float Duration;
        public AnimationCurve DoorEasing;
        public AnimationCurve RotatorEasing;
        /// <summary>
        /// storySeen and tutorialStorySeen mirror stored player-pref flags. storyTriggered stops
        /// the halfway check from repeating within one launch.
        /// </summary>
        bool storySeen;
        bool storyTriggered;
        bool tutorialStorySeen;

        void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy, so the handler stays registered while
            // the object is disabled.
            GameModel.AddOnGameStateChanged(onGameStateChanged);
            if (Instance == null)
            {
                Instance = this;
            }
        }

        void OnEnable()
        {
            // Both flags are reloaded each time the object is enabled. Any stored value above 0
            // counts as seen, and a missing key reads as 0.
            tutorialStorySeen = SingletonPlayerPrefs.Instance.GetInt(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_TUTORIAL_STORY.ToString(), 0) > 0 ? true : false;
            storySeen = SingletonPlayerPrefs.Instance.GetInt(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_CHERRYBLOSSOM_STORY.ToString(), 0) > 0 ? true : false;
        }

        void OnDestroy()
        {
            GameModel.RemoveOnGameStateChanged(onGameStateChanged);
        }

        void onGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            var state = e.Value;
            if (state != GameModel.State.CUSTOMISATION)
            {
                return;
            }
            this.storyTriggered = false;
        }

        void FixedUpdate()
        {
            // All of these must hold: story screens enabled for the mode, single-player style, at
            // least one story unseen, and nothing triggered yet in this launch.
            if (GameModeSettings.Current.ShowStoryScreen)
            {
                if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
                {
                    if ((!tutorialStorySeen) || (!storySeen))
                    {
                        if (!storyTriggered)
                        {
                            var time = 0.0f;
                            var length = 0.0f;
                            // Only the first state in startAnim is read. With no states, time and
                            // length stay 0 and the halfway test fails.
                            foreach (AnimationState state in startAnim)
                            {
                                time = state.time;
                                length = state.length;
                                break;
                            }
                            // For a 4-second clip this fires once time passes 2 seconds.
                            // storyTriggered is set even when the eligible story was already seen,
                            // so nothing more is tried this launch.
                            if (time > (length / 2))
                            {
                                storyTriggered = true;
                                // The tutorial setting picks the single eligible story, so the
                                // other story is never shown in the same launch.
                                if (GameModeSettings.Instance.LoadTutorial)
                                {
                                    if (!tutorialStorySeen)
                                    {
                                        tutorialStorySeen = true;
                                        // The flag is saved before the panel opens, so the seen
                                        // state is written at once.
                                        SingletonPlayerPrefs.Instance.SetInt(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_TUTORIAL_STORY.ToString(), 1);
                                        SingletonPlayerPrefs.Instance.Save();
                                        StoryScreenPanel.Instance.ShowStory(StoryPanelTypeEnum.TUTORIAL_STORY, GameModel.State.LEVEL_RISE);
                                    }
                                }
                                else
                                {
                                    if (!storySeen)
                                    {
                                        storySeen = true;
                                        SingletonPlayerPrefs.Instance.SetInt(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_CHERRYBLOSSOM_STORY.ToString(), 1);
                                        SingletonPlayerPrefs.Instance.Save();
                                        StoryScreenPanel.Instance.ShowStory(StoryPanelTypeEnum.CHERRYBLOSSOM_STORY, GameModel.State.LEVEL_RISE);
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        public void StartAnimation()
        {
            storyTriggered = false;
            startAnim.enabled = false;
            startAnim.enabled = true;
            // The cameras are fetched fresh on every start, replacing any inspector values.
            // StopAnimation uses these same references.
            theLaunchCamera = GameScreen.Instance.GetLaunchCam();
            theRealCamera = GameScreen.Instance.GetFixedCam();

            theLaunchCamera.SetActive(true);
            theRealCamera.SetActive(false);
            Amelia.SetActive(false);

            // Only the animation for the current style plays, and only that style's player is
            // hidden.
            if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
            {
                GameView.Instance.LevelView.Player0.ToggleVisibility(false);
                startAnim.Play();
            }
            else
            {
                GameView.Instance.LevelView.PlayerCoop.ToggleVisibility(false);
                startAnimCoop.Play();
            }

            // Both coroutines share Duration, so the door and the rotator finish on the same
            // schedule.
            openDoor(fromDegrees, toDegrees, Duration, DoorEasing);
            resetRotator(Duration, RotatorEasing);
        }

        public void StopAnimation()
        {
            theLaunchCamera.SetActive(false);
            animatedCube.SetActive(false);
            animatedCubeCoop.SetActive(false);
            // Both cubes are turned off while each clip is sampled at time 0, which poses the
            // animated objects at the start of the launch. The cubes are then turned back on.
            startAnim.clip.SampleAnimation(gameObject, 0.0f);
            startAnimCoop.clip.SampleAnimation(gameObject, 0.0f);
            animatedCube.SetActive(true);
            animatedCubeCoop.SetActive(true);


            if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
            {
                // Releases the player's animation lock and shows the player again, but only when
                // the level view and player exist.
                if (GameView.Instance.LevelView != null && GameView.Instance.LevelView.Player0 != null)
                {
                    MovementView mvvPlayer = GameView.Instance.LevelView.Player0.gameObject.GetComponent<MovementView>();
                    mvvPlayer.SetAnimationLock(false);

                    GameView.Instance.LevelView.Player0.ToggleVisibility(true);
                }
            }
            else
            {
                if (GameView.Instance.LevelView != null && GameView.Instance.LevelView.PlayerCoop != null)
                {
                    MovementView mvvPlayer = GameView.Instance.LevelView.PlayerCoop.gameObject.GetComponent<MovementView>();
                    mvvPlayer.SetAnimationLock(false);

                    GameView.Instance.LevelView.PlayerCoop.ToggleVisibility(true);
                }


            }




            theRealCamera.SetActive(true);
            Amelia.SetActive(true);
            // The game state moves to LEVEL only after the real camera and Amelia are active
            // again.
            GameView.Instance.SetGameState(GameModel.State.LEVEL);

            // The door is snapped back to zero rotation, ready for the next launch.
            Door.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }


        private void openDoor(float fromDegrees, float toDegrees, float duration, AnimationCurve doorEasing)
        {
            StartCoroutine(opeDoorRoutine(fromDegrees, toDegrees, duration, doorEasing));
        }


        private void resetRotator(float duration, AnimationCurve rotatorEasing)
        {
            StartCoroutine(resetRotatorRoutine(duration, rotatorEasing));
        }

        private IEnumerator opeDoorRoutine(float fromDegrees, float toDegrees, float duration, AnimationCurve doorEasing)
        {
            Quaternion startRot = Quaternion.Euler(fromDegrees, 0f, 0f);
            Quaternion targetRot = Quaternion.Euler(toDegrees, 0f, 0f);

            // Runs once per frame until the elapsed time reaches duration. A duration of 0 skips
            // the loop and only sets the target.
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                // With duration 2 and t 0.5, normalizedTime is 0.25 before the easing curve remaps
                // it.
                float normalizedTime = Mathf.InverseLerp(0f, duration, t);
                float easedTime = Utils.Ease.GetEase(doorEasing, normalizedTime);
                Door.transform.localRotation = Quaternion.Lerp(startRot, targetRot, easedTime);
                yield return null;
            }

            // The last loop frame usually stops short of 1, so the exact target is set afterward.
            Door.transform.localRotation = targetRot;
        }

        private IEnumerator resetRotatorRoutine(float duration, AnimationCurve rotatorEasing)
        {
            // Starts from the rotator's current rotation, not from a fixed angle.
            Quaternion startRot = PlaneRotator.transform.localRotation;
            Quaternion targetRot = Quaternion.Euler(0f, 0f, 0f);

            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                float normalizedTime = Mathf.InverseLerp(0f, duration, t);
                float easedTime = Utils.Ease.GetEase(rotatorEasing, normalizedTime);
                PlaneRotator.transform.localRotation = Quaternion.Lerp(startRot, targetRot, easedTime);
                yield return null;
            }

            PlaneRotator.transform.localRotation = targetRot;
        }
    }
}
