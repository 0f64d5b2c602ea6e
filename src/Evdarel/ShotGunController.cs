/*
 * Builds one rotation per shotgun pellet by spreading nrOfBullets yaws across spreadAngle,
 * starting from the given rotation. The yaws are either stepped evenly or picked at random
 * offsets.
 */
using CydaNix.Util;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    public class ShotGunController : WeaponController<ShotGunModel>
    {
        public Quaternion[] ShotRotations(Quaternion planeRotation)
        {
            var rotations = new List<Quaternion>();
            var planeEuler = planeRotation.eulerAngles;
            // The fan starts half the spread below the centre yaw.
            planeEuler.y = planeEuler.y - Model.spreadAngle / 2;
            var tempEuler = planeEuler;

            for (int i = 0; i < Model.nrOfBullets; i++)
            {
                if (Model.isRandom)
                {
                    tempEuler = planeEuler;
                    tempEuler.y = tempEuler.y + RealRandom.Next(0f, Model.spreadAngle);
                }

                var rotation = Quaternion.Euler(tempEuler);
                rotations.Add(rotation);

                // Even step: a centre yaw of 0, spreadAngle 30 and 3 bullets give -15, -5 and 5.
                // The random branch resets tempEuler on every pass, so this step has no effect
                // there.
                tempEuler.y += Model.spreadAngle / Model.nrOfBullets;
            }
            return rotations.ToArray();
        }
    }
}
