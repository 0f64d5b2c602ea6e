/*
 * Serializable data for an airship body item. The constructor fixes its category, and fields hold
 * health, mass, inspector ratings and skin lists. An enum picks one passive ability, whose
 * language key is found through a static lookup table. BodyItemView reads these fields at Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.Items {
    [Serializable]
    public class BodyItemModel : ItemModel {
        public BodyItemModel() {
            Category = ItemCategory.AirshipBody;
        }

        /// <summary>
        /// Each value has an entry in PlainTextPassiveAbility. BodyItemView.SetupPassive makes no
        /// ability object for NONE.
        /// </summary>
        public enum PassiveAbility {
            NONE,
            PROTECTOR,
            SAFETY_NET,
            LASER_SIGHT,
            ENEMY_RADAR,
            MINIMAP,
            PICKUP_MAGNET,
            FISH_RADAR,
            SUMMON
        }

        /// <summary>
        /// Better naming/organisation, so we check for the naming of the languagle variables
        /// </summary>
        public static Dictionary<PassiveAbility, string> PlainTextPassiveAbility = new Dictionary<PassiveAbility, string>()
        {
            { PassiveAbility.NONE, "PASSIVE_ABILITY_NONE" },
            { PassiveAbility.PROTECTOR, "PASSIVE_ABILITY_PROTECTOR" },
            { PassiveAbility.SAFETY_NET, "PASSIVE_ABILITY_SAFETYNET" },
            { PassiveAbility.LASER_SIGHT, "PASSIVE_ABILITY_LASERSIGHT" },
            { PassiveAbility.ENEMY_RADAR, "PASSIVE_ABILITY_ENEMYRADAR" },
            { PassiveAbility.MINIMAP, "PASSIVE_ABILITY_MINIMAP" },
            { PassiveAbility.PICKUP_MAGNET, "PASSIVE_ABILITY_PICKUPMAGNET" },
            { PassiveAbility.FISH_RADAR, "PASSIVE_ABILITY_FISHRADAR" },
        { PassiveAbility.SUMMON, "PASSIVE_ABILITY_SUMMON" }
    };

        /// <summary>
        /// Chosen in the inspector. BodyItemView maps each value except NONE to a concrete ability
        /// when the view starts.
        /// </summary>
        public PassiveAbility passiveAbility;

        /// <summary>
        /// health is passed to Actor.SetBaseHealth at Start and is overwritten with the sheet's HP
        /// by SetUpDataFromGoogle. bodyMass becomes the Rigidbody mass.
        /// </summary>
        [Header("Capabilities")]
        public float health = 20;
        public float bodyMass = 1;

        /// <summary>
        /// Ratings are integers from 0 to 5 on an inspector slider, kept apart from the actual
        /// health and mass values.
        /// </summary>
        [Header("Stats")]
        [Range(0, 5)]
        public int hitpointRating;
        [Range(0, 5)]
        public int massRating = 3;
        public SkinItemView CurrentSkin;
        public List<SkinItemView> AvailableSkins;

        /// <summary>
        /// BodyItemView rebuilds this from the inventory each time skins are initialised or cycled,
        /// so values stored here are overwritten.
        /// </summary>
        public List<SkinItemView> ownedSkins;
    }
}
