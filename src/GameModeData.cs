/*
 * ScriptableObject asset holding one game mode's settings, read through GameModeSettings.Current.
 * Most values are plain Inspector fields. The imposter getters pick the ImposterSet whose
 * QualityLevel matches Unity's current quality level name, falling back to the first set.
 * MaxImposterTextureSize further scales the chosen set's size to the screen width and rounds it to
 * a power of two.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adds a GameMode entry to Unity's Create asset menu, which creates an asset with this default
/// file name.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "Data", menuName = "GameMode", order = 1)]
public class GameModeData : UnityEngine.ScriptableObject
{
    public bool EnableArcadeMode = true;
    public bool ShowInGameTutorial;
    public bool ShowCraftingTutorial;
    public bool ShowExplicitTutorialButton;
    public bool ShowUpdatesStack;
    public bool ShowStoryScreen = true;

    public Evdarel.GameModel.State InitalGameState;

    public UnityEngine.LayerMask AIPathFindingRaycastMask;
    public bool DisplayOnGUI;

    [UnityEngine.Header("Imposter Settings")]
    public List<ImposterSet> ImposterConfigurations;

    [Tooltip("Boss Only Lives Once")]
    public bool BOLO;

    public TutorialStep[] TutorialSteps;

    [UnityEngine.Header("Level & SaveGame Settings")]
    public int MaxLevelsActive = 4;
    public string LevelPrefix = "DemoLevel";
    [Tooltip("Idle-Time in Seconds")]
    public float IdleTime = 120f;
    public float ProgressWipeInactivityTime = 240f;

    [UnityEngine.Header("Exhibition Reset")]
    public bool ExhibitionIdleReset;

    [Tooltip("Time-Limit in Seconds")]
    public float TimeLimit = 300f;
    /// <summary>
    /// Header attributes attach to the field that follows them, so in the Inspector TimeLimit
    /// appears under Exhibition Reset and the Game Time Limit heading starts at HasTimeLimit.
    /// </summary>
    [UnityEngine.Header("Game Time Limit")]
    public bool HasTimeLimit;

    public bool AllowHelpRequests = true;

    #region ItemSettings
    [UnityEngine.Header("(Base)Item Settings")]
    public string Start_Chassis;
    public string Start_Engine;
    public string Start_Wings;
    public string Start_Skin;
    public string Start_Primary_Weapon;
    public string Start_Alternate_Weapon;
    public string Start_Secondary_Weapon;
    public List<string> AdditionlStartingItems;
    #endregion

    #region BossCamSettings
    public float TargetTimeScale = 0.2f;
    public float BossCamMinDistance = 30f;
    /// <summary>
    /// Likewise, TargetTimeScale and BossCamMinDistance appear under the item settings heading, and
    /// this heading starts at TransitionDelay.
    /// </summary>
    [UnityEngine.Header("Boss Camera Settings")]
    public float TransitionDelay;
    public float TransitionDurationIn;
    public UnityEngine.AnimationCurve TransitionEasingIn;
    public float SlowMoDuration;
    public float TransitionDurationOut;
    public UnityEngine.AnimationCurve TransitionEasingOut;
    #endregion

    #region ImposterSettingsGetter

    /// <summary>
    /// Every imposter getter repeats the quality-level lookup with no caching, so a quality change
    /// applies on the next read.
    /// </summary>
    public bool EnableImposter
    {
        get
        {
            return GetAppropriateImposterSet().EnableImposter;
        }
    }

    public Imposter.ImposterLodMethod ImposterLoDMethod
    {
        get
        {
            return GetAppropriateImposterSet().ImposterLoDMethod;
        }
    }

    public float ImposterDistance
    {
        get
        {
            if(ImposterLoDMethod == Imposter.ImposterLodMethod.ByDistance)
                return GetAppropriateImposterSet().ImposterDistance;
            else
                return GetAppropriateImposterSet().ImposterDistance; 
        }
    }

    public float ImposterMinDistance
    {
        get
        {
            return GetAppropriateImposterSet().ImposterMinDistance;
        }
    }

    public int MaxImposterTextureSize
    {
        get
        {
            return CalculateProportialTextureSize(GetAppropriateImposterSet().MaxImposterTextureSize);
        }
    }

    public float AngleTolerance
    {
        get
        {
            return GetAppropriateImposterSet().AngleTolerance;
        }
    }

    public bool CastShadow
    {
        get
        {
            return GetAppropriateImposterSet().CastShadow;
        }
    }

    public bool DisableOnPause
    {
        get
        {
            return GetAppropriateImposterSet().DisableOnPause;
        }
    }

    private ImposterSet GetAppropriateImposterSet()
    {
        string qualityLevelName = UnityEngine.QualitySettings.names[UnityEngine.QualitySettings.GetQualityLevel()];
        // Exact, case-sensitive string match against the name QualitySettings reports for the
        // active level.
        ImposterSet imposterSet = ImposterConfigurations.Find(imp => imp.QualityLevel.Equals(qualityLevelName));

        // With no match the first entry is used, so the list needs at least one set or the indexer
        // throws.
        if (imposterSet != null)
            return imposterSet;
        else
            return ImposterConfigurations[0];
    }

    /// <summary>
    /// Scales a size authored for a 1920-pixel-wide screen to the current width, rounds it up to
    /// the next power of two and clamps it to 32..512. Example: 512 at width 800 gives 213.3, log2
    /// about 7.74, ceiling 8, so 256.
    /// </summary>
    private int CalculateProportialTextureSize(float normalizedTextureSize)
    {
        int curScreenWidth = UnityEngine.Screen.width;
        float textureSize = (normalizedTextureSize / 1920.0f) * curScreenWidth;
        float facNormalizedTextureSize = UnityEngine.Mathf.Pow(2, UnityEngine.Mathf.Ceil(UnityEngine.Mathf.Log(textureSize) / UnityEngine.Mathf.Log(2)));
        // A size of zero gives Log of zero, negative infinity, so Pow returns 0 and this clamp
        // lifts it to 32.
        if (facNormalizedTextureSize < 32)
        {
            facNormalizedTextureSize = 32;
        }
        if (facNormalizedTextureSize > 512)
        {
            facNormalizedTextureSize = 512;
        }
        return UnityEngine.Mathf.RoundToInt(facNormalizedTextureSize);
    }

    #endregion
}

[System.Serializable]
public class ImposterSet
{
    /// <summary>
    /// Must equal one of QualitySettings.names for GetAppropriateImposterSet to choose this set.
    /// </summary>
    public string QualityLevel;

    public bool EnableImposter = false;
    public Imposter.ImposterLodMethod ImposterLoDMethod = Imposter.ImposterLodMethod.ByDistance;
    public float ImposterDistance = 150f;
    public float ImposterMinDistance;
    public int MaxImposterTextureSize = 512;
    public float AngleTolerance = 1.5f;
    public bool CastShadow;
    public bool DisableOnPause = true;

}

[System.Serializable]
public class TutorialStep
{
    public int LevelLayer;
    public float DisplayDuration;
    public UnityEngine.Sprite Image;
}
