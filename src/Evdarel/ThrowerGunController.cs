/*
 * Scales the aim guard's z in proportion to charge and sets each horizontal line's y to its
 * initial scale divided by the guard's stretch.
 */
using UnityEngine;

namespace Evdarel
{
    public class ThrowerGunController : WeaponController<ThrowerGunModel>
    {
        public void ScaleAimGuard(Transform aimGuard, ThrowerGunView.AimLines[] hparent, float initZScale, float currCharge)
        {


            // The factor is 0 with no charge and 1 at chargeTime; a charge of 0.5 with a
            // chargeTime of 1 gives a z of half initZScale.
            var lerpFactor = Mathf.InverseLerp(0f, Model.chargeTime, currCharge);

            var sca = aimGuard.transform.localScale;
            var scaZero = sca;
            var scaOne = sca;
            scaZero.z = 0f;
            scaOne.z = (initZScale);
            aimGuard.localScale = Vector3.Lerp(scaZero, scaOne, lerpFactor);

            float zScale = aimGuard.localScale.z;

            var scaleFactor = zScale / initZScale;
            // Zero charge gives a factor of 0, and a zero initZScale gives NaN; either way the
            // method returns before dividing.
            if (float.IsNaN(scaleFactor) || scaleFactor <= 0)
                return;

            foreach (var item in hparent)
            {
                // A factor of 0.5 doubles each line's y relative to its stored initial scale.
                item.Transform.localScale = new Vector3(item.Transform.localScale.x, item.IntialScale / scaleFactor, item.Transform.localScale.z);
            }
        }
    }
}
