namespace Evdarel
{
    [System.Serializable]
    public class ThrowerGunModel : WeaponModel
    {
        [UnityEngine.Header("Aiming")]
        public float range;
        /// <summary>
        /// Floor on the throw distance, so a quick tap still lands this far out.
        /// </summary>
        public float minRange;
        public float chargeTime;
        /// <summary>
        /// Multiplier on the charge rate while the guard shrinks back.
        /// </summary>
        public float aimGuardRollbackSpeed;
    }
}
