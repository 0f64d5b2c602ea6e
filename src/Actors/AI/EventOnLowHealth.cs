/*
 * Invokes a UnityEvent whenever the actor's reported health falls below a fraction of its maximum
 * health.
 */
using System;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Actors.AI
{
    public class EventOnLowHealth : MonoBehaviour
    {
        private ISkyActorView _actor;

        [SerializeField]
        private float _lowHealthPercent = 0.1f;
        [SerializeField]
        private UnityEvent _lowHealth;
        
        [UsedImplicitly]
        private void Start()
        {
            _actor = GetComponent<ISkyActorView>();
            _actor.OnHealthChanged += HealthChanged;
        }

        private void HealthChanged(object sender, EventArgs<float> e)
        {
            // This fires on each change under the threshold, not just once: with MaxHealth 200 and
            // 0.1, the values 19 and 15 both invoke it.
            if (e.Value / _actor.MaxHealth < _lowHealthPercent && _lowHealth != null)
            {
                _lowHealth.Invoke();
            }
        }
    }
}
