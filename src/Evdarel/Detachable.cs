/*
 * A Unity component for a part mounted on a sky actor that a harpoon can hook and tear off. Setup
 * links the part to its manager and owner, picks a drop behaviour from the type, prunes child
 * mount models and adds the part's mass to the owner's rigidbody. Once Attach stores a harpoon,
 * OnFixedUpdate adds force on each physics step while the harpoon pulls, tints the highlight from
 * yellow towards red, and calls Detach when the total reaches breakforce. Detach takes the mass
 * back, releases any weapon, optionally damages the owner, then drags or destroys the part and
 * raises events.
 */
using System;
using Evdarel;
using Evdarel.Effects;
using BlindHighlighter = Evdarel.Effects.BlindHighlighter;
using UnityEngine;
using System.Collections;

namespace Evdarel
{
	[RequireComponent(typeof(Rigidbody))]
	public class Detachable : MonoListener
	{
		/// <summary>
		/// Setup picks this from the type, and Detach uses it to decide whether the part stays on
		/// the rope as a free physics object or is destroyed.
		/// </summary>
		public enum BehaviourOnDrop
		{
			DESTROY,
			DRAGGABLE,
			DELAYED_DESTROY,
		}

		/// <summary>
		/// Decides which child mount models ActivateType keeps and which drop behaviour Setup
		/// assigns; NONE skips the pruning entirely.
		/// </summary>
		public enum DetachableTypes
		{
			NONE,
				TANK,
				WEAPON,
				SHIELD,
				REFLECTOR,
				SPECIALWEAPON,
				SHORT_MOUNT,
				BOSS_ENERGY_CORE
		}

		public BehaviourOnDrop behaviourOnDrop;
		public bool explodeEffectOnDetach;
		public bool destroyOnDetach;
		public bool destroyOnUnhookDetached = true;
		public bool deleteRopeOnDetach;
		public bool findOwnerOnAwake;

		/// <summary>
		/// Set by Detach so that OnFixedUpdate stops adding force once the part is off.
		/// </summary>
		private bool hasDetached;
		/// <summary>
		/// Reset to zero whenever the harpoon stops applying force, so a pull must last without a
		/// break to reach breakforce.
		/// </summary>
		private float forceSoFar;
		public float planeForce = 60f;
		public float breakforce = 30f;	// If forceSoFar >= breakforc => Detach
		/// <summary>
		/// Setup adds this to the owner's mass and Detach subtracts it, so one setup followed by
		/// one detach leaves the owner's mass where it started.
		/// </summary>
		public float MassPerDeachable = 1f;
		/// <summary>
		/// Zero or less means Detach deals no damage to the owner.
		/// </summary>
		public float DamageOnDetache;

		private bool HasRopeAttatched { get { return CurrentHarpoon != null; } }

		public bool ShieldAttached { get; set; }

		public bool WasKinematic { get; set; }

		private BlindHighlighter.BlindHighlight _highlight;
		public HarpoonGunView CurrentHarpoon { get { return _currentHarpoon; } private set { _currentHarpoon = value; } }
		private HarpoonGunView _currentHarpoon;

		public event EventHandler<EventArgs<Detachable>> OnWeaponDetach;
		public event EventHandler<EventArgs<Detachable>> OnDestroyDetachable;
		public event EventHandler<EventArgs<Detachable>> OnDetach;
		public event EventHandler<EventArgs<HarpoonGunView>> OnUnhooked;

		public Rigidbody Rigidbody { get; private set; }
		public bool IsDetached { 
			get { 
				return hasDetached; 
			} 
		}
		public DetachableTypes DetachableType { get; private set; }
		public ISkyActorView Owner { get { return owner; } }

		private IDetachableManager manager;
		private ISkyActorView owner;

		/// <summary>
		/// Rigidbody and the kinematic state are read here, so a part needs its Rigidbody before it
		/// is awake.
		/// </summary>
		public void Awake()
		{
			Rigidbody = gameObject.GetComponent<Rigidbody>();
			if (findOwnerOnAwake) {
				setOwner ();
			}

			if (Rigidbody == null)
			{
				Debug.LogError("Wanted to get Rigidbody on Detachable, but there is none on: " + gameObject);
			}

			WasKinematic = Rigidbody.isKinematic;
			RegisterFixedUpdate();
		}

		/// <summary>
		/// Removes the part from the manager that Setup stored, before the base class does its own
		/// cleanup.
		/// </summary>
		public override void OnDestroy()
		{
			if (manager != null)
			{
				manager.UnregisterDetachable(this);
			}
			
			base.OnDestroy();
		}

