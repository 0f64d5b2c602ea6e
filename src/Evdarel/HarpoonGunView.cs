/*
 * Runs a harpoon weapon that fires a pooled shot and, when the shot hits something AttachOrNot
 * accepts, ties a rope from the owner to the hit object. AttachRope picks the Hooked object,
 * subscribes to its destruction and detach events, marks actors as hooked and can build a stump
 * that is either pinned to the target or turned into a physics body the target hangs from.
 * DetachRope undoes those subscriptions, restores physics on the target and releases the rope. The
 * rope manager is created once, on the first SetOwner, under the owner's transform. Each shot
 * either fires or, while a rope is out, detaches it. Entering the DIVE state calls HarpoonDive,
 * which frees the hooked object's bodies for the dive, or destroys the hooked object when the
 * owning player has no health left.
 */
using System;
using System.Linq;
using Evdarel.Achievements.Framework.Manager;
using UnityEngine;
using Actors.AI;
using UnityObject = UnityEngine.Object;

namespace Evdarel {
    public class HarpoonGunView : WeaponView<HarpoonGunModel, HarpoonGunController> {
        /// <summary>
        /// Raised near the end of AttachRope, after the rope and any stump are set up and before
        /// the whale check may detach again.
        /// </summary>
        public Action OnHarpoonAttached;
        /// <summary>
        /// Raised from DetachRope only when a rope was online, just before the rope script itself
        /// detaches.
        /// </summary>
        public Action OnHarpoonDetached;
        /// <summary>
        /// Fetched in Awake and used for the shot, hit and reel sounds, so the gun's object needs
        /// an AudioSource.
        /// </summary>
        AudioSource mySource;

        [Header( "Harpoon Visual" )]
        public float RopeWidth = 0.2f;
        /// <summary>
        /// Passed as the angle limit to the rope's IsApplyingForce check.
        /// </summary>
        public float MaxAngle = 45.0f;

        [Header("Harpoon Mechanics")]
        public Transform harpoonManagerPrefab;
        /// <summary>
        /// Created once in setUpRope as a child of the owner and destroyed in OnDestroy.
        /// </summary>
        Transform harpoonManager;
        ConstrainedRope harpoonRopeScript;

        private Detachable attachedItem;
        private GameObject connectedHinge;
        public GameObject harpoonPrefab;
        /// <summary>
        /// Set in AttachRope to the whale root, the Detachable's object or the hit collider's own
        /// object, and cleared in DetachRope.
        /// </summary>
        public GameObject Hooked; // the object being hit
        [Header("Instantiating Harpoon Stick")]
        public bool makeAStump = true; // will a new harpoon stuck to the hooked object be created. deactivate on animal like whale since it will instatiate a local version of object
        public float DestroyStumpsAfterTime = 120; //delete stumps and harpoon prefabs after x seconds so that they don't destroy the game performance
        /// <summary>
        /// Holds the last stump AttachRope created; DetachRope schedules its removal but keeps the
        /// reference.
        /// </summary>
        GameObject stump;
        /// <summary>
        /// Only assigned when Model.LetItDrag is set and the hooked actor reported a nonzero speed;
        /// ShootTrigger enables its drag when the trigger is released.
        /// </summary>
        RopeLastJoint currentLastJoint;
        /// <summary>
        /// Guards setUpRope so the rope manager is only instantiated on the first SetOwner call.
        /// </summary>
        bool ropeSet;
        /// <summary>
        /// Taken from the shot's hit point in OnHarpoonHit and reused in AttachRope as the position
        /// of the hit particle.
        /// </summary>
        Vector3 impactPos;
        /// <summary>
        /// Dragability captured at attach time, whereas RefreshedCanDrag re-evaluates isDragable on
        /// the current Hooked object.
        /// </summary>
        bool canDrag;

        public ConstrainedRope HarpoonRope {
            get { return harpoonRopeScript; }
        }

