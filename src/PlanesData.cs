/*
 * Planes is a ScriptableObject asset holding a PlanesData array plus two serialized name strings
 * hidden in the inspector. OnEnable swaps a null array for an empty one. Each PlanesData record
 * keeps an id, a name, an HP value and a set of price and scrap ints. These sit in serialized
 * private fields behind pass-through properties.
 */
using UnityEngine;
using System;

[Serializable]
public class Planes : ScriptableObject {
  public PlanesData[] dataArray;

  [HideInInspector]
  [SerializeField]
  public string SheetName = string.Empty;

  [HideInInspector]
  [SerializeField]
  public string WorksheetName = string.Empty;

  /// <summary>
  /// Because the array is empty rather than null, code can loop over dataArray directly after the
  /// asset loads.
  /// </summary>
  private void OnEnable() {
    if( dataArray == null ) {
      dataArray = (new PlanesData[0]);
    }
  }
}


[Serializable]
public class PlanesData  {
	[SerializeField]
	private string id;
	public string ID {
		get { return id; }
		set { id = value; }
	}

	[SerializeField]
	private string name;
	public string Name {
		get { return name; }
		set { name = value; }
	}

	/// <summary>
	/// Every price field is an independent int and none is computed from another here.
	/// Shopsellpricenetto and Shopsellpricefullscrap keep whatever was stored, even if the other
	/// prices change.
	/// </summary>
	[SerializeField]
	private int craftprice;
	public int Craftprice {
		get { return craftprice; }
		set { craftprice = value; }
	}

	[SerializeField]
	private int scraptocraft;
	public int Scraptocraft {
		get { return scraptocraft; }
		set { scraptocraft = value; }
	}

	[SerializeField]
	private int shopbuyprice;
	public int Shopbuyprice {
		get { return shopbuyprice; }
		set { shopbuyprice = value; }
	}

	[SerializeField]
	private int shopsellprice;
	public int Shopsellprice {
		get { return shopsellprice; }
		set { shopsellprice = value; }
	}

	[SerializeField]
	private int scrapprice;
	public int Scrapprice {
		get { return scrapprice; }
		set { scrapprice = value; }
	}

	[SerializeField]
	private int blueprintsellprice;
	public int Blueprintsellprice {
		get { return blueprintsellprice; }
		set { blueprintsellprice = value; }
	}

	[SerializeField]
	private int shopsellpricenetto;
	public int Shopsellpricenetto {
		get { return shopsellpricenetto; }
		set { shopsellpricenetto = value; }
	}

	[SerializeField]
	private int shopsellpricefullscrap;
	public int Shopsellpricefullscrap {
		get { return shopsellpricefullscrap; }
		set { shopsellpricefullscrap = value; }
	}

	[SerializeField]
	private int hp;
	public int HP {
		get { return hp; }
		set { hp = value; }
	}

	[SerializeField]
	private int shopdiscountprice;
	public int Shopdiscountprice {
		get { return shopdiscountprice; }
		set { shopdiscountprice = value; }
	}


}