		/// <summary>
		/// Moves the part and every descendant onto layer 13.
		/// </summary>
		void SetLayer()
		{
			this.gameObject.layer = 13;
			Transform[] temp = GetComponentsInChildren<Transform>();
			for (int i = temp.Length-1; i >= 0; i--)
			{
				temp[i].gameObject.layer = 13;
			}
		}

		/// <summary>
		/// Example: with planeForce 60, breakforce 30 and an owner speed of 20, each step adds
		/// 60/20 = 3 and the part breaks on the tenth step; at a speed of 1 or less each step adds
		/// the full 60, so it breaks on the first step.
		/// </summary>
		public override void OnFixedUpdate ()
		{
			if (CurrentHarpoon != null && !hasDetached) {
				if (CurrentHarpoon.IsApplyingForce ()) {
					float tempForce = CurrentHarpoon.owner.GetRealSpeed ();
				
					if (tempForce <= 1f) {
						tempForce = planeForce;
					} else {
						tempForce = planeForce / Mathf.Abs (tempForce);
					}
				
					forceSoFar += tempForce;
				
					var col = getForceColor (Color.yellow, Color.red, forceSoFar);
					ColorizeHighlight (col);
				
					if (forceSoFar >= breakforce && !hasDetached) {
						Detach ();
					}
				} else {
					forceSoFar = 0;
					ColorizeHighlight (Color.yellow);
				}
			}
		}

		private void ColorizeHighlight(Color col)
		{
			if (_highlight != null)
				_highlight.ChangeHighlightColor (col);
		}

		/// <summary>
		/// Unity's Destroy only takes effect at the end of the frame, so the second loop still
		/// walks every transform collected here, including those already marked by the switch.
		/// </summary>
		private void ActivateType()
		{
			if (DetachableType == DetachableTypes.NONE) return;

			Transform[] temp = GetComponentsInChildren<Transform>();
			for (int i = temp.Length-1; i >= 0; i--)
			{
				switch (DetachableType) {
					case DetachableTypes.WEAPON:
						if (temp [i].name.Contains ("ENE_Detachmount") ||
						    temp [i].name.Contains ("NEU_Weaponmount_Long") ||
						    temp [i].name.Contains ("NEU_Weaponmount_Short") ||
						    temp [i].name.Contains ("BOSS_EnergyCore")) {
							Destroy (temp [i].gameObject);
						}
						break;
					case DetachableTypes.SPECIALWEAPON:
						if (temp [i].name.Contains ("ENE_Weaponmount") || 
						    temp [i].name.Contains ("ENE_Detachmount") || 
						    temp [i].name.Contains ("NEU_Weaponmount_Short") ||
						    temp [i].name.Contains ("BOSS_EnergyCore")) {
							Destroy (temp [i].gameObject);
						}
						break;
					case DetachableTypes.SHORT_MOUNT:
						// Setting this inside the loop repeats it once for each child; the result
						// is the same.
						destroyOnDetach = true;

						if (temp [i].name.Contains ("ENE_Weaponmount") || 
						    temp [i].name.Contains ("ENE_Detachmount") || 
						    temp [i].name.Contains ("NEU_Weaponmount_Long") ||
						    temp [i].name.Contains ("BOSS_EnergyCore")) {
							Destroy (temp [i].gameObject);
						}
						break;
					case DetachableTypes.BOSS_ENERGY_CORE:
						if (temp [i].name.Contains ("ENE_Weaponmount") ||
						    temp [i].name.Contains ("NEU_Weaponmount_Long") ||
						    temp [i].name.Contains ("NEU_Weaponmount_Short") ||
						    temp [i].name.Contains ("ENE_Detachmount_01")) {
							Destroy (temp [i].gameObject);
						}
						break;
					default:
						if (temp [i].name.Contains ("ENE_Weaponmount") ||
						    temp [i].name.Contains ("NEU_Weaponmount_Long") ||
						    temp [i].name.Contains ("NEU_Weaponmount_Short") ||
						    temp [i].name.Contains ("BOSS_EnergyCore")) {
							Destroy (temp [i].gameObject);
						}
						break;
				}
			}

			// Keeps DET_01 only for SHIELD, DET_02 only for REFLECTOR and DET_03 only for TANK,
			// and destroys the other variants.
			for (int i = temp.Length-1; i >= 0; i--)
			{
				if ((temp[i].name.Contains("DET_01")) && (DetachableType != DetachableTypes.SHIELD))
				{
					Destroy(temp[i].gameObject);
				}
				else if ((temp[i].name.Contains("DET_02")) && (DetachableType != DetachableTypes.REFLECTOR))
				{
					Destroy(temp[i].gameObject);
				}
				else if ((temp[i].name.Contains("DET_03")) && (DetachableType != DetachableTypes.TANK))
				{
					Destroy(temp[i].gameObject);
				}
			}
		}

