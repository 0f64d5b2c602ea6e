/*
 * Applies a rotation to a weapon mount: one overload sets the world rotation as given, and the
 * other clamps the yaw to a symmetric limit and sets it locally.
 */
using UnityEngine;
namespace Assets.Scripts.Weapons
{
    public class WeaponRotateMount : MonoBehaviour
    {

        public void Rotate(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        public void Rotate(Quaternion rotation, float maxAngel)
        {
            Vector3 euler = rotation.eulerAngles;
            // DeltaAngle turns the 0..360 yaw into -180..180 so that both sides clamp alike; for
            // example, 350 becomes -10.
            euler.y = Mathf.Clamp(Mathf.DeltaAngle(0f, euler.y), -maxAngel, maxAngel);


            var resultRot = Quaternion.Euler(euler);
            transform.localRotation = resultRot;
        }
    }
}
