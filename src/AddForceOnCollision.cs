using UnityEngine;
using Evdarel;

public class AddForceOnCollision : MonoBehaviour
{
    public ForceMode forceMode = ForceMode.Impulse;
    public float forceStrength = 20;

    public float damagePerCollision = 4;

    [Header("Relative Damage Settings")]
    public bool RelativeDamage;
    public int MinDamage;
    public int MaxDamage;
    public int MaxDamageRadius;

    public bool SlowDownEnemy = true;

    public ISkyActorView source;

    void OnParticleCollision(GameObject other)
    {
        var otherRigidbody = other.GetComponent<Rigidbody>();
        if (otherRigidbody)
        {
            // Damage distance uses the hit object's position, not the particle contact point.
            Vector3 collisionPos = other.transform.position;
            var skyActorView = other.GetComponentInParent<ISkyActorView>();
            if (SlowDownEnemy)
            {
                otherRigidbody.velocity *= 0.2f;
                skyActorView?.GotAttackedBy(source, GetDamage(collisionPos), false);
            }
            else
            {
                // The radius cutoff applies only with RelativeDamage; the slow-down branch above
                // never checks it.
                if (RelativeDamage && Vector3.Distance(collisionPos, transform.position) > MaxDamageRadius)
                {
                    return;
                }
                // Not normalized, so the push grows with the distance between the two objects.
                // Multiplying by mass gives every body the same velocity change per unit of
                // distance.
                var forceDirection = other.transform.position - transform.position;
                otherRigidbody.AddForce(forceDirection * forceStrength * otherRigidbody.mass, forceMode);
                skyActorView?.GotAttackedBy(source, GetDamage(collisionPos), false);
            }
        }
    }

    private float GetDamage(Vector3 collisionPos)
    {
        if(RelativeDamage == false)
        {
            return damagePerCollision;
        }
        float distance = Vector3.Distance(collisionPos, transform.position);

        // InverseLerp clamps to 0..1 and is inverted, so damage falls from MaxDamage at this object
        // to MinDamage at MaxDamageRadius. For example, Min 2, Max 10, radius 20 and distance 5 give
        // 0.75, which is 8. A radius of 0 always yields MaxDamage.
        float inversedRatio = 1f - Mathf.InverseLerp(0, MaxDamageRadius, distance);
        return Mathf.Round(Mathf.Lerp(MinDamage, MaxDamage, inversedRatio));
    }
}
