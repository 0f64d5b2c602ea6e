/*
 * Overdrive settings: a fixed cooldown of 3 and duration of 5, plus the amplifier, weapon lock and
 * deactivation flag passed to StartOverdrive.
 */
namespace Evdarel
{
    [System.Serializable]
    public sealed class OverdriveAbilityModel : TimeBasedSpecialAbilityModel
    {
        public override float Cooldown
        {
            get { return 3f; }
        }

        public override float Duration
        {
            get { return 5f; }
        }

        public bool deactivationAfterShot;

        public float amplifier = 2.0f;
        public float weaponLock = 3.0f;
    }
}
