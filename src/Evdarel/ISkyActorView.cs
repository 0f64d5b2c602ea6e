/*
 * Core contract for an actor in the sky: it raises events for weapon changes, destruction, hits,
 * shots, hooking and health, and exposes position, physics, health, armor, layer and status flags
 * such as diving, hooking and invulnerability. It accepts commands for damage, speed, armor,
 * diving, vanishing, overdrive, rage, reflection, outlining and unhooking, and it tracks
 * attackers. IPlaneAIView extends it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    public interface ISkyActorView
    {
        /// <summary>
        /// Each event passes its payload in a generic EventArgs, e.g. a Sprite and a float for a
        /// weapon change.
        /// </summary>
        event System.EventHandler<EventArgs<Sprite, float>> OnWeaponChanged;
        event System.EventHandler<EventArgs<ISkyActorView>> OnBeingDestroyed;
        event System.EventHandler<EventArgs<Collision>> OnBeingHit;
        event System.EventHandler<EventArgs<ISkyActorView>> OnBeingShot;
        event System.EventHandler<EventArgs<bool>> OnHooked;
        event System.EventHandler<EventArgs<float>> OnHealthChanged;

        Vector3 Position { get; }
        Transform myTransform { get; }
        ActorType ActorType { get; }
        SkyActorModel.AdditionalActorInformation AdditionalActorType { get;}
        Rigidbody myRigidbody { get; }
        bool IsDraggable{ get; }
        float CurrentArmor { get; }
        List<Collider> MyColliders { get; set; }
        bool ReflectsBullets { get; }
        float MaxHealth { get; }
        float CurrentHealth { get; }
        bool IsInvulnerable { get; set; }
        float DealingCollisionDamage { get; set; }
        void ResetDealingDamage(float delay);
        UIHealthCircleFollower UIHealthCircle { get; set; }
        bool Dived { get; set; }
        bool IsHooked { get; set; }
        HarpoonGunView HookedBy { get; set; }
        int CurrentLayer { get; }

        void SetColliders(bool active);
        Collider GetLargestCollider();
        /// <summary>
        /// Optional defaults bind to the static type at the call site, so calls through this
        /// interface get false here and true for GoDive's destroy.
        /// </summary>
        void GotAttackedBy(ISkyActorView attacker, float damage, bool overrideInvulnerability = false);
        void SetSpeed(float newSpeed);
        float GetSpeed();
        float GetRealSpeed();
        void SetVulnearability(bool vulnearable);
        void ToggleArmor(bool armorenabled);
        void SetBaseHealth(float newHealth);
        void SetTurnSpeed(float newTurnSpeed);
        void SetDiveSpeed(float speedRatio);
        void AddHealth(float amount);
        void AddArmorChange(string key, float amount);
        void RemoveArmorChange(string key);
        void RemoveWeapon(IWeaponView wpn);
        void StartOverdrive(float amplifier, float cooldown, bool deactivation);
        void EndOverdrive();
        void StartRage(float amplifier, float ownDamageAmplifier, float duration);
        void EndRage();
        void SetReflection(bool reflecting);
        void SetBumpDamage(bool getsBumpDamage);
        void ClearQueue();
        void Outline(bool outline);
        string GetName();
        ISkyActorView GetLastAttacker();
        void AddAttacker(ISkyActorView sav);
        bool IsDestroyed();
        void GoDive(float duration, bool destroy = true);
        void StopDive();
        void Vanish(float duration);
        void OnCollisionEnter(Collision collision);
        /// <summary>
        /// A MonoBehaviour implementer satisfies this with its inherited
        /// Component.GetComponent&lt;T&gt;.
        /// </summary>
        T GetComponent<T>();
		void Unhook();
		void SetUpDataFromGoogle();
	}
}
