/*
 * Serializable data for airship wings. The constructor fixes the category, and fields hold a
 * weapon ID, turn speed, mount type, a turn-speed rating and skin lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.Items {
    [Serializable]
    public class WingItemModel : ItemModel {
        public WingItemModel() {
            Category = ItemCategory.AirshipWings;
        }

        [Header("Capabilities")]
        public string weaponID;
        /// <summary>
        /// Passed to Actor.SetTurnSpeed at Start. It is 0 unless set in the inspector.
        /// </summary>
        public float turnSpeed;
        public WeaponMountTypeEnum WeaponMountType;

        [Header("Stats")]
        [Range(0, 5)]
        public int turnSpeedRating;
        public SkinItemView CurrentSkin;
        public List<SkinItemView> AvailableSkins;

        public List<SkinItemView> ownedSkins;



        public enum WeaponMountTypeEnum
        {
            NOWEAPON,
            ONE_WEAPON,
            TWO_WEAPONS
        }
    }
}
