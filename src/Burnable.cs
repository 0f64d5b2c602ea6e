/*
 * Makes an actor burnable. The first IncreaseBurnRate call lights a pooled fire effect shaped to
 * the mesh, and every call raises the rate. FixedUpdate then damages the actor's ISkyActorView at
 * intervals, credited to the attacker that lit it, and a collision passes the fire on to the other
 * object's Burnable.
 */
using UnityEngine;
using Evdarel;

public class Burnable : MonoBehaviour {

    bool isBurning;
    ParticleSystem burnVisual;
    [SerializeField]
    MeshRenderer burnableMeshRenderer;
    ISkyActorView myAI;
    ISkyActorView lastAttacker;
    float lastBurnTime;
    [SerializeField]
    float minHealth = 1.0f;
    /// <summary>
    /// Each IncreaseBurnRate call adds burnDamageAdditionPerParticlePerSec, and the value also sets
    /// the emission rate: with the defaults, two calls give 0.1 + 0.5 + 0.5 = 1.1.
    /// </summary>
    float currentBurnRate = 0.1f;
    [SerializeField]
    float burnDamageAdditionPerParticlePerSec = 0.5f;
    [SerializeField]
    float damageApplyIntervall = 1.0f;

    //instatiate fire particle system and make it fit to the building, store reference
    //invoke damage event regularly to AI

    void Awake () {
        myAI = GetComponent<ISkyActorView>();
        if (burnableMeshRenderer == null)
        {
            burnableMeshRenderer = GetComponentInChildren<MeshRenderer>();
        }
    }

    private void OnDestroy()
    {
        if (burnVisual != null)
        {
            burnVisual.gameObject.SetActive(false);
        }
    }

    public void IncreaseBurnRate(ISkyActorView attacker) {
        if (!isBurning) {
            // The attacker is recorded only on ignition, so later callers do not change who is
            // credited with the damage.
            lastAttacker = attacker;
            GameObject fire = ParticleSpawner.Instance.RequestParticleWithReference(ParticleSpawner.ParticleType.FireMeshPlane, transform.position, transform);
            burnVisual = fire.GetComponent<ParticleSystem>();
            ParticleSystem.ShapeModule sh = burnVisual.shape;
            sh.meshRenderer = burnableMeshRenderer;
            isBurning = true;
        }
        currentBurnRate += burnDamageAdditionPerParticlePerSec;
        ParticleSystem.EmissionModule em = burnVisual.emission;
        em.rateOverTime = currentBurnRate;
    }

    void FixedUpdate () {
        // The damage is checked before it is applied, so the fire goes out instead of taking
        // health below minHealth; in FixedUpdate, Time.deltaTime is the fixed step.
        if (myAI.CurrentHealth - (currentBurnRate * Time.deltaTime) >= minHealth) {
            if (isBurning && Time.time >= lastBurnTime + damageApplyIntervall) {
                myAI.GotAttackedBy(lastAttacker, currentBurnRate * Time.deltaTime, false);
                lastBurnTime = Time.time;
            }
        } else if (isBurning) {
            isBurning = false;
            burnVisual.Pause();
            burnVisual.gameObject.SetActive(false);
        }
    }

    private void OnCollisionEnter(Collision collider)
    {
        Burnable burnComponent = collider.gameObject.GetComponent<Burnable>();
        if(burnComponent != null)
        {
            burnComponent.IncreaseBurnRate(myAI);
        }
    }
}
