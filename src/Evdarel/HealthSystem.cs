/*
 * Stores a health value bounded by zero and a maximum, and raises change events when the health
 * setter actually changes it. Changing the maximum scales current health by the same ratio through
 * that setter, so listeners hear of it too.
 */
using System;
using UnityEngine;

namespace Evdarel
{
    [Serializable]
    public class HealthSystem
    {
        /** event when current health value gets changed via health setter */
        public event Action OnHealthChanged;
        /** event when current health value gets changed via health setter<float> as a normalized value 0 - 1*/
        public event EventHandler<EventArgs<float>> OnHealthChangedNormalized;
 
        [SerializeField]
        private float _health = 10f;

        [SerializeField]
        private float _maxHealth = 10f;

        public float MaxHealth
        {
            get{ return _maxHealth;}
            set
            {
                // An equal maximum returns early, so health is not rescaled.
                if (Mathf.Abs(MaxHealth - value) < Mathf.Epsilon)
                    return;

                float oldMax = _maxHealth;
                _maxHealth = value;
                // Example: health 5 of 10, max set to 20, gives health 5 × 20/10 = 10. _maxHealth
                // is assigned first, so the setter clamps against the new limit.
                Health         *= _maxHealth/ oldMax;
            }
        }
        public float Health
        {
            get { return _health; }
            set
            {
                // A value within Epsilon of the stored one raises no events.
                if (Math.Abs(_health - value) < Mathf.Epsilon)
                    return;
                
                // Values are clamped before storing; normalized listeners get health divided by
                // the maximum, for example 2.5 of 10 gives 0.25.
                _health = Mathf.Clamp(value, 0, _maxHealth);
                if (OnHealthChangedNormalized != null)
                    OnHealthChangedNormalized(this,new EventArgs<float>(_health/ _maxHealth));
                
                if (OnHealthChanged != null)
                    OnHealthChanged();
            }
        }

        /// <summary>
        /// Clamping keeps health at or above zero, so this is true only at exactly zero.
        /// </summary>
        public bool IsDead { get { return _health <= 0;} }
        public float Percentage { get { return _health/_maxHealth;} }
    }
}
