/*
 * Decides per layer whether a red or black ace spawns by rolling against that layer's probability
 * until the layer's cap is reached. Scenes reach it through the static instance. Each
 * AceSpawnSettings entry holds the inspector-set probabilities and caps, plus runtime counters
 * that ShouldISpawnRed and ShouldISpawnBlack raise only on a successful roll.
 */
using CydaNix.Util;
using System.Collections.Generic;
using UnityEngine;

public class AceManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first AceManager to run Awake; later ones leave it unchanged.
    /// </summary>
    public static AceManager instance;

    [Header("Spawn Settings")]
    public List<AceSpawnSettings> SpawnOnLayers;

    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
    }

    protected bool ShouldISpawn(int probability)
    {
        int roll = RealRandom.Next(0, 100);

        return roll < probability;
    }

    public bool ShouldISpawnRed(int Layer)
    {
       AceSpawnSettings settings = getAceSpawnSettings(Layer);
       // A missing layer or a reached cap returns false without rolling; e.g. with MaxRedAces 2,
       // every call after two successes fails.
       if( settings != null && settings.SpawnedRed < settings.MaxRedAces)
       {
            int roll = RealRandom.Next(0, 100);
            if(roll < settings.RedSpawnProbability)
            {
                settings.AddSpawnedRed();
                return true;
            }
       }
       else
       {
            return false;
       }



        return false;

    }

    AceSpawnSettings getAceSpawnSettings(int Layer)
    {
        // List.Find returns the first entry with a matching Layer, or null when none matches, so a
        // duplicated layer only ever uses its first entry.
        return SpawnOnLayers.Find(a => a.Layer.Equals(Layer));
    }

    public bool ShouldISpawnBlack(int Layer)
    {

        AceSpawnSettings settings = getAceSpawnSettings(Layer);
        if (settings != null && settings.SpawnedBlack < settings.MaxBlackAces)
        {
            int roll = RealRandom.Next(0, 100);
            if (roll < settings.BlackSpawnProbability)
            {
                settings.AddSpawnedBlack();
                return true;
            }
        }
        else
        {
            return false;
        }


        return false;
    }

}

[System.Serializable]
public class AceSpawnSettings
{
    public int Layer;

    [Range(0, 100)]
    public int RedSpawnProbability;
    public int MaxRedAces;

    [Range(0, 100)]
    public int BlackSpawnProbability;
    public int MaxBlackAces;

    /// <summary>
    /// The counters are private and unmarked, so Unity does not serialize them, and nothing here
    /// resets them.
    /// </summary>
    private int spawnedRed;
    public int SpawnedRed => spawnedRed;
    public void AddSpawnedRed()
    {
        spawnedRed++;
    }

    private int spawnedBlack;
    public int SpawnedBlack => spawnedBlack;
    public void AddSpawnedBlack()
    {
        spawnedBlack++;
    }

}
