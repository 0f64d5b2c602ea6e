/*
 * Drives a whale enemy in the scene. Awake wires the animator and Rigidbody into the model and
 * sends the whale toward its spawn point mirrored across the world's vertical axis.
 * ProcessPersonaAction then turns the persona's movement and attack states into pathfinding,
 * despawning or attacks. An attack runs as a chain: AttackTarget picks the nearest enemy and an
 * attack type, WaitForAttack turns or sinks toward the enemy, and EndAttackWait starts the ram,
 * jump or sonar coroutine, which each finish in EndAttack. The animator's AttackType parameter
 * carries the chosen type, and no new attack starts while it is nonzero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CydaNix.Analytics;

namespace Evdarel
{
    public class WhaleAIView : AIView<WhaleAIModel, WhaleAIController>
    {
        /// <summary>
        /// Recomputed on every read from the current Rigidbody velocity.
        /// </summary>
        public float RamDamage { get { return getProportialRamDamage(); } }
        public float FishWorth { get { return Model.worth; } }
        public float HarpoonableHealth { get { return Model.HarpoonableHealth; } }
        public virtual Evdarel.Data.IEncyclopediaWhaleEntry EncyclopediaWhale => Model;

        private Renderer myRenderer;

        /// <summary>
        /// RamAndAim resets y to this height, undoing the sink applied during the ram wind-up.
        /// </summary>
        private float initalSpawnHeight;

        public void JumpTransitionStart()
        {
        }

        private Vector3 initalTarget;

        /// <summary>
        /// Each harpoon lowers the speed that SetSpeed produces. For example, a third harpoon with
        /// AttackingSpeed 1200 and 10 per harpoon leaves 1170.
        /// </summary>
        public void AddHarpoonCount()
        {
            Model.stuckHarpoons++;
            Controller.SetSpeed(Model.AttackingSpeed);
        }

        public override void Awake()
        {
            // OnCollisionEnter pushes against objects tagged "Enemy", so whales colliding with
            // each other get the 3000 push.
            this.gameObject.tag = "Enemy";
            base.Awake();

            RegisterUpdate();

            // Stored on the model so the controller and the attack coroutines share one animator
            // and one Rigidbody.
            Model.animator = GetComponentInChildren<Animator>();
            Model.R = GetComponent<Rigidbody>();
            initalSpawnHeight = this.transform.position.y;
            // Example: spawned at (10, 5, 20), targDir is (-10, 0, -20) and the target becomes
            // (-10, 5, -20), the spawn point mirrored across the vertical axis at the same height.
            Vector3 targDir = new Vector3(0, transform.position.y, 0) - transform.position;
            initalTarget = transform.position + targDir * 2;
            CurrentPersona.SetTravelTarget(new Evdarel.Helpers.VecOrTrans(initalTarget));

            // StartFleeing sets that same target again and also reports a failed order to the
            // persona.
            StartFleeing();

            GetComponentInChildren<Evdarel.Helpers.BroadcastOnVisible>().OnVisibleOnce += LogVisibleOnce;
            // EnemyNotifier gets a single stage, at HarpoonableHealth.
            GetComponentInChildren<EnemyNotifier>().Stages = new[] { Model.HarpoonableHealth };
        }

        public void SetHooked(bool val = true)
        {
            IsHooked = val;
        }


        /// <summary>
        /// Get the ram damage with fish velocity * velocity relation as a factor
        /// </summary>
        private float getProportialRamDamage()
        {
            // InverseLerp clamps to 0..1, placing the squared velocity between Model.speed and
            // maxRamSpeed squared. Example: speed 600, maxRamSpeed 105 (11025 squared) and a
            // squared velocity of 5812.5 give 0.5, so damage lands halfway from MinRamDamage 1 to
            // MaxRamDamage 7, i.e. 4.
            float propMaxSpeed = Mathf.InverseLerp(Model.speed, Mathf.Pow(Model.maxRamSpeed, 2), Model.R.velocity.sqrMagnitude);
            float damage = Mathf.Lerp(Model.MinRamDamage, Model.MaxRamDamage, propMaxSpeed);
            return damage;
        }

        public override void OnDestroy()
        {
            // Cancels any pending Invoke calls on this component before base teardown.
            CancelInvoke();
            base.OnDestroy();
        }

        public override void OnDeath()
        {
            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.FishDeath, transform.position, null);
            base.OnDeath();
        }

        #region Attack Functions
        private void CheckForAttack()
        {
            // A hooked whale that has been weakened below HarpoonableHealth stops attacking.
            if (IsHooked && Model.healthSystem.Health < Model.HarpoonableHealth)
                return;

            // With no target, the whale heads back toward its initial target instead of attacking.
            if (Model.ActionTarget == null || Model.ActionTarget.Equals(null))
            {
                StartFleeing();
                return;
            }
            AttackTarget();
        }

        public override void AttackTarget()
        {
            // AttackType must be 0 for a new attack to begin. The hooked guard repeats the one in
            // CheckForAttack, so direct callers are held back too.
            if ((!Model.IsReallyActive || Model.animator.GetInteger("AttackType") != 0)
                || (IsHooked && Model.healthSystem.Health < Model.HarpoonableHealth))
                return;

            base.AttackTarget();

            List<ISkyActorView> enemyList = GetEnemiesInRange();
            List<Transform> enemyTransformList = new List<Transform>();

            for (int i = 0; i < enemyList.Count; i++)
            {
                enemyTransformList.Add(enemyList[i].myTransform);
            }
            Transform nearestEnemy = getNearestEnemy(enemyTransformList.ToArray());

            if (nearestEnemy == null)
            {
                StartFleeing();

                return;
            }

            Controller.IsEnemyInRange(transform.position, transform.forward, nearestEnemy.position);

            // Attack codes are 1 for ram, 2 for jump and 3 for sonar. IsEnemyInRange always sets
            // exactly one flag, so one of the three is always chosen. Side enemies get a jump,
            // front or back enemies beyond SonarMaxDistance get a ram, and nearer ones get a
            // sonar. Example: with SonarMaxDistance 20, an enemy 30 units ahead is rammed.
            int currentAttack = 0;
            if (Model.AttackRight || Model.AttackLeft)
                currentAttack = 2;
            else if (Model.AttackFront || Model.AttackBack)
            {
                if (Vector3.Distance(nearestEnemy.position, transform.position) > Model.SonarMaxDistance)
                    currentAttack = 1;
                else
                    currentAttack = 3;
            }

            Model.animator.SetInteger("AttackType", currentAttack);
            ProcessWhaleAttack(currentAttack, nearestEnemy);
        }


        void ProcessWhaleAttack(int currentAttackType, Transform enemy)
        {
            StopCoroutine("WaitForAttack");
            StartCoroutine(WaitForAttack(currentAttackType, enemy));
        }

        void EndAttack(int currentAttack)
        {
            switch (currentAttack)
            {
                case 1://ram
                    break;
                case 2://jump
                    Model.animator.SetTrigger("WaitEnd");
                    break;
                case 3://sonar
                    break;
            }
            // AttackEnd fires for every attack type; a jump also gets WaitEnd first.
            Model.animator.SetTrigger("AttackEnd");
        }

        IEnumerator WaitForAttack(int currentAttack, Transform enemy)
        {
            // Ram and sonar spend AverageAttackWaitTime turning toward the enemy along the
            // RotationEasing curve, while a jump waits a single frame.
            if (currentAttack == 1 || currentAttack == 3)
            {
                Vector3 dirToEnemy = enemy.position - transform.position;
                Quaternion lookRot = Quaternion.LookRotation(dirToEnemy, Vector3.up);
                Quaternion iniRot = transform.rotation;
                Vector3 sinkPos = transform.position + new Vector3(0, Model.RamSinkHeight, 0);
                for (float i = 0; i < Model.AverageAttackWaitTime; i += Time.deltaTime)
                {
                    // A destroyed enemy ends the attack at once, firing the end triggers without
                    // starting any attack coroutine.
                    if (enemy == null)
                    {
                        EndAttack(currentAttack);
                        StopCoroutine("WaitForAttack");
                        yield break;
                    }

                    dirToEnemy = enemy.position - transform.position;
                    lookRot = Quaternion.LookRotation(dirToEnemy, Vector3.up);

                    float t = Mathf.InverseLerp(0, Model.AverageAttackWaitTime, i);
                    float easeval = Utils.Ease.GetEase(Model.RotationEasing, t, 0, 1);
                    transform.rotation = Quaternion.Lerp(iniRot, lookRot, easeval);
                    if (currentAttack == 1)
                        transform.position = Vector3.Lerp(transform.position, sinkPos, easeval);

                    yield return null;
                }
            }
            else
                yield return null;

            EndAttackWait(currentAttack, enemy);
        }

        void EndAttackWait(int currentAttack, Transform enemy)
        {
            Model.animator.SetInteger("AttackType", currentAttack);
            Model.animator.SetTrigger("WaitEnd");

            switch (currentAttack)
            {
                case 1:
                    StartCoroutine(RamAndAim(enemy));
                    break;
                case 2:
                    StartCoroutine(JumpAndStamp(enemy));
                    break;
                case 3:
                    StartCoroutine(SonarAndAim(enemy));
                    break;
                default:
                    StartCoroutine(JumpAndStamp(enemy));
                    break;
            }
        }

        IEnumerator JumpAndStamp(Transform enemy)
        {
            // The rise and fall last 17 and 6 physics steps of time. With a 0.02 s step that is
            // 0.34 s up and 0.12 s down.
            float goUpDuration = 17 * Time.fixedDeltaTime;
            float goDownDuration = 6 * Time.fixedDeltaTime;
            Animator ani = GetComponentInChildren<Animator>();
            float duration = ani.GetCurrentAnimatorStateInfo(0).length;
            Vector3 jumpPos = transform.position + new Vector3(0, Model.JumpHeight, 0);
            Vector3 origin = transform.position;
            float t = 0;
            for (float i = 0; i < goUpDuration; i += Time.deltaTime)
            {
                t = Mathf.InverseLerp(0, goUpDuration, i);
                transform.position = Vector3.Lerp(origin, jumpPos, t);
                yield return null;
            }

            // Hovers at jump height for JumpMaintainDuration seconds before coming down.
            yield return new WaitForSeconds(Model.JumpMaintainDuration);

            Vector3 landPos = transform.position;
            // Lands on the floor height of the current level layer, not at the height it jumped
            // from.
            landPos.y = PlayerSettings.Level_Y_Interval * GameView.Instance.LevelView.CurrentLayer;
            Vector3 goDownStart = transform.position;
            for (float i = 0; i < goDownDuration; i += Time.deltaTime)
            {
                t = Mathf.InverseLerp(0, goDownDuration, i);
                transform.position = Vector3.Lerp(goDownStart, landPos, t);
                yield return null;
            }
            // Snaps exactly to landPos because the last loop step stops short of t = 1.
            transform.position = landPos;
            EndAttack(2);
        }



        IEnumerator RamAndAim(Transform enemy)
        {
            // An impulse of mass × RamForce changes velocity by RamForce along forward, whatever
            // the mass.
            Model.R.AddForce(transform.forward * Model.R.mass * Model.RamForce, ForceMode.Impulse);
            Vector3 heightLerp = transform.position;
            heightLerp.y = initalSpawnHeight;
            transform.position = heightLerp;
            // Compares squared velocity against Model.speed. With speed 600, the charge lasts
            // while velocity exceeds about 24.5, steering toward the enemy every frame; a
            // destroyed enemy ends it early.
            while (Model.R.velocity.sqrMagnitude > Model.speed)
            {
                if (enemy == null)
                    break;
                Vector3 dirToEnemy = enemy.position - transform.position;
                // The force scales with the unnormalised direction, so a more distant enemy pulls
                // harder.
                Model.R.AddForce(dirToEnemy * Model.R.mass * Model.RamForce, ForceMode.Force);
                yield return null;
            }
            EndAttack(1);
        }


        IEnumerator SonarAndAim(Transform enemy)
        {
            Vector3 dirToEnemy = enemy.position - transform.position;
            Quaternion lookRot = Quaternion.LookRotation(dirToEnemy, Vector3.up);
            float t = 0;
            Quaternion iniRot = transform.rotation;

            // The sonar effect spawns 12 units ahead and is parented to the whale while keeping
            // its world position, so it follows the whale's turns.
            GameObject sonar = ParticleSpawner.Instance.RequestParticleWithReference(ParticleSpawner.ParticleType.WhaleSonarAttack, transform.position + transform.forward * 12, transform);

            sonar.transform.SetParent(transform, true);
            sonar.transform.rotation = transform.rotation;
            sonar.transform.SetParent(transform, true);

            dirToEnemy = enemy.position - transform.position;
            // The turn aims at the direction captured before the loop, so it does not follow an
            // enemy that moves during the sonar.
            for (float i = 0; i < Model.SonarDuration; i += Time.deltaTime)
            {
                if (enemy != null)
                {
                    lookRot = Quaternion.LookRotation(dirToEnemy, Vector3.up);
                    t = Mathf.InverseLerp(0, Model.SonarDuration, i);
                    transform.rotation = Quaternion.Lerp(iniRot, lookRot, t);
                    yield return null;
                }
            }

            var ps = sonar.GetComponent<ParticleSystem>();
            var em = ps.emission;
            // Stopping emission lets the existing particles finish before the object is destroyed
            // 3 seconds later.
            em.rateOverTime = 0;

            Destroy(sonar, 3);
            EndAttack(3);
        }

        private Transform getNearestEnemy(Transform[] enemies)
        {
            // An empty list makes the whale flee and returns null.
            if (enemies.Length < 1)
            {
                StartFleeing();
                return null;
            }

            Transform nearestEnemy = enemies[0];
            float nearestDistance = 999999;
            float currentDistance = 0;
            // A linear scan where only a strictly smaller distance replaces the current pick, so
            // on ties the earlier enemy wins.
            for (int i = 0; i < enemies.Length; i++)
            {
                currentDistance = Vector3.Distance(transform.position, enemies[i].position);
                if (currentDistance < nearestDistance)
                {
                    nearestDistance = currentDistance;
                    nearestEnemy = enemies[i];
                }
            }
            return nearestEnemy;
        }
        #endregion

            public override void ProcessPersonaAction()
        {
            // Inactive whales do nothing. Otherwise the movement state is handled first, then the
            // attack state.
            if (!Model.IsReallyActive)
                return;

            switch (Model.currentPersonaMovement)
            {
                case Evdarel.AI.Personas.Persona.PersonaMoveActions.IDLE:
                    StopPathfinding();
                    break;
                case Evdarel.AI.Personas.Persona.PersonaMoveActions.TURRET_MODE:
                    StopPathfinding();
                    break;
                case Evdarel.AI.Personas.Persona.PersonaMoveActions.ROAMING:
                    SetSpeed(Model.TravellingSpeed);
                    // A new roaming coroutine starts on every call made while in ROAMING.
                    StartCoroutine(SetRoamingTargetAndRoam());
                    break;
                case Evdarel.AI.Personas.Persona.PersonaMoveActions.FLEEING:
                    // The FLEEING state removes the whale from the scene outright.
                    Destroy(this.gameObject);
                    break;
                case Evdarel.AI.Personas.Persona.PersonaMoveActions.PURSUING:
                    CheckForPursuit();
                    break;
                case Evdarel.AI.Personas.Persona.PersonaMoveActions.TRAVELLING:
                    SetSpeed(Model.TravellingSpeed);
                    Travel();
                    break;
            }

            switch (Model.currentPersonaAction)
            {
                case Evdarel.AI.Personas.Persona.PersonaAttackActions.ATTACKING:
                    CheckForAttack();
                    break;
                case Evdarel.AI.Personas.Persona.PersonaAttackActions.SCOUTING:
                    CheckForEnemies();
                    break;
                case Evdarel.AI.Personas.Persona.PersonaAttackActions.NONE:
                    break;
                case Evdarel.AI.Personas.Persona.PersonaAttackActions.IDLE:
                    break;
            }
        }

        /// <summary>
        /// Only the empty case acts: with no enemy in range the whale flees, and otherwise nothing
        /// changes.
        /// </summary>
        private void CheckForPursuit()
        {
            List<ISkyActorView> enemyList = GetEnemiesInRange();
            List<Transform> enemyTransformList = new List<Transform>();

            for (int i = 0; i < enemyList.Count; i++)
            {
                enemyTransformList.Add(enemyList[i].myTransform);
            }
            Transform nearestEnemy = getNearestEnemy(enemyTransformList.ToArray());

            if (nearestEnemy == null)
            {
                StartFleeing();

                return;
            }
        }

        private void CheckForFlee()
        {
            StartFleeing();
        }

        public void StartFleeing()
        {
            // This heads back to the mirrored initial target and tells the persona its order
            // failed; removal from the scene happens only in the FLEEING movement case.
            CurrentPersona.SetTravelTarget(new Evdarel.Helpers.VecOrTrans(initalTarget));
            CurrentPersona.FailedOrder();
        }

        public override void OnCollisionEnter(Collision collision)
        {
            // Ignored while inactive or paused. Otherwise the bump effect appears at the first
            // contact point.
            if (!Model.IsActive || GameView.Instance.Paused)
                return;
            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpAirplane, collision.contacts[0].point, null);
            Vector3 dir;
            if (collision.transform.tag == "Rock")
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpRock, collision.contacts[0].point, null);
                dir = (transform.position - collision.contacts[0].point);
                // Rocks push the whale away from the contact point with 4000, and objects tagged
                // Enemy, Player or Detachable push with 3000. Other objects apply no push.
                myRigidbody.AddForce(dir.normalized * 4000);
            }
            else if (collision.transform.tag == "Enemy" || collision.transform.tag == "Player" || collision.transform.tag == "Detachable")
            {
                dir = (transform.position - collision.contacts[0].point);
                myRigidbody.AddForce(dir.normalized * 3000);
            }

            ISkyActorView attacker = collision.gameObject.GetComponent<ISkyActorView>();
            // A same-type collision deals no damage when DontCountFriendlyFire is set. Any other
            // actor counts as an attacker dealing DefaultCollisionDamage.
            if (attacker != null && attacker.ActorType == ActorType && Model.DontCountFriendlyFire)
                return;
            if (attacker != null)
                Controller.GotAttackedBy(attacker, Model.DefaultCollisionDamage, myRigidbody);
        }

        private void LogVisibleOnce()
        {
            // Called once through OnVisibleOnce, which Awake subscribes, and reports the sighting
            // along with the current level layer.
            AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.GameInteraction, AnalyticsCommon.EvAction.WhaleSighting, AnalyticsCommon.EvLabel.Level, GameView.Instance.LevelView.CurrentLayer);
        }
    }
}
