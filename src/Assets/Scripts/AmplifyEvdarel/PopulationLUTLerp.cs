/*
 * Drives the inherited LUT blend from the fish population. When a population spawns while the view
 * is on the configured sky layer, that population's factor becomes LerpAmount.
 */
using Evdarel;
using Evdarel.Fishes;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.AmplifyEvdarel
{
    public class PopulationLUTLerp : AmplifyLUTLerp
    {
        [SerializeField]
        private int _skylayerIndex;

        public int SkyLayerIndex
        {
            get { return _skylayerIndex; }
            set { _skylayerIndex = value; }
        }

        [UsedImplicitly]
        private void Start()
        {
            FishPopulation.Instance.OnPopulationSpawned += PopulationSpawned;
            RegisterGameState();
        }

        private void PopulationSpawned(object sender, EventArgs<LevelPopulation> population)
        {
            if (GameView.Instance.LevelView.CurrentLayer != _skylayerIndex) { return; }

            // A missing population or a NaN factor falls back to 1. The setter clamps any other
            // value into 0..1.
            var populationFactor = population.Value == null
                ? 1f
                : population.Value.LevelPopulationFactor;

            LerpAmount = !float.IsNaN(populationFactor)
                ? populationFactor
                : 1f;
        }
    }
}
