using Evdarel.Core.PowerUps.Mods;
using UnityEngine;

namespace Evdarel.SniperAI
{
    [System.Serializable]
    public class SniperAIModel : PlaneAIModel {
    }
}
