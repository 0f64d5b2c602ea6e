/*
 * Drives the dive overlay. On enable it colours the crash health icons as full, unless the last
 * state was PAUSE. During the DIVE game state it also subscribes to the DiveManager's mode
 * changes, shows the panel and background for the current mode and resets micro mission progress.
 * Each mode change reruns the same switch. Disabling hides both panels and drops the subscription.
 */
using Evdarel.MicroMissions;
using Evdarel.Items;
using System;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    public class DiveScreen : MonoBehaviour
    {
        [Header("Dive")]
        public RectTransform panel_dive;
        public GameObject background_dive;

        [Header("Crash")]
        public RectTransform panel_crash;
        public GameObject background_crash;
        public Image[] crashHealthImages;
        public Color normalHealthColor;
        public Color healthMissingColor;
        public void OnEnable()
        {
            if(GameView.Instance.LastState != GameModel.State.PAUSE)
            {
                // With 1000, the check health > i holds for every index below 1000, so all the
                // icons turn normalHealthColor.
                SetPlaneIcons(1000);
            }
            

            // Only do this while in Dive Mode
            if (GameView.Instance.CurrentState == GameModel.State.DIVE)
            {
                // dont need to unregister - gets unregistered onDisable
                GameView.Instance.LevelView.DiveManager.OnDiveModeChanged += DiveModeChanged;
                ChangeDiveModeScreen();

                MicroMissionTracker.Instance.ResetMissionProgress(false); // DIED: reset progress on mission
            }
        }

        private void DiveModeChanged(object sender, EventArgs<DiveManagerModel.DiveMode> e)
        {
            ChangeDiveModeScreen();
        }
        private void ChangeDiveModeScreen()
        {
            // Both panels are hidden first so only the matching one ends up active. For an unknown
            // mode both stay hidden, and the backgrounds keep their previous state.
            panel_dive.gameObject.SetActive(false);
            panel_crash.gameObject.SetActive(false);
            if (GameView.Instance.LevelView.DiveManager.DiveManagerMode == DiveManagerModel.DiveMode.DIVE)
            {
                panel_dive.gameObject.SetActive(true);
                background_dive.SetActive(true);
                background_crash.SetActive(false);
            }
            else if (GameView.Instance.LevelView.DiveManager.DiveManagerMode == DiveManagerModel.DiveMode.CRASH)
            {
                panel_crash.gameObject.SetActive(true);
                background_dive.SetActive(false);
                background_crash.SetActive(true);
            }
            else
            {
                Debug.LogError("Dive State unknown!");
            }
        }
        public void OnDisable()
        {
            panel_dive.gameObject.SetActive(false);
            panel_crash.gameObject.SetActive(false);
            // The subscription is made only in the DIVE state, but removing a handler that was
            // never added does nothing. So this runs whenever the three objects are non-null.
            if (GameView.Instance != null && GameView.Instance.LevelView != null && GameView.Instance.LevelView.DiveManager != null)
            {
                GameView.Instance.LevelView.DiveManager.OnDiveModeChanged -= DiveModeChanged;
            }
        }

        /// <summary>
        /// Matches the EventArgs&lt;int&gt; handler shape and forwards the value.
        /// </summary>
        private void SetPlaneIcons(object sender, EventArgs<int> e)
        {
            SetPlaneIcons(e.Value);
        }
        private void SetPlaneIcons(int health)
        {
            // Icons with an index below health get normalHealthColor, and the rest get
            // healthMissingColor. Health 2 with four icons colours icons 0 and 1 normal and icons
            // 2 and 3 missing; health of zero or less marks all of them missing.
            for (int i = 0; i < crashHealthImages.Length; i++)
            {
                if (health > i)
                {
                    crashHealthImages[i].color = normalHealthColor;
                }
                else
                {
                    crashHealthImages[i].color = healthMissingColor;
                }
            }
        }
    }
}
