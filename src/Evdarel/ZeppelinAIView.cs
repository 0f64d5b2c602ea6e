using System.Collections.Generic;
using UnityEngine;
using Evdarel.Items;

namespace Evdarel
{
	/// <summary>
	/// Boss airship view. It sorts its guns into four facing groups, fires the groups that have
	/// foes in their sector, and swaps guns and escort spawns per stage.
	/// </summary>
	public class ZeppelinAIView : AIView<ZeppelinAIModel, ZeppelinAIController>
	{
		/// <summary>
		/// The four group arrays are built together on first read of any group property. All four
		/// stay null until one getter runs.
		/// </summary>
		private IWeaponView[] _frontWeapons;
		public IWeaponView[] FrontWeapons
		{
			get
			{
				if (_frontWeapons == null)
				{
					AssignWeapons();
				}
				return _frontWeapons;
			}
			set
			{
				_frontWeapons = value;
			}
		}
		private IWeaponView[] _rightWeapons;
		public IWeaponView[] RightWeapons
		{
			get
			{
				if (_rightWeapons == null)
				{
					AssignWeapons();
				}
				return _rightWeapons;
			}
			set
			{
				_rightWeapons = value;
			}
		}
		private IWeaponView[] _leftWeapons;
		public IWeaponView[] LeftWeapons
		{
			get
			{
				if (_leftWeapons == null)
				{
					AssignWeapons();
				}
				return _leftWeapons;
			}
			set
			{
				_leftWeapons = value;
			}
		}
		private IWeaponView[] _backWeapons;

		public IWeaponView[] BackWeapons
		{
			get
			{
				if (_backWeapons == null)
				{
					AssignWeapons();
				}
				return _backWeapons;
			}
			set
			{
				_backWeapons = value;
			}
		}

        public CustomParentPlaneSpawner planeSpawner;
        public Transform[] planeStagePrefabs;
        public DetachableManager myDetachableManager;

		/// <summary>
		/// Forces the "Enemy" tag at startup. The DetachableManager must be assigned in the scene,
		/// or Setup throws.
		/// </summary>
		public override void Awake()
		{
			base.Awake();
			this.gameObject.tag = "Enemy";
			RegisterUpdate();
			myDetachableManager.Setup(this);
			string myName = GetComponentInChildren<EnemyNotifier>().DisplayName;
			if (myName == string.Empty)
			{
				myName = this.gameObject.name;
			}
		}

