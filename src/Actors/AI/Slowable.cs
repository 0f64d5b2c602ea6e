using System.Collections.Generic;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace Actors.AI
{
    /// <summary>
    /// Allows an actor to be slowed down
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Slowable : MonoListener
    {
        private Rigidbody _rigidbody;
        private readonly LinkedList<SlowDownData> _slowDownList = new LinkedList<SlowDownData>();
        
        [UsedImplicitly]
        private void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
            RegisterUpdate();
        }

        public void SlowDown(float time, float amount)
        {
            // some actors might be on the slowable list already, but the time taken for a potential cleanup might
            // be too long, so we need to check here.
            RegisterUpdate();
            // Slowing works by adding mass. Each entry removes exactly its own amount when it
            // expires, so overlapping slows stack and unwind independently.
            _rigidbody.mass += amount;
            _slowDownList.AddLast(new SlowDownData(time, amount));
        }

        public override void OnUpdate()
        {
            var dt = Time.deltaTime;

            var current = _slowDownList.First;
            while (current != null)
            {
                // The next node is taken before the current one may be removed, so iteration
                // continues safely.
                var next = current.Next;
                var value = current.Value;
                // SlowDownData is a class, so this decrement persists in the list node.
                value.Time -= dt;
                if (value.Time <= 0)
                {
                    // Mass never drops below 1. Starting at 1 with +5, it returns to 1 after
                    // expiry.
                    _rigidbody.mass = Mathf.Max(_rigidbody.mass - value.Amount, 1f);
                    _slowDownList.Remove(current);
                }

                current = next;
            }
        }

        private class SlowDownData
        {
            public float Time;
            public readonly float Amount;

            public SlowDownData(float time, float amount)
            {
                Time = time;
                Amount = amount;
            }
        }
    }
}
