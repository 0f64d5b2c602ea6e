/*
 * Passive ability that, on each physics step during an unpaused LEVEL, finds colliders tagged
 * "Pickup" within MaximumMagnetRadius of the owner and hands each PickupView the owner's
 * transform, force, radius, easing curve and ahead factor. Setup stores the owner's transform and
 * registers for fixed updates, so setup must run before any attraction happens.
 */
using System.Collections.Generic;
using Evdarel.Items;
using UnityEngine;

namespace Evdarel
{
	public  class PickUpMagnetPassiveAbillity : PassiveAbility
	{
	    public float MaximumMagnetRadius = 45;
	    public float MaximumMagnetForce = 3;
	    public float AHeadFactor;
	    public AnimationCurve GravityEasing;

	    /// <summary>
	    /// Reused buffer: cleared and refilled on every query, so the returned list only holds the
	    /// latest results until the next call.
	    /// </summary>
	    private List<PickupView> _pickups = new List<PickupView>();

	    private Transform actorTransform;

	    public PickUpMagnetPassiveAbillity() { }

	    public override void SetupAbility(IPlayerPlane owner)
	    {
	        base.SetupAbility(owner);
			actorTransform = owner.myTransform;
	        RegisterFixedUpdate();
	    }

	    public override void Teardown()
	    {
	        base.Teardown();
	    }

	    public override void OnFixedUpdate()
	    {
	        base.OnFixedUpdate();

	        // Skips the step when paused, outside LEVEL, or when the owner or its transform is
	        // gone.
	        if (Evdarel.GameView.Instance.Paused
					|| Evdarel.GameView.Instance.CurrentState != Evdarel.GameModel.State.LEVEL
	                ||owner == null
					|| owner.myTransform == null) return;
	        AttractPickUps(getPickUps(MaximumMagnetRadius));
	    }

	    void AttractPickUps(IList<PickupView> pickups)
	    {
	        var count = pickups.Count;

	        for (var tt = 0; tt < count; tt++)
	        {
	            pickups[tt].SetAttracting(actorTransform, MaximumMagnetForce, MaximumMagnetRadius,
	                GravityEasing, AHeadFactor, true
	            );
	        }
	    }

	    private List<PickupView> getPickUps(float radius)
	    {
	        // The sphere is centred on the transform stored at setup, with the radius passed in,
	        // here MaximumMagnetRadius.
	        var allHits = Physics.OverlapSphere(actorTransform.position, radius);
	        _pickups.Clear();

	        var count = allHits.Length;

	        for (var tt = 0; tt < count; tt++)
	        {
	            if (allHits[tt].CompareTag("Pickup"))
	                _pickups.Add(allHits[tt].GetComponent<PickupView>());
	        }

	        return _pickups;
	    }

	    private void OnDrawGizmos()
	    {
	    }
	}
}
