/*
 * Serialized settings and run-time state for the fisher plane: its FISHING or DIVING state, the
 * current catch count, the scan radius, the rope reel-in values and the catch limit.
 */
using Evdarel.Interfaces;
using System;
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class FisherAIModel : DropLootAIModel
    {
        internal FisherStates state =  FisherStates.FISHING;

        public enum FisherStates
        {
            FISHING,
            DIVING
        }

        [HideInInspector]
        public int FishCatchCount = 0;

        [Header("Fisher")]
        public float FishScanRange = 20f;
        public Vector3 origin = new Vector3();
        public float TurnSpeed = 40f;
        public float RopeCollectDistance = 8.0f;
        public float RopeShortenSpeed = 0.1f;
        /// <summary>
        /// FisherAIView starts a dive once FishCatchCount reaches this value.
        /// </summary>
        public int MaxFishCatchCount = 5;
    }
}
