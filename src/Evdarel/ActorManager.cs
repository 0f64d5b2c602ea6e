/*
 * Keeps the registry of sky actors: one list of all registered actors plus lists per kind for
 * fish, planes, zeppelins, players and co-op players, filled by Register and emptied by
 * Unregister, which also raise events for the actor and any AIAgent on it. Most queries build
 * candidates from the kind lists and pass them through the core GetNearActorsNonAlloc filter for
 * layer and horizontal distance. A single _nearActors buffer is reused, so results held in it are
 * overwritten by the next query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Actors.ActionAI;
using ActionAI.Core.AIAgents;

namespace Evdarel
{
    public class ActorManager
    {
        public List<PlayerView> players = new List<PlayerView>();
        public List<PlayerCoopView> coopplayers = new List<PlayerCoopView>();
        List<FishAIView> fishes = new List<FishAIView>();
        List<ISkyActorView> planes = new List<ISkyActorView>();
        List<ZeppelinAIView> zeppelins = new List<ZeppelinAIView>();
        /// <summary>
        /// Half-height of the vertical band used by GetNearFishes with a requester and by
        /// GetNearZeppelins: a y strictly within 15 above or below the query point counts.
        /// </summary>
        float layerThreshold = 15f;

        readonly List<ISkyActorView> _allActors = new List<ISkyActorView>();
        /// <summary>
        /// Scratch buffer shared by most queries, both as candidate list and as returned result.
        /// </summary>
        readonly List<ISkyActorView> _nearActors = new List<ISkyActorView>();

        public event EventHandler<EventArgs<ISkyActorView>> OnActorSubscribed;
        public event EventHandler<EventArgs<ISkyActorView>> OnActorUnsubscribed;
        public event EventHandler<EventArgs<AIAgent>> OnAIAgentSubscribed;
        public event EventHandler<EventArgs<AIAgent>> OnAIAgentUnsubscribed;

        /// <summary>
        /// Registering twice adds the actor twice to every list it belongs to and raises the events
        /// twice.
        /// </summary>
        public void Register(ISkyActorView actor)
        {
            _allActors.Add(actor);
            OnActorSubscribed?.Invoke(this, new EventArgs<ISkyActorView>(actor));
            var agent = actor.GetComponent<AIAgent>();
            if (agent != null)
                OnAIAgentSubscribed?.Invoke(this, agent);


            // First match wins, so an actor of several kinds joins only the earliest list here;
            // AISkyActor instances not caught earlier count as planes, and an actor matching none
            // is kept only in _allActors.
            if (actor is FishAIView)
                fishes.Add(actor as FishAIView);
            else if (actor is IPlaneAIView)
                planes.Add(actor);
            else if (actor is ZeppelinAIView)
                zeppelins.Add((ZeppelinAIView)actor);
            else if (actor is PlayerView)
                players.Add(actor as PlayerView);
            else if (actor is PlayerCoopView)
                coopplayers.Add((PlayerCoopView)actor);
            else if (actor is AISkyActor)
                planes.Add(actor);
        }

        /// <summary>
        /// Follows the same type chain as Register, so the actor leaves the list it joined; each
        /// Remove drops only the first occurrence.
        /// </summary>
        public void Unregister(ISkyActorView actor)
        {
            _allActors.Remove(actor);
            OnActorUnsubscribed?.Invoke(this, new EventArgs<ISkyActorView>(actor));
            var agent = actor.GetComponent<AIAgent>();
            if (agent != null)
                OnAIAgentUnsubscribed?.Invoke(this, agent);

            if (actor is FishAIView)
                fishes.Remove(actor as FishAIView);
            else if (actor is IPlaneAIView)
                planes.Remove(actor as IPlaneAIView);
            else if (actor is ZeppelinAIView)
                zeppelins.Remove(actor as ZeppelinAIView);
            else if (actor is PlayerView)
                players.Remove(actor as PlayerView);
            else if (actor is PlayerCoopView)
                coopplayers.Remove(actor as PlayerCoopView);
            else if (actor is AISkyActor)
                planes.Remove(actor);
        }

        /// <summary>
        /// Each access copies into a new array, a snapshot unaffected by later registration.
        /// </summary>
        public FishAIView[] Fishes { get { return fishes.ToArray(); } }

        public ISkyActorView[] Planes { get { return planes.ToArray(); } }

        public ZeppelinAIView[] Zeppelins { get { return zeppelins.ToArray(); } }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<ISkyActorView> AllRegisterdActors { get { return _allActors; } }

        /// <summary>
        /// Clears result, then keeps each actor that is not destroyed, sits on the query point's
        /// layer and lies within radius on the XZ plane. The layer is y over Level_Y_Interval,
        /// truncated toward zero: with an interval of 10, y 25 gives layer 2 and y -5 gives layer
        /// 0. Squares are compared: radius 5 gives 25, so an actor at dx 3, dz 4 is kept.
        /// </summary>
        public void GetNearActorsNonAlloc(Vector3 currentPos, float radius, IList<ISkyActorView> actors, List<ISkyActorView> result)
        {
            // result is cleared before actors is read, so the two must be different lists.
            result.Clear();
            var r2 = radius * radius;

            var count = actors.Count;
            for (var i = 0; i < count; i++)
            {
                var a = actors[i];

                if (a.IsDestroyed()) continue;
                if (a.CurrentLayer != (int)(currentPos.y / PlayerSettings.Level_Y_Interval)) continue;

                var p = a.Position;
                float dx = p.x - currentPos.x, dz = p.z - currentPos.z;
                var dist2 = dx * dx + dz * dz;
                if (dist2 <= r2) result.Add(a);
            }
        }

        /// <summary>
        /// Candidates are planes, zeppelins in reverse order and, if includePlayer, both player
        /// lists; fish never appear. The first match of requester is removed so an actor never
        /// finds itself.
        /// </summary>
        public void GetNearActorsNonAlloc(Vector3 currentPos, float radius, ISkyActorView requester, List<ISkyActorView> result, bool includePlayer = true)
        {
            _nearActors.Clear();
            _nearActors.AddRange(planes);
            for (int i = zeppelins.Count - 1; i >= 0; i--)
                _nearActors.Add(zeppelins[i]);
            if (includePlayer)
            {
                for (int i = 0, n = players.Count; i < n; i++)
                    _nearActors.Add(players[i]);
                for (int i = 0, n = coopplayers.Count; i < n; i++)
                    _nearActors.Add(coopplayers[i]);
            }
            for (int i = 0, n = _nearActors.Count; i < n; i++)
            {
                if (_nearActors[i] != requester)
                    continue;
                _nearActors.RemoveAt(i);
                // Breaking right after RemoveAt keeps the cached count n valid.
                break;
            }

            GetNearActorsNonAlloc(currentPos, radius, _nearActors, result);
        }

        public void GetNearActorsNonAlloc(Vector3 currentPos, float radius, List<ISkyActorView> result)
        {
            GetNearActorsNonAlloc(currentPos, radius, _allActors, result);
        }

        /// <summary>
        /// Filters by layer and distance first, then removes other ActorTypes from result in place.
        /// </summary>
        public void GetNearActorsOfTypeNonAlloc(Vector3 currentPos, float radius, ActorType type, List<ISkyActorView> result)
        {
            GetNearActorsNonAlloc(currentPos, radius, _allActors, result);
            result.RemoveAll(a => a.ActorType != type);
        }

        /// <summary>
        /// Same as the requester overload above but without zeppelins.
        /// </summary>
        public void GetNearPlanesNonAlloc(Vector3 currentPos, float radius, ISkyActorView requester, List<ISkyActorView> result, bool includePlayer = true)
        {
            _nearActors.Clear();
            _nearActors.AddRange(planes);
            if (includePlayer)
            {
                for (int i = 0, n = players.Count; i < n; i++)
                    _nearActors.Add(players[i]);
                for (int i = 0, n = coopplayers.Count; i < n; i++)
                    _nearActors.Add(coopplayers[i]);
            }
            for (int i = 0, n = _nearActors.Count; i < n; i++)
            {
                if (_nearActors[i] != requester)
                    continue;
                _nearActors.RemoveAt(i);
                break;
            }

            GetNearActorsNonAlloc(currentPos, radius, _nearActors, result);
        }

        /// <summary>
        /// Every fish is a candidate; no requester is excluded.
        /// </summary>
        public void GetNearFishesNonAlloc(Vector3 currentPos, float radius, List<ISkyActorView> result)
        {
            _nearActors.Clear();
            for (int i = 0, n = fishes.Count; i < n; i++)
                _nearActors.Add(fishes[i]);

            GetNearActorsNonAlloc(currentPos, radius, _nearActors, result);
        }

        /// <summary>
        /// Results land in _nearActors and are copied into a new array that survives later queries.
        /// </summary>
        public ISkyActorView[] GetNearActors(Vector3 currentPos, float radius, IList<ISkyActorView> actors)
        {
            GetNearActorsNonAlloc(currentPos, radius, actors, _nearActors);
            return _nearActors.ToArray();
        }

        public ISkyActorView[] GetNearActors(Vector3 currentPos, float radius)
        {
            GetNearActorsNonAlloc(currentPos, radius, _allActors, _nearActors);
            return _nearActors.ToArray();
        }

        /// <summary>
        /// Ignores radius, requester and includePlayer: keeps each fish whose y lies strictly
        /// within layerThreshold of currentPos.y, so at y 40 that means above 25 and below 55. Null
        /// fish and fish whose myTransform reference is null are skipped.
        /// </summary>
        public FishAIView[] GetNearFishes(Vector3 currentPos, float radius, object requester, bool includePlayer = true)
        {
            var nearActors = new List<FishAIView>();
            foreach (var fish in fishes)
            {
                if (fish == null)
                    continue;
                if (object.ReferenceEquals(fish.myTransform, null))
                    continue;

                var fishPos = fish.myTransform.position;
                if (fishPos.y < currentPos.y + layerThreshold && fish.myTransform.position.y > currentPos.y - layerThreshold)
                {
                    nearActors.Add(fish);
                }
            }
            return nearActors.ToArray();
        }

        public ISkyActorView[] GetNearActorsOfType(Vector3 currentPos, float radius, ActorType type)
        {
            GetNearActorsNonAlloc(currentPos, radius, _allActors, _nearActors);
            // Unlike the NonAlloc variant this allocates a new array through LINQ.
            return _nearActors.Where(a => a.ActorType == type).ToArray();
        }

        /// <summary>
        /// requester is resolved to the ISkyActorView on it or a parent only when it is a
        /// Component; any other object, or null, excludes nobody. A fresh list keeps the result
        /// apart from _nearActors.
        /// </summary>
        public ISkyActorView[] GetNearPlanes(Vector3 currentPos, float radius, object requester, bool includePlayer = true)
        {
            var result = new List<ISkyActorView>();
            var requesterComponent = requester as Component;
            ISkyActorView skyActorView = null;
            if (requesterComponent != null)
            {
                skyActorView = requesterComponent.GetComponentInParent<ISkyActorView>();
            }
            GetNearPlanesNonAlloc(currentPos, radius, skyActorView, result, includePlayer);
            return result.ToArray();
        }

        public List<ISkyActorView> GetNearFishes(Vector3 currentPos, float radius)
        {
            // Returns the shared buffer itself, and builds a new candidate array on each call.
            GetNearActorsNonAlloc(currentPos, radius, fishes.Cast<ISkyActorView>().ToArray(), _nearActors);
            return _nearActors;
        }

        /// <summary>
        /// First keeps zeppelins inside the vertical band, then walks backward removing any whose
        /// full 3D squared distance exceeds radius squared, so removals don't shift unvisited
        /// entries; radius 20 keeps squared distances up to 400. No layer index or destroyed check
        /// applies here.
        /// </summary>
        public ISkyActorView[] GetNearZeppelins(Vector3 currentPos, float radius)
        {
            var nearActors = new List<ISkyActorView>();

            for (int i = 0, n = zeppelins.Count; i < n; i++)
            {
                var zeppView = zeppelins[i];
                var zeppPos = zeppView.myTransform.position;

                if (zeppPos.y < currentPos.y + layerThreshold && zeppView.myTransform.position.y > currentPos.y - layerThreshold)
                {
                    nearActors.Add(zeppView);
                }
            }

            for (int i = nearActors.Count - 1; i >= 0; i--)
            {
                var distance = (currentPos - nearActors[i].myTransform.position).sqrMagnitude;
                if (distance > Mathf.Pow(radius, 2))
                    nearActors.RemoveAt(i);
            }

            return nearActors.ToArray();
        }

        /// <summary>
        /// Only LevelLayer is compared; registration is the only other condition.
        /// </summary>
        public FishAIView[] GetFishesAliveForLevel(int level)
        {
            return fishes.Where(f => f.LevelLayer == level).ToArray();
        }

        /// <summary>
        /// Clears only the player lists; the same players stay in _allActors and no unsubscribe
        /// events are raised.
        /// </summary>
        public void FreePlayers()
        {
            players.Clear();
            coopplayers.Clear();
        }

        /// <summary>
        /// Advances i only when nothing was removed, so runs of consecutive nulls are all caught.
        /// For an unconstrained T, == null is a plain reference comparison, not Unity's overloaded
        /// equality.
        /// </summary>
        void RemoveNullActors<T>(List<T> objs)
        {
            int i = 0;
            while (i < objs.Count)
            {
                if (objs[i] == null)
                {
                    objs.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Prunes every list, the scratch buffer included, without raising events.
        /// </summary>
        public void RemoveNullActors()
        {
            RemoveNullActors(players);
            RemoveNullActors(coopplayers);
            RemoveNullActors(fishes);
            RemoveNullActors(planes);
            RemoveNullActors(zeppelins);

            RemoveNullActors(_allActors);
            RemoveNullActors(_nearActors);
        }
    }
}
