using UnityEngine;

namespace Actors.AI
{
    /// <summary>
    /// Markiert den NPC, dass er vom hakenwerfen in der Flucht ignoriert wird
    /// </summary>
    public class IgnoreHook : MonoBehaviour
    {
    }
}
