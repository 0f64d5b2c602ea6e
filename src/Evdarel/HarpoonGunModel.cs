/*
 * Holds the harpoon gun's inspector data: a drag toggle, audio clips for shot, hit and reel-in,
 * the rope end attachment transform, and an extra debounce length that defaults to 2.
 */
using UnityEngine;


namespace Evdarel
{
    /// <summary>
    /// Model class for our Harpoon Gun
    /// </summary>
    [System.Serializable]
    public class HarpoonGunModel : WeaponModel
    {
        public bool LetItDrag;

        [Header("SFX")]
        public AudioClip HarpoonShot;
        public AudioClip HarpoonHit;
        public AudioClip HarpoonReelIn;
        public Transform EndRopeAttachement;

        public float AdditionalDeBounceLength = 2.0f;
    }
     
}
