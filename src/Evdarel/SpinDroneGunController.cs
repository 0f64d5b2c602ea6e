/*
 * Controller for the spinning drone gun; it adds nothing to the generic weapon controller.
 */
using CydaNix.Util;
using UnityEngine;

namespace Evdarel
{
    public class SpinDroneGunController : WeaponController<SpinDroneGunModel>
    {
    }
}
