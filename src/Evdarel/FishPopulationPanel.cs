using Evdarel.Fishes;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    /// <summary>
    /// Controls the fish population panel on the UI
    /// Displays the status quo of the current level's fish population
    /// by changing the fill amount of the primary and secondary bar images
    /// </summary>
    public class FishPopulationPanel : MonoBehaviour
    {
        
        [Header("Fish population")] 
        public RectTransform fishPanel;

        public Image primaryFishBar;
        public Image secondaryFishBar;
        
        
        private FishPopulation population;
        

        private void Awake()
        {
            // Cached once in Awake; OnEnable and OnDisable read FishPopulation.Instance directly
            // instead.
            population = FishPopulation.Instance;
        }
        
        

        private void OnEnable()
        {
            FishPopulation.Instance.OnPopulationSpawned += FishPopulationSpawned;
            // Refreshes at once only in states where a level is on screen, because no spawn event
            // may arrive while the panel is already enabled.
            if (GameView.Instance.CurrentState == GameModel.State.LEVEL ||
                GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE ||
                GameView.Instance.CurrentState == GameModel.State.DIVE ||
                GameView.Instance.CurrentState == GameModel.State.CRASH_HOME ||
                GameView.Instance.CurrentState == GameModel.State.PAUSE )
            {
                UpdateFishPopulationPanel();
            }
            
        }

        private void OnDisable()
        {
            FishPopulation.Instance.OnPopulationSpawned -= FishPopulationSpawned;
            // Full bars are the neutral look while the panel is hidden.
            ResetFishPopulationPanel();
        }


        private void FishPopulationSpawned(object sender, EventArgs<LevelPopulation> e)
        {
            UpdateFishPopulationPanel();

        }

        private void ResetFishPopulationPanel()
        {
            primaryFishBar.fillAmount = 1;
            secondaryFishBar.fillAmount = 1;

        }


        /// <summary>
        /// There are two bars, one per fish type
        /// They each have an image that gets filled proportional to remaining fish of either type in the current level
        /// </summary>
        private void UpdateFishPopulationPanel()
        {

            LevelPopulation levelPop;
            
            // Without an entry for the current layer the bars keep their previous fill and the
            // panel is not shown.
            if (!population.LevelPopulationList.TryGetValue(GameView.Instance.LevelView.CurrentLayer, out levelPop))
            {
                return;
            }
            
            // Factors go straight to fillAmount, which Unity clamps to 0 to 1.
            float primaryFill = levelPop.CurrentPrimaryFactor;
            float secondaryFill = levelPop.CurrentSecondaryFactor;



            fishPanel.gameObject.SetActive(true);
            primaryFishBar.fillAmount = primaryFill;
            secondaryFishBar.fillAmount = secondaryFill;
        }
    }
    
    

}
