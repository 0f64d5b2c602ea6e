/*
 * Stores a table of crafted-object rows as a Unity asset. CraftedObjects holds an array of
 * CraftedObjectsData entries plus two name strings hidden from the Inspector. Each entry keeps its
 * values in serialized private fields behind get/set properties: identifiers, rarity, group, a
 * recipe string array, an icon string, five crafting item slots each paired with a rarity, and a
 * sort number.
 */
using UnityEngine;

/// <summary>
/// CraftedObjects linker
/// </summary>
[System.Serializable]
public class CraftedObjects : ScriptableObject {
	public CraftedObjectsData[] dataArray;

	[HideInInspector][SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector][SerializeField]
	public string WorksheetName = string.Empty;

	private void OnEnable(){
		// A null array is replaced with an empty one, so readers of dataArray get zero rows rather
		// than null.
		if( dataArray == null ){
			dataArray = new CraftedObjectsData[ 0 ];
		}
	}
}

/// <summary>
/// CraftedObjects fields
/// </summary>
[System.Serializable]
public class CraftedObjectsData{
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
	private string[] unityarrayrecipie = new string[]{};
	public string[] Unityarrayrecipie{
		get{ return unityarrayrecipie; }
		set{ unityarrayrecipie = value; }
	}
	[SerializeField]
	private string iconchain;
	public string Iconchain{
		get{ return iconchain; }
		set{ iconchain = value; }
	}
	/// <summary>
	/// Slots 1 to 5 follow the same pattern: each item string is paired with the integer in the
	/// matching ciNrarity field.
	/// </summary>
	[SerializeField]
	private string craftingitem1;
	public string Craftingitem1{
		get{ return craftingitem1; }
		set{ craftingitem1 = value; }
	}
	/// <summary>
	/// Holds the rarity for craftingitem1; slots 2 to 5 pair their items the same way.
	/// </summary>
	[SerializeField]
	private int ci1rarity;
	public int Ci1rarity{
		get{ return ci1rarity; }
		set{ ci1rarity = value; }
	}
	[SerializeField]
	private string craftingitem2;
	public string Craftingitem2{
		get{ return craftingitem2; }
		set{ craftingitem2 = value; }
	}
	[SerializeField]
	private int ci2rarity;
	public int Ci2rarity{
		get{ return ci2rarity; }
		set{ ci2rarity = value; }
	}
	[SerializeField]
	private string craftingitem3;
	public string Craftingitem3{
		get{ return craftingitem3; }
		set{ craftingitem3 = value; }
	}
	[SerializeField]
	private int ci3rarity;
	public int Ci3rarity{
		get{ return ci3rarity; }
		set{ ci3rarity = value; }
	}
	[SerializeField]
	private string craftingitem4;
	public string Craftingitem4{
		get{ return craftingitem4; }
		set{ craftingitem4 = value; }
	}
	[SerializeField]
	private int ci4rarity;
	public int Ci4rarity{
		get{ return ci4rarity; }
		set{ ci4rarity = value; }
	}
	[SerializeField]
	private string craftingitem5;
	public string Craftingitem5{
		get{ return craftingitem5; }
		set{ craftingitem5 = value; }
	}
	[SerializeField]
	private int ci5rarity;
	public int Ci5rarity{
		get{ return ci5rarity; }
		set{ ci5rarity = value; }
	}
	/// <summary>
	/// Plain integer with no range check; any value, including zero or a negative one, is stored as
	/// given.
	/// </summary>
	[SerializeField]
	private int sortingnr;
	public int Sortingnr{
		get{ return sortingnr; }
		set{ sortingnr = value; }
	}

}
