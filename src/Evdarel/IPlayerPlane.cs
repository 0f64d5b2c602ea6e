/*
 * Player plane contract: transform, rigidbody, actor type, armor, reflection and aim direction,
 * plus damage, speed, health, armor, overdrive and weapon commands. It repeats members of
 * ISkyActorView with identical signatures but does not inherit it, so one class can implement both
 * with a single set of methods.
 */
using UnityEngine;

namespace Evdarel {
    public interface IPlayerPlane {
        Transform myTransform { get; }
        ActorType ActorType { get; }
        Rigidbody myRigidbody { get; }
        float CurrentArmor { get; }
        bool ReflectsBullets { get; }
        Vector3 AimDir{ get; }
        /// <summary>
        /// Through this interface, overrideInvulnerability defaults to false when omitted.
        /// </summary>
        void GotAttackedBy(ISkyActorView attacker, float damage, bool overrideInvulnerability = false);
        void SetSpeed(float newSpeed);
        void SetBaseHealth(float newHealth);
        void SetTurnSpeed(float newTurnSpeed);
        void SetDiveSpeed(float speedRatio);
        void AddHealth(float amount);
        void AddArmorChange(string key, float amount);
        void RemoveArmorChange(string key);
        void RemoveWeapon(IWeaponView wpn);
        void StartOverdrive(float amplifier, float cooldown, bool deactivation);
        void EndOverdrive();
        void SetReflection(bool reflecting);
        void SetBumpDamage(bool getsBumpDamage);
        IWeaponView Weapon { get; }
    }
}
