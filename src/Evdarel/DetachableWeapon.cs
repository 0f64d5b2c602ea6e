/*
 * Stops a weapon's AI once the weapon is shot off. Setup finds the AIWeaponController and
 * BTDecisionMaker above it and the Detachable below it, and when that Detachable raises
 * OnWeaponDetach, both are disabled.
 */
using ActionAI.Core.AIControllers;
using ActionAI.Core.AIDecisionMakers;
using UnityEngine;

namespace Evdarel {
  public class DetachableWeapon : MonoBehaviour {
    AIWeaponController _controller;
    BTDecisionMaker _btDecisionMaker;

    public void Setup() {
      _controller = GetComponentInParent<AIWeaponController>();
      _btDecisionMaker = GetComponentInParent<BTDecisionMaker>();
      Detachable detachable = GetComponentInChildren<Detachable>();
      detachable.OnWeaponDetach += StopAI;
    }

    void StopAI(object sender, EventArgs<Detachable> e) {
      _controller.enabled = false;
      _btDecisionMaker.enabled = false;
    }
  }
}
