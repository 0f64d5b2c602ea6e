/*
 * Points the attached Canvas at the main camera once, when the component wakes.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel
{
    public class SetMainEventCamera : MonoBehaviour {
        [UsedImplicitly]
        void Awake () {
            GetComponent<Canvas>().worldCamera = Camera.main;
        }
        
    }
}
