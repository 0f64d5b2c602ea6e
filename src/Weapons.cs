/*
 * ScriptableObject asset holding a WeaponsData array and two hidden name strings, whose OnEnable
 * turns a null array into an empty one.
 */
using UnityEngine;
using System;

[Serializable]
public class Weapons : ScriptableObject {
  public WeaponsData[] dataArray;

  [HideInInspector]
  [SerializeField]
  public string SheetName = string.Empty;

  [HideInInspector]
  [SerializeField]
  public string WorksheetName = string.Empty;

  private void OnEnable() {
    if( dataArray == null ) {
      dataArray = (new WeaponsData[0]);
    }
  }
}
