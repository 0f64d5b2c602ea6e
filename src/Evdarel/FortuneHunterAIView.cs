/*
 * Runs the fortune hunter plane. While peaceful, it flies to fish and pickups or straight to the
 * active portal. Once it holds enough loot or runs low on health, it speeds up and dives. It turns
 * hostile after repeated hits while attacking, or when near an unsafe portal. While hostile it
 * listens for its target's loot drop, and when that drop happens it stops attacking and collects
 * the dropped items. A portal choice moves it into the new level, and leaving play destroys it.
 */
using UnityEngine;
using System;
using System.Linq;
using Evdarel.Items;
using Evdarel.Interfaces;
using Actors.AI;
using Evdarel.AI.Personas;

namespace Evdarel
{
    public class FortuneHunterAIView : DropLootAIView<FortuneHunterAIModel, FortuneHunterAIController>
    {

        /// <summary>
        /// Transforms of the loot dropped by the last target. OnActionTargetLootDrop fills this
        /// array and CollectDroppedLoot walks it. It starts empty, so nothing is collected before a
        /// drop.
        /// </summary>
        private Transform[] droppedLoot = new Transform[0];

        private Transform noAnimParent;

        #region ViewImplementation
        public override void Awake()
        {
            base.Awake();

            gameObject.tag = "FortuneHunter";

            // The starting speed is kept because PrepareForDive multiplies Model.speed.
            // SetInitialLayerPosition restores it.
            originalSpeed = Model.speed;

            // On low health the hunter speeds up and dives, unless it is hooked.
            Model.OnHealthIsLow += new Action(delegate
            {
                if (!IsHooked)
                {
                    PrepareForDive();
                    GoDive(Model.DiveTransitionDuration, Model.DeleteAfterDive);
                }
            });

            // This subscription is removed again in OnDestroy.
            GameModel.AddOnGameStateChanged(OnGameStateChanged);
        }

        /// <summary>
        /// Every dive sets DIVE first. SetInitialLayerPosition reads this state, and
        /// ProcessPersonaAction stops deciding once isDiving is also set.
        /// </summary>
        public override void GoDive(float duration, bool destroy = true)
        {
            Model.CurrState = FortuneHunterAIModel.FortuneHunterState.DIVE;
            base.GoDive(duration, destroy);
        }

        public override void Start()
        {
            base.Start();
            // SetInitialLayerPosition runs on every portal choice and is unregistered in
            // OnDestroy.
            PortalManagerView.RegisterOnPortalChoose(SetInitialLayerPosition);
            currentLayer = GameView.Instance.LevelView.CurrentLayer;
        }

        /// <summary>
        /// Undoes the subscriptions made in Awake, Start and ProcessPersonaAction. The last action
        /// target is only unhooked when it is a different object from the current one, so the same
        /// handler is not removed twice.
        /// </summary>
        public override void OnDestroy()
        {
            PortalManagerView.UnregisterOnPortalChoose(SetInitialLayerPosition);

            if (!object.ReferenceEquals(Model.ActionTarget, null) && Model.ActionTarget is IAIView)
            {
                ((IAIView)Model.ActionTarget).UnregisterOnLootDrop(OnActionTargetLootDrop);
            }
            if (lastActionTarget is IAIView && !object.ReferenceEquals(lastActionTarget, Model.ActionTarget))
            {
                ((IAIView)lastActionTarget).UnregisterOnLootDrop(OnActionTargetLootDrop);
            }
            GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
            base.OnDestroy();
        }
        #endregion

        /// <summary>
        /// Speed grows by DiveSpeedMultiplier (3 by default), so 10 becomes 30. Only
        /// SetInitialLayerPosition restores it.
        /// </summary>
        protected virtual void PrepareForDive()
        {
            Model.speed *= Model.DiveSpeedMultiplier;
            StopPathfinding();
            isDiving = true;
        }

        private bool isDiving = false;
        private ISkyActorView lastActionTarget = null;

