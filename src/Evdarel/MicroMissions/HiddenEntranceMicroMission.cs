/*
 * Makes a breakable entrance whose break also finishes its mission, and EntranceType picks how it
 * breaks. A burnable entrance loses health each frame once it is burning. A boost-breakable
 * entrance breaks when touched by the player while boosting. A damage-breakable entrance breaks
 * when shot damage brings health to zero, and a harpoon-swing entrance breaks when a harpoon
 * touches it while the player is hooked. Collisions, triggers and particle hits all go through
 * collide for the type checks, and IncreaseBurnRate lights and speeds up the fire.
 */
using UnityEngine;

namespace Evdarel.MicroMissions {
    public class HiddenEntranceMicroMission : StandardMicroMission {

        public enum EntranceTypeEnum {
            BURNABLE,
            BOOSTBREAKABLE,
            DAMAGEBREAKABLE,
            HARPOONSWING
        }

        [SerializeField]
        private float health = 50f;

        [SerializeField]
        private ParticleSpawner.ParticleType breakParticleEffect;
        public EntranceTypeEnum EntranceType;

        /// <summary>
        /// Health lost per second while burning, and also the fire's emission rate. It starts at 1
        /// and each IncreaseBurnRate call adds burnDamageAdditionPerParticlePerSec.
        /// </summary>
        private float currentBurnRate = 1;
        private bool isBurning = false;
        private Collider[] myColliders;
        private ParticleSystem burnVisual;

        [SerializeField]
        private float burnDamageAdditionPerParticlePerSec = 5;

        public override Vector3 GetRewardSpawnPos() {
            return transform.position;
        }

        public float Health { get { return health; } }

        public ParticleSpawner.ParticleType BreakParticleEffect { get { return breakParticleEffect; } }

        private void Update() {
            // The health > 0 check stops breakEntrance from being called again once health has
            // gone below zero. With 50 health and a rate of 6 per second after one
            // IncreaseBurnRate call, the entrance breaks after about 8.3 seconds.
            if (EntranceType == EntranceTypeEnum.BURNABLE && isBurning && health > 0) {
                health -= currentBurnRate * Time.deltaTime;
                if (health <= 0) {
                    breakEntrance();
                }
            }
        }

        void OnCollisionEnter(Collision collision) {
            collide(collision.gameObject);
        }

        void OnTriggerEnter(Collider collision) {
            collide(collision.gameObject);
        }

        void collide(GameObject col) {
            switch (EntranceType) {
                // In single player the boost state comes from Player0, and otherwise it comes from
                // the coop ship's engine station.
                case EntranceTypeEnum.BOOSTBREAKABLE:
                    if (col.gameObject.tag.Equals("Player")) {
                        if(GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT) {
                            if (GameView.Instance.LevelView.Player0.IsBoosting) {
                                breakEntrance();
                            }
                        } else {
                            if((GameView.Instance.LevelView.PlayerCoop.EngineStation as EngineStation).IsBoosting) {
                                breakEntrance();
                            }
                        }
                    }
                    break;
                case EntranceTypeEnum.DAMAGEBREAKABLE:
                    // Each shot's damage comes off health and the shot is destroyed. With 50
                    // health and shots of 20 damage, health goes 30, 10, -10, and it breaks on the
                    // third shot.
                    if (col.gameObject.GetComponent<IShotView>() != null) {
                        var shotview = col.gameObject.GetComponent<IShotView>();
                        health -= shotview.Damage;
                        shotview.DestroyMe();
                        if (health <= 0) {
                            breakEntrance();
                        }
                    }
                    break;
                case EntranceTypeEnum.HARPOONSWING:
                    // Any object whose name contains "Harpoon" counts, but only while the current
                    // player has something hooked.
                    if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT) {
                        if (col.name.Contains("Harpoon") && GameView.Instance.LevelView.Player0.Hooked != null) {
                            breakEntrance();
                        }
                    } else {
                        if (col.name.Contains("Harpoon") && GameView.Instance.LevelView.PlayerCoop.Hooked != null) {
                            breakEntrance();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public void IncreaseBurnRate() {
            // The first call spawns fire particles parented to this entrance and shaped to the
            // mesh of its first child, then turns on burning.
            if (!isBurning) {
                var particles = ParticleSpawner.Instance.RequestParticleWithReference(ParticleSpawner.ParticleType.FireMeshWall, transform.position, transform);
                this.burnVisual = particles.GetComponent<ParticleSystem>();

                var psShape = burnVisual.shape;
                psShape.meshRenderer = gameObject.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>();

                isBurning = true;
            }
            // This runs on every call, including the first, so one call raises the rate from 1 to
            // 6 with the default addition of 5.
            currentBurnRate += burnDamageAdditionPerParticlePerSec;
            var psEmission = burnVisual.emission;
            psEmission.rateOverTime = currentBurnRate;
        }

        void OnParticleCollision(GameObject other) {
            // Particle hits go through the same type checks as collisions and triggers.
            collide(other);
        }

        void breakEntrance() {
            // Turns off the collider and hides all children and the fire before spawning the break
            // effect and finishing the mission.
            GetComponent<Collider>().enabled = false;
            for (int i = 0; i < gameObject.transform.childCount; i++) {
                gameObject.transform.GetChild(i).gameObject.SetActive(false);
            }
            if (burnVisual != null) {
                burnVisual.gameObject.SetActive(false);
            }

            ParticleSpawner.Instance.RequestParticle(breakParticleEffect, transform.position, transform);

            this.FinishMission();
        }
    }
}
