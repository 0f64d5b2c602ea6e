/*
 * Component that only declares a previous width and a serialized maximum switch width, 1280 by
 * default.
 */
using UnityEngine;

namespace Evdarel.ScreenSettings
{
    public class ResolutionConstrainer : MonoBehaviour
    {
        private int _prevWidth;

        [SerializeField]
        private int _maxSwitchWidth = 1280;
    }
}
