/*
 * Holds a pickup's serialized settings for lifetime, blinking and magnet attraction, along with
 * runtime state such as time lived, the blink counter and the harpoon flag. It also answers
 * IEncyclopediaPickupEntry queries, returning the ID as both name and identifier and reporting the
 * loot type and big catch sprite.
 */
using System;
using UnityEngine;
using Evdarel.Data;

namespace Evdarel.Items
{
    [Serializable]
    public class PickupModel : BaseModel, IEncyclopediaPickupEntry
    {
        public string ID;
        public float lifeTime = 20f;
        public float blinkTime = 5f;
        public float blinkInterval = .5f;
        public Sprite BigCatchSprite;

        public bool neverDies;
        public bool Attracting;
        public Transform attractor;
        public float lastAttraction;
        public float AttractMaxForce = 30f;
        public float MaxMagnetRadius = 10f;
        public float AttractionDisableTime = .5f;
        public AnimationCurve gravityEasing;
        public float aHeadFactor;
        /// <summary>
        /// Unity does not serialize auto-properties like this one, so each instance starts them at
        /// their defaults.
        /// </summary>
        public float TimeLived
        {
            get; set;
        }

        // Kept with the prefab, so a pickup spawned as it is (a mission's reward) keeps its loot.
        [field: SerializeField]
        public Loot.LootType LootType
        {
            get;
            set;
        }

        /// <summary>
        /// From outside, only SetHarpooned can change this flag.
        /// </summary>
        public bool Harpooned
        {
            get; private set;
        }
        public void SetHarpooned(bool harpooned)
        {
            this.Harpooned = harpooned;
        }

        public float blinkCounter
        {
            get;
            set;
        }
        public bool RendererState
        {
            get;
            set;
        }
        public bool Blinking
        {
            get;
            set;
        }
        /// <summary>
        /// Returns the ID, so the name and the ID are the same string.
        /// </summary>
        public string GetName()
        {
            return ID;
        }
        public string GetID()
        {
            return this.ID;
        }

        public Loot.LootType GetLootType()
        {
            return this.LootType;
        }

        public Sprite GetBigCatchSprite()
        {
            return BigCatchSprite;
        }
    }
}
