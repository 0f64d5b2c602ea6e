using System;
using UnityEngine;

/// <summary>
/// Serializable lets Unity save these fields when nested in a serialized object.
/// </summary>
[Serializable]
public class MissionSettings
{
    public TutorialController.TutorialStateEnum mission;
    public TutorialTip[] tips;
    public String progressTitle;
    public GameObject[] buttonPrefabs;
}
