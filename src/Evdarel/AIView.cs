/*
 * Runs a persona-driven AI actor on top of the sky-actor view. Each update it checks whether it is
 * near enough to the camera to run, asks the controller for new persona orders when due, and turns
 * the current movement and attack states into pathfinding, pursuit, fleeing, attacks or scouting.
 * Movement goes only through an optional AIRaycastPathfindingView found in Awake, whose
 * end-of-path event feeds back into new orders. The model holds the shared state (action target,
 * roaming and flee positions, active flag), and the controller computes targets. On death, loot is
 * scattered in rings and reported to listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Actors;
using Actors.AI;
using CydaNix.Util;
using Evdarel;
using Evdarel.AI;
using Evdarel.AI.Personas;
using Evdarel.Helpers;
using Evdarel.Items;
using Cinemachine;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Evdarel
{
    /// <summary>
    /// Contract other systems use to drive an AI view: direct health changes, freezing movement,
    /// loot-drop subscription, hostility, home point, temporary collider shutdown and the persona
    /// and activity flags.
    /// </summary>
    public interface IAIView : IAwake, IUpdate
    {
        IPlaceHolderSpawner MySpawner { get; set; }

        LootManager MyLootManager { get; }
        void DecreaseHealth(float _h);
        void IncreaseHealth(float _h);
        void SetHealth(float _h);
        float Health { get;  }
        void FreezeAIMovement();
        void UnfreezeAIMovement();
        void RegisterOnLootDrop(EventHandler<OnLootDropArgs> action);
        void UnregisterOnLootDrop(EventHandler<OnLootDropArgs> action);
        bool AlwaysProcess { get; set; }
        void SetHostile(bool ishostile);
        void SetHomePoint(VecOrTrans homePoint);
        void ColliderStartDeactivation(float duration);
        IPersona CurrentPersona { get; }
        bool IsReallyActive { get; set; }
    }
    
    /// <summary>
    /// Generic view bound to an AIModel and its AIController; derived views supply concrete types
    /// and override the attack, scouting and death hooks.
    /// </summary>
    public class AIView<M, C> : SkyActorView<M, C>, IAIView 
        where M : AIModel
        where C : AIController<M>, new() 
    {
        public string EnemyID;
        private AIRaycastPathfindingView raycastPathfinding;
        public LootManager lootManager;
        private IPlaceHolderSpawner mySpawner;
        /// <summary>
        /// Stays NONE when the object has no AIRaycastPathfindingView, in which case
        /// StartPathfinding and StopPathfinding do nothing.
        /// </summary>
        private PathfindingType pathfindingType = PathfindingType.NONE;

        /// <summary>
        /// Reused buffer filled by GetEnemiesInRange so scans allocate no new list; each scan
        /// replaces its contents.
        /// </summary>
        protected List<ISkyActorView> EnemiesCache = new List<ISkyActorView>();

        public IPersona CurrentPersona
        {
            get { return Model.CurrentPersona; }
        }

        public bool IsReallyActive
        {
            get { return Model.IsReallyActive; }
            set { Model.IsReallyActive = value; }
        }

        public LootManager MyLootManager
        {
            get { return lootManager; }
        }

        public bool IsHostile
        {
            get { return Model.IsHostile; }
        }

        public IPlaceHolderSpawner MySpawner
        {
            get
            {
                return mySpawner;
            }
            set
            {
                mySpawner = value;
            }
        }
        
        /// <summary>
        /// Both the model's own flag and the current game mode must allow help requests.
        /// </summary>
        public bool CanRequestHelp {
            get {
                return Model.CanRequestHelp && GameModeSettings.Current.AllowHelpRequests;
            }
        }
        public int HitsToHelp {
            get {
                return Model.HitsToHelp;
            }
        }

        public Transform[] Helpers {
            get {
                return Model.Helpers;
            }
        }
    
        /// <summary>
        /// Raised from OnDeath with the spawned loot transforms; callers attach through
        /// RegisterOnLootDrop and UnregisterOnLootDrop.
        /// </summary>
        protected event EventHandler<OnLootDropArgs> onLootDrop;

        #region Interface
        /// <summary>
        /// Writes straight to the model's health system; any limits or death handling come from
        /// that system, not from these methods.
        /// </summary>
        public void DecreaseHealth(float _h)
        {
            Model.healthSystem.Health -= _h;
        }

        public void IncreaseHealth(float _h)
        {
            Model.healthSystem.Health += _h;
        }

        public void SetHealth(float _h)
        {
            Model.healthSystem.Health = _h;
        }

        public float Health
        {
            get { return Model.healthSystem.Health; }
        }

        public void FreezeAIMovement()
        {
            Model.AIMovementFrozen = true;
        }
       

        public void UnfreezeAIMovement()
        {
            Model.AIMovementFrozen = false;
        }

        public void RegisterOnLootDrop(EventHandler<OnLootDropArgs> action)
        {
            onLootDrop += action;
        }

        public void UnregisterOnLootDrop(EventHandler<OnLootDropArgs> action)
        {
            onLootDrop -= action;
        }

        /// <summary>
        /// The setter also writes the flag onto the pathfinding component's model, so it expects
        /// that component to exist.
        /// </summary>
        public bool AlwaysProcess
        {
            get
            {
                return Model.AlwaysProcess;
            }
            set
            {
                Model.AlwaysProcess = value;
                raycastPathfinding.Model.AlwaysProcess = value;
            }
        }
        
        public void SetHostile(bool isHostile)
        {
            Model.SetHostile(isHostile);
        }

        #endregion

        #region Original

        private enum PathfindingType
        {
            NONE,
            ASTAR,
            RAYCAST
        }
        
        /// <summary>
        /// The start persona is set up before anything reads CurrentPersona, which comes from the
        /// model. A raycast pathfinding component, if present, selects RAYCAST mode and reports
        /// path ends to OnEndReached; the stage and level subscriptions made here are undone in
        /// OnDestroy.
        /// </summary>
        public override void Awake () {
            base.Awake ();
            Model.SetupStartPersona();
            CurrentPersona.SetHomePosition(new VecOrTrans(transform.position));
            
            raycastPathfinding = GetComponent<AIRaycastPathfindingView>();
            
            if (raycastPathfinding != null) {
                raycastPathfinding.OnEndOfPathReached += OnEndReached;
                pathfindingType = PathfindingType.RAYCAST;
            }
            Model.OnStageChanged += OnStageChanged;
            // OnLevelChanged is reached through the LevelModel type, so this subscription outlives
            // the object unless removed in OnDestroy.
            LevelModel.OnLevelChanged += LevelChanged;
            if (GameView.Instance!= null && GameView.Instance.LevelView!= null) {
                Controller.SetLayer(GameView.Instance.LevelView.CurrentLayer);
            }

            SetHomePoint(new VecOrTrans(myTransform.position));
        }
        
        /// <summary>
        /// Removes the handlers Awake added so the level event and the pathfinding component stop
        /// calling into a destroyed view.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            Model.OnStageChanged -= OnStageChanged;
            LevelModel.OnLevelChanged -= LevelChanged;
            
            if (raycastPathfinding != null) {
                raycastPathfinding.OnEndOfPathReached -= OnEndReached;
            }
        }

        /// <summary>
        /// Places one pickup per loot prefab around the actor. For full items the generic item
        /// prefab is spawned, and when the loot prefab differs from it, that prefab is passed to
        /// the pickup as an override.
        /// </summary>
        public override void OnDeath()
        {
            LootContainer loot = lootManager.GetLoot();
            var spawnOffset = 2f;
            var ringAmount = 3;
            List<Transform> droppedLoot = new List<Transform>();
            for(int i = 0; i <loot.Prefabs.Length; i++)
            {
                Vector3 spawnPos = transform.position;
                // With three items per ring the angle is 120*i plus 60 times (i/3 in integer
                // division, plus one), and the radius is 2 times that same factor: items 0 to 2
                // sit at 60, 180 and 300 degrees from forward 2 units out, items 3 to 5 at 120,
                // 240 and 0 degrees 4 units out, so each ring is offset from the one before.
                Vector3 rotatedPos = Quaternion.AngleAxis(360/ringAmount * i  + 360 / ringAmount / 2 * (Mathf.Floor( (i / ringAmount) ) + 1f), Vector3.up) * transform.forward;
                spawnPos += rotatedPos.normalized * spawnOffset * (Mathf.Floor((i / ringAmount)) + 1f);
                Transform item = null;
                if (loot.Type == Loot.LootType.ITEM_FULLITEM)
                {
                    item = Instantiate(ItemManagerView.Instance.GenericItemPrefab, spawnPos, Quaternion.identity);
                }
                else
                {
                    item = Instantiate(loot.Prefabs[i], spawnPos, Quaternion.identity);
                    
                }
                
                droppedLoot.Add(item);
                
                PickupView pickup = item.GetComponent<PickupView>();
                if(pickup != null)
                {
                    if (loot.Type == Loot.LootType.ITEM_FULLITEM)
                    {
                        if (loot.Prefabs[i].name != ItemManagerView.Instance.GenericItemPrefab.name)
                        {
                            pickup.SetupLootOverride(loot.Type, loot.ID, loot.Prefabs[i].gameObject);
                        }
                        else
                        {
                            pickup.SetupLoot(loot.Type, loot.ID);
                        }
                    }
                    else
                    {
                        pickup.SetupLoot(loot.Type, loot.ID);
                    }
                }
                else
                {
                    // Such items still stay in the dropped list and are reported to loot-drop
                    // listeners.
                    Debug.LogError("Wanted to SetupLoot on: " + item+ " but it has no PickupView!");
                }
            }
            if(onLootDrop != null) {
                onLootDrop(this, new OnLootDropArgs() {loot= droppedLoot.ToArray()});
            }
            
            base.OnDeath();
        }
        
        /// <summary>
        /// Runs only in the LEVEL game state. Unless AlwaysProcess is set, an actor 180 units or
        /// more from the camera on the plane (compared squared, 32400) is marked inactive and skips
        /// all AI. An active actor requests new persona orders once Time.time passes the model's
        /// next recalculation time.
        /// </summary>
        public override void OnUpdate() {
            base.OnUpdate();
            
            if (GameView.Instance.CurrentState!= GameModel.State.LEVEL) {
                return;
            }
            
            var playerPos = this.Position;
        
            if (!Model.AlwaysProcess && GameView.Instance.LevelView.Controller.GetPlanarSquareDistanceToCam(playerPos) >= Mathf.Pow(180f, 2f)) {
                Model.IsReallyActive = false;
                return;
            }
            Model.IsReallyActive = true;
            
            if (Time.time > Model.NextRecalculationTime) {
                GetNewPersonaOrder();
            }
          
            //make the persona always look to his action target, should it exist. (Useful for turrets
            if (CurrentPersona != null) {
                // In turret mode with a target and unfrozen movement, the actor turns toward the
                // target by at most the pathfinding component's RotationSpeed degrees per update.
                if (CurrentPersona.CurrentPersonaMoveAction == Persona.PersonaMoveActions.TURRET_MODE &&
                    !ReferenceEquals(Model.ActionTarget, null) && !Model.AIMovementFrozen) {
                 
                    Vector3 direction = Model.ActionTarget.myTransform.position - playerPos;
                    Quaternion targetRotation = Quaternion.LookRotation(direction);
                    Quaternion newRotation = Quaternion.RotateTowards(myTransform.rotation, targetRotation, raycastPathfinding.RotationSpeed);
             
                    myTransform.rotation = newRotation;
                }
            }
        }

        /// <summary>
        /// The controller updates persona actions first so ProcessPersonaAction acts on fresh
        /// movement and attack states.
        /// </summary>
        void GetNewPersonaOrder() {
            Controller.UpdatePersonaActions();
            ProcessPersonaAction();
        }
        
        /// <summary>
        /// When SameLastAttackers holds for HitsToHelp, asks a helper for aid and turns this actor
        /// hostile.
        /// </summary>
        protected virtual void CallHelpOnSuppressingFire() {
            if (SameLastAttackers(HitsToHelp)) {
                RequestHelp();
                SetHostile(true);
            }
        }

        /// <summary>
        /// Does nothing while inactive or with the GameObject disabled. Otherwise it may request
        /// help, then handles the movement state and the attack state separately, so one order can
        /// both move and attack; states without a case change nothing.
        /// </summary>
        public virtual void ProcessPersonaAction() {
            if (!Model.IsReallyActive || !gameObject.activeSelf) {
                return;
            }
            //Check if we should call help
            if (CanRequestHelp) {
                CallHelpOnSuppressingFire();
            }
            //Handle Movement States
            switch (Model.currentPersonaMovement) {
                case Persona.PersonaMoveActions.IDLE:
                    StopPathfinding();
                    break;
                case Persona.PersonaMoveActions.TURRET_MODE:
                    StopPathfinding();
                    break;
                case Persona.PersonaMoveActions.ROAMING:
                    StartCoroutine(SetRoamingTargetAndRoam());
                    break;
                case Persona.PersonaMoveActions.FLEEING:
                    CheckForFlee();
                    break;
                case Persona.PersonaMoveActions.PURSUING:
                    CheckForPursuit();
                    break;
                case Persona.PersonaMoveActions.TRAVELLING:
                    Travel();
                    break;
            }

            // Handle Attack States
            switch (Model.currentPersonaAction) {
                case Persona.PersonaAttackActions.ATTACKING:
                    CheckForAttack();
                    break;
                case Persona.PersonaAttackActions.SCOUTING:
                    CheckForEnemies();
                    break;
            }
        }

        /// <summary>
        /// Called by the pathfinding component at the end of a path; the persona is told first so
        /// the next orders account for it.
        /// </summary>
        void OnEndReached() {
            CurrentPersona.PathEndReached();
            GetNewPersonaOrder();
        }

        /// <summary>
        /// Re-enables movement and passes the model's current speed with the target, so speed
        /// changes take effect on the next path request.
        /// </summary>
        public void StartPathfinding(VecOrTrans target, float repathRate) {
            if (pathfindingType == PathfindingType.RAYCAST) {
                raycastPathfinding.CanMove = true;
                raycastPathfinding.SetSpeed(Model.speed);
                raycastPathfinding.SetTarget(target);
            }
        }

        public void StopPathfinding() {
            if (pathfindingType == PathfindingType.RAYCAST) {
                raycastPathfinding.CanMove = false;
            }
        }
        
        
        private void PathfindingPresets(float repathRate) {
        }

        /// <summary>
        /// Asks the controller for a roaming target around the home position until the probe
        /// accepts it, waiting for the end of each frame between tries, then paths there. The probe
        /// casts down 9 units from 100 units above the target; it rejects the target only when that
        /// ray hits an object on the current level layer.
        /// </summary>
        public IEnumerator SetRoamingTargetAndRoam()
        {
            bool shouldSetRoam = false;
            while (!shouldSetRoam)
            {
                Controller.CalculateRoamingTarget(myTransform.position, CurrentPersona.HomePosition.Position);
            
                RaycastHit hit;
                if (Physics.Raycast(Model.RoamingTarget + Vector3.up * 100f, -Vector3.up, out hit, 9f))
                {
                    if (!GameView.Instance.LevelView.ObjectOnCurrentLayer(hit.transform.gameObject))
                    {
                        shouldSetRoam = true;
                    }
                }
                else
                {
                    shouldSetRoam = true;
                }
                
                yield return new WaitForEndOfFrame();
            }
            
            StartPathfinding(new VecOrTrans(Model.RoamingTarget), Model.standardRepathRate);
        }

        /// <summary>
        /// Compares squared distances to avoid a square root: with goalDistance 5, an offset of 5
        /// units or less (squared 25) reports the travel target reached; otherwise pathfinding is
        /// started toward it.
        /// </summary>
        public void Travel() {
            //Instead of using goaldistance that we use for attacks and stuff, we use pathfinding end distance.
            Vector3 dist = CurrentPersona.TravelTarget.Position - myTransform.position;
            if (dist.sqrMagnitude <= Mathf.Pow(Model.goalDistance,2)) {
                CurrentPersona.TravelTargetReached();
                
            } else {
                
                StartPathfinding(CurrentPersona.TravelTarget, Model.standardRepathRate);
            }
        }

        /// <summary>
        /// A missing action target fails the persona order; otherwise StartPursuit handles the
        /// chase.
        /// </summary>
        protected void CheckForPursuit() {
            if (ReferenceEquals(Model.ActionTarget, null) && CurrentPersona != null)
            {
                CurrentPersona.FailedOrder();
            }
            else
            {
                StartPursuit();
            }
        }

        /// <summary>
        /// Besides the base queues, clears the persona's enemy and friend queues and lets derived
        /// views release any ongoing attack.
        /// </summary>
        public override void ClearQueue()
        {
            base.ClearQueue();

            if (CurrentPersona != null)
            {
                CurrentPersona.EnemyQueue.Clear();
                CurrentPersona.FriendQueue.Clear();
            }
            else
            {
                Debug.LogError("No persona on " + myTransform.gameObject.name);
            }
            
            ReleaseAttack();
        }

        /// <summary>
        /// Skipped while Dived is set. Checks run in order: no target fails the order; being too
        /// far from home, as the controller judges, tells the persona; only otherwise is
        /// AttackTarget called.
        /// </summary>
        protected void CheckForAttack() {
            if (Dived)
            {
                return;
            }
            if (CurrentPersona != null && ReferenceEquals(Model.ActionTarget, null))
            {
                CurrentPersona.FailedOrder();
            }
            else
            {
                if (CurrentPersona != null && Controller.CheckForReturnHome(myTransform.position,
                    CurrentPersona.HomePosition.Position))
                {
                    CurrentPersona.TooFarFromHome();
                }
                else
                {
                    AttackTarget();
                }
            }
        }

        public virtual void ReleaseAttack() {}


        /// <summary>
        /// Paths straight to the target while it is farther than goalDistance. Inside that distance
        /// the goal is shifted 40 units along this actor's right axis, scaled by sign, so the actor
        /// moves beside the target rather than onto it. Pursuit uses the aggro repath rate.
        /// </summary>
        public virtual void StartPursuit() {
            if (!ReferenceEquals(Model.ActionTarget, null))
            {
                Vector3 dist = Model.ActionTarget.myTransform.position - myTransform.position;
                VecOrTrans goalPos = new VecOrTrans(Model.ActionTarget.myTransform.position);
                if (dist.sqrMagnitude <= Mathf.Pow(Model.goalDistance, 2f)) {
                    int sign = -1;
                    Vector3 target = Model.ActionTarget.myTransform.position - myTransform.position;
                    float angle = Vector3.Angle(myTransform.forward, target);
                    if (angle > 180f || angle < 0f) {
                        sign = 1;
                    }

                    var sideMove = 40f;
                    goalPos = new VecOrTrans(Model.ActionTarget.myTransform.position + myTransform.right * sign * sideMove);
                }
                StartPathfinding(goalPos, Model.aggroRepathRate);
            }
            else
            {
                CurrentPersona.FailedOrder();
            }
        }

        /// <summary>
        /// The base version only guards on the active flag; derived views override it to perform
        /// the attack.
        /// </summary>
        public virtual void AttackTarget() {
            if (!IsReallyActive) {
                return;
            }
            //The Submethods below should be overriden for different derived classes.
            // Examples: Melee attack, Gun Attack, Instantiation Attack for projectiles, especially Wind.
        }

        /// <summary>
        /// Reports only the first enemy, whose place in the list comes from the actor manager's
        /// scan.
        /// </summary>
        public virtual void CheckForEnemies() {
            List<ISkyActorView> enemies = GetEnemiesInRange();
            if (enemies.Count > 0) {
                CurrentPersona.ScoutedAnEnemy(enemies[0]);
            }
        }
        
        /// <summary>
        /// Fills the shared cache with actors within scanRange and drops those the faction matrix
        /// says this type may not attack, walking backwards so RemoveAt does not shift unchecked
        /// entries. The returned list is the cache itself, so the next call overwrites what a
        /// caller holds.
        /// </summary>
        public virtual List<ISkyActorView> GetEnemiesInRange()
        {
            GameView.Instance.LevelView.ActorManager.GetNearPlanesNonAlloc(Position, Model.scanRange, this, EnemiesCache, true);
            for (var i = EnemiesCache.Count - 1; i >= 0; i--)
            {
                if (!FractionMatrix.Instance.CheckForAttack(Model.myType, EnemiesCache[i].ActorType))
                {
                    EnemiesCache.RemoveAt(i);
                }
            }

            return EnemiesCache;

        }

        
        /// <summary>
        /// Collects positions of actors within fleeScanRadius and lets the controller pick an
        /// escape position; if it reports none is possible the order fails, otherwise StartFleeing
        /// paths to the model's FleePos.
        /// </summary>
        protected void CheckForFlee() {
            ISkyActorView[] actors = GameView.Instance.LevelView.ActorManager.GetNearPlanes(transform.position, Model.fleeScanRadius, this, true);;
            List<Vector3> actorsPositions = new List<Vector3>();
            foreach (var actor in actors) {
                actorsPositions.Add(actor.myTransform.position);
            }

            bool isEscapePosPossible = Controller.SetFleeingPos(actorsPositions.ToArray(), transform.position);
            if (isEscapePosPossible) {
                StartFleeing();
            } else {
                CurrentPersona.FailedOrder();
            }
        }

        public void StartFleeing() {
            StartPathfinding(new VecOrTrans(Model.FleePos), Model.aggroRepathRate);
            // The debug line stays visible for recalculationFrequency seconds.
            Debug.DrawLine(transform.position, Model.FleePos,Color.red,Model.recalculationFrequency);
        }
        
        public virtual void OnStageChanged () {}

        /// <summary>
        /// Passes the new layer to the controller, then destroys this actor when it has no parent
        /// Level or that level's index is below the new value: with LvlIndex 2, a change to 3
        /// removes it, while 2 or 1 keeps it.
        /// </summary>
        protected virtual void LevelChanged(System.Object sender, EventArgs<int> args) {
            Controller.LayerChanged(args.Value);
            var levelparent = GetComponentInParent<Level>();
            if (levelparent == null || levelparent.LvlIndex < args.Value) {
                Destroy(gameObject);
            }
            
        }
        
        public void SetHomePoint(VecOrTrans homePoint) {
            CurrentPersona.SetHomePosition(homePoint);
        }

        /// <summary>
        /// Turns the collider off now and back on after the given seconds; objects without a
        /// collider are left alone.
        /// </summary>
        public void ColliderStartDeactivation(float duration) {
            Collider col = GetComponent<Collider>();
            if (col != null) {
                col.enabled = false;
                StartCoroutine(ActivateCollider(col, duration));
            }
        }

        private IEnumerator ActivateCollider(Collider collider, float duration) {
            yield return new WaitForSeconds(duration);
            // The collider may have been destroyed during the wait, which Unity's null check
            // catches.
            if (collider != null) {
                collider.enabled = true;
            }
        }

        
        //This fills the Friendqueue with ids of potential friends the factories can use to call help, in the scenario of 3D World.
        public virtual void CheckForFriends(float range, ActorType friendType) {
            // Actors already in the friend queue are skipped, so repeated calls add each friend
            // once; without a persona nothing is added.
            ISkyActorView[] friendActors = GameView.Instance.LevelView.ActorManager.GetNearActorsOfType(transform.position, range, friendType);
            if (friendActors.Length > 0) {
                for (int i = 0; i < friendActors.Length; i++) {
                    if (CurrentPersona != null && !CurrentPersona.FriendQueue.Contains(friendActors[i])) {
                        CurrentPersona.AddFriend(friendActors[i]);
                    }
                }
            }
        }
     
        #endregion

        /// <summary>
        /// Picks a helper from Helpers with RealRandom and hands it, this view and the last
        /// attacker to the help station.
        /// </summary>
        private void RequestHelp() {
            if (!CanRequestHelp) {
                return;
            }

            GameView.Instance.HelpStation.RequestHelp(Helpers[RealRandom.Next(0, Helpers.Length)], this, GetLastAttacker());
        }
        
        // Drawing Debug Visualisation
        
        public virtual void OnDrawGizmos() {}
        
        /// <summary>
        /// Rotates the offset from the pivot and adds the pivot back, turning the point around the
        /// pivot rather than the origin.
        /// </summary>
        protected Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion rotation) {
            return rotation * (point - pivot) + pivot;
            
        }
        
        /// <summary>
        /// Samples a circle in the XZ plane around the actor at angles 0.1 to just under 2π in 0.1
        /// steps (about 62 points), rotates them with the actor so the ring tilts with it, and
        /// draws neighbour segments plus one closing segment.
        /// </summary>
        protected void horizontalRing(float Radius, Color col){
            List<Vector3> pointList = new List<Vector3>();
            Gizmos.color = col;
            float x;
            float z;
            float angle = 0;
            x = Radius * Mathf.Cos(angle);
            z = Radius * Mathf.Sin(angle);
            Vector3 newPos = transform.position;
            Vector3 lastPos = newPos;
            lastPos.x += x;
            lastPos.z += z;
            for (angle = 0.1f; angle < 2f * Mathf.PI; angle += 0.1f)
            {
                x = Radius * Mathf.Cos(angle);
                z = Radius * Mathf.Sin(angle);
                lastPos.x = newPos.x + x;
                lastPos.z = newPos.z + z;
                pointList.Add(lastPos);
            }

            for (int i = 0; i < pointList.Count; i++) {
                pointList[i] = RotateAroundPoint(pointList[i]  , newPos , transform.rotation);
            }

            for (int i = 0; i < pointList.Count - 1; i++) {
                Gizmos.DrawLine(pointList[i], pointList[i + 1]);
            }
            Gizmos.DrawLine(pointList[pointList.Count-1], pointList[0]);
        }
        
        /// <summary>
        /// Same as horizontalRing, but the circle lies in the XY plane before rotation.
        /// </summary>
        protected void verticalRing(float Radius, Color col){
            List<Vector3> pointList = new List<Vector3>();
            Gizmos.color = col;
            float x;
            float y;
            float angle = 0;
            x = Radius * Mathf.Cos(angle);
            y = Radius * Mathf.Sin(angle);
            Vector3 newPos = transform.position;
            Vector3 lastPos = newPos;
            lastPos.x += x;
            lastPos.y += y;
            for (angle = 0.1f; angle < 2f * Mathf.PI; angle += 0.1f)
            {
                x = Radius * Mathf.Cos(angle);
                y = Radius * Mathf.Sin(angle);
                lastPos.x = newPos.x + x;
                lastPos.y = newPos.y + y;
                pointList.Add(lastPos);
            }

            for (int i = 0; i < pointList.Count; i++) {
                pointList[i] = RotateAroundPoint(pointList[i] , newPos , transform.rotation);
            }

            for (int i = 0; i < pointList.Count - 1; i++) {
                Gizmos.DrawLine(pointList[i], pointList[i + 1]);
            }
            Gizmos.DrawLine(pointList[pointList.Count-1], pointList[0]);
        }
    }
}