        public override void ProcessPersonaAction()
        {
            // Once a dive has actually started, nothing more is decided.
            if (Model.CurrState == FortuneHunterAIModel.FortuneHunterState.DIVE && isDiving) return;
            
            // Hostility only changes outside COLLECTDROP. The hunter turns hostile when
            // SameLastAttackers holds for HitsToHostility hits (3 by default) while it is
            // attacking and pursuing, and FractionMatrix allows attacking the last attacker.
            // Otherwise a hostile hunter calms down and its state resets to NONE.
            if (!(Model.CurrState == FortuneHunterAIModel.FortuneHunterState.COLLECTDROP) && SameLastAttackers(Model.HitsToHostility) && 
                Model.currentPersonaAction == Persona.PersonaAttackActions.ATTACKING && 
                Model.currentPersonaMovement == Persona.PersonaMoveActions.PURSUING)
            {

                if (FractionMatrix.Instance.CheckForAttack(this.ActorType, GetLastAttacker().ActorType))
                {
                    Model.BecomeHostile();
                }
            }
            else if (!(Model.CurrState == FortuneHunterAIModel.FortuneHunterState.COLLECTDROP) && Model.IsHostile)
            {
                Model.BecomeNonHostile();
            }

            // Within 10 units of the active portal, while that portal is not currentlySafe, the
            // hunter turns hostile regardless of the checks above, even during COLLECTDROP.
            if (Vector3.Distance(transform.position, GameView.Instance.LevelView.CurrentActivePortalTransform.position) < 10f && 
                !GameView.Instance.LevelView.CurrentActivePortalTransform.GetComponent<PortalManagerView>().currentlySafe)
            {
                Model.BecomeHostile();
            }

            // While hostile, it keeps the loot-drop subscription on its current target and leaves
            // the fighting to the base persona logic.
            if (Model.IsHostile)
            {
                if (!object.ReferenceEquals(Model.ActionTarget, null))
                {
                    // It subscribes only when the target changes. The old target's handler is
                    // removed before the new one is added.
                    if (lastActionTarget == null || !object.ReferenceEquals(lastActionTarget, Model.ActionTarget))
                    {
                        if (lastActionTarget is IAIView)
                        {
                            ((IAIView)lastActionTarget).UnregisterOnLootDrop(OnActionTargetLootDrop);
                        }
                        lastActionTarget = Model.ActionTarget;
                        if (Model.ActionTarget is IAIView)
                        {
                            ((IAIView)Model.ActionTarget).RegisterOnLootDrop(OnActionTargetLootDrop);
                        }
                    }
                }

                base.ProcessPersonaAction();
            }
            else
            {
                // EvaluteState turns NONE into COLLECT or RUSH and switches to DIVE once enough
                // loot is held, so NONE never reaches the switch below.
                Controller.EvaluteState();

                switch (Model.CurrState)
                {
                    case FortuneHunterAIModel.FortuneHunterState.COLLECTDROP:
                        CollectDroppedLoot();
                        break;

                    case FortuneHunterAIModel.FortuneHunterState.COLLECT:
                        CollectFishBarrel();
                        break;

                    case FortuneHunterAIModel.FortuneHunterState.RUSH:
                        GoToPortal();
                        break;

                    case FortuneHunterAIModel.FortuneHunterState.DIVE:
                        // The isDiving check stops PrepareForDive from multiplying the speed again
                        // on later ticks.
                        if (!isDiving)
                        {
                            PrepareForDive();
                            GoDive(Model.DiveTransitionDuration, Model.DeleteAfterDive);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Paths to the level's currently active portal.
        /// </summary>
        private void GoToPortal()
        {
            StartPathfinding(new Evdarel.Helpers.VecOrTrans(GameView.Instance.LevelView.CurrentActivePortalTransform), Model.standardRepathRate);
        }

        /// <summary>
        /// Heads for the first dropped item that still exists and moves on to the next as items are
        /// destroyed. When all are gone, it returns to NONE for a fresh choice.
        /// </summary>
        private void CollectDroppedLoot()
        {
            foreach (var droppedLootTransform in droppedLoot)
            {
                if (droppedLootTransform != null)
                {
                    StartPathfinding(new Evdarel.Helpers.VecOrTrans(droppedLootTransform), Model.standardRepathRate);
                    return;
                }
            }

            Model.CurrState = FortuneHunterAIModel.FortuneHunterState.NONE;
        }

        /// <summary>
        /// Searches within SearchRange (30 units) for pickups whose type is in CollectLoot and for
        /// active boids, and paths to the closest. If none is in range, it heads for the portal
        /// instead.
        /// </summary>
        private void CollectFishBarrel()
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position, Model.SearchRange);

            Transform nearestTarget = null;
            float distNearestTarget = 0f;

            foreach (Collider collider in colliders)
            {
                PickupView vi = collider.gameObject.GetComponent<PickupView>();

                // vi.Model is read without a null check, so every PickupView found here must have
                // a model.
                if (!object.ReferenceEquals(vi, null) && Model.CollectLoot.Contains(vi.Model.LootType))
                {
                    AssignNearestTarget(ref nearestTarget, ref distNearestTarget, collider);
                }

                IBoid fish = collider.GetComponent<IBoid>();

                if (!object.ReferenceEquals(fish, null) && fish.IsActive())
                {
                    AssignNearestTarget(ref nearestTarget, ref distNearestTarget, collider);
                }
            }

            if (!object.ReferenceEquals(nearestTarget, null))
            {
                StartPathfinding(new Evdarel.Helpers.VecOrTrans(nearestTarget), Model.standardRepathRate);
            }
            else
            {
                GoToPortal();
            }
        }

        /// <summary>
        /// Keeps a running minimum. The first candidate is taken, and later ones replace it only if
        /// strictly closer, so of two candidates both at 12 units the first one stays.
        /// </summary>
        private void AssignNearestTarget(ref Transform nearestTarget, ref float distNearestTarget, Collider coll)
        {
            if (nearestTarget == null)
            {
                nearestTarget = coll.transform;
                distNearestTarget = Vector3.Distance(transform.position, coll.transform.position);
            }
            else
            {
                var dist = Vector3.Distance(transform.position, coll.transform.position);

                if (dist < distNearestTarget)
                {
                    nearestTarget = coll.transform;
                    distNearestTarget = dist;
                }
            }
        }

        /// <summary>
        /// Called when the hostile target drops loot. The attack stops, hostility ends, and the
        /// hunter collects the dropped transforms. BecomeNonHostile sets NONE, which COLLECTDROP
        /// then overrides, so the order of these lines matters.
        /// </summary>
        public void OnActionTargetLootDrop(object sender, OnLootDropArgs args)
        {
            ReleaseAttack();
            Model.BecomeNonHostile();
            Model.CurrState = FortuneHunterAIModel.FortuneHunterState.COLLECTDROP;
            droppedLoot = args.loot;
        }


        /// <summary>
        /// Places the hunter on the far side of the level from the chosen portal. The radius is
        /// Level_Radius plus Level_Radius_Increase for each layer above the first. With radius 100,
        /// a portal at x = 80 gives 80 - 200 = -120, clamped to -100. The same is done for z, while
        /// the portal's height is kept.
        /// </summary>
        private void SetInitialLayerPosition(Transform trans)
        {
            // A hunter that is diving and set to be deleted is not moved into the new level.
            if (Model.CurrState == FortuneHunterAIModel.FortuneHunterState.DIVE && Model.DeleteAfterDive)
                return;

            var fromPortalPos = trans.position;
            var radius = PlayerSettings.Level_Radius + PlayerSettings.Level_Radius_Increase * (GameView.Instance.LevelView.CurrentLayer - 1);

            var newPos = Vector3.zero;

            newPos.y = fromPortalPos.y;

            if (fromPortalPos.x > 0)
            {
                newPos.x = UnityEngine.Mathf.Clamp(fromPortalPos.x - 2*radius, -radius, radius);
            }
            else
            {
                newPos.x = UnityEngine.Mathf.Clamp(fromPortalPos.x + 2 * radius, -radius, radius);
            }

            if (fromPortalPos.z > 0)
            {
                newPos.z = UnityEngine.Mathf.Clamp(fromPortalPos.z - 2 * radius, -radius, radius);
            }
            else
            {
                newPos.z = UnityEngine.Mathf.Clamp(fromPortalPos.z + 2 * radius, -radius, radius);
            }

            // Trails are switched off around the jump, so the teleport is not drawn as a streak,
            // and switched back on afterwards.
            TrailRenderer[] trails = GetComponentsInChildren<TrailRenderer>();
            foreach (var trail in trails)
            {
                trail.enabled = false;
            }

            transform.position = newPos;
            transform.rotation = Quaternion.identity;

            // Clears DIVE and isDiving and resets the rigidbody before the pre-dive speed is
            // restored and the hunter heads for the portal.
            ResetState();

            Model.speed = originalSpeed;

            GoToPortal();

            foreach (var trail in trails)
            {
                trail.enabled = true;
            }

            AlwaysProcess = true;
        }

        private void ResetState()
        {
            Model.CurrState = FortuneHunterAIModel.FortuneHunterState.NONE;
            isDiving = false;
            ResetRigidbody();
        }

        /// <summary>
        /// On a level change the controller is told the new layer. An object whose ActorType is not
        /// FortuneHunter gets its active flag set from IsReallyActive and is then destroyed.
        /// </summary>
        protected override void LevelChanged(object sender, EventArgs<int> args)
        {
            Controller.LayerChanged(args.Value);
            if (!ActorType.Equals(global::ActorType.FortuneHunter))
            {
                gameObject.SetActive(Model.IsReallyActive);
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// States that are not listed leave the hunter alive.
        /// </summary>
        private void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            switch (e.Value)
            {
                // The hunter is destroyed whenever the game leaves active play for any of these
                // states, START included: the exhibition's idle wipe resets the level and goes there.
                case GameModel.State.START:
                case GameModel.State.WORKSHOP:
                case GameModel.State.MAIN_MENU:
                case GameModel.State.CUSTOMISATION:
                case GameModel.State.GAME_OVER:
                case GameModel.State.GAME_WON:
                case GameModel.State.RETURN_HOME:
                case GameModel.State.CRASH_HOME:
                    Destroy(gameObject);
                    break;
            }
        }
    }
}
