using CydaNix.Util;
using UnityEngine;

public class LayerBasedSpawnerGunmetal : LayerBasedSpawner
{
    //overrideable for specific determination within child classes
    protected override int DetermineActorSpawnLevel()
    {
        // While the persisted counter is above zero, a layer is forced by choosing uniformly from
        // SpawnOnLayers instead of rolling the probabilities, and the counter is decremented and
        // saved under "PP_FTGF".
        if (Evdarel.PlayerSettings.FIRST_TIME_GUNMETAL_FORCER > 0)
        {
            // SpawnOnLayers must not be empty here, otherwise the index is out of range.
            SpawnSettings mySpawnSettings = SpawnOnLayers[RealRandom.Next(0, SpawnOnLayers.Count)];
            
            Evdarel.PlayerSettings.FIRST_TIME_GUNMETAL_FORCER--;
            
            Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt(Evdarel.PlayerSettings.PPKEY_FIRST_TIME_GUNMETAL_FORCER,Evdarel.PlayerSettings.FIRST_TIME_GUNMETAL_FORCER);
            
            return mySpawnSettings.Layer;
        }
        else
        {
            return base.DetermineActorSpawnLevel();
        }
    }
}
