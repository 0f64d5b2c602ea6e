/*
 * Selection helpers used by the Find conditions. Four of the searches rank by distance, health or
 * facing angle. They walk the list from end to start, skip null entries and repeats, and return
 * null for a null or empty list. Ties go to the entry nearest the end, because a later equal score
 * never replaces the current best. FindPlayer instead returns the first entry from the start that
 * is tagged Player.
 */
using System.Collections.Generic;
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIEvaluators;
using Evdarel;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCConditions.Filters
{
    public static class NCFilters
    {
        /// <summary>
        /// One set is shared by all the ranking searches to drop duplicate entries. It is cleared
        /// at the start of each search, so its contents mean something only within a single call.
        /// </summary>
        static readonly HashSet<Transform> DistinctActors = new();

        public static Transform FindNearestActor(Transform actor, List<Transform> actors)
        {
            if (actors is not { Count: > 0 } || actor == null)
                return null;

            DistinctActors.Clear();
            var minSqr = float.MaxValue;
            Transform nearest = null;

            for (var i = actors.Count - 1; i >= 0; i--)
            {
                var a = actors[i];
                if (a == null || !DistinctActors.Add(a)) continue;
                // Squared distances give the same order as real distances without taking a square
                // root.
                float dSqr = (a.position - actor.position).sqrMagnitude;

                if (dSqr < minSqr)
                {
                    minSqr = dSqr;
                    nearest = a;
                }
            }

            return nearest;
        }

        public static Transform FindPlayer(List<Transform> actors)
        {
            // Like the other searches, a null entry here is skipped.
            return actors is { Count: > 0 } ? actors.Find(a => a != null && a.CompareTag("Player")) : null;
        }

        public static Transform FindStrongest(List<Transform> actors)
        {
            if (actors is not { Count: > 0 })
                return null;

            DistinctActors.Clear();
            // Because the search starts from zero, an actor is picked only if its health is above
            // zero. A list in which every actor has zero or less health yields null.
            var maxHp = 0f;
            Transform strongest = null;

            for (var i = actors.Count - 1; i >= 0; i--)
            {
                var a = actors[i];
                if (a == null || !DistinctActors.Add(a)) continue;
                // Every non-null entry must carry an ISkyActorView.
                float hp = a.GetComponent<ISkyActorView>().CurrentHealth;

                if (hp > maxHp)
                {
                    maxHp = hp;
                    strongest = a;
                }
            }

            return strongest;
        }

        public static Transform FindWeakest(List<Transform> actors)
        {
            if (actors is not { Count: > 0 })
                return null;

            DistinctActors.Clear();
            var minHp = float.MaxValue;
            Transform weakest = null;

            for (var i = actors.Count - 1; i >= 0; i--)
            {
                var a = actors[i];
                if (a == null || !DistinctActors.Add(a)) continue;
                float hp = a.GetComponent<ISkyActorView>().CurrentHealth;

                if (hp < minHp)
                {
                    minHp = hp;
                    weakest = a;
                }
            }

            return weakest;
        }

        public static Transform FindSmallestAngle(Transform actor, List<Transform> actors)
        {
            if (actors is not { Count: > 0 } || actor == null)
                return null;

            DistinctActors.Clear();
            // A start below -1 lets the first non-null actor win even if it is directly behind. An
            // actor at the agent's exact position gets a zero direction and so scores 0.
            var maxDot = -2f;
            Transform best = null;

            for (var i = actors.Count - 1; i >= 0; i--)
            {
                var a = actors[i];
                if (a == null || !DistinctActors.Add(a)) continue;
                var dir = a.position - actor.position;
                float dot = Vector3.Dot(dir.normalized, actor.forward);

                if (dot > maxDot)
                {
                    maxDot = dot;
                    best = a;
                }
            }

            return best;
        }
    }
}
