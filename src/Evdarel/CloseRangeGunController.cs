/*
 * Binds the close-range gun's model type to the generic weapon controller and adds no behaviour of
 * its own.
 */
using Rewired;
using UnityEngine;

using Evdarel;


namespace Evdarel
{
    public class CloseRangeGunController : WeaponController<CloseRangeGunModel>
    {

    }
}
