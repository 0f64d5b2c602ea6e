/*
 * Serializable weapon settings. Cooldown between shots, shots per salve, recoil and single-shot
 * mode are set in the inspector. The slot, trigger state, next shot time and selection are runtime
 * fields hidden from the inspector.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class WeaponModel : BaseModel
    {
        public enum WeaponSlot
        {
            PRIMARY,
            SECONDARY,
            ALTERNATE,
            HARPOON
        }

        [Header("Weapon")]
        public float shotCooldown = 0.2f;
        public int shotsPerSalve = 1;
        public float recoil;
        public bool isSingleShot;

        [HideInInspector] public WeaponSlot weaponSlot;
        [HideInInspector] public bool isTriggerDown;
        [HideInInspector] public float NextShotAvailable;
        [HideInInspector] public bool IsCurrentlySelected;
    }
}