		/// <summary>
		/// Turns on every collider on this object and on its parents.
		/// </summary>
		private void SetColliders(bool status = true)
		{
			Collider[] temp = GetComponentsInParent<Collider>();
			foreach(Collider col in temp)
			{
				col.enabled = true;
			}
		}

		/// <summary>
		/// The negative default keeps the configured DamageOnDetache; any value of zero or more
		/// replaces it before detaching.
		/// </summary>
		public void InstantDetach(float _damageOnDetach = -1)
		{
			if(_damageOnDetach >= 0) DamageOnDetache = _damageOnDetach;
			Detach();
		}

		/// <summary>
		/// Finds the nearest ISkyActorView on this object or any of its parents.
		/// </summary>
		void setOwner()
		{
			owner = gameObject.GetComponentInParent (typeof(ISkyActorView))as ISkyActorView;
        }
        
        /// <summary>
        /// Uses owner for its mass and for damage, and clears it only at the end, so owner must be
        /// set when this runs.
        /// </summary>
        private void Detach()
		{
			unhighlightDetachable();

			owner.myRigidbody.mass -= MassPerDeachable;
			WasKinematic = false;

			// weapon detach
			var weapon = gameObject.GetComponentInChildren<IWeaponView>();
            
			if (weapon != null)
			{
				// Firing is stopped before the weapon is handed this transform as its mount and
				// removed.
				weapon.ShootTrigger(false, 1, false);
				weapon.IsSingleShot = false;

				if(OnWeaponDetach != null) OnWeaponDetach(this, new EventArgs<Detachable>(this));
				
				weapon.WeaponMount = gameObject.transform;
				weapon.RemoveWeapon();
			}

			// tank shield
			if (DamageOnDetache > 0)
			{
				// In single player the damage is credited to Player0, otherwise to PlayerCoop.
				if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
				{
					owner.GotAttackedBy(GameView.Instance.LevelView.Player0, DamageOnDetache);
				}
				else
				{
					// indeed we see only one player as attacker ... so be it.
					owner.GotAttackedBy(GameView.Instance.LevelView.PlayerCoop, DamageOnDetache);
				}
			}

			switch (behaviourOnDrop)
			{
				// The part is unparented but keeps its world pose, its Y position is frozen, and
				// the rope is reconnected to it so the harpoon can drag it around.
				case BehaviourOnDrop.DRAGGABLE:
					SetColliders(true);
					Rigidbody.isKinematic = false;
					Rigidbody.constraints = RigidbodyConstraints.FreezePositionY;
					gameObject.GetComponentInChildren<Collider>().isTrigger = true;
					gameObject.transform.SetParent(null,true);
					
					if (CurrentHarpoon != null)
						CurrentHarpoon.HarpoonRope.ReConnect(true, gameObject.transform);
					if (GetComponent<Collider>() != null)
						GetComponent<Collider>().enabled = false;

					hasDetached = true;

					if (explodeEffectOnDetach)
						ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, transform.position);
					break;

				case BehaviourOnDrop.DESTROY:
					if (OnDestroyDetachable != null) OnDestroyDetachable(this, new EventArgs<Detachable>(this));
					hasDetached = true;
					Destroy(gameObject);

					// Destroy is deferred, so transform.position can still be read here for the
					// explosion particle.
					if (explodeEffectOnDetach)
						ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, transform.position);
					break;
				
				case BehaviourOnDrop.DELAYED_DESTROY:
					if (explodeEffectOnDetach)
						ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, transform.position);

