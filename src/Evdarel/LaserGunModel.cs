/*
 * Serializable laser weapon settings: line renderer, particle transform, range and damage,
 * extending WeaponModel.
 */
using System;
using UnityEngine;

namespace Evdarel {
    [Serializable]
    public class LaserGunModel : WeaponModel {
        [Tooltip("laser variables")]
        public LineRenderer lineR;
        public Transform particleShower;
        public float laserRange = 100;
        public float laserDamage = 1;
    }
}
