/*
 * Finishes the mission when a shot owned by a PlayerView hits this object, either by a collision
 * or a trigger, and destroys the shot first. Shots owned by anything else pass without effect.
 */
using UnityEngine;

namespace Evdarel.MicroMissions {
    public class ShootForGoodieMission : StandardMicroMission {
        public void OnCollisionEnter(Collision col) {
            if (col.gameObject.tag.Equals("Shot")) {
                if (col.gameObject.GetComponent<IShotView>().Owner is PlayerView) {
                    col.gameObject.GetComponent<IShotView>().DestroyMe();
                    this.FinishMission();
                }
            }
        }

        public void OnTriggerEnter(Collider col) {
            if (col.gameObject.tag.Equals("Shot")) {
                if (col.gameObject.GetComponent<IShotView>().Owner is PlayerView) {
                    col.GetComponent<IShotView>().DestroyMe();
                    this.FinishMission();
                }
            }
        }

        public override Vector3 GetRewardSpawnPos() {
            // The reward appears at this object's position.
            return transform.position;
        }
    }
}
