/*
 * Binds the generic weapon controller to the harpoon gun model, adding no behaviour.
 */
using UnityEngine;

namespace Evdarel {
    public class HarpoonGunController : WeaponController<HarpoonGunModel> { }
}