        /// <summary>
        /// False before SetOwner has created the rope script, as well as when the rope is offline.
        /// </summary>
        public bool HasARope { get { return harpoonRopeScript == null ? false : harpoonRopeScript.RopeOnline; } }
        public GameObject Stump { get { return stump; } }

        public override void Awake() {
            base.Awake();
            mySource = GetComponent<AudioSource>();
            RegisterGameState();
		}

		public bool IsApplyingForce() { 
            // Requires SetOwner to have run, since the rope script is only created there.
            return harpoonRopeScript.IsApplyingForce(MaxAngle);
        }

        public bool RefreshedCanDrag { get { return Hooked != null && isDragable(Hooked); } }
        public bool CanDrag { get { return canDrag; } }

		#region IGameStateEvents implementation
		public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
		{
            // Reacts only when entering DIVE with something hooked, and not when the previous
            // state was PAUSE.
            if (e.Value == GameModel.State.DIVE && GameView.Instance.LastState != GameModel.State.PAUSE && Hooked != null)
            {
                if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
                {
                    // Single-player style checks Player0 and any other style checks PlayerCoop; a
                    // dead player owner destroys the hooked object together with the rope instead
                    // of diving with it.
                    if (owner != null && owner.ActorType == ActorType.Player && GameView.Instance.LevelView.Player0.CurrentHealth <= 0)
                    {
                        DetachRope(true);
                        return;
                    }
                }
                else
                {
                    if (owner != null && owner.ActorType == ActorType.Player && GameView.Instance.LevelView.PlayerCoop.CurrentHealth <= 0)
                    {
                        DetachRope(true);
                        return;
                    }
                }

                HarpoonDive();
            }
		}

        /// <summary>
        /// Non-player owners keep only hooked fish and detach anything else. Otherwise the hooked
        /// object's rigidbodies become dynamic, the rope's first joint is pinned kinematic at its
        /// parent's origin, the rope is unconstrained and the hooked colliders are switched off.
        /// </summary>
        public void HarpoonDive()
        {
            if (Hooked == null)
                return;
            if (owner != null && owner.ActorType != ActorType.Player && Hooked.GetComponent<FishAIView>() == null)
            {
                DetachRope();
                return;
            }

            // Includes inactive children, so disabled bodies are freed as well.
            Rigidbody[] rigidBodies = Hooked.GetComponentsInChildren<Rigidbody>(true);
            // The last rope joint and the body its ConfigurableJoint connects to are skipped in
            // the loop below; the connected body only loses its constraints.
            Rigidbody firstBody = this.HarpoonRope.Joints.Last().GetComponent<Rigidbody>();
            //joint referenced
            Rigidbody jointBody = firstBody.GetComponent<ConfigurableJoint>().connectedBody;
            jointBody.constraints = RigidbodyConstraints.None;
            for (int i = rigidBodies.Length - 1; i >= 0; i--)
            {
                if (rigidBodies[i] == firstBody || rigidBodies[i] == jointBody)
                    continue;
                rigidBodies[i].isKinematic = false;
                rigidBodies[i].constraints = RigidbodyConstraints.None;
            }
            this.HarpoonRope.Joints.First().GetComponent<Rigidbody>().isKinematic = true;
            this.HarpoonRope.Joints.First().transform.localPosition = Vector3.zero;
            this.HarpoonRope.Unconstrain();

            // Inactive colliders are included too, so nothing on the hooked object keeps colliding
            // during the dive.
            Collider[] colls = Hooked.GetComponentsInChildren<Collider>(true);
            foreach (Collider c in colls)
            {
                c.enabled = false;
            }
        }

        #endregion

        public override void SetOwner( ISkyActorView owner ) {
            base.SetOwner( owner );
            // The rope manager needs the owner's transform, so it is built on the first SetOwner
            // rather than in Awake.
            if( !ropeSet ) setUpRope();
        }

