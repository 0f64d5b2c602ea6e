/*
 * Slows whatever these gas particles hit, other than the owner itself. It multiplies the hit
 * object's Rigidbody velocity, and for SmallFish-tagged objects the parent IBoid's ExternalSpeed,
 * by SlowDownFriction, so with 0.5 each hit halves the speed.
 */
using UnityEngine;

public class SlowdownGasParticleCollider : MonoBehaviour
{
    private Evdarel.ISkyActorView owner;
    public float SlowDownFriction = 0.5f;

    public void SetOwner(Evdarel.ISkyActorView _owner)
    {
        owner = _owner;
    }

    void OnParticleCollision(GameObject other)
    {
        // SetOwner must have been called before particles collide.
        if (other.gameObject == owner.myTransform.gameObject)
            return;

        Rigidbody coll = other.GetComponent<Rigidbody>();
        if (coll)
        {
            coll.velocity *= SlowDownFriction;
        }

        if (other.tag.Equals("SmallFish"))
        {
            other.GetComponentInParent<Evdarel.Interfaces.IBoid>().ExternalSpeed *= SlowDownFriction;
        }
    }
}
