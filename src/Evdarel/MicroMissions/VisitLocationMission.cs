/*
 * Completes a mission once every location relais among this object's children has been visited.
 * Each relais trigger enters and initiates the mission and marks that relais visited. If locations
 * remain, it plays a checkpoint stinger at the relais position. The last relais triggered is also
 * where the reward spawns.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Evdarel.MicroMissions {
    public class VisitLocationMission : StandardMicroMission {

        [SerializeField]
        private float minimumTimeAtLocation = 0.5f;

        private List<MMLocationRelais> locations;

        [SerializeField]
        private AudioClip _checkpointStinger = null;

        public float TextShowDuration = 1.0f;
        public AnimationCurve TextEasing;

        private Transform lastRelais;

        public float MinimumTimeAtLocation { get { return minimumTimeAtLocation; } }

        public int TotalLocations { get; private set; }

        public override void Awake() {
            base.Awake();
            locations = new List<MMLocationRelais>();
            // Children without an MMLocationRelais are skipped, so TotalLocations counts only real
            // locations.
            for (int i = 0; i < transform.childCount; i++) {
                var location = transform.GetChild(i).GetComponent<MMLocationRelais>();
                if (location != null) {
                    locations.Add(location);
                }
            }
            TotalLocations = locations.Count;
        }

        public void TriggerRelais(MMLocationRelais relais) {
            // This counts visits made before this one. With 3 locations and 1 already visited,
            // Visited receives 1.
            var locationCount = locations.Count(l => l != null && l.LocationVisited);
            EnterMission();
            InitiateMission();
            relais.Visited(locationCount);
            lastRelais = relais.transform;
            // This is checked after Visited, so the relais just triggered counts toward
            // completion.
            if (allLocationsFound()) {
                this.FinishMission();
            } else {
                // The shared audio source is moved to the checkpoint so the stinger plays from
                // there.
                if (AudioSrcObject != null && _checkpointStinger != null) {
                    AudioSrcObject.transform.position = lastRelais.position;
                    AudioSrcObject.PlayOneShot(_checkpointStinger);
                }
            }
        }

        public override void FinishMission(bool dontSpawnGoodie = false) {
            base.FinishMission(dontSpawnGoodie);
        }

        private bool allLocationsFound() {
            for (int i = 0; i < locations.Count; i++) {
                if (!locations[i].LocationVisited) {
                    return false;
                }
            }
            return true;
        }

        public override Vector3 GetRewardSpawnPos() {
            // The reward goes to the last visited location, or to this object if nothing was
            // visited yet.
            if (lastRelais != null) {
                return lastRelais.position;
            }
            return transform.position;
        }

        public override void ResetMission(bool resetStats = false) {
            if (locations != null && locations.Count > 0) {
                foreach (var loc in locations) {
                    loc.ResetRelais();
                }
            }
            base.ResetMission(resetStats);
        }
    }
}
