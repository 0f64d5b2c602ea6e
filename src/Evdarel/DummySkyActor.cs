using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    public class DummySkyActor : MonoBehaviour, ISkyActorView, IPlayerPlane
    {


        /// <summary>
        /// Only the first instance to run Awake while this is still null sets it, so later dummies
        /// leave it unchanged.
        /// </summary>
        public static Transform DummyTransform { get; private set; }

        public event System.EventHandler<EventArgs<Sprite, float>> OnWeaponChanged;

        public void Unhook()
        {
        }

        public event System.EventHandler<EventArgs<ISkyActorView>> OnBeingDestroyed;

        public event System.EventHandler<EventArgs<UnityEngine.Collision>> OnBeingHit;

        public event System.EventHandler<EventArgs<ISkyActorView>> OnBeingShot;

        public event System.EventHandler<EventArgs<bool>> OnHooked;

        public event System.EventHandler<EventArgs<float>> OnHealthChanged;

        public Vector3 Position { get; set; }
        /// <summary>
        /// The getter always returns this component's own transform, and the setter discards any
        /// assigned value.
        /// </summary>
        public Transform myTransform { get{ return transform; } set{} }

        public void GoDive(float dur, bool des = false)
        {
            
        }

        public float GetRealSpeed()
        {
            return 0;
        }

        public void SetVulnearability(bool vulnearable)
        {
           
        }

        public UIHealthCircleFollower UIHealthCircle { get; set; }
        HarpoonGunView hookedBy;
        public HarpoonGunView HookedBy
        {
            get
            {
                return hookedBy;
            }

            set
            {
                hookedBy = value;
            }
        }

        public int CurrentLayer { get; set; }

        public void SetUpDataFromGoogle()
        {
            
        }

        public void SetColliders(bool active)
        {
            
        }

        public Collider GetLargestCollider()
        {
            return null;
        }

        public void StopDive()
        {
            
        }

        public void Vanish(float duration)
        {
           
        }

        public void ToggleArmor(bool armortoggle)
        {
          
        }

        public ActorType ActorType { get; set; }
        public SkyActorModel.AdditionalActorInformation AdditionalActorType { get; set; }
        public List<Collider> MyColliders { get; set; }
        public Rigidbody myRigidbody { get; set; }
        public bool IsDraggable { get; set; }
        public float CurrentArmor { get; set; }
        public bool ReflectsBullets { get; set; }
        /// <summary>
        /// MaxHealth and CurrentHealth are both fixed at 100, so the dummy always reads as full
        /// health, and AddHealth or SetBaseHealth cannot change that.
        /// </summary>
        public float MaxHealth { get { return 100; } }
        public float CurrentHealth { get { return 100; } }
        /// <summary>
        /// Always reports false, and the setter ignores any assigned value.
        /// </summary>
        public bool IsInvulnerable { get { return false; } set { } }
        public bool IsHooked { get; set; }
        /// <summary>
        /// Starts at 1, which is the same value that ResetDealingDamage restores.
        /// </summary>
        float dealingCollisionDamage = 1f;
        public float DealingCollisionDamage
        {
            get
            {
                return dealingCollisionDamage;
            }

            set
            {
                dealingCollisionDamage = value;
            }
        }

        /// <summary>
        /// Sets the damage back to 1 right away; the delay argument is not read.
        /// </summary>
        public void ResetDealingDamage(float delay)
        {
            dealingCollisionDamage = 1f;
        }

        public bool Dived { get; set; }

        /// <summary>
        /// Reads the forward axis of the assigned weapon's transform, so Weapon must be set before
        /// this is read, or it throws a NullReferenceException.
        /// </summary>
        public Vector3 AimDir { get { return Weapon.Transform.forward; } }

        public void ClearQueue()
        {
           
        }

        public virtual void GotAttackedBy(ISkyActorView attacker, float damage, bool overrideInvulnerability = false)
        {
          
        }

        public void SetSpeed(float newSpeed)
        {
            
        }

        public float GetSpeed()
        {
            // Returns 1 whatever SetSpeed was given, because SetSpeed stores nothing.
            return 1f;
        }

        public void SetBaseHealth(float newHealth)
        {
          
        }

        public void SetTurnSpeed(float newTurnSpeed)
        {
	
        }

        public void AddHealth(float amount)
        {
           
        }

        public void AddArmorChange(string key, float amount)
        {
           
        }

        public void RemoveArmorChange(string key)
        {
            
        }

        public void RemoveWeapon(IWeaponView wpn)
        {
          
        }

        public void StartOverdrive(float amplifier, float cooldown, bool deactivation)
        {
         
        }

        public void EndOverdrive()
        {
            
        }


        public void StartRage(float amplifier, float owndamage, float dur)
        {
          
        }

        public void EndRage()
        {
           
        }

        public void SetReflection(bool reflecting)
        {
           
        }

        public void SetBumpDamage(bool getsBumpDamage)
        {
            
        }

        public void SetDiveSpeed(float speedRatio)
        {
            
        }

        public IWeaponView Weapon { get; set; }


        public string GetName()
        {
            // Returns the Unity object name of this GameObject.
            return name;
        }

        public void Outline(bool outline)
        {
            
        }

        public ISkyActorView GetLastAttacker()
        {
            return null;
        }

        public void AddAttacker(ISkyActorView sav)
        {

        }

        public bool IsDestroyed()
        {
            return false;
        }

        public void Awake()
        {
            // This assignment is unconditional, so SkyActorModel ends up holding the last dummy to
            // wake. DummyTransform below keeps the first one instead.
            SkyActorModel.DummySkyActor = this;
            if(DummyTransform == null)
            {
                DummyTransform = transform;
            }
        }

        public void OnCollisionEnter(Collision collision)
        {
           
        }

        /// <summary>
        /// Explicit interface implementation that forwards to Unity's
        /// Component.GetComponent&lt;T&gt;, which searches only this GameObject.
        /// </summary>
        T ISkyActorView.GetComponent<T>()
        {
            return GetComponent<T>();
        }
    }

}
