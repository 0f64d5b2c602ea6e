/*
 * Pushes any Rigidbody that touches this object away from it, but only for colliders on the
 * allowed layers.
 */
using UnityEngine;

public class AddRepulsiveForceOnCollision : MonoBehaviour
{
	[SerializeField]
	private LayerMask AllowedLayers;
	private float PushForce = 80;

    private void OnCollisionEnter(Collision col)
    {
        // OR-ing in the layer's bit leaves the mask unchanged only when that bit is already set.
        if (AllowedLayers == (AllowedLayers | (1 << col.transform.gameObject.layer)))
        {
            AddForceOnCollision(col.gameObject);
        }
    }

    private void AddForceOnCollision(GameObject go)
    {
        Rigidbody targetRb = go.GetComponent<Rigidbody>();
        if (targetRb == null)
        {
            return;
        }
        Vector3 forceDir = this.transform.position - go.transform.position;
        // The flip makes the direction point from this object toward the other, so the other is
        // pushed away.
        forceDir = forceDir.normalized * -1;
        // VelocityChange ignores mass, so every body gets the same change in speed.
        targetRb.AddForce(forceDir * PushForce, ForceMode.VelocityChange);
    }
}
