/*
 * Piercing-shot settings: speed inside targets, hit interval, self-damage flag, owner grace time
 * and spark spacing.
 */
namespace Evdarel
{
    [System.Serializable]
    public class IndestructibleShotModel : ShotModel
    {
        public float inTriggerSpeed;
        public float ticspeed;
        public bool selfdamage = true;
        public float safeTime = 0.5f;
        public float ParticleTime = 0.2f;
    }
}
