/*
 * Reports to the parent GateRaceMission when a collider tagged Player enters the gate's trigger.
 * The gate never sets Passed itself: it changes only through GatePassed, GateUnpassed and
 * ResetRelais.
 */
using UnityEngine;

namespace Evdarel.MicroMissions
{
    // One gate of a GateRaceMission: flying through it reports to the race.
    public class MMGateRelais : MonoBehaviour
    {
        public bool Passed { get; private set; }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag.Equals("Player"))
            {
                // The race is looked up on every entry, so the gate must sit under a
                // GateRaceMission.
                GetComponentInParent<GateRaceMission>().TriggerRelais(this);
            }
        }

        public void GatePassed()
        {
            Passed = true;
        }

        public void GateUnpassed()
        {
            Passed = false;
        }

        public void ResetRelais()
        {
            Passed = false;
        }
    }
}
