using UnityEngine;

namespace Actors.AI
{
    /// <summary>
    /// Prevents us from hooking an object
    /// </summary>
    public class NotHookable : MonoBehaviour
    {
    }
}
