/*
 * Implements IResetableScreen with an empty ResetScreen, for screens needing no reset.
 */
using UnityEngine;

namespace Evdarel
{
    public class GenericResetableScreen : MonoBehaviour, IResetableScreen
    {
        public void ResetScreen()
        {
        }
    }
}
