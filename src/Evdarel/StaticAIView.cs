/*
 * A static enemy whose plane hooks for attacking, releasing, weapon removal, damage, death and
 * triggers are all overridden to do nothing.
 */
using UnityEngine;

namespace Evdarel
{
    /// <summary>
    /// Who needs fancy behaviours?
    /// </summary>
    public class StaticAIView : StaticAIViewInverseProxy<StaticAIModel, StaticAIController>
    {
		public override void Awake() {
			// The proxy's Awake is not called, so no level-change subscription or layer setup
			// happens; only the parent rigidbody is frozen.
			GetComponentInParent<Rigidbody>().isKinematic = true;
		}

		public override void AttackTarget() {}

		public override void ReleaseAttack() {}

		public override void RemoveWeapon(IWeaponView wpn)
		{

		}

		public override void OnDeath() {}

		public override void GotAttackedBy(ISkyActorView attacker, float damage, bool overrideInvulnerability = false) {}

		public override void OnTriggerEnter(Collider other) {}

		public override void OnCollisionEnter(Collision collision)
		{
            if (!Model.IsActive || GameView.Instance.Paused)
            {
                return;
            }
		}
	}

}
