/*
 * Fills the launch screen for the current sky layer with its number and name, the fish population
 * bars and the micro-mission progress text. On enable it aims the launch camera at a dummy
 * transform, caches the population and mission singletons, fills both panels and subscribes to
 * population spawns so the bars refresh when a population appears. On disable it unsubscribes and
 * restores the template texts and full bars. The mission info panel is hidden when the tutorial is
 * loading.
 */
using Evdarel.Fishes;
using Evdarel.Localization;
using Evdarel.MicroMissions;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    public class SkylayerLaunchScreen : MonoBehaviour
    {
        [Header("DynamicTexts")]
        public LocalizerView dynTextSkylayerNumber;
        public LocalizerView dynTextSkylayerName;
        public CinemachineVirtualCamera LaunchCamera;

        [Header("Fish population")]
        public RectTransform fishPanel;
        public Image primaryAliveBar;
        public Image secondaryAliveBar;

        FishPopulation population;

        MicroMissionTracker missionTracker;

        /// <summary>
        /// Both templates are fetched from the language manager on every read. Any "%level%" in the
        /// number template is replaced with the current layer, for example 3 for layer 3.
        /// </summary>
        protected string origTextSkylayerNumber
        {
            get { return GameView.Instance.LanguageManager.Get("SKYLAYERLAUNCH_TEXT_LAUNCH_LAYERNUMBER"); }
        }

        protected string origTextSkylayerName
        {
            get { return GameView.Instance.LanguageManager.Get("SKYLAYERLAUNCH_TEXT_LEVELNAME"); }
        }

        [Header("MicroMissions")]
        public Text InfoText;

        public void OnEnable()
        {
            LaunchCamera.CameraComposerTarget = DummySkyActor.DummyTransform;

            population = FishPopulation.Instance;
            missionTracker = MicroMissionTracker.Instance;
            UpdateFishPopulationPanel();
            UpdateMicroMissionPanel();
            FishPopulation.Instance.OnPopulationSpawned += FishPopulationSpawned;
            InfoText.transform.parent.gameObject.SetActive(!GameModeSettings.Instance.LoadTutorial);
        }

        public void OnDisable()
        {
            FishPopulation.Instance.OnPopulationSpawned -= FishPopulationSpawned;
            ResetFishPopulationPanel();
            ResetMicroMissionsPanel();
        }

        /// <summary>
        /// Runs on disable and sets the same progress text as UpdateMicroMissionPanel. It is
        /// skipped when there is no level view.
        /// </summary>
        void ResetMicroMissionsPanel()
        {
            if (GameView.Instance.LevelView != null)
            {
                InfoText.text = missionTracker.GetTextProgress(GameView.Instance.LevelView.CurrentLayer);
            }
        }

        void ResetFishPopulationPanel()
        {
            dynTextSkylayerNumber.SetRaw(origTextSkylayerNumber);
            dynTextSkylayerName.SetRaw(origTextSkylayerName);
            primaryAliveBar.fillAmount = 1f;
            secondaryAliveBar.fillAmount = 1f;
        }

        void UpdateMicroMissionPanel()
        {
            if (GameView.Instance.LevelView != null)
            {
                InfoText.text = missionTracker.GetTextProgress(GameView.Instance.LevelView.CurrentLayer);
            }
        }

        void FishPopulationSpawned(object sender, EventArgs<LevelPopulation> eventArgs)
        {
            UpdateFishPopulationPanel();
        }

        void UpdateFishPopulationPanel()
        {
            LevelPopulation cfp = null;
            // TryGetValue leaves cfp null for a layer with no population yet. In that case the
            // texts are still set, but the bars keep their previous values and the fish panel is
            // not activated.
            population.LevelPopulationList.TryGetValue(GameView.Instance.LevelView.CurrentLayer, out cfp);
            dynTextSkylayerNumber.SetRaw(origTextSkylayerNumber.Replace("%level%", GameView.Instance.LevelView.CurrentLayer.ToString()));
            dynTextSkylayerName.Set(GameView.Instance.LevelView.CurrentLayerName);
            if (cfp == null)
            {
                return;
            }

            // The factors go straight into Image.fillAmount, which Unity clamps to 0–1, so a
            // factor of 0.5 draws a half-full bar.
            var amountAlivePrimary = cfp.CurrentPrimaryFactor;
            var amountAliveSecondary = cfp.CurrentSecondaryFactor;
            fishPanel.gameObject.SetActive(true);
            primaryAliveBar.fillAmount = amountAlivePrimary;
            secondaryAliveBar.fillAmount = amountAliveSecondary;

        }
    }
}