					if (OnDestroyDetachable != null) OnDestroyDetachable(this, new EventArgs<Detachable>(this));
					hasDetached = true;
					Destroy(gameObject);
					break;
			}

			// Parts that get destroyed release the rope on both the harpoon and the part; dragged
			// parts stay on the rope.
			if(behaviourOnDrop != BehaviourOnDrop.DRAGGABLE && CurrentHarpoon != null)
			{
				CurrentHarpoon.DetachRope(false);
				DetachRope();
			}
			#region trainer
				
			// Only a DetachableManagerComponent with a DetachableTrainerController is told about
			// the detach and shows a GoodAction particle.
			if(manager is DetachableManagerComponent){
				var detachmentManager = manager as DetachableManagerComponent;
				if(detachmentManager.GetComponent<DetachableTrainerController>())
				{

					detachmentManager.GetComponent<DetachableTrainerController>().OnDetach();
					ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.GoodAction, transform.position);
				}
			}
			#endregion trainer
			
			// Physics updates stop, the owner is unhooked and OnDetach fires before owner is
			// cleared, so listeners can still read Owner.
			UnregisterFixedUpdate();
			unhighlightDetachable();

			if(owner!=null)owner.Unhook();
			OnDetach?.Invoke(this, new EventArgs<Detachable>(this));
			owner = null;
		}

		/// <summary>
		/// Coroutine that waits delay seconds, then runs the same steps as the DELAYED_DESTROY
		/// branch.
		/// </summary>
		IEnumerator delayedDestroy(float delay)
		{
			yield return new WaitForSeconds(delay);
			if (explodeEffectOnDetach)
				ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, transform.position);

			if(OnDestroyDetachable != null) OnDestroyDetachable(this, new EventArgs<Detachable>(this));
			hasDetached = true;
			Destroy(gameObject);
		}

		/// <summary>
		/// OnUnhooked gets the harpoon before the reference is cleared, and the harpoon drops its
		/// rope only if it is hooked to this object. Calling this with no harpoon just clears the
		/// highlight.
		/// </summary>
		public void DetachRope()
		{
			unhighlightDetachable();
			if(CurrentHarpoon != null)
			{
				if(OnUnhooked != null) OnUnhooked(this, new EventArgs<HarpoonGunView>(CurrentHarpoon));
				if (CurrentHarpoon.Hooked == gameObject) 
				{
					CurrentHarpoon.DetachRope(false);
				}
			}
			CurrentHarpoon = null;
		}

		private void highlightDetachable()
		{
			if (_highlight != null)
				_highlight.EnableHighlights();
		}

		private void unhighlightDetachable()
		{
			if (_highlight != null)
				_highlight.DisableHighlights();
		}

		/// <summary>
		/// InverseLerp clamps to 0..1, so the colour never goes past red; for example, a force of
		/// 15 with breakforce 30 gives an even mix of yellow and red.
		/// </summary>
		private Color getForceColor(Color StartColor,Color EndColor, float currentForce)
		{
			var value = Color.white;
			float percentage = Mathf.InverseLerp(0, breakforce, currentForce);

			value = Color.Lerp(StartColor,EndColor, percentage);

			return value;
		}

		/// <summary>
		/// Returns false if a harpoon already holds the part. Finds the owner lazily when Setup has
		/// not run, and looks up the highlight on the first attach.
		/// </summary>
		public bool Attach(HarpoonGunView harpoon)
		{
			if(owner == null)
			   SoftSetUp(DetachableType, gameObject.GetComponentInParent(typeof(ISkyActorView)) as ISkyActorView);

			if (HasRopeAttatched) {
				return false;
			}

			CurrentHarpoon = harpoon;

			// The highlight is looked up lazily on first attach. ColorizeHighlight skips the
			// colour change when a part has no BlindHighlight child.
			if (_highlight == null)
				_highlight = GetComponentInChildren<BlindHighlighter.BlindHighlight>();
			highlightDetachable();

			return true;
		}
		
		/// <summary>
		/// Sets the owner, manager and type, picks the drop behaviour, prunes mount models, moves
		/// the part to its layer and adds its mass to the owner. The owner must be non-null.
		/// </summary>
		public void Setup(IDetachableManager manager, DetachableTypes newType, ISkyActorView owner)
		{
			this.owner = owner;
			this.manager = manager;
			DetachableType = newType;

			//Set Propvalues from DetachableType
			WasKinematic = true;

			switch (DetachableType)
			{
				case DetachableTypes.TANK: 
					behaviourOnDrop = BehaviourOnDrop.DRAGGABLE;
					break;
				case DetachableTypes.WEAPON: 
					behaviourOnDrop = BehaviourOnDrop.DRAGGABLE;
					break;
				case DetachableTypes.SHORT_MOUNT: 
					behaviourOnDrop = BehaviourOnDrop.DRAGGABLE;
					break;
				case DetachableTypes.SPECIALWEAPON:
					behaviourOnDrop = BehaviourOnDrop.DRAGGABLE;
					break;
				case DetachableTypes.BOSS_ENERGY_CORE:
					destroyOnDetach = true;
					behaviourOnDrop = BehaviourOnDrop.DELAYED_DESTROY;
					break;
				default:
					behaviourOnDrop = BehaviourOnDrop.DESTROY;
					break;
			}
			
			// Only TANK parts keep destroyOnUnhookDetached off.
			if (DetachableType == DetachableTypes.TANK) {
				destroyOnUnhookDetached = false;
			}
			
			ActivateType();
			SetLayer();
			
			ShieldAttached = true;
			owner.myRigidbody.mass += MassPerDeachable;
        }

		/// <summary>
		/// Only sets the owner; it touches neither the manager nor the mass.
		/// </summary>
		private void SoftSetUp(DetachableTypes newType, ISkyActorView owner)
		{
			this.owner = owner;
        }

		/// <summary>
		/// Returns the flag that Setup sets to true; nothing in this class sets it back to false.
		/// </summary>
		public bool HasTankShield()
		{
			return ShieldAttached;
		}
	}
}