		public override void OnEnable()
		{
			base.OnEnable();
			// Enabling always restores the stage 0 escort settings, so stage data arrays need at
			// least one entry.
			InitiateStageEnemies(0);
		}
		//Assign the weapons depending on where they are on the ship
		private void AssignWeapons()
		{
			//List of all weapons
			IWeaponView[] allWeps = GetWeapons();
			//4 different Lists for the 4 diffrent directions the weapons of the ship might have
			List<IWeaponView> frontTemp = new List<IWeaponView>();
			List<IWeaponView> rightTemp = new List<IWeaponView>();
			List<IWeaponView> leftTemp = new List<IWeaponView>();
			List<IWeaponView> backTemp = new List<IWeaponView>();
			//Sort the Weapons into the Groups with this loop
			foreach (IWeaponView wep in allWeps)
			{   
				//If an angle between the weapon and forward is < 45 it must be in the front-group (aka minus)
				var angle = Vector3.Angle(this.transform.forward, wep.Transform.position - this.transform.position);
				// The limits are strict, so a weapon at exactly 45° or 135° falls through to the
				// side test.
				if (angle < 45f)
				{
					frontTemp.Add(wep);
				}
					//If an angle between the weapon and forward is > 135 it must be in the back-group (aka maxus)
				else if ( angle > 135f)
				{
					backTemp.Add(wep);
				}
					//Else use the cross product to find out wether its to the left(y <0) or right(y >0)
				else
				{
					var relative = wep.Transform.position - this.transform.position;
					// With Unity's left-handed axes, forward × offset points up for offsets to the
					// right. A dot of exactly 0 counts as left.
					var cross = Vector3.Cross(this.transform.forward, relative);
					var dot = Vector3.Dot(cross, Vector3.up);
					if (dot > 0)
					{
						rightTemp.Add(wep);
					}
					else
					{
						leftTemp.Add(wep);
					}
				}
				//Set up the weapon and make this ship its owner
				wep.Setup(WeaponModel.WeaponSlot.PRIMARY, wep.Transform);
				wep.SetOwner(this);
			}
			//Assign the weapons to the private Lists
			FrontWeapons = frontTemp.ToArray();
			BackWeapons = backTemp.ToArray();
			RightWeapons = rightTemp.ToArray();
			LeftWeapons = leftTemp.ToArray();
		}
		//Shoot?
		public override void AttackTarget()
		{
			base.AttackTarget();
			// The controller writes the Shoot flags into the Model. The flags must be set before
			// they are read below.
			var enemies = GetEnemiesInRange();	//a List of all Enemies
			List<Vector3> enemyPos = new List<Vector3>();	//another List, this time of Vector3
			for (int i = 0; i < enemies.Count; i++)
			{
				enemyPos.Add(enemies[i].myTransform.position);	//Adding all Positions of the enemy Objects to the enemyPos list
			}
			Controller.IsEnemyInRange(this.transform.position, this.transform.forward, enemyPos.ToArray());
			// Several groups can fire in the same call if foes sit in several sectors.
			if (Model.ShootFront)	//Shoot all the weapons of a Group, once a boolean in the AIModel is set true
			{
				ShootWeapons(FrontWeapons);
			}
			if (Model.ShootRight)
			{
				ShootWeapons(RightWeapons);
			}
			if (Model.ShootBack)
			{
				ShootWeapons(BackWeapons);
			}
			if (Model.ShootLeft)
			{
				ShootWeapons(LeftWeapons);
			}
			
		}
		//This is separated to make the Code more clean as we have 4 identical if-Statements.
		private void ShootWeapons(IWeaponView[] weaponArray)
		{
			for (int i = 0; i < weaponArray.Length; i++)
			{
                // Trigger down then up within the same call gives one pulse per attack rather than
                // a held trigger.
                weaponArray[i].ShootTrigger(true, 1f, false);
                weaponArray[i].ShootTrigger(false, 1f, false);
            }
		}
		public override void OnDeath()
		{
			var loot = lootManager.GetLoot();
			var distanceFromCenter = 2f;
			var lootCount = 3;
			for (int i = 0; i < loot.Prefabs.Length; i++)
			{
				var pos = this.transform.position;
				// Three drops per ring, offset by half a slot per ring. For example, i=0..2 land
				// at 60°, 180° and 300° at 2 units, and i=3..5 land at 120°, 240° and 360° at 4
				// units. i/lootCount is integer division, so Floor changes nothing.
				var dirInCircle = Quaternion.AngleAxis(((360 / lootCount) * i) + ((360 / lootCount) / 2) * (Mathf.Floor(i / lootCount) + 1), Vector3.up) * this.transform.forward;
				pos += dirInCircle.normalized * distanceFromCenter * (Mathf.Floor(i / lootCount) + 1);

				Transform item = null;
				if (loot.Type == Loot.LootType.ITEM_FULLITEM)
				{
					// Full items spawn the shared generic prefab. The specific prefab is handed
					// over below as an override.
					item = Instantiate(ItemManagerView.Instance.GenericItemPrefab, pos, Quaternion.identity);
				}
				else
				{
					item = Instantiate(loot.Prefabs[i], pos, Quaternion.identity);
				}

                PickupView pickupView = item.GetComponent<PickupView>();
                if (pickupView != null)
                {
                    // Only when the loot prefab differs from the generic one is it passed as the
                    // visual override.
                    if (loot.Type == Loot.LootType.ITEM_FULLITEM && loot.Prefabs[i].name != ItemManagerView.Instance.GenericItemPrefab.name)
                    {
                        pickupView.SetupLootOverride(loot.Type, loot.ID, loot.Prefabs[i].gameObject);
                    }
                    else
                    {
                        pickupView.SetupLoot(loot.Type, loot.ID);
                    }
                }
				else
				{
					Debug.LogError("Wanted to SetupLoot on: " + item + " but it has no PickupView!");
				}
			}

            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.NukeExplode, this.transform.position, null);

