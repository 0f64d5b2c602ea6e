/*
 * Spawns fish for the current layer's population, and switches to a random secondary species once
 * the layer's spawn count passes its cap.
 */
using Evdarel.Fishes;
using UnityEngine;

namespace Evdarel
{
    public class FishPlaceHolderSpawner : PlaceHolderSpawner
    {
        private Transform _primarySpecies;
        
        public override Transform Spawn()
        {
            FishPopulation.Instance.LevelPopulationList.TryGetValue(GameView.Instance.LevelView.CurrentLayer,
                out LevelPopulation levelPopulation);

            if (levelPopulation == null)
                return null;

            // The inspector prefab is saved on first use, because prefab is overwritten by
            // secondary species further down.
            if (_primarySpecies == null)
            {
                _primarySpecies = prefab;
            }

            // The count rises before the check, so a spawn that returns null below still counts.
            levelPopulation.SpawnedNumber++;

            Transform fish;
            // If NumMaxFishes times LevelPopulationFactor is 10, the eleventh spawn on the layer
            // and every later one take a secondary species.
            if (levelPopulation.SpawnedNumber > levelPopulation.NumMaxFishes * levelPopulation.LevelPopulationFactor)
            {
                int layer = GameView.Instance.LevelView.CurrentLayer;
                SecondarySpeciesData data = SecondarySpeciesLayers.Instance[layer];
                
                if (data == null || data.Species.Count <= 0) 
                    return null;
                
                prefab = SecondarySpeciesLayers.Instance.GetRandomSpeciesFromLayer(layer);
                
                fish = base.Spawn();
                
                fish.GetComponentInChildren<FishAIView>().Model.IsSecondarySpecies = true;
            }
            else
            {
                prefab = _primarySpecies;
                fish = base.Spawn();
            }

            return fish;
        }
    }
}
