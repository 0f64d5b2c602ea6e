/*
 * Serializable shotgun tuning: spread angle, bullet count and a randomness toggle.
 */
namespace Evdarel
{
    [System.Serializable]
    public class ShotGunModel : WeaponModel
    {
        public float spreadAngle;
        public int nrOfBullets;
        public bool isRandom;
    }
}
