/*
 * A menu-creatable asset pairing a runtime platform with a list of Rewired button names and their
 * icon sprites.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName="Data", menuName = "VisualButtonMap", order = 1)]
public class VisualButtonMapData : ScriptableObject {

    public RuntimePlatform Platform;
    public List<ReWiredSpriteMapping> Mappings;
}

[System.Serializable]
public class ReWiredSpriteMapping {

    public string ReWiredButtonName;
    public Sprite Icon;

}
