/*
 * Serializable data for an airship engine. The constructor fixes its category, and fields hold
 * speed, a speed rating, skin lists and the chosen special ability. A static table maps each
 * ability value to its language key. EngineItemView passes speed to the actor and builds the
 * ability object from the enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.Items {
    [Serializable]
    public class EngineItemModel : ItemModel {
        public EngineItemModel() {
            Category = ItemCategory.AirshipEngine;
        }

        /// <summary>
        /// speed goes to Actor.SetSpeed at Start, and SetUpDataFromGoogle does not change it.
        /// </summary>
        [Header("Capabilities")]
        public float speed = 250;
        public SpecialAbility specialAbility;

        [Header("Stats")]
        [Range(0, 5)]
        public int speedRating;
        public SkinItemView CurrentSkin;
        public List<SkinItemView>AvailableSkins;

        public List<SkinItemView> ownedSkins;

        /// <summary>
        /// Each value has an entry in PlainTextSpecialAbility. EngineItemView makes no ability
        /// object for NONE.
        /// </summary>
        public enum SpecialAbility {
            NONE,
            BOOST,
            STANDOFF,
            OVERDRIVE,
            REFLECT,
            SLOWDOWNGAS,
            RAGE
        }

        /// <summary>
        /// Better naming/organisation, so we check for the naming of the languagle variables
        /// </summary>
        public static Dictionary<SpecialAbility, string> PlainTextSpecialAbility = new Dictionary<SpecialAbility, string>()
        {
            { SpecialAbility.NONE, "SPECIAL_ABILITY_NONE" },
            { SpecialAbility.BOOST, "SPECIAL_ABILITY_BOOST" },
            { SpecialAbility.STANDOFF, "SPECIAL_ABILITY_STANDOFF" },
            { SpecialAbility.OVERDRIVE, "SPECIAL_ABILITY_OVERDRIVE" },
			{ SpecialAbility.REFLECT, "SPECIAL_ABILITY_REFLECT" },
			{ SpecialAbility.SLOWDOWNGAS, "SPECIAL_ABILITY_SLOWDOWNGAS" },
			{ SpecialAbility.RAGE, "SPECIAL_ABILITY_RAGE" }
		};
	}
}
