/*
 * Keeps the health pack settings for each layer and, when a level starts, leaves only a random
 * subset of the triggers on that layer active. Triggers register themselves by layer index in
 * their Start. On a LEVEL state that was not reached from a pause-like state, the manager disables
 * every trigger on the current layer, then enables and initializes HealthPackCount distinct random
 * ones.
 */
using System;
using System.Collections.Generic;
using Evdarel;
using CydaNix.Util;
using UnityEngine;
using Random = UnityEngine.Random;

public class HealthPackTriggerManager : MonoBehaviour
{
    [Header("Spawn Settings")]
    public List<HealthPackSpawnSettings> SpawnOnLayers;
    public float ParableFlyDuration = 1;
    public float WaitBeforeThrow = 0.5f;
    [Header("Throw out Settings")]
    public bool ThrowIntoFlyDir;
    [Range(0f, 30f)]
    public float HeightOffset = 10;
    [Range(2f, 50f)]
    public float MinDistance = 20;
    [Range(3f, 50f)]
    public float MaxDistance = 35;
    public AnimationCurve Parable;
    public AnimationCurve ThrowEasing;

    private static HealthPackTriggerManager _instance;
    public static HealthPackTriggerManager Instance
    {
        get
        {
            return _instance;
        }
    }
    void Awake()
    {
        // The first instance to wake becomes Instance; later ones leave it unchanged.
        if (_instance == null)
        {
            _instance = this;
        }

    }



    public void RegisterHealthPack(HealthPackTrigger hpt, int layer)
    {
        // A trigger whose layer has no settings entry is dropped; when two entries share a layer,
        // only the first one receives it.
        var hpss = SpawnOnLayers.Find(sLayer => sLayer.Layer == layer);
        if (hpss != null)
            hpss.HealthPacksOnLayer.Add(hpt);
    }


    private void OnEnable()
    {
        // The manager is subscribed only while enabled, so a disabled manager makes no selection.
        GameModel.AddOnGameStateChanged(OnGameStateChanged);
    }

    private void OnDisable()
    {
        GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
    }

    public void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
    {
        switch (e.Value)
        {
            case GameModel.State.LEVEL:

                // Returning to LEVEL from pause, screenshot or options keeps the current selection
                // instead of drawing a new one.
                if (GameView.Instance.LastState != GameModel.State.PAUSE &&
                    GameView.Instance.LastState != GameModel.State.SCREENSHOT_SCREEN &&
                    GameView.Instance.LastState != GameModel.State.OPTIONS &&
                    GameView.Instance.LevelView != null)
                {
                    HealthPackSpawnSettings tempHpss = SpawnOnLayers.Find(sLayer =>
                        sLayer.Layer == GameView.Instance.LevelView.CurrentLayer);
                    ClearUnusedHealthPacks(tempHpss);
                }
                break;

                case GameModel.State.PAUSE:
                case GameModel.State.STORY_SCREEN:
                break;
        }
    }

    private void ClearManager()
    {
        foreach (var s in SpawnOnLayers)
        {
            s.HealthPacksOnLayer.Clear();
        }
    }

    private void ClearUnusedHealthPacks(HealthPackSpawnSettings hpss)
    {
        if (hpss == null || hpss.HealthPacksOnLayer.Count <= 0)
        {
            return;
        }

        int rndIndex = RealRandom.Next(0, hpss.HealthPacksOnLayer.Count);

        // Clamps the stored setting to the registered count, so 5 with 3 triggers becomes 3 and
        // the loop can finish.
        if (hpss.HealthPackCount > hpss.HealthPacksOnLayer.Count)
            hpss.HealthPackCount = hpss.HealthPacksOnLayer.Count;

        if (hpss.HealthPacksOnLayer.Count > 0)
            foreach (HealthPackTrigger hpt in hpss.HealthPacksOnLayer)
            {
                if (hpt != null)
                    hpt.enabled = false;
            }

        List<int> alreadyUsedIndices = new List<int>();

        for (int i = 0; i < hpss.HealthPackCount; i++)
        {
            rndIndex = RealRandom.Next(0, hpss.HealthPacksOnLayer.Count);
            if (hpss.HealthPacksOnLayer[rndIndex] == null)
                continue;

            // A repeated index undoes the step with i-- and draws again; a null entry is skipped
            // without a retry, so fewer than HealthPackCount triggers may end up enabled.
            if (!alreadyUsedIndices.Contains(rndIndex))
            {
                alreadyUsedIndices.Add(rndIndex);
                hpss.HealthPacksOnLayer[rndIndex].enabled = true;
                hpss.HealthPacksOnLayer[rndIndex].Ini();
            }
            else
                i--;
        }
    }
}

[Serializable]
public class HealthPackSpawnSettings
{
    public int Layer;
    [Range(0,100)]
    public int HealthPackCount;

    public List<HealthPackTrigger> HealthPacksOnLayer;

    /// <summary>
    /// Creating the list here keeps RegisterHealthPack from meeting null on a fresh entry.
    /// </summary>
    public HealthPackSpawnSettings()
    {
        HealthPacksOnLayer = new List<HealthPackTrigger>();
    }
}
