/*
 * Plane AI model for the sniper; it adds no settings.
 */
using UnityEngine;

namespace Evdarel.SniperAI
{
    [System.Serializable]
    public class SniperAIModel : PlaneAIModel {
    }
}
