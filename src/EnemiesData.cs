/*
 * Holds one record of values in private fields marked SerializeField, so Unity's serializer stores
 * the fields while the public properties, which it ignores, read and write them with no checks.
 * The class is a plain Serializable type rather than a ScriptableObject, so it is saved only as
 * part of some other serialized object, such as an element of an array field. Weapon, Damageshot
 * and the two craftable drop id strings are plain text, and nothing here checks them against other
 * data.
 */
using UnityEngine;
using System;

[Serializable]
public class EnemiesData  {
	/// <summary>
	/// Serialized data is matched to field names, so renaming id or any other field below stops
	/// previously saved values from loading into it. The property names can change freely.
	/// </summary>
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
	/// Any int is accepted, including zero or negative values, because the setter does no clamping.
	/// </summary>
	[SerializeField]
	private int hp;
	public int HP {
		get { return hp; }
		set { hp = value; }
	}

	[SerializeField]
	private bool canuseportal;
	public bool Canuseportal {
		get { return canuseportal; }
		set { canuseportal = value; }
	}

	[SerializeField]
	private float maxturnangle;
	public float Maxturnangle {
		get { return maxturnangle; }
		set { maxturnangle = value; }
	}

	/// <summary>
	/// Minspeed and Maxspeed are independent values. Nothing keeps Minspeed at or below Maxspeed,
	/// so a setter call can leave them crossed.
	/// </summary>
	[SerializeField]
	private float minspeed;
	public float Minspeed {
		get { return minspeed; }
		set { minspeed = value; }
	}

	[SerializeField]
	private float maxspeed;
	public float Maxspeed {
		get { return maxspeed; }
		set { maxspeed = value; }
	}

	[SerializeField]
	private float maxaccel;
	public float Maxaccel {
		get { return maxaccel; }
		set { maxaccel = value; }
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
	private bool alwaysprocess;
	public bool Alwaysprocess {
		get { return alwaysprocess; }
		set { alwaysprocess = value; }
	}

	[SerializeField]
	private float healthbarsize;
	public float Healthbarsize {
		get { return healthbarsize; }
		set { healthbarsize = value; }
	}

	[SerializeField]
	private float healthbarthickness;
	public float Healthbarthickness {
		get { return healthbarthickness; }
		set { healthbarthickness = value; }
	}

	[SerializeField]
	private float healthbarlinearsegmentpadding;
	public float Healthbarlinearsegmentpadding {
		get { return healthbarlinearsegmentpadding; }
		set { healthbarlinearsegmentpadding = value; }
	}

	[SerializeField]
	private int basearmor;
	public int Basearmor {
		get { return basearmor; }
		set { basearmor = value; }
	}

	[SerializeField]
	private string weapon;
	public string Weapon {
		get { return weapon; }
		set { weapon = value; }
	}

	[SerializeField]
	private string damageshot;
	public string Damageshot {
		get { return damageshot; }
		set { damageshot = value; }
	}

	[SerializeField]
	private float planespeed;
	public float Planespeed {
		get { return planespeed; }
		set { planespeed = value; }
	}

	[SerializeField]
	private string normalcraftabledropid;
	public string Normalcraftabledropid {
		get { return normalcraftabledropid; }
		set { normalcraftabledropid = value; }
	}

	/// <summary>
	/// Percentages are stored as whole ints with no range check, so 150 or -5 is kept as given.
	/// </summary>
	[SerializeField]
	private int normalcraftabledroppercentage;
	public int Normalcraftabledroppercentage {
		get { return normalcraftabledroppercentage; }
		set { normalcraftabledroppercentage = value; }
	}

	[SerializeField]
	private int normalamountofcraftabledrops;
	public int Normalamountofcraftabledrops {
		get { return normalamountofcraftabledrops; }
		set { normalamountofcraftabledrops = value; }
	}

	[SerializeField]
	private string rarecraftabledropid;
	public string Rarecraftabledropid {
		get { return rarecraftabledropid; }
		set { rarecraftabledropid = value; }
	}

	[SerializeField]
	private int rarecraftabledroppercentage;
	public int Rarecraftabledroppercentage {
		get { return rarecraftabledroppercentage; }
		set { rarecraftabledroppercentage = value; }
	}

	[SerializeField]
	private int rareamountofcraftabledrops;
	public int Rareamountofcraftabledrops {
		get { return rareamountofcraftabledrops; }
		set { rareamountofcraftabledrops = value; }
	}

	[SerializeField]
	private int averagecash;
	public int Averagecash {
		get { return averagecash; }
		set { averagecash = value; }
	}

	/// <summary>
	/// Like every field here, these start at 0 in a newly constructed instance until a value is
	/// assigned or deserialized.
	/// </summary>
	[SerializeField]
	private int healthdrop;
	public int Healthdrop {
		get { return healthdrop; }
		set { healthdrop = value; }
	}

	[SerializeField]
	private int healthdroppercent;
	public int Healthdroppercent {
		get { return healthdroppercent; }
		set { healthdroppercent = value; }
	}


}