        public override void ShootTrigger(bool isPressed, float damageAmplifier = 1, bool forceShooting=false) {
            // Releasing the trigger lets the hooked object drag when the model allows it; the base
            // trigger handling still runs afterwards.
            if(!isPressed && Model.LetItDrag && currentLastJoint!=null) {
                currentLastJoint.EnableDrag();
            }
            base.ShootTrigger(isPressed,damageAmplifier,forceShooting);
        }

        private void setUpRope() {
            ropeSet = true;
            // Spawned at the owner's position and rotation and parented to the owner, so the rope
            // origin follows the owner.
            harpoonManager = Instantiate<Transform>(harpoonManagerPrefab, owner.myTransform.position, owner.myTransform.rotation);
            harpoonManager.SetParent(owner.myTransform);
            harpoonRopeScript = harpoonManager.GetComponent<ConstrainedRope>();
            harpoonRopeScript.AdditionalDeBounceLength = Model.AdditionalDeBounceLength;
            if(harpoonRopeScript == null) { Debug.LogError("Wanted to asign Rope, but can't find it on: " + harpoonManager); }
        }

        public override void OnDestroy() {
            if(harpoonManager != null) {
                Destroy(harpoonManager.gameObject);
            }
            // When returning home, an object that is still hooked is destroyed along with the gun.
            if(GameView.Instance.CurrentState == GameModel.State.RETURN_HOME && Hooked != null ) {
                Destroy(Hooked.gameObject);
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Each shot toggles the harpoon: with no rope online it fires, otherwise it detaches. The
        /// cooldown, the shot event and the rumble happen in both cases.
        /// </summary>
        public override void InstantiateShot( Quaternion rot, float damageAmplifier=1) {
            CooldownTime = ShotCooldown;
            TriggerShotEvent( Model.shotCooldown, true );

            if( !harpoonRopeScript.RopeOnline ) {
                ShootHarpoon( rot );
            } else {

                DetachRope();
            }
            // Both player view types get the same short rumble.
            if(owner as PlayerView){
                var myPlayer = owner as PlayerView;
                myPlayer.Vibrate(.3f,.3f,.1f,RumbleTypeEnum.WEAPON);
            }
            if (owner as PlayerCoopView)
            {
                var myPlayer = owner as PlayerCoopView;
                myPlayer.Vibrate(.3f, .3f, .1f, RumbleTypeEnum.WEAPON);
            }
        }

        /// <summary>
        /// Any existing rope is detached first, so a new shot never leaves the previous rope
        /// attached. OnHarpoonHit is subscribed on the pooled shot and only unsubscribed when that
        /// shot attaches.
        /// </summary>
        public void ShootHarpoon(Quaternion rot) {
            if( harpoonRopeScript.RopeOnline ) {
                DetachRope();
            }

            mySource.PlayOneShot( Model.HarpoonShot );
            Transform p = GameView.Instance.GetObjectFromPool( shotPrefab.gameObject, transform.position, rot ).transform;
            HarpoonShotView shi = p.GetComponent<HarpoonShotView>();
            shi.OnHit += OnHarpoonHit;
            shi.SetOwner(owner);
            shi.MyWeapon = this;
        }

        /// <summary>
        /// Counts the stat and unlocks the achievement when a player's hooked shield Detachable is
        /// destroyed; subscribed in AttachRope and removed in DetachRope.
        /// </summary>
        private void OnDetachableDestroy(object sender, EventArgs<Detachable> args)
        {
            if (owner.ActorType == ActorType.Player && args.Value.DetachableType == Detachable.DetachableTypes.SHIELD)
            {
                GameView.Instance.StatManager.Inventory.GetStatData("HARPOON_UNROOT_SHIELD", true).Increment(1);
                Evdarel.Achievements.Framework.Manager.Extensions.AchievementManagerExtensions.UnlockAchievementIfExists(GameView.Instance.AchievementManager, "HARPOON_UNROOT_SHIELD");
            }
        }

        /// <summary>
        /// Same as above, for a hooked short-mount Detachable being unrooted.
        /// </summary>
        private void OnDetachableUnrooted(object sender, EventArgs<Detachable> args)
        {
            if (owner.ActorType == ActorType.Player && args.Value.DetachableType == Detachable.DetachableTypes.SHORT_MOUNT)
            {
                GameView.Instance.StatManager.Inventory.GetStatData("HARPOON_UNROOT_TURRET", true).Increment(1);
                Evdarel.Achievements.Framework.Manager.Extensions.AchievementManagerExtensions.UnlockAchievementIfExists(GameView.Instance.AchievementManager, "HARPOON_UNROOT_TURRET");
            }
        }

        /// <summary>
        /// If AttachOrNot accepts the collider, the shot is unsubscribed and the rope attached at
        /// the hit point; otherwise a deflect particle is spawned, oriented from the hit point back
        /// toward the gun.
        /// </summary>
        private void OnHarpoonHit( object sender, EventArgs<Collider, Vector3> e ) {
            this.mySource.PlayOneShot(Model.HarpoonHit);
            if(AttachOrNot(e.Value)){
                impactPos = e.Value2;
                HarpoonShotView shoti = sender as HarpoonShotView;
                UnregisterShot( shoti );
                    // Dragability decides in AttachRope whether the stump is parented to the
                    // target or the target is parented to a physics stump.
                    bool dragable = isDragable( e.Value.gameObject );
                    AttachRope( RopeWidth, e.Value, impactPos, dragable );
            }
            else{

                GameObject spawnparticle = ParticleSpawner.Instance.RequestParticleWithReference(ParticleSpawner.ParticleType.HarpoonDeflect, e.Value2, null);
                Evdarel.HarpoonRope.DeflectHarpoon DeflectHarpoon = spawnparticle.GetComponentInChildren<Evdarel.HarpoonRope.DeflectHarpoon>();
                DeflectHarpoon.Init((Transform.position - e.Value2).normalized);
            }
        }

        /// <summary>
        /// Shortens the rope is called when owner fires
        /// </summary>
        /// <param name="speed">Speed of shortening the length</param>
        /// <param name="totalLimit">Total limit constraints the minimum allowed length</param>
        public void ShortenRope( float speed=0.1f, float totalLimit = 1) {
            // The reel sound only starts when the source is silent, so calling this every frame
            // does not stack sounds.
            if( !mySource.isPlaying ) {
                mySource.PlayOneShot( Model.HarpoonReelIn );
            }
            this.HarpoonRope.ShortenRope( speed, totalLimit );
        }

        //check if object is dragable
        private bool isDragable( GameObject go ) {
            // Checks run in order and the first match wins. A whale with an enabled NotHookable, a
            // pirate warmachine, the final boss, a fisher, a flanking warmachine, a zeppelin and a
            // turret are never dragged. A Detachable is draggable only once detached. Players and
            // Rock-tagged objects are not draggable, other sky actors defer to IsDraggable, and
            // anything else is draggable.
            if( go.GetComponentInParent<MinkWhaleController>() != null && go.GetComponentInParent<NotHookable>().enabled)
                return false;
            if (go.GetComponent<GenericPlaneAIView>() != null)
            {
                var genericPlane = go.GetComponent<GenericPlaneAIView>();

                //Don't drag AISkyActors which carry a harpoonManager (specific: Warmachine?)

                if (genericPlane.Model.myType == ActorType.PirateWarmachine)
                    return false;

                // Don't drag Final Boss
                if (genericPlane.Model.AdditionalActorInfo == SkyActorModel.AdditionalActorInformation.BOSSFINAL)
                    return false;
                //don't drag Fisher
                if (genericPlane.Model.myType == ActorType.Fisher)
                    return (false);
            }
            if (go.GetComponent<FlankingPlaneAIView>() != null)
            {
                var genericPlane = go.GetComponent<FlankingPlaneAIView>();
                //Don't drag AISkyActors which carry a harpoonManager (specific: Warmachine?)
                if (genericPlane.Model.myType == ActorType.PirateWarmachine)
                    return false;
            }
            //Don't drag zeppelin
            if (go.GetComponent<ZeppelinAIView>() != null)
                return false;
            //Don't drag ground turret
            if (go.GetComponent<TurretAIView>() != null)
                return false;
            // is detachable
            Detachable d = go.GetComponentInParent<Detachable>();
            if(d!=null) {
                // A Detachable ends the checks here, before the player, Rock and actor checks.
                return d.IsDetached;
            }

            //not player
            if (go.GetComponent<PlayerView>() != null || go.GetComponent<PlayerCoopView>() != null)
                return false;

            if (go.tag.Equals("Rock"))
                return false;

            ISkyActorView i = go.GetComponent<ISkyActorView>();
            if( i!=null ) {
                if( !i.IsDraggable ) return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether a shot sticks. The collider's tag, or the Wall layer, must match a flag
        /// on the shot prefab's HarpoonShotView. Then actors already hooked, the owner, fortune
        /// hunters, police and anything under an active NotHookable are rejected.
        /// </summary>
        public bool AttachOrNot(Collider col){

            // who should we be able to stick on?:
            bool stickonme = false;
            HarpoonShotView hsv = shotPrefab.gameObject.GetComponent<HarpoonShotView>();

            // The wall layer counts as an obstacle, like the Rock tag. The allowed tags depend on the
            // flags of the shot prefab.
            if (hsv.SticksToObstacles && (col.gameObject.layer == (int)Tooling.Layer.Wall || col.tag.Equals("Rock"))
              || (hsv.SticksToFish && (col.tag.Equals("SmallFish"))) || (hsv.SticksToFish && col.tag.Equals("Player"))
              || (hsv.SticksToPickUps && col.tag.Equals("Pickup"))
              ||(hsv.SticksToEnemies && col.tag.Equals("Enemy")) || (hsv.SticksToEnemies && col.tag.Equals("Fisher")) || (hsv.SticksToEnemies && col.tag.Equals("FortuneHunter"))
              ||(hsv.SticksToWeapons && col.tag.Equals("Detachable") || hsv.SticksToObstacles && col.tag.Equals("GasTank"))){
              // For example, with only SticksToEnemies set, a collider tagged Enemy, Fisher or
              // FortuneHunter passes here while a Rock one does not; Player-tagged colliders
              // depend on SticksToFish.
              stickonme= true;}

              //do not hook owner and player
              ISkyActorView actor = col.gameObject.GetComponent<ISkyActorView>();
              // These vetoes run after the tag test, so they override any allowed tag.
              if(actor !=null){
              if ((actor.IsHooked) || actor == owner || actor.ActorType == ActorType.FortuneHunter || actor.ActorType == ActorType.GranariaPolice)
                stickonme=false;
              }

              //do not hook not hookable
              var notHook = col.gameObject.GetComponentInParent<NotHookable>();
              // Uses isActiveAndEnabled, so a disabled or inactive NotHookable does not block the
              // hook.
              if(notHook != null)
              {
                  if (notHook.isActiveAndEnabled)
                      stickonme = false;
              }
              return stickonme;
    }

        /// <summary>
        /// Called from OnHarpoonHit once a shot attaches.
        /// </summary>
        public void UnregisterShot( HarpoonShotView shot ) {
            shot.OnHit -= OnHarpoonHit;
        }

        //detaches the rope from current Hooked object which was hooked and destroys stumps that were instantiated when it created a constrain
        public void DetachRope( bool deleteHooked = false ) {
            // Does nothing when no rope is online, so callers can invoke it without checking
            // first.
            if( !harpoonRopeScript.RopeOnline ) {
                return;
            }

            // destroy Stumps after x seconds

            if(stump!=null){
                // Stump removal is deferred by DestroyStumpsAfterTime seconds.
                var DRT = stump.AddComponent<DestroyRealTime>();
                DRT.destroytime = DestroyStumpsAfterTime;
            }

            if( Hooked != null ) {
                // With deleteHooked the object is destroyed outright, and the unsubscribing below
                // is skipped.
                if( deleteHooked ){
                    Destroy(Hooked);
                }
                else {
                    //unregister hooked and set to kinematic
                    ISkyActorView actor = Hooked.GetComponentInParent<ISkyActorView>();
                    // Unhooks the actor and drops the destruction handler; boss actors are made
                    // kinematic with Y position and X/Z rotation locked.
                    if( actor != null ) {
                        actor.Unhook();
                        actor.OnBeingDestroyed -= onBeingDestroyd;
                        if(actor.AdditionalActorType == SkyActorModel.AdditionalActorInformation.BOSSFINAL
                           ||actor.AdditionalActorType == SkyActorModel.AdditionalActorInformation.BOSS1
                            ||actor.AdditionalActorType == SkyActorModel.AdditionalActorInformation.BOSS2
                           || actor.AdditionalActorType == SkyActorModel.AdditionalActorInformation.BOSSFINAL) {
                            var b = Hooked.GetComponentInChildren<Rigidbody>();
                            b.isKinematic = true;
                            b.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                        }
                    }
                    //unflagg fish
                    if(Hooked.GetComponent<FishAIView>() !=null && Hooked.GetComponent<FishAIView>().CollectWithHarpoon) Hooked.GetComponent<Collider>().isTrigger = false;

                    Items.PickupView pickup = Hooked.GetComponentInParent<Items.PickupView>();
                    if (pickup != null) pickup.OnBeingDestroyed -= onBeingDestroyedPickUp;
                    //unregister detachables and release joint if applicable
                    Detachable det = Hooked.GetComponent<Detachable>();
                    Hooked = null;
                    if (det != null)
                    {
                        det.OnWeaponDetach -= OnDetachableUnrooted;
                        det.OnDestroyDetachable -= OnDetachableDestroy;
                        det.OnDetach -= OnDetach;
                        // Restores the Detachable's body from its recorded state: WasKinematic
                        // true freezes it kinematic, false leaves it dynamic with only Y position
                        // and X/Z rotation locked.
                        constrainRigidBody(det.Rigidbody, det.WasKinematic);
                        det.DetachRope();
                    }
                }
            }
            if (OnHarpoonDetached != null)
                OnHarpoonDetached();
            // The rope itself is released last, after listeners have been notified.
            harpoonRopeScript.Detach( true );
        }

        /// <summary>
        /// Runs when a hooked actor is destroyed. A Detachable that is already detached is ignored;
        /// otherwise the rope is released. For player owners, each small fish counts as collected,
        /// and a pirate counts only if its health reached zero.
        /// </summary>
        private void onBeingDestroyd( object sender, EventArgs<ISkyActorView> e ) {
            if( Hooked == null) return;
            // hooked is detached
            Detachable d = Hooked.GetComponent<Detachable>();
            if(d!=null && d.IsDetached) {
                return;
            }
            DetachRope(false);
            ISkyActorView val = e.Value;
            if (owner.ActorType == ActorType.Player)
            {
                switch (val.ActorType)
                {
                    case ActorType.SmallFish:
                        GameView.Instance.StatManager.Inventory.GetStatData("HARPOON_COLLECT_SMALL_FISH", true).Increment(1);
                        break;
                    case ActorType.Pirate:
                        if (val.CurrentHealth <= 0.0f)
                        {
                            GameView.Instance.StatManager.Inventory.GetStatData("HARPOON_SMASH_PIRATE", true).Increment(1);
                            Evdarel.Achievements.Framework.Manager.Extensions.AchievementManagerExtensions.UnlockAchievementIfExists(GameView.Instance.AchievementManager, "HARPOON_SMASH_PIRATE");
                        }
                    break;
                }
            }
            // Fallback lookups for unsubscribing when the event carried no actor.
            if(val == null) val = Hooked.GetComponentInParent<ISkyActorView>();
            if(val == null) val = Hooked.GetComponentInChildren<ISkyActorView>();
            if( val != null ) val.OnBeingDestroyed -= onBeingDestroyd;
        }

        /// <summary>
        /// When a hooked pickup is destroyed, this handler is unsubscribed from it and the rope is
        /// released.
        /// </summary>
        private void onBeingDestroyedPickUp( object sender, EventArgs<Items.PickupView> e )
        {
            if (Hooked != null)
            {
                Items.PickupView val = e.Value;

                if (val == null) val = Hooked.GetComponentInParent<Items.PickupView>();

                if (val != null) val.OnBeingDestroyed -= onBeingDestroyedPickUp;

                DetachRope();
            }
        }

        //instantiates rope at target point
        public void AttachRope(float ropeWeight, Collider harpoonCollided, Vector3 hitPoint, bool dragable = false) {
            // Returns early for a null collider, a missing owner or an owner that has dived.
            // Otherwise it chooses Hooked, subscribes to events, marks the actor as hooked, builds
            // the stump and initializes the rope.
            if(harpoonCollided == null || owner == null || owner.Dived)
                return;

            canDrag = dragable;

            //vibrate player if attached
            if(owner as PlayerView){
                var myPlayer = owner as PlayerView;
                myPlayer.Vibrate(.2f,.2f,.5f,RumbleTypeEnum.WEAPON);
            }

            if(owner as PlayerCoopView){
                var myPlayer = owner as PlayerCoopView;
                myPlayer.Vibrate(.2f,.2f,.5f,RumbleTypeEnum.WEAPON);
            }
            
            // The whale root takes precedence over a Detachable, which in turn takes precedence
            // over the collider's own object.
            Detachable d = harpoonCollided.GetComponentInParent<Detachable>();
            var rot = Quaternion.LookRotation(hitPoint - owner.myTransform.position);
            if (harpoonCollided.GetComponentInParent<MinkWhaleController>())
            {
                Hooked = harpoonCollided.GetComponentInParent<MinkWhaleController>().gameObject;
            }
            else if (d!=null) {
                Hooked = d.gameObject;
                d.OnWeaponDetach += OnDetachableUnrooted;
                d.OnDestroyDetachable += OnDetachableDestroy;
                d.OnDetach += OnDetach;
            }else {
                Hooked = harpoonCollided.gameObject;
            }
            ISkyActorView skyActor;
            bool isSmallFishOrPlayer;

            skyActor = Hooked.GetComponentInParent<ISkyActorView>();
            // True only for a draggable hit on a sky actor that is not tagged SmallFish and whose
            // collider is not tagged Detachable; in that case the actor's colliders are switched
            // off below.
            isSmallFishOrPlayer = skyActor == null || skyActor.myTransform.gameObject.tag.Contains("SmallFish") || harpoonCollided.gameObject.tag.Contains("Detachable")
                ? false : dragable;
            float harpoonMaxSpeed = 0;

            // Records the actor's speed for the drag joint and subscribes to its destruction.
            if( skyActor != null ) {
                harpoonMaxSpeed = skyActor.GetSpeed();
                skyActor.OnBeingDestroyed += onBeingDestroyd;
                skyActor.IsHooked = true;
                skyActor.HookedBy = this;

                // deactivate colliders on the hooked object   
                if(isSmallFishOrPlayer) {
                    skyActor.SetColliders(false);
                }
             }

            //register pickup
            if (Hooked.GetComponentInParent<Items.PickupView>() != null)
                Hooked.GetComponentInParent<Items.PickupView>().OnBeingDestroyed += onBeingDestroyedPickUp;

            // The stump and the rope initialization only happen when makeAStump is on and a prefab
            // is assigned.
            if( makeAStump && harpoonPrefab != null ) {
                stump = Instantiate( harpoonPrefab, hitPoint, rot );
                stump.gameObject.name = "HarpoonStump";
                stump.GetComponent<ConstrainedRopeJoint>().parentRef = harpoonRopeScript;
                var ropeMount = stump.transform.Find( "HarpoonRopeMount" );

                //make a "stalk" for the rope to stick to.
                if( !dragable ) {
                    // Not draggable: the stump stays at the hit point as a child of the target, so
                    // it moves with the target.
                    stump.transform.position = hitPoint;
                    stump.transform.SetParent( Hooked.transform, true );
                } else {
                    //add rigidbody to the instantiate object for the ConfigurableJoint to connect to
                    Rigidbody newBody = stump.gameObject.AddComponent<Rigidbody>();
                    // Draggable: the stump gets a gravity-free rigidbody with Y locked for the
                    // rope joint, the target's body is constrained kinematic, and the target is
                    // reparented under the stump so the rope pulls it.
                    newBody.useGravity = false;
                    newBody.constraints = RigidbodyConstraints.FreezePositionY;

                    // normally deactivated. Is a different sphere collider as the one on the top.
                    if(isSmallFishOrPlayer) {
                        //activate mainBody collider. Forbid body collions with ropes and harpoon
                        stump.GetComponentInChildren<SphereCollider>(true).enabled = true;
                    }
                    //set hooked to kinematic
                    Rigidbody b = Hooked.GetComponentInParent<Rigidbody>();
                    if( b != null ) {
                        constrainRigidBody( b );
                    }

                    stump.transform.position = hitPoint;
                    Hooked.transform.SetParent( stump.transform, true );

                    // A drag joint is added only when the model allows dragging and the actor
                    // reported a nonzero speed.
                    if(Model.LetItDrag && harpoonMaxSpeed != 0 && skyActor!=null) {
                        currentLastJoint = newBody.gameObject.AddComponent<RopeLastJoint>();
                        currentLastJoint.Ini(harpoonMaxSpeed, skyActor.myTransform);
                    }
                }
                // Needs a child named HarpoonRopeMount in the stump prefab.
                harpoonRopeScript.Ini( owner.myTransform, Hooked.transform, ropeMount.gameObject, hitPoint, dragable );
            }

            //reroute detachable
            if(d!=null) d.Attach(this);

            //spawn particles
            ParticleSpawner.Instance.RequestParticle( ParticleSpawner.ParticleType.HarpoonHit, impactPos );
            
            //event system to fight the mimics
            if (OnHarpoonAttached != null)
                OnHarpoonAttached();

            //detach instantly if its the wale
            if(Hooked != null && Hooked.GetComponentInParent<MinkWhaleController>() != null && Hooked.GetComponentInParent<NotHookable>().enabled)
            {
                // A whale with an enabled NotHookable only counts the hit, and the rope is
                // detached straight away.
                Hooked.GetComponentInParent<MinkWhaleController>().AddHarpoonCount();
                DetachRope(false);
            }
        }

        /// <summary>
        /// Stops watching the Detachable owner's destruction once the part detaches, so destroying
        /// that owner no longer releases the rope.
        /// </summary>
        void OnDetach(object sender, EventArgs<Detachable> e)
        {
            e.Value.Owner.OnBeingDestroyed -= onBeingDestroyd;
        }

        //set the Rigid body to catchable by constraining it (true) or detach from being dragable(false)
        private void constrainRigidBody( Rigidbody R, bool catched = true ) {
            // With catched true the body becomes kinematic with position and X/Z rotation frozen.
            // With false it becomes dynamic with only Y position and X/Z rotation frozen, which
            // keeps it moving in the horizontal plane.
            if( catched ) {
                R.isKinematic = true;
                R.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX |
                                RigidbodyConstraints.FreezeRotationZ;
            } else {
                R.isKinematic = false;
                R.constraints = RigidbodyConstraints.FreezePositionY |
                    RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            }
        }
    }
}
