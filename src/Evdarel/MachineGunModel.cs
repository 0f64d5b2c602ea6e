/*
 * Machine gun tuning: the yaw spread in degrees either side, and the seconds between salvo shots.
 */
namespace Evdarel
{
    [System.Serializable]
    public class MachineGunModel : WeaponModel
    {
        [UnityEngine.Tooltip("+- Angle when shot (accuracy)")]
        public float angleOffset = 4f;

        [UnityEngine.Tooltip("Time between shots of a salve")]
        public float interval = 0.1f;
    }
}
