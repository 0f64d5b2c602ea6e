/*
 * Serializable player state on top of SkyActorModel: turret aim, weapon toggles, combo stats,
 * camera reference and tuning values. Fish pickups are relayed through an instance event carrying
 * the worth, portal entry through a static event, so any subscriber to the latter hears every
 * player and must unsubscribe itself. Both raise methods return quietly when nobody is subscribed.
 */
namespace Evdarel
{
    using System;
    using UnityEngine;

    [Serializable]
    public class PlayerModel : SkyActorModel
    {
        public int PlayerID;

        public Quaternion TurretRotation { get; set; }
        public bool UsingAlternateWeapon { get; set; }
        public bool UsingTemporaryWeapon { get; set; }
        public bool FollowMe = true;

        /// <summary>
        /// Created or replaced by PlayerController.IniComboStats.
        /// </summary>
        public ComboStats Kills;

        public Camera MainCamera { get; set; }

        public float DiveCollisionDamage = 2f;

        public float TimeToStartDive = 2f;

        public HarpoonGunView Harpoon;

        public SpriteRenderer TutorialInfoSprite;

        public bool TutorialShown;

        public event EventHandler<EventArgs<float>> OnFishCollected;

        /// <summary>
        /// Static, so it is shared across all player models rather than owned by one.
        /// </summary>
        public static event Action OnPortalEnter;

        public void StartInvunerability()
        {
            // Sets the flag inherited from SkyActorModel; StopInvunerability clears it.
            this.IsInvulnerable = true;

        }

        public void StopInvunerability()
        {
            this.IsInvulnerable = false;
        }

        public void FishCollected(float worth)
        {
            if (this.OnFishCollected != null)
            {
                this.OnFishCollected(this, new EventArgs<float>(worth));
            }
        }

        public void PortalEnter()
        {
            if (OnPortalEnter != null)
            {
                OnPortalEnter();
            }
        }
    }
}
