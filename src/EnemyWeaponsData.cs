/*
 * EnemyWeapons is a ScriptableObject asset holding an EnemyWeaponsData array and hidden SheetName
 * and WorksheetName strings. Each record keeps an id and two floats behind pass-through
 * properties.
 */
using UnityEngine;
using System;

[Serializable]
public class EnemyWeapons : ScriptableObject {
  public EnemyWeaponsData[] dataArray;

  [HideInInspector]
  [SerializeField]
  public string SheetName = string.Empty;

  [HideInInspector]
  [SerializeField]
  public string WorksheetName = string.Empty;

  /// <summary>
  /// Unity calls OnEnable when the asset loads, and a null array becomes an empty one so loops see
  /// Length 0.
  /// </summary>
  private void OnEnable() {
    if( dataArray == null ) {
      dataArray = (new EnemyWeaponsData[0]);
    }
  }
}


[Serializable]
public class EnemyWeaponsData  {
	[SerializeField]
	private string id;
	public string ID {
		get { return id; }
		set { id = value; }
	}

	[SerializeField]
	private float desiredrange;
	public float Desiredrange {
		get { return desiredrange; }
		set { desiredrange = value; }
	}

	[SerializeField]
	private float desiredaccuracy;
	public float Desiredaccuracy {
		get { return desiredaccuracy; }
		set { desiredaccuracy = value; }
	}


}
