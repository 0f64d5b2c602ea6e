/*
 * Stores a table of material rows as a Unity asset: BaseMaterials holds an array of
 * BaseMaterialsData entries plus two name strings, and each entry keeps its values in serialized
 * private fields that are read and written through plain properties.
 */
using UnityEngine;

/// <summary>
/// BaseMaterials linker
/// </summary>
[System.Serializable]
public class BaseMaterials : ScriptableObject {
	public BaseMaterialsData[] dataArray;

	/// <summary>
	/// Both names are saved with the asset but hidden from the Inspector.
	/// </summary>
	[HideInInspector][SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector][SerializeField]
	public string WorksheetName = string.Empty;

	private void OnEnable(){
		// A null array is replaced with an empty one, so loops over dataArray see zero rows
		// instead of failing.
		if( dataArray == null ){
			dataArray = new BaseMaterialsData[ 0 ];
		}
	}
}

/// <summary>
/// BaseMaterials fields
/// </summary>
[System.Serializable]
public class BaseMaterialsData{
	[SerializeField]
	private string idname;
	public string Idname{
		get{ return idname; }
		set{ idname = value; }
	}
	[SerializeField]
	private string name;
	public string Name{
		get{ return name; }
		set{ name = value; }
	}
	[SerializeField]
	private int rarity;
	public int Rarity{
		get{ return rarity; }
		set{ rarity = value; }
	}
	[SerializeField]
	private MaterialGroup materialgroup;
	public MaterialGroup MATERIALGROUP{
		get{ return materialgroup; }
		set{ materialgroup = value; }
	}
	[SerializeField]
	private int lowestskylayer;
	public int Lowestskylayer{
		get{ return lowestskylayer; }
		set{ lowestskylayer = value; }
	}
	[SerializeField]
	private int sortingnr;
	public int Sortingnr{
		get{ return sortingnr; }
		set{ sortingnr = value; }
	}

}
