/*
 * Settings and state for the fortune hunter plane: its current FortuneHunterState, the hit count
 * and probabilities that steer its choices, and the dive speed-up. BecomeNonHostile also resets
 * the state to NONE, so a fresh choice is made next time.
 */
using Evdarel.AI.Personas;
using Evdarel.Items;
using System;
using UnityEngine;
using CydaNix.Util;

namespace Evdarel
{
    [Serializable]
    public class FortuneHunterAIModel : DropLootAIModel
    {
        public enum FortuneHunterState
        {
            NONE,
            COLLECT,
            RUSH,
            DIVE,
            COLLECTDROP
        }

        [HideInInspector]
        public FortuneHunterState CurrState = FortuneHunterState.NONE;

        [HideInInspector]
        public float SearchRange = 30f;

        /// <summary>
        /// Passed to SameLastAttackers when the view decides whether to turn hostile.
        /// </summary>
        public int HitsToHostility = 3;

        [Tooltip("Health precentage to get hostile")]
        public float GetHostilePrecentage = 0.5f;

        public float DiveSpeedMultiplier = 3.0f;

        [Header("Probability")]
        [Range(0, 100)]
        public int CollectProbability = 70;

        [Range(0, 100)]
        public int RushProbability = 50;

        public void BecomeHostile()
        {
            SetHostile(true);
        }

        public void BecomeNonHostile()
        {
            CurrState = FortuneHunterState.NONE;
            SetHostile(false);
        }
    }
}
