/*
 * Holds serializable tuning and state for one co-op player, such as movement speeds, health, armor
 * and collision damage settings, and exposes events that other code subscribes to. Each public
 * trigger method raises its matching event only when it has subscribers, and Die also records the
 * death in IsDead first.
 */
using System;

namespace Evdarel
{
    [Serializable]
    public class PlayerCoopModel : BaseModel
    {
        public float Speed = 4.0f;
        public float MaxSpeed = 40.0f;
        public float TurnSpeed = 4.0f;
        public int ID;
        public HealthSystem healthSystem;
        public ActorType myType;
        public SkyActorModel.AdditionalActorInformation AdditionalActorInfo;

        /// <summary>
        /// Static, so PortalEnter called on any instance notifies every subscriber, whichever
        /// player entered.
        /// </summary>
        public static event Action OnPortalEnter;

        public event EventHandler<EventArgs<float>> OnFishCollected;

        public event Action OnHealthIsLow;

        public event Action OnHealthIsSafe;

        public event Action OnDeath;

        public float DefaultCollisionDamage = 1f;
        public bool takesBumpDamage;
        public float DiveCollisionDamage;
        public bool IsInvulnerable;
        public float lowHealthPercentage = 0.1f;
        public float CurrentArmor;

        public bool IsDead;
        public bool DontCountFriendlyFire;

        public void PortalEnter()
        {
            // Raising an event with no subscribers would throw a NullReferenceException, so the
            // same check guards each trigger method.
            if (OnPortalEnter != null)
            {
                OnPortalEnter();
            }
        }

        private void HandleOnFishCollected(object sender, EventArgs<float> e)
        {
            GameView.Instance.GameStatusManager.ChangeCurrentOil(e.Value);
        }

        public void FishCollected(float worth)
        {
            if (OnFishCollected != null)
            {
                // The sender is this model, and the collected worth travels as the event
                // argument's Value.
                OnFishCollected.Invoke(this, new EventArgs<float>(worth));
            }
        }

        public void HealthIsLow()
        {
            if (this.OnHealthIsLow != null)
            {
                this.OnHealthIsLow();
            }
        }

        public void HealthIsSafe()
        {
            if (this.OnHealthIsSafe != null)
            {
                this.OnHealthIsSafe();
            }
        }

        public void Die()
        {
            // Set before raising OnDeath so handlers that read IsDead already see true.
            IsDead = true;
            if (OnDeath != null)
            {
                OnDeath();
            }
        }
    }
}
