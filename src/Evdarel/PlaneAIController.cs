/*
 * Shared plane-AI controller math: clamping a weapon's aim to a cone around its rest direction,
 * and wrapping angles by one 360-degree step.
 */
using UnityEngine;

namespace Evdarel
{
public class PlaneAIController<M> : AIController<M> where M : PlaneAIModel {
    public Quaternion ClampedWeaponRot(Vector3 targetPos, Vector3 currentPos, Vector3 startDir, Vector3 currentRot)
    {
        var toTargetDir = (targetPos - currentPos);

        Vector3 startEulerAngles = Quaternion.LookRotation(toTargetDir, Vector3.up).eulerAngles;
        
        // The cone's half-angle is weaponRotationSpectrum/2 converted to radians, so a spectrum of
        // 90 allows at most 45 degrees off startDir.
        return Quaternion.LookRotation(Vector3.RotateTowards(startDir, toTargetDir, 0.0174532924f * Model.weaponRotationSpectrum / 2, 1f), Vector3.up);
    }
    public float CheckAngle(float targetAngle)
    {
        // Only one step is applied: -30 gives 330, but 800 gives 440.
        if (targetAngle < 0)
            return targetAngle + 360;
        else if (targetAngle > 360)
            return targetAngle - 360;
        else
            return targetAngle;
    }
}

}
