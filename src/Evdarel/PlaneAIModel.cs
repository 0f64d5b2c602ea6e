/*
 * Shared serialized settings for AI planes: friend type, harpoon and weapon-rotation options, and
 * two ace objects. It also holds a static event raised when a plane is killed by the player.
 */
using Actors;
using Evdarel.AI.Personas;
using System;
using UnityEngine;

namespace Evdarel
{
    [Serializable]
    public class PlaneAIModel : AIModel
    {
        /// <summary>
        /// The event is static, so one subscription hears kills of every plane. KilledByPlayer
        /// raises it only when something is subscribed.
        /// </summary>
        public static event Action OnKilledByPlayer;

        [Header("Friends")]
        public ActorType friendsType;

        public bool OverrideHarpoonAttackBlocker = false;

        public GameObject BlackAce;
        public GameObject RedAce;

        public bool WeaponRotationFrozen = false;

        [Header("Weapon Rotation")]
        [Range(0, 360)]
        public float weaponRotationSpectrum = 360;

        protected override void OnPersonaMovementRequested(object sender, EventArgs<Persona.PersonaMoveActions> e)
        {
            base.OnPersonaMovementRequested(sender, e);
        }

        public override void KilledByPlayer()
        {
            if(OnKilledByPlayer != null)
            {
                OnKilledByPlayer();
            }
        }
    }
}
