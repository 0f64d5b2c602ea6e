/*
 * Declares an empty component type that adds no behaviour to its object.
 */
using UnityEngine;
namespace Evdarel.XBoxOne
{
    public class GamePauserXboxOne : MonoBehaviour
    {
    }
}
