/*
 * Marks an object that the radar lists while the player is within senderReach.
 */
using UnityEngine;

namespace Evdarel
{
    public class RadarSender : MonoBehaviour
    {
        public SenderTypes senderType;
        public float senderReach = 350;

        public enum SenderTypes
        {
            NONE,
            PORTAL,
        }
    }
}
