/*
 * Fish is a ScriptableObject asset that owns a FishData array and two serialized name strings
 * hidden from the inspector. Its OnEnable uses the same null-to-empty guard as the other asset
 * classes. Each FishData record stores its values in private serialized fields behind properties
 * that pass values through unchanged. ActorType and FishAIModel.FishRarity are defined outside
 * this file, so the values these two fields can hold are set there.
 */
using UnityEngine;
using System;
using Evdarel;

[Serializable]
public class Fish : ScriptableObject {
  public FishData[] dataArray;

  [HideInInspector]
  [SerializeField]
  public string SheetName = string.Empty;

  [HideInInspector]
  [SerializeField]
  public string WorksheetName = string.Empty;

  /// <summary>
  /// Replacing null with an empty array on enable lets readers use dataArray.Length without a null
  /// check.
  /// </summary>
  private void OnEnable() {
    if( dataArray == null ) {
      dataArray = (new FishData[0]);
    }
  }
}


[Serializable]
public class FishData  {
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

	[SerializeField]
	private int hp;
	public int HP {
		get { return hp; }
		set { hp = value; }
	}

	/// <summary>
	/// Speed and flee speed each come as a min and max pair, and nothing orders them. For example,
	/// Speedmin 3 with Speedmax 1 is stored as is.
	/// </summary>
	[SerializeField]
	private float speedmin;
	public float Speedmin {
		get { return speedmin; }
		set { speedmin = value; }
	}

	[SerializeField]
	private float speedmax;
	public float Speedmax {
		get { return speedmax; }
		set { speedmax = value; }
	}

	[SerializeField]
	private float fleespeedmin;
	public float Fleespeedmin {
		get { return fleespeedmin; }
		set { fleespeedmin = value; }
	}

	[SerializeField]
	private float fleespeedmax;
	public float Fleespeedmax {
		get { return fleespeedmax; }
		set { fleespeedmax = value; }
	}

	[SerializeField]
	private ActorType actortype;
	public ActorType ACTORTYPE {
		get { return actortype; }
		set { actortype = value; }
	}

	[SerializeField]
	private bool harpooncatch;
	public bool Harpooncatch {
		get { return harpooncatch; }
		set { harpooncatch = value; }
	}

	[SerializeField]
	private bool isinvulnerable;
	public bool Isinvulnerable {
		get { return isinvulnerable; }
		set { isinvulnerable = value; }
	}

	[SerializeField]
	private bool takesbumpdamage;
	public bool Takesbumpdamage {
		get { return takesbumpdamage; }
		set { takesbumpdamage = value; }
	}

	[SerializeField]
	private int bumpdamage;
	public int Bumpdamage {
		get { return bumpdamage; }
		set { bumpdamage = value; }
	}

	[SerializeField]
	private int worth;
	public int Worth {
		get { return worth; }
		set { worth = value; }
	}

	[SerializeField]
  private FishAIModel.FishRarity fishrarity;
	public FishAIModel.FishRarity FISHRARITY {
	  get { return fishrarity; }
		set { fishrarity = value; }
	}


}