            // Loot and the explosion are spawned before the base death handling runs.
            base.OnDeath();
			string myName = GetComponentInChildren<EnemyNotifier>().DisplayName;
			GameView.Instance.GameStatusManager.AddDefeatedBoss(myName);
            // Only a boss whose model has this flag ends the match in a win.
            if (Model.isGameOverModel)
            {
                GameView.Instance.SetGameState(GameModel.State.GAME_WON);
            }
		}
		//switch weapons and enemies when the Stage changes
		public override void OnStageChanged()
		{
			// Stage numbers start at 1 and map to data index stage-1. Other stage values change
			// nothing.
			if (Model.CurrentStage == 1)
			{
				InitiateStage(0);
			}
			else if (Model.CurrentStage == 2)
			{
				InitiateStage(1);
			}
			else if (Model.CurrentStage == 3)
			{
				InitiateStage(2);
			}
		}
		/// <summary>
		/// Each weaponStages* and spawn array needs an entry for stagenumber. An unknown item ID
		/// leaves wpn null and throws on the field access.
		/// </summary>
		private void InitiateStage(int stagenumber)
		{
			RepositoryItem wpn1 = GameView.Instance.Inventory.GetItemByID(Model.weaponStagesFront[stagenumber]);
			// The group properties are passed, so the groups are built on demand if a stage
			// changes before any getter has run.
			ReplaceWeapons(FrontWeapons, wpn1.prefab, wpn1.model.gamePrefab);
			RepositoryItem wpn2 = GameView.Instance.Inventory.GetItemByID(Model.weaponStagesBack[stagenumber]);
			ReplaceWeapons(BackWeapons, wpn2.prefab, wpn2.model.gamePrefab);
			RepositoryItem wpn3 = GameView.Instance.Inventory.GetItemByID(Model.weaponStagesLeft[stagenumber]);
			ReplaceWeapons(LeftWeapons, wpn3.prefab, wpn3.model.gamePrefab);
			RepositoryItem wpn4 = GameView.Instance.Inventory.GetItemByID(Model.weaponStagesRight[stagenumber]);
			ReplaceWeapons(RightWeapons, wpn4.prefab, wpn4.model.gamePrefab);

            InitiateStageEnemies(stagenumber);
        }

        private void InitiateStageEnemies(int stagenumber)
        {
            planeSpawner.useAutomaticSpawning = Model.spawningForStages[stagenumber];
            planeSpawner.spawnRate = Model.spawnRatesForStages[stagenumber];
            // Only slot 0 of the spawner's prefab list is swapped, so any other slots keep their
            // prefabs.
            planeSpawner.planePrefabs[0] = planeStagePrefabs[stagenumber];
        }

        private void ReplaceWeapons(IWeaponView[] weaponList, Transform newPrefab, Transform visual)
		{
			//loop through whole list
			for (int i = weaponList.Length - 1; i >= 0; i--)
			{   //instantiate a new transform at position of current weapon
				//new weapon is the transform of the new weapon
				if (weaponList[i].Transform == null)
				{
					continue;
				}
				Transform newWeapon = Instantiate(newPrefab, weaponList[i].Transform.position, weaponList[i].Transform.rotation);
				IWeaponView wpn = newWeapon.GetComponent<IWeaponView>();

				//instantiating the temporary visualization
				GameObject visu = GameObject.Instantiate(visual.gameObject, weaponList[i].Transform.position, weaponList[i].Transform.rotation);
				// The visual is scaled 2x in world space before it is parented.
				visu.transform.localScale = new Vector3(2f, 2f, 2f);

				if (wpn != null)
				{
					//setting the position and parent of the new weapon
					newWeapon.SetParent(weaponList[i].Transform.parent);

					//setting the parent of the visualization as the new weapon
					visu.transform.SetParent(newWeapon);

					//Removing the weapon that will be replaced and 
					//adding the new weaponView to that position in the list 
					weaponList[i].DestroyWeapon();
					// The array is changed in place, so the matching group property sees the new
					// weapon.
					weaponList[i] = wpn;
                    wpn.Setup(WeaponModel.WeaponSlot.PRIMARY, wpn.Transform);
					wpn.SetOwner(this);
				}
				else
				{
					// When the prefab has no IWeaponView, the spawned object and its visual stay
					// in the scene and the old weapon remains.
					Debug.LogError("Wanted to replace Weapon but new Weapon has no IWeaponView: " + newWeapon);
				}
			}
		}
		public override void OnCollisionEnter(Collision other)
		{
			base.OnCollisionEnter(other);
			// Only Player-tagged actors that carry an ISkyActorView count as attackers for contact
			// damage.
			if (other.gameObject.GetComponent<ISkyActorView>() != null && other.gameObject.tag.Equals("Player"))
			{
				Model.CurrentPersona.GotAttackedBy(other.gameObject.GetComponent<ISkyActorView>(), Model.DefaultCollisionDamage);
			}
		}
	}

}
