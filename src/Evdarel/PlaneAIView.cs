/*
 * Enemy plane view built on the generic AI view. It loads stats and a three-slot loot table from
 * sheet data, caches the plane's weapons on first use, and copies the model's rotation freeze onto
 * every weapon. A plane that enters a portal becomes kinematic and inactive until the next
 * LEVEL_RISE state moves it one layer up with full health. A LEVEL state destroys planes that are
 * not on the current layer. Each death raises a static event, and each hit first checks for
 * friends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel.AI.Personas;
using Evdarel.Items;
using UnityEngine;
using Evdarel.Helpers;

namespace Evdarel {
public class PlaneAIView<M, C> : AIView<M, C>, IPlaneAIView where M : PlaneAIModel where C : PlaneAIController<M>, new() {

	/// <summary>
	/// Stays null until the Weapons getter first reads it and fills it through AssignWeapons.
	/// </summary>
	List<IWeaponView> _weapons;
	public DetachableManager detachableManager;

    /// <summary>
    /// The event is static, so one subscription hears the death of every plane, not of one
    /// instance.
    /// </summary>
    public static event Action OnAllPlaneDeath;
	/// <summary>
	/// Set when a portal is entered and cleared by the next LEVEL_RISE state change.
	/// </summary>
	bool usedPortal;
	EnemiesData myData;
    public List<IWeaponView> Weapons
    {
        get
        {
            if (_weapons == null)
            {
                AssignWeapons();
            }
            return _weapons;
        }
    }
    public GameObject BlackAce => Model.BlackAce;
    public GameObject RedAce => Model.RedAce;
    #region DataSheetImplementation
    public override void SetUpDataFromGoogle()
	{
		myData = ItemManagerView.Instance.GetEnemyData(EnemyID);
		// Without sheet data the model keeps its serialized values and lootManager.dropItems is
		// left unchanged.
		if (myData == null)
		{
			Debug.LogError("No Data on GoogleSheet found for ID: " + EnemyID + " in Enemies Sheet.");
			return;
		}

		//Settings:
		Model.healthSystem.MaxHealth = myData.HP;
		Model.baseArmor = myData.Basearmor;
		Model.CanUsePortal = myData.Canuseportal;
		Model.IsInvulnerable = myData.Isinvulnerable;
		Model.speed = myData.Planespeed;


		//Loot:
		Loot[] drops = new Loot[3];
		drops[0] = new Loot();
		drops[1] = new Loot();
		drops[2] = new Loot();

		drops[0].lootID = myData.Normalcraftabledropid;
		drops[0].lootRarity = myData.Normalcraftabledroppercentage;
		drops[0].numberDroped = myData.Normalamountofcraftabledrops;
		drops[0].lootType = Loot.LootType.ITEM_FULLITEM;

		drops[1].lootID = myData.Rarecraftabledropid;
		drops[1].lootRarity = myData.Rarecraftabledroppercentage;
		drops[1].numberDroped = myData.Rareamountofcraftabledrops;
		drops[1].lootType = Loot.LootType.ITEM_FULLITEM;

		drops[2].lootID = "HEALTH"; //ID is irrelevant
		drops[2].lootRarity = myData.Healthdroppercent;
		drops[2].lootType = Loot.LootType.HEALTH;
		lootManager.dropItems = drops;

	}
	#endregion
    public void FreezeWeaponRotation()
    {
        Model.WeaponRotationFrozen = true;
        foreach(IWeaponView wpn in Weapons)
        {
            wpn.RotationFrozen = Model.WeaponRotationFrozen;
        }
    }
    public void UnfreezeWeaponRotation()
    {
        Model.WeaponRotationFrozen = false;
        foreach (IWeaponView wpn in Weapons)
        {
            wpn.RotationFrozen = Model.WeaponRotationFrozen;
        }
    }

    public override void Awake() {
		base.Awake();
        gameObject.tag = "Enemy";
        RegisterUpdate();

        // Caps the aim cone at a full circle; aim clamping uses half of this value on each side.
        if(Model.weaponRotationSpectrum > 360)
            Model.weaponRotationSpectrum = 360;

        // Setup runs without a null check, so detachableManager must be assigned before Awake.
        detachableManager.Setup(this);
        // Paired with RemoveOnGameStateChanged in OnDestroy.
        GameModel.AddOnGameStateChanged(OnGameStateChanged);
	}

	public override void OnDestroy()
	{
		GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
		base.OnDestroy();
	}

	public override void UsePortal(GameObject portal)
	{
		if (Model.CanUsePortal == false)
			return;
		

		PortalManagerView portalManager = portal.GetComponent<PortalManagerView>();
		AIRaycastPathfindingView pathfinding = GetComponent<AIRaycastPathfindingView>();
		// Without a pathfinding component the portal is ignored and the plane's state does not
		// change.
		if (pathfinding == null) return;
		// The plane stays kinematic and inactive during the portal animation; OnGameStateChanged
		// undoes this on LEVEL_RISE.
		usedPortal = true;
		IsReallyActive = false;
		GetComponent<Rigidbody>().isKinematic = true;
		portalManager.StartAnimation(pathfinding, 0, false);
	}

	public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e) {
		var currentState = e.Value;
		switch (currentState) {
			case GameModel.State.LEVEL:
				if (GameView.Instance.LevelView.CurrentLayer != this.currentLayer)
					Destroy(gameObject);
				break;
			case GameModel.State.LEVEL_RISE:
				if (usedPortal) {
					usedPortal = false;
					// The portal traveller joins the next layer, gets back full health, and
					// resumes physics and AI.
					currentLayer++;
					Model.healthSystem.Health = MaxHealth;
					GetComponent<Rigidbody>().isKinematic = false;
					IsReallyActive = true;
				}
				break;
		}
	}

    public override void ReleaseAttack()
    {
        for (int i = 0; i < Weapons.Count; i++)
        {
            Weapons[i].ShootTrigger(false, 1f);
        }
    }


	Vector3 WeaponLocalToGlobalDir(IWeaponView weapon)
	{
		return weapon.Transform.parent.TransformDirection(weapon.StartFowardInLocal);
	}

	void AssignWeapons()
	{
		// ToList makes a separate list, so RemoveWeapon changes only this cache and not the
		// GetWeapons source.
		_weapons = GetWeapons().ToList();
		foreach (var weapon in _weapons)
		{
			//This mostly just makes sure the model has the up to date position and orientation of the weapon
			weapon.Setup(WeaponModel.WeaponSlot.PRIMARY, weapon.Transform);
			weapon.SetOwner(this);
		}

	}
	public override void RemoveWeapon(IWeaponView wpn)
	{
		// Goes through the Weapons getter, so a removal before any other access builds the cache
		// first.
		Weapons.Remove(wpn);
	}

	public override void OnDeath() {
		// Subscribers are notified before the base death handling runs.
		OnAllPlaneDeath?.Invoke();
		base.OnDeath();
	}

	public override void GotAttackedBy(ISkyActorView attacker, float damage, bool overrideInvulnerability = false)
    {
        // The friend check runs before the base class applies the damage.
        CheckForFriends(500, Model.friendsType);
        base.GotAttackedBy(attacker, damage, overrideInvulnerability);
    }
    public override void ProcessPersonaAction() {
		base.ProcessPersonaAction();
	}

}
}
