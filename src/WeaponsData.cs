/*
 * Holds one weapon's numbers and flags as Unity-serialized private fields. Each is exposed through
 * a property that reads and writes the field directly with no checks, so any value, negative or
 * out of range, passes through unchanged.
 */
using UnityEngine;
using System;

// One row of the Weapons sheet (Weapons.dataArray).
[Serializable]
public class WeaponsData  {
	/// <summary>
	/// The serialized field is lowercase id while the property is ID, so anything that serializes
	/// by field name sees id, not ID.
	/// </summary>
	[SerializeField] private string id;
	public string ID { get { return id; } set { id = value; } }
	[SerializeField] private int shopbuyprice;
	public int Shopbuyprice { get { return shopbuyprice; } set { shopbuyprice = value; } }
	[SerializeField] private int shopsellprice;
	public int Shopsellprice { get { return shopsellprice; } set { shopsellprice = value; } }
	[SerializeField] private int scrapprice;
	public int Scrapprice { get { return scrapprice; } set { scrapprice = value; } }
	[SerializeField] private int scraptocraft;
	public int Scraptocraft { get { return scraptocraft; } set { scraptocraft = value; } }
	[SerializeField] private int craftprice;
	public int Craftprice { get { return craftprice; } set { craftprice = value; } }
	[SerializeField] private int blueprintsellprice;
	public int Blueprintsellprice { get { return blueprintsellprice; } set { blueprintsellprice = value; } }
	/// <summary>
	/// A plain float with no clamping here; any range it must keep is left to the code that reads
	/// it.
	/// </summary>
	[SerializeField] private float blueprintprobability;
	public float Blueprintprobability { get { return blueprintprobability; } set { blueprintprobability = value; } }
	[SerializeField] private float recoilpersalve;
	public float Recoilpersalve { get { return recoilpersalve; } set { recoilpersalve = value; } }
	[SerializeField] private float cooldown;
	public float Cooldown { get { return cooldown; } set { cooldown = value; } }
	/// <summary>
	/// A WeaponsData made with new in code, rather than filled by deserialization, starts with
	/// every number at zero, every flag false and id null.
	/// </summary>
	[SerializeField] private bool holddown;
	public bool Holddown { get { return holddown; } set { holddown = value; } }
	[SerializeField] private int bulletspersalve;
	public int Bulletspersalve { get { return bulletspersalve; } set { bulletspersalve = value; } }
	[SerializeField] private float damageperbullet;
	public float Damageperbullet { get { return damageperbullet; } set { damageperbullet = value; } }
	[SerializeField] private float bulletspeed;
	public float Bulletspeed { get { return bulletspeed; } set { bulletspeed = value; } }
	[SerializeField] private float lifetime;
	public float Lifetime { get { return lifetime; } set { lifetime = value; } }
	/// <summary>
	/// Aoe and Aoerange are stored independently; nothing here ties a range to the flag being set.
	/// </summary>
	[SerializeField] private bool aoe;
	public bool Aoe { get { return aoe; } set { aoe = value; } }
	[SerializeField] private float aoerange;
	public float Aoerange { get { return aoerange; } set { aoerange = value; } }
	[SerializeField] private float impactforce;
	public float Impactforce { get { return impactforce; } set { impactforce = value; } }
	[SerializeField] private bool explodeondeath;
	public bool Explodeondeath { get { return explodeondeath; } set { explodeondeath = value; } }
}
