/*
 * Each fixed step orbits the object around the world origin's vertical axis by sin(time)·π
 * degrees, swinging between about −3.14 and 3.14.
 */
using JetBrains.Annotations;
using UnityEngine;
namespace Test {
    public class CameraTest : MonoBehaviour {
        [UsedImplicitly]
        private void FixedUpdate() {
            transform.RotateAround(Vector3.zero, Vector3.up, Mathf.Sin(Time.time) * Mathf.PI);
        }
    }
}
