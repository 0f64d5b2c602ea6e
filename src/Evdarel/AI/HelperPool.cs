/*
 * Queues requests for AI helpers to come to an actor's aid, filters them against faction, per-type
 * and per-requestor limits, and dispatches at most one per interval. HelpStationView creates the
 * HelperPool in Awake, registers its SendHelper handler, and starts the pool's ProcessHelpQueue
 * coroutine in Start, while RequestHelp feeds AddToQueue. The pool keeps two collections: a queue
 * of pending requests and a list of requests whose helper has been spawned. Once the spawned list
 * reaches MaxHelpers, the coroutine hands the handler an existing request instead of the new one,
 * so the view spawns only when the request has no Helper, and HelpStationController configures the
 * helper either way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ActionAI.Sensors;
using Actors;
using Actors.ActionAI;
using Actors.AI;
using UnityEngine;

namespace Evdarel.AI
{
    /// <summary>
    /// Inspector settings read by HelperPool; the pool keeps a reference to this instance, so the
    /// numeric limits are read afresh on each check.
    /// </summary>
    [Serializable]
    public class HelpStationModel : BaseModel
    {
        [Header("Global")]
        public bool
            LimitHelpersPerType;

        /// <summary>
        /// Copied into a dictionary once in HelpStationView.Awake, so later edits have no effect;
        /// two entries with the same ActorType make Dictionary.Add throw there. The cap is looked
        /// up by the requestor's type, and a missing type or a MaxCount of 0 means no cap.
        /// </summary>
        public ActorTypeCount[] MaxActorsPerType;
        /// <summary>
        /// When false, requests whose requestor is collected, null or reports IsDestroyed are
        /// rejected on enqueue and again when dequeued.
        /// </summary>
        public bool AllowDeadRequestors;
        [Header("Debugging")]
        public bool EnableLog;
        /// <summary>
        /// Created in HelpStationView.Awake; null before that.
        /// </summary>
        [HideInInspector]
        public HelperPool Helpers;

        [Serializable]
        public struct ActorTypeCount
        {
            public ActorType ActorType;
            public int MaxCount;
        }

        /// <summary>
        /// Size of the spawned-helper list at which new requests stop spawning and an existing
        /// helper is reused instead, see EvaluteHelpers.
        /// </summary>
        public int MaxHelpers = 10;
        /// <summary>
        /// Wait between coroutine ticks; each tick dispatches at most one request.
        /// </summary>
        public float SpawnInterval = 4.0f; //in seconds

        /// <summary>
        /// Pending requests beyond this count are rejected by EvaluateRequestor; the check also
        /// runs when a candidate is dequeued, then against the queue without that candidate.
        /// </summary>
        [Header("Per Requestor")]
        public int RequestQueueSize = 4;
        /// <summary>
        /// Limit on live spawned helpers serving the same requestor object, compared by reference.
        /// </summary>
        public int MaxRequestsPerRequestor = 2;
    }

    public class HelpStationView : SingletonBaseView<HelpStationModel, HelpStationView, HelpStationController>, IHelpStation
    {
        /// <summary>
        /// Order matters: the pool must exist before Start launches its coroutine, and SendHelper
        /// is registered before any request can be dispatched.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            Dictionary<ActorType, int> _maxHelpersPerType = new Dictionary<ActorType, int>();
            foreach (var v in Model.MaxActorsPerType)
            {
                _maxHelpersPerType.Add(v.ActorType, v.MaxCount);
            }
            Model.Helpers = new HelperPool(Model, _maxHelpersPerType);
            Model.Helpers.RegisterSendHelperEvent(SendHelper);
            RegisterGameState();
        }

        /// <summary>
        /// Runs after Awake, so Model.Helpers is set; the coroutine loops for as long as this
        /// component runs it.
        /// </summary>
        public virtual void Start()
        {
            StartCoroutine(Model.Helpers.ProcessHelpQueue());
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            base.OnGameStateChanged(sender, e);
            switch (e.Value)
            {
                // LEVEL_RISE only drops the pool's bookkeeping; the helper objects stay in the
                // scene but are no longer counted or reused.
                case GameModel.State.LEVEL_RISE:
                    Model.Helpers.PurgeHelpers();
                    break;
                case GameModel.State.MAIN_MENU:
                case GameModel.State.ZEPPELIN_GAME_OVER:
                    // The quit takes the level's agents away by their registration
                    // (AIRangeActivator); a helper still in its spawn flight has none yet, so the
                    // station takes away those it sent.
                    Model.Helpers.DestroyHelpers();
                    break;
            }
        }

        /// <summary>
        /// Handler raised by the pool. A null request means the pool was at MaxHelpers and
        /// GetFreeHelper found no reusable helper, so nothing is sent. A request whose Helper is
        /// already set is a reused one and skips spawning.
        /// </summary>
        private void SendHelper(HelperPool.HelpRequest hr)
        {
            if (hr == null) return;
            if (hr.Helper == null)
            {
                InstantiateHelper(hr);
            }
            Controller.ConfigureHelper(hr);
        }

        /// <summary>
        /// Picks one of three spawn styles at random; any value outside 0 to 2 falls back to
        /// spawning out of a sign. Only requests passing through here enter the pool's list, so the
        /// list and the MaxHelpers count hold only helpers this station spawned.
        /// </summary>
        private void InstantiateHelper(HelperPool.HelpRequest hr)
        {
            switch (CydaNix.Util.RealRandom.Next(0, 3))
            {
                case 0:
                    hr.Helper = GameView.Instance.SpawnManager.SpawnOutOfSign(hr.HelperPrefab);
                    break;
                case 1:
                    hr.Helper = GameView.Instance.SpawnManager.SpawnFromAbove(hr.HelperPrefab, GameView.Instance.LevelView.PlayerTransform.position);
                    break;
                case 2:
                    hr.Helper = GameView.Instance.SpawnManager.SpawnFromBelow(hr.HelperPrefab, GameView.Instance.LevelView.PlayerTransform.position);
                    break;
                default:
                    hr.Helper = GameView.Instance.SpawnManager.SpawnOutOfSign(hr.HelperPrefab);
                    break;
            }

            Model.Helpers.Add(hr);
        }

        /// <summary>
        /// Requests with no attackee are dropped at once. Requestor and attackee are held through
        /// WeakReference so a queued request does not by itself keep them reachable; liveness is
        /// checked later through IsAlive and Target.
        /// </summary>
        public void RequestHelp(Transform helper, ISkyActorView requestor, ISkyActorView attackee)
        {
            if (attackee== null)
            {
                return;
            }

            var hr = new HelperPool.HelpRequest { HelperPrefab = helper, Requestor = new WeakReference(requestor), Attackee = new WeakReference(attackee) };
            Model.Helpers.AddToQueue(hr);
        }
    }

    public class HelpStationController : BaseController<HelpStationModel>
    {
        /// <summary>
        /// Two paths depending on the helper's components. An AISkyActor is activated, starts a
        /// one-second collider deactivation, is set to always process, and its HelperSensor gets
        /// the requestor and attackee transforms while the attackee is alive. Otherwise an IAIView
        /// gets a home point at the attackee, or at the player when the request has no attackee
        /// reference, and is told it scouted the attackee.
        /// </summary>
        public void ConfigureHelper(HelperPool.HelpRequest hr)
        {
            var helperAgent = hr.Helper.GetComponent<AISkyActor>();
            // Tests the WeakReference itself, not its target; RequestHelp always sets it, so
            // target liveness is checked separately below.
            bool noAttackee = (hr.Attackee == null); 
            if (helperAgent != null)
            {
                helperAgent.gameObject.SetActive(true);
                helperAgent.ColliderStartDeactivation(1f);
                var readyAgent = helperAgent.GetComponent<ActionAI.Core.AIAgents.AIAgent>();
                readyAgent.AlwaysProcess = true;
                if (!noAttackee && hr.Attackee.Target != null)
                {
                    var sensor = (HelperSensor)readyAgent.Sensors.Find((s) => s is HelperSensor);
                    if (sensor != null)
                    {
                        sensor.Requestor = ((ISkyActorView)hr.Requestor.Target).myTransform;
                        sensor.FirstPriority = ((ISkyActorView)hr.Attackee.Target).myTransform;
                    }
                }
            }
            else
            {
                var helperView = hr.Helper.GetComponent<IAIView>();
                Vector3 attackerPos = GameView.Instance.LevelView.PlayerTransform.position;
                if (helperView != null)
                {
                    if (!noAttackee)
                    {
                        attackerPos = ((ISkyActorView)hr.Attackee.Target).myTransform.position;
                    }
                    helperView.ColliderStartDeactivation(1f);
                    helperView.SetHomePoint(new Evdarel.Helpers.VecOrTrans(attackerPos));
                    helperView.AlwaysProcess = true;
                    if (!noAttackee && hr.Attackee.Target != null)
                    {
                        helperView.CurrentPersona.ScoutedAnEnemy((ISkyActorView)hr.Attackee.Target);
                    }
                }
            }
        }
    }

    public class HelperPool
    {
        /// <summary>
        /// Helper stays null until the view spawns one from HelperPrefab; the weak references show
        /// a collected actor as a null Target.
        /// </summary>
        public class HelpRequest
        {
            public WeakReference Requestor;
            public WeakReference Attackee;
            public Transform Helper;
            public Transform HelperPrefab;
        }

        private event Action<HelpRequest> SendHelp;

        /// <summary>
        /// Requests whose helper was spawned; entries whose helper is null or destroyed are pruned
        /// by DeleteRemovedHelpers before each use.
        /// </summary>
        private List<HelpRequest> helpRequests = new List<HelpRequest>();
        /// <summary>
        /// Validated requests waiting for the next coroutine tick.
        /// </summary>
        private Queue<HelpRequest> helpQueue = new Queue<HelpRequest>();
        private readonly HelpStationModel _model;
        private readonly Dictionary<ActorType, int> _maxHelpersPerType;

        public int Count
        {
            get { return helpRequests.Count; }
        }

        public HelperPool(HelpStationModel model, Dictionary<ActorType, int> maxHelpersPerType)
        {
            _model = model;
            _maxHelpersPerType = maxHelpersPerType;
        }

        /// <summary>
        /// Below MaxHelpers the new request is sent as is. Example: MaxHelpers 10 with 10 tracked
        /// helpers returns the first tracked request with a live attackee, or null when none
        /// qualifies.
        /// </summary>
        private HelpRequest EvaluteHelpers(HelpRequest hr)
        {
            if (helpRequests.Count < _model.MaxHelpers)
                return hr;
            else
                return GetFreeHelper();
        }

        /// <summary>
        /// Replaces both collections rather than clearing them; helper objects are not destroyed.
        /// </summary>
        public void PurgeHelpers()
        {
            helpQueue = new Queue<HelpRequest>();
            helpRequests = new List<HelpRequest>();
        }

        /// <summary>
        /// Destroys every tracked helper's object but leaves the entries in the list; later prunes
        /// drop them once Unity reports the objects destroyed.
        /// </summary>
        public void DestroyHelpers()
        {
            DeleteRemovedHelpers();
            foreach (HelpRequest hr in helpRequests)
            {
                UnityEngine.Object.Destroy(hr.Helper.gameObject);
            }
        }

        /// <summary>
        /// Each tick prunes dead helpers, then dequeues until one candidate passes the checks
        /// again, since conditions may have changed since it was queued; rejected candidates are
        /// discarded, not requeued. The chosen request goes through EvaluteHelpers, the result is
        /// raised to SendHelp, and the loop waits SpawnInterval, so a burst of requests is spread
        /// out one per tick.
        /// </summary>
        public IEnumerator ProcessHelpQueue()
        {
            while (true)
            {
                DeleteRemovedHelpers();
                HelpRequest hr = null;
                while (hr == null && helpQueue.Count > 0)
                {
                    var candidate = helpQueue.Dequeue();
                    if ((_model.AllowDeadRequestors || !IsRequestorDead(candidate)) && EvaluateRequestor(candidate))
                    {
                        hr = candidate;
                    }
                }

                if (hr != null)
                {
                    var evaluatedHelper = EvaluteHelpers(hr);
                    if (!ReferenceEquals(SendHelp, null))
                    {
                        SendHelp(evaluatedHelper);
                    }
                }
                yield return new WaitForSeconds(_model.SpawnInterval);
            }
        }

        /// <summary>
        /// Handlers accumulate; each registered handler runs for every dispatch.
        /// </summary>
        public void RegisterSendHelperEvent(Action<HelpRequest> action)
        {
            SendHelp += action;
        }

        public void Add(HelpRequest hr)
        {
            helpRequests.Add(hr);
        }

        /// <summary>
        /// Dead means the weak reference has lost its target, the target is null, or the view
        /// reports IsDestroyed.
        /// </summary>
        private bool IsRequestorDead(HelpRequest hr)
        {
            if (!hr.Requestor.IsAlive || ReferenceEquals(hr.Requestor.Target, null) || ((ISkyActorView)hr.Requestor.Target).IsDestroyed())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The second test uses Unity's Equals override, which reports a destroyed object as equal
        /// to null although the C# reference is still set.
        /// </summary>
        private bool IsHelperDead(HelpRequest hr)
        {
            if (ReferenceEquals(hr.Helper, null) || hr.Helper.Equals(null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Precondition: the helper prefab has an ISkyActorView. A request whose attackee or
        /// requestor has been collected is rejected, since their ActorType is read.
        /// </summary>
        private bool EvaluateRequestor(HelpRequest hr)
        {
            // Checks run in order and the first failure rejects: nulls, full queue, friendly
            // factions, per-type cap, per-requestor cap, dead requestor.
            if (hr == null || hr.Requestor == null || hr.Attackee == null)
                return false;
            DeleteRemovedHelpers();
            // With RequestQueueSize 4 and four requests pending, a fifth is refused.
            if (helpQueue.Count >= _model.RequestQueueSize)
            {
                return false;
            }

            int numProperHelpers = 0;
            var helperInterface = hr.HelperPrefab.GetComponent<ISkyActorView>();
            var attacker = (ISkyActorView)hr.Attackee.Target;
            var requestor = (ISkyActorView)hr.Requestor.Target;
            if (ReferenceEquals(attacker, null) || ReferenceEquals(requestor, null))
            {
                return false;
            }
            // Rejected when either the helper's type or the requestor's type is friendly with the
            // attacker's type according to FractionMatrix.
            if (Actors.AI.FractionMatrix.Instance.CheckForFriend(helperInterface.ActorType, attacker.ActorType)
                || Actors.AI.FractionMatrix.Instance.CheckForFriend(requestor.ActorType, attacker.ActorType))
            {
                return false;
            }

            // Counts tracked requests whose requestor has the same ActorType as this one's;
            // entries whose requestor was collected are skipped.
            for (var i = helpRequests.Count - 1; i >= 0; i--)
            {
                var temp = helpRequests[i];
                if (temp == null || temp.Requestor == null || temp.Requestor.Target == null)
                {
                    continue;
                }
                if (((ISkyActorView)temp.Requestor.Target).ActorType == ((ISkyActorView)hr.Requestor.Target).ActorType)
                {
                    numProperHelpers++;
                }
            }

            int max;
            // TryGetValue leaves max at 0 for an unlisted type, and 0 disables the cap. Example:
            // max 3 with three tracked helpers for requestors of that type rejects a fourth.
            _maxHelpersPerType.TryGetValue(((ISkyActorView)hr.Requestor.Target).ActorType, out max);
            if (numProperHelpers != 0 && max != 0 && numProperHelpers >= max)
            {
                return false;
            }
            var requestForRequestor = 0;
            // Counts only entries for this very requestor whose helper is still alive; with
            // MaxRequestsPerRequestor 2, two live helpers for it block a third.
            foreach (var entry in helpRequests)
            {
                if ((ISkyActorView)entry.Requestor.Target == (ISkyActorView)hr.Requestor.Target && !IsHelperDead(entry))
                {
                    requestForRequestor++;
                }
            }

            if (requestForRequestor >= _model.MaxRequestsPerRequestor)
            {
                return false;
            }

            // Repeated here because AddToQueue reaches this method without the dead-requestor
            // check done in ProcessHelpQueue.
            if (!_model.AllowDeadRequestors && IsRequestorDead(hr))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Invalid requests are dropped without notice; validating here is also what keeps the
        /// queue within RequestQueueSize.
        /// </summary>
        public void AddToQueue(HelpRequest hr)
        {
            if (EvaluateRequestor(hr))
            {
                helpQueue.Enqueue(hr);
            }
        }

        private void DeleteRemovedHelpers()
        {
            helpRequests.RemoveAll(IsHelperDead);
        }

        /// <summary>
        /// Returns the first tracked request that still has a helper and an attackee whose weak
        /// target is set, or null; the loop keeps scanning but never replaces the first match.
        /// </summary>
        public HelpRequest GetFreeHelper()
        {
            DeleteRemovedHelpers();

            HelpRequest returnVal = null;
            foreach (HelpRequest hr in helpRequests)
            {
                if (hr.Helper != null && !ReferenceEquals(hr.Attackee.Target, null) && returnVal == null)
                {
                    returnVal = hr;
                }
            }
            return returnVal;
        }
    }


    /// <summary>
    /// Implemented by HelpStationView, whose RequestHelp validates and queues rather than spawning
    /// at once.
    /// </summary>
    public interface IHelpStation : IBaseView
    {
        /// <summary>
        /// Request a help.
        /// </summary>
        /// <param name="helper">The helper prefab to spawn.</param>
        /// <param name="requestor">The object requesting help.</param>
        /// <param name="attackee">The object the helper should go after.</param>
        void RequestHelp(Transform helper, ISkyActorView requestor, ISkyActorView attackee);
    }

}
