/*
 * Runs a timed race through gates taken from this object's children, with child order giving the
 * race order. Only the next expected gate is active at any time. Passing the first gate while no
 * run is going starts the mission, each gate passed in order moves currentIndex forward, and
 * passing the last one finishes the mission and resets the race. Touching any other gate, or
 * running past TimeLimit, resets the index to -1, marks all gates unpassed and exits the mission.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.MicroMissions {
    public class GateRaceMission : StandardMicroMission {

        /// <summary>
        /// -1 means no gate has been passed yet, so enableNextGate(-1) activates only gate 0.
        /// </summary>
        private int currentIndex = -1;
        [SerializeField]
        private float TimeLimit = 20f;

        /// <summary>
        /// Seconds since the run started; it grows only while MissionStarted and goes back to 0
        /// whenever the run ends or fails.
        /// </summary>
        private float currentTime;
        private List<MMGateRelais> gates;

        public int CurrentIndex { get { return currentIndex; } }

        public override void Awake() {
            base.Awake();
            gates = new List<MMGateRelais>();
            // The list index of each gate is its child index, and that index is the order
            // TriggerRelais expects.
            for (int i = 0; i < transform.childCount; i++) {
                gates.Add(transform.GetChild(i).GetComponent<MMGateRelais>());
            }
        }

        public override Vector3 GetRewardSpawnPos() {
            // The reward appears at the last gate in child order.
            return gates[gates.Count - 1].transform.position;
        }

        void Start () {
            enableNextGate(currentIndex);
		}

        void Update () {
            if (MissionStarted) {
                currentTime += Time.deltaTime;
                // With the default TimeLimit of 20, the first frame after the accumulated time
                // passes 20 seconds abandons the run and exits the mission.
                if (currentTime > TimeLimit) {
                    currentTime = 0;
                    currentIndex = -1;
                    enableNextGate(currentIndex);
                    unpassAllGates();
                    this.ExitMission();
                }
            }
        }

        private void enableNextGate(int curr) {
            disableAll();
            // Activates gate curr + 1 only if it exists; with 5 gates and curr 4, 4 >= 5 fails, so
            // all gates stay hidden.
            if (gates.Count - 1 >= curr + 1) {
                gates[curr + 1].gameObject.SetActive(true);
            }
        }

        private void disableAll() {
            for (int i = 0; i < gates.Count; i++) {
                gates[i].gameObject.SetActive(false);
            }
        }

        public void TriggerRelais(MMGateRelais relais) {
            int indexOfTriggered = gates.IndexOf(relais);
            // A run can only start at gate 0 and only while the mission is not started.
            if (!MissionStarted && indexOfTriggered == 0) {
                this.EnterMission();
                this.InitiateMission();
                relais.GatePassed();
                currentIndex = indexOfTriggered;
                enableNextGate(currentIndex);
            } else if (MissionStarted && indexOfTriggered == currentIndex + 1) {
                currentIndex = indexOfTriggered;
                relais.GatePassed();
                enableNextGate(currentIndex);
                // After the final gate, the race is rearmed at once so that gate 0 is shown again
                // for a new run.
                if (currentIndex >= gates.Count - 1) {
                    this.FinishMission();
                    currentIndex = -1;
                    currentTime = 0;
                    unpassAllGates();
                    enableNextGate(currentIndex);
                }
            } else {
                currentTime = 0;
                currentIndex = -1;
                enableNextGate(currentIndex);
                unpassAllGates();
                this.ExitMission();
            }
        }

        public override void ResetMission(bool resetStats = false) {
            if (gates != null && gates.Count > 0) {
                foreach (var gate in gates) {
                    // Each gate is reset before the base reset runs.
                    gate.ResetRelais();
                }
            }
            base.ResetMission(resetStats);
        }

        private void unpassAllGates() {
            for (int i = 0; i < transform.childCount; i++) {
                gates[i].GateUnpassed();
            }
        }
	}
}
