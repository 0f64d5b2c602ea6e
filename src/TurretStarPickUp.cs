/*
 * Flies a collectible star from its starting position to a target, then credits a turret station
 * and hides the star so it can be used again. PickUp turns off the collider, plays a hit effect
 * and starts the flight coroutine, stopping any flight already running. The coroutine eases the
 * position along a curve for pickUpDuration seconds and snaps to the target. It then plays a
 * pickup effect, calls CollectStar on the station, and restores the start position and collider
 * before deactivating the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurretStarPickUp : MonoBehaviour
{
    public Evdarel.ParticleSpawner.ParticleType HitPFX;
    
    public Evdarel.ParticleSpawner.ParticleType PickUpPFX;
    
    public AnimationCurve pickUpEasing;

    [SerializeField]
    private float pickUpDuration = 1f;

    private Vector3 originalPos;

    private Collider myCol;

    private IEnumerator pickUpCacheedRoutine;

    private void Awake()
    {
        myCol = GetComponent<Collider>();
        // Read once in Awake, so every flight starts here and the reset returns here, even if the
        // star is moved later.
        originalPos = transform.position;
    }

    private void OnDisable()
    {
    }

    public void PickUp(Transform target, Evdarel.TurretStation stationOwner)
    {
        myCol.enabled = false;

        spawnHitPFX();
        
        // Stopping the earlier flight keeps two coroutines from moving the star and calling
        // CollectStar twice.
        if (pickUpCacheedRoutine != null)
        {
            StopCoroutine(pickUpCacheedRoutine);
            pickUpCacheedRoutine = null;
        }

        pickUpCacheedRoutine = pickUpRoutine(target, stationOwner);

        StartCoroutine(pickUpCacheedRoutine);
    }

    private IEnumerator pickUpRoutine(Transform targ, Evdarel.TurretStation stationOwner)
    {
        Vector3 targetPos = targ.position;
        for (float t = 0.0f; t < pickUpDuration; t += Time.deltaTime)
        {
            // The target is read again each frame, so the star follows a target that moves.
            targetPos = targ.position;
            // With a duration of 1 and t of 0.25 this gives 0.25, which the curve then reshapes
            // before the lerp.
            float normalizedTime = Mathf.InverseLerp(0.0f, pickUpDuration, t);
            float modifiedTime = pickUpEasing.Evaluate(normalizedTime);
            Vector3 newPos = Vector3.Lerp(originalPos, targetPos, modifiedTime);
            transform.position = newPos;
            yield return null;
        }

        // The loop usually ends on a frame short of the exact duration, so the final position is
        // set to the target here.
        transform.position = targ.position;

        spawnPickUpPFX();
        
        stationOwner.CollectStar();

        disableAndReset();
    }

    private void disableAndReset()
    {
        transform.position = originalPos;
        myCol.enabled = true;
        gameObject.SetActive(false);
    }

    private void spawnHitPFX()
    {
        Evdarel.ParticleSpawner.Instance.RequestParticle(HitPFX, transform.position, null);
    }

    private void spawnPickUpPFX()
    {
        Evdarel.ParticleSpawner.Instance.RequestParticle(PickUpPFX, transform.position, null);
    }
}
