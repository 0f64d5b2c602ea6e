/*
 * PlaneItems is a ScriptableObject asset holding a PlaneItemsData array and two hidden name
 * strings, and OnEnable guards it against a null array. Each PlaneItemsData record holds an id
 * name and a display name, a rarity int, a MaterialGroup value and a string array. It also has an
 * icon string, five fixed crafting item slots that each carry their own rarity int, and a sorting
 * number.
 */
using UnityEngine;
using System;
using Evdarel;

[Serializable]
public class PlaneItems : ScriptableObject {
  public PlaneItemsData[] dataArray;

  [HideInInspector]
  [SerializeField]
  public string SheetName = string.Empty;

  [HideInInspector]
  [SerializeField]
  public string WorksheetName = string.Empty;

  private void OnEnable() {
    if( dataArray == null ) {
      dataArray = (new PlaneItemsData[0]);
    }
  }
}


[Serializable]
public class PlaneItemsData  {
	[SerializeField]
	private string idname;
	public string Idname {
		get { return idname; }
		set { idname = value; }
	}

	[SerializeField]
	private string name;
	public string Name {
		get { return name; }
		set { name = value; }
	}

	[SerializeField]
	private int rarity;
	public int Rarity {
		get { return rarity; }
		set { rarity = value; }
	}

	[SerializeField]
	private MaterialGroup materialgroup;
	public MaterialGroup MATERIALGROUP {
		get { return materialgroup; }
		set { materialgroup = value; }
	}

	/// <summary>
	/// This field starts as an empty array, so a new record never returns null here, but the setter
	/// still accepts null. The getter hands out the stored array itself, so changing its elements
	/// changes the record.
	/// </summary>
	[SerializeField]
	private string[] unityarrayrecipie = new string[0];
	public string[] Unityarrayrecipie {
		get { return unityarrayrecipie; }
		set { unityarrayrecipie = value; }
	}

	[SerializeField]
	private string iconchain;
	public string Iconchain {
		get { return iconchain; }
		set { iconchain = value; }
	}

	/// <summary>
	/// There are exactly five numbered slot pairs. Adding a sixth needs a new field and property,
	/// and callers that want all slots must read each one by name.
	/// </summary>
	[SerializeField]
	private string craftingitem1;
	public string Craftingitem1 {
		get { return craftingitem1; }
		set { craftingitem1 = value; }
	}

	[SerializeField]
	private int ci1rarity;
	public int Ci1rarity {
		get { return ci1rarity; }
		set { ci1rarity = value; }
	}

	[SerializeField]
	private string craftingitem2;
	public string Craftingitem2 {
		get { return craftingitem2; }
		set { craftingitem2 = value; }
	}

	[SerializeField]
	private int ci2rarity;
	public int Ci2rarity {
		get { return ci2rarity; }
		set { ci2rarity = value; }
	}

	[SerializeField]
	private string craftingitem3;
	public string Craftingitem3 {
		get { return craftingitem3; }
		set { craftingitem3 = value; }
	}

	[SerializeField]
	private int ci3rarity;
	public int Ci3rarity {
		get { return ci3rarity; }
		set { ci3rarity = value; }
	}

	[SerializeField]
	private string craftingitem4;
	public string Craftingitem4 {
		get { return craftingitem4; }
		set { craftingitem4 = value; }
	}

	[SerializeField]
	private int ci4rarity;
	public int Ci4rarity {
		get { return ci4rarity; }
		set { ci4rarity = value; }
	}

	[SerializeField]
	private string craftingitem5;
	public string Craftingitem5 {
		get { return craftingitem5; }
		set { craftingitem5 = value; }
	}

	[SerializeField]
	private int ci5rarity;
	public int Ci5rarity {
		get { return ci5rarity; }
		set { ci5rarity = value; }
	}

	/// <summary>
	/// Sortingnr is only stored here, and nothing in this class orders dataArray by it.
	/// </summary>
	[SerializeField]
	private int sortingnr;
	public int Sortingnr {
		get { return sortingnr; }
		set { sortingnr = value; }
	}


}
