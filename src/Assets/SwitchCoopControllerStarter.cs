/*
 * Unity component whose OnEnable handler is empty, so enabling it does nothing.
 */
using UnityEngine;

namespace Assets
{
    public class SwitchCoopControllerStarter : MonoBehaviour
    {
        void OnEnable()
        {
        }
    }
}
