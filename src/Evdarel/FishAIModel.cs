/*
 * Serializable fish model holding tuning data: worth, rarity, display name, harpoon collection and
 * bump damage. It acts as its own encyclopedia entry through the three getters, and
 * AttackBumpDamage doubles as the default collision damage.
 */
using System;
using Actors;
using Evdarel;
using Evdarel.Data;
using UnityEngine;

// Model
namespace Evdarel
{
    [Serializable]
    public class FishAIModel : AIModel, IEncyclopediaFishEntry
    {
        
        public enum FishRarity
        {
            NONE,

            LOW,

            MEDIUM,

            HIGH,
            
            LEGENDARY,
            
        }
        
        /// <summary>
        /// When set, FishAIView.OnDestroy leaves the level's population counts untouched.
        /// </summary>
        public bool Ignore { get; set; } = false;
        public bool IsSecondarySpecies { get; set; }
        
        [HideInInspector]
        public float originalSpeed;
        
        public bool CollectWithHarpoon = false;
        public int AttackBumpDamage = 5;

        [Header("Value")]
        public float worth = 0f;
        
        public FishRarity rarity ;

        [Header("Fish name")]
        public string fishName;
        
        public float GetValue()
        {
            return worth;
        }
        
        public FishRarity GetRarity()
        {
            return rarity;
        }

        public string GetFishName()
        {
            return fishName;
        }
        
        public override float DefaultCollisionDamage
        {
            get { return AttackBumpDamage; }
        }
    }
}
