/*
 * On the model's low-health event, this plane looks for the nearest free health tower, flies to
 * its dock, and regenerates there until its health fraction exceeds FinishedHealingPrecentage.
 * ProcessPersonaAction chooses between seeking the station, starting the heal, or the normal
 * persona behaviour, and OnUpdate applies the healing. Enemy sightings are not passed to the
 * persona while health is low.
 */
using Evdarel.AI.Personas;
using Evdarel.Helpers;
namespace Evdarel {
    //Comes down to a health station to heal itself when its health is low
    public class ScoutTowerAIView : GenericPlaneAIViewInverseProxy<ScoutTowerAIModel, ScoutTowerAIController>
    {
        TurretAIView healthStation;
        bool isHealing;
        public override void Awake()
        {
            base.Awake();
            // These model events set healthIsLow, which CheckForEnemies and ProcessPersonaAction
            // read.
            Model.OnHealthIsLow += OnLowHealth;
            Model.OnHealthIsSafe += OnSafeHealth;
        }

        //Pupulate that the HealingAI has found something
        public override void CheckForEnemies()
        {
            var enemies = GetEnemiesInRange();
            if(enemies.Count > 0 && !Model.healthIsLow)
                CurrentPersona.ScoutedAnEnemy(enemies[0]);
        }


        //While healing, regenerates health until the finished percentage is reached
        public override void OnUpdate()
        {
            base.OnUpdate();
            if(isHealing)
            {
                // HealthRegenRate is per second: at 30 and 60 fps, each frame adds 0.5.
                AddHealth(UnityEngine.Time.deltaTime * Model.HealthRegenRate);
                // Healing ends only above the fraction; with 0.8 and a max of 100, health must
                // pass 80. The station is then dropped, so the next search starts fresh.
                if(CurrentHealth / MaxHealth > Model.FinishedHealingPrecentage)
                {
                    isHealing = false;
                    healthStation = null;
                }
            }
        }


        //If healingStation dead, remove it and react normally
        public override void ProcessPersonaAction()
        {
            if(!Model.IsReallyActive)
                return;

            if (Model.healthIsLow)
            {
                if (healthStation == null)
                {
                    healthStation = Controller.GetNearestHealthStation(transform.position);
                }

                if (healthStation != null)
                {
                    bool isNearStation = Controller.IsNearHealthStation(transform.position, healthStation.AirplaneDock.position);
                    // Coming within DistanceToHealthStation stops movement and starts healing only
                    // once.
                    if (isNearStation && !isHealing)
                    {
                        Model.RegenerateParticleSystem.Play();
                        StopPathfinding();
                        isHealing = true;
                    }
                    else if (!isNearStation)
                    {
                        // Out of range, the plane heads for the dock and clears healthStation, so
                        // the next call looks up the nearest free station again.
                        isHealing = false;
                        StartPathfinding(new VecOrTrans(healthStation.AirplaneDock.position), Model.standardRepathRate);
                        healthStation = null;
                    }
                }
                else
                {
                    // With no free station, the plane behaves normally despite its low health.
                    Model.RegenerateParticleSystem.Stop();
                    base.ProcessPersonaAction();
                }
            }
            else
            {
                // If health was reported safe before OnUpdate ended the heal, persona actions stay
                // paused until healing finishes.
                if (isHealing)
                    return;
                Model.RegenerateParticleSystem.Stop();
                base.ProcessPersonaAction();
            }
        }

        void OnLowHealth()
        {
            // The station is found right away; ProcessPersonaAction searches again if none was
            // free.
            healthStation = Controller.GetNearestHealthStation(transform.position);
            Model.healthIsLow = true;
        }

        void OnSafeHealth()
        {
            Model.healthIsLow = false;
        }


    }
}
