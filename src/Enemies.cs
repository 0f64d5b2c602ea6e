/*
 * Stores EnemiesData rows as a Unity asset, with two hidden name strings; OnEnable turns a null
 * array into an empty one.
 */
using UnityEngine;

/// <summary>
/// Enemies linker
/// </summary>
[System.Serializable]
public class Enemies : ScriptableObject {
	public EnemiesData[] dataArray;

	[HideInInspector][SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector][SerializeField]
	public string WorksheetName = string.Empty;

	private void OnEnable(){
		if( dataArray == null ){
			dataArray = new EnemiesData[ 0 ];
		}
	}
}
